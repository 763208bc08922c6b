using ZalmeMex.Elements;
using ZalmeMex.Inventory;
using ZalmeMex.Monitoring;
using static ZalmeMex.Elements.SomeEnum;

namespace ZalmeMex.Equipments.Parts
{
    /// <summary>
    /// A lvd of an equipment, as devices.xml lists it (tag "lvd"); like the bus, it gives its
    /// equipment a name and a description, in its own range of element ids.
    /// </summary>
    public class PartLvd : Part
    {
        public const uint MaxElementCount = 10;

        public enum DescriptionElement
        {
            Name,
            Description,
        }

        public string Name;
        public string Description;

        public uint MyElementIdStartNumber { get { return (uint)(11000 + (this.Id - 1) * MaxElementCount); } }

        public PartLvd(CompasGlobals globals, uint uniquePartId) : base(globals, PartInformation.InfoLvd, uniquePartId)
        {
        }

        public PartLvd(CompasGlobals globals, DeviceInfoPart deviceInfo) : base(globals, PartInformation.InfoLvd, deviceInfo.Index)
        {
            Info = deviceInfo;
        }

        public override void SetStartPointOfElements(PartElementsRange customElementsRange)
        {
            m_ElementIndexStartPoint = customElementsRange.LvdStartPoint;
        }

        protected override void CreateDescriptionElements(Equipment equ)
        {
            string somefolder = "Lvd " + this.Id.ToString();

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
