/*
 * Builds a table of English texts with their translations and answers lookups from it.
 * CreateEmptyDico reflects over eleven nested constant classes, collects every public StrPtr text
 * into the shared static Dico list, sorts it by English text and strips duplicate neighbours.
 * LoadDico then turns each accepted CSV file of the translation folder into one column: the
 * display name and code go into Dicoline's static LanguageArray and LangArray, and the texts go
 * into each entry's Translations. Translate finds the entry with the requested English text and
 * returns the column whose code matches, otherwise the English text. CreateEmptyDico must run
 * before LoadDico.
 */
using System;
using ZalmeMex.Monitoring;
using System.Collections.Generic;

using System.IO;
using System.Text;



namespace ZalmeMex.Strings
{
    /// <summary>
    /// 
    /// Comp@s Strings
    /// 
    /// Translate and store compas string data used by trap and XML events. 
    /// . 
    /// 
    /// </summary>
    public partial class CStr
    {

        /// <summary>
        /// Shared table with one entry per distinct English text once CreateEmptyDico has finished,
        /// sorted by that text. It stays null until CreateEmptyDico assigns it. LoadDico and
        /// Translate both read Count and index it without a null check, so CreateEmptyDico has to
        /// run first. Every entry's Translations array uses the same column numbers as
        /// Dicoline.LangArray. That shared numbering is what lets Translate find a column index
        /// once in LangArray and then use it on whichever entry matched.
        /// </summary>
        public static List<Dicoline> Dico;



        /// <summary>
        /// 
        /// The actual translation used by Comp@s.
        /// 
        /// </summary>

        public static string Translate(string line, string lang)
        {


            // English comes back untouched when the requested code is "EN" or empty, or when
            // either language array is still null. Both arrays are null before LoadDico has
            // prepared any file. The test is an exact, case-sensitive comparison. A request for
            // "en" is not caught here and goes on to the column search below, where it returns
            // English unless some loaded file declared the code "en".
            if (lang == "EN" || lang == "" || Dicoline.LangArray == null || Dicoline.LanguageArray == null)
                return line;

            // Linear scan in list order that stops at the first entry whose English text matches;
            // the sort done by CreateEmptyDico is not used to speed up the search. Each call costs
            // up to one string comparison per entry. A text missing from the table walks the whole
            // list before falling through to the final return, so untranslated texts are the most
            // expensive requests.
            for (int j = 0; j < Dico.Count; j++)
            {
                // Ordinal, case-sensitive equality. "Normal Mode" and "normal" are different keys.
                // A request with extra or missing spaces, such as "Total Failed Converters"
                // without the trailing space that the Conv key carries, matches nothing and is
                // returned as English.
                if (Dico[j].English == line) // if Translate english sentence
                {

                    // Column index of the requested language within LangArray, with -1 meaning no
                    // loaded file declared that code. It is searched afresh on every call rather
                    // than cached, so it always reflects the arrays left by the most recent
                    // LoadDico run.
                    int k = -1;

                    //find langue
                    for (int l = 0; l < Dicoline.LangArray.Length; l++)
                    {
                        // Codes compare exactly. Worked example: with LangArray {"FR", "DE"} and
                        // lang "DE", slot 0 fails and slot 1 matches, so k becomes 1 and
                        // Translations[1] of the matched entry is used. If two accepted files
                        // declared the same code, break keeps the lower slot, so the file that was
                        // loaded first wins.
                        if (Dicoline.LangArray[l] == lang)
                        {
                            k = l;
                            break;
                        }
                    }
                    // The English text is in the table, but no accepted file declared this
                    // language code, so the caller gets the English text instead of an error. The
                    // language search does not depend on the entry, so any other entry would give
                    // the same -1 and there is nothing more to try.
                    if (k == -1)
                        return line;   // return english if language skipped


                    // An empty string is the placeholder that LoadDico writes into every slot
                    // before reading a file, so it means the file had no line for this text. A
                    // single space is treated the same way. Any other content, including two
                    // spaces or a tab, is returned as the translation. Example: Translations[1] ==
                    // " " gives back the English text, while "Batterie" is returned as it is.
                    if (Dico[j].Translations[k] != "" && Dico[j].Translations[k] != " ")
                        return Dico[j].Translations[k];

                    // The matched entry has no usable translation in this column. Returning here
                    // ends the search at the first match instead of looking further down the list.
                    return line;     // return english if no translation

                }

            }

            // The text is not a key at all. This includes text that was formatted before the call:
            // "Current 3" does not match the key "Current {0}", so a template has to be translated
            // before a number is put into it. Texts that only unscanned classes declare also land
            // here.
            return line;     // return english if no translation

        }













        /// <summary>
        /// Rebuilds Dico from scratch out of the constant texts of eleven nested classes. It must
        /// run before LoadDico, which adds translation columns to the entries created here. Because
        /// the list is replaced, translations loaded earlier leave with the old entries. After a
        /// rebuild, LoadDico has to run again before the new entries carry translation columns.
        /// </summary>
        public static void CreateEmptyDico()
        {
            // A new list object rather than clearing the old one, so any reference to the previous
            // list held elsewhere keeps seeing the old entries unchanged.
            Dico = new List<Dicoline>();
            // The instance is created only so that GetAllVariablesAsArray can read its runtime
            // type. The collected fields are static, so nothing in the object's own state affects
            // the result. The order of these calls does not matter, because the whole list is
            // sorted afterwards.
            List<string> lvars = GetAllVariablesAsArray(new _site());      // all string variables from _site object
            lvars.AddRange(GetAllVariablesAsArray(new DcSyst()));   
            lvars.AddRange(GetAllVariablesAsArray(new _enum()));
            lvars.AddRange(GetAllVariablesAsArray(new Sensact()));
            lvars.AddRange(GetAllVariablesAsArray(new Gen()));
            lvars.AddRange(GetAllVariablesAsArray(new Unit()));
            lvars.AddRange(GetAllVariablesAsArray(new Rect()));
            lvars.AddRange(GetAllVariablesAsArray(new Event()));
            lvars.AddRange(GetAllVariablesAsArray(new ESyst()));
            lvars.AddRange(GetAllVariablesAsArray(new _Remote()));
            // Invert, DcSystConv and Emulate are not scanned here. This method adds their texts
            // only when one of these eleven classes declares the identical text, for example
            // "Serial Number" through Rect or "Energy System" through DcSyst. A new constant class
            // needs its own line here; otherwise this method adds none of its texts, and Translate
            // returns them unchanged.
            lvars.AddRange(GetAllVariablesAsArray(new Conv()));

            // One entry per collected text, with duplicates still included at this point. Worked
            // example: "Serial Number" is declared in Rect, Gen, DcSyst and Conv. Four entries
            // with that text are added here, and the duplicate pass later reduces them to one.
            foreach (string line in lvars)
                Dico.Add(new Dicoline(line));

            // Sorting by English text places identical texts side by side, which
            // DicoRemoveOneFloat relies on because it only compares neighbours. String.CompareTo
            // is culture-sensitive, so the order follows the current culture's rules rather than
            // raw character codes. Translate scans linearly and does not depend on that order.
            Dico.Sort(delegate(Dicoline line1, Dicoline line2) { return line1.English.CompareTo(line2.English); }); // sort dico

            // Each call removes at most one duplicate and then restarts from the beginning of the
            // list. The loop therefore runs once per removed entry, plus one final call that finds
            // nothing. Worked example: four adjacent "Serial Number" entries take three calls that
            // return true; once no other duplicates remain, a last call returns false.
            while (DicoRemoveOneFloat())
            {
                // remove doubles
            }




        }

        /// <summary>
        /// Looks for the first pair of neighbouring entries with equal English text, removes one of
        /// them and returns true. It returns false when no two neighbours are equal. It assumes
        /// Dico is sorted, as CreateEmptyDico leaves it, because equal texts separated by another
        /// entry are never compared with each other.
        /// </summary>
        public static bool DicoRemoveOneFloat()
        {
            // The bound Count - 1 keeps i + 1 inside the list. An empty or one-entry list skips
            // the loop and returns false at once. Dico itself must not be null.
            for (int i = 0; i < Dico.Count - 1; i++)
            {
                if (Dico[i + 1].English == Dico[i].English)
                {
                    // Remove uses the list's equality test, so one of the two matching entries is
                    // deleted. Returning at once is needed because removal shifts every later
                    // index down by one, and carrying on with the same i would leave the entry
                    // that moved into i + 1 uncompared.
                    Dico.Remove(Dico[i + 1]);
                    return true;
                }

            }
            return false;
        }

        /// <summary>
        /// Fills one translation column per accepted CSV file in the user translation folder. A
        /// file is accepted when its first line is "#LANGUAGE;" followed by a display name and its
        /// second line is "#LANG;" followed by a code. Every further line of the form
        /// English;translation fills the entry with that English text. A rejected or unreadable
        /// file is not counted, and the next file reuses its column. Each run restarts at column 0,
        /// replacing earlier columns. Dico must already have been built by CreateEmptyDico.
        /// </summary>
        public static void LoadDico()
        {

            // The separators are literal backslashes added to the text of
            // CompasStaticVars.FlashPath, so the folder sits under that base path.
            string path = CompasStaticVars.FlashPath + "\\user\\translation";

            // Without the folder nothing changes. The language arrays and every Translations array
            // keep whatever an earlier run left, or stay null, in which case Translate keeps
            // returning English.
            if (!Directory.Exists(path))
                return;

            // All file names are listed here, not only CSV files; the suffix test below filters
            // them. The order of the names is not guaranteed, so the column a language gets can
            // change between runs. Translate locates columns by code, so lookups are not affected
            // by that order.
            string[] files = Directory.GetFiles(path);

            // One more than the number of files accepted so far; the column being filled is always
            // n_langue_ok - 1. Worked example: after two accepted files it is 3, so the third file
            // fills column 2. It only grows when a file passes, so a rejected file's column is
            // handed to the next file.
            int n_langue_ok = 1;

            foreach (string lDictionary in files)
            {
                // Case-sensitive suffix test. "fr.csv" is read, while "FR.CSV" and files of any
                // other type are skipped without affecting the column count.
                if (lDictionary.EndsWith(".csv"))
                {
                    // Cleared when a header is missing or empty, or when any exception is thrown.
                    // Only a file that keeps it set is counted as an accepted language.
                    bool valid_langue = true;

                    try
                    {
                        // The reader is opened before any array is resized, so a file that cannot
                        // be opened goes straight to the catch block and leaves every array
                        // exactly as it was. UTF-8 is used for decoding.
                        StreamReader lStream = new StreamReader(lDictionary, System.Text.Encoding.UTF8);
                        // Column 0 is being filled here. Either this is the first CSV file of the
                        // run, or every earlier file was rejected. Both language arrays and every
                        // entry's Translations are replaced by one-element arrays, which also
                        // discards the columns of any previous LoadDico run.
                        if (n_langue_ok == 1)
                        {
                            // LanguageArray receives the display name from the "#LANGUAGE;" line
                            // and LangArray the code from the "#LANG;" line. Translate searches
                            // only LangArray.
                            Dicoline.LanguageArray = new string[1];
                            Dicoline.LangArray = new string[1];
                            for (int i = 0; i < Dico.Count; i++)
                            {
                                // Each entry gets a fresh array, with "" meaning no translation
                                // yet. Entries that the file never mentions keep that value, and
                                // Translate treats it as missing.
                                Dico[i].Translations = new string[1];
                                Dico[i].Translations[0] = "";
                            }



                        }
                        else
                        {
                            // Grows the code array to n_langue_ok elements and keeps the earlier
                            // codes. Worked example: with n_langue_ok at 3 after two accepted
                            // files, the two codes are copied into a three-element array. When the
                            // previous file was rejected, the array already has n_langue_ok
                            // elements, so the copy keeps the same size and that column is reused.
                            string[] newlangarray = new string[n_langue_ok];
                            // CopyTo needs a destination at least as long as the source. That
                            // holds here because the existing array always has n_langue_ok - 1 or
                            // n_langue_ok elements.
                            Dicoline.LangArray.CopyTo(newlangarray, 0);
                            Dicoline.LangArray = newlangarray;
                            newlangarray = new string[n_langue_ok];
                            Dicoline.LanguageArray.CopyTo(newlangarray, 0);
                            // The display-name array grows the same way, so both arrays keep one
                            // element per column and index i in one refers to the same file as
                            // index i in the other.
                            Dicoline.LanguageArray = newlangarray;

                            for (int i = 0; i < Dico.Count; i++)
                            {
                                // Each entry grows in the same way, so every Translations array
                                // stays as long as LangArray. Translate depends on this when it
                                // applies the column index found in LangArray to whichever entry
                                // matched.
                                string[] newarray = new string[n_langue_ok];
                                Dico[i].Translations.CopyTo(newarray, 0);
                                Dico[i].Translations = newarray;
                                // The new column starts empty. This also wipes translations that a
                                // rejected file left behind in a reused column. The name and code
                                // slots of such a column are replaced only when this file's own
                                // header lines are read.
                                Dico[i].Translations[n_langue_ok - 1] = "";
                            }
                        }

                        string lLine = "";

                        // The first line must carry the display name; a file whose first line is
                        // anything else is rejected. Worked example: "#LANGUAGE;French" passes and
                        // stores "French" as the column's display name.
                        if (((lLine = lStream.ReadLine()) != null))
                        {
                            if (lLine.StartsWith("#LANGUAGE;"))
                            {
                                // Everything after the ten-character prefix is kept, including
                                // spaces; nothing is trimmed.
                                Dicoline.LanguageArray[n_langue_ok - 1] = lLine.Substring("#LANGUAGE;".Length);
                                // A header with nothing after the prefix counts as corrupt and
                                // rejects the whole file.
                                if (Dicoline.LanguageArray[n_langue_ok - 1] == "")
                                    valid_langue = false;  // language corrupt
                            }
                            else
                                valid_langue = false;   // no language

                        }
                        // ReadLine runs before the flag is tested, so the second line is consumed
                        // even for a rejected file. That has no effect, because nothing more from
                        // that file is written into the column.
                        if (((lLine = lStream.ReadLine()) != null) && valid_langue)
                        {
                            if (lLine.StartsWith("#LANG;"))
                            {
                                // The code after the six-character prefix becomes the value that
                                // Translate compares with its lang argument, exactly and
                                // case-sensitively. "#LANG;FR" serves requests for "FR" but not
                                // for "fr".
                                Dicoline.LangArray[n_langue_ok - 1] = lLine.Substring("#LANG;".Length);
                                if (Dicoline.LangArray[n_langue_ok - 1] == "")
                                    valid_langue = false; // Lang corrupt

                            }
                            else
                                valid_langue = false;  // no lang

                        }


                        // Reads body lines until end of file. As with the header, ReadLine is
                        // evaluated before the flag, and a rejected file never enters this loop.
                        while ((((lLine = lStream.ReadLine()) != null)) && valid_langue)
                        {

                            // Only the first semicolon splits the line, so the English part cannot
                            // contain a semicolon while the translation can. Worked example:
                            // "Battery;Batterie;x" gives the English text "Battery" and the
                            // translation "Batterie;x".
                            int m = lLine.IndexOf(";");

                            // Lines without a semicolon, including blank lines, are skipped
                            // without rejecting the file.
                            if (m != -1)
                            {
                                // No trimming is done. "Battery ;Batterie" yields "Battery " with
                                // a trailing space, which matches no key. A key that really ends
                                // in a space, such as "Total Failed Converters ", needs that space
                                // written in the file.
                                string lTermEn = lLine.Substring(0, m);
                                string lTermLo = lLine.Substring(m + 1);

                                // Each body line searches the whole table. An English text with no
                                // entry is ignored silently. If the same English text appears on
                                // several lines, each line overwrites the one before, so the last
                                // line wins.
                                for (int i = 0; i < Dico.Count; i++)
                                {
                                    if (Dico[i].English == lTermEn)
                                    {
                                        // An empty translation is stored as it is, and Translate
                                        // then treats it as missing and returns English.
                                        Dico[i].Translations[n_langue_ok - 1] = lTermLo;
                                        break;
                                    }
                                }
                            }

                        }


                        // Closes the reader once the last line has been read or the file has been
                        // rejected by its headers.
                        lStream.Close();
                    }
                    catch (Exception)
                    {
                        // Any exception rejects the file. If it happened after the column was
                        // prepared, partial translations stay in that column until the next file's
                        // growth step clears it.
                        valid_langue = false;  // file corrupt
                    }

                    // Only an accepted file moves later files on to a new column.
                    if (valid_langue)
                        n_langue_ok++;

                }

            }
        }





        /// <summary>
        /// Return list of string from all constant class. run with empty classe, retrun template
        /// obj must be of the class to scan
        /// </summary>
        public static List<string> GetAllVariablesAsArray(object anObject)
        {
            // Texts are collected in the order that reflection reports the fields. That order is
            // not guaranteed, which does no harm here because CreateEmptyDico sorts the result.
            List<string> lAllVariables = new List<string>();
            // A null argument throws here, because the type is read from the object itself.
            Type type = anObject.GetType();
            // With no binding flags, GetFields returns public instance and static fields,
            // including those declared in other parts of a partial class. Private fields and the
            // fields of nested classes are not returned.
            System.Reflection.FieldInfo[] myFieldInfo = type.GetFields();
            foreach (System.Reflection.FieldInfo fi in myFieldInfo)
            {
                // Exact type comparison. A string field or a field of any other type is skipped
                // even if it holds readable text, so a constant must be declared as StrPtr to
                // become a key.
                if (fi.FieldType == typeof(Features.Strings.StrPtr))
                {
                    // For a static field, the instance passed to GetValue is ignored. The value is
                    // cast to StrPtr and turned into a string through the conversion that StrPtr
                    // defines.
                    string lId = (Features.Strings.StrPtr)fi.GetValue(anObject);  // value = constant value
                    // Null and empty texts are skipped, so the table never holds an entry whose
                    // key is empty.
                    if (!string.IsNullOrEmpty(lId))
                    {
                        lAllVariables.Add(lId);
                    }
                }
            }
            return lAllVariables;
        }








        #region "String definition" "Inverter"
        public partial class Invert
        {
            /// <summary>
            /// CreateEmptyDico creates no Invert instance, so it adds none of these texts by way of
            /// this class. Translate returns such a text unchanged unless a scanned class declares
            /// the same text. Among this class's texts, only "Serial Number" gets into the table
            /// through another class.
            /// </summary>
            public static readonly Features.Strings.StrPtr NeedToUpdateShelfConfig = Features.Strings.StrPtr.New("Need To Update Shelf Config");
            public static readonly Features.Strings.StrPtr ManuallyOff = Features.Strings.StrPtr.New("Manually Off");
            public static readonly Features.Strings.StrPtr VacInTooLow = Features.Strings.StrPtr.New("Vac In Too Low");
            public static readonly Features.Strings.StrPtr VacInTooHigh = Features.Strings.StrPtr.New("Vac In Too High");
            /// <summary>
            /// The field name spells the digit out, but the text keeps "1". A translation file must
            /// reproduce the text, not the field name.
            /// </summary>
            public static readonly Features.Strings.StrPtr DigInputOneFailure = Features.Strings.StrPtr.New("Digital Input 1 Failure");
            public static readonly Features.Strings.StrPtr DigInputTwoFailure = Features.Strings.StrPtr.New("Digital Input 2 Failure");
            public static readonly Features.Strings.StrPtr RedundancyLost = Features.Strings.StrPtr.New("Redundancy Lost");
            /// <summary>
            /// The plus sign is ordinary text. Only a semicolon would matter to the translation
            /// file format, so nothing needs escaping.
            /// </summary>
            public static readonly Features.Strings.StrPtr RedundancyPlusOneLost = Features.Strings.StrPtr.New("Redundancy +1 Lost");
            public static readonly Features.Strings.StrPtr SystemSaturated = Features.Strings.StrPtr.New("System Saturated");
            public static readonly Features.Strings.StrPtr MainSourceLost = Features.Strings.StrPtr.New("Main Source Lost");
            public static readonly Features.Strings.StrPtr SecondarySourceLost = Features.Strings.StrPtr.New("Secondary Source Lost");
            public static readonly Features.Strings.StrPtr TTwoSBusFailure = Features.Strings.StrPtr.New("T2S Bus Failure");
            public static readonly Features.Strings.StrPtr TTwoSFailure = Features.Strings.StrPtr.New("T2S Failure");
            public static readonly Features.Strings.StrPtr LogNearlyFull = Features.Strings.StrPtr.New("Log Nearly Full");
            public static readonly Features.Strings.StrPtr UnknownError = Features.Strings.StrPtr.New("Unknown Error");
            public static readonly Features.Strings.StrPtr UpdateConfiguration = Features.Strings.StrPtr.New("Update Configuration");
            public static readonly Features.Strings.StrPtr TurnOnModule = Features.Strings.StrPtr.New("Turn On Module");
            public static readonly Features.Strings.StrPtr TurnOffModule = Features.Strings.StrPtr.New("Turn Off Module");
            public static readonly Features.Strings.StrPtr TSIInverter = Features.Strings.StrPtr.New("TSI Inverter");
            /// <summary>
            /// The only text of this class that scanned classes also declare (Rect, Gen, DcSyst and
            /// Conv), so it is the one Invert text with a table entry and a translation.
            /// </summary>
            public static readonly Features.Strings.StrPtr SerialNumber = Features.Strings.StrPtr.New("Serial Number");
            public static readonly Features.Strings.StrPtr Satus = Features.Strings.StrPtr.New("Satus");
            public static readonly Features.Strings.StrPtr InputFrequency = Features.Strings.StrPtr.New("Input Frequency");
            public static readonly Features.Strings.StrPtr ACInputGroups = Features.Strings.StrPtr.New("AC Input Groups");
            public static readonly Features.Strings.StrPtr DCInputGroups = Features.Strings.StrPtr.New("DC Input Groups");
            public static readonly Features.Strings.StrPtr ACOutputGroups = Features.Strings.StrPtr.New("AC Output Groups");

        }
        #endregion


