/*
 * Runs one CANopen extension node that watches cabinet sensors, ten digital inputs and two
 * electronic locks, and grants badge access. The constructor creates the object-dictionary entries
 * and hooks the TPDO 1 handler, which unpacks status, access, input and output bytes. An
 * access-request bit then triggers a UID read, and the UID lists decide whether UnlockAccess1 or
 * UnlockAccess2 runs. RefreshLockState turns the unlock flags, the enable settings and the
 * reader-failure bit into one lock byte. RefreshSlow relocks doors when their timers expire and
 * pushes door masks, input polarity, vandalism threshold and the relay bit to the node.
 * AutoCreateEquipmentTables publishes alarms, data, configuration and controls, and it must build
 * the alarms before the configuration.
 */
using System;
using CanOpenNodeType = ZalmeMex.Features.CanOpen.CanOpenNodeType;
using System.Threading;
using System.Windows.Forms;
using ZalmeMex.Monitoring;
using ZalmeMex.Elements;
using ZalmeMex.ExpressionEvaluation;
using ZalmeMex.Inventory;
using ZalmeMex.Models;
using ZalmeMex.TimeLib;

using ZalmeMex.Entry;
using ZalmeMex.Equipments;
using TpdoEnt = ZalmeMex.Features.CanOpen.OdEntries.TpdoEnt;
using OdEntFloat = ZalmeMex.Features.CanOpen.OdEntries.OdEntFloat;


namespace ZalmeMex.CanOpen.Nodes
{
    public class NodeExtensionSam : CanOpenNode
    {
        /// <summary>
        /// Returns the base-class check of whether a node runs the software of product
        /// PellaNors.Sam0948; this decides whether a generic node should be handled by this class.
        /// </summary>
        public static bool NodeIsOfMyType(CanOpenNode anode)
        {
            return anode.IsMatchingSoftwareOfProduct(PellaNors.Sam0948);
        }

        #region Constructor

