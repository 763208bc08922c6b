/*
 * Ethernet device that reads SunSpec blocks and exposes them as an AC solar power system. The
 * static matcher creates one only for the SUNSPEC_SOLAR type. TryToLinkBlocks scans the read
 * blocks and keeps the common block and the inverter block, whose current and power entries feed
 * the global AC output group. It runs from both the slow refresh and site integration. Integration
 * succeeds only once an inverter block has been found, and then binds a new solar power system to
 * this device.
 */
using System;
using System.Collections.Generic;
using ZalmeMex.CStr;
using ZalmeMex.Devices.Ethernet.Sunspec;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Features.Inventory;
using DeviceInventory = ZalmeMex.Inventory.DeviceInventory;
using ZalmeMex.Devices.Ethernet.Outback;
using ZalmeMex.Devices.Ethernet.Outback.Blocks;
using ZalmeMex.Equipments;
using ZalmeMex.Features.Ethernet;
using ZalmeMex.Elements;
using ZalmeMex.Abstractions;
using ZalmeMex.Entry;


namespace ZalmeMex.Devices.Ethernet.Sunspec
{
    // ---------------------------------------------------------------------------------------------
    // ---------------------------------------------------------------------------------------------
    // ---------------------------------------------------------------------------------------------
    // ---------------------------------------------------------------------------------------------
    // ---------------------------------------------------------------------------------------------

    public class SunspecSolarDev : SunSpecDevice, ISolarPowerSysDeviceAc
    {
        
        public const string TypeIdentifier = "SUNSPEC_SOLAR";

        /// <summary>
        /// Set by TryToLinkBlocks when a common block is among Blocks; it stays null until then.
        /// </summary>
        public BlockCommon BCommon;
        /// <summary>
        /// Inverter block found by TryToLinkBlocks; TryToIntegrateInSite declines integration while
        /// this is null.
        /// </summary>
        public BlockSingleOrMultiPhaseInverter BlockSingleOrMultiPhaseInverter;
        public readonly AcOutputGroup EntAcOutGlobal;
        /// <summary>
        /// These lists start empty and nothing in this class adds to them, so AcOutputs and
        /// DcInputs return empty lists here.
        /// </summary>
        public readonly List<AcOutputGroup> EntAcOutPhases;
        public readonly List<DcInputGroup> EntDcInputs;
        // -------------------------------------------
        // -------------------------------------------
        // -------------------------------------------

        public static EthernetDevice CreateIfMatchDefault(DeviceInfoEth deviceInfoEth, EthDevMgr ethDevMgr)
        {
            // Exact, case-sensitive string comparison; any other type yields null.
            if (deviceInfoEth.Type == TypeIdentifier)
            {
                return new SunspecSolarDev(deviceInfoEth, ethDevMgr);
            }
            return null;
        }

        // -------------------------------------------
        // -------------------------------------------
        // -------------------------------------------

        public SunspecSolarDev(DeviceInfoEth deviceInfoEth, EthDevMgr ethDevMgr) : base(deviceInfoEth, ethDevMgr)
        {
            EntAcOutGlobal = new AcOutputGroup();
            EntAcOutPhases = new List<AcOutputGroup>();
            EntDcInputs = new List<DcInputGroup>();
        }

        public override void RefreshSlow()
        {
            // Linking happens only while the device reports IsOk and an equipment is attached;
            // otherwise the fields keep their previous blocks.
            if(IsOk && EquipmentSimpleLink != null)
            {
                TryToLinkBlocks();
                if(BCommon != null)
                {
                    // Runs on every slow refresh once the common block is known.
                    InitElementSolarSys(EquipmentSimpleLink);
                }
            }
        }
        
