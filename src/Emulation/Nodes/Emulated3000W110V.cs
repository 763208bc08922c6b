/*
 * Emulates a 3000 W rectifier node. The constructor creates a NodeRectifierCar on the shared
 * CANopen object, installs it as the base node and seeds its identity. RefreshValues then writes
 * fixed readings, plus power and current figures derived from Dcload and OutputVoltage, into the
 * node's emulated entries.
 */
namespace ZalmeMex.Emulation.Nodes
{
   #region using

    using global::System;
    using global::System.Xml;
    using global::System.Data;
    using global::System.Web.Services;
    using global::System.Windows.Forms;
    using global::System.Drawing;
    using global::System.Reflection;
    using global::System.Threading;

    using ZalmeMex.Devices;
    using ZalmeMex.Monitoring;
    using ZalmeMex.Inventory;
    using ZalmeMex.CanOpen;
    using ZalmeMex.CanOpen.Nodes;

    using ZalmeMex.Models;

    #endregion

    public class Emulated3000W110V : EmulatedNode
    {
        #region declaration

        public NodeRectifierCar MyNode;

        /// <summary>
        /// Load factor read only by RefreshValues, so a new value shows up in Pout and Iout after
        /// the next refresh.
        /// </summary>
        public int Dcload;
        public int OutputVoltage;

        #endregion

        #region constructor

        public Emulated3000W110V(CompasGlobals compasMonitoringGlobals,
            uint id)
            : base(compasMonitoringGlobals, id)
        {
            Dcload = 200;
            OutputVoltage = 110;

            MyNode = new NodeRectifierCar(CompasMonitoringGlobals, _CANOpen, 
                DeviceInfoCanOpenNode.IxdefenDefaultEmulated(this));
            MyCanOpenNode = MyNode;

            MyNode.TheObjDictStdIxdefenEntry.EmulateInfo(PellaNors.RectCAR30110TP);
            // This current is replaced by the one RefreshValues computes right after.
            MyNode.OdIout.EmulValue(8f);
            RefreshValues();
        }

        #endregion

        #region methods

        public void RefreshValues()
        {
            MyNode.OdEnergy.EmulValue(3000f);
            MyNode.OdFanspeed.EmulValue(5400u);

            // With the default 110 V this gives 3000 / 110 ≈ 27.3 A.
            MyNode.OdImax.EmulValue(3000f / OutputVoltage);
            MyNode.OdPmax.EmulValue(3000f);
            // The default load of 200 gives 8.5 × 200 = 1700 W.
            MyNode.OdPout.EmulValue(8.5f * Dcload);
            MyNode.OdPrating.EmulValue(100f);
            MyNode.OdServiceTime.EmulValue(2578u);
            MyNode.OdTamb.EmulValue(55f);
            MyNode.OdThermalAging.EmulValue(4567u);
            // Tmax is written only when the node has that entry.
            if (MyNode.OdTmax != null) MyNode.OdTmax.EmulValue(71f);
            MyNode.OdVout.EmulValue(OutputVoltage);
            MyNode.OdVin.EmulValue(234f);
            // Output current is Pout over Vout, so the defaults give 1700 / 110 ≈ 15.5 A.
            MyNode.OdIout.EmulValue(8.5f * Dcload / OutputVoltage); 
        }
        #endregion
    }
}