        #region "String definition" "Unit"
        /// <summary>
        /// General > Comon vars 
        /// </summary>
        public class Unit
        {
            /// <summary>
            /// Unit is scanned by CreateEmptyDico, so every text here becomes a key. Keys are
            /// case-sensitive, so "degree C" and a request for "Degree C" are different.
            /// </summary>
            public static readonly Features.Strings.StrPtr DegreeCelcius = Features.Strings.StrPtr.New("degree C");
            public static readonly Features.Strings.StrPtr DegreeKelvin = Features.Strings.StrPtr.New("degree K");
            /// <summary>
            /// The key is "degree" in lower case. No scanned class declares a capitalised "Degree",
            /// so a capitalised request is returned untranslated.
            /// </summary>
            public static readonly Features.Strings.StrPtr Degree = Features.Strings.StrPtr.New("degree");
            public static readonly Features.Strings.StrPtr Volt = Features.Strings.StrPtr.New("Volt");
            public static readonly Features.Strings.StrPtr mVolt = Features.Strings.StrPtr.New("mVolt");
            public static readonly Features.Strings.StrPtr Ampere = Features.Strings.StrPtr.New("Ampere");
            public static readonly Features.Strings.StrPtr mAmpere = Features.Strings.StrPtr.New("mAmpere");
            public static readonly Features.Strings.StrPtr Watt = Features.Strings.StrPtr.New("Watt");
            public static readonly Features.Strings.StrPtr RPM = Features.Strings.StrPtr.New("RPM");
            /// <summary>
            /// A one-character key. Its translation line reads "%;" followed by the translated
            /// symbol.
            /// </summary>
            public static readonly Features.Strings.StrPtr percent = Features.Strings.StrPtr.New("%");
            public static readonly Features.Strings.StrPtr day = Features.Strings.StrPtr.New("day");
            public static readonly Features.Strings.StrPtr hour = Features.Strings.StrPtr.New("hour");
            public static readonly Features.Strings.StrPtr minute = Features.Strings.StrPtr.New("minute");
            public static readonly Features.Strings.StrPtr second = Features.Strings.StrPtr.New("second");
            public static readonly Features.Strings.StrPtr millisecond = Features.Strings.StrPtr.New("millisecond");
            public static readonly Features.Strings.StrPtr kiloJoule = Features.Strings.StrPtr.New("kJ");
            public static readonly Features.Strings.StrPtr AmpereSecond = Features.Strings.StrPtr.New("As");
            public static readonly Features.Strings.StrPtr AmpereHour = Features.Strings.StrPtr.New("Ah");
            public static readonly Features.Strings.StrPtr KiloByte = Features.Strings.StrPtr.New("Kb");
            /// <summary>
            /// The slash is ordinary text in the key. A translation line reads "mV/degree;"
            /// followed by the translation.
            /// </summary>
            public static readonly Features.Strings.StrPtr mVbyDegreeC = Features.Strings.StrPtr.New("mV/degree");
            public static readonly Features.Strings.StrPtr kWh = Features.Strings.StrPtr.New("kWh");
        }
        #endregion
        #region "String definition" "Rect"
        /// <summary>
        /// Rectifier
        /// </summary>
        public partial class Rect
        {
            /// <summary>
            /// Rect is scanned. Many of its texts repeat in DcSyst and Conv, and after duplicate
            /// removal they share one entry, so one translation line changes the wording for every
            /// class that declares that text.
            /// </summary>
            public static readonly Features.Strings.StrPtr Rectifier = Features.Strings.StrPtr.New("Rectifier");
            /// <summary>
            /// "Product Info" is also declared by DcSyst and Conv. The three collected copies
            /// collapse into one entry.
            /// </summary>
            public static readonly Features.Strings.StrPtr ProductInfo = Features.Strings.StrPtr.New("Product Info");
            public static readonly Features.Strings.StrPtr ProductName = Features.Strings.StrPtr.New("Product Name");
            public static readonly Features.Strings.StrPtr HardwareReference = Features.Strings.StrPtr.New("Hardware Reference");
            public static readonly Features.Strings.StrPtr HardwareRevision = Features.Strings.StrPtr.New("Hardware Revision");
            public static readonly Features.Strings.StrPtr SoftwareReference = Features.Strings.StrPtr.New("Software Reference");
            public static readonly Features.Strings.StrPtr SoftwareRevision = Features.Strings.StrPtr.New("Software Revision");
            /// <summary>
            /// The same text as in Gen, DcSyst and Conv, so it shares the single "Serial Number"
            /// entry.
            /// </summary>
            public static readonly Features.Strings.StrPtr SerialNumber = Features.Strings.StrPtr.New("Serial Number");
            public static readonly Features.Strings.StrPtr ManufacturingID = Features.Strings.StrPtr.New("Manufacturing ID");
            public static readonly Features.Strings.StrPtr ManufacturingDate = Features.Strings.StrPtr.New("Manufacturing Date");
            // Alarmes
            public static readonly Features.Strings.StrPtr ACFailure = Features.Strings.StrPtr.New("AC Failure");
            public static readonly Features.Strings.StrPtr DCFailure = Features.Strings.StrPtr.New("DC Failure");
            public static readonly Features.Strings.StrPtr OverTemperature = Features.Strings.StrPtr.New("Over Temperature");
            public static readonly Features.Strings.StrPtr RemoteOff = Features.Strings.StrPtr.New("Remote Off");
            /// <summary>
            /// Conv declares identical output texts (Output Current, Output Power, Output Voltage
            /// and their Max forms, plus Output, Input and Input Voltage), so both classes are
            /// served by the same entries.
            /// </summary>
            public static readonly Features.Strings.StrPtr OutputCurrent = Features.Strings.StrPtr.New("Output Current");
            public static readonly Features.Strings.StrPtr OutputPower = Features.Strings.StrPtr.New("Output Power");
            public static readonly Features.Strings.StrPtr OutputVoltage = Features.Strings.StrPtr.New("Output Voltage");
            public static readonly Features.Strings.StrPtr OutputCurrentMax = Features.Strings.StrPtr.New("Output Current Max");
            public static readonly Features.Strings.StrPtr OutputPowerMax = Features.Strings.StrPtr.New("Output Power Max");
            public static readonly Features.Strings.StrPtr Output = Features.Strings.StrPtr.New("Output");
            public static readonly Features.Strings.StrPtr Input = Features.Strings.StrPtr.New("Input");
            public static readonly Features.Strings.StrPtr InputVoltage = Features.Strings.StrPtr.New("Input Voltage");
            public static readonly Features.Strings.StrPtr General = Features.Strings.StrPtr.New("General");
            /// <summary>
            /// "Temperature" is also declared by Conv and DcSyst, and one entry serves all three.
            /// </summary>
            public static readonly Features.Strings.StrPtr Temperature = Features.Strings.StrPtr.New("Temperature");
            public static readonly Features.Strings.StrPtr TemperatureMaxReached = Features.Strings.StrPtr.New("Temperature Max Reached");
            public static readonly Features.Strings.StrPtr FanSpeed = Features.Strings.StrPtr.New("Fan Speed");
            public static readonly Features.Strings.StrPtr PowerRating = Features.Strings.StrPtr.New("Power Rating");
            public static readonly Features.Strings.StrPtr ServiceTime = Features.Strings.StrPtr.New("Service Time");
            public static readonly Features.Strings.StrPtr ThermalAgingTime = Features.Strings.StrPtr.New("Thermal Aging Time");
            public static readonly Features.Strings.StrPtr ConvertedEnergy = Features.Strings.StrPtr.New("Converted Energy");
            public static readonly Features.Strings.StrPtr ACHigh = Features.Strings.StrPtr.New("AC High");
            public static readonly Features.Strings.StrPtr ShortError = Features.Strings.StrPtr.New("Short Error");
            public static readonly Features.Strings.StrPtr FanError = Features.Strings.StrPtr.New("Fan Error");
            /// <summary>
            /// A sentence-length key with no final period. A translation line must repeat it
            /// exactly, including case and spacing, for the lookup to match.
            /// </summary>
            public static readonly Features.Strings.StrPtr FanFailHelp = Features.Strings.StrPtr.New("One or more fans has stopped working");
            public static readonly Features.Strings.StrPtr DeratingError = Features.Strings.StrPtr.New("Derating Error");
            public static readonly Features.Strings.StrPtr ACDerating = Features.Strings.StrPtr.New("AC Derating");
            public static readonly Features.Strings.StrPtr ThermalDerating = Features.Strings.StrPtr.New("Thermal Derating");
            /// <summary>
            /// "Battery Test" also appears in DcSyst and _enum, so this text is collected three
            /// times before the duplicate pass keeps one.
            /// </summary>
            public static readonly Features.Strings.StrPtr BatteryTest = Features.Strings.StrPtr.New("Battery Test");
        }
        #endregion

        #region "String definition" Sensact
        /// <summary>
        /// Sensact
        /// </summary>
        public partial class Sensact
        {
            /// <summary>
            /// Sensact is scanned. Its numbered families (inputs, temperatures, shunts, pulse
            /// counters, relays) give one key per number, and each key needs its own translation
            /// line.
            /// </summary>
            public static readonly Features.Strings.StrPtr SensorsAndActuators = Features.Strings.StrPtr.New("Sensors And Actuators");
            public static readonly Features.Strings.StrPtr SensorsAndActuatorsStarted = Features.Strings.StrPtr.New("Sensors And Actuators started");
            public static readonly Features.Strings.StrPtr CabinetTemperatureHigh = Features.Strings.StrPtr.New("Cabinet Temperature High");
            public static readonly Features.Strings.StrPtr CabinetTemperatureLow = Features.Strings.StrPtr.New("Cabinet Temperature Low");
            public static readonly Features.Strings.StrPtr CabinetTemperatureSensorFail = Features.Strings.StrPtr.New("Cabinet Temperature Sensor Fail");
            public static readonly Features.Strings.StrPtr CabinetHumidityHigh = Features.Strings.StrPtr.New("Cabinet Humidity High");
            public static readonly Features.Strings.StrPtr CabinetHumidityLow = Features.Strings.StrPtr.New("Cabinet Humidity Low");
            public static readonly Features.Strings.StrPtr WaterDetectionAlarm = Features.Strings.StrPtr.New("Water Detection Alarm");
            public static readonly Features.Strings.StrPtr TiltXAlarm = Features.Strings.StrPtr.New("Tilt X Alarm");
            public static readonly Features.Strings.StrPtr TiltYAlarm = Features.Strings.StrPtr.New("Tilt Y Alarm");
            public static readonly Features.Strings.StrPtr VandalismAlarm = Features.Strings.StrPtr.New("Vandalism Alarm");
            public static readonly Features.Strings.StrPtr BadgeReaderFailure = Features.Strings.StrPtr.New("Badge Reader Failure");
            public static readonly Features.Strings.StrPtr GeneralInput = Features.Strings.StrPtr.New("General Input");
            /// <summary>
            /// Numbered texts are separate keys. No template covers the General Input family, so
            /// each of the 24 numbers needs its own line in a translation file, in addition to the
            /// unnumbered "General Input".
            /// </summary>
            public static readonly Features.Strings.StrPtr GeneralInput1 = Features.Strings.StrPtr.New("General Input 1");
            public static readonly Features.Strings.StrPtr GeneralInput2 = Features.Strings.StrPtr.New("General Input 2");
            public static readonly Features.Strings.StrPtr GeneralInput3 = Features.Strings.StrPtr.New("General Input 3");

            public static readonly Features.Strings.StrPtr GeneralInput4 = Features.Strings.StrPtr.New("General Input 4");
            public static readonly Features.Strings.StrPtr GeneralInput5 = Features.Strings.StrPtr.New("General Input 5");
            public static readonly Features.Strings.StrPtr GeneralInput6 = Features.Strings.StrPtr.New("General Input 6");
            public static readonly Features.Strings.StrPtr GeneralInput7 = Features.Strings.StrPtr.New("General Input 7");
            public static readonly Features.Strings.StrPtr GeneralInput8 = Features.Strings.StrPtr.New("General Input 8");
            public static readonly Features.Strings.StrPtr GeneralInput9 = Features.Strings.StrPtr.New("General Input 9");
            public static readonly Features.Strings.StrPtr GeneralInput10 = Features.Strings.StrPtr.New("General Input 10");
            public static readonly Features.Strings.StrPtr GeneralInput11 = Features.Strings.StrPtr.New("General Input 11");
            public static readonly Features.Strings.StrPtr GeneralInput12 = Features.Strings.StrPtr.New("General Input 12");
            public static readonly Features.Strings.StrPtr GeneralInput13 = Features.Strings.StrPtr.New("General Input 13");
            public static readonly Features.Strings.StrPtr GeneralInput14 = Features.Strings.StrPtr.New("General Input 14");
            public static readonly Features.Strings.StrPtr GeneralInput15 = Features.Strings.StrPtr.New("General Input 15");
            public static readonly Features.Strings.StrPtr GeneralInput16 = Features.Strings.StrPtr.New("General Input 16");
            public static readonly Features.Strings.StrPtr GeneralInput17 = Features.Strings.StrPtr.New("General Input 17");
            public static readonly Features.Strings.StrPtr GeneralInput18 = Features.Strings.StrPtr.New("General Input 18");
            public static readonly Features.Strings.StrPtr GeneralInput19 = Features.Strings.StrPtr.New("General Input 19");
            public static readonly Features.Strings.StrPtr GeneralInput20 = Features.Strings.StrPtr.New("General Input 20");
            public static readonly Features.Strings.StrPtr GeneralInput21 = Features.Strings.StrPtr.New("General Input 21");
            public static readonly Features.Strings.StrPtr GeneralInput22 = Features.Strings.StrPtr.New("General Input 22");
            public static readonly Features.Strings.StrPtr GeneralInput23 = Features.Strings.StrPtr.New("General Input 23");
            public static readonly Features.Strings.StrPtr GeneralInput24 = Features.Strings.StrPtr.New("General Input 24");



            public static readonly Features.Strings.StrPtr Door1Open = Features.Strings.StrPtr.New("Door 1 Open");
            public static readonly Features.Strings.StrPtr Door2Open = Features.Strings.StrPtr.New("Door 2 Open");
            public static readonly Features.Strings.StrPtr Door3Open = Features.Strings.StrPtr.New("Door 3 Open");
            public static readonly Features.Strings.StrPtr Door4Open = Features.Strings.StrPtr.New("Door 4 Open");

            /// <summary>
            /// A key that holds the literal placeholder {0}. Translate matches this text only
            /// before a number is put into it. A caller that formats first, producing "Output Relay
            /// 2 Boolan Condition", gets that string back untranslated, because no key holds it.
            /// </summary>
            public static readonly Features.Strings.StrPtr OutputRelayXBoolanCondition = Features.Strings.StrPtr.New("Output Relay {0} Boolan Condition");
            public static readonly Features.Strings.StrPtr OutputRelayXNormalState = Features.Strings.StrPtr.New("Output Relay {0} Normal State");

            /// <summary>
            /// The spelling "Boolan" here and "Boolean" in DcSyst's dry-alarm texts make distinct
            /// keys, and a translation file has to use each spelling exactly as it is declared.
            /// </summary>
            public static readonly Features.Strings.StrPtr DigitalOutputRelay1EnergizedBoolanCondition = Features.Strings.StrPtr.New("Digital Output Relay 1 Energized Boolan Condition");
            public static readonly Features.Strings.StrPtr DigitalOutputRelay2EnergizedBoolanCondition = Features.Strings.StrPtr.New("Digital Output Relay 2 Energized Boolan Condition");
            public static readonly Features.Strings.StrPtr DigitalOutputRelay3EnergizedBoolanCondition = Features.Strings.StrPtr.New("Digital Output Relay 3 Energized Boolan Condition");
            public static readonly Features.Strings.StrPtr DigitalOutputRelay4EnergizedBoolanCondition = Features.Strings.StrPtr.New("Digital Output Relay 4 Energized Boolan Condition");
            public static readonly Features.Strings.StrPtr DigitalOutputRelay5EnergizedBoolanCondition = Features.Strings.StrPtr.New("Digital Output Relay 5 Energized Boolan Condition");
            public static readonly Features.Strings.StrPtr DigitalOutputRelay6EnergizedBoolanCondition = Features.Strings.StrPtr.New("Digital Output Relay 6 Energized Boolan Condition");
            public static readonly Features.Strings.StrPtr DigitalOutputRelay7EnergizedBoolanCondition = Features.Strings.StrPtr.New("Digital Output Relay 7 Energized Boolan Condition");
            public static readonly Features.Strings.StrPtr DigitalOutputRelay8EnergizedBoolanCondition = Features.Strings.StrPtr.New("Digital Output Relay 8 Energized Boolan Condition");
            public static readonly Features.Strings.StrPtr DigitalOutputRelay9EnergizedBoolanCondition = Features.Strings.StrPtr.New("Digital Output Relay 9 Energized Boolan Condition");
            public static readonly Features.Strings.StrPtr DigitalOutputRelay10EnergizedBoolanCondition = Features.Strings.StrPtr.New("Digital Output Relay 10 Energized Boolan Condition");
            public static readonly Features.Strings.StrPtr DigitalOutputs = Features.Strings.StrPtr.New("Digital Outputs");

            public static readonly Features.Strings.StrPtr CabinetTemperature = Features.Strings.StrPtr.New("Cabinet Temperature");
            public static readonly Features.Strings.StrPtr TemperatureSensor = Features.Strings.StrPtr.New("Temperature Sensor");
            /// <summary>
            /// "Temperature 1" and "Temperature 2" are also declared by DcSyst and share entries
            /// with it; "Temperature 3" to "Temperature 8" exist only here.
            /// </summary>
            public static readonly Features.Strings.StrPtr Temperature1 = Features.Strings.StrPtr.New("Temperature 1");
            public static readonly Features.Strings.StrPtr Temperature2 = Features.Strings.StrPtr.New("Temperature 2");
            public static readonly Features.Strings.StrPtr Temperature3 = Features.Strings.StrPtr.New("Temperature 3");
            public static readonly Features.Strings.StrPtr Temperature4 = Features.Strings.StrPtr.New("Temperature 4");
            public static readonly Features.Strings.StrPtr Temperature5 = Features.Strings.StrPtr.New("Temperature 5");
            public static readonly Features.Strings.StrPtr Temperature6 = Features.Strings.StrPtr.New("Temperature 6");
            public static readonly Features.Strings.StrPtr Temperature7 = Features.Strings.StrPtr.New("Temperature 7");
            public static readonly Features.Strings.StrPtr Temperature8 = Features.Strings.StrPtr.New("Temperature 8");

            public static readonly Features.Strings.StrPtr CurrentSensor = Features.Strings.StrPtr.New("Current Sensor");
            /// <summary>
            /// Shunts 1 to 8 give eight separate keys, and the unnumbered "Current Sensor" heading
            /// above is a key of its own.
            /// </summary>
            public static readonly Features.Strings.StrPtr Shunt1 = Features.Strings.StrPtr.New("Shunt 1");
            public static readonly Features.Strings.StrPtr Shunt2 = Features.Strings.StrPtr.New("Shunt 2");
            public static readonly Features.Strings.StrPtr Shunt3 = Features.Strings.StrPtr.New("Shunt 3");
            public static readonly Features.Strings.StrPtr Shunt4 = Features.Strings.StrPtr.New("Shunt 4");
            public static readonly Features.Strings.StrPtr Shunt5 = Features.Strings.StrPtr.New("Shunt 5");
            public static readonly Features.Strings.StrPtr Shunt6 = Features.Strings.StrPtr.New("Shunt 6");
            public static readonly Features.Strings.StrPtr Shunt7 = Features.Strings.StrPtr.New("Shunt 7");
            public static readonly Features.Strings.StrPtr Shunt8 = Features.Strings.StrPtr.New("Shunt 8");

            public static readonly Features.Strings.StrPtr VoltageSensor = Features.Strings.StrPtr.New("Voltage Sensor");
            public static readonly Features.Strings.StrPtr Voltage1 = Features.Strings.StrPtr.New("Voltage 1");
            public static readonly Features.Strings.StrPtr Voltage2 = Features.Strings.StrPtr.New("Voltage 2");
            public static readonly Features.Strings.StrPtr Voltage3 = Features.Strings.StrPtr.New("Voltage 3");
            public static readonly Features.Strings.StrPtr Voltage4 = Features.Strings.StrPtr.New("Voltage 4");
            public static readonly Features.Strings.StrPtr Voltage5V1 = Features.Strings.StrPtr.New("Voltage 5V 1");
            public static readonly Features.Strings.StrPtr Voltage5V2 = Features.Strings.StrPtr.New("Voltage 5V 2");

            /// <summary>
            /// The hyphen and digits are plain text in the key; only a semicolon would split a
            /// translation line.
            /// </summary>
            public static readonly Features.Strings.StrPtr Current420MaSensor = Features.Strings.StrPtr.New("Current 4-20mA Sensor");
            public static readonly Features.Strings.StrPtr Current420Ma1 = Features.Strings.StrPtr.New("Current 4-20mA 1");
            public static readonly Features.Strings.StrPtr Current420Ma2 = Features.Strings.StrPtr.New("Current 4-20mA 2");

            public static readonly Features.Strings.StrPtr PulseCounter = Features.Strings.StrPtr.New("Pulse Counter");
            public static readonly Features.Strings.StrPtr PulseCounter1 = Features.Strings.StrPtr.New("Pulse Counter 1");
            public static readonly Features.Strings.StrPtr PulseCounter2 = Features.Strings.StrPtr.New("Pulse Counter 2");
            public static readonly Features.Strings.StrPtr PulseCounter3 = Features.Strings.StrPtr.New("Pulse Counter 3");
            public static readonly Features.Strings.StrPtr PulseCounter4 = Features.Strings.StrPtr.New("Pulse Counter 4");
            public static readonly Features.Strings.StrPtr PulseCounter5 = Features.Strings.StrPtr.New("Pulse Counter 5");
            public static readonly Features.Strings.StrPtr PulseCounter6 = Features.Strings.StrPtr.New("Pulse Counter 6");

            public static readonly Features.Strings.StrPtr RelativeHumidity = Features.Strings.StrPtr.New("Relative Humidity");
            public static readonly Features.Strings.StrPtr TiltX = Features.Strings.StrPtr.New("Tilt X");
            public static readonly Features.Strings.StrPtr TiltY = Features.Strings.StrPtr.New("Tilt Y");
            public static readonly Features.Strings.StrPtr VandalismScore = Features.Strings.StrPtr.New("Vandalism Score");
            public static readonly Features.Strings.StrPtr LastUidBadgeReader = Features.Strings.StrPtr.New("Last UID Badge Reader");
            public static readonly Features.Strings.StrPtr LastTimeBadgeReader = Features.Strings.StrPtr.New("Last Time Badge Reader");
            public static readonly Features.Strings.StrPtr Lock1Open = Features.Strings.StrPtr.New("Lock 1 Open");
            public static readonly Features.Strings.StrPtr Lock1Enabled = Features.Strings.StrPtr.New("Lock 1 Enabled");
            public static readonly Features.Strings.StrPtr Lock2Open = Features.Strings.StrPtr.New("Lock 2 Open");
            public static readonly Features.Strings.StrPtr Lock2Enabled = Features.Strings.StrPtr.New("Lock 2 Enabled");
            public static readonly Features.Strings.StrPtr BadgeReader = Features.Strings.StrPtr.New("Badge Reader");
            public static readonly Features.Strings.StrPtr Door1 = Features.Strings.StrPtr.New("Door 1");
            public static readonly Features.Strings.StrPtr Door2 = Features.Strings.StrPtr.New("Door 2");
            public static readonly Features.Strings.StrPtr TiltXHigh = Features.Strings.StrPtr.New("Tilt X High");

            public static readonly Features.Strings.StrPtr TiltYHigh = Features.Strings.StrPtr.New("Tilt Y High");
            public static readonly Features.Strings.StrPtr VandalismDetectionThreshold = Features.Strings.StrPtr.New("Vandalism Detection Threshold");
            public static readonly Features.Strings.StrPtr AccessControl1Enabled = Features.Strings.StrPtr.New("Access Control 1 Enabled");
            public static readonly Features.Strings.StrPtr AccessControl2Enabled = Features.Strings.StrPtr.New("Access Control 2 Enabled");
            public static readonly Features.Strings.StrPtr AccessControl1AuthorizedUid = Features.Strings.StrPtr.New("Access Control 1 Authorized UID");
            public static readonly Features.Strings.StrPtr AccessControl2AuthorizedUid = Features.Strings.StrPtr.New("Access Control 2 Authorized UID");
            public static readonly Features.Strings.StrPtr AccessControl1AutoCloseTime = Features.Strings.StrPtr.New("Access Control 1 Auto Close Time");
            public static readonly Features.Strings.StrPtr AccessControl2AutoCloseTime = Features.Strings.StrPtr.New("Access Control 2 Auto Close Time");
            public static readonly Features.Strings.StrPtr AccessControl1DisabledIfBadgeReaderFailure = Features.Strings.StrPtr.New("Access Control 1 Disabled If Badge Reader Failure");
            public static readonly Features.Strings.StrPtr AccessControl2DisabledIfBadgeReaderFailure = Features.Strings.StrPtr.New("Access Control 2 Disabled If Badge Reader Failure");
            public static readonly Features.Strings.StrPtr AccessControl1DoorsInputs = Features.Strings.StrPtr.New("Access Control 1 Doors Inputs");
            public static readonly Features.Strings.StrPtr AccessControl2DoorsInputs = Features.Strings.StrPtr.New("Access Control 2 Doors Inputs");

            /// <summary>
            /// A template key with a literal {0}. The numbered texts below are separate keys with
            /// fixed wording, so "Digital Input 1 Name" has an entry of its own even though it
            /// reads like this template with 1 put in.
            /// </summary>
            public static readonly Features.Strings.StrPtr DigitalInputXXName = Features.Strings.StrPtr.New("Digital Input {0} Name");
            public static readonly Features.Strings.StrPtr DigitalInputXXNormallyClosed = Features.Strings.StrPtr.New("Digital Input {0} Normally Closed");

            /// <summary>
            /// DcSyst also declares these texts for numbers 1 to 12, so those numbers share
            /// entries; 13 to 24 come only from this class.
            /// </summary>
            public static readonly Features.Strings.StrPtr DigitalInput1Name = Features.Strings.StrPtr.New("Digital Input 1 Name");
            public static readonly Features.Strings.StrPtr DigitalInput1NormallyClosed = Features.Strings.StrPtr.New("Digital Input 1 Normally Closed");

            public static readonly Features.Strings.StrPtr DigitalInput2Name = Features.Strings.StrPtr.New("Digital Input 2 Name");
            public static readonly Features.Strings.StrPtr DigitalInput2NormallyClosed = Features.Strings.StrPtr.New("Digital Input 2 Normally Closed");

            public static readonly Features.Strings.StrPtr DigitalInput3Name = Features.Strings.StrPtr.New("Digital Input 3 Name");
            public static readonly Features.Strings.StrPtr DigitalInput3NormallyClosed = Features.Strings.StrPtr.New("Digital Input 3 Normally Closed");

            public static readonly Features.Strings.StrPtr DigitalInput4Name = Features.Strings.StrPtr.New("Digital Input 4 Name");
            public static readonly Features.Strings.StrPtr DigitalInput4NormallyClosed = Features.Strings.StrPtr.New("Digital Input 4 Normally Closed");

            public static readonly Features.Strings.StrPtr DigitalInput5Name = Features.Strings.StrPtr.New("Digital Input 5 Name");
            public static readonly Features.Strings.StrPtr DigitalInput5NormallyClosed = Features.Strings.StrPtr.New("Digital Input 5 Normally Closed");

            public static readonly Features.Strings.StrPtr DigitalInput6Name = Features.Strings.StrPtr.New("Digital Input 6 Name");
            public static readonly Features.Strings.StrPtr DigitalInput6NormallyClosed = Features.Strings.StrPtr.New("Digital Input 6 Normally Closed");

            public static readonly Features.Strings.StrPtr DigitalInput7Name = Features.Strings.StrPtr.New("Digital Input 7 Name");
            public static readonly Features.Strings.StrPtr DigitalInput7NormallyClosed = Features.Strings.StrPtr.New("Digital Input 7 Normally Closed");

            public static readonly Features.Strings.StrPtr DigitalInput8Name = Features.Strings.StrPtr.New("Digital Input 8 Name");
            public static readonly Features.Strings.StrPtr DigitalInput8NormallyClosed = Features.Strings.StrPtr.New("Digital Input 8 Normally Closed");

            public static readonly Features.Strings.StrPtr DigitalInput9Name = Features.Strings.StrPtr.New("Digital Input 9 Name");
            public static readonly Features.Strings.StrPtr DigitalInput9NormallyClosed = Features.Strings.StrPtr.New("Digital Input 9 Normally Closed");

            public static readonly Features.Strings.StrPtr DigitalInput10Name = Features.Strings.StrPtr.New("Digital Input 10 Name");
            public static readonly Features.Strings.StrPtr DigitalInput10NormallyClosed = Features.Strings.StrPtr.New("Digital Input 10 Normally Closed");

