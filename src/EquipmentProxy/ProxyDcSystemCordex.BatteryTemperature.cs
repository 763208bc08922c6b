using ZalmeMex.Elements;
using ZalmeMex.Models;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Runtime.CompilerServices;


namespace ZalmeMex.EquipmentProxy
{
    //*************************************
    // 
    //    This is the Proxy class for a Cordex system
    // 
    //*************************************

    public partial class ProxyDcSystemCordex : ProxyDcSystemWithDcMode
    {
        /// <summary>
        /// Battery Temp is above the final threshold for high battery temp
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool BatteryTemperatureHighAlarm()
        {
            if (BatteryTemperatureSenseError()) //if there's a battery temperature sense error, do not raise high temp alarm
            {
                return false;
            }

            if (TheBattery.Temperature > SysModel.MyConfigBattery.TempHigh)
            {
                return true;
            }

            // An alarm already on holds while temperature stays above TempHigh minus
            // TempHysteresis; with TempHigh 50 and hysteresis 3 it clears only at 47 or lower.
            if (Ea18BatteryTemperatureHigh.IsOn && TheBattery.Temperature > (SysModel.MyConfigBattery.TempHigh - SysModel.MyConfigBattery.TempHysteresis))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Battery Temp is below the final threshold for low battery temp
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool BatteryTemperatureLowAlarm()
        {
            // Checked first so a faulty sensor cannot raise the low alarm.
            if (BatteryTemperatureSenseError())
            {
                return false;
            }

            if (TheBattery.Temperature < SysModel.MyConfigBattery.TempLow)
            {
                return true;
            }

            // An active low alarm holds until temperature reaches TempLow plus TempHysteresis or
            // higher.
            if (Ea19BatteryTemperatureLow.IsOn && TheBattery.Temperature<(SysModel.MyConfigBattery.TempLow + SysModel.MyConfigBattery.TempHysteresis))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Check if there is a battery temperature sense error
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool BatteryTemperatureSenseError()
        {
            if (!BatteryTemperatureIsValid)
            {
                return true;
            }

            // Readings at or below -38.0 count as a sensor fault, so the low alarm never fires for
            // them.
            if (TheBattery.Temperature <= -38.0f)
            {
                return true;
            }
                return false;
        }
    }
}
