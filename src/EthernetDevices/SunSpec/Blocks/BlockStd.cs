/*
 * A block with no fields or element collection of its own, built either from type info and an
 * offset or empty.
 */
using System.Runtime.CompilerServices;
using ZalmeMex.Elements;
using ZalmeMex.EthernetDevices.SunSpec.DataTypes;
using ZalmeMex.Collections;

namespace ZalmeMex.EthernetDevices.SunSpec.Blocks
{
    public class BlockStd : Block
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BlockStd(SunSpecTypeInfo info, ushort offset) : base(info, offset)
        {
            
        }

        /// <summary>
        /// Leaves Info and Offset unset and Initialised false until Init is called.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BlockStd()
        {
            
        }

        public override LinkableCollectionWithSameStartId LinkableCollection
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return null;
            }
        }
    }
}