            public static readonly Features.Strings.StrPtr DigitalInput11Name = Features.Strings.StrPtr.New("Digital Input 11 Name");
            public static readonly Features.Strings.StrPtr DigitalInput11NormallyClosed = Features.Strings.StrPtr.New("Digital Input 11 Normally Closed");

            public static readonly Features.Strings.StrPtr DigitalInput12Name = Features.Strings.StrPtr.New("Digital Input 12 Name");
            public static readonly Features.Strings.StrPtr DigitalInput12NormallyClosed = Features.Strings.StrPtr.New("Digital Input 12 Normally Closed");

            /// <summary>
            /// From here up to 24, the Name and Normally Closed texts have no twin in a scanned
            /// class, so each is collected once.
            /// </summary>
            public static readonly Features.Strings.StrPtr DigitalInput13Name = Features.Strings.StrPtr.New("Digital Input 13 Name");
            public static readonly Features.Strings.StrPtr DigitalInput13NormallyClosed = Features.Strings.StrPtr.New("Digital Input 13 Normally Closed");

            public static readonly Features.Strings.StrPtr DigitalInput14Name = Features.Strings.StrPtr.New("Digital Input 14 Name");
            public static readonly Features.Strings.StrPtr DigitalInput14NormallyClosed = Features.Strings.StrPtr.New("Digital Input 14 Normally Closed");

            public static readonly Features.Strings.StrPtr DigitalInput15Name = Features.Strings.StrPtr.New("Digital Input 15 Name");
            public static readonly Features.Strings.StrPtr DigitalInput15NormallyClosed = Features.Strings.StrPtr.New("Digital Input 15 Normally Closed");

            public static readonly Features.Strings.StrPtr DigitalInput16Name = Features.Strings.StrPtr.New("Digital Input 16 Name");
            public static readonly Features.Strings.StrPtr DigitalInput16NormallyClosed = Features.Strings.StrPtr.New("Digital Input 16 Normally Closed");

            public static readonly Features.Strings.StrPtr DigitalInput17Name = Features.Strings.StrPtr.New("Digital Input 17 Name");
            public static readonly Features.Strings.StrPtr DigitalInput17NormallyClosed = Features.Strings.StrPtr.New("Digital Input 17 Normally Closed");

            public static readonly Features.Strings.StrPtr DigitalInput18Name = Features.Strings.StrPtr.New("Digital Input 18 Name");
            public static readonly Features.Strings.StrPtr DigitalInput18NormallyClosed = Features.Strings.StrPtr.New("Digital Input 18 Normally Closed");

            public static readonly Features.Strings.StrPtr DigitalInput19Name = Features.Strings.StrPtr.New("Digital Input 19 Name");
            public static readonly Features.Strings.StrPtr DigitalInput19NormallyClosed = Features.Strings.StrPtr.New("Digital Input 19 Normally Closed");

            public static readonly Features.Strings.StrPtr DigitalInput20Name = Features.Strings.StrPtr.New("Digital Input 20 Name");
            public static readonly Features.Strings.StrPtr DigitalInput20NormallyClosed = Features.Strings.StrPtr.New("Digital Input 20 Normally Closed");

            public static readonly Features.Strings.StrPtr DigitalInput21Name = Features.Strings.StrPtr.New("Digital Input 21 Name");
            public static readonly Features.Strings.StrPtr DigitalInput21NormallyClosed = Features.Strings.StrPtr.New("Digital Input 21 Normally Closed");

            public static readonly Features.Strings.StrPtr DigitalInput22Name = Features.Strings.StrPtr.New("Digital Input 22 Name");
            public static readonly Features.Strings.StrPtr DigitalInput22NormallyClosed = Features.Strings.StrPtr.New("Digital Input 22 Normally Closed");

            public static readonly Features.Strings.StrPtr DigitalInput23Name = Features.Strings.StrPtr.New("Digital Input 23 Name");
            public static readonly Features.Strings.StrPtr DigitalInput23NormallyClosed = Features.Strings.StrPtr.New("Digital Input 23 Normally Closed");

            public static readonly Features.Strings.StrPtr DigitalInput24Name = Features.Strings.StrPtr.New("Digital Input 24 Name");
            public static readonly Features.Strings.StrPtr DigitalInput24NormallyClosed = Features.Strings.StrPtr.New("Digital Input 24 Normally Closed");


            public static readonly Features.Strings.StrPtr UnlockDoor1 = Features.Strings.StrPtr.New("Unlock Door 1");
            public static readonly Features.Strings.StrPtr UnlockDoor2 = Features.Strings.StrPtr.New("Unlock Door 2");
            public static readonly Features.Strings.StrPtr LockDoor1 = Features.Strings.StrPtr.New("Lock Door 1");
            public static readonly Features.Strings.StrPtr LockDoor2 = Features.Strings.StrPtr.New("Lock Door 2");
            public static readonly Features.Strings.StrPtr AutoCalibrateTiltZero = Features.Strings.StrPtr.New("Auto Calibrate Tilt Zero");

            public static readonly Features.Strings.StrPtr AlarmParameters = Features.Strings.StrPtr.New("Alarm Parameters");
            public static readonly Features.Strings.StrPtr AccessControl1 = Features.Strings.StrPtr.New("Access Control 1");
            public static readonly Features.Strings.StrPtr AccessControl2 = Features.Strings.StrPtr.New("Access Control 2");
            public static readonly Features.Strings.StrPtr LockControl = Features.Strings.StrPtr.New("Lock Control");
            public static readonly Features.Strings.StrPtr Calibration = Features.Strings.StrPtr.New("Calibration");

            /// <summary>
            /// The key is "Change Relay State", not the field name; translation files go by the
            /// text.
            /// </summary>
            public static readonly Features.Strings.StrPtr RelayState = Features.Strings.StrPtr.New("Change Relay State");

            public static readonly Features.Strings.StrPtr NumberOfDigitalInputs = Features.Strings.StrPtr.New("Number of Digital Inputs");
            /// <summary>
            /// DcSyst also declares "Digital Inputs", so the two share an entry.
            /// </summary>
            public static readonly Features.Strings.StrPtr DigitalInputs = Features.Strings.StrPtr.New("Digital Inputs");
            public static readonly Features.Strings.StrPtr DigitalInputStatus = Features.Strings.StrPtr.New("Digital Input Status");
            public static readonly Features.Strings.StrPtr NumberOfRelays = Features.Strings.StrPtr.New("Number of Relays");
            /// <summary>
            /// "Relays" also comes from _Remote, and the two collapse into one entry.
            /// </summary>
            public static readonly Features.Strings.StrPtr Relays = Features.Strings.StrPtr.New("Relays");
            public static readonly Features.Strings.StrPtr RelayStatus = Features.Strings.StrPtr.New("Relay Status");

            /// <summary>
            /// Descriptive sentences are whole keys. A translation line must repeat every word and
            /// capital, and the final period where there is one, for a match.
            /// </summary>
            public static readonly Features.Strings.StrPtr DeviceProductName = Features.Strings.StrPtr.New("The device product name");
            public static readonly Features.Strings.StrPtr DeviceHardwareRevCode = Features.Strings.StrPtr.New("The device hardware revision code.");
            public static readonly Features.Strings.StrPtr VersionOfFirmwareRunning = Features.Strings.StrPtr.New("The version of the firmware running on the device.");
            public static readonly Features.Strings.StrPtr ManufactureSerialNumberOfDevice = Features.Strings.StrPtr.New("The manufacturer serial number of the device.");
            public static readonly Features.Strings.StrPtr DateOfManufactureOfDevice = Features.Strings.StrPtr.New("The date of manufacture of the device.");
            public static readonly Features.Strings.StrPtr CANBusNodeID = Features.Strings.StrPtr.New("The CAN Bus Node ID");
            public static readonly Features.Strings.StrPtr NumberOfDigitalInputsOnDevice = Features.Strings.StrPtr.New("Number of digital inputs on the device.");
            /// <summary>
            /// This key has two spaces after "status.". A translation line with a single space
            /// there would not match.
            /// </summary>
            public static readonly Features.Strings.StrPtr DigitalInputStatusHelp = Features.Strings.StrPtr.New("Digital input status.  True when digital input is high, false when digital input is low.");
            public static readonly Features.Strings.StrPtr NumberOfRelaysOnDevice = Features.Strings.StrPtr.New("Number of relays on the device.");
            /// <summary>
            /// Like the status help above, this sentence has two spaces after its first period, and
            /// so does the relay-setting help that follows; translation lines must copy them.
            /// </summary>
            public static readonly Features.Strings.StrPtr LastRelayState = Features.Strings.StrPtr.New("The last state the relay was set to.  True when the relay was energized, false when un-energized");
            public static readonly Features.Strings.StrPtr SetRelayState = Features.Strings.StrPtr.New("Set the relay state.  Write a 1 to energize the relay, 0 to de-energize.");
            public static readonly Features.Strings.StrPtr NameOfDigitalInput = Features.Strings.StrPtr.New("The name of the digital input.");
            /// <summary>
            /// DcSyst also declares Digital Input 1 to 8 and continues up to 12. Each text yields a
            /// single entry.
            /// </summary>
            public static readonly Features.Strings.StrPtr DigitalInput1 = Features.Strings.StrPtr.New("Digital Input 1");
            public static readonly Features.Strings.StrPtr DigitalInput2 = Features.Strings.StrPtr.New("Digital Input 2");
            public static readonly Features.Strings.StrPtr DigitalInput3 = Features.Strings.StrPtr.New("Digital Input 3");
            public static readonly Features.Strings.StrPtr DigitalInput4 = Features.Strings.StrPtr.New("Digital Input 4");
            public static readonly Features.Strings.StrPtr DigitalInput5 = Features.Strings.StrPtr.New("Digital Input 5");
            public static readonly Features.Strings.StrPtr DigitalInput6 = Features.Strings.StrPtr.New("Digital Input 6");
            public static readonly Features.Strings.StrPtr DigitalInput7 = Features.Strings.StrPtr.New("Digital Input 7");
            public static readonly Features.Strings.StrPtr DigitalInput8 = Features.Strings.StrPtr.New("Digital Input 8");
            /// <summary>
            /// Relay 1 to 8 appear only in this class among the scanned ones.
            /// </summary>
            public static readonly Features.Strings.StrPtr Relay1 = Features.Strings.StrPtr.New("Relay 1");
            public static readonly Features.Strings.StrPtr Relay2 = Features.Strings.StrPtr.New("Relay 2");
            public static readonly Features.Strings.StrPtr Relay3 = Features.Strings.StrPtr.New("Relay 3");
            public static readonly Features.Strings.StrPtr Relay4 = Features.Strings.StrPtr.New("Relay 4");
            public static readonly Features.Strings.StrPtr Relay5 = Features.Strings.StrPtr.New("Relay 5");
            public static readonly Features.Strings.StrPtr Relay6 = Features.Strings.StrPtr.New("Relay 6");
            public static readonly Features.Strings.StrPtr Relay7 = Features.Strings.StrPtr.New("Relay 7");
            public static readonly Features.Strings.StrPtr Relay8 = Features.Strings.StrPtr.New("Relay 8");
            public static readonly Features.Strings.StrPtr Relay1Name = Features.Strings.StrPtr.New("Relay 1 Name");
            public static readonly Features.Strings.StrPtr Relay2Name = Features.Strings.StrPtr.New("Relay 2 Name");
            public static readonly Features.Strings.StrPtr Relay3Name = Features.Strings.StrPtr.New("Relay 3 Name");
            public static readonly Features.Strings.StrPtr Relay4Name = Features.Strings.StrPtr.New("Relay 4 Name");
            public static readonly Features.Strings.StrPtr Relay5Name = Features.Strings.StrPtr.New("Relay 5 Name");
            public static readonly Features.Strings.StrPtr Relay6Name = Features.Strings.StrPtr.New("Relay 6 Name");
            public static readonly Features.Strings.StrPtr Relay7Name = Features.Strings.StrPtr.New("Relay 7 Name");
            public static readonly Features.Strings.StrPtr Relay8Name = Features.Strings.StrPtr.New("Relay 8 Name");
            public static readonly Features.Strings.StrPtr NameOfTheRelay = Features.Strings.StrPtr.New("The name of the relay.");

            public static readonly Features.Strings.StrPtr NumberOfAnalogInputsOnDevice = Features.Strings.StrPtr.New("The number of analog inputs on the device.");
            public static readonly Features.Strings.StrPtr NumberOfAnalogInputs = Features.Strings.StrPtr.New("The number of current inputs.");
            public static readonly Features.Strings.StrPtr IOInformation = Features.Strings.StrPtr.New("I/O Information");
            public static readonly Features.Strings.StrPtr CurrentInputs = Features.Strings.StrPtr.New("Current Inputs");
            /// <summary>
            /// The template key "Current {0}" is distinct from DcSyst's plain "Current". A
            /// formatted text such as "Current 2" is not a key, and Translate returns it unchanged.
            /// </summary>
            public static readonly Features.Strings.StrPtr CurrentN = Features.Strings.StrPtr.New("Current {0}");
            /// <summary>
            /// The slash and plus sign are ordinary characters in the key.
            /// </summary>
            public static readonly Features.Strings.StrPtr ShuntInputHelp = Features.Strings.StrPtr.New("Current Input for shunts up to +/-50mV.");
            public static readonly Features.Strings.StrPtr NameOfTheCurrentInput = Features.Strings.StrPtr.New("The name of the current input.");

        }
        #endregion




        #region "String definition" Gen
        public partial class Gen
        {

            /// <summary>
            /// Gen is scanned. "True" and "False" are keys with capital first letters; the lookup
            /// is case-sensitive, so a request for "true" is not matched.
            /// </summary>
            public static readonly Features.Strings.StrPtr True = Features.Strings.StrPtr.New("True");
            public static readonly Features.Strings.StrPtr False = Features.Strings.StrPtr.New("False");
            public static readonly Features.Strings.StrPtr CommandSent = Features.Strings.StrPtr.New("Command Sent");
            public static readonly Features.Strings.StrPtr AllowedUsers = Features.Strings.StrPtr.New("Allowed Users");

            /// <summary>
            /// The key is the single word "Event". Event is also the name of a nested class here,
            /// but only the text matters to the table.
            /// </summary>
            public static readonly Features.Strings.StrPtr Event = Features.Strings.StrPtr.New("Event");
            public static readonly Features.Strings.StrPtr ClearMyEvents = Features.Strings.StrPtr.New("Clear My Events");
            public static readonly Features.Strings.StrPtr ClearAllEvents = Features.Strings.StrPtr.New("Clear All Events");
            public static readonly Features.Strings.StrPtr ReloadMyEvents = Features.Strings.StrPtr.New("Reload My Events");
            public static readonly Features.Strings.StrPtr ResetDefaultNameGroupsSubgroups = Features.Strings.StrPtr.New("Reset Default Names And Groups");
            public static readonly Features.Strings.StrPtr ResetDefaultNameGroupsSubgroupsRecursive = Features.Strings.StrPtr.New("Reset Default Names And Groups Recursive");
            public static readonly Features.Strings.StrPtr AddEvent = Features.Strings.StrPtr.New("Add Event");
            public static readonly Features.Strings.StrPtr AddMajorEvent = Features.Strings.StrPtr.New("Add Major Event");
            public static readonly Features.Strings.StrPtr ReadAccessUserNumbers = Features.Strings.StrPtr.New("Read Access User Numbers");
            public static readonly Features.Strings.StrPtr WriteAccessUserNumbers = Features.Strings.StrPtr.New("Write Access User Numbers");
            public static readonly Features.Strings.StrPtr EventTableLength = Features.Strings.StrPtr.New("Event Table Length");
            public static readonly Features.Strings.StrPtr EventTableLengthByRectifier = Features.Strings.StrPtr.New("Event Table Length By Rectifier");
            public static readonly Features.Strings.StrPtr SNMPTrapTargetsIP = Features.Strings.StrPtr.New("SNMP Trap Targets IP");
            public static readonly Features.Strings.StrPtr MinimalEventSeverityForTraps = Features.Strings.StrPtr.New("Minimal Event Severity For Traps");
            public static readonly Features.Strings.StrPtr XMLEventsPrimaryPostUrl = Features.Strings.StrPtr.New("XML Events Primary Post URL");
            public static readonly Features.Strings.StrPtr XMLEventsPrimaryPostLogin = Features.Strings.StrPtr.New("XML Events Primary Post Login");
            public static readonly Features.Strings.StrPtr XMLEventsPrimaryPostPassword = Features.Strings.StrPtr.New("XML Events Primary Post Password");
            public static readonly Features.Strings.StrPtr XMLEventsSecondaryPostUrl = Features.Strings.StrPtr.New("XML Events Secondary Post URL");
            public static readonly Features.Strings.StrPtr XMLEventsSecondaryPostLogin = Features.Strings.StrPtr.New("XML Events Secondary Post Login");
            public static readonly Features.Strings.StrPtr XMLEventsSecondaryPostPassword = Features.Strings.StrPtr.New("XML Events Secondary Post Password");
            public static readonly Features.Strings.StrPtr NumberOfPlcData = Features.Strings.StrPtr.New("Number Of PLC Data");
            public static readonly Features.Strings.StrPtr NumberOfPlcAlarm = Features.Strings.StrPtr.New("Number Of PLC Alarm");
            public static readonly Features.Strings.StrPtr Plc = Features.Strings.StrPtr.New("PLC");
            public static readonly Features.Strings.StrPtr MyEventsCleared = Features.Strings.StrPtr.New("My Events Cleared");
            public static readonly Features.Strings.StrPtr AllEventsCleared = Features.Strings.StrPtr.New("All Events Cleared");
            public static readonly Features.Strings.StrPtr EventAdded = Features.Strings.StrPtr.New("Event Added");
            public static readonly Features.Strings.StrPtr TestEvent = Features.Strings.StrPtr.New("Test Event");
            public static readonly Features.Strings.StrPtr TestMajorEvent = Features.Strings.StrPtr.New("Test Major Event");

            /// <summary>
            /// Only the first word is capitalised here, while keys such as "No Event To Display"
            /// use title case. Each must be translated in exactly the case written.
            /// </summary>
            public static readonly Features.Strings.StrPtr NoAlarmToDisplay = Features.Strings.StrPtr.New("No alarm to display");

            public static readonly Features.Strings.StrPtr ID = Features.Strings.StrPtr.New("ID");
            public static readonly Features.Strings.StrPtr Name = Features.Strings.StrPtr.New("Name");
            public static readonly Features.Strings.StrPtr StartTime = Features.Strings.StrPtr.New("Start Time");
            public static readonly Features.Strings.StrPtr StopTime = Features.Strings.StrPtr.New("Stop Time");
            public static readonly Features.Strings.StrPtr Severity = Features.Strings.StrPtr.New("Severity");
            public static readonly Features.Strings.StrPtr SeverityType = Features.Strings.StrPtr.New("Severity Type");
            public static readonly Features.Strings.StrPtr SeverityLevel = Features.Strings.StrPtr.New("Severity Level");
            public static readonly Features.Strings.StrPtr Relay = Features.Strings.StrPtr.New("Relay");
            public static readonly Features.Strings.StrPtr IsSet = Features.Strings.StrPtr.New("Is Set");
            public static readonly Features.Strings.StrPtr SetDelay = Features.Strings.StrPtr.New("Set Delay");
            public static readonly Features.Strings.StrPtr ClearDelay = Features.Strings.StrPtr.New("Clear Delay");
            public static readonly Features.Strings.StrPtr Modify = Features.Strings.StrPtr.New("Modify");
            public static readonly Features.Strings.StrPtr Execute = Features.Strings.StrPtr.New("Execute");
            public static readonly Features.Strings.StrPtr DateTime = Features.Strings.StrPtr.New("DateTime");

            public static readonly Features.Strings.StrPtr NoDescriptionToDisplay = Features.Strings.StrPtr.New("No description to display");
            public static readonly Features.Strings.StrPtr NoDataToDisplay = Features.Strings.StrPtr.New("No data to display");
            public static readonly Features.Strings.StrPtr NoConfigurationToDisplay = Features.Strings.StrPtr.New("No configuration to display");
            public static readonly Features.Strings.StrPtr NoControlFunctionsToDisplay = Features.Strings.StrPtr.New("No Control functions to display");
            public static readonly Features.Strings.StrPtr NoEventToDisplay = Features.Strings.StrPtr.New("No Event To Display");

            public static readonly Features.Strings.StrPtr Description = Features.Strings.StrPtr.New("Description");
            /// <summary>
            /// "Alarm" is declared twice in this class, here and as AlarmConfig, so two copies are
            /// collected and collapse into one entry.
            /// </summary>
            public static readonly Features.Strings.StrPtr Alarm = Features.Strings.StrPtr.New("Alarm");
            public static readonly Features.Strings.StrPtr Data = Features.Strings.StrPtr.New("Data");
            public static readonly Features.Strings.StrPtr Record = Features.Strings.StrPtr.New("Record");
            /// <summary>
            /// _Remote also declares "Configuration", and both share one entry.
            /// </summary>
            public static readonly Features.Strings.StrPtr Configuration = Features.Strings.StrPtr.New("Configuration");
            public static readonly Features.Strings.StrPtr Control = Features.Strings.StrPtr.New("Control");
            public static readonly Features.Strings.StrPtr AccessDenied = Features.Strings.StrPtr.New("Access Denied");
            public static readonly Features.Strings.StrPtr PathNotFound = Features.Strings.StrPtr.New("Path Not Found");
            /// <summary>
            /// The comma is plain text inside the key; only a semicolon in the English part would
            /// break a translation line.
            /// </summary>
            public static readonly Features.Strings.StrPtr NotAvailableNotRunningForEnoughTime = Features.Strings.StrPtr.New("Not Available, Not Running For Enough Time");
            public static readonly Features.Strings.StrPtr Minimum = Features.Strings.StrPtr.New("Minimum");
            public static readonly Features.Strings.StrPtr Maximum = Features.Strings.StrPtr.New("Maximum");
            public static readonly Features.Strings.StrPtr Average = Features.Strings.StrPtr.New("Average");
            public static readonly Features.Strings.StrPtr StandardDeviation = Features.Strings.StrPtr.New("Standard Deviation");
            public static readonly Features.Strings.StrPtr ListOfTheAvailableRecordedData = Features.Strings.StrPtr.New("List Of The Available Recorded Data");
            public static readonly Features.Strings.StrPtr DataName = Features.Strings.StrPtr.New("Data Name");
            public static readonly Features.Strings.StrPtr Group = Features.Strings.StrPtr.New("Group");
            public static readonly Features.Strings.StrPtr Value = Features.Strings.StrPtr.New("Value");
            public static readonly Features.Strings.StrPtr RecordPeriod = Features.Strings.StrPtr.New("Record Period");
            public static readonly Features.Strings.StrPtr LicenseRequired = Features.Strings.StrPtr.New("License Required");
            public static readonly Features.Strings.StrPtr DownloadAllDataRecordsInCSVFormat = Features.Strings.StrPtr.New("Download All Data Records In CSV Format");
            public static readonly Features.Strings.StrPtr RecordsOfAverage = Features.Strings.StrPtr.New("Records Of Average");
            public static readonly Features.Strings.StrPtr RecordsOfMinimum = Features.Strings.StrPtr.New("Records Of Minimum");
            public static readonly Features.Strings.StrPtr RecordsOfMaximum = Features.Strings.StrPtr.New("Records Of Maximum");
            public static readonly Features.Strings.StrPtr NoRecordToDisplay = Features.Strings.StrPtr.New("No Record To Display");
            public static readonly Features.Strings.StrPtr NoRecordAvailable = Features.Strings.StrPtr.New("No Record Available");
            public static readonly Features.Strings.StrPtr LastRefresh = Features.Strings.StrPtr.New("Last Refresh");
            public static readonly Features.Strings.StrPtr LoggedAs = Features.Strings.StrPtr.New("Logged as");
            public static readonly Features.Strings.StrPtr Uptime = Features.Strings.StrPtr.New("Uptime");
            public static readonly Features.Strings.StrPtr Logout = Features.Strings.StrPtr.New("Logout");
            public static readonly Features.Strings.StrPtr MainPage = Features.Strings.StrPtr.New("Main Page");
            public static readonly Features.Strings.StrPtr MainPageWithoutJavascript = Features.Strings.StrPtr.New("Main Page Without JavaScript");
            public static readonly Features.Strings.StrPtr Summary = Features.Strings.StrPtr.New("Summary");
            public static readonly Features.Strings.StrPtr NormalMode = Features.Strings.StrPtr.New("Normal Mode");
            public static readonly Features.Strings.StrPtr EditMode = Features.Strings.StrPtr.New("Edit Mode");
            public static readonly Features.Strings.StrPtr Advanced = Features.Strings.StrPtr.New("Advanced");
            public static readonly Features.Strings.StrPtr LoadingTree = Features.Strings.StrPtr.New("Loading Tree");
            public static readonly Features.Strings.StrPtr LoadingContent = Features.Strings.StrPtr.New("Loading Content");
            /// <summary>
            /// The colon and at-sign are plain text in the key.
            /// </summary>
            public static readonly Features.Strings.StrPtr CompasTheDaltaliaInnovationsMonitoringSystem = Features.Strings.StrPtr.New("Comp@s : the Northwind Power Monitoring System");
            public static readonly Features.Strings.StrPtr CompasOnlineHelp = Features.Strings.StrPtr.New("Comp@s Online Help");
            public static readonly Features.Strings.StrPtr CompasElementRenameTool = Features.Strings.StrPtr.New("Comp@s Element Rename Tool");
            public static readonly Features.Strings.StrPtr StatusIs = Features.Strings.StrPtr.New("Status is");
            /// <summary>
            /// Lower-case status words are keys distinct from capitalised ones: "normal" here does
            /// not match a request for "Normal".
            /// </summary>
            public static readonly Features.Strings.StrPtr Normal = Features.Strings.StrPtr.New("normal");
            public static readonly Features.Strings.StrPtr Absent = Features.Strings.StrPtr.New("absent");
            public static readonly Features.Strings.StrPtr Alarms = Features.Strings.StrPtr.New("alarms");
            public static readonly Features.Strings.StrPtr Unknown = Features.Strings.StrPtr.New("unknown");
            public static readonly Features.Strings.StrPtr None = Features.Strings.StrPtr.New("none");
            public static readonly Features.Strings.StrPtr Warning = Features.Strings.StrPtr.New("warning");
            public static readonly Features.Strings.StrPtr Minor = Features.Strings.StrPtr.New("minor");
            public static readonly Features.Strings.StrPtr Major = Features.Strings.StrPtr.New("major");
            public static readonly Features.Strings.StrPtr Critical = Features.Strings.StrPtr.New("critical");
            public static readonly Features.Strings.StrPtr Disabled = Features.Strings.StrPtr.New("disabled");
            public static readonly Features.Strings.StrPtr AlarmSet = Features.Strings.StrPtr.New("Alarm Set");
            public static readonly Features.Strings.StrPtr AlarmClear = Features.Strings.StrPtr.New("Alarm Clear");

