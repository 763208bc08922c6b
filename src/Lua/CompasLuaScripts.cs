/*
 * Keeps a registry of Lua script files from one scripting directory and runs them in the
 * background. A script's enabled state is stored in its file name: a "_active.lua" suffix means
 * enabled. Listing, enabling, disabling, creating, updating and deleting scripts all change files
 * on disk, then resync the Scripts dictionary and the comma-separated name lists. The global
 * Enabled flag gates both RunBackgroundScripts and CheckLoops. Several mutations lock on the
 * Scripts dictionary so they do not overlap a background run. ControlScripts is a text command
 * front end that dispatches to these operations.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using ZalmeMex.Features.Files;
using ZalmeMex.Monitoring;
using ZalmeMex.Registration;
using ZalmeMex.WebSrv.Content;
using System.Runtime.CompilerServices;
using System.IO.Abstractions;

namespace ZalmeMex.Lua
{
    /// <summary>
    /// Scripts is keyed by the cleaned script name, with no directory, no "_active" and no
    /// extension. The error counter is a cached sum that RefreshErrorNumber rebuilds.
    /// </summary>
    public class CompasLuaScripts
    {
        private readonly CompasGlobals _compasGlobals;
        /// <summary>
        /// Not readonly because SetScriptsFlashPath points the registry at another directory.
        /// </summary>
        private string _scriptingDirectory;

        /// <summary>
        /// Public and replaceable. It is also the object that the locking methods lock on, so
        /// replacing it changes the lock target.
        /// </summary>
        public Dictionary<string,CompasLuaScript> Scripts;
        /// <summary>
        /// Cached total of NumberOfErrors over enabled scripts, compared against
        /// ErrorsNumberBeforeAlarm in IsInAlarm.
        /// </summary>
        private  int _errorsNumber;
        private readonly IFileSystem fileSystem;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CompasLuaScripts(CompasGlobals compasGlobals, string scriptingDirectory, IFileSystem fileSystem)
        {
            this.fileSystem = fileSystem;
            _compasGlobals = compasGlobals;
            _scriptingDirectory = scriptingDirectory;
            // With the default of 5, the alarm raises at the sixth counted error, because
            // IsInAlarm uses a strict greater-than.
            ErrorsNumberBeforeAlarm = 5;
            _errorsNumber = 0;
            Scripts = new Dictionary<string, CompasLuaScript>();
            AvailableScripts = string.Empty;
            // Empty until the first RefreshScriptsList or UpdateStringList call fills the name
            // lists.
            EnabledScripts = string.Empty;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetScriptsFlashPath(string flashPath)
        {
            // The global state is saved first so the new directory can be scanned while nothing
            // runs, then put back the way it was.
            var currentlyEnabled = Enabled;
            if (currentlyEnabled)
            {
                Disable();
            }
            // The old entries are dropped without being stopped one by one; the Disable call above
            // has already stopped the enabled ones.
            Scripts = null;
            Scripts = new Dictionary<string, CompasLuaScript>();
            _scriptingDirectory = flashPath;
            // Rebuilds the dictionary and the name lists from the "*.lua" files in the new
            // directory.
            RefreshScriptsList();
            if (currentlyEnabled)
            {
                Enable();
            }
        }

        public string AvailableScripts { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]private set; }
        public bool Enabled { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]private set; }
        public string EnabledScripts { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]private set; }
        /// <summary>
        /// The setter lets callers overwrite the cached total; the next RefreshErrorNumber replaces
        /// it again.
        /// </summary>
        public int ErrorsNumber
        {
            [MethodImpl(MethodImplOptions.NoInlining)]get { return _errorsNumber; }
            [MethodImpl(MethodImplOptions.NoInlining)]set { _errorsNumber = value; }
        }
        /// <summary>
        /// Setting this to 0 turns the alarm off completely, as IsInAlarm checks.
        /// </summary>
        public int ErrorsNumberBeforeAlarm { [MethodImpl(MethodImplOptions.NoInlining)]get; [MethodImpl(MethodImplOptions.NoInlining)]set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CheckLoops()
        {
            // Timeout supervision runs only when the license has the Ultimate option and scripting
            // is globally enabled.
            if (!_compasGlobals.MyLicense.HasOption(LicInfo.Ultimate) || !Enabled)
            {
                return;
            }
            // One cached tick value is used for every script, so all timeout checks in this pass
            // compare against the same moment.
            var currentTicks = CompasStaticVars.CachedTickCount;
            try
            {
                CompasLuaScript script = null;
                // Only the first timed-out script found in dictionary order is handled per call;
                // any others are caught by later calls.
                foreach (var elem in Scripts)
                {
                    if (elem.Value.IsTimeout(currentTicks))
                    {
                        script = elem.Value;
                        break;
                    }
                }


                if (script != null)
                {
                    _compasGlobals.Debug.DebugLuaScripts.AddString("Restarting " + script.CleanName + " cause: Timeout");
                    // The script is ended with an error before the scripting thread is restarted.
                    // Any exception here is logged, not rethrown.
                    script.ExitWithError();
                    _compasGlobals.Threads.ThreadLuaScripting.ForceRestart();
                }
            }
            catch (Exception ex)
            {
                _compasGlobals.Debug.DebugLuaScripts.AddException(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ControlScripts(string value)
        {
            // The input is "command [parameter]", split at the first space. For example, "enable
            // pump" gives the command "enable" and the parameter "pump".
            var trimedParameters = value.Trim();
            if (string.IsNullOrEmpty(trimedParameters))
            {
                return false;
            }
            string command;
            var parameter = string.Empty;
            if (Regex.IsMatch(trimedParameters, @"\s"))
            {
                // The command is lowercased only in this branch; a lone word without whitespace is
                // compared exactly as typed.
                command = trimedParameters.Substring(0, trimedParameters.IndexOf(@" ", StringComparison.Ordinal)).ToLower();
                parameter = trimedParameters.Substring(trimedParameters.IndexOf(@" ", StringComparison.Ordinal)).Trim();
            }
            else
            {
                command = trimedParameters;
            }

            switch (command)
            {
                case "enable":
                    if (string.IsNullOrEmpty(parameter))
                    {
                        // With no parameter, "enable" and "disable" switch the global flag. With a
                        // parameter, they rename one script's file.
                        return Enable();
                    }
                    if (ParametersAreInvalid(parameter))
                    {
                        return false;
                    }
                    return EnableScript(parameter);
                case "disable":
                    if (string.IsNullOrEmpty(parameter))
                    {
                        // Disable returns the new Enabled value, which is false, so the negation
                        // reports success as true.
                        return !Disable();
                    }
                    if (!ParametersAreInvalid(parameter))
                    {
                        return DisableScript(parameter);
                    }
                    return false;
                case "restart":
                    return RestartLuaScripting();
                case "new":
                    if (ParametersAreInvalid(parameter))
                    {
                        return false;
                    }
                    return CreateNewScript(parameter);
                case "delete":
                    if (ParametersAreInvalid(parameter))
                    {
                        return false;
                    }
                    return DeleteScript(parameter);
                case "refresh":
                    if (string.IsNullOrEmpty(parameter))
                    {
                        RefreshScriptsList();
                        return true;
                    }
                    return false;
                case "reseterrors":
                    // An empty parameter resets every script's error count; otherwise only the
                    // named script's count is reset.
                    return ResetErrors(parameter);
                default:
                    return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public StringBuilder GetStatistics()
        {
            var allStats = new StringBuilder();
            // ReSharper disable once InconsistentlySynchronizedField
            lock (Scripts)
            {
                foreach (var script in Scripts)
                {
                    // Blocks for each script are separated by three CRLF pairs.
                    allStats.Append(script.Value.GetStatistics() + "\r\n\r\n\r\n");
                }
            }            
            return allStats;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsInAlarm()
        {
            // All three conditions are required. For example, with the threshold 5 and 6 errors
            // while enabled, this returns true; a threshold of 0 never alarms.
            return Enabled && _errorsNumber > ErrorsNumberBeforeAlarm && ErrorsNumberBeforeAlarm != 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RefreshErrorNumber()
        {
            var errors = 0;
            foreach (var script in Scripts.Values)
            {
                // Errors of disabled scripts are left out, so disabling a script lowers the total
                // on the next refresh.
                if (script.IsEnabled())
                {
                    errors += script.NumberOfErrors;    
                }      
            }
            _errorsNumber = errors;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ScriptExists(string scriptName)
        {
            // The name is cleaned first, so "pump", "pump.lua" and "pump_active.lua" all find the
            // key "pump".
            return Scripts.ContainsKey(CleanLuaFilePath(scriptName));
        }

        /// <summary>
        /// Builds the run order by insertion. Scripts whose last run did not fail come first,
        /// oldest start time first. Scripts that failed last time come after them, also ordered by
        /// start time.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string[] GetSortedListToExecute()
        {
            var orderedList = new List<string>();
            foreach (var script in Scripts)
            {
                // Only scripts that are enabled and report that they have to run now are placed in
                // the order.
                if (!script.Value.IsEnabled() || !script.Value.HasToRun())
                {
                    continue;
                }

                if (orderedList.Count == 0)
                {
                    orderedList.Add(script.Key);
                    continue;
                }

                // Failed scripts are placed by scanning from the end. Each one goes after the last
                // non-failed script, or after the first failed script that started earlier than
                // it.
                if (script.Value.LastTimeFail())
                {
                    for (var index = orderedList.Count - 1; index >= 0; index--)
                    {
                        if (!Scripts[orderedList[index]].LastTimeFail())
                        {
                            orderedList.Insert(index + 1, script.Key);
                            break;
                        }
                        if (script.Value.LastTimeExecutionStarted > Scripts[orderedList[index]].LastTimeExecutionStarted)
                        {
                            orderedList.Insert(index + 1, script.Key);
                            break;
                        }
                        // On reaching the front without any match, the script is inserted at
                        // position 0. The loop then ends because the index drops below zero.
                        if (index == 0)
                        {
                            orderedList.Insert(0, script.Key);
                        }
                    }
                }
                else
                {
                    // Non-failed scripts are placed by scanning from the front. Each one goes
                    // before the first failed script, or before the first script that started
                    // later than it. For example, A (ok, 100), B (ok, 50) and C (failed, 30) give
                    // B, A, C.
                    for (var index = 0; index < orderedList.Count; index++)
                    {
                        if (Scripts[orderedList[index]].LastTimeFail())
                        {
                            orderedList.Insert(index, script.Key);
                            break;
                        }
                        if (script.Value.LastTimeExecutionStarted < Scripts[orderedList[index]].LastTimeExecutionStarted)
                        {
                            orderedList.Insert(index, script.Key);
                            break;
                        }
                        // Reaching the last element without a match means this script started
                        // latest, so it is appended.
                        if (index == orderedList.Count - 1)
                        {
                            orderedList.Add(script.Key);
                            break;
                        }
                    }
                }
            }
            return orderedList.ToArray();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RunBackgroundScripts()
        {
            if (!Enabled)
            {
                return;
            }
            // The whole ordered pass runs under the dictionary lock, so deletes, list updates and
            // statistics wait until every selected script has run.
            lock (Scripts)
            {
                var orderedList = GetSortedListToExecute();
                for (var index = 0; index < orderedList.Length; index++)
                {
                    // The names come from the same dictionary while it is locked, so the lookup
                    // finds every key.
                    var script = Scripts[orderedList[index]];
                    try
                    {
                        // ReSharper disable InconsistentlySynchronizedField
                        script.Run();
                        // ReSharper restore InconsistentlySynchronizedField
                    }
                    catch (ThreadAbortException ex)
                    {
                        // Only ThreadAbortException is caught, for logging; the runtime rethrows
                        // it at the end of the catch. Any other exception leaves the loop and
                        // skips the remaining scripts.
                        _compasGlobals.Debug.DebugStringsExceptions.AddException(ex);
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool UpdateScript(string fileName, string content)
        {
            if (!ScriptExists(fileName))
            {
                return false;
            }
            // The stored path is read before DeleteScript removes the entry, so the new content
            // goes back to the same file, including any "_active" suffix.
            var script = CleanLuaFilePath(fileName);
            var filePsth = Scripts[script].GetFileNameWithPath();
            // DeleteScript also fails when the file is already gone from disk; in that case
            // nothing is written.
            if (!DeleteScript(script))
            {
                return false;
            }

            var info = Encoding.UTF8.GetBytes(content);
            // File.Create truncates or creates the file, and the content is written as UTF-8
            // bytes.
            using (var fs = fileSystem.File.Create(filePsth))
            {
                fs.Write(info, 0, info.Length);
            }
            // The rescan adds the script again, taking its enabled state from the file name that
            // was kept.
            RefreshScriptsList();
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CreateNewScript(string value)
        {
            var script = value;
            // ".lua" is appended unless the name already ends with it, so both "pump" and
            // "pump.lua" give "pump.lua".
            if (value.Substring(Math.Max(0, value.Length - 4)) != ".lua")
            {
                script = value + ".lua";
            }
            if (ScriptExists(script))
            {
                return false;
            }
            // Only the file-name part of the input is kept, which drops any directory parts. The
            // new file has no "_active" suffix, so a new script starts disabled.
            var scriptFile = _scriptingDirectory + @"\"+ fileSystem.Path.GetFileName(script);
            if (fileSystem.File.Exists(scriptFile))
            {
                return false;
            }
            // The template is chosen from the raw input: only exactly "tutorial" gets the tutorial
            // template, while "tutorial.lua" gets the empty one.
            var bytes = EmbeddedRessourcesCached.GetRessource("Compas", value == "tutorial" ? "Lua/Tutorial.lua" : "Lua/Empty.lua", false);
            try
            {
                using (var w = new BinaryWriter(fileSystem.File.OpenWrite(scriptFile)))
                {
                    w.Write(bytes);
                    w.Flush();
                    w.Close();
                }
            }
            catch
            {                
            }

            RefreshScriptsList();
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool DeleteScript(string value)
        {
            if (!ScriptExists(value))
            {
                return false;
            }
            // The name is cleaned so callers may pass a key or a file name; the file path comes
            // from the stored script.
            var script = CleanLuaFilePath(value);
            var filePath = Scripts[script].GetFileNameWithPath();
            if (!fileSystem.File.Exists(filePath))
            {
                return false;
            }

            // ReSharper disable once InconsistentlySynchronizedField
            lock (Scripts)
            {
                // The script is disabled, removed and its file deleted within one lock, so a
                // background run never sees a half-removed entry.
                Scripts[script].Disable();
                Scripts.Remove(script);
                fileSystem.File.Delete(filePath);
                UpdateStringList();                
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SetEnable(bool newStatus)
        {
            // Enable always returns true, and Disable returns the resulting flag, which is false.
            // So SetEnable(false) returns false even when it succeeded.
            return newStatus ? Enable() : Disable();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool Disable()
        {
            if (!Enabled)
            {
                // When scripting is already disabled, nothing is stopped and false is returned.
                return Enabled;
            }
            lock (Scripts)
            {
                foreach (var script in Scripts)
                {
                    if (script.Value.IsEnabled())
                    {
                        // Only running scripts are stopped; their files keep the "_active" suffix,
                        // so they stay enabled per script.
                        script.Value.StopScript();
                    }
                }
                Enabled = false;
            }
            return Enabled;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool DisableScript(string value)
        {
            // Unlike DeleteScript, the value must already be an exact dictionary key; it is not
            // cleaned first.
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
            // A plain key such as "pump" maps to "pump.lua" for the disabled file and
            // "pump_active.lua" for the enabled file.
            if (value.Substring(Math.Max(0, value.Length - 4)) != ".lua")
            {
                script = value + ".lua";
                activeScript = value + "_active.lua";
            }
            script = fileSystem.Path.GetFileName(script);
            activeScript = fileSystem.Path.GetFileName(activeScript);
            var scriptPath = _scriptingDirectory + @"\"+ script;
            var activeScriptPath = _scriptingDirectory + @"\" + activeScript;
            // The rename goes ahead only if the active file exists and the plain file does not, so
            // an existing file is never overwritten.
            if (!fileSystem.File.Exists(activeScriptPath) || fileSystem.File.Exists(scriptPath))
            {
                return false;
            }
            // ReSharper disable once InconsistentlySynchronizedField
            lock (Scripts)
            {
                // The script is stopped under the lock before its file is renamed, so a background
                // run cannot start it between the two steps.
                Scripts[value].Disable();
            }            
            fileSystem.File.Move(activeScriptPath, scriptPath);
            // Disabling a script clears its error count, so re-enabling it starts from zero.
            Scripts[value].NumberOfErrors = 0;
            UpdateStringList();
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool Enable()
        {
            if (Enabled)
            {
                return Enabled;            
            }
            // Only the flag is set; scripts start again on the next RunBackgroundScripts call.
            Enabled = true;
            return Enabled;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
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
            // Same name mapping as in DisableScript; here the rename goes the other way, from
            // "pump.lua" to "pump_active.lua".
            if (value.Substring(Math.Max(0, value.Length - 4)) != ".lua")
            {
                script = value + ".lua";
                activeScript = value + "_active.lua";
            }
            script = fileSystem.Path.GetFileName(script);
            activeScript = fileSystem.Path.GetFileName(activeScript);
            var scriptPath = _scriptingDirectory + @"\"+ script;
            var activeScriptPath = _scriptingDirectory + @"\" + activeScript;
            // Refuses when an active file already exists or the plain file is missing, so the
            // rename never overwrites a file.
            if (fileSystem.File.Exists(activeScriptPath) || !fileSystem.File.Exists(scriptPath))
            {
                return false;
            }
            fileSystem.File.Move(scriptPath, activeScriptPath);
            Scripts[value].Enable();
            UpdateStringList();
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ParametersAreInvalid(string value)
        {
            // An empty parameter counts as valid; callers that need a name check for empty
            // themselves.
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }
            // Matches any character outside 0-127 or any whitespace; one such character makes the
            // parameter invalid.
            var asciiCharactersOnly = new Regex(@"[^\u0000-\u007F]|[\s]");
            var match = asciiCharactersOnly.Match(value);
            return match.Success;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RefreshScriptsList()
        {
            var scriptsFileList = fileSystem.Directory.GetFiles(_scriptingDirectory, "*.lua");
            var actualList = new Dictionary<string, bool>();
            foreach (var scriptAndPath in scriptsFileList)
            {
                // The existence check skips files removed between the directory listing and this
                // loop.
                if (!fileSystem.File.Exists(scriptAndPath))
                {
                    continue;
                }
                var script = CleanLuaFilePath(scriptAndPath);
                var isEnabled = scriptAndPath.EndsWith(@"_active.lua", StringComparison.InvariantCulture);
                // If both "pump.lua" and "pump_active.lua" exist, both clean to "pump", and Add
                // throws on the duplicate key.
                actualList.Add(script, isEnabled);
            }
            // The dictionary must be synced before the name lists are rebuilt, because
            // UpdateStringList reads the scripts' enabled state.
            UpdateScriptList(actualList);
            UpdateStringList();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateStringList()
        {
            var enabledList = new StringBuilder();
            var disableList = new StringBuilder();

            foreach (var script in Scripts)
            {
                (script.Value.IsEnabled() ? enabledList : disableList).Append(script.Key + @",");
            }

            // The trailing comma is cut off. For example, "a,b," becomes "a,b", and an empty
            // builder gives an empty string.
            EnabledScripts = enabledList.Length > 1 ? enabledList.ToString(0, enabledList.Length - 1) : string.Empty;
            AvailableScripts = disableList.Length > 1 ? disableList.ToString(0, disableList.Length - 1) : string.Empty;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateScriptList(Dictionary<string, bool> realScriptsList)
        {
            // Vanished names are collected first, because removing keys while iterating over them
            // would invalidate the enumerator.
            var scriptsListToRemove = new List<string>();
            foreach (var element in Scripts.Keys)
            {
                if (!realScriptsList.ContainsKey(element))
                {
                    scriptsListToRemove.Add(element);
                }
            }

            // ReSharper disable once InconsistentlySynchronizedField
            lock (Scripts)
            {
                foreach (var element in realScriptsList)
                {
                    if (!Scripts.ContainsKey(element.Key))
                    {
                        // New files get a new script object; existing ones keep their object and
                        // only take on the enabled state read from the file name.
                        Scripts.Add(element.Key, new CompasLuaScript(_scriptingDirectory, element.Key, element.Value, _compasGlobals,fileSystem));
                        continue;
                    }
                    Scripts[element.Key].SetEnabledStatus(element.Value);
                }

                foreach (var templateElement in scriptsListToRemove)
                {
                    if (Scripts.ContainsKey(templateElement))
                    {
                        // Scripts whose files disappeared are stopped before removal, so nothing
                        // keeps running without an entry.
                        Scripts[templateElement].StopScript();
                        Scripts.Remove(templateElement);
                    }
                }
            }
            // The error total is recomputed, since scripts were added, removed or changed their
            // enabled state.
            RefreshErrorNumber();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string CleanLuaFilePath(string path)
        {
            // Every "_active" in the whole path is removed, then the directory and extension are
            // dropped. For example, "dir\pump_active.lua" gives "pump".
            path = path.Replace(@"_active", string.Empty);
            return fileSystem.Path.GetFileNameWithoutExtension(path);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ResetErrors(string parameters)
        {
            if (string.IsNullOrEmpty(parameters))
            {
                // ReSharper disable once InconsistentlySynchronizedField
                lock (Scripts)
                {
                    foreach (var element in Scripts.Values)
                    {
                        element.NumberOfErrors = 0;
                    }
                }
                RefreshErrorNumber();
                return true;
            }
            // A named reset needs an exact key, and unknown names fail without changing any count.
            if (!Scripts.ContainsKey(parameters))
            {
                return false;
            }
            // ReSharper disable once InconsistentlySynchronizedField
            lock (Scripts)
            {
                Scripts[parameters].NumberOfErrors = 0;
                RefreshErrorNumber();
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool RestartLuaScripting()
        {
            if (!Enabled)
            {
                return false;
            }
            // A restart only stops running scripts and sets the flag again; they rerun on the next
            // background pass. It returns false when scripting was off.
            Disable();
            return Enable();
        }
    }
}
