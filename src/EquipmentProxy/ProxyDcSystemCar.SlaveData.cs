/*
 * Reads values from the MCU node passed in. Each measured quantity has a pair of accessors: one
 * returns the value as text with one decimal in the shared number format, and the other returns
 * the raw value. A separate helper reports one relay output of the class's master node as
 * energized or deenergized. The accessors only read the node they are given and keep no state of
 * their own.
 */
using ZalmeMex.Features.Strings;

using ZalmeMex.CanOpen.Nodes;

using ZalmeMex.Equipments;
using ZalmeMex.Elements;
using ZalmeMex.Monitoring;

namespace ZalmeMex.EquipmentProxy
{
    using CStr = ZalmeMex.Strings.CStr;

    public partial class ProxyDcSystemCar : ProxyDcSystem
    {
        /// <summary>
        /// Explicit values: BatAll is 0, Bat1 is 1, Bat2 is 2.
        /// </summary>
        public enum BatTestOptions : int { BatAll = 0, Bat1, Bat2 }

        /// <summary>
        /// Plain container of output figures with their maxima, plus load and converter values; it
        /// carries no logic, so every field starts at zero.
        /// </summary>
        public struct Output
        {
            #region Members==============================================================================
            public float Voltage;
            public float Current;
            public float CurrentMax;
            public float Power;
            public float PowerMax;

            public float PowerLoad;
            public float CurrentLoad;

            public float ConverterCurrent;
            public float ConverterCurrentMax;
            public float ConverterPower;
            public float ConverterPowerMax;
            #endregion Members


        }
    }
}

namespace ZalmeMex.EquipmentProxy
{
    using CStr = ZalmeMex.Strings.CStr;

    #region Alarms Entries ======================================================================
    #region Car2018
    public partial class ProxyDcSystemCar : ProxyDcSystem
    {
        #region =========================== GetDataCharto ============================
        string GetDataCharto181(NodeMcu theSlave)
        {
            return theSlave.CoVbus.Value.ToString("F1", CompasStaticVars.TheNumberFormat);
        }
        object GetDataCharto182(NodeMcu theSlave)
        {
            return theSlave.CoVbus.Value;
        }
        string GetDataCharto191(NodeMcu theSlave)
        {
            return theSlave.CoVBat1.Value.ToString("F1", CompasStaticVars.TheNumberFormat);
        }
        object GetDataCharto192(NodeMcu theSlave)
        {
            return theSlave.CoVBat1.Value;
        }
        string GetDataCharto201(NodeMcu theSlave)
        {
            return theSlave.CoVBat2.Value.ToString("F1", CompasStaticVars.TheNumberFormat);
        }
        object GetDataCharto202(NodeMcu theSlave)
        {
            return theSlave.CoVBat2.Value;
        }

        string GetDataCharto203(NodeMcu theSlave)
        {
            return theSlave.CoVBat3.Value.ToString("F1", CompasStaticVars.TheNumberFormat);
        }
        object GetDataCharto204(NodeMcu theSlave)
        {
            return theSlave.CoVBat3.Value;
        }
        
        string GetDataCharto211(NodeMcu theSlave)
        {
            return theSlave.CoTempBat.Value.ToString("F1", CompasStaticVars.TheNumberFormat);
        }
        object GetDataCharto212(NodeMcu theSlave)
        {
            return theSlave.CoTempBat.Value;
        }
        string GetDataCharto221(NodeMcu theSlave)
        {
            return theSlave.CoTempAmb.Value.ToString("F1", CompasStaticVars.TheNumberFormat);
        }
        object GetDataCharto222(NodeMcu theSlave)
        {
            return theSlave.CoTempAmb.Value;
        }
        string GetDataCharto231(NodeMcu theSlave)
        {
            // A configured shunt maximum of zero would divide by zero, so the text form returns
            // "0" instead. Otherwise the battery current is divided by that maximum first, and the
            // quotient is then scaled by 0.060.
            if (theSlave.CoConfConfShuntCurrentMax1.Value == 0) return "0";
            return (theSlave.CoIBat.Value / theSlave.CoConfConfShuntCurrentMax1.Value* 0.060).ToString("F1", CompasStaticVars.TheNumberFormat);
        }
        object GetDataCharto232(NodeMcu theSlave)
        {
            // Same rule as the text form, but the zero case returns a boxed int 0 while the other
            // case returns the computed product with the double literal, so callers can receive
            // two different boxed types.
            return (theSlave.CoConfConfShuntCurrentMax1.Value == 0) ? (object)0 : (theSlave.CoIBat.Value / theSlave.CoConfConfShuntCurrentMax1.Value* 0.060);
        }
        string GetDataRelayOutput(int ii)
        {
            // A missing master node or a missing relay object yields the localized Unknown text
            // rather than a relay state.
            if (MyNodeMcuMaster == null || MyNodeMcuMaster.CoOpNetRelayOutputs == null) return CStr.Gen.Unknown.Str;
            // Relay ii is bit 4 + ii of the relay word: ii = 0 tests mask 0x10 and ii = 2 tests
            // mask 0x40; a clear bit reads Deenergized and a set bit reads Energized.
            return ((long)(ulong)MyNodeMcuMaster.CoOpNetRelayOutputs.Value & (1 << (4 + ii))) == 0
                ? CStr.Sensact.Deenergized.Str
                : CStr.Sensact.Energized.Str;
        }
        #endregion GetDataCharto
    }
    #endregion Car2018
    #endregion End Alarms Entries
}