            /// <summary>
            /// Conv's SoftwareVersion field also has the text "Firmware Version", so the two
            /// collapse into one entry although the field names differ.
            /// </summary>
            public static readonly Features.Strings.StrPtr FirmwareVersion = Features.Strings.StrPtr.New("Firmware Version");
            /// <summary>
            /// The fourth declaration of "Serial Number" among the scanned classes; one entry
            /// serves all four.
            /// </summary>
            public static readonly Features.Strings.StrPtr SerialNumber = Features.Strings.StrPtr.New("Serial Number");
            public static readonly Features.Strings.StrPtr ManufacturingDate = Features.Strings.StrPtr.New("Manufacturing Date");
            public static readonly Features.Strings.StrPtr High = Features.Strings.StrPtr.New("High");
            public static readonly Features.Strings.StrPtr Low = Features.Strings.StrPtr.New("Low");
            public static readonly Features.Strings.StrPtr Energized = Features.Strings.StrPtr.New("Energized");
            public static readonly Features.Strings.StrPtr DeEnergized = Features.Strings.StrPtr.New("DeEnergized");
            /// <summary>
            /// The field name differs from Alarm above, but the text is the same, so it adds a
            /// duplicate that the removal pass drops.
            /// </summary>
            public static readonly Features.Strings.StrPtr AlarmConfig = Features.Strings.StrPtr.New("Alarm");

            public static readonly Features.Strings.StrPtr CANNodeId = Features.Strings.StrPtr.New("CAN Node Id");
            public static readonly Features.Strings.StrPtr CANNodeIdHelp = Features.Strings.StrPtr.New("The identifier of the device on the CAN bus.");
            /// <summary>
            /// Same text as _site's CANBus, so the two share one entry.
            /// </summary>
            public static readonly Features.Strings.StrPtr CANBus = Features.Strings.StrPtr.New("CAN Bus");
            public static readonly Features.Strings.StrPtr OutputBus = Features.Strings.StrPtr.New("Output Bus");
            public static readonly Features.Strings.StrPtr Locate = Features.Strings.StrPtr.New("Locate");

        }
        #endregion

        #region "String definition" _Remote
        /// <summary>
        /// _Remote
        /// </summary>
        public partial class _Remote
        {

            /// <summary>
            /// _Remote is scanned. Several of its texts repeat Gen and Sensact texts and share
            /// their entries.
            /// </summary>
            public static readonly Features.Strings.StrPtr RemotePowerFeedingSystem = Features.Strings.StrPtr.New("Remote Power Feeding System");
            public static readonly Features.Strings.StrPtr NumberOfUpConverterNOK = Features.Strings.StrPtr.New("Number Of Up Converter NOK");
            public static readonly Features.Strings.StrPtr NumberOfUpConverterCardNOK = Features.Strings.StrPtr.New("Number Of Up Converter Card NOK");
            public static readonly Features.Strings.StrPtr PoweredSiteIds = Features.Strings.StrPtr.New("Powered Site Ids");
            public static readonly Features.Strings.StrPtr MonitoredSiteIds = Features.Strings.StrPtr.New("Monitored Site Ids");
            public static readonly Features.Strings.StrPtr PoweredSiteIdswithPossibleLineFeedProblem = Features.Strings.StrPtr.New("Powered Site Ids with Possible Line Feed Problem");
            public static readonly Features.Strings.StrPtr UpConverterSystem = Features.Strings.StrPtr.New("Up Converter System");
            public static readonly Features.Strings.StrPtr UpConverters = Features.Strings.StrPtr.New("Up Converters");
            public static readonly Features.Strings.StrPtr OneUpConverterFailure = Features.Strings.StrPtr.New("One Up Converter Failure");
            public static readonly Features.Strings.StrPtr MoreThanOneUpConverterFailure = Features.Strings.StrPtr.New("More Than One Up Converter Failure");
            public static readonly Features.Strings.StrPtr MoreThanOneUpConverterCardFailure = Features.Strings.StrPtr.New("More Than One Up Converter Card Failure");
            /// <summary>
            /// "One FAN Failure" here and "One Fan Failure" further down differ only in case. The
            /// equality test is case-sensitive, so both survive duplicate removal and need separate
            /// translation lines.
            /// </summary>
            public static readonly Features.Strings.StrPtr OneFANFailure = Features.Strings.StrPtr.New("One FAN Failure");
            public static readonly Features.Strings.StrPtr MoreThanOneFanFailure = Features.Strings.StrPtr.New("More Than One FAN Failure");

            public static readonly Features.Strings.StrPtr SlotsStatus = Features.Strings.StrPtr.New("Slots Status");
            /// <summary>
            /// Slots are numbered 0 to 16, which gives seventeen status keys here and seventeen
            /// plain slot keys below.
            /// </summary>
            public static readonly Features.Strings.StrPtr StatusSlot0 = Features.Strings.StrPtr.New("Status Slot 0");
            public static readonly Features.Strings.StrPtr StatusSlot1 = Features.Strings.StrPtr.New("Status Slot 1");
            public static readonly Features.Strings.StrPtr StatusSlot2 = Features.Strings.StrPtr.New("Status Slot 2");
            public static readonly Features.Strings.StrPtr StatusSlot3 = Features.Strings.StrPtr.New("Status Slot 3");
            public static readonly Features.Strings.StrPtr StatusSlot4 = Features.Strings.StrPtr.New("Status Slot 4");
            public static readonly Features.Strings.StrPtr StatusSlot5 = Features.Strings.StrPtr.New("Status Slot 5");
            public static readonly Features.Strings.StrPtr StatusSlot6 = Features.Strings.StrPtr.New("Status Slot 6");
            public static readonly Features.Strings.StrPtr StatusSlot7 = Features.Strings.StrPtr.New("Status Slot 7");
            public static readonly Features.Strings.StrPtr StatusSlot8 = Features.Strings.StrPtr.New("Status Slot 8");
            public static readonly Features.Strings.StrPtr StatusSlot9 = Features.Strings.StrPtr.New("Status Slot 9");
            public static readonly Features.Strings.StrPtr StatusSlot10 = Features.Strings.StrPtr.New("Status Slot 10");
            public static readonly Features.Strings.StrPtr StatusSlot11 = Features.Strings.StrPtr.New("Status Slot 11");
            public static readonly Features.Strings.StrPtr StatusSlot12 = Features.Strings.StrPtr.New("Status Slot 12");
            public static readonly Features.Strings.StrPtr StatusSlot13 = Features.Strings.StrPtr.New("Status Slot 13");
            public static readonly Features.Strings.StrPtr StatusSlot14 = Features.Strings.StrPtr.New("Status Slot 14");
            public static readonly Features.Strings.StrPtr StatusSlot15 = Features.Strings.StrPtr.New("Status Slot 15");
            public static readonly Features.Strings.StrPtr StatusSlot16 = Features.Strings.StrPtr.New("Status Slot 16");
            public static readonly Features.Strings.StrPtr Slot0 = Features.Strings.StrPtr.New("Slot 0");
            public static readonly Features.Strings.StrPtr Slot1 = Features.Strings.StrPtr.New("Slot 1");
            public static readonly Features.Strings.StrPtr Slot2 = Features.Strings.StrPtr.New("Slot 2");
            public static readonly Features.Strings.StrPtr Slot3 = Features.Strings.StrPtr.New("Slot 3");
            public static readonly Features.Strings.StrPtr Slot4 = Features.Strings.StrPtr.New("Slot 4");
            public static readonly Features.Strings.StrPtr Slot5 = Features.Strings.StrPtr.New("Slot 5");
            public static readonly Features.Strings.StrPtr Slot6 = Features.Strings.StrPtr.New("Slot 6");
            public static readonly Features.Strings.StrPtr Slot7 = Features.Strings.StrPtr.New("Slot 7");
            public static readonly Features.Strings.StrPtr Slot8 = Features.Strings.StrPtr.New("Slot 8");
            public static readonly Features.Strings.StrPtr Slot9 = Features.Strings.StrPtr.New("Slot 9");
            public static readonly Features.Strings.StrPtr Slot10 = Features.Strings.StrPtr.New("Slot 10");
            public static readonly Features.Strings.StrPtr Slot11 = Features.Strings.StrPtr.New("Slot 11");
            public static readonly Features.Strings.StrPtr Slot12 = Features.Strings.StrPtr.New("Slot 12");
            public static readonly Features.Strings.StrPtr Slot13 = Features.Strings.StrPtr.New("Slot 13");
            public static readonly Features.Strings.StrPtr Slot14 = Features.Strings.StrPtr.New("Slot 14");
            public static readonly Features.Strings.StrPtr Slot15 = Features.Strings.StrPtr.New("Slot 15");
            public static readonly Features.Strings.StrPtr Slot16 = Features.Strings.StrPtr.New("Slot 16");

            public static readonly Features.Strings.StrPtr ConfigSite = Features.Strings.StrPtr.New("Config Site");
            public static readonly Features.Strings.StrPtr UrgentRelayEnergizedBooleanCondition = Features.Strings.StrPtr.New("Urgent Relay Energized Boolean Condition");
            public static readonly Features.Strings.StrPtr NonUrgentRelayEnergizedBooleanCondition = Features.Strings.StrPtr.New("Non Urgent Relay Energized Boolean Condition");
            /// <summary>
            /// Same text as Sensact's Relays field, so they share one entry.
            /// </summary>
            public static readonly Features.Strings.StrPtr Relays = Features.Strings.StrPtr.New("Relays");
            public static readonly Features.Strings.StrPtr RemoteRackDetected = Features.Strings.StrPtr.New("Remote Rack Detected");
            public static readonly Features.Strings.StrPtr NoInputManagement = Features.Strings.StrPtr.New("No Input Management");
            /// <summary>
            /// The spaced hyphen is part of the key, so a translation line starts with "Input 1 OK
            /// - Input 2 OK;".
            /// </summary>
            public static readonly Features.Strings.StrPtr Input1OkInput2Ok = Features.Strings.StrPtr.New("Input 1 OK - Input 2 OK");
            public static readonly Features.Strings.StrPtr Input1NokInput2Ok = Features.Strings.StrPtr.New("Input 1 NOK - Input 2 OK");
            public static readonly Features.Strings.StrPtr Input1OkInput2Nok = Features.Strings.StrPtr.New("Input 1 OK - Input 2 NOK");
            public static readonly Features.Strings.StrPtr Input1NokInput2Nok = Features.Strings.StrPtr.New("Input 1 NOK - Input 2 NOK");
            /// <summary>
            /// Upper-case "ERROR" is a key of its own, separate from any "Error" written in mixed
            /// case.
            /// </summary>
            public static readonly Features.Strings.StrPtr Error = Features.Strings.StrPtr.New("ERROR");
            /// <summary>
            /// The colon is plain text; a translation line is split only at its first semicolon.
            /// </summary>
            public static readonly Features.Strings.StrPtr FanMissing = Features.Strings.StrPtr.New("FAN: missing");
            public static readonly Features.Strings.StrPtr FanOk = Features.Strings.StrPtr.New("FAN OK");
            public static readonly Features.Strings.StrPtr FANERROR1FANFailure = Features.Strings.StrPtr.New("FAN ERROR: 1 FAN Failure");
            public static readonly Features.Strings.StrPtr FANERRORMorethanOneFailure = Features.Strings.StrPtr.New("FAN ERROR: More than One Failure");
            public static readonly Features.Strings.StrPtr FANERROR = Features.Strings.StrPtr.New("FAN ERROR");
            public static readonly Features.Strings.StrPtr EmptySlot = Features.Strings.StrPtr.New("Empty Slot");
            public static readonly Features.Strings.StrPtr ConfigurationProblem = Features.Strings.StrPtr.New("Configuration Problem");
            public static readonly Features.Strings.StrPtr UpConverterCardOK = Features.Strings.StrPtr.New("Up Converter Card OK");
            public static readonly Features.Strings.StrPtr UpConverterCardERROR1UpFailure = Features.Strings.StrPtr.New("Up Converter Card ERROR: 1 Up Failure");
            public static readonly Features.Strings.StrPtr UpConverterCardERROR2UpFailure = Features.Strings.StrPtr.New("Up Converter Card ERROR: 2 Up Failure");
            public static readonly Features.Strings.StrPtr UpConverterCardERROR3UpFailure = Features.Strings.StrPtr.New("Up Converter Card ERROR: 3 Up Failure");
            public static readonly Features.Strings.StrPtr UpConverterCardERROR4UpFailure = Features.Strings.StrPtr.New("Up Converter Card ERROR: 4 Up Failure");
            public static readonly Features.Strings.StrPtr Monitoring1OK = Features.Strings.StrPtr.New("Monitoring 1 - OK");
            public static readonly Features.Strings.StrPtr Monitoring1ERRORCANFailure = Features.Strings.StrPtr.New("Monitoring 1 - ERROR: CAN Failure");
            public static readonly Features.Strings.StrPtr Monitoring2OK = Features.Strings.StrPtr.New("Monitoring 2 - OK");
            public static readonly Features.Strings.StrPtr Monitoring2ERRORCANFailure = Features.Strings.StrPtr.New("Monitoring 2 - ERROR: CAN Failure");
            public static readonly Features.Strings.StrPtr Monitoring3OK = Features.Strings.StrPtr.New("Monitoring 3 - OK");
            public static readonly Features.Strings.StrPtr Monitoring3ERRORCANFailure = Features.Strings.StrPtr.New("Monitoring 3 - ERROR: CAN Failure");
            public static readonly Features.Strings.StrPtr Monitoring4OK = Features.Strings.StrPtr.New("Monitoring 4 - OK");
            public static readonly Features.Strings.StrPtr Monitoring4ERRORCANFailure = Features.Strings.StrPtr.New("Monitoring 4 - ERROR: CAN Failure");
            /// <summary>
            /// This key has two spaces before the hyphen, and a translation line must reproduce
            /// both for a match.
            /// </summary>
            public static readonly Features.Strings.StrPtr MonitoringERRORTooMany = Features.Strings.StrPtr.New("Monitoring  - ERROR: Too Many");
            public static readonly Features.Strings.StrPtr Rack = Features.Strings.StrPtr.New("Rack");
            public static readonly Features.Strings.StrPtr RemoteSite = Features.Strings.StrPtr.New("Remote Site");
            /// <summary>
            /// DcSystConv, which is not scanned, also declares "Converters"; the text enters the
            /// table through this field.
            /// </summary>
            public static readonly Features.Strings.StrPtr Converters = Features.Strings.StrPtr.New("Converters");
            /// <summary>
            /// Shares its entry with Gen's Configuration.
            /// </summary>
            public static readonly Features.Strings.StrPtr Configuration = Features.Strings.StrPtr.New("Configuration");
            public static readonly Features.Strings.StrPtr OneDownConverterFailure = Features.Strings.StrPtr.New("One Down Converter Failure");
            public static readonly Features.Strings.StrPtr MoreThanOneDownConverterFailure = Features.Strings.StrPtr.New("More Than One Down Converter Failure");
            /// <summary>
            /// Differs from "One FAN Failure" only in case, so it stays a separate entry.
            /// </summary>
            public static readonly Features.Strings.StrPtr OneFanFailure = Features.Strings.StrPtr.New("One Fan Failure");
            public static readonly Features.Strings.StrPtr OneDownConverterOVT = Features.Strings.StrPtr.New("One Down Converter Over Temperature");
            public static readonly Features.Strings.StrPtr PossiblePowerFeedReduced = Features.Strings.StrPtr.New("Possible Power Feed Reduced");
            public static readonly Features.Strings.StrPtr Output1Off = Features.Strings.StrPtr.New("Output 1 Off");
            public static readonly Features.Strings.StrPtr Output2Off = Features.Strings.StrPtr.New("Output 2 Off");
            public static readonly Features.Strings.StrPtr Outputs = Features.Strings.StrPtr.New("Outputs");
            public static readonly Features.Strings.StrPtr CommunicationFailure = Features.Strings.StrPtr.New("Communication Failure");
            public static readonly Features.Strings.StrPtr Communication = Features.Strings.StrPtr.New("Communication");
            public static readonly Features.Strings.StrPtr Lines = Features.Strings.StrPtr.New("Lines");
            public static readonly Features.Strings.StrPtr NumberofConfiguredPowerLines = Features.Strings.StrPtr.New("Number of Configured Power Lines");
            public static readonly Features.Strings.StrPtr LineConfiguredforMonitoring = Features.Strings.StrPtr.New("Line Configured for Monitoring");
            public static readonly Features.Strings.StrPtr RemoteType = Features.Strings.StrPtr.New("Remote Type");
            public static readonly Features.Strings.StrPtr RemoteDCSystem = Features.Strings.StrPtr.New("Remote DC System");
            public static readonly Features.Strings.StrPtr InputCommonModeVoltage = Features.Strings.StrPtr.New("Input Common Mode Voltage");
            public static readonly Features.Strings.StrPtr NumberOfDeclaredDownConverters = Features.Strings.StrPtr.New("Number Of Declared Down Converters");

        }
        #endregion

        #region "String definition" DcSystConv
        /// <summary>
        /// DcSystConv
        /// </summary>
        public class DcSystConv
        {
            /// <summary>
            /// DcSystConv is not scanned by CreateEmptyDico. Its texts reach the table only where
            /// DcSyst, Conv or _Remote declare the same text. "DC System Converter" has no such
            /// twin, so it is not added.
            /// </summary>
            public static readonly Features.Strings.StrPtr DCSystem = Features.Strings.StrPtr.New("DC System Converter");
            /// <summary>
            /// DcSyst also declares "Energy System", so the text gets an entry through that class.
            /// </summary>
            public static readonly Features.Strings.StrPtr EnergySystem = Features.Strings.StrPtr.New("Energy System");

            public static readonly Features.Strings.StrPtr Description = Features.Strings.StrPtr.New("Description");
            public static readonly Features.Strings.StrPtr Reference = Features.Strings.StrPtr.New("Reference");
            public static readonly Features.Strings.StrPtr ProductInfo = Features.Strings.StrPtr.New("Product Info");
            public static readonly Features.Strings.StrPtr Customer = Features.Strings.StrPtr.New("Customer");
            public static readonly Features.Strings.StrPtr Monitoring = Features.Strings.StrPtr.New("Monitoring");
            public static readonly Features.Strings.StrPtr ProductName = Features.Strings.StrPtr.New("Product Name");
            public static readonly Features.Strings.StrPtr HardwareReference = Features.Strings.StrPtr.New("Hardware Reference");
            public static readonly Features.Strings.StrPtr HardwareRevision = Features.Strings.StrPtr.New("Hardware Revision");
            public static readonly Features.Strings.StrPtr SoftwareReference = Features.Strings.StrPtr.New("Software Reference");
            public static readonly Features.Strings.StrPtr SerialNumber = Features.Strings.StrPtr.New("Serial Number");
            public static readonly Features.Strings.StrPtr ManufacturingID = Features.Strings.StrPtr.New("Manufacturing ID");
            public static readonly Features.Strings.StrPtr ManufacturingDate = Features.Strings.StrPtr.New("Manufacturing Date");

            /// <summary>
            /// "Converter" also comes from Conv, so this text has an entry.
            /// </summary>
            public static readonly Features.Strings.StrPtr Converter = Features.Strings.StrPtr.New("Converter");
            public static readonly Features.Strings.StrPtr Digital = Features.Strings.StrPtr.New("Digital");
            public static readonly Features.Strings.StrPtr Voltage = Features.Strings.StrPtr.New("Voltage");
            public static readonly Features.Strings.StrPtr Current = Features.Strings.StrPtr.New("Current");
            public static readonly Features.Strings.StrPtr Temperature = Features.Strings.StrPtr.New("Temperature");
            public static readonly Features.Strings.StrPtr Humidity = Features.Strings.StrPtr.New("Humidity");
            public static readonly Features.Strings.StrPtr Miscellaneous = Features.Strings.StrPtr.New("Miscellaneous");
            public static readonly Features.Strings.StrPtr Adio = Features.Strings.StrPtr.New("Adio");
            public static readonly Features.Strings.StrPtr Custom = Features.Strings.StrPtr.New("Custom");

            public static readonly Features.Strings.StrPtr DCBusExtraLow = Features.Strings.StrPtr.New("DC Bus Extra Low");
            public static readonly Features.Strings.StrPtr DCBusLow = Features.Strings.StrPtr.New("DC Bus Low");
            public static readonly Features.Strings.StrPtr DCBusHigh = Features.Strings.StrPtr.New("DC Bus High");
            public static readonly Features.Strings.StrPtr DCBusExtraHigh = Features.Strings.StrPtr.New("DC Bus Extra High");
            public static readonly Features.Strings.StrPtr DCBusVoltageSenseFailure = Features.Strings.StrPtr.New("DC Bus Voltage Sense Failure");
            public static readonly Features.Strings.StrPtr MainsFailure = Features.Strings.StrPtr.New("Mains Failure");
            public static readonly Features.Strings.StrPtr MainsPartialFailure = Features.Strings.StrPtr.New("Mains Partial Failure");
            public static readonly Features.Strings.StrPtr MainsLow = Features.Strings.StrPtr.New("Mains Low");
            public static readonly Features.Strings.StrPtr MainsHigh = Features.Strings.StrPtr.New("Mains High");
            public static readonly Features.Strings.StrPtr OneConverterFailure = Features.Strings.StrPtr.New("One Converter Failure");
            public static readonly Features.Strings.StrPtr MoreThanOneConverterFailure = Features.Strings.StrPtr.New("More Than One Converter Failure");
            public static readonly Features.Strings.StrPtr MissingConverters = Features.Strings.StrPtr.New("Missing Converters");
            public static readonly Features.Strings.StrPtr MissingConvertersCommLost = Features.Strings.StrPtr.New("Missing Converters - Comm Lost");
            public static readonly Features.Strings.StrPtr BatteryLastTestFailed = Features.Strings.StrPtr.New("Battery Last Test Failed");
            public static readonly Features.Strings.StrPtr BatteryOnDischarge = Features.Strings.StrPtr.New("Battery On Discharge");
            public static readonly Features.Strings.StrPtr BatteryLvdRelayOpen = Features.Strings.StrPtr.New("Battery LVD Relay Open");
            public static readonly Features.Strings.StrPtr BatteryTemperatureTooHigh = Features.Strings.StrPtr.New("Battery Temperature Too High");
            public static readonly Features.Strings.StrPtr BatteryTemperatureTooLow = Features.Strings.StrPtr.New("Battery Temperature Too Low");
            public static readonly Features.Strings.StrPtr BatteryTemperatureSensorFail = Features.Strings.StrPtr.New("Battery Temperature Sensor Fail");
            public static readonly Features.Strings.StrPtr AmbientTemperatureTooHigh = Features.Strings.StrPtr.New("Ambient Temperature Too High");
            public static readonly Features.Strings.StrPtr AmbientTemperatureTooLow = Features.Strings.StrPtr.New("Ambient Temperature Too Low");
            public static readonly Features.Strings.StrPtr AmbientTemperatureSensorFail = Features.Strings.StrPtr.New("Ambient Temperature Sensor Fail");
            public static readonly Features.Strings.StrPtr HumidityOutOfRange = Features.Strings.StrPtr.New("Humidity Out Of Range");
            public static readonly Features.Strings.StrPtr DistributionBreakerOpen = Features.Strings.StrPtr.New("Distribution Breaker Open");
            public static readonly Features.Strings.StrPtr BatteryBreakerOpen = Features.Strings.StrPtr.New("Battery Breaker Open");
            public static readonly Features.Strings.StrPtr DigitalInput1 = Features.Strings.StrPtr.New("Digital Input 1");
            public static readonly Features.Strings.StrPtr DigitalInput2 = Features.Strings.StrPtr.New("Digital Input 2");
            public static readonly Features.Strings.StrPtr DigitalInput3 = Features.Strings.StrPtr.New("Digital Input 3");
            public static readonly Features.Strings.StrPtr DigitalInput4 = Features.Strings.StrPtr.New("Digital Input 4");
            public static readonly Features.Strings.StrPtr DigitalInput5 = Features.Strings.StrPtr.New("Digital Input 5");
            public static readonly Features.Strings.StrPtr DigitalInput6 = Features.Strings.StrPtr.New("Digital Input 6");
            public static readonly Features.Strings.StrPtr DigitalInput7 = Features.Strings.StrPtr.New("Digital Input 7");
            public static readonly Features.Strings.StrPtr DigitalInput8 = Features.Strings.StrPtr.New("Digital Input 8");
            public static readonly Features.Strings.StrPtr DigitalInput9 = Features.Strings.StrPtr.New("Digital Input 9");
            public static readonly Features.Strings.StrPtr DigitalInput10 = Features.Strings.StrPtr.New("Digital Input 10");
            public static readonly Features.Strings.StrPtr DigitalInput11 = Features.Strings.StrPtr.New("Digital Input 11");
            public static readonly Features.Strings.StrPtr DigitalInput12 = Features.Strings.StrPtr.New("Digital Input 12");

