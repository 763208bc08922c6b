/*
 * Holds the rectifier display texts as shared read-only StrPtr values that are created once, when
 * the class is first used. Short labels are built with StrPtr.New, and the help texts that go with
 * them are built alongside, so callers read a field instead of creating the text themselves.
 */
namespace ZalmeMex.CStr
{
    using ZalmeMex.Features.Strings;

    public static class CStrRectifier
    {
        public static readonly StrPtr ShortError;
        public static readonly StrPtr FanError;
        public static readonly StrPtr FanFailHelp;
        public static readonly StrPtr DeratingError;
        public static readonly StrPtr RectifierFail;
        public static readonly StrPtr RectifierFailHelp;
        public static readonly StrPtr RectifierMinor;
        public static readonly StrPtr RectifierMinorHelp;
        public static readonly StrPtr CurrentLimit;
        public static readonly StrPtr CurrentLimitHelp;
        public static readonly StrPtr PowerLimit;
        public static readonly StrPtr PowerLimitHelp;

        /// <summary>
        /// The static constructor runs once, before the first access to any member. It is the only
        /// place where the readonly fields declared above can be assigned.
        /// </summary>
        static CStrRectifier()
        {
            ShortError = StrPtr.New("Short Error");
            FanError = StrPtr.New("Fan Error");
            FanFailHelp = StrPtr.NewHelp("One or more fans has stopped working");
            DeratingError = StrPtr.New("Derating Error");
            RectifierFail = StrPtr.New("Rectifier Fail");
            RectifierFailHelp = StrPtr.NewHelp("The rectifier has at least one fail alarm active and is unable to output any power.  It may need to be replaced.");
            RectifierMinor = StrPtr.New("Rectifier Minor");
            RectifierMinorHelp = StrPtr.New("The rectifier has at least one minor alarm active and may be unable to output full power.");
            CurrentLimit = StrPtr.New("Current Limit");
            CurrentLimitHelp = StrPtr.NewHelp("The rectifier output current is at the maximum.");
            PowerLimit = StrPtr.New("Power Limit");
            PowerLimitHelp = StrPtr.NewHelp("The rectifier output power is at the maximum.");
        }

        #region Texts the callers use
        /// <summary>
        /// Static field initializers run before the static constructor body, in declaration order.
        /// So these two texts are created before any of the fields assigned in the constructor.
        /// </summary>
        public readonly static StrPtr LocateRectifierClear = StrPtr.New("Locate Rectifier Clear");
        public readonly static StrPtr OutputVoltage = StrPtr.New("Output Voltage");
        #endregion
    }
}
