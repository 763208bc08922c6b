using ZalmeMex.Inventory;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Equipments.Parts
{
    /// <summary>
    /// A lvd of an equipment, as devices.xml lists it (tag "lvd"); like the bus, it gives its
    /// equipment a name and a description, in its own range of element ids.
    /// </summary>
    public class PartLvd : PartNameAndDescription
    {
        public PartLvd(CompasGlobals globals, uint uniquePartId) : base(globals, PartInformation.InfoLvd, uniquePartId, 11000, "Lvd")
        {
        }

        public PartLvd(CompasGlobals globals, DeviceInfoPart deviceInfo) : base(globals, PartInformation.InfoLvd, deviceInfo.Index, 11000, "Lvd")
        {
            Info = deviceInfo;
        }

        public override void SetStartPointOfElements(PartElementsRange customElementsRange)
        {
            m_ElementIndexStartPoint = customElementsRange.LvdStartPoint;
        }
    }
}
