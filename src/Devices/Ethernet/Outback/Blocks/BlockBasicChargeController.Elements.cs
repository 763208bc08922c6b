using System.Runtime.CompilerServices;

namespace ZalmeMex.Devices.Ethernet.Outback.Blocks
{
    public partial class BlockBasicChargeController
    {
        public partial class BlockBasicChargeControllerElements
        {
            /// <summary>
            /// The elements of the charge controller block (its LinkableCollection): the fields of the block
            /// parent. No file names their group or subgroup, so they have none.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public BlockBasicChargeControllerElements(BlockBasicChargeController parent)
                : base(null, null)
            {
                _bspi = parent;
            }
        }
    }
}
