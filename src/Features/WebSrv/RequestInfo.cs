/*
 * Holds the parameters of one web request in a Hashtable and exposes them as typed, lazily
 * computed properties. Most getters read Hash once and store the result in a private backing
 * field, where null, -1, Unknown or Undefined marks the field as not yet computed. Later reads
 * return the cached field, so Hash must be filled before a property is first read, and later edits
 * to Hash are not seen. The filtering helpers and the ETSI XML info are built on demand from the
 * same Hash or from this object. Apart from the constructor, only the HideSecret setter changes
 * Hash.
 */
using System;
using System.Collections;
using ZalmeMex.Features.Authentication;
using ZalmeMex.Features.Files;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.Time;
using ZalmeMex.Features.Xml;
using static ZalmeMex.Elements.Unit;
using ZalmeMex.Monitoring;
using ZalmeMex.WebSrv;
using ZalmeMex.Authentication;

namespace ZalmeMex.Features.WebSrv
{
    public class RequestInfo
    {
        /// <summary>
        /// Request parameters keyed by name. The lazy properties read their values from here, and a
        /// missing key yields a default rather than an error.
        /// </summary>
        public Hashtable Hash;
        public bool FormatIsXls;

        /// <summary>
        /// ConfigMode searches AskedFile, so it must not be null when that property is read. The
        /// constructor sets it and the two path fields to empty strings.
        /// </summary>
        public string AskedFile;
        public string AskedFileWithPath;
        public string Filepath;

        public TemperatureUnit TemperatureUnit = TemperatureUnit.Celsius;

        public UserInfo User { get; set; }
        public string Login { get; set; }
        public string IpAddress { get; set; }

        private string _lang;
        public string Lang
        {
            get
            {
                if (_lang != null) return _lang;
                // Prefers "lang" over "language" and falls back to "EN". The value is converted
                // with ToString, so any stored type is accepted.
                _lang = Hash.Contains("lang") 
                    ? Hash["lang"].ToString() 
                    : Hash.Contains("language") ? Hash["language"].ToString() : "EN";
                return _lang;
            }
        }

        private string _page;
        public string Page
        {
            get
            {
                if (_page != null) return _page;
                // An absent key caches an empty string, which is non-null, so the key is not
                // looked up again.
                _page = Hash.Contains("page") ? Hash["page"].ToString() : "";
                return _page;
            }
        }

        private string _subpage;
        public string SubPage
        {
            get
            {
                if (_subpage != null) return _subpage;
                _subpage = Hash.Contains("subpage") ? Hash["subpage"].ToString() : "";
                return _subpage;
            }
        }

        private string _mode;
        public string Mode
        {
            get
            {
                if (_mode != null) return _mode;
                // Unlike Lang and Page, this casts the stored value to string, so a non-string
                // value under "mode" throws InvalidCastException. Group, Subgroup, EquPath and
                // View do the same.
                _mode = Hash.Contains("mode") ? (string)Hash["mode"] : "";
                return _mode;
            }
        }

        private string _group;
        public string Group
        {
            get
            {
                if (_group != null) return _group;
                _group = Hash.Contains("group") ? (string)Hash["group"] : "";
                return _group;
            }
        }

        private string _subgroup;
        public string Subgroup
        {
            get
            {
                if (_subgroup != null) return _subgroup;
                _subgroup = Hash.Contains("subgroup") ? (string)Hash["subgroup"] : "";
                return _subgroup;
            }
        }

        private ETimeZone _timeZone;
        public ETimeZone TimeZone
        {
            get
            {
                // Undefined also serves as the "not yet computed" marker. A missing timezone, or
                // one that is neither "local" nor "utc", therefore re-runs the lookup on every
                // read and keeps returning Undefined.
                if (_timeZone != ETimeZone.Undefined) return _timeZone;

                if (Hash.ContainsKey("timezone"))
                {
                    var hashtable = (string)Hash["timezone"];
                    // Matching is case-sensitive, so "UTC" falls into the default case.
                    switch (hashtable)
                    {
                        case "local":
                            _timeZone = ETimeZone.Local;
                            break;

                        case "utc":
                            _timeZone = ETimeZone.Utc;
                            break;

                        default:
                            _timeZone = ETimeZone.Undefined;
                            break;
                    }
                }
                else
                {
                    _timeZone = ETimeZone.Undefined;
                }
                return _timeZone;
            }
        }


