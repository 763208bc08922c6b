using ZalmeMex.Elements;
using ZalmeMex.Monitoring;
using static ZalmeMex.Elements.SomeEnum;

namespace ZalmeMex.Equipments.Parts
{
    /// <summary>
    /// A part that gives its equipment a name and a description, in its own range of element ids (MaxElementCount ids
    /// a part from the kind's first id: bus 1 from 12000, bus 3 from 12020) and under the folder "Kind Id": the bus,
    /// the shunt and the lvd.
    /// </summary>
    public abstract class PartNameAndDescription : Part
    {
        public const uint MaxElementCount = 10;

        public enum DescriptionElement
        {
            Name,
            Description,
        }

        public string Name;
        public string Description;

        private readonly uint _firstElementId;
        private readonly string _kind;

        public uint MyElementIdStartNumber { get { return _firstElementId + (this.Id - 1) * MaxElementCount; } }

        protected PartNameAndDescription(CompasGlobals globals, PartInformation partInfo, uint uniquePartId, uint firstElementId, string kind)
            : base(globals, partInfo, uniquePartId)
        {
            _firstElementId = firstElementId;
            _kind = kind;
        }

        protected override void CreateDescriptionElements(Equipment equ)
        {
            string somefolder = _kind + " " + this.Id.ToString();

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
