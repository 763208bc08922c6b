/*
 * A battery part of a piece of equipment. It only fills the description table, with two
 * user-editable texts: a name and a description. Its data, alarm, config and control tables stay
 * empty. Its element ids come from a block of MaxElementCount ids that is chosen from the part's
 * Id.
 */
using ZalmeMex.Elements;
using System.Runtime.CompilerServices;

namespace ZalmeMex.Equipments.Parts
{
	public class PartBattery : Part
	{
		public PartBattery(Monitoring.CompasGlobals globals, uint uniquePartId) : base(globals, PartInformation.InfoBattery, uniquePartId)
		{
		}

		/// <summary>
		/// Takes the part id from the inventory entry's Index and keeps the entry in Info.
		/// </summary>
		public PartBattery(Monitoring.CompasGlobals globals, Inventory.DeviceInfoPart deviceInfo) : base(globals, PartInformation.InfoBattery, deviceInfo.Index)
		{
		    Info = deviceInfo;
		}

		public enum ConfigElement
		{
			CurrentExpression,
			MeasurementSourceData,
			MaxCurrentReading,
			GeneralMaxMilliVReading,
			General
		}

		public enum DataElement
		{
			Current
		}

		public enum DescriptionElement
		{
			Name,
			Description
		}

		public const uint MaxElementCount = 10u;

		public string Name;

		public string Description;

		public uint MyElementIdStartNumber
		{
			get
			{
				// Each battery owns its own run of ids. For example, Id 1 starts at 13000 and Id 3
				// starts at 13000 + 2 * 10 = 13020.
				return 13000u + (Id - 1u) * MaxElementCount;
			}
		}

		public override void SetStartPointOfElements(PartElementsRange customElementsRange)
		{
			// Takes the start point from the range that the caller passes in, instead of computing
			// it here.
			m_ElementIndexStartPoint = customElementsRange.BatteryStartPoint;
		}

		protected override void CreateDescriptionElements(Equipment equ)
		{
			// Groups both elements under a per-battery subgroup such as "Battery 2".
			string subgroup = "Battery " + Id;
			// The getter and setter lambdas read and write this object's fields. The setter
			// accepts any string and always reports Ok. The second element takes the next id after
			// the first.
			new ElementDescription(equ, MyElementIdStartNumber, "Name", subgroup, "", () => Name, (string value) =>
			{
				Name = value;
				return SomeEnum.SetValueCode.Ok;
			}, "User configurable name of the device.").AddToCollection(TableDescription);
			new ElementDescription(equ, 1 + MyElementIdStartNumber, "Description", subgroup, "", () => Description, delegate(string value)
			{
				Description = value;
				return SomeEnum.SetValueCode.Ok;
			}, "User configurable description of the device.").AddToCollection(TableDescription);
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
