/*
 * Emulates a Cordex converter on the CAN bus. It builds a NodeConverterCordex from randomly
 * generated device info flagged as emulated, and installs that node as MyCanOpenNode. The product
 * code, name, software version and serial number are then filled with fixed values. RefreshValues
 * supplies a fixed current and voltage plus a random status word.
 */
#region

using System;
using System.Collections.Generic;
using ZalmeMex.CanOpen;
using ZalmeMex.CanOpen.Nodes;
using static ZalmeMex.Models.LssDevs;
using ZalmeMex.Monitoring;
using ZalmeMex.Features.Emulation.Nodes;

#endregion

namespace ZalmeMex.Emulation.Nodes
{
  public class EmulatedConverterCordex : EmulatedNode
  {
    private readonly NodeConverterCordex _myNode;

    public EmulatedConverterCordex(CompasGlobals compasMonitoringGlobals, CANOpen localCANOpen,
      Dictionary<ListOfNodesKey, EmulatedNode> listOfNodes, uint nodeID)
      : base(compasMonitoringGlobals, localCANOpen, listOfNodes, nodeID)
    {
      var deviceInfoCanOpenNode =
        LssConverterCordex.GetRandomDeviceInfo(localCANOpen.CANDriverID, nodeID, 0x21);
      // The flag is set before the node is built from this info, so the node sees itself as
      // emulated from the start.
      deviceInfoCanOpenNode.Emulated = true;
      _myNode = new NodeConverterCordex(CompasMonitoringGlobals, localCANOpen, deviceInfoCanOpenNode);
      MyCanOpenNode = _myNode;
      _myNode.TheObjDictStdDeviceEntry.OdProductCode.EmulValue(deviceInfoCanOpenNode.LssInfo.ProductId);
      _myNode.DeviceName.EmulValue("CXDF 48-24");
      _myNode.SoftwareVersion.EmulValue("1.666");
      _myNode.TextSerialNumber.EmulValue("N123456/0939");
    }

    public void RefreshValues()
    {
      _myNode.OutputCurrent.EmulValue(10.1f);
      _myNode.OutputVoltage.EmulValue(27.0f);
      var r = new Random();
      // Random.Next excludes its upper bound, so the base value is 0–65534, which is then
      // multiplied by the node id. For example, node 3 gives at most 196602.
      _myNode.OdStatus.EmulValue(r.Next(ushort.MinValue, ushort.MaxValue) * (int) _myNode.MyNodeId);
    }
  }
}
