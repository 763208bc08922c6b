/*
 * Exposes one DC output group of an Inview gateway as a set of readable data elements. The
 * constructor creates an empty GarderaAcOutVars holder, and InitWithoutIdShifts then creates
 * fourteen ElementData entries, each wired to a pair of private getters: one returns text and one
 * returns the raw value. Every getter reads the AcOut field at the moment it is called, so
 * refreshing that object, or replacing it, changes what the elements report without rebuilding
 * them. The group number is only used to make the element descriptions distinct.
 */
using System.Globalization;
using ZalmeMex.Collections;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.Equipments;
using ZalmeMex.Features.Strings;
using ZalmeMex.CStr;
using ZalmeMex.EquipmentProxy;

namespace ZalmeMex.Devices.Ethernet.Gardera
{
    public class LinkableGarderaDcOutGroup : LinkableCollectionWithSameStartId
    {
        /// <summary>
        /// Group number supplied by the caller and appended to every element description in
        /// invariant culture, e.g. id 3 gives "Output Voltage in volts group 3".
        /// </summary>
        private readonly ushort _id;
        private ElementData _edOutputVoltage;
        private ElementData _edOutputCurrent;
        private ElementData _edOutputPower;
        private ElementData _edLoadingRatio;
        private ElementData _edLoadRatioW;
        private ElementData _edNumberOfModulesConfigured;
        private ElementData _edAmountofredundancyConfigured;
        private ElementData _edDcInputPower;
        private ElementData _edInstalledPowerW;
        private ElementData _edAvailablePowerW;
        private ElementData _edNumberOfModuleSeenByT2S;
        private ElementData _edNumberOfModuleDeliveringOutput;
        private ElementData _edNumberOfModuleManuallyOff;
        private ElementData _edNumberOfModuleInFailure;

        /// <summary>
        /// Made by the constructor; the gateway refreshes it in place (UpdateFromTemp).
        /// </summary>
        public GarderaAcOutVars AcOut;

        /// <summary>
        /// DC output group number id (1 to 8) of an Inview gateway, with its own readings; no group
        /// or subgroup text (its callers give none).
        /// </summary>
        public LinkableGarderaDcOutGroup(ushort id) : base(null, null)
        {
            _id = id;
            // AcOut has to exist before any getter runs, because every getter dereferences it
            // without a null check.
            AcOut = new GarderaAcOutVars();
        }

