/*
 * Pins a char array and the two Ryu digit tables with GC handles and exposes raw pointers to them,
 * so unsafe code can use them without fixed blocks. The pointers are valid only until Dispose or
 * the finalizer frees the handles.
 */
namespace ZalmeMex.CustLibs.Ryu
{
    using System;
    using System.Runtime.InteropServices;

    public sealed unsafe class NativeArrayChar : IDisposable
    {
        private GCHandle _gch, _gchTable10, _gchTable100;
        private bool _disposed;

        public readonly char[] Array;
        public readonly char* Ptr;

        public readonly char* PtrTable10;
        public readonly char* PtrTable100;

        public NativeArrayChar(char[] array)
        {
            this.Array = array;

            this._gch = GCHandle.Alloc(this.Array, GCHandleType.Pinned);
            this._gchTable10  = GCHandle.Alloc(Ryu.DigitTable10,  GCHandleType.Pinned);
            this._gchTable100 = GCHandle.Alloc(Ryu.DigitTable100, GCHandleType.Pinned);

            // The pointer taken in the fixed block stays valid after it because the pinned handle
            // keeps the array from moving; the array must have at least one element.
            fixed (char* ptr = &this.Array[0])
            {
                this.Ptr = ptr;
            }
            
            fixed (char* ptr10 = &Ryu.DigitTable10[0])
            {
                this.PtrTable10 = ptr10;
            }
            
            fixed (char* ptr100 = &Ryu.DigitTable100[0])
            {
                this.PtrTable100 = ptr100;
            }
        }

        ~NativeArrayChar()
        {
            // Runs only when Dispose was not called, since Dispose suppresses finalization.
            if (!this._disposed)
            {
                this._gch.Free();
                this._gchTable10.Free();
                this._gchTable100.Free();
                this._disposed = true;
            }
        }

        public void Dispose()
        {
            this._gch.Free();
            this._gchTable10.Free();
            this._gchTable100.Free();
            this._disposed = true;
            GC.SuppressFinalize(this);
        }

        public int Length => this.Array.Length;

        /// <summary>
        /// Copies forward from index 0 with no bounds or overlap checks, so both buffers must hold
        /// at least length chars.
        /// </summary>
        public static void MemCopy(char* source, char* destination, int length)
        {
            for (int i = 0; i < length; i ++)
                destination[i] = source[i];
        }
    }
}
