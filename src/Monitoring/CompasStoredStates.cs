/*
 * Keeps an in-memory map from each element's data path to its last stored value and timestamp, and
 * mirrors it in states_flat.xml under the user folder. LoadFromFile replays the file's state lines
 * into the map in file order, so a later line for the same path overwrites an earlier one.
 * AddOrUpdateState changes the map and, in write mode, queues a ready-made XML line in the shared
 * ListOfStatesToAppend. SaveStates either appends the queued lines to the file or, once more than
 * 250 lines have been counted, rewrites the file from the map. When both locks are held,
 * RewriteFile takes _states first and then the append queue.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using ZalmeMex.Collections;
using ZalmeMex.Elements;
using ZalmeMex.Features.StoredState;
using ZalmeMex.Features.Strings;
using ZalmeMex.WebSrv.Content;

namespace ZalmeMex.Monitoring
{
    /// <summary>
    /// Class to save the states of elements
    /// </summary>
    public class CompasStoredStates
    {
        /// <summary>
        /// The  states
        /// </summary>
        private readonly Dictionary<IStrPtr, StateInfo> _states;

        /// <summary>
        /// local reference to global compas structure
        /// </summary>
        private readonly CompasGlobals _compasGlobals;

        /// <summary>
        /// Counter of lines of states in states_flat.xml
        /// </summary>
        private int _lineCounter;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="compasGlobals"></param>
        public CompasStoredStates(CompasGlobals compasGlobals)
        {
            _states = new Dictionary<IStrPtr, StateInfo>();
            _compasGlobals = compasGlobals;
        }

        /// <summary>
        /// Loads the states from the file.
        /// </summary>
        public void LoadFromFile()
        {
            LoadStates();
        }

        /// <summary>
        /// Gets the state infos from path
        /// </summary>
        /// <param name="elementData">The path.</param>
        /// <returns></returns>
        public StateInfo GetSateInfo(ElementData elementData)
        {
            // The key is the equipment's absolute path, then "/data/", then the element id, so it
            // must match the path attribute written by GetLine; null means no state has been
            // stored for that element.
            IStrPtr path = StrPtr.New(elementData.Equip.GetAbolutePath() + "/data/" + elementData.Id);

            if (_states.ContainsKey(path))
            {
                return _states[path]; 
            }
            return null;
        }

        /// <summary>
        /// Gets the flat file.
        /// </summary>
        /// <value>
        /// The flat file.
        /// </value>
        private string FlatFile
        {
            get { return _compasGlobals.GetFullPathUser(@"\states_flat.xml"); }
        }

        /// <summary>
        /// Loads the states.
        /// </summary>
        private void LoadStates()
        {
            // With no file yet, the map stays empty and _lineCounter stays at zero.
            if (!File.Exists(FlatFile))
            {
                return;
            }

            using (var reader = _compasGlobals.GetXMLReaderAndGoToXpath(FlatFile, ""))
            {
                // The start tick is read from the cached count, and the cache is refreshed before
                // the end tick is read, so the logged time covers the load.
                int startTimeLoad =  CompasStaticVars.CachedTickCount;
                int state = 0;

                // An exception stops the reading loop, for example on a datetime that
                // DateTime.Parse rejects; states already added stay in the map, and no timing
                // message is logged.
                try
                {
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            if (reader.Name == "state")
                            {
                                var path = reader.GetAttribute("path");
                                var datetime = reader.GetAttribute("datetime");

                                // Elements without a path or a datetime are skipped and not
                                // counted, so _lineCounter only counts lines that reached the map.
                                if (!string.IsNullOrEmpty(path) && !string.IsNullOrEmpty(datetime))
                                {
                                    // ReadString takes the element's text as the value, and
                                    // DateTime.Parse reads the "s" format that GetLine writes.
                                    // writeMode is false so that lines already in the file are not
                                    // queued again.
                                    AddOrUpdateState(StrPtr.New(path), reader.ReadString(), DateTime.Parse(datetime), false);
                                    state++;
                                    _lineCounter++;
                                }
                            }
                        }
                    }
                    CompasStaticVars.RefreshCachedEnvironment();
                    int indicatedTime =  CompasStaticVars.CachedTickCount - startTimeLoad;
                    _compasGlobals.Debug.DebugStrings.AddString(string.Format("{0} states processed in {1} ms", state, indicatedTime));
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Adds or updates state.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="val"></param>
        /// <param name="dateTime">The date time.</param>
        /// <param name="writeMode">if set to <c>true</c> [write mode].</param>
        public void AddOrUpdateState(IStrPtr path, string val, DateTime dateTime, bool writeMode)
        {
            StateInfo si;
            lock (_states)
            {
                if (_states.ContainsKey(path))
                {
                    si = _states[path];
                    // An unchanged value returns early, so the timestamp keeps its old value and
                    // no new line is queued; repeated identical values therefore do not grow the
                    // file.
                    if (si.Value == val)
                    {
                        return;
                    }
                }
                else
                {
                    si = new StateInfo();
                    _states.Add(path, si);
                }
            }
            si.Value = val;

            // DateTime.MinValue stands for "no time given" and is replaced by the cached current
            // time.
            si.TimeStamp = dateTime == DateTime.MinValue ? CompasStaticVars.CachedNow : dateTime;
            if (writeMode)
            {

                // The line is built now, from the final value and timestamp, so each change queues
                // its own line and later changes do not alter it.
                lock (_compasGlobals.ListOfStatesToAppend)
                {
                    _compasGlobals.ListOfStatesToAppend.Add(GetLine(path, si));
                }
            }
        }

        /// <summary>
        /// Gets the line.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="si">The si.</param>
        /// <returns></returns>
        private string GetLine(IStrPtr path, StateInfo si)
        {
            // Each state is written as a single line, with the timestamp in sortable "s" form
            // (yyyy-MM-ddTHH:mm:ss) using the shared culture and the value XML-escaped, so
            // LoadStates can parse it back.
            return "<state path=\"" + path + "\" datetime=\"" + si.TimeStamp.ToString("s", CompasStaticVars.TheCultureInfo) + "\">" + XmlGenerator.ReplaceWithXmlEscapeCharacters(si.Value) + "</state>";
        }

        /// <summary>
        /// Saves the states if necessary.
        /// </summary>
        internal void SaveStates()
        {
            try
            {
                // Above 250 counted lines, superseded lines are dropped by writing one line per
                // path from the map instead of appending further.
                if (_lineCounter > 250)
                {
                    RewriteFile();
                }
                else
                {
                    // FileMode.Append creates the file when it is missing, and UTF8Encoding(false)
                    // writes no byte-order mark.
                    using (var fileStream = new FileStream(_compasGlobals.CompasStoredStates.FlatFile, FileMode.Append, FileAccess.Write))
                    {
                        using (var sw = new StreamWriter(fileStream, new UTF8Encoding(false)))
                        {
                            var tempList = new List<string>();
                            
                            // The queue is copied and cleared under its lock so that the disk
                            // writes happen without holding it, and other threads can keep queuing
                            // meanwhile.
                            lock (_compasGlobals.ListOfStatesToAppend)
                            {
                                foreach (var state in _compasGlobals.ListOfStatesToAppend)
                                {
                                    tempList.Add(state);
                                }
                                _compasGlobals.ListOfStatesToAppend.Clear();
                            }
                            foreach (var state in tempList)
                            {
                                sw.WriteLine(state);
                                _lineCounter++;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // I/O failures from either branch are logged here and not thrown to the calling
                // thread.
                _compasGlobals.Debug.DebugStringsExceptions.AddException(e);
            }
        }

        /// <summary>
        /// Rewrites the file.
        /// </summary>
        private void RewriteFile()
        {
            // FileMode.Truncate needs an existing file and empties it before the snapshot is
            // written; any exception reaches SaveStates, which logs it.
            using (var fileStream = new FileStream(_compasGlobals.CompasStoredStates.FlatFile, FileMode.Truncate, FileAccess.Write))
            {
                using (var sw = new StreamWriter(fileStream, new UTF8Encoding(false)))
                {
                    var tempList = new List<string>();

                    // The queue is cleared inside the _states lock because every queued line's
                    // value is already part of the snapshot taken from the map.
                    lock (_states)
                    {
                        foreach (var path in _states.Keys)
                        {
                            tempList.Add(GetLine(path, _states[path]));
                        }
                        lock (_compasGlobals.ListOfStatesToAppend)
                        {
                            _compasGlobals.ListOfStatesToAppend.Clear();
                        }
                    }

                    foreach (var state in tempList)
                    {
                        sw.WriteLine(state);
                    }
                }
            }
        }
    }
}
