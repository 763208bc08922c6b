/*
 * Holds one entry of a remote node's CANopen object dictionary that is read and written with
 * segmented SDO transfers. Each entry registers itself in its node's EntriesSegmented under
 * index*256+subindex. The node has a single BusyOdEntSegmented slot, so only one transfer runs at
 * a time. AskRefresh claims the slot and sends the upload request, NewRefreshLength starts
 * receiving the announced number of bytes, and NewSegmentReceived stores up to seven bytes per
 * frame until the value is complete and the slot is freed. Writes go through Write, then
 * TransmitNextSegment once per segment, and TerminateSegmentTransmission frees the slot; virtual
 * hooks let subclasses parse or redistribute the bytes.
 */
#region

using System;
using System.Text;
using ZalmeMex.Can;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Entry;
using CanMsg = ZalmeMex.Features.CanBus.CanMsg;

#endregion

namespace ZalmeMex.CanOpen
{
  // Summary:
  //     Object Dictionary Segmented Transfer Entry
  public class OdEntSegmented : IEntry
  {
    /// <summary>
    /// COEntBytes holds the last completed value. COEntBytesTemp is the buffer being filled by the
    /// upload in progress.
    /// </summary>
    public byte[] COEntBytes;
    public byte[] COEntBytesTemp;
    public uint MaxLength;
    public uint Length;
    /// <summary>
    /// Count of bytes received in the current upload. The receive loop keeps it at or below Length.
    /// </summary>
    public uint CounterByte;
    /// <summary>
    /// Segment toggle bit. It is reset to false at the start of each transfer and flipped after
    /// each segment.
    /// </summary>
    public bool Toggle;
    /// <summary>
    /// Packed key, e.g. index 0x1008 with subindex 0x00 gives 0x100800.
    /// </summary>
    protected int IndexSubIndex;
    public int RefreshTimems;

    public int TimeoutMillisecond;
    public bool LastRequestTimedOut;
    public int TimeMsSinceLastRequest => Environment.TickCount - LastRequestTime;

    public bool Valid;
    public uint SdoAbortErrorCode;
    public int NextTick;
    public CanOpenNode TheCanOpenNode;
    public string newStringToDownload;
    public byte[] newByteArrayToDownload;
    /// <summary>
    /// Offset of the next unsent byte in newByteArrayToDownload. Zero means the first segment has
    /// not been sent yet.
    /// </summary>
    private uint indexOfByteToSend;
    public bool isSegmentedStringParsed;
    public bool isDownloadNecessary;

    /// <summary>
    /// Set to true only by the constructor that takes a timeout.
    /// </summary>
    private bool isFirmwareDownloadDomain;


    /// <summary>
    /// True while no value has ever completed and more than 5000 ms have passed since the last
    /// request. This limit is fixed and does not depend on TimeoutMillisecond.
    /// </summary>
    public bool DidNotReceivedInitialAnswer => !Valid && TimeMsSinceLastRequest > 5000;


    // Summary:
    //     Constructor for a segmented OdEntBase element, only used for firmware download
    //
    // Parameters:
    //   theCanOpenNode:
    //     Parent SGen NodeCO Object

    public OdEntSegmented(CanOpenNode aCONode, ushort anIndex, byte aSubIndex, uint aMaxLength,
      int aRefreshTimeMilliseconds, int timeout) : this(aCONode, anIndex, aSubIndex, aMaxLength,
      aRefreshTimeMilliseconds)
    {
      // The chained constructor has already set a timeout of 1000 ms; this value replaces it.
      TimeoutMillisecond = timeout;
      isFirmwareDownloadDomain = true;
    }


    // Summary:
    //     Constructor for SGen segmented OdEntBase element.
    //
    // Parameters:
    //   theCanOpenNode:
    //     Parent SGen NodeCO Object
    public OdEntSegmented(CanOpenNode aCONode, ushort anIndex, byte aSubIndex, uint aMaxLength,
      int aRefreshTimeMilliseconds)
    {
      TimeoutMillisecond = 1000;
      NextTick = Environment.TickCount;
      newStringToDownload = "";
      LastRequestTime = Environment.TickCount;

      _key = "";

      MaxLength = aMaxLength;
      TheCanOpenNode = aCONode;
      IndexSubIndex = anIndex * 256 + aSubIndex;
      RefreshTimems = aRefreshTimeMilliseconds;
      // Registering in the node's dictionary is what lets the node route incoming segments back to
      // this entry.
      aCONode.EntriesSegmented.Add(IndexSubIndex, this);
      isSegmentedStringParsed = false;
      isDownloadNecessary = false;

      // Entries of emulated nodes get a placeholder text at once, so they report Valid without any
      // bus traffic.
      if (TheCanOpenNode.InfoCO.Emulated)
        EmulValue("Not Emulated");
    }


