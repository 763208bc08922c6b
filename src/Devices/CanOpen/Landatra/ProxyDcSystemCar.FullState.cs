/*
 * Registers placeholder names such as {tc}, {intbat} and {relayout1}..{relayout16} with delegates
 * that compute their current values from node objects. Temperature and battery current are
 * registered twice each, once as text with one decimal and once as a raw number. Relay states come
 * from the master node's relay-output bitmask.
 */
#pragma warning disable CS0436
using System;

using Alpha;
using ZalmeMex.Features;
using ZalmeMex.EquipmentProxy;

using ZalmeMex.Features.Strings;
using ZalmeMex.CStr;


namespace ZalmeMex.Devices.CanOpen.Landatra {
    public partial class ProxyDcSystemCar: ProxyDcSystem
    {
        public enum BatTestOptions {
            BatAll,
            Bat1,
            Bat2,
        }

        void FillFullStateForObjectReal() {
            
            FillStateForObject("{tc}", delegate(NodeMcu theSlave) {
                return theSlave.CoTempAmb.Value.ToString("F1", StringMgr.TheNumberFormat);
            });

            FillStateForObject("{tc}", delegate(NodeMcu theSlave) {
                return theSlave.CoTempAmb.Value;
            });

            FillStateForObject("{intbat}", delegate(NodeMcu theSlave) {
                // Near-zero shunt maximums yield 0 instead of dividing by almost nothing; for
                // example, IBat 500 with maximum 100 gives 500/100*0.06 = 0.3.
                if (Math.Abs(theSlave.CoConfConfShuntCurrentMax1.Value) < 0.1) return "0";
                return (theSlave.CoIBat.Value / theSlave.CoConfConfShuntCurrentMax1.Value * 0.06).ToString("F1", StringMgr.TheNumberFormat);
            });
            FillStateForObject("{intbat}", delegate(NodeMcu theSlave) {
                if (Math.Abs(theSlave.CoConfConfShuntCurrentMax1.Value) < 0.1) return 0;
               return (theSlave.CoIBat.Value / theSlave.CoConfConfShuntCurrentMax1.Value * 0.06);
            });

            
            for(int ii=0;ii<16;ii++) {
                // Copying the loop variable gives each delegate its own index; capturing ii
                // directly would leave every delegate seeing 16.
                int relayIndex = ii;
                FillStateForObject("{relayout"+(ii+1)+"}", delegate() {
                    if (MyNodeMcuMaster == null || MyNodeMcuMaster.CoOpNetRelayOutputs == null) return CStrGeneral.Unknown.Str;
                    // Relay n reads bit n+3, so relay 1 tests mask 16 and relay 16 tests bit 19.
                    return ((MyNodeMcuMaster.CoOpNetRelayOutputs.Value & (1<<(4+relayIndex))) == 0) ? 
                        CStrSensAct.Deenergized.Str : CStrSensAct.Energized.Str;
                });
            }
        }
    }
}
