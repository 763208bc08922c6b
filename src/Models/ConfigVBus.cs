
namespace ZalmeMex.Models
{
  /// <summary>
  /// Bus voltage alarm thresholds with hysteresis, plus low voltage disconnect settings, for one
  /// system voltage; each factory property returns a new instance, so callers may change it freely.
  /// </summary>
  public class ConfigVBus
  {
    #region Standard configurations

    // Coefficient by which we have to multiply the voltage ref for 54V systems to get the 96 values
    private const float Coeff54To96 = 1.75F;

    /// <summary>
    /// 54V reference multiplier for 125V systems, e.g. 45 x 2.3 = 103.5 and 48 x 2.3 = 110.4 as in
    /// Std125V.
    /// </summary>
    private const float Coeff54To125 = 2.3F;

    /// <summary>
    /// Constructor for ConfigVBus class.  Initialises all values, except the cordex change, to the passed values
    /// </summary>
    /// <param name="float25">25 degrees celsius float value</param>
    /// <param name="extraLow">extra low value</param>
    /// <param name="extraLowHyst">extra low hysteresis value</param>
    /// <param name="low">low value</param>
    /// <param name="lowHyst">low hysteresis value</param>
    /// <param name="high">high value</param>
    /// <param name="highHyst">high hysteresis value</param>
    /// <param name="extraHigh">extra high value</param>
    /// <param name="extraHighHyst">extra high hysteresis value</param>
    /// <param name="lvdDisconnectVoltage">LVD disconnect voltage</param>
    /// <param name="lvdDisconnectDelaySeconds">LVD disconnet delay seconds</param>
    public ConfigVBus(float float25, float extraLow, float extraLowHyst, float low, float lowHyst, float high, float highHyst, float extraHigh, float extraHighHyst,
      float lvdDisconnectVoltage, uint lvdDisconnectDelaySeconds)
    {
      // Argument order here must match the positional calls in the factory properties below;
      // swapping two floats compiles without error.
      this.Float25 = float25;
      ExtraLow = extraLow;
      this.ExtraLowHyst = extraLowHyst;
      this.Low = low;
      this.LowHyst = lowHyst;
      this.High = high;
      this.HighHyst = highHyst;
      this.ExtraHigh = extraHigh;
      this.ExtraHighHyst = extraHighHyst;
      this.LVDDisconnectVoltage = lvdDisconnectVoltage;
      this.LVDDisconnectDelaySeconds = lvdDisconnectDelaySeconds;
    }

    /// <summary>
    /// Configuration for the 54V std values
    /// </summary>
    public static ConfigVBus Std54V
    {
      // 96V and 125V defaults follow from these values, e.g. 48 x 1.75 = 84 for the 96V low alarm.
      get { return new ConfigVBus(54F, 45F, 1F, 48F, 0.5F, 56.5F, 0.5F, 58F, 0.5F, 43.2F, 1); }
    }

    /// <summary>
    /// Configuration for the 54V minimum values
    /// </summary>
    public static ConfigVBus Std54VMin
    {
      // Min and max sets give the lower and upper limit of each field, not a usable configuration:
      // all four alarm levels are equal.
      get { return new ConfigVBus(40, 40, 0, 40, 0, 40, 0, 40, 0, 0, 1); }
    }

    /// <summary>
    /// Configuration for the 54V maximum values
    /// </summary>
    public static ConfigVBus Std54VMax
    {
      get { return new ConfigVBus(60, 60, 5, 60, 5, 60, 5, 60, 5, 50, 2000); }
    }

    /// <summary>
    /// Configuration for the 54V Alpha std values
    /// </summary>
    public static ConfigVBus Std54VAlpha
    {
      // Same numbers as Std54V; only the min and max limits differ for the Alpha variant.
      get { return new ConfigVBus(54F, 45F, 1.0F, 48F, 0.5F, 56.5F, 0.5F, 58F, 0.5F, 43.2F, 1); }
    }

    public static ConfigVBus Std54VMinAlpha
    {
      // Float limit is 47.5 here instead of 40 as in Std54VMin.
      get { return new ConfigVBus(47.5F, 40, 0, 40, 0, 40, 0, 40, 0, 0, 1); }
    }

    public static ConfigVBus Std54VMaxAlpha
    {
      // Float limit is 58.2 here instead of 60 as in Std54VMax.
      get { return new ConfigVBus(58.2F, 60, 5, 60, 5, 60, 5, 60, 5, 50, 2000); }
    }

    /// <summary>
    /// Configuration for the 96V std values
    /// </summary>
    public static ConfigVBus Std96V
    {
      // 54V values x 1.75, e.g. 54 x 1.75 = 94.5 and 43.2 x 1.75 = 75.6; hysteresis is doubled
      // rather than scaled.
      get { return new ConfigVBus(94.5F, 78.75F, 2F, 84F, 1F, 98.875F, 1F, 101.5F, 1F, 75.6F, 1); }
    }

    /// <summary>
    /// Configuration for the 96V minimum values
    /// </summary>
    public static ConfigVBus Std96VMin
    {
      // Unlike the other minimum sets, hysteresis may not go to zero and the LVD voltage starts at
      // 65.
      get { return new ConfigVBus(65, 65, .5F, 65, .50F, 70, 0.5F, 70, 0.5F, 65, 1); }
    }

    /// <summary>
    /// Configuration for the 96V maximum values
    /// </summary>
    public static ConfigVBus Std96VMax
    {
      get { return new ConfigVBus(105, 105, 10, 105, 10, 105, 10, 105, 10, 87.5F, 4000); }
    }

