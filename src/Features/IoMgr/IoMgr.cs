/*
 * Gathers the input and output links offered by equipment into five collections by kind, so that
 * selectors can bind to them by config string. Links arrive through AddToIos, and CleanIos prunes
 * them once their equipment is flagged for removal. InitFeature must run before
 * RefreshGlobalRelays because it sizes the relay set and adds the alarm outputs, which have no
 * equipment, to the output list. RefreshGlobalRelays then pushes site alarm state into each linked
 * output, and io_links.txt dumps the current bindings as text.
 */
using System;
using System.Collections.Generic;
using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.Entry;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Equipments;
using ZalmeMex.Features.Content;
using ZalmeMex.Features.Feature;
using ZalmeMex.Features.Platform;
using ZalmeMex.Features.WebSrv;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Features.IoMgr
{
    public class IoMgr : CompasFeature, IGenerateContent
    {
        /// <summary>
        /// The voltage, temperature and current collections share the IEntryFloatR type, so only
        /// the link subclass decides which one a link lands in.
        /// </summary>
        public readonly CollectionOfIoMode<IEntryBool> ListOfDiFeatures;
        public readonly CollectionOfIoMode<IEntryBoolWithWantedValue> ListOfDoFeatures;
        public readonly CollectionOfIoMode<IEntryFloatR> ListOfVoltageFeatures;
        public readonly CollectionOfIoMode<IEntryFloatR> ListOfTemperatureFeatures;
        public readonly CollectionOfIoMode<IEntryFloatR> ListOfCurrentFeatures;

        /// <summary>
        /// Built without equipment and with id 0, so their keys are just their names, e.g.
        /// "GlobalMajor".
        /// </summary>
        private readonly DoLk _doGlobalMajor;
        private readonly DoLk _doGlobalMinor;
        private readonly DoLk _doGlobalWarning;
        private readonly DoLk _doAnyMajor;
        private readonly DoLk _doAnyMinor;
        private readonly DoLk _doAnyWarning;
        private readonly Dictionary<uint, DoLk> _doGlobalRelays;

        public uint GlobalRelayCount { get; private set; }

        /// <summary>
        /// Relay numbers as strings with index 0 holding "0", e.g. {"0","1","2","3","4"} when four
        /// relays are supported.
        /// </summary>
        public string[] ValuesRelays { get; private set; }

        public override string FeatureDescription()
        {
            return @"Generic management of available Inputs and Outputs, allowing to bind specific feature (Relays, Voltage/Temperature/Current Sensors, Digital inputs, etc.)";
        }

        /// <summary>
        /// Routes each link by its runtime subclass. VoltLk, TempLk and CurrentLk share one generic
        /// base but go to different lists, and any other IIoMode type is skipped.
        /// </summary>
        public void AddToIos(List<IIoMode> ioModes)
        {
            foreach (var var in ioModes)
                if (var is DiLk diLk) ListOfDiFeatures.Add(diLk);
                else if (var is DoLk doLk) ListOfDoFeatures.Add(doLk);
                else if (var is VoltLk voltLk) ListOfVoltageFeatures.Add(voltLk);
                else if (var is TempLk tempLk) ListOfTemperatureFeatures.Add(tempLk);
                else if (var is CurrentLk currentLk) ListOfCurrentFeatures.Add(currentLk);
        }

        public void CleanIos()
        {
            // An exception is logged and not rethrown, so the collections after the failing one
            // are not cleaned in that call.
            try
            {
                ListOfDiFeatures.CleanUpForRemovedEqu();
                ListOfDoFeatures.CleanUpForRemovedEqu();
                ListOfVoltageFeatures.CleanUpForRemovedEqu();
                ListOfTemperatureFeatures.CleanUpForRemovedEqu();
                ListOfCurrentFeatures.CleanUpForRemovedEqu();
            }
            catch (Exception e)
            {
                Logger.Exception(e);
            }
        }

        public IoMgr(CompasGlobals compasGlobals) : base(compasGlobals, "IO Mgr", null)
        {
            ListOfDiFeatures = new CollectionOfIoMode<IEntryBool>(DiLk.Custom);
            ListOfDoFeatures = new CollectionOfIoMode<IEntryBoolWithWantedValue>(DoLk.Custom);
            ListOfVoltageFeatures = new CollectionOfIoMode<IEntryFloatR>(VoltLk.Custom);
            ListOfTemperatureFeatures = new CollectionOfIoMode<IEntryFloatR>(TempLk.Custom);
            ListOfCurrentFeatures = new CollectionOfIoMode<IEntryFloatR>(CurrentLk.Custom);

            _doGlobalMajor = new DoLk(null, DoLk.GlobalMajor, 0);
            _doGlobalMinor = new DoLk(null, DoLk.GlobalMinor, 0);
            _doGlobalWarning = new DoLk(null, DoLk.GlobalWarning, 0);
            _doAnyMajor = new DoLk(null, DoLk.AnyMajor, 0);
            _doAnyMinor = new DoLk(null, DoLk.AnyMinor, 0);
            _doAnyWarning = new DoLk(null, DoLk.AnyWarning, 0);
            _doGlobalRelays = new Dictionary<uint, DoLk>();
            // InitFeature overwrites this with 8 or 4, depending on
            // PlatformMgr.SupportGenericRelays.
            GlobalRelayCount = 8;
        }

        protected override void InitFeature()
        {
            if (PlatformMgr.SupportGenericRelays) GlobalRelayCount = 8;
            else GlobalRelayCount = 4;
            // The array has one slot more than the relay count, so index i holds relay i's number.
            ValuesRelays = new string[GlobalRelayCount + 1];
            ValuesRelays[0] = "0";
            for (uint iGlobalRelays = 1; iGlobalRelays <= GlobalRelayCount; iGlobalRelays++)
            {
                var doLk = new DoLk(null, DoLk.GlobalRelay, iGlobalRelays);
                _doGlobalRelays.Add(iGlobalRelays, doLk);
                ValuesRelays[iGlobalRelays] = iGlobalRelays.ToString();
            }

            // These are added after construction, so a same-named key already in the output list
            // is replaced by these links.
            ListOfDoFeatures.Add(_doGlobalMajor);
            ListOfDoFeatures.Add(_doGlobalMinor);
            ListOfDoFeatures.Add(_doGlobalWarning);
            ListOfDoFeatures.Add(_doAnyMajor);
            ListOfDoFeatures.Add(_doAnyMinor);
            ListOfDoFeatures.Add(_doAnyWarning);
            foreach (var var in _doGlobalRelays.Values) ListOfDoFeatures.Add(var);
        }

        public void RefreshGlobalRelays()
        {
            // Only linked outputs are written, because an unlinked link's Entry is null. Critical
            // counts as Major here, so the Major output is also set during a critical site alarm.
            if (_doGlobalMajor.IsLinked) _doGlobalMajor.Entry.InvertState = CompasGlobals.Site.MyAlarmSeverityType == SeverityType.Major || CompasGlobals.Site.MyAlarmSeverityType == SeverityType.Critical;
            if (_doGlobalMinor.IsLinked) _doGlobalMinor.Entry.InvertState = CompasGlobals.Site.MyAlarmSeverityType == SeverityType.Minor;
            if (_doGlobalWarning.IsLinked) _doGlobalWarning.Entry.InvertState = CompasGlobals.Site.MyAlarmSeverityType == SeverityType.Warning;

            // The Any* outputs follow alarm counts rather than overall severity: one active minor
            // alarm sets AnyMinor even while the site severity is Major.
            if (_doAnyMajor.IsLinked) _doAnyMajor.Entry.InvertState = CompasGlobals.Site.AlarmCountMajorOrCritical != 0;
            if (_doAnyMinor.IsLinked) _doAnyMinor.Entry.InvertState = CompasGlobals.Site.AlarmCountMinor != 0;
            if (_doAnyWarning.IsLinked) _doAnyWarning.Entry.InvertState = CompasGlobals.Site.AlarmCountWarning != 0;

            // The site fills this relay bit vector, asked for as many relays as exist.
            uint var = 0;
            CompasGlobals.Site.GetRelayVectorRecursive((uint)_doGlobalRelays.Count, ref var, 2);
            foreach (var loKeyValue in _doGlobalRelays)
                if (loKeyValue.Value.IsLinked)
                    if (loKeyValue.Key < 32)
                    {
                        // Relay k maps to bit k-1: with var 5 (binary 101), relays 1 and 3 get
                        // InvertState true and relay 2 gets false. The key < 32 check keeps the
                        // shift inside an int.
                        var relayBit = (1 << ((int)loKeyValue.Key - 1));
                        loKeyValue.Value.Entry.InvertState = (var & relayBit) != 0;
                    }
        }

        public void RegisterContent()
        {
            AddRoute(HttpRoute.Get("", "io_links.txt"), IoLinks);
        }

        /// <summary>
        /// Each line is key:value plus the section's unit. An unbound VoltLk named Battery with no
        /// equipment reads "Battery:--V", and alarm outputs are listed under Relays.
        /// </summary>
        private void IoLinks(HttpReq httpReq)
        {
            var str = new System.Text.StringBuilder();
            str.Append("\r\nDigital Inputs:\r\n");
            foreach (var var in ListOfDiFeatures) str.Append(var.Key + ":" + var.Value.ValueString + "\r\n");
            str.Append("\r\nVoltages:\r\n");
            foreach (var var in ListOfVoltageFeatures) str.Append(var.Key + ":" + var.Value.ValueString + "V\r\n");
            str.Append("\r\nCurrents:\r\n");
            foreach (var var in ListOfCurrentFeatures) str.Append(var.Key + ":" + var.Value.ValueString + "A\r\n");
            str.Append("\r\nTemperatures:\r\n");
            foreach (var var in ListOfTemperatureFeatures) str.Append(var.Key + ":" + var.Value.ValueString + "degC\r\n");
            str.Append("\r\nRelays:\r\n");
            foreach (var var in ListOfDoFeatures) str.Append(var.Key + ":" + var.Value.ValueString + "\r\n");
            httpReq.TheResponse.ContentStrb = str;
        }
    }
}
