/*
 * Models one AC output phase of a T2S node, numbered 1 to 8, as a collection of CANopen entries
 * that all share the index 0x2200 plus the phase number. The entries are reached through the
 * IAcOutputGroup interface and, once AddToDataTable has run, as rows of an equipment data table.
 * The constructor creates and registers the 23 entries. It also builds delegate-backed entries
 * that derive available power and redundancy state from the configured, redundant and
 * installed-power entries. SetDisableAttributesOnDataTableEntries does nothing until
 * AddToDataTable has created the rows. Disabling the rows also unlinks the entries from the node,
 * and re-enabling links them again.
 */
using System;
using System.Globalization;
using ZalmeMex.Abstractions;
using ZalmeMex.CStr;
using ZalmeMex.Entry;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Features.CanOpen;
using ZalmeMex.Features.CanOpen.OdEntries;
using ZalmeMex.Features.Strings;
using ZalmeMex.Elements;
using ZalmeMex.CanOpen.Nodes;

namespace ZalmeMex.Devices.CanOpen.Gardera
{
    /// <summary>
    /// Holds the entries of a single phase; several instances, one per phase id, can coexist
    /// because every entry name and the index carry the id.
    /// </summary>
    public class T2SLivePhase : OdEntCollection, IAcOutputGroup
    {
        #region --- Fields
        /// <summary>
        /// Node the entries are linked back to when the rows are re-enabled; stays null if the
        /// constructor rejected the id.
        /// </summary>
        private readonly NodeT2S _nodeT2S;
        /// <summary>
        /// Shared index for every entry of this phase, 0x2200 + id; the subindex distinguishes the
        /// entries.
        /// </summary>
        private readonly UInt16 _index;
        /// <summary>
        /// Phase number 1 to 8, appended to entry names and data table descriptions.
        /// </summary>
        private readonly UInt16 _id;

        /// <summary>
        /// Public entry fields are assigned only by the constructor and stay null when the id is
        /// out of range; each maps to one subindex, 0x01 to 0x17.
        /// </summary>
        public OdEntUInt OdBRatioAvailableW;
        public OdEntUInt OdBRatioAvailableVa;
        public OdEntUInt OdBRatioInstalledW;
        public OdEntUInt OdIAvailablePowerInVa;

        public OdEntFloat OdWVout;
        public OdEntFloat OdWIout;

        public OdEntUInt OdBNbOndCfg;
        public OdEntUInt OdBRedundancy;
        public OdEntFloat OdWacOutFreq;
        public OdEntUInt OdIPinDc;
        public OdEntUInt OdIPinAcw;
        public OdEntUInt OdIPinAcva;

        public OdEntFloat OdICurrentPowerInVa;
        public OdEntFloat OdICurrentPowerInW;
        public OdEntFloat OdIInstalledPowerInW;
        public OdEntFloat OdIInstalledPowerInVa;
        public OdEntUInt OdIAvailablePowerInW;

        public OdEntUInt OdBRatioInstalledVa;
        public OdEntUInt OdBNbInvSeen;
        public OdEntUInt OdBNbInvOk;
        public OdEntUInt OdBNbInvMo;
        public OdEntUInt OdBNbInvKo;
        public OdEntUInt OdBNbInvNt;

        /// <summary>
        /// Derived entries that compute available power from other entries instead of reading a
        /// subindex.
        /// </summary>
        private EntFloatDel _availablePowerW;
        private EntFloatDel _availablePowerVA;
        /// <summary>
        /// Derived redundancy state exposed through AcOutputRedundancyState.
        /// </summary>
        private readonly EntStringEnumDelegate<ERedundancyState> _redundancyState;