        /// <summary>
        /// Sets every default before creating the entries, because the entry delegates and alarm
        /// rules created later read these fields whenever they are evaluated. The UID refresh
        /// delegate and the TPDO handler are attached here, so badge access works as soon as PDOs
        /// arrive.
        /// </summary>
        public NodeExtensionSam(CompasGlobals compasMonitoringGlobals, CANOpen localCANOpen, DeviceInfoCanOpenNode dic) :
            base(compasMonitoringGlobals, localCANOpen, dic)
        {
            // _theconfig is a struct held in a field, so the assignments to _theconfig.MaxHumidity
            // and the rest below change this field in place rather than a copy.
            _theconfig = new ConfigurExtTornenia();
            // Stays at DateTime.MinValue until the first UID refresh; data element 42 shows this
            // value until a badge is read.
            _lastBrRequest = DateTime.MinValue;
            // Running maximum of the cabinet temperature; RefreshSlow only ever raises it.
            _maxReachedTemp = -50;

            // With all ten inputs normally closed, DiginNormallyClosedVector starts at 1023, and
            // each input alarm fires when its input reads false.
            _digin1NormallyClosed = true;
            _digin2NormallyClosed = true;
            _digin3NormallyClosed = true;
            _digin4NormallyClosed = true;
            _digin5NormallyClosed = true;
            _digin6NormallyClosed = true;
            _digin7NormallyClosed = true;
            _digin8NormallyClosed = true;
            _digin9NormallyClosed = true;
            _digin10NormallyClosed = true;

            // Door masks use bit i for digital input i+1: 832 = 64+256+512 selects inputs 7, 9 and
            // 10 (BitDoorsToString gives "7,9,10"), and 128 selects input 8.
            _access1Doors = 832;
            _access2Doors = 128;

            // With these true, RefreshLockState releases a lock while the reader-failure bit of
            // the access 1 byte is set.
            _accessControl1DisabledIfBr1Failure = true;
            _accessControl2DisabledIfBr1Failure = true;

            // Seconds that an unlock lasts before RefreshSlow calls LockAccess1 or LockAccess2;
            // configuration elements 43 and 53 change them in the range 0 to 1000.
            AutoCloseAccess1Time = 30;
            AutoCloseAccess2Time = 30;

            // The first lock-state resend happens one second after start; RefreshSlow then
            // replaces this timer with a 30-second one.
            _waitTicksRefreshLockState = new WaitForTicks(TimeSpan.FromSeconds(1));

            MyCanOpenNodeType = CanOpenNodeType.Extensions;
            NodeFullyCreated = true;
            
            // Badge UID lists keyed "Acc1List" and "Acc2List", empty by default; an empty list
            // lets any badge request unlock that door.
            _allowedUidAccess1 = new EntStringCf(this, "Acc1List", "");
            _allowedUidAccess2 = new EntStringCf(this, "Acc2List", "");

            // The relay 1 condition starts as the expression "False", so bit 0 of the output word
            // stays cleared until a condition is configured under element 121.
            _evalRelay1Energized =
                new ExpressionEval("False",
                                   CompasMonitoringGlobals);

            // Alarm thresholds are created with a default and a min/max range, for example 50
            // within -50..100 for the high temperature; the alarm rules read their current Value
            // at each evaluation.
            _theconfig.MaxHumidity = new EntFloatCf(this, "HMax", 80F, 0, 100, false, "F2");
            _theconfig.MinHumidity = new EntFloatCf(this, "HMin", 0F, 0, 100, false, "F2");
            _theconfig.MaxTemperature = new EntFloatCf(this, "T1Max", 50F, -50, 100, true, "F2");
            _theconfig.MinTemperature = new EntFloatCf(this, "T1Min", -5F, -50, 100, true, "F2");
            _theconfig.MaxTiltX = new EntFloatCf(this, "TiltXMax", 10, 0, 90, false, "F2");
            _theconfig.MaxTiltY = new EntFloatCf(this, "TiltXMin", 10, 0, 90, false, "F2");
            _theconfig.MaxScoreVandalism = new EntUintCf(this, "MaxVand", 500, 0, 65535);
            
            // Status, Acc1Status, Acc2Status, DI and DO are also overwritten from every 7-byte
            // TPDO 1, so their bit properties follow the PDO stream.
            OdStatus = new OdEntUInt(this, "Status", 8192, 1, 1, 2000, SomeDelegates.OdUIntDelegateNothing);
            OdAccess1 = new OdEntUInt(this, "Acc1Status", 8192, 2, 1, 2000, SomeDelegates.OdUIntDelegateNothing);
            // The last badge UID is 4 bytes wide and is read only on demand: the TPDO handler
            // calls AskRefresh when the access-request bit is set.
            OdUid1 = new OdEntUInt(this, "BRLastUid", 8192, 3, 4, 0, SomeDelegates.OdUIntDelegateNothing);
            // Runs each time a new UID has been read: it logs a major event, stamps the request
            // time, then checks the UID against list 1 and list 2 independently, so one badge can
            // unlock both doors.
            OdUid1.OnRefreshedUintDelegate = delegate
                                        {
                                            if (EquipmentSimpleLink!=null)                                            
                                                EquipmentSimpleLink.AddEvent(
                                                    new ElementEvent(
                                                        EquipmentSimpleLink.GetUniqueEventId(),
                                                        "Access Request Badge Reader 1 : " + OdUid1.Value.ToString(CompasStaticVars.TheCultureInfo), 
                                                        SomeEnum.SeverityType.Major));

                                            _lastBrRequest = DateTime.Now;

                                            // Entries may be separated by ';' or ','; for example
                                            // "12;34,56" yields "12", "34" and "56".
                                            string[] allowedUidAccess1 = _allowedUidAccess1.Value.Split(new[] { ';', ',' });

                                            // Split always returns at least one element ("" gives
                                            // [""]), so the Value != "" test alone picks between
                                            // list matching and the unconditional unlock in the
                                            // else branch.
                                            if (_allowedUidAccess1.Value != "" && allowedUidAccess1.Length > 0)
                                                for (int i = 0; i < allowedUidAccess1.Length; i++)
                                                {
                                                    uint authorisedUid = 0;
                                                    // An entry that uint.Parse rejects, such as "abc" or
                                                    // the empty piece in "12;;34", is skipped instead of
                                                    // ending the search.
                                                    try
                                                    { authorisedUid = uint.Parse(allowedUidAccess1[i]); }
                                                    catch(Exception) { continue; }
                                                    // The first matching entry unlocks door 1 and ends
                                                    // the loop; when nothing matches, the lock state is
                                                    // left as it was.
                                                    if (authorisedUid == OdUid1.Value)
                                                    {
                                                        UnlockAccess1();
                                                        break;
                                                    }
                                                }
                                            else
                                            {
                                                UnlockAccess1();
                                            }


                                            // Door 2 is decided from the same UID and the same
                                            // rules, whatever happened for door 1.
                                            string[] allowedUidAccess2 = _allowedUidAccess2.Value.Split(new[] { ';', ',' });

                                            if (_allowedUidAccess2.Value != "" && allowedUidAccess2.Length > 0)
                                                for (int i = 0; i < allowedUidAccess2.Length; i++)
                                                {
                                                    uint authorisedUid = 0;
                                                    try
                                                    { authorisedUid = uint.Parse(allowedUidAccess2[i]); }
                                                    catch (Exception)
                                                    { continue; }
                                                    if (authorisedUid == OdUid1.Value)
                                                    {
                                                        UnlockAccess2();
                                                        break;
                                                    }
                                                }
                                            else
                                            {
                                                UnlockAccess2();
                                            }


                                        };
            OdAccess2 = new OdEntUInt(this, "Acc2Status", 8192, 4, 1, 2000, SomeDelegates.OdUIntDelegateNothing);
            // DI carries the ten input bits that the DigInput entries below read.
            OdGpi = new OdEntUInt(this, "DI", 8192, 6, 2, 2000, SomeDelegates.OdUIntDelegateNothing);
            // Each DigInputN reads bit N-1 of OdGpi: with OdGpi = 577 (1+64+512), inputs 1, 7 and
            // 10 read true and the rest false.
            DigInput1 = new EntBoolDelegate(this, "DI1",
                                            delegate { return (OdGpi.Value & 1).ByteToBool(); }, null);
            DigInput2 = new EntBoolDelegate(this, "DI2",
                                            delegate { return (OdGpi.Value & 2).ByteToBool(); }, null);
            DigInput3 = new EntBoolDelegate(this, "DI3",
                                            delegate { return (OdGpi.Value & 4).ByteToBool(); }, null);
            DigInput4 = new EntBoolDelegate(this, "DI4",
                                            delegate { return (OdGpi.Value & 8).ByteToBool(); }, null);
            DigInput5 = new EntBoolDelegate(this, "DI5",
                                            delegate { return (OdGpi.Value & 16).ByteToBool(); }, null);
            DigInput6 = new EntBoolDelegate(this, "DI6",
                                            delegate { return (OdGpi.Value & 32).ByteToBool(); }, null);
            DigInput7 = new EntBoolDelegate(this, "DI7",
                                            delegate { return (OdGpi.Value & 64).ByteToBool(); }, null);
            DigInput8 = new EntBoolDelegate(this, "DI8",
                                            delegate { return (OdGpi.Value & 128).ByteToBool(); }, null);
            DigInput9 = new EntBoolDelegate(this, "DI9",
                                            delegate { return (OdGpi.Value & 256).ByteToBool(); }, null);
            DigInput10 = new EntBoolDelegate(this, "DI10",
                                             delegate { return (OdGpi.Value & 512).ByteToBool(); }, null);
            // RefreshSlow compares this output word with the relay bit computed from the relay
            // expression, while TPDO 1 keeps refreshing it with the node's reported outputs.
            OdGpo = new OdEntUInt(this, "DO", 8192, 7, 2, 10000, SomeDelegates.OdUIntDelegateNothing);

            // These four entries have no name and receive the door masks and the masked normal
            // levels from RefreshSlow, so the node learns which inputs are door contacts for each
            // access control.
            OdAccessGpiMask1 = new OdEntUInt(this, "", 8192, 8, 2, 10000, SomeDelegates.OdUIntDelegateNothing);
            OdAccessGpiValue1 = new OdEntUInt(this, "", 8192, 9, 2, 10000, SomeDelegates.OdUIntDelegateNothing);
            OdAccessGpiMask2 = new OdEntUInt(this, "", 8192, 10, 2, 10000, SomeDelegates.OdUIntDelegateNothing);
            OdAccessGpiValue2 = new OdEntUInt(this, "", 8192, 11, 2, 10000, SomeDelegates.OdUIntDelegateNothing);

            // Each float entry is given a conversion delegate from SomeDelegates that turns its
            // raw bytes into the published value; the alarm thresholds compare against these
            // converted values.
            OdTempCab = new OdEntFloat(this, "T1", 8194, 2, 2, 2000, SomeDelegates.FloatDivideBy100FromSint16);
            OdTiltX = new OdEntFloat(this, "TiltX", 8194, 6, 2, 2000, SomeDelegates.FloatFromSint16DivBy10);
            OdTiltY = new OdEntFloat(this, "TiltY", 8194, 7, 2, 2000, SomeDelegates.FloatFromSint16DivBy10);
            OdRelHumidity = new OdEntFloat(this, "H1", 8194, 9, 2, 2000, SomeDelegates.FloatDivideBy10FromUint16);
            // OdAshock is published as the vandalism score data element; OdAshockmax receives the
            // configured threshold from RefreshSlow.
            OdAshock = new OdEntUInt(this, "", 8194, 10, 4, 2000, SomeDelegates.OdUIntDelegateNothing);
            // OdAssertLock is written by RefreshLockState and OdCalibrationTilt0 by control 31;
            // both use WriteDirectly.
            OdAssertLock = new OdEntUInt(this, "", 8200, 2, 1, 0, SomeDelegates.OdUIntDelegateNothing);
            OdCalibrationTilt0 = new OdEntUInt(this, "", 8200, 4, 1, 0, SomeDelegates.OdUIntDelegateNothing);
            OdAshockmax = new OdEntUInt(this, "", 8226, 19, 2, 20000, SomeDelegates.OdUIntDelegateNothing);

            // Read only when the TPDO handler sees the reader-failure bit set.
            OdBadgeReaderError = new OdEntUInt(this, "", 8206, 34, 1, 0, SomeDelegates.OdUIntDelegateNothing);
            OdBadgeReaderError.OnRefreshedUintDelegate = delegate
                                                             {
                                                             };
            // TPDO 1 frames must be exactly 7 bytes; frames of any other length are ignored
            // entirely and leave every entry unchanged.
            Tpdo1 = new TpdoEnt(this, 1, 0);
            Tpdo1.OnReceivedPdo = delegate(byte[] thedata, byte len)
                                      {
                                          if (len == 7)
                                          {
                                              // Layout: byte 0 status, byte 1 access 1, byte 2
                                              // access 2, bytes 3-4 inputs and bytes 5-6 outputs,
                                              // low byte first; bytes 3=0x41 and 4=0x02 give 65 +
                                              // 2*256 = 577.
                                              OdStatus.Value = thedata[0];
                                              OdAccess1.Value = thedata[1];
                                              OdAccess2.Value = thedata[2];
                                              OdGpi.Value = (UInt16) (thedata[3] + (thedata[4]*256));
                                              OdGpo.Value = (UInt16) (thedata[5] + (thedata[6]*256));
                                              //Monitor for UID Reader specific relevant entries
                                              if (Access1Access1Request)
                                                  OdUid1.AskRefresh();
                                              if (Access1Reader1Failed)
                                                  OdBadgeReaderError.AskRefresh();
                                          }
                                      };
        }

