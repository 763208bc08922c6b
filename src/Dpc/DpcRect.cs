/*
 * Models one power-conversion module that reports its operating data as numbered data types,
 * working either as a rectifier or as an MPPT unit. The constructor builds one typed value object
 * per data type and hands each object the shared dicoOd dictionary. Rectifier mode adds rated,
 * limit and protection values that MPPT mode leaves null. Incoming frames go through DecodeData,
 * which pulls out a data-type code and four payload bytes and passes them to Update, which
 * refreshes the matching object and stamps LastCommTickCount. Alarm and status properties test
 * single bits of the two alarm words, and GetSerial assembles a hex string from three module
 * words.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.CompilerServices;
using ZalmeMex.Collections;
using ZalmeMex.Entry;
using ZalmeMex.Equipments;
using ZalmeMex.Inventory;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Dpc
{
    public class DpcRect : IDevice
    {

        /// <summary>
        /// Chosen once at construction. Rectifier registers the extra rated, limit and protection
        /// data types, while Mppt leaves those fields null and changes the product name.
        /// </summary>
        public enum ModeDpc
        {
            Rectifier = 1,
            Mppt = 2
        }

        #region OD Variables
        /// <summary>
        /// Set to the cached tick at construction, so a new device counts as having just
        /// communicated. Update restamps it on every frame, whatever the frame's data type.
        /// </summary>
        public int LastCommTickCount = Monitoring.CompasStaticVars.CachedTickCount;
        /// <summary>
        /// Keyed by the data-type code read from frame bytes 4 and 5. The Od fields below hold the
        /// same objects, so Update refreshes them through this dictionary while the alarm getters
        /// and GetSerial read them directly.
        /// </summary>
        public Dictionary<int, DpcOpDataType> dicoOd = new Dictionary<int, DpcOpDataType>();

        public DpcOpDataTypeFloat OdRunTime;
        /// <summary>
        /// OdRunTime2 and the rated, limit and protection fields in this region are created only in
        /// Rectifier mode. They stay null in Mppt mode, so any reader must handle null.
        /// </summary>
        public DpcOpDataTypeUInt OdRunTime2;
        public DpcOpDataTypeUInt OdModuleType;
        public DpcOpDataTypeFloat OdRatedOutputPower;

        public DpcOpDataTypeFloat OdRatedInputVoltage;
        public DpcOpDataTypeFloat OdRatedOutputVoltage;
        public DpcOpDataTypeFloat OdRatedOutputCurrent;
        public DpcOpDataTypeFloat OdOutputPowerLimit;


        public DpcOpDataTypeFloat OdOutputVoltage;
        public DpcOpDataTypeFloat OdOutputVoltageUpperLimit;
        public DpcOpDataTypeFloat OdOutputCurrent;
        public DpcOpDataTypeFloat OdOutputCurrentLimit;
        public DpcOpDataTypeFloat OdEnvironmentTemp;
        public DpcOpDataTypeFloat OdHotspotTemp;
        public DpcOpDataTypeFloat OdOverTempProtection;

        public DpcOpDataTypeFloat OdAcIntegratedVoltage;
        public DpcOpDataTypeFloat OdAcOvervoltageProtectionValue;
        public DpcOpDataTypeFloat OdAcUnderVoltageProtectionValue;


        public DpcOpDataTypeFloat OdInputCurrent;
        public DpcOpDataTypeFloat OdFanSpeed;

        /// <summary>
        /// The four module words are created in both modes. GetSerial reads B, C and D, and A is
        /// registered but not read by this class.
        /// </summary>
        public DpcOpDataTypeUInt OdModuleA;
        public DpcOpDataTypeUInt OdModuleB;
        public DpcOpDataTypeUInt OdModuleC;
        public DpcOpDataTypeUInt OdModuleD;

        /// <summary>
        /// Two 32-bit words whose bits back the alarm and status properties below. Both are created
        /// in every mode, so those getters never meet a null field after construction.
        /// </summary>
        public DpcOpDataTypeUInt OdAlarmFr1a;
        public DpcOpDataTypeUInt OdAlarmFr2b;

        #endregion


        #region DECODAGE ALARM BITS

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ToBool(uint a)
        {
            // Any nonzero masked value counts as set. The getters pass a single-bit mask, so the
            // result is that one bit as a bool.
            if (a == 0)
                return false;
            return true;
        }

        //Alarm-1
        public bool AlarmOutputInternalOverVoltage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Each Alarm-1 getter masks one bit of the latest OdAlarmFr1a value without
                // checking Valid. For example, a word of 0x81000000 makes this getter and
                // AlarmOutputInternalShortOrOverload true and every other Alarm-1 getter false.
                // Bits with no getter here are ignored.
                return ToBool(this.OdAlarmFr1a.Value & 0x80000000);
            }
        }
        public bool AlarmExternalOverVoltage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return ToBool(this.OdAlarmFr1a.Value & 0x40000000);
            }
        }
        public bool AlarmEnvironmentalOverTemp
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return ToBool(this.OdAlarmFr1a.Value & 0x10000000);
            }
        }
        public bool AlarmRearHotstopOverTemp
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return ToBool(this.OdAlarmFr1a.Value & 0x04000000);
            }
        }
        public bool AlarmOutputFuseBroken
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return ToBool(this.OdAlarmFr1a.Value & 0x02000000);
            }
        }
        public bool AlarmOutputInternalShortOrOverload
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return ToBool(this.OdAlarmFr1a.Value & 0x01000000);
            }
        }
        public bool AlarmInputOverVoltage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return ToBool(this.OdAlarmFr1a.Value & 0x00800000);
            }
        }
        public bool AlarmInputUnderVoltage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return ToBool(this.OdAlarmFr1a.Value & 0x00400000);
            }
        }
        public bool AlarmPfcUnderVoltage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return ToBool(this.OdAlarmFr1a.Value & 0x00080000);
            }
        }
        public bool AlarmPfcOverVoltage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return ToBool(this.OdAlarmFr1a.Value & 0x00040000);
            }
        }
        public bool AlarmFanFailure
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return ToBool(this.OdAlarmFr1a.Value & 0x00010000);
            }
        }

        public bool AlarmCurrentLimitFail
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return ToBool(this.OdAlarmFr1a.Value & 0x00000800);
            }
        }
        public bool AlarmOutputExternalShortCircuit
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return ToBool(this.OdAlarmFr1a.Value & 0x00000010);
            }
        }
        public bool AlarmNoOutputSingleModule
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return ToBool(this.OdAlarmFr1a.Value & 0x00000008);
            }
        }
        public bool AlarmFrontLevelCalibrationError
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return ToBool(this.OdAlarmFr1a.Value & 0x00000001);
            }
        }

        // Status-2
        public bool StatusOnOff
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Status-2 getters work the same way on OdAlarmFr2b. A word of 0xA0000040 reads as
                // StatusOnOff, StatusOnOffDcDc and StatusSecondarySideAuxiliaryPowerSup true, and
                // all other status bits false.
                return ToBool(this.OdAlarmFr2b.Value & 0x80000000);
            }
        }
        public bool StatusOnOffPfc
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return ToBool(this.OdAlarmFr2b.Value & 0x40000000);
            }
        }
        public bool StatusOnOffDcDc
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return ToBool(this.OdAlarmFr2b.Value & 0x20000000);
            }
        }
        public bool StatusOnOffSynchronousRectification
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return ToBool(this.OdAlarmFr2b.Value & 0x10000000);
            }
        }
        public bool StatusOverVoltageBrakAwayRelay
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return ToBool(this.OdAlarmFr2b.Value & 0x08000000);
            }
        }
        public bool StatusSoftStartRelayAction
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return ToBool(this.OdAlarmFr2b.Value & 0x04000000);
            }
        }
        public bool StatusAcOverVoltageProtection
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return ToBool(this.OdAlarmFr2b.Value & 0x00800000);
            }
        }
        public bool StatusAcUnderVoltageReset
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return ToBool(this.OdAlarmFr2b.Value & 0x00400000);
            }
        }
        public bool StatusModuleFanFullSpeed
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return ToBool(this.OdAlarmFr2b.Value & 0x00080000);
            }
        }
        public bool StatusAcUnderVoltagePowerLimit
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return ToBool(this.OdAlarmFr2b.Value & 0x00020000);
            }
        }
        public bool StatusTempLimitPower
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return ToBool(this.OdAlarmFr2b.Value & 0x00010000);
            }
        }
        public bool StatusModuleCurrentLimit
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return ToBool(this.OdAlarmFr2b.Value & 0x00008000);
            }
        }
        public bool StatusModulePowerLimit
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return ToBool(this.OdAlarmFr2b.Value & 0x00004000);
            }
        }
        public bool StatusModuleOnPositionSignal
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return ToBool(this.OdAlarmFr2b.Value & 0x00002000);
            }
        }
        public bool StatusSecondarySideAuxiliaryPowerSup
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return ToBool(this.OdAlarmFr2b.Value & 0x00000040);
            }
        }
        public bool StatusPrimarySideOnOffDcDc
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return ToBool(this.OdAlarmFr2b.Value & 0x00000010);
            }
        }
        public bool StatusSecondarySideOnOffDcDc
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return ToBool(this.OdAlarmFr2b.Value & 0x00000008);
            }
        }



        #endregion

        /// <summary>
        /// Milliseconds since the last Update, computed from int tick counts. In the default
        /// unchecked context the subtraction still gives the right gap when the tick counter wraps,
        /// as long as the gap stays under 2^31 ms (about 24.8 days).
        /// </summary>
        public int DurationSinceLastCommunication
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            { return CompasStaticVars.CachedTickCount - LastCommTickCount; }
        }

        /// <summary>
        /// This field is public and writable, but changing it after construction only alters
        /// GetProductName. The rectifier-only objects are neither created nor removed.
        /// </summary>
        public ModeDpc MyModeDpc;

        public bool MustBeRemoved;

        public DpcRect(ModeDpc modeDpc)
        {
            this.MyModeDpc = modeDpc;

            // Each object receives dicoOd and its data-type code, and Update, ToString and
            // AppendAllInfo reach only the objects held in that dictionary. The codes here and in
            // the rectifier branch are all distinct, so each key maps to one object.
            OdRunTime = new DpcOpDataTypeFloat(dicoOd, 0x02, "Run Time Float", 10000);
            OdOutputVoltage = new DpcOpDataTypeFloat(dicoOd, 0x08, "Output Voltage", 2000);
            OdOutputCurrent = new DpcOpDataTypeFloat(dicoOd, 0x0A, "Output Current", 2000);
            OdOutputCurrentLimit = new DpcOpDataTypeFloat(dicoOd, 0x0C, "Output Current Limit", 10000);
            OdEnvironmentTemp = new DpcOpDataTypeFloat(dicoOd, 0x0D, "Environment Temp", 10000);
            OdHotspotTemp = new DpcOpDataTypeFloat(dicoOd, 0x10, "Hotspot Temp", 10000);



            OdAcIntegratedVoltage = new DpcOpDataTypeFloat(dicoOd, 0x12, "Ac Integrated Voltage", 10000);

            OdInputCurrent = new DpcOpDataTypeFloat(dicoOd, 0x1B, "Input Current", 4000);
            OdFanSpeed = new DpcOpDataTypeFloat(dicoOd, 0x1D, "Fan Speed", 10000);




            OdAlarmFr1a = new DpcOpDataTypeUInt(dicoOd, 0x81, "Al Fr1a", 5000);
            OdAlarmFr2b = new DpcOpDataTypeUInt(dicoOd, 0x82, "Al Fr2b", 5000);
            OdModuleType = new DpcOpDataTypeUInt(dicoOd, 0x89, "Module Type", 10000);
            OdModuleA = new DpcOpDataTypeUInt(dicoOd, 0x95, "Module A", 5000);
            OdModuleB = new DpcOpDataTypeUInt(dicoOd, 0x96, "Module B", 30000);
            OdModuleC = new DpcOpDataTypeUInt(dicoOd, 0x97, "Module C", 30000);
            OdModuleD = new DpcOpDataTypeUInt(dicoOd, 0x98, "Module D", 30000);



            // Only rectifier mode registers these codes. In Mppt mode, frames carrying them find
            // no entry and only refresh LastCommTickCount.
            if (this.MyModeDpc == ModeDpc.Rectifier)
            {
                OdRunTime2 = new DpcOpDataTypeUInt(dicoOd, 0x8B, "Run Time Uint", 10000);
                OdRatedOutputPower = new DpcOpDataTypeFloat(dicoOd, 0x03, "Rated Output Power", 10000);
                OdRatedInputVoltage = new DpcOpDataTypeFloat(dicoOd, 0x04, "Rated Input Voltage", 10000);
                OdRatedOutputVoltage = new DpcOpDataTypeFloat(dicoOd, 0x05, "Rated Output Voltage", 10000);
                OdRatedOutputCurrent = new DpcOpDataTypeFloat(dicoOd, 0x06, "Rated Output Current", 10000);

                OdOutputPowerLimit = new DpcOpDataTypeFloat(dicoOd, 0x07, "Output Power Limit", 10000);

                OdOutputVoltageUpperLimit = new DpcOpDataTypeFloat(dicoOd, 0x09, "Output Voltage Upper Limit", 10000);


                OdOverTempProtection = new DpcOpDataTypeFloat(dicoOd, 0x11, "Over Temp Protection", 10000);


                OdAcOvervoltageProtectionValue = new DpcOpDataTypeFloat(dicoOd, 0x16, "Ac Overvoltage Protection Value", 10000);
                OdAcUnderVoltageProtectionValue = new DpcOpDataTypeFloat(dicoOd, 0x17, "Ac Under Voltage Protection Value", 10000);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetProductName()
        {

            // Mppt gets a suffixed name. Every other mode value, Rectifier included, falls through
            // to the base name.
            if (MyModeDpc == ModeDpc.Mppt)
            {
                return "ECOR3048TN MPPT";
            }
            return "ECOR3048TN";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetSerial()
        {
            // All three words must be Valid, or the result is "--". The serial is ten bytes
            // written as 20 uppercase hex digits: bytes 3 to 0 of B, then bytes 3 to 0 of C, then
            // bytes 3 and 2 of D. Each word is therefore printed from its last byte to its first,
            // so a B array of {0x44,0x33,0x22,0x11} starts the string with 11223344.
            if (OdModuleB.Valid)
                if (OdModuleC.Valid)
                    if (OdModuleD.Valid)

                        return
                            OdModuleB.ArrayValue[3].ToString("X2") +
                            OdModuleB.ArrayValue[2].ToString("X2") +
                            OdModuleB.ArrayValue[1].ToString("X2") +
                            OdModuleB.ArrayValue[0].ToString("X2") +

                            OdModuleC.ArrayValue[3].ToString("X2") +
                            OdModuleC.ArrayValue[2].ToString("X2") +
                            OdModuleC.ArrayValue[1].ToString("X2") +
                            OdModuleC.ArrayValue[0].ToString("X2") +

                            OdModuleD.ArrayValue[3].ToString("X2") +
                            OdModuleD.ArrayValue[2].ToString("X2");

            return "--";



        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool DeviceIsNotRespondingSince(int timeInMs)
        {
            // The test is strictly greater than. With the last frame at tick 1000 and the current
            // tick at 6000, the gap is 5000, so a timeInMs of 5000 gives false and 4999 gives
            // true.
            int diff = CompasStaticVars.CachedTickCount - this.LastCommTickCount;
            return diff > timeInMs;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            string tempo = "";
            // Builds one line per registered object from that object's ToString, each ending in
            // CRLF. An empty dictionary gives an empty string. dicoOd must not gain or lose
            // entries during this loop, or the enumeration throws.
            foreach (var kvp in dicoOd)
            {
                tempo += kvp.Value.ToString() + "\r\n";
            }
            return tempo;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DecodeData(DpcId dpcId, byte[] datas)
        {
            // The frame must have at least eight bytes, or indexing throws. Bytes 0 to 3 are the
            // payload, bytes 4 and 5 the data-type code, byte 6 the function code and byte 7 a
            // length byte.
            byte DataLen = datas[7];
            byte NetF = datas[6];

            string XstrLog = "";
            // The switch only builds a text label for the function code. It has no effect on
            // whether the data is stored.
            switch (NetF)
            {
                case 0x01:
                    XstrLog += "Bitwise Setting instruction";
                    break;
                case 0x02:
                    XstrLog += "Bitwise Setting instruction";
                    break;
                case 0x04:
                    XstrLog += "Bitwise Setting instruction";
                    break;
                case 0x20:
                    XstrLog += "Operation Parameters Settings";
                    break;
                case 0x11:
                    XstrLog += "Operation Parameters innquiry command";
                    break;
                case 0x12:
                    XstrLog += "Operation Parameters innquiry command";
                    break;
                case 0x14:
                    XstrLog += "Operation Parameters innquiry command";
                    break;
                case 0x30:
                    XstrLog += "Alarm/Status Inquiry";
                    break;
                case 0x40:
                    XstrLog += "Characteristics parameters inquiry command";
                    break;
                case 0x50:
                    XstrLog += "Characteristics parameters inquiry command";
                    break;
                default:
                    XstrLog += "unknown";
                    break;
            }



            // Function codes below 0x11 (0x01, 0x02 and 0x04) are dropped without updating
            // anything, not even LastCommTickCount. Every code from 0x11 up, unknown ones
            // included, is treated as carrying a value. For example, bytes 4 and 5 of 0x81 and
            // 0x00 give code 0x81, so the payload refreshes OdAlarmFr1a.
            if (NetF >= 0x11)
            {
                int dataTyp = (datas[5] * 256) + datas[4];
                // The four payload bytes are copied into a fresh array. This keeps the array
                // handed to Update from being a reference into the caller's frame buffer.
                byte[] array = new byte[] { datas[0], datas[1], datas[2], datas[3] };
                Update(dataTyp, array);

            }



        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Update(int dataTyp, byte[] array)
        {
            // Unknown codes are ignored without error, but the tick is restamped anyway. Any
            // decoded frame for this device, known code or not, therefore counts as communication.
            if (this.dicoOd.ContainsKey(dataTyp))
                this.dicoOd[dataTyp].NewRefresh(array);
            LastCommTickCount = Monitoring.CompasStaticVars.CachedTickCount;
        }


        #region IDevice Membres


        /// <summary>
        /// Info, Entries, CollectionOfLinkable, EquipmentSimpleLink, IsAvailable, DevStatus and
        /// IdForSorting are plain stored values for IDevice. This class never fills them itself, so
        /// they keep their default until a caller sets them.
        /// </summary>
        private DeviceInfo info;
        public DeviceInfo Info
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return info; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.info = value; }
        }

        private Dictionary<string, IEntry> entries;
        public Dictionary<string, IEntry> Entries
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return entries; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.entries = value; }
        }

        private List<Elements.LinkableElements> linkableElements;
        public List<Elements.LinkableElements> CollectionOfLinkable
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return linkableElements; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.linkableElements = value; }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RefreshSlow()
        {
        }

        private Equipment equipment;
        public Equipment EquipmentSimpleLink
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return equipment; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.equipment = value; }
        }


        private bool DingDing;
        public bool IsAvailable
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return DingDing; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.DingDing = value; }
        }


        private Elements.SomeEnum.DevStatus devStatus;
        public Elements.SomeEnum.DevStatus DevStatus
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return devStatus; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.devStatus = value; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool EqualTo(IDevice idev)
        {
            return false; // Impossible de le savoir pour le moment.
        }


        private uint xIdForSorting;
        public uint IdForSorting
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return xIdForSorting; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.xIdForSorting = value; }
        }




        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AppendAllInfo(StringBuilder strBuilder)
        {
            // Writes a fixed-width header, then one row per registered object. Each column is
            // padded with PadRight, so a value longer than its width pushes the later columns to
            // the right.
            strBuilder.Append(
                "Name".PadRight(50) +
                "DataTyp".PadRight(25) +
                "ValueHex".PadRight(25) +
                "ValueDec".PadRight(14) +
                "RateMs".PadRight(10) +
                "Update".PadRight(6) +
                "Valid".PadRight(6) +
                "WrOk".PadRight(6) +
                "AgeReq".PadRight(10) +
                "AgeUpd".PadRight(10) +
                "WrErr\r\n");


            // dicoOd must not gain or lose entries while this loop runs, or the enumeration of
            // Keys throws.
            foreach (int id in dicoOd.Keys)
            {
                string valeur = "NA";
                {
                    DpcOpDataType x = dicoOd[id];
                    // Float and uint objects show their value in the configured culture. Any other
                    // DpcOpDataType subtype keeps "NA".
                    if (x is DpcOpDataTypeFloat)
                    {
                        float f = ((DpcOpDataTypeFloat)x).Value;
                        valeur = f.ToString(Monitoring.CompasStaticVars.TheCultureInfo);
                    }
                    else if (x is DpcOpDataTypeUInt)
                    {
                        uint f = ((DpcOpDataTypeUInt)x).Value;
                        valeur = f.ToString(Monitoring.CompasStaticVars.TheCultureInfo);
                    }


                    // BitConverter writes the raw bytes dash-separated, so {0x00,0x00,0x80,0x3F}
                    // becomes 0x00-00-80-3F. The age since the last request is always formatted in
                    // invariant culture with an ms suffix.
                    strBuilder.Append(
                        x.Name.PadRight(50) +
                        "0x" + x.DataTyp.ToString("X", ZalmeMex.Monitoring.CompasStaticVars.TheCultureInfo).PadRight(25) +

                        ("0x" + BitConverter.ToString(x.ArrayValue)).PadRight(25) +

                        (valeur).PadRight(14) +
                        x.RefreshTimeMs.ToString(Monitoring.CompasStaticVars.TheCultureInfo).PadRight(10) +
                        x.Valid.ToString(Monitoring.CompasStaticVars.TheCultureInfo).PadRight(6) +
                        (x.TimeMsSinceLastRequest.ToString(System.Globalization.CultureInfo.InvariantCulture) + "ms").PadRight(10) +
                        "\r\n");
                }

            }
        }




        #endregion
    }
}
