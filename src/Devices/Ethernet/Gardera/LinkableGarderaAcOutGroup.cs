/*
 * Exposes one AC output group's readings as a fixed set of 22 data elements, each tied to one
 * field of the shared AcOut object. The constructor stores the group number and creates a
 * GarderaAcOutVars. The overridden InitWithoutIdShifts then builds one ElementData per reading.
 * Each gets a consecutive index from 0 to 21, a label constant, a unit, a record mode, a
 * description carrying the group number, and two getter delegates. The getters read AcOut on every
 * call, so filling AcOut or assigning a new instance to the field changes what the elements report
 * without rebuilding them. For each reading, one getter returns formatted text and the other
 * returns the value itself as an object.
 */
using System.Globalization;
using System.Runtime.CompilerServices;
using ZalmeMex.Collections;
using ZalmeMex.CStr;
using ZalmeMex.Entry;
using ZalmeMex.Features.Strings;

#pragma warning disable 1591

namespace ZalmeMex.Devices.Ethernet.Gardera {
    public class LinkableGarderaAcOutGroup : LinkableCollectionWithSameStartId{

        /// <summary>
        /// Group number, set once by the constructor and only read afterwards, when
        /// InitWithoutIdShifts appends it in invariant digits to each element's description.
        /// </summary>
        private readonly ushort _id;
        /// <summary>
        /// Every getter in this class reads this field at call time rather than a copy taken at
        /// construction. Because it is public and writable, assigning a different GarderaAcOutVars
        /// redirects all 22 elements to the new readings at once.
        /// </summary>
        public GarderaAcOutVars AcOut;

        /// <summary>
        /// AC output group number id (1 to 8) of an Inview gateway, with its own readings; no group
        /// or subgroup text (its callers give none).
        /// </summary>
        public LinkableGarderaAcOutGroup(ushort id) : base(null, null)
        {
            _id = id;
            // Uses GarderaAcOutVars' parameterless constructor, so the getters have an object to
            // read before any readings are stored in it.
            AcOut = new GarderaAcOutVars();
        }

        #region "ElementData Definition"
        /// <summary>
        /// One descriptor per reading, each created in InitWithoutIdShifts. Index order is set
        /// there, not by declaration order: _edAcInputPowerVa is declared before _edAcInputPowerW
        /// yet gets index 13 against 12, and the installed and available pairs are likewise
        /// swapped.
        /// </summary>
        private Elements.ElementData _edOutputVoltage;
        private Elements.ElementData _edOutputCurrent;
        private Elements.ElementData _edOutputPower;
        private Elements.ElementData _edOutputApparentPower;
        private Elements.ElementData _edOutputFrequency;

        /// <summary>
        /// Four percent ratios, in index order: against available power in W (5) and VA (6), then
        /// against installed power in W (7) and VA (8). The names do not mirror this;
        /// _edLoadRatioW, for instance, reads RatioInstalledW.
        /// </summary>
        private Elements.ElementData _edLoadingRatio;
        private Elements.ElementData _edLoadRatioVa;
        private Elements.ElementData _edLoadRatioW;
        private Elements.ElementData _edLoadRatioIva;

        /// <summary>
        /// The two configuration counts (9, 10) and the four module state counts (18–21) use
        /// Unit.None. Their text getters call ToString with no format string.
        /// </summary>
        private Elements.ElementData _edNumberOfModulesConfigured;
        private Elements.ElementData _edAmountofredundancyConfigured;
        private Elements.ElementData _edDcInputPower;
        private Elements.ElementData _edAcInputPowerVa;
        private Elements.ElementData _edAcInputPowerW;
        private Elements.ElementData _edInstalledPowerVa;
        private Elements.ElementData _edInstalledPowerW;
        private Elements.ElementData _edAvailablePowerVa;
        private Elements.ElementData _edAvailablePowerW;
        /// <summary>
        /// Module state counts, indices 18 to 21, read CountInvSeen, CountInvOk,
        /// CountInvManuallyOff and CountInvKo in that order.
        /// </summary>
        private Elements.ElementData _edNumberOfModuleSeenByT2S;
        private Elements.ElementData _edNumberOfModuleDeliveringOutput;
        private Elements.ElementData _edNumberOfModuleManuallyOff;
        private Elements.ElementData _edNumberOfModuleInFailure;
        #endregion

