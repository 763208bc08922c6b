/*
 * Reads network adapter data through the Windows GetAdaptersInfo call, but only when running on
 * the Compact Framework. It looks at the first one or two adapters in the returned list and treats
 * the one whose name matches either of two chip names as the Ethernet port. That adapter's MAC, IP
 * and mask are cached. MyIP and MyMask re-query on every read, and the *Uint methods pack the
 * dotted text into integers. IPAdapterInfo, IPAddrString and IPAddressString copy fields out of
 * the native IP_ADAPTER_INFO and IP_ADDR_STRING layouts at fixed byte offsets.
 */
#region

using System;
using System.Runtime.InteropServices;
using ZalmeMex.Helpers;
using ZalmeMex.Monitoring;
using System.Net.Sockets;

#endregion

namespace ZalmeMex.OperatingSystem
{
  // Summary:
  //     Class that manage network connection information
  public class NetConnection
  {
    private readonly CompasGlobals _compasMonitoringGlobals;

    // Summary:
    //     Adapter that can address ethernet or rs-485
    public IPAdapterInfo MyAdapter1;

    // Summary:
    //     Adapter that can address ethernet or rs-485
    public IPAdapterInfo MyAdapter2;

    // Summary:
    //     Adapter that corresponds to teh physical ethernet port
    public IPAdapterInfo MyEthernet;

    // Summary:
    //     byte array containing MAC address
    public byte[] MyMACBytes;

    /// <summary>
    /// Called twice: once with a null buffer to learn the size needed, then with a buffer of that
    /// size.
    /// </summary>
    [DllImport("iphlpapi.dll", EntryPoint = "GetAdaptersInfo", SetLastError = true)]
    private static extern int GetAdaptersInfo(IntPtr pAdapterInfo, ref int pOutBufLen);

    // Summary:
    //     Constructor
    public NetConnection(CompasGlobals compasMonitoringGlobals)
    {
      // Defaults returned until a refresh finds the Ethernet adapter.
      MyMACBytes = new byte[6];
      _myIp = "0.0.0.0";
      _myMask = "0.0.0.0";


      _compasMonitoringGlobals = compasMonitoringGlobals;
    }

    #region Properties

    // Summary:
    //     IP address of the Ethernet adapter
    private string _myIp;

    public string MyIP
    {
      get
      {
        RefreshInfo();
        return _myIp;
      }
    }

    public UInt32 MyIpUint()
    {
      try
      {
        var bytes = MyIP.Split('.');
        UInt32[] uIntB = new UInt32[4];
        for (int i = 0; i < 4; i++)
          uIntB[i] = UInt32.Parse(bytes[i]);
       
        return uIntB[0] + (uIntB[1] << 8) + (uIntB[2] << 16) + (uIntB[3] << 24);   

      }
      catch { return 0; }
    }


    // Summary:
    //     IP mask of the Ethernet adapter
    private string _myMask;

    // Summary:
    //     IP mask of the Ethernet adapter
    public string MyMask
    {
      get
      {
        RefreshInfo();
        return _myMask;
      }
    }

    public UInt32 MyMaskUint()
    {
      try
      {
        var bytesM = MyMask.Split('.');
        UInt32[] uIntM = new UInt32[4];
        for (int i = 0; i < 4; i++)
          uIntM[i] = UInt32.Parse(bytesM[i]);
       
        return uIntM[0]+ (uIntM[1]<<8)+ (uIntM[2]<<16)+ (uIntM[3]<<24);
      }
      catch { return 0; }
    }



    /// <summary>
    /// Read only, MAC address ot the Ethernet CHip
    /// </summary>
    public string MacAddressString => BitConverter.ToString(MyMACBytes);

    /// <summary>
    /// Refreshes only while no Ethernet adapter has been found, and falls back to "DM90001" if none
    /// turns up.
    /// </summary>
    public string EthernetChip
    {
      get
      {
        if (MyEthernet == null)
          RefreshInfo();
        if (MyEthernet != null)
          return MyEthernet.AdapterName;
        return "DM90001";
      }
    }
    #endregion
    // Summary:
    //     Get Net connection information
    public void RefreshInfo()
    {
      try
      {
        GetMyAdaptersInfo();

        // Without a matching adapter, the MAC, IP and mask keep their earlier values.
        if (MyEthernet == null) return;

        for (int i = 0; i < 6; i++)
        {
          // Copies the first six bytes of the adapter's 8-byte address field.
          MyMACBytes[i] = MyEthernet.Address[i];
        }

        _myIp = MyEthernet.CurrentIpAddress.IpAddress.String;
        _myMask = MyEthernet.CurrentIpAddress.IpMask.String;
      }
      catch (Exception e)
      {
        // Failures are logged and not rethrown, so the cached values remain in place.
        _compasMonitoringGlobals.Debug.AddToListExceptions(e);
      }
    }

