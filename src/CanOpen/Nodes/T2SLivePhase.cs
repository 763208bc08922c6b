/*
 * Maps one AC output phase, numbered 1 to 8, to 23 object-dictionary entries that share one index
 * and use sub-indices 1 to 23, and exposes each entry as a data-table element of an equipment. The
 * constructor builds the entries and adds them to this collection. AddToDataTable later creates
 * one ElementData per entry, whose delegates read the entry's Value each time they are called, so
 * they show the latest value. SetDisableAttributesOnDataTableEntries toggles those elements and
 * links or unlinks the entries with the node kept from construction, so it has no effect until
 * AddToDataTable has run.
 */
using System;
using ZalmeMex.Elements;
using ZalmeMex.Equipments;
using ZalmeMex.Monitoring;
using OdEntCollection = ZalmeMex.Features.CanOpen.OdEntries.OdEntCollection;
using OdEntFloat = ZalmeMex.Features.CanOpen.OdEntries.OdEntFloat;


namespace ZalmeMex.CanOpen.Nodes
{
    /// <summary>
    /// Being an OdEntCollection, each entry passed to Add in the constructor becomes part of this
    /// collection, and LinkWithNode and UnlinkEntries act on the collection as a whole.
    /// </summary>
    public class T2SLivePhase : OdEntCollection
    {
        /// <summary>
        /// Node that the entries are linked to again when the data-table elements are enabled.
        /// </summary>
        readonly NodeT2S _nodeT2S;

        /// <summary>
        /// Object-dictionary index shared by all 23 entries of this phase; it stays 0 when the
        /// constructor rejects the id.
        /// </summary>
        readonly ushort _index;
        /// <summary>
        /// Phase number from 1 to 8, appended to every entry name and to every element description
        /// so phases can be told apart.
        /// </summary>
        readonly ushort _id;

        /// <summary>
        /// Entries read from the node. Their order of creation in the constructor follows
        /// sub-indices 1 to 23, not the order of these declarations.
        /// </summary>
        public OdEntUInt OdPhase1BRatioAvailableW;
        public OdEntUInt OdPhase1BRatioAvailableVa;
        public OdEntUInt OdPhase1BRatioInstalledW;
        public OdEntUInt OdPhase1IAvailablePowerInVa;
        public OdEntFloat OdPhase1WVout;
        public OdEntFloat OdPhase1WIout;
        public OdEntUInt OdPhase1BNbOndCfg;
        public OdEntUInt OdPhase1BRedundancy;
        public OdEntFloat OdPhase1WacOutFreq;
        public OdEntUInt OdPhase1IPinDC;
        public OdEntUInt OdPhase1IPinAcw;
        public OdEntUInt OdPhase1IPinAcva;

        /// <summary>
        /// Current power of the phase, shown as the Output Apparent Power (VA) and Output Power (W)
        /// elements.
        /// </summary>
        public OdEntUInt OdPhase1ICurrentPowerInVa;
        public OdEntUInt OdPhase1ICurrentPowerInW;

        public OdEntUInt OdPhase1IInstalledPowerInW;
        public OdEntUInt OdPhase1IInstalledPowerInVa;
        public OdEntUInt OdPhase1IAvailablePowerInW;
        public OdEntUInt OdPhase1BRatioInstalledVa;
        public OdEntUInt OdPhase1BNbInvSeen;
        public OdEntUInt OdPhase1BNbInvOk;
        public OdEntUInt OdPhase1BNbInvMo;
        public OdEntUInt OdPhase1BNbInvKo;
        public OdEntUInt OdPhase1BNbInvNt;

        //data Structure

        ElementData EdOutputVoltage;
        /// <summary>
        /// Data-table elements, created only in AddToDataTable and left null until then. Each one
        /// wraps exactly one of the entries above.
        /// </summary>
        ElementData EdOutputCurrent;
        ElementData EdOutputPower;
        ElementData EdOutputApparentPower;
        ElementData EdOutputFrequency;
        ElementData EdLoadingRatio;
        ElementData EdLoadRatioVA;
        ElementData EdLoadRatioW;
        ElementData EdLoadRatioIVA;
        