    /// <summary>
    /// Configuration for the 110V std values
    /// </summary>
    public static ConfigVBus Std110V
    {
      // Values are the 54V ones x 2 (e.g. 43.2 x 2 = 86.4), except the float level of 108.
      get { return new ConfigVBus(108F, 90F, 2F, 96F, 1F, 113F, 1F, 116F, 1F, 86.4F, 1); }
    }

    /// <summary>
    /// Configuration for the 110V minimum values
    /// </summary>
    public static ConfigVBus Std110VMin
    {
      get { return new ConfigVBus(60, 60, 0, 60, 0, 60, 0, 60, 0, 0, 1); }
    }

    /// <summary>
    /// Configuration for the 110V maximum values
    /// </summary>
    public static ConfigVBus Std110VMax
    {
      get { return new ConfigVBus(120, 120, 10, 120, 10, 120, 10, 120, 10, 100, 4000); }
    }

    /// <summary>
    /// Configuration for the 125V std values
    /// </summary>
    public static ConfigVBus Std125V
    {
      // 54V values x 2.3, except float 125 and high alarm 129.95 rather than 56.5 x 2.3.
      get { return new ConfigVBus(125F, 103.5F, 2F, 110.4F, 1F, 129.95F, 1F, 133.4F, 1F, 99.36F, 1); }
    }

    /// <summary>
    /// Configuration for the 125V minimum values
    /// </summary>
    public static ConfigVBus Std125VMin
    {
      get { return new ConfigVBus(92, 92, 0, 92, 0, 92, 0, 92, 0, 0, 1); }
    }

    /// <summary>
    /// Configuration for the 125V maximum values
    /// </summary>
    public static ConfigVBus Std125VMax
    {
      get { return new ConfigVBus(138, 138, 10, 138, 10, 138, 10, 138, 10, 115, 4000); }
    }

    /// <summary>
    /// Configuration for the 24V std values
    /// </summary>
    public static ConfigVBus Std24V
    {
      // Values are the 54V ones / 2 (e.g. 43.2 / 2 = 21.6), except float 27 and zero extra low
      // hysteresis.
      get { return new ConfigVBus(27F, 22F, 0F, 24F, 0.25F, 28.25F, 0.25F, 29F, 0.25F, 21.6F, 1); }
    }

    /// <summary>
    /// Configuration for hte 24V minimum values
    /// </summary>
    public static ConfigVBus Std24VMin
    {
      get { return new ConfigVBus(20, 20, 0, 20, 0, 20, 0, 20, 0, 0, 1); }
    }

    /// <summary>
    /// Configuration for the 24V maximum values
    /// </summary>
    public static ConfigVBus Std24VMax
    {
      get { return new ConfigVBus(30, 30, 2, 30, 2, 30, 2, 30, 2, 25, 1000); }
    }

    /// <summary>
    /// Configuration for the 300V std values
    /// </summary>
    public static ConfigVBus Std300V
    {
      // 54V values x 5.5, the factor DcSystemModel.DcSystem6X3Kw300V gives (253 = 5.5 x 46, boost
      // 310.2 = 5.5 x 56.4); hysteresis is doubled rather than scaled, as for 96V and 125V.
      get { return new ConfigVBus(297F, 247.5F, 2F, 264F, 1F, 310.75F, 1F, 319F, 1F, 237.6F, 1); }
    }

    /// <summary>
    /// Configuration for the 300V minimum values
    /// </summary>
    public static ConfigVBus Std300VMin
    {
      // Std54VMin x 5.5.
      get { return new ConfigVBus(220, 220, 0, 220, 0, 220, 0, 220, 0, 0, 1); }
    }

    /// <summary>
    /// Configuration for the 300V maximum values
    /// </summary>
    public static ConfigVBus Std300VMax
    {
      // Std54VMax x 5.5 (330 is the test battery maximum of DcSystem6X3Kw300V); hysteresis and
      // delay limits as the other high voltage maxima.
      get { return new ConfigVBus(330, 330, 10, 330, 10, 330, 10, 330, 10, 275, 4000); }
    }

    /// <summary>
    /// Configuration for the custom 53V to 120V bus (DcSystemModel.DcSystem3X1500W53Vto120V)
    /// </summary>
    public static ConfigVBus Custom53VTo120V
    {
      // No figure of its own stands in the tree: the 110V values, the nearest standard inside
      // the range (its system model also borrows the 110V temperature compensation).
      get { return Std110V; }
    }

    /// <summary>
    /// Configuration for the custom 53V to 120V minimum values
    /// </summary>
    public static ConfigVBus Custom53VTo120VMin
    {
      // Every level down to 53V, the bottom of the range; hysteresis and LVD as Std110VMin.
      get { return new ConfigVBus(53, 53, 0, 53, 0, 53, 0, 53, 0, 0, 1); }
    }

    /// <summary>
    /// Configuration for the custom 53V to 120V maximum values
    /// </summary>
    public static ConfigVBus Custom53VTo120VMax
    {
      // Std110VMax already tops every level at 120V, the top of the range.
      get { return Std110VMax; }
    }

    #endregion

    /// <summary>
    /// Volts, except the delay field in seconds; set by the constructor.
    /// </summary>
    public float Float25;
    public float ExtraLow;
    public float ExtraLowHyst;
    public float Low;
    public float LowHyst;
    public float High;
    public float HighHyst;
    public float ExtraHigh;
    public float ExtraHighHyst;
    public float LVDDisconnectVoltage;
    public uint LVDDisconnectDelaySeconds;

    /// <summary>
    /// The cordex voltage we should set to during a bootup
    /// </summary>
    public float CordexSafeVoltage = 51.4F;

    /// <summary>
    /// The cordex Overvoltage value for external use
    /// </summary>
    public float CordexOvp = 60;
  }
}
