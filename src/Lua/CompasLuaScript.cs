using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Text;
using MoonSharp.Interpreter;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Lua
{
    /// <summary>
    /// One Lua script file of the scripting folder ("name.lua", or "name_active.lua" when it is
    /// enabled), run by the MoonSharp interpreter every TimeRefresh milliseconds while it is
    /// enabled. Its globals are kept from one run to the next until the script is stopped; what it
    /// prints is kept in Output. A run that throws counts one error and marks the last run failed.
    /// </summary>
    public class CompasLuaScript
    {
        private readonly string _scriptingDirectory;
        private readonly CompasGlobals _compasGlobals;
        private readonly IFileSystem _fileSystem;
        private bool _enabled;
        private bool _running;
        private bool _lastTimeFail;
        private bool _hasRun;
        private Script _script;

        public readonly string CleanName;
        public int NumberOfErrors;
        public int LastTimeExecutionStarted;
        public int LastExecutionTime;
        public string LastError = "";
        public readonly StringBuilder Output = new StringBuilder();

        /// <summary>
        /// Milliseconds between two runs.
        /// </summary>
        public int TimeRefresh = 1000;

        /// <summary>
        /// Milliseconds after which a run still going counts as a loop.
        /// </summary>
        public int TimeOut = 30000;

        public CompasLuaScript(string scriptingDirectory, string cleanName, bool isEnabled, CompasGlobals compasGlobals, IFileSystem fileSystem)
        {
            _scriptingDirectory = scriptingDirectory;
            CleanName = cleanName;
            _enabled = isEnabled;
            _compasGlobals = compasGlobals;
            _fileSystem = fileSystem;
        }

        public bool IsEnabled()
        {
            return _enabled;
        }

        public void SetEnabledStatus(bool enabled)
        {
            if (!enabled)
                StopScript();
            _enabled = enabled;
        }

        public void Enable()
        {
            _enabled = true;
        }

        public void Disable()
        {
            StopScript();
            _enabled = false;
        }

        /// <summary>
        /// The file as it is named now: "_active" is part of the name while the script is enabled.
        /// </summary>
        public string GetFileNameWithPath()
        {
            return _scriptingDirectory + @"\" + CleanName + (_enabled ? "_active" : "") + ".lua";
        }

        /// <summary>
        /// The file name as it is now, without the folder.
        /// </summary>
        public string GetFileName()
        {
            return CleanName + (_enabled ? "_active" : "") + ".lua";
        }

        /// <summary>
        /// Stopped while disabled, Running during a run, Error after a failed run, else Idle.
        /// </summary>
        public string ScriptStateToString()
        {
            if (!_enabled)
                return "Stopped";
            if (_running)
                return "Running";
            return _lastTimeFail ? "Error" : "Idle";
        }

        /// <summary>
        /// Milliseconds from the start of the last run to currentTicks.
        /// </summary>
        public int LastTimeExecutedSince(int currentTicks)
        {
            return currentTicks - LastTimeExecutionStarted;
        }

        /// <summary>
        /// What the scripts printed, each under its name.
        /// </summary>
        public static void AppendOutput(StringBuilder strB, IEnumerable<CompasLuaScript> scripts)
        {
            foreach (var script in scripts)
            {
                lock (script.Output)
                {
                    strB.Append(script.CleanName + ":\r\n" + script.Output + "\r\n");
                }
            }
        }

        /// <summary>
        /// Drops the interpreter and its globals; the next run starts the script afresh.
        /// </summary>
        public void StopScript()
        {
            _running = false;
            _script = null;
        }

        public void ExitWithError()
        {
            _lastTimeFail = true;
            NumberOfErrors++;
            StopScript();
        }

        public bool LastTimeFail()
        {
            return _lastTimeFail;
        }

        /// <summary>
        /// True while a run started more than TimeOut milliseconds before currentTicks.
        /// </summary>
        public bool IsTimeout(int currentTicks)
        {
            return _running && currentTicks - LastTimeExecutionStarted > TimeOut;
        }

        public bool HasToRun()
        {
            if (!_enabled || _running)
                return false;
            return !_hasRun || Environment.TickCount - LastTimeExecutionStarted >= TimeRefresh;
        }

        /// <summary>
        /// Runs the script once when it is due.
        /// </summary>
        public void Run()
        {
            if (!HasToRun())
                return;

            _running = true;
            _hasRun = true;
            LastTimeExecutionStarted = Environment.TickCount;
            int start = Environment.TickCount;
            try
            {
                string code;
                using (StreamReader reader = _fileSystem.File.OpenText(GetFileNameWithPath()))
                {
                    code = reader.ReadToEnd();
                }
                if (_script == null)
                {
                    _script = new Script(CoreModules.Preset_SoftSandbox);
                    _script.Options.DebugPrint = text =>
                    {
                        lock (Output)
                        {
                            Output.AppendLine(text);
                        }
                    };
                }
                _script.DoString(code, null, CleanName);
                _lastTimeFail = false;
            }
            catch (Exception ex)
            {
                InterpreterException luaException = ex as InterpreterException;
                LastError = luaException != null && luaException.DecoratedMessage != null ? luaException.DecoratedMessage : ex.Message;
                ExitWithError();
            }
            finally
            {
                _running = false;
                LastExecutionTime = Environment.TickCount - start;
            }
        }

        public string GetStatistics()
        {
            StringBuilder stats = new StringBuilder();
            stats.Append("Script: " + CleanName + "\r\n");
            stats.Append("Enabled: " + _enabled + "\r\n");
            stats.Append("Errors: " + NumberOfErrors + "\r\n");
            stats.Append("Last run failed: " + _lastTimeFail + "\r\n");
            stats.Append("Last error: " + LastError + "\r\n");
            stats.Append("Last execution time (ms): " + LastExecutionTime + "\r\n");
            lock (Output)
            {
                stats.Append("Output:\r\n" + Output);
            }
            return stats.ToString();
        }
    }
}