        /// <summary>
        /// NoInlining keeps this method and every getter below as separate methods that the JIT
        /// does not fold into their callers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void InitWithoutIdShifts(){
            // Every description ends with the group number formatted with the invariant culture.
            // For group 3 this gives "Output Voltage in volts group 3" under any machine locale.
            _edOutputVoltage = new Elements.ElementData(this, 0, CStrRectifier.OutputVoltage,
              Elements.SomeEnum.Unit.Volt, GetOutputVoltageStr, GetOutputVoltage, Elements.RecordMode.EnabledByDefault, "Output Voltage in volts group " + _id.ToString(CultureInfo.InvariantCulture));
            _edOutputCurrent = new Elements.ElementData(this, 1, CStrGeneric.OutputCurrent,
              Elements.SomeEnum.Unit.Ampere, GetOutputCurrentStr, GetOutputCurrent, Elements.RecordMode.EnabledByDefault, "Output Current in amperes group " + _id.ToString(CultureInfo.InvariantCulture));
            _edOutputPower = new Elements.ElementData(this, 2, CStrGeneric.OutputPower,
              Elements.SomeEnum.Unit.Watt, GetOutputPowerStr, GetOutputPower, Elements.RecordMode.EnabledByDefault, "Output power in watts group " + _id.ToString(CultureInfo.InvariantCulture));
            // From index 3 onward, every element is created with RecordMode.DisabledByDefault.
            // Only voltage, current and active power above use EnabledByDefault.
            _edOutputApparentPower = new Elements.ElementData(this, 3, CStrInverter.OutputApparentPower,
              Elements.SomeEnum.Unit.VA, GetOutputApparentPowerStr, GetOutputApparentPower, Elements.RecordMode.DisabledByDefault, "Output apparent power in VA group " + _id.ToString(CultureInfo.InvariantCulture));
            _edOutputFrequency = new Elements.ElementData(this, 4, CStrInverter.OutputFrequency,
              Elements.SomeEnum.Unit.Hertz, GetOutputFrequencyStr, GetOutputFrequency, Elements.RecordMode.DisabledByDefault, "Output Frequency in hertz group " + _id.ToString(CultureInfo.InvariantCulture));
            _edLoadingRatio = new Elements.ElementData(this, 5, CStrInverter.LoadingRatioAvailablePowerW,
              Elements.SomeEnum.Unit.Percent, GetLoadingRatioStr, GetLoadingRatio, Elements.RecordMode.DisabledByDefault, "Ratio between output load and available power expressed in watts group " + _id.ToString(CultureInfo.InvariantCulture));
            _edLoadRatioVa = new Elements.ElementData(this, 6, CStrInverter.LoadingRatioAvailablePowerVA,
              Elements.SomeEnum.Unit.Percent, GetLoadRatioStrVa, GetLoadRatioVa, Elements.RecordMode.DisabledByDefault, "Ratio between output load and available power expressed in VA group " + _id.ToString(CultureInfo.InvariantCulture));
            _edLoadRatioW = new Elements.ElementData(this, 7, CStrInverter.LoadingRatioInstalledPowerW,
              Elements.SomeEnum.Unit.Percent, GetLoadRatioStrW, GetLoadRatioW, Elements.RecordMode.DisabledByDefault, "Ratio between output load and installed power expressed in watts group " + _id.ToString(CultureInfo.InvariantCulture));
            _edLoadRatioIva = new Elements.ElementData(this, 8, CStrInverter.LoadingRatioInstalledPowerVA,
              Elements.SomeEnum.Unit.Percent, GetLoadRatioStrIva, GetLoadRatioIva, Elements.RecordMode.DisabledByDefault, "Ratio between output load and installed power expressed in VA group " + _id.ToString(CultureInfo.InvariantCulture));
            // These two descriptions say "for the phase" and "in the phase" instead of "for
            // group". For group 3 the first reads "Number of modules configured for the phase 3".
            _edNumberOfModulesConfigured = new Elements.ElementData(this, 9, CStrInverter.NumberOfModulesConfigured,
              Elements.SomeEnum.Unit.None, GetNumberOfModulesConfigured, GetNumberOfModulesConfiguredInternal, Elements.RecordMode.DisabledByDefault, "Number of modules configured for the phase " + _id.ToString(CultureInfo.InvariantCulture));
            _edAmountofredundancyConfigured = new Elements.ElementData(this, 10, CStrInverter.AmountOfReduncancyConfigured,
                 Elements.SomeEnum.Unit.None, GetAmountOfReduncancyConfigured, GetAmountOfReduncancyConfiguredInternal, Elements.RecordMode.DisabledByDefault, "Amount of redundancy configured in the phase " + _id.ToString(CultureInfo.InvariantCulture));
            _edDcInputPower = new Elements.ElementData(this, 11, CStrInverter.DCInputPower,
              Elements.SomeEnum.Unit.Watt, GetDcInputPower, GetDcInputPowerInternal, Elements.RecordMode.DisabledByDefault, "DC input power for group " + _id.ToString(CultureInfo.InvariantCulture));
            // The W variant takes index 12 and the VA variant 13. The same W-before-VA order holds
            // for installed power (14, 15) and available power (16, 17).
            _edAcInputPowerW = new Elements.ElementData(this, 12, CStrInverter.ACInputPowerW,
              Elements.SomeEnum.Unit.Watt, GetAcInputPowerStrW, GetAcInputPowerW, Elements.RecordMode.DisabledByDefault, "AC input power (W) for group " + _id.ToString(CultureInfo.InvariantCulture));
            _edAcInputPowerVa = new Elements.ElementData(this, 13, CStrInverter.ACInputPowerVA,
              Elements.SomeEnum.Unit.VA, GetAcInputPowerStrVa, GetAcInputPowerVa, Elements.RecordMode.DisabledByDefault, "AC input power (VA) for group " + _id.ToString(CultureInfo.InvariantCulture));
            _edInstalledPowerW = new Elements.ElementData(this, 14, CStrInverter.InstalledPowerW,
              Elements.SomeEnum.Unit.Watt, GetInstalledPowerStrW, GetInstalledPowerW, Elements.RecordMode.DisabledByDefault, "Installed power value in watts for group " + _id.ToString(CultureInfo.InvariantCulture));
            _edInstalledPowerVa = new Elements.ElementData(this, 15, CStrInverter.InstalledPowerVA,
              Elements.SomeEnum.Unit.VA, GetInstalledPowerStrVa, GetInstalledPowerVa, Elements.RecordMode.DisabledByDefault, "Installed power value in VA for group " + _id.ToString(CultureInfo.InvariantCulture));
            _edAvailablePowerW = new Elements.ElementData(this, 16, CStrInverter.AvailablePowerW,
              Elements.SomeEnum.Unit.Watt, GetAvailablePowerStrW, GetAvailablePowerW, Elements.RecordMode.DisabledByDefault, "Available power value in watts for group " + _id.ToString(CultureInfo.InvariantCulture));
            _edAvailablePowerVa = new Elements.ElementData(this, 17, CStrInverter.AvailablePowerVA,
              Elements.SomeEnum.Unit.VA, GetAvailablePowerStrVa, GetAvailablePowerVa, Elements.RecordMode.DisabledByDefault, "Available power value in VA for group " + _id.ToString(CultureInfo.InvariantCulture));
            // Descriptions for the module state counts keep the T2S text as written, followed by
            // the group number.
            _edNumberOfModuleSeenByT2S = new Elements.ElementData(this, 18, CStrInverter.NumberOfModuleSeen,
              Elements.SomeEnum.Unit.None, GetCountInvSeen, GetCountInvSeenInternal, Elements.RecordMode.DisabledByDefault, "Number of modules seen by T2S for group " + _id.ToString(CultureInfo.InvariantCulture));
            _edNumberOfModuleDeliveringOutput = new Elements.ElementData(this, 19, CStrInverter.NumberOfModulesDeliveringOutput,
              Elements.SomeEnum.Unit.None, GetCountInvOk, GetCountInvOkInternal, Elements.RecordMode.DisabledByDefault, "Number of modules delivering output for group " + _id.ToString(CultureInfo.InvariantCulture));
            _edNumberOfModuleManuallyOff = new Elements.ElementData(this, 20, CStrInverter.NumberOfModulesManuallyOff,
              Elements.SomeEnum.Unit.None, GetCountInvManuallyOff, GetCountInvManuallyOffInternal, Elements.RecordMode.DisabledByDefault, "Number of modules manually off for group " + _id.ToString(CultureInfo.InvariantCulture));
            _edNumberOfModuleInFailure = new Elements.ElementData(this, 21, CStrInverter.NumberOfModuleInFailure,
              Elements.SomeEnum.Unit.None, GetCountInvKo, GetCountInvKoInternal, Elements.RecordMode.DisabledByDefault, "Number of modules in failure for group " + _id.ToString(CultureInfo.InvariantCulture));
        }

