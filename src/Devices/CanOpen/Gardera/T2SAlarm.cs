// The struct T2SAlarm, moved verbatim out of T2S_UI.cs: the old CanOpen/Nodes/NodeT2S and
// T2SInverterModule use it as well as the newer proxies of T2S_UI.cs.
using System;
using System.Collections.Generic;
using ZalmeMex.Elements;

namespace ZalmeMex.Devices.CanOpen.Gardera
{
    public struct T2SAlarm
    {
        public UInt32 AlarmIndex;
        public String StringId;
        public SomeEnum.SeverityType SeverityType;
        public int SeverityLevel;
        public String Help;
        public String AlarmGroup;
        public T2SAlarmType AlType;

        /// <summary>
        /// When a dictionary is given, a copy of this struct is registered under its alarm index. A
        /// repeated index makes Dictionary.Add throw ArgumentException. With a null dictionary only
        /// the value is built.
        /// </summary>
        public T2SAlarm(Dictionary<UInt32, T2SAlarm> dico, UInt32 anAlarmIndex, String aStringId, SomeEnum.SeverityType aSeverityType, int aSeverityLevel, String alarmGroup, T2SAlarmType alType,String anHelp)
        {
            this.AlarmIndex = anAlarmIndex;
            this.StringId = aStringId;
            this.SeverityType = aSeverityType;
            this.SeverityLevel = aSeverityLevel;
            this.AlarmGroup = alarmGroup;
            this.AlType = alType;
            this.Help = anHelp;

            if (dico != null)
                dico.Add(anAlarmIndex,this);
        }
    }
}
