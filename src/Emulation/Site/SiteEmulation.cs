/*
 * Builds a catalogue of numbered site set-ups for emulation and brings one of them up on request.
 * The constructor fills SiteEmulationInfos through InitListOfSiteInfo. Each entry pairs an id, a
 * name and a device summary with a delegate that creates the emulated devices. No device is
 * created until InitId runs the chosen delegate and then sets up LSS node emulation on every CAN
 * channel. After that, RefreshEmulation updates each system held in ListOfEmulatedSystem and emits
 * heartbeats on each channel, while the static EmulateRecords fills data records with synthetic
 * values whatever site was chosen.
 */
using EmulatedSystem = ZalmeMex.Features.Emulation.System.EmulatedSystem;
using SiteEmulationInfo = ZalmeMex.Features.Emulation.Site.SiteEmulationInfo;
using EmulatedSystemMCU3048 = ZalmeMex.Features.Emulation.System.EmulatedSystemMCU3048;
using EmulatedSystemMCU1X6 = ZalmeMex.Features.Emulation.System.EmulatedSystemMCU1X6;
using EmulatedSystemCordex = ZalmeMex.Features.Emulation.System.EmulatedSystemCordex;
using EmulatedSystemInverterSystT2S = ZalmeMex.Features.Emulation.System.EmulatedSystemInverterSystT2S;
using EmulatedMcu30110 = ZalmeMex.Features.Emulation.Nodes.EmulatedMcu30110;
using System;
using System.Collections.Generic;
using ZalmeMex.Inventory;
using ZalmeMex.Monitoring;
using ZalmeMex.SnmpDevices;
using ZalmeMex.Emulation.System;
using ZalmeMex.Emulation.Nodes;
using ZalmeMex.Features.Emulation.Nodes;
using ZalmeMex.Can;
using ZalmeMex.CanOpen;
using ZalmeMex.Equipments;

namespace ZalmeMex.Emulation.Site
{
    public class SiteEmulation
    {
        /// <summary>
        /// Id of this emulator among several emulators run side by side (its flash folder and MAC);
        /// 0 for a single emulator
        /// </summary>
        public uint UniqueIdForEmulation;

        /// <summary>
        /// True when the emulated site comes from mass emulation (the MAC prefix tells it)
        /// </summary>
        public bool FromArmada;

        /// <summary>
        /// The id of the emulated site, as InitId selected it.
        /// </summary>
        public uint EmulationId;

        #region Definition des lieux de tests