        //#############################################################################################################
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetOutputVoltageStr() {
            // Two decimals with the invariant culture: a reading of 229.876 becomes "229.88"
            // whatever the locale. Current, active power, apparent power and frequency below use
            // the same format.
            return AcOut.Vout.ToString("F2",CultureInfo.InvariantCulture);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetOutputVoltage() {
            // Returns the field itself instead of rounded text, so users of the object getter get
            // the full value of the reading.
            return AcOut.Vout;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetOutputCurrentStr() {
            return AcOut.Iout.ToString("F2", CultureInfo.InvariantCulture);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetOutputCurrent() {
            return AcOut.Iout;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetOutputPowerStr() {
            // Active power in W, formatted like voltage; the apparent power getters below read
            // OutPowerInVa instead.
            return AcOut.OutPowerInW.ToString("F2", CultureInfo.InvariantCulture);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetOutputPower() {
            return AcOut.OutPowerInW;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetOutputApparentPowerStr() {
            return AcOut.OutPowerInVa.ToString("F2", CultureInfo.InvariantCulture);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetOutputApparentPower() {
            return AcOut.OutPowerInVa;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetOutputFrequencyStr() {
            // Frequency keeps two decimals too, so 49.987 becomes "49.99".
            return AcOut.AcOutFreq.ToString("F2", CultureInfo.InvariantCulture);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetOutputFrequency() {
            return AcOut.AcOutFreq;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetLoadingRatioStr() {
            // Unlike the output readings, ratios use one decimal and the current culture. A ratio
            // of 73.28 gives "73.3", or "73,3" under a locale whose decimal separator is a comma.
            return AcOut.RatioAvailableW.ToString("F1"); ;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetLoadingRatio() {
            // Index 5 pairs this object getter with GetLoadingRatioStr. Both read RatioAvailableW.
            return AcOut.RatioAvailableW;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetLoadRatioStrVa() {
            // Available-power ratio in VA, formatted like the W ratio above with one decimal in
            // the current culture.
            return AcOut.RatioAvailableVa.ToString("F1");
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetLoadRatioVa() {
            return AcOut.RatioAvailableVa;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetLoadRatioStrW() {
            // Despite the name, this reads the ratio against installed power in W, which is
            // element index 7.
            return AcOut.RatioInstalledW.ToString("F1");
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetLoadRatioW() {
            return AcOut.RatioInstalledW;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetLoadRatioStrIva() {
            // Ratio against installed power in VA, element index 8, formatted with one decimal in
            // the current culture.
            return AcOut.RatioInstalledVa.ToString("F1");
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetLoadRatioIva() {
            return AcOut.RatioInstalledVa;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetNumberOfModulesConfigured() {
            // No format string is passed, so the count appears as its type's default text under
            // the current culture.
            return AcOut.CountOndCfg.ToString();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetNumberOfModulesConfiguredInternal() {
            return AcOut.CountOndCfg;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetAmountOfReduncancyConfigured() {
            // Redundancy is formatted like the module count above, through default ToString.
            return AcOut.Redundancy.ToString();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetAmountOfReduncancyConfiguredInternal() {
            return AcOut.Redundancy;
        }
        #region input values
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetDcInputPower() {
            // Input power is shown as a whole number in the current culture, so 1499.6 becomes
            // "1500". The AC input getters, and the installed and available power getters further
            // down, use the same F0 format.
            return AcOut.PinDc.ToString("F0");
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetDcInputPowerInternal() {
            return AcOut.PinDc;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetAcInputPowerStrW() {
            // AC input power in W for index 12. Its VA counterpart below reads PinAcVa for index
            // 13.
            return AcOut.PinAcW.ToString("F0");
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetAcInputPowerW() {
            return AcOut.PinAcW;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetAcInputPowerStrVa() {
            return AcOut.PinAcVa.ToString("F0");
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetAcInputPowerVa() {
            return AcOut.PinAcVa;
        }
        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetInstalledPowerStrW() {
            // Installed power in W, rounded to a whole number like input power.
            return  AcOut.InstalledPowerInW.ToString("F0");
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetInstalledPowerW() {
            return AcOut.InstalledPowerInW;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetInstalledPowerStrVa() {
            // Installed power in VA, index 15, rounded the same way.
            return AcOut.InstalledPowerInVa.ToString("F0");
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetInstalledPowerVa() {
            return AcOut.InstalledPowerInVa;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetAvailablePowerStrW() {
            // Available power in W, index 16, also whole-number text in the current culture.
            return AcOut.AvailablePowerInW.ToString("F0");
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetAvailablePowerW() {
            return AcOut.AvailablePowerInW;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetAvailablePowerStrVa() {
            // Available power in VA, index 17, formatted the same way.
            return  AcOut.AvailablePowerInVa.ToString("F0");
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetAvailablePowerVa() {
            return AcOut.AvailablePowerInVa;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetCountInvSeen() {
            // Module state counts use default ToString like the configuration counts. Each object
            // getter after its text getter returns the same field unformatted.
            return AcOut.CountInvSeen.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetCountInvSeenInternal() {
            return AcOut.CountInvSeen;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetCountInvOk() {
            // Count read for element 19, whose description speaks of modules delivering output.
            return AcOut.CountInvOk.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetCountInvOkInternal() {
            return AcOut.CountInvOk;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetCountInvManuallyOff() {
            // Count read for element 20, whose description speaks of modules manually off.
            return AcOut.CountInvManuallyOff.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetCountInvManuallyOffInternal() {
            return AcOut.CountInvManuallyOff;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetCountInvKo() {
            // Count read for element 21, whose description speaks of modules in failure.
            return AcOut.CountInvKo.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetCountInvKoInternal() {
            // Last of the 22 getter pairs. Any further reading follows the same pattern: a field
            // on AcOut, a text getter and an object getter like these, and an ElementData with the
            // next index in InitWithoutIdShifts.
            return AcOut.CountInvKo;
        }
    }
}
#pragma warning restore 1591
