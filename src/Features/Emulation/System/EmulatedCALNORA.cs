/*
 * Emulates a power system made of one EmulatedMcu30300 controller, twelve 3000 W rectifiers and
 * two EmulatedPmm0824Fp02 units, all sharing one DC load value. The constructor creates the nodes
 * and then applies a load of 50. UpdateDcload1 stores a new load and spreads it to every node.
 * RefreshEmulation pushes the stored load to the 3000 W units again and refreshes them and the
 * controller.
 */
using ZalmeMex.Features.Emulation.Nodes;
using ZalmeMex.Monitoring;
using ZalmeMex.Products;
using ZalmeMex.Features.Emulation.Nodes;

namespace ZalmeMex.Features.Emulation.System
{
    public class EmulatedCalnora : EmulatedSystem
    {
        private uint _rect3000Qt = 6;
        private EmulatedMcu30300 _monitoring;

        private Emulated3000W300V[] rect3000;
        private int _dcload1;

        private EmulatedPmm0824Fp02[] rect850s;

        public EmulatedCalnora(CompasGlobals compasGlobals)
            : base(compasGlobals)
        {
            _monitoring = new EmulatedMcu30300(CompasGlobals, 101) { NumberOfRect = 2};
            _monitoring.RefreshValues();

            // Two banks of _rect3000Qt units: with 6, the first half gets node ids 1 to 6 and the
            // second half gets 13 to 18.
            rect3000 = new Emulated3000W300V[_rect3000Qt * 2];
            for (uint i = 0; i < _rect3000Qt; i++)
            {
                rect3000[i] = new Emulated3000W300V(CompasGlobals, 1 + i);
                rect3000[i + _rect3000Qt] = new Emulated3000W300V(CompasGlobals, 13 + i);
            }

            rect850s = new EmulatedPmm0824Fp02[2];
            for (uint i = 0; i < rect850s.Length; i++)
            {
                // The two units get node ids 97 and 98.
                rect850s[i] = new EmulatedPmm0824Fp02(CompasGlobals, (uint)(97 + i));
                rect850s[i].RefreshValues();

            }


            // Runs last, because UpdateDcload1 walks both arrays and so needs them filled.
            UpdateDcload1(50);
        }

        /// <summary>
        /// The controller gets the same load. Only the 3000 W units are
        /// refreshed here; the other units only have their load set.
        /// </summary>
        public void UpdateDcload1(int load)
        {
            // Kept so that RefreshEmulation can reapply it on every refresh.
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

        /// <summary>
        /// Each refresh reapplies to the 3000 W units the load last set through
        /// UpdateDcload1.
        /// </summary>
        public override void RefreshEmulation()
        {
            // update load on this system
            for (int i = 0; i < rect3000.Length; i++)
            {
                if (rect3000[i] != null)
                {
                    rect3000[i].Dcload = _dcload1;
                    rect3000[i].RefreshValues();
                }
            }
            _monitoring.RefreshValues();

        }
    }
}
