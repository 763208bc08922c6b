/*
 * A PellaNor for rectifiers. It adds a rectModel field and hands every constructor argument to the
 * base. rectModel stays null until a caller sets it.
 */
using System.Collections.Generic;

namespace ZalmeMex.Models
{
    public class PellaNorRectifier : PellaNor
    {
        public RectifierModel rectModel;

        public PellaNorRectifier(List<PellaNor> alist, ProductType myProductType, string name, string hardwareReference, string softRef, string shortDescription, string longDescription)
            : base(alist, myProductType, name, hardwareReference, softRef, shortDescription, longDescription)
        {
        }
    }
}