        /// <summary>
        /// Configuration, input power, installed and available power, and module-count elements;
        /// with the nine above they make 23, one per entry.
        /// </summary>
        ElementData EdNumberOfModulesConfigured;
        ElementData EdAmountofredundancyConfigured;
        ElementData EdDCInputPower;
        ElementData EdACInputPowerVA;
        ElementData EdACInputPowerW;
        ElementData EdInstalledPowerVA;
        ElementData EdInstalledPowerW;
        ElementData EdAvailablePowerVA;
        ElementData EdAvailablePowerW;
        ElementData EdNumberOfModuleSeenByT2S;
        ElementData EdNumberOfModuleDeliveringOutput;
        ElementData EdNumberOfModuleManuallyOff;
        ElementData EdNumberOfModuleInFailure;
        ElementData EdNumberOfModuleNotSeenByT2S;
        
        /// <summary>
        /// Builds the 23 entries for one phase. With an id outside 1 to 8 it returns at once,
        /// leaving every entry field null and adding nothing to the collection.
        /// </summary>
        public T2SLivePhase(NodeT2S nodeT2S, ushort id)
        {
            // Guards the index range; past this check the entries are always created.
            if (id < 1 || id > 8)
                return;

            // Each phase gets its own index, one above the base per phase number: id 1 gives 8705
            // and id 8 gives 8712.
            _index = (ushort)(8704 + id);
            _nodeT2S = nodeT2S;
            _id = id;


            // Arguments are name, index, sub-index, size, 10000 and a conversion delegate.
            // Sub-indices run 1 to 23 in the order the entries are built here.
            OdPhase1BRatioAvailableW = new OdEntUInt(null, "AcOutRatioAvW" + id, _index, 1, 1, 10000, SomeDelegates.OdUIntDelegateNothing);
            Add(OdPhase1BRatioAvailableW);

            OdPhase1BRatioAvailableVa = new OdEntUInt(null, "AcOutRatioAvVA" + id, _index, 2, 1, 10000, SomeDelegates.OdUIntDelegateNothing);
            Add(OdPhase1BRatioAvailableVa);

            OdPhase1BRatioInstalledW = new OdEntUInt(null, "AcOutRatioInstW" + id, _index, 3, 1, 10000, SomeDelegates.OdUIntDelegateNothing);
            Add(OdPhase1BRatioInstalledW);

            // The power entries (I) take 4 as the fourth argument, the byte entries (B) 1.
            // Keep this value in step with the size the node sends for this sub-index.
            OdPhase1IAvailablePowerInVa = new OdEntUInt(null, "AcOutAvPowVa" + id, _index, 4, 4, 10000, SomeDelegates.OdUIntDelegateNothing);
            Add(OdPhase1IAvailablePowerInVa);

            // Entries of size 2, this one and those at sub-indices 6 and 9, are the only
            // OdEntFloat entries and the only ones that use the FloatFromSint16DivBy10 delegate;
            // all other entries pass OdUIntDelegateNothing.
            OdPhase1WVout = new OdEntFloat(null, "AcOutV" + id, _index, 5, 2, 10000, SomeDelegates.FloatFromSint16DivBy10);
            Add(OdPhase1WVout);

            OdPhase1WIout = new OdEntFloat(null, "AcOutI" + id, _index, 6, 2, 10000, SomeDelegates.FloatFromSint16DivBy10);
            Add(OdPhase1WIout);

            // Sub-indices 7 and 8 are one-byte counts of configured modules and redundancy, shown
            // as elements without a unit.
            OdPhase1BNbOndCfg = new OdEntUInt(null, "AcOutBNbOndCfg" + id, _index, 7, 1, 10000, SomeDelegates.OdUIntDelegateNothing);
            Add(OdPhase1BNbOndCfg);

            OdPhase1BRedundancy = new OdEntUInt(null, "AcOutRed" + id, _index, 8, 1, 10000, SomeDelegates.OdUIntDelegateNothing);
            Add(OdPhase1BRedundancy);

            OdPhase1WacOutFreq = new OdEntFloat(null, "AcOutFreq" + id, _index, 9, 2, 10000, SomeDelegates.FloatFromSint16DivBy10);
            Add(OdPhase1WacOutFreq);

            // Sub-indices 10 to 17 are all four-byte power values.
            OdPhase1IPinDC = new OdEntUInt(null, "AcOutPinDc" + id, _index, 10, 4, 10000, SomeDelegates.OdUIntDelegateNothing);
            Add(OdPhase1IPinDC);

            OdPhase1IPinAcw = new OdEntUInt(null, "AcOutPinAcW" + id, _index, 11, 4, 10000, SomeDelegates.OdUIntDelegateNothing);
            Add(OdPhase1IPinAcw);

            OdPhase1IPinAcva = new OdEntUInt(null, "AcOutPinAcVA" + id, _index, 12, 4, 10000, SomeDelegates.OdUIntDelegateNothing);
            Add(OdPhase1IPinAcva);

            OdPhase1ICurrentPowerInVa = new OdEntUInt(null, "AcOutPowVa" + id, _index, 13, 4, 10000, SomeDelegates.OdUIntDelegateNothing);
            Add(OdPhase1ICurrentPowerInVa);

            OdPhase1ICurrentPowerInW = new OdEntUInt(null, "AcOutPowW" + id, _index, 14, 4, 10000, SomeDelegates.OdUIntDelegateNothing);
            Add(OdPhase1ICurrentPowerInW);

            OdPhase1IInstalledPowerInW = new OdEntUInt(null, "AcOutInstPowW" + id, _index, 15, 4, 10000, SomeDelegates.OdUIntDelegateNothing);
            Add(OdPhase1IInstalledPowerInW);

            OdPhase1IInstalledPowerInVa = new OdEntUInt(null, "AcOutInstPowVA" + id, _index, 16, 4, 10000, SomeDelegates.OdUIntDelegateNothing);
            Add(OdPhase1IInstalledPowerInVa);

            OdPhase1IAvailablePowerInW = new OdEntUInt(null, "AcOutAvPowW" + id, _index, 17, 4, 10000, SomeDelegates.OdUIntDelegateNothing);
            Add(OdPhase1IAvailablePowerInW);

            // This entry uses size 1 like the other ratios. It is shown as the Load Ratio -
            // Installed Power in VA element.
            OdPhase1BRatioInstalledVa = new OdEntUInt(null, "AcOutAvPowVA" + id, _index, 18, 1, 10000, SomeDelegates.OdUIntDelegateNothing);
            Add(OdPhase1BRatioInstalledVa);

            // Sub-indices 19 to 23 are one-byte module counts: seen, delivering output, manually
            // off, in failure and not seen.
            OdPhase1BNbInvSeen = new OdEntUInt(null, "AcOutInvSeen" + id, _index, 19, 1, 10000, SomeDelegates.OdUIntDelegateNothing);
            Add(OdPhase1BNbInvSeen);

            OdPhase1BNbInvOk = new OdEntUInt(null, "AcOutInvOk" + id, _index, 20, 1, 10000, SomeDelegates.OdUIntDelegateNothing);
            Add(OdPhase1BNbInvOk);

            OdPhase1BNbInvMo = new OdEntUInt(null, "AcOutInvMo" + id, _index, 21, 1, 10000, SomeDelegates.OdUIntDelegateNothing);
            Add(OdPhase1BNbInvMo);

            OdPhase1BNbInvKo = new OdEntUInt(null, "AcOutInvKo" + id, _index, 22, 1, 10000, SomeDelegates.OdUIntDelegateNothing);
            Add(OdPhase1BNbInvKo);

            OdPhase1BNbInvNt = new OdEntUInt(null, "AcOutInvNt" + id, _index, 23, 1, 10000, SomeDelegates.OdUIntDelegateNothing);
            Add(OdPhase1BNbInvNt);
        }       



