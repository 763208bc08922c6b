/*
 * Tracks power-conversion nodes on a CAN bus and polls them. DecodeCanExtMsg takes each extended
 * frame, reverses its payload bytes and, by protocol type 0x102 or 0x107, routes it to a
 * per-source-address DpcRect in rectifier or MPPT mode. On first sight of a node it creates that
 * DpcRect and binds it to an inventory Rectifier equipment. RefreshSlow, called periodically,
 * sends a fixed request while a dictionary is empty, otherwise one queued data request per call,
 * and refills the queue from the first node's refresh schedule. Both schedules share the single
 * deadline _globalNextTick, and the remaining methods build one-shot command frames and text
 * dumps.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Text;

using ZalmeMex.Collections;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Equipments;
using ZalmeMex.Entry;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Features.Time;
using ZalmeMex.Monitoring;
using static ZalmeMex.Elements.SomeEnum;

#endregion


namespace ZalmeMex.Devices.Can.Dpc
{

  /// <summary>
  /// Description of DpcSystem.
  /// </summary>
  public class DpcSystem:  IDevice
  {
    #region protected field

    /// <summary>
    /// Rectifier nodes keyed by the raw CAN source address (below 0xF0); the matching equipment
    /// index is that address plus one.
    /// </summary>
    internal readonly Dictionary<byte, DpcRect> DicoDpcRect;
    /// <summary>
    /// MPPT nodes, also keyed by source address, stored as DpcRect in Mpp mode; their equipment
    /// index is the address plus 101, so they do not collide with rectifier indices.
    /// </summary>
    internal readonly Dictionary<byte, DpcRect> DicoDpcMppt;
    private readonly CompasGlobals _compasMonitoringGlobals;

    #endregion


    #region public fields

    /// <summary>
    /// Set on every extended frame decoded, whatever its protocol type or source address.
    /// </summary>
    public bool Discovered;

    #endregion


    #region private fields

    /// <summary>
    /// Tick before which neither queue is refilled; shared by the rectifier and MPPT refills, so
    /// one refill pushing it forward also delays the other.
    /// </summary>
    private Int32 _globalNextTick;
    /// <summary>
    /// FIFO of rectifier data requests still to send; RefreshSlow drains one entry per call and
    /// refills it only when empty.
    /// </summary>
    private readonly List<DpcOpDataType> EntriesToUpdateRect;
    private readonly List<DpcOpDataType> EntriesToUpdateMppt;

    #endregion

    public ProxyDcSystemRectDpc ProxyDcSystemRectDpc;

    public DpcSystem(CompasGlobals compasMonitoringGlobals)
    {
      DicoDpcRect = new Dictionary<byte, DpcRect>();
      DicoDpcMppt = new Dictionary<byte, DpcRect>();
      // Starting at the current tick lets the first refill run at once, because the "still in the
      // future" test needs a strictly positive difference.
      _globalNextTick = TimeMgr.CachedTickCount;
      EntriesToUpdateRect = new List<DpcOpDataType>();
      EntriesToUpdateMppt = new List<DpcOpDataType>();
      _compasMonitoringGlobals = compasMonitoringGlobals;
    }



    public void DecodeCanExtMsg(CanMsg msg)
    {
      if (_compasMonitoringGlobals.CanMgr.LogCanRawAll.IsFullDebug == true)
      {
        _compasMonitoringGlobals.CanMgr.Logger.DebugCan(msg, "EXT");
      }

      Discovered = true;

      // The payload is copied in reverse, so data[0] is msg.Data[7]; with Length 4 the copy holds
      // Data[7], Data[6], Data[5], Data[4].
      var id = new DpcId(msg.Id);
      byte length = msg.Length;
      var data = new byte[length];
      for (int i = 0; i < length; i++)
      {
        data[i] = msg.Data[7 - i];
      }

      switch (id.Prtcltyp)
      {
        case 0x102:
          {
            // Addresses 0xF0 and above are ignored, so frames sent from that range never create or
            // update a node.
            if ((byte)id.SrcAddr < 0xF0)
            {
              if (DicoDpcRect.ContainsKey((byte)id.SrcAddr) == false)
              {
                var dpcPairRectifier = new DpcRect(DpcRect.ModeDpc.Rectifier);
                DicoDpcRect.Add((byte)id.SrcAddr, dpcPairRectifier);
                // Equipment index is SrcAddr + 1, e.g. source address 2 becomes rectifier 3, which
                // Locate and SetOnOff turn back into 2.
                var dpcEquipmentRectifier = Rectifier.CreateOrGetFromDeviceInventory(_compasMonitoringGlobals,
                  this.EquipmentSimpleLink, (uint)(id.SrcAddr + 1), 0);
                ProxyRectifierDpc.BindWithRectifer(dpcEquipmentRectifier, dpcPairRectifier);
              }

              DicoDpcRect[(byte)id.SrcAddr].DecodeData(id, data);
            }

            break;
          }
        case 0x107:
          {
            if ((byte)id.SrcAddr < 0xF0)
            {
              if (DicoDpcMppt.ContainsKey((byte)id.SrcAddr) == false)
              {
                var dpcMppt = new DpcRect(DpcRect.ModeDpc.Mppt);
                DicoDpcMppt.Add((byte)id.SrcAddr, dpcMppt);
                var dpcEquipmentMppt = Rectifier.CreateOrGetFromDeviceInventory(_compasMonitoringGlobals, this.EquipmentSimpleLink, (uint)(101 + id.SrcAddr), 0);
                ProxyRectifierDpc.BindWithRectifer(dpcEquipmentMppt, dpcMppt);
              }

              DicoDpcMppt[(byte)id.SrcAddr].DecodeData(id, data);
            }

            break;
          }
      }
    }

    #region IDevice Members

    /// <summary>
    /// Const/Features of this device: id/SN, HW version, SW version
    /// </summary>
    public DeviceInfo Info { get; set; }

    /// <summary>
    /// Dynamic collection of data and states, usually used over UI
    /// </summary>
    public CollectionIEntry<IEntryK> Entries { get; set; }

    /// <summary>
    /// Collections declare to be a IL3Part
    /// </summary>
    public List<LinkableElements> CollectionOfLinkable { get; set; }

    /// <summary>
    /// Recompute idle "low speed" entries
    /// </summary>
    public void RefreshSlow()
    {
      // While no rectifier is known, data type 3 is requested every call on the Mrp id; once one
      // node answers, scheduled polling takes over.
      if (DicoDpcRect.Count == 0)
      {
        SendRequest(3, ProtocolType.Mrp);
      }
      else
        if ((DicoDpcRect.Count > 0) && (EntriesToUpdateRect.Count > 0))
        {
          // The loop runs at most once, so each RefreshSlow call sends a single rectifier request
          // and spreads the queue over successive calls.
          for (int i = 1; (i > 0) && (EntriesToUpdateRect.Count > 0); i--)
          {
            DpcOpDataType op = EntriesToUpdateRect[0];
            EntriesToUpdateRect.RemoveAt(0);
            int j = op.DataTyp;
            SendRequest(j, ProtocolType.Mrp);
          }
        }

      // The refill is tried every call but returns early until _globalNextTick has passed.
      if (EntriesToUpdateRect.Count == 0)
      {
        UpdateEntriesToUpdateRect();
      }

      if (DicoDpcMppt.Count == 0)
      {
        SendRequest(8, ProtocolType.Mnp);
      }
      else
        if ((DicoDpcMppt.Count > 0) && (EntriesToUpdateMppt.Count > 0))
        {
          for (int i = 1; (i > 0) && (EntriesToUpdateMppt.Count > 0); i--)
          {
            DpcOpDataType op = EntriesToUpdateMppt[0];
            EntriesToUpdateMppt.RemoveAt(0);
            int j = op.DataTyp;
            SendRequest(j, ProtocolType.Mnp);
          }
        }

      if (EntriesToUpdateMppt.Count == 0)
      {
        UpdateEntriesToUpdateMppt();
      }

      // At most one flagged node per dictionary is removed per call; breaking right after Remove
      // stops the enumeration before the changed collection is read again, and any exception here
      // is discarded.
      try
      {
        foreach (byte b in DicoDpcRect.Keys)
        {
          if (DicoDpcRect[b].MustBeRemoved)
          {
            DicoDpcRect.Remove(b);
            break;
          }
        }
        foreach (byte b in DicoDpcMppt.Keys)
        {
          if (DicoDpcMppt[b].MustBeRemoved)
          {
            DicoDpcMppt.Remove(b);
            break;
          }
        }
      }
      catch (Exception)
      {
      }
    }



    /// <summary>
    /// Rebuilds the rectifier queue from the first node's object dictionary only; requests go out
    /// on a shared id, so that node's schedule drives polling for all rectifiers.
    /// </summary>
    private void UpdateEntriesToUpdateRect()
    {
      if ((EntriesToUpdateRect.Count > 0) || (DicoDpcRect.Count == 0))
        return;
      var thisTick = TimeMgr.CachedTickCount;
      // Tick tests use differences rather than direct comparisons so ordering stays correct when
      // the tick counter wraps.
      if ((_globalNextTick - thisTick) > 0)
        return;
      // Next refill is at most 1000 ms away; the loop below pulls it earlier to the soonest
      // pending entry.
      _globalNextTick = TimeMgr.CachedTickCount + 1000;//we need Refresh
      var dicoRect = DicoDpcRect.Keys.GetEnumerator();
      dicoRect.MoveNext();
      byte dpc_Rectifiers_1thKey = dicoRect.Current;
      dicoRect.Dispose();
      foreach (DpcOpDataType op in DicoDpcRect[dpc_Rectifiers_1thKey].DicoOd.Values)
      {
        int nextTick = op.NextTick;
        // Entries with RefreshTimeMs of 0 are never queued. Example: now 5000, deadline 6000; an
        // entry due at 4900 is queued and its wait reset, one due at 5400 moves the deadline to
        // 5400.
        if (op.RefreshTimeMs != 0)
        {
          if ((nextTick - thisTick) < 0)
          {
            EntriesToUpdateRect.Add(op);
            op.ResetWaitTick();
          }
          else
            if ((nextTick - _globalNextTick) < 0)
            {
              _globalNextTick = nextTick;
            }
        }
      }
    }

    /// <summary>
    /// Same scheduling as the rectifier refill, applied to the first MPPT node's entries and the
    /// same _globalNextTick.
    /// </summary>
    private void UpdateEntriesToUpdateMppt()
    {
      if ((EntriesToUpdateMppt.Count > 0) || (DicoDpcMppt.Count == 0))
        return;
      var thisTick = TimeMgr.CachedTickCount;
      if ((_globalNextTick - thisTick) > 0)
        return;
      _globalNextTick = TimeMgr.CachedTickCount + 1000;//we need Refresh
      var dicoMppt = DicoDpcMppt.Keys.GetEnumerator();
      dicoMppt.MoveNext();
      byte firstDpcMpptId = dicoMppt.Current;
      dicoMppt.Dispose();
      foreach (DpcOpDataType op in DicoDpcMppt[firstDpcMpptId].DicoOd.Values)
      {
        int nextTick = op.NextTick;
        if (op.RefreshTimeMs != 0)
        {
          if ((nextTick - thisTick) < 0)
          {
            EntriesToUpdateMppt.Add(op);
            op.ResetWaitTick();
          }
          else
            if ((nextTick - _globalNextTick) < 0)
            {
              _globalNextTick = nextTick;
            }
        }
      }
    }

    /// <summary>
    /// Writes the float into Data[4..7] in reverse of BitConverter's byte order; on little-endian
    /// hosts 53.5f (0x42560000) goes out as 42 56 00 00.
    /// </summary>
    public void SetVoltageMppt(float volt)
    {
      var bufferVolt = BitConverter.GetBytes(volt);

      var canMsg = CanMsg.CreateFactory();
      canMsg.MsgType = (byte)CanMsgExtended.Extended;
      canMsg.Id = (uint)ProtocolType.Mnp;
      canMsg.Length = 8;
      canMsg.Data = new byte[] { 0xF0, 0x20, 0x00, 0x58, 0x00, 0x00, 0x00, 0x00 };
      canMsg.Data[4] = bufferVolt[3];
      canMsg.Data[5] = bufferVolt[2];
      canMsg.Data[6] = bufferVolt[1];
      canMsg.Data[7] = bufferVolt[0];
      if (_compasMonitoringGlobals.CanMgr.LogCanRawAll.IsFullDebug == true)
      {
        _compasMonitoringGlobals.CanMgr.Logger.DebugCan(canMsg, "WRITE-EXTENDED");
      }
      _compasMonitoringGlobals.CanMgr.PhysicalCANChannel0.AddToSendMessageQueue(canMsg, true);
    }

    /// <summary>
    /// Same frame as SetVoltageMppt but sent on the Mrp id instead of Mnp.
    /// </summary>
    public void SetVoltage(float volt)
    {
      var bufferVolt = BitConverter.GetBytes(volt);

      var canMsg = CanMsg.CreateFactory();
      canMsg.MsgType = (byte)CanMsgExtended.Extended;
      canMsg.Id = (uint)ProtocolType.Mrp;
      canMsg.Length = 8;
      canMsg.Data = new byte[] { 0xF0, 0x20, 0x00, 0x58, 0x00, 0x00, 0x00, 0x00 };
      canMsg.Data[4] = bufferVolt[3];
      canMsg.Data[5] = bufferVolt[2];
      canMsg.Data[6] = bufferVolt[1];
      canMsg.Data[7] = bufferVolt[0];
      if (_compasMonitoringGlobals.CanMgr.LogCanRawAll.IsFullDebug == true)
      {
        _compasMonitoringGlobals.CanMgr.Logger.DebugCan(canMsg, "WRITE-EXTENDED");
      }

      _compasMonitoringGlobals.CanMgr.PhysicalCANChannel0.AddToSendMessageQueue(canMsg, true);
    }

    /// <summary>
    /// Fixed frame on the Mrp id, with no node index in it.
    /// </summary>
    public void ClearLocate()
    {
      var canMsg = CanMsg.CreateFactory();
      canMsg.MsgType = (byte)CanMsgExtended.Extended;
      canMsg.Id = (uint)ProtocolType.Mrp;
      canMsg.Length = 8;
      canMsg.Data = new byte[] { 0xF0, 0x04, 0x00, 0x00, 0x40, 0x00, 0x00, 0x00 };
      if (_compasMonitoringGlobals.CanMgr.LogCanRawAll.IsFullDebug == true)
      {
        _compasMonitoringGlobals.CanMgr.Logger.DebugCan(canMsg, "WRITE-EXTENDED");
      }
      _compasMonitoringGlobals.CanMgr.PhysicalCANChannel0.AddToSendMessageQueue(canMsg, true);
    }

    public void Locate(uint id)
    {
      // Callers pass the 1-based equipment index; decrementing gives the source address, which is
      // placed in bits 8 to 15: index 3 yields id 0x102802F0.
      --id;

      var canMsg = CanMsg.CreateFactory();
      canMsg.MsgType = (byte)CanMsgExtended.Extended;
      canMsg.Id = 0x102800F0u + (id << 8);
      canMsg.Length = 8;
      canMsg.Data = new byte[] { 0xF0, 0x04, 0x40, 0x40, 0x40, 0x00, 0x00, 0x00 };
      if (_compasMonitoringGlobals.CanMgr.LogCanRawAll.IsFullDebug == true)
      {
        _compasMonitoringGlobals.CanMgr.Logger.DebugCan(canMsg, "WRITE-EXTENDED");
      }
      _compasMonitoringGlobals.CanMgr.PhysicalCANChannel0.AddToSendMessageQueue(canMsg, true);
    }

    public void SetOnOff(uint id, bool setOff)
    {

      // Setting off puts 0x80 in both Data[2] and Data[3]; setting on leaves them 0x00. The node
      // index is handled as in Locate.
      byte off = 0x00;
      if (setOff)
      {
        off = 0x80;
      }

      --id;

      var canMsg = CanMsg.CreateFactory();
      canMsg.MsgType = (byte)CanMsgExtended.Extended;
      canMsg.Id = 0x102800F0u + (id << 8);
      canMsg.Length = 8;
      canMsg.Data = new byte[] { 0xF0, 0x01, 0x00, 0x00, 0x80, 0x00, 0x00, 0x00 };
      canMsg.Data[2] = off;
      canMsg.Data[3] = off;
      if (_compasMonitoringGlobals.CanMgr.LogCanRawAll.IsFullDebug == true)
      {
        _compasMonitoringGlobals.CanMgr.Logger.DebugCan(canMsg, "WRITE-EXTENDED");
      }
      _compasMonitoringGlobals.CanMgr.PhysicalCANChannel0.AddToSendMessageQueue(canMsg, true);
    }


    public Equipment EquipmentSimpleLink { get; set; }

    /// <summary>
    /// These members are constant: the device always reports available and Ok, and EqualTo never
    /// matches another device.
    /// </summary>
    public bool IsAvailable { get { return true; } }

    public DevStatus DevStatus { get { return DevStatus.Ok; } }

    public bool EqualTo(IDevice idev)
    {
      return false;
    }

    /// <summary>
    /// Reads Info.Index, so Info must be assigned before sorting.
    /// </summary>
    public uint IdForSorting { get { return this.Info.Index; } }


    #endregion

    /// <summary>
    /// Full CAN ids used for requests and group commands, Mrp for rectifiers and Mnp for MPPT.
    /// </summary>
    private enum ProtocolType
    {
      Mrp = 0x1020FFF0,
      Mnp = 0x1070FFF0,
    }


    /// <summary>
    /// Builds an eight-byte request: Data[0] is 0xF0, Data[1] a group byte chosen from the data
    /// type's range, Data[2..3] the data type big-endian. Data type 3 gives F0 11 00 03 00 00 00
    /// 00.
    /// </summary>
    private void SendRequest(int dataType, ProtocolType pt)
    {
      var canMsg = CanMsg.CreateFactory();
      canMsg.MsgType = (byte)CanMsgExtended.Extended;
      canMsg.Id = (uint)pt;
      canMsg.Length = 8;
      canMsg.Data = new Byte[8];
      canMsg.Data[0] = 0xF0;
      byte type = 0;
      // Ranges are inclusive upper bounds checked in order, so 0x19 falls in the 0x13 group; types
      // above 0xC0 leave the group byte at 0.
      if (dataType <= 0xc)
      {
        type = 0x11;
      }
      else if (dataType <= 0x18)
      {
        type = 0x12;
      }
      else if (dataType <= 0x24)
      {
        type = 0x13;
      }
      else if (dataType <= 0x30)
      {
        type = 0x14;
      }
      else if (dataType <= 0x40)
      {
        type = 0x15;
      }
      else if (dataType <= 0x50)
      {
        type = 0x16;
      }
      else if (dataType <= 0x80)
      {
        type = 0x20;
      }
      else if (dataType <= 0x88)
      {
        type = 0x30;
      }
      else if (dataType <= 0xc0)
      {
        type = 0x40;
      }
      canMsg.Data[1] = type;
      canMsg.Data[2] = (byte)((dataType >> 8) & 0xff);
      canMsg.Data[3] = (byte)(dataType & 0xff);
      canMsg.Data[4] = 0x00;
      canMsg.Data[5] = 0x00;
      canMsg.Data[6] = 0x00;
      canMsg.Data[7] = 0x00;
      if (_compasMonitoringGlobals.CanMgr.LogCanRawAll.IsFullDebug == true)
      {
        _compasMonitoringGlobals.CanMgr.Logger.DebugCan(canMsg, "WRITE-EXTENDED");
      }
      _compasMonitoringGlobals.CanMgr.PhysicalCANChannel0.AddToSendMessageQueue(canMsg, true);
    }

    /// <summary>
    /// Looks only in the rectifier dictionary, by source address (not the equipment index); the
    /// uint is truncated to its low byte, so 0x105 reads node 5.
    /// </summary>
    public void AppendOdInfo(uint id, StringBuilder str)
    {
      if (DicoDpcRect.ContainsKey((byte)id))
      {
        DicoDpcRect[(byte)id].AppendAllInfo(str);
      }
      else
      {
        str.Append("error, node does not exists");
      }
    }

    /// <summary>
    /// Lists every rectifier node, then every MPPT node, each under a "Node n" header with CRLF
    /// separators.
    /// </summary>
    public void AppendOdsInfo(StringBuilder str)
    {
      str.Append("Rectifiers:\r\n");
      foreach (byte b in DicoDpcRect.Keys)
      {
        str.Append("Node " + b + "\r\n");
        DicoDpcRect[b].AppendAllInfo(str);
        str.Append("\r\n\r\n");
      }
      str.Append("\r\nMPPT:\r\n");
      foreach (byte b in DicoDpcMppt.Keys)
      {
        str.Append("Node " + b + "\r\n");
        DicoDpcMppt[b].AppendAllInfo(str);
        str.Append("\r\n\r\n");
      }
    }
  }

}
