/*
 * Models a CANopen node that reports four output channels. The constructor registers entries for
 * identity, status and faults, input and output electrical values, temperatures, input-voltage
 * limits and a low-current threshold. CheckConfig passes five of those threshold entries, each
 * with a value from a global configuration, to the base class's CheckAndUpdateIfNecessary. The
 * HwInfo, SwInfo and ProductName overrides report text held by the segmented manufacturer entries.
 * ConvertSlotStatus and ConvertChannelStatus turn fault bit fields into readable text.
 */
using System.Globalization;
using CanOpenNodeType = ZalmeMex.Features.CanOpen.CanOpenNodeType;
using OdEntFloat = ZalmeMex.Features.CanOpen.OdEntries.OdEntFloat;
using TpdoEnt = ZalmeMex.Features.CanOpen.OdEntries.TpdoEnt;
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
            // Delegates the type test to LssConverterLps36.IsOfMyType rather than to the
            // base-class software match.
            return LssConverterLps36.IsOfMyType(anode);
        }

        /// <summary>
        /// Builds "NOK" followed by one " - label" for each set bit, checked from bit 0 upward; 0x5
        /// gives "NOK - Dc In High - Heatsink". Only the low six bits have labels, so 0x40 alone
        /// returns just "NOK", and zero returns "OK".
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
        /// Uses the same scheme over eight bits: 0x9 gives "NOK - OVP - VOut Low", while a value
        /// with only bits above 0x80 set returns "NOK".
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
            // All three channel arrays hold four entries, matching the four-iteration loop below
            // that fills them.
            OutputVoltages = new OdEntFloat[4];
            OutputCurrents = new OdEntFloat[4];
            OdChannelFault = new OdEntUInt[4];
            // These base-class members are set before any entry is created; 18 * 100 evaluates to
            // 1800.
            OneMessageAtTheTime = true;
            HeartBeatTime100Ms = 18 * 100;
            MyCanOpenNodeType = CanOpenNodeType.Lps;
            NodeFullyCreated = true;
            // Shelf and slot ids sit at subindex 0 of 0x6001 and 0x6002, the change flags at
            // 0x6003 and the general fault word at 0x6006.
            OdShelfId = new OdEntUInt(this,
                                           "ShelfId",
                                           0x6001,
                                           0,
                                           2,
                                           30000,
                                           SomeDelegates.OdUIntDelegateNothing
                );
            OdSlotId = new OdEntUInt(this,
                                          "SlotId",
                                          0x6002,
                                          0,
                                          2,
                                          30000,
                                          SomeDelegates.OdUIntDelegateNothing
                );
            OdChangeFlags = new OdEntUInt(this,
                                               "ChangeFlags",
                                               0x6003,
                                               0,
                                               2,
                                               10000,
                                               SomeDelegates.OdUIntDelegateNothing
                );
            OdFaultGeneral = new OdEntUInt(this,
                                                "Fault",
                                                0x6006,
                                                0,
                                                2,
                                                10000,
                                                SomeDelegates.OdUIntDelegateNothing
                );
            // Input voltage uses the same divide-by-100 conversion as the output voltages, while
            // the output currents use FloatFromReel without the division.
            InputVoltage = new OdEntFloat(this,
                                               "InputV",
                                               0x62A0,
                                               0,
                                               4,
                                               1000,
                                               SomeDelegates.FloatFromReelDivideBy100);

            // The byte counter i maps to channel i + 1: names VOut1 to VOut4, IOut1 to IOut4 and
            // FaultChan1 to FaultChan4, at subindexes 1 to 4 of 0x6200, 0x6250 and 0x6007.
            // InvariantCulture keeps the digits in these names the same under any current culture.
            for (byte i = 0; i < 4; i++)
            {
                OutputVoltages[i] = new OdEntFloat(this,
                                                        "VOut" + (i + 1).ToString(CultureInfo.InvariantCulture),
                                                        0x6200,
                                                        (byte)(1 + i),
                                                        4,
                                                        5000,
                                                        SomeDelegates.FloatFromReelDivideBy100);
                OutputCurrents[i] = new OdEntFloat(this,
                                                        "IOut" + (i + 1).ToString(CultureInfo.InvariantCulture),
                                                        0x6250,
                                                        (byte)(1 + i),
                                                        4,
                                                        5000,
                                                        SomeDelegates.FloatFromReel);
                OdChannelFault[i] = new OdEntUInt(this,
                                                         "FaultChan" + (i + 1).ToString(CultureInfo.InvariantCulture),
                                                         0x6007,
                                                         (byte)(1 + i),
                                                         2,
                                                         5000,
                                                         SomeDelegates.OdUIntDelegateNothing
                    );
            }

            // Both temperatures come from 0x6000, subindexes 4 and 7, and both use the signed
            // 16-bit divide-by-100 conversion.
            AmbiantTemperature = new OdEntFloat(this,
                                                     "TempAmb",
                                                     0x6000,
                                                     4,
                                                     2,
                                                     30000,
                                                     SomeDelegates.FloatFromSint16DivBy100);
            HeatsinkTemperature = new OdEntFloat(this,
                                                      "HeatSinkTemp",
                                                      0x6000,
                                                      7, // The heatsink temperature
                                                      2,
                                                      30000,
                                                      SomeDelegates.FloatFromSint16DivBy100);
            // The revision comes from subindex 3 of 0x1018, the CANopen identity object, converted
            // as a signed 16-bit value. Its timing argument evaluates to 86,400,000.
            Revision = new OdEntInt(this,
                                         "Rev",
                                         0x1018,
                                         3, // The revision number
                                         2,
                                         24 * 3600 * 1000,
                                         SomeDelegates.OdIntDelegateIntFromSint16
                );
            // The size argument is 16 for the serial number and 32 for the manufacturer strings.
            // The last arguments evaluate to 7,320,000 for the serial number, 7,200,000 for the
            // device name, 7,260,000 for the hardware version and 7,320,000 for the software
            // version.
            TextSerialNumber = new OdEntSegmented((CanOpenNode)this, 0x6400, 0, 16, 2 * 3600 * 1000 + 2 * 60 * 1000);
            OdManufacturerDeviceName = new OdEntSegmented((CanOpenNode)this, 0x1008, 0, 32,
                                                               2 * 3600 * 1000);
            OdManufacturerHardwareVersion = new OdEntSegmented((CanOpenNode)this, 0x1009, 0, 32,
                                                                    2 * 3600 * 1000 + 1 * 60 * 1000);
            OdManufacturerSoftwareVersion = new OdEntSegmented((CanOpenNode)this, 0x100A, 0, 32,
                                                                    2 * 3600 * 1000 + 2 * 60 * 1000);
            // The input-voltage limits fill subindexes 7 to 10 of 0x6100 in this order: high
            // cut-off, high qualified, low cut-off, low qualified. The low-current threshold uses
            // subindex 12.
            OdVinHighCutOff = new OdEntFloat(this,
                                                  "VinHighCutOff",
                                                  0x6100,
                                                  7,
                                                  2,
                                                  1 * 60 * 1000,
                                                  SomeDelegates.FloatFromSint16DivBy100);
            OdVinHighQualified = new OdEntFloat(this,
                                                     "VinHighQualified",
                                                     0x6100,
                                                     8,
                                                     2,
                                                     1 * 60 * 1000,
                                                     SomeDelegates.FloatFromSint16DivBy100);
            OdVinLowCutOff = new OdEntFloat(this,
                                                 "VinLowCutOff",
                                                 0x6100,
                                                 9,
                                                 2,
                                                 1 * 60 * 1000,
                                                 SomeDelegates.FloatFromSint16DivBy100);
            OdVinLowQualified = new OdEntFloat(this,
                                                    "VinLowQualified",
                                                    0x6100,
                                                    10,
                                                    2,
                                                    1 * 60 * 1000,
                                                    SomeDelegates.FloatFromSint16DivBy100);
            OdLowCurrentAlarmThreshold = new OdEntUInt(this,
                                                            "LowCurrentAlThreshold",
                                                            0x6100,
                                                            12,
                                                            2,
                                                            1 * 60 * 1000,
                                                            SomeDelegates.OdUIntDelegateNothing
                );
        }

        /// <summary>
        /// Each line pairs one configured Value with its entry: VinHighShutdown with
        /// OdVinHighCutOff, VinHighRestart with OdVinHighQualified, VinLowShutdown with
        /// OdVinLowCutOff, VinLowRestart with OdVinLowQualified and LowCurrentThreshold with
        /// OdLowCurrentAlarmThreshold. A null glConfigLps throws NullReferenceException on the
        /// first line, before any pair is handled.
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
        /// These three overrides return the ValueString of the standard manufacturer objects:
        /// 0x1009 for the hardware version, 0x100A for the software version and 0x1008 for the
        /// device name.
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
