/*
 * Describes a central CANopen node with four remotes. It recognises such a node from its software
 * string and builds the object-dictionary entries for the central unit and for each remote. The
 * central unit's entries sit at index 0x2001. Remote n sits at index 0x2001+n with the same
 * sub-index layout, so the same value on another remote is found by changing only the index. The
 * constructor creates every entry through InitOd before it marks the node as fully created.
 */
using System;
using CanOpenNodeType = ZalmeMex.Features.CanOpen.CanOpenNodeType;
using ZalmeMex.Inventory;
using ZalmeMex.Models;
using ZalmeMex.Monitoring;
using OdEntFloat = ZalmeMex.Features.CanOpen.OdEntries.OdEntFloat;

namespace ZalmeMex.CanOpen.Nodes
{
    public class NodeCentral : CanOpenNode
    {

        public OdEntUInt COTypeMonitoring;

        /// <summary>
        /// The five alarm slots take consecutive sub-indexes 0x02 to 0x06 of 0x2001. COAlarmSlot0
        /// gets 1 as its third numeric argument and the four grouped slots get 4.
        /// </summary>
        public OdEntUInt COAlarmSlot0;
        public OdEntUInt COAlarmSlot1To4;
        public OdEntUInt COAlarmSlot5To8;
        public OdEntUInt COAlarmSlot9To12;
        public OdEntUInt COAlarmSlot13To16;
        public OdEntUInt COStatusRack;
        public OdEntUInt COSettings;
        public OdEntFloat COTensionEntree;
        public OdEntUInt COTemperature;
        public OdEntUInt COSettingsDip1;
        public OdEntUInt COSettingsDip2;
        public OdEntUInt COOverrideRelays;

        /// <summary>
        /// Each remote has the same six entries in sub-indexes 0x01 to 0x06 of its own index, all
        /// assigned in InitOd.
        /// </summary>
        public OdEntUInt COTypeRemote1;
        public OdEntUInt COTensionEntreeRemote1;
        public OdEntUInt COTensionDeDesequilibre1;
        public OdEntUInt COTensionSortieRemote1;
        /// <summary>
        /// The remote temperatures are OdEntInt rather than OdEntUInt because InitOd reads them
        /// through OdIntDelegateIntFromSint8, a signed conversion whose result can be below zero.
        /// </summary>
        public OdEntInt COTemperatureRemote1;
        public OdEntUInt COAlarmeRemote1;

        public OdEntUInt COTypeRemote2;
        public OdEntUInt COTensionEntreeRemote2;
        public OdEntUInt COTensionDeDesequilibre2;
        public OdEntUInt COTensionSortieRemote2;
        public OdEntInt COTemperatureRemote2;
        public OdEntUInt COAlarmeRemote2;

        public OdEntUInt COTypeRemote3;
        public OdEntUInt COTensionEntreeRemote3;
        public OdEntUInt COTensionDeDesequilibre3;
        public OdEntUInt COTensionSortieRemote3;
        public OdEntInt COTemperatureRemote3;
        public OdEntUInt COAlarmeRemote3;

        public OdEntUInt COTypeRemote4;
        public OdEntUInt COTensionEntreeRemote4;
        public OdEntUInt COTensionDeDesequilibre4;
        public OdEntUInt COTensionSortieRemote4;
        public OdEntInt COTemperatureRemote4;
        public OdEntUInt COAlarmeRemote4;

        /// <summary>
        /// Every space is removed from both strings before the prefix test, so spacing never
        /// decides a match. For example, a SwInfo of "AB 12 x" matches a reference written "AB12".
        /// Anything after the reference, such as a revision, is ignored.
        /// </summary>
        public static bool NodeIsOfMyType(CanOpenNode anode)
        {
            return anode.SwInfo.Replace(" ", "").StartsWith(PellaNors.Cem03RemotePowerFeedingSystem.SoftwareReferenceNoRevision.Replace(" ", ""));
        }