        /// <summary>
        /// Registers every predefined site. Each SiteEmulationInfo is given SiteEmulationInfos as
        /// its first argument and the new object is discarded, so an entry reaches the dictionary
        /// only through that constructor; how a repeated id is handled is up to it.
        /// </summary>
        public void InitListOfSiteInfo()
        {
            // Id 0 has an empty delegate: choosing it creates no device, but InitId still sets up
            // LSS emulation on the channels.
            new SiteEmulationInfo(this.SiteEmulationInfos, 0, "Empty", "Nothing connected on CAN", delegate()
            {
            });

            new SiteEmulationInfo(this.SiteEmulationInfos, 1, "1x CAPTIN FA/BW 850W", "MCU0948 + 4xCAR0948 + SAM0948",
                      delegate()
                      {
                          // The created devices are not stored here either. The count argument 4
                          // matches the 4xCAR0948 of the summary, and the second argument numbers
                          // the unit (1 here, 1 to 4 in site 4).
                          new EmulatedCaptinFa(this.CompasMonitoringGlobals, 1, Models.PellaNors.RectCAR0948TN, 4, "");
                      });

            new SiteEmulationInfo(this.SiteEmulationInfos, 2, "1x CAPTIN FA/BW 1000W", "MCU0948 + 4xCAR1048 + SAM0948",
                      delegate()
                      {
                          new EmulatedCaptinFa(this.CompasMonitoringGlobals, 1, Models.PellaNors.RectCAR1048TN1A, 4, "");
                      });

            new SiteEmulationInfo(this.SiteEmulationInfos, 3, "2x CAPTIN FA/BW", "2xMCU0948 + 8xCAR0948 + 2xSAM0948",
                      delegate()
                      {
                          new EmulatedCaptinFa(this.CompasMonitoringGlobals, 1, Models.PellaNors.RectCAR0948TN, 4, "");
                          new EmulatedCaptinFa(this.CompasMonitoringGlobals, 2, Models.PellaNors.RectCAR0948TN, 4, "");
                      });

            new SiteEmulationInfo(this.SiteEmulationInfos, 4, "4x CAPTIN FA/BW 850W", "4xMCU0948 + 16xCAR0948 + 4SAM0948",
                      delegate()
                      {
                          new EmulatedCaptinFa(this.CompasMonitoringGlobals, 1, Models.PellaNors.RectCAR0948TN, 4, "");
                          new EmulatedCaptinFa(this.CompasMonitoringGlobals, 2, Models.PellaNors.RectCAR0948TN, 4, "");
                          new EmulatedCaptinFa(this.CompasMonitoringGlobals, 3, Models.PellaNors.RectCAR0948TN, 4, "");
                          new EmulatedCaptinFa(this.CompasMonitoringGlobals, 4, Models.PellaNors.RectCAR0948TN, 4, "");
                      });

            new SiteEmulationInfo(this.SiteEmulationInfos, 5, "1X CAPTIN FA/BW 850W", "MCU0948 + 2xCAR0948 + SAM0948",
                      delegate()
                      {
                          // Same unit as site 1 but with 2 rectifiers, as both the fourth argument
                          // and the summary show.
                          new EmulatedCaptinFa(this.CompasMonitoringGlobals, 1, Models.PellaNors.RectCAR0948TN, 2, "");
                      });

            new SiteEmulationInfo(this.SiteEmulationInfos, 11, "DC System CAR2648TN", "3xMCU3048 + 90xCAR2648",
                      delegate()
                      {
                          // The last two arguments, 3 and 90, match the 3xMCU3048 and 90xCAR2648
                          // of the summary.
                          new EmulatedSystemMCU3048(this.CompasMonitoringGlobals, 1, Models.PellaNors.RectCAR2648TN, 3, 90);
                      });


            new SiteEmulationInfo(this.SiteEmulationInfos, 12, "DC System 1800W", "MCU1x6",
                      delegate()
                      {
                          new EmulatedSystemMCU1X6(this.CompasMonitoringGlobals, 1, Models.PellaNors.RectCAR1848TN1A, 1, 0);
                      });

            new SiteEmulationInfo(this.SiteEmulationInfos, 13, "4x DC System 1800W", "4xMCU1x6",
                      delegate()
                      {
                          // Four systems that differ only in the second argument, 1 to 4, so each
                          // one is created with its own number.
                          new EmulatedSystemMCU1X6(this.CompasMonitoringGlobals, 1, Models.PellaNors.RectCAR1848TN1A, 1, 0);
                          new EmulatedSystemMCU1X6(this.CompasMonitoringGlobals, 2, Models.PellaNors.RectCAR1848TN1A, 1, 0);
                          new EmulatedSystemMCU1X6(this.CompasMonitoringGlobals, 3, Models.PellaNors.RectCAR1848TN1A, 1, 0);
                          new EmulatedSystemMCU1X6(this.CompasMonitoringGlobals, 4, Models.PellaNors.RectCAR1848TN1A, 1, 0);
                      });
            new SiteEmulationInfo(this.SiteEmulationInfos, 14, "DC System 110V", "1xMCU30110",
                      delegate()
                      {
                          new EmulatedMcu30110(this.CompasMonitoringGlobals, 101, 4);
                      });


            new SiteEmulationInfo(this.SiteEmulationInfos, 21, "DC System Cordex 4KW", "75xCordex4KW + 2xUccMcu",
                      delegate()
                      {
                          // The 75 passed here matches the 75 Cordex units of the summary.
                          new EmulatedSystemCordex(this.CompasMonitoringGlobals, 2, 75, 0, 111);
                      });

            new SiteEmulationInfo(this.SiteEmulationInfos, 22, "DC System Cordex Converters", "10 Converters",
                      delegate()
                      {
                          new EmulatedSystemConverter(this.CompasMonitoringGlobals, 2, 10);
                      });

            new SiteEmulationInfo(this.SiteEmulationInfos, 31, "Inverter System", "1xT2S",
                      delegate()
                      {
                          new EmulatedSystemInverterSystT2S(this.CompasMonitoringGlobals, 50, 10);
                      });

            new SiteEmulationInfo(this.SiteEmulationInfos, 32, "Inverter System 3x", "3xT2S",
                      delegate()
                      {
                          // The three inverter systems take consecutive first numbers 50, 51 and
                          // 52, with counts 10, 5 and 5.
                          new EmulatedSystemInverterSystT2S(this.CompasMonitoringGlobals, 50, 10);
                          new EmulatedSystemInverterSystT2S(this.CompasMonitoringGlobals, 51, 5);
                          new EmulatedSystemInverterSystT2S(this.CompasMonitoringGlobals, 52, 5);

                      });

            new SiteEmulationInfo(this.SiteEmulationInfos, 33, "Cordex 24x4kW + Inverter System 4x - 32/32/32/4", "4xT2S",
                      delegate()
                      {
                          // Site 33 mixes kinds: one Cordex system with 24 units, then four
                          // inverter systems numbered 50 to 53 whose counts 32, 32, 32 and 4 are
                          // the ones given in the name.
                          new EmulatedSystemCordex(this.CompasMonitoringGlobals, 1, 24, 0, 111);

                          new EmulatedSystemInverterSystT2S(this.CompasMonitoringGlobals, 50, 32);
                          new EmulatedSystemInverterSystT2S(this.CompasMonitoringGlobals, 51, 32);
                          new EmulatedSystemInverterSystT2S(this.CompasMonitoringGlobals, 52, 32);
                          new EmulatedSystemInverterSystT2S(this.CompasMonitoringGlobals, 53, 4);
                      });

            new SiteEmulationInfo(this.SiteEmulationInfos, 41, "Remote Power Feeding", "6xCEM03",
                      delegate()
                      {
                          new EmulatedSystemRemotePowerFeeding(this.CompasMonitoringGlobals);
                      });

            new SiteEmulationInfo(this.SiteEmulationInfos, 42, "Remote Power Feeding", "6xCEM03 + 1xCAPTIN FA",
                      delegate()
                      {
                          new EmulatedCaptinFa(this.CompasMonitoringGlobals, 1, Models.PellaNors.RectCAR0948TN, 4, "");
                          new EmulatedSystemRemotePowerFeeding(this.CompasMonitoringGlobals);
                      });
            new SiteEmulationInfo(this.SiteEmulationInfos, 51, "Extension Adio 7 - 8 - 9 - 10", "",
                      delegate()
                      {
                          // Each Adio extension gets its own number from 111 to 114; site 53
                          // reuses the same numbers with three Adio7 in place of Adio7 to Adio9.
                          new EmulatedAdio7(this.CompasMonitoringGlobals, 111);
                          new EmulatedAdio8(this.CompasMonitoringGlobals, 112);
                          new EmulatedAdio9(this.CompasMonitoringGlobals, 113);
                          new EmulatedAdio10(this.CompasMonitoringGlobals, 114);
                      });
            new SiteEmulationInfo(this.SiteEmulationInfos, 52, "Adio Extension 8R8D, Shunt Mux", "",
                      delegate()
                      {
                          // CanOpenList and ListOfCanOpenNodes are read when the delegate runs,
                          // not when it is registered, so they give the state of CAN channel 0 at
                          // InitId time.
                          new EmulatedExtension8R8D(this.CompasMonitoringGlobals, CanOpenList[0], ListOfCanOpenNodes, 50);
                          new EmulatedExtensionShuntMux(this.CompasMonitoringGlobals, CanOpenList[0], ListOfCanOpenNodes, 51);
                      });
            new SiteEmulationInfo(this.SiteEmulationInfos, 53, "Extension Adio 3x7 - 1x10", "",
                      delegate()
                      {
                          new EmulatedAdio7(this.CompasMonitoringGlobals, 111);
                          new EmulatedAdio7(this.CompasMonitoringGlobals, 112);
                          new EmulatedAdio7(this.CompasMonitoringGlobals, 113);
                          new EmulatedAdio10(this.CompasMonitoringGlobals, 114);
                      });


            new SiteEmulationInfo(this.SiteEmulationInfos, 61, "CXC Monitoring with SNMP", "",
                      delegate()
                      {
                          // The SNMP host comes from the SiteEmulation61Host application setting;
                          // when that key is absent AppSettings yields null and the built-in
                          // fallback host is used.
                          string ip = global::System.Configuration.ConfigurationManager.AppSettings["SiteEmulation61Host"] ?? "10.1.8.20";
                          // Both SNMP descriptions use that host and the standard SNMP port 161
                          // and differ only in number (1 and 2) and type name; each becomes a
                          // device that is handed to the device manager.
                          DeviceInfoSNMP info = new DeviceInfoSNMP(1, ip, 161, "CXC_SITE","","");
                          SnmpDevice corr = info.GetCorrespondingDevice( CompasMonitoringGlobals );
                          CompasMonitoringGlobals.Devices.Manage( corr);

                          DeviceInfoSNMP infoDC = new DeviceInfoSNMP(2, ip, 161, "CXC_DC","","");
                          SnmpDevice corrDc = infoDC.GetCorrespondingDevice(CompasMonitoringGlobals);
                          CompasMonitoringGlobals.Devices.Manage(corrDc);

                      });

            // The whole two-channel set-up lives inside EmulatedSystemCordexMultiChannel; the
            // summary only describes it for display.
            new SiteEmulationInfo(this.SiteEmulationInfos, 101, "MultiChannel Test", "CAN0: 3 Cor4KW, +111,112; CAN1: 3 Cor 4KW",
                      delegate()
                      {
                          new EmulatedSystemCordexMultiChannel(this.CompasMonitoringGlobals);
                      });

            new SiteEmulationInfo(this.SiteEmulationInfos, 102, "Cordex HP Inventory Modelling.", "",
                      delegate()
                      {
                          new EmulatedInventoryCordexHPTest(this.CompasMonitoringGlobals);
                      });
        }


