/*
 * Models one MCU node on a CANopen bus as a set of object dictionary entries. It builds that set
 * from the node's software and license and gives typed views over the values. The constructor
 * passes the device info to the base class, then calls InitOd. InitOd creates every entry, adds
 * software-specific groups such as CalnoraOD and NiMhOd, and binds three TPDO handlers that
 * refresh the mode and alarm entries from received frames. Getters such as RectIsPresent, CfgValue
 * and the LVD flags decode bits of those entries, while WriteLvdLockCommand and
 * EnableMultipleStringMgmt set or write values for the node. NodeIsOfMyType and the two assignment
 * checks classify a node and decide whether it may act as master or slave, and Par002 turns the
 * configuration entries into a text script of SDODownload commands.
 */
namespace ZalmeMex.CanOpen.Nodes
{
    using System;
    using CanOpenNodeType = ZalmeMex.Features.CanOpen.CanOpenNodeType;
    using System.Runtime.CompilerServices;

    using ZalmeMex.Elements;
    using ZalmeMex.Inventory;
    using ZalmeMex.Models;
    using ZalmeMex.Monitoring;
    using ZalmeMex.Registration;
    using TpdoEnt = ZalmeMex.Features.CanOpen.OdEntries.TpdoEnt;
    using OdEntFloat = ZalmeMex.Features.CanOpen.OdEntries.OdEntFloat;

    public partial class NodeMcu : CanOpenNode
    {
        /// <summary>
        /// Values the MCU gives in its DC mode entries (the numbering of SomeEnum.DCMode: Psu,
        /// running on the battery, is the mains failure mode).
        /// </summary>
        public static class OmcDefinitions
        {
            public enum DcMode : uint
            {
                Float = 0,
                Psu = 3
            }
        }

        /// <summary>
        /// Values of CodcMode: 4 is a slave MCU of a system with CODC (the mode CanBeAssignedAsSlave
        /// asks for and CanBeAssignedAsMaster refuses).
        /// </summary>
        public enum CodcModeSystem : uint
        {
            /// <summary>
            /// CanBeAssignedAsSlave and CanBeAssignedAsMaster compare CodcMode.Value with the
            /// literal 4, not with this member, so changing the number here does not change those
            /// checks.
            /// </summary>
            SYSTEM_WITH_CODEC = 4
        }

        /// <summary>
        /// Refreshed in two ways: by its own read and by every TPDO1 frame through pdo1OnReceived.
        /// Both assignment checks require it to be Valid before they look at anything else.
        /// </summary>
        public OdEntUInt CodcMode;
        /// <summary>
        /// Only TPDO1 frames of length 2 carry this value; a 1-byte frame leaves it as it was.
        /// </summary>
        public OdEntUInt CoPreviousDcMode;
        public OdEntUInt CoNumberRectMax;
        public OdEntUInt CoNumberRectPresent;
        public OdEntUInt CoNumberRectAbsent;
        public OdEntUInt CoNumberRectActive;
        public OdEntUInt CoNumberRectRemoteOff;
        public OdEntUInt CoNumberRectDcFail;
        public OdEntUInt CoNumberRectOvt;
        public OdEntUInt CoNumberRectAcFail;
        public OdEntUInt CoMinutesSinceLastAcFailEnd;
        public OdEntUInt CoMinutesSinceLastAcFailBegin;
        public OdEntUInt CoBatteryTestState;
        public OdEntFloat CoBatteryChargeCapacity;
        public OdEntUInt CoCalculatedMinutesAutonomy;
        public OdEntInt CoActualBatteryCurrentIntegrationAs;
        public OdEntFloat CoVbus;
        public OdEntFloat CoVBat1;
        public OdEntFloat CoVBat2;
        public OdEntFloat CoVBat3;
        public OdEntFloat CoIRectifiers;
        public OdEntFloat CoIBat;
        public OdEntFloat CoTempBat;
        public OdEntFloat CoTempAmb;
        public OdEntFloat CoRelHumidity;
        /// <summary>
        /// RectOutputCurrent maps numbers 1 to 6 onto the first six of these fields, and
        /// SetNumberOfAnalogRectifierCurrent sets the RefreshTimeMs of all eight.
        /// </summary>
        public OdEntFloat CoRectIout1;
        public OdEntFloat CoRectIout2;
        public OdEntFloat CoRectIout3;
        public OdEntFloat CoRectIout4;
        public OdEntFloat CoRectIout5;
        public OdEntFloat CoRectIout6;
        public OdEntFloat CoRectIout7;
        public OdEntFloat CoRectIout8;
        /// <summary>
        /// Bit field read by CfgValue (bits 13 and 14), BackPanel2IsClearTo0 (bit 18) and Dig09 to
        /// Dig11 (bits 20 to 22).
        /// </summary>
        public OdEntUInt CoDigitalInputs;
        /// <summary>
        /// In each of these vectors, and in CoRectRemoteOff, bit n-1 stands for rectifier n in the
        /// RectIs methods; only the low eight bits are ever tested.
        /// </summary>
        public OdEntUInt CoRectPresent;
        public OdEntUInt CoRectDcFail;
        public OdEntUInt CoRectOvt;
        public OdEntUInt CoRectAcFail;
        public OdEntUInt CoVectorRelays;
        public OdEntUInt CoRectRemoteOff;
        /// <summary>
        /// Holds the LVD command bits that WriteLvdLockCommand assigns and that MustUnlockLvd,
        /// MustOpenLvd and MustCommandPld read back.
        /// </summary>
        public OdEntUInt CoLvdComUnLock;
        public OdEntUInt CoOpNetRelayOutputs;
        /// <summary>
        /// Four-element arrays, created only when the software matches Adio12Mcu; otherwise they
        /// stay null.
        /// </summary>
        public OdEntUInt[] CoOpNetBattCap;
        public OdEntFloat[] CoOpNetBattCurr;
        /// <summary>
        /// Created only for Adio12Mcu software, together with the arrays above;
        /// EnableMultipleStringMgmt writes to it.
        /// </summary>
        public OdEntUInt CoOpNetMultipleStringManagementStatus;
        public OdEntUInt CoSetFactoryAccess;
        public OdEntFloat CoVSetpoint;
        public OdEntFloat CoIBatSetpoint;
        public OdEntFloat CoVError;
        public OdEntFloat CoIError;
        public OdEntUInt CoPwm;
        public OdEntUInt CoDebugTimerMsLooptimeDuration;
        public OdEntUInt CoDebugTimerMsLooptimeDurationMax;
        public OdEntUInt CoDebugTimerMsLooptimeDurationMin;
        public OdEntUInt CoDebugTimerMsLooptimeDurationTest;
        public OdEntUInt CoDebugIBatAdc;
        public OdEntUInt CoDebugIBatHighResAdc;
        public OdEntUInt CoConfSoftSpecificId;
        public OdEntFloat CoConfVbusFloat25;
        public OdEntFloat CoConfVbusExtraLow;
        public OdEntFloat CoConfVbusExtraLowHyst;
        public OdEntFloat CoConfVbusLow;
        public OdEntFloat CoConfVbusLowHyst;
        public OdEntFloat CoConfVbusHigh;
        public OdEntFloat CoConfVbusHighHyst;
        public OdEntFloat CoConfVbusExtraHigh;
        public OdEntFloat CoConfVbusExtraHighHyst;
        public OdEntFloat CoConfVbusLvdDisconnectVoltage;
        /// <summary>
        /// Created only on MCU300Vdc software whose two-character version suffix parses to a number
        /// above 4; null otherwise.
        /// </summary>
        public OdEntUInt CoConfVbusLvdDisconnectDelay;
        public OdEntInt CoConfTempCompensationSlope;
        public OdEntFloat CoConfTempCompensationMaxPositiveTempCompensation;
        public OdEntFloat CoConfTempCompensationMaxNegativeTempCompensation;
        public OdEntFloat CoConfBatIChargeLim;
        public OdEntFloat CoConfBatTempLow;
        public OdEntFloat CoConfBatTempHigh;
        public OdEntFloat CoConfBatTempHysteresis;
        public OdEntFloat CoConfBatCapacity;
        public OdEntFloat CoConfBatIsDischargingCurrent;
        public OdEntFloat CoConfBatIsDischargingCurrentHyst;
        public OdEntFloat CoConfConfShuntCurrentMax1;
        public OdEntFloat CoConfConfShuntOffset;
        /// <summary>
        /// Created only on MCU300Vdc software.
        /// </summary>
        public OdEntUInt CoConfNumberOfString;
        public OdEntBool CoConfBoostBoostAutomatic;
        public OdEntFloat CoConfBoostActivationLowVoltage;
        public OdEntFloat CoConfBoostTerminationVoltage;
        public OdEntFloat CoConfBoostTerminationCurrent;
        public OdEntUInt CoConfBoostTerminationTime;
        public OdEntUInt CoConfigBatTestDaysPeriod;
        public OdEntFloat CoConfigBatTestDischargeRatioCapacity;
        public OdEntFloat CoConfigBatTestEndVoltage;
        public OdEntFloat CoConfigBatTestDischargeCurrent;
        public OdEntFloat CoConfigBatTestDischargeCurrentMin;
        public OdEntUInt CoConfigBatTestTimeOut;
        public OdEntUInt CoConfigBatTestOnlyAfterNoAcFailMinutes;
        public OdEntUInt CoConfigDigitalInputsAlarmValue;
        public OdEntUInt CoConfigMinimalNumberOfRectifiers;
        public OdEntFloat CoConfigAmbTempLow;
        public OdEntFloat CoConfigAmbTempHigh;
        public OdEntFloat CoConfigAmbTempHysteresis;
        /// <summary>
        /// Filled both by its own read and by TPDO2 frames, which pdo2OnReceived assembles
        /// little-endian before calling NewRefresh.
        /// </summary>
        public OdEntUInt CoAlarmStateVector;
        /// <summary>
        /// The 0x2031 subindex of each relay entry equals the number in its name (1 to 14, 17 to
        /// 23, 25 to 32). AppendPar002 writes all of them in that order.
        /// </summary>
        public OdEntUInt CoRelAl01DcBusExtraLow;
        public OdEntUInt CoRelAl02DcBusLow;
        public OdEntUInt CoRelAl03DcBusHigh;
        public OdEntUInt CoRelAl04DcBusExtraHigh;
        public OdEntUInt CoRelAl05BusVoltageSenseFailure;
        public OdEntUInt CoRelAl06MainsFailure;
        public OdEntUInt CoRelAl07PartialMainsFailure;
        public OdEntUInt CoRelAl08MainsLow;
        public OdEntUInt CoRelAl09MainsHigh;
        public OdEntUInt CoRelAl10OneRectifierFailure;
        public OdEntUInt CoRelAl11MoreThanOneRectifierFailure;
        public OdEntUInt CoRelAl12MissingRectifiers;
        public OdEntUInt CoRelAl13LastBatTestFailed;
        public OdEntUInt CoRelAl14BatteryOnDischarge;
        public OdEntUInt CoRelAl17LvdOpened;
        public OdEntUInt CoRelAl18BatTempTooHigh;
        public OdEntUInt CoRelAl19BatTempTooLow;
        public OdEntUInt CoRelAl20BattTempSensorFailure;
        public OdEntUInt CoRelAl21AmbTempTooHigh;
        public OdEntUInt CoRelAl22AmbTempTooLow;
        public OdEntUInt CoRelAl23AmbTempSensorFailure;
        public OdEntUInt CoRelAl25DigIn1;
        public OdEntUInt CoRelAl26DigIn2;
        public OdEntUInt CoRelAl27DigIn3;
        public OdEntUInt CoRelAl28DigIn4;
        public OdEntUInt CoRelAl29DigIn5;
        public OdEntUInt CoRelAl30DigIn6;
        public OdEntUInt CoRelAl31DigIn7;
        public OdEntUInt CoRelAl32DigIn8;
        /// <summary>
        /// Function entries of 0x2040 and 0x2041: each is created with 0 in the same argument
        /// position where the polled entries carry 5000 or more.
        /// </summary>
        public OdEntUInt CoReturnFloatMode;
        public OdEntUInt CoStartBatteryTest;
        public OdEntUInt CoForceBatteryTest;
        public OdEntUInt CoStartBoost;
        public OdEntUInt CoSaveConfig;
        public OdEntUInt CoLoadFactoryConfig;
        public OdEntUInt CoLoadCustomerConfig;
        public OdEntUInt CoCorrectIBatOffset;
        public OdEntUInt CoResetBatCurrentIntegration;
        public OdEntUInt CoResetLastBatTestState;
        public OdEntUInt CoSetCounterDig4;
        public OdEntUInt CoCounterDig4;
        public OdEntUInt CoResetCompas;
        public OdEntUInt CoHeartbeatCompas;
        public OdEntUInt CoCompasHeartbeatTimeOut;
        public OdEntUInt CoCompasHeartbeatTimeOutCounter;
        public OdEntFloat CoCompasVoltageSetpoint;
        public OdEntFloat CoCompasVoltageSetpointOffset;
        /// <summary>
        /// Created only on MCU300Vdc software, as are the Compas reset counters below; on other
        /// software these fields are null.
        /// </summary>
        public OdEntUInt CoBootupRcon;
        public OdEntUInt CoBootupStkptr;
        public OdEntUInt CoTimerMinute;
        public OdEntUInt CoCompasResetCounter;
        public OdEntUInt CoCompasLastResetTime;
        public OdEntUInt CoCompasResetTotalCounter;
        public OdEntUInt CoResetCompasResetCounter;

