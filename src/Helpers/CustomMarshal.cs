// Description :
//      Provide all functions necessary to use the different case o struct size_maker usage for any platform
//      The carefull use of this class will solve issue due to different types repaesentation on different platforms or compilers

using System;
using System.Text;
using System.Runtime.InteropServices;

namespace ZalmeMex.Helpers
{
    /// <summary>
    /// Reads typed values from unmanaged memory at a byte offset. The imports target coredll.dll,
    /// which exists only on Windows CE, so the allocation helpers throw DllNotFoundException on
    /// desktop Windows.
    /// </summary>
    public class CustomMarshal
    {
        #region Data
        // Flags to pass to LocalAlloc.
        const uint LmemFixed = 0x0000;          // Alloc and return pointer
        /// <summary>
        /// Lptr combines both flags (0x0000 | 0x0040 = 0x0040): fixed memory, zero-filled.
        /// </summary>
        const uint LmemZeroinit = 0x0040;       // Init memory to 0x00

        // Flags to pass to LocalAlloc.
        const uint Lptr = (LmemFixed | LmemZeroinit);
        #endregion

        #region Functions
        /// <summary>
        /// LocalAlloc coredll dll export
        /// </summary>
        /// <param name="uFlags"></param>
        /// <param name="bytes"></param>
        /// <returns></returns>
        [DllImport("coredll.dll", SetLastError = true)]
        internal static extern IntPtr LocalAlloc(uint uFlags, uint bytes);

        /// <summary>
        /// LocalFree coredll dll export
        /// </summary>
        /// <param name="hMem"></param>
        /// <returns></returns>
        [DllImport("coredll.dll", SetLastError = true)]
        internal static extern IntPtr LocalFree(IntPtr hMem);

        /// <summary>
        /// Get int pointer
        /// </summary>
        /// <param name="ptr"></param>
        /// <param name="ofs"></param>
        /// <returns></returns>
        public static IntPtr GetIntPtr(IntPtr ptr, int ofs)
        {
            // Reads 4 bytes, matching a 32-bit pointer layout.
            int i = GetInt32(ptr, ofs);
            return new IntPtr(i);
        }

        /// <summary>
        /// Get int32
        /// </summary>
        /// <param name="ptr"></param>
        /// <param name="ofs"></param>
        /// <returns></returns>
        public static int GetInt32(IntPtr ptr, int ofs)
        {
            byte[] buf = new byte[4];
            // Copying into a managed buffer first means the source address need not be aligned.
            // BitConverter then uses the machine byte order.
            Marshal.Copy(ptr + ofs, buf, 0, 4);
            return BitConverter.ToInt32(buf, 0);
        }

        /// <summary>
        /// Get unsigned int 32
        /// </summary>
        /// <param name="ptr"></param>
        /// <param name="ofs"></param>
        /// <returns></returns>
        public static uint GetUInt32(IntPtr ptr, int ofs)
        {
            byte[] buf = new byte[4];
            Marshal.Copy(ptr + ofs, buf, 0, 4);
            return BitConverter.ToUInt32(buf, 0);
        }

        /// <summary>
        /// Get int 16
        /// </summary>
        /// <param name="ptr"></param>
        /// <param name="ofs"></param>
        /// <returns></returns>
        public static short GetInt16(IntPtr ptr, int ofs)
        {
            byte[] buf = new byte[2];
            Marshal.Copy(ptr + ofs, buf, 0, 2);
            return BitConverter.ToInt16(buf, 0);
        }

        /// <summary>
        /// Get unsigned int 16
        /// </summary>
        /// <param name="ptr"></param>
        /// <param name="ofs"></param>
        /// <returns></returns>
        public static UInt16 GetUInt16(IntPtr ptr, int ofs)
        {
            byte[] buf = new byte[2];
            Marshal.Copy(ptr + ofs, buf, 0, 2);
            return BitConverter.ToUInt16(buf, 0);
        }