            public static readonly Features.Strings.StrPtr General = Features.Strings.StrPtr.New("General");
            public static readonly Features.Strings.StrPtr DCMode = Features.Strings.StrPtr.New("DC Mode");
            public static readonly Features.Strings.StrPtr PreviousDCMode = Features.Strings.StrPtr.New("Previous DC Mode");
            public static readonly Features.Strings.StrPtr BusVoltage = Features.Strings.StrPtr.New("Bus Voltage");
            public static readonly Features.Strings.StrPtr RatioDeliveredOnAvailablePower = Features.Strings.StrPtr.New("Ratio Delivered On Available Power");
            public static readonly Features.Strings.StrPtr MinutesSinceLastACFailureBegin = Features.Strings.StrPtr.New("Minutes Since Last AC Failure Begin");
            public static readonly Features.Strings.StrPtr MinutesSinceLastACFailureEnd = Features.Strings.StrPtr.New("Minutes Since Last AC Failure End");

            public static readonly Features.Strings.StrPtr Mains = Features.Strings.StrPtr.New("Mains");

            /// <summary>
            /// This text reaches the table through _Remote's Converters field.
            /// </summary>
            public static readonly Features.Strings.StrPtr Converters = Features.Strings.StrPtr.New("Converters");
            /// <summary>
            /// The converter-worded totals in this group have no twin in a scanned class, so they
            /// are not added; their Rectifier counterparts in DcSyst are.
            /// </summary>
            public static readonly Features.Strings.StrPtr ConvertersOutputPower = Features.Strings.StrPtr.New("Converters Output Power");
            public static readonly Features.Strings.StrPtr ConvertersOutputCurrent = Features.Strings.StrPtr.New("Converters Output Current");
            public static readonly Features.Strings.StrPtr ConvertersOutputPowerMax = Features.Strings.StrPtr.New("Converters Output Power Max");
            public static readonly Features.Strings.StrPtr ConvertersOutputCurrentMax = Features.Strings.StrPtr.New("Converters Output Current Max");
            public static readonly Features.Strings.StrPtr NumberOfConverterMax = Features.Strings.StrPtr.New("Number Of Converter Max");
            public static readonly Features.Strings.StrPtr NumberOfPresentConverter = Features.Strings.StrPtr.New("Number Of Present Converter");
            public static readonly Features.Strings.StrPtr NumberOfAbsentConverter = Features.Strings.StrPtr.New("Number Of Absent Converter");
            public static readonly Features.Strings.StrPtr NumberOfActiveConverter = Features.Strings.StrPtr.New("Number Of Active Converter");
            public static readonly Features.Strings.StrPtr NumberOfACFailConverter = Features.Strings.StrPtr.New("Number Of AC-Fail Converter");
            public static readonly Features.Strings.StrPtr NumberOfDCFailConverter = Features.Strings.StrPtr.New("Number Of DC-Fail Converter");
            public static readonly Features.Strings.StrPtr NumberOfRemoteOffConverter = Features.Strings.StrPtr.New("Number Of Remote Off Converter");
            public static readonly Features.Strings.StrPtr NumberOfOverTemperatureConverter = Features.Strings.StrPtr.New("Number Of Over Temperature Converter");
            public static readonly Features.Strings.StrPtr NumberOfCommFailConverter = Features.Strings.StrPtr.New("Number Of Comm Fail Converter");
            public static readonly Features.Strings.StrPtr MainsPhase1Voltage = Features.Strings.StrPtr.New("Mains Phase 1 Voltage");
            public static readonly Features.Strings.StrPtr MainsPhase2Voltage = Features.Strings.StrPtr.New("Mains Phase 2 Voltage");
            public static readonly Features.Strings.StrPtr MainsPhase3Voltage = Features.Strings.StrPtr.New("Mains Phase 3 Voltage");

            public static readonly Features.Strings.StrPtr Load = Features.Strings.StrPtr.New("Load");
            public static readonly Features.Strings.StrPtr LoadPower = Features.Strings.StrPtr.New("Load Power");
            public static readonly Features.Strings.StrPtr LoadCurrent = Features.Strings.StrPtr.New("Load Current");

            public static readonly Features.Strings.StrPtr Battery = Features.Strings.StrPtr.New("Battery");
            public static readonly Features.Strings.StrPtr BatteryInputCurrent = Features.Strings.StrPtr.New("Battery Input Current");
            public static readonly Features.Strings.StrPtr BatteryString1InputCurrent = Features.Strings.StrPtr.New("Battery String 1 Input Current");
            public static readonly Features.Strings.StrPtr BatteryString2InputCurrent = Features.Strings.StrPtr.New("Battery String 2 Input Current");
            public static readonly Features.Strings.StrPtr BatteryString3InputCurrent = Features.Strings.StrPtr.New("Battery String 3 Input Current");
            public static readonly Features.Strings.StrPtr BatteryInputPower = Features.Strings.StrPtr.New("Battery Input Power");
            public static readonly Features.Strings.StrPtr BatteryTemperature = Features.Strings.StrPtr.New("Battery Temperature");
            public static readonly Features.Strings.StrPtr BatteryTestState = Features.Strings.StrPtr.New("Battery Test State");
            public static readonly Features.Strings.StrPtr BatteryTestDischargedCapacity = Features.Strings.StrPtr.New("Battery Test Discharged Capacity");
            public static readonly Features.Strings.StrPtr BatteryTestFinalVoltage = Features.Strings.StrPtr.New("Battery Test Final Voltage");
            public static readonly Features.Strings.StrPtr PreviousBatteryTestState = Features.Strings.StrPtr.New("Previous Battery Test State");
            public static readonly Features.Strings.StrPtr MinutesSinceLastTestBattery = Features.Strings.StrPtr.New("Minutes Since Last Test Battery");
            public static readonly Features.Strings.StrPtr BatteryChargeCapacity = Features.Strings.StrPtr.New("Battery Charge Capacity");
            public static readonly Features.Strings.StrPtr CalculatedAutonomy = Features.Strings.StrPtr.New("Calculated Autonomy");
            public static readonly Features.Strings.StrPtr BatteryCurrentIntegration = Features.Strings.StrPtr.New("Battery Current Integration");

            public static readonly Features.Strings.StrPtr AmbientTemperature = Features.Strings.StrPtr.New("Ambient Temperature");

            public static readonly Features.Strings.StrPtr Sensors = Features.Strings.StrPtr.New("Sensors");
            public static readonly Features.Strings.StrPtr VoltageSense = Features.Strings.StrPtr.New("Voltage Sense");
            public static readonly Features.Strings.StrPtr VoltageSense1 = Features.Strings.StrPtr.New("Voltage Sense 1");
            public static readonly Features.Strings.StrPtr VoltageSense2 = Features.Strings.StrPtr.New("Voltage Sense 2");
            public static readonly Features.Strings.StrPtr VoltageSense3 = Features.Strings.StrPtr.New("Voltage Sense 3");
            public static readonly Features.Strings.StrPtr DigitalInput4Counter = Features.Strings.StrPtr.New("Digital Input 4 Counter");
            public static readonly Features.Strings.StrPtr Temperature1 = Features.Strings.StrPtr.New("Temperature 1");
            public static readonly Features.Strings.StrPtr Temperature2 = Features.Strings.StrPtr.New("Temperature 2");
            public static readonly Features.Strings.StrPtr ShuntVoltage = Features.Strings.StrPtr.New("Shunt Voltage");

            public static readonly Features.Strings.StrPtr DryAlarm1AlternativeBooleanCondition = Features.Strings.StrPtr.New("Dry Alarm 1 Alternative Boolean Condition");
            public static readonly Features.Strings.StrPtr DryAlarm2AlternativeBooleanCondition = Features.Strings.StrPtr.New("Dry Alarm 2 Alternative Boolean Condition");
            public static readonly Features.Strings.StrPtr DryAlarm3AlternativeBooleanCondition = Features.Strings.StrPtr.New("Dry Alarm 3 Alternative Boolean Condition");
            public static readonly Features.Strings.StrPtr DryAlarm4AlternativeBooleanCondition = Features.Strings.StrPtr.New("Dry Alarm 4 Alternative Boolean Condition");
            public static readonly Features.Strings.StrPtr DryAlarm1BooleanCondition = Features.Strings.StrPtr.New("Dry Alarm 1 Boolean Condition");
            public static readonly Features.Strings.StrPtr DryAlarm2BooleanCondition = Features.Strings.StrPtr.New("Dry Alarm 2 Boolean Condition");
            public static readonly Features.Strings.StrPtr DryAlarm3BooleanCondition = Features.Strings.StrPtr.New("Dry Alarm 3 Boolean Condition");
            public static readonly Features.Strings.StrPtr DryAlarm4BooleanCondition = Features.Strings.StrPtr.New("Dry Alarm 4 Boolean Condition");
            public static readonly Features.Strings.StrPtr LvdPldDriverOffBooleanCondition = Features.Strings.StrPtr.New("LVD_PLD Driver Off Boolean Condition");
            public static readonly Features.Strings.StrPtr DCBusFloatVoltageat25DegC = Features.Strings.StrPtr.New("DC Bus Float Voltage at 25 degC");
            public static readonly Features.Strings.StrPtr DCBusVoltageExtraLow = Features.Strings.StrPtr.New("DC Bus Voltage Extra Low");
            public static readonly Features.Strings.StrPtr DCBusVoltageExtraLowHysteresis = Features.Strings.StrPtr.New("DC Bus Voltage Extra Low Hysteresis");
            public static readonly Features.Strings.StrPtr DCBusVoltageLow = Features.Strings.StrPtr.New("DC Bus Voltage Low");
            public static readonly Features.Strings.StrPtr DCBusVoltageLowHysteresis = Features.Strings.StrPtr.New("DC Bus Voltage Low Hysteresis");
            public static readonly Features.Strings.StrPtr DCBusVoltageHigh = Features.Strings.StrPtr.New("DC Bus Voltage High");
            public static readonly Features.Strings.StrPtr DCBusVoltageHighHysteresis = Features.Strings.StrPtr.New("DC Bus Voltage High Hysteresis");
            public static readonly Features.Strings.StrPtr DCBusVoltageExtraHigh = Features.Strings.StrPtr.New("DC Bus Voltage Extra High");
            public static readonly Features.Strings.StrPtr DCBusVoltageExtraHighHysteresis = Features.Strings.StrPtr.New("DC Bus Voltage Extra High Hysteresis");
            public static readonly Features.Strings.StrPtr LVDDisconnectVoltage = Features.Strings.StrPtr.New("LVD Disconnect Voltage");
            public static readonly Features.Strings.StrPtr LVDDisconnectDelay = Features.Strings.StrPtr.New("LVD Disconnect Delay");
            public static readonly Features.Strings.StrPtr TemperatureCompensation = Features.Strings.StrPtr.New("Temperature Compensation");
            public static readonly Features.Strings.StrPtr TemperatureCompensationSlope = Features.Strings.StrPtr.New("Temperature Compensation Slope");
            public static readonly Features.Strings.StrPtr MaximumPositiveTemperatureCompensation = Features.Strings.StrPtr.New("Maximum Positive Temperature Compensation");
            public static readonly Features.Strings.StrPtr MaximumNegativeTemperatureCompensation = Features.Strings.StrPtr.New("Maximum Negative Temperature Compensation");
            public static readonly Features.Strings.StrPtr MinimalNumberOfPresentConverters = Features.Strings.StrPtr.New("Minimal Number Of Present Converters");
            /// <summary>
            /// DcSyst declares the identical text, so this one has an entry.
            /// </summary>
            public static readonly Features.Strings.StrPtr ForcedRemoteOffRectifers = Features.Strings.StrPtr.New("Forced Remote Off Rectifers");
            public static readonly Features.Strings.StrPtr BatteryChargeCurrentLimit = Features.Strings.StrPtr.New("Battery Charge Current Limit");
            public static readonly Features.Strings.StrPtr Battery2ChargeCurrentLimit = Features.Strings.StrPtr.New("Battery 2 Charge Current Limit");
            public static readonly Features.Strings.StrPtr Battery3ChargeCurrentLimit = Features.Strings.StrPtr.New("Battery 3 Charge Current Limit");
            public static readonly Features.Strings.StrPtr BatteryStringCapacity = Features.Strings.StrPtr.New("Battery String Capacity");
            public static readonly Features.Strings.StrPtr Battery2StringCapacity = Features.Strings.StrPtr.New("Battery 2 String Capacity");
            public static readonly Features.Strings.StrPtr Battery3StringCapacity = Features.Strings.StrPtr.New("Battery 3 String Capacity");
            public static readonly Features.Strings.StrPtr BatteryTemperatureLow = Features.Strings.StrPtr.New("Battery Temperature Low");
            public static readonly Features.Strings.StrPtr BatteryTemperatureHigh = Features.Strings.StrPtr.New("Battery Temperature High");
            public static readonly Features.Strings.StrPtr BatteryTemperatureHysteresis = Features.Strings.StrPtr.New("Battery Temperature Hysteresis");
            public static readonly Features.Strings.StrPtr MinimalCurrentForDischargingAlarm = Features.Strings.StrPtr.New("Minimal Current For Discharging Alarm");
            public static readonly Features.Strings.StrPtr CurrentHysteresisForDischargingAlarm = Features.Strings.StrPtr.New("Current Hysteresis For Discharging Alarm");
            public static readonly Features.Strings.StrPtr PeukertNumber = Features.Strings.StrPtr.New("Peukert Number");
            public static readonly Features.Strings.StrPtr ShuntRatingAt60mV = Features.Strings.StrPtr.New("Shunt Rating At 60mV");
            public static readonly Features.Strings.StrPtr Shunt1RatingAt60mV = Features.Strings.StrPtr.New("Shunt 1 Rating At 60mV");
            public static readonly Features.Strings.StrPtr Shunt2RatingAt60mV = Features.Strings.StrPtr.New("Shunt 2 Rating At 60mV");
            public static readonly Features.Strings.StrPtr Shunt3RatingAt60mV = Features.Strings.StrPtr.New("Shunt 3 Rating At 60mV");

            /// <summary>
            /// The Boost texts in this group are identical to DcSyst's and share its entries.
            /// </summary>
            public static readonly Features.Strings.StrPtr Boost = Features.Strings.StrPtr.New("Boost");
            public static readonly Features.Strings.StrPtr BoostAutomatic = Features.Strings.StrPtr.New("Boost Automatic");
            public static readonly Features.Strings.StrPtr BoostActivationLowVoltage = Features.Strings.StrPtr.New("Boost Activation Low Voltage");
            public static readonly Features.Strings.StrPtr BoostTerminationVoltage = Features.Strings.StrPtr.New("Boost Termination Voltage");
            public static readonly Features.Strings.StrPtr BoostTerminationCurrent = Features.Strings.StrPtr.New("Boost Termination Current");
            public static readonly Features.Strings.StrPtr BoostTerminationTime = Features.Strings.StrPtr.New("Boost Termination Time");

            public static readonly Features.Strings.StrPtr Equalize = Features.Strings.StrPtr.New("Equalize");
            /// <summary>
            /// Unlike the Boost group, these Equalize texts, apart from the plain "Equalize" above,
            /// are not declared by DcSyst, whose equalize settings use other wording, so they are
            /// not added.
            /// </summary>
            public static readonly Features.Strings.StrPtr EqualizeAutomatic = Features.Strings.StrPtr.New("Equalize Automatic");
            public static readonly Features.Strings.StrPtr EqualizeActivationLowVoltage = Features.Strings.StrPtr.New("Equalize Activation Low Voltage");
            public static readonly Features.Strings.StrPtr EqualizeTerminationVoltage = Features.Strings.StrPtr.New("Equalize Termination Voltage");
            public static readonly Features.Strings.StrPtr EqualizeTerminationCurrent = Features.Strings.StrPtr.New("Equalize Termination Current");
            /// <summary>
            /// DcSyst has a field with this name, but its text reads "Equalize Battery Current
            /// Terminated Duration". The texts differ, so this one gets no entry.
            /// </summary>
            public static readonly Features.Strings.StrPtr EqualizeTerminationTime = Features.Strings.StrPtr.New("Equalize Termination Time");

            /// <summary>
            /// The battery-test texts repeat DcSyst's word for word and share its entries.
            /// </summary>
            public static readonly Features.Strings.StrPtr BatteryTest = Features.Strings.StrPtr.New("Battery Test");
            public static readonly Features.Strings.StrPtr BatteryTestEndVoltage = Features.Strings.StrPtr.New("Battery Test End Voltage");
            public static readonly Features.Strings.StrPtr BatteryTestDischargeRatio = Features.Strings.StrPtr.New("Battery Test Discharge Ratio");
            public static readonly Features.Strings.StrPtr BatteryTestInterval = Features.Strings.StrPtr.New("Battery Test Interval");
            public static readonly Features.Strings.StrPtr BatteryTestDischargeCurrent = Features.Strings.StrPtr.New("Battery Test Discharge Current");
            public static readonly Features.Strings.StrPtr BatteryTestMinimalDischargeCurrent = Features.Strings.StrPtr.New("Battery Test Minimal Discharge Current");
            public static readonly Features.Strings.StrPtr BatteryTestTimeOut = Features.Strings.StrPtr.New("Battery Test Time Out");
            public static readonly Features.Strings.StrPtr BatteryTestRequestedMinutesWithoutMainsFailure = Features.Strings.StrPtr.New("Battery Test Requested Minutes Without Mains Failure");

            public static readonly Features.Strings.StrPtr SmartEnergyBooleanCondition = Features.Strings.StrPtr.New("Smart Energy Boolean Condition");
            public static readonly Features.Strings.StrPtr SmartEnergy = Features.Strings.StrPtr.New("Smart Energy");
            public static readonly Features.Strings.StrPtr PowerSave = Features.Strings.StrPtr.New("Power Save");
            public static readonly Features.Strings.StrPtr DryAlarms = Features.Strings.StrPtr.New("Dry Alarms");
            public static readonly Features.Strings.StrPtr DigitalInputs = Features.Strings.StrPtr.New("Digital Inputs");

            public static readonly Features.Strings.StrPtr DigitalInput1Name = Features.Strings.StrPtr.New("Digital Input 1 Name");
            public static readonly Features.Strings.StrPtr DigitalInput1NormallyClosed = Features.Strings.StrPtr.New("Digital Input 1 Normally Closed");

            public static readonly Features.Strings.StrPtr DigitalInput2Name = Features.Strings.StrPtr.New("Digital Input 2 Name");
            public static readonly Features.Strings.StrPtr DigitalInput2NormallyClosed = Features.Strings.StrPtr.New("Digital Input 2 Normally Closed");

            public static readonly Features.Strings.StrPtr DigitalInput3Name = Features.Strings.StrPtr.New("Digital Input 3 Name");
            public static readonly Features.Strings.StrPtr DigitalInput3NormallyClosed = Features.Strings.StrPtr.New("Digital Input 3 Normally Closed");

            public static readonly Features.Strings.StrPtr DigitalInput4Name = Features.Strings.StrPtr.New("Digital Input 4 Name");
            public static readonly Features.Strings.StrPtr DigitalInput4NormallyClosed = Features.Strings.StrPtr.New("Digital Input 4 Normally Closed");

            public static readonly Features.Strings.StrPtr DigitalInput5Name = Features.Strings.StrPtr.New("Digital Input 5 Name");
            public static readonly Features.Strings.StrPtr DigitalInput5NormallyClosed = Features.Strings.StrPtr.New("Digital Input 5 Normally Closed");

            public static readonly Features.Strings.StrPtr DigitalInput6Name = Features.Strings.StrPtr.New("Digital Input 6 Name");
            public static readonly Features.Strings.StrPtr DigitalInput6NormallyClosed = Features.Strings.StrPtr.New("Digital Input 6 Normally Closed");

            public static readonly Features.Strings.StrPtr DigitalInput7Name = Features.Strings.StrPtr.New("Digital Input 7 Name");
            public static readonly Features.Strings.StrPtr DigitalInput7NormallyClosed = Features.Strings.StrPtr.New("Digital Input 7 Normally Closed");

            public static readonly Features.Strings.StrPtr DigitalInput8Name = Features.Strings.StrPtr.New("Digital Input 8 Name");
            public static readonly Features.Strings.StrPtr DigitalInput8NormallyClosed = Features.Strings.StrPtr.New("Digital Input 8 Normally Closed");

            public static readonly Features.Strings.StrPtr DigitalInput9Name = Features.Strings.StrPtr.New("Digital Input 9 Name");
            public static readonly Features.Strings.StrPtr DigitalInput9NormallyClosed = Features.Strings.StrPtr.New("Digital Input 9 Normally Closed");

            public static readonly Features.Strings.StrPtr DigitalInput10Name = Features.Strings.StrPtr.New("Digital Input 10 Name");
            public static readonly Features.Strings.StrPtr DigitalInput10NormallyClosed = Features.Strings.StrPtr.New("Digital Input 10 Normally Closed");

            public static readonly Features.Strings.StrPtr DigitalInput11Name = Features.Strings.StrPtr.New("Digital Input 11 Name");
            public static readonly Features.Strings.StrPtr DigitalInput11NormallyClosed = Features.Strings.StrPtr.New("Digital Input 11 Normally Closed");

            public static readonly Features.Strings.StrPtr DigitalInput12Name = Features.Strings.StrPtr.New("Digital Input 12 Name");
            public static readonly Features.Strings.StrPtr DigitalInput12NormallyClosed = Features.Strings.StrPtr.New("Digital Input 12 Normally Closed");

            public static readonly Features.Strings.StrPtr AmbientTemperatureLow = Features.Strings.StrPtr.New("Ambient Temperature Low");
            public static readonly Features.Strings.StrPtr AmbientTemperatureHigh = Features.Strings.StrPtr.New("Ambient Temperature High");
            public static readonly Features.Strings.StrPtr AmbientTemperatureHysteresis = Features.Strings.StrPtr.New("Ambient Temperature Hysteresis");
            public static readonly Features.Strings.StrPtr ACVoltageHigh = Features.Strings.StrPtr.New("AC Voltage High");
            public static readonly Features.Strings.StrPtr ACVoltageLow = Features.Strings.StrPtr.New("AC Voltage Low");
            public static readonly Features.Strings.StrPtr ACVoltageHysteris = Features.Strings.StrPtr.New("AC Voltage Hysteresis");

            public static readonly Features.Strings.StrPtr BackToFloat = Features.Strings.StrPtr.New("Back To Float");
            public static readonly Features.Strings.StrPtr StartBatteryTest = Features.Strings.StrPtr.New("Start Battery Test");
            public static readonly Features.Strings.StrPtr ForceBatteryTest = Features.Strings.StrPtr.New("Force Battery Test");
            public static readonly Features.Strings.StrPtr StartBoostMode = Features.Strings.StrPtr.New("Start Boost Mode");
            public static readonly Features.Strings.StrPtr StartEqualizeMode = Features.Strings.StrPtr.New("Start Equalize Mode");
            public static readonly Features.Strings.StrPtr OpenTheLVD = Features.Strings.StrPtr.New("Open The LVD");
            public static readonly Features.Strings.StrPtr CloseTheLVD = Features.Strings.StrPtr.New("Close The LVD");
            public static readonly Features.Strings.StrPtr CorrectBatteryCurrentOffset = Features.Strings.StrPtr.New("Correct Battery Current Offset");
            public static readonly Features.Strings.StrPtr ResetBatteryCurrentIntegration = Features.Strings.StrPtr.New("Reset Battery Current Integration");
            public static readonly Features.Strings.StrPtr ResetLastBatteryTestState = Features.Strings.StrPtr.New("Reset Last Battery Test State");
            public static readonly Features.Strings.StrPtr SaveConfigurationInMCU = Features.Strings.StrPtr.New("Save Configuration In MCU");
            public static readonly Features.Strings.StrPtr LVD = Features.Strings.StrPtr.New("LVD");
            /// <summary>
            /// Converter wording again: no scanned class declares this text, so it gets no entry.
            /// </summary>
            public static readonly Features.Strings.StrPtr EfficiencyOptimizedNumberOfConverter = Features.Strings.StrPtr.New("Efficiency Optimized Number Of Converter");

            public static readonly Features.Strings.StrPtr AssetData = Features.Strings.StrPtr.New("Asset Data");

            public static readonly Features.Strings.StrPtr ListoftheAvailableRecordedBatteryTest = Features.Strings.StrPtr.New("List of the Available Recorded Battery Test");
            public static readonly Features.Strings.StrPtr BatteryRecordInfo = Features.Strings.StrPtr.New("Battery Record Info");
            public static readonly Features.Strings.StrPtr Download = Features.Strings.StrPtr.New("Download");
        }
        #endregion

