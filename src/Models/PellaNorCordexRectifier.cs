using System.Collections.Generic;

namespace ZalmeMex.Models
{
    /// <summary>
    /// A Cordex rectifier of the catalogue. It derives from PellaNorRectifier so that
    /// ListProductRectifier picks it up (see the comment on Cordex4Kw in PellaNors.cs).
    /// </summary>
    public class PellaNorCordexRectifier : PellaNorRectifier
    {
        public PellaNorCordexRectifier(List<PellaNor> alist, ProductType myProductType, string name, string hardwareReference, string softRef, string shortDescription, string longDescription)
            : base(alist, myProductType, name, hardwareReference, softRef, shortDescription, longDescription)
        {
        }
    }
}