        /// <summary>
        /// Groups the alarm threshold entries that AddToAlarmTable reads and AddToConfigTable
        /// exposes; MaxScoreVandalism is also pushed to the node each RefreshSlow.
        /// </summary>
        private struct ConfigurExtTornenia
        {
            public EntFloatCf MaxTemperature;
            public EntFloatCf MinTemperature;
            public EntFloatCf MaxHumidity;
            public EntFloatCf MinHumidity;
            public EntFloatCf MaxTiltX;
            public EntFloatCf MaxTiltY;
            public EntUintCf MaxScoreVandalism;
        }
        #endregion

        #region Status Management

        ConfigurExtTornenia _theconfig;
        /// <summary>
        /// Set by UnlockAccess1 and cleared by LockAccess1; while true, RefreshLockState releases
        /// lock 1 and RefreshSlow watches _access1Ticks.
        /// </summary>
        private bool _mustOpenAccess1;
        private bool _mustOpenAccess2;
        DateTime _lastBrRequest;
        /// <summary>
        /// Null until the first UnlockAccess1; RefreshSlow reads it only after checking
        /// _mustOpenAccess1, so the null is never dereferenced.
        /// </summary>
        WaitForTicks _access1Ticks;
        WaitForTicks _access2Ticks;
        EntStringCf _allowedUidAccess1;
        EntStringCf _allowedUidAccess2;
        float _maxReachedTemp;

        public OdEntUInt OdStatus;
        public OdEntUInt OdAccess1;
        public OdEntUInt OdUid1;
        public OdEntUInt OdAccess2;
        public OdEntUInt OdGpi;
        public OdEntUInt OdGpo;
        public OdEntUInt OdAccessGpiMask1;
        public OdEntUInt OdAccessGpiValue1;
        public OdEntUInt OdAccessGpiMask2;
        public OdEntUInt OdAccessGpiValue2;
        public OdEntFloat OdTempCab;
        public OdEntFloat OdTiltX;
        public OdEntFloat OdTiltY;
        public OdEntFloat OdRelHumidity;
        public OdEntUInt OdAssertLock;
        public OdEntUInt OdCalibrationTilt0;
        public OdEntUInt OdAshock;
        public OdEntUInt OdAshockmax;
        public OdEntUInt OdBadgeReaderError;
        
        /// <summary>
        /// The status byte carries the water alarm in mask 4 and the vandalism alarm in mask 16.
        /// </summary>
        private bool StatusWaterAlarm { get { return (OdStatus.Value & 4).ByteToBool(); } }
        private bool StatusVandalismAlarm { get { return (OdStatus.Value & 16).ByteToBool(); } }
        /// <summary>
        /// In the access byte, mask 2 is lock open, mask 4 is lock enabled, mask 16 is reader
        /// failed and mask 32 is access request; access 2 is read only for masks 2 and 4.
        /// </summary>
        private bool Access1Lock1Open { get { return (OdAccess1.Value & 2).ByteToBool(); } }
        private bool Access1Lock1Enabled { get { return (OdAccess1.Value & 4).ByteToBool(); } }
        private bool Access1Reader1Failed { get { return (OdAccess1.Value & 16).ByteToBool(); } }
        private bool Access1Access1Request { get { return (OdAccess1.Value & 32).ByteToBool(); } }
        private bool Access2Lock2Open { get { return (OdAccess2.Value & 2).ByteToBool(); } }
        private bool Access2Lock2Enabled { get { return (OdAccess2.Value & 4).ByteToBool(); } }

        /// <summary>
        /// Bit masks of door inputs, bit i meaning digital input i+1, edited through
        /// BitDoorsToString and StringToBitDoors.
        /// </summary>
        private ushort _access1Doors;
        private ushort _access2Doors;
        /// <summary>
        /// False until configured, so RefreshLockState releases both locks by default.
        /// </summary>
        private bool _accessControl1Enabled;
        private bool _accessControl2Enabled;

        private bool _accessControl1DisabledIfBr1Failure;
        private bool _accessControl2DisabledIfBr1Failure;

        /// <summary>
        /// Public so callers can set the unlock duration in seconds directly; UnlockAccess1 and
        /// UnlockAccess2 convert it to int for the TimeSpan.
        /// </summary>
        public uint AutoCloseAccess1Time;
        public uint AutoCloseAccess2Time;

        WaitForTicks _waitTicksRefreshLockState;
        #endregion

        #region Functions

        /// <summary>
        /// Packs the ten normally-closed flags into one word, input N at bit N-1: all true gives
        /// 1023, and input 7 normally open gives 1023 - 64 = 959.
        /// </summary>
        private ushort DiginNormallyClosedVector
        {
            get
            {
                ushort ret = 0;
                if (_digin1NormallyClosed) ret += 1;
                if (_digin2NormallyClosed) ret += 2;
                if (_digin3NormallyClosed) ret += 4;
                if (_digin4NormallyClosed) ret += 8;
                if (_digin5NormallyClosed) ret += 16;
                if (_digin6NormallyClosed) ret += 32;
                if (_digin7NormallyClosed) ret += 64;
                if (_digin8NormallyClosed) ret += 128;
                if (_digin9NormallyClosed) ret += 256;
                if (_digin10NormallyClosed) ret += 512;
                return ret;
            }
        }

        /// <summary>
        /// Walks all 16 bits from the lowest, listing the 1-based positions of set bits separated
        /// by commas: 832 gives "7,9,10" and 0 gives "".
        /// </summary>
        private string BitDoorsToString(ushort a)
        {
            string ret = "";
            for (int i = 0; i < 16; i++)
            {
                if (a % 2 == 1) 
                {
                    if (ret != "") ret += ",";
                    ret += (i + 1).ToString(CompasStaticVars.TheCultureInfo);
                }
                a = (ushort)(a/2);
            }
            return ret;
        }

        /// <summary>
        /// Inverse of BitDoorsToString: "7,9,10" gives 64+256+512 = 832.
        /// </summary>
        public void StringToBitDoors(string astring, ref ushort a)
        {
            // A null string leaves the mask unchanged; "" splits into one empty piece that adds
            // nothing, so the mask becomes 0.
            if (astring == null) return;
            if (astring == "") a = 0;
            string[] values = astring.Split(new[] {','});
            int nb = 0;
            for (int i=0; i<values.Length; i++)
            {
                UInt32 b = 0;
                // b starts at 0 and TryParseAndWriteUInt is given the range 1 to 10; a piece that
                // leaves b at 0 contributes no bit.
                SomeFunctions.TryParseAndWriteUInt(values[i], ref b, 1, 10);
                if (b != 0) nb += (1 << ((int)b - 1));
            }
            // The result replaces the whole mask, so inputs not listed are removed from this door.
            a = (ushort)nb;
        } 

        /// <summary>
        /// Sets the unlock flag, restarts the auto-close timer (a second call extends it), logs the
        /// event and writes the new lock byte at once instead of waiting for RefreshSlow.
        /// </summary>
        public void UnlockAccess1()
        {
            _mustOpenAccess1 = true;
            // With AutoCloseAccess1Time at 30, the door relocks on the first RefreshSlow more than
            // 30 seconds later.
            _access1Ticks = new WaitForTicks(new TimeSpan(0, 0, (int)AutoCloseAccess1Time));
            if (EquipmentSimpleLink!=null)
                EquipmentSimpleLink.AddEvent(
                    new ElementEvent(
                        EquipmentSimpleLink.GetUniqueEventId(),
                        "Electronic Lock 1 Disabled", SomeEnum.SeverityType.None));
            RefreshLockState();
         }

        /// <summary>
        /// Same as UnlockAccess1 for door 2, with its own flag, timer and auto-close time.
        /// </summary>
        public void UnlockAccess2()
        {
            _mustOpenAccess2 = true;
            _access2Ticks = new WaitForTicks(new TimeSpan(0, 0, (int)AutoCloseAccess2Time));
            if (EquipmentSimpleLink!=null)
                EquipmentSimpleLink.AddEvent(
                    new ElementEvent(
                        EquipmentSimpleLink.GetUniqueEventId(),
                        "Electronic Lock 2 Disabled", SomeEnum.SeverityType.None));
            RefreshLockState();
        }