        #endregion

        /// <summary>
        /// Reads through CompasMonitoringGlobals at each access and covers CAN channel 0 only,
        /// whatever other channels exist.
        /// </summary>
        public Dictionary<ListOfNodesKey,EmulatedNode> ListOfCanOpenNodes
        {
            get { return this.CompasMonitoringGlobals.CANChannels[0].EmulationOfNodes.ListOfNodes; }
        }

        /// <summary>
        /// Same for the CANopen channels of CAN channel 0; site 52 passes the first of them to its
        /// extensions.
        /// </summary>
        public List<CANOpen> CanOpenList
        {
            get { return this.CompasMonitoringGlobals.CANChannels[0].CANOpenChannels;}
        }

        /// <summary>
        /// SiteEmulationInfos must exist before InitListOfSiteInfo, which passes it to every
        /// SiteEmulationInfo. CompasMonitoringGlobals is only read when a delegate runs, so
        /// registration itself does not depend on it.
        /// </summary>
        public SiteEmulation(CompasGlobals compasMonitoringGlobals)
        {
            this.SiteEmulationInfos = new Dictionary<uint, SiteEmulationInfo>();
            this.ListOfEmulatedSystem = new List<EmulatedSystem>();
            this.CompasMonitoringGlobals = compasMonitoringGlobals;
            InitListOfSiteInfo();
        }

