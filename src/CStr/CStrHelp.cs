/*
 * Holds sixteen shared help texts for device and rectifier settings, each built once through
 * StrPtr.NewHelp and kept in a static readonly field. The fields stay unassigned until the static
 * constructor runs, and the runtime runs it on the first access to any static member of the class.
 * After that no code can rebind a field, so every caller reads the same instance.
 */
using ZalmeMex.Features.Strings;

namespace ZalmeMex.CStr
{
    public static class CStrHelp
    {
        public static readonly StrPtr CanNodeIdHelp;

        public static readonly StrPtr Rs485NodeIdHelp;

        public static readonly StrPtr RectifierFailHelp;

        public static readonly StrPtr RectifierMinorHelp;

        public static readonly StrPtr CurrentLimitHelp;

        public static readonly StrPtr PowerLimitHelp;

        public static readonly StrPtr FanFailHelp;

        public static readonly StrPtr AverageOutputVoltageHelp;

        public static readonly StrPtr AverageInputVoltageHelp;

        public static readonly StrPtr NumberOfCommFailRectifierHelp;

        public static readonly StrPtr TheCustomNameOfTheDigitalInputHelp;

        public static readonly StrPtr DigitalInputNormalStateHelp;

        public static readonly StrPtr DeviceProductName;

        public static readonly StrPtr DeviceHardwareRevCode;

        public static readonly StrPtr VersionOfFirmwareRunning;

        public static readonly StrPtr ManufactureSerialNumberOfDevice;

        /// <summary>
        /// Assigns the fields in the order they are declared. Because the class has an explicit
        /// static constructor, this runs exactly at the first touch of a member, not at some
        /// earlier moment the runtime might pick.
        /// </summary>
        static CStrHelp()
        {
            CanNodeIdHelp = StrPtr.NewHelp("The identifier of the device on the CAN bus.");
            Rs485NodeIdHelp = StrPtr.NewHelp("The identifier of the device on the RS485 modbus.");
            RectifierFailHelp = StrPtr.NewHelp("The rectifier has at least one fail alarm active and is unable to output any power.  It may need to be replaced.");
            RectifierMinorHelp = StrPtr.NewHelp("The rectifier has at least one minor alarm active and may be unable to output full power.");
            CurrentLimitHelp = StrPtr.NewHelp("The rectifier output current is at the maximum.");
            PowerLimitHelp = StrPtr.NewHelp("The rectifier output power is at the maximum.");
            FanFailHelp = StrPtr.NewHelp("One or more fans has stopped working");
            AverageOutputVoltageHelp = StrPtr.NewHelp("The average output voltage of all communicating and non-failed rectifiers.");
            AverageInputVoltageHelp = StrPtr.NewHelp("The average AC mains input voltage of all communicating and non-failed rectifiers.");
            NumberOfCommFailRectifierHelp = StrPtr.NewHelp("The actual number of rectifier with communication failure.");
            TheCustomNameOfTheDigitalInputHelp = StrPtr.NewHelp("The custom name of the digital input");
            // By its wording, this text ties the alarm to the configured normal state: the alarm
            // is set whenever the input is not in the state the boolean describes.
            DigitalInputNormalStateHelp = StrPtr.NewHelp("True/False value defining if the digital input is normally closed. If this digital input is not in this default state, the related alarm is set.");
            // These last four names lack the Help suffix but go through NewHelp like the rest, so
            // the factory call tells which kind of text each one is, not the name.
            DeviceProductName = StrPtr.NewHelp("The device product name");
            DeviceHardwareRevCode = StrPtr.NewHelp("The device hardware revision code.");
            VersionOfFirmwareRunning = StrPtr.NewHelp("The version of the firmware running on the device.");
            ManufactureSerialNumberOfDevice = StrPtr.NewHelp("The manufacturer serial number of the device.");
        }
    }
}
