using System.Runtime.CompilerServices;
using ZalmeMex.Devices.Ethernet.Sunspec;

namespace ZalmeMex.Devices.Ethernet.Outback.Blocks
{
    /// <summary>
    /// The block of the SunSpec single, split and three phase inverter models (DIDs 101, 102, 103), which the block factory Sunspec.SunSpecTypeInfos makes for that id. No file gives
    /// its register map, so it holds no fields and reads as the plain BlockStd does.
    /// </summary>
    public class BlockSingleOrMultiPhaseInverter : BlockStd
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BlockSingleOrMultiPhaseInverter(SunSpecTypeInfo info, ushort offset)
            : base(info, offset)
        {
        }
    }
}
