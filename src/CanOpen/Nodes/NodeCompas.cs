/*
 * Answers CANopen SDO upload and download requests aimed at the Compas by looking up the requested
 * index/subindex among the variable descriptors of DC system 1 of energy system 1. An upload calls
 * the matching descriptor's getter and sends the value back with that descriptor's Length. A
 * download calls its writer, then acknowledges the request. If DC system 1 is missing or no
 * descriptor matches, no response is sent.
 */
#region

using ZalmeMex.Can;
using ZalmeMex.Monitoring;

#endregion

namespace ZalmeMex.CanOpen.Nodes
{
  /// <summary>
  ///   Node that is dedicated at monitoring a Compas (in charge of the site coordination)
  /// </summary>
  public class NodeCompas
  {
    private CANOpen _CANOpen;
    private readonly CompasGlobals _compasMonitoringGlobals;

    // Summary:
    //     Basic constructor
    public NodeCompas(CompasGlobals compasMonitoringGlobals, CANOpen newCANOpen)
    {
      _compasMonitoringGlobals = compasMonitoringGlobals;

      _CANOpen = newCANOpen;
    }

    /// <summary>
    /// Only a descriptor that both matches the key and has a getter answers. The loop returns at
    /// the first such match, so duplicate keys later in the list are never reached.
    /// </summary>
    public void ReplySdoUploadRequest(uint anIndexSubIndex)
    {
      if (_compasMonitoringGlobals.Site.EnergySystem1.DicoDCSystems.ContainsKey(1))
      {
        var dcSys = _compasMonitoringGlobals.Site.EnergySystem1.DicoDCSystems[1];
        if (dcSys != null)
          for (var i = 0; i < dcSys.ListVodDCSystem.Count; i++)
            if (dcSys.ListVodDCSystem[i].IndexSubIndex == anIndexSubIndex &&
                dcSys.ListVodDCSystem[i].MyGetValue != null)
            {
              var returnValue = dcSys.ListVodDCSystem[i].MyGetValue();
              // The key packs the index above the low byte, so 0x200301 is split into index 0x2003
              // and subindex 0x01.
              _CANOpen.SdoUploadResponse(0x7F, (ushort) (anIndexSubIndex >> 8), (byte) anIndexSubIndex,
                dcSys.ListVodDCSystem[i].Length, returnValue);
              return;
            }
      }
    }

    public void ReplySdoDownloadRequest(uint anIndexSubIndex, uint data)
    {
      if (_compasMonitoringGlobals.Site.EnergySystem1.DicoDCSystems.ContainsKey(1))
      {
        var dcSys = _compasMonitoringGlobals.Site.EnergySystem1.DicoDCSystems[1];
        for (var i = 0; i < dcSys.ListVodDCSystem.Count; i++)
          if (dcSys.ListVodDCSystem[i].IndexSubIndex == anIndexSubIndex &&
              dcSys.ListVodDCSystem[i].MyWriteValue != null)
          {
            // The write is applied before the acknowledgement is sent, so the reply follows the
            // new value.
            dcSys.ListVodDCSystem[i].MyWriteValue(data);
            _CANOpen.SdoDownloadResponse(0x7F, (ushort) (anIndexSubIndex >> 8), (byte) anIndexSubIndex);
            return;
          }
      }
    }
  }
}
