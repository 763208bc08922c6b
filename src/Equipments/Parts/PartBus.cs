using ZalmeMex.Inventory;
using ZalmeMex.Elements;
using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.Helpers;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Equipments.Parts
{
    public class PartBus : Part
    {
        public PartBus(Monitoring.CompasGlobals globals, uint uniquePartId) : base(globals, PartInformation.InfoBus, uniquePartId)
        {
        }

        public PartBus(Monitoring.CompasGlobals globals, Inventory.DeviceInfoPart deviceInfo) : base(globals, PartInformation.InfoBus, deviceInfo.Index)
        {
            Info = deviceInfo;
        }

        public const uint MaxElementCount = 10;

        /// <summary>
        /// Each bus reserves MaxElementCount ids from 12000 upward. Id 1 gives 12000 and Id 3 gives
        /// 12020.
        /// </summary>
        public uint MyElementIdStartNumber { get { return (uint)(12000 + (this.Id - 1) * MaxElementCount); } }

        public string Name;
        public string Description;


        public override void SetStartPointOfElements(PartElementsRange customElementsRange)
        {
            m_ElementIndexStartPoint = customElementsRange.BusStartPoint;
        }

        #region Enums

        /// <summary>
        /// Enum values are offsets from MyElementIdStartNumber. They must stay below
        /// MaxElementCount, or a bus's ids run into the next bus's range.
        /// </summary>
        public enum DescriptionElement
        {
            Name,
            Description,
        }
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

        #region Create Elements and tables


        protected override void CreateDescriptionElements(Equipment equ)
        {
            //Common bus Description
            ElementDescription ed;
            string somefolder;

            // Groups both elements under the folder "Bus N", where N is the part Id.
            somefolder = "Bus " + this.Id.ToString();

            // The element id is the bus start plus the offset, so Id 2 gives 12010 for Name and
            // 12011 for Description. Both setters store any value and always return Ok.
            ed = new ElementDescription(equ, this.MyElementIdStartNumber + (uint)DescriptionElement.Name, "Name", somefolder, "", () => { return Name; },
                (value) => { Name = value; return SetValueCode.Ok; }, "User configurable name of the device.");
            ed.AddToCollection(this.TableDescription);

            ed = new ElementDescription(equ, this.MyElementIdStartNumber + (uint)DescriptionElement.Description, "Description", somefolder, "", () => { return Description; },
                (value) => { Description = value; return SetValueCode.Ok; }, "User configurable description of the device.");
            ed.AddToCollection(this.TableDescription);

        }

        protected override void CreateDataElements(Equipment equ)
        {
        }
        protected override void CreateAlarmTable(Equipment equ)
        {
        }
        protected override void CreateConfigTable(Equipment equ)
        {
        }
        protected override void CreateControlTable(Equipment equ)
        {

        }
        #endregion
    }
}