        /// <summary>
        /// Clears the flag before RefreshLockState, so the written byte already asserts lock 1 when
        /// access control 1 is enabled and the reader has not failed. The timer is left running,
        /// but RefreshSlow ignores it once the flag is false.
        /// </summary>
        public void LockAccess1()
        {
            _mustOpenAccess1 = false;
            RefreshLockState();
            if (EquipmentSimpleLink != null)
                EquipmentSimpleLink.AddEvent(
                    new ElementEvent(
                        EquipmentSimpleLink.GetUniqueEventId(),
                        "Electronic Lock 1 Enabled", SomeEnum.SeverityType.None));
        }

        /// <summary>
        /// Door 2 counterpart of LockAccess1, following the same order of flag, write and event.
        /// </summary>
        public void LockAccess2()
        {
            _mustOpenAccess2 = false;
            RefreshLockState();
            if (EquipmentSimpleLink != null)
                EquipmentSimpleLink.AddEvent(
                    new ElementEvent(
                        EquipmentSimpleLink.GetUniqueEventId(),
                        "Electronic Lock 2 Enabled", SomeEnum.SeverityType.None));
        }

        /// <summary>
        /// Builds the lock byte from 3, with both locks asserted, and removes 1 for lock 1 and 2
        /// for lock 2 when that lock must be released.
        /// </summary>
        public void RefreshLockState()
        {
            //assert lock byte: 0: default state; 1: 1 locked, 2: 2 locked, 3: both locked

            byte LockStatus = 3;
            // Lock 1 is released when an unlock is pending, when access control 1 is disabled, or
            // when the reader-failure option is on and the failure bit is set. For example,
            // control 1 enabled, control 2 disabled and nothing pending give 3 - 2 = 1, so only
            // lock 1 is asserted.
            if (_mustOpenAccess1 || !_accessControl1Enabled || (_accessControl1DisabledIfBr1Failure && Access1Reader1Failed))
                LockStatus--;
            // The door 2 condition uses the same reader-failure bit, Access1Reader1Failed, as door
            // 1.
            if (_mustOpenAccess2 || !_accessControl2Enabled || (_accessControl2DisabledIfBr1Failure && Access1Reader1Failed))
                LockStatus -= 2;

            // The byte is written on every call, whether or not it changed; RefreshSlow resends it
            // every 30 seconds.
            OdAssertLock.WriteDirectly(LockStatus);
        }

        /// <summary>
        /// Periodic work: resends the lock byte, relocks expired unlocks, tracks the peak
        /// temperature and pushes the configuration-derived values to the node.
        /// </summary>
        public override void RefreshSlow()
        {
            if (_waitTicksRefreshLockState.TimeIsUp)
            {
                // The timer is replaced before the write, so the next resend is 30 seconds after
                // this one.
                _waitTicksRefreshLockState = new WaitForTicks(TimeSpan.FromSeconds(30));
                RefreshLockState();
            }
            // The flag is tested first so that a door never unlocked, whose timer is still null,
            // is skipped.
            if ( _mustOpenAccess1 && _access1Ticks.TimeIsUp) LockAccess1();
            if (_mustOpenAccess2 && _access2Ticks.TimeIsUp) LockAccess2();

            if (OdTempCab.Value>_maxReachedTemp) _maxReachedTemp = OdTempCab.Value;

            // Passes the configured vandalism threshold to the base helper together with the
            // target entry, which keeps the node's limit aligned with element 31.
            CheckAndUpdateIfNecessary(_theconfig.MaxScoreVandalism.Value, OdAshockmax);

            // The door masks come first, followed by the expected levels of those same inputs.
            CheckAndUpdateIfNecessary((uint)_access1Doors, OdAccessGpiMask1);     
            CheckAndUpdateIfNecessary((uint)_access2Doors, OdAccessGpiMask2);
            // The expected level is the normally-closed vector limited to the door inputs: with
            // the defaults, 1023 & 832 = 832 and 1023 & 128 = 128, and making input 9 normally
            // open gives 767 & 832 = 576.
            CheckAndUpdateIfNecessary(((uint)DiginNormallyClosedVector) & ((uint)_access1Doors), OdAccessGpiValue1);
            CheckAndUpdateIfNecessary(((uint)DiginNormallyClosedVector) & ((uint)_access2Doors), OdAccessGpiValue2);

            // Only bit 0 is used, set when the relay 1 expression evaluates true.
            uint newValueTpdo2byte = 0;
            try
            {
                // If evaluation throws, for example because EquipmentSimpleLink is not set, the
                // catch skips the OdGpo update for this pass.
                if (EquipmentSimpleLink.GetBoolFromEval(ref _evalRelay1Energized)) newValueTpdo2byte += 1; //bit 0 relay 1
                CheckAndUpdateIfNecessary(newValueTpdo2byte, OdGpo);
            }
            catch (Exception) { }
        }
        #endregion

        #region Equipment config

        EntBoolDelegate DigInput1;
        EntBoolDelegate DigInput2;
        EntBoolDelegate DigInput3;
        EntBoolDelegate DigInput4;
        EntBoolDelegate DigInput5;
        EntBoolDelegate DigInput6;
        EntBoolDelegate DigInput7;
        EntBoolDelegate DigInput8;
        EntBoolDelegate DigInput9;
        EntBoolDelegate DigInput10;

        private bool _digin1NormallyClosed;
        private bool _digin2NormallyClosed;
        private bool _digin3NormallyClosed;
        private bool _digin4NormallyClosed;
        private bool _digin5NormallyClosed;
        private bool _digin6NormallyClosed;
        private bool _digin7NormallyClosed;
        private bool _digin8NormallyClosed;
        private bool _digin9NormallyClosed;
        private bool _digin10NormallyClosed;

        private ExpressionEval _evalRelay1Energized;

        private ElementAlarm _eaGInput1;
        private ElementAlarm _eaGInput2;
        private ElementAlarm _eaGInput3;
        private ElementAlarm _eaGInput4;
        private ElementAlarm _eaGInput5;
        private ElementAlarm _eaGInput6;
        private ElementAlarm _eaGInput7;
        private ElementAlarm _eaGInput8;
        private ElementAlarm _eaGInput9;
        private ElementAlarm _eaGInput10;

        /// <summary>
        /// The alarm table has to be built before the configuration table, because the input-name
        /// configuration elements read _eaGInputN.Name when they are constructed.
        /// </summary>
        public override void AutoCreateEquipmentTables(Equipment equipment)
        {
            AddMitraStandardDescriptionTable(equipment);
            AddToDataTable(equipment);
            AddToAlarmTable(equipment);
            AddToConfigTable(equipment);
            AddToControlTable(equipment);
        }

