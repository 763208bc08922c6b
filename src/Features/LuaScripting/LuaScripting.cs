/*
 * Runs a set of Lua script files from one directory on the feature's background thread and exposes
 * their control, status and alarm state as equipment elements, virtual files and a JSON web route.
 * A script's enabled state is stored in its file name: name_active.lua is enabled and name.lua is
 * not, and both map to the same dictionary key. RefreshScriptsList rescans the directory into
 * Scripts, and the enable, disable, create, delete and update operations rename or rewrite files
 * before they resynchronise the dictionary and the comma-separated name lists. On each thread pass
 * RunBackgroundScripts runs the due scripts in a computed order, while CheckLoops, scheduled
 * separately, restarts the thread when a script times out. Most dictionary changes and the script
 * runs hold a lock on the Scripts dictionary object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using ZalmeMex.CStr;
using ZalmeMex.CustLibs.SystemIOAbstractions;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Features.Authentication;
using ZalmeMex.Features.Content;
using ZalmeMex.Features.Feature;
using ZalmeMex.Features.Files;
using ZalmeMex.Features.Json;
using ZalmeMex.Features.License;
using ZalmeMex.Features.Scheduler;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.Time;
using ZalmeMex.Features.WebSrv;
using ZalmeMex.Monitoring;
using System.IO.Abstractions;
using ZalmeMex.Equipments;
using ZalmeMex.Lua;

namespace ZalmeMex.Features.LuaScripting
{
    public class LuaScripting : CompasFeatureWithThread, IGenerateContent
    {
        private string _scriptingDirectory;
        private readonly List<DelPreCheck<string>> _preChecks;
        private int _errorsNumber;

        /// <summary>
        /// Keyed by the clean script name (no directory, no extension, no "_active"), so "pump.lua"
        /// and "pump_active.lua" share the key "pump"; the dictionary object itself is the lock
        /// used around changes and runs.
        /// </summary>
        public Dictionary<string, CompasLuaScript> Scripts;
        private readonly IFileSystem _fileSystem;
        /// <summary>
        /// Master switch for all scripting; individual scripts keep their own enabled flag, and
        /// scripts only run while both this and their own flag are set.
        /// </summary>
        public EntBoolCfWithOnChange EntEnabled;
        private InternalStr StrLua;


        public override string FeatureDescription()
        {
            return "Allows to run Lua script to create custom features, equipments and elements (description, data, alarm, config, control)";
        }


        /// <summary>
        /// The feature thread is created at below-normal priority, and the master switch starts
        /// off; the directory given here is replaced by the user scripts flash path in InitFeature.
        /// </summary>
        public LuaScripting(CompasGlobals compasGlobals, string scriptingDirectory, IFileSystem fileSystem) : base(compasGlobals, "Lua Scripting", null, 1000, ThreadPriority.BelowNormal)
        {
            _preChecks = new List<DelPreCheck<string>>();
            StrLua = InternalStr.New("Lua");
            InitLogger("lua", 300);
            EntEnabled = new EntBoolCfWithOnChange(false, OnchangeEnabled);
            _fileSystem = fileSystem;
            _scriptingDirectory = scriptingDirectory;
            // Default alarm threshold: IsInAlarm needs more than 5 errors, so 6 errors trigger the
            // alarm.
            ErrorsNumberBeforeAlarm = 5;
            _errorsNumber = 0;
            Scripts = new Dictionary<string, CompasLuaScript>();
            AvailableScripts = string.Empty;
            EnabledScripts = string.Empty;
        }


        /// <summary>
        /// Change callback of EntEnabled, so a configuration write of the flag goes through the
        /// same Enable/Disable logic as the control command.
        /// </summary>
        private void OnchangeEnabled()
        {
            SetEnable(EntEnabled.Value);
        }


        protected override void InitFeature()
        {
            // Loads the script list before any license check, so the lists and elements are filled
            // even when the scheduled watchdog is not registered.
            SetScriptsFlashPath(CompasGlobals.FileMgr.FlashPathUserScripts);
            if (CompasGlobals.MyLicense.HasOption(LicInfo.Scripting))
            {
                // The timeout watchdog runs on the scheduler rather than on the scripting thread,
                // so it can still act when a script blocks that thread.
                CompasGlobals.ScheduledFunctions.RegisterScheduledFunction("Lua Scrips & launcher", CheckLoops, 10000);
            }
        }


        /// <summary>
        /// Switching directories needs the scripts stopped first, so an enabled feature is
        /// disabled, the dictionary rebuilt from the new folder, and then enabled again to restore
        /// the previous state.
        /// </summary>
        private void SetScriptsFlashPath(string flashPath)
        {
            var previousStatus = EntEnabled.Value;
            if (previousStatus)
            {
                Disable();
            }
            Scripts = null;
            // A fresh dictionary makes RefreshScriptsList create new script objects for every file
            // instead of reusing entries from the previous folder.
            Scripts = new Dictionary<string, CompasLuaScript>();
            _scriptingDirectory = flashPath;
            RefreshScriptsList();
            if (previousStatus)
            {
                Enable();
            }
        }


        public string AvailableScripts { get; private set; }
        public string EnabledScripts { get; private set; }
        public int ErrorsNumber
        {
            get
            {
                return _errorsNumber;
            }
            set
            {
                _errorsNumber = value;
            }
        }
        public int ErrorsNumberBeforeAlarm { get; set; }


        /// <summary>
        /// Watchdog: nothing happens unless the license option and the master switch are both set.
        /// </summary>
        private void CheckLoops()
        {
            if (!CompasGlobals.MyLicense.HasOption(LicInfo.Scripting) || !EntEnabled.Value)
            {
                return;
            }
            var currenttime = TimeMgr.CachedTickCount;
            try
            {
                CompasLuaScript scriptToStop = null;
                // Only the first timed-out script found is handled per pass; any others are found
                // on later passes, ten seconds apart by the registration in InitFeature.
                foreach (var script in Scripts)
                {
                    if (script.Value.IsTimeout(currenttime))
                    {
                        scriptToStop = script.Value;
                        break;
                    }
                }
                if (scriptToStop != null)
                {
                    Logger.Notice("Restarting " + scriptToStop.CleanName + " cause: Timeout");
                    scriptToStop.ExitWithError();
                    // Stopping the script alone does not free the background thread, so the whole
                    // scripting thread is restarted after the script is marked as exited with an
                    // error.
                    CompasThread.ForceRestart();
                }
            }
            catch (Exception e)
            {
                Logger.Exception(e);
            }
        }


        /// <summary>
        /// Parses a control string as "command [parameter]" and returns true when the command was
        /// carried out; unknown commands and empty input give false.
        /// </summary>
        private bool ControlScripts(string value)
        {
            var param = value.Trim();
            if (string.IsNullOrEmpty(param))
            {
                return false;
            }
            string command;
            var parameters = string.Empty;
            // With whitespace the text is split at the first space, the command lowercased and the
            // rest trimmed, so "Enable pump" gives command "enable" and parameter "pump"; a single
            // word is compared as typed, so "Enable" alone matches no case.
            if (Regex.IsMatch(param, "\\s"))
            {
                command = param.Substring(0, param.IndexOf(" ", StringComparison.Ordinal)).ToLower();
                parameters = param.Substring(param.IndexOf(" ", StringComparison.Ordinal)).Trim();
            }
            else
            {
                command = param;
            }
            switch (command)
            {
                case "enable":
                    if (string.IsNullOrEmpty(parameters))
                    {
                        if (!Enable())
                        {
                            return false;
                        }
                        return true;
                    }
                    // A parameter containing non-ASCII characters or inner whitespace is refused,
                    // so only one single-token script name is accepted.
                    if (!ParametersAreInvalid(parameters))
                    {
                        if (!EnableScript(parameters))
                        {
                            return false;
                        }
                        return true;
                    }
                    return false;
                case "disable":
                    if (string.IsNullOrEmpty(parameters))
                    {
                        // Disable returns the resulting master state, false once disabled, so its
                        // result is inverted to report success.
                        if (!Disable())
                        {
                            return true;
                        }
                        return false;
                    }
                    if (!ParametersAreInvalid(parameters))
                    {
                        if (!DisableScript(parameters))
                        {
                            return false;
                        }
                        return true;
                    }
                    return false;
                case "restart":
                    // Any parameter is ignored; only the whole scripting system is restarted.
                    return RestartLuaScripting();
                case "new":
                    if (ParametersAreInvalid(parameters))
                    {
                        return false;
                    }
                    return CreateNewScript(parameters);
                case "delete":
                    if (ParametersAreInvalid(parameters))
                    {
                        return false;
                    }
                    return DeleteScript(parameters);
                case "refresh":
                    if (string.IsNullOrEmpty(parameters))
                    {
                        RefreshScriptsList();
                        return true;
                    }
                    return false;
                case "reseterrors":
                    // An empty parameter resets every script; otherwise it must be an exact
                    // dictionary key.
                    return ResetErrors(parameters);
            }
            return false;
        }


        /// <summary>
        /// Concatenates each script's own statistics text, separated by blank lines, under the
        /// dictionary lock so the set cannot change during the loop.
        /// </summary>
        public StringBuilder GetStatistics()
        {
            var strB = new StringBuilder();
            lock (Scripts)
            {
                foreach (var script in Scripts)
                {
                    strB.Append(script.Value.GetStatistics() + "\r\n\r\n\r\n");
                }
            }
            return strB;
        }


        /// <summary>
        /// The alarm needs the master switch on, a nonzero threshold, and a total strictly above
        /// it: with threshold 5, 6 errors alarm and 5 do not; threshold 0 never alarms.
        /// </summary>
        public bool IsInAlarm()
        {
            return EntEnabled.Value && (_errorsNumber > ErrorsNumberBeforeAlarm) && (ErrorsNumberBeforeAlarm != 0);
        }


        /// <summary>
        /// Sums error counts of enabled scripts only, so disabling a script removes its errors from
        /// the alarm total.
        /// </summary>
        public void RefreshErrorNumber()
        {
            var errorsNumber = 0;
            foreach (var luaScript in Scripts.Values)
            {
                if (luaScript.IsEnabled())
                {
                    errorsNumber += luaScript.NumberOfErrors;
                }
            }
            _errorsNumber = errorsNumber;
        }



        private bool ScriptExists(string scriptName)
        {
            return Scripts.ContainsKey(CleanLuaFilePath(scriptName));
        }


        /// <summary>
        /// Insertion sort of the enabled, due scripts: scripts whose last run did not fail come
        /// first, then failed ones, each group ordered by ascending LastTimeExecutionStarted; e.g.
        /// A(ok,100), B(failed,50), C(ok,80) end as C, A, B.
        /// </summary>
        private string[] GetSortedListToExecute()
        {
            var sortedList = new List<string>();

            foreach (var luaScript in Scripts)
            {
                if (luaScript.Value.IsEnabled() && luaScript.Value.HasToRun())
                {
                    if (sortedList.Count == 0)
                    {
                        sortedList.Add(luaScript.Key);
                    }
                    else if (luaScript.Value.LastTimeFail())
                    {
                        // A failed script is placed from the end backwards, after the last
                        // non-failed script or after the last failed one that started earlier;
                        // reaching index 0 puts it first.
                        for (int j = sortedList.Count - 1; j >= 0; j--)
                        {
                            if (!Scripts[sortedList[j]].LastTimeFail())
                            {
                                sortedList.Insert(j + 1, luaScript.Key);
                                break;
                            }
                            if (luaScript.Value.LastTimeExecutionStarted > Scripts[sortedList[j]].LastTimeExecutionStarted)
                            {
                                sortedList.Insert(j + 1, luaScript.Key);
                                break;
                            }
                            if (j == 0)
                            {
                                sortedList.Insert(0, luaScript.Key);
                            }
                        }
                    }
                    else
                    {
                        // A non-failed script is inserted before the first failed entry or before
                        // the first entry that started later, otherwise appended at the end.
                        for (int j = 0; j < sortedList.Count; j++)
                        {
                            if (Scripts[sortedList[j]].LastTimeFail())
                            {
                                sortedList.Insert(j, luaScript.Key);
                                break;
                            }
                            if (luaScript.Value.LastTimeExecutionStarted < Scripts[sortedList[j]].LastTimeExecutionStarted)
                            {
                                sortedList.Insert(j, luaScript.Key);
                                break;
                            }
                            if (j == sortedList.Count - 1)
                            {
                                sortedList.Add(luaScript.Key);
                                break;
                            }
                        }
                    }
                }
            }

            return sortedList.ToArray();
        }



        public void RunBackgroundScripts()
        {
            if (!EntEnabled.Value)
            {
                return;
            }
            // The whole pass runs under the lock, so rescans, deletions and disables wait until
            // every due script has run.
            lock (Scripts)
            {
                var sortedlist = GetSortedListToExecute();
                for (int i = 0; i < sortedlist.Length; i++)
                {
                    var luaScript = Scripts[sortedlist[i]];
                    try
                    {
                        // Only a thread abort is caught and logged here; other exceptions leave
                        // the loop and end this pass.
                        luaScript.Run();
                    }
                    catch (ThreadAbortException e)
                    {
                        CompasGlobals.LogMgr.LogStringsExceptions.Exception(e);
                    }
                }
            }
        }


        /// <summary>
        /// Replaces a script's content in place: the existing entry is deleted (stopped, removed,
        /// file erased) and the file rewritten under its previous path, so an _active file stays
        /// enabled once the rescan re-adds it.
        /// </summary>
        public bool UpdateScript(string fileName, string content)
        {
            if (!ScriptExists(fileName))
            {
                return false;
            }
            var cleanName = CleanLuaFilePath(fileName);
            var originalName = Scripts[cleanName].GetFileNameWithPath();
            // Deletion must succeed first; if the file is already missing on disk, nothing is
            // written and false is returned.
            if (!DeleteScript(cleanName))
            {
                return false;
            }
            var bytes = Encoding.UTF8.GetBytes(content);
            using (var file = _fileSystem.File.Create(originalName))
            {
                file.Write(bytes, 0, bytes.Length);
            }
            RefreshScriptsList();
            return true;
        }


        /// <summary>
        /// Creates a script file from an embedded template and rescans; false when the name already
        /// exists as a script or as a file.
        /// </summary>
        public bool CreateNewScript(string value)
        {
            var scriptName = value;
            // Appends ".lua" unless the name already ends with it, so "pump" and "pump.lua" both
            // target pump.lua.
            if (value.Substring(Math.Max(0, value.Length - 4)) != ".lua")
            {
                scriptName = value + ".lua";
            }
            if (ScriptExists(scriptName))
            {
                return false;
            }
            // GetFileName strips any directory part of the given name, so the file is always
            // created inside the scripting directory.
            var path = _scriptingDirectory + FileMgr.FolderSeparator + _fileSystem.Path.GetFileName(scriptName);
            if (!_fileSystem.File.Exists(path))
            {
                // The tutorial template is chosen only for the exact input "tutorial"; any other
                // name gets the empty template.
                var bytes = EmbeddedRessourcesCached.GetRessource("Compas", value == "tutorial" ? "Lua/Tutorial.lua" : "Lua/Empty.lua", false);
                try
                {
                    using (var binWriter = new BinaryWriter(_fileSystem.File.OpenWrite(path)))
                    {
                        binWriter.Write(bytes);
                        binWriter.Flush();
                        binWriter.Close();
                    }
                }
                catch { }
                // Write errors are caught without report, and the rescan and true result follow in
                // either case.
                RefreshScriptsList();
                return true;
            }
            return false;
        }


        /// <summary>
        /// Accepts either file name form through the clean name, and returns false without touching
        /// the dictionary when the file is already gone from disk.
        /// </summary>
        public bool DeleteScript(string value)
        {
            if (!ScriptExists(value))
            {
                return false;
            }
            var cleanName = CleanLuaFilePath(value);
            var fileName = Scripts[cleanName].GetFileNameWithPath();
            if (_fileSystem.File.Exists(fileName))
            {
                // Disable, removal, deletion and list update happen under one lock so a running
                // pass never sees a half-removed script.
                lock (Scripts)
                {
                    Scripts[cleanName].Disable();
                    Scripts.Remove(cleanName);
                    _fileSystem.File.Delete(fileName);
                    UpdateStringList();
                }
                return true;
            }
            return false;
        }


        /// <summary>
        /// Returns the result of Enable or Disable, which is the resulting master state, not a
        /// success flag.
        /// </summary>
        public bool SetEnable(bool newStatus)
        {
            if (!newStatus)
            {
                return Disable();
            }
            return Enable();
        }


        /// <summary>
        /// Already disabled returns false at once, which also makes a repeated call with the same
        /// value a no-op; otherwise every enabled script is stopped while its own enabled flag
        /// stays, so Enable later resumes the same set.
        /// </summary>
        private bool Disable()
        {
            if (!EntEnabled.Value)
            {
                return EntEnabled.Value;
            }
            lock (Scripts)
            {
                foreach (var script in Scripts)
                {
                    if (script.Value.IsEnabled())
                    {
                        script.Value.StopScript();
                    }
                }
                EntEnabled.Value = false;
            }
            return EntEnabled.Value;
        }


        /// <summary>
        /// Disables one script by renaming name_active.lua back to name.lua; the key must be the
        /// clean name, and an already disabled script counts as success.
        /// </summary>
        public bool DisableScript(string value)
        {
            if (!Scripts.ContainsKey(value))
            {
                return false;
            }
            if (!Scripts[value].IsEnabled())
            {
                return true;
            }

            var script = string.Empty;
            var activeScript = string.Empty;
            // For a name such as "pump", script becomes "pump.lua" and activeScript
            // "pump_active.lua".
            if (value.Substring(Math.Max(0, value.Length - 4)) != ".lua")
            {
                script = value + ".lua";
                activeScript = value + "_active.lua";
            }

            script = _fileSystem.Path.GetFileName(script);
            activeScript = _fileSystem.Path.GetFileName(activeScript);

            var scriptPath = _scriptingDirectory + FileMgr.FolderSeparator + script;
            var activeScriptPath = _scriptingDirectory + FileMgr.FolderSeparator + activeScript;
            // The rename needs the active file present and the plain file absent, so a conflicting
            // pump.lua blocks disabling.
            if (!_fileSystem.File.Exists(activeScriptPath) || _fileSystem.File.Exists(scriptPath))
            {
                return false;
            }
            lock (Scripts)
            {
                Scripts[value].Disable();
            }
            // The rename happens after the object is disabled under the lock, and the error count
            // is cleared so the total in RefreshErrorNumber reflects it.
            _fileSystem.File.Move(activeScriptPath, scriptPath);
            Scripts[value].NumberOfErrors = 0;
            UpdateStringList();
            return true;
        }


        /// <summary>
        /// Only sets the master flag; scripts start again on the next thread pass through
        /// RunBackgroundScripts.
        /// </summary>
        private bool Enable()
        {
            if (EntEnabled.Value)
            {
                return EntEnabled.Value;
            }
            EntEnabled.Value = true;
            return EntEnabled.Value;
        }


        /// <summary>
        /// Enables one script by renaming name.lua to name_active.lua, the mirror of DisableScript;
        /// an already enabled script counts as success.
        /// </summary>
        public bool EnableScript(string value)
        {
            if (!Scripts.ContainsKey(value))
            {
                return false;
            }
            if (Scripts[value].IsEnabled())
            {
                return true;
            }
            var script = string.Empty;
            var activeScript = string.Empty;
            if (value.Substring(Math.Max(0, value.Length - 4)) != ".lua")
            {
                script = value + ".lua";
                activeScript = value + "_active.lua";
            }

            script = _fileSystem.Path.GetFileName(script);
            activeScript = _fileSystem.Path.GetFileName(activeScript);

            var scriptPath = _scriptingDirectory + FileMgr.FolderSeparator + script;
            var activeScriptPath = _scriptingDirectory + FileMgr.FolderSeparator + activeScript;
            // Refuses when name_active.lua already exists or name.lua is missing, so the file name
            // and enabled state stay consistent.
            if (_fileSystem.File.Exists(activeScriptPath) || !_fileSystem.File.Exists(scriptPath))
            {
                return false;
            }
            _fileSystem.File.Move(scriptPath, activeScriptPath);
            Scripts[value].Enable();
            UpdateStringList();
            return true;
        }


        /// <summary>
        /// Empty input counts as valid; otherwise any character outside 0x00–0x7F or any whitespace
        /// makes it invalid, e.g. "my script" is rejected.
        /// </summary>
        private bool ParametersAreInvalid(string value)
        {
            return !string.IsNullOrEmpty(value) && new Regex(@"[^\u0000-\u007F]|\s").Match(value).Success;
        }


        /// <summary>
        /// Rebuilds the file-to-state map from the directory, then merges it into Scripts and
        /// regenerates the name lists.
        /// </summary>
        public void RefreshScriptsList()
        {
            var scriptFiles = _fileSystem.Directory.GetFiles(_scriptingDirectory, "*.lua");
            var realScriptsList = new Dictionary<string, bool>();
            foreach (var scriptFile in scriptFiles)
            {
                if (_fileSystem.File.Exists(scriptFile))
                {
                    var cleanName = CleanLuaFilePath(scriptFile);
                    // A script is enabled exactly when its file name ends with "_active.lua".
                    var enabled = scriptFile.EndsWith("_active.lua", StringComparison.InvariantCulture);
                    // pump.lua and pump_active.lua both clean to "pump", so if both are present
                    // this Add throws an ArgumentException on the duplicate key.
                    realScriptsList.Add(cleanName, enabled);
                }
            }
            UpdateScriptList(realScriptsList);
            UpdateStringList();
        }


        /// <summary>
        /// Rebuilds the enabled and available name lists as comma-separated strings, e.g. keys
        /// pump(enabled), fan, heat give EnabledScripts "pump" and AvailableScripts "fan,heat".
        /// </summary>
        private void UpdateStringList()
        {
            var sbActive = new StringBuilder();
            var sbUnactive = new StringBuilder();
            foreach (var script in Scripts)
            {
                (script.Value.IsEnabled() ? sbActive : sbUnactive).Append(script.Key + ",");
            }
            // The last character is the trailing comma and is cut off; an empty builder yields an
            // empty string.
            EnabledScripts = sbActive.Length > 1 ? sbActive.ToString(0, sbActive.Length - 1) : string.Empty;
            AvailableScripts = sbUnactive.Length > 1 ? sbUnactive.ToString(0, sbUnactive.Length - 1) : string.Empty;
        }


        /// <summary>
        /// Merges the scanned file map into Scripts: new names get script objects, existing ones
        /// keep theirs, and names whose files vanished are stopped and removed.
        /// </summary>
        private void UpdateScriptList(Dictionary<string, bool> realScriptsList)
        {
            var scriptsToRemove = new List<string>();
            // Names to remove are collected before the lock and re-checked inside it, as the
            // dictionary may change in between.
            foreach (var scriptName in Scripts.Keys)
            {
                if (!realScriptsList.ContainsKey(scriptName))
                {
                    scriptsToRemove.Add(scriptName);
                }
            }
            lock (Scripts)
            {
                foreach (var script in realScriptsList)
                {
                    if (!Scripts.ContainsKey(script.Key))
                    {
                        Scripts.Add(script.Key, new CompasLuaScript(_scriptingDirectory, script.Key, script.Value, CompasGlobals, _fileSystem));
                    }
                    else
                    {
                        // Existing entries keep their CompasLuaScript object; only the enabled flag is
                        // updated from the file name.
                        Scripts[script.Key].SetEnabledStatus(script.Value);
                    }
                }
                foreach (var scriptName in scriptsToRemove)
                {
                    if (Scripts.ContainsKey(scriptName))
                    {
                        Scripts[scriptName].StopScript();
                        Scripts.Remove(scriptName);
                    }
                }
            }
            // The error total is recomputed after the merge because added or removed scripts
            // change it.
            RefreshErrorNumber();
        }


        /// <summary>
        /// Removes every "_active" in the path, then directory and extension, so
        /// "/user/scripts/pump_active.lua" becomes "pump".
        /// </summary>
        private string CleanLuaFilePath(string path)
        {
            path = path.Replace("_active", string.Empty);
            return _fileSystem.Path.GetFileNameWithoutExtension(path);
        }


        private bool ResetErrors(string parameters)
        {
            if (string.IsNullOrEmpty(parameters))
            {
                lock (Scripts)
                {
                    foreach (var luaScript in Scripts.Values)
                    {
                        luaScript.NumberOfErrors = 0;
                    }
                }
                RefreshErrorNumber();
                return true;
            }
            if (Scripts.ContainsKey(parameters))
            {
                lock (Scripts)
                {
                    Scripts[parameters].NumberOfErrors = 0;
                    RefreshErrorNumber();
                }
                return true;
            }
            return false;
        }


        /// <summary>
        /// Only works while enabled; Disable stops the running scripts and Enable turns the switch
        /// back on so the next thread pass runs them again.
        /// </summary>
        private bool RestartLuaScripting()
        {
            if (!EntEnabled.Value)
            {
                return false;
            }
            Disable();
            return Enable();
        }


        /// <summary>
        /// Called by the feature thread on each cycle.
        /// </summary>
        public override void ThreadFunction()
        {
            RunBackgroundScripts();
        }


        public void RegisterPrecheck(DelPreCheck<string> preCheck)
        {
            _preChecks.Add(preCheck);
        }


        public void RegisterContent()
        {
            AddVirtualFileSimple("debug_lua.txt", strB =>
            {
                strB.Append(CompasGlobals.LuaScripting.GetStatistics());
            });

            const string name = "scripts_output.txt";
            // The output file is rebuilt from the current script objects on each request.
            ContentMgr.StringBuilderFromInfoDelegate del = (ref StringBuilder strB, RequestInfo info) => CompasLuaScript.AppendOutput(strB, Scripts.Values);
            AddVirtualFileWithInfo(name, del);

            // JSON summary route, restricted to admin authentication level.
            AddRoute(HttpRoute.Get("/ws/lua", "summary", AuthLevel.Admin), ProcessJsonSummary);
        }


        /// <summary>
        /// Builds the JSON list of scripts with state and error count; timing fields are added only
        /// when the script and the master switch are both enabled.
        /// </summary>
        private void ProcessJsonSummary(HttpReq httpReq)
        {
            var jsonSummary = new JsonSimple();
            jsonSummary.Add("enabled", EntEnabled.Value);

            var list = new List<JsonSimple>();
            foreach (var pair in Scripts)
            {
                var obj = new JsonSimple();
                obj.Add("name", pair.Key);
                obj.Add("filename", pair.Value.GetFileName());
                if (pair.Value != null)
                {
                    obj.Add("state", pair.Value.ScriptStateToString());
                    obj.Add("count_error", pair.Value.NumberOfErrors);
                    if (pair.Value.IsEnabled() && EntEnabled.Value)
                    {
                        // Values divided by 1000 for the "_s" keys, e.g. 60000 becomes 60.
                        obj.Add("refresh_period_s", pair.Value.TimeRefresh / 1000);
                        obj.Add("executed_s_ago", pair.Value.LastTimeExecutedSince(TimeMgr.CachedTickCount) / 1000);
                        obj.Add("last_runtime_ms", pair.Value.LastExecutionTime);
                    }
                }
                else
                {
                    obj.Add("state", "Stopped");
                }
                list.Add(obj);
            }

            jsonSummary.Add("scripts", list);
            httpReq.TheResponse.ContentStrb = jsonSummary.GetStringBuilder(true);
        }


        public void BindCf250To255(Equipment bindedEqu)
        {
            new ElementConfig(bindedEqu, 250, CStrGeneric.Enabled, CStrSite.Scripting, StrLua, Unit.NoneBool, EntEnabled, "This parameter enable all CompasLua Scripting capabilities. You can control scripts in Files -> Files manager > scripting tab.", LicInfo.Scripting);
            // The threshold parameter accepts 0 to int.MaxValue, where 0 turns the alarm off as in
            // IsInAlarm.
            new ElementConfig(bindedEqu, 251, CStrSite.ScriptingNumberOfErrors, CStrSite.Scripting, StrLua, Unit.None, GetErrorsNumberBeforeAlarm, SetErrorsNumberBeforeAlarm, "Number of errors before triggering the scripting error alarm. When number of error is higher than this parameter, the alarm is triggered. If 0 is set, the alarm is deactivated", "0-" + int.MaxValue, LicInfo.Scripting);
        }


        private string GetErrorsNumberBeforeAlarm()
        {
            return ErrorsNumberBeforeAlarm.ToString(StringMgr.TheNumberFormat);
        }


        /// <summary>
        /// Parses the text within 0..int.MaxValue; out-of-range or unparsable input leaves the
        /// threshold unchanged and reports BadArgument.
        /// </summary>
        private SomeEnum.SetValueCode SetErrorsNumberBeforeAlarm(string value)
        {
            var valueInt = 0;
            if (SomeFunctions.TryParseAndWriteInt(value, ref valueInt, false, 0, int.MaxValue))
            {
                ErrorsNumberBeforeAlarm = valueInt;
                return SomeEnum.SetValueCode.Ok;
            }
            return SomeEnum.SetValueCode.BadArgument;
        }


        /// <summary>
        /// Data elements 251–253 are created only with the scripting license option and read the
        /// cached lists and the error total.
        /// </summary>
        public void BindaDa251To253(Equipment bindedEqu)
        {
            if (CompasGlobals.MyLicense.HasOption(LicInfo.Scripting))
            {
                new ElementData(bindedEqu, 251, CStrSite.ScriptsAvailable, CStrSite.Scripting, StrLua, Unit.None, () => AvailableScripts, () => AvailableScripts, RecordMode.DisabledByDefault, "List of all available and not activated script. In order to activate it, you have to use the scripting control with this command 'enable scriptname'.");
                new ElementData(bindedEqu, 252, CStrSite.EnabledScripts, CStrSite.Scripting, StrLua, Unit.None, () => EnabledScripts, () => EnabledScripts, RecordMode.DisabledByDefault, "This is the list of all activated scripts. If lua is on running state, theses files are processed by CompasLua. You can desactivate the script by using the scripting control with this command 'disable scriptname'. ");
                new ElementData(bindedEqu, 253, CStrSite.ErrorCounter, CStrSite.Scripting, StrLua, Unit.None, () => ErrorsNumber.ToString(StringMgr.TheNumberFormat), () => CompasGlobals.LuaScripting.ErrorsNumber, RecordMode.DisabledByDefault, "Number of errors of all Lua Scripts. If this number is high, this is probably that you have an error in one of your Lua script.");
            }
        }


        public void BindEa250(Equipment bindedEqu)
        {
            if (CompasGlobals.MyLicense.HasOption(LicInfo.Scripting))
            {
                // The threshold is concatenated into the description when the element is created,
                // so later threshold changes do not alter this text.
                new ElementAlarm(bindedEqu, 250, CStrGeneric.Failure, CStrSite.Scripting, StrLua, SomeEnum.SeverityType.Major, 0, IsInAlarm, "This alarm is active if there is a script that is not well initialized or when there is more than " + CompasGlobals.LuaScripting.ErrorsNumberBeforeAlarm + " errors on all scripts (see parameter 251).").Fixing = "Change the faulty script and reset alarms errors.";
            }
        }


        public void BindCt250(Equipment bindedEqu)
        {
            // Every control write goes through ControlScripts; a true result reports
            // CommandExecuted, anything else BadArgument.
            var ctrlElement = bindedEqu.ElementControl(250, CStrSite.Command, CStrSite.Scripting, StrLua, value => ControlScripts(value) ? SomeEnum.SetValueCode.CommandExecuted : SomeEnum.SetValueCode.BadArgument, "This control element is used to control the lua scripting system. Available command are: enable[Enable Lua Capabilities], disable[Disable Lua Capabilities], restart[Restart All Lua Capabilities], refresh[Read the folder script (if you added a file when system is running)], enable filename[enable filename.lua located in folder user/scripts], disable filename[disable filename.lua located in folder user/scripts], restart filename : Restart fileName[file must be enabled], reseterrors[Reset all errors counters], reseterrors filename[Reset errors from filename", CStrApi.Empty);
            ctrlElement.RequLic = LicInfo.Scripting;
        }
    }
}
