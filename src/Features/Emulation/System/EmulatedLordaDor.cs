/*
 * Emulates a system made of an EmulatedMcuAdio12 controller, three EmulatedAdio13 nodes and 36
 * rectifiers of 850 W in three banks of twelve. Each RefreshEmulation writes fixed values into the
 * nodes' entries. On a counter, it also disables a range of rectifiers for six refreshes to
 * emulate an outage.
 */
using ZalmeMex.Features.Emulation.Nodes;
using ZalmeMex.Emulation.Nodes;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Features.Emulation.System
{
    public class EmulatedLordaDor : EmulatedSystem
    {
        private EmulatedMcuAdio12 _emulatedMcuAdio12;
        private EmulatedAdio13 _emulatedAdio13_2;
        private EmulatedAdio13 _emulatedAdio13_3;
        private EmulatedAdio13 _emulatedAdio13_11;

        private Emulated850W[] rect850Ws;
        
        public EmulatedLordaDor(CompasGlobals compasGlobals) : base(compasGlobals)
        {
            // The banks use node ids 1 to 12, 21 to 32 and 41 to 52, stored at indices 0 to 11, 12
            // to 23 and 24 to 35.
            rect850Ws = new Emulated850W[36];
            _emulatedMcuAdio12 = new EmulatedMcuAdio12(compasGlobals, 101);
            for (int i = 0; i < 12; i++)
            {
                rect850Ws[0 + i] = new Emulated850W(compasGlobals, (uint) (1 + i));
                rect850Ws[12 + i] = new Emulated850W(compasGlobals, (uint) (21 + i));
                rect850Ws[24 + i] = new Emulated850W(compasGlobals, (uint) (41 + i));
            }

            //Emulate NetWinD
            _emulatedAdio13_2 = new EmulatedAdio13(compasGlobals, 112);
            // These nodes get node ids 112, 113 and 121, named in fields by their last digits.
            _emulatedAdio13_3 = new EmulatedAdio13(compasGlobals, 113);
            _emulatedAdio13_11 = new EmulatedAdio13(compasGlobals, 121);

        }

        public override void RefreshEmulation()
        {
            // These values are rewritten on every refresh, so any other change to these entries
            // lasts only until the next call.
            _emulatedMcuAdio12.MyNode.CoTempBat.Value = 25;
            _emulatedAdio13_11.MyNode.OdWindDirection.Value = 100;
            _emulatedAdio13_11.MyNode.OdWindSpeed.Value = 40;

            _emulatedAdio13_3.MyNode.OdVoltage.Value = 120f;
            _emulatedAdio13_3.MyNode.OdVoltage.Value = 50f;
            _emulatedAdio13_3.MyNode.OdOutputPower.Value = 250;

            _emulatedAdio13_2.MyNode.OdOutputPower.Value = 300;
            _emulatedAdio13_3.MyNode.OdGlobalMpptSetPoint.Value = 251;
            _emulatedAdio13_2.MyNode.OdGlobalMpptSetPoint.Value = 301;

            _emulatedMcuAdio12.MyNode.CoOpNetBattCap[0].Value = 1700;
            _emulatedMcuAdio12.MyNode.CoOpNetBattCap[1].Value = 1800;
            _emulatedMcuAdio12.MyNode.CoOpNetBattCap[2].Value = 1900;
            _emulatedMcuAdio12.MyNode.CoOpNetBattCap[3].Value = 2000;

            _emulatedMcuAdio12.MyNode.CoOpNetBattCurr[0].Value = -51;
            _emulatedMcuAdio12.MyNode.CoOpNetBattCurr[1].Value = -52;
            _emulatedMcuAdio12.MyNode.CoOpNetBattCurr[2].Value = -53;
            _emulatedMcuAdio12.MyNode.CoOpNetBattCurr[3].Value = -54;

            _emulatedMcuAdio12.MyNode.CoOpNetRelayOutputs.Value = 0xFF;

            if (_refreshCount == 2)
            {
                // Indices 21 to 32 cover the last three units of the second bank (node ids 30 to
                // 32) and the first nine of the third bank (node ids 41 to 49).
                for (int j = 21; j < 33; j++)
                {
                    rect850Ws[j].Enabled = false;
                }
            }

            // Rectifiers come back six refreshes after the outage began, when _refreshCount goes
            // from 2 to 8.
            if (_refreshCount == 8)
            {
                for (int j = 21; j < 33; j++)
                {
                    rect850Ws[j].Enabled = true;
                }
            }

            // _refreshCount reaches 17, is reset and then incremented to 1, so after the first pass
            // the cycle repeats every 17 refreshes.
            if (_refreshCount > 16)
            {
                _refreshCount = 0;
            }
            _refreshCount++;
        }

        /// <summary>
        /// Starts at 0, so the outage begins on the third refresh, when the count is 2.
        /// </summary>
        private int _refreshCount;
    }
}