        public NodeCentral(CompasGlobals compasMonitoringGlobals, CANOpen localCANOpen, DeviceInfoCanOpenNode dic)
            : base(compasMonitoringGlobals, localCANOpen, dic)
        {
            // InitOd runs before NodeFullyCreated is set, so once the flag is true every entry
            // that InitOd assigns already exists.
            InitOd();

            NodeFullyCreated = true;
            MyCanOpenNodeType = CanOpenNodeType.Central;
        }
        public void InitOd()
        {
            // Each entry gets this node, a label, an index, a sub-index, two numbers and a
            // conversion delegate. Most central entries have empty labels, and only VIn and T1 are
            // named. Sub-indexes 0x01, 0x07 and 0x0B to 0x0F of 0x2001 are not created here.
            COAlarmSlot0 = new OdEntUInt(this, "", 0x2001, 0x02, 1, 10000, SomeDelegates.OdUIntDelegateNothing);
            COAlarmSlot1To4 = new OdEntUInt(this, "", 0x2001, 0x03, 4, 10000, SomeDelegates.OdUIntDelegateNothing);
            COAlarmSlot5To8 = new OdEntUInt(this, "", 0x2001, 0x04, 4, 10000, SomeDelegates.OdUIntDelegateNothing);
            COAlarmSlot9To12 = new OdEntUInt(this, "", 0x2001, 0x05, 4, 10000, SomeDelegates.OdUIntDelegateNothing);
            COAlarmSlot13To16 = new OdEntUInt(this, "", 0x2001, 0x06, 4, 10000, SomeDelegates.OdUIntDelegateNothing);
            COSettings = new OdEntUInt(this, "", 0x2001, 0x08, 1, 10000, SomeDelegates.OdUIntDelegateNothing);
            // The input voltage is the only central entry read as a float, through
            // FloatDivideBy10FromUint16, with 2 as its third numeric argument. The other central
            // entries pass their raw value through OdUIntDelegateNothing.
            COTensionEntree = new OdEntFloat(this, "VIn", 0x2001, 0x09, 2, 10000, SomeDelegates.FloatDivideBy10FromUint16);
            COTemperature = new OdEntUInt(this, "T1", 0x2001, 0x0A, 1, 10000, SomeDelegates.OdUIntDelegateNothing);
            COOverrideRelays = new OdEntUInt(this, "", 0x2001, 0x10, 1, 10000, SomeDelegates.OdUIntDelegateNothing);

            // The labels carry the remote's number (R1 to R4), so the four remotes' entries have
            // distinct names. For example, R3Vin is index 0x2004, sub-index 0x02.
            COTypeRemote1 = new OdEntUInt(this, "R1Type", 0x2002, 0x01, 1, 10000, SomeDelegates.OdUIntDelegateNothing);
            COTensionEntreeRemote1 = new OdEntUInt(this, "R1Vin", 0x2002, 0x02, 2, 10000, SomeDelegates.OdUIntDelegateNothing);
            COTensionDeDesequilibre1 = new OdEntUInt(this, "R1Vd", 0x2002, 0x03, 2, 10000, SomeDelegates.OdUIntDelegateNothing);
            COTensionSortieRemote1 = new OdEntUInt(this, "R1Vout", 0x2002, 0x04, 2, 10000, SomeDelegates.OdUIntDelegateNothing);
            // The remote temperature is a single byte (third argument 1) converted as signed
            // 8-bit, unlike the central T1 entry, which is unsigned.
            COTemperatureRemote1 = new OdEntInt(this, "R1T1", 0x2002, 0x05, 1, 10000, SomeDelegates.OdIntDelegateIntFromSint8);
            // The alarm entries are the only ones given 2000 instead of 10000 as their last
            // numeric argument. This holds for all four remotes.
            COAlarmeRemote1 = new OdEntUInt(this, "R1A", 0x2002, 0x06, 4, 2000, SomeDelegates.OdUIntDelegateNothing);

            COTypeRemote2 = new OdEntUInt(this, "R2Type", 0x2003, 0x01, 1, 10000, SomeDelegates.OdUIntDelegateNothing);
            COTensionEntreeRemote2 = new OdEntUInt(this, "R2Vin", 0x2003, 0x02, 2, 10000, SomeDelegates.OdUIntDelegateNothing);
            COTensionDeDesequilibre2 = new OdEntUInt(this, "R2Vd", 0x2003, 0x03, 2, 10000, SomeDelegates.OdUIntDelegateNothing);
            COTensionSortieRemote2 = new OdEntUInt(this, "R2Vout", 0x2003, 0x04, 2, 10000, SomeDelegates.OdUIntDelegateNothing);
            COTemperatureRemote2 = new OdEntInt(this, "R2T1", 0x2003, 0x05, 1, 10000, SomeDelegates.OdIntDelegateIntFromSint8);
            COAlarmeRemote2 = new OdEntUInt(this, "R2A", 0x2003, 0x06, 4, 2000, SomeDelegates.OdUIntDelegateNothing);

            COTypeRemote3 = new OdEntUInt(this, "R3Type", 0x2004, 0x01, 1, 10000, SomeDelegates.OdUIntDelegateNothing);
            COTensionEntreeRemote3 = new OdEntUInt(this, "R3Vin", 0x2004, 0x02, 2, 10000, SomeDelegates.OdUIntDelegateNothing);
            COTensionDeDesequilibre3 = new OdEntUInt(this, "R3Vd", 0x2004, 0x03, 2, 10000, SomeDelegates.OdUIntDelegateNothing);
            COTensionSortieRemote3 = new OdEntUInt(this, "R3Vout", 0x2004, 0x04, 2, 10000, SomeDelegates.OdUIntDelegateNothing);
            COTemperatureRemote3 = new OdEntInt(this, "R3T1", 0x2004, 0x05, 1, 10000, SomeDelegates.OdIntDelegateIntFromSint8);
            COAlarmeRemote3 = new OdEntUInt(this, "R3A", 0x2004, 0x06, 4, 2000, SomeDelegates.OdUIntDelegateNothing);

            COTypeRemote4 = new OdEntUInt(this, "R4Type", 0x2005, 0x01, 1, 10000, SomeDelegates.OdUIntDelegateNothing);
            COTensionEntreeRemote4 = new OdEntUInt(this, "R4Vin", 0x2005, 0x02, 2, 10000, SomeDelegates.OdUIntDelegateNothing);
            COTensionDeDesequilibre4 = new OdEntUInt(this, "R4Vd", 0x2005, 0x03, 2, 10000, SomeDelegates.OdUIntDelegateNothing);
            COTensionSortieRemote4 = new OdEntUInt(this, "R4Vout", 0x2005, 0x04, 2, 10000, SomeDelegates.OdUIntDelegateNothing);
            COTemperatureRemote4 = new OdEntInt(this, "R4T1", 0x2005, 0x05, 1, 10000, SomeDelegates.OdIntDelegateIntFromSint8);
            COAlarmeRemote4 = new OdEntUInt(this, "R4A", 0x2005, 0x06, 4, 2000, SomeDelegates.OdUIntDelegateNothing);

        }
    }
}