        /// <summary>
        /// Sets Disabled on all 23 elements to dis, then brings the entries' link to the node into
        /// line: disabling unlinks them, enabling links them again. Any exception raised inside
        /// ends the method without reaching the caller.
        /// </summary>
        public void SetDisableAttributesOnDataTableEntries(bool dis)
        {
            try
            {
                // If the elements do not exist yet, AddToDataTable has not been called, so nothing
                // is changed and the link state is left alone.
                if (EdOutputVoltage == null) return;
                EdOutputVoltage.Disabled = dis;
                EdOutputCurrent.Disabled = dis;
                EdOutputPower.Disabled = dis;
                EdOutputApparentPower.Disabled = dis;
                EdOutputFrequency.Disabled = dis;
                EdLoadingRatio.Disabled = dis;
                EdLoadRatioVA.Disabled = dis;
                EdLoadRatioW.Disabled = dis;
                EdLoadRatioIVA.Disabled = dis;

                // Second group of elements; each receives the same value so the whole phase is
                // shown or hidden together.
                EdNumberOfModulesConfigured.Disabled = dis;
                EdAmountofredundancyConfigured.Disabled = dis;
                EdDCInputPower.Disabled = dis;
                EdACInputPowerVA.Disabled = dis;
                EdACInputPowerW.Disabled = dis;
                EdInstalledPowerVA.Disabled = dis;
                EdInstalledPowerW.Disabled = dis;
                EdAvailablePowerVA.Disabled = dis;
                EdAvailablePowerW.Disabled = dis;
                EdNumberOfModuleSeenByT2S.Disabled = dis;
                EdNumberOfModuleDeliveringOutput.Disabled = dis;
                EdNumberOfModuleManuallyOff.Disabled = dis;
                EdNumberOfModuleInFailure.Disabled = dis;
                EdNumberOfModuleNotSeenByT2S.Disabled = dis;

                // Only the first entry's IsLinked is checked and taken to stand for the whole
                // collection. If dis is true and the entries are already unlinked, or dis is false
                // and they are already linked, nothing more is needed.
                if (dis != OdPhase1BRatioAvailableW.IsLinked)
                    return;

                // Reached only when the link must change: dis true with entries linked leads to
                // UnlinkEntries, and dis false with entries unlinked leads to LinkWithNode.
                if (dis)
                    UnlinkEntries();
                else
                    LinkWithNode(_nodeT2S);
            }
            catch (Exception)
            {

            }
        }



