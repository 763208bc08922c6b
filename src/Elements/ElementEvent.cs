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

		/// <summary>
		/// The alarm that set or cleared, for the events of an alarm; null for the others.
		/// </summary>
		public ElementAlarm TheAlarm;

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
			Time = DateTime.Now;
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

		public ElementEvent(uint anid, string aName, SomeEnum.SeverityType aSeverityType, int aSeverityLevel, DateTime aTime)
			: this(anid, aName, aSeverityType, aSeverityLevel, SomeEnum.EventType.Information, aTime)
		{
		}

		public ElementEvent(uint anid, string aName, SomeEnum.SeverityType aSeverityType, int aSeverityLevel, SomeEnum.EventType anEventType, DateTime aTime)
			: this(anid, aName, null, null, aSeverityType, anEventType)
		{
			TheEventSeverityLevel = aSeverityLevel;
			Time = aTime;
		}

		/// <summary>
		/// Event of an alarm that sets or clears: it takes the name, group, severity and level of
		/// the alarm.
		/// </summary>
		public ElementEvent(uint anid, ElementAlarm anAlarm, SomeEnum.EventType anEventType)
			: this(anid, anAlarm.Name, anAlarm.Group, anAlarm.Subgroup, anAlarm.SeverityType, anEventType)
		{
			TheAlarm = anAlarm;
			TheEventSeverityLevel = anAlarm.SeverityLevel;
		}

		public ElementEvent(uint anid, ElementAlarm anAlarm, SomeEnum.EventType anEventType, DateTime aTime)
			: this(anid, anAlarm, anEventType)
		{
			Time = aTime;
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
