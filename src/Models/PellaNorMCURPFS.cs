using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ZalmeMex.Inventory;

namespace ZalmeMex.Models
{
    /// <summary>
    /// Product type is always MCURemotePowerFeedingSystem; all other arguments go to PellaNor
    /// unchanged.
    /// </summary>
    public class PellaNorMCURPFS : PellaNor
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PellaNorMCURPFS(List<PellaNor> alist, string name, string hardwareReference, 
            string softRef, string shortDescription, string longDescription) :
            base (alist, ProductType.MCURemotePowerFeedingSystem, name, hardwareReference, softRef, shortDescription, longDescription)
        {
        }
    }
}