        /// <summary>
        /// Data table rows, all null until AddToDataTable runs;
        /// SetDisableAttributesOnDataTableEntries tests _edOutputVoltage to detect that state.
        /// </summary>
        private ElementData _edOutputVoltage;
        private ElementData _edOutputCurrent;
        private ElementData _edOutputPower;
        private ElementData _edOutputApparentPower;
        private ElementData _edOutputFrequency;
        private ElementData _edLoadingRatio;
        private ElementData _edLoadRatioVa;
        private ElementData _edLoadRatioW;
        private ElementData _edLoadRatioIva;
        private ElementData _edNumberOfModulesConfigured;
        private ElementData _edAmountofredundancyConfigured;
        private ElementData _edDcInputPower;
        private ElementData _edAcInputPowerVa;
        private ElementData _edAcInputPowerW;
        private ElementData _edInstalledPowerVa;
        private ElementData _edInstalledPowerW;
        private ElementData _edAvailablePowerVa;
        private ElementData _edAvailablePowerW;
        private ElementData _edNumberOfModuleSeenByT2S;
        private ElementData _edNumberOfModuleDeliveringOutput;
        private ElementData _edNumberOfModuleManuallyOff;
        private ElementData _edNumberOfModuleInFailure;
        private ElementData _edNumberOfModuleNotSeenByT2S;

        #endregion

        #region --- Constructor