        /// <summary>
        /// The id is recorded even when it is unknown. An unknown id creates no device but still
        /// reaches InitEmulation. Example: InitId(3) creates two CAPTIN units numbered 1 and 2 and
        /// then initialises every channel.
        /// </summary>
        public void InitId(uint id)
        {
            EmulationId = id;
            if (this.SiteEmulationInfos.ContainsKey(id))
                this.SiteEmulationInfos[id].CreateDevicesFunct();

            // Runs after the delegate, so any node the delegate created already exists when the
            // channels set up LSS emulation.
            InitEmulation();
        }

        public void DisplayListOfAvailableSiteEmulations()
        {
            global::System.Console.WriteLine("List of available site emulation:");
            foreach (SiteEmulationInfo mSiteEmuInfo in this.SiteEmulationInfos.Values)
            {

                // The id is padded to 3 characters and the name to 30 so the columns line up;
                // PadRight never cuts longer values. Entries come out in dictionary enumeration
                // order, which is not guaranteed to follow the ids.
                global::System.Console.WriteLine(mSiteEmuInfo.Id.ToString().PadRight(3) + " - " + mSiteEmuInfo.Name.PadRight(30) + " - " + mSiteEmuInfo.DevicesSummary);
            }
        }

        public void InitEmulation()
        {
            // Every CAN channel is initialised, not only channel 0 used by the properties above.
            foreach (LogicalCANChannel CANChannel in CompasMonitoringGlobals.CANChannels)
            {
                CANChannel.InitLSSNodeEmulation();
            }
        }

