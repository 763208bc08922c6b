using System.Runtime.CompilerServices;
using ZalmeMex.Elements;
using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.Monitoring;

namespace ZalmeMex.EquipmentProxy
{
    public partial class ProxyDcSystemCordex : ProxyDcSystemWithDcMode
    {
        /// <summary>
        /// The system start delay in seconds, shown with no decimals like the module start delay.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string getCordexSystemStartDelay()
        {
            return SysModel.CordexSystemStartDelay.ToString("F0", CompasStaticVars.TheNumberFormat);
        }

        /// <summary>
        /// Accepts 0 to 300 seconds, the range the configuration element offers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private SetValueCode setCordexSystemStartDelay(string value)
        {
            return TrySet(SomeFunctions.TryParseAndWriteUInt(value, ref SysModel.CordexSystemStartDelay, 0, 300));
        }
    }
}
