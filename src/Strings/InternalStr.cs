/*
 * Interns fixed text keys. New looks a text up in the static AllStrPr collection and returns the
 * registered instance, or creates and registers one, so callers that use New share one object per
 * distinct text. Each instance answers every IStrPtr member with its text unchanged, including
 * Translate, and reports a Valid state. The nested IntStrViews class and the static fields at the
 * end register the built-in keys during type initialization. IntStrPrtCollection keys each item by
 * its text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalmeMex.Entry;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.Features.Strings
{
    public class InternalStr : IStrPtr
    {
        private readonly string _str = "";

        /// <summary>
        /// Must stay declared before the static key fields below. Static initializers run in
        /// textual order, and those fields call New, which needs this collection to exist.
        /// </summary>
        public static IntStrPrtCollection AllStrPr = new IntStrPrtCollection();

        /// <summary>
        /// Format and provider are ignored; the stored text is returned as is.
        /// </summary>
        public string ToString(string format, IFormatProvider formatProvider) { return _str; }


        public InternalStr(string str)
        {
            _str = str;
        }
        public static InternalStr New(string str)
        {
            // The Contains check and the Add happen under one lock. Two threads asking for the
            // same text therefore get the same instance, and the collection, which rejects
            // duplicate keys, never sees a second Add for it.
            lock (AllStrPr)
            {
                if (AllStrPr.Contains(str))
                {
                    return AllStrPr[str];
                }

                InternalStr newStr = new InternalStr(str);
                AllStrPr.Add(newStr);
                return newStr;
            }
        }

        /// <summary>
        /// The key of that text if one was made, else null (no key is made).
        /// </summary>
        public static InternalStr FindOrNull(string str)
        {
            lock (AllStrPr)
            {
                return AllStrPr.Contains(str) ? AllStrPr[str] : null;
            }
        }

        /// <summary>
        /// The text itself, where a plain string is asked for.
        /// </summary>
        public static implicit operator string(InternalStr strPtr)
        {
            // A null key converts to a null string rather than throwing.
            return strPtr == null ? null : strPtr.Str;
        }

        public string Str { get {return _str;}  }
        public string Translate(string lang) { return _str; }
        /// <summary>
        /// Grows by one on each IncrementUsageCounter call; the setter is private, so only that
        /// method changes it.
        /// </summary>
        public UInt32 UsageCounter { get; private set; }
        public void IncrementUsageCounter() { ++UsageCounter; }
        public string ValueString { get { return _str; } }
        public object Obj { get { return _str; } }
        public EEntState EntState { get { return EEntState.Valid; } }

        /// <summary>
        /// Appends every internal string, one per line.
        /// </summary>
        public static void AppendInternaltrings(System.Text.StringBuilder strB)
        {
            lock (AllStrPr)
            {
                // Items come out in the order they were registered, each followed by CRLF.
                foreach (var str in AllStrPr)
                {
                    strB.Append(str.Str + "\r\n");
                }
            }
        }

        /// <summary>
        /// This class is initialized on its own first use; its calls to New also trigger
        /// InternalStr's static initialization if that has not run yet.
        /// </summary>
        public static class IntStrViews
        {
            public static List<InternalStr> List = new List<InternalStr>();

            public static InternalStr DescriptionTable                  = InternalStr.New("description_table");
            public static InternalStr AlarmTable                        = InternalStr.New("alarm_table");
            public static InternalStr EventTable                        = InternalStr.New("event_table");
            public static InternalStr DataTable                         = InternalStr.New("data_table");
            public static InternalStr DataRecordTable                   = InternalStr.New("data_record_table");
            public static InternalStr ConfigTable                       = InternalStr.New("config_table");
            public static InternalStr ControlTable                      = InternalStr.New("control_table");
            public static InternalStr AllTable                          = InternalStr.New("all_table");

            public static InternalStr Dashboard                         = InternalStr.New("dashboard");
            public static InternalStr DescriptionSummary                = InternalStr.New("description_summary");
            public static InternalStr DataSummary                       = InternalStr.New("data_summary");
            public static InternalStr ActiveAlarms                      = InternalStr.New("active_alarms");
            public static InternalStr LastEvents                        = InternalStr.New("last_events");
            public static InternalStr EquSummary                        = InternalStr.New("equ_summary");
            public static InternalStr BootloaderStatus                  = InternalStr.New("bootloader_status");
            public static InternalStr CanBusInformation                 = InternalStr.New("can_bus_information");
            public static InternalStr CanOpenNodes0                     = InternalStr.New("canopen_nodes0");
            public static InternalStr CanOpenNodes1                     = InternalStr.New("canopen_nodes1");
            public static InternalStr Rs485Information                  = InternalStr.New("RS485_bus_information");
            public static InternalStr EthernetDevices                   = InternalStr.New("ethernet_devices");
            public static InternalStr CanAvailableUpgrades              = InternalStr.New("can_available_upgrades");
            public static InternalStr UploadBootloaderFile              = InternalStr.New("uploade_bootloader_file");
            public static InternalStr EquipmentsWithActiveAlarms        = InternalStr.New("equipments_with_active_alarms");
            public static InternalStr AllActiveAlarms                   = InternalStr.New("global_active_alarms");
            public static InternalStr LastEventsSummary                 = InternalStr.New("global_events_summary");
            public static InternalStr Unknown                           = InternalStr.New("unknwon");

            /// <summary>
            /// Runs after the field initializers above, so every key exists when it is added. List
            /// gets only the 14 entries from DescriptionTable to EquSummary. The 12 keys from
            /// BootloaderStatus to Unknown are registered in AllStrPr but not listed here.
            /// </summary>
            static IntStrViews()
            {
                List.Add(DescriptionTable);
                List.Add(AlarmTable);
                List.Add(EventTable);
                List.Add(DataTable);
                List.Add(DataRecordTable);
                List.Add(ConfigTable);
                List.Add(ControlTable);
                List.Add(AllTable);
                List.Add(Dashboard);
                List.Add(DescriptionSummary);
                List.Add(DataSummary);
                List.Add(ActiveAlarms);
                List.Add(LastEvents);
                List.Add(EquSummary);
            }
        }

        public static InternalStr Description = InternalStr.New("description");
        public static InternalStr Alarm = InternalStr.New("alarm");
        public static InternalStr Event = InternalStr.New("event");
        public static InternalStr Data = InternalStr.New("data");
        public static InternalStr Config = InternalStr.New("config");
        public static InternalStr Control = InternalStr.New("control");

        /// <summary>
        /// Text matching is case-sensitive, so New("de") would create a separate key rather than
        /// return De.
        /// </summary>
        public static InternalStr De = 	InternalStr.New("DE");
        public static InternalStr Al = 	InternalStr.New("AL");
        public static InternalStr Ev = 	InternalStr.New("EV");
        public static InternalStr Da = 	InternalStr.New("DA");
        public static InternalStr Dr = 	InternalStr.New("DR");
        public static InternalStr Cf = 	InternalStr.New("CF");
        public static InternalStr Ct = 	InternalStr.New("CT");
        

    }

    public class IntStrPrtCollection : System.Collections.ObjectModel.KeyedCollection<String,InternalStr>
        {
        /// <summary>
        /// Keys an item by its text. Add throws on a text already present, which New avoids by
        /// checking Contains first.
        /// </summary>
        protected override string GetKeyForItem(InternalStr item) 
        { 
            return item.Str;
        }

        }
}