        /// <summary>
        /// Each alarm rule is a delegate read by ElementAlarm, so threshold changes made through
        /// the configuration take effect without rebuilding alarms.
        /// </summary>
        public void AddToAlarmTable(Equipment equ)
        {
            // Readings of 200 and above are kept out of the high-temperature alarm; alarm 3
            // reports readings above 200 or below -60 as a sensor failure.
            new ElementAlarm(equ, 1, "Cabinet Temperature High", SomeEnum.SeverityType.Major, 0,
                             new ElementAlarm.ActivationRules(
                                 delegate { return OdTempCab.Value > _theconfig.MaxTemperature.Value && OdTempCab.Value < 200; }),
                             "The temperature of the cabinet is too high.");
            new ElementAlarm(equ, 2, "Cabinet Temperature Low", SomeEnum.SeverityType.Major, 0,
                             new ElementAlarm.ActivationRules(
                                 delegate { return OdTempCab.Value < _theconfig.MinTemperature.Value; }), "The temperature of the cabinet is too low.");
            new ElementAlarm(equ, 3, "Cabinet Temperature Sensor Fail", SomeEnum.SeverityType.Minor, 0,
                             new ElementAlarm.ActivationRules(
                                 delegate { return OdTempCab.Value < -60 || OdTempCab.Value >200; }),
                             "The cabinet temperature sense is defect.");
            new ElementAlarm(equ, 11, "Cabinet Humidity High", SomeEnum.SeverityType.Major, 0,
                             new ElementAlarm.ActivationRules(
                                 delegate { return OdRelHumidity.Value > _theconfig.MaxHumidity.Value; }),
                             "The cabinet humidity is too high");
            new ElementAlarm(equ, 12, "Cabinet Humidity Low", SomeEnum.SeverityType.Major, 0,
                             new ElementAlarm.ActivationRules(
                                 delegate { return OdRelHumidity.Value < _theconfig.MinHumidity.Value; }),
                             "The cabinet humidity is too low");
            new ElementAlarm(equ, 21, "Water Detection Alarm", SomeEnum.SeverityType.Major, 0,
                             new ElementAlarm.ActivationRules(delegate { return StatusWaterAlarm; }),
                             "Water is detected by the water sensor.");
            // The tilt alarms compare the absolute value, so -12 and +12 both exceed a limit of
            // 10.
            new ElementAlarm(equ, 31, "Tilt X Alarm", SomeEnum.SeverityType.Major, 0,
                             new ElementAlarm.ActivationRules(
                                 delegate { return Math.Abs(OdTiltX.Value) > _theconfig.MaxTiltX.Value; }),
                             "The X-tilt absolute value is too high");
            new ElementAlarm(equ, 32, "Tilt Y Alarm", SomeEnum.SeverityType.Major, 0,
                             new ElementAlarm.ActivationRules(
                                 delegate { return Math.Abs(OdTiltY.Value) > _theconfig.MaxTiltY.Value; }),
                             "The Y-tilt absolute value is too high");
            new ElementAlarm(equ, 41, "Vandalism Alarm", SomeEnum.SeverityType.Major, 0,
                             new ElementAlarm.ActivationRules(delegate { return StatusVandalismAlarm; }),
                             "The vandalism score is too high");
            // Follows the same reader-failure bit that RefreshLockState can use to release the
            // locks.
            new ElementAlarm(equ, 51, "Badge Reader Failure", SomeEnum.SeverityType.Major, 0,
                             new ElementAlarm.ActivationRules(delegate { return Access1Reader1Failed; }),
                             "The badge reader is defect or not connected");
            // Input alarms fire when the input differs from its configured normal state: a
            // normally-closed input that reads false raises the alarm. The ElementAlarm objects
            // are kept so their names can be edited through the configuration.
            _eaGInput1 = new ElementAlarm(equ, 71, "General Input 1",
                             SomeEnum.SeverityType.Warning, 0,
                             new ElementAlarm.ActivationRules(
                                 delegate { return DigInput1.Value != _digin1NormallyClosed; }),
                             "Alarm related to digital input 1");

            _eaGInput2 =
                new ElementAlarm(equ, 72, "General Input 2",
                                 SomeEnum.SeverityType.Warning, 0,
                                 new ElementAlarm.ActivationRules(
                                     delegate { return DigInput2.Value != _digin2NormallyClosed; }),
                                 "Alarm related to digital input 2");

            _eaGInput3 =
                new ElementAlarm(equ, 73, "General Input 3",
                                 SomeEnum.SeverityType.Warning, 0,
                                 new ElementAlarm.ActivationRules(
                                     delegate { return DigInput3.Value != _digin3NormallyClosed; }),
                                 "Alarm related to digital input 3");

            _eaGInput4 =
                new ElementAlarm(equ, 74, "General Input 4",
                                 SomeEnum.SeverityType.Warning, 0,
                                 new ElementAlarm.ActivationRules(
                                     delegate { return DigInput4.Value != _digin4NormallyClosed; }),
                                 "Alarm related to digital input 4");

            _eaGInput5 =
                new ElementAlarm(equ, 75, "General Input 5",
                                 SomeEnum.SeverityType.Warning, 0,
                                 new ElementAlarm.ActivationRules(
                                     delegate { return DigInput5.Value != _digin5NormallyClosed; }),
                                 "Alarm related to digital input 5");

            _eaGInput6 =
                new ElementAlarm(equ, 76, "General Input 6",
                                 SomeEnum.SeverityType.Warning, 0,
                                 new ElementAlarm.ActivationRules(
                                     delegate { return DigInput6.Value != _digin6NormallyClosed; }),
                                 "Alarm related to digital input 6");

            // Inputs 7 to 10 are labelled as doors; by default they are the inputs in the door
            // masks 832 and 128.
            _eaGInput7 =
                new ElementAlarm(equ, 77, "Door 1 Open",
                                 SomeEnum.SeverityType.Warning, 0,
                                 new ElementAlarm.ActivationRules(
                                     delegate { return DigInput7.Value != _digin7NormallyClosed; }),
                                 "Alarm related to digital input 7, used for access control by default");

            _eaGInput8 =
                new ElementAlarm(equ, 78, "Door 2 Open",
                                 SomeEnum.SeverityType.Warning, 0,
                                 new ElementAlarm.ActivationRules(
                                     delegate { return DigInput8.Value != _digin8NormallyClosed; }),
                                 "Alarm related to digital input 8, used for access control by default");

            _eaGInput9 =
                new ElementAlarm(equ, 79, "Door 3 Open",
                                 SomeEnum.SeverityType.Warning, 0,
                                 new ElementAlarm.ActivationRules(
                                     delegate { return DigInput9.Value != _digin9NormallyClosed; }),
                                 "Alarm related to digital input 9, used for access control by default");

            _eaGInput10 =
                new ElementAlarm(equ, 80, "Door 4 Open",
                                 SomeEnum.SeverityType.Warning, 0,
                                 new ElementAlarm.ActivationRules(
                                     delegate { return DigInput10.Value != _digin10NormallyClosed; }),
                                 "Alarm related to digital input 10, used for access control by default");
        }

        /// <summary>
        /// Entries are bound either directly or through a pair of delegates, one returning text and
        /// one returning the raw value, both read whenever the element is queried.
        /// </summary>
        public void AddToDataTable(Equipment bindedEqu)
        {
            new ElementData(bindedEqu, 1, "Cabinet Temperature",
                            "Sensors", "",
                            SomeEnum.Unit.DegreeCelcius,
                            OdTempCab, true, "The temperature in the cabinet");
            new ElementData(bindedEqu, 11, "Relative Humidity",
                            "Sensors", "",
                            SomeEnum.Unit.Percent,
                            OdRelHumidity, true, "The relative humidity in the cabinet");
            new ElementData(bindedEqu, 21, "Tilt X",
                            "Sensors", "",
                            SomeEnum.Unit.Degree,
                            OdTiltX, true, "The tilt-X value");
            new ElementData(bindedEqu, 22, "Tilt Y",
                            "Sensors", "",
                            SomeEnum.Unit.Degree,
                            OdTiltY, true, "The tilt-Y value");
            new ElementData(bindedEqu, 31, "Vandalism Score",
                            "Sensors", "",
                            SomeEnum.Unit.None,
                            OdAshock, true, "The vandalism score. This depends of the cabinet acceleration over time.");
            new ElementData(bindedEqu, 41, "Last UID Badge Reader",
                            "Badge Reader", "",
                            SomeEnum.Unit.None,
                            OdUid1, false, "The last uid value read by the badge reader");
            // The "s" format gives a sortable timestamp; before any badge read it shows
            // DateTime.MinValue.
            new ElementData(bindedEqu, 42, "Last Time Badge Reader",
                            "Badge Reader", "",
                            SomeEnum.Unit.None,
                            delegate { return _lastBrRequest.ToString("s"); },
                            delegate { return _lastBrRequest; }, 
                            false, "The date and time at which the badge reader has been used");

            // Each lock element reads the bit properties, so it reflects the latest TPDO 1 frame.
            new ElementData(bindedEqu, 52, "Lock 1 Open",
                            "Access Control 1", "",
                            SomeEnum.Unit.None,
                            delegate { return Access1Lock1Open.ToString(CompasStaticVars.TheCultureInfo); },
                            delegate { return Access1Lock1Open; },
                            false, "The lock 1 is mechanically closed");
            new ElementData(bindedEqu, 53, "Lock 1 Enabled",
                            "Access Control 1", "",
                            SomeEnum.Unit.None,
                            delegate { return Access1Lock1Enabled.ToString(CompasStaticVars.TheCultureInfo); },
                            delegate { return Access1Lock1Enabled; },
                            false, "The access control 1 is enabling the electronic lock 1");
            new ElementData(bindedEqu, 62, "Lock 2 Open",
                            "Access Control 2", "",
                            SomeEnum.Unit.None,
                            delegate { return Access2Lock2Open.ToString(CompasStaticVars.TheCultureInfo); },
                            delegate { return Access2Lock2Open; },
                            false, "The lock 2 is mechanically closed");
            new ElementData(bindedEqu, 63, "Lock 2 Enabled",
                            "Access Control 2", "",
                            SomeEnum.Unit.None,
                            delegate { return Access2Lock2Enabled.ToString(CompasStaticVars.TheCultureInfo); },
                            delegate { return Access2Lock2Enabled; },
                            false, "The access control 2 is enabling the electronic lock 2");
        }     

