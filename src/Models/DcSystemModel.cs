/*
 * Holds a full configuration for a DC power system. Each of five areas (bus voltage, temperature
 * compensation, battery, battery test and boost) has a nominal object and a minimum and maximum
 * object, and there are two start-delay counters. The constructor stores the fifteen objects it is
 * passed and sets both delays to 1. The static properties in the defaults region each build a new
 * DcSystemModel from fixed numbers every time they are read. Most presets differ from each other
 * in only a few arguments, and one preset edits its bus-voltage objects after construction.
 */
using System.Runtime.CompilerServices;
using static ZalmeMex.Elements.SomeEnum;

namespace ZalmeMex.Models
{
    /// <summary>
    /// Every field is public and can be changed after construction, as the Alpha preset does.
    /// </summary>
    public class DcSystemModel
    {
        /// <summary>
        /// Neither the constructor nor any preset assigns MyBatteryType, so it keeps the enum
        /// default LeadAcid (0) unless a caller sets it.
        /// </summary>
        public enum BatteryType {LeadAcid = 0, NiMh = 1    }

        /// <summary>
        /// Both delays are set to 1 by the constructor, and no preset changes them.
        /// </summary>
        public uint CordexModuleStartDelay;
        public uint CordexSystemStartDelay;

        /// <summary>
        /// Declared as nominal, max, min, but the constructor takes them as nominal, min, max, so
        /// match by name and not by position. The same holds for the other triples.
        /// </summary>
        public ConfigVBus MyConfigVbus, MyConfigVbusMax, MyConfigVbusMin;
        public ConfigTempCompensation MyConfigTempCompensation;
        public ConfigTempCompensation MyConfigTempCompensationMax;
        public ConfigTempCompensation MyConfigTempCompensationMin;
        /// <summary>
        /// Every preset passes ConfigBattery.ConfStdMin as the minimum. Most pass ConfStdMax as the
        /// maximum; the 6X2600W and 6X4Kw48VAlpha presets build their own maximum.
        /// </summary>
        public ConfigBattery MyConfigBattery;
        public ConfigBattery MyConfigBatteryMin;
        public ConfigBattery MyConfigBatteryMax;
        public BatteryType MyBatteryType;
        public ConfigTestBat MyConfigTestBat, MyConfigTestBatMax, MyConfigTestBatMin;
        public ConfigBoost MyConfigBoost;
        public ConfigBoost MyConfigBoostMin;
        public ConfigBoost MyConfigBoostMax;

        /// <summary>
        /// Stores each argument as passed, with no range or null checks, so nothing here ensures
        /// that min &lt;= nominal &lt;= max.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DcSystemModel(
            ConfigVBus myConfigVbus, ConfigVBus myConfigVbusMin, ConfigVBus myConfigVbusMax,
            ConfigTempCompensation myConfigTempCompensation, ConfigTempCompensation myConfigTempCompensationMin, ConfigTempCompensation myConfigTempCompensationMax,
            ConfigBattery myConfigBattery, ConfigBattery myConfigBatteryMin, ConfigBattery myConfigBatteryMax,
            ConfigTestBat myConfigTestBat, ConfigTestBat myConfigTestBatMin, ConfigTestBat myConfigTestBatMax,
            ConfigBoost myConfigBoost, ConfigBoost myConfigBoostMin, ConfigBoost myConfigBoostMax)
        {
            // Both delays are fixed at 1 for every model this constructor builds.
            CordexModuleStartDelay = 1;
            CordexSystemStartDelay = 1;

            MyConfigVbus = myConfigVbus;
            MyConfigVbusMin = myConfigVbusMin;
            MyConfigVbusMax = myConfigVbusMax;

            MyConfigTempCompensation = myConfigTempCompensation;
            MyConfigTempCompensationMin = myConfigTempCompensationMin;
            MyConfigTempCompensationMax = myConfigTempCompensationMax;

            MyConfigBattery = myConfigBattery;
            MyConfigBatteryMin = myConfigBatteryMin;
            MyConfigBatteryMax = myConfigBatteryMax;

            MyConfigTestBat = myConfigTestBat;
            MyConfigTestBatMin = myConfigTestBatMin;
            MyConfigTestBatMax = myConfigTestBatMax;


            MyConfigBoost = myConfigBoost;
            MyConfigBoostMin = myConfigBoostMin;
            MyConfigBoostMax = myConfigBoostMax;
        }



