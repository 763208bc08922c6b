using ZalmeMex.Inventory;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Equipments.Parts
{
    /// <summary>
    /// A shunt of an equipment, as devices.xml lists it (tag "start"); like the bus, it gives its
    /// equipment a name and a description, in its own range of element ids.
    /// </summary>
    public class PartShunt : PartNameAndDescription
    {
        public PartShunt(CompasGlobals globals, uint uniquePartId) : base(globals, PartInformation.InfoShunt, uniquePartId, 10000, "Shunt")
        {
        }

        public PartShunt(CompasGlobals globals, DeviceInfoPart deviceInfo) : base(globals, PartInformation.InfoShunt, deviceInfo.Index, 10000, "Shunt")
        {
            Info = deviceInfo;
        }

        public override void SetStartPointOfElements(PartElementsRange customElementsRange)
        {
            m_ElementIndexStartPoint = customElementsRange.ShuntStartPoint;
        }
    }
}