        /// <summary>
        /// Each element that uses delegates has a getter that formats the current field and a
        /// setter that parses into the field. The last argument, a range or current-value string,
        /// is computed once here, so it shows the value at the time the table was built.
        /// </summary>
        public void AddToConfigTable(Equipment bindedEqu)
        {
            new ElementConfig(bindedEqu, 1, "Cabinet Temperature High", "Alarm Parameters", "", SomeEnum.Unit.DegreeCelcius, _theconfig.MaxTemperature, "The temperature over which the cabinet temperature is too high");
            new ElementConfig(bindedEqu, 2, "Cabinet Temperature Low", "Alarm Parameters", "", SomeEnum.Unit.DegreeCelcius, _theconfig.MinTemperature, "The temperature under which the cabinet temperature is too low");
            new ElementConfig(bindedEqu, 11, "Cabinet Humidity High", "Alarm Parameters", "", SomeEnum.Unit.Percent, _theconfig.MaxHumidity, "The relative humidity over which the cabinet humidity is too high");
            new ElementConfig(bindedEqu, 12, "Cabinet Humidity Low", "Alarm Parameters", "", SomeEnum.Unit.Percent, _theconfig.MinHumidity, "The relative humidity over which the cabinet humidity is too low");
            new ElementConfig(bindedEqu, 21, "Tilt X High", "Alarm Parameters", "", SomeEnum.Unit.Degree, _theconfig.MaxTiltX, "The maximum absolute tilt-X value allowed for the cabinet");
            new ElementConfig(bindedEqu, 22, "Tilt Y High", "Alarm Parameters", "", SomeEnum.Unit.Degree, _theconfig.MaxTiltY, "The maximum absolute tilt-Y value allowed for the cabinet");
            new ElementConfig(bindedEqu, 31, "Vandalism Detection Threshold", "Alarm Parameters", "", SomeEnum.Unit.None, _theconfig.MaxScoreVandalism, "The maximum vandalism score allowed for the cabinet.");
            // The setter returns Ok whatever the parse did and calls RefreshLockState, so enabling
            // or disabling access control 1 changes the lock byte immediately.
            new ElementConfig(bindedEqu, 41, "Access Control 1 Enabled", "Access Control 1", "", SomeEnum.Unit.None,
                              delegate { return _accessControl1Enabled.ToString(CompasStaticVars.TheCultureInfo); },
                              delegate(string value)
                                  {
                                      SomeFunctions.TryParseAndWriteBoolean(value, ref _accessControl1Enabled);
                                      RefreshLockState();
                                      return SomeEnum.SetValueCode.Ok;
                                  }, SomeEnum.ECType.Boolean, "The access control 1 is enabled. The electronic lock 1 must be managed.", SomeFunctions.TrueFalseRange(_accessControl1Enabled));
            // Bound directly to the UID list entry that the UID refresh delegate reads at each
            // badge request.
            new ElementConfig(bindedEqu, 42, "Access Control 1 Authorized UID", "Access Control 1", "", SomeEnum.Unit.None, _allowedUidAccess1 , "Coma separated list of the UID allowed to disable the electronic lock 1");
            new ElementConfig(bindedEqu, 43, "Access Control 1 Auto Close Time", "Access Control 1", "", SomeEnum.Unit.second,
                              delegate { return AutoCloseAccess1Time.ToString(CompasStaticVars.TheCultureInfo); },
                              delegate(string value)
                              {
                                  // The new time applies from the next UnlockAccess1; a timer that
                                  // is already running keeps its old duration.
                                  SomeFunctions.TryParseAndWriteUInt(value, ref AutoCloseAccess1Time, 0, 1000);
                                  return SomeEnum.SetValueCode.Ok;
                              }, "Time in second after which the electronic lock 1 must be automatically locked again", SomeFunctions.Range(0, 1000, AutoCloseAccess1Time));

            new ElementConfig(bindedEqu, 44, "Access Control 1 Disabled If Badge Reader Failure", "Access Control 1", "", SomeEnum.Unit.None,
                              delegate { return _accessControl1DisabledIfBr1Failure.ToString(CompasStaticVars.TheCultureInfo); },
                              delegate(string value)
                              {
                                  // Only the field changes here; the lock byte picks it up on the
                                  // next RefreshLockState call, at the latest with the 30-second
                                  // resend.
                                  SomeFunctions.TryParseAndWriteBoolean(value, ref _accessControl1DisabledIfBr1Failure);
                                  return SomeEnum.SetValueCode.Ok;
                              }, SomeEnum.ECType.Boolean, "The electronic lock 1 must be disabled if the 'Badge reader failure' alarm is set.", SomeFunctions.TrueFalseRange(_accessControl1DisabledIfBr1Failure));


            // The value is a comma list of input numbers such as "7,9,10"; the new mask reaches
            // the node on the next RefreshSlow.
            new ElementConfig(bindedEqu, 45, "Access Control 1 Doors Inputs", "Access Control 1", "", SomeEnum.Unit.None,
                              delegate{return BitDoorsToString(_access1Doors);},
                              delegate(string value)
                                  {
                                      StringToBitDoors(value, ref _access1Doors);
                                      return SomeEnum.SetValueCode.Ok;
                                  }, "This is the coma separated list of the digital inputs which are door contacts related to the access control 1", "(" + BitDoorsToString(_access1Doors) + ")");


            // Same as element 41 but for door 2; the lock byte is rewritten immediately.
            new ElementConfig(bindedEqu, 51, "Access Control 2 Enabled", "Access Control 2", "", SomeEnum.Unit.None,
                              delegate { return _accessControl2Enabled.ToString(CompasStaticVars.TheCultureInfo); },
                              delegate(string value)
                              {
                                  SomeFunctions.TryParseAndWriteBoolean(value, ref _accessControl2Enabled);
                                  RefreshLockState();
                                  return SomeEnum.SetValueCode.Ok;
                              }, SomeEnum.ECType.Boolean, "The access control 2 is enabled. The electronic lock 2 must be managed.", SomeFunctions.TrueFalseRange(_accessControl2Enabled));
            new ElementConfig(bindedEqu, 52, "Access Control 2 Authorized UID", "Access Control 2", "", SomeEnum.Unit.None, _allowedUidAccess2, "Coma separated list of the UID allowed to disable the electronic lock 2");
            new ElementConfig(bindedEqu, 53, "Access Control 2 Auto Close Time", "Access Control 2", "", SomeEnum.Unit.second,
                              delegate { return AutoCloseAccess2Time.ToString(CompasStaticVars.TheCultureInfo); },
                              delegate(string value)
                              {
                                  SomeFunctions.TryParseAndWriteUInt(value, ref AutoCloseAccess2Time, 0, 1000);
                                  return SomeEnum.SetValueCode.Ok;
                              }, "Time in second after which the electronic lock 2 must be automatically locked again", SomeFunctions.Range(0, 1000, AutoCloseAccess2Time));

            new ElementConfig(bindedEqu, 54, "Access Control 2 Disabled If Badge Reader Failure", "Access Control 2", "", SomeEnum.Unit.None,
                              delegate { return _accessControl2DisabledIfBr1Failure.ToString(CompasStaticVars.TheCultureInfo); },
                              delegate(string value)
                              {
                                  SomeFunctions.TryParseAndWriteBoolean(value, ref _accessControl2DisabledIfBr1Failure);
                                  return SomeEnum.SetValueCode.Ok;
                              }, SomeEnum.ECType.Boolean, "The electronic lock 2 must be disabled if the 'Badge reader failure' alarm is set.", SomeFunctions.TrueFalseRange(_accessControl2DisabledIfBr1Failure));

            new ElementConfig(bindedEqu, 55, "Access Control 2 Doors Inputs", "Access Control 2", "", SomeEnum.Unit.None,
                  delegate { return BitDoorsToString(_access2Doors); },
                  delegate(string value)
                  {
                      StringToBitDoors(value, ref _access2Doors);
                      return SomeEnum.SetValueCode.Ok;
                  }, "This is the coma separated list of the digital inputs which are door contacts related to the access control 2", "(" + BitDoorsToString(_access2Doors) + ")");


            // The name is held by the alarm object itself, so renaming an input renames its alarm.
            new ElementConfig(bindedEqu, 71, "Digital Input 1 Name", "Digital Inputs", "", SomeEnum.Unit.None,
                              delegate { return _eaGInput1.Name;},
                              delegate(string value)
                              { _eaGInput1.Name = value; 
                              return SomeEnum.SetValueCode.Ok;},
                              "The name of the digital input 1", _eaGInput1.Name);

            // The normally-closed flag changes both the alarm condition and the expected level
            // that RefreshSlow sends for door inputs.
            new ElementConfig(bindedEqu, 72, "Digital Input 1 Normally Closed", "Digital Inputs", "", SomeEnum.Unit.None,
                              delegate { return _digin1NormallyClosed.ToString(CompasStaticVars.TheCultureInfo); },
                              delegate(string value)
                              {
                                  SomeFunctions.TryParseAndWriteBoolean(value, ref _digin1NormallyClosed);
                                  return SomeEnum.SetValueCode.Ok;
                              }, SomeEnum.ECType.Boolean, "True/False value defining if the digital input 1 is normally closed. If this digital input is not in this default state, the related alarm is set.", SomeFunctions.TrueFalseRange(_digin1NormallyClosed));

            new ElementConfig(bindedEqu, 73, "Digital Input 2 Name", "Digital Inputs", "", SomeEnum.Unit.None,
                              delegate { return _eaGInput2.Name; },
                              delegate(string value)
                              { _eaGInput2.Name = value;
                                  return SomeEnum.SetValueCode.Ok;   },
                              "The name of the digital input 2", _eaGInput2.Name);

            new ElementConfig(bindedEqu, 74, "Digital Input 2 Normally Closed", "Digital Inputs", "", SomeEnum.Unit.None,
                              delegate { return _digin2NormallyClosed.ToString(CompasStaticVars.TheCultureInfo); },
                              delegate(string value)
                              {
                                  SomeFunctions.TryParseAndWriteBoolean(value, ref _digin2NormallyClosed);
                                  return SomeEnum.SetValueCode.Ok;
                              }, SomeEnum.ECType.Boolean, "True/False value defining if the digital input 2 is normally closed. If this digital input is not in this default state, the related alarm is set.", SomeFunctions.TrueFalseRange(_digin2NormallyClosed));

            new ElementConfig(bindedEqu, 75, "Digital Input 3 Name", "Digital Inputs", "", SomeEnum.Unit.None,
                              delegate{return _eaGInput3.Name;},
                              delegate(string value)
                              {_eaGInput3.Name = value;
                              return SomeEnum.SetValueCode.Ok;},
                              "The name of the digital input 3", _eaGInput3.Name);

            new ElementConfig(bindedEqu, 76, "Digital Input 3 Normally Closed", "Digital Inputs", "", SomeEnum.Unit.None,
                              delegate { return _digin3NormallyClosed.ToString(CompasStaticVars.TheCultureInfo); },
                              delegate(string value)
                              {
                                  SomeFunctions.TryParseAndWriteBoolean(value, ref _digin3NormallyClosed);
                                  return SomeEnum.SetValueCode.Ok;
                              }, SomeEnum.ECType.Boolean, "True/False value defining if the digital input 3 is normally closed. If this digital input is not in this default state, the related alarm is set.", SomeFunctions.TrueFalseRange(_digin3NormallyClosed));

            new ElementConfig(bindedEqu, 77, "Digital Input 4 Name", "Digital Inputs", "", SomeEnum.Unit.None,
                              delegate{return _eaGInput4.Name;},
                              delegate(string value)
                              {
                                  _eaGInput4.Name = value;
                              return SomeEnum.SetValueCode.Ok;},
                              "The name of the digital input 4", _eaGInput4.Name);

            new ElementConfig(bindedEqu, 78, "Digital Input 4 Normally Closed", "Digital Inputs", "", SomeEnum.Unit.None,
                              delegate { return _digin4NormallyClosed.ToString(CompasStaticVars.TheCultureInfo); },
                              delegate(string value)
                              {
                                  SomeFunctions.TryParseAndWriteBoolean(value, ref _digin4NormallyClosed);
                                  return SomeEnum.SetValueCode.Ok;
                              }, SomeEnum.ECType.Boolean, "True/False value defining if the digital input 4 is normally closed. If this digital input is not in this default state, the related alarm is set.", SomeFunctions.TrueFalseRange(_digin4NormallyClosed));

            new ElementConfig(bindedEqu, 79, "Digital Input 5 Name", "Digital Inputs", "", SomeEnum.Unit.None,
                              delegate{return _eaGInput5.Name;},
                              delegate(string value)
                              {
                                  _eaGInput5.Name = value;
                              return SomeEnum.SetValueCode.Ok;},
                              "The name of the digital input 5", _eaGInput5.Name);

            new ElementConfig(bindedEqu, 80, "Digital Input 5 Normally Closed", "Digital Inputs", "", SomeEnum.Unit.None,
                              delegate { return _digin5NormallyClosed.ToString(CompasStaticVars.TheCultureInfo); },
                              delegate(string value)
                              {
                                  SomeFunctions.TryParseAndWriteBoolean(value, ref _digin5NormallyClosed);
                                  return SomeEnum.SetValueCode.Ok;
                              }, SomeEnum.ECType.Boolean, "True/False value defining if the digital input 5 is normally closed. If this digital input is not in this default state, the related alarm is set.", SomeFunctions.TrueFalseRange(_digin5NormallyClosed));

            new ElementConfig(bindedEqu, 81, "Digital Input 6 Name", "Digital Inputs", "", SomeEnum.Unit.None,
                              delegate{return _eaGInput6.Name;},
                              delegate(string value)
                              {
                                  _eaGInput6.Name = value; return SomeEnum.SetValueCode.Ok;
                              },
                              "The name of the digital input 6", _eaGInput6.Name);

            new ElementConfig(bindedEqu, 82, "Digital Input 6 Normally Closed", "Digital Inputs", "", SomeEnum.Unit.None,
                              delegate { return _digin6NormallyClosed.ToString(CompasStaticVars.TheCultureInfo); },
                              delegate(string value)
                                  {
                                      SomeFunctions.TryParseAndWriteBoolean(value, ref _digin6NormallyClosed);
                                      return SomeEnum.SetValueCode.Ok;
                                  }, SomeEnum.ECType.Boolean, "True/False value defining if the digital input 6 is normally closed. If this digital input is not in this default state, the related alarm is set.", SomeFunctions.TrueFalseRange(_digin6NormallyClosed));

            // The last argument here is a fixed text, unlike the other name elements that pass the
            // alarm's current name.
            new ElementConfig(bindedEqu, 83, "Digital Input 7 Name", "Digital Inputs", "", SomeEnum.Unit.None,
                              delegate{return _eaGInput7.Name;},
                              delegate(string value)
                              {
                                  _eaGInput7.Name = value;
                              return SomeEnum.SetValueCode.Ok;},
                              "The name of the digital input 7", "Digital Input 7 Name");

            new ElementConfig(bindedEqu, 84, "Digital Input 7 Normally Closed", "Digital Inputs", "", SomeEnum.Unit.None,
                              delegate { return _digin7NormallyClosed.ToString(CompasStaticVars.TheCultureInfo); },
                              delegate(string value)
                              {
                                  SomeFunctions.TryParseAndWriteBoolean(value, ref _digin7NormallyClosed);
                                  return SomeEnum.SetValueCode.Ok;
                              }, SomeEnum.ECType.Boolean, "True/False value defining if the digital input 7 is normally closed. If this digital input is not in this default state, the related alarm is set.", SomeFunctions.TrueFalseRange(_digin7NormallyClosed));

            new ElementConfig(bindedEqu, 85, "Digital Input 8 Name", "Digital Inputs", "", SomeEnum.Unit.None,
                              delegate{return _eaGInput8.Name;},
                              delegate(string value)
                              {
                                  _eaGInput8.Name = value;
                              return SomeEnum.SetValueCode.Ok;},
                              "The name of the digital input 8", _eaGInput8.Name);

            new ElementConfig(bindedEqu, 86, "Digital Input 8 Normally Closed", "Digital Inputs", "", SomeEnum.Unit.None,
                              delegate { return _digin8NormallyClosed.ToString(CompasStaticVars.TheCultureInfo); },
                              delegate(string value)
                                  {
                                      SomeFunctions.TryParseAndWriteBoolean(value, ref _digin8NormallyClosed);
                                      return SomeEnum.SetValueCode.Ok;
                                  }, SomeEnum.ECType.Boolean, "True/False value defining if the digital input 8 is normally closed. If this digital input is not in this default state, the related alarm is set.", SomeFunctions.TrueFalseRange(_digin8NormallyClosed));

            new ElementConfig(bindedEqu, 87, "Digital Input 9 Name", "Digital Inputs", "", SomeEnum.Unit.None,
                              delegate{return _eaGInput9.Name;},
                              delegate(string value)
                              {
                                  _eaGInput9.Name = value;
                              return SomeEnum.SetValueCode.Ok;},
                              "The name of the digital input 9", _eaGInput9.Name);

            new ElementConfig(bindedEqu, 88, "Digital Input 9 Normally Closed", "Digital Inputs", "", SomeEnum.Unit.None,
                              delegate { return _digin9NormallyClosed.ToString(CompasStaticVars.TheCultureInfo); },
                              delegate(string value)
                                  {
                                      SomeFunctions.TryParseAndWriteBoolean(value, ref _digin9NormallyClosed);
                                      return SomeEnum.SetValueCode.Ok;
                                  }, SomeEnum.ECType.Boolean, "True/False value defining if the digital input 9 is normally closed. If this digital input is not in this default state, the related alarm is set.", SomeFunctions.TrueFalseRange(_digin9NormallyClosed));

            new ElementConfig(bindedEqu, 89, "Digital Input 10 Name", "Digital Inputs", "", SomeEnum.Unit.None,
                              delegate{return _eaGInput10.Name;},
                              delegate(string value)
                                  {
                                      _eaGInput10.Name = value;
                                      return SomeEnum.SetValueCode.Ok; 
                                  },
                              "The name of the digital input 10", _eaGInput10.Name);

            new ElementConfig(bindedEqu, 90, "Digital Input 10 Normally Closed", "Digital Inputs", "", SomeEnum.Unit.None,
                              delegate { return _digin10NormallyClosed.ToString(CompasStaticVars.TheCultureInfo); },
                              delegate(string value)
                                  {
                                      SomeFunctions.TryParseAndWriteBoolean(value, ref _digin10NormallyClosed);
                                      return SomeEnum.SetValueCode.Ok;
                                  }, SomeEnum.ECType.Boolean, "True/False value defining if the digital input 10 is normally closed. If this digital input is not in this default state, the related alarm is set.", SomeFunctions.TrueFalseRange(_digin10NormallyClosed));


            // The setter hands the new text to PrepareExpressionEval, which replaces
            // _evalRelay1Energized and supplies the returned set code; RefreshSlow evaluates the
            // expression on each pass.
            new ElementConfig(bindedEqu, 121, "Digital Output Relay 1 Energized Boolan Condition", "Digital Outputs", "", SomeEnum.Unit.None,
                              delegate { return _evalRelay1Energized.Expression; },
                              delegate(string value)
                              {
                                  return EquipmentSimpleLink.PrepareExpressionEval(ref _evalRelay1Energized, value);
                              }, "PLC Boolean condition to energize the relay 1", "(" + _evalRelay1Energized.Expression + ")");

        }