        public T2SLivePhase(NodeT2S nodeT2S, UInt16 id)
        {
            // An id of 0 or above 8 returns at once, leaving _index and _id at 0, every entry
            // field null and the collection empty, so every getter below then returns null.
            if (id < 1 || id > 8) return;
            // For id 3 the index is 0x2203; the cast is needed because the addition yields an int.
            _index = (UInt16) (0x2200 + id);
            _nodeT2S = nodeT2S;
            _id = id;
            // The name gets the phase id appended, e.g. "AcOutRatioAvW3", so names differ between
            // phases; the subindex is the fourth argument.
            OdBRatioAvailableW = new OdEntUInt(null, "AcOutRatioAvW" + id, _index, 0x01, 4, 10000, 
                SomeDelegates.OdUIntDelegateNothing);
            // Add registers the entry in this collection, so it takes part in LinkWithNode and
            // UnlinkEntries.
            Add(OdBRatioAvailableW);
            OdBRatioAvailableVa = new OdEntUInt(null, "AcOutRatioAvVA" + id, _index, 0x02, 4, 10000,
                SomeDelegates.OdUIntDelegateNothing);
            Add(OdBRatioAvailableVa);
            OdBRatioInstalledW = new OdEntUInt(null, "AcOutRatioInstW" + id, _index, 0x03, 4, 10000,
                SomeDelegates.OdUIntDelegateNothing);
            Add(OdBRatioInstalledW);
            OdIAvailablePowerInVa = new OdEntUInt(null, "AcOutAvPowVa" + id, _index, 0x04, 4, 10000,
                SomeDelegates.OdUIntDelegateNothing);
            Add(OdIAvailablePowerInVa);
            // Voltage, current and frequency are converted with FloatFromSint16DivBy10, unlike the
            // four float power entries, which use FloatNothing.
            OdWVout = new OdEntFloat(null, "AcOutV" + id, _index, 0x05, 2, 10000,
                SomeDelegates.FloatFromSint16DivBy10);
            Add(OdWVout);
            OdWIout = new OdEntFloat(null, "AcOutI" + id, _index, 0x06, 2, 10000,
                SomeDelegates.FloatFromSint16DivBy10);
            Add(OdWIout);
            // Configured module count, read by AcOutputModConfigured and used as the divisor of
            // the available power formulas.
            OdBNbOndCfg = new OdEntUInt(null, "AcOutBNbOndCfg" + id, _index, 0x07, 1, 10000, 
                SomeDelegates.OdUIntDelegateNothing);
            Add(OdBNbOndCfg);
            // Redundant module count, read by AcOutputModRedundant and subtracted from the
            // configured count in the available power formulas.
            OdBRedundancy = new OdEntUInt(null, "AcOutRed" + id, _index, 0x08, 1, 10000,
                SomeDelegates.OdUIntDelegateNothing);
            Add(OdBRedundancy);
            OdWacOutFreq = new OdEntFloat(null, "AcOutFreq" + id, _index, 0x09, 2, 10000,
                SomeDelegates.FloatFromSint16DivBy10);
            Add(OdWacOutFreq);
            OdIPinDc = new OdEntUInt(null, "AcOutPinDc" + id, _index, 0x0A, 4, 10000,
                SomeDelegates.OdUIntDelegateNothing);
            Add(OdIPinDc);
            OdIPinAcw = new OdEntUInt(null, "AcOutPinAcW" + id, _index, 0x0B, 4, 10000,
                SomeDelegates.OdUIntDelegateNothing);
            Add(OdIPinAcw);
            OdIPinAcva = new OdEntUInt(null, "AcOutPinAcVA" + id, _index, 0x0C, 4, 10000,
                SomeDelegates.OdUIntDelegateNothing);
            Add(OdIPinAcva);
            // Current and installed power entries are floats with FloatNothing, while the
            // available power entries at 0x04 and 0x11 are unsigned integers.
            OdICurrentPowerInVa = new OdEntFloat(null, "AcOutPowVa" + id, _index, 0x0D, 4, 10000,
                SomeDelegates.FloatNothing);
            Add(OdICurrentPowerInVa);
            OdICurrentPowerInW = new OdEntFloat(null, "AcOutPowW" + id, _index, 0x0E, 4, 10000,
                SomeDelegates.FloatNothing);
            Add(OdICurrentPowerInW);
            OdIInstalledPowerInW = new OdEntFloat(null, "AcOutInstPowW" + id, _index, 0x0F, 4, 10000,
                SomeDelegates.FloatNothing);
            Add(OdIInstalledPowerInW);
            OdIInstalledPowerInVa = new OdEntFloat(null, "AcOutInstPowVA" + id, _index, 0x10, 4, 10000,
                SomeDelegates.FloatNothing);
            Add(OdIInstalledPowerInVa);
            OdIAvailablePowerInW = new OdEntUInt(null, "AcOutAvPowW" + id, _index, 0x11, 4, 10000,
                SomeDelegates.OdUIntDelegateNothing);
            Add(OdIAvailablePowerInW);
            OdBRatioInstalledVa = new OdEntUInt(null, "AcOutAvPowVA" + id, _index, 0x12, 4, 10000,
                SomeDelegates.OdUIntDelegateNothing);
            Add(OdBRatioInstalledVa);
            // Subindexes 0x13 to 0x17 hold the module counts behind AcOutputModOk, AcOutputModOff,
            // AcOutputModError and AcOutputModMissing.
            OdBNbInvSeen = new OdEntUInt(null, "AcOutInvSeen" + id, _index, 0x13, 1, 10000,
                SomeDelegates.OdUIntDelegateNothing);
            Add(OdBNbInvSeen);
            OdBNbInvOk = new OdEntUInt(null, "AcOutInvOk" + id, _index, 0x14, 1, 10000,
                SomeDelegates.OdUIntDelegateNothing);
            Add(OdBNbInvOk);
            OdBNbInvMo = new OdEntUInt(null, "AcOutInvMo" + id, _index, 0x15, 1, 10000,
                SomeDelegates.OdUIntDelegateNothing);
            Add(OdBNbInvMo);
            OdBNbInvKo = new OdEntUInt(null, "AcOutInvKo" + id, _index, 0x16, 1, 10000,
                SomeDelegates.OdUIntDelegateNothing);
            Add(OdBNbInvKo);
            OdBNbInvNt = new OdEntUInt(null, "AcOutInvNt" + id, _index, 0x17, 1, 10000,
                SomeDelegates.OdUIntDelegateNothing);
            Add(OdBNbInvNt);

            // Available power scales the installed power by the share of non-redundant modules:
            // with 6000 W installed, 4 configured and 1 redundant it yields 6000 * 3 / 4 = 4500.
            // With 0 configured, the installed power is returned unchanged instead of dividing by
            // zero. The lambda reads the entries through the interface properties each time it
            // runs, and "F0" is passed as the format.
            _availablePowerW = new EntFloatDel(() => AcOutputModConfigured.Value == 0u
                ? AcOutputInstalledPowerW.Value
                : AcOutputInstalledPowerW.Value * (AcOutputModConfigured.Value - AcOutputModRedundant.Value) /
                  AcOutputModConfigured.Value , "F0");

            // Same formula applied to the installed VA value; for 10000 VA, 5 configured and 2
            // redundant it gives 10000 * 3 / 5 = 6000.
            _availablePowerVA = new EntFloatDel(() => AcOutputModConfigured.Value == 0u
                ? AcOutputInstalledPowerVA.Value
                : AcOutputInstalledPowerVA.Value * (AcOutputModConfigured.Value - AcOutputModRedundant.Value) /
                  AcOutputModConfigured.Value, "F0");

            // The redundancy state is computed by the shared AcOutputGroup helper from this
            // object's interface values and mapped through EnumHelper.DicoRedundancyState.
            _redundancyState = new EntStringEnumDelegate<ERedundancyState>(() => AcOutputGroup.GetRedundancyStateStd(this), EnumHelper.DicoRedundancyState);
        }

