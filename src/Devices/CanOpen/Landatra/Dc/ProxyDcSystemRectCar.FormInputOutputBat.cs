/*
 * Exposes the digital inputs and analog measures of an MCU node, each through a pair of methods
 * that take the NodeMcu to read. For bits 0 to 7 of CoDigitalInputs, one method returns the
 * negated bit, passed through BoolToInt, as text in StringMgr.TheCultureInfo, and its twin returns
 * the same value boxed. The voltage and temperature readers likewise pair an "F1" string with the
 * raw Value. The shunt voltage pair derives its result from IBat and the configured shunt maximum.
 * No method stores state; each one reads theSlave afresh.
 */
using System;
using System.Windows.Forms;
using ZalmeMex.Devices.CanOpen.Landatra.Dc;
using ZalmeMex.Elements;
using ZalmeMex.Features.Strings;
using ZalmeMex.CanOpen.Nodes;
namespace ZalmeMex.Devices.CanOpen.Landatra.Dc
{
    /// <summary>
    /// Description résumée de ProxyDcSystemRectCar.
    /// </summary>
    public partial class ProxyDcSystemRectCar
    {
        #region Input Output board

        /// <summary>
        /// The bit is negated before conversion, so a cleared bit 0 gives BoolToInt(true) and a set
        /// bit gives BoolToInt(false).
        /// </summary>
        public string Input0(NodeMcu theSlave)
        {
            return SomeFunctions.BoolToInt(!SomeFunctions.GetBitOfInt((int)theSlave.CoDigitalInputs.Value, 0)).
                ToString(StringMgr.TheCultureInfo);
        }

        /// <summary>
        /// This returns the same value as Input0, boxed without formatting, for callers that need a
        /// number.
        /// </summary>
        public object Input0OnBatt1(NodeMcu theSlave)
        {
            return SomeFunctions.BoolToInt(!SomeFunctions.GetBitOfInt((int)theSlave.CoDigitalInputs.Value, 0));
        }

        /// <summary>
        /// Bits 1 to 7 follow Input0's pattern, and only the bit index passed to GetBitOfInt
        /// changes.
        /// </summary>
        public string Input1(NodeMcu theSlave)
        {
            return SomeFunctions.BoolToInt(!SomeFunctions.GetBitOfInt((int)theSlave.CoDigitalInputs.Value, 1)).
                ToString(StringMgr.TheCultureInfo);
        }

        public object Input1OnBatt2(NodeMcu theSlave)
        {
            return SomeFunctions.BoolToInt(!SomeFunctions.GetBitOfInt((int)theSlave.CoDigitalInputs.Value, 1));
        }

        public string Input2(NodeMcu theSlave)
        {
            return SomeFunctions.BoolToInt(!SomeFunctions.GetBitOfInt((int)theSlave.CoDigitalInputs.Value, 2)).
                ToString(StringMgr.TheCultureInfo);
        }

        public object Input2OnRBD(NodeMcu theSlave)
        {
            return SomeFunctions.BoolToInt(!SomeFunctions.GetBitOfInt((int)theSlave.CoDigitalInputs.Value, 2));
        }

        public string Input3(NodeMcu theSlave)
        {
            return SomeFunctions.BoolToInt(!SomeFunctions.GetBitOfInt((int)theSlave.CoDigitalInputs.Value, 3)).
                ToString(StringMgr.TheCultureInfo);
        }
      

        public object Input3OnBatWarn1(NodeMcu theSlave)
        {
            return SomeFunctions.BoolToInt(!SomeFunctions.GetBitOfInt((int)theSlave.CoDigitalInputs.Value, 3));
        }
        #endregion

        #region FormInputOutputBat
        
        public string Input4(NodeMcu theSlave)
        {
            return SomeFunctions.BoolToInt(!SomeFunctions.GetBitOfInt((int)theSlave.CoDigitalInputs.Value, 4)).
                ToString(StringMgr.TheCultureInfo);
        }

        public object Input4OnWarn2(NodeMcu theSlave)
        {
            return SomeFunctions.BoolToInt(!SomeFunctions.GetBitOfInt((int)theSlave.CoDigitalInputs.Value, 4));
        }


        public string Input5(NodeMcu theSlave)
        {
            return SomeFunctions.BoolToInt(!SomeFunctions.GetBitOfInt((int)theSlave.CoDigitalInputs.Value, 5)).
                ToString(StringMgr.TheCultureInfo);
        }

        public object Input5OnAlarm2(NodeMcu theSlave)
        {
            return SomeFunctions.BoolToInt(!SomeFunctions.GetBitOfInt((int)theSlave.CoDigitalInputs.Value, 5));
        }

