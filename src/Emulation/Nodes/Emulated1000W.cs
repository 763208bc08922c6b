using ZalmeMex.Models;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Emulation.Nodes
{
    /// <summary>
    /// Emulated 1000 W rectifier of a CAPTIN FA system: the 850 W one's readings with 1000 W rated.
    /// </summary>
    public class Emulated1000W : Emulated850W
    {
        public Emulated1000W(CompasGlobals compasMonitoringGlobals, uint id)
            : base(compasMonitoringGlobals, id, PellaNors.RectCAR1048TN1A)
        {
        }

        public override void RefreshValues()
        {
            base.RefreshValues();
            if (Enabled)
            {
                // Maximum current is the rated power over the output voltage.
                MyNode.OdImax.EmulValue(1000f / OutputVoltage);
                MyNode.OdPmax.EmulValue(1000);
            }
        }
    }
}
