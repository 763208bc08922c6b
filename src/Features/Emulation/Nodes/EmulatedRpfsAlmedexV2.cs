/*
 * Emulated CAN node backed by a NodeRpfsAlmedexV2, with identity info from AdioFoscV2. Each
 * emulation pass reads the site's system type from entry 201 and looks up a remote DC system keyed
 * by node id minus 114. It fills every FOS entry with voltages, temperatures and currents derived
 * from the entry's index. Status and physical id per entry depend on the node id. Node 115 with an
 * AlmedexV2 proxy takes both from that proxy, and nodes 116 and 117 use fixed patterns over
 * entries 0 to 10. Any other case sets status on the first three entries only.
 */
#region USE

using ZalmeMex.Devices.CanOpen.Landatra;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Models;
using ZalmeMex.Monitoring;

#endregion

namespace ZalmeMex.Features.Emulation.Nodes
{
    public class EmulatedRpfsAlmedexV2 : EmulatedNode
    {
        public NodeRpfsAlmedexV2 MyNode;

        public EmulatedRpfsAlmedexV2(CompasGlobals compasGlobals, uint id)
            : base(compasGlobals, id)
        {
            MyNode = new NodeRpfsAlmedexV2(compasGlobals, CanOpenMgr, DeviceInfoCanNode.IxdefenDefaultEmulated(this));
            MyCanOpenNode = MyNode;
            MyNode.TheObjDictStdLandatraEntry.EmulateInfo(PellaNors.AdioFoscV2);
        }

        public override void EmulateValues()
        {
            string systemType = "Unknown";
            if (CompasGlobals.Site.EnergySystem1.TableData.Contains(201))
            {
                systemType = CompasGlobals.Site.EnergySystem1.TableData[201].ValueString;
            }
            ProxyRemoteDcSystemAlmedexV2 proxyRemote = null;
            // The key is node id minus 114, so node 115 looks up entry 1. The lookup runs for
            // every node id, but only node 115 uses the result.
            if (CompasGlobals.Site.EnergySystem1.DicoRemoteDcSystem.ContainsKey(MyNode.MyNodeId - 114))
            {
                // Stays null if the entry is not of the AlmedexV2 proxy type; node 115 then reports
                // status 0 and physical id 0.
                proxyRemote = CompasGlobals.Site.EnergySystem1.DicoRemoteDcSystem[MyNode.MyNodeId - 114].Proxy as ProxyRemoteDcSystemAlmedexV2;
            }

            for (int i = 0; i < MyNode.FosOdEntries.Length; i++)
            {
                var odEntries = MyNode.FosOdEntries[i];
                float voltageA = 378.5f - (5 * i);
                // A Startup system lowers the voltage to 59 − 0.3·i, e.g. 57.5 for entry 5;
                // otherwise it is 378.5 − 5·i.
                if (systemType == "Startup")
                {
                    voltageA = 59f - 0.3f * i;
                }
                odEntries.OdVbusInputVoltage.EmulValue(voltageA);
                odEntries.OdVearth.EmulValue(190f + 0.05f * i);
                odEntries.OdCpuTemperature.EmulValue(45.2f + i * 0.1f);
                odEntries.Outputs[0].OdTemperature.EmulValue(35f + i * 0.1f);
                odEntries.Outputs[0].OdVbus.EmulValue(voltageA);
                odEntries.Outputs[0].OdIdc.EmulValue(0.6f);
                odEntries.Outputs[0].OdIdiff.EmulValue(-0.01f);
                odEntries.Outputs[1].OdTemperature.EmulValue(35f + i * 0.1f);
                odEntries.Outputs[1].OdVbus.EmulValue(voltageA);
                odEntries.Outputs[1].OdIdc.EmulValue((26.2f - i * 1.2f) / 4f);
                odEntries.Outputs[1].OdIdiff.EmulValue(0.01f);
                uint odFoscStatusValue = 0;
                uint physicalIdA = 0;

                // Node 115 without an AlmedexV2 proxy fails this test. Since it is not 116 or 117,
                // it falls to the final else branch and gets the same first-three-entry statuses
                // as other ids, with physical id 0.
                if (MyNode.MyNodeId == 115 && proxyRemote != null)
                {
                    odFoscStatusValue = proxyRemote.GetEmulatedStateOkWithConfig(i);
                    physicalIdA = proxyRemote.GetEmulatedPhyIdOkWithConfig(i);
                }
                else if (MyNode.MyNodeId == 116)
                {
                    // Entry 0, entries 1 to 9 and entry 10 each get their own status; entries past
                    // 10 stay at 0.
                    if (i == 0)
                    {
                        odFoscStatusValue = 0x00100141;
                    } else if (i < 10)
                    {
                        odFoscStatusValue = 0x00180161;
                    }
                    else if (i == 10)
                    {
                        odFoscStatusValue = 0x00080121;
                    }

                    if (i <= 10)
                    {
                        // One bit per entry: entry 0 gives 1, entry 3 gives 8 and entry 10 gives
                        // 1024. Past entry 10 the id stays 0.
                        physicalIdA = (uint)1 << i;
                    }
                }
                else if (MyNode.MyNodeId == 117)
                {
                    if (i == 0)
                    {
                        odFoscStatusValue = 0x00100161;
                        // Physical ids here run from 1 to 11 (i + 1) for entries 0 to 10; later
                        // entries keep 0 for both values.
                        physicalIdA = 1;
                    } else if (i >= 1 && i <= 5)
                    {
                        odFoscStatusValue = 0x00180160;
                        physicalIdA = (uint)(i + 1);
                    } else if (i >= 6 && i <= 10)
                    {
                        odFoscStatusValue = 0x00080120;
                        physicalIdA = (uint)(i + 1);
                    }
                }
                else
                {
                    switch (i)
                    {
                        case 0:
                            odFoscStatusValue = 0x00100161;
                            break;

                        case 1:
                            odFoscStatusValue = 0x00180160;
                            break;

                        case 2:
                            odFoscStatusValue = 0x00080120;
                            break;
                    }
                }

                odEntries.OdFoscStatus.EmulValue(odFoscStatusValue);
                odEntries.OdPhysicalId.EmulValue(physicalIdA);
            }
        }
    }
}
