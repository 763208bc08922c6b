/*
 * An equipment that takes its standard info from the caller; the constructor forwards all four
 * arguments unchanged to the base.
 */
using ZalmeMex.Entry;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Monitoring;
using ZalmeMex.Abstractions;
using ZalmeMex.Features.Inventory;

namespace ZalmeMex.Equipments
{
    public class EquipmentGeneric : Equipment
    {
        public EquipmentGeneric(Equipment es, EquStdInfo  info, uint id,uint equId) : base(es, info, id,equId)
        {
        }
    }
}
