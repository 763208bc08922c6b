using ZalmeMex.Elements;
using ZalmeMex.Inventory;
using ZalmeMex.Monitoring;
using static ZalmeMex.Elements.SomeEnum;

namespace ZalmeMex.Equipments.Parts
{
    /// <summary>
    /// A shunt of an equipment, as devices.xml lists it (tag "start"); like the bus, it gives its
    /// equipment a name and a description, in its own range of element ids.
    /// </summary>
    public class PartShunt : Part
    {
        public const uint MaxElementCount = 10;

        public enum DescriptionElement
        {
            Name,
            Description,
        }

        public string Name;
        public string Description;

        public uint MyElementIdStartNumber { get { return (uint)(10000 + (this.Id - 1) * MaxElementCount); } }

        public PartShunt(CompasGlobals globals, uint uniquePartId) : base(globals, PartInformation.InfoShunt, uniquePartId)
        {
        }

        public PartShunt(CompasGlobals globals, DeviceInfoPart deviceInfo) : base(globals, PartInformation.InfoShunt, deviceInfo.Index)
        {
            Info = deviceInfo;
        }

        public override void SetStartPointOfElements(PartElementsRange customElementsRange)
        {
            m_ElementIndexStartPoint = customElementsRange.ShuntStartPoint;
        }

        protected override void CreateDescriptionElements(Equipment equ)
        {
            string somefolder = "Shunt " + this.Id.ToString();

            ElementDescription ed = new ElementDescription(equ, this.MyElementIdStartNumber + (uint)DescriptionElement.Name, "Name", somefolder, "", () => { return Name; },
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
    }
}
