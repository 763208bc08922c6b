/*
 * Decodes one adapter record from unmanaged memory by reading each field at a fixed byte offset
 * from the record's base address through the CustomMarshal readers. The offsets assume 4-byte
 * pointers: Next fills bytes 0 to 3, ComboIndex starts at 4, and inline addresses are formed with
 * ToInt32. Address lists stored inside the record are parsed by IpAddrString at their computed
 * addresses, while CurrentIpAddress is reached through a stored pointer. Next is kept as a raw
 * pointer, and this constructor does not follow it.
 */
using System;
using ZalmeMex.Helpers;

namespace ZalmeMex.OperatingSystem
{
    /// <summary>
    /// Adapter information read from a native IP_ADAPTER_INFO structure.
    /// </summary>
    public class IpAdapterInfo
    {
        public IntPtr Next;
        public UInt32 ComboIndex;
        public string AdapterName;
        public string Description;
        public UInt32 AddressLength;
        public byte[] Address;
        public UInt32 Index;
        public UInt32 Type;
        public UInt32 DhcpEnabled;
        public IpAddrString CurrentIpAddress;
        public IpAddrString IpAddressList;
        public IpAddrString GatewayList;
        public IpAddrString DhcpServer;
        public UInt32 HaveWins;
        public IpAddrString PrimaryWinsServer;
        public IpAddrString SecondaryWinsServer;
        public DateTime LeaseObtained;
        public DateTime LeaseExpires;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IpAdapterInfo(IntPtr baseAddress)
        {
            this.Next = CustomMarshal.GetIntPtr(baseAddress, 0);
            this.ComboIndex = CustomMarshal.GetUInt32(baseAddress, 4);

            // Only the first 256 bytes are decoded; the four bytes after them are skipped, so
            // Description starts at offset 268.
            this.AdapterName = CustomMarshal.PtrToStringAscii(baseAddress, 8, 256);
            this.Description = CustomMarshal.PtrToStringAscii(baseAddress, 8 + 256 + 4, 128);

            this.AddressLength = CustomMarshal.GetUInt32(baseAddress, 8 + 256 + 4 + 128 + 4);
            // The full 8-byte buffer at offset 404 is copied whatever AddressLength holds.
            this.Address = CustomMarshal.GetByteArray(baseAddress, 8 + 256 + 4 + 128 + 4 + 4, 8);

            this.Index = CustomMarshal.GetUInt32(baseAddress, 8 + 256 + 4 + 128 + 4 + 4 + 8);
            this.Type = CustomMarshal.GetUInt32(baseAddress, 8 + 256 + 4 + 128 + 4 + 4 + 8 + 4);

            this.DhcpEnabled = CustomMarshal.GetUInt32(baseAddress, 8 + 256 + 4 + 128 + 4 + 4 + 8 + 4 + 4);

            // Offset 424 holds a pointer, so the entry is parsed where that pointer leads, not in
            // place.
            this.CurrentIpAddress = new IpAddrString(CustomMarshal.GetIntPtr(baseAddress, 8 + 256 + 4 + 128 + 4 + 4 + 8 + 4 + 4 + 4));

            // From offset 428 the address-list structures sit inside the record, 40 bytes each, so
            // their own addresses are passed: 428, 468 and 508.
            this.IpAddressList = new IpAddrString(new IntPtr(baseAddress.ToInt32() + 8 + 256 + 4 + 128 + 4 + 4 + 8 + 4 + 4 + 4 + 4));
            this.GatewayList = new IpAddrString(new IntPtr(baseAddress.ToInt32() + 8 + 256 + 4 + 128 + 4 + 4 + 8 + 4 + 4 + 4 + 4 + 40));
            this.DhcpServer = new IpAddrString(new IntPtr(baseAddress.ToInt32() + 8 + 256 + 4 + 128 + 4 + 4 + 8 + 4 + 4 + 4 + 4 + 40 + 40));
            // HaveWins at 548 separates the third list from the two WINS entries at 552 and 592.
            this.HaveWins = CustomMarshal.GetUInt32(baseAddress, 8 + 256 + 4 + 128 + 4 + 4 + 8 + 4 + 4 + 4 + 4 + 40 + 40 + 40);
            this.PrimaryWinsServer = new IpAddrString(new IntPtr(baseAddress.ToInt32() + 8 + 256 + 4 + 128 + 4 + 4 + 8 + 4 + 4 + 4 + 4 + 40 + 40 + 40 + 4));
            this.SecondaryWinsServer = new IpAddrString(new IntPtr(baseAddress.ToInt32() + 8 + 256 + 4 + 128 + 4 + 4 + 8 + 4 + 4 + 4 + 4 + 40 + 40 + 40 + 4 + 40));

            // Lease times are 4-byte values at offsets 632 and 636, handed to TimeTToDateTime.
            this.LeaseObtained = CustomMarshal.TimeTToDateTime(CustomMarshal.GetUInt32(baseAddress, 8 + 256 + 4 + 128 + 4 + 4 + 8 + 4 + 4 + 4 + 4 + 40 + 40 + 40 + 4 + 40 + 40));
            this.LeaseExpires = CustomMarshal.TimeTToDateTime(CustomMarshal.GetUInt32(baseAddress, 8 + 256 + 4 + 128 + 4 + 4 + 8 + 4 + 4 + 4 + 4 + 40 + 40 + 40 + 4 + 40 + 40 + 4));
        }
    }
}
