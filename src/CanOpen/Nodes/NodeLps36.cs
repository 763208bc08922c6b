using System.Globalization;
using CanOpenNodeType = ZalmeMex.Features.CanOpen.CanOpenNodeType;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using ZalmeMex.Elements;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.Equipments;
using ZalmeMex.Inventory;
using ZalmeMex.Models;
using static ZalmeMex.Models.LssDevs;
using ZalmeMex.Monitoring;
using ZalmeMex.Strings;
using ZalmeMex.Entry;

namespace ZalmeMex.CanOpen.Nodes
{
    /// <summary>
    /// Four-channel power-supply module: per-channel voltage, current and fault word, slot-level
    /// faults, temperatures and the input-voltage and low-current limits that CheckConfig pushes to
    /// the device.
    /// </summary>
    public class NodeLps36 : CanOpenNode
    {
        public OdEntFloat[] OutputVoltages;
        public OdEntFloat[] OutputCurrents;
        public OdEntFloat IntakeTemperature;
        public OdEntFloat InputVoltage;
        public OdEntFloat AmbiantTemperature;
        public OdEntFloat HeatsinkTemperature;
        public OdEntInt Revision;
        public OdEntSegmented TextSerialNumber;
        public OdEntSegmented OdManufacturerDeviceName;
        public OdEntSegmented OdManufacturerHardwareVersion;
        public OdEntSegmented OdManufacturerSoftwareVersion;
        public TpdoEnt Tpdo;
        public OdEntUInt OdShelfId;
        public OdEntUInt OdSlotId;
        public OdEntUInt OdChangeFlags;
        public OdEntUInt OdFaultGeneral;
        public OdEntUInt[] OdChannelFault;
        public OdEntFloat OdVoutLowCutOff;
        public OdEntFloat OdVoutLowCutQualified;
        public OdEntFloat OdAmbiantTemperatureHigh;
        public OdEntFloat OdAmbiantTemperatureQualified;
        public OdEntFloat OdHeatsinkTemperatureCutOff;
        public OdEntFloat OdHeatsinkTemperatureHighQualified;
        public OdEntFloat OdVinHighCutOff;
        public OdEntFloat OdVinHighQualified;
        public OdEntFloat OdVinLowCutOff;
        public OdEntFloat OdVinLowQualified;
        public OdEntFloat OdStartUpDelayInMs;
        public OdEntUInt OdLowCurrentAlarmThreshold;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool NodeIsOfMyType(CanOpenNode anode)
        {
            return LssConverterLps36.IsOfMyType(anode);
        }

        /// <summary>
        /// Turns the slot fault word into text; 0 gives "OK", otherwise "NOK" plus one suffix per
        /// set bit among the low six, e.g. 0x5 gives "NOK - Dc In High - Heatsink". Higher bits are
        /// ignored, so a value with only them set still reads "NOK".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ConvertSlotStatus(uint s)
        {
            if (s == 0) return "OK";
            var sRetour = "NOK";
            if ((s & 0x1) == 0x1) sRetour += (" - " + "Dc In High");
            if ((s & 0x2) == 0x2) sRetour += (" - " + "Dc In Low");
            if ((s & 0x4) == 0x4) sRetour += (" - " + "Heatsink");
            if ((s & 0x8) == 0x8) sRetour += (" - " + "Ambiant");
            if ((s & 0x10) == 0x10) sRetour += (" - " + "Major");
            if ((s & 0x20) == 0x20) sRetour += (" - " + "Minor");
            return sRetour;
        }

