/*
 * Holds temperature-compensation settings: an integer slope, a positive cap, a negative cap, and
 * two flags for float and equalize mode. Static getters give ready presets for each nominal
 * voltage: a default, a Min and a Max. Each Min preset holds the lowest value of each field and
 * each Max preset the highest. Every getter builds a new instance, so a caller can change the one
 * it gets without affecting any other caller. The 96V and 125V default slopes are computed from
 * the 54V base value of -7.2 by a voltage ratio.
 */
namespace ZalmeMex.Models
{
    public class ConfigTempCompensation
    {
        /// <summary>
        /// Ratio that scales the 54V base slope of -7.2 to the 96V default. Coeff54To125 does the
        /// same for the 125V default.
        /// </summary>
        private const float Coeff54To96 = 1.75f;
        private const float Coeff54To125 = 2.30f;

        /// <summary>
        /// Every default preset holds a negative slope. The Min and Max presets bound it, for
        /// example from -1000 to 0 for 54V.
        /// </summary>
        public int Slope;
        public float MaxPositiveTempCompensation;
        /// <summary>
        /// Stored as a negative number. Min presets push it down, for example to -10 for 54V, and
        /// Max presets hold 0.
        /// </summary>
        public float MaxNegativeTempCompensation;
        public bool EnableInFloatMode;
        public bool EnableInEqualizeMode;


        /// <summary>
        /// Turns float mode on. EnableInEqualizeMode keeps its default of false, so every preset
        /// compensates in float mode only.
        /// </summary>
        public ConfigTempCompensation(int slope, float maxPositiveTempCompensation, float maxNegativeTempCompensation)
        {
            EnableInFloatMode = true;
            Slope = slope;
            MaxPositiveTempCompensation = maxPositiveTempCompensation;
            MaxNegativeTempCompensation = maxNegativeTempCompensation;
        }

        /// <summary>
        /// Slope -72, which equals -7.2 x 10, the same base the 96V and 125V defaults scale. The
        /// caps are +3 and -3.
        /// </summary>
        public static ConfigTempCompensation Std54V
        {
            get
            {
                return new ConfigTempCompensation(-72, 3.0f, -3.0f);
            }
        }

        public static ConfigTempCompensation Std54VMin
        {
            get
            {
                return new ConfigTempCompensation(-1000, 0.0f, -10.0f);
            }
        }

        public static ConfigTempCompensation Std54VMax
        {
            get
            {
                return new ConfigTempCompensation(0, 10.0f, 0.0f);
            }
        }

        public static ConfigTempCompensation Std96V
        {
            get
            {
                // -7.2 x 1.75 x 10 = -126, so the 96V default slope is -126, with caps of +6 and
                // -6.
                return new ConfigTempCompensation((int)(-7.2 * Coeff54To96 * 10), 6.0f, -6.0f);
            }
        }

        public static ConfigTempCompensation Std96VMin
        {
            get
            {
                return new ConfigTempCompensation(-2000, 0.0f, -20.0f);
            }
        }

        public static ConfigTempCompensation Std96VMax
        {
            get
            {
                return new ConfigTempCompensation(0, 20.0f, 0.0f);
            }
        }

        public static ConfigTempCompensation Std110V
        {
            get
            {
                // The slope of -144 is twice the 54V slope. The caps and limits are the same as
                // for 96V and 125V.
                return new ConfigTempCompensation(-144, 6.0f, -6.0f);
            }
        }

        public static ConfigTempCompensation Std110VMin
        {
            get
            {
                return new ConfigTempCompensation(-2000, 0.0f, -20.0f);
            }
        }

        public static ConfigTempCompensation Std110VMax
        {
            get
            {
                return new ConfigTempCompensation(0, 20.0f, 0.0f);
            }
        }

        public static ConfigTempCompensation Std125V
        {
            get
            {
                // 2.30f is a little under 2.3, so -7.2 x 2.30f x 10 comes out just above -165.6.
                // The int cast truncates toward zero, which gives -165.
                return new ConfigTempCompensation((int)(-7.2 * Coeff54To125 * 10), 6.0f, -6.0f);
            }
        }

        public static ConfigTempCompensation Std125VMin
        {
            get
            {
                return new ConfigTempCompensation(-2000, 0.0f, -20.0f);
            }
        }

        public static ConfigTempCompensation Std125VMax
        {
            get
            {
                return new ConfigTempCompensation(0, 20.0f, 0.0f);
            }
        }

        public static ConfigTempCompensation Std24V
        {
            get
            {
                // The slope of -36 is half the 54V slope, with caps of +1 and -1.
                return new ConfigTempCompensation(-36, 1.0f, -1.0f);
            }
        }

        public static ConfigTempCompensation Std24VMin
        {
            get
            {
                return new ConfigTempCompensation(-500, 0.0f, -5.0f);
            }
        }

        public static ConfigTempCompensation Std24VMax
        {
            get
            {
                return new ConfigTempCompensation(0, 5.0f, 0.0f);
            }
        }

        // 54V slope x 5.5, the factor of DcSystemModel.DcSystem6X3Kw300V (-72 x 5.5 = -396); limits as
        // the other high voltage ones.
        public static ConfigTempCompensation Std300V
        {
            get
            {
                return new ConfigTempCompensation(-396, 6.0f, -6.0f);
            }
        }
        /// <summary>
        /// The limits are the same as the 96V, 110V and 125V Min presets.
        /// </summary>
        public static ConfigTempCompensation Std300VMin
        {
            get
            {
                return new ConfigTempCompensation(-2000, 0.0f, -20.0f);
            }
        }
        public static ConfigTempCompensation Std300VMax
        {
            get
            {
                return new ConfigTempCompensation(0, 20.0f, 0.0f);
            }
        }
    }
}
