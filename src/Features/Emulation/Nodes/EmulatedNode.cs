/*
 * Defines emulated CANopen devices: rectifiers and extension modules whose object dictionaries
 * hold preset values, so the stack can talk to them over simulated CAN traffic. The base
 * EmulatedNode works out the driver and node ids, picks the CANopen channel and registers itself
 * in channel 0's node list. Each subclass then creates MyNode, points MyCanOpenNode at it and
 * calls EmulateInfo with a product constant. SDO frames reach the node model through ProcessSdoMsg
 * and the request helpers, which turn index and subindex into the model's entry key. RefreshValues
 * and EmulateValues rewrite measured values on each call.
 */
using System.Collections.Generic;
using ZalmeMex.CanOpen;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Emulation;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Features.CanOpen;
using ZalmeMex.Models;
using ZalmeMex.Monitoring;
using CanOpenMgr = ZalmeMex.CanOpen.CANOpen;
using DeviceInfoCanNode = ZalmeMex.Inventory.DeviceInfoCanOpenNode;

namespace ZalmeMex.Features.Emulation.Nodes
{
    /// <summary>
    /// Registration happens in the base constructor, before the subclass body runs. So a node is
    /// already in the list while MyCanOpenNode is still null.
    /// </summary>
    public class EmulatedNode
    {
        /// <summary>
        /// Holds only the driver part of the id, cast to byte.
        /// </summary>
        public readonly uint CANDriverId;

        /// <summary>
        /// Starts true in both constructors. The rectifier refreshes and EmulationOfNodes check it
        /// before touching the node.
        /// </summary>
        public bool Enabled;
        //globals

        public readonly uint NodeId;

        //globals readonly

        public CanOpenNode MyCanOpenNode;
        /// <summary>
        /// Null for driver 10 in the first constructor, and whenever the second constructor is
        /// given null.
        /// </summary>
        protected readonly CanOpenMgr CanOpenMgr;

        protected readonly CompasGlobals CompasGlobals;
        //methods

        private Dictionary<ListOfNodesKey, EmulatedNode> EmulatedCanOpenNodes
        {
            // Always channel 0's list, whatever driver this node sits on.
            get { return CompasGlobals.CANChannels[0].EmulationOfNodes.ListOfNodes; }
        }

        /// <summary>
        /// The names the emulated nodes of the running CANopen stack (Emulation/Nodes) and EmulationOfNodes
        /// read: the globals, the node's bus, node and driver id.
        /// </summary>
        public CompasGlobals CompasMonitoringGlobals
        {
            get { return CompasGlobals; }
        }

        protected CanOpenMgr _CANOpen
        {
            get { return CanOpenMgr; }
        }

        /// <summary>
        /// nodeID, NodeID and CANDriverID are read-only aliases of the fields.
        /// </summary>
        public uint nodeID
        {
            get { return NodeId; }
        }

        public uint NodeID
        {
            get { return NodeId; }
        }

        public uint CANDriverID
        {
            get { return CANDriverId; }
        }

        //methods write

        protected EmulatedNode(CompasGlobals compasGlobals, uint newNodeId)
        {
            Enabled = true;
            CompasGlobals = compasGlobals;
            // The combined id splits as driver = id/1000 and node = id%1000, so 2005 gives driver
            // 2, node 5. Both parts are cast to byte, keeping only their low 8 bits.
            CanOpenMgr = compasGlobals.CANChannels[0].GetCANOpenChannelByID((int) (newNodeId/1000));
            NodeId = (byte) (newNodeId%1000);
            CANDriverId = (byte) (newNodeId/1000);
            // Driver 0 looks up channel 0 again. Driver 10 gets no CANopen manager, so it is not
            // added to the list below.
            if (CANDriverId == 0)
            {
                CanOpenMgr = CompasGlobals.CANChannels[0].GetCANOpenChannelByID(0);
            }
            else if (CANDriverId == 10)
            {
                //BCU
                CanOpenMgr = null;
            }
            // Dictionary.Add throws on a duplicate key. Constructing two nodes with the same
            // driver and node id therefore fails here, midway through construction.
            if (CanOpenMgr != null)
            {
                EmulatedCanOpenNodes.Add(new ListOfNodesKey(CANDriverId, NodeId), this);
            }
        }

