/*
 * Reports the state of one relay output of the master MCU node as a localized string.
 */
#region

using System.Windows.Forms;
using static ZalmeMex.CStr.CStrGeneric;
using ZalmeMex.Devices.CanOpen.Landatra.Dc;
using ZalmeMex.Features.Strings;

#endregion

namespace ZalmeMex.Devices.CanOpen.Landatra.Dc
{
    /// <summary>
    /// Description résumée de ProxyDcSystemRectCar.
    /// </summary>
    public partial class ProxyDcSystemRectCar
    {

        public string FnRelays( int ii)
        {
            if (MyNodeMcuMaster != null && MyNodeMcuMaster.CoOpNetRelayOutputs != null)
            {
                // Relay ii is bit 4 + ii of CoOpNetRelayOutputs, so ii 0 tests mask 16. A cleared
                // bit reads Deenergized and a set bit reads Energized.
                return (MyNodeMcuMaster.CoOpNetRelayOutputs.Value & (1 << (4 + ii))) == 0 ? 
                    CStrGeneric.Deenergized.Str : CStrGeneric.Energized.Str;
            }
            // Without a master node or its relay object, the state is Unknown.
            return CStrApi.Unknown.Str;

        }
        #region Fonctions for specific behaviors
       
        #endregion

        #region Actions
       #endregion

       
    }
}