        /// <summary>
        /// Same scheme for a channel fault word over the low eight bits, e.g. 0x9 gives "NOK - OVP
        /// - VOut Low".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ConvertChannelStatus(uint s)
        {
            if (s == 0) return "OK";
            var sRetour = "NOK";
            if ((s & 0x1) == 0x1) sRetour += " - OVP";
            if ((s & 0x2) == 0x2) sRetour += " - GFI";
            if ((s & 0x4) == 0x4) sRetour += " - Fuse";
            if ((s & 0x8) == 0x8) sRetour += " - VOut Low";
            if ((s & 0x10) == 0x10) sRetour += " - Over Current Protection";
            if ((s & 0x20) == 0x20) sRetour += " - Current Sensor Shorted";
            if ((s & 0x40) == 0x40) sRetour += " - Remote Shutdown";
            if ((s & 0x80) == 0x80) sRetour += " - Low Current";
            return sRetour;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public NodeLps36(CompasGlobals compasMonitoringGlobals, CANOpen localCANOpen, DeviceInfoCanOpenNode dic) :
            base(compasMonitoringGlobals, localCANOpen, dic)
        {
            OutputVoltages = new OdEntFloat[4];
            OutputCurrents = new OdEntFloat[4];
            OdChannelFault = new OdEntUInt[4];
            // Set together with a long heartbeat time before any entry is created, so these node
            // settings are in place as soon as the entries exist.
            OneMessageAtTheTime = true;
            // 18 * 100 units of 100 ms, i.e. 180 s.
            HeartBeatTime100Ms = 18 * 100;
            MyCanOpenNodeType = CanOpenNodeType.LPS;
            NodeFullyCreated = true;
            OdShelfId = new OdEntUInt(cnd: this,
                                           name: "ShelfId",
                                           indexToRead: 0x6001,
                                           subIndexToRead: 0,
                                           lenInByte: 2,
                                           msBetweenReads: 30000,
                                           convert: SomeDelegates.OdUIntDelegateNothing
                );
            OdSlotId = new OdEntUInt(cnd: this,
                                          name: "SlotId",
                                          indexToRead: 0x6002,
                                          subIndexToRead: 0,
                                          lenInByte: 2,
                                          msBetweenReads: 30000,
                                          convert: SomeDelegates.OdUIntDelegateNothing
                );
            OdChangeFlags = new OdEntUInt(cnd: this,
                                               name: "ChangeFlags",
                                               indexToRead: 0x6003,
                                               subIndexToRead: 0,
                                               lenInByte: 2,
                                               msBetweenReads: 10000,
                                               convert: SomeDelegates.OdUIntDelegateNothing
                );
            OdFaultGeneral = new OdEntUInt(cnd: this,
                                                name: "Fault",
                                                indexToRead: 0x6006,
                                                subIndexToRead: 0,
                                                lenInByte: 2,
                                                msBetweenReads: 10000,
                                                convert: SomeDelegates.OdUIntDelegateNothing
                );
            InputVoltage = new OdEntFloat(cnd: this,
                                               name: "InputV",
                                               indexToRead: 0x62A0,
                                               subIndexToRead: 0,
                                               lenInByte: 4,
                                               msBetweenReads: 1000,
                                               convert: SomeDelegates.FloatFromReelDivideBy100);

            // Channels are numbered 1..4 in names and sub-indexes while the arrays use 0..3.
            for (byte i = 0; i < 4; i++)
            {
                OutputVoltages[i] = new OdEntFloat(cnd: this,
                                                        name: "VOut" + (i + 1).ToString(CultureInfo.InvariantCulture),
                                                        indexToRead: 0x6200,
                                                        subIndexToRead: (byte)(1 + i),
                                                        lenInByte: 4,
                                                        msBetweenReads: 5000,
                                                        convert: SomeDelegates.FloatFromReelDivideBy100);
                // Currents use FloatFromReel with no division, unlike the voltages, which are
                // divided by 100.
                OutputCurrents[i] = new OdEntFloat(cnd: this,
                                                        name: "IOut" + (i + 1).ToString(CultureInfo.InvariantCulture),
                                                        indexToRead: 0x6250,
                                                        subIndexToRead: (byte)(1 + i),
                                                        lenInByte: 4,
                                                        msBetweenReads: 5000,
                                                        convert: SomeDelegates.FloatFromReel);
                OdChannelFault[i] = new OdEntUInt(cnd: this,
                                                         name: "FaultChan" + (i + 1).ToString(CultureInfo.InvariantCulture),
                                                         indexToRead: 0x6007,
                                                         subIndexToRead: (byte)(1 + i),
                                                         lenInByte: 2,
                                                         msBetweenReads: 5000,
                                                         convert: SomeDelegates.OdUIntDelegateNothing
                    );
            }

            // Temperatures are signed 16-bit hundredths of a degree, so -250 reads as -2.5.
            AmbiantTemperature = new OdEntFloat(cnd: this,
                                                     name: "TempAmb",
                                                     indexToRead: 0x6000,
                                                     subIndexToRead: 4,
                                                     lenInByte: 2,
                                                     msBetweenReads: 30000,
                                                     convert: SomeDelegates.FloatFromSint16DivBy100);
            HeatsinkTemperature = new OdEntFloat(cnd: this,
                                                      name: "HeatSinkTemp",
                                                      indexToRead: 0x6000,
                                                      subIndexToRead: 7, // The heatsink temperature
                                                      lenInByte: 2,
                                                      msBetweenReads: 30000,
                                                      convert: SomeDelegates.FloatFromSint16DivBy100);
            // Read once a day: 24 * 3600 * 1000 ms.
            Revision = new OdEntInt(cnd: this,
                                         name: "Rev",
                                         indexToRead: 0x1018,
                                         subIndexToRead: 3, // The revision number
                                         lenInByte: 2,
                                         msBetweenReads: 24 * 3600 * 1000,
                                         convert: SomeDelegates.OdIntDelegateIntFromSint16
                );
            // The string objects are read every two hours with offsets of one or two minutes
            // added, e.g. 2 * 3600 * 1000 + 2 * 60 * 1000 = 7 320 000 ms.
            TextSerialNumber = new OdEntSegmented((CanOpenNode)this, 0x6400, 0, 16, 2 * 3600 * 1000 + 2 * 60 * 1000);
            OdManufacturerDeviceName = new OdEntSegmented((CanOpenNode)this, 0x1008, 0, 32,
                                                               2 * 3600 * 1000);
            OdManufacturerHardwareVersion = new OdEntSegmented((CanOpenNode)this, 0x1009, 0, 32,
                                                                    2 * 3600 * 1000 + 1 * 60 * 1000);
            OdManufacturerSoftwareVersion = new OdEntSegmented((CanOpenNode)this, 0x100A, 0, 32,
                                                                    2 * 3600 * 1000 + 2 * 60 * 1000);
            // Limits in object 0x6100 are re-read every minute so that CheckConfig compares
            // against recent device values.
            OdVinHighCutOff = new OdEntFloat(cnd: this,
                                                  name: "VinHighCutOff",
                                                  indexToRead: 0x6100,
                                                  subIndexToRead: 7,
                                                  lenInByte: 2,
                                                  msBetweenReads: 1 * 60 * 1000,
                                                  convert: SomeDelegates.FloatFromSint16DivBy100);
            OdVinHighQualified = new OdEntFloat(cnd: this,
                                                     name: "VinHighQualified",
                                                     indexToRead: 0x6100,
                                                     subIndexToRead: 8,
                                                     lenInByte: 2,
                                                     msBetweenReads: 1 * 60 * 1000,
                                                     convert: SomeDelegates.FloatFromSint16DivBy100);
            OdVinLowCutOff = new OdEntFloat(cnd: this,
                                                 name: "VinLowCutOff",
                                                 indexToRead: 0x6100,
                                                 subIndexToRead: 9,
                                                 lenInByte: 2,
                                                 msBetweenReads: 1 * 60 * 1000,
                                                 convert: SomeDelegates.FloatFromSint16DivBy100);
            OdVinLowQualified = new OdEntFloat(cnd: this,
                                                    name: "VinLowQualified",
                                                    indexToRead: 0x6100,
                                                    subIndexToRead: 10,
                                                    lenInByte: 2,
                                                    msBetweenReads: 1 * 60 * 1000,
                                                    convert: SomeDelegates.FloatFromSint16DivBy100);
            OdLowCurrentAlarmThreshold = new OdEntUInt(cnd: this,
                                                            name: "LowCurrentAlThreshold",
                                                            indexToRead: 0x6100,
                                                            subIndexToRead: 12,
                                                            lenInByte: 2,
                                                            msBetweenReads: 1 * 60 * 1000,
                                                            convert: SomeDelegates.OdUIntDelegateNothing
                );
        }

        /// <summary>
        /// Pushes the global configuration to the device: each limit is compared with the value
        /// read and written only when needed. Input-voltage shutdown maps to the cut-off entries
        /// and restart to the qualified ones.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CheckConfig(ProxyRemotePowerFeedingSystemLps.GlobalConfigLps glConfigLps)
        {
            CheckAndUpdateIfNecessary(glConfigLps.VinHighShutdown.Value, OdVinHighCutOff);
            CheckAndUpdateIfNecessary(glConfigLps.VinHighRestart.Value, OdVinHighQualified);
            CheckAndUpdateIfNecessary(glConfigLps.VinLowShutdown.Value, OdVinLowCutOff);
            CheckAndUpdateIfNecessary(glConfigLps.VinLowRestart.Value, OdVinLowQualified);
            CheckAndUpdateIfNecessary(glConfigLps.LowCurrentThreshold.Value, OdLowCurrentAlarmThreshold);
        }

        /// <summary>
        /// Hardware, software and product name come from the segmented string entries read on the
        /// two-hour cycle.
        /// </summary>
        public override string HwInfo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return OdManufacturerHardwareVersion.ValueString; }
        }

        public override string SwInfo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return OdManufacturerSoftwareVersion.ValueString; }
        }

        public override string ProductName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return OdManufacturerDeviceName.ValueString; }
        }
    }
}