        #region "String definition" Event
        /// <summary>
        /// Event
        /// </summary>
        public partial class Event
        {
            /// <summary>
            /// Event is scanned. These texts appear in no other class, so each is collected once.
            /// </summary>
            public static readonly Features.Strings.StrPtr CompasMonitoringStarted = Features.Strings.StrPtr.New("Comp@s Monitoring Started");
            public static readonly Features.Strings.StrPtr CompasIsRebooting = Features.Strings.StrPtr.New("Comp@s is rebooting");
            public static readonly Features.Strings.StrPtr CANBusNodeDetected = Features.Strings.StrPtr.New("CAN Bus Node Detected");
            public static readonly Features.Strings.StrPtr CANBusNodeRemoved = Features.Strings.StrPtr.New("CAN Bus Node Removed");
            public static readonly Features.Strings.StrPtr BadgeReaderErrorCode = Features.Strings.StrPtr.New("Badge Reader Error Code");
            public static readonly Features.Strings.StrPtr ElectronicLock1Disabled = Features.Strings.StrPtr.New("Electronic Lock 1 Disabled");
            public static readonly Features.Strings.StrPtr ElectronicLock2Disabled = Features.Strings.StrPtr.New("Electronic Lock 2 Disabled");
            public static readonly Features.Strings.StrPtr ElectronicLock1Enabled = Features.Strings.StrPtr.New("Electronic Lock 1 Enabled");
            public static readonly Features.Strings.StrPtr ElectronicLock2Enabled = Features.Strings.StrPtr.New("Electronic Lock 2 Enabled");
            public static readonly Features.Strings.StrPtr AccessRequestBadgeReader1 = Features.Strings.StrPtr.New("Access Request Badge Reader 1");
            public static readonly Features.Strings.StrPtr DCSystemDying = Features.Strings.StrPtr.New("DC System Dying");
            public static readonly Features.Strings.StrPtr DCSystemStarted = Features.Strings.StrPtr.New("DC System Started");
            public static readonly Features.Strings.StrPtr DCModeChanged = Features.Strings.StrPtr.New("DC Mode Changed");
            public static readonly Features.Strings.StrPtr ConfigurationSaved = Features.Strings.StrPtr.New("Configuration Saved");
            public static readonly Features.Strings.StrPtr ErrorWhileSavingConfiguration = Features.Strings.StrPtr.New("Error While Saving Configuration");
            public static readonly Features.Strings.StrPtr ErrorWhileSavingRecords = Features.Strings.StrPtr.New("Error While Saving Records");
            public static readonly Features.Strings.StrPtr EventsSaved = Features.Strings.StrPtr.New("Events Saved");
            public static readonly Features.Strings.StrPtr RecordsSaved = Features.Strings.StrPtr.New("Records Saved");
            public static readonly Features.Strings.StrPtr RecordsArchived = Features.Strings.StrPtr.New("Records Archived");
            public static readonly Features.Strings.StrPtr ErrorWhileSavingEvents = Features.Strings.StrPtr.New("Error While Saving Events");
        }
        #endregion

        #region "String definition" _enum
        /// <summary>
        /// _enum
        /// </summary>
        public class _enum
        {
            /// <summary>
            /// _enum is scanned. "Float" exists only here, while "Boost", "Equalize", "Battery
            /// Test" and "Mains Failure" repeat DcSyst texts and share their entries.
            /// </summary>
            public static readonly Features.Strings.StrPtr Float = Features.Strings.StrPtr.New("Float");
            public static readonly Features.Strings.StrPtr Boost = Features.Strings.StrPtr.New("Boost");
            public static readonly Features.Strings.StrPtr Equalize = Features.Strings.StrPtr.New("Equalize");
            public static readonly Features.Strings.StrPtr BatteryTest = Features.Strings.StrPtr.New("Battery Test");
            public static readonly Features.Strings.StrPtr MainsFailure = Features.Strings.StrPtr.New("Mains Failure");
            public static readonly Features.Strings.StrPtr Slave = Features.Strings.StrPtr.New("Slave");
            public static readonly Features.Strings.StrPtr Safe = Features.Strings.StrPtr.New("Safe");
            public static readonly Features.Strings.StrPtr NeverTested = Features.Strings.StrPtr.New("Never Tested");
            public static readonly Features.Strings.StrPtr Success = Features.Strings.StrPtr.New("Success");
            public static readonly Features.Strings.StrPtr OnGoing = Features.Strings.StrPtr.New("On Going");
            /// <summary>
            /// The colon with spaces on both sides is part of the key, so the translation line
            /// begins "Failed : Timeout;".
            /// </summary>
            public static readonly Features.Strings.StrPtr FailedTimeout = Features.Strings.StrPtr.New("Failed : Timeout");
            public static readonly Features.Strings.StrPtr FailedVbusTooLow = Features.Strings.StrPtr.New("Failed : Bus Voltage Too Low");
            public static readonly Features.Strings.StrPtr FailedLoadTooLow = Features.Strings.StrPtr.New("Failed : Load Too Low");
            public static readonly Features.Strings.StrPtr FailedACFailure = Features.Strings.StrPtr.New("Failed : Mains Failure");
            public static readonly Features.Strings.StrPtr FailedCanceled = Features.Strings.StrPtr.New("Failed : Canceled");
            public static readonly Features.Strings.StrPtr FailedLVDOpened = Features.Strings.StrPtr.New("Failed : LVD Opened");
        }
        #endregion

        #region "String definition" DcSyst
        /// <summary>
        /// DcSyst
        /// </summary>
        public partial class DcSyst
        {
            /// <summary>
            /// DcSyst is scanned and holds the largest set of texts. Many are repeated in Rect,
            /// Conv, _enum and the unscanned DcSystConv, and those repeats reach the table through
            /// the entries collected here.
            /// </summary>
            public static readonly Features.Strings.StrPtr DCSystem = Features.Strings.StrPtr.New("DC System");
            public static readonly Features.Strings.StrPtr EnergySystem = Features.Strings.StrPtr.New("Energy System");

            public static readonly Features.Strings.StrPtr Description = Features.Strings.StrPtr.New("Description");
            public static readonly Features.Strings.StrPtr Reference = Features.Strings.StrPtr.New("Reference");
            public static readonly Features.Strings.StrPtr ProductInfo = Features.Strings.StrPtr.New("Product Info");
            public static readonly Features.Strings.StrPtr Customer = Features.Strings.StrPtr.New("Customer");
            public static readonly Features.Strings.StrPtr Monitoring = Features.Strings.StrPtr.New("Monitoring");
            public static readonly Features.Strings.StrPtr ProductName = Features.Strings.StrPtr.New("Product Name");
            public static readonly Features.Strings.StrPtr HardwareReference = Features.Strings.StrPtr.New("Hardware Reference");
            public static readonly Features.Strings.StrPtr HardwareRevision = Features.Strings.StrPtr.New("Hardware Revision");
            public static readonly Features.Strings.StrPtr SoftwareReference = Features.Strings.StrPtr.New("Software Reference");
            public static readonly Features.Strings.StrPtr SerialNumber = Features.Strings.StrPtr.New("Serial Number");
            public static readonly Features.Strings.StrPtr ManufacturingID = Features.Strings.StrPtr.New("Manufacturing ID");
            public static readonly Features.Strings.StrPtr ManufacturingDate = Features.Strings.StrPtr.New("Manufacturing Date");

            public static readonly Features.Strings.StrPtr Rectifier = Features.Strings.StrPtr.New("Rectifier");
            public static readonly Features.Strings.StrPtr Digital = Features.Strings.StrPtr.New("Digital");
            public static readonly Features.Strings.StrPtr Voltage = Features.Strings.StrPtr.New("Voltage");
            public static readonly Features.Strings.StrPtr Current = Features.Strings.StrPtr.New("Current");
            public static readonly Features.Strings.StrPtr Temperature = Features.Strings.StrPtr.New("Temperature");
            public static readonly Features.Strings.StrPtr Humidity = Features.Strings.StrPtr.New("Humidity");
            public static readonly Features.Strings.StrPtr Miscellaneous = Features.Strings.StrPtr.New("Miscellaneous");
            public static readonly Features.Strings.StrPtr Adio = Features.Strings.StrPtr.New("Adio");
            public static readonly Features.Strings.StrPtr Custom = Features.Strings.StrPtr.New("Custom");

            public static readonly Features.Strings.StrPtr DCBus = Features.Strings.StrPtr.New("DC Bus");
            public static readonly Features.Strings.StrPtr DCBusExtraLow = Features.Strings.StrPtr.New("DC Bus Extra Low");
            public static readonly Features.Strings.StrPtr DCBusLow = Features.Strings.StrPtr.New("DC Bus Low");
            public static readonly Features.Strings.StrPtr DCBusHigh = Features.Strings.StrPtr.New("DC Bus High");
            public static readonly Features.Strings.StrPtr DCBusExtraHigh = Features.Strings.StrPtr.New("DC Bus Extra High");
            public static readonly Features.Strings.StrPtr DCBusVoltageSenseFailure = Features.Strings.StrPtr.New("DC Bus Voltage Sense Failure");

            public static readonly Features.Strings.StrPtr ACBus = Features.Strings.StrPtr.New("AC Bus");
            public static readonly Features.Strings.StrPtr MainsFailure = Features.Strings.StrPtr.New("Mains Failure");
            public static readonly Features.Strings.StrPtr MainsPartialFailure = Features.Strings.StrPtr.New("Mains Partial Failure");
            public static readonly Features.Strings.StrPtr MainsLow = Features.Strings.StrPtr.New("Mains Low");
            public static readonly Features.Strings.StrPtr MainsHigh = Features.Strings.StrPtr.New("Mains High");
            /// <summary>
            /// These counts use rectifier wording in place of DcSystConv's converter wording, so
            /// these texts are keys and the converter versions are not.
            /// </summary>
            public static readonly Features.Strings.StrPtr OneRectifierFailure = Features.Strings.StrPtr.New("One Rectifier Failure");
            public static readonly Features.Strings.StrPtr MoreThanOneRectifierFailure = Features.Strings.StrPtr.New("More Than One Rectifier Failure");
            public static readonly Features.Strings.StrPtr MissingRectifiers = Features.Strings.StrPtr.New("Missing Rectifiers");
            public static readonly Features.Strings.StrPtr MissingRectifiersCommLost = Features.Strings.StrPtr.New("Missing Rectifiers - Comm Lost");
            public static readonly Features.Strings.StrPtr BatteryLastTestFailed = Features.Strings.StrPtr.New("Battery Last Test Failed");
            public static readonly Features.Strings.StrPtr BatteryOnDischarge = Features.Strings.StrPtr.New("Battery On Discharge");
            public static readonly Features.Strings.StrPtr BatteryLvdRelayOpen = Features.Strings.StrPtr.New("Battery LVD Relay Open");
            public static readonly Features.Strings.StrPtr BatteryTemperatureTooHigh = Features.Strings.StrPtr.New("Battery Temperature Too High");
            public static readonly Features.Strings.StrPtr BatteryTemperatureTooLow = Features.Strings.StrPtr.New("Battery Temperature Too Low");
            public static readonly Features.Strings.StrPtr BatteryTemperatureSensorFail = Features.Strings.StrPtr.New("Battery Temperature Sensor Fail");
            public static readonly Features.Strings.StrPtr AmbientTemperatureTooHigh = Features.Strings.StrPtr.New("Ambient Temperature Too High");
            public static readonly Features.Strings.StrPtr AmbientTemperatureTooLow = Features.Strings.StrPtr.New("Ambient Temperature Too Low");
            public static readonly Features.Strings.StrPtr AmbientTemperatureSensorFail = Features.Strings.StrPtr.New("Ambient Temperature Sensor Fail");
            public static readonly Features.Strings.StrPtr HumidityOutOfRange = Features.Strings.StrPtr.New("Humidity Out Of Range");
            public static readonly Features.Strings.StrPtr DistributionBreakerOpen = Features.Strings.StrPtr.New("Distribution Breaker Open");
            public static readonly Features.Strings.StrPtr BatteryBreakerOpen = Features.Strings.StrPtr.New("Battery Breaker Open");
            /// <summary>
            /// Sensact shares Digital Input 1 to 8; 9 to 12 come only from this class.
            /// </summary>
            public static readonly Features.Strings.StrPtr DigitalInput1 = Features.Strings.StrPtr.New("Digital Input 1");
            public static readonly Features.Strings.StrPtr DigitalInput2 = Features.Strings.StrPtr.New("Digital Input 2");
            public static readonly Features.Strings.StrPtr DigitalInput3 = Features.Strings.StrPtr.New("Digital Input 3");
            public static readonly Features.Strings.StrPtr DigitalInput4 = Features.Strings.StrPtr.New("Digital Input 4");
            public static readonly Features.Strings.StrPtr DigitalInput5 = Features.Strings.StrPtr.New("Digital Input 5");
            public static readonly Features.Strings.StrPtr DigitalInput6 = Features.Strings.StrPtr.New("Digital Input 6");
            public static readonly Features.Strings.StrPtr DigitalInput7 = Features.Strings.StrPtr.New("Digital Input 7");
            public static readonly Features.Strings.StrPtr DigitalInput8 = Features.Strings.StrPtr.New("Digital Input 8");
            public static readonly Features.Strings.StrPtr DigitalInput9 = Features.Strings.StrPtr.New("Digital Input 9");
            public static readonly Features.Strings.StrPtr DigitalInput10 = Features.Strings.StrPtr.New("Digital Input 10");
            public static readonly Features.Strings.StrPtr DigitalInput11 = Features.Strings.StrPtr.New("Digital Input 11");
            public static readonly Features.Strings.StrPtr DigitalInput12 = Features.Strings.StrPtr.New("Digital Input 12");



            public static readonly Features.Strings.StrPtr General = Features.Strings.StrPtr.New("General");
            public static readonly Features.Strings.StrPtr DCMode = Features.Strings.StrPtr.New("DC Mode");
            public static readonly Features.Strings.StrPtr PreviousDCMode = Features.Strings.StrPtr.New("Previous DC Mode");
            public static readonly Features.Strings.StrPtr BusVoltage = Features.Strings.StrPtr.New("Bus Voltage");
            public static readonly Features.Strings.StrPtr RatioDeliveredOnAvailablePower = Features.Strings.StrPtr.New("Ratio Delivered On Available Power");
            public static readonly Features.Strings.StrPtr MinutesSinceLastACFailureBegin = Features.Strings.StrPtr.New("Minutes Since Last AC Failure Begin");
            public static readonly Features.Strings.StrPtr MinutesSinceLastACFailureEnd = Features.Strings.StrPtr.New("Minutes Since Last AC Failure End");

            public static readonly Features.Strings.StrPtr Mains = Features.Strings.StrPtr.New("Mains");

            public static readonly Features.Strings.StrPtr Rectifiers = Features.Strings.StrPtr.New("Rectifiers");
            public static readonly Features.Strings.StrPtr RectifiersOutputPower = Features.Strings.StrPtr.New("Rectifiers Output Power");
            public static readonly Features.Strings.StrPtr RectifiersOutputCurrent = Features.Strings.StrPtr.New("Rectifiers Output Current");
            public static readonly Features.Strings.StrPtr RectifierOutput = Features.Strings.StrPtr.New("Rectifier Output");
            public static readonly Features.Strings.StrPtr AverageOutputVoltage = Features.Strings.StrPtr.New("Average Output Voltage");
            /// <summary>
            /// Full-sentence help keys that end in a period, which a translation line must include.
            /// </summary>
            public static readonly Features.Strings.StrPtr AverageOutputVoltageHelp = Features.Strings.StrPtr.New("The average output voltage of all communicating and non-failed rectifiers.");
            public static readonly Features.Strings.StrPtr AverageInputVoltage = Features.Strings.StrPtr.New("Average AC Mains Input Voltage");
            public static readonly Features.Strings.StrPtr AverageInputVoltageHelp = Features.Strings.StrPtr.New("The average AC mains input voltage of all communicating and non-failed rectifiers.");
            public static readonly Features.Strings.StrPtr RectifiersOutputPowerMax = Features.Strings.StrPtr.New("Rectifiers Output Power Max");
            public static readonly Features.Strings.StrPtr RectifiersOutputCurrentMax = Features.Strings.StrPtr.New("Rectifiers Output Current Max");
            public static readonly Features.Strings.StrPtr RectifiersOutputPowerMaxLive = Features.Strings.StrPtr.New("Rectifiers Output Power Max Live");
            public static readonly Features.Strings.StrPtr RectifiersOutputCurrentMaxLive = Features.Strings.StrPtr.New("Rectifiers Output Current Max Live");
            public static readonly Features.Strings.StrPtr RectifiersOutputPowerMaxNominal = Features.Strings.StrPtr.New("Rectifiers Output Power Max Nominal");
            public static readonly Features.Strings.StrPtr RectifiersOutputCurrentMaxNominal = Features.Strings.StrPtr.New("Rectifiers Output Current Max Nominal");
            public static readonly Features.Strings.StrPtr NumberOfRectifierMax = Features.Strings.StrPtr.New("Number Of Rectifier Max");
            public static readonly Features.Strings.StrPtr NumberOfPresentRectifier = Features.Strings.StrPtr.New("Number Of Present Rectifier");
            public static readonly Features.Strings.StrPtr NumberOfAbsentRectifier = Features.Strings.StrPtr.New("Number Of Absent Rectifier");
            public static readonly Features.Strings.StrPtr NumberOfActiveRectifier = Features.Strings.StrPtr.New("Number Of Active Rectifier");
            public static readonly Features.Strings.StrPtr NumberOfACFailRectifier = Features.Strings.StrPtr.New("Number Of AC-Fail Rectifier");
            public static readonly Features.Strings.StrPtr NumberOfDCFailRectifier = Features.Strings.StrPtr.New("Number Of DC-Fail Rectifier");
            public static readonly Features.Strings.StrPtr NumberOfRemoteOffRectifier = Features.Strings.StrPtr.New("Number Of Remote Off Rectifier");
            public static readonly Features.Strings.StrPtr NumberOfOverTemperatureRectifier = Features.Strings.StrPtr.New("Number Of Over Temperature Rectifier");
            public static readonly Features.Strings.StrPtr NumberOfCommFailRectifier = Features.Strings.StrPtr.New("Number Of Comm Fail Rectifier");
            public static readonly Features.Strings.StrPtr NumberOfCommFailRectifierHelp = Features.Strings.StrPtr.New("The actual number of rectifier with communication failure.");
            public static readonly Features.Strings.StrPtr NumberOfMinorAlarmRectifier = Features.Strings.StrPtr.New("Number Of Minor Alarm Rectifier");
            public static readonly Features.Strings.StrPtr NumberOfMinorAlarmRectifierHelp = Features.Strings.StrPtr.New("Number Of rectifiers with one or more active minor alarms");
            public static readonly Features.Strings.StrPtr NumberOfFanFailRectifier = Features.Strings.StrPtr.New("Number Of Fan Fail Rectifier");
            public static readonly Features.Strings.StrPtr NumberOfFanFailRectifierHelp = Features.Strings.StrPtr.New("Number Of rectifiers with one or more failed fans");
            public static readonly Features.Strings.StrPtr MainsPhase1Voltage = Features.Strings.StrPtr.New("Mains Phase 1 Voltage");
            public static readonly Features.Strings.StrPtr MainsPhase2Voltage = Features.Strings.StrPtr.New("Mains Phase 2 Voltage");
            public static readonly Features.Strings.StrPtr MainsPhase3Voltage = Features.Strings.StrPtr.New("Mains Phase 3 Voltage");

            public static readonly Features.Strings.StrPtr Load = Features.Strings.StrPtr.New("Load");
            public static readonly Features.Strings.StrPtr LoadPower = Features.Strings.StrPtr.New("Load Power");
            public static readonly Features.Strings.StrPtr LoadCurrent = Features.Strings.StrPtr.New("Load Current");

            public static readonly Features.Strings.StrPtr Battery = Features.Strings.StrPtr.New("Battery");
            public static readonly Features.Strings.StrPtr BatteryInputCurrent = Features.Strings.StrPtr.New("Battery Input Current");
            public static readonly Features.Strings.StrPtr BatteryString1InputCurrent = Features.Strings.StrPtr.New("Battery String 1 Input Current");
            public static readonly Features.Strings.StrPtr BatteryString2InputCurrent = Features.Strings.StrPtr.New("Battery String 2 Input Current");
            public static readonly Features.Strings.StrPtr BatteryString3InputCurrent = Features.Strings.StrPtr.New("Battery String 3 Input Current");
            public static readonly Features.Strings.StrPtr BatteryInputPower = Features.Strings.StrPtr.New("Battery Input Power");
            public static readonly Features.Strings.StrPtr BatteryTemperature = Features.Strings.StrPtr.New("Battery Temperature");
            public static readonly Features.Strings.StrPtr BatteryTestState = Features.Strings.StrPtr.New("Battery Test State");
            public static readonly Features.Strings.StrPtr BatteryTestDischargedCapacityRatio = Features.Strings.StrPtr.New("Battery Test Discharged Capacity Ratio");
            public static readonly Features.Strings.StrPtr BatteryTestDischargedCapacity = Features.Strings.StrPtr.New("Battery Test Discharged Capacity");
            public static readonly Features.Strings.StrPtr BatteryTestFinalVoltage = Features.Strings.StrPtr.New("Battery Test Final Voltage");
            public static readonly Features.Strings.StrPtr PreviousBatteryTestState = Features.Strings.StrPtr.New("Previous Battery Test State");
            public static readonly Features.Strings.StrPtr MinutesSinceLastTestBattery = Features.Strings.StrPtr.New("Minutes Since Last Test Battery");
            public static readonly Features.Strings.StrPtr DaysSinceLastTestBattery = Features.Strings.StrPtr.New("Days Since Last Test Battery");
            public static readonly Features.Strings.StrPtr BatteryChargeCapacity = Features.Strings.StrPtr.New("Battery Charge Capacity");
            public static readonly Features.Strings.StrPtr CalculatedAutonomy = Features.Strings.StrPtr.New("Calculated Autonomy");
            public static readonly Features.Strings.StrPtr BatteryCurrentIntegration = Features.Strings.StrPtr.New("Battery Current Integration");

            public static readonly Features.Strings.StrPtr AmbientTemperature = Features.Strings.StrPtr.New("Ambient Temperature");

            public static readonly Features.Strings.StrPtr Sensors = Features.Strings.StrPtr.New("Sensors");
            public static readonly Features.Strings.StrPtr VoltageSense = Features.Strings.StrPtr.New("Voltage Sense");
            public static readonly Features.Strings.StrPtr VoltageSense1 = Features.Strings.StrPtr.New("Voltage Sense 1");
            public static readonly Features.Strings.StrPtr VoltageSense2 = Features.Strings.StrPtr.New("Voltage Sense 2");
            public static readonly Features.Strings.StrPtr VoltageSense3 = Features.Strings.StrPtr.New("Voltage Sense 3");
            public static readonly Features.Strings.StrPtr DigitalInput4Counter = Features.Strings.StrPtr.New("Digital Input 4 Counter");
            public static readonly Features.Strings.StrPtr Temperature1 = Features.Strings.StrPtr.New("Temperature 1");
            public static readonly Features.Strings.StrPtr Temperature2 = Features.Strings.StrPtr.New("Temperature 2");
            public static readonly Features.Strings.StrPtr ShuntVoltage = Features.Strings.StrPtr.New("Shunt Voltage");