    public void ResetWaitTick()
    {
      NextTick = Environment.TickCount + RefreshTimems;
    }

    /// <summary>
    /// Starts receiving a value of the given byte count. It clears the abort code, allocates a
    /// fresh buffer, and requests the first segment with the toggle at false.
    /// </summary>
    public void NewRefreshLength(uint value)
    {
      SdoAbortErrorCode = 0;
      Length = value;
      COEntBytesTemp = new byte[Length];
      CounterByte = 0;
      Toggle = false;
      TheCanOpenNode.CANOpen.SdoUploadRequestSegmented(TheCanOpenNode.MyNodeId, Toggle);
    }


    /// <summary>
    /// Prepares the same receive state as NewRefreshLength for emulation, but sizes the buffer from
    /// MaxLength and sends no request.
    /// </summary>
    public void RefreshLengthForEmulation(uint length)
    {
      SdoAbortErrorCode = 0;
      Length = MaxLength;
      COEntBytesTemp = new byte[MaxLength];
      CounterByte = 0;
      Toggle = false;
    }


    public bool IndexSubIndexMatch(int temp)
    {
      return IndexSubIndex == temp;
    }

    public void NewSegmentReceived(byte[] array)
    {
      // Only full 8-byte CAN frames are handled; any other length is dropped without a state
      // change.
      if (array.Length != 8)
        return;
      // Byte 0 carries the end flag in bit 0 and the count of unused data bytes in bits 1–3. For
      // example, 0x05 gives end = true and unused = (5>>1)&7 = 2, so bytes 1 to 5 are copied.
      var endSegment = (array[0] & 1) == 1;
      var bytesNotUsed = (array[0] >> 1) & 7;

      for (var i = 1; i <= 7 - bytesNotUsed && i < array.Length && CounterByte < Length; i++)
      {
        COEntBytesTemp[CounterByte] = array[i];
        CounterByte++;
      }

      // The toggle flips after every accepted frame, so the next request carries the alternate
      // bit.
      Toggle = !Toggle;

      // The value is complete on the end flag or once all announced bytes have arrived. It is
      // copied out so readers never see a half-filled buffer. Clearing the busy slot lets another
      // entry on the node start a transfer.
      if (endSegment || CounterByte == Length)
      {
        Valid = true;
        COEntBytes = new byte[Length];
        for (var i = 0; i < Length; i++)
          COEntBytes[i] = COEntBytesTemp[i];
        TheCanOpenNode.BusyOdEntSegmented = null;

        ParseSegmentedString();

        var segmentedString = GetEntryAsString();
        GC.KeepAlive(segmentedString);
      }
      else
      {
        TheCanOpenNode.CANOpen.SdoUploadRequestSegmented(TheCanOpenNode.MyNodeId, Toggle);
      }
    }


    /// <summary>
    /// Decodes the value as ASCII up to the first zero byte, e.g. 41 42 00 43 gives "AB". Setting
    /// length to the zero's index also ends the loop there. An invalid or never-received value
    /// gives "".
    /// </summary>
    public string GetEntryAsString()
    {
      var s = "";

      if (!Valid || COEntBytes == null)
        return s;
      var length = COEntBytes.Length;

      for (var i = 0; i < length; i++)
        if (COEntBytes[i] == 0)
          length = i;

      s = Encoding.ASCII.GetString(COEntBytes, 0, length);

      return s;
    }

    public void EmulValue(string newValue)
    {
      // Marks the entry valid with the given text's bytes. Reading it back through
      // GetEntryAsString decodes as ASCII, so non-ASCII characters come back altered.
      COEntBytes = Encoding.UTF8.GetBytes(newValue);
      Length = (uint) COEntBytes.Length;
      Valid = true;
    }


    public ushort Index => (ushort) (IndexSubIndex >> 8);

    public byte SubIndex => (byte) (IndexSubIndex & 0xFF);

    public int LastRequestTime;


