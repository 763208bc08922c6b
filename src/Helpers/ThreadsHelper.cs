/*
 * Checks whether a process with a given executable path is running by walking a process snapshot
 * from the native toolhelp library. ProcessIsRunning delegates to findProcessPIDByPath, which
 * fills a raw byte buffer through Process32First and Process32Next, wraps each filled buffer in
 * PROCESSENTRY32 to read the process ID, asks GetModuleFileName for that ID's path and compares it
 * case-insensitively with the target. The snapshot handle is closed in a finally block, so it is
 * released on a match and on a miss alike.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;

namespace ZalmeMex.Helpers {
    public static class ThreadsHelper {

        /// <summary>
        /// Wraps the raw entry buffer the snapshot functions fill; only the process ID is read out
        /// of it, from byte offset 8.
        /// </summary>
        private class PROCESSENTRY32 {

            public UInt32 th32ProcessID;

            [MethodImpl(MethodImplOptions.NoInlining)]
            private static UInt32 GetUInt(byte[] aData, int Offset) {
                return BitConverter.ToUInt32(aData, Offset);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            private static void SetUInt(byte[] aData, int Offset, Int32 Value) {
                byte[] data = BitConverter.GetBytes(Value);
                Buffer.BlockCopy(data, 0, aData, Offset, data.Length);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public PROCESSENTRY32() { }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public PROCESSENTRY32(byte[] aData) {
                th32ProcessID = GetUInt(aData, 8);
            }

            /// <summary>
            /// Produces a zeroed 564-byte buffer whose first four bytes hold its own length, the
            /// size field the snapshot functions read before filling an entry.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public byte[] ToByteArray() {
                byte[] data = new byte[564];
                SetUInt(data, 0, 564);
                return data;
            }

            public UInt64 PID {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get { return th32ProcessID; }
            }
        }

        [DllImport("toolhelp.dll")]
        private static extern IntPtr CreateToolhelp32Snapshot(UInt32 flags, UInt32 processid);

        [DllImport("toolhelp.dll")]
        private static extern int CloseToolhelp32Snapshot(IntPtr handle);

        [DllImport("toolhelp.dll")]
        private static extern int Process32First(IntPtr handle, byte[] pe);

        [DllImport("toolhelp.dll")]
        private static extern int Process32Next(IntPtr handle, byte[] pe);

        [DllImport("coredll.dll", SetLastError = true)]
        private static extern int GetModuleFileName(
            IntPtr hModule,    // DLL module
            StringBuilder lpFilename,       // address of buffer for module path
            int nSize         // size of buffer, in TCHARs
            );                 // number of characters in buffer


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ProcessIsRunning(string fullPath) {
            return findProcessPIDByPath(fullPath) != IntPtr.Zero;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static IntPtr findProcessPIDByPath(string pathName) {
            pathName = pathName.ToLower();
            // A handle of zero or below counts as failure and raises an exception rather than
            // returning zero, so callers of ProcessIsRunning must expect it to throw.
            IntPtr handle = CreateToolhelp32Snapshot(0x40000002, 0);
            if ((int) handle > 0) {

                try {
                    StringBuilder pName = new StringBuilder(1024);
                    PROCESSENTRY32 pEntry;
                    PROCESSENTRY32 pe = new PROCESSENTRY32();
                    // The same buffer serves every entry; each Process32Next call overwrites it,
                    // so a new PROCESSENTRY32 is built from it on each pass.
                    byte[] peBytes = pe.ToByteArray();
                    int status = Process32First(handle, peBytes);

                    // The walk ends when the native call returns anything but 1; IntPtr.Zero then
                    // means no path matched.
                    while (status == 1) {
                        pEntry = new PROCESSENTRY32(peBytes);
                        IntPtr pid = new IntPtr((int) pEntry.PID);

                        GetModuleFileName(pid, pName, pName.Capacity);


                        if (pName.ToString().ToLower() == pathName) {
                            return pid;
                        }
                        status = Process32Next(handle, peBytes);

                    }
                    return IntPtr.Zero;
                }
                finally {
                    CloseToolhelp32Snapshot(handle);
                }

            } else {
                throw new Exception("CreateToolhelp32Snapshot failed.");
            }
        }
    }
}