        private int _configMode = -1;
        public bool ConfigMode
        {
            get
            {
                // The AskedFile test runs once. A hit on "config" anywhere in the name, such as
                // "config.html", caches 1.
                if (_configMode == -1)
                {
                    _configMode = (AskedFile.IndexOf("config", StringComparison.Ordinal) == -1) ? 0 : 1;
                }
                // Runs on each read while the cached value is 0. A request is in config mode when
                // either the asked file contains "config" or Mode equals "config".
                if (_configMode == 0 && Mode == "config")
                {
                    _configMode = 1;
                }
                return _configMode == 1;
            }
        }

        private int _fullscreen = -1;
        public bool FullScreen
        {
            get
            {
                if (_fullscreen == -1)
                {
                    // Only the presence of the key matters, so "fullscreen=false" still gives
                    // true.
                    _fullscreen = Hash.ContainsKey("fullscreen") 
                        ? 1 : 0;
                }
                return _fullscreen == 1;
            }
        }

        private string _equPath;
        public string EquPath
        {
            get
            {
                if (_equPath != null) return _equPath;
                _equPath = Hash.Contains("equPath")
                    ? (string)Hash["equPath"] : "";
                return _equPath;
            }
        }

        public enum EElemGrouping { GroupSubgroup, None, Unknown }
        private EElemGrouping _grouping = EElemGrouping.Unknown;
        public EElemGrouping Grouping
        {
            get
            {
                if (_grouping != EElemGrouping.Unknown) return _grouping;
                var str = Hash.Contains("grouping")
                    ? (string)Hash["grouping"] : "";
                // Any value other than "none", compared in lowercase, gives GroupSubgroup, and so
                // does an absent key. Unknown is therefore never returned.
                _grouping = str.ToLower() == "none" 
                    ? EElemGrouping.None : EElemGrouping.GroupSubgroup;
                return _grouping;
            }
        }

        private string _view;
        public string View
        {
            get
            {
                if (_view != null) return _view;
                _view = Hash.Contains("view")
                    ? (string)Hash["view"] : "";
                return _view;
            }
        }

        private InternalStr _equView;
        public InternalStr EquView
        {
            get
            {
                if (_equView != null) return _equView;

                var view = View;

                // With no view parameter, the "site" page defaults to the dashboard view before
                // the list lookup is tried.
                if (String.IsNullOrEmpty(view) && Page == "site")
                {
                    _equView = InternalStr.IntStrViews.Dashboard;
                    return _equView;
                }
                
                // The first exact, case-sensitive match on Str wins. If nothing matches, the
                // Unknown view is cached, which stops later lookups.
                foreach (var iv in InternalStr.IntStrViews.List)
                {
                    if (iv.Str == view)
                    {
                        _equView = iv;
                        return _equView;
                    }
                }
                _equView = InternalStr.IntStrViews.Unknown;
                return _equView;
            }
        }

        private int _help = -1;
        public bool Help
        {
            get
            {
                // A stored 1 or 0 is final. While the key is absent the field stays -1, so Hash is
                // checked again on each read. Only the exact text "true" sets the flag; "True" or
                // "1" give false.
                if (_help >= 0) return 
                    _help == 1;
                if (Hash.Contains("help"))
                {
                    _help = Hash["help"].ToString() == "true" ? 1 : 0;
                }
                return _help == 1;
            }
        }

