using System.Runtime.CompilerServices;
using ZalmeMex.Devices.Ethernet.Sunspec;

namespace ZalmeMex.Devices.Ethernet.Outback.Blocks
{
    /// <summary>
    /// The block of the OutBack FM charge controller model (DID 64112), which the block factory Sunspec.SunSpecTypeInfos makes for that id. No file gives
    /// its register map, so it holds no fields and reads as the plain BlockStd does.
    /// </summary>
    public class BlockOutbackFmChargeController : BlockStd
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BlockOutbackFmChargeController(SunSpecTypeInfo info, ushort offset)
            : base(info, offset)
        {
        }
    }
}
