using System;
using System.Xml;
using ZalmeMex.Monitoring;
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
		private Features.Strings.IStrPtr _namePtr, _groupPtr, _subgroupPtr;

		/// <summary>
		/// The name, group and subgroup as translatable texts; setting one sets the text.
		/// </summary>
		public Features.Strings.IStrPtr NamePtr { get { return ElementStrPtr.Of(Name, ref _namePtr); } set { _namePtr = value; Name = value == null ? null : value.Str; } }
		public Features.Strings.IStrPtr GroupPtr { get { return ElementStrPtr.Of(Group, ref _groupPtr); } set { _groupPtr = value; Group = value == null ? null : value.Str; } }
		public Features.Strings.IStrPtr SubgroupPtr { get { return ElementStrPtr.Of(Subgroup, ref _subgroupPtr); } set { _subgroupPtr = value; Subgroup = value == null ? null : value.Str; } }

		/// <summary>
		/// Group, subgroup and name joined by spaces (an empty group or subgroup is left out).
		/// </summary>
		public string GroupSubgroupNameConcat
		{
			get { return ElementStrPtr.GroupSubgroupName(Group, Subgroup, Name); }
		}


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

		/// <summary>
		/// A new event is still to be sent to the primary and the secondary server, by MQTT and by
		/// mail; each flag is cleared once the event has gone that way.
		/// </summary>
		public bool MustBePostedToPrimary = true;
		public bool MustBePostedToSecondary = true;
		public bool MustBeSentByMqtt = true;
		public bool MustBeSentByMail = true;
		public bool MustBeSentByMqtt1 = true;
		public bool MustBeSentByMqtt2 = true;

		public string ElementName
		{
			get { return "event"; }
		}

		/// <summary>
		/// The element's kind and id as the pages show it ("EV12").
		/// </summary>
		public string SuffixId { get { return InternalStr.Ev.Str + Id.ToString(System.Globalization.CultureInfo.InvariantCulture); } }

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



		/// <summary>
		/// An information event; its id is 0 until the equipment it is added to gives it one.
		/// </summary>
		public static ElementEvent NewInformation(string aName, string agroup, string asubgroup = null, SomeEnum.SeverityType aSeverityType = SomeEnum.SeverityType.None)
		{
			return new ElementEvent(0, aName, agroup, asubgroup, aSeverityType, SomeEnum.EventType.Information);
		}

		/// <summary>
		/// The name in the given language, where the translations know it.
		/// </summary>
		public string NameTranslation(string lang)
		{
			return StrPtr.Translate(Name, lang);
		}

		/// <summary>
		/// Writes the event as an "event" element: its id, time, severity, type and the id of its
		/// alarm as attributes, its name as text (the form the equipment reads back).
		/// </summary>
		public void AddXMLText(XmlWriter xmlWriter)
		{
			xmlWriter.WriteStartElement("event");
			xmlWriter.WriteAttributeString("id", Id.ToString(CompasStaticVars.TheCultureInfo));
			xmlWriter.WriteAttributeString("datetime", Time.ToString("s", CompasStaticVars.TheCultureInfo));
			xmlWriter.WriteAttributeString("severity_type", SomeEnum.SeverityTypeToString(TheEventSeverityType));
			xmlWriter.WriteAttributeString("severity_level", TheEventSeverityLevel.ToString(CompasStaticVars.TheCultureInfo));
			xmlWriter.WriteAttributeString("type", SomeEnum.EventTypeToString(EventType));
			if (TheAlarm != null)
			{
				xmlWriter.WriteAttributeString("alarm_id", TheAlarm.Id.ToString(CompasStaticVars.TheCultureInfo));
			}
			xmlWriter.WriteString(Name);
			xmlWriter.WriteEndElement();
		}

		public override string ToString()
		{
			return Time.ToString("u") + " " + SomeEnum.SeverityTypeToString(TheEventSeverityType) + " " + GroupNameConcat;
		}
	}
}