            public static readonly Features.Strings.StrPtr DryAlarm1AlternativeBooleanCondition = Features.Strings.StrPtr.New("Dry Alarm 1 Alternative Boolean Condition");
            public static readonly Features.Strings.StrPtr DryAlarm2AlternativeBooleanCondition = Features.Strings.StrPtr.New("Dry Alarm 2 Alternative Boolean Condition");
            public static readonly Features.Strings.StrPtr DryAlarm3AlternativeBooleanCondition = Features.Strings.StrPtr.New("Dry Alarm 3 Alternative Boolean Condition");
            public static readonly Features.Strings.StrPtr DryAlarm4AlternativeBooleanCondition = Features.Strings.StrPtr.New("Dry Alarm 4 Alternative Boolean Condition");
            public static readonly Features.Strings.StrPtr DryAlarm1BooleanCondition = Features.Strings.StrPtr.New("Dry Alarm 1 Boolean Condition");
            public static readonly Features.Strings.StrPtr DryAlarm2BooleanCondition = Features.Strings.StrPtr.New("Dry Alarm 2 Boolean Condition");
            public static readonly Features.Strings.StrPtr DryAlarm3BooleanCondition = Features.Strings.StrPtr.New("Dry Alarm 3 Boolean Condition");
            public static readonly Features.Strings.StrPtr DryAlarm4BooleanCondition = Features.Strings.StrPtr.New("Dry Alarm 4 Boolean Condition");
            public static readonly Features.Strings.StrPtr LvdPldDriverOffBooleanCondition = Features.Strings.StrPtr.New("LVD_PLD Driver Off Boolean Condition");
            /// <summary>
            /// The digits and "degC" are part of the key.
            /// </summary>
            public static readonly Features.Strings.StrPtr DCBusFloatVoltageat25DegC = Features.Strings.StrPtr.New("DC Bus Float Voltage at 25 degC");
            public static readonly Features.Strings.StrPtr DCBusVoltageExtraLow = Features.Strings.StrPtr.New("DC Bus Voltage Extra Low");
            public static readonly Features.Strings.StrPtr DCBusVoltageExtraLowHysteresis = Features.Strings.StrPtr.New("DC Bus Voltage Extra Low Hysteresis");
            public static readonly Features.Strings.StrPtr DCBusVoltageLow = Features.Strings.StrPtr.New("DC Bus Voltage Low");
            public static readonly Features.Strings.StrPtr DCBusVoltageLowHysteresis = Features.Strings.StrPtr.New("DC Bus Voltage Low Hysteresis");
            public static readonly Features.Strings.StrPtr DCBusVoltageHigh = Features.Strings.StrPtr.New("DC Bus Voltage High");
            public static readonly Features.Strings.StrPtr DCBusVoltageHighHysteresis = Features.Strings.StrPtr.New("DC Bus Voltage High Hysteresis");
            public static readonly Features.Strings.StrPtr DCBusVoltageExtraHigh = Features.Strings.StrPtr.New("DC Bus Voltage Extra High");
            public static readonly Features.Strings.StrPtr DCBusVoltageExtraHighHysteresis = Features.Strings.StrPtr.New("DC Bus Voltage Extra High Hysteresis");
            public static readonly Features.Strings.StrPtr LVDDisconnectVoltage = Features.Strings.StrPtr.New("LVD Disconnect Voltage");
            public static readonly Features.Strings.StrPtr LVDDisconnectDelay = Features.Strings.StrPtr.New("LVD Disconnect Delay");
            public static readonly Features.Strings.StrPtr TemperatureCompensation = Features.Strings.StrPtr.New("Temperature Compensation");
            public static readonly Features.Strings.StrPtr TemperatureCompensationSlope = Features.Strings.StrPtr.New("Temperature Compensation Slope");
            public static readonly Features.Strings.StrPtr MaximumPositiveTemperatureCompensation = Features.Strings.StrPtr.New("Maximum Positive Temperature Compensation");
            public static readonly Features.Strings.StrPtr MaximumNegativeTemperatureCompensation = Features.Strings.StrPtr.New("Maximum Negative Temperature Compensation");
            public static readonly Features.Strings.StrPtr EnableTemperatureCompensationInFloatMode = Features.Strings.StrPtr.New("Enable Temperature Compensation In Float Mode");
            public static readonly Features.Strings.StrPtr EnableTemperatureCompensationInEqualizeMode = Features.Strings.StrPtr.New("Enable Temperature Compensation In Equalize Mode");
            public static readonly Features.Strings.StrPtr MinimalNumberOfPresentRectifiers = Features.Strings.StrPtr.New("Minimal Number Of Present Rectifiers");
            public static readonly Features.Strings.StrPtr ForcedRemoteOffRectifers = Features.Strings.StrPtr.New("Forced Remote Off Rectifers");
            public static readonly Features.Strings.StrPtr BatteryChargeCurrentLimit = Features.Strings.StrPtr.New("Battery Charge Current Limit");
            public static readonly Features.Strings.StrPtr Battery2ChargeCurrentLimit = Features.Strings.StrPtr.New("Battery 2 Charge Current Limit");
            public static readonly Features.Strings.StrPtr Battery3ChargeCurrentLimit = Features.Strings.StrPtr.New("Battery 3 Charge Current Limit");
            public static readonly Features.Strings.StrPtr BatteryStringCapacity = Features.Strings.StrPtr.New("Battery String Capacity");
            public static readonly Features.Strings.StrPtr Battery2StringCapacity = Features.Strings.StrPtr.New("Battery 2 String Capacity");
            public static readonly Features.Strings.StrPtr Battery3StringCapacity = Features.Strings.StrPtr.New("Battery 3 String Capacity");
            public static readonly Features.Strings.StrPtr BatteryTemperatureLow = Features.Strings.StrPtr.New("Battery Temperature Low");
            public static readonly Features.Strings.StrPtr BatteryTemperatureHigh = Features.Strings.StrPtr.New("Battery Temperature High");
            public static readonly Features.Strings.StrPtr BatteryTemperatureHysteresis = Features.Strings.StrPtr.New("Battery Temperature Hysteresis");
            public static readonly Features.Strings.StrPtr MinimalCurrentForDischargingAlarm = Features.Strings.StrPtr.New("Minimal Current For Discharging Alarm");
            public static readonly Features.Strings.StrPtr CurrentHysteresisForDischargingAlarm = Features.Strings.StrPtr.New("Current Hysteresis For Discharging Alarm");
            public static readonly Features.Strings.StrPtr PeukertNumber = Features.Strings.StrPtr.New("Peukert Number");
            public static readonly Features.Strings.StrPtr ShuntRatingAt60mV = Features.Strings.StrPtr.New("Shunt Rating At 60mV");
            public static readonly Features.Strings.StrPtr Shunt1RatingAt60mV = Features.Strings.StrPtr.New("Shunt 1 Rating At 60mV");
            public static readonly Features.Strings.StrPtr Shunt2RatingAt60mV = Features.Strings.StrPtr.New("Shunt 2 Rating At 60mV");
            public static readonly Features.Strings.StrPtr Shunt3RatingAt60mV = Features.Strings.StrPtr.New("Shunt 3 Rating At 60mV");

            public static readonly Features.Strings.StrPtr Boost = Features.Strings.StrPtr.New("Boost");
            public static readonly Features.Strings.StrPtr BoostAutomatic = Features.Strings.StrPtr.New("Boost Automatic");
            public static readonly Features.Strings.StrPtr BoostActivationLowVoltage = Features.Strings.StrPtr.New("Boost Activation Low Voltage");
            public static readonly Features.Strings.StrPtr BoostTerminationVoltage = Features.Strings.StrPtr.New("Boost Termination Voltage");
            public static readonly Features.Strings.StrPtr BoostTerminationCurrent = Features.Strings.StrPtr.New("Boost Termination Current");
            public static readonly Features.Strings.StrPtr BoostTerminationTime = Features.Strings.StrPtr.New("Boost Termination Time");

            public static readonly Features.Strings.StrPtr Equalize = Features.Strings.StrPtr.New("Equalize");
            public static readonly Features.Strings.StrPtr EqualizeVoltage = Features.Strings.StrPtr.New("Equalize Voltage");
            public static readonly Features.Strings.StrPtr EqualizeDuration = Features.Strings.StrPtr.New("Equalize Duration");

            //Checkbox
            public static readonly Features.Strings.StrPtr EnablePeriodicEqualize = Features.Strings.StrPtr.New("Enable Periodic Equalize");
            public static readonly Features.Strings.StrPtr PeriodicEqualizeInterval = Features.Strings.StrPtr.New("Periodic Equalize Interval");

            //Checkbox
            public static readonly Features.Strings.StrPtr EnableAutoEqualize = Features.Strings.StrPtr.New("Enable Auto Equalize");
            public static readonly Features.Strings.StrPtr EqualizeArmingVoltageThreshold = Features.Strings.StrPtr.New("Equalize Arming Voltage Threshold");
            /// <summary>
            /// The field name leaves out "Voltage", but the key includes it; translation files
            /// follow the text.
            /// </summary>
            public static readonly Features.Strings.StrPtr EqualizeActivationThreshold = Features.Strings.StrPtr.New("Equalize Activation Voltage Threshold");

            //Checkbox
            public static readonly Features.Strings.StrPtr EnableEqualizeBatteryCurrentTerminated = Features.Strings.StrPtr.New("Enable Equalize Battery Current Terminated");
            /// <summary>
            /// The field name mentions a termination current threshold, while the key is "Equalize
            /// Battery Current Terminated Threshold"; the text is what counts.
            /// </summary>
            public static readonly Features.Strings.StrPtr EqualizeTerminationCurrentThreshold = Features.Strings.StrPtr.New("Equalize Battery Current Terminated Threshold");
            public static readonly Features.Strings.StrPtr EqualizeTerminationCurrentDuration = Features.Strings.StrPtr.New("Equalize Battery Current Terminated Duration");
            public static readonly Features.Strings.StrPtr EqualizeLiveStatus = Features.Strings.StrPtr.New("Equalize Live Status");
            public static readonly Features.Strings.StrPtr EqualizeRemainingTime = Features.Strings.StrPtr.New("Equalize Remaining Time");

            /// <summary>
            /// Same text as EqualizeTerminationCurrentDuration above, so this class contributes two
            /// identical copies that collapse into one entry. A single translation line covers both
            /// fields.
            /// </summary>
            public static readonly Features.Strings.StrPtr EqualizeTerminationTime = Features.Strings.StrPtr.New("Equalize Battery Current Terminated Duration");  //récupéré plus haut

            public static readonly Features.Strings.StrPtr BatteryTest = Features.Strings.StrPtr.New("Battery Test");
            public static readonly Features.Strings.StrPtr BatteryTestEndVoltage = Features.Strings.StrPtr.New("Battery Test End Voltage");
            public static readonly Features.Strings.StrPtr BatteryTestDischargeRatio = Features.Strings.StrPtr.New("Battery Test Discharge Ratio");
            public static readonly Features.Strings.StrPtr BatteryTestInterval = Features.Strings.StrPtr.New("Battery Test Interval");
            public static readonly Features.Strings.StrPtr BatteryTestDischargeCurrent = Features.Strings.StrPtr.New("Battery Test Discharge Current");
            public static readonly Features.Strings.StrPtr BatteryTestMinimalDischargeCurrent = Features.Strings.StrPtr.New("Battery Test Minimal Discharge Current");
            public static readonly Features.Strings.StrPtr BatteryTestTimeOut = Features.Strings.StrPtr.New("Battery Test Time Out");
            public static readonly Features.Strings.StrPtr BatteryTestRequestedMinutesWithoutMainsFailure = Features.Strings.StrPtr.New("Battery Test Requested Minutes Without Mains Failure");

            public static readonly Features.Strings.StrPtr SmartEnergyBooleanCondition = Features.Strings.StrPtr.New("Smart Energy Boolean Condition");
            public static readonly Features.Strings.StrPtr SmartEnergy = Features.Strings.StrPtr.New("Smart Energy");
            public static readonly Features.Strings.StrPtr PowerSave = Features.Strings.StrPtr.New("Power Save");
            public static readonly Features.Strings.StrPtr DryAlarms = Features.Strings.StrPtr.New("Dry Alarms");
            public static readonly Features.Strings.StrPtr DigitalInputs = Features.Strings.StrPtr.New("Digital Inputs");

            /// <summary>
            /// Sensact declares the same text, so the two share one entry.
            /// </summary>
            public static readonly Features.Strings.StrPtr DigitalInput1Name = Features.Strings.StrPtr.New("Digital Input 1 Name");
            public static readonly Features.Strings.StrPtr DigitalInput1NormallyClosed = Features.Strings.StrPtr.New("Digital Input 1 Normally Closed");

            public static readonly Features.Strings.StrPtr DigitalInput2Name = Features.Strings.StrPtr.New("Digital Input 2 Name");
            public static readonly Features.Strings.StrPtr DigitalInput2NormallyClosed = Features.Strings.StrPtr.New("Digital Input 2 Normally Closed");

            public static readonly Features.Strings.StrPtr DigitalInput3Name = Features.Strings.StrPtr.New("Digital Input 3 Name");
            public static readonly Features.Strings.StrPtr DigitalInput3NormallyClosed = Features.Strings.StrPtr.New("Digital Input 3 Normally Closed");

            public static readonly Features.Strings.StrPtr DigitalInput4Name = Features.Strings.StrPtr.New("Digital Input 4 Name");
            public static readonly Features.Strings.StrPtr DigitalInput4NormallyClosed = Features.Strings.StrPtr.New("Digital Input 4 Normally Closed");


            public static readonly Features.Strings.StrPtr DigitalInput5Name = Features.Strings.StrPtr.New("Digital Input 5 Name");
            public static readonly Features.Strings.StrPtr DigitalInput5NormallyClosed = Features.Strings.StrPtr.New("Digital Input 5 Normally Closed");

            public static readonly Features.Strings.StrPtr DigitalInput6Name = Features.Strings.StrPtr.New("Digital Input 6 Name");
            public static readonly Features.Strings.StrPtr DigitalInput6NormallyClosed = Features.Strings.StrPtr.New("Digital Input 6 Normally Closed");

            public static readonly Features.Strings.StrPtr DigitalInput7Name = Features.Strings.StrPtr.New("Digital Input 7 Name");
            public static readonly Features.Strings.StrPtr DigitalInput7NormallyClosed = Features.Strings.StrPtr.New("Digital Input 7 Normally Closed");

            public static readonly Features.Strings.StrPtr DigitalInput8Name = Features.Strings.StrPtr.New("Digital Input 8 Name");
            public static readonly Features.Strings.StrPtr DigitalInput8NormallyClosed = Features.Strings.StrPtr.New("Digital Input 8 Normally Closed");

            public static readonly Features.Strings.StrPtr DigitalInput9Name = Features.Strings.StrPtr.New("Digital Input 9 Name");
            public static readonly Features.Strings.StrPtr DigitalInput9NormallyClosed = Features.Strings.StrPtr.New("Digital Input 9 Normally Closed");

            public static readonly Features.Strings.StrPtr DigitalInput10Name = Features.Strings.StrPtr.New("Digital Input 10 Name");
            public static readonly Features.Strings.StrPtr DigitalInput10NormallyClosed = Features.Strings.StrPtr.New("Digital Input 10 Normally Closed");

            public static readonly Features.Strings.StrPtr DigitalInput11Name = Features.Strings.StrPtr.New("Digital Input 11 Name");
            public static readonly Features.Strings.StrPtr DigitalInput11NormallyClosed = Features.Strings.StrPtr.New("Digital Input 11 Normally Closed");

            public static readonly Features.Strings.StrPtr DigitalInput12Name = Features.Strings.StrPtr.New("Digital Input 12 Name");
            public static readonly Features.Strings.StrPtr DigitalInput12NormallyClosed = Features.Strings.StrPtr.New("Digital Input 12 Normally Closed");

            //genereal configuration
            public static readonly Features.Strings.StrPtr AmbientTemperatureLow = Features.Strings.StrPtr.New("Ambient Temperature Low");
            public static readonly Features.Strings.StrPtr AmbientTemperatureHigh = Features.Strings.StrPtr.New("Ambient Temperature High");
            public static readonly Features.Strings.StrPtr AmbientTemperatureHysteresis = Features.Strings.StrPtr.New("Ambient Temperature Hysteresis");
            public static readonly Features.Strings.StrPtr ACVoltageHigh = Features.Strings.StrPtr.New("AC Voltage High");
            public static readonly Features.Strings.StrPtr ACVoltageLow = Features.Strings.StrPtr.New("AC Voltage Low");
            public static readonly Features.Strings.StrPtr ACVoltageHysteris = Features.Strings.StrPtr.New("AC Voltage Hysteresis");

            public static readonly Features.Strings.StrPtr BackToFloat = Features.Strings.StrPtr.New("Back To Float");
            public static readonly Features.Strings.StrPtr StartBatteryTest = Features.Strings.StrPtr.New("Start Battery Test");
            public static readonly Features.Strings.StrPtr ForceBatteryTest = Features.Strings.StrPtr.New("Force Battery Test");
            public static readonly Features.Strings.StrPtr StartBoostMode = Features.Strings.StrPtr.New("Start Boost Mode");
            public static readonly Features.Strings.StrPtr StartEqualizeMode = Features.Strings.StrPtr.New("Start Equalize Mode");
            public static readonly Features.Strings.StrPtr OpenTheLVD = Features.Strings.StrPtr.New("Open The LVD");
            public static readonly Features.Strings.StrPtr CloseTheLVD = Features.Strings.StrPtr.New("Close The LVD");
            public static readonly Features.Strings.StrPtr CorrectBatteryCurrentOffset = Features.Strings.StrPtr.New("Correct Battery Current Offset");
            public static readonly Features.Strings.StrPtr ResetBatteryCurrentIntegration = Features.Strings.StrPtr.New("Reset Battery Current Integration");
            public static readonly Features.Strings.StrPtr ResetLastBatteryTestState = Features.Strings.StrPtr.New("Reset Last Battery Test State");
            public static readonly Features.Strings.StrPtr SaveConfigurationInMCU = Features.Strings.StrPtr.New("Save Configuration In MCU");
            public static readonly Features.Strings.StrPtr LVD = Features.Strings.StrPtr.New("LVD");
            /// <summary>
            /// The rectifier counterpart of DcSystConv's converter text; this one is a key.
            /// </summary>
            public static readonly Features.Strings.StrPtr EfficiencyOptimizedNumberOfRectifier = Features.Strings.StrPtr.New("Efficiency Optimized Number Of Rectifier");

            public static readonly Features.Strings.StrPtr AssetData = Features.Strings.StrPtr.New("Asset Data");

            public static readonly Features.Strings.StrPtr ListoftheAvailableRecordedBatteryTest = Features.Strings.StrPtr.New("List of the Available Recorded Battery Test");
            public static readonly Features.Strings.StrPtr BatteryRecordInfo = Features.Strings.StrPtr.New("Battery Record Info");
            /// <summary>
            /// "Download" is declared only here among the scanned classes.
            /// </summary>
            public static readonly Features.Strings.StrPtr Download = Features.Strings.StrPtr.New("Download");
        }
        #endregion

        #region "String definition" Emulate
        /// <summary>
        /// Emulator
        /// </summary>
        public class Emulate
        {
            /// <summary>
            /// Emulate is not scanned and no scanned class declares "Emulator", so CreateEmptyDico
            /// adds no entry for this text.
            /// </summary>
            public static readonly Features.Strings.StrPtr Emulator = Features.Strings.StrPtr.New("Emulator");
        }
        #endregion

        #region "String definition" Conv
        /// <summary>
        /// Converter
        /// </summary>
        public class Conv
        {
            #region conv: information and alarms
            /// <summary>
            /// Alarms
            /// </summary>

            public static readonly Features.Strings.StrPtr Converter = Features.Strings.StrPtr.New("Converter");
            /// <summary>
            /// Conv is scanned. Its help sentences and threshold texts are mostly unique keys,
            /// while the basic product and output texts repeat Rect and DcSyst.
            /// </summary>
            public static readonly Features.Strings.StrPtr ConverterGroup = Features.Strings.StrPtr.New("Converter Group");
            public static readonly Features.Strings.StrPtr IntakeTemperature = Features.Strings.StrPtr.New("Intake Temperature");
            public static readonly Features.Strings.StrPtr CapturedOutputCurrent = Features.Strings.StrPtr.New("Captured Output Current");
            public static readonly Features.Strings.StrPtr OverTemperatureFoldback = Features.Strings.StrPtr.New("Over Temperature Foldback");
            public static readonly Features.Strings.StrPtr ProductInfo = Features.Strings.StrPtr.New("Product Info");
            public static readonly Features.Strings.StrPtr ProductName = Features.Strings.StrPtr.New("Product Name");
            public static readonly Features.Strings.StrPtr ProductNameHelp = Features.Strings.StrPtr.New("The product name of the converter.");
            /// <summary>
            /// The field is named for software, but its text is "Firmware Version", the same as
            /// Gen's FirmwareVersion, so the two share one entry.
            /// </summary>
            public static readonly Features.Strings.StrPtr SoftwareVersion = Features.Strings.StrPtr.New("Firmware Version");
            public static readonly Features.Strings.StrPtr SoftwareVersionHelp = Features.Strings.StrPtr.New("The version of the firmware running on the converter.");
            public static readonly Features.Strings.StrPtr SoftwareRevision = Features.Strings.StrPtr.New("Software Revision");
            public static readonly Features.Strings.StrPtr SerialNumber = Features.Strings.StrPtr.New("Serial Number");
            public static readonly Features.Strings.StrPtr OutputCurrent = Features.Strings.StrPtr.New("Output Current");
            public static readonly Features.Strings.StrPtr OutputPower = Features.Strings.StrPtr.New("Output Power");
            public static readonly Features.Strings.StrPtr OutputVoltage = Features.Strings.StrPtr.New("Output Voltage");
            public static readonly Features.Strings.StrPtr OutputCurrentMax = Features.Strings.StrPtr.New("Output Current Max");
            public static readonly Features.Strings.StrPtr OutputPowerMax = Features.Strings.StrPtr.New("Output Power Max");
            public static readonly Features.Strings.StrPtr Output = Features.Strings.StrPtr.New("Output");
            public static readonly Features.Strings.StrPtr Input = Features.Strings.StrPtr.New("Input");
            public static readonly Features.Strings.StrPtr InputVoltage = Features.Strings.StrPtr.New("Input Voltage");
            public static readonly Features.Strings.StrPtr Temperature = Features.Strings.StrPtr.New("Temperature");
            #endregion

            #region Cphy: system information
            /// <summary>
            /// System information (data) - this data may come from CAN messages or from analog sensor values
            /// </summary>
            public static readonly Features.Strings.StrPtr SystemData = Features.Strings.StrPtr.New("System Data");
            public static readonly Features.Strings.StrPtr ConverterGroupData = Features.Strings.StrPtr.New("Converter Group Data");

            public static readonly Features.Strings.StrPtr LoadVoltage = Features.Strings.StrPtr.New("Load Voltage");
            public static readonly Features.Strings.StrPtr LoadVoltageHelp = Features.Strings.StrPtr.New("The system load voltage in volts.");
            public static readonly Features.Strings.StrPtr LoadCurrent = Features.Strings.StrPtr.New("Load Current");
            public static readonly Features.Strings.StrPtr LoadCurrentHelp = Features.Strings.StrPtr.New("The system load current in amps.");
            #endregion

            #region Chib: converter group stats
            /// <summary>
            /// Converter statistics data
            /// </summary>
            public static readonly Features.Strings.StrPtr ConverterStatsData = Features.Strings.StrPtr.New("Converter Statistics Data");

            public static readonly Features.Strings.StrPtr TotalConvertersAcquired = Features.Strings.StrPtr.New("Total Converters Acquired");
            public static readonly Features.Strings.StrPtr TotalConvertersAcquiredHelp = Features.Strings.StrPtr.New("The number of converters acquired on the CAN bus.");
            public static readonly Features.Strings.StrPtr TotalSourcingConverters = Features.Strings.StrPtr.New("Total Sourcing Converters");
            public static readonly Features.Strings.StrPtr TotalSourcingConvertersHelp = Features.Strings.StrPtr.New("The number of converters sourcing current.");
            /// <summary>
            /// The key ends with a space. A translation line must keep that space before the
            /// semicolon, as in "Total Failed Converters ;", or it will not match.
            /// </summary>
            public static readonly Features.Strings.StrPtr TotalFailedConverters = Features.Strings.StrPtr.New("Total Failed Converters ");
            public static readonly Features.Strings.StrPtr TotalFailedConvertersHelp = Features.Strings.StrPtr.New("The number of failed converters.");
            /// <summary>
            /// This key also ends with a space, like the failed-converter text above.
            /// </summary>
            public static readonly Features.Strings.StrPtr TotalMinorAlarmConverters = Features.Strings.StrPtr.New("Total Minor Alarm Converters ");
            public static readonly Features.Strings.StrPtr TotalMinorAlarmConvertersHelp = Features.Strings.StrPtr.New("The number of converters with a minor alarm but no fail alarm.");
            /// <summary>
            /// Another key that ends with a space, which a translation line must keep.
            /// </summary>
            public static readonly Features.Strings.StrPtr TotalCommsLostConverters = Features.Strings.StrPtr.New("Total Communication Lost Converters ");
            public static readonly Features.Strings.StrPtr TotalCommsLostConvertersHelp = Features.Strings.StrPtr.New("The number of converters that have lost CAN communication.");
            /// <summary>
            /// The key is the text "Total Converters with Reduced Output", not the field's wording.
            /// </summary>
            public static readonly Features.Strings.StrPtr TotalFoldbackConverters = Features.Strings.StrPtr.New("Total Converters with Reduced Output");
            public static readonly Features.Strings.StrPtr TotalFoldbackConvertersHelp = Features.Strings.StrPtr.New("The number of converters that have reduced output power capability.");
            public static readonly Features.Strings.StrPtr TotalFanFailConverters = Features.Strings.StrPtr.New("Total Fan Failed Converters");
            public static readonly Features.Strings.StrPtr TotalFanFailConvertersHelp = Features.Strings.StrPtr.New("The number of converters that have a failed fan.");
            public static readonly Features.Strings.StrPtr TotalCurrentLimitConverters = Features.Strings.StrPtr.New("Total Converters in Current Limit");
            public static readonly Features.Strings.StrPtr TotalCurrentLimitConvertersHelp = Features.Strings.StrPtr.New("The number of converters that are in current limit.");
            public static readonly Features.Strings.StrPtr TotalInputVoltageFailConverters = Features.Strings.StrPtr.New("Total Converters in Input Voltage Fail");
            public static readonly Features.Strings.StrPtr TotalInputVoltageFailConvertersHelp = Features.Strings.StrPtr.New("The number of converters that have lost input voltage.");
            public static readonly Features.Strings.StrPtr AverageConverterOutputVoltage = Features.Strings.StrPtr.New("Average Converter Output Voltage");
            public static readonly Features.Strings.StrPtr AverageConverterOutputVoltageHelp = Features.Strings.StrPtr.New("The average output voltage of all communicating, non-failed converters.");

            //The output voltage used just the single element here, not including live and Nominal levels
            public static readonly Features.Strings.StrPtr TotalConverterOuputCurrent = Features.Strings.StrPtr.New("Total Converter Output Current");
            public static readonly Features.Strings.StrPtr TotalConverterOuputCurrentHelp = Features.Strings.StrPtr.New("The output current sum of all communicating, non-failed converters.");
            public static readonly Features.Strings.StrPtr TotalConverterOuputPower = Features.Strings.StrPtr.New("Total Converter Output Power");
            public static readonly Features.Strings.StrPtr TotalConverterOuputPowerHelp = Features.Strings.StrPtr.New("The output power sum of all communicating, non-failed converters.");