        /// <summary>
        /// Position numbers are sparse (0, 1, 2, 5, 7, 9, 10, 11, 14, 16, 18, 19, 20, 21), so the
        /// gaps are left unused by this class, and each new element needs a number not already
        /// taken here. Only voltage, current and power are recorded by default; the other eleven
        /// are DisabledByDefault.
        /// </summary>
        protected override void InitWithoutIdShifts()
        {
            _edOutputVoltage = new ElementData(this, 0, CStrRectifier.OutputVoltage, SomeEnum.Unit.Volt, GetOutputVoltage, GetOutputVoltageValue, RecordMode.EnabledByDefault, "Output Voltage in volts group " + _id.ToString(CultureInfo.InvariantCulture));
            _edOutputCurrent = new ElementData(this, 1, CStrGeneric.OutputCurrent, SomeEnum.Unit.Ampere, GetOutputCurrent, GetOutputCurrentValue, RecordMode.EnabledByDefault, "Output Current in amperes group " + _id.ToString(CultureInfo.InvariantCulture));
            _edOutputPower = new ElementData(this, 2, CStrGeneric.OutputPower, SomeEnum.Unit.Watt, GetOutputPower, GetOutputPowerValue, RecordMode.EnabledByDefault, "Output power in watts group " + _id.ToString(CultureInfo.InvariantCulture));
            _edLoadingRatio = new ElementData(this, 5, CStrInverter.LoadingRatioAvailablePowerW, SomeEnum.Unit.Percent, GetLoadingRatio, GetLoadingRatioValue, RecordMode.DisabledByDefault, "Ratio between output load and available power expressed in watts group " + _id.ToString(CultureInfo.InvariantCulture));
            _edLoadRatioW = new ElementData(this, 7, CStrInverter.LoadingRatioInstalledPowerW, SomeEnum.Unit.Percent, GetLoadingRatioW, GetLoadingRatioWValue, RecordMode.DisabledByDefault, "Ratio between output load and installed power expressed in watts group " + _id.ToString(CultureInfo.InvariantCulture));
            _edNumberOfModulesConfigured = new ElementData(this, 9, CStrInverter.NumberOfModulesConfigured, SomeEnum.Unit.None, GetNumberOfModulesConfigured, GetNumberOfModulesConfiguredValue, RecordMode.DisabledByDefault, "Number of modules configured for the phase " + _id.ToString(CultureInfo.InvariantCulture));
            _edAmountofredundancyConfigured = new ElementData(this, 10, CStrInverter.AmountOfReduncancyConfigured, SomeEnum.Unit.None, GetAmountofredundancyConfigured, GetAmountofredundancyConfiguredValue, RecordMode.DisabledByDefault, "Amount of redundancy configured in the phase " + _id.ToString(CultureInfo.InvariantCulture));
            _edDcInputPower = new ElementData(this, 11, CStrInverter.DCInputPower, SomeEnum.Unit.Watt, GetDcInputPower, GetDcInputPowerValue, RecordMode.DisabledByDefault, "DC input power for group " + _id.ToString(CultureInfo.InvariantCulture));
            _edInstalledPowerW = new ElementData(this, 14, CStrInverter.InstalledPowerW, SomeEnum.Unit.Watt, GetInstalledPowerGroup, GetInstalledPowerGroupValue, RecordMode.DisabledByDefault, "Installed power value in watts for group " + _id.ToString(CultureInfo.InvariantCulture));
            _edAvailablePowerW = new ElementData(this, 16, CStrInverter.AvailablePowerW, SomeEnum.Unit.Watt, GetAvailablePowerGroup, GetAvailablePowerGroupValue, RecordMode.DisabledByDefault, "Available power value in watts for group " + _id.ToString(CultureInfo.InvariantCulture));
            _edNumberOfModuleSeenByT2S = new ElementData(this, 18, CStrInverter.NumberOfModuleSeen, SomeEnum.Unit.None, GetNumberOfModuleSeen, GetNumberOfModuleSeenValue, RecordMode.DisabledByDefault, "Number of modules seen by T2S for group " + _id.ToString(CultureInfo.InvariantCulture));
            _edNumberOfModuleDeliveringOutput = new ElementData(this, 19, CStrInverter.NumberOfModulesDeliveringOutput, SomeEnum.Unit.None, GetNumberOfModulesDeliveringOutput, GetNumberOfModulesDeliveringOutputValue, RecordMode.DisabledByDefault, "Number of modules delivering output for group " + _id.ToString(CultureInfo.InvariantCulture));
            // Paired with GetNumberOperating and GetNumberOperatingValue, which return
            // CountInvManuallyOff whatever their names suggest.
            _edNumberOfModuleManuallyOff = new ElementData(this, 20, CStrInverter.NumberOfModulesManuallyOff, SomeEnum.Unit.None, GetNumberOperating, GetNumberOperatingValue, RecordMode.DisabledByDefault, "Number of modules manually off for group " + _id.ToString(CultureInfo.InvariantCulture));
            // The GetNumberKo pair reads CountInvKo, the count behind the modules-in-failure
            // element.
            _edNumberOfModuleInFailure = new ElementData(this, 21, CStrInverter.NumberOfModuleInFailure, SomeEnum.Unit.None, GetNumberKo, GetNumberKoValue, RecordMode.DisabledByDefault, "Number of modules in failure for group " + _id.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Formatted with the invariant culture, so a fractional reading always uses a point
        /// separator, e.g. 48.2 stays "48.2" whatever the machine locale.
        /// </summary>
        private string GetOutputVoltage()
        {
            return AcOut.Vout.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns the reading as object, unformatted, for callers that need the number rather than
        /// display text.
        /// </summary>
        private object GetOutputVoltageValue()
        {
            return AcOut.Vout;
        }

        private string GetOutputCurrent()
        {
            return AcOut.Iout.ToString(CultureInfo.InvariantCulture);
        }

        private object GetOutputCurrentValue()
        {
            return AcOut.Iout;
        }

        private string GetOutputPower()
        {
            return AcOut.OutPowerInW.ToString(CultureInfo.InvariantCulture);
        }

        private object GetOutputPowerValue()
        {
            return AcOut.OutPowerInW;
        }

        /// <summary>
        /// Uses one decimal and the current culture, because no provider is passed, unlike the
        /// invariant voltage, current and power text. For example, 72.46 gives "72.5", or "72,5"
        /// under a comma-decimal locale.
        /// </summary>
        private string GetLoadingRatio()
        {
            return AcOut.RatioAvailableW.ToString("F1");
        }

        private object GetLoadingRatioValue()
        {
            return AcOut.RatioAvailableW;
        }

        /// <summary>
        /// Same one-decimal, current-culture formatting as GetLoadingRatio, but for the ratio
        /// against installed rather than available power.
        /// </summary>
        private string GetLoadingRatioW()
        {
            return AcOut.RatioInstalledW.ToString("F1");
        }

        private object GetLoadingRatioWValue()
        {
            return AcOut.RatioInstalledW;
        }

        private string GetNumberOfModulesConfigured()
        {
            // Module counts use plain ToString with the current culture and no fixed decimals.
            return AcOut.CountOndCfg.ToString();
        }

        private object GetNumberOfModulesConfiguredValue()
        {
            return AcOut.CountOndCfg;
        }

        private string GetAmountofredundancyConfigured()
        {
            return AcOut.Redundancy.ToString();
        }

        private object GetAmountofredundancyConfiguredValue()
        {
            return AcOut.Redundancy;
        }

        /// <summary>
        /// F0 rounds away the fraction for display, e.g. 1234.6 W shows as "1235";
        /// GetDcInputPowerValue still returns the unrounded number.
        /// </summary>
        private string GetDcInputPower()
        {
            return AcOut.PinDc.ToString("F0");
        }

        private object GetDcInputPowerValue()
        {
            return AcOut.PinDc;
        }

        /// <summary>
        /// Same whole-number F0 display as the DC input power; the Value getter below returns the
        /// unrounded figure.
        /// </summary>
        private string GetInstalledPowerGroup()
        {
            return AcOut.InstalledPowerInW.ToString("F0");
        }

        private object GetInstalledPowerGroupValue()
        {
            return AcOut.InstalledPowerInW;
        }

        /// <summary>
        /// Same whole-number F0 display as installed power, applied to the available power of the
        /// group.
        /// </summary>
        private string GetAvailablePowerGroup()
        {
            return AcOut.AvailablePowerInW.ToString("F0");
        }

        private object GetAvailablePowerGroupValue()
        {
            return AcOut.AvailablePowerInW;
        }

        private string GetNumberOfModuleSeen()
        {
            return AcOut.CountInvSeen.ToString();
        }

        private object GetNumberOfModuleSeenValue()
        {
            return AcOut.CountInvSeen;
        }

        private string GetNumberOfModulesDeliveringOutput()
        {
            return AcOut.CountInvOk.ToString();
        }

        private object GetNumberOfModulesDeliveringOutputValue()
        {
            return AcOut.CountInvOk;
        }

        /// <summary>
        /// Backs the manually-off element; it returns CountInvManuallyOff, not a count of operating
        /// modules.
        /// </summary>
        private string GetNumberOperating()
        {
            return AcOut.CountInvManuallyOff.ToString();
        }

        private object GetNumberOperatingValue()
        {
            return AcOut.CountInvManuallyOff;
        }

        private string GetNumberKo()
        {
            return AcOut.CountInvKo.ToString();
        }

        private object GetNumberKoValue()
        {
            return AcOut.CountInvKo;
        }

    }
}