    /// <summary>
    /// Returns without doing anything while any segmented transfer is busy on the node. Otherwise
    /// it claims the slot, records the start tick, sends the initiate upload request, and stamps
    /// LastRequestTime.
    /// </summary>
    public void AskRefresh()
    {
      if (TheCanOpenNode.BusyOdEntSegmented != null)
        return;
      ResetWaitTick();
      TheCanOpenNode.BusyOdEntSegmented = this;
      TheCanOpenNode.BusyOdEntSegmentedTickStart = Environment.TickCount;
      TheCanOpenNode.CANOpen.SdoUploadRequest(TheCanOpenNode.MyNodeId, Index, SubIndex);
      LastRequestTime = Environment.TickCount;
    }

    /// <summary>
    /// Announces the total byte count in the initiate download request. The data itself then goes
    /// out through later calls to TransmitNextSegment.
    /// </summary>
    public void InitiateSegmentTransmission(byte[] arrayToDownload)
    {
      InitializeSegmentTransmissionVariables(arrayToDownload);

      TheCanOpenNode.CANOpen.SdoDownloadRequestWithExpeditedNull(TheCanOpenNode.MyNodeId, Index, SubIndex, 4,
        (uint) newByteArrayToDownload.Length);
    }


    /// <summary>
    /// Claims the node's busy slot without checking whether another transfer holds it, and rewinds
    /// to offset 0 so the first segment uses toggle false.
    /// </summary>
    public void InitializeSegmentTransmissionVariables(byte[] arrayToDownload)
    {
      newByteArrayToDownload = arrayToDownload;
      ResetWaitTick();
      TheCanOpenNode.BusyOdEntSegmented = this;
      TheCanOpenNode.BusyOdEntSegmentedTickStart = Environment.TickCount;
      indexOfByteToSend = 0;
    }
    // Summary:
    //     Sends next segment
    public void TransmitNextSegment()
    {
      if (indexOfByteToSend == 0)
        Toggle = false;
      else
        Toggle = !Toggle;

      // A full 7-byte segment is sent only while more than seven bytes remain. For 17 bytes,
      // offsets 0 and 7 send full segments, then offset 14 fails 14 < 10 and sends the last 3
      // bytes. Arrays of seven bytes or fewer go straight to the last-segment path.
      if (indexOfByteToSend < newByteArrayToDownload.Length - 7)
      {
        //if process with 7 bytes is OK
        var sdo_data_7_segment = new byte[7];
        sdo_data_7_segment[0] = newByteArrayToDownload[indexOfByteToSend];
        sdo_data_7_segment[1] = newByteArrayToDownload[indexOfByteToSend + 1];
        sdo_data_7_segment[2] = newByteArrayToDownload[indexOfByteToSend + 2];
        sdo_data_7_segment[3] = newByteArrayToDownload[indexOfByteToSend + 3];
        sdo_data_7_segment[4] = newByteArrayToDownload[indexOfByteToSend + 4];
        sdo_data_7_segment[5] = newByteArrayToDownload[indexOfByteToSend + 5];
        sdo_data_7_segment[6] = newByteArrayToDownload[indexOfByteToSend + 6];

        TheCanOpenNode.CANOpen.SdoDownloadRequestSegmented(TheCanOpenNode.MyNodeId, Toggle, sdo_data_7_segment);

        indexOfByteToSend += 7;
        return;
      }

      // last segment
      var sdo_data_last_segment = new byte[newByteArrayToDownload.Length - indexOfByteToSend];

      for (var i = 0; i < newByteArrayToDownload.Length - indexOfByteToSend; i++)
        sdo_data_last_segment[i] = newByteArrayToDownload[indexOfByteToSend + i];

      // The last segment carries its own byte count. The offset is not advanced and the busy slot
      // is kept until TerminateSegmentTransmission runs; ReplaceByTransmittedValues runs once the
      // last segment is sent.
      TheCanOpenNode.CANOpen.SdoDownloadRequestSegmentedLastSegment(TheCanOpenNode.MyNodeId, Toggle,
        (byte) (newByteArrayToDownload.Length - indexOfByteToSend), sdo_data_last_segment);
      ReplaceByTransmittedValues();
    }
    // Summary:
    //     Returns the next 7-byte segment of the array being transmitted, for emulation.
    public byte[] EmulGetFirstOrNextSegmentedSdoResponse(CanMsg canMsg)
    {
      // Emulation counterpart of a full segment. It needs at least seven bytes left from the
      // current offset, so callers pick this or the last-segment method with
      // IsLastSegmentToTransmit.
      Toggle = GetToggleBit();
      var returnArray = new byte[7];
      returnArray[0] = newByteArrayToDownload[indexOfByteToSend];
      returnArray[1] = newByteArrayToDownload[indexOfByteToSend + 1];
      returnArray[2] = newByteArrayToDownload[indexOfByteToSend + 2];
      returnArray[3] = newByteArrayToDownload[indexOfByteToSend + 3];
      returnArray[4] = newByteArrayToDownload[indexOfByteToSend + 4];
      returnArray[5] = newByteArrayToDownload[indexOfByteToSend + 5];
      returnArray[6] = newByteArrayToDownload[indexOfByteToSend + 6];
      indexOfByteToSend += 7;

      return returnArray;
    }

