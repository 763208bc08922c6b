#region

using ZalmeMex.CStr;
using ZalmeMex.CStr.CStrApi;
using ZalmeMex.CStr.CStrGeneric;
using ZalmeMex.Corba.CAN_Client;
using ZalmeMex.Devices.CanOpen.Landatra.Dc;
using ZalmeMex.Elements;
using ZalmeMex.Features.ErrorManager;
using ZalmeMex.Features.Generic.DiagnosSystem.BatteryTestRoutine;
using ZalmeMex.Features.Message;
using ZalmeMex.Features.Message.BoardAndAttribute;
using ZalmeMex.Features.Settings.UserSettingMgr;
using ZalmeMex.Features.Settings.UserSettings;
using ZalmeMex.Features.Strings;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.Diagnostics;
using ZalmeMex.StampedMessages;
using ZalmeMex.Features.Generic.Heap; 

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

        /// <summary>
        /// Chooses the battery scope for a test: every string, or only string 1 or string 2.
        /// </summary>
        public enum BatTestOptions
        {
            BatAll,
            Bat1,
            Bat2
        }
      
        #endregion

    }
}
