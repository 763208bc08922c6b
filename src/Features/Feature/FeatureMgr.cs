/*
 * Keeps a registry of features by name, starts and stops them, and adds or removes extension
 * features according to two semicolon-separated configuration strings. Extension holders are
 * declared up front with DeclareExtensionFeature and only become features once their name appears
 * in one of the strings. When either string changes, OnChangeExtensions sets a flag and asks the
 * scheduled function to run; RefreshFeatures then calls RefreshExtensionsFeatures to build, update
 * or undeclare extension features. If anything was added or removed, or RequestFeatureUpdate was
 * called, RefreshFeatures then calls StartRegisteredFeatures, which initialises new features and
 * then runs their after-all-started step. The same registry feeds the text pages published in
 * RegisterContent.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ZalmeMex.Entry;
using ZalmeMex.Features.Content;
using ZalmeMex.Features.Feature;
using ZalmeMex.Features.Scheduler;
using ZalmeMex.Features.WebSrv;
using ZalmeMex.Monitoring;
using ScheduledFunction = ZalmeMex.Features.Scheduler.ScheduledFunction;

namespace ZalmeMex.Features.Feature
{
    /// <summary>
    /// Manager of compasFeatures
    /// </summary>
    public class FeatureMgr : CompasFeature, IGenerateContent
    {
       /// <summary>
       /// General extensions string, parsed by ParseToDicoExtensionArgument; bound to element
       /// config 140 in BindCf140To145 and given OnChangeExtensions as its callback.
       /// </summary>
       readonly EntStringCfWithTrigger _entExtensionsFeatures;
        /// <summary>
        /// Second extensions string, whose names are only accepted when the built feature
        /// implements CanBus.IProcessCanMessage; it shares the same callback.
        /// </summary>
        internal readonly EntStringCfWithTrigger EntCanExtensionsFeatures;
        /// <summary>
        /// Extension holders keyed by holder Name; an entry here is only a candidate until its name
        /// appears in one of the two strings.
        /// </summary>
        readonly Dictionary<string, ExtensionFeatureHolder> _dicoExtensionFeatures;

        /// <summary>
        /// Every declared feature keyed by FeatureName, both fixed ones and built extension
        /// features; keys are unique because DeclareFeature throws on a repeat.
        /// </summary>
        readonly Dictionary<string, ICompasFeature> _dicoOfFeatures;
        /// <summary>
        /// Set by RequestFeatureUpdate or by RefreshExtensionsFeatures when the set of features
        /// changed; RefreshFeatures clears it and then calls StartRegisteredFeatures.
        /// </summary>
        bool _needToRefreshFeatures;
        /// <summary>
        /// True while StartRegisteredFeatures runs; RefreshFeatures returns at once while it is
        /// set.
        /// </summary>
        bool _isLoadingFeatures;

        /// <summary>
        /// Set by OnChangeExtensions and cleared at the end of RefreshExtensionsFeatures.
        /// </summary>
        private bool _needRefreshExtensionsFeatures;
        /// <summary>
        /// Created in InitFeature; OnChangeExtensions needs it to request a run of RefreshFeatures.
        /// </summary>
        private ScheduledFunction _scheduledFunction;

        /// <summary>
        /// Declare an extension feature to enable association with FeatureMgr
        /// </summary>
        /// <param name="featureHolder"></param>
        public void DeclareExtensionFeature(ExtensionFeatureHolder featureHolder)
        {
            // A repeated name throws instead of replacing, so the first holder declared for a name
            // stays.
            if (!_dicoExtensionFeatures.ContainsKey(featureHolder.Name))
            {
                _dicoExtensionFeatures.Add(featureHolder.Name, featureHolder);
            }
            else
            {
                throw new Exception("DUPLICATED EXTENSION FEATURE NAME");
            }
        }

        /// <summary>
        /// Adds a compas feature to the registered feature
        /// </summary>
        public void DeclareFeature(ICompasFeature compasFeature)
        {
            // Declaring the same FeatureName twice throws; RefreshExtensionsFeatures catches and
            // logs such a clash per name.
            if (!_dicoOfFeatures.ContainsKey(compasFeature.FeatureName))
            {
                _dicoOfFeatures.Add(compasFeature.FeatureName, compasFeature);
            }
            else
            {
                throw new Exception("DUPLICATED FEATURE NAME");
            }
        }

        /// <summary>
        /// Undo a declared featute after stop(only if started)
        /// </summary>
        /// <param name="name"></param>
        public bool UnDeclareFeatureAfterStopIfRunning(string name)
        {
            if (_dicoOfFeatures.ContainsKey(name))
            {
                // Only features with InitDone set are stopped; a feature that was never started is
                // simply removed.
                if (_dicoOfFeatures[name].InitDone)
                {
                    try
                    {
                        _dicoOfFeatures[name].Stop();
                    }
                    catch (Exception e)
                    {
                        // If Stop throws, the feature stays declared and false is returned, so a
                        // later call can try again.
                        Logger.Exception(e);
                        return false;
                    }
                }
                _dicoOfFeatures.Remove(name);
                return true;
            }
            // false also covers a name that was never declared.
            return false;
        }

        /// <summary>
        /// Get the Compasfeature by the name
        /// </summary>
        /// <param name="featureName"></param>
        /// <returns></returns>
        public ICompasFeature GetCompasFeatureByName(string featureName)
        {
            // Unknown names give null rather than an exception.
            return _dicoOfFeatures.ContainsKey(featureName) ? _dicoOfFeatures[featureName] : null;
        }

        /// <summary>
        /// Ask for an featureRefresh from somewhere
        /// </summary>
        public void RequestFeatureUpdate()
        {
            // Only sets the flag; the start happens on the next RefreshFeatures run.
            _needToRefreshFeatures = true;
        }

        /// <summary>
        /// Incremented once per StartRegisteredFeatures call that completes both passes; an
        /// exception from a feature skips the increment.
        /// </summary>
        public uint CounterStartRegisteredFeatures { get; private set; }

        /// <summary>
        /// Run Init on All CompasFeatures
        /// </summary>
        public void StartRegisteredFeatures()
        {
            //to avoid returning true on featureAdded
            _isLoadingFeatures = true;
            try
            {

            // First pass initialises each feature whose InitDone is false, so repeated calls only
            // start newly declared features.
            foreach (var feature in _dicoOfFeatures.Values)
            {
                if (!feature.InitDone)
                {
                    feature.InitFeatureAndSetDone();
                }
            }

            //then handle inter features dependancy
            foreach (var feature in _dicoOfFeatures.Values)
            {
                // Second pass runs after every feature has been initialised, so
                // AfterAllFeaturesStarted can rely on the others being up; features that already
                // ran it are skipped.
                if (!feature.OnAllFeaturesStartedDone)
                {
                    feature.AfterAllFeaturesStarted();
                }
            }
            }
            finally
            {
                // The flag is cleared even if a feature throws during either pass, so RefreshFeatures
                // keeps running.
                _isLoadingFeatures = false;
            }
            CounterStartRegisteredFeatures++;
        }

        /// <summary>
        /// Stop all
        /// </summary>
        public void StopRegisteredFeatures()
        {
            // Never-initialised features are skipped; an exception from one Stop ends the loop and
            // leaves the remaining features running.
            foreach (var feature in _dicoOfFeatures.Values)
            {
                if (feature.InitDone)
                {
                    feature.Stop();
                }
            }
        }

        /// <summary>
        /// Get the features table
        /// </summary>
        /// <param name="text"></param>
        public void AppendTextFeatures(StringBuilder text)
        {
            // Header columns are padded to 35, 30, 10, 10, 8 and 50 characters, followed by one
            // line per feature from GetFeatureInfoString.
            text.Append("Name".PadRight(35) + "CreationDateTime".PadRight(30) + "InitDone".PadRight(10) + "AutoStart".PadRight(10) + "IsExt".PadRight(8) + "Extension Argument".PadRight(50) + "\r\n");
            foreach (var feature in _dicoOfFeatures.Values)
            {
                text.Append(feature.GetFeatureInfoString() + "\r\n");
            }

            // Second section lists, for each feature, the text from GetFeatureContentString.
            text.Append("\r\n\r\nLinked Content by feature");
            foreach (var feature in _dicoOfFeatures.Values)
            {
                text.Append(feature.GetFeatureContentString() + "\r\n");
            }
        }
        
        /// <param name="compasGlobals"></param>
        public FeatureMgr(CompasGlobals compasGlobals) : base(compasGlobals, "Feature Mgr", null)
        {
            _dicoExtensionFeatures = new Dictionary<string, ExtensionFeatureHolder>();
            _dicoOfFeatures = new Dictionary<string, ICompasFeature>();
            InitLogger("features", 200);
            // Both strings start empty and share OnChangeExtensions, so changing either one
            // triggers the same refresh.
            _entExtensionsFeatures = new EntStringCfWithTrigger("", OnChangeExtensions);
            EntCanExtensionsFeatures = new EntStringCfWithTrigger("", OnChangeExtensions);
        }

        public void OnChangeExtensions()
        {
            _needRefreshExtensionsFeatures = true;
            // The flag is set before the run is requested, so the requested run sees it.
            _scheduledFunction.ForceRunAsap();
        }

        public void OnResetOrReboot()
        {
            foreach (var feature in _dicoOfFeatures.Values)
            {
                // Only features implementing IResetOrRebootAction take part; the rest are skipped.
                var resetOrReboot = feature as IResetOrRebootAction;
                if (resetOrReboot != null) resetOrReboot.ResetOrRebootAction();
            }
            
            foreach(var eFeature in _dicoExtensionFeatures.Values)
            {
                // Each holder's GetFeature delegate, the same one RefreshExtensionsFeatures uses
                // to build features, is invoked here and its result checked for
                // IResetOrRebootAction.
                var resetOrReboot = eFeature.GetFeature.Invoke() as IResetOrRebootAction;
                if (resetOrReboot != null) resetOrReboot.ResetOrRebootAction();
            }
        }

        /// <summary>
        /// Parses "A;B(x);C" into A→null, B→"x", C→null. Empty items such as a trailing ';' are
        /// skipped. A repeated key keeps the value of its last occurrence.
        /// </summary>
        Dictionary<string, string> ParseToDicoExtensionArgument(string csvString)
        {
            var toreturn = new Dictionary<string, string>();
            //split by ';'
            var splitted = csvString.Split(';');
            foreach (var singleExtAndOptions in splitted)
            {
                if(string.IsNullOrEmpty(singleExtAndOptions))continue;

                var key = singleExtAndOptions;
                string vale = null;

                // An item not ending with ')' is kept whole as key with a null value; one ending
                // with ')' but lacking '(' is also kept whole, so "C)" gives key "C)".
                if (singleExtAndOptions.EndsWith(")"))
                {
                    var startFirstParenthesis = singleExtAndOptions.IndexOf('(');
                    //ici on a une parenthese ouvrante
                    if (startFirstParenthesis != -1)
                    {
                        key = singleExtAndOptions.Substring(0, startFirstParenthesis);
                        // The value is the text between the first '(' and the final ')': for
                        // "B(x)" the '(' is at 1 and the length is 4, so Substring(2, 4-1-2=1)
                        // gives "x"; "B()" gives an empty string, not null.
                        vale = singleExtAndOptions.Substring(startFirstParenthesis + 1, singleExtAndOptions.Length - startFirstParenthesis - 2);
                    }
                }
                // The indexer is used instead of Add, which is what lets a repeated key overwrite
                // the earlier value.
                toreturn[key] = vale;
            }
            return toreturn;
        }

        /// <summary>
        /// Dynamically instanciate ExtensionFeature if required
        /// </summary>
        public void RefreshExtensionsFeatures()
        {
            // Becomes true when any feature is added or removed, so StartRegisteredFeatures runs
            // on the same RefreshFeatures pass.
            var requestFeatureupdate = false;
            
            //First handle CF expansions
            var newDico = ParseToDicoExtensionArgument(_entExtensionsFeatures.Value);
            // Only names matching a declared holder are used; unknown names in the string are
            // ignored without logging.
            foreach (var expectedFeature in newDico)
            {
                try
                {
                    if (_dicoExtensionFeatures.ContainsKey(expectedFeature.Key))
                    {
                        if (!_dicoOfFeatures.ContainsKey(expectedFeature.Key))
                        {
                            //Build it
                            var builtFeature = _dicoExtensionFeatures[expectedFeature.Key].GetFeature.Invoke();
                            // The feature is registered under its own FeatureName while lookups
                            // here use the holder name, so the two must match for the update and
                            // removal steps to find it.
                            DeclareFeature(builtFeature);
                            // Marking it as an extension feature is what lets the removal pass
                            // below undeclare it later.
                            builtFeature.IsExtensionFeature = true;
                            builtFeature.ExtensionArguments = expectedFeature.Value;
                            requestFeatureupdate = true;
                        }
                        else
                        {
                            //Update it if required
                            if (_dicoOfFeatures[expectedFeature.Key].ExtensionArguments != expectedFeature.Value)
                            {
                                // Only the arguments change; the feature is not stopped or
                                // restarted here.
                                _dicoOfFeatures[expectedFeature.Key].ExtensionArguments = expectedFeature.Value;
                            }
                        }
                    }
                }
                catch(Exception e)
                {
                    // A failure for one name is logged and the loop moves on to the next name.
                    Logger.Exception(e);
                }
            }


            //Then handle CanFeatures expansions
            var clone = ParseToDicoExtensionArgument(EntCanExtensionsFeatures.Value);
            // Same build and update steps as above, applied to the CAN extensions string.
            foreach (var expectedFeature in clone)
            {
                try
                {
                    if (_dicoExtensionFeatures.ContainsKey(expectedFeature.Key))
                    {
                        if (!_dicoOfFeatures.ContainsKey(expectedFeature.Key))
                        {
                            //Build it
                            var builtFeature = _dicoExtensionFeatures[expectedFeature.Key].GetFeature.Invoke();
                            // A built feature that is not a CanBus.IProcessCanMessage is dropped
                            // without being declared or logged, and it is built again on each
                            // refresh while its name stays in the string.
                            if (builtFeature is CanBus.IProcessCanMessage)
                            {
                                DeclareFeature(builtFeature);
                                builtFeature.IsExtensionFeature = true;
                                builtFeature.ExtensionArguments = expectedFeature.Value;
                                requestFeatureupdate = true;
                            }
                        }
                        else
                        {
                            //Update it if required
                            if (_dicoOfFeatures[expectedFeature.Key].ExtensionArguments != expectedFeature.Value)
                            {
                                _dicoOfFeatures[expectedFeature.Key].ExtensionArguments = expectedFeature.Value;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.Exception(e);
                }
            }

            //end Stop all unexpected features
            var autoForeach = new List<string>();
            // Names are collected first and removed in a second loop, because removing from
            // _dicoOfFeatures while enumerating it would throw.
            foreach (var instanciatedFeature in _dicoOfFeatures)
            {
                try
                {
                    // Only extension features that appear in neither string are removed; features
                    // declared directly with DeclareFeature are never touched here.
                    if (instanciatedFeature.Value.IsExtensionFeature &&
                        !newDico.ContainsKey(instanciatedFeature.Key) &&
                        !clone.ContainsKey(instanciatedFeature.Key))
                    {
                        autoForeach.Add(instanciatedFeature.Key);
                    }
                }
                catch (Exception e)
                {
                    Logger.Exception(e);
                }
            }

            foreach (var name in autoForeach)
            {
                UnDeclareFeatureAfterStopIfRunning(name);
                // The flag is set even when UnDeclareFeatureAfterStopIfRunning returns false.
                requestFeatureupdate = true;
            }

            //end
            if (requestFeatureupdate)
            {
                _needToRefreshFeatures = true;
            }

            // Cleared even if some names failed, so a failing entry is not retried until a string
            // changes again.
            _needRefreshExtensionsFeatures = false;
        }

        /// <summary>
        /// Function called in scheduledFunction to start features
        /// </summary>
        private void RefreshFeatures()
        {
            // A run arriving while StartRegisteredFeatures is in progress does nothing, and both
            // flags stay set for a later run.
            if (_isLoadingFeatures) return;

            // Extensions are refreshed first so features they add are started on the same run.
            if (_needRefreshExtensionsFeatures)
            {
                RefreshExtensionsFeatures();
            }

            if (_needToRefreshFeatures)
            {
                // Cleared before starting, so a request made while features start leads to another
                // start on a later run.
                _needToRefreshFeatures = false;
                StartRegisteredFeatures();
            }
        }

        /// <summary>
        /// Initialize the scheduled to run the feature start management
        /// </summary>
        protected override void InitFeature()
        {
            // Registers RefreshFeatures under "Feature Refresh" with 10000 as its interval
            // argument; the returned handle is what OnChangeExtensions uses.
            _scheduledFunction = CompasGlobals.ScheduledFunctions.RegisterScheduledFunction("Feature Refresh", RefreshFeatures, 10000);
        }

        /// <summary>
        /// Register content in the web contentMgr
        /// </summary>
        public void RegisterContent()
        {
            // features.txt is produced by AppendTextFeatures.
            AddVirtualFileSimple("features.txt", AppendTextFeatures);

            // The two object-count pages differ only in the collect flag passed to CountObjects.
            AddVirtualFileSimple("object_count.txt", delegate(StringBuilder strb)
            {
                CountObjects(strb, false);
            });

            AddVirtualFileSimple("object_count_gc.txt", delegate(StringBuilder strb)
            {
                CountObjects(strb, true);
            });

            AddVirtualFileWithInfo("stringDuplicates.txt", delegate(ref StringBuilder strB, RequestInfo info)
            {
                // Writes each entry of Strings.StrPtr.DuplicatedStrings on its own line; the
                // request info is not used.
                foreach (var duplicated in Strings.StrPtr.DuplicatedStrings)
                {
                    strB.Append(duplicated + "\r\n");
                }
            });

            // dynamic_features.txt is served through a GET route handled by
            // ProcessGetDynamicFeatures rather than as a virtual file.
            AddRoute(HttpRoute.Get("", "dynamic_features.txt"), this.ProcessGetDynamicFeatures);
        }

        void ProcessGetDynamicFeatures(HttpReq httpReq)
        {
            var stringBuilder = new StringBuilder();
            // The builder is set as the response content first and then filled in place.
            httpReq.TheResponse.ContentStrb = stringBuilder;

            stringBuilder.Append("FeatureName".PadRight(30)+ "Maturity".PadRight(15) + "RelatedEqu".PadRight(30) + "StartId".PadRight(10) + "MaxLength".PadRight(10) + "\r\n\r\n");

            // Lists every declared extension holder, whether or not it is currently built as a
            // feature.
            foreach (var f in _dicoExtensionFeatures.Values)
            {
                stringBuilder.Append(f.Name.PadRight(30));
                // A holder without a GetFeatureInformation delegate, or whose delegate returns
                // null, gets only its padded name.
                var info = f.GetFeatureInformation != null ? f.GetFeatureInformation() : null;
                if(info!=null)
                {
                    stringBuilder.Append(info.DevMaturity.Name.PadRight(15));
                    stringBuilder.Append(info.RelatedEquipment.DisplayName.PadRight(30));
                    stringBuilder.Append(info.ElementIdStart.ToString().PadRight(10));
                    stringBuilder.Append(info.ElementIdRangeSize.ToString().PadRight(10));
                    stringBuilder.Append("\r\n");
                    stringBuilder.Append("Description:   "+info.Description);
                    stringBuilder.Append("\r\n");
                    stringBuilder.Append("Documentation: "+info.Documentation);
                    stringBuilder.Append("\r\n");
                }
                stringBuilder.Append("\r\n\r\n");
            }
        }

        public void BindCf140To145(Equipments.Equipment bindedEqu)
        {
            // Element config 140 exposes _entExtensionsFeatures only; EntCanExtensionsFeatures is
            // not bound here.
            new Elements.ElementConfig(bindedEqu, 140, CStr.CStrGeneric.Extensions, CStr.CStrGeneric.Controller, CStr.CStrGeneric.Features, Elements.Unit.NoneString, _entExtensionsFeatures,
                "List of enabled extensions, separated by semicolon. Example: USB-RS485-1;USB-RS485-2 will add the support of 2 extra RS485 bus with USB->Rs485 cables");
        }

        public void CountObjects(StringBuilder strb, bool collect)
        {
            strb.Append("## Objects usage : ##\r\n\r\n");
            // collect is passed through unchanged to CountObject.AppendSummary.
            Helpers.CountObject.AppendSummary(strb,collect);

            strb.Append("\r\n## Events used : ##\r\n\r\n");
            Elements.CountableEventHandler.AppendSummary(strb);
        }
    }
}
