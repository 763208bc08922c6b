using System.Collections.Generic;

namespace ZalmeMex.Equipments
{
    public abstract partial class Equipment
    {
        /// <summary>
        /// Orders sub-equipments as their SNMP oids go ("type oid.id."): by the relative oid of
        /// their type, then by id, so that walking the list walks the oids in order.
        /// </summary>
        public class MyEquipmentSorter : IComparer<Equipment>
        {
            public int Compare(Equipment x, Equipment y)
            {
                if (ReferenceEquals(x, y))
                    return 0;
                if (x == null)
                    return -1;
                if (y == null)
                    return 1;
                int byType = x.StdInfo.SNMPRelOid.CompareTo(y.StdInfo.SNMPRelOid);
                if (byType != 0)
                    return byType;
                return x.Id.CompareTo(y.Id);
            }
        }
    }
}
