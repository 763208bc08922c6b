/*
 * Bus part: passes the bus part information, the value 12000 and the name "Bus" to
 * PartNameAndDescription, and takes its element start index from the range's BusStartPoint.
 */
using ZalmeMex.Inventory;
using ZalmeMex.Elements;
using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.Helpers;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Equipments.Parts
{
    public class PartBus : PartNameAndDescription
    {
        public PartBus(Monitoring.CompasGlobals globals, uint uniquePartId) : base(globals, PartInformation.InfoBus, uniquePartId, 12000, "Bus")
        {
        }

        /// <summary>
        /// The index of deviceInfo goes to the base as the unique id, so a nonzero index is kept.
        /// The Info setter then replaces the part info the base filled with one built from
        /// deviceInfo.
        /// </summary>
        public PartBus(Monitoring.CompasGlobals globals, Inventory.DeviceInfoPart deviceInfo) : base(globals, PartInformation.InfoBus, deviceInfo.Index, 12000, "Bus")
        {
            Info = deviceInfo;
        }

        public override void SetStartPointOfElements(PartElementsRange customElementsRange)
        {
            m_ElementIndexStartPoint = customElementsRange.BusStartPoint;
        }

        #region Enums

        public enum DataElement
        {
            Current,
        }
        public enum ConfigElement
        {
            CurrentExpression,
            MeasurementSourceData,
            MaxCurrentReading,
            GeneralMaxMilliVReading,
            General,
        }


        #endregion
    }
}