        public void RefreshEmulation()
        {
            // Systems are refreshed before heartbeats are emitted. The list must not change during
            // this loop, because enumerating a List<T> throws once it has been modified.
            foreach (EmulatedSystem mSys in this.ListOfEmulatedSystem)
            {
                mSys.RefreshEmulation();
            }
            foreach (LogicalCANChannel CANChannel in CompasMonitoringGlobals.CANChannels)
            {
                CANChannel.EmulateHeartbeats();
            }
        }
        public CompasGlobals CompasMonitoringGlobals;           //!<- Structure contenant toutes les variables géneriques de l'application (BdD, CAN, schemaIDB, ...)
    
        
        public Dictionary<uint, SiteEmulationInfo> SiteEmulationInfos;  //!<- Liste des systèmes dispo dans l'interface graphique
        public List<EmulatedSystem> ListOfEmulatedSystem;               //!<- mémorisation DES systèmes emulés créés pour pouvoir les mettre à jour

        /// <summary>
        /// Fills the records given with emulated values (the records manager's control 40), as the
        /// middle version's ControllerHelper.EmulateRecords does: an energy meter counter grows, a bus
        /// voltage stays near its value, a total active power is left alone, any other value
        /// follows a sinus; the queue sizes are checked after each.
        /// </summary>
        public static void EmulateRecords(ZalmeMex.Elements.ElementDataRecord[] records)
        {
            // A record with no RelatedData is skipped entirely, including the queue size check.
            foreach (ZalmeMex.Elements.ElementDataRecord edr in records)
            {
                if (edr.RelatedData == null)
                    continue;
                string name = edr.RelatedData.NamePtr.Str;
                // Tests are case-sensitive and the first match wins. A name that starts with
                // "Energy Meter" but does not end with "Counter Value" falls through to the later
                // tests and, if none matches, follows the sinus.
                if (name.StartsWith("Energy Meter") && name.EndsWith("Counter Value"))
                    edr.EmulateEnergyMeterCounter();
                else if (name.StartsWith("Bus Voltage"))
                    edr.EmulateBusVoltage();
                else if (name.StartsWith("Total active Power"))
                    continue;
                else
                    edr.EmulateSinus();
                // Reached only by records that took an emulation branch; the "Total active Power"
                // branch leaves through continue and so skips this check as well.
                edr.CheckQueueSizes();
            }
        }
    }
}
