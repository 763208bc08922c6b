/*
 * Sets up an emulated shunt mux CANopen node. The constructor gets device info from
 * LssAdioShuntMuxType.GetRandomDeviceInfo for the driver and node ID, and marks it as emulated. It
 * wraps that info in a NodeExtensionShuntMux and hands the node to the base class. It then
 * preloads the node's object dictionary with the product code, a fixed name, a software version, a
 * serial text and a 16-input count.
 */
using ZalmeMex.CanOpen;
using ZalmeMex.CanOpen.Nodes;
using static ZalmeMex.Models.LssDevs;
using ZalmeMex.Monitoring;
using System;
using System.Collections.Generic;
using ZalmeMex.Features.Emulation.Nodes;

namespace ZalmeMex.Emulation.Nodes
{
  // Emulator for a shunt mux node
  public class EmulatedExtensionShuntMux: EmulatedNode
  {
    #region Privates

    /// <summary>
    /// Typed handle to the node, kept so the constructor can reach the shunt-mux-specific
    /// dictionary entries.
    /// </summary>
    private readonly NodeExtensionShuntMux _myNode;

    #endregion

    // Constructor
    public EmulatedExtensionShuntMux(
      CompasGlobals compasMonitoringGlobals, CANOpen localCANOpen,
      Dictionary<ListOfNodesKey, EmulatedNode> listOfNodes, UInt32 nodeID
      ): base(
        compasMonitoringGlobals, localCANOpen, listOfNodes, nodeID
      )
    {
      // Create the LSS info
      var deviceInfoCanOpenNode = LssAdioShuntMuxType.GetRandomDeviceInfo(localCANOpen.CANDriverID, nodeID, 6);
      deviceInfoCanOpenNode.Emulated = true;

      // Create the node
      _myNode = new NodeExtensionShuntMux(CompasMonitoringGlobals, localCANOpen, deviceInfoCanOpenNode);
      // Shares the same instance with the base class, so the values set below are seen through
      // MyCanOpenNode as well.
      MyCanOpenNode = _myNode;

      // Set product code
      _myNode.TheObjDictStdDeviceEntry.OdProductCode.EmulValue(deviceInfoCanOpenNode.LssInfo.ProductId);

      // Set manufacturer info
      _myNode.SegmentedOdEntries[NodeExtensionShuntMux.OdId.ManufacturerDeviceName].EmulValue("Shunt Mux");
      _myNode.SegmentedOdEntries[NodeExtensionShuntMux.OdId.ManufacturerSoftwareVersion].EmulValue("1.10");
      _myNode.SegmentedOdEntries[NodeExtensionShuntMux.OdId.TextSerialNumber].EmulValue("N654789/1012");

      // Set inputs count
      _myNode.UIntOdEntries[NodeExtensionShuntMux.OdId.NumberofInputs].EmulValue(16u);
    }

    #region NodeMethods

    public void RefreshValues()
    {
    }

    #endregion
  }
}
