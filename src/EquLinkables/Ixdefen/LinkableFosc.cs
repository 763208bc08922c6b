/*
 * Publishes the live readings of one FOSC node as data elements, grouped under "FOSC" with a
 * subgroup naming the node id. The node's object-dictionary entries (the Dac63Node alias) are held
 * from construction. Every getter reads them at call time, so the displayed values follow the node
 * with nothing copied here. InitWithoutIdShifts creates the data elements and keeps each one in a
 * public field. Each element is wired to a string getter for display and an object getter for the
 * value itself.
 */
using System.Runtime.CompilerServices;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Elements;
using ZalmeMex.EquLinkables.Ixdefen;
using ZalmeMex.Monitoring;
using ZalmeMex.Strings;
using ZalmeMex.Collections;
using ZalmeMex.Features.Strings;

using Dac63Node = ZalmeMex.CanOpen.Nodes.NodeExtensionFosc.FoscOdEntries;

namespace ZalmeMex.EquLinkables.Ixdefen
{
    public class LinkableFosc : LinkableCollectionWithSameStartId
    {
        readonly CompasGlobals _compasGlobals;
        /// <summary>
        /// Node number, used both in the subgroup name and in every element's display text.
        /// </summary>
        public uint Id = 0;
        Dac63Node OdFosc;
        /// <summary>
        /// Element handles for other code to use; they stay null until InitWithoutIdShifts has run.
        /// </summary>
        public ElementData EdStatus = null;
        public ElementData EdGraph = null;

        public ElementData EdBusVoltage = null;
        public ElementData EdBusVEarth = null;
        public ElementData EdCurrentLocal = null;
        public ElementData EdDiffCurrentLocal = null;
        public ElementData EdCurrentTrunk = null;
        public ElementData EdDiffCurrentTrunk = null;