    // Summary:
    //     Get Adapter Info from the physical layer hardware
    private void GetMyAdaptersInfo()
    {
      int aBufferSize = 0;
      var aBuffer = IntPtr.Zero;

      // On other platforms nothing is queried, so MyEthernet stays null and the defaults remain.
      if (!CompasStaticVars.IsRunningOnCf)
        return;
      
      try
      {
        // The error code of this sizing call is replaced by the second call's result.
        int errorCode = GetAdaptersInfo(aBuffer, ref aBufferSize);
        aBuffer = CustomMarshal.AllocHLocal((uint) aBufferSize);
        errorCode = GetAdaptersInfo(aBuffer, ref aBufferSize);

        if (errorCode == 0 && (aBuffer != IntPtr.Zero))
        {
          MyAdapter1 = new IPAdapterInfo(aBuffer);
          // MyEthernet is only ever assigned, never cleared, so an earlier match stays if no
          // adapter matches now. If both adapters match, the second one wins.
          if (MyAdapter1.AdapterName == "DM90001" || MyAdapter1.AdapterName == "AX887961")
          {
            MyEthernet = MyAdapter1;
          }

          if (MyAdapter1.Next != IntPtr.Zero)
          {
            MyAdapter2 = new IPAdapterInfo(MyAdapter1.Next);
            if (MyAdapter2.AdapterName == "DM90001" || MyAdapter2.AdapterName == "AX887961")
            {
              MyEthernet = MyAdapter2;
            }
          }
        }
      }
      finally
      {
        // The native buffer is freed here; the adapter objects have already copied their fields
        // out of it.
        CustomMarshal.FreeHLocal(aBuffer);
      }
    }
  }

  // Summary:
  //     Contains IP ADapter info like IP, MAc address...
  public class IPAdapterInfo
  {

    // Summary:
    //     Pointer to next adapter
    public IntPtr Next;

    public uint ComboIndex;
    // Summary:
    //     Adpater name
    public string AdapterName;

    public string Description;

    public uint AddressLength;

    public byte[] Address;
    // Summary:
    //     Adapter Index
    public uint Index;
    // Summary:
    //     Adapter type
    public uint Type;

    public uint DhcpEnabled;

    public IPAddrString CurrentIpAddress;

    public IPAddrString IpAddressList;

    public IPAddrString GatewayList;

    public IPAddrString DhcpServer;

    public uint HaveWins;

    public IPAddrString PrimaryWinsServer;

    public IPAddrString SecondaryWinsServer;

    public DateTime LeaseObtained;

    public DateTime LeaseExpires;

    /// <summary>
    /// Reads IP_ADAPTER_INFO at fixed offsets that assume 4-byte pointers.
    /// </summary>
    public IPAdapterInfo(IntPtr baseAddress)
    {
      Next = CustomMarshal.GetIntPtr(baseAddress, 0);

      ComboIndex = CustomMarshal.GetUInt32(baseAddress, 4);

      AdapterName = CustomMarshal.PtrToStringAscii(baseAddress, 8, 256);

      Description = CustomMarshal.PtrToStringAscii(baseAddress, 268, 128);

      AddressLength = CustomMarshal.GetUInt32(baseAddress, 400);

      Address = CustomMarshal.GetByteArray(baseAddress, 404, 8);

      Index = CustomMarshal.GetUInt32(baseAddress, 412);

      Type = CustomMarshal.GetUInt32(baseAddress, 416);

      DhcpEnabled = CustomMarshal.GetUInt32(baseAddress, 420);

      // CurrentIpAddress is a pointer field and is dereferenced. The lists that follow are
      // embedded structures, so their address is the base plus the offset.
      CurrentIpAddress = new IPAddrString(CustomMarshal.GetIntPtr(baseAddress, 424));

      IpAddressList = new IPAddrString(new IntPtr((int) baseAddress + 428));

      GatewayList = new IPAddrString(new IntPtr((int) baseAddress + 468));

      DhcpServer = new IPAddrString(new IntPtr((int) baseAddress + 508));

      HaveWins = CustomMarshal.GetUInt32(baseAddress, 548);

      PrimaryWinsServer = new IPAddrString(new IntPtr((int) baseAddress + 552));

      SecondaryWinsServer = new IPAddrString(new IntPtr((int) baseAddress + 592));

      // The lease times are stored as time_t seconds and converted here.
      LeaseObtained = CustomMarshal.TimeTToDateTime(CustomMarshal.GetUInt32(baseAddress, 632));

      LeaseExpires = CustomMarshal.TimeTToDateTime(CustomMarshal.GetUInt32(baseAddress, 636));
    }
  }

  // Summary:
  //     SGen Contains IP like 192.168.0.1
  public class IPAddrString
  {
    // Summary:
    //     Pointer to next IP Address
    public IntPtr Next;

    public IPAddressString IpAddress;

    public IPAddressString IpMask;

    public int Context;

    /// <summary>
    /// IP_ADDR_STRING layout: next pointer at 0, address text at 4, mask text at 20, context at 36.
    /// </summary>
    public IPAddrString(IntPtr baseAddress)
    {
      Next = CustomMarshal.GetIntPtr(baseAddress, 0);

      IpAddress = new IPAddressString(baseAddress, 4);

      IpMask = new IPAddressString(baseAddress, 20);

      Context = CustomMarshal.GetInt32(baseAddress, 36);
    }
  }

  public class IPAddressString
  {
    public string String;

    public IPAddressString(IntPtr baseAddress, int offset)
    {
      // 16 bytes hold a dotted-quad address of up to 15 characters plus its terminator.
      String = CustomMarshal.PtrToStringAscii(baseAddress, offset, 16);
    }
  }
}
