using System.Runtime.CompilerServices;
using ZalmeMex.Devices.Ethernet.Sunspec;

namespace ZalmeMex.Devices.Ethernet.Outback.Blocks
{
    /// <summary>
    /// The block of the OutBack FX inverter configuration model (DID 64114), which the block factory Sunspec.SunSpecTypeInfos makes for that id. No file gives
    /// its register map, so it holds no fields and reads as the plain BlockStd does.
    /// </summary>
    public class BlockOutbackFxInverterConfiguration : BlockStd
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BlockOutbackFxInverterConfiguration(SunSpecTypeInfo info, ushort offset)
            : base(info, offset)
        {
        }
    }
}
