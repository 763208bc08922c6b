/*
 * Holds the nominal voltage and current of a DC system and the sub-configurations built from them,
 * while DcConfigExtender derives scale factors against a 48 V, 100 A reference. The constructors
 * store the nominal values first. Only then do they create the bus, temperature compensation,
 * battery, battery test and boost configurations, each of which receives this instance.
 */
using System;
using ZalmeMex.Equipments;
using ZalmeMex.Entry;
using ZalmeMex.Modbus;

namespace ZalmeMex.Models
{
    /// <summary>
    /// Extended System Configuration based on default Nominal Voltage
    /// </summary>
    public class DcConfigExtender
    {
        protected DcSystemConfiguration DcSystemConfiguration;

        public DcConfigExtender(DcSystemConfiguration dcSystemConfiguration)
        {
            DcSystemConfiguration = dcSystemConfiguration;
        }
        public bool ConfigIsStd48V()
        {
            // Compares with a 0.1 tolerance instead of equality because the value is a float:
            // 48.05 counts as 48 V, while 47.8 does not.
            return Math.Abs(DcSystemConfiguration.NominalVoltage.Value - 48) < 0.1F;
        }

        public float ScaleFactorVoltage
        {
            get
            {
                // Ratio to a 48 V system: 24 V gives 0.5, and 400 V gives about 8.33.
                return DcSystemConfiguration.NominalVoltage.Value / 48f;
            }
        }

        public float ScaleFactorCurrent
        {
            get
            {
                // Ratio to a 100 A system: 250 A gives 2.5.
                return DcSystemConfiguration.NominalAmps.Value / 100f;
            }
        }
    }

    /// <summary>
    /// DC System configuration 
    /// </summary>
    public partial class DcSystemConfiguration
    {
        public readonly EntFloatCf NominalAmps = new EntFloatCf(100, 2, 1000000, "F1");
        public readonly EntFloatCf NominalVoltage = new EntFloatCf(48, 1, 400, "F1");
        /// <summary>
        /// Both limits stay NaN unless the four-argument constructor supplies them.
        /// </summary>
        public readonly float NominalVoltageMax = float.NaN;
        public readonly float NominalVoltageMin = float.NaN;
        public ConfigVBus Vbus;
        public ConfigTempCompensation TempCompensation;
        public ConfigBattery BatteryCfg;
        public ConfigTestBat MyConfigTestBat;
        public ConfigBoost MyConfigBoost;

        public BatteryPredefinedConfigurations TheBatteryPredefinedConfigurations = new BatteryPredefinedConfigurations();

        public DcSystemModel.BatteryType MyBatteryType;

        public DcSystemConfiguration(float nomVoltage, float nomCurrent, float nomVoltageMax, float nomVoltageMin)
        {
            NominalVoltageMax = nomVoltageMax;
            NominalVoltageMin = nomVoltageMin;
            Init(nomVoltage, nomCurrent);
        }

        public DcSystemConfiguration(float nomVoltage, float nomCurrent)
        {
            Init(nomVoltage, nomCurrent);
        }

        private void Init(float nomVoltage,  float nomCurrent)
        {
            // The nominal values are set before the sub-configurations are created, so any that
            // read them while being built see the requested values rather than the initial ones.
            NominalAmps.Value = nomCurrent;
            NominalVoltage.Value = nomVoltage;
            Vbus = new ConfigVBus(this);
            TempCompensation = new ConfigTempCompensation(this);
            BatteryCfg = new ConfigBattery(this);
            MyConfigTestBat = new ConfigTestBat(this);
            MyConfigBoost = new ConfigBoost(this);
        }
    }
}
