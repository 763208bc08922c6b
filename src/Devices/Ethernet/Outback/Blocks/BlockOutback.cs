using System.Runtime.CompilerServices;
using ZalmeMex.Devices.Ethernet.Sunspec;

namespace ZalmeMex.Devices.Ethernet.Outback.Blocks
{
    /// <summary>
    /// The block of the OutBack AXS model (DID 64110), which the block factory Sunspec.SunSpecTypeInfos makes for that id. No file gives
    /// its register map, so it holds no fields and reads as the plain BlockStd does.
    /// </summary>
    public class BlockOutback : BlockStd
    {
        /// <summary>
        /// The block factory (Sunspec.SunSpecTypeInfos) makes it so and then calls Init(info, offset).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BlockOutback()
        {
        }
    }
}