        private int _modbusInfo = -1;
        public bool ModbusInfo
        {
            get
            {
                // Same tri-state caching and exact "true" test as Help, for the "modbusInfo" key.
                if (_modbusInfo >= 0) return 
                    _modbusInfo == 1;
                if (Hash.Contains("modbusInfo"))
                {
                    _modbusInfo = Hash["modbusInfo"].ToString() == "true" ? 1 : 0;
                }
                return _modbusInfo == 1;
            }
        }

        private int _viewLevel = -1;
        public bool ViewLevel
        {
            get
            {
                if (_viewLevel >= 0) return 
                    _viewLevel == 1;
                if (Hash.Contains("viewLevel"))
                {
                    _viewLevel = Hash["viewLevel"].ToString() == "true" ? 1 : 0;
                }
                return _viewLevel == 1;
            }
        }

        private int _advancedLevel = -1;
        public bool AdvancedLevel
        {
            get
            {
                if (_advancedLevel >= 0)
                    return _advancedLevel == 1;
                if (Hash.Contains("advancedLevel"))
                {
                    _advancedLevel = Hash["advancedLevel"].ToString() == "true" ? 1 : 0;
                }
                return _advancedLevel == 1;
            }
        }

        private int _rename = -1;
        public bool Rename
        {
            get
            {
                if (_rename >= 0) return 
                    _rename == 1;
                if (Hash.Contains("rename"))
                {
                    _rename = Hash["rename"].ToString() == "true" ? 1 : 0;
                }
                return _rename == 1;
            }
        }

        private int _range = -1;
        public bool Range
        {
            get
            {
                if (_range >= 0) return 
                    _range == 1;
                if (Hash.Contains("range"))
                {
                    _range = Hash["range"].ToString() == "true" ? 1 : 0;
                }
                return _range == 1;
            }
        }

        private InfoFilteringElem _infoFilteringElem = null;
        public InfoFilteringElem InfoFilteringElem
        {
            get
            {   
                if (_infoFilteringElem != null) return _infoFilteringElem;
                // Hands this request's Hash to a new InfoForResponseGeneration and caches the
                // resulting filter after its first access.
                _infoFilteringElem = new InfoFilteringElem(new InfoForResponseGeneration { Hash = Hash });
                return _infoFilteringElem;
            }
        }

        private InfoFilteringEqu _infoFilteringEqu = null;
        public InfoFilteringEqu InfoFilteringEqu
        {
            get
            {   
                if (_infoFilteringEqu != null) return _infoFilteringEqu;
                _infoFilteringEqu = new InfoFilteringEqu(new InfoForResponseGeneration { Hash = Hash });
                return _infoFilteringEqu;
            }
        }

        private EtsiXmlInfo _etsiXmlInfo = null;
        public EtsiXmlInfo EtsiXmlInfo
        {
            get
            {
                if (_etsiXmlInfo != null) return _etsiXmlInfo;
                // Receives this whole object rather than Hash alone.
                _etsiXmlInfo = new EtsiXmlInfo(this);
                return _etsiXmlInfo;
            }
        }

        public bool HideSecret
        {
            get { return Hash.ContainsKey("hide_secret"); }
            set
            {
                // Reads the current state first, so Add runs only when the key is absent;
                // Hashtable.Add throws on a duplicate key. Setting the value it already has
                // changes nothing.
                var hs = HideSecret;
                if (value && hs == false)
                {
                    Hash.Add("hide_secret", value);
                    return;
                }
                if (!value && hs)
                    Hash.Remove("hide_secret");
            }
        }

        public bool IsAllowedToSeeAdvancedElements 
		{
    		get 
			{ 
				// A request with no User is never allowed. Otherwise the user's level must be
				// Expert or above in AuthLevel's ordering.
				return 		(User != null) 
						&&	(User.AuthLevel >= AuthLevel.Expert); 
			}
		}

		public RequestInfo()
		{
			// Starts with an empty Hash and empty file strings, so the getters find their defaults
			// before any parameters are added.
			Hash = new Hashtable ();
			AskedFile = "";
			AskedFileWithPath = "";
			Filepath = "";
		}
    }
}