    // Summary:
    //     Returns the remaining bytes of the array being transmitted, for emulation.
    public byte[] EmulGetLastOrOnlySegmentedSdoResponse(CanMsg canMsg)
    {
      // Copies everything from the current offset to the end and leaves the offset unchanged.
      Toggle = GetToggleBit();
      var returnArray = new byte[newByteArrayToDownload.Length - indexOfByteToSend];
      for (var i = 0; i < newByteArrayToDownload.Length - indexOfByteToSend; i++)
        returnArray[i] = newByteArrayToDownload[indexOfByteToSend + i];

      return returnArray;
    }

    /// <summary>
    /// The first segment always uses false; each later call flips the stored bit.
    /// </summary>
    public bool GetToggleBit()
    {
      if (IsFirstSegmentToTransmit())
        Toggle = false;
      else
        Toggle = !Toggle;

      return Toggle;
    }

    /// <summary>
    /// Frees the node for other transfers and clears the pending-download flag.
    /// </summary>
    public void TerminateSegmentTransmission()
    {
      TheCanOpenNode.BusyOdEntSegmented = null;

      isDownloadNecessary = false;
    }

    /// <summary>
    /// The base implementations of these hooks do nothing and report success; subclasses override
    /// them to interpret the bytes.
    /// </summary>
    protected virtual bool ParseSegmentedString()
    {
      return true;
    }

    public virtual bool BuildDownloadSegmentedString()
    {
      return true;
    }

    // Summary:
    //     Parse string composed in the InitDevice class, to place all transmitted values into the
    //     adequate place.
    protected virtual bool ReplaceByTransmittedValues()
    {
      return true;
    }

    /// <summary>
    /// The base class exposes no named variables, so Value returns 0 and every Set returns false.
    /// </summary>
    public virtual float Value(string name, int index)
    {
      return 0;
    }

    public virtual float Value(string name)
    {
      return 0;
    }

    // Parameters:
    //   value:
    //     value to be written
    //
    //   name:
    //     SGen Name of variable.
    //
    //   index:
    //     SGen index of variable relative to its type, in ascending order, like MBat1, MBat2...
    public virtual bool Set(uint value, string name, int index)
    {
      return false;
    }

    // Parameters:
    //   value:
    //     value to be written
    //
    //   name:
    //     SGen Name of variable.
    //
    //   indexe:
    //     SGen index of variable relative to its type, in ascending order, like MBat1, MBat2...
    public virtual bool Set(float value, string name, int index)
    {
      return false;
    }

    // Parameters:
    //   value:
    //     value to be written
    //
    //   name:
    //     SGen Name of variable.
    public virtual bool Set(float value, string name)
    {
      return false;
    }

    public bool IsFirstSegmentToTransmit()
    {
      return indexOfByteToSend == 0;
    }

    /// <summary>
    /// True when seven bytes or fewer remain, matching the branch TransmitNextSegment takes.
    /// </summary>
    public bool IsLastSegmentToTransmit()
    {
      return indexOfByteToSend >= newByteArrayToDownload.Length - 7;
    }

    /// <summary>
    /// Characters outside ASCII are encoded as '?' before sending.
    /// </summary>
    public void Write(string newValue)
    {
      var asciiEncoding = new ASCIIEncoding();
      InitiateSegmentTransmission(asciiEncoding.GetBytes(newValue));
    }

    public void Write(byte[] newValue)
    {
      var asciiEncoding = new ASCIIEncoding();
      InitiateSegmentTransmission(newValue);
    }

    private readonly string _key;

    /// <summary>
    /// The constructors always set _key to "", so the key is the hexadecimal packed index, e.g.
    /// "100800".
    /// </summary>
    public string Key => _key == "" ? IndexSubIndex.ToString("X") : _key;

    public string GetString => "";

    public object GetObject => "";

    public string ValueString => GetEntryAsString();

    public object Obj => GetEntryAsString();

    public EEntState EntState => Valid ? EEntState.Valid : EEntState.Invalid;
  }
}
