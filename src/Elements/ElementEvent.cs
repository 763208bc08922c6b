using System;
using System.Threading;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.Elements
{
	/// <summary>
	/// One event of an equipment: what happened (its name), under which group and subgroup, when,
	/// and how severe it is.
	/// </summary>
	public class ElementEvent : IElementNameGroupSubGroup, IElementId
	{
		private static int _lastUniqueId;

		/// <summary>
		/// Number given to each event at its creation, growing from 1 since the start of the program.
		/// </summary>
		public readonly int UniqueIdSinceStartup;

		public uint Id { get; set; }

		public string Name { get; set; }

		public string Group { get; set; }

		public string Subgroup { get; set; }

		public bool Disabled { get; set; }

		public DateTime Time;

		public SomeEnum.SeverityType TheEventSeverityType;

		public int TheEventSeverityLevel;

		public SomeEnum.EventType EventType;

		public string ElementName
		{
			get { return "event"; }
		}

		public string GroupNameConcat
		{
			get { return Group + " " + Name; }
		}

		public ElementEvent(uint anid, string aName, string agroup, string asubgroup, SomeEnum.SeverityType aSeverityType, SomeEnum.EventType anEventType)
		{
			UniqueIdSinceStartup = Interlocked.Increment(ref _lastUniqueId);
			Id = anid;
			Name = aName;
			Group = agroup ?? "";
			Subgroup = asubgroup ?? "";
			Time = DateTime.UtcNow;
			TheEventSeverityType = aSeverityType;
			TheEventSeverityLevel = SomeFunctions.DefaultConvertSeverityTypeToLevel(aSeverityType);
			EventType = anEventType;
		}

		public ElementEvent(uint anid, string aName, string agroup, string asubgroup, SomeEnum.SeverityType aSeverityType)
			: this(anid, aName, agroup, asubgroup, aSeverityType, SomeEnum.EventType.Information)
		{
		}

		public ElementEvent(uint anid, string aName, string agroup)
			: this(anid, aName, agroup, null, SomeEnum.SeverityType.None, SomeEnum.EventType.Information)
		{
		}

		public ElementEvent(uint anid, string aName, SomeEnum.SeverityType aSeverityType)
			: this(anid, aName, null, null, aSeverityType, SomeEnum.EventType.Information)
		{
		}

		public ElementEvent(uint anid, string aName, SomeEnum.SeverityType aSeverityType, SomeEnum.EventType anEventType)
			: this(anid, aName, null, null, aSeverityType, anEventType)
		{
		}

		public ElementEvent(uint anid, IStrPtr aName, IStrPtr agroup, IStrPtr asubgroup, SomeEnum.SeverityType aSeverityType, SomeEnum.EventType anEventType)
			: this(anid, aName == null ? null : aName.Str, agroup == null ? null : agroup.Str, asubgroup == null ? null : asubgroup.Str, aSeverityType, anEventType)
		{
		}

		public ElementEvent(uint anid, IStrPtr aName, IStrPtr agroup)
			: this(anid, aName, agroup, null, SomeEnum.SeverityType.None, SomeEnum.EventType.Information)
		{
		}

		/// <summary>
		/// The name in the given language, where the translations know it.
		/// </summary>
		public string NameTranslation(string lang)
		{
			return StrPtr.Translate(Name, lang);
		}

		public override string ToString()
		{
			return Time.ToString("u") + " " + SomeEnum.SeverityTypeToString(TheEventSeverityType) + " " + GroupNameConcat;
		}
	}
}
