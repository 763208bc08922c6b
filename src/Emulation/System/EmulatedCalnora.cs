/*
 * Emulates one monitoring controller, twelve Emulated3000W300V rectifiers and two
 * EmulatedPmm0824Fp02 nodes that all share one DC load value. The constructor builds every node
 * and then pushes an initial load of 50 through UpdateDcload1. UpdateDcload1 stores the load and
 * writes it to every node. RefreshEmulation reapplies the stored load to the twelve rectifiers and
 * refreshes them, then refreshes the controller; it does not refresh the two Pmm nodes.
 */
using EmulatedSystem = ZalmeMex.Features.Emulation.System.EmulatedSystem;
using ZalmeMex.Emulation.Nodes;
using ZalmeMex.Features.Emulation.Nodes;
using ZalmeMex.Monitoring;
using System.Runtime.CompilerServices;

namespace ZalmeMex.Emulation.System
{
    public class EmulatedCalnora : EmulatedSystem
    {
        private EmulatedMcu30300 _monitoring;
        private Emulated3000W300V[] rect3000;
        private int _rect3000Qt;
        private int _dcload1;

        private EmulatedPmm0824Fp02[] rect850s;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public EmulatedCalnora(CompasGlobals compasMonitoringGlobals) : base(compasMonitoringGlobals)
        {
            _rect3000Qt = 6;

            _monitoring = new EmulatedMcu30300(CompasMonitoringGlobals, 0x65) { NumberOfRect = 2 };

            _monitoring.RefreshValues();

            // There are two banks of _rect3000Qt nodes: slots 0 to 5 get ids 1 to 6, and slots 6
            // to 11 get ids 13 to 18 because the second call adds 12 (i = 0 gives ids 1 and 13).
            rect3000 = new Emulated3000W300V[_rect3000Qt * 2];

            for (uint i = 0; i < _rect3000Qt; i++)
            {
                rect3000[i] = new Emulated3000W300V(CompasMonitoringGlobals, 0x01 + i);
                rect3000[i + _rect3000Qt] = new Emulated3000W300V(CompasMonitoringGlobals, 0x01 + i + 12);
            }

            rect850s = new EmulatedPmm0824Fp02[2];

            for (uint i = 0; i < rect850s.Length; i++)
            {
                rect850s[i] = new EmulatedPmm0824Fp02(CompasMonitoringGlobals, 0x61 + i);
                rect850s[i].RefreshValues();
            }

            // This must run after both arrays are filled, since UpdateDcload1 reads their lengths.
            UpdateDcload1(50);
        }

        /// <summary>
        /// The Pmm nodes get the new load here but no RefreshValues call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateDcload1(int load)
        {
            _dcload1 = load;

            if (_monitoring != null)
            {
                _monitoring.Dcload = load;
            }

            for (int i = 0; i < rect3000.Length; i++)
            {
                if (rect3000[i] != null)
                {
                    rect3000[i].Dcload = load;
                    rect3000[i].RefreshValues();
                }
            }

            for (int i = 0; i < rect850s.Length; i++)
            {
                if (rect850s != null && rect850s[i] != null)
                {
                    rect850s[i].Dcload = load;
                }
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void RefreshEmulation()
        {
            for (int i = 0; i < rect3000.Length; i++)
            {
                if (rect3000[i] != null)
                {
                    // Each refresh reapplies the load last passed to
                    // UpdateDcload1.
                    rect3000[i].Dcload = _dcload1;
                    rect3000[i].RefreshValues();
                }
            }

            _monitoring.RefreshValues();
        }
    }
}