        /// <summary>
        /// Sets the Disabled flag of all 23 data table rows to dis. It then links or unlinks the
        /// entries so that the link state follows the rows: disabled rows are unlinked and enabled
        /// rows are linked to the node.
        /// </summary>
        public void SetDisableAttributesOnDataTableEntries(bool dis)
        {
            try
            {
                // Before AddToDataTable every row is null, so the method returns without touching
                // the rows or the link state.
                if (_edOutputVoltage == null)
                    return;

                _edOutputVoltage.Disabled = dis;
                _edOutputCurrent.Disabled = dis;
                _edOutputPower.Disabled = dis;
                _edOutputApparentPower.Disabled = dis;
                _edOutputFrequency.Disabled = dis;
                _edLoadingRatio.Disabled = dis;
                _edLoadRatioVa.Disabled = dis;
                _edLoadRatioW.Disabled = dis;
                _edLoadRatioIva.Disabled = dis;
                _edNumberOfModulesConfigured.Disabled = dis;
                _edAmountofredundancyConfigured.Disabled = dis;
                _edDcInputPower.Disabled = dis;
                _edAcInputPowerVa.Disabled = dis;
                _edAcInputPowerW.Disabled = dis;
                _edInstalledPowerVa.Disabled = dis;
                _edInstalledPowerW.Disabled = dis;
                _edAvailablePowerVa.Disabled = dis;
                _edAvailablePowerW.Disabled = dis;
                _edNumberOfModuleSeenByT2S.Disabled = dis;
                _edNumberOfModuleDeliveringOutput.Disabled = dis;
                _edNumberOfModuleManuallyOff.Disabled = dis;
                _edNumberOfModuleInFailure.Disabled = dis;
                _edNumberOfModuleNotSeenByT2S.Disabled = dis;

                // OdBRatioAvailableW stands in for the link state of the whole collection. The
                // method goes on only when dis equals IsLinked, meaning disabling while linked or
                // enabling while unlinked; otherwise the link state already matches.
                if (dis != OdBRatioAvailableW.IsLinked) return;
                if (dis)
                {
                    // Disabling while linked detaches every registered entry.
                    UnlinkEntries();
                    return;
                }

                // Enabling while unlinked reattaches the collection to the node stored by the
                // constructor.
                LinkWithNode(_nodeT2S);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Creates one data table row per entry with consecutive ids starting at startId. The 23
        /// rows use startId to startId + 22, e.g. 100 to 122 for startId 100, so the caller must
        /// leave that range free. Changing the order of the statements below changes which id each
        /// row gets.
        /// </summary>
        public void AddToDataTable(Equipment bindedEqu, IStrPtr groupToAdd, IStrPtr subGroupToAdd, uint startId)
        {
            var id = startId;
            // Voltage, current and active power are the only rows recorded by default; these three
            // plus apparent power and the module-seen count are shown on the dashboard by default.
            _edOutputVoltage = new ElementData(bindedEqu, id++,
                CStrGeneric.Voltage,
                groupToAdd,
                subGroupToAdd,
                Unit.Volt,
                OdWVout,
                RecordMode.EnabledByDefault,
                "Output Voltage in volts group " + _id.ToString(CultureInfo.InvariantCulture))
            {
                InDashboardDefault = true
            };
            // The description names the phase through _id, formatted with the invariant culture so
            // it does not depend on the system locale.
            _edOutputCurrent = new ElementData(bindedEqu, id++,
                CStrGeneric.Current,
                groupToAdd,
                subGroupToAdd,
                Unit.Ampere,
                OdWIout,
                RecordMode.EnabledByDefault,
                "Output Current in amperes group " + _id.ToString(CultureInfo.InvariantCulture) )
            {
                InDashboardDefault = true
            };
            _edOutputPower = new ElementData(bindedEqu, id++,
                CStrGeneric.ActivePower,
                groupToAdd,
                subGroupToAdd,
                Unit.Watt,
                OdICurrentPowerInW,
                RecordMode.EnabledByDefault,
                "Output power in watts group " + _id.ToString(CultureInfo.InvariantCulture))
            {
                InDashboardDefault = true
            };
            // Apparent power is on the dashboard by default but not recorded by default.
            _edOutputApparentPower = new ElementData(bindedEqu, id++,
                CStrGeneric.ApparentPower,
                groupToAdd,
                subGroupToAdd,
                Unit.VotAmpere,
                OdICurrentPowerInVa,
                RecordMode.DisabledByDefault,
                "Output apparent power in VA group " + _id.ToString(CultureInfo.InvariantCulture))
            {
                InDashboardDefault = true
            };
            // Frequency and every row after it are neither recorded nor on the dashboard by
            // default, except the module-seen count.
            _edOutputFrequency = new ElementData(bindedEqu, id++,
                CStrGeneric.Frequency,
                groupToAdd,
                subGroupToAdd,
                Unit.Hertz,
                OdWacOutFreq,
                RecordMode.DisabledByDefault,
                "Output Frequency in hertz group " + _id.ToString(CultureInfo.InvariantCulture)
                );
            // The four ratio rows are expressed in percent and map to subindexes 0x01, 0x02, 0x03
            // and 0x12 in that order.
            _edLoadingRatio = new ElementData(bindedEqu, id++,
                CStrInverter.LoadingRatioAvailablePowerW,
                groupToAdd,
                subGroupToAdd,
                Unit.Percent,
                OdBRatioAvailableW,
                RecordMode.DisabledByDefault,
                "Ratio between output load and available power expressed in watts group " + _id.ToString(CultureInfo.InvariantCulture)
                );
            _edLoadRatioVa = new ElementData(bindedEqu, id++,
                CStrInverter.LoadingRatioAvailablePowerVA,
                groupToAdd,
                subGroupToAdd,
                Unit.Percent,
                OdBRatioAvailableVa,
                RecordMode.DisabledByDefault,
                "Ratio between output load and available power expressed in VA group " + _id.ToString(CultureInfo.InvariantCulture)
                );
            _edLoadRatioW = new ElementData(bindedEqu, id++,
                CStrInverter.LoadingRatioInstalledPowerW,
                groupToAdd,
                subGroupToAdd,
                Unit.Percent,
                OdBRatioInstalledW,
                RecordMode.DisabledByDefault,
                "Ratio between output load and installed power expressed in watts group " + _id.ToString(CultureInfo.InvariantCulture)
                );
            _edLoadRatioIva = new ElementData(bindedEqu, id++,
                CStrInverter.LoadingRatioInstalledPowerVA,
                groupToAdd,
                subGroupToAdd,
                Unit.Percent,
                OdBRatioInstalledVa,
                RecordMode.DisabledByDefault,
                "Ratio between output load and installed power expressed in VA group " + _id.ToString(CultureInfo.InvariantCulture)
                );
            _edNumberOfModulesConfigured = new ElementData(bindedEqu, id++,
                CStrGeneric.ConfiguredConverters,
                groupToAdd,
                subGroupToAdd,
                Unit.None,
                OdBNbOndCfg,
                RecordMode.DisabledByDefault,
                "Number of modules configured for the phase " + _id.ToString(CultureInfo.InvariantCulture)
                );
            _edAmountofredundancyConfigured = new ElementData(bindedEqu, id++,
                CStrGeneric.RedundantConverters,
                groupToAdd,
                subGroupToAdd,
                Unit.None,
                OdBRedundancy,
                RecordMode.DisabledByDefault,
                "Amount of redundancy configured in the phase " + _id.ToString(CultureInfo.InvariantCulture)
                );
            _edDcInputPower = new ElementData(bindedEqu, id++,
                CStrInverter.DCInputPower,
                groupToAdd,
                subGroupToAdd,
                Unit.Watt,
                OdIPinDc,
                RecordMode.DisabledByDefault,
                "DC input power for group " + _id.ToString(CultureInfo.InvariantCulture)
                );
            // The AC input W row is created before the VA row, so it takes the lower id even
            // though its entry has the lower subindex as well.
            _edAcInputPowerW = new ElementData(bindedEqu, id++,
                CStrInverter.ACInputPowerW,
                groupToAdd,
                subGroupToAdd,
                Unit.Watt,
                OdIPinAcw,
                RecordMode.DisabledByDefault,
                "AC input power (W) for group " + _id.ToString(CultureInfo.InvariantCulture)
                );
            _edAcInputPowerVa = new ElementData(bindedEqu, id++,
                CStrInverter.ACInputPowerVA,
                groupToAdd,
                subGroupToAdd,
                Unit.VotAmpere,
                OdIPinAcva,
                RecordMode.DisabledByDefault,
                "AC input power (VA) for group " + _id.ToString(CultureInfo.InvariantCulture)
                );
            _edInstalledPowerW = new ElementData(bindedEqu, id++,
                CStrGeneric.InstalledActivePower,
                groupToAdd,
                subGroupToAdd,
                Unit.Watt,
                OdIInstalledPowerInW,
                RecordMode.DisabledByDefault,
                "Installed power value in watts for group " + _id.ToString(CultureInfo.InvariantCulture)
                );
            _edInstalledPowerVa = new ElementData(bindedEqu, id++,
                CStrGeneric.InstalledApparentPower,
                groupToAdd,
                subGroupToAdd,
                Unit.VotAmpere,
                OdIInstalledPowerInVa,
                RecordMode.DisabledByDefault,
                "Installed power value in VA for group " + _id.ToString(CultureInfo.InvariantCulture)
                );
            // The available power rows show the raw entries at 0x11 and 0x04, not the derived
            // values returned by AcOutputAvailablePowerW and AcOutputAvailablePowerVA.
            _edAvailablePowerW = new ElementData(bindedEqu, id++,
                CStrGeneric.AvailableActivePower,
                groupToAdd,
                subGroupToAdd,
                Unit.Watt,
                OdIAvailablePowerInW,
                RecordMode.DisabledByDefault,
                "Available power value in watts for group " + _id.ToString(CultureInfo.InvariantCulture)
                );
            _edAvailablePowerVa = new ElementData(bindedEqu, id++,
                CStrGeneric.AvailableApparentPower,
                groupToAdd,
                subGroupToAdd,
                Unit.VotAmpere,
                OdIAvailablePowerInVa,
                RecordMode.DisabledByDefault,
                "Available power value in VA for group " + _id.ToString(CultureInfo.InvariantCulture)
                );
            // Module counts have no unit; the module-seen row is the only one of them put on the
            // dashboard by default.
            _edNumberOfModuleSeenByT2S = new ElementData(bindedEqu, id++,
                CStrInverter.NumberOfModuleSeen,
                groupToAdd,
                subGroupToAdd,
                Unit.None,
                OdBNbInvSeen,
                RecordMode.DisabledByDefault,
                "Number of modules seen by T2S for group " + _id.ToString(CultureInfo.InvariantCulture)
                )
            {
                InDashboardDefault = true
            };
            _edNumberOfModuleDeliveringOutput = new ElementData(bindedEqu, id++,
                CStrInverter.NumberOfModulesDeliveringOutput,
                groupToAdd,
                subGroupToAdd,
                Unit.None,
                OdBNbInvOk,
                RecordMode.DisabledByDefault,
                "Number of modules delivering output for group " + _id.ToString(CultureInfo.InvariantCulture)
                );
            _edNumberOfModuleManuallyOff = new ElementData(bindedEqu, id++,
                CStrInverter.NumberOfModulesManuallyOff,
                groupToAdd,
                subGroupToAdd,
                Unit.None,
                OdBNbInvMo,
                RecordMode.DisabledByDefault,
                "Number of modules manually off for group " + _id.ToString(CultureInfo.InvariantCulture)
                );
            _edNumberOfModuleInFailure = new ElementData(bindedEqu, id++,
                CStrInverter.NumberOfModuleInFailure,
                groupToAdd,
                subGroupToAdd,
                Unit.None,
                OdBNbInvKo,
                RecordMode.DisabledByDefault,
                "Number of modules in failure for group " + _id.ToString(CultureInfo.InvariantCulture)
                );
            // Last row uses id without incrementing, which makes startId + 22 the highest id used.
            _edNumberOfModuleNotSeenByT2S = new ElementData(bindedEqu, id,
                CStrInverter.NumberOfModuleNotSeenbyT2S, 
                groupToAdd,
                subGroupToAdd,
                Unit.None,
                OdBNbInvNt,
                RecordMode.DisabledByDefault,
                "Number of modules not seen by T2S for group " + _id.ToString(CultureInfo.InvariantCulture)
                );
        }
        #endregion

        #region --- IAcOutputGroup Members

        /// <summary>
        /// Interface members return the entry fields directly, so they return null whenever the
        /// constructor rejected the id.
        /// </summary>
        public IEntryFloat AcOutputVoltage
        {
            get { return OdWVout; }
        }

        /// <summary>
        /// Phase-to-phase voltage is not provided by this phase and is reported as null; callers
        /// must handle null for this and for every other member below that returns null.
        /// </summary>
        public IEntryFloat AcOutputVoltageBtwPhase
        {
            get { return null; }
        }

        public IEntryFloat AcOutputCurrent
        {
            get { return OdWIout; }
        }

        public IEntryFloat AcOutputPowerW
        {
            get { return OdICurrentPowerInW; }
        }

        public IEntryFloat AcOutputPowerVA
        {
            get { return OdICurrentPowerInVa; }
        }

        public IEntryFloat AcOutputFrequency
        {
            get { return OdWacOutFreq; }
        }

        public IEntryFloat AcOutputPowerFactor
        {
            get { return null; }
        }

        public IEntryFloat AcOutputSaturationLevel
        {
            get { return null; }
        }

        public IEntryEnum<EPortState> AcOutputPortState
        {
            get { return null; }
        }

        /// <summary>
        /// Together with AcOutputModRedundant and the installed power properties, this feeds the
        /// available power lambdas built in the constructor.
        /// </summary>
        public IEntryUInt AcOutputModConfigured
        {
            get { return OdBNbOndCfg; }
        }
        public IEntryUInt AcOutputModRedundant
        {
            get { return OdBRedundancy; }
        }

        public IEntryUInt AcOutputModMembers
        {
            get { return null; }
        }

        /// <summary>
        /// The module state properties map to subindexes 0x14 (Ok), 0x17 (Missing), 0x15 (Off) and
        /// 0x16 (Error).
        /// </summary>
        public IEntryUInt AcOutputModOk
        {
            get { return OdBNbInvOk; }
        }
        public IEntryUInt AcOutputModMissing
        {
            get { return OdBNbInvNt; }
        }

        public IEntryUInt AcOutputModOff
        {
            get { return OdBNbInvMo; }
        }
        public IEntryUInt AcOutputModError
        {
            get { return OdBNbInvKo; }
        }

        /// <summary>
        /// Returns the delegate entry, which recomputes the state from the current values through
        /// AcOutputGroup.GetRedundancyStateStd.
        /// </summary>
        public IEntryEnum<ERedundancyState> AcOutputRedundancyState
        {
            get { return _redundancyState; }
        }

        public IEntryFloat AcOutputInstalledPowerW
        {
            get { return OdIInstalledPowerInW; }
        }

        public IEntryFloat AcOutputInstalledPowerVA
        {
            get { return OdIInstalledPowerInVa; }
        }

        /// <summary>
        /// Returns the derived entry rather than OdIAvailablePowerInW, so its value comes from the
        /// installed power and the module counts.
        /// </summary>
        public IEntryFloat AcOutputAvailablePowerW
        {
            get { return _availablePowerW; }
        }

        public IEntryFloat AcOutputAvailablePowerVA
        {
            get { return _availablePowerVA; }
        }

        /// <summary>
        /// No alarm rules are supplied for this phase; all five alarm properties return null.
        /// </summary>
        public EntryDelegates.ActivationRules AlarmFailure
        {
            get { return null; }
        }

        public EntryDelegates.ActivationRules AlarmSaturated
        {
            get { return null; }
        }

        public EntryDelegates.ActivationRules AlarmRedundancyLost
        {
            get { return null; }
        }

        public EntryDelegates.ActivationRules AlarmRedundancyPlusOneLost
        {
            get { return null; }
        }

        public EntryDelegates.ActivationRules AlarmLessConvertersThanConfigured
        {
            get { return null; }
        }

        #endregion
    }
}