        /// <summary>
        /// CanBeAssignedAsMaster returns false while this is true, whatever CodcMode holds.
        /// </summary>
        public bool IsAssignedAsSlave;

        /// <summary>
        /// Non-null only on MCU300Vdc software.
        /// </summary>
        public CalnoraOD CalnoraOd;

        /// <summary>
        /// Non-null only on MCU0348M4NG or MCU0948M4NG software.
        /// </summary>
        public NiMhOd NiMhOD;
        /// <summary>
        /// Two-stage test on a node that already exists. Node ids 101 to 110 inclusive pass the
        /// range check, so 100 and 111 fail it. The node's software must then match at least one
        /// product in PellaNors.ListProductMCU.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool NodeIsOfMyType(CanOpenNode anode)
        {
            // The range check comes first, so a node outside it never reaches the product loop.
            if ((anode.MyNodeId <= 100) || (anode.MyNodeId > 110))
            {
                return false;
            }
            // Returns on the first product that matches; an empty product list, or no match, gives
            // false.
            foreach (PellaNorMCU aphProduct in PellaNors.ListProductMCU)
            {
                if (anode.IsMatchingSoftwareOfProduct(aphProduct))
                {
                    return true;
                }
            }

            return false;
        }

        #region Init
        /// <summary>
        /// Builds the node through the base class, marks it as an MCU node that sends one message
        /// at a time, and creates all its entries through InitOd.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public NodeMcu(
            CompasGlobals compasMonitoringGlobals,
            CANOpen localCANOpen,
            DeviceInfoCanOpenNode deviceInfo)
            : base(compasMonitoringGlobals, localCANOpen, deviceInfo)
        {
            // InitOd reads SwInfo to choose its entries, so it runs after the base
            // constructor has taken the device info.
            OneMessageAtTheTime = true;
            MyCanOpenNodeType = CanOpenNodeType.MCU;
            // NodeFullyCreated is already true while InitOd adds the entries, because it is set
            // before the call.
            NodeFullyCreated = true;
            InitOd();
        }
        #endregion