        /// <summary>
        /// Only stores its arguments; no element exists until InitWithoutIdShifts is called.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public LinkableFosc(CompasGlobals compasGlobals, uint id, Dac63Node odFosc)
            : base(StrPtr.New("FOSC"), StrPtrWithParams.New(StrPtr.New("FOSC {0}"), id))
        {
            _compasGlobals = compasGlobals;
            Id = id;
            OdFosc = odFosc;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AlarmA()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void InitWithoutIdShifts()
        {
            // Statuses
            EdStatus = new ElementData(this, 0, StrPtrWithParams.New(CStr.Specific.FoscXStatus, Id),  SomeEnum.Unit.None,
                GetFoscStateString, GetFoscStateObject, RecordMode.EnabledByDefault, "The actual state");
            // The tree-info element shows the OdFoscVinicity entry exactly as that entry formats
            // itself. Like the status element above, it has no unit and is recorded by default.
            EdGraph = new ElementData(this, 1, StrPtrWithParams.New(CStr.Specific.FoscXTree, Id), SomeEnum.Unit.None,
                GetFoscVinicityString, GetFoscVinicityObject, RecordMode.EnabledByDefault, "The actual tree info");

            // The electrical readings follow. Their indices jump from 1 to 3, so index 2 is left
            // unassigned in this collection. The Volt and Ampere elements take their values
            // straight from the node properties.
            EdBusVoltage = new ElementData(this, 3, StrPtrWithParams.New(CStr.Specific.FoscXBusVoltage, Id), SomeEnum.Unit.Volt,
                GetBusVoltString, GetBusVoltage, RecordMode.EnabledByDefault, "The 380V DC bus voltage in volt.");
            EdBusVEarth = new ElementData(this, 4, StrPtrWithParams.New(CStr.Specific.FoscXEarthVoltage, Id), SomeEnum.Unit.Volt,
                GetBusVEarthString, GetBusVEarth, RecordMode.EnabledByDefault, "The earth mid point");
            EdCurrentLocal = new ElementData(this, 5, StrPtrWithParams.New(CStr.Specific.FoscXLocalCurrent, Id), SomeEnum.Unit.Ampere,
                GetCurrentLocalString, GetCurrentLocal, RecordMode.EnabledByDefault, "Current 1");
            EdCurrentTrunk = new ElementData(this, 6, StrPtrWithParams.New(CStr.Specific.FoscXTrunkCurrent, Id), SomeEnum.Unit.Ampere,
                GetCurrentTrunkString, GetCurrentTrunk, RecordMode.EnabledByDefault, "Current 2");
            // The differential currents are labelled in milliamperes, unlike the two currents
            // above, which use amperes. Their getters apply no scaling, so the shown number is the
            // node value as it is.
            EdDiffCurrentLocal = new ElementData(this, 7, StrPtrWithParams.New(CStr.Specific.FoscXLocalDiffCurrent, Id), SomeEnum.Unit.mAmpere,
                GetDiffCurrentLocalString, GetDiffCurrentLocal, RecordMode.EnabledByDefault, "Differential Current 1");
            EdDiffCurrentTrunk = new ElementData(this, 8, StrPtrWithParams.New(CStr.Specific.FoscXTrunkDiffCurrent, Id), SomeEnum.Unit.mAmpere,
                GetDiffCurrentTrunkString, GetDiffCurrentTrunk, RecordMode.EnabledByDefault, "Differential Current 2");
        }

        /// <summary>
        /// The status getters leave formatting to the entry: the string form is its ValueString and
        /// the object form is its Value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] private string GetFoscStateString() { return  OdFosc.OdFoscStatus.ValueString; }
        [MethodImpl(MethodImplOptions.NoInlining)] private object GetFoscStateObject() { return  OdFosc.OdFoscStatus.Value; }
        [MethodImpl(MethodImplOptions.NoInlining)] private string GetFoscVinicityString() { return  OdFosc.OdFoscVinicity.ValueString; }
        [MethodImpl(MethodImplOptions.NoInlining)] private object GetFoscVinicityObject() { return  OdFosc.OdFoscVinicity.Value; }
        /// <summary>
        /// The numeric getters round the text to one decimal, so a bus at 379.96 V shows "380.0".
        /// The object form returns the unrounded value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] private string GetBusVoltString() { return OdFosc.VBus.ToString("F1", CompasStaticVars.TheNumberFormat); }
        [MethodImpl(MethodImplOptions.NoInlining)] private object GetBusVoltage() { return  OdFosc.VBus; }
        [MethodImpl(MethodImplOptions.NoInlining)] private string GetBusVEarthString() { return OdFosc.VEarth.ToString("F1", CompasStaticVars.TheNumberFormat); }
        [MethodImpl(MethodImplOptions.NoInlining)] private object GetBusVEarth() { return  OdFosc.VEarth; }
        [MethodImpl(MethodImplOptions.NoInlining)] private string GetCurrentLocalString() { return OdFosc.CurrentLocal.ToString("F1", CompasStaticVars.TheNumberFormat); }
        [MethodImpl(MethodImplOptions.NoInlining)] private object GetCurrentLocal() { return  OdFosc.CurrentLocal; }
        [MethodImpl(MethodImplOptions.NoInlining)] private string GetCurrentTrunkString() { return OdFosc.CurrentTrunk.ToString("F1", CompasStaticVars.TheNumberFormat); }
        [MethodImpl(MethodImplOptions.NoInlining)] private object GetCurrentTrunk() { return  OdFosc.CurrentTrunk; }
        [MethodImpl(MethodImplOptions.NoInlining)] private string GetDiffCurrentLocalString() { return OdFosc.CurrentDiffLocal.ToString("F1", CompasStaticVars.TheNumberFormat); }
        [MethodImpl(MethodImplOptions.NoInlining)] private object GetDiffCurrentLocal() { return  OdFosc.CurrentDiffLocal; }
        [MethodImpl(MethodImplOptions.NoInlining)] private string GetDiffCurrentTrunkString() { return OdFosc.CurrentDiffTrunk.ToString("F1", CompasStaticVars.TheNumberFormat); }
        [MethodImpl(MethodImplOptions.NoInlining)] private object GetDiffCurrentTrunk() { return OdFosc.CurrentDiffTrunk; }
    }
}