        /// <summary>
        /// Creates the 23 elements under BindedEqu in groupToAdd with consecutive IDs. It must run
        /// after a constructor call with a valid id, because the delegates read the entry fields.
        /// Calling it again replaces the stored elements with new ones.
        /// </summary>
        public void AddToDataTable(Equipment BindedEqu, string groupToAdd, uint startID)
        {

            // IDs are handed out one per element: with startID 100 the voltage element gets 100
            // and the last element, modules not seen, gets 122.
            uint currentID = startID;
            // Every element gets two delegates: one formats the entry's value with
            // CompasStaticVars.TheCultureInfo, the other returns the value itself. Voltage,
            // current and power pass true for the boolean argument; all later elements pass false.
            EdOutputVoltage = new ElementData(BindedEqu, currentID++, "Output Voltage", groupToAdd, "", SomeEnum.Unit.Volt,
                 delegate { return OdPhase1WVout.Value.ToString(CompasStaticVars.TheCultureInfo); },
                 delegate { return OdPhase1WVout.Value; }, true,
                 "Output Voltage in volts group " + _id, SomeEnum.LicOptions.Basic);
            EdOutputCurrent = new ElementData(BindedEqu, currentID++, "Output Current", groupToAdd, "", SomeEnum.Unit.Ampere,
                 delegate { return OdPhase1WIout.Value.ToString(CompasStaticVars.TheCultureInfo); }
                , delegate { return OdPhase1WIout.Value; }, true,
                 "Output Current in amperes group " + _id, SomeEnum.LicOptions.Basic);
            // Output Power reads the current power in watts entry; its value delegate is the only
            // one with an explicit cast to float.
            EdOutputPower = new ElementData(BindedEqu, currentID++, "Output Power", groupToAdd, "", SomeEnum.Unit.Watt,
                 delegate { return OdPhase1ICurrentPowerInW.Value.ToString(CompasStaticVars.TheCultureInfo); },
                 delegate { return (float)OdPhase1ICurrentPowerInW.Value; }, true,
                 "Output power in watts group " + _id, SomeEnum.LicOptions.Basic);
            // Apparent power reads the current power in VA entry at sub-index 13, not the
            // available power entries.
            EdOutputApparentPower = new ElementData(BindedEqu, currentID++, "Output Apparent Power", groupToAdd, "", SomeEnum.Unit.VA,
                 delegate { return OdPhase1ICurrentPowerInVa.Value.ToString(CompasStaticVars.TheCultureInfo); },
                 delegate { return OdPhase1ICurrentPowerInVa.Value; }, false,
                 "Output apparent power in VA group " + _id, SomeEnum.LicOptions.Basic);
            EdOutputFrequency = new ElementData(BindedEqu, currentID++, "Output Frequency", groupToAdd, "", SomeEnum.Unit.hertz,
                 delegate { return OdPhase1WacOutFreq.Value.ToString(CompasStaticVars.TheCultureInfo); },
                 delegate { return OdPhase1WacOutFreq.Value; }, false,
                 "Output Frequency in hertz group " + _id, SomeEnum.LicOptions.Basic);
            EdLoadingRatio = new ElementData(BindedEqu, currentID++, "Loading Ratio", groupToAdd, "", SomeEnum.Unit.Percent,
                 delegate { return OdPhase1BRatioAvailableW.Value.ToString(CompasStaticVars.TheCultureInfo); },
                 delegate { return OdPhase1BRatioAvailableW.Value; }, false,
                 "Ratio between output load and available power expressed in watts group " + _id, SomeEnum.LicOptions.Basic);
            EdLoadRatioVA = new ElementData(BindedEqu, currentID++, "Load Ratio - Available Power in VA", groupToAdd, "", SomeEnum.Unit.Percent,
                 delegate { return OdPhase1BRatioAvailableVa.Value.ToString(CompasStaticVars.TheCultureInfo); },
                 delegate { return OdPhase1BRatioAvailableVa.Value; }, false,
                 "Ratio between output load and available power expressed in VA group " + _id, SomeEnum.LicOptions.Basic);
            EdLoadRatioW = new ElementData(BindedEqu, currentID++, "Load Ratio - Installed Power in W", groupToAdd, "", SomeEnum.Unit.Percent,
                 delegate { return OdPhase1BRatioInstalledW.Value.ToString(CompasStaticVars.TheCultureInfo); },
                 delegate { return OdPhase1BRatioInstalledW.Value; }, false,
                 "Ratio between output load and installed power expressed in watts group " + _id, SomeEnum.LicOptions.Basic);
            EdLoadRatioIVA = new ElementData(BindedEqu, currentID++, "Load Ratio - Installed Power in VA", groupToAdd, "", SomeEnum.Unit.Percent,
                 delegate { return OdPhase1BRatioInstalledVa.Value.ToString(CompasStaticVars.TheCultureInfo); },
                 delegate { return OdPhase1BRatioInstalledVa.Value; }, false,
                 "Ratio between output load and installed power expressed in VA group " + _id, SomeEnum.LicOptions.Basic);
            // The module and redundancy counts use SomeEnum.Unit.None because they are plain
            // numbers.
            EdNumberOfModulesConfigured = new ElementData(BindedEqu, currentID++, "Number Of Modules Configured", groupToAdd, "", SomeEnum.Unit.None,
                 delegate { return OdPhase1BNbOndCfg.Value.ToString(CompasStaticVars.TheCultureInfo); },
                 delegate { return OdPhase1BNbOndCfg.Value; }, false,
                 "Number of modules configured for the phase " + _id, SomeEnum.LicOptions.Basic);
            EdAmountofredundancyConfigured = new ElementData(BindedEqu, currentID++, "Amount of redundancy configured", groupToAdd, "", SomeEnum.Unit.None,
                 delegate { return OdPhase1BRedundancy.Value.ToString(CompasStaticVars.TheCultureInfo); },
                 delegate { return OdPhase1BRedundancy.Value; }, false,
                 "Amount of redundancy configured in the phase " + _id, SomeEnum.LicOptions.Basic);
            EdDCInputPower = new ElementData(BindedEqu, currentID++, "DC Input Power", groupToAdd, "", SomeEnum.Unit.Watt,
                 delegate { return OdPhase1IPinDC.Value.ToString(CompasStaticVars.TheCultureInfo); },
                 delegate { return OdPhase1IPinDC.Value; }, false,
                 "DC input power for group " + _id, SomeEnum.LicOptions.Basic);
            // The W element is created before the VA one here, as for installed and available
            // power below, so each watt element gets the lower ID of its pair.
            EdACInputPowerW = new ElementData(BindedEqu, currentID++, "AC Input Power in W", groupToAdd, "", SomeEnum.Unit.Watt,
                 delegate { return OdPhase1IPinAcw.Value.ToString(CompasStaticVars.TheCultureInfo); },
                 delegate { return OdPhase1IPinAcw.Value; }, false,
                 "AC input power (W) for group " + _id, SomeEnum.LicOptions.Basic);
            EdACInputPowerVA = new ElementData(BindedEqu, currentID++, "AC Input Power in VA", groupToAdd, "", SomeEnum.Unit.VA,
                 delegate { return OdPhase1IPinAcva.Value.ToString(CompasStaticVars.TheCultureInfo); },
                 delegate { return OdPhase1IPinAcva.Value; }, false,
                 "AC input power (VA) for group " + _id, SomeEnum.LicOptions.Basic);
            EdInstalledPowerW = new ElementData(BindedEqu, currentID++, "Installed Power in W", groupToAdd, "", SomeEnum.Unit.Watt,
                 delegate { return OdPhase1IInstalledPowerInW.Value.ToString(CompasStaticVars.TheCultureInfo); },
                 delegate { return OdPhase1IInstalledPowerInW.Value; }, false,
                 "Installed power value in watts for group " + _id, SomeEnum.LicOptions.Basic);
            EdInstalledPowerVA = new ElementData(BindedEqu, currentID++, "Installed Power in VA", groupToAdd, "", SomeEnum.Unit.VA,
                 delegate { return OdPhase1IInstalledPowerInVa.Value.ToString(CompasStaticVars.TheCultureInfo); },
                 delegate { return OdPhase1IInstalledPowerInVa.Value; }, false,
                 "Installed power value in VA for group " + _id, SomeEnum.LicOptions.Basic);
            EdAvailablePowerW = new ElementData(BindedEqu, currentID++, "Available Power in W", groupToAdd, "", SomeEnum.Unit.Watt,
                 delegate { return OdPhase1IAvailablePowerInW.Value.ToString(CompasStaticVars.TheCultureInfo); },
                 delegate { return OdPhase1IAvailablePowerInW.Value; }, false,
                 "Available power value in watts for group " + _id, SomeEnum.LicOptions.Basic);
            EdAvailablePowerVA = new ElementData(BindedEqu, currentID++, "Available Power in VA", groupToAdd, "", SomeEnum.Unit.VA,
                 delegate { return OdPhase1IAvailablePowerInVa.Value.ToString(CompasStaticVars.TheCultureInfo); },
                 delegate { return OdPhase1IAvailablePowerInVa.Value; }, false,
                 "Available power value in VA for group " + _id, SomeEnum.LicOptions.Basic);
            EdNumberOfModuleSeenByT2S = new ElementData(BindedEqu, currentID++, "Number Of Module seen by T2S", groupToAdd, "", SomeEnum.Unit.None,
                 delegate { return OdPhase1BNbInvSeen.Value.ToString(CompasStaticVars.TheCultureInfo); },
                 delegate { return OdPhase1BNbInvSeen.Value; }, false,
                 "Number of modules seen by T2S for group " + _id, SomeEnum.LicOptions.Basic);
            EdNumberOfModuleDeliveringOutput = new ElementData(BindedEqu, currentID++, "Number Of Module delivering output", groupToAdd, "", SomeEnum.Unit.None,
                 delegate { return OdPhase1BNbInvOk.Value.ToString(CompasStaticVars.TheCultureInfo); },
                 delegate { return OdPhase1BNbInvOk.Value; }, false,
                 "Number of modules delivering output for group " + _id, SomeEnum.LicOptions.Basic);
            EdNumberOfModuleManuallyOff = new ElementData(BindedEqu, currentID++, "Number Of Module manually off", groupToAdd, "", SomeEnum.Unit.None,
                 delegate { return OdPhase1BNbInvMo.Value.ToString(CompasStaticVars.TheCultureInfo); },
                 delegate { return OdPhase1BNbInvMo.Value; }, false,
                 "Number of modules manually off for group " + _id, SomeEnum.LicOptions.Basic);
            EdNumberOfModuleInFailure = new ElementData(BindedEqu, currentID++, "Number Of Module in failure", groupToAdd, "", SomeEnum.Unit.None,
                 delegate { return OdPhase1BNbInvKo.Value.ToString(CompasStaticVars.TheCultureInfo); },
                 delegate { return OdPhase1BNbInvKo.Value; }, false,
                 "Number of modules in failure for group " + _id, SomeEnum.LicOptions.Basic);
            // Last element, so it takes ID startID + 22. Any element added after it would get the
            // next ID and move nothing before it.
            EdNumberOfModuleNotSeenByT2S = new ElementData(BindedEqu, currentID++, "Number Of Module not seen by T2S", groupToAdd, "", SomeEnum.Unit.None,
                 delegate { return OdPhase1BNbInvNt.Value.ToString(CompasStaticVars.TheCultureInfo); },
                 delegate { return OdPhase1BNbInvNt.Value; }, false,
                 "Number of modules not seen by T2S for group " + _id, SomeEnum.LicOptions.Basic);
            
        }
    }
}
