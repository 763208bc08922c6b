using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using ZalmeMex.CStr;
using ZalmeMex.Entry;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Features.Strings
{
    public class StrPtr : IStrPtr, IFormattable, IEntry
    {
        /// <summary>
        /// Array of the language code (EN, FR, IT...)
        /// </summary>
        public static string[] LangArray;
        
        /// <summary>
        /// Array of the language name (English, French, Italian...)
        /// </summary>
        public static string[] LanguageArray;

	    /// <summary>
	    /// Collection containing all the loaded string => mainly the event keys from abbreviations & events IDs, BUT NOT all the AppLabel
	    /// </summary>
	    static readonly StrPrtCollection AllStringsWithTranslation = new StrPrtCollection();
        
        /// <summary>
        /// To find the param string ({0}, {1}, ...) if existing
        /// </summary>
        static readonly List<StrPtr> AllParametricStrings = new List<StrPtr>();
        static readonly StrPrtCollection AllHelpStringsWithTranslation = new StrPrtCollection();
        static readonly StrPrtCollectionByI18 AllWebStringsWithTranslation = new StrPrtCollectionByI18();
        public static readonly List<string> DuplicatedStrings = new List<string>();
        
        /// <summary>False by default for better performance
        /// WARNING : must be set to true before initialization if we want to detect the duplicated!! </summary>
        public static bool CheckForDuplicates = false;

        /// <summary>
        /// Allow to define if we can change the English name of the event with new create
        /// only done on AbbAndEvents.xml, as unit is already done at start (at Unit level)
        /// </summary>
        public static bool AllowGlobalRenaming = true;

        /// <summary>The string</summary>
        private readonly string _str;

        /// <summary>The unique ID used on Web APIs</summary>
        public string I18;
	    
        /// <summary>The translations</summary>
	    private string[] _translations;

        /// <summary>
        /// Std, Unit, Core and Web are registered for translation. Specific and Api are not.
        /// </summary>
        public enum EStrCategory
        {
            Std = 0,
            Specific, // deprecated. use StrPtr.Api. To be removed after checking
            Unit,
            Api,
            Core,
            Web,
        }

        private UInt32 _usageCounter;
	    public EEntState EntState { get { return EEntState.Valid; } }
	    public void IncrementUsageCounter() { ++UsageCounter; }
	    public UInt32 UsageCounter { get { return _usageCounter; } private set { _usageCounter = value; } }

        /// <summary>Returns a dictionary orderer per I18 of all web string & our translation</summary>
        public static Dictionary<string, string> GetAllWebStringForLang(string lang)
        {
            var result = new Dictionary<string, string>();

            // English returns the source text. Other languages fall back to it per string through
            // Translate. Keys are I18 values, deduplicated by NewWeb, so Add does not meet a
            // repeated key.
            if (lang == "EN")
            {
                foreach (var strPtr in AllWebStringsWithTranslation)
                    result.Add(strPtr.I18, EscapeCsv(strPtr.Str));
            }
            else
            {
                foreach (var strPtr in AllWebStringsWithTranslation)
                    result.Add(strPtr.I18, EscapeCsv(strPtr.Translate(lang)));
            }

            return result;
        }
        
        public static void UpdateWebStringIfExistAndUndefined(string i18, string str, int langId)
        {
            // Language ids past the loaded languages are ignored.
            if (LangArray == null || langId >= LangArray.Length)
                return;
            
            if (AllWebStringsWithTranslation.Contains(i18))
            {
                var s = AllWebStringsWithTranslation[i18];
                // Only an empty slot is filled, so a translation already loaded from file is kept.
                if (string.IsNullOrEmpty(s._translations[langId]))
                    s._translations[langId] = str;
            }
        }

        /// <summary>
        /// classic translate... added the null check that was missing, to be removed if the test at global crash
        /// level is increasing, but this needs to ease the minor crash
        /// </summary>
        /// <param name="str"></param>
        /// <param name="lang"></param>
        /// <returns></returns>
        public static string Translate(string str, string lang)
        {
            // Null gives an empty string. Texts not in the registry, including Specific and Api
            // ones, are returned unchanged.
            if (str == null)
                return string.Empty;

            if (lang == "EN")
                return str;
            
            if (AllStringsWithTranslation.Contains(str))
                return AllStringsWithTranslation[str].Translate(lang);

            return str;
        }

        private StrPtr(string str)
        {
            _str = str;

            // The array is sized to the languages loaded so far. If none are loaded yet it stays
            // null until LoadCsvLines gives it one slot per language.
            if (LangArray != null && LangArray.Length > 0 && _translations == null)
            {
                _translations = new string[LangArray.Length];
            }
        }

        public override string ToString()
        {
            return _str;
        }

        /// <summary>Create a new string (that is loaded for test at start-up)</summary>
        /// <summary>
        /// This text with its "{0}", "{1}"... slots filled with the given values.
        /// </summary>
        public StrPtrWithParams Resolve(params object[] parameters)
        {
            return StrPtrWithParams.New(this, parameters);
        }

        public static StrPtr New(string str)
        {
            return New(null, str, EStrCategory.Std);
        }
	    
        /// <summary>Create a new string whose usage counter is already incremented</summary>
        /// <returns>return a core StrPtr that must be loaded</returns>
        public static StrPtr NewCore(string str)
        {
            return New(null, str, EStrCategory.Core);
        }
        
        /// <summary>Create a new string (that will be not loaded for test, saving RAM)</summary>
        /// <returns>return a Specific StrPtr that must be loaded</returns>
        public static StrPtr NewSpecific(string str)
        {
            return New(null, str, EStrCategory.Specific);
        }
        
        /// <summary>Create a new string (that is loaded for test at start-up)</summary>
        /// <returns>return a StrPtr </returns>
        public static StrPtr New(string i18, string str)
        {
            return New(i18, str, EStrCategory.Std);
        }

        /// <summary>Créé une nouvelle valeur si cette dernière n'existe pas encore.</summary>
        public static StrPtr New(string i18, string str, EStrCategory category)
        {
            lock (AllStringsWithTranslation)
            {
                if (str == null)
                    return CStrApi.Empty;

                if (AllStringsWithTranslation.Contains(str))
                {
                    if (CheckForDuplicates && !DuplicatedStrings.Contains(str))
                        DuplicatedStrings.Add(str);
                    
                    return AllStringsWithTranslation[str];
                }
                
                var strPtr = new StrPtr(str);
                if (i18 != null)
                    strPtr.I18 = i18;

                // Core strings start with a counter of 1, so the in-use filter always exports them
                // even if nothing else uses them.
                if (category == EStrCategory.Core)
                {
                    strPtr.IncrementUsageCounter();
                }

                // Specific and Api strings are kept out of the registry. Each call therefore makes
                // a new instance, and these strings are neither filled from translation files nor
                // written to them.
                if (category != EStrCategory.Specific && category != EStrCategory.Api)
                {
                    AllStringsWithTranslation.Add(strPtr);
                }

                // Only "{0}" is looked for, so a text that uses "{1}" alone is not listed as
                // parametric.
                if (str.IndexOf("{0}", StringComparison.Ordinal) != -1)
                    AllParametricStrings.Add(strPtr);

                return strPtr;
            }
        }

        /// <summary>To be used for abb & event name only</summary>
        public static StrPtr NewUnit(string name)
        {
            return New(null, name, EStrCategory.Unit);
        }
        
        /// <summary>To be used for abb & event name only </summary>
        /// <returns>return an API StrPtr </returns>
        public static StrPtr NewApi(string name)
        {
            return New(null, name, EStrCategory.Api);
        }
        
        /// <summary>Only for web string with i18 ID </summary>
        /// <returns>return an Web StrPtr </returns>
        public static StrPtr NewWeb(string i18Key, string name)
        {
            // Web strings are deduplicated by I18 key, not by text. The first text given for a key
            // is kept.
            lock (AllWebStringsWithTranslation)
            {
                if (i18Key == null || name == null)
                    return CStrApi.Empty;

                if (AllWebStringsWithTranslation.Contains(i18Key))
                {
                    return AllWebStringsWithTranslation[i18Key];
                }

                var strPtr = new StrPtr(name) {I18 = i18Key};
                AllWebStringsWithTranslation.Add(strPtr);

                return strPtr;
            }
        }

        public static StrPtr NewHelp(string str)
        {
            // This overload also turns an empty text into Empty, while the i18 overload treats
            // only null that way. Help strings live in their own registry and are not written to
            // translation files.
            if (string.IsNullOrEmpty(str))
                return CStrApi.Empty;

            lock (AllHelpStringsWithTranslation)
            {
                if (AllHelpStringsWithTranslation.Contains(str))
                {
                    return AllHelpStringsWithTranslation[str];
                }

                var strPtr = new StrPtr(str);
                AllHelpStringsWithTranslation.Add(strPtr);
                return strPtr;
            }
        }

        public static StrPtr NewHelp(string i18, string str)
        {
            lock (AllHelpStringsWithTranslation)
            {
                if (str == null)
                    return CStrApi.Empty;

                if (AllHelpStringsWithTranslation.Contains(str))
                {
                    return AllHelpStringsWithTranslation[str];
                }

                var strPtr = new StrPtr(str) {I18 = i18};
                AllHelpStringsWithTranslation.Add(strPtr);

                return strPtr;
            }
        }

        /// <summary>This text with its "{0}" slot filled with the given number.</summary>
        public StrPtrWithParams WithParams(int param)
        {
            return StrPtrWithParams.New(this, param);
        }

        /// <summary>If the string looks like a parametric StrPtr that already exists, the parametric version is returned.
        /// E.g. "Forcing location signal {0}" exists and str = "Forcing location signal 26MPDALINA02S80R"
        /// the parametric StrPtr is returned.
        /// <para>Utility function used by StrPtrFactory, to avoid creation of new StrPtr when a parametric StrPtr
        /// is likely to already exists 
        /// </para></summary>
        public static IStrPtr NewCheckForParams(string str)
        {
            if (str == null)
                return CStrApi.Empty;

            lock (AllStringsWithTranslation)
            {
                // The parametric match is tried before the exact text, so "Forcing location signal
                // 26MPDALINA02S80R" resolves to the "{0}" template instead of creating one string
                // per value.
                StrPtrWithParams strPtrWithParams = StrPtrWithParams.GetIfMatch(str);
                if (strPtrWithParams != null)
                    return strPtrWithParams;

                if (AllStringsWithTranslation.Contains(str))
                    return AllStringsWithTranslation[str];

                // Texts matching nothing are wrapped as InternalStr and are not added to this
                // registry.
                var internalStr = InternalStr.New(str);
                return internalStr;
            }
        }

        /// <summary>return the searched string, or null if no string found</summary>
        public static IStrPtr FindOrNull(string str)
        {
            // The exact text wins over a parametric match here, which is the reverse of
            // NewCheckForParams. This lookup takes no lock.
            if (AllStringsWithTranslation.Contains(str))
            {
                return AllStringsWithTranslation[str];
            }

            var strPtrWithParams = StrPtrWithParams.GetIfMatch(str);
            if (strPtrWithParams != null)
                return strPtrWithParams;

            return null;
        }
	    
        /// <summary>
        /// The text itself, where a plain string is asked for.
        /// </summary>
        public static implicit operator string(StrPtr strPtr)
        {
            return strPtr == null ? null : strPtr.Str;
        }

        public string Str
        {
            get
            {
                return _str;
            }
        }

        public static int GetLangId(string lang)
        {
            // -1 means the code is unknown or no language is loaded.
            int langId = -1;
            if (LangArray != null)
            {
                for (int i = 0; i < LangArray.Length; i++)
                {
                    if (LangArray[i] == lang)
                    {
                        langId = i;
                        break;
                    }
                }
            }

            return langId;
        }
        public string Translate(string lang)
        {
            // "TEST" shows every string as "TEST". "TEST2" replaces only strings with a non-zero
            // usage counter, which shows which texts are in use.
            if (lang == "TEST")
                return "TEST";
            if (lang == "TEST2" && UsageCounter > 0)
                return "TEST2";
            
            if (lang == "EN" || string.IsNullOrEmpty(lang) || LangArray == null || LanguageArray == null)
                return _str;

            int langId = GetLangId(lang);
            if (langId == -1 || _translations == null || langId >= _translations.Length)
                return _str;

            // An empty or single-space translation counts as untranslated and falls back to the
            // English text.
            if (!string.IsNullOrEmpty(_translations[langId]) && _translations[langId] != " ")
                return _translations[langId];

            return _str;
        }


        public string ToString(string format, IFormatProvider formatProvider)
        {
            return Str;
        }
	    
	    public static IStrPtr ConvertBool(bool b)
	    {
		    return b ? CStrGeneric.True : CStrGeneric.False;
	    }

        /// <summary>Return oldStr if oldStr is not null and if the string are identical or if newStr is empty,
        /// Return newStr if it's different from oldStr or if oldStr is null
        /// <para>AND if we allow the renaming (both for loca and global renaming, as it's only used by the DataFactory
        /// to check the attr (full name) for after edition</para></summary>
        public static IStrPtr GetUpdatedIfDifferent(IStrPtr newStr, IStrPtr oldStr, bool allowLocalRenaming)
        {
            //NOTE : the global renaming is allowed with public method, such as abb/event creation/load
            // the local renaming is because at dump-time, the abb has not been serialized, so the DataFactoryCreationMgr::CheckAbbreviationCategory creates
            //a *NEW* abb, which differ only by the full name from the heading file ("Process overload" if "Process overload not avaialble" for ex)
            //and which would have been valid in our PHEEventSet collection => same EventCompId, same hash, but different abb name.
            //With the global renaming, all of the instances of this groups of abbs&events switch that abb name, which cause an annoyance,
            //because the user want to name abb A1 & the name is then directly refreshed with it's original name (the one found in the dump).
            //The problem is that when the user tries to set again its abb name, it's hash which are different because the name has been updated
            //but is not saved under the hash
            //For instance :
            //- user set abb name A1. SetCom=1 SetHash=SetComHashA ; hashA = A1
            //- user set abb name A1 again, after the global renaming, on the redundant abb "A1_2" (for instance, but with the same hash SetComHashA!!!). The annoyance is that it's set but not the A1_2, because of the previous hash "A1" while the new is A1_2
            if (!AllowGlobalRenaming && !allowLocalRenaming)
                return oldStr;

            // Returning oldStr when the text is the same keeps the existing instance referenced.
            if (ReferenceEquals(newStr, oldStr) || newStr == null || string.IsNullOrEmpty(newStr.Str))
            {
                return oldStr;
            }

            if (oldStr == null)
            {
                return newStr;
            }

            return newStr.Str == oldStr.Str ? oldStr : newStr;
        }

        /// <summary>
        /// Return the new str first.
        /// If there is a difference between the string update it
        /// If there is no difference return the old string.
        /// </summary>
        /// <param name="newStr"></param>
        /// <param name="oldStr"></param>
        /// <returns></returns>
        public static IStrPtr GetUpdatedIfDifferent(string newStr, IStrPtr oldStr)
        {
            if (string.IsNullOrEmpty(newStr))
            {
                return oldStr;
            }

            // A changed text goes through NewCheckForParams, so it may resolve to an existing
            // parametric template.
            return (oldStr == null || newStr != oldStr.Str) ? NewCheckForParams(newStr) : oldStr;
        }

        /// <summary>
        /// Returns to the state before any file was loaded: every Translate call then gives the
        /// English text until LoadDico runs again.
        /// </summary>
        public static void CleanAllTranslations()
        {
            LangArray = null;
            LanguageArray = null;
            foreach (var pair in AllStringsWithTranslation)
            {
                pair._translations = null;
            }
            
            foreach (var pair in AllWebStringsWithTranslation)
            {
                pair._translations = null;
            }
        }

        /// <summary>
        /// Rejects codes with path characters so the name cannot leave the translation folder.
        /// After the delete, every translation is cleared and all remaining files are reloaded, so
        /// the remaining languages get fresh consecutive ids.
        /// </summary>
        public static bool DeleteLangIdAndReload(string lang)
        {
            if (!IsPlainFileNamePart(lang))
                return false;

            string path = CompasStaticVars.FlashPath + "\\user\\translation\\translation_" + lang + ".csv";
            if (!File.Exists(path)) 
                return false;
            
            File.Delete(path);
            CleanAllTranslations();
            LoadDico();

            return true;
        }

        /// <summary>Load the translation file</summary>
        public static bool LoadCsvLines(List<string> lines, out string lang)
        {

            if (lines.Count < 2)
            {
                lang = null;
                return false;
            }

            // A file must start with "#LANGUAGE;<name>" then "#LANG;<code>". English is rejected
            // because the source texts already are English, so it never takes a translation slot.
            if (lines[0].StartsWith("#LANGUAGE;") && lines[1].StartsWith("#LANG;"))
            {
                string language = lines[0].Substring("#LANGUAGE;".Length);
                lang = lines[1].Substring("#LANG;".Length);

                if (lang == "EN")
                    return false;

                if (LangArray == null || LangArray.Length == 0)
                {
                    LanguageArray = new string[] { language };
                    LangArray = new string[] { lang };
                    foreach (var strPtr in AllStringsWithTranslation)
                    {
                        strPtr._translations = new string[]{""};
                    }
                    
                    foreach (var strPtr in AllWebStringsWithTranslation)
                    {
                        strPtr._translations = new string[]{""};
                    }
                }
                else if (GetLangId(lang) == -1)
                {
                    // A new language is appended at the end, so existing language ids stay valid.
                    // For example, LangArray {"FR"} plus IT becomes {"FR","IT"}: IT gets id 1, and
                    // every registered string's array grows to length 2 with "" in the new slot.
                    int newLangLength = LangArray.Length + 1;

                    string[] tabLang = new string[newLangLength];
                    LangArray.CopyTo(tabLang, 0);
                    LangArray = tabLang;
                    LangArray[newLangLength - 1] = lang;
                    tabLang = new string[newLangLength];
                    LanguageArray.CopyTo(tabLang, 0);
                    LanguageArray = tabLang;
                    LanguageArray[newLangLength - 1] = language;

                    foreach (var strPtr in AllStringsWithTranslation)
                    {
                        string[] tabTranslation = new string[newLangLength];
                        strPtr._translations.CopyTo(tabTranslation, 0);
                        strPtr._translations = tabTranslation;
                        strPtr._translations[newLangLength - 1] = "";
                    }
                    
                    foreach (var strPtr in AllWebStringsWithTranslation)
                    {
                        string[] tabTranslation = new string[newLangLength];
                        strPtr._translations.CopyTo(tabTranslation, 0);
                        strPtr._translations = tabTranslation;
                        strPtr._translations[newLangLength - 1] = "";
                    }
                }

                int langId = GetLangId(lang);

                for (int i=2;i<lines.Count;i++)
                {
                    string line = lines[i];
                    // Only the first semicolon splits the line, so a translation may contain
                    // semicolons but a key cannot. Lines without any semicolon are skipped.
                    int semiColonIndex = line.IndexOf(";", StringComparison.Ordinal);
                    if (semiColonIndex != -1)
                    {
                        string id = line.Substring(0, semiColonIndex);
                        string translate = line.Substring(semiColonIndex + 1);
                        
                        // "$" marks a web entry looked up by its I18 key instead of by its English
                        // text.
                        if (id.StartsWith("$"))
                        {
                            id = id.Substring(1);
                            
                            if (AllWebStringsWithTranslation.Contains(id))
                            {
                                AllWebStringsWithTranslation[id]._translations[langId] = translate;
                            }
                            continue;
                        }
                        
                        // Keys that match no registered string are dropped, so a file only fills
                        // strings already created when it is loaded.
                        if (AllStringsWithTranslation.Contains(id))
                        {
                            AllStringsWithTranslation[id]._translations[langId] = translate;
                        }
                    }
                }

                return true;
            }

            lang = null;
            return false;
        }

        /// <summary>Save the translation file</summary>
        /// <returns>true if save successfully, false if langage cannot be found </returns>
        public static bool SaveLanguageFile(string lang)
        {
            int langId = GetLangId(lang);
            if (langId == -1 || !IsPlainFileNamePart(lang))
                return false;
            
            var strB = new StringBuilder();

            // Only strings in use or already translated are saved (onlyInUse = true).
            AppendTranslationCsv(strB, lang, true);

            // StreamWriter without an encoding writes UTF-8, which matches the UTF8 reader in
            // LoadDico.
            using (var sw = new StreamWriter(CompasStaticVars.FlashPath + "\\user\\translation\\translation_" + lang + ".csv"))
            {
               sw.Write(strB.ToString());
            }

            return true;
        }

        public static bool LoadAndSaveNewLanguageFile(string content)
        {
            // to handle the \r and \n
            try
            {
                // Splits on CRLF, CR or LF alone, so pasted content loads whatever its line
                // endings.
                string[] lines3 = Regex.Split(content, "\r\n|\r|\n");
                var lines = new List<string>();
                for (int i = 0; i < lines3.Length; i++)
                    lines.Add(lines3[i]);
                
                string langName;
                // The language is merged into memory first. The file is written only if the
                // content parsed.
                bool b = LoadCsvLines(lines, out langName);
                if (!b)
                    return false;
                return SaveLanguageFile(langName);
            }
            catch (Exception)
            {
                // too  bad
                return false;
            }
        }
        
        /// <summary>
        /// Load all CSV file found in /translation
        /// </summary>
        public static void LoadDico()
        {
            string fullPath = CompasStaticVars.FlashPath + @"\user\translation";
            if (!Directory.Exists(fullPath)) return;
            
            string[] translationPathList = Directory.GetFiles(fullPath);
            foreach (string path in translationPathList)
            {
                // The extension check is case-sensitive, so ".CSV" files are skipped.
                if (path.EndsWith(".csv"))
                {
                    // Each file is read inside its own try, so one unreadable file does not stop
                    // the others from loading.
                    try
                    {
                        var lines = new List<string>();
                        using (StreamReader sr = new StreamReader(path, Encoding.UTF8))
                        {
                            string line;

                            while ((line = sr.ReadLine()) != null)
                            {
                                lines.Add(line);
                            }
                        }
                        
                        // More than two lines are needed: the two header lines and at least one
                        // entry.
                        if (lines.Count > 2)
                        {
                            string lang;
                            LoadCsvLines(lines, out lang);
                        }
                    }
                    catch (Exception)
                    {
                        //too bad
                    }
                }
            }
        }

        public static void AppendDuplicatedStrings(StringBuilder strB, string lang)
        {
            lock (DuplicatedStrings)
            {
                foreach (var str in DuplicatedStrings)
                {
                    strB.Append(str + "\r\n");
                }
            }
        }
        
        public static void AppendParamStrings(StringBuilder strB)
        {
            lock (AllParametricStrings)
            {
                foreach (var strPtr in AllParametricStrings)
                {
                    strB.Append(strPtr + "\r\n");
                }
            }
        }
        
        /// <summary>Append the translation file (but not saving it to the HDD)</summary>
        public static void AppendTranslationCsv(StringBuilder strB, string lang, bool onlyInUse)
        {
            int langId = -1;
            if (LangArray != null)
            {
                for (int i = 0; i < LangArray.Length; i++)
                {
                    if (LangArray[i] == lang)
                    {
                        langId = i;
                        break;
                    }
                }
            }

            if (lang == "EN")
            {
                strB.Append("#LANGUAGE;English\r\n");
                strB.Append("#LANG;EN\r\n");
            }
            else if (langId == -1 || LanguageArray[langId] == null)
            {
                strB.Append("#LANGUAGE;MYLANGUAGE\r\n");
                strB.Append(string.IsNullOrEmpty(lang) ? "#LANG;MYLANG\r\n" : "#LANG;" + lang + "\r\n");
            }
            else
            {
                strB.Append("#LANGUAGE;" + LanguageArray[langId] + "\r\n");
                if (LangArray != null) strB.Append("#LANG;" + LangArray[langId] + "\r\n");
            }

            if (AllStringsWithTranslation != null)
            {
                for (int i = 0; i < AllStringsWithTranslation.Count; i++)
                {
                    StrPtr strPtr = AllStringsWithTranslation[i];

                    // With onlyInUse, a string is exported if it is used or already has a
                    // translation for this language, so existing work is not lost on save.
                    if (!onlyInUse || strPtr.UsageCounter != 0 || (langId != -1 && !string.IsNullOrEmpty(strPtr._translations[langId])))
                    {
                        // The key is written unescaped, because the loader matches it against the
                        // exact English text.
                        strB.Append(strPtr.Str + ";");
                        if (langId != -1)
                            strB.Append(string.IsNullOrEmpty(strPtr._translations[langId]) ? "" : EscapeCsv(strPtr._translations[langId]));
                        else if (lang == "EN")
                            strB.Append(strPtr.Str);

                        strB.Append("\r\n");
                    }
                }
            }
            
            // add the web string as well
            if (AllWebStringsWithTranslation != null)
            {
                // Web entries are always exported whatever onlyInUse says, prefixed with "$" so
                // the loader can tell them apart.
                for (int i = 0; i < AllWebStringsWithTranslation.Count; i++)
                {
                    StrPtr strPtr = AllWebStringsWithTranslation[i];

                    strB.Append("$" + strPtr.I18 + ";");

                    if (langId != -1)
                        strB.Append(string.IsNullOrEmpty(strPtr._translations[langId]) ? "" : EscapeCsv(strPtr._translations[langId]));
                    else if (lang == "EN")
                        strB.Append(EscapeCsv(strPtr.Str));

                    strB.Append("\r\n");
                }
            }
        }

        public static string EscapeCsv(string str)
        {
            // Only line feeds are escaped, so one entry stays on one line. "a", LF, "b" becomes
            // the four characters a\nb. Semicolons are left as they are because the loader splits
            // on the first one only.
            return str.Replace("\n", "\\n");
        }

        /// <summary>True if the text contains no directory separator or other character not allowed in a file name</summary>
        private static bool IsPlainFileNamePart(string part)
        {
            // A null part counts as plain.
            return part == null || part.IndexOfAny(Path.GetInvalidFileNameChars()) == -1;
        }

        // ########################
        #region (IStrPtr Members)
        // ------------------------
        public string ValueString
        {
            get
            {
                return Str;
            }
        }

        public object Obj
        {
            get
            {
                return Str;
            }
        }

        // ------------------------
        #endregion
        // ########################
    }
}
