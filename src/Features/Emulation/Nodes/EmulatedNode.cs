using System.Collections.Generic;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Features.CanOpen;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Features.Emulation.Nodes
{
    /// <summary>
    /// Base for all emulated devices. The constructor splits the combined id into driver and node
    /// and registers the node in the shared dictionary.
    /// </summary>
    public class EmulatedNode
    {
        public readonly byte CANDriverId;

        public bool Enabled;
        //globals

        public readonly byte NodeId;

        //globals readonly

        public CanOpenNode MyCanOpenNode;
        protected readonly CanOpenMgr CanOpenMgr;

        protected readonly CompasGlobals CompasGlobals;
        //methods

        private Dictionary<uint, EmulatedNode> EmulatedCanOpenNodes
        {
            get { return CompasGlobals.EmulationOfNodes.EmulatedNodes; }
        }

        //methods write

        protected EmulatedNode(CompasGlobals compasGlobals, uint newNodeId)
        {
            Enabled = true;
            CompasGlobals = compasGlobals;
            CanOpenMgr = compasGlobals.CanOpenMgr;
            // The combined id 2005 gives node id 5 and driver id 2. Both are cast to byte, so a
            // driver id above 255 wraps.
            NodeId = (byte) (newNodeId%1000);
            CANDriverId = (byte) (newNodeId/1000);
            // Driver 10 gets no CanOpen manager, and such a node is never added to the dictionary,
            // so it receives no heartbeats or SDO traffic.
            if (CANDriverId == 0)
            {
                CanOpenMgr = CompasGlobals.CanOpenMgr;
            }
            else if (CANDriverId == 10)
            {
                //BCU
                CanOpenMgr = null;
            }
            if (CanOpenMgr != null)
            {
                // A second node with the same combined id makes Dictionary.Add throw, and the
                // duplicate is not registered.
                EmulatedCanOpenNodes.Add(newNodeId, this);
            }
        }

        /// <summary>
        /// Requests are served by the emulated device and responses are passed to its response
        /// handling. Other message types are ignored, as is a node whose CanOpen node is not yet
        /// set.
        /// </summary>
        public void ProcessSdoMsg(CanOpenMsg coMsg)
        {
            if (MyCanOpenNode == null)
                return;
            if (coMsg.MsgType == CanOpenMsg.CanOpenMsgType.RxSdo)
            {
                MyCanOpenNode.ProcessSdoRequest(coMsg);
                return;
            }
            if (coMsg.MsgType == CanOpenMsg.CanOpenMsgType.TxSdo)
            { 
                MyCanOpenNode.ProcessSdoResponse(coMsg);
            }
        }

        /// <summary>
        /// Hook for nodes that produce changing values; the default does nothing.
        /// </summary>
        public virtual void EmulateValues(){}

    
    }

    public class Emulated850W : EmulatedNode
    {
        public Devices.CanOpen.Landatra.Dc.NodeRectifierCar MyNode;
        public int Dcload ;
        public int OutputVoltage;


        public Emulated850W(CompasGlobals compasGlobals, uint id)
            : base(compasGlobals, id)
        {
            Dcload = 50;
            OutputVoltage = 54;
            // The device info is built from this instance, so NodeId and CANDriverId must already
            // be set, which the base constructor guarantees.
            MyNode = new Devices.CanOpen.Landatra.Dc.NodeRectifierCar(CanOpenMgr, DeviceInfoCanNode.IxdefenDefaultEmulated(this));
            MyCanOpenNode = MyNode;
            MyNode.TheObjDictStdLandatraEntry.EmulateInfo(Products.CompatibleProducts.RectCar0948Tn);
            // The current is set to 8 before RefreshValues is first called.
            MyNode.OdIout.Update(8);
        }

        public void RefreshValues()
        {
            if (!Enabled)
                return;
            MyNode.OdEnergy.Update(2500);
            MyNode.OdFanspeed.EmulValue(5400);
            // Maximum current is rated power over voltage, 850 / 54 ≈ 15.7.
            MyNode.OdImax.Update(850f / OutputVoltage);
            MyNode.OdPmax.Update(850);
            // Output power is 8.5 per unit of load, so the default load of 50 gives 425, and
            // output current is that over the voltage, 425 / 54 ≈ 7.9.
            MyNode.OdPout.Update(8.5f * Dcload);
            MyNode.OdPrating.Update(100);
            MyNode.OdServiceTime.EmulValue(2578);
            MyNode.OdTamb.Update(55);
            MyNode.OdThermalAging.EmulValue(4567);
            MyNode.OdVout.Update(OutputVoltage);
            MyNode.OdVin.Update(234);
            MyNode.OdIout.Update(8.5f * Dcload / OutputVoltage);
        }
    }
    public class Emulated300W : EmulatedNode
    {
        public Devices.CanOpen.Landatra.Dc.NodeRectifierCar MyNode;
        public int Dcload;
        public int OutputVoltage;


        public Emulated300W(CompasGlobals compasGlobals, uint id)
            : base(compasGlobals, id)
        {
            Dcload = 50;
            OutputVoltage = 54;
            MyNode = new Devices.CanOpen.Landatra.Dc.NodeRectifierCar(CanOpenMgr, DeviceInfoCanNode.IxdefenDefaultEmulated(this));
            MyCanOpenNode = MyNode;
            MyNode.TheObjDictStdLandatraEntry.EmulateInfo(Products.CompatibleProducts.RectEcor0348);
            MyNode.OdIout.Update(8);
        }

        public void RefreshValues()
        {
            if (!Enabled)
                return;
            MyNode.OdEnergy.Update(2500);
            MyNode.OdFanspeed.EmulValue(5400);
            // 300 / 54 ≈ 5.6 for the maximum current.
            MyNode.OdImax.Update(300f / OutputVoltage);
            MyNode.OdPmax.Update(850);
            MyNode.OdPout.Update(8.5f * Dcload);
            MyNode.OdPrating.Update(100);
            MyNode.OdServiceTime.EmulValue(2578);
            MyNode.OdTamb.Update(55);
            MyNode.OdThermalAging.EmulValue(4567);
            MyNode.OdVout.Update(OutputVoltage);
            MyNode.OdVin.Update(234);
            MyNode.OdIout.Update(8.5f * Dcload / OutputVoltage);
        }
    }
    public class Emulated1000W : EmulatedNode
    {
        public Devices.CanOpen.Landatra.Dc.NodeRectifierCar MyNode;
        public int Dcload;
        public int OutputVoltage;


        public Emulated1000W(CompasGlobals compasGlobals, uint id, Products.CompatibleProduct pellaNor, bool withLss)
            : base(compasGlobals, id)
        {
            Dcload = 50;
            OutputVoltage = 54;
            // With LSS the device info comes from the LSS rectifier model, which lets
            // EmulateLssDiscovery pick it up. Without LSS it uses the default emulated info.
            if (withLss)
            {
                MyNode =
                    new Devices.CanOpen.Landatra.Dc.NodeRectifierCar(CanOpenMgr,
                                                                 Models.LssDevs.LssLandatraRectifier.GetRandomDeviceInfo(
                                                                     CANDriverId, NodeId, 0x1548));
            }
            else
            {
                MyNode =
                    new Devices.CanOpen.Landatra.Dc.NodeRectifierCar(CanOpenMgr,
                                                                 DeviceInfoCanNode.IxdefenDefaultEmulated(this));
            }
            MyCanOpenNode = MyNode;
            MyNode.TheObjDictStdLandatraEntry.EmulateInfo(pellaNor);
            // Only this product gets the jump and firmware objects at 0x1F51 and 0x1F50, which
            // allow firmware download to be exercised.
            if (pellaNor == Products.CompatibleProducts.RectEcor1048Tn)
            {
                MyNode.OdJumpObject =
                    new OdEntries.OdEntUInt(MyNode, "JumpObject", 0x1F51, 1, 1, 0,
                                            OdEntries.SomeDelegates.OdUIntDelegateNothing);
                MyNode.OdNewFirmwareObject =
                    new OdEntries.OdEntSegmented(MyNode, "Firmware", 0x1F50, 2, 60000, 0, 300000);
            }

            MyNode.OdIout.Update(8); //produces also an overcurrent error
        }

        public void RefreshValues()
        {
            if (!Enabled)
                return;
            MyNode.OdEnergy.Update(2500);
            MyNode.OdFanspeed.EmulValue(5400);
            MyNode.OdImax.Update(1000f/OutputVoltage);
            MyNode.OdPmax.Update(1000);
            MyNode.OdPout.Update(8.5f*Dcload);
            MyNode.OdPrating.Update(100);
            MyNode.OdServiceTime.EmulValue(2578);
            MyNode.OdTamb.Update(55);
            MyNode.OdThermalAging.EmulValue(4567);
            MyNode.OdVout.Update(OutputVoltage);
            MyNode.OdVin.Update(234);
            MyNode.OdIout.Update(8.5f * Dcload / OutputVoltage);

            // Nodes above id 2 also report DC/DC mode with a 380 input, and their status word is
            // rebuilt from the state flags.
            if (MyNode.MyNodeId > 2)
            {
                MyNode.MyState.ModeDcDc = true;
                MyNode.MyState.ModeRescue = false;
                MyNode.MyState.ModeDetected = true;
                MyNode.OdVin.Update(380);
                MyNode.OdCarStatus.Update(MyNode.MyState.GetValForEmulation());
            }
        }
    }
    public class Emulated2600W : EmulatedNode
    {
        public Devices.CanOpen.Landatra.Dc.NodeRectifierCar MyNode;
        public int Dcload;
        public int OutputVoltage;


        public Emulated2600W(CompasGlobals compasGlobals, uint id)
            : base(compasGlobals, id)
        {
            Dcload = 50;
            OutputVoltage = 54;
            MyNode = new Devices.CanOpen.Landatra.Dc.NodeRectifierCar(CanOpenMgr, DeviceInfoCanNode.IxdefenDefaultEmulated(this));
            MyCanOpenNode = MyNode;
            MyNode.TheObjDictStdLandatraEntry.EmulateInfo(Products.CompatibleProducts.RectCar2648Tn);
            MyNode.OdIout.Update(8);
        }

        /// <summary>
        /// This refresh does not check Enabled, so it updates values even for a disabled node.
        /// </summary>
        public void RefreshValues()
        {
            MyNode.OdEnergy.Update(2500);
            MyNode.OdFanspeed.EmulValue(5400);
            MyNode.OdImax.Update(2600f / OutputVoltage);
            MyNode.OdPmax.Update(2600);
            MyNode.OdPout.Update(8.5f * Dcload);
            MyNode.OdPrating.Update(100);
            MyNode.OdServiceTime.EmulValue(2578);
            MyNode.OdTamb.Update(55);
            MyNode.OdThermalAging.EmulValue(4567);
            // The maximum temperature of 71 is set here without a null check on OdTmax.
            MyNode.OdTmax.Update(71);
            MyNode.OdVout.Update(OutputVoltage);
            MyNode.OdVin.Update(234);
            MyNode.OdIout.Update(8.5f * Dcload / OutputVoltage);
        }
    }
    public class Emulated3000W300V : EmulatedNode
    {
        public Devices.CanOpen.Landatra.Dc.NodeRectifierCar MyNode;
        public int Dcload;
        public int OutputVoltage;


        public Emulated3000W300V(CompasGlobals compasGlobals, uint id)
            : base(compasGlobals, id)
        {
            Dcload = 50;
            OutputVoltage = 300;
            MyNode = new Devices.CanOpen.Landatra.Dc.NodeRectifierCar(CanOpenMgr, DeviceInfoCanNode.IxdefenDefaultEmulated(this));
            MyCanOpenNode = MyNode;
            MyNode.TheObjDictStdLandatraEntry.EmulateInfo(Products.CompatibleProducts.RectCar30300Tp);
            MyNode.OdIout.Update(8); //produces also an overcurrent error
        }

        public void RefreshValues()
        {
            MyNode.OdEnergy.Update(2500);
            MyNode.OdFanspeed.EmulValue(5400);
            // The maximum current uses 2600, not the 3000 rating: 2600 / 300 ≈ 8.7.
            MyNode.OdImax.Update(2600f / OutputVoltage);
            MyNode.OdPmax.Update(3000);
            MyNode.OdPout.Update(8.5f * Dcload);
            MyNode.OdPrating.Update(100);
            MyNode.OdServiceTime.EmulValue(2578);
            MyNode.OdTamb.Update(55);
            MyNode.OdThermalAging.EmulValue(4567);
            if (MyNode.OdTmax != null)
            {
                MyNode.OdTmax.Update(71);
            }
            MyNode.OdVout.Update(OutputVoltage);
            MyNode.OdVin.Update(234);
            MyNode.OdIout.Update(8.5f * Dcload / OutputVoltage);

            // Nodes above id 12 report DC/DC and rescue mode in their status word.
            if (MyNode.MyNodeId > 12)
            {
                MyNode.MyState.ModeDcDc = true;
                MyNode.MyState.ModeRescue = true;
                MyNode.MyState.ModeDetected = true;
                MyNode.OdCarStatus.Update(MyNode.MyState.GetValForEmulation());
            }
        }
    }

    public class Emulated3000W110V : EmulatedNode
    {
        public Devices.CanOpen.Landatra.Dc.NodeRectifierCar MyNode;
        public int Dcload;
        public int OutputVoltage;

        public Emulated3000W110V(CompasGlobals compasGlobals, uint id)
            : base(compasGlobals, id)
        {
            // A load of 200 at 110 gives power 8.5 × 200 = 1700 and current 1700 / 110 ≈ 15.5.
            Dcload = 200;
            OutputVoltage = 110;
            MyNode = new Devices.CanOpen.Landatra.Dc.NodeRectifierCar(CanOpenMgr, DeviceInfoCanNode.IxdefenDefaultEmulated(this));
            MyCanOpenNode = MyNode;
            MyNode.TheObjDictStdLandatraEntry.EmulateInfo(Products.CompatibleProducts.RectCar30110Tp);
            MyNode.OdIout.Update(8); //produces also an overcurrent error
            // Values are filled in at construction, unlike the other rectifiers, which wait for an
            // outside refresh.
            RefreshValues();
        }

        public void RefreshValues()
        {
            MyNode.OdEnergy.Update(3000);
            MyNode.OdFanspeed.EmulValue(5400);
            MyNode.OdImax.Update(3000f / OutputVoltage);
            MyNode.OdPmax.Update(3000);
            MyNode.OdPout.Update(8.5f * Dcload);
            MyNode.OdPrating.Update(100);
            MyNode.OdServiceTime.EmulValue(2578);
            MyNode.OdTamb.Update(55);
            MyNode.OdThermalAging.EmulValue(4567);
            if (MyNode.OdTmax != null)
            {
                MyNode.OdTmax.Update(71);
            }
            MyNode.OdVout.Update(OutputVoltage);
            MyNode.OdVin.Update(234);
            MyNode.OdIout.Update(8.5f * Dcload / OutputVoltage);

            // Nodes above id 6 report DC/DC and rescue mode.
            if (MyNode.MyNodeId > 6)
            {
                MyNode.MyState.ModeDcDc = true;
                MyNode.MyState.ModeRescue = true;
                MyNode.MyState.ModeDetected = true;
                MyNode.OdCarStatus.Update(MyNode.MyState.GetValForEmulation());
            }
        }
    }

    public class EmulatedAdio10 : EmulatedNode
    {
        public Devices.CanOpen.Landatra.Adio.NodeExtensionAdio10Mcu MyNode;

        public EmulatedAdio10(CompasGlobals compasGlobals, uint id)
            : base(compasGlobals, id)
        {
            MyNode = new Devices.CanOpen.Landatra.Adio.NodeExtensionAdio10Mcu(CanOpenMgr,
                                                                          DeviceInfoCanNode.IxdefenDefaultEmulated(this));
            MyCanOpenNode = MyNode;
            MyNode.TheObjDictStdLandatraEntry.EmulateInfo(Products.CompatibleProducts.Adio10);
            // These are fixed starting readings; this node has no refresh.
            MyNode.Voltages[0].Update(54);
            MyNode.Voltages[1].Update(48);
            MyNode.Voltages[2].Update(46);
            MyNode.Voltages[3].Update(43);
            MyNode.Temperatures[1].Update(-40);
            MyNode.Currents[1].Update(-104);
        }
    }

    public class EmulatedAdio9 : EmulatedNode
    {
        public Devices.CanOpen.Landatra.Adio.NodeExtensionAdio9LordaDor MyNode;

        public EmulatedAdio9(CompasGlobals compasGlobals, uint id)
            : base(compasGlobals, id)
        {
            MyNode = new Devices.CanOpen.Landatra.Adio.NodeExtensionAdio9LordaDor(CanOpenMgr,
                                                                              DeviceInfoCanNode.IxdefenDefaultEmulated(
                                                                                  this));
            MyCanOpenNode = MyNode;
            MyNode.TheObjDictStdLandatraEntry.EmulateInfo(Products.CompatibleProducts.Adio9Lordador);
        }
    }

    public class EmulatedAdio8 : EmulatedNode
    {
        public Devices.CanOpen.Landatra.Adio.NodeExtensionAdio8 MyNode;

        public EmulatedAdio8(CompasGlobals compasGlobals, uint id)
            : base(compasGlobals, id)
        {
            MyNode = new Devices.CanOpen.Landatra.Adio.NodeExtensionAdio8(CanOpenMgr, DeviceInfoCanNode.IxdefenDefaultEmulated(this));
            MyCanOpenNode = MyNode;
            MyNode.TheObjDictStdLandatraEntry.EmulateInfo(Products.CompatibleProducts.Adio8);
        }
    }

    public class EmulatedAdio7 : EmulatedNode
    {
        public Devices.CanOpen.Landatra.Adio.NodeExtensionAdio7 MyNode;

        public EmulatedAdio7(CompasGlobals compasGlobals, uint id)
            : base(compasGlobals, id)
        {
            MyNode = new Devices.CanOpen.Landatra.Adio.NodeExtensionAdio7(CanOpenMgr,
                                                                      DeviceInfoCanNode.IxdefenDefaultEmulated(this));
            MyCanOpenNode = MyNode;
            MyNode.TheObjDictStdLandatraEntry.EmulateInfo(Products.CompatibleProducts.Adio7);
        }
    }

    public class EmulatedAdioDin17 : EmulatedNode
    {
        public Devices.CanOpen.Landatra.Adio.NodeExtensionAdio7 MyNode;

        public EmulatedAdioDin17(CompasGlobals compasGlobals, uint id)
            : base(compasGlobals, id)
        {
            MyNode = new Devices.CanOpen.Landatra.Adio.NodeExtensionAdio7(CanOpenMgr,
                                                                      DeviceInfoCanNode.IxdefenDefaultEmulated(this));
            MyCanOpenNode = MyNode;
            MyNode.TheObjDictStdLandatraEntry.EmulateInfo(Products.CompatibleProducts.AdioDin17);
        }
    }

    public class EmulatedAdio13 : EmulatedNode
    {
        public Devices.CanOpen.Landatra.Adio.NodeExtensionAdio13 MyNode;

        public EmulatedAdio13(CompasGlobals compasGlobals, uint id)
            : base(compasGlobals, id)
        {
            MyNode = new Devices.CanOpen.Landatra.Adio.NodeExtensionAdio13(CanOpenMgr,
                                                                       DeviceInfoCanNode.IxdefenDefaultEmulated(this));
            MyCanOpenNode = MyNode;
            MyNode.TheObjDictStdLandatraEntry.EmulateInfo(Products.CompatibleProducts.Adio13);
        }
    }
    public class EmulatedAdio12 : EmulatedNode
    {
        public Devices.CanOpen.Landatra.Adio.NodeExtensionAdio12 MyNode;

        public EmulatedAdio12(CompasGlobals compasGlobals, uint id)
            : base(compasGlobals, id)
        {
            MyNode = new Devices.CanOpen.Landatra.Adio.NodeExtensionAdio12(CanOpenMgr, DeviceInfoCanNode.IxdefenDefaultEmulated(this));
            MyCanOpenNode = MyNode;
            MyNode.TheObjDictStdLandatraEntry.EmulateInfo(Products.CompatibleProducts.Adio12);
        }
    }

    public class EmulatedAdioSp0151 : EmulatedNode
    {
        public Devices.CanOpen.Landatra.Adio.NodeExtensionAdioSp0151 MyNode;

        private readonly System.Random _rand;

        private uint _emulCounter ;
        public EmulatedAdioSp0151(CompasGlobals compasGlobals, uint id)
            : base(compasGlobals, id)
        {
            _rand = new System.Random();
            _emulCounter = 0;
            MyNode = new Devices.CanOpen.Landatra.Adio.NodeExtensionAdioSp0151(CanOpenMgr, DeviceInfoCanNode.IxdefenDefaultEmulated(this));
            MyCanOpenNode = MyNode;
            MyNode.TheObjDictStdLandatraEntry.EmulateInfo(Products.CompatibleProducts.AdioSp0151);
            MyNode.OdGpi.EmulValue((uint)0xFF);
        }

        /// <summary>
        /// Each call is one tick. Channel 0 changes every tick, channel 1 every 5th, channel 2
        /// every 10th, and channel 3 every 21st tick or drops to 0 on other multiples of 30. Random
        /// values are in 0 to 3599.
        /// </summary>
        public override void EmulateValues()
        {
            if (_emulCounter%1 == 0)
            {
                MyNode.OdVoltages[0].EmulValue((uint)_rand.Next(3600));
            }
            if (_emulCounter % 5 == 0)
            {
                MyNode.OdVoltages[1].EmulValue((uint)_rand.Next(3600));
            }
            if (_emulCounter % 10 == 0)
            {
                MyNode.OdVoltages[2].EmulValue((uint)_rand.Next(3600));
            }
            if (_emulCounter % 21 == 0)
            {
                MyNode.OdVoltages[3].EmulValue((uint)_rand.Next(3600));
            }
            else if (_emulCounter % 30 == 0)
            {
                MyNode.OdVoltages[3].EmulValue((uint)0);
            }
            // Channel 5 goes from 800 to 2900 once more than 20 ticks have passed.
            if (_emulCounter > 20)
            {
                MyNode.OdVoltages[5].EmulValue(2900);
            }
            else
            {
                MyNode.OdVoltages[5].EmulValue(800);
            }
            uint gpiValue = 0;
            // Bit i of the GPI value is set when voltage channel i reads 0. If only channel 3 is
            // 0, the value is 8.
            for (var i = 0; i < 6; i++)
            {
                if (MyNode.OdVoltages[i].Value==0)
                {
                    gpiValue += (uint) (1 << i);
                }
            }
            MyNode.OdGpi.EmulValue(gpiValue);
            // The counter is a uint, so after wrapping the low-tick branch for channel 5 applies
            // again.
            _emulCounter++;
        }
    }

    public class EmulatedAdioSp015501 : EmulatedNode
    {
        public Devices.CanOpen.Landatra.Adio.NodeExtensionAdioSp015501 MyNode;

        public EmulatedAdioSp015501(CompasGlobals compasGlobals, uint id)
            : base(compasGlobals, id)
        {
            MyNode = new Devices.CanOpen.Landatra.Adio.NodeExtensionAdioSp015501(CanOpenMgr,DeviceInfoCanNode.IxdefenDefaultEmulated(this));
            MyCanOpenNode = MyNode;
            MyNode.TheObjDictStdLandatraEntry.EmulateInfo(Products.CompatibleProducts.AdioSp015501);
        }
    }
    public class EmulatedAdioSp015502 : EmulatedNode
    {
        public Devices.CanOpen.Landatra.Adio.NodeExtensionAdioSp015501 MyNode;

        public EmulatedAdioSp015502(CompasGlobals compasGlobals, uint id)
            : base(compasGlobals, id)
        {
            // This uses the same node class as Sp015501; only the product info that is emulated
            // differs.
            MyNode = new Devices.CanOpen.Landatra.Adio.NodeExtensionAdioSp015501(CanOpenMgr, DeviceInfoCanNode.IxdefenDefaultEmulated(this));
            MyCanOpenNode = MyNode;
            MyNode.TheObjDictStdLandatraEntry.EmulateInfo(Products.CompatibleProducts.AdioSp015502);
        }
    }
}