        /// <summary>
        /// The node goes on the given bus and into the given list, under its node id. The manual
        /// pages' fake equipment (PellaNor.GetFakeEquipment) makes its node on no bus (driver 0).
        /// </summary>
        protected EmulatedNode(CompasGlobals compasMonitoringGlobals, CanOpenMgr localCANOpen, Dictionary<ListOfNodesKey, EmulatedNode> listOfNodes, uint id)
        {
            Enabled = true;
            CompasGlobals = compasMonitoringGlobals;
            CanOpenMgr = localCANOpen;
            NodeId = (byte) id;
            // The driver id comes from the given manager, or 0 when there is none. Unlike the
            // first constructor, the node is added even without a bus.
            CANDriverId = (byte) (localCANOpen != null ? localCANOpen.CANDriverID : 0);
            listOfNodes.Add(new ListOfNodesKey(CANDriverId, NodeId), this);
        }

        public void ProcessSdoMsg(CanOpenMsg coMsg)
        {
            // MyCanOpenNode is set only by the subclass constructor, after registration. Until
            // then SDO traffic is dropped here.
            if (MyCanOpenNode == null)
                return;
            // A request from the master is passed, with this node's driver id, to channel 0's
            // emulation decoder.
            if (coMsg.MsgType == CanOpenMsg.CanOpenMsgType.RxSdo)
            {
                CompasGlobals.CANChannels[0].EmulationOfNodes.Decode(coMsg.CanMsg, CANDriverId);
                return;
            }
            // A response is fed back into the node's CANopen manager as if it had been received.
            // Other message types fall through untouched.
            if (coMsg.MsgType == CanOpenMsg.CanOpenMsgType.TxSdo)
            { 
                MyCanOpenNode.CANOpen.AddSimulatedReceivedMsg(coMsg.CanMsg);
            }
        }

        public virtual void EmulateValues(){}

        private static int IndexSubIndex(int index, int subIndex)
        {
            // The key of the node's entries: 0x2002 sub 6 gives 0x200206.
            return (index << 8) + subIndex;
        }

        public bool RequestIsForSegmentedData(int index, int subIndex)
        {
            // Uses the same (index << 8) + subIndex key as the SDO helpers below.
            return MyCanOpenNode.IsSegementedEntry(IndexSubIndex(index, subIndex));
        }

        /// <summary>
        /// Read request of an entry (EmulationOfNodes.Decode): the node answers with its value.
        /// </summary>
        public void NewSdoDownloadRequest(int index, int subIndex)
        {
            MyCanOpenNode.EmulSdoDownloadResponse(IndexSubIndex(index, subIndex));
        }

        /// <summary>
        /// Write request of an entry: the node takes the value.
        /// </summary>
        public void NewSdoUploadRequest(int index, int subIndex, uint value)
        {
            MyCanOpenNode.EmulSdoUploadResponse(IndexSubIndex(index, subIndex), value);
        }

        /// <summary>
        /// Read request of a segmented entry: the node answers with its first segment.
        /// </summary>
        public void EmulInitiateSegmentedSdoDownloadRequest(CanMsg aCanMsg)
        {
            MyCanOpenNode.EmulSegmentedSdoDownloadResponse(aCanMsg);
        }

        /// <summary>
        /// Request of the next segment of the segmented entry being read.
        /// </summary>
        public void EmulSegmentedSdoDownloadRequest(CanMsg aCanMsg)
        {
            MyCanOpenNode.EmulNextSegmentedSdoDownloadResponse(aCanMsg);
        }
    }

    /// <summary>
    /// The rectifier subclasses start with Dcload 50 and OutputVoltage 54. Output power is 8.5
    /// times Dcload, and current is that power divided by the voltage.
    /// </summary>
    public class Emulated850W : EmulatedNode
    {
        public NodeRectifierCar MyNode;
        public int Dcload ;
        public int OutputVoltage;


