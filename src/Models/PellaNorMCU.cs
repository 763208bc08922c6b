using System.Collections.Generic;
using ZalmeMex.Helpers;

namespace ZalmeMex.Models
{
    /// <summary>
    /// Controller product. Its type is always ProductType.MCU, so callers cannot pass another.
    /// </summary>
    public class PellaNorMCU : PellaNor
    {
        #region Properties
        /// <summary>
        /// Compatible Rectifiers with this MCU product
        /// </summary>
        public List<PellaNorRectifier> CompatibleRectifiers;
        #endregion properties

        #region Constructors
        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="alist"></param>
        /// <param name="name"></param>
        /// <param name="hardwareReference"></param>
        /// <param name="softRef"></param>
        /// <param name="shortDescription"></param>
        /// <param name="longDescription"></param>
        public PellaNorMCU(List<PellaNor> alist, string name, string hardwareReference, string softRef, string shortDescription, string longDescription) : base(alist, ProductType.MCU, name, hardwareReference, softRef, shortDescription, longDescription)
        {
        }
        #endregion constructors

    }
}
