/*
 * Adds to ProxyDcSystemRectCar a nested public enum, BatTestOptions, with three values: BatAll,
 * Bat1 and Bat2.
 */
#region

using ZalmeMex.CStr;
using static ZalmeMex.CStr.CStrGeneric;
using ZalmeMex.Devices.CanOpen.Landatra.Dc;
using ZalmeMex.Elements;
using ZalmeMex.Features.Strings;
using ZalmeMex.EquipmentProxy;

#endregion

namespace ZalmeMex.Devices.CanOpen.Landatra.Dc
{
    /// <summary>
    /// Description résumée de ProxyDcSystemRectCar.
    /// </summary>
    public partial class ProxyDcSystemRectCar : ProxyDcSystemRect
    {
        #region Declarations
        #endregion

        #region PROPERTIES

        public enum BatTestOptions
        {
            /// <summary>
            /// As the first member, BatAll has the underlying value 0, so it is the default of any
            /// unset field of this type.
            /// </summary>
            BatAll,
            Bat1,
            Bat2
        }
      
        #endregion

    }
}
