/*
 * Emulates a PMM0824FP02 rectifier node whose output is driven by two public settings, load and
 * output voltage. The constructor seeds 24 V. Each RefreshValues call made while enabled derives
 * power and current from those settings and writes them alongside fixed energy, fan, ageing and
 * temperature readings.
 */
using System;
using ZalmeMex.Communication.Emulator;
using ZalmeMex.Monitoring;
using ZalmeMex.Devices.CanOpen.Landatra;
using ZalmeMex.Devices.CanOpen.Landatra.Remote;
using ZalmeMex.Products;
using ZalmeMex.Devices.CanOpen.Landatra.Adio;
using ZalmeMex.Models.Products;
using ZalmeMex.Devices.CanOpen.Landatra.Dc;


namespace ZalmeMex.Features.Emulation.Nodes
{
    /// <summary>
    /// Emulated PMM0824FP02
    /// </summary>
    public class EmulatedPmm0824Fp02 : EmulatedNode
    {

        public NodeRectifierCar MyNode;

        /// <summary>
        /// Load setting: output power is 8.5 W per unit, so the default of 50 gives 425 W.
        /// </summary>
        public int Dcload;
        public int OutputVoltage;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="compasGlobals">compas globals</param>
        /// <param name="id">id of the node</param>
        public EmulatedPmm0824Fp02(CompasGlobals compasGlobals, UInt32 id)
            : base(compasGlobals, id)
        {
            Dcload = 50;
            OutputVoltage = 24;
            this.MyNode = new NodeRectifierCar(this.CanOpenMgr, CanBus.DeviceInfoCanNode.IxdefenDefaultEmulated(this));
            this.MyCanOpenNode = this.MyNode;

            this.MyNode.TheObjDictStdLandatraEntry.EmulateInfo(CompatibleProducts.RectPmm0824Fp02);

            this.MyNode.OdVout.Update(24);
        }

        /// <summary>
        /// Refresh values
        /// </summary>
        public void RefreshValues()
        {
            if (Enabled == false)
                return;


            MyNode.OdEnergy.Update(2500);

            MyNode.OdFanspeed.EmulValue(5400u);
            MyNode.OdImax.Update(850.0f / OutputVoltage);
            MyNode.OdPmax.Update(850);
            MyNode.OdPout.Update((8.5f) * Dcload);
            MyNode.OdPrating.Update(100);

            MyNode.OdServiceTime.EmulValue(2578u);
            MyNode.OdTamb.Update(55);

            MyNode.OdThermalAging.EmulValue(4567u);
            MyNode.OdVout.Update(OutputVoltage);
            MyNode.OdVin.Update(234);
            // Output current is power over voltage, so 425 W at 24 V gives about 17.7 A. The
            // division is done in float, so a zero voltage yields infinity rather than an
            // exception.
            MyNode.OdIout.Update((8.5f * Dcload) / OutputVoltage);

        }
    }
}
