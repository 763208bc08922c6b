/*
 * Parses one 40-byte address-list entry from unmanaged memory: a link pointer at offset 0, two
 * 16-byte ASCII strings for address and mask at 4 and 20, and a 32-bit context value at 36.
 * IpAddressString decodes a single 16-byte string at the offset it is given.
 */
using System;
 
using ZalmeMex.Helpers;
namespace ZalmeMex.OperatingSystem
{
	/// <summary>
	/// Summary description for IpAddrString.
	/// </summary>
	public class IpAddrString
	{
    public IntPtr Next;
    public IpAddressString IpAddress;
    public IpAddressString IpMask;
    public int  Context;

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public IpAddrString(IntPtr baseAddress)
    {
      // Next is stored as a raw pointer and is not followed.
      this.Next       = CustomMarshal.GetIntPtr(baseAddress, 0);
      this.IpAddress  = new IpAddressString (baseAddress, 0 + 4 );
      this.IpMask     = new IpAddressString (baseAddress, 0 + 4 + 16 );
      this.Context    = CustomMarshal.GetInt32(baseAddress, 0 + 4 + 16 + 16);
     
    }

	}

  public class IpAddressString
  {
    public string String;
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public IpAddressString(IntPtr baseAddress, int offset )
    {
      this.String     = CustomMarshal.PtrToStringAscii( baseAddress, offset, 16);
    }
  }
}