        /// <summary>
        /// A node qualifies for master only after CodcMode has been read. CoDigitalInputs and
        /// CoConfSoftSpecificId must each have been read or answered with a non-zero SDO abort
        /// code, so a node that refuses those reads still counts as answered. Example: CodcMode
        /// valid at 2, digital inputs valid, soft ID aborted, not a slave: true. The same with
        /// CodcMode 4 gives false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CanBeAssignedAsMaster()
        {
            if (CodcMode.Valid)
            {
                // A non-zero SdoAbortErrorCode stands in for Valid here, so a node that refused
                // the digital input read can still become master.
                if (CoDigitalInputs.Valid || (CoDigitalInputs.SdoAbortErrorCode != 0))
                {
                    if (CoConfSoftSpecificId.Valid || (CoConfSoftSpecificId.SdoAbortErrorCode != 0))
                    {
                        // Mode 4 and an existing slave assignment both block the master role.
                        if ((CodcMode.Value != 4) && !IsAssignedAsSlave)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Stricter than CanBeAssignedAsMaster on the digital inputs: CoDigitalInputs must be
        /// Valid, and an SDO abort is not enough. CoConfSoftSpecificId may still be valid or
        /// aborted. Master needs CodcMode other than 4 and slave needs exactly 4, so the two
        /// methods never both return true for the same state.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CanBeAssignedAsSlave()
        {
            if (CodcMode.Valid && CoDigitalInputs.Valid)
            {
                if (CoConfSoftSpecificId.Valid || (CoConfSoftSpecificId.SdoAbortErrorCode != 0))
                {
                    // Only mode 4 qualifies; any other mode, even with all entries valid, gives
                    // false.
                    if (CodcMode.Value == 4)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Sets RefreshTimeMs to 5000 for the first number rectifier output currents and to 0 for
        /// the rest. Example: 3 gives CoRectIout1 to 3 the value 5000 and CoRectIout4 to 8 the
        /// value 0. A value of 0 sets all eight to 0, which InitOd does on MCU300Vdc software.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetNumberOfAnalogRectifierCurrent(uint number)
        {
            // Any exception while setting the entries, such as a field that is still null, is
            // caught and dropped. The entries set before the failure keep their new value and the
            // later ones keep their old one.
            try
            {
                // A number of 9 or more leaves every entry unchanged.
                if ((number >= 0) && (number < 9))
                {
                    // Rectifiers must be updatede only If they are valid
                    CoRectIout1.RefreshTimeMs = ((number >= 1) ? 5000 : 0);
                    CoRectIout2.RefreshTimeMs = ((number >= 2) ? 5000 : 0);
                    CoRectIout3.RefreshTimeMs = ((number >= 3) ? 5000 : 0);
                    CoRectIout4.RefreshTimeMs = ((number >= 4) ? 5000 : 0);
                    CoRectIout5.RefreshTimeMs = ((number >= 5) ? 5000 : 0);
                    CoRectIout6.RefreshTimeMs = ((number >= 6) ? 5000 : 0);
                    CoRectIout7.RefreshTimeMs = ((number >= 7) ? 5000 : 0);
                    CoRectIout8.RefreshTimeMs = ((number >= 8) ? 5000 : 0);
                }
            }
            catch (Exception)
            {
            }
        }

        #region init od entries
        /// <summary>
        /// Creates every entry of the node, grouped by index, and adds groups that depend on the
        /// software in SwInfo or on the license. Callers must expect null for any entry created
        /// under a condition. After the node and key, each constructor takes the index, subindex
        /// and byte length, which Par002Line reads back through Index, SubIndex and Length,
        /// followed by two more values and a decoding delegate.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitOd()
        {
            #region 0x2000
            CodcMode = new OdEntUInt(this, "Mode", 0x2000, 1, 1, 5000, SomeDelegates.OdUIntDelegateNothing);
            CoPreviousDcMode = new OdEntUInt(this, "PMode", 0x2000, 2, 1, 20000, SomeDelegates.OdUIntDelegateNothing);
            CoNumberRectMax = new OdEntUInt(this, "NumRectMax", 0x2000, 3, 1, 30000, SomeDelegates.OdUIntDelegateNothing);
            CoNumberRectPresent = new OdEntUInt(this, "NumRectPres", 0x2000, 4, 1, 5000, SomeDelegates.OdUIntDelegateNothing);
            CoNumberRectAbsent = new OdEntUInt(this, "NumRectAbs", 0x2000, 5, 1, 5000, SomeDelegates.OdUIntDelegateNothing);
            CoNumberRectActive = new OdEntUInt(this, "NumRectActive", 0x2000, 6, 1, 5000, SomeDelegates.OdUIntDelegateNothing);
            CoNumberRectRemoteOff = new OdEntUInt(this, "NumRectRemOff", 0x2000, 7, 1, 5000, SomeDelegates.OdUIntDelegateNothing);
            CoNumberRectDcFail = new OdEntUInt(this, "NumRectDcFail", 0x2000, 8, 1, 5000, SomeDelegates.OdUIntDelegateNothing);
            CoNumberRectOvt = new OdEntUInt(this, "NumRectOvt", 0x2000, 9, 1, 5000, SomeDelegates.OdUIntDelegateNothing);
            CoNumberRectAcFail = new OdEntUInt(this, "NumRectAcFail", 0x2000, 10, 1, 5000, SomeDelegates.OdUIntDelegateNothing);
            CoMinutesSinceLastAcFailEnd = new OdEntUInt(this, "MinSinceAcFailEnd", 0x2000, 11, 4, 5000, SomeDelegates.OdUIntDelegateNothing);
            CoMinutesSinceLastAcFailBegin = new OdEntUInt(this, "MinSinceAcFailStart", 0x2000, 12, 4, 5000, SomeDelegates.OdUIntDelegateNothing);
            // Subindices 0x13 to 0x16 of index 0x2000 are added later, by NiMhOd or by the
            // CoOpNetBattCap loop, depending on the software.
            CoBatteryTestState = new OdEntUInt(this, "BatTestState", 0x2000, 0x0e, 1, 5000, SomeDelegates.OdUIntDelegateNothing);
            CoBatteryChargeCapacity = new OdEntFloat(this, "BatChargeCap", 0x2000, 0x10, 2, 5000, SomeDelegates.FloatDivideBy100FromUint16);
            CoCalculatedMinutesAutonomy = new OdEntUInt(this, "BatMinAutonomy", 0x2000, 0x11, 2, 5000, SomeDelegates.OdUIntDelegateNothing);
            CoActualBatteryCurrentIntegrationAs = new OdEntInt(this, "BattCurrIntAs", 0x2000, 0x12, 4, 5000, SomeDelegates.OdIntDelegateIntFromSint32);

            #endregion

            #region 0x2001
            // The bus voltage and the two currents below carry 2000 in the argument where the
            // other measurements of this group carry 5000.
            CoVbus = new OdEntFloat(this, "VBus", 0x2001, 1, 2, 2000, SomeDelegates.FloatDivideBy100FromUint16);
            CoVBat1 = new OdEntFloat(this, "V1", 0x2001, 2, 2, 5000, SomeDelegates.FloatDivideBy100FromUint16);
            CoVBat2 = new OdEntFloat(this, "V2", 0x2001, 3, 2, 5000, SomeDelegates.FloatDivideBy100FromUint16);
            CoVBat3 = new OdEntFloat(this, "V3", 0x2001, 4, 2, 5000, SomeDelegates.FloatDivideBy100FromUint16);
            CoIRectifiers = new OdEntFloat(this, "IRect", 0x2001, 5, 2, 2000, SomeDelegates.FloatFromSint16DivBy10);
            CoIBat = new OdEntFloat(this, "IBat", 0x2001, 6, 2, 2000, SomeDelegates.FloatFromSint16DivBy10);
            CoTempBat = new OdEntFloat(this, "T1", 0x2001, 7, 2, 5000, SomeDelegates.FloatFromSint16DivBy10);
            CoTempAmb = new OdEntFloat(this, "T2", 0x2001, 8, 2, 5000, SomeDelegates.FloatFromSint16DivBy10);

            CoRelHumidity = new OdEntFloat(this, "H1", 0x2001, 0x11, 2, 8000, SomeDelegates.FloatDivideBy10FromUint16);
            #endregion

            #region 0x2004
            CoRectIout1 = new OdEntFloat(this, "IR1", 0x2004, 1, 2, 5000, SomeDelegates.FloatDivideBy10FromUint16);
            CoRectIout2 = new OdEntFloat(this, "IR2", 0x2004, 2, 2, 5000, SomeDelegates.FloatDivideBy10FromUint16);
            CoRectIout3 = new OdEntFloat(this, "IR3", 0x2004, 3, 2, 5000, SomeDelegates.FloatDivideBy10FromUint16);
            CoRectIout4 = new OdEntFloat(this, "IR4", 0x2004, 4, 2, 5000, SomeDelegates.FloatDivideBy10FromUint16);
            CoRectIout5 = new OdEntFloat(this, "IR5", 0x2004, 5, 2, 5000, SomeDelegates.FloatDivideBy10FromUint16);
            CoRectIout6 = new OdEntFloat(this, "IR6", 0x2004, 6, 2, 5000, SomeDelegates.FloatDivideBy10FromUint16);
            // IR7 and IR8 start with 0 in that argument, while IR1 to IR6 start with 5000;
            // SetNumberOfAnalogRectifierCurrent can change all eight later.
            CoRectIout7 = new OdEntFloat(this, "IR7", 0x2004, 7, 2, 0, SomeDelegates.FloatDivideBy10FromUint16);
            CoRectIout8 = new OdEntFloat(this, "IR8", 0x2004, 8, 2, 0, SomeDelegates.FloatDivideBy10FromUint16);
            // On MCU300Vdc software the 0x2002 entries are added and polling of all eight
            // rectifier output currents is set to 0. CalnoraOd stays null for every other software.
            if (PellaNors.MCU300Vdc.SoftwareIsMatching(SwInfo))
            {
                CalnoraOd = new CalnoraOD(this);
                // Runs after all eight CoRectIout entries exist, since it writes their
                // RefreshTimeMs. Called earlier, it would hit null fields, and its catch would
                // hide that.
                SetNumberOfAnalogRectifierCurrent(0);
            }
            #endregion

            #region 0x2005
            // The digital input and rectifier vectors are 4-byte entries.
            CoDigitalInputs = new OdEntUInt(this, "DI", 0x2005, 1, 4, 2000, SomeDelegates.OdUIntDelegateNothing);
            CoRectPresent = new OdEntUInt(this, "VectRectPres", 0x2005, 2, 4, 2000, SomeDelegates.OdUIntDelegateNothing);
            CoRectDcFail = new OdEntUInt(this, "VectDcFail", 0x2005, 3, 4, 2000, SomeDelegates.OdUIntDelegateNothing);
            CoRectOvt = new OdEntUInt(this, "VectRectOvt", 0x2005, 4, 4, 4000, SomeDelegates.OdUIntDelegateNothing);
            CoRectAcFail = new OdEntUInt(this, "VectRectAcFail", 0x2005, 5, 4, 2000, SomeDelegates.OdUIntDelegateNothing);
            #endregion

            #region 0x2006
            CoVectorRelays = new OdEntUInt(this, "VectRelays", 0x2006, 1, 1, 5000, SomeDelegates.OdUIntDelegateNothing);
            CoRectRemoteOff = new OdEntUInt(this, "VectRectRemOff", 0x2006, 2, 1, 5000, SomeDelegates.OdUIntDelegateNothing);
            CoLvdComUnLock = new OdEntUInt(this, "LvdComUnlock", 0x2006, 3, 1, 10000, SomeDelegates.OdUIntDelegateNothing);
            #endregion

            #region 0x2008
            CoSetFactoryAccess = new OdEntUInt(this, "SetFactAcc", 0x2008, 1, 2, 0, SomeDelegates.OdUIntDelegateNothing);
            #endregion

            #region 0x2009
            CoCounterDig4 = new OdEntUInt(this, "DIC4", 0x2009, 4, 4, 5000, SomeDelegates.OdUIntDelegateNothing);
            #endregion

            #region 0x200E
            // On MCU300Vdc software this also adds the bootup entries and a minute timer. The
            // timer sits at index 0x200f even though this block is grouped under 0x200E.
            if (PellaNors.MCU300Vdc.SoftwareIsMatching(SwInfo))
            {
                CoBootupRcon = new OdEntUInt(this, "bootupRCON", 0x200e, 13, 1, 120000, SomeDelegates.OdUIntDelegateNothing);
                CoBootupStkptr = new OdEntUInt(this, "bootupSTKPTR", 0x200e, 14, 1, 120000, SomeDelegates.OdUIntDelegateNothing);
                CoTimerMinute = new OdEntUInt(this, "timerMinute", 0x200f, 7, 4, 60000, SomeDelegates.OdUIntDelegateNothing);
            }
            #endregion

            #region 0x2011
            CoConfSoftSpecificId = new OdEntUInt(this, "SoftSpecId", 0x2011, 1, 4, 5000, SomeDelegates.OdUIntDelegateNothing);
            #endregion

            #region 0x200F
            // These entries need the Debug license option; on a node without it every field from
            // CoVSetpoint to CoDebugIBatHighResAdc stays null.
            if (CompasMonitoringGlobals.MyLicense.HasOption(LicInfo.Debug))
            {
                CoVSetpoint = new OdEntFloat(this, "VBusRqst", 0x200F, 1, 2, 0, SomeDelegates.FloatDivideBy100FromUint16);
                CoIBatSetpoint = new OdEntFloat(this, "IbatRqst", 0x200F, 2, 2, 0, SomeDelegates.FloatFromSint16DivBy10);
                CoVError = new OdEntFloat(this, "VError", 0x200F, 3, 2, 0, SomeDelegates.FloatFromSint16DivBy100);
                CoIError = new OdEntFloat(this, "IError", 0x200F, 4, 2, 0, SomeDelegates.FloatFromSint16DivBy10);
                CoPwm = new OdEntUInt(this, "VPwm", 0x200F, 5, 2, 0, SomeDelegates.OdUIntDelegateNothing);
                CoDebugTimerMsLooptimeDuration = new OdEntUInt(this, "", 0x200F, 8, 2, 0, SomeDelegates.OdUIntDelegateNothing);
                CoDebugTimerMsLooptimeDurationMax = new OdEntUInt(this, "", 0x200F, 9, 2, 0, SomeDelegates.OdUIntDelegateNothing);
                CoDebugTimerMsLooptimeDurationMin = new OdEntUInt(this, "", 0x200F, 10, 2, 0, SomeDelegates.OdUIntDelegateNothing);
                CoDebugTimerMsLooptimeDurationTest = new OdEntUInt(this, "", 0x200F, 11, 2, 0, SomeDelegates.OdUIntDelegateNothing);
                CoDebugIBatAdc = new OdEntUInt(this, "", 0x200F, 16, 2, 2000, SomeDelegates.OdUIntDelegateNothing);
                CoDebugIBatHighResAdc = new OdEntUInt(this, "", 0x200F, 17, 2, 2000, SomeDelegates.OdUIntDelegateNothing);
            }
            #endregion

            #region 0x2021
            CoConfVbusFloat25 = new OdEntFloat(this, "CfVbusFloat", 0x2021, 0x01, 2, 20000, SomeDelegates.FloatDivideBy100FromUint16);
            CoConfVbusExtraLow = new OdEntFloat(this, "CfVbusExLow", 0x2021, 0x02, 2, 20000, SomeDelegates.FloatDivideBy100FromUint16);
            CoConfVbusExtraLowHyst = new OdEntFloat(this, "CfVbusExLowHyst", 0x2021, 0x03, 2, 20000, SomeDelegates.FloatDivideBy100FromUint16);
            CoConfVbusLow = new OdEntFloat(this, "CfVbusLow", 0x2021, 0x04, 2, 20000, SomeDelegates.FloatDivideBy100FromUint16);
            CoConfVbusLowHyst = new OdEntFloat(this, "CfVbusLowHyst", 0x2021, 0x05, 2, 20000, SomeDelegates.FloatDivideBy100FromUint16);
            CoConfVbusHigh = new OdEntFloat(this, "CfVbusHigh", 0x2021, 0x06, 2, 20000, SomeDelegates.FloatDivideBy100FromUint16);
            CoConfVbusHighHyst = new OdEntFloat(this, "CfVbusHighHyst", 0x2021, 0x07, 2, 20000, SomeDelegates.FloatDivideBy100FromUint16);
            CoConfVbusExtraHigh = new OdEntFloat(this, "CfVbusExHigh", 0x2021, 0x08, 2, 20000, SomeDelegates.FloatDivideBy100FromUint16);
            CoConfVbusExtraHighHyst = new OdEntFloat(this, "CfVbusExHighHyst", 0x2021, 0x09, 2, 20000, SomeDelegates.FloatDivideBy100FromUint16);
            CoConfVbusLvdDisconnectVoltage = new OdEntFloat(this, "CfVLvdDisc", 0x2021, 0x0a, 2, 20000, SomeDelegates.FloatDivideBy100FromUint16);
            // The version comes from the last two characters of SwInfo, so SwInfo must hold at
            // least two characters or Substring throws.
            if (PellaNors.MCU300Vdc.SoftwareIsMatching(SwInfo))
            {
                // Starts at 0, so unless TryParseAndWriteUInt8 writes a larger number, the delay
                // entry is skipped. Example: a suffix parsed as 5 creates
                // CoConfVbusLvdDisconnectDelay; one parsed as 4 does not.
                byte mcuVersion = 0;
                SomeFunctions.TryParseAndWriteUInt8(SwInfo.Substring(SwInfo.Length - 2, 2), ref mcuVersion, 0, 0x63);
                if (mcuVersion > 4)
                {
                    CoConfVbusLvdDisconnectDelay = new OdEntUInt(this, "CfVLvdDelay", 0x2021, 0x0b, 4, 20000, SomeDelegates.OdUIntDelegateNothing);
                }
            }
            #endregion

            #region 0x2022
            CoConfTempCompensationSlope = new OdEntInt(this, "CfTempCompSlope", 0x2022, 1, 2, 20000, SomeDelegates.OdIntDelegateIntFromSint16);
            CoConfTempCompensationMaxPositiveTempCompensation = new OdEntFloat(this, "CfTempCompMax", 0x2022, 2, 2, 20000, SomeDelegates.FloatDivideBy100FromUint16);
            CoConfTempCompensationMaxNegativeTempCompensation = new OdEntFloat(this, "CfTempCompMin", 0x2022, 3, 2, 20000, SomeDelegates.FloatDivideBy100FromSint16);
            #endregion

            #region 0x2023
            CoConfBatIChargeLim = new OdEntFloat(this, "CfgBatChargeLim", 0x2023, 1, 2, 20000, SomeDelegates.FloatDivideBy10FromUint16);
            CoConfBatCapacity = new OdEntFloat(this, "CfgBatCap", 0x2023, 2, 2, 20000, SomeDelegates.FloatDivideBy10FromUint16);
            CoConfBatTempLow = new OdEntFloat(this, "CfgTempLow", 0x2023, 3, 2, 20000, SomeDelegates.FloatFromSint16DivBy10);
            CoConfBatTempHigh = new OdEntFloat(this, "CfgTempHigh", 0x2023, 4, 2, 20000, SomeDelegates.FloatFromSint16DivBy10);
            CoConfBatTempHysteresis = new OdEntFloat(this, "CfgTempHyst", 0x2023, 5, 2, 20000, SomeDelegates.FloatFromSint16DivBy10);
            CoConfBatIsDischargingCurrent = new OdEntFloat(this, "CfgIsDischCurr", 0x2023, 6, 2, 20000, SomeDelegates.FloatFromSint16DivBy10);
            CoConfBatIsDischargingCurrentHyst = new OdEntFloat(this, "CfgIsDischCurrHyst", 0x2023, 7, 2, 20000, SomeDelegates.FloatFromSint16DivBy10);
            CoConfConfShuntCurrentMax1 = new OdEntFloat(this, "CfgShuntMax", 0x2023, 8, 2, 20000, SomeDelegates.FloatFromSint16DivBy10);
            CoConfConfShuntOffset = new OdEntFloat(this, "CfgShuntMOffset", 0x2023, 10, 2, 20000, SomeDelegates.FloatFromSint16DivBy10);

            if (PellaNors.MCU300Vdc.SoftwareIsMatching(SwInfo))
            {
                CoConfNumberOfString = new OdEntUInt(this, "CfgNumberOfString", 0x2023, 11, 1, 20000, SomeDelegates.OdUIntDelegateNothing);
            }
            #endregion

            #region 0x2024
            // The only OdEntBool entry of the node; its constructor takes no decoding delegate.
            CoConfBoostBoostAutomatic = new OdEntBool(this, "CfgBoostAuto", 0x2024, 1, 1, 20000);
            CoConfBoostActivationLowVoltage = new OdEntFloat(this, "CfgBoostActivLow", 0x2024, 2, 2, 20000, SomeDelegates.FloatFromSint16DivBy100);
            CoConfBoostTerminationVoltage = new OdEntFloat(this, "CfgBoostTermVolt", 0x2024, 3, 2, 20000, SomeDelegates.FloatFromSint16DivBy100);
            CoConfBoostTerminationCurrent = new OdEntFloat(this, "CfgBoostTermCurr", 0x2024, 4, 2, 20000, SomeDelegates.FloatFromSint16DivBy10);
            CoConfBoostTerminationTime = new OdEntUInt(this, "CfgBoostTermTime", 0x2024, 5, 2, 20000, SomeDelegates.OdUIntDelegateNothing);
            #endregion

            #region 0x2025
            CoConfigBatTestDaysPeriod = new OdEntUInt(this, "CfgBatTestPeriod", 0x2025, 1, 2, 20000, SomeDelegates.OdUIntDelegateNothing);
            CoConfigBatTestDischargeRatioCapacity = new OdEntFloat(this, "CfgBatTestDischRatio", 0x2025, 2, 2, 20000, SomeDelegates.FloatFromSint16DivBy100);
            CoConfigBatTestEndVoltage = new OdEntFloat(this, "CfgBatEndVolt", 0x2025, 3, 2, 20000, SomeDelegates.FloatDivideBy100FromUint16);
            CoConfigBatTestDischargeCurrent = new OdEntFloat(this, "CfgBatTestDischCurr", 0x2025, 4, 2, 20000, SomeDelegates.FloatDivideBy10FromUint16);
            CoConfigBatTestDischargeCurrentMin = new OdEntFloat(this, "CfgBatTestDischCurrMin", 0x2025, 5, 2, 20000, SomeDelegates.FloatFromSint16DivBy10);
            CoConfigBatTestTimeOut = new OdEntUInt(this, "CfgBatTestTimeout", 0x2025, 6, 2, 20000, SomeDelegates.OdUIntDelegateNothing);
            CoConfigBatTestOnlyAfterNoAcFailMinutes = new OdEntUInt(this, "CfgBatTestNoAcFailMin", 0x2025, 7, 2, 20000, SomeDelegates.OdUIntDelegateNothing);
            #endregion

            #region 0x2026
            CoConfigDigitalInputsAlarmValue = new OdEntUInt(this, "CfgDICondition", 0x2026, 1, 1, 20000, SomeDelegates.OdUIntDelegateNothing);
            #endregion

            #region 0x2027
            CoConfigMinimalNumberOfRectifiers = new OdEntUInt(this, "CfgMinNumOfRect", 0x2027, 1, 1, 20000, SomeDelegates.OdUIntDelegateNothing);
            CoConfigAmbTempLow = new OdEntFloat(this, "CfgTAmbTooLow", 0x2027, 2, 2, 20000, SomeDelegates.FloatFromSint16DivBy10);
            CoConfigAmbTempHigh = new OdEntFloat(this, "CfgTAmbTooHigh", 0x2027, 3, 2, 20000, SomeDelegates.FloatFromSint16DivBy10);
            CoConfigAmbTempHysteresis = new OdEntFloat(this, "CfgTAmbHyst", 0x2027, 4, 2, 20000, SomeDelegates.FloatFromSint16DivBy10);
            #endregion

            #region NiMhConfig
            // NiMhOd's first entry uses index 0x2000 subindex 0x13, the same as CoOpNetBattCap[0].
            // InitOd creates that one only under the separate Adio12Mcu check.
            if (((PellaNors.MCU0348M4NG.SoftwareIsMatching(SwInfo)) ||
                (PellaNors.MCU0948M4NG.SoftwareIsMatching(SwInfo))
               ))
            {
                NiMhOD = new NiMhOd(this);
            }
            #endregion

            #region 0x2030
            // Besides its own read, this entry is refreshed from each 4-byte TPDO2 frame.
            CoAlarmStateVector = new OdEntUInt(this, "AlStateVect", 0x2030, 1, 4, 10000, SomeDelegates.OdUIntDelegateNothing);
            #endregion

            #region 0x2031
            CoRelAl01DcBusExtraLow = new OdEntUInt(this, "AlRel01", 0x2031, 1, 1, 60000, SomeDelegates.OdUIntDelegateNothing);
            CoRelAl02DcBusLow = new OdEntUInt(this, "AlRel02", 0x2031, 2, 1, 60000, SomeDelegates.OdUIntDelegateNothing);
            CoRelAl03DcBusHigh = new OdEntUInt(this, "AlRel03", 0x2031, 3, 1, 60000, SomeDelegates.OdUIntDelegateNothing);
            CoRelAl04DcBusExtraHigh = new OdEntUInt(this, "AlRel04", 0x2031, 4, 1, 60000, SomeDelegates.OdUIntDelegateNothing);
            CoRelAl05BusVoltageSenseFailure = new OdEntUInt(this, "AlRel05", 0x2031, 5, 1, 60000, SomeDelegates.OdUIntDelegateNothing);
            CoRelAl06MainsFailure = new OdEntUInt(this, "AlRel06", 0x2031, 6, 1, 60000, SomeDelegates.OdUIntDelegateNothing);
            CoRelAl07PartialMainsFailure = new OdEntUInt(this, "AlRel07", 0x2031, 7, 1, 60000, SomeDelegates.OdUIntDelegateNothing);
            CoRelAl08MainsLow = new OdEntUInt(this, "AlRel08", 0x2031, 8, 1, 60000, SomeDelegates.OdUIntDelegateNothing);
            CoRelAl09MainsHigh = new OdEntUInt(this, "AlRel09", 0x2031, 9, 1, 60000, SomeDelegates.OdUIntDelegateNothing);
            CoRelAl10OneRectifierFailure = new OdEntUInt(this, "AlRel10", 0x2031, 10, 1, 60000, SomeDelegates.OdUIntDelegateNothing);
            CoRelAl11MoreThanOneRectifierFailure = new OdEntUInt(this, "AlRel11", 0x2031, 11, 1, 60000, SomeDelegates.OdUIntDelegateNothing);
            CoRelAl12MissingRectifiers = new OdEntUInt(this, "AlRel12", 0x2031, 12, 1, 60000, SomeDelegates.OdUIntDelegateNothing);
            CoRelAl13LastBatTestFailed = new OdEntUInt(this, "AlRel13", 0x2031, 13, 1, 60000, SomeDelegates.OdUIntDelegateNothing);
            CoRelAl14BatteryOnDischarge = new OdEntUInt(this, "AlRel14", 0x2031, 14, 1, 60000, SomeDelegates.OdUIntDelegateNothing);
            CoRelAl17LvdOpened = new OdEntUInt(this, "AlRel17", 0x2031, 17, 1, 60000, SomeDelegates.OdUIntDelegateNothing);
            CoRelAl18BatTempTooHigh = new OdEntUInt(this, "AlRel18", 0x2031, 18, 1, 60000, SomeDelegates.OdUIntDelegateNothing);
            CoRelAl19BatTempTooLow = new OdEntUInt(this, "AlRel19", 0x2031, 19, 1, 60000, SomeDelegates.OdUIntDelegateNothing);
            CoRelAl20BattTempSensorFailure = new OdEntUInt(this, "AlRel20", 0x2031, 20, 1, 60000, SomeDelegates.OdUIntDelegateNothing);
            CoRelAl21AmbTempTooHigh = new OdEntUInt(this, "AlRel21", 0x2031, 21, 1, 60000, SomeDelegates.OdUIntDelegateNothing);
            CoRelAl22AmbTempTooLow = new OdEntUInt(this, "AlRel22", 0x2031, 22, 1, 60000, SomeDelegates.OdUIntDelegateNothing);
            CoRelAl23AmbTempSensorFailure = new OdEntUInt(this, "AlRel23", 0x2031, 23, 1, 60000, SomeDelegates.OdUIntDelegateNothing);
            CoRelAl25DigIn1 = new OdEntUInt(this, "AlRel25", 0x2031, 25, 1, 60000, SomeDelegates.OdUIntDelegateNothing);
            CoRelAl26DigIn2 = new OdEntUInt(this, "AlRel26", 0x2031, 26, 1, 60000, SomeDelegates.OdUIntDelegateNothing);
            CoRelAl27DigIn3 = new OdEntUInt(this, "AlRel27", 0x2031, 27, 1, 60000, SomeDelegates.OdUIntDelegateNothing);
            CoRelAl28DigIn4 = new OdEntUInt(this, "AlRel28", 0x2031, 28, 1, 60000, SomeDelegates.OdUIntDelegateNothing);
            CoRelAl29DigIn5 = new OdEntUInt(this, "AlRel29", 0x2031, 29, 1, 60000, SomeDelegates.OdUIntDelegateNothing);
            CoRelAl30DigIn6 = new OdEntUInt(this, "AlRel30", 0x2031, 30, 1, 60000, SomeDelegates.OdUIntDelegateNothing);
            CoRelAl31DigIn7 = new OdEntUInt(this, "AlRel31", 0x2031, 31, 1, 60000, SomeDelegates.OdUIntDelegateNothing);
            CoRelAl32DigIn8 = new OdEntUInt(this, "AlRel32", 0x2031, 32, 1, 60000, SomeDelegates.OdUIntDelegateNothing);
            #endregion

            #region 0x2040
            // Command entries: every one in this group is created with 0 where polled entries
            // carry a period.
            CoReturnFloatMode = new OdEntUInt(this, "FctFloatMode", 0x2040, 1, 1, 0, SomeDelegates.OdUIntDelegateNothing);
            CoStartBatteryTest = new OdEntUInt(this, "FctStartBatTest", 0x2040, 2, 1, 0, SomeDelegates.OdUIntDelegateNothing);
            CoForceBatteryTest = new OdEntUInt(this, "FctForceBatTest", 0x2040, 3, 1, 0, SomeDelegates.OdUIntDelegateNothing);
            CoStartBoost = new OdEntUInt(this, "FctStartBoost", 0x2040, 4, 1, 0, SomeDelegates.OdUIntDelegateNothing);
            CoSaveConfig = new OdEntUInt(this, "FctSaveCfg", 0x2040, 5, 1, 0, SomeDelegates.OdUIntDelegateNothing);
            CoLoadFactoryConfig = new OdEntUInt(this, "FctLoadFactCfg", 0x2040, 6, 1, 0, SomeDelegates.OdUIntDelegateNothing);
            CoLoadCustomerConfig = new OdEntUInt(this, "FctLoadCustCf", 0x2040, 7, 1, 0, SomeDelegates.OdUIntDelegateNothing);
            CoCorrectIBatOffset = new OdEntUInt(this, "FctClearIbatOffset", 0x2040, 8, 1, 0, SomeDelegates.OdUIntDelegateNothing);
            CoResetBatCurrentIntegration = new OdEntUInt(this, "FctResetCurrIntegr", 0x2040, 9, 1, 0, SomeDelegates.OdUIntDelegateNothing);
            CoResetLastBatTestState = new OdEntUInt(this, "FctResetBatTestState", 0x2040, 10, 1, 0, SomeDelegates.OdUIntDelegateNothing);
            CoSetCounterDig4 = new OdEntUInt(this, "FctRestCnt4", 0x2040, 11, 4, 0, SomeDelegates.OdUIntDelegateNothing);
            #endregion

            #region 0x2041
            CoResetCompas = new OdEntUInt(this, "FctResetCompas", 0x2041, 1, 1, 0, SomeDelegates.OdUIntDelegateNothing);
            CoHeartbeatCompas = new OdEntUInt(this, "FctHearBeat", 0x2041, 2, 1, 0, SomeDelegates.OdUIntDelegateNothing);
            CoCompasHeartbeatTimeOut = new OdEntUInt(this, "CfgHBTimeOut", 0x2041, 3, 2, 60000, SomeDelegates.OdUIntDelegateNothing);
            CoCompasHeartbeatTimeOutCounter = new OdEntUInt(this, "CfgHBTimeOutCtr", 0x2041, 4, 2, 60000, SomeDelegates.OdUIntDelegateNothing);
            CoCompasVoltageSetpoint = new OdEntFloat(this, "CfgVoltageRqst", 0x2041, 5, 2, 0, SomeDelegates.FloatDivideBy100FromUint16);
            CoCompasVoltageSetpointOffset = new OdEntFloat(this, "CfgVoltageRqstOffset", 0x2041, 6, 2, 0, SomeDelegates.FloatDivideBy100FromUint16);

			// Only on MCU300Vdc software. CoResetCompasResetCounter is the only one of these four
			// created with 0 in the refresh position.
			if( PellaNors.MCU300Vdc.SoftwareIsMatching(SwInfo))
			{
                CoCompasResetCounter = new OdEntUInt(this, "CompResetCnt", 0x2041, 0x07, 2, 60000, SomeDelegates.OdUIntDelegateNothing);
                CoCompasLastResetTime = new OdEntUInt(this, "CompLastResetTime", 0x2041, 0x08, 4, 60000, SomeDelegates.OdUIntDelegateNothing);
                CoCompasResetTotalCounter = new OdEntUInt(this, "CompResetTotalCnt", 0x2041, 0x09, 4, 60000, SomeDelegates.OdUIntDelegateNothing);
                CoResetCompasResetCounter = new OdEntUInt(this, "CompResetRstCompasCnt", 0x2041, 0x0a, 1, 0, SomeDelegates.OdUIntDelegateNothing);
			}

			#endregion

			#region 0x6201

			// On Adio12Mcu software, creates four battery capacity and four battery current
			// entries, plus the relay output and multiple string status entries. Example: i = 2
			// gives key BatCap3 at 0x2000 subindex 0x15 and key Ibat3 at 0x6401 subindex 0x11.
			if (PellaNors.Adio12Mcu.SoftwareIsMatching(SwInfo))
			{
				CoOpNetBattCap = new OdEntUInt[4];
				CoOpNetBattCurr = new OdEntFloat[4];
				for (int i = 0; i < 4; i++)
				{
					CoOpNetBattCap[i] = new OdEntUInt(this, "BatCap" + (i + 1), 0x2000, (byte)(0x13 + i), 2, 5000, SomeDelegates.OdUIntDelegateNothing);
					CoOpNetBattCurr[i] = new OdEntFloat(this, "Ibat" + (i + 1), 0x6401, (byte)(0x0f + i), 2, 5000, SomeDelegates.FloatFromSint16DivBy10);
				}
				CoOpNetRelayOutputs = new OdEntUInt(this, "RelayOutputs", 0x6201, 1, 1, 10000, SomeDelegates.OdUIntDelegateNothing);
				CoOpNetMultipleStringManagementStatus = new OdEntUInt(this, "MultiStringMgmtStatus", 0x2003, 1, 1, 10000, SomeDelegates.OdUIntDelegateNothing);
			}

			#endregion

			#region PDOInit
			// The three TPDO handlers are bound last, after CodcMode, CoPreviousDcMode and
			// CoAlarmStateVector exist. pdo1OnReceived and pdo2OnReceived write to those entries.
			Tpdo1 = new TpdoEnt(this, 1, 0) { OnReceivedPdo = new TpdoEnt.OnReceivedPdoDelegate(pdo1OnReceived) };
            Tpdo2 = new TpdoEnt(this, 2, 0) { OnReceivedPdo = new TpdoEnt.OnReceivedPdoDelegate(pdo2OnReceived) };
            Tpdo3 = new TpdoEnt(this, 3, 0) { OnReceivedPdo = new TpdoEnt.OnReceivedPdoDelegate(pdo3OnReceived) };
            #endregion

        }
        #endregion

        #region
        /// <summary>
        /// Writes 0xFF to enable and 0x00 to disable, passed to Write as a char. The entry exists
        /// only on Adio12Mcu software.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EnableMultipleStringMgmt(bool enable)
        {
            if (enable)
            {
                CoOpNetMultipleStringManagementStatus.Write((char)0xFF);
            }
            else
            {
                CoOpNetMultipleStringManagementStatus.Write((char)0x00);
            }
        }
        #endregion

        #region LVD lock
        // bit 0 1:unlock 0:don't care
        // bit 1 1:open 0:don't care
        // bit 2 1:comit pld 0:don't care
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void WriteLvdLockCommand(bool mustOpenLvd, bool mustUnlockLvd, bool mustComPld)
        {
            // Builds the command from the bit layout above and assigns it to CoLvdComUnLock.Value.
            // Example: open and unlock give 2 + 1 = 3, all three flags give 7, and no flag gives
            // 0. Each flag adds a distinct power of two, so the sum never carries into another
            // bit.
            uint lockCommand = 0;
            if (mustOpenLvd)
            {
                lockCommand += 2;
            }

            if (mustUnlockLvd)
            {
                lockCommand += 1;
            }
            if (mustComPld)
            {
                lockCommand += 4;
            }
            CoLvdComUnLock.Value = lockCommand;
        }

        // bit 0 
        public bool MustUnlockLvd
        {
            // Reads bit 0 of CoLvdComUnLock.Value, so after WriteLvdLockCommand(false, true,
            // false) this is true and MustOpenLvd is false.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get{return SomeFunctions.ByteToBool(CoLvdComUnLock.Value&(0x01));}
        }

        public bool MustOpenLvd
        {
            // Bit 1; true for a stored value of 2 or 3, for example after WriteLvdLockCommand with
            // mustOpenLvd set.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get{return SomeFunctions.ByteToBool(CoLvdComUnLock.Value&(0x02));}
        }

        public bool MustCommandPld
        {
            // Bit 2, set by the mustComPld flag; a stored value of 7 makes all three of these
            // getters true.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get{return SomeFunctions.ByteToBool(CoLvdComUnLock.Value&0x04);}
        }

        #endregion

        /// <summary>
        /// Packs digital input bits 13 and 14 into a number from 0 to 3, with bit 13 adding 1 and
        /// bit 14 adding 2. Returns -1 while CoDigitalInputs is not Valid. Example: inputs
        /// 0x00006000 give 3, 0x00004000 give 2, 0x00000000 give 0.
        /// </summary>
        public int CfgValue
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (CoDigitalInputs.Valid)
                {
                    byte retVal = 0;
                    if ((CoDigitalInputs.Value & 0x00002000U) == 0x00002000U)
                    {
                        retVal += 1;
                    }

                    if ((CoDigitalInputs.Value & 0x00004000U) == 0x00004000U)
                    {
                        retVal += 2;
                    }
                    return retVal;
                }
                return -1;
            }
        }

        public bool Dig09
        {
            // Dig09, Dig10 and Dig11 read bits 20, 21 and 22 of CoDigitalInputs.Value. Unlike
            // CfgValue, they do not test Valid first.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get{return SomeFunctions.ByteToBool(CoDigitalInputs.Value & 0x00100000);}
        }

        public bool Dig10
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get{return SomeFunctions.ByteToBool(CoDigitalInputs.Value & 0x00200000);}
        }

        public bool Dig11
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get{return SomeFunctions.ByteToBool(CoDigitalInputs.Value & 0x00400000);}
        }

        public bool BackPanel2IsClearTo0
        {
            // True when bit 18 is 0. Like the Dig getters, it does not look at Valid.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get{return ((CoDigitalInputs.Value & 0x0004_0000) == 0);} // BP2 is 10, bit is 18
        }


        #region rectifiers status
        /// <summary>
        /// Rectifier numbers 1 to 8 map to bits 0 to 7, and any other number gives false without
        /// reading the entry. Example: number 3 masks with 1 &lt;&lt; 2 = 4, so a vector of 0x05
        /// yields 4 and one of 0x03 yields 0 before ByteToBool.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool RectIsPresent(int number)
        {
            if ((number > 0) && (number <= 8))
            {
                return SomeFunctions.ByteToBool((int)(CoRectPresent.Value & (1 << (number - 1))));
            }
            return false;
        }

        /// <summary>
        /// Same numbering and bit mapping as RectIsPresent, applied to the AC fail vector.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool RectIsAcFail(int number)
        {
            if ((number > 0) && (number <= 8))
            {
                return SomeFunctions.ByteToBool((int)(CoRectAcFail.Value & (1 << (number - 1))));
            }
            return false;
        }

        /// <summary>
        /// Same numbering and bit mapping as RectIsPresent, applied to the DC fail vector.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool RectIsDcFail(int number)
        {
            if ((number > 0) && (number <= 8))
            {
                return SomeFunctions.ByteToBool((int)(CoRectDcFail.Value & (1 << (number - 1))));
            }
            return false;
        }

        /// <summary>
        /// Same numbering and bit mapping as RectIsPresent, applied to the over-temperature vector.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool RectIsOvt(int number)
        {
            if ((number > 0) && (number <= 8))
            {
                return SomeFunctions.ByteToBool((int)(CoRectOvt.Value & (1 << (number - 1))));
            }
            return false;
        }

        /// <summary>
        /// Same numbering and bit mapping as RectIsPresent, applied to the remote-off vector read
        /// from index 0x2006.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool RectIsRemoteOff(int number)
        {
            if ((number > 0) && (number <= 8))
            {
                return SomeFunctions.ByteToBool((int)(CoRectRemoteOff.Value & (1 << (number - 1))));
            }
            return false;
        }

        /// <summary>
        /// Returns the decoded Value of the matching CoRectIout entry for numbers 1 to 6. Any other
        /// number, or an exception while reading, gives 0, so a 0 result does not tell a zero
        /// current from an unmapped number.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public float RectOutputCurrent(int number)
        {
            try
            {
                switch (number)
                {
                    case 1:
                        return CoRectIout1.Value;
                    case 2:
                        return CoRectIout2.Value;
                    case 3:
                        return CoRectIout3.Value;
                    case 4:
                        return CoRectIout4.Value;
                    case 5:
                        return CoRectIout5.Value;
                    case 6:
                        return CoRectIout6.Value;
                }
            }
            catch
            {
            }
            return 0;
        }
        #endregion

        #region Ascii client commands
        /// <summary>
        /// Looks up node id 101 in the device dictionary and appends its configuration script. A
        /// null globals object or a missing id appends nothing. So does a node at 101 that is not a
        /// NodeMcu, because the as cast yields null and the null-conditional call is skipped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Par002(CompasGlobals compasGlobals, System.Text.StringBuilder str)
        {
            if (compasGlobals == null)
            {
                return;
            }
            if (compasGlobals.Devices.DicoCanOpenNode.ContainsKey(101u))
            {
                NodeMcu mcu = compasGlobals.Devices.DicoCanOpenNode[101u] as NodeMcu;
                mcu?.AppendPar002(str);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Par002Line(System.Text.StringBuilder str, OdEnt odEnt)
        {
            // One line per entry: index as four hex digits, subindex as two, then the length,
            // CoEntValue in hex, the fixed option -t 1000, and a trailing comment with key and
            // readable value. Example: CoConfVbusFloat25 gives "SDODownload 65.2021.01 2 <hex> -t
            // 1000 //CfVbusFloat=<value>" followed by CRLF.
            str.Append("SDODownload 65." + (odEnt.Index).ToString("X4") + "." + (odEnt.SubIndex).ToString("X2") + " " + odEnt.Length + " " + odEnt.CoEntValue.ToString("X") + " -t 1000 //" + odEnt.Key + "=" + odEnt.ValueString + "\r\n");
        }

        /// <summary>
        /// Appends lines for the bus voltage thresholds, temperature compensation, battery, battery
        /// test, digital input, rectifier count and ambient temperature settings, then each alarm
        /// relay entry. The order of the calls is the order of the script. Every entry listed is
        /// created unconditionally in InitOd, so none of them is null here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AppendPar002(System.Text.StringBuilder str)
        {
            Par002Line(str,CoConfVbusFloat25);
            Par002Line(str,CoConfVbusExtraLow);
            Par002Line(str,CoConfVbusExtraLowHyst);
            Par002Line(str,CoConfVbusLow);
            Par002Line(str,CoConfVbusLowHyst);
            Par002Line(str,CoConfVbusHigh);
            Par002Line(str,CoConfVbusHigh);
            Par002Line(str,CoConfVbusHighHyst);
            Par002Line(str,CoConfVbusExtraHigh);
            Par002Line(str,CoConfVbusExtraHighHyst);
            Par002Line(str,CoConfVbusLvdDisconnectVoltage);
            Par002Line(str,CoConfTempCompensationSlope);
            Par002Line(str,CoConfTempCompensationMaxPositiveTempCompensation);
            Par002Line(str,CoConfTempCompensationMaxNegativeTempCompensation);
            Par002Line(str,CoConfBatIChargeLim);
            Par002Line(str,CoConfBatCapacity);
            Par002Line(str,CoConfBatTempLow);
            Par002Line(str,CoConfBatTempHigh);
            Par002Line(str,CoConfBatTempHysteresis);
            Par002Line(str,CoConfBatIsDischargingCurrent);
            Par002Line(str,CoConfBatIsDischargingCurrentHyst);
            Par002Line(str,CoConfConfShuntCurrentMax1);
            Par002Line(str,CoConfigBatTestDaysPeriod);
            Par002Line(str,CoConfigBatTestDischargeRatioCapacity);
            Par002Line(str,CoConfigBatTestEndVoltage);
            Par002Line(str,CoConfigBatTestDischargeCurrent);
            Par002Line(str,CoConfigBatTestDischargeCurrentMin);
            Par002Line(str,CoConfigBatTestTimeOut);
            Par002Line(str,CoConfigBatTestOnlyAfterNoAcFailMinutes);
            Par002Line(str,CoConfigDigitalInputsAlarmValue);
            Par002Line(str,CoConfigMinimalNumberOfRectifiers);
            Par002Line(str,CoConfigAmbTempLow);
            Par002Line(str,CoConfigAmbTempHigh);
            Par002Line(str,CoConfigAmbTempHysteresis);
            Par002Line(str,CoRelAl01DcBusExtraLow);
            Par002Line(str,CoRelAl02DcBusLow);
            Par002Line(str,CoRelAl03DcBusHigh);
            Par002Line(str,CoRelAl04DcBusExtraHigh);
            Par002Line(str,CoRelAl05BusVoltageSenseFailure);
            Par002Line(str,CoRelAl06MainsFailure);
            Par002Line(str,CoRelAl07PartialMainsFailure);
            Par002Line(str,CoRelAl08MainsLow);
            Par002Line(str,CoRelAl09MainsHigh);
            Par002Line(str,CoRelAl10OneRectifierFailure);
            Par002Line(str,CoRelAl11MoreThanOneRectifierFailure);
            Par002Line(str,CoRelAl12MissingRectifiers);
            Par002Line(str,CoRelAl13LastBatTestFailed);
            Par002Line(str,CoRelAl14BatteryOnDischarge);
            Par002Line(str,CoRelAl17LvdOpened);
            Par002Line(str,CoRelAl18BatTempTooHigh);
            Par002Line(str,CoRelAl19BatTempTooLow);
            Par002Line(str,CoRelAl20BattTempSensorFailure);
            Par002Line(str,CoRelAl21AmbTempTooHigh);
            Par002Line(str,CoRelAl22AmbTempTooLow);
            Par002Line(str,CoRelAl23AmbTempSensorFailure);
            Par002Line(str,CoRelAl25DigIn1);
            Par002Line(str,CoRelAl26DigIn2);
            Par002Line(str,CoRelAl27DigIn3);
            Par002Line(str,CoRelAl28DigIn4);
            Par002Line(str,CoRelAl29DigIn5);
            Par002Line(str,CoRelAl30DigIn6);
            Par002Line(str,CoRelAl31DigIn7);
            Par002Line(str,CoRelAl32DigIn8);
        }
        #endregion

        #region PDO Events

        /// <summary>
        /// A 1-byte frame updates CodcMode only. A 2-byte frame updates CodcMode from byte 0 and
        /// CoPreviousDcMode from byte 1. Frames of any other length are ignored.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void pdo1OnReceived(byte[] thedata, byte len)
        {
            if (len == 1)
            {
                CodcMode.NewRefresh(thedata[0]);
            }
            else if (len == 2)
            {
                CodcMode.NewRefresh(thedata[0]);
                CoPreviousDcMode.NewRefresh(thedata[1]);
            }
        }

        /// <summary>
        /// Only 4-byte frames are used; other lengths leave CoAlarmStateVector unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void pdo2OnReceived(byte[] thedata, byte len)
        {
            if (len == 4)
            {
                // Bytes are combined little-endian: bytes 01 02 00 00 give 0x00000201, which is
                // 513.
                uint alarmState = thedata[0]
                    + ((uint)thedata[1] << 8)
                    + ((uint)thedata[2] << 0x10)
                    + ((uint)thedata[3] << 0x18);

                CoAlarmStateVector.NewRefresh(alarmState);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void pdo3OnReceived(byte[] thedata, byte len)
        {
        }
        #endregion

        /// <summary>
        /// Groups the index 0x2002 entries that InitOd creates only on MCU300Vdc software. Each
        /// entry is created for the node passed in, which InitOd gives as this.
        /// </summary>
        public class CalnoraOD
        {
            public OdEntFloat OdVsymFiltered;
            public OdEntFloat OdV241Filtered;
            public OdEntFloat OdRectifierCanVbusSetpoint;
            public OdEntUInt OdBattInfo;
            public OdEntFloat OdCalnoraSymDischargeResistor;
            [MethodImpl(MethodImplOptions.NoInlining)]
            public CalnoraOD(CanOpenNode node)
            {
                OdVsymFiltered = new OdEntFloat(node, "VoltEarthDissym", 0x2002, 1, 2, 5000, SomeDelegates.FloatDivideBy100FromSint16);
                OdV241Filtered = new OdEntFloat(node, "V24V1", 0x2002, 2, 2, 5000, SomeDelegates.FloatDivideBy100FromUint16);
                OdCalnoraSymDischargeResistor = new OdEntFloat(node, "calnoraDischResSym", 0x2002, 10, 2, 15000, SomeDelegates.FloatDivideBy100FromSint16);
                OdCalnoraSymDischargeResistor.EmulValue(-300);
                OdRectifierCanVbusSetpoint = new OdEntFloat(node, "VSetpoint", 0x2002, 5, 2, 5000, SomeDelegates.FloatDivideBy100FromUint16);
                OdBattInfo = new OdEntUInt(node, "BattInfo", 0x2002, 8, 1, 5000, SomeDelegates.OdUIntDelegateNothing);
            }
        }

        #region Ni
        /// <summary>
        /// Groups the entries InitOd adds on MCU0348M4NG and MCU0948M4NG software: one entry at
        /// 0x2000 subindex 0x13 and the entries at 0x2028 subindices 1 to 16.
        /// </summary>
        public class NiMhOd
        {
            public OdEntUInt OdBatMode;
            public OdEntUInt OdBatType;
            public OdEntFloat OdFastChargeCapTrig;
            public OdEntFloat OdFastChargeDI;
            public OdEntFloat OdFastChargeDTdt;
            public OdEntFloat OdFastChargeOverCharge;
            public OdEntUInt OdToppingCurrent;
            public OdEntUInt OdToppingPeriod;
            public OdEntUInt OdToppingTime;
            public OdEntUInt OdTrickleCurrent0;
            public OdEntUInt OdTrickleCurrent1;
            public OdEntUInt OdTrickleCurrent2;
            public OdEntUInt OdTrickleCurrent3;
            public OdEntUInt OdTrickleCurrent4;
            public OdEntUInt OdTricklePeriod;
            public OdEntUInt OdNtcConfig;
            public OdEntUInt OdConfigRemoteNtcId;
            [MethodImpl(MethodImplOptions.NoInlining)]
            public NiMhOd(CanOpenNode node)
            {
                OdBatMode = new OdEntUInt(node, "NiMH Bat Mode", 0x2000, 0x13, 1, 5000, SomeDelegates.OdUIntDelegateNothing);
                OdBatType = new OdEntUInt(node, "Bat Type", 0x2028, 1, 1, 10000, SomeDelegates.OdUIntDelegateNothing);
                OdFastChargeCapTrig = new OdEntFloat(node, "FastCh CapTrig", 0x2028, 2, 2, 10000, SomeDelegates.FloatDivideBy100FromUint16);
                OdFastChargeDI = new OdEntFloat(node, "FastCh DI", 0x2028, 3, 2, 10000, SomeDelegates.FloatDivideBy100FromUint16);
                OdFastChargeDTdt = new OdEntFloat(node, "FastCh DT dt", 0x2028, 4, 2, 10000, SomeDelegates.FloatDivideBy100FromUint16);
                OdFastChargeOverCharge = new OdEntFloat(node, "FastCh OverCharge", 0x2028, 5, 2, 10000, SomeDelegates.FloatDivideBy100FromUint16);

                OdToppingCurrent = new OdEntUInt(node, "Topping Current", 0x2028, 6, 2, 10000, SomeDelegates.OdUIntDelegateNothing);
                OdToppingPeriod = new OdEntUInt(node, "Topping Period", 0x2028, 7, 2, 10000, SomeDelegates.OdUIntDelegateNothing);
                OdToppingTime = new OdEntUInt(node, "Topping Time", 0x2028, 8, 2, 10000, SomeDelegates.OdUIntDelegateNothing);

                OdTrickleCurrent0 = new OdEntUInt(node, "TrickCur0", 0x2028, 9, 2, 10000, SomeDelegates.OdUIntDelegateNothing);
                OdTrickleCurrent1 = new OdEntUInt(node, "TrickCur1", 0x2028, 10, 2, 10000, SomeDelegates.OdUIntDelegateNothing);
                OdTrickleCurrent2 = new OdEntUInt(node, "TrickCur2", 0x2028, 11, 2, 10000, SomeDelegates.OdUIntDelegateNothing);
                OdTrickleCurrent3 = new OdEntUInt(node, "TrickCur3", 0x2028, 12, 2, 10000, SomeDelegates.OdUIntDelegateNothing);
                OdTrickleCurrent4 = new OdEntUInt(node, "TrickCur4", 0x2028, 13, 2, 10000, SomeDelegates.OdUIntDelegateNothing);
                OdTricklePeriod = new OdEntUInt(node, "TrickPulse Period", 0x2028, 14, 2, 10000, SomeDelegates.OdUIntDelegateNothing);
                OdNtcConfig = new OdEntUInt(node, "NTC Config", 0x2028, 15, 1, 10000, SomeDelegates.OdUIntDelegateNothing);
                OdConfigRemoteNtcId = new OdEntUInt(node, "NTC RemoteId", 0x2028, 16, 1, 10000, SomeDelegates.OdUIntDelegateNothing);
            }
        }
        #endregion
    }
}