            // new system data sources
            public static readonly Features.Strings.StrPtr LoadVoltageSource = Features.Strings.StrPtr.New("Load Voltage Source");
            public static readonly Features.Strings.StrPtr LoadVoltageSourceHelp = Features.Strings.StrPtr.New("The live-data source of the Load Voltage data element.");
            public static readonly Features.Strings.StrPtr LoadCurrentSource = Features.Strings.StrPtr.New("Load Current Source");
            public static readonly Features.Strings.StrPtr LoadCurrentSourceHelp = Features.Strings.StrPtr.New("The live-data source of the Load Current data element.");
            public static readonly Features.Strings.StrPtr SystemDataSources = Features.Strings.StrPtr.New("System Data Sources");
            #endregion

            #region Cphc system settings
            #region configuration: System Settings
            /// <summary>
            /// system configuration data settings
            /// </summary>
            public static readonly Features.Strings.StrPtr SystemSettings = Features.Strings.StrPtr.New("System");

            public static readonly Features.Strings.StrPtr OutputVoltageSetpoint = Features.Strings.StrPtr.New("Output Voltage Setpoint");
            public static readonly Features.Strings.StrPtr OutputVoltageSetpointHelp = Features.Strings.StrPtr.New("The desired output voltage setpoint for the converter system.");
            #endregion

            #region Cphd Converter settings
            /// <summary>
            /// converter configuration data settings
            /// </summary>
            public static readonly Features.Strings.StrPtr ConverterSettings = Features.Strings.StrPtr.New("Converter");

            /// <summary>
            /// The field name abbreviates; the key is "Overvoltage Protection".
            /// </summary>
            public static readonly Features.Strings.StrPtr ConverterOVP = Features.Strings.StrPtr.New("Overvoltage Protection");
            public static readonly Features.Strings.StrPtr ConverterOVPHelp = Features.Strings.StrPtr.New("If the output voltage bus exceeds this threshold the converter will shutdown.");
            public static readonly Features.Strings.StrPtr ConverterInputVoltageShutdown = Features.Strings.StrPtr.New("Input Voltage Shutdown");
            public static readonly Features.Strings.StrPtr ConverterInputVoltageShutdownHelp = Features.Strings.StrPtr.New("If the input voltage falls below this threshold the converter will shutdown.");
            public static readonly Features.Strings.StrPtr ConverterInputVoltageRestart = Features.Strings.StrPtr.New("Input Voltage Restart");
            public static readonly Features.Strings.StrPtr ConverterInputVoltageRestartHelp = Features.Strings.StrPtr.New("If the input voltage rises above this threshold the converter will turn on.");
            public static readonly Features.Strings.StrPtr ConverterStartDelay = Features.Strings.StrPtr.New("Start Delay");
            public static readonly Features.Strings.StrPtr ConverterStartDelayHelp = Features.Strings.StrPtr.New("When input voltage is first applied, the converter will delay it's start up.");
            public static readonly Features.Strings.StrPtr ConverterCurrentLimitEnable = Features.Strings.StrPtr.New("Current Limit Enable");
            public static readonly Features.Strings.StrPtr ConverterCurrentLimitEnableHelp = Features.Strings.StrPtr.New("This will enable/disable the current limit alarm.");
            #endregion

            #region Cphe alarm configuration
            /// <summary>
            /// System alarm configuration - ACCEPT ALARM = TRUE/FALSE
            /// </summary>
            public static readonly Features.Strings.StrPtr OutputVoltageHigh = Features.Strings.StrPtr.New("Output Voltage High");
            public static readonly Features.Strings.StrPtr OutputVoltageHighHelp = Features.Strings.StrPtr.New("The output voltage has exceeded the threshold.");
            public static readonly Features.Strings.StrPtr OutputVoltageLow = Features.Strings.StrPtr.New("Output Voltage Low");
            public static readonly Features.Strings.StrPtr OutputVoltageLowHelp = Features.Strings.StrPtr.New("The output voltage has fallen below the threshold.");
            public static readonly Features.Strings.StrPtr LoadCurrentHigh = Features.Strings.StrPtr.New("Load Current High");
            public static readonly Features.Strings.StrPtr LoadCurrentHighHelp = Features.Strings.StrPtr.New("The current to the load has exceeded the threshold.");
            public static readonly Features.Strings.StrPtr MajorFailCount = Features.Strings.StrPtr.New("Major Fail Count");
            public static readonly Features.Strings.StrPtr FailCountHelp = Features.Strings.StrPtr.New("The number of failed converters exceeds the threshold.");
            public static readonly Features.Strings.StrPtr MinorFailCount = Features.Strings.StrPtr.New("Minor Fail Count");
            public static readonly Features.Strings.StrPtr ConverterFail = Features.Strings.StrPtr.New("Converter Fail");
            public static readonly Features.Strings.StrPtr ConverterFailHelp = Features.Strings.StrPtr.New("At least one converter has failed");
            public static readonly Features.Strings.StrPtr ConverterMinor = Features.Strings.StrPtr.New("Converter Minor");
            public static readonly Features.Strings.StrPtr ConverterMinorHelp = Features.Strings.StrPtr.New("At least one converter has a minor alarm");
            public static readonly Features.Strings.StrPtr ConverterCommsLost = Features.Strings.StrPtr.New("Converter Comms Lost");
            public static readonly Features.Strings.StrPtr ConverterCommsLostHelp = Features.Strings.StrPtr.New("At least one converter has lost communication with the controller.");
            public static readonly Features.Strings.StrPtr ConverterFanFail = Features.Strings.StrPtr.New("Converter Fan Fail");
            public static readonly Features.Strings.StrPtr ConverterFanFailHelp = Features.Strings.StrPtr.New("At least one converter has a fan fail alarm");
            public static readonly Features.Strings.StrPtr ConverterInputVoltageFail = Features.Strings.StrPtr.New("Converter Input Voltage Fail");
            public static readonly Features.Strings.StrPtr ConverterInputVoltageFailHelp = Features.Strings.StrPtr.New("At least one converter has an input voltage fail alarm.");
            #endregion

            #region Chid alarm thresholds
            /// <summary>
            /// Alarm thresholds
            /// </summary>
            public static readonly Features.Strings.StrPtr OutputVoltageHighThreshold = Features.Strings.StrPtr.New("Output Voltage High Threshold");
            /// <summary>
            /// Long threshold help texts are single keys: the whole sentence, final period
            /// included, is the lookup text.
            /// </summary>
            public static readonly Features.Strings.StrPtr OutputVoltageHighThresholdHelp = Features.Strings.StrPtr.New("The output voltage must be greater than this value to trigger the output voltage high alarm.");
            public static readonly Features.Strings.StrPtr OutputVoltageHighHysteresis = Features.Strings.StrPtr.New("Output Voltage High Hysteresis");
            public static readonly Features.Strings.StrPtr OutputVoltageHighHysteresisHelp = Features.Strings.StrPtr.New("The hysteresis to be applied to the output voltage high alarm.");
            public static readonly Features.Strings.StrPtr OutputVoltageLowThreshold = Features.Strings.StrPtr.New("Output Voltage Low Threshold");
            public static readonly Features.Strings.StrPtr OutputVoltageLowThresholdHelp = Features.Strings.StrPtr.New("The output voltage must be less than this value to trigger the output voltage low alarm.");
            public static readonly Features.Strings.StrPtr OutputVoltageLowHysteresis = Features.Strings.StrPtr.New("Output Voltage Low Hysteresis");
            public static readonly Features.Strings.StrPtr OutputVoltageLowHysteresisHelp = Features.Strings.StrPtr.New("The hysteresis to be applied to the output voltage low alarm.");
            public static readonly Features.Strings.StrPtr LoadCurrentHighThreshold = Features.Strings.StrPtr.New("Load Current High Threshold");
            public static readonly Features.Strings.StrPtr LoadCurrentHighThresholdHelp = Features.Strings.StrPtr.New("The load current must be greater than this value to trigger the load current high alarm.");
            public static readonly Features.Strings.StrPtr LoadCurrentHighHysteresis = Features.Strings.StrPtr.New("Load Current High Hysteresis");
            public static readonly Features.Strings.StrPtr LoadCurrentHighHysteresisHelp = Features.Strings.StrPtr.New("The hysteresis to be applied to the load current high alarm.");
            public static readonly Features.Strings.StrPtr MajorFailCountThreshold = Features.Strings.StrPtr.New("Major Fail Count Threshold");
            public static readonly Features.Strings.StrPtr MajorFailCountThresholdHelp = Features.Strings.StrPtr.New("The number of failed converters must be equal to or greater than that this value to trigger the major fail count alarm.");
            public static readonly Features.Strings.StrPtr MinorFailCountThreshold = Features.Strings.StrPtr.New("Minor Fail Count Threshold");
            public static readonly Features.Strings.StrPtr MinorFailCountThresholdHelp = Features.Strings.StrPtr.New("The number of failed converters must be equal to or greater than that this value to trigger the minor fail count alarm.");
            #endregion
            #endregion

            /// <summary>
            /// Converter commands
            /// </summary>
            public static readonly Features.Strings.StrPtr LocateConverter = Features.Strings.StrPtr.New("Locate Converter");

        }
        #endregion
        #region "String definition" _site
        public partial class _site
        {
            /// <summary>
            /// _site is scanned. Its texts are mostly unique; "CAN Bus" is shared with Gen, and
            /// "Software Revision" with Rect and Conv.
            /// </summary>
            public static readonly Features.Strings.StrPtr SiteNumber = Features.Strings.StrPtr.New("Site Number");
            public static readonly Features.Strings.StrPtr SiteName = Features.Strings.StrPtr.New("Site Name");
            public static readonly Features.Strings.StrPtr ShortDescription = Features.Strings.StrPtr.New("Short Description");
            public static readonly Features.Strings.StrPtr Info = Features.Strings.StrPtr.New("Info");
            public static readonly Features.Strings.StrPtr ContactName = Features.Strings.StrPtr.New("Contact Name");
            public static readonly Features.Strings.StrPtr PhoneNumber = Features.Strings.StrPtr.New("Phone Number");
            public static readonly Features.Strings.StrPtr Site = Features.Strings.StrPtr.New("Site");
            public static readonly Features.Strings.StrPtr Contact = Features.Strings.StrPtr.New("Contact");
            public static readonly Features.Strings.StrPtr Street = Features.Strings.StrPtr.New("Street");
            public static readonly Features.Strings.StrPtr City = Features.Strings.StrPtr.New("City");
            public static readonly Features.Strings.StrPtr Province = Features.Strings.StrPtr.New("Province");
            public static readonly Features.Strings.StrPtr PostalCode = Features.Strings.StrPtr.New("Postal Code");
            public static readonly Features.Strings.StrPtr Region = Features.Strings.StrPtr.New("Region");
            public static readonly Features.Strings.StrPtr Country = Features.Strings.StrPtr.New("Country");
            public static readonly Features.Strings.StrPtr Address = Features.Strings.StrPtr.New("Address");
            public static readonly Features.Strings.StrPtr GPSPosition = Features.Strings.StrPtr.New("GPS Position");
            public static readonly Features.Strings.StrPtr Latitude = Features.Strings.StrPtr.New("Latitude");
            public static readonly Features.Strings.StrPtr Longitude = Features.Strings.StrPtr.New("Longitude");
            public static readonly Features.Strings.StrPtr Altitude = Features.Strings.StrPtr.New("Altitude");


            /// <summary>
            /// Same text as in Rect and Conv, so they share one entry.
            /// </summary>
            public static readonly Features.Strings.StrPtr SoftwareRevision = Features.Strings.StrPtr.New("Software Revision");
            public static readonly Features.Strings.StrPtr OsRevision = Features.Strings.StrPtr.New("Operating System Revision");
            public static readonly Features.Strings.StrPtr _Compas = Features.Strings.StrPtr.New("Comp@s");
            public static readonly Features.Strings.StrPtr CANBusFailure = Features.Strings.StrPtr.New("CAN Bus Failure");
            public static readonly Features.Strings.StrPtr CANBusAddressingError = Features.Strings.StrPtr.New("CAN Bus Addressing Error");
            public static readonly Features.Strings.StrPtr MissingCANBusNodeIDs = Features.Strings.StrPtr.New("Missing CAN Bus Node IDs");
            /// <summary>
            /// "RS 485 Bus Failure" has a space inside "RS 485", while the bus label below reads
            /// "RS485 Bus"; they are independent keys.
            /// </summary>
            public static readonly Features.Strings.StrPtr RS485BusFailure = Features.Strings.StrPtr.New("RS 485 Bus Failure");
            public static readonly Features.Strings.StrPtr MonitoringRebootRequired = Features.Strings.StrPtr.New("Monitoring Reboot Required");
            public static readonly Features.Strings.StrPtr XMLHearbeatPostFailure = Features.Strings.StrPtr.New("XML Hearbeat Post Failure");
            public static readonly Features.Strings.StrPtr XMLHeartbeatTime = Features.Strings.StrPtr.New("XML Heartbeat Time");
            public static readonly Features.Strings.StrPtr Heartbeat = Features.Strings.StrPtr.New("Heartbeat");
            public static readonly Features.Strings.StrPtr CurrentIPAddress = Features.Strings.StrPtr.New("Current IP Address");
            public static readonly Features.Strings.StrPtr CurrentIPMask = Features.Strings.StrPtr.New("Current IP Mask");
            public static readonly Features.Strings.StrPtr CurrentMACAddress = Features.Strings.StrPtr.New("Current MAC Address");
            public static readonly Features.Strings.StrPtr Network = Features.Strings.StrPtr.New("Network");
            public static readonly Features.Strings.StrPtr License = Features.Strings.StrPtr.New("License");
            public static readonly Features.Strings.StrPtr LicensedOptions = Features.Strings.StrPtr.New("Licensed Options");
            public static readonly Features.Strings.StrPtr Time = Features.Strings.StrPtr.New("Time");
            public static readonly Features.Strings.StrPtr DateAndTimeLocal = Features.Strings.StrPtr.New("Date And Time Local");
            public static readonly Features.Strings.StrPtr DateAndTimeUTC = Features.Strings.StrPtr.New("Date And Time UTC");
            public static readonly Features.Strings.StrPtr MonitoringMemoryUsed = Features.Strings.StrPtr.New("Monitoring Memory Used");
            public static readonly Features.Strings.StrPtr CpuPercentageUsage = Features.Strings.StrPtr.New("CPU Percentage Usage");
            public static readonly Features.Strings.StrPtr FreeFlashMemorySpace = Features.Strings.StrPtr.New("Free Flash Memory Space");
            public static readonly Features.Strings.StrPtr OperatingSystemInfo = Features.Strings.StrPtr.New("Operating System Info");
            public static readonly Features.Strings.StrPtr CANBusNodeIDs = Features.Strings.StrPtr.New("CAN Bus Node IDs");
            /// <summary>
            /// Shares its entry with Gen's CANBus.
            /// </summary>
            public static readonly Features.Strings.StrPtr CANBus = Features.Strings.StrPtr.New("CAN Bus");
            public static readonly Features.Strings.StrPtr Rs485Bus = Features.Strings.StrPtr.New("RS485 Bus");
            public static readonly Features.Strings.StrPtr DhcpEnabled = Features.Strings.StrPtr.New("DHCP Enabled");
            public static readonly Features.Strings.StrPtr IPAddressIfStatic = Features.Strings.StrPtr.New("IP Address If Static");
            public static readonly Features.Strings.StrPtr SubnetMaskIfStatic = Features.Strings.StrPtr.New("Subnet Mask If Static");
            public static readonly Features.Strings.StrPtr DefaultGatewayIfStatic = Features.Strings.StrPtr.New("Default Gateway If Static");
            public static readonly Features.Strings.StrPtr DnsIfStatic = Features.Strings.StrPtr.New("DNS If Static");
            public static readonly Features.Strings.StrPtr SNTPTimeServer = Features.Strings.StrPtr.New("SNTP Time Server");
            public static readonly Features.Strings.StrPtr TimeZoneName = Features.Strings.StrPtr.New("Time Zone Name");
            public static readonly Features.Strings.StrPtr WebServerActivated = Features.Strings.StrPtr.New("Web Server Activated");
            public static readonly Features.Strings.StrPtr WebServer = Features.Strings.StrPtr.New("Web Server");
            public static readonly Features.Strings.StrPtr WebServerSecurityEnabled = Features.Strings.StrPtr.New("Web Server Security Enabled");
            public static readonly Features.Strings.StrPtr WebServerPort = Features.Strings.StrPtr.New("Web Server Port");
            public static readonly Features.Strings.StrPtr WebAuthenticationMethod = Features.Strings.StrPtr.New("Web Authentication Method");
            public static readonly Features.Strings.StrPtr EventPosting = Features.Strings.StrPtr.New("Event Posting");
            public static readonly Features.Strings.StrPtr XMLEventPostingActivated = Features.Strings.StrPtr.New("XML Event Posting Activated");
            public static readonly Features.Strings.StrPtr XMLEventPostingRefreshTime = Features.Strings.StrPtr.New("XML Event Posting Refresh Time");
            public static readonly Features.Strings.StrPtr XMLEventPostingTimeout = Features.Strings.StrPtr.New("XML Event Posting Timeout");
            /// <summary>
            /// The key is the full text "XML Event Posting To Secondary Only If Primary Failure",
            /// not the shorter wording of the field name.
            /// </summary>
            public static readonly Features.Strings.StrPtr XMLEventsSecondaryPostOnlyIfPrimaryFailure = Features.Strings.StrPtr.New("XML Event Posting To Secondary Only If Primary Failure");
            public static readonly Features.Strings.StrPtr SNMPActivated = Features.Strings.StrPtr.New("SNMP Activated");
            public static readonly Features.Strings.StrPtr SNMPTrapVersion = Features.Strings.StrPtr.New("SNMP Trap Version");
            public static readonly Features.Strings.StrPtr SNMPGETMinimumSecurityLevel = Features.Strings.StrPtr.New("SNMP GET Minimum Security Level");
            public static readonly Features.Strings.StrPtr SNMPSETMinimumSecurityLevel = Features.Strings.StrPtr.New("SNMP SET Minimum Security Level");
            public static readonly Features.Strings.StrPtr SNMPV3AuthAlgorithm = Features.Strings.StrPtr.New("SNMP V3 Auth Algorithm");
            public static readonly Features.Strings.StrPtr SNMPV3PrivacyAlgorithm = Features.Strings.StrPtr.New("SNMP V3 Privacy Algorithm");
            public static readonly Features.Strings.StrPtr SNMPV3PrivacyPassword = Features.Strings.StrPtr.New("SNMP V3 Privacy Password");
            public static readonly Features.Strings.StrPtr SNMPV3EngineID = Features.Strings.StrPtr.New("SNMP V3 Engine ID");
            public static readonly Features.Strings.StrPtr SNMPV3TrapAuthAlgorithm = Features.Strings.StrPtr.New("SNMP V3 Trap Auth Algorithm");
            public static readonly Features.Strings.StrPtr SNMPV3TrapPrivacyAlgorithm = Features.Strings.StrPtr.New("SNMP V3 Trap Privacy Algorithm");
            public static readonly Features.Strings.StrPtr SNMPV3TrapUsername = Features.Strings.StrPtr.New("SNMP V3 Trap Username");
            public static readonly Features.Strings.StrPtr SNMPV3TrapAuthPassword = Features.Strings.StrPtr.New("SNMP V3 Trap Auth Password");
            public static readonly Features.Strings.StrPtr SNMPV3TrapPrivacyPassword = Features.Strings.StrPtr.New("SNMP V3 Trap Privacy Password");
            public static readonly Features.Strings.StrPtr GenerateEventOnConfigurationChanges = Features.Strings.StrPtr.New("Generate Event On Configuration Changes");
            public static readonly Features.Strings.StrPtr RequiredCANBusNodeIDs = Features.Strings.StrPtr.New("Required CAN Bus Node IDs");
            public static readonly Features.Strings.StrPtr RectifierRangeNodeIDs = Features.Strings.StrPtr.New("Rectifier Range Node IDs");
            public static readonly Features.Strings.StrPtr SNMP = Features.Strings.StrPtr.New("SNMP");
            public static readonly Features.Strings.StrPtr SNMPSecurityEnabled = Features.Strings.StrPtr.New("SNMP Security Enabled");
            /// <summary>
            /// The colon inside this key is plain text; a translation line is split only at its
            /// first semicolon.
            /// </summary>
            public static readonly Features.Strings.StrPtr AdministratorLogPass = Features.Strings.StrPtr.New("Administrator Login:Password");
            public static readonly Features.Strings.StrPtr Users = Features.Strings.StrPtr.New("Users");
            public static readonly Features.Strings.StrPtr User1LogPass = Features.Strings.StrPtr.New("User 1 Login:Password");
            public static readonly Features.Strings.StrPtr User2LogPass = Features.Strings.StrPtr.New("User 2 Login:Password");
            public static readonly Features.Strings.StrPtr User3LogPass = Features.Strings.StrPtr.New("User 3 Login:Password");
            public static readonly Features.Strings.StrPtr User4LogPass = Features.Strings.StrPtr.New("User 4 Login:Password");
            public static readonly Features.Strings.StrPtr User5LogPass = Features.Strings.StrPtr.New("User 5 Login:Password");
            public static readonly Features.Strings.StrPtr RebootMonitoring = Features.Strings.StrPtr.New("Reboot Monitoring");
            public static readonly Features.Strings.StrPtr SaveConfigurationAndRebootMonitoring = Features.Strings.StrPtr.New("Save Configuration And Reboot Monitoring");
            public static readonly Features.Strings.StrPtr RebootMonitoringWithoutSavingRecords = Features.Strings.StrPtr.New("Reboot Monitoring Without Saving Records");
            public static readonly Features.Strings.StrPtr ApplyLanConfiguration = Features.Strings.StrPtr.New("Apply LAN Configuration");
            public static readonly Features.Strings.StrPtr ForceSNTPTimeRefresh = Features.Strings.StrPtr.New("Force SNTP Time Refresh");
            public static readonly Features.Strings.StrPtr SetLocalTime = Features.Strings.StrPtr.New("Set Local Time");
            public static readonly Features.Strings.StrPtr SetUTCTime = Features.Strings.StrPtr.New("Set UTC Time");
            public static readonly Features.Strings.StrPtr ResetUptime = Features.Strings.StrPtr.New("Reset Uptime");
            public static readonly Features.Strings.StrPtr ReloadTranslations = Features.Strings.StrPtr.New("Reload Translations");
            public static readonly Features.Strings.StrPtr Translation = Features.Strings.StrPtr.New("Translation");
            public static readonly Features.Strings.StrPtr ReloadLicense = Features.Strings.StrPtr.New("Reload License");
            public static readonly Features.Strings.StrPtr Save = Features.Strings.StrPtr.New("Save");
            public static readonly Features.Strings.StrPtr SaveXMLUserConfiguration = Features.Strings.StrPtr.New("Save XML User Configuration");
            public static readonly Features.Strings.StrPtr SaveEvents = Features.Strings.StrPtr.New("Save Events");
            public static readonly Features.Strings.StrPtr ResetCANBusNode = Features.Strings.StrPtr.New("Reset CAN Bus Node");
            public static readonly Features.Strings.StrPtr UpgradeNodeFirmware = Features.Strings.StrPtr.New("Upgrade Node Firmware");
            public static readonly Features.Strings.StrPtr CanceFirmwareUpgrade = Features.Strings.StrPtr.New("Cancel Firmware Upgrade");
            public static readonly Features.Strings.StrPtr SaveDataRecords = Features.Strings.StrPtr.New("Save Data Records");
            public static readonly Features.Strings.StrPtr ExportDataRecordsinCSV = Features.Strings.StrPtr.New("Export Data Records in CSV");
            /// <summary>
            /// "Emulate Records" is a key of its own and has nothing to do with Emulate's unscanned
            /// "Emulator".
            /// </summary>
            public static readonly Features.Strings.StrPtr EmulateRecords = Features.Strings.StrPtr.New("Emulate Records");
        }
        #endregion

        #region "String definition" ESyst
        /// <summary>
        /// Energy System
        /// </summary>
        public class ESyst
        {
            /// <summary>
            /// ESyst is scanned. None of these texts appear in another class, so each is collected
            /// once.
            /// </summary>
            public static readonly Features.Strings.StrPtr EnergyMeterPulseCounterPointer = Features.Strings.StrPtr.New("Energy Meter Pulse Counter Pointer");
            public static readonly Features.Strings.StrPtr EnergyMeterCounterSetFunctionPointer = Features.Strings.StrPtr.New("Energy Meter Counter Set Function Pointer");
            public static readonly Features.Strings.StrPtr EnergyMeter = Features.Strings.StrPtr.New("Energy Meter");
            public static readonly Features.Strings.StrPtr EnergyMeterPulsePerkWh = Features.Strings.StrPtr.New("Energy Meter Pulse Per kWh");
            public static readonly Features.Strings.StrPtr EnergyMeterCounterValue = Features.Strings.StrPtr.New("Energy Meter Counter Value");
            /// <summary>
            /// The key includes "in", which the field name leaves out; translation files follow the
            /// text.
            /// </summary>
            public static readonly Features.Strings.StrPtr SetEnergyMeterCounterValuekWh = Features.Strings.StrPtr.New("Set Energy Meter Counter Value in kWh");
            public static readonly Features.Strings.StrPtr CommunicationLost = Features.Strings.StrPtr.New("Communication Lost");
        }
        #endregion
    }
}
