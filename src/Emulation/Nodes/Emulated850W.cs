using ZalmeMex.Models;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Emulation.Nodes
{
    /// <summary>
    /// Emulated 850 W rectifier of a CAPTIN FA system at 54 V: the readings of the 850 W PMM
    /// rectifier, which follow Dcload and OutputVoltage on each RefreshValues.
    /// </summary>
    public class Emulated850W : EmulatedPmm0824Fp02
    {
        public Emulated850W(CompasGlobals compasMonitoringGlobals, uint id)
            : this(compasMonitoringGlobals, id, PellaNors.RectCAR0948TN)
        {
        }

        protected Emulated850W(CompasGlobals compasMonitoringGlobals, uint id, PellaNor product)
            : base(compasMonitoringGlobals, id, 54)
        {
            MyNode.TheObjDictStdIxdefenEntry.EmulateInfo(product);
            MyNode.OdIout.EmulValue(8);
        }
    }
}
