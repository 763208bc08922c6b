/*
 * Emulated CAN node backed by a NodeRpfsAlmedexV1, with identity info set from AdioFoscV1. Each
 * emulation pass reads the site's system type from entry 201 of the first energy system. It
 * enables the node unless that type is Disconnected, and fills every FOS entry with values that
 * shift slightly with the entry's index.
 */
#region USE

using ZalmeMex.Devices.CanOpen.Landatra;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Models;
using ZalmeMex.Monitoring;

#endregion

namespace ZalmeMex.Features.Emulation.Nodes
{
    public class EmulatedRpfsAlmedexV1 : EmulatedNode
    {
        public NodeRpfsAlmedexV1 MyNode;

        public EmulatedRpfsAlmedexV1(CompasGlobals compasGlobals, uint id)
            : base(compasGlobals, id)
        {
            MyNode = new NodeRpfsAlmedexV1(compasGlobals, CanOpenMgr, DeviceInfoCanNode.IxdefenDefaultEmulated(this));
            MyCanOpenNode = MyNode;
            MyNode.TheObjDictStdLandatraEntry.EmulateInfo(PellaNors.AdioFoscV1);
        }

        public override void EmulateValues()
        {
            // Stays Unknown when entry 201 is absent, which leaves the node enabled and the
            // voltages at the default level.
            string systemType = "Unknown";
            if (CompasGlobals.Site.EnergySystem1.TableData.Contains(201))
            {
                systemType = CompasGlobals.Site.EnergySystem1.TableData[201].ValueString;
            }

            Enabled = systemType != "Disconnected";

            for (int i = 0; i < MyNode.FosOdEntries.Length; i++)
            {
                var odEntries = MyNode.FosOdEntries[i];
                // The default voltage drops by 5 per entry, e.g. 368.5 for entry 2. With a SELV
                // system it is 59 − 0.3·i instead, e.g. 58.4 for entry 2.
                float voltageA = 378.5f - (5 * i);
                if (systemType == "SELV")
                {
                    voltageA = 59f - 0.3f * i;
                }
                odEntries.OdVbusInputVoltage.EmulValue(voltageA);
                odEntries.OdVearth.EmulValue(190f + 0.05f * i);
                odEntries.OdCpuTemperature.EmulValue(45.2f + i * 0.1f);
                odEntries.Outputs[0].OdTemperature.EmulValue(35f + i * 0.1f);
                odEntries.Outputs[0].OdVbus.EmulValue(voltageA);
                // Output 0 current falls with the index: (26.2 − 1.2·i)/4 gives 6.55 for entry 0
                // and 6.25 for entry 1.
                odEntries.Outputs[0].OdIdc.EmulValue((26.2f - i * 1.2f) / 4f);
                odEntries.Outputs[0].OdIdiff.EmulValue(0.01f);
                odEntries.Outputs[1].OdTemperature.EmulValue(35f + i * 0.1f);
                odEntries.Outputs[1].OdVbus.EmulValue(voltageA);
                odEntries.Outputs[1].OdIdc.EmulValue(0.6f);
                odEntries.Outputs[1].OdIdiff.EmulValue(-0.01f);
                // Only the first three entries get a status; all later entries stay at 0.
                uint odFoscStatusValue = 0;
                switch (i)
                {
                    case 0:
                        odFoscStatusValue = 0x000801A1;
                        break;

                    case 1:
                        odFoscStatusValue = 0x00180161;
                        break;

                    case 2:
                        odFoscStatusValue = 0x00180060;
                        break;
                }
                odEntries.OdFoscStatus.EmulValue(odFoscStatusValue);
            }
        }
    }
}