        public string Input6(NodeMcu theSlave)
        {
            return SomeFunctions.BoolToInt(!SomeFunctions.GetBitOfInt((int)theSlave.CoDigitalInputs.Value, 6)).
                ToString(StringMgr.TheCultureInfo);
        }

        public object Input6OnBatWarn2(NodeMcu theSlave)
        {
            return SomeFunctions.BoolToInt(!SomeFunctions.GetBitOfInt((int)theSlave.CoDigitalInputs.Value, 6));
        }

        public string Input7(NodeMcu theSlave)
        {
            return SomeFunctions.BoolToInt(!SomeFunctions.GetBitOfInt((int)theSlave.CoDigitalInputs.Value, 7)).
                ToString(StringMgr.TheCultureInfo);
        }

        public object Input7OnPLD(NodeMcu theSlave)
        {
            return SomeFunctions.BoolToInt(!SomeFunctions.GetBitOfInt((int)theSlave.CoDigitalInputs.Value, 7));
        }

        /// <summary>
        /// This is formatted with one decimal in StringMgr.TheNumberFormat, so a reading of 48.27
        /// becomes 48.3 with that format's separator.
        /// </summary>
        public string McuVbus(NodeMcu theSlave)
        {
            return theSlave.CoVbus.Value.ToString("F1", StringMgr.TheNumberFormat);
        }

        /// <summary>
        /// This returns the raw value boxed and unrounded, so numeric consumers keep full
        /// precision.
        /// </summary>
        public object McuVbusValue(NodeMcu theSlave)
        {
            return theSlave.CoVbus.Value;
        }

        /// <summary>
        /// Each battery voltage and temperature pair below repeats this string-and-raw pattern on
        /// its own node object.
        /// </summary>
        public string McuVBat1(NodeMcu theSlave)
        {
            return theSlave.CoVBat1.Value.ToString("F1", StringMgr.TheNumberFormat);
        }

        public object McuVBat1Value(NodeMcu theSlave)
        {
            return theSlave.CoVBat1.Value;
        }

        public string McuVBat2(NodeMcu theSlave)
        {
            return theSlave.CoVBat2.Value.ToString("F1", StringMgr.TheNumberFormat);
        }

        public object McuVBat2Value(NodeMcu theSlave)
        {
            return theSlave.CoVBat2.Value;
        }

        public string McuVBat3(NodeMcu theSlave)
        {
            return theSlave.CoVBat3.Value.ToString("F1", StringMgr.TheNumberFormat);
        }

        public object McuVBat3Value(NodeMcu theSlave)
        {
            return theSlave.CoVBat3.Value;
        }

        public string McuTempBat(NodeMcu theSlave)
        {
            return theSlave.CoTempBat.Value.ToString("F1", StringMgr.TheNumberFormat);
        }

        public object McuTempBatValue(NodeMcu theSlave)
        {
            return theSlave.CoTempBat.Value;
        }

        public string McuTempAmb(NodeMcu theSlave)
        {
            return theSlave.CoTempAmb.Value.ToString("F1", StringMgr.TheNumberFormat);
        }

        public object McuTempAmbValue(NodeMcu theSlave)
        {
            return theSlave.CoTempAmb.Value;
        }

        /// <summary>
        /// The shunt voltage is IBat divided by CoConfConfShuntCurrentMax1, times 0.06. With IBat
        /// 100 and a maximum of 100 the result is 0.06, shown as "0.1".
        /// </summary>
        public string McuShuntVoltage(NodeMcu theSlave)
        {
            // Math.Abs sends a zero, near-zero or small negative maximum into the guard, which
            // returns "0" rather than divide by a magnitude under 0.1.
            if (Math.Abs(theSlave.CoConfConfShuntCurrentMax1.Value) < 0.1)
            {
                return "0";
            }
            // The division comes before the scaling, and the result is rounded only for display.
            return (theSlave.CoIBat.Value / theSlave.CoConfConfShuntCurrentMax1.Value * 0.06).ToString("F1", StringMgr.TheNumberFormat);
        }

        /// <summary>
        /// This uses the same computation and guard as McuShuntVoltage but returns the unformatted
        /// quotient. With IBat -50 and a maximum of 200 it gives -0.015.
        /// </summary>
        public object McuShuntVoltageValue(NodeMcu theSlave)
        {
            if (Math.Abs(theSlave.CoConfConfShuntCurrentMax1.Value) < 0.1)
            {
                return 0;
            }
            return theSlave.CoIBat.Value / theSlave.CoConfConfShuntCurrentMax1.Value * 0.06;
        }
        #endregion
    }
}