        public Emulated850W(CompasGlobals compasGlobals, uint id)
            : base(compasGlobals, id)
        {
            Dcload = 50;
            OutputVoltage = 54;
            // Receives this, whose ids the base constructor has already set.
            MyNode = new NodeRectifierCar(CompasGlobals, CanOpenMgr, DeviceInfoCanNode.IxdefenDefaultEmulated(this));
            MyCanOpenNode = MyNode;
            MyNode.TheObjDictStdLandatraEntry.EmulateInfo(PellaNors.RectCAR0948TN);
            // Gives a current reading before the first RefreshValues call.
            MyNode.OdIout.Update(8);
        }

        public void RefreshValues()
        {
            if (!Enabled)
                return;
            MyNode.OdEnergy.Update(2500);
            MyNode.OdFanspeed.EmulValue(5400);
            // With defaults, Imax = 850/54 ≈ 15.74, Pout = 8.5 × 50 = 425 and Iout = 425/54 ≈
            // 7.87.
            MyNode.OdImax.Update(850f / OutputVoltage);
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
    /// <summary>
    /// Same as the 850 W variant except for the product constant and Imax.
    /// </summary>
    public class Emulated300W : EmulatedNode
    {
        public NodeRectifierCar MyNode;
        public int Dcload;
        public int OutputVoltage;


        public Emulated300W(CompasGlobals compasGlobals, uint id)
            : base(compasGlobals, id)
        {
            Dcload = 50;
            OutputVoltage = 54;
            MyNode = new NodeRectifierCar(CompasGlobals, CanOpenMgr, DeviceInfoCanNode.IxdefenDefaultEmulated(this));
            MyCanOpenNode = MyNode;
            MyNode.TheObjDictStdLandatraEntry.EmulateInfo(PellaNors.RectECOR0348);
            MyNode.OdIout.Update(8);
        }

        public void RefreshValues()
        {
            if (!Enabled)
                return;
            MyNode.OdEnergy.Update(2500);
            MyNode.OdFanspeed.EmulValue(5400);
            // Imax = 300/54 ≈ 5.56, while Pmax and Pout use the same figures as the 850 W variant.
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
        public NodeRectifierCar MyNode;
        public int Dcload;
        public int OutputVoltage;


        /// <summary>
        /// withLss selects LSS-style device info built from the driver and node ids. Without it,
        /// the node gets the same default emulated info as the other variants.
        /// </summary>
        public Emulated1000W(CompasGlobals compasGlobals, uint id, PellaNor pellaNor, bool withLss)
            : base(compasGlobals, id)
        {
            Dcload = 50;
            OutputVoltage = 54;
            if (withLss)
            {
                MyNode =
                    new NodeRectifierCar(CompasGlobals, CanOpenMgr,
                                                                 Models.LssDevs.LssLandatraRectifier.GetRandomDeviceInfo(
                                                                     CANDriverId, NodeId, 0x1548));
            }
            else
            {
                MyNode =
                    new NodeRectifierCar(CompasGlobals, CanOpenMgr,
                                                                 DeviceInfoCanNode.IxdefenDefaultEmulated(this));
            }
            MyCanOpenNode = MyNode;
            MyNode.TheObjDictStdLandatraEntry.EmulateInfo(pellaNor);
            // Only this product gets two extra entries: 0x1F51 sub 1 and a segmented 0x1F50 sub 2,
            // the CANopen program control and program data objects.
            if (pellaNor == PellaNors.RectECOR1048TN)
            {
                MyNode.OdJumpObject =
                    new OdEntUInt(MyNode, "JumpObject", 0x1F51, 1, 1, 0,
                                            SomeDelegates.OdUIntDelegateNothing);
                MyNode.OdNewFirmwareObject =
                    new OdEntSegmented(MyNode, 0x1F50, 2, 60000, 0, 300000);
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

            // Nodes with id 3 and up report DC/DC mode detected, without rescue mode. Their Vin of
            // 380 overwrites the 234 set just above, and the status word is rebuilt from MyState.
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
    /// <summary>
    /// Same as the others, with Pmax 2600 and a Tmax entry set to 71.
    /// </summary>
    public class Emulated2600W : EmulatedNode
    {
        public NodeRectifierCar MyNode;
        public int Dcload;
        public int OutputVoltage;


        public Emulated2600W(CompasGlobals compasGlobals, uint id)
            : base(compasGlobals, id)
        {
            Dcload = 50;
            OutputVoltage = 54;
            MyNode = new NodeRectifierCar(CompasGlobals, CanOpenMgr, DeviceInfoCanNode.IxdefenDefaultEmulated(this));
            MyCanOpenNode = MyNode;
            MyNode.TheObjDictStdLandatraEntry.EmulateInfo(PellaNors.RectCAR2648TN);
            MyNode.OdIout.Update(8);
        }

        /// <summary>
        /// Unlike the 850 W, 300 W and 1000 W variants, this one updates even when Enabled is
        /// false.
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
            MyNode.OdTmax.Update(71);
            MyNode.OdVout.Update(OutputVoltage);
            MyNode.OdVin.Update(234);
            MyNode.OdIout.Update(8.5f * Dcload / OutputVoltage);
        }
    }
    /// <summary>
    /// Uses OutputVoltage 300, so the default Iout is 425/300 ≈ 1.42.
    /// </summary>
    public class Emulated3000W300V : EmulatedNode
    {
        public NodeRectifierCar MyNode;
        public int Dcload;
        public int OutputVoltage;


        public Emulated3000W300V(CompasGlobals compasGlobals, uint id)
            : base(compasGlobals, id)
        {
            Dcload = 50;
            OutputVoltage = 300;
            MyNode = new NodeRectifierCar(CompasGlobals, CanOpenMgr, DeviceInfoCanNode.IxdefenDefaultEmulated(this));
            MyCanOpenNode = MyNode;
            MyNode.TheObjDictStdLandatraEntry.EmulateInfo(PellaNors.RectCAR30300TP);
            MyNode.OdIout.Update(8); //produces also an overcurrent error
        }

        public void RefreshValues()
        {
            MyNode.OdEnergy.Update(2500);
            MyNode.OdFanspeed.EmulValue(5400);
            // Imax here = 2600/300 ≈ 8.67, while Pmax is 3000.
            MyNode.OdImax.Update(2600f / OutputVoltage);
            MyNode.OdPmax.Update(3000);
            MyNode.OdPout.Update(8.5f * Dcload);
            MyNode.OdPrating.Update(100);
            MyNode.OdServiceTime.EmulValue(2578);
            MyNode.OdTamb.Update(55);
            MyNode.OdThermalAging.EmulValue(4567);
            // Tmax is written only if the node model has created that entry.
            if (MyNode.OdTmax != null)
            {
                MyNode.OdTmax.Update(71);
            }
            MyNode.OdVout.Update(OutputVoltage);
            MyNode.OdVin.Update(234);
            MyNode.OdIout.Update(8.5f * Dcload / OutputVoltage);

            // Nodes with id 13 and up report DC/DC, rescue and detected modes all set, and the
            // status word is rebuilt from them.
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
        public NodeRectifierCar MyNode;
        public int Dcload;
        public int OutputVoltage;

        public Emulated3000W110V(CompasGlobals compasGlobals, uint id)
            : base(compasGlobals, id)
        {
            // Dcload 200 gives Pout = 1700 and Iout = 1700/110 ≈ 15.45; Imax = 3000/110 ≈ 27.27.
            Dcload = 200;
            OutputVoltage = 110;
            MyNode = new NodeRectifierCar(CompasGlobals, CanOpenMgr, DeviceInfoCanNode.IxdefenDefaultEmulated(this));
            MyCanOpenNode = MyNode;
            MyNode.TheObjDictStdLandatraEntry.EmulateInfo(PellaNors.RectCAR30110TP);
            MyNode.OdIout.Update(8); //produces also an overcurrent error
            // Runs the refresh once at construction, so the Iout of 8 set just above is replaced
            // at once.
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

            // Nodes with id 7 and up get the same mode flags as the 300 V variant.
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
        public NodeExtensionAdio10Mcu MyNode;

        public EmulatedAdio10(CompasGlobals compasGlobals, uint id)
            : base(compasGlobals, id)
        {
            // Values are set only here; this class has no refresh, so they stay until something
            // else writes them.
            MyNode = new NodeExtensionAdio10Mcu(CompasGlobals, CanOpenMgr,
                                                                          DeviceInfoCanNode.IxdefenDefaultEmulated(this));
            MyCanOpenNode = MyNode;
            MyNode.TheObjDictStdLandatraEntry.EmulateInfo(PellaNors.Adio10);
            MyNode.OdVoltageX[0].Update(54);
            MyNode.OdVoltageX[1].Update(48);
            MyNode.OdVoltageX[2].Update(46);
            MyNode.OdVoltageX[3].Update(43);
            MyNode.OdTemp2.Update(-40);
            MyNode.OdShunt2.Update(-104);
        }
    }

    public class EmulatedAdio9 : EmulatedNode
    {
        public NodeExtensionAdio9LordaDor MyNode;

        public EmulatedAdio9(CompasGlobals compasGlobals, uint id)
            : base(compasGlobals, id)
        {
            MyNode = new NodeExtensionAdio9LordaDor(CompasGlobals, CanOpenMgr,
                                                                              DeviceInfoCanNode.IxdefenDefaultEmulated(
                                                                                  this));
            MyCanOpenNode = MyNode;
            MyNode.TheObjDictStdLandatraEntry.EmulateInfo(PellaNors.Adio9Lordador);
        }
    }

    public class EmulatedAdio8 : EmulatedNode
    {
        public NodeExtensionAdio8 MyNode;

        public EmulatedAdio8(CompasGlobals compasGlobals, uint id)
            : base(compasGlobals, id)
        {
            MyNode = new NodeExtensionAdio8(CompasGlobals, CanOpenMgr, DeviceInfoCanNode.IxdefenDefaultEmulated(this));
            MyCanOpenNode = MyNode;
            MyNode.TheObjDictStdLandatraEntry.EmulateInfo(PellaNors.Adio8);
        }
    }

    public class EmulatedAdio7 : EmulatedNode
    {
        public NodeExtensionAdio7 MyNode;

        public EmulatedAdio7(CompasGlobals compasGlobals, uint id)
            : base(compasGlobals, id)
        {
            MyNode = new NodeExtensionAdio7(CompasGlobals, CanOpenMgr,
                                                                      DeviceInfoCanNode.IxdefenDefaultEmulated(this));
            MyCanOpenNode = MyNode;
            MyNode.TheObjDictStdLandatraEntry.EmulateInfo(PellaNors.Adio7);
        }
    }

    public class EmulatedAdioDin17 : EmulatedNode
    {
        public NodeExtensionAdio7 MyNode;

        public EmulatedAdioDin17(CompasGlobals compasGlobals, uint id)
            : base(compasGlobals, id)
        {
            // Reuses the Adio7 node model and differs from EmulatedAdio7 only in the product
            // constant.
            MyNode = new NodeExtensionAdio7(CompasGlobals, CanOpenMgr,
                                                                      DeviceInfoCanNode.IxdefenDefaultEmulated(this));
            MyCanOpenNode = MyNode;
            MyNode.TheObjDictStdLandatraEntry.EmulateInfo(PellaNors.AdioDin17);
        }
    }

    public class EmulatedAdio13 : EmulatedNode
    {
        public NodeExtensionAdio13 MyNode;

        public EmulatedAdio13(CompasGlobals compasGlobals, uint id)
            : base(compasGlobals, id)
        {
            MyNode = new NodeExtensionAdio13(CompasGlobals, CanOpenMgr,
                                                                       DeviceInfoCanNode.IxdefenDefaultEmulated(this));
            MyCanOpenNode = MyNode;
            MyNode.TheObjDictStdLandatraEntry.EmulateInfo(PellaNors.Adio13);
        }
    }
    public class EmulatedAdio12 : EmulatedNode
    {
        public NodeExtensionAdio12 MyNode;

        public EmulatedAdio12(CompasGlobals compasGlobals, uint id)
            : base(compasGlobals, id)
        {
            MyNode = new NodeExtensionAdio12(CompasGlobals, CanOpenMgr, DeviceInfoCanNode.IxdefenDefaultEmulated(this));
            MyCanOpenNode = MyNode;
            MyNode.TheObjDictStdLandatraEntry.EmulateInfo(PellaNors.Adio12);
        }
    }

    /// <summary>
    /// EmulateValues changes voltages on a schedule driven by a call counter and derives the GPI
    /// bits from which channels read 0.
    /// </summary>
    public class EmulatedAdioSp0151 : EmulatedNode
    {
        public NodeExtensionAdioSp0151 MyNode;

        private readonly global::System.Random _rand;

        /// <summary>
        /// Counts EmulateValues calls; it starts at 0 and increases by one at the end of each call.
        /// </summary>
        private uint _emulCounter ;
        public EmulatedAdioSp0151(CompasGlobals compasGlobals, uint id)
            : base(compasGlobals, id)
        {
            _rand = new global::System.Random();
            _emulCounter = 0;
            MyNode = new NodeExtensionAdioSp0151(CompasGlobals, CanOpenMgr, DeviceInfoCanNode.IxdefenDefaultEmulated(this));
            MyCanOpenNode = MyNode;
            MyNode.TheObjDictStdLandatraEntry.EmulateInfo(PellaNors.AdioSp0151);
            // All eight GPI bits start set, before the first EmulateValues call recomputes them.
            MyNode.OdGpi.EmulValue((uint)0xFF);
        }

        public override void EmulateValues()
        {
            // Any number modulo 1 is 0, so channel 0 gets a new random value on every call.
            // Channel 1 changes every 5th call and channel 2 every 10th.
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
            // Channel 3 is randomised on multiples of 21 and set to 0 on multiples of 30 that are
            // not multiples of 21. Example: counter 30 or 60 gives 0, while 210 gives a random
            // value. Next(3600) returns 0 to 3599, so a random channel can also read 0.
            if (_emulCounter % 21 == 0)
            {
                MyNode.OdVoltages[3].EmulValue((uint)_rand.Next(3600));
            }
            else if (_emulCounter % 30 == 0)
            {
                MyNode.OdVoltages[3].EmulValue((uint)0);
            }
            // Channel 5 reads 800 for the first 21 calls (counter 0 to 20) and 2900 from then on.
            // Channel 4 is never written here.
            if (_emulCounter > 20)
            {
                MyNode.OdVoltages[5].EmulValue(2900);
            }
            else
            {
                MyNode.OdVoltages[5].EmulValue(800);
            }
            // Bit i is set for each of channels 0 to 5 that reads 0. Example: only channel 3 at 0
            // gives GPI 8.
            uint gpiValue = 0;
            for (var i = 0; i < 6; i++)
            {
                if (MyNode.OdVoltages[i].Value==0)
                {
                    gpiValue += (uint) (1 << i);
                }
            }
            MyNode.OdGpi.EmulValue(gpiValue);
            _emulCounter++;
        }
    }

    public class EmulatedAdioSp015501 : EmulatedNode
    {
        public NodeExtensionAdioSp015501 MyNode;

        public EmulatedAdioSp015501(CompasGlobals compasGlobals, uint id)
            : base(compasGlobals, id)
        {
            MyNode = new NodeExtensionAdioSp015501(CompasGlobals, CanOpenMgr,DeviceInfoCanNode.IxdefenDefaultEmulated(this));
            MyCanOpenNode = MyNode;
            MyNode.TheObjDictStdLandatraEntry.EmulateInfo(PellaNors.AdioSp015501);
        }
    }
    public class EmulatedAdioSp015502 : EmulatedNode
    {
        public NodeExtensionAdioSp015501 MyNode;

        public EmulatedAdioSp015502(CompasGlobals compasGlobals, uint id)
            : base(compasGlobals, id)
        {
            // Reuses the Sp015501 node model and differs from EmulatedAdioSp015501 only in the
            // product constant.
            MyNode = new NodeExtensionAdioSp015501(CompasGlobals, CanOpenMgr, DeviceInfoCanNode.IxdefenDefaultEmulated(this));
            MyCanOpenNode = MyNode;
            MyNode.TheObjDictStdLandatraEntry.EmulateInfo(PellaNors.AdioSp015502);
        }
    }
}