        public void TryToLinkBlocks()
        {
            // If Blocks holds several blocks of one kind, the last one wins, because each match
            // overwrites the field.
            foreach (Block t in Blocks)
            {
                if(t is BlockCommon)
                {
                    BCommon = t as BlockCommon;
                }
                else if(t is BlockSingleOrMultiPhaseInverter)
                {
                    BlockSingleOrMultiPhaseInverter = t as BlockSingleOrMultiPhaseInverter;

                    // The global AC group takes the inverter block's current, apparent power and
                    // real power entries as its own.
                    EntAcOutGlobal.AcOutputCurrent = BlockSingleOrMultiPhaseInverter.ACCurrent;
                    EntAcOutGlobal.AcOutputPowerVA = BlockSingleOrMultiPhaseInverter.ACVa;
                    EntAcOutGlobal.AcOutputPowerW = BlockSingleOrMultiPhaseInverter.ACPower;
                }
            }
        }

        /// <summary>
        /// Registers two dashboard element descriptions, numbered 11 and 12, on the given
        /// equipment; their values come from the common block's serial number and version. BCommon
        /// must be non-null, which RefreshSlow checks before calling.
        /// </summary>
        public void InitElementSolarSys(Equipment equ)
        {
            ElementDescription ed;

            ed = new ElementDescription(equ, 11, CStrGeneric.SerialNumber, CStrGeneric.AssetInfo, null,
                BCommon.CSerialNumber, "Serial Number")
            {
                InDashboard = true
            };

            ed = new ElementDescription(equ, 12, CStrGeneric.FirmwareVersion, CStrGeneric.AssetInfo, null,
                BCommon.CVersion, "Software Revision")
            {
                InDashboard = true
            };
        }

        // ------------------

        public static void TestSolarEdgeLandatra()
        {
            // Diagnostic helper: it builds a device with no manager, reads its blocks once and
            // prints them to the console.
            SunspecSolarDev ssd = new SunspecSolarDev(new DeviceInfoEth{ Index = 1, IpAddress  = "203.0.113.89", Port = 502 },null);
            ssd.RefreshBlocks();
            ssd.DislplayBlocksInConsole();
        }

        public static void TestSolarSmaLandatra()
        {
            // Same diagnostic as the previous helper, against a second fixed endpoint.
            SunspecSolarDev ssd = new SunspecSolarDev(new DeviceInfoEth { Index = 1, IpAddress = "203.0.113.109", Port = 502 }, null);
            ssd.RefreshBlocks();
            ssd.DislplayBlocksInConsole();
        }

        // -------------------------------
        // -------------------------------

        public override bool TryToIntegrateInSite(DeviceInventory inventoryMgr)
        {
            // Links first so that blocks already read are used even if no slow refresh has linked
            // them yet.
            TryToLinkBlocks();
            if(BlockSingleOrMultiPhaseInverter == null)
            {
                return false;
            }
            // Requests a new solar power system from the inventory and binds it to this device as
            // its AC source.
            ZalmeMex.Equipments.SolarPowerSystem solarPowerSystem = inventoryMgr.GetNewSolarPowerSystem();
            ProxySolarPowerSystemGeneric.BindWithGenericSolarSystemAc(solarPowerSystem, this);

            return true;
        }

        // -------------------------------
        // -------------------------------

        public override bool ManageRemoval()
        {
            // Removal always reports success; nothing is released here.
            return true;
        }



        public IAcOutputGroup AcOutputGlobal
        {
            get
            {
                return EntAcOutGlobal;
            }
        }

        /// <summary>
        /// Built from EntAcOutPhases on each access.
        /// </summary>
        public List<IAcOutputGroup> AcOutputs
        {
            get
            {
                return AcOutputGroup.GetGenericList(EntAcOutPhases);
            }
        }

        public List<IDcInputGroup> DcInputs
        {
            get
            {
                return DcInputGroup.GetGenericList(EntDcInputs);
            }
        }

        /// <summary>
        /// This getter and the other energy and daily-maximum members below all return null.
        /// </summary>
        public IEntryFloat EnergyTotalKwh
        {
            get
            {
                return null;
            }
        }

        public IEntryFloat EnergyDayKwh
        {
            get
            {
                return null;
            }
        }

        public IEntryFloat EnergyYesterdayKwh
        {
            get
            {
                return null;
            }
        }

        public IEntryFloat PowerDayMaxW
        {
            get
            {
                return null;
            }
        }

        public IEntryFloat PowerYesterdayMaxW
        {
            get
            {
                return null;
            }
        }
    }
}