        #region Some Default Systems

        /// <summary>
        /// Every argument evaluates to the same value as in DcSystem4X500W: 2 * 43.0f / 2 is 43.0f,
        /// 2 * 50.0f / 2 is 50.0f and 2 * 58.0f / 2 is 58.0f, so both presets give equal settings.
        /// </summary>
        public static DcSystemModel DcSystem4X850W
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return new DcSystemModel(
                    ConfigVBus.Std54V, ConfigVBus.Std54VMin, ConfigVBus.Std54VMax,
                    ConfigTempCompensation.Std54V, ConfigTempCompensation.Std54VMin, ConfigTempCompensation.Std54VMax,
                    ConfigBattery.ConfStd(1000, 100, 2f, 0.5f, 100), ConfigBattery.ConfStdMin, ConfigBattery.ConfStdMax,
                    new ConfigTestBat(BatteryTestType.Capacity, 0, 0.0f, 46.0f, 1000, 2.0f, 10, 1440),
                    new ConfigTestBat(BatteryTestType.Capacity, 0, 0.0f, 30.0f, 3.0f, 2.0f, 1, 0),
                    new ConfigTestBat(BatteryTestType.Capacity, 3000, 100, 60.0f, 100, 90, 5000, 5000),
                    new ConfigBoost(false, 46.0f, 56.4f, 2.0f, 2 * 60, 20),

                    new ConfigBoost(false, 2 * 43.0f / 2, 2 * 50.0f / 2, 0, 1 * 10, 0),
                    new ConfigBoost(false, 2 * 50.0f / 2, 2 * 58.0f / 2, 100, 4 * 60, 4 * 60)
                    );
            }
        }



        /// <summary>
        /// The ConfStd battery uses 2f, 0.5f, 100 and the nominal boost uses 2.0f as its fourth
        /// value; the 6X and 3X 54 V presets below use larger figures in these places.
        /// </summary>
        public static DcSystemModel DcSystem4X500W
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return new DcSystemModel(
                    ConfigVBus.Std54V, ConfigVBus.Std54VMin, ConfigVBus.Std54VMax,
                    ConfigTempCompensation.Std54V, ConfigTempCompensation.Std54VMin, ConfigTempCompensation.Std54VMax,
                    ConfigBattery.ConfStd(1000, 100, 2f, 0.5f, 100), ConfigBattery.ConfStdMin, ConfigBattery.ConfStdMax,
                    new ConfigTestBat(BatteryTestType.Capacity, 0, 0.0f, 46.0f, 1000, 2.0f, 10, 1440),
                    new ConfigTestBat(BatteryTestType.Capacity, 0, 0.0f, 30.0f, 3.0f, 2.0f, 1, 0),
                    new ConfigTestBat(BatteryTestType.Capacity, 3000, 100, 60.0f, 100, 90, 5000, 5000),
                    new ConfigBoost(false, 46.0f, 56.4f, 2.0f, 2 * 60, 20),
                    new ConfigBoost(false, 43.0f, 50.0f, 0, 1 * 10, 0),
                    new ConfigBoost(false, 50.0f, 58.0f, 100, 4 * 60, 4 * 60)
                    );
            }
        }



        /// <summary>
        /// Differs from DcSystem4X500W in the ConfStd battery (0.5f, 0.2f, 20) and in the minimum
        /// test, which uses 0.5f, 0.2f where the other 54 V presets have 3.0f, 2.0f.
        /// </summary>
        public static DcSystemModel DcSystem250W
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return new DcSystemModel(
                    ConfigVBus.Std54V, ConfigVBus.Std54VMin, ConfigVBus.Std54VMax,
                    ConfigTempCompensation.Std54V, ConfigTempCompensation.Std54VMin, ConfigTempCompensation.Std54VMax,
                    ConfigBattery.ConfStd(1000, 100, 0.5f, 0.2f, 20), ConfigBattery.ConfStdMin, ConfigBattery.ConfStdMax,
                    new ConfigTestBat(BatteryTestType.Capacity, 0, 0.0f, 46.0f, 1000, 2.0f, 10, 1440),
                    new ConfigTestBat(BatteryTestType.Capacity, 0, 0.0f, 30.0f, 0.5f, 0.2f, 1, 0),
                    new ConfigTestBat(BatteryTestType.Capacity, 3000, 100, 60.0f, 100, 90, 5000, 5000),
                    new ConfigBoost(false, 46.0f, 56.4f, 2.0f, 2 * 60, 20),
                    new ConfigBoost(false, 43.0f, 50.0f, 0, 1 * 10, 0),
                    new ConfigBoost(false, 50.0f, 58.0f, 100, 4 * 60, 4 * 60)
                    );
            }
        }


        /// <summary>
        /// Compared with DcSystem4X500W, the ConfStd battery becomes 3f, 1f, 250 and the nominal
        /// boost's fourth value becomes 4.0f; the rest is the same.
        /// </summary>
        public static DcSystemModel DcSystem6X1800W
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return new DcSystemModel(
                    ConfigVBus.Std54V, ConfigVBus.Std54VMin, ConfigVBus.Std54VMax,
                    ConfigTempCompensation.Std54V, ConfigTempCompensation.Std54VMin, ConfigTempCompensation.Std54VMax,
                    ConfigBattery.ConfStd(1000, 100, 3f, 1f, 250), ConfigBattery.ConfStdMin, ConfigBattery.ConfStdMax,
                    new ConfigTestBat(BatteryTestType.Capacity, 0, 0.0f, 46.0f, 1000, 2.0f, 10, 1440),
                    new ConfigTestBat(BatteryTestType.Capacity, 0, 0.0f, 30.0f, 3.0f, 2.0f, 1, 0),
                    new ConfigTestBat(BatteryTestType.Capacity, 3000, 100, 60.0f, 100, 90, 5000, 5000),
                    new ConfigBoost(false, 46.0f, 56.4f, 4.0f, 2 * 60, 20),
                    new ConfigBoost(false, 43.0f, 50.0f, 0, 1 * 10, 0),
                    new ConfigBoost(false, 50.0f, 58.0f, 100, 4 * 60, 4 * 60)

                    );
            }
        }

        /// <summary>
        /// Same as DcSystem6X1800W except for two maximums: an explicit ConfigBattery replaces
        /// ConfStdMax, and the maximum test's fifth value is 5000 instead of 100.
        /// </summary>
        public static DcSystemModel DcSystem6X2600W
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return new DcSystemModel(
                    ConfigVBus.Std54V, ConfigVBus.Std54VMin, ConfigVBus.Std54VMax,
                    ConfigTempCompensation.Std54V, ConfigTempCompensation.Std54VMin, ConfigTempCompensation.Std54VMax,
                    ConfigBattery.ConfStd(1000, 100, 3f, 1f, 250), ConfigBattery.ConfStdMin,
                    new ConfigBattery(3250.0f, 6500, 20.0f, 100.0f, 10, 5000, 500.0f, 5000),
                    new ConfigTestBat(BatteryTestType.Capacity, 0, 0.0f, 46.0f, 1000, 2.0f, 10, 1440),
                    new ConfigTestBat(BatteryTestType.Capacity, 0, 0.0f, 30.0f, 3.0f, 2.0f, 1, 0),
                    new ConfigTestBat(BatteryTestType.Capacity, 3000, 100, 60.0f, 5000, 90, 5000, 5000),
                    new ConfigBoost(false, 46.0f, 56.4f, 4.0f, 2 * 60, 20),
                    new ConfigBoost(false, 43.0f, 50.0f, 0, 1 * 10, 0),
                    new ConfigBoost(false, 50.0f, 58.0f, 100, 4 * 60, 4 * 60)
                    );
            }
        }


        /// <summary>
        /// Uses the Alpha bus-voltage triple and builds its boosts with ConfigBoost.ConfigCordex4Kw
        /// instead of the constructor. Its test triple also differs from the other 54 V presets: a
        /// fifth value of 0 in the nominal and minimum tests, and 54.0f, 6000, 200 in the maximum
        /// test.
        /// </summary>
        public static DcSystemModel DcSystem6X4Kw48VAlpha
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                var conf = new DcSystemModel(
                    ConfigVBus.Std54VAlpha, ConfigVBus.Std54VMinAlpha, ConfigVBus.Std54VMaxAlpha,
                    ConfigTempCompensation.Std54V, ConfigTempCompensation.Std54VMin, ConfigTempCompensation.Std54VMax,
                    ConfigBattery.ConfStd(1000, 100, 3f, 1f, 250), ConfigBattery.ConfStdMin,
                    new ConfigBattery(5000.0f, 10000, 20.0f, 100.0f, 10, 5000, 500.0f, 10000),
                    new ConfigTestBat(BatteryTestType.Capacity, 0, 0.0f, 46.0f, 0, 2.0f, 10, 1440),
                    new ConfigTestBat(BatteryTestType.Capacity, 0, 0.0f, 44.0f, 0, 2.0f, 1, 0),
                    new ConfigTestBat(BatteryTestType.Capacity, 3000, 100, 54.0f, 6000, 200, 5000, 5000),
                    ConfigBoost.ConfigCordex4Kw(false, 46.0f, 53.0f, 56.4f, 4.0f, 2 * 60),
                    ConfigBoost.ConfigCordex4Kw(false, 43.0f, 42.0f, 49.8f, 0, 1 * 10),
                    ConfigBoost.ConfigCordex4Kw(false, 50.0f, 60.2f, 60.2f, 100, 4 * 60)
                    );

                //Alpha Modifications
                conf.MyConfigVbus.CordexOvp = 60f;
                // These writes run after construction, so they replace whatever the Alpha bus
                // objects held. The nominal OVP of 60 set just above falls between this minimum of
                // 0 and the maximum of 63.
                conf.MyConfigVbusMin.CordexOvp = 0;
                conf.MyConfigVbusMax.CordexOvp = 63f;
                // The nominal safe voltage of 51.4 falls between the minimum of 46 and the maximum
                // of 56 set just below.
                conf.MyConfigVbus.CordexSafeVoltage = 51.4f;
                conf.MyConfigVbusMax.CordexSafeVoltage = 56f;
                conf.MyConfigVbusMin.CordexSafeVoltage = 46;

                // Returns the model with the changes already applied to its bus-voltage objects.
                return conf;
            }
        }

        
        /// <summary>
        /// Identical to DcSystem6X1800W except for the last ConfStd battery value, 150 instead of
        /// 250.
        /// </summary>
        public static DcSystemModel DcSystem3X1800W
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return new DcSystemModel(
                    ConfigVBus.Std54V, ConfigVBus.Std54VMin, ConfigVBus.Std54VMax,
                    ConfigTempCompensation.Std54V, ConfigTempCompensation.Std54VMin, ConfigTempCompensation.Std54VMax,
                    ConfigBattery.ConfStd(1000, 100, 3f, 1f, 150), ConfigBattery.ConfStdMin, ConfigBattery.ConfStdMax,
                    new ConfigTestBat(BatteryTestType.Capacity, 0, 0.0f, 46.0f, 1000, 2.0f, 10, 1440),
                    new ConfigTestBat(BatteryTestType.Capacity, 0, 0.0f, 30.0f, 3.0f, 2.0f, 1, 0),
                    new ConfigTestBat(BatteryTestType.Capacity, 3000, 100, 60.0f, 100, 90, 5000, 5000),
                    new ConfigBoost(false, 46.0f, 56.4f, 4.0f, 2 * 60, 20),
                    new ConfigBoost(false, 43.0f, 50.0f, 0, 1 * 10, 0),
                    new ConfigBoost(false, 50.0f, 58.0f, 100, 4 * 60, 4 * 60)
                    );
            }
        }


        /// <summary>
        /// Takes both the bus-voltage and the temperature-compensation triples from the 96 V sets,
        /// and uses 96 V figures in the test and boost values; the battery arguments match
        /// DcSystem6X1800W.
        /// </summary>
        public static DcSystemModel DcSystem6X3Kw96V
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return new DcSystemModel(
                    ConfigVBus.Std96V, ConfigVBus.Std96VMin, ConfigVBus.Std96VMax,
                    ConfigTempCompensation.Std96V, ConfigTempCompensation.Std96VMin, ConfigTempCompensation.Std96VMax,
                        ConfigBattery.ConfStd(1000, 100, 3f, 1f, 250), ConfigBattery.ConfStdMin, ConfigBattery.ConfStdMax,
                        new ConfigTestBat(BatteryTestType.Capacity, 0, 0.0f, 80.5f, 2000, 2.0f, 10, 1440),
                    new ConfigTestBat(BatteryTestType.Capacity, 0, 0.0f, 52.5f, 10, 2.0f, 1, 0),
                    new ConfigTestBat(BatteryTestType.Capacity, 3000, 100, 105f, 5000, 90, 5000, 5000),
                    new ConfigBoost(false, 80.5f, 98.7f, 4.0f, 2 * 60, 20),
                    new ConfigBoost(false, 75.25f, 87.5f, 0, 1 * 10, 0),
                    new ConfigBoost(false, 87.5f, 101.5f, 100, 4 * 60, 4 * 60)
                    );
            }
        }


        /// <summary>
        /// Same layout as the 96 V preset, with the 110 V bus and temperature sets and the 110 V
        /// test and boost figures.
        /// </summary>
        public static DcSystemModel DcSystem6X3Kw110V
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {                
                return new DcSystemModel(
                    ConfigVBus.Std110V, ConfigVBus.Std110VMin, ConfigVBus.Std110VMax,
                    ConfigTempCompensation.Std110V, ConfigTempCompensation.Std110VMin, ConfigTempCompensation.Std110VMax,
                    ConfigBattery.ConfStd(1000, 100, 3f, 1f, 250), ConfigBattery.ConfStdMin, ConfigBattery.ConfStdMax,
                    new ConfigTestBat(BatteryTestType.Capacity, 0, 0.0f, 92.0f, 2000, 2.0f, 10, 1440),
                    new ConfigTestBat(BatteryTestType.Capacity, 0, 0.0f, 60.0f, 10, 2.0f, 1, 0),
                    new ConfigTestBat(BatteryTestType.Capacity, 3000, 100, 120.0f, 5000, 90, 5000, 5000),
                    new ConfigBoost(false, 92.0f, 112.8f, 4.0f, 2 * 60, 20),
                    new ConfigBoost(false, 86.0f, 100.0f, 0, 1 * 10, 0),
                    new ConfigBoost(false, 100.0f, 116.0f, 100, 4 * 60, 4 * 60)
                    );
            }
        }


        /// <summary>
        /// The boost triple keeps the first values 92, 86 and 100 from the 110 V preset and changes
        /// only the second values, to 310.2, 275 and 319; the integer literal 86 converts
        /// implicitly to float.
        /// </summary>
        public static DcSystemModel DcSystem6X3Kw300V
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get                
            {
                return new DcSystemModel(
                    ConfigVBus.Std300V, ConfigVBus.Std300VMin, ConfigVBus.Std300VMax,
                    ConfigTempCompensation.Std300V, ConfigTempCompensation.Std300VMin, ConfigTempCompensation.Std300VMax,
                    ConfigBattery.ConfStd(1000, 100, 3f, 1f, 250), ConfigBattery.ConfStdMin, ConfigBattery.ConfStdMax,
                    new ConfigTestBat(BatteryTestType.Capacity, 0, 0.0f, 253.0f, 1000, 2.0f, 10, 1440),
                    new ConfigTestBat(BatteryTestType.Capacity, 0, 0.0f, 165.0f, 0.5f, 0.5f, 1, 0),
                    new ConfigTestBat(BatteryTestType.Capacity, 3000, 100, 330.0f, 100, 90, 5000, 5000),
                    new ConfigBoost(false, 92.0f, 310.2f, 4.0f, 2 * 60, 20),
                    new ConfigBoost(false, 86, 275.0f, 0, 1 * 10, 0),
                    new ConfigBoost(false, 100.0f, 319.0f, 100, 4 * 60, 4 * 60)
                    );
            }
        }


        /// <summary>
        /// Like the 300 V preset, the boost first values stay at 92, 86 and 100, while the second
        /// values become 129.72, 115 and 133.40.
        /// </summary>
        public static DcSystemModel DcSystem6X3Kw125V
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get               
            {
                return new DcSystemModel(
                    ConfigVBus.Std125V, ConfigVBus.Std125VMin, ConfigVBus.Std125VMax,
                    ConfigTempCompensation.Std125V, ConfigTempCompensation.Std125VMin, ConfigTempCompensation.Std125VMax,
                    ConfigBattery.ConfStd(1000, 100, 3f, 1f, 250), ConfigBattery.ConfStdMin, ConfigBattery.ConfStdMax,
                    new ConfigTestBat
                        (BatteryTestType.Capacity, 0, 0.0f, 105.8f, 1000, 2.0f, 10, 1440),
                    new ConfigTestBat(BatteryTestType.Capacity, 0, 0.0f, 69.0f, 3.0f, 2.0f, 1, 0),
                    new ConfigTestBat(BatteryTestType.Capacity, 3000, 100, 138.0f, 100, 90, 5000, 5000),
                    new ConfigBoost(false, 92.0f, 129.72f, 4.0f, 2 * 60, 20),
                    new ConfigBoost(false, 86, 115.0f, 0, 1 * 10, 0),
                    new ConfigBoost(false, 100.0f, 133.40f, 100, 4 * 60, 4 * 60)
                    );
            }
        }



        /// <summary>
        /// The maximum boost passes 40f for both of its first two values, while the nominal and
        /// minimum boosts have different values in those two places.
        /// </summary>
        public static DcSystemModel DcSystem6X1500W24V
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get                   
            {
                return new DcSystemModel(
                    ConfigVBus.Std24V, ConfigVBus.Std24VMin, ConfigVBus.Std24VMax,
                    ConfigTempCompensation.Std24V, ConfigTempCompensation.Std24VMin, ConfigTempCompensation.Std24VMax,
                    ConfigBattery.ConfStd(1000, 100, 3f, 1f, 250), ConfigBattery.ConfStdMin, ConfigBattery.ConfStdMax,
                    new ConfigTestBat(BatteryTestType.Capacity, 0, 0.0f, 23.0f, 1000, 2.0f, 10, 1440),
                    new ConfigTestBat(BatteryTestType.Capacity, 0, 0.0f, 15.0f, 3.0f, 2.0f, 1, 0),
                    new ConfigTestBat(BatteryTestType.Capacity, 3000, 100, 40.0f, 100, 90, 5000, 5000),
                    new ConfigBoost(false, 23f, 28.2f, 4.0f, 2 * 60, 20),
                    new ConfigBoost(false, 21.5f, 25f, 0, 1 * 10, 0),
                    new ConfigBoost(false, 40f, 40f, 100, 4 * 60, 4 * 60)
                    );
            }
        }


        /// <summary>
        /// Pairs the custom 53 V to 120 V bus triple with the 110 V temperature-compensation
        /// triple. Its nominal and minimum boosts repeat the values of DcSystem6X1500W24V; only the
        /// maximum boost differs (25f, 29f).
        /// </summary>
        public static DcSystemModel DcSystem3X1500W53Vto120V
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return new DcSystemModel(
                    ConfigVBus.Custom53VTo120V, ConfigVBus.Custom53VTo120VMin, ConfigVBus.Custom53VTo120VMax,
                    ConfigTempCompensation.Std110V, ConfigTempCompensation.Std110VMin, ConfigTempCompensation.Std110VMax,
                    ConfigBattery.ConfStd(1000, 100, 3f, 1f, 250), ConfigBattery.ConfStdMin, ConfigBattery.ConfStdMax,
                    new ConfigTestBat(BatteryTestType.Capacity, 0, 0.0f, 55f, 1000, 2.0f, 10, 1440),
                    new ConfigTestBat(BatteryTestType.Capacity, 0, 0.0f, 40f, 3.0f, 2.0f, 1, 0),
                    new ConfigTestBat(BatteryTestType.Capacity, 3000, 100, 120.0f, 100, 90, 5000, 5000),
                    new ConfigBoost(false, 23f, 28.2f, 4.0f, 2 * 60, 20),
                    new ConfigBoost(false, 21.5f, 25f, 0, 1 * 10, 0),
                    new ConfigBoost(false, 25f, 29f, 100, 4 * 60, 4 * 60));
            }
        }
        #endregion
    }
}
