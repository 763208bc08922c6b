using System;
using System.Collections.Generic;
using ZalmeMex.Elements;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.Equipments
{
    /// <summary>
    /// The members of the newer equipment (EquipmentBase/Equipment.cs) that the web pages of this version
    /// read, on this version's tables.
    /// </summary>
    public abstract partial class Equipment
    {
        /// <summary>
        /// How many of the last events the pages show: a rectifier of a DC system takes the system's length
        /// by rectifier, every other equipment its own (the "Event Table Length" setting).
        /// </summary>
        public uint TableEventMaxLength
        {
            get
            {
                Rectifier rect = this as Rectifier;
                if (rect != null)
                {
                    DcSystem dcSystem = rect.ParentEquipment as DcSystem;
                    if (dcSystem != null)
                    {
                        return dcSystem.TableEventMaxLengthByRectifier;
                    }
                }
                return _tableEventMaxLength;
            }
            set { _tableEventMaxLength = value; }
        }

        /// <summary>
        /// The Modbus id of the equipment: ids are given out from its type's first id by position (first id 10
        /// and Id 3 give 12); 0 when its type has none or Id is beyond the type's count.
        /// </summary>
        public byte ModbusId
        {
            get
            {
                if (StdInfo.ModbusFirstId > 0 && Id <= StdInfo.ModbusEquMax)
                    return (byte)(StdInfo.ModbusFirstId + (Id - 1));
                return 0;
            }
        }

        /// <summary>
        /// The enabled data of the equipment that are recorded.
        /// </summary>
        public List<ElementData> GetAllElementDataWithRecords()
        {
            List<ElementData> ted = new List<ElementData>();
            for (int j = 0; j < TableData.Count; j++)
            {
                if (!TableData[j].Disabled)
                {
                    if (TableData[j].TheElementDataRecord != null)
                    {
                        ted.Add(TableData[j]);
                    }
                }
            }
            return ted;
        }

        /// <summary>
        /// The groups of the elements of this equipment, each with its subgroups (the filters of the web
        /// pages); sorted by their texts when asked.
        /// </summary>
        public Dictionary<IStrPtr, List<IStrPtr>> UiGroupsAndSubGroupsForComboboxStringsPtr(bool sortAscending)
        {
            Dictionary<IStrPtr, List<IStrPtr>> grSub = new Dictionary<IStrPtr, List<IStrPtr>>();
            AddUiGroupsAndSubGroupsForComboboxToDicoPtr(grSub, false);
            if (sortAscending)
            {
                grSub = SortGroupSubgroupDictionnary(grSub);
            }
            return grSub;
        }

        /// <summary>
        /// As UiGroupsAndSubGroupsForComboboxStringsPtr, with the equipments under this one.
        /// </summary>
        public Dictionary<IStrPtr, List<IStrPtr>> UiGroupsAndSubGroupsForComboboxStringsRecursivePtr(bool sortAscending)
        {
            Dictionary<IStrPtr, List<IStrPtr>> grSub = new Dictionary<IStrPtr, List<IStrPtr>>();
            AddUiGroupsAndSubGroupsForComboboxToDicoPtr(grSub, true);
            if (sortAscending)
            {
                grSub = SortGroupSubgroupDictionnary(grSub);
            }
            return grSub;
        }

        public static Dictionary<IStrPtr, List<IStrPtr>> SortGroupSubgroupDictionnary(
            Dictionary<IStrPtr, List<IStrPtr>> dico)
        {
            List<IStrPtr> groupsList = new List<IStrPtr>();

            foreach (IStrPtr aKey in dico.Keys)
            {
                groupsList.Add(aKey);
            }

            groupsList.Sort(
                delegate(IStrPtr x, IStrPtr y) { return String.Compare(x.Str, y.Str); });

            Dictionary<IStrPtr, List<IStrPtr>> sortedDico = new Dictionary<IStrPtr, List<IStrPtr>>();

            foreach (IStrPtr aKey in groupsList)
            {
                sortedDico.Add(aKey, dico[aKey]);
                sortedDico[aKey].Sort(
                    delegate(IStrPtr x, IStrPtr y) { return String.Compare(x.Str, y.Str); });
            }
            return sortedDico;
        }

        private void AddUiGroupsAndSubGroupsForComboboxToDicoPtr(Dictionary<IStrPtr, List<IStrPtr>> dico, bool recursive)
        {
            AddGroupAndSubGroups(TableDescription, dico);
            AddGroupAndSubGroups(TableAlarm, dico);
            AddGroupAndSubGroups(TableData, dico);
            AddGroupAndSubGroups(TableConfig, dico);
            AddGroupAndSubGroups(TableControl, dico);

            if (recursive)
            {
                foreach (Equipment equ in ListOfSubEquipment.ToArray())
                {
                    equ.AddUiGroupsAndSubGroupsForComboboxToDicoPtr(dico, true);
                }
            }
        }

        /// <summary>
        /// Adds each element's group (once, by its text) with the element's subgroup under it (once).
        /// </summary>
        private static void AddGroupAndSubGroups<T>(CollectionOfElements<T> table, Dictionary<IStrPtr, List<IStrPtr>> dico)
            where T : IElementNameGroupSubGroupWithDefault
        {
            foreach (T elem in table.ItemsCopyCached)
            {
                IStrPtr group = null;
                foreach (IStrPtr key in dico.Keys)
                {
                    if (key.Str == elem.GroupPtr.Str)
                    {
                        group = key;
                        break;
                    }
                }
                if (group == null)
                {
                    group = elem.GroupPtr;
                    dico.Add(group, new List<IStrPtr>());
                }
                bool found = false;
                foreach (IStrPtr sub in dico[group])
                {
                    if (sub.Str == elem.SubgroupPtr.Str)
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    dico[group].Add(elem.SubgroupPtr);
                }
            }
        }
    }
}