        /// <summary>
        /// Get unicode char pointer
        /// </summary>
        /// <param name="ptr"></param>
        /// <param name="ofs"></param>
        /// <param name="len"></param>
        /// <returns></returns>
        public static string PtrToStringUni(IntPtr ptr, int ofs, int len)
        {
            // len counts characters, not bytes. For example, 16 characters at 2 bytes each copy 32
            // bytes. All len characters must be readable even when a terminator comes earlier.
            int b = len * Marshal.SystemDefaultCharSize;
            byte[] buf = new byte[b];
            Marshal.Copy(ptr + ofs, buf, 0, b);
            string s = Encoding.Unicode.GetString(buf, 0, b);
            // Cut at the first NUL. With none, all len characters are kept.
            int i = s.IndexOf('\0');
            if (i > -1)
                s = s.Substring(0, i);
            return s;
        }

        /// <summary>
        /// Get ascii char pointer
        /// </summary>
        /// <param name="ptr"></param>
        /// <param name="ofs"></param>
        /// <param name="len"></param>
        /// <returns></returns>
        public static string PtrToStringAscii(IntPtr ptr, int ofs, int len)
        {
            // Here len counts bytes. Encoding.ASCII turns bytes above 0x7F into '?'.
            int b = len;
            byte[] buf = new byte[b];
            Marshal.Copy(ptr + ofs, buf, 0, b);
            string s = Encoding.ASCII.GetString(buf, 0, len);
            int i = s.IndexOf('\0');
            if (i > -1)
                s = s.Substring(0, i);
            return s;
        }

        /// <summary>
        /// Get char pointer
        /// </summary>
        /// <param name="ptr"></param>
        /// <param name="ofs"></param>
        /// <returns></returns>
        public static char GetChar(IntPtr ptr, int ofs)
        {
            // BitConverter.ToChar needs at least 2 bytes, which SystemDefaultCharSize gives on
            // Windows.
            byte[] buf = new byte[Marshal.SystemDefaultCharSize];
            Marshal.Copy(ptr + ofs, buf, 0, buf.Length);
            char c = BitConverter.ToChar(buf, 0);
            return c;
        }

        /// <summary>
        /// Get bytearray pointer
        /// </summary>
        /// <param name="ptr"></param>
        /// <param name="ofs"></param>
        /// <param name="len"></param>
        /// <returns></returns>
        public static byte[] GetByteArray(IntPtr ptr, int ofs, int len)
        {
            byte[] buf = new byte[len];
            Marshal.Copy(ptr + ofs, buf, 0, len);
            return buf;
        }

        /// <summary>
        /// LocalAlloc userland alloc memory on pocket
        /// </summary>
        /// <param name="cb"></param>
        /// <returns></returns>
        public static IntPtr AllocHLocal(uint cb)
        {
           // Memory comes back zero-filled. LocalAlloc returns IntPtr.Zero on failure, so check
           // before use. Release it with FreeHLocal.
           return CustomMarshal.LocalAlloc(CustomMarshal.Lptr, cb);
        }

        /// <summary>
        /// LocalFree userland free memory on pocket
        /// </summary>
        /// <param name="hMem"></param>
        public static void FreeHLocal(IntPtr hMem)
        {
            // A zero handle is ignored, so freeing a failed allocation is harmless.
            if (hMem != IntPtr.Zero)
            {
                CustomMarshal.LocalFree(hMem);
            }
        }

        /// <summary>
        /// Convert csharp datetime function to pocketpC datetime type
        /// </summary>
        /// <param name="timeT"></param>
        /// <returns></returns>
        public static DateTime TimeTToDateTime(uint timeT)
        {
            // time_t counts seconds since 1970 UTC. A file time counts 100 ns ticks since 1601,
            // and 11644473600 s × 10^7 = 116444736000000000. For example, 0 gives 1970-01-01 00:00
            // UTC and 86400 gives 1970-01-02. The uint is widened to long before multiplying, so
            // even uint.MaxValue does not overflow.
            long win32FileTime = timeT * 10000000L + 116444736000000000L;
            // The result has DateTimeKind.Utc.
            return DateTime.FromFileTimeUtc(win32FileTime);
        }
        #endregion
    }
}
