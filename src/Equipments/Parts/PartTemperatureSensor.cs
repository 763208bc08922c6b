/*
 * Defines a temperature sensor part whose only elements are two user-editable strings, Name and
 * Description, stored in fields of the part. The description elements take their ids from a fixed
 * block of MaxElementCount ids per sensor number. The data, alarm, config and control table
 * overrides add nothing.
 */
using ZalmeMex.Elements;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Equipments.Parts
{
    public class PartTemperatureSensor : Part
    {
        public PartTemperatureSensor(Monitoring.CompasGlobals globals, uint uniquePartId) : base(globals, PartInformation.InfoTemperatureSensor, uniquePartId)
        {
        }

        /// <summary>
        /// Builds the part from an inventory record: the record's index becomes the unique part id,
        /// and the whole record is kept in Info.
        /// </summary>
        public PartTemperatureSensor(Monitoring.CompasGlobals globals, Inventory.DeviceInfoPart deviceInfo) : base(globals, PartInformation.InfoTemperatureSensor, deviceInfo.Index)
        {
            Info = deviceInfo;
        }

        public const uint MaxElementCount = 10;

        public enum ConfigElement { CurrentExpression, MeasurementSourceData, MaxCurrentReading, GeneralMaxMilliVReading, General };
        public enum DataElement { Current };
        public enum DescriptionElement { Name, Description };

        public string Name;
        public string Description;

        public uint MyElementIdStartNumber
        {
            // Each sensor number owns a block of MaxElementCount ids. For Id 3 this gives 14000 +
            // 2 * 10 = 14020, so Name gets 14020 and Description gets 14021.
            get { return 14000u + (Id - 1) * MaxElementCount; }
        }

        public override void SetStartPointOfElements(PartElementsRange customElementsRange)
        {
            this.m_ElementIndexStartPoint = customElementsRange.TemperatureSensorStartPoint;
        }

        protected override void CreateDescriptionElements(Equipment equ)
        {
            string groupName = "Temperature Sensor " + Id;
            ElementDescription ed = null;

            // The getter and setter delegates read and write the Name field directly; the setter
            // accepts any string and always reports Ok.
            ed = new ElementDescription(equ, MyElementIdStartNumber, "Name", groupName, "",
                delegate { return Name; },
                delegate(string value) { Name = value; return SomeEnum.SetValueCode.Ok; },
                "User configurable name of the device.");
            ed.AddToCollection(TableDescription);

            ed = new ElementDescription(equ, 1 + MyElementIdStartNumber, "Description", groupName, "",
                delegate { return Description; },
                delegate(string value) { Description = value; return SomeEnum.SetValueCode.Ok; },
                "User configurable description of the device.");
            ed.AddToCollection(TableDescription);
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
    }
}
