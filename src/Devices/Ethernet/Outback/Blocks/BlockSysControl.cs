using System.Runtime.CompilerServices;
using ZalmeMex.Devices.Ethernet.Sunspec;

namespace ZalmeMex.Devices.Ethernet.Outback.Blocks
{
    /// <summary>
    /// The block of the OutBack system control model (DID 64120), which the block factory Sunspec.SunSpecTypeInfos makes for that id. No file gives
    /// its register map, so it holds no fields and reads as the plain BlockStd does.
    /// </summary>
    public class BlockSysControl : BlockStd
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BlockSysControl(SunSpecTypeInfo info, ushort offset)
            : base(info, offset)
        {
        }
    }
}