        /// <summary>
        /// Operator commands: four lock controls that use the same paths as badge unlocks and timer
        /// relocks, and one tilt calibration.
        /// </summary>
        public void AddToControlTable(Equipment equ)
        {
            new ElementControl(equ, 1, "Unlock Door 1", "Lock Control", "",
                               delegate
                                   {
                                       // A manual unlock also starts the auto-close timer, so it
                                       // ends after AutoCloseAccess1Time seconds like a badge
                                       // unlock.
                                       UnlockAccess1();
                                       return SomeEnum.SetValueCode.CommandExecuted;
                                   },
                               "Electronic lock 1 must be disabled");
            new ElementControl(equ, 2, "Unlock Door 2", "Lock Control", "",
                               delegate
                               {
                                   UnlockAccess2();
                                   return SomeEnum.SetValueCode.CommandExecuted;
                               },
                               "Electronic lock 2 must be disabled");
            new ElementControl(equ, 11, "Lock Door 1", "Lock Control", "",
                               delegate
                                   {
                                       LockAccess1();
                                       return SomeEnum.SetValueCode.CommandExecuted;
                                   },
                               "Electronic lock 1 must be enabled");
            new ElementControl(equ, 12, "Lock Door 2", "Lock Control", "",
                               delegate
                               {
                                   LockAccess2();
                                   return SomeEnum.SetValueCode.CommandExecuted;
                               },
                               "Electronic lock 2 must be enabled");

            new ElementControl(equ, 31, "Auto Calibrate Tilt Zero", "Calibration", "",
                               delegate
                               {
                                   // Writes 1 directly to the calibration entry on each command,
                                   // with no comparison against a previous value.
                                   OdCalibrationTilt0.WriteDirectly(1);
                                   return SomeEnum.SetValueCode.CommandExecuted;
                               },
                               "The tilt-X and tilt-Y must be calibrated to 0 with the actual tilt.");
        }

        #endregion

        #region Modbus RS485
        /// <summary>
        /// RS485 configuration given by the emulation (EmulatedCaptinFa) before any command from
        /// the web client; the emulated SAM applies it (UpdateRs485Configuration) when it differs
        /// from the last one applied.
        /// </summary>
        public EntStringCf ConfigRs485 = new EntStringCf("");
        public string LastconfigRs485 = "";

        /// <summary>
        /// Sets ConfigRs485 from the given text through SetFromString.
        /// </summary>
        public void ForceRs485Config(string config)
        {
            ConfigRs485.SetFromString(config);
        }

        /// <summary>
        /// The RS485 devices of the configuration ("type(address);..."): in this version they are
        /// the RS485 devices of the inventory (DeviceInventory.UpdateRs485Configuration).
        /// </summary>
        public void UpdateRs485Configuration(string newconfig)
        {
            // Hands the configuration text to the device inventory shared through
            // CompasMonitoringGlobals.
            CompasMonitoringGlobals.Devices.UpdateRs485Configuration(newconfig);
        }
        #endregion
    }
}
