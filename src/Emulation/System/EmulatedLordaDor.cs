/*
 * Emulates a site of 36 Emulated850W rectifier nodes, one EmulatedMcuAdio12 controller and three
 * EmulatedAdio13 nodes. The constructor creates all of them. Each RefreshEmulation call writes a
 * fixed set of readings into the controller and Adio13 node objects. It then uses a call counter
 * to switch a block of rectifiers off and back on in a repeating cycle.
 */
using EmulatedSystem = ZalmeMex.Features.Emulation.System.EmulatedSystem;
using ZalmeMex.Emulation.Nodes;
using ZalmeMex.Monitoring;
using System.Runtime.CompilerServices;

namespace ZalmeMex.Emulation.System
{
    public class EmulatedLordaDor : EmulatedSystem
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public EmulatedLordaDor(CompasGlobals compasMonitoringGlobals)
            : base(compasMonitoringGlobals)
        {
            // The rectifiers form three banks of 12: slots 0 to 11 get ids 1 to 12, slots 12 to 23
            // get ids 21 to 32, and slots 24 to 35 get ids 41 to 52.
            rect850Ws = new Emulated850W[12 * 3];

            _emulatedMcuAdio12 = new EmulatedMcuAdio12(compasMonitoringGlobals,
                                                       101u);
            for (var i = 0; i < 12; i++)
            {
                rect850Ws[i] = new Emulated850W(compasMonitoringGlobals,
                                                (uint)(1 + i));

                rect850Ws[12 + i] = new Emulated850W(compasMonitoringGlobals,
                                                     (uint)(21 + i));

                rect850Ws[24 + i] = new Emulated850W(compasMonitoringGlobals,
                                                     (uint)(41 + i));
            }

            _emulatedAdio13_2 = new EmulatedAdio13(compasMonitoringGlobals,
                                                   112u);

            _emulatedAdio13_3 = new EmulatedAdio13(compasMonitoringGlobals,
                                                   113u);

            _emulatedAdio13_11 = new EmulatedAdio13(compasMonitoringGlobals,
                                                    121u);
        }

        private Emulated850W[] rect850Ws;
        private EmulatedMcuAdio12 _emulatedMcuAdio12;
        private EmulatedAdio13 _emulatedAdio13_2;
        private EmulatedAdio13 _emulatedAdio13_3;
        private EmulatedAdio13 _emulatedAdio13_11;
        private int _refreshCount;


        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void RefreshEmulation()
        {
            _emulatedMcuAdio12.MyNode.CoTempBat.Value = 25.0f;
            _emulatedAdio13_11.MyNode.OdWindDirection.Value = 100;
            _emulatedAdio13_11.MyNode.OdWindSpeed.Value = 40.0f;

            _emulatedAdio13_3.MyNode.OdVoltage.Value = 120.0f;
            // This overwrites the 120 written just before it, so 50 is the value left on the node
            // after each refresh.
            _emulatedAdio13_3.MyNode.OdVoltage.Value = 50.0f;

            _emulatedAdio13_3.MyNode.OdOutputPower.Value = 250;
            _emulatedAdio13_2.MyNode.OdOutputPower.Value = 300;

            _emulatedAdio13_3.MyNode.OdGlobalMpptSetPoint.Value = 251;
            _emulatedAdio13_2.MyNode.OdGlobalMpptSetPoint.Value = 301;

            _emulatedMcuAdio12.MyNode.CoOpNetBattCap[0].Value = 1700;
            _emulatedMcuAdio12.MyNode.CoOpNetBattCap[1].Value = 1800;
            _emulatedMcuAdio12.MyNode.CoOpNetBattCap[2].Value = 1900;
            _emulatedMcuAdio12.MyNode.CoOpNetBattCap[3].Value = 2000;

            _emulatedMcuAdio12.MyNode.CoOpNetBattCurr[0].Value = -51.0f;
            _emulatedMcuAdio12.MyNode.CoOpNetBattCurr[1].Value = -52.0f;
            _emulatedMcuAdio12.MyNode.CoOpNetBattCurr[2].Value = -53.0f;
            _emulatedMcuAdio12.MyNode.CoOpNetBattCurr[3].Value = -54.0f;

            _emulatedMcuAdio12.MyNode.CoOpNetRelayOutputs.Value = 0xFF;

            // By the constructor layout, array slots 21 to 32 hold ids 30 to 32 and 41 to 49. They
            // are switched off on the call that sees 2 and back on at the call that sees 8, so
            // they stay off for six refreshes.
            if (_refreshCount == 2)
            {
                for (var i = 21; i < 33; i++)
                {
                    rect850Ws[i].Enabled = false;
                }
            }
            if (_refreshCount == 8)
            {
                for (var i = 21; i < 33; i++)
                {
                    rect850Ws[i].Enabled = true;
                }
            }

            // The reset comes before the increment, so the call that sees 17 leaves the counter at
            // 1. After the first call, which sees 0, the counter cycles through 1 to 17, and the
            // off/on pattern repeats every 17 refreshes.
            if (_refreshCount > 16)
            {
                _refreshCount = 0;
            }
            _refreshCount++;
        }
    }
}
