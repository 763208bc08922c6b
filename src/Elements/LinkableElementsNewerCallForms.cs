using System.Collections;
using System.Collections.Generic;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.Elements
{
    /// <summary>
    /// The call forms of the newer linkable collections that a running caller uses on this one (LinkableNiMh, made by
    /// ProxyDcSystemCar): elements built by the collection itself with shifted ids, unlinked with or without their
    /// stored settings. The newer collections (Collections/LinkableCollection and the ones built on it) derive from
    /// this one: they read it as a list of its elements and make their elements through it.
    /// </summary>
    public partial class LinkableElements : IEnumerable<IElementNameGroupSubGroupWithDefault>
    {
        public int Count { get { return ElementCollection.Count; } }

        public void Clear()
        {
            ElementCollection.Clear();
        }

        /// <summary>
        /// Adds each element of another collection (what a linkable collection's InitAndGetCollection gives), as
        /// Add does; every element the tree links is one of the running elements.
        /// </summary>
        public void AddRange(IEnumerable<ILinkableToEquipment> elements)
        {
            foreach (ILinkableToEquipment element in elements)
            {
                Add((IElementNameGroupSubGroupWithDefault)element);
            }
        }

        public IEnumerator<IElementNameGroupSubGroupWithDefault> GetEnumerator()
        {
            return ElementCollection.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Makes a control named by translatable texts and adds it to the collection.
        /// </summary>
        public ElementControl ElementControl(uint anid, IStrPtr aName, IStrPtr agroup, IStrPtr asubgroup,
            Elements.ElementControl.ControlFunction afunction, string ahelp, Entry.IEntry myGetArg = null)
        {
            var tp = new Elements.ElementControl(anid, aName, agroup, asubgroup, afunction, ahelp, myGetArg);
            Add(tp);
            return tp;
        }

        /// <summary>
        /// Makes a data named by translatable texts and adds it to the collection.
        /// </summary>
        protected ElementData ElemData(uint anid, IStrPtr aName, IStrPtr agroup, IStrPtr asubgroup,
            Unit aunit, Entry.IEntry idata, RecordMode recordActiveDef, string ahelp)
        {
            var tp = new ElementData(anid, aName, agroup, asubgroup, aunit, idata, recordActiveDef, ahelp);
            Add(tp);
            return tp;
        }

        /// <summary>
        /// Makes an alarm named by translatable texts and adds it to the collection.
        /// </summary>
        protected ElementAlarm ElemAlarm(uint id, IStrPtr name, IStrPtr group, IStrPtr subgroup,
            SomeEnum.SeverityType severityType, Entry.EntryDelegates.ActivationRules tempMyActivationRules, string help)
        {
            var tp = new ElementAlarm(id, name, group, subgroup, severityType, tempMyActivationRules, help);
            Add(tp);
            return tp;
        }

        /// <summary>
        /// Makes the elements of a collection that builds them itself (LinkableNiMh), their ids counted from 0;
        /// InitAndGetCollection shifts them.
        /// </summary>
        public virtual void InitWithoutIdShifts()
        {
        }

        /// <summary>
        /// Makes the elements again (not appended to the earlier ones) and shifts their ids: alarms by startIdAlarm,
        /// data by startData, configurations by startConfig; the collection is added to collOwner when one is given.
        /// </summary>
        public LinkableElements InitAndGetCollection(List<LinkableElements> collOwner, uint startData, uint startConfig, uint startIdAlarm)
        {
            ElementCollection.Clear();
            InitWithoutIdShifts();
            foreach (var item in ElementCollection)
            {
                if (item is ElementAlarm) { item.Id += startIdAlarm; }
                else if (item is ElementData) { item.Id += startData; }
                else if (item is ElementConfig) { item.Id += startConfig; }
            }
            if (collOwner != null)
                collOwner.Add(this);
            return this;
        }

        /// <summary>
        /// The form of a collection whose alarms, data, configurations and controls start at the same id (LinkableOneWireModule,
        /// made by OneWireController).
        /// </summary>
        public LinkableElements InitAndGetCollection(List<LinkableElements> collOwner, uint startId)
        {
            InitAndGetCollection(collOwner, startId, startId, startId);
            foreach (var item in ElementCollection)
            {
                if (item is ElementControl) { item.Id += startId; }
            }
            return this;
        }

        /// <summary>
        /// Takes the elements out of the equipment they were linked with; their stored settings stay in its
        /// configuration (for a later link) unless removeInEquConfig is set.
        /// </summary>
        public void UnlinkWithEquipment(bool removeInEquConfig)
        {
            if (removeInEquConfig)
            {
                UnlinkWithEquipment(_linkedEquipment);
                return;
            }
            if (_linkedEquipment == null)
                return;
            foreach (var item in ElementCollection)
            {
                if (item is ElementAlarm) { _linkedEquipment.TableAlarm.RemoveIfExist((ElementAlarm)item); }
                else if (item is ElementData) { _linkedEquipment.TableData.RemoveIfExist((ElementData)item); }
                else if (item is ElementConfig) { _linkedEquipment.TableConfig.RemoveIfExist((ElementConfig)item); }
                else if (item is ElementDescription) { _linkedEquipment.TableDescription.RemoveIfExist((ElementDescription)item); }
                else if (item is ElementControl) { _linkedEquipment.TableControl.RemoveIfExist((ElementControl)item); }
            }
        }
    }
}
