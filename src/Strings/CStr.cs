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
    public class CStr
    {

        /// <summary>
        /// Shared table of every known English text, one Dicoline per distinct text.
        /// CreateEmptyDico must fill it before LoadDico or Translate touches it. After sorting it
        /// holds no duplicate English key, so a lookup by text can stop at its first match.
        /// </summary>
        public static List<Dicoline> Dico;



        /// <summary>
        /// 
        /// The actual translation used by Comp@s.
        /// 
        /// </summary>

        public static string Translate(string line, string lang)
        {


            // "EN", an empty code, or no translation file loaded yet all short-circuit to the
            // English text. The null checks matter because LangArray and LanguageArray stay null
            // until LoadDico accepts at least one CSV file.
            if (lang == "EN" || lang == "" || Dicoline.LangArray == null || Dicoline.LanguageArray == null)
                return line;

            // Linear scan over the whole dictionary on every call. The cost grows with the number
            // of texts, not with the number of languages.
            for (int j = 0; j < Dico.Count; j++)
            {
                // The match is exact and case-sensitive. A text that differs by a trailing space
                // or by case (for example "Total Failed Converters " with its space) is a
                // different key.
                if (Dico[j].English == line) // if Translate english sentence
                {

                    // k is the column of the requested language in every Translations array.
                    // LangArray and each Translations array are kept the same length by LoadDico,
                    // so k indexes both.
                    int k = -1;

                    //find langue
                    for (int l = 0; l < Dicoline.LangArray.Length; l++)
                    {
                        // Language codes are compared exactly, so "fr" and "FR" are different
                        // languages.
                        if (Dicoline.LangArray[l] == lang)
                        {
                            k = l;
                            break;
                        }
                    }
                    // A code with no loaded file falls back to English rather than failing.
                    if (k == -1)
                        return line;   // return english if language skipped


                    // An empty cell or a single space in the CSV counts as "not translated", so a
                    // translator can leave a row blank or put one space without hiding the English
                    // text.
                    if (Dico[j].Translations[k] != "" && Dico[j].Translations[k] != " ")
                        return Dico[j].Translations[k];

                    // The text was found but has no usable translation in this language.
                    return line;     // return english if no translation

                }

            }

            // The text is not in the dictionary at all, for example a text built at run time or
            // one from a class that is not scanned in CreateEmptyDico.
            return line;     // return english if no translation

        }













        /// <summary>
        /// Rebuilds the dictionary from scratch with the constant texts of the scanned classes and
        /// no translations. Any translations loaded earlier are dropped with the old list, so
        /// LoadDico has to run again afterwards.
        /// </summary>
        public static void CreateEmptyDico()
        {
            // A new list replaces the old one, so a second call never adds duplicates to existing
            // entries.
            Dico = new List<Dicoline>();
            // Only the classes listed here feed the dictionary. Invert, DcSystConv and Emulate are
            // not scanned, so their texts are translated only when the same text also appears in
            // one of these classes. The instances exist only so that GetAllVariablesAsArray can
            // read their type.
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
            lvars.AddRange(GetAllVariablesAsArray(new Conv()));

            // Each text becomes one entry. The same text coming from several classes (for example
            // "Serial Number" in Rect, DcSyst, Gen and Conv) is added once per class here and
            // merged below.
            foreach (string line in lvars)
                Dico.Add(new Dicoline(line));

            // Sorting puts equal texts next to each other, which is what lets DicoRemoveOneFloat
            // find duplicates by comparing neighbours only. CompareTo is culture-sensitive; the
            // order itself is not used by Translate, which scans linearly.
            Dico.Sort(delegate(Dicoline line1, Dicoline line2) { return line1.English.CompareTo(line2.English); }); // sort dico

            // Each call removes at most one duplicate and reports whether it did. Looping until it
            // returns false leaves exactly one entry per text. Three copies of a text take two
            // passes, and each pass restarts from the start of the list.
            while (DicoRemoveOneFloat())
            {
                // remove doubles
            }




        }

        /// <summary>
        /// Removes the first duplicate found between neighbouring entries and returns true, or
        /// returns false when no neighbouring pair shares the same English text. It relies on the
        /// list having been sorted so that duplicates are adjacent.
        /// </summary>
        public static bool DicoRemoveOneFloat()
        {
            // The bound Count - 1 keeps i + 1 inside the list. An empty or one-entry list skips
            // the loop and returns false.
            for (int i = 0; i < Dico.Count - 1; i++)
            {
                if (Dico[i + 1].English == Dico[i].English)
                {
                    // List.Remove removes by equality rather than by index. Since both entries
                    // carry the same English text, either one removed leaves the same set of keys.
                    Dico.Remove(Dico[i + 1]);
                    // The method returns immediately because the list has just shrunk, so the
                    // index it was scanning with is no longer valid. The caller loops to continue.
                    return true;
                }

            }
            return false;
        }

        /// <summary>
        /// Loads every .csv file in the translation folder as one language column. A file is
        /// accepted only when its first line is "#LANGUAGE;" followed by a non-empty display name
        /// and its second line is "#LANG;" followed by a non-empty code. The remaining lines are
        /// "English;translation" pairs. Calling it again, for example to reload translations,
        /// starts the columns over from the first file.
        /// </summary>
        public static void LoadDico()
        {

            // The folder sits under the device flash path, so translations can be changed without
            // rebuilding the program.
            string path = CompasStaticVars.FlashPath + "\\user\\translation";

            // With no folder the arrays keep whatever state they had, which is null on a first
            // call, so Translate keeps returning English.
            if (!Directory.Exists(path))
                return;

            // Directory.GetFiles gives no guaranteed order. A language's column index can
            // therefore differ between devices or between reloads, and only LangArray ties a code
            // to its column.
            string[] files = Directory.GetFiles(path);

            // Counts accepted languages plus one, so n_langue_ok - 1 is the column the current
            // file writes into. A rejected file does not advance it, and the next file reuses the
            // same column.
            int n_langue_ok = 1;

            foreach (string lDictionary in files)
            {
                // EndsWith is case-sensitive here, so a file named with ".CSV" is ignored.
                if (lDictionary.EndsWith(".csv"))
                {
                    // The file is accepted unless a header check fails or reading throws. Only an
                    // accepted file advances the column counter.
                    bool valid_langue = true;

                    try
                    {
                        StreamReader lStream = new StreamReader(lDictionary, System.Text.Encoding.UTF8);
                        // The first file processed replaces every array with a single empty
                        // column. This is what discards translations from an earlier load.
                        if (n_langue_ok == 1)
                        {
                            Dicoline.LanguageArray = new string[1];
                            Dicoline.LangArray = new string[1];
                            // Every entry needs its Translations array resized in step with
                            // LangArray, or the index k in Translate would fall outside it.
                            for (int i = 0; i < Dico.Count; i++)
                            {
                                Dico[i].Translations = new string[1];
                                Dico[i].Translations[0] = "";
                            }



                        }
                        else
                        {
                            // The next files grow each array by one column and copy the earlier
                            // columns across. For example, after two accepted files n_langue_ok is
                            // 3, so the arrays get length 3 and column 2 receives the new file.
                            string[] newlangarray = new string[n_langue_ok];
                            Dicoline.LangArray.CopyTo(newlangarray, 0);
                            Dicoline.LangArray = newlangarray;
                            newlangarray = new string[n_langue_ok];
                            Dicoline.LanguageArray.CopyTo(newlangarray, 0);
                            Dicoline.LanguageArray = newlangarray;

                            // The new column starts empty so that texts missing from this CSV fall
                            // back to English in Translate.
                            for (int i = 0; i < Dico.Count; i++)
                            {
                                string[] newarray = new string[n_langue_ok];
                                Dico[i].Translations.CopyTo(newarray, 0);
                                Dico[i].Translations = newarray;
                                // The column is cleared explicitly because the same column may be
                                // reused after a rejected file, and a rejected file may already
                                // have written into it.
                                Dico[i].Translations[n_langue_ok - 1] = "";
                            }
                        }

                        string lLine = "";

                        // Line 1 gives the human-readable language name shown to users, stored in
                        // LanguageArray.
                        if (((lLine = lStream.ReadLine()) != null))
                        {
                            if (lLine.StartsWith("#LANGUAGE;"))
                            {
                                // Everything after the prefix is kept as-is, including any spaces
                                // or further semicolons.
                                Dicoline.LanguageArray[n_langue_ok - 1] = lLine.Substring("#LANGUAGE;".Length);
                                if (Dicoline.LanguageArray[n_langue_ok - 1] == "")
                                    valid_langue = false;  // language corrupt
                            }
                            else
                                valid_langue = false;   // no language

                        }
                        // Line 2 gives the code callers pass to Translate. Once a file has been
                        // rejected, this and the following lines are not read for it.
                        if (((lLine = lStream.ReadLine()) != null) && valid_langue)
                        {
                            if (lLine.StartsWith("#LANG;"))
                            {
                                // This is the value Translate matches against its lang argument,
                                // so it must be written exactly as callers will pass it.
                                Dicoline.LangArray[n_langue_ok - 1] = lLine.Substring("#LANG;".Length);
                                if (Dicoline.LangArray[n_langue_ok - 1] == "")
                                    valid_langue = false; // Lang corrupt

                            }
                            else
                                valid_langue = false;  // no lang

                        }


                        // The remaining lines are translation pairs. The loop stops at the end of
                        // the file, or at once if a header was rejected.
                        while ((((lLine = lStream.ReadLine()) != null)) && valid_langue)
                        {

                            // Splitting happens at the first semicolon only. A translation may
                            // contain semicolons; an English key cannot.
                            int m = lLine.IndexOf(";");

                            // Lines with no semicolon, including blank lines, are skipped
                            // silently.
                            if (m != -1)
                            {
                                // No trimming is applied, so spaces around the semicolon become
                                // part of the key and of the translation.
                                string lTermEn = lLine.Substring(0, m);
                                string lTermLo = lLine.Substring(m + 1);

                                // A CSV row whose English text is not in the dictionary is
                                // ignored. Only texts gathered by CreateEmptyDico can be
                                // translated.
                                for (int i = 0; i < Dico.Count; i++)
                                {
                                    if (Dico[i].English == lTermEn)
                                    {
                                        // If the same English text appears on several rows, the
                                        // last row read wins.
                                        Dico[i].Translations[n_langue_ok - 1] = lTermLo;
                                        break;
                                    }
                                }
                            }

                        }


                        // The stream is closed only on this path.
                        lStream.Close();
                    }
                    catch (Exception)
                    {
                        // Any exception, for example an unreadable file or a bad encoding, rejects
                        // the whole file. The next file then reuses its column.
                        valid_langue = false;  // file corrupt
                    }

                    // Only an accepted file moves the next file on to a new column.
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
            List<string> lAllVariables = new List<string>();
            // The runtime type is used, so the fields of a derived type are read as well.
            Type type = anObject.GetType();
            // GetFields() with no flags returns public instance and static fields, and const
            // fields appear among the static ones.
            System.Reflection.FieldInfo[] myFieldInfo = type.GetFields();
            foreach (System.Reflection.FieldInfo fi in myFieldInfo)
            {
                // Fields of other types, such as numbers or arrays, are ignored even when they are
                // public.
                if (fi.FieldType == typeof(string))
                {
                    // For a const or static field the instance argument is not used, which is why
                    // an empty new object is enough.
                    string lId = (string)fi.GetValue(anObject);  // value = constant value
                    // Null or empty values are left out, so they never become dictionary keys.
                    if (!string.IsNullOrEmpty(lId))
                    {
                        lAllVariables.Add(lId);
                    }
                }
            }
            return lAllVariables;
        }








        #region "String definition" "Inverter"
        /// <summary>
        /// Fixed texts for the inverter. This class is not scanned by CreateEmptyDico, so its texts
        /// are translatable only where the same text exists in a scanned class. Each value is used
        /// verbatim as a translation key.
        /// </summary>
        public class Invert
        {
            public const string NeedToUpdateShelfConfig = "Need To Update Shelf Config";
            public const string ManuallyOff = "Manually Off";
            public const string VacInTooLow = "Vac In Too Low";
            public const string VacInTooHigh = "Vac In Too High";
            public const string DigInputOneFailure = "Digital Input 1 Failure";
            public const string DigInputTwoFailure = "Digital Input 2 Failure";
            public const string RedundancyLost = "Redundancy Lost";
            public const string RedundancyPlusOneLost = "Redundancy +1 Lost";
            public const string SystemSaturated = "System Saturated";
            public const string MainSourceLost = "Main Source Lost";
            public const string SecondarySourceLost = "Secondary Source Lost";
            public const string TTwoSBusFailure = "T2S Bus Failure";
            public const string TTwoSFailure = "T2S Failure";
            public const string LogNearlyFull = "Log Nearly Full";
            public const string UnknownError = "Unknown Error";
            public const string UpdateConfiguration = "Update Configuration";
            public const string TurnOnModule = "Turn On Module";
            public const string TurnOffModule = "Turn Off Module";
            public const string TSIInverter = "TSI Inverter";
            public const string SerialNumber = "Serial Number";
            public const string Satus = "Satus";
            public const string InputFrequency = "Input Frequency";
            public const string ACInputGroups = "AC Input Groups";
            public const string DCInputGroups = "DC Input Groups";
            public const string ACOutputGroups = "AC Output Groups";

        }
        #endregion


        #region "String definition" "Unit"
        /// <summary>
        /// General > Comon vars 
        /// </summary>
        public class Unit
        {
            public const string DegreeCelcius = "degree C";
            public const string DegreeKelvin = "degree K";
            public const string Degree = "degree";
            public const string Volt = "Volt";
            public const string mVolt = "mVolt";
            public const string Ampere = "Ampere";
            public const string mAmpere = "mAmpere";
            public const string Watt = "Watt";
            public const string RPM = "RPM";
            public const string percent = "%";
            public const string day = "day";
            public const string hour = "hour";
            public const string minute = "minute";
            public const string second = "second";
            public const string millisecond = "millisecond";
            public const string kiloJoule = "kJ";
            public const string AmpereSecond = "As";
            public const string AmpereHour = "Ah";
            public const string KiloByte = "Kb";
            public const string mVbyDegreeC = "mV/degree";
            public const string kWh = "kWh";
        }
        #endregion
        #region "String definition" "Rect"
        /// <summary>
        /// Rectifier
        /// </summary>
        public class Rect
        {
            public const string Rectifier = "Rectifier";
            public const string ProductInfo = "Product Info";
            public const string ProductName = "Product Name";
            public const string HardwareReference = "Hardware Reference";
            public const string HardwareRevision = "Hardware Revision";
            public const string SoftwareReference = "Software Reference";
            public const string SoftwareRevision = "Software Revision";
            public const string SerialNumber = "Serial Number";
            public const string ManufacturingID = "Manufacturing ID";
            public const string ManufacturingDate = "Manufacturing Date";
            // Alarmes
            public const string ACFailure = "AC Failure";
            public const string DCFailure = "DC Failure";
            public const string OverTemperature = "Over Temperature";
            public const string RemoteOff = "Remote Off";
            public const string OutputCurrent = "Output Current";
            public const string OutputPower = "Output Power";
            public const string OutputVoltage = "Output Voltage";
            public const string OutputCurrentMax = "Output Current Max";
            public const string OutputPowerMax = "Output Power Max";
            public const string Output = "Output";
            public const string Input = "Input";
            public const string InputVoltage = "Input Voltage";
            public const string General = "General";
            public const string Temperature = "Temperature";
            public const string TemperatureMaxReached = "Temperature Max Reached";
            public const string FanSpeed = "Fan Speed";
            public const string PowerRating = "Power Rating";
            public const string ServiceTime = "Service Time";
            public const string ThermalAgingTime = "Thermal Aging Time";
            public const string ConvertedEnergy = "Converted Energy";
            public const string ACHigh = "AC High";
            public const string ShortError = "Short Error";
            public const string FanError = "Fan Error";
            public const string FanFailHelp = "One or more fans has stopped working";
            public const string DeratingError = "Derating Error";
            public const string ACDerating = "AC Derating";
            public const string ThermalDerating = "Thermal Derating";
            public const string BatteryTest = "Battery Test";
        }
        #endregion

        #region "String definition" Sensact
        /// <summary>
        /// Sensact
        /// </summary>
        public class Sensact
        {
            public const string SensorsAndActuators = "Sensors And Actuators";
            public const string SensorsAndActuatorsStarted = "Sensors And Actuators started";
            public const string CabinetTemperatureHigh = "Cabinet Temperature High";
            public const string CabinetTemperatureLow = "Cabinet Temperature Low";
            public const string CabinetTemperatureSensorFail = "Cabinet Temperature Sensor Fail";
            public const string CabinetHumidityHigh = "Cabinet Humidity High";
            public const string CabinetHumidityLow = "Cabinet Humidity Low";
            public const string WaterDetectionAlarm = "Water Detection Alarm";
            public const string TiltXAlarm = "Tilt X Alarm";
            public const string TiltYAlarm = "Tilt Y Alarm";
            public const string VandalismAlarm = "Vandalism Alarm";
            public const string BadgeReaderFailure = "Badge Reader Failure";
            public const string GeneralInput = "General Input";
            public const string GeneralInput1 = "General Input 1";
            public const string GeneralInput2 = "General Input 2";
            public const string GeneralInput3 = "General Input 3";

            public const string GeneralInput4 = "General Input 4";
            public const string GeneralInput5 = "General Input 5";
            public const string GeneralInput6 = "General Input 6";
            public const string GeneralInput7 = "General Input 7";
            public const string GeneralInput8 = "General Input 8";
            public const string GeneralInput9 = "General Input 9";
            public const string GeneralInput10 = "General Input 10";
            public const string GeneralInput11 = "General Input 11";
            public const string GeneralInput12 = "General Input 12";
            public const string GeneralInput13 = "General Input 13";
            public const string GeneralInput14 = "General Input 14";
            public const string GeneralInput15 = "General Input 15";
            public const string GeneralInput16 = "General Input 16";
            public const string GeneralInput17 = "General Input 17";
            public const string GeneralInput18 = "General Input 18";
            public const string GeneralInput19 = "General Input 19";
            public const string GeneralInput20 = "General Input 20";
            public const string GeneralInput21 = "General Input 21";
            public const string GeneralInput22 = "General Input 22";
            public const string GeneralInput23 = "General Input 23";
            public const string GeneralInput24 = "General Input 24";



            public const string Door1Open = "Door 1 Open";
            public const string Door2Open = "Door 2 Open";
            public const string Door3Open = "Door 3 Open";
            public const string Door4Open = "Door 4 Open";

            /// <summary>
            /// The {0} is filled with a relay number after translation, so the key is the template,
            /// not the finished text.
            /// </summary>
            public const string OutputRelayXBoolanCondition = "Output Relay {0} Boolan Condition";
            public const string OutputRelayXNormalState = "Output Relay {0} Normal State";

            public const string DigitalOutputRelay1EnergizedBoolanCondition = "Digital Output Relay 1 Energized Boolan Condition";
            public const string DigitalOutputRelay2EnergizedBoolanCondition = "Digital Output Relay 2 Energized Boolan Condition";
            public const string DigitalOutputRelay3EnergizedBoolanCondition = "Digital Output Relay 3 Energized Boolan Condition";
            public const string DigitalOutputRelay4EnergizedBoolanCondition = "Digital Output Relay 4 Energized Boolan Condition";
            public const string DigitalOutputRelay5EnergizedBoolanCondition = "Digital Output Relay 5 Energized Boolan Condition";
            public const string DigitalOutputRelay6EnergizedBoolanCondition = "Digital Output Relay 6 Energized Boolan Condition";
            public const string DigitalOutputRelay7EnergizedBoolanCondition = "Digital Output Relay 7 Energized Boolan Condition";
            public const string DigitalOutputRelay8EnergizedBoolanCondition = "Digital Output Relay 8 Energized Boolan Condition";
            public const string DigitalOutputRelay9EnergizedBoolanCondition = "Digital Output Relay 9 Energized Boolan Condition";
            public const string DigitalOutputRelay10EnergizedBoolanCondition = "Digital Output Relay 10 Energized Boolan Condition";
            public const string DigitalOutputs = "Digital Outputs";

            public const string CabinetTemperature = "Cabinet Temperature";
            public const string TemperatureSensor = "Temperature Sensor";
            public const string Temperature1 = "Temperature 1";
            public const string Temperature2 = "Temperature 2";
            public const string Temperature3 = "Temperature 3";
            public const string Temperature4 = "Temperature 4";
            public const string Temperature5 = "Temperature 5";
            public const string Temperature6 = "Temperature 6";
            public const string Temperature7 = "Temperature 7";
            public const string Temperature8 = "Temperature 8";

            public const string CurrentSensor = "Current Sensor";
            public const string Shunt1 = "Shunt 1";
            public const string Shunt2 = "Shunt 2";
            public const string Shunt3 = "Shunt 3";
            public const string Shunt4 = "Shunt 4";
            public const string Shunt5 = "Shunt 5";
            public const string Shunt6 = "Shunt 6";
            public const string Shunt7 = "Shunt 7";
            public const string Shunt8 = "Shunt 8";

            public const string VoltageSensor = "Voltage Sensor";
            public const string Voltage1 = "Voltage 1";
            public const string Voltage2 = "Voltage 2";
            public const string Voltage3 = "Voltage 3";
            public const string Voltage4 = "Voltage 4";
            public const string Voltage5V1 = "Voltage 5V 1";
            public const string Voltage5V2 = "Voltage 5V 2";

            public const string Current420MaSensor = "Current 4-20mA Sensor";
            public const string Current420Ma1 = "Current 4-20mA 1";
            public const string Current420Ma2 = "Current 4-20mA 2";

            public const string PulseCounter = "Pulse Counter";
            public const string PulseCounter1 = "Pulse Counter 1";
            public const string PulseCounter2 = "Pulse Counter 2";
            public const string PulseCounter3 = "Pulse Counter 3";
            public const string PulseCounter4 = "Pulse Counter 4";
            public const string PulseCounter5 = "Pulse Counter 5";
            public const string PulseCounter6 = "Pulse Counter 6";

            public const string RelativeHumidity = "Relative Humidity";
            public const string TiltX = "Tilt X";
            public const string TiltY = "Tilt Y";
            public const string VandalismScore = "Vandalism Score";
            public const string LastUidBadgeReader = "Last UID Badge Reader";
            public const string LastTimeBadgeReader = "Last Time Badge Reader";
            public const string Lock1Open = "Lock 1 Open";
            public const string Lock1Enabled = "Lock 1 Enabled";
            public const string Lock2Open = "Lock 2 Open";
            public const string Lock2Enabled = "Lock 2 Enabled";
            public const string BadgeReader = "Badge Reader";
            public const string Door1 = "Door 1";
            public const string Door2 = "Door 2";
            public const string TiltXHigh = "Tilt X High";

            public const string TiltYHigh = "Tilt Y High";
            public const string VandalismDetectionThreshold = "Vandalism Detection Threshold";
            public const string AccessControl1Enabled = "Access Control 1 Enabled";
            public const string AccessControl2Enabled = "Access Control 2 Enabled";
            public const string AccessControl1AuthorizedUid = "Access Control 1 Authorized UID";
            public const string AccessControl2AuthorizedUid = "Access Control 2 Authorized UID";
            public const string AccessControl1AutoCloseTime = "Access Control 1 Auto Close Time";
            public const string AccessControl2AutoCloseTime = "Access Control 2 Auto Close Time";
            public const string AccessControl1DisabledIfBadgeReaderFailure = "Access Control 1 Disabled If Badge Reader Failure";
            public const string AccessControl2DisabledIfBadgeReaderFailure = "Access Control 2 Disabled If Badge Reader Failure";
            public const string AccessControl1DoorsInputs = "Access Control 1 Doors Inputs";
            public const string AccessControl2DoorsInputs = "Access Control 2 Doors Inputs";

            /// <summary>
            /// Template key. The numbered texts below are separate keys and each needs its own CSV
            /// row.
            /// </summary>
            public const string DigitalInputXXName = "Digital Input {0} Name";
            public const string DigitalInputXXNormallyClosed = "Digital Input {0} Normally Closed";

            public const string DigitalInput1Name = "Digital Input 1 Name";
            public const string DigitalInput1NormallyClosed = "Digital Input 1 Normally Closed";

            public const string DigitalInput2Name = "Digital Input 2 Name";
            public const string DigitalInput2NormallyClosed = "Digital Input 2 Normally Closed";

            public const string DigitalInput3Name = "Digital Input 3 Name";
            public const string DigitalInput3NormallyClosed = "Digital Input 3 Normally Closed";

            public const string DigitalInput4Name = "Digital Input 4 Name";
            public const string DigitalInput4NormallyClosed = "Digital Input 4 Normally Closed";

            public const string DigitalInput5Name = "Digital Input 5 Name";
            public const string DigitalInput5NormallyClosed = "Digital Input 5 Normally Closed";

            public const string DigitalInput6Name = "Digital Input 6 Name";
            public const string DigitalInput6NormallyClosed = "Digital Input 6 Normally Closed";

            public const string DigitalInput7Name = "Digital Input 7 Name";
            public const string DigitalInput7NormallyClosed = "Digital Input 7 Normally Closed";

            public const string DigitalInput8Name = "Digital Input 8 Name";
            public const string DigitalInput8NormallyClosed = "Digital Input 8 Normally Closed";

            public const string DigitalInput9Name = "Digital Input 9 Name";
            public const string DigitalInput9NormallyClosed = "Digital Input 9 Normally Closed";

            public const string DigitalInput10Name = "Digital Input 10 Name";
            public const string DigitalInput10NormallyClosed = "Digital Input 10 Normally Closed";

            public const string DigitalInput11Name = "Digital Input 11 Name";
            public const string DigitalInput11NormallyClosed = "Digital Input 11 Normally Closed";

            public const string DigitalInput12Name = "Digital Input 12 Name";
            public const string DigitalInput12NormallyClosed = "Digital Input 12 Normally Closed";

            public const string DigitalInput13Name = "Digital Input 13 Name";
            public const string DigitalInput13NormallyClosed = "Digital Input 13 Normally Closed";

            public const string DigitalInput14Name = "Digital Input 14 Name";
            public const string DigitalInput14NormallyClosed = "Digital Input 14 Normally Closed";

            public const string DigitalInput15Name = "Digital Input 15 Name";
            public const string DigitalInput15NormallyClosed = "Digital Input 15 Normally Closed";

            public const string DigitalInput16Name = "Digital Input 16 Name";
            public const string DigitalInput16NormallyClosed = "Digital Input 16 Normally Closed";

            public const string DigitalInput17Name = "Digital Input 17 Name";
            public const string DigitalInput17NormallyClosed = "Digital Input 17 Normally Closed";

            public const string DigitalInput18Name = "Digital Input 18 Name";
            public const string DigitalInput18NormallyClosed = "Digital Input 18 Normally Closed";

            public const string DigitalInput19Name = "Digital Input 19 Name";
            public const string DigitalInput19NormallyClosed = "Digital Input 19 Normally Closed";

            public const string DigitalInput20Name = "Digital Input 20 Name";
            public const string DigitalInput20NormallyClosed = "Digital Input 20 Normally Closed";

            public const string DigitalInput21Name = "Digital Input 21 Name";
            public const string DigitalInput21NormallyClosed = "Digital Input 21 Normally Closed";

            public const string DigitalInput22Name = "Digital Input 22 Name";
            public const string DigitalInput22NormallyClosed = "Digital Input 22 Normally Closed";

            public const string DigitalInput23Name = "Digital Input 23 Name";
            public const string DigitalInput23NormallyClosed = "Digital Input 23 Normally Closed";

            public const string DigitalInput24Name = "Digital Input 24 Name";
            public const string DigitalInput24NormallyClosed = "Digital Input 24 Normally Closed";


            public const string UnlockDoor1 = "Unlock Door 1";
            public const string UnlockDoor2 = "Unlock Door 2";
            public const string LockDoor1 = "Lock Door 1";
            public const string LockDoor2 = "Lock Door 2";
            public const string AutoCalibrateTiltZero = "Auto Calibrate Tilt Zero";

            public const string AlarmParameters = "Alarm Parameters";
            public const string AccessControl1 = "Access Control 1";
            public const string AccessControl2 = "Access Control 2";
            public const string LockControl = "Lock Control";
            public const string Calibration = "Calibration";

            public const string RelayState = "Change Relay State";

            public const string NumberOfDigitalInputs = "Number of Digital Inputs";
            public const string DigitalInputs = "Digital Inputs";
            public const string DigitalInputStatus = "Digital Input Status";
            public const string NumberOfRelays = "Number of Relays";
            public const string Relays = "Relays";
            public const string RelayStatus = "Relay Status";

            public const string DeviceProductName = "The device product name";
            public const string DeviceHardwareRevCode = "The device hardware revision code.";
            public const string VersionOfFirmwareRunning = "The version of the firmware running on the device.";
            public const string ManufactureSerialNumberOfDevice = "The manufacturer serial number of the device.";
            public const string DateOfManufactureOfDevice = "The date of manufacture of the device.";
            public const string CANBusNodeID = "The CAN Bus Node ID";
            public const string NumberOfDigitalInputsOnDevice = "Number of digital inputs on the device.";
            public const string DigitalInputStatusHelp = "Digital input status.  True when digital input is high, false when digital input is low.";
            public const string NumberOfRelaysOnDevice = "Number of relays on the device.";
            public const string LastRelayState = "The last state the relay was set to.  True when the relay was energized, false when un-energized";
            public const string SetRelayState = "Set the relay state.  Write a 1 to energize the relay, 0 to de-energize.";
            public const string NameOfDigitalInput = "The name of the digital input.";
            public const string DigitalInput1 = "Digital Input 1";
            public const string DigitalInput2 = "Digital Input 2";
            public const string DigitalInput3 = "Digital Input 3";
            public const string DigitalInput4 = "Digital Input 4";
            public const string DigitalInput5 = "Digital Input 5";
            public const string DigitalInput6 = "Digital Input 6";
            public const string DigitalInput7 = "Digital Input 7";
            public const string DigitalInput8 = "Digital Input 8";
            public const string Relay1 = "Relay 1";
            public const string Relay2 = "Relay 2";
            public const string Relay3 = "Relay 3";
            public const string Relay4 = "Relay 4";
            public const string Relay5 = "Relay 5";
            public const string Relay6 = "Relay 6";
            public const string Relay7 = "Relay 7";
            public const string Relay8 = "Relay 8";
            public const string Relay1Name = "Relay 1 Name";
            public const string Relay2Name = "Relay 2 Name";
            public const string Relay3Name = "Relay 3 Name";
            public const string Relay4Name = "Relay 4 Name";
            public const string Relay5Name = "Relay 5 Name";
            public const string Relay6Name = "Relay 6 Name";
            public const string Relay7Name = "Relay 7 Name";
            public const string Relay8Name = "Relay 8 Name";
            public const string NameOfTheRelay = "The name of the relay.";

            public const string NumberOfAnalogInputsOnDevice = "The number of analog inputs on the device.";
            public const string NumberOfAnalogInputs = "The number of current inputs.";
            public const string IOInformation = "I/O Information";
            public const string CurrentInputs = "Current Inputs";
            /// <summary>
            /// Template key; a translation must keep {0}.
            /// </summary>
            public const string CurrentN = "Current {0}";
            public const string ShuntInputHelp = "Current Input for shunts up to +/-50mV.";
            public const string NameOfTheCurrentInput = "The name of the current input.";

        }
        #endregion




        #region "String definition" Gen
        /// <summary>
        /// General interface texts shared across pages. Lower-case values such as "normal" are
        /// distinct keys from capitalised ones, because translation matching is case-sensitive.
        /// </summary>
        public class Gen
        {

            public const string True = "True";
            public const string False = "False";
            public const string CommandSent = "Command Sent";
            public const string AllowedUsers = "Allowed Users";

            public const string Event = "Event";
            public const string ClearMyEvents = "Clear My Events";
            public const string ClearAllEvents = "Clear All Events";
            public const string ReloadMyEvents = "Reload My Events";
            public const string ResetDefaultNameGroupsSubgroups = "Reset Default Names And Groups";
            public const string ResetDefaultNameGroupsSubgroupsRecursive = "Reset Default Names And Groups Recursive";
            public const string AddEvent = "Add Event";
            public const string AddMajorEvent = "Add Major Event";
            public const string ReadAccessUserNumbers = "Read Access User Numbers";
            public const string WriteAccessUserNumbers = "Write Access User Numbers";
            public const string EventTableLength = "Event Table Length";
            public const string EventTableLengthByRectifier = "Event Table Length By Rectifier";
            public const string SNMPTrapTargetsIP = "SNMP Trap Targets IP";
            public const string MinimalEventSeverityForTraps = "Minimal Event Severity For Traps";
            public const string XMLEventsPrimaryPostUrl = "XML Events Primary Post URL";
            public const string XMLEventsPrimaryPostLogin = "XML Events Primary Post Login";
            public const string XMLEventsPrimaryPostPassword = "XML Events Primary Post Password";
            public const string XMLEventsSecondaryPostUrl = "XML Events Secondary Post URL";
            public const string XMLEventsSecondaryPostLogin = "XML Events Secondary Post Login";
            public const string XMLEventsSecondaryPostPassword = "XML Events Secondary Post Password";
            public const string NumberOfPlcData = "Number Of PLC Data";
            public const string NumberOfPlcAlarm = "Number Of PLC Alarm";
            public const string Plc = "PLC";
            public const string MyEventsCleared = "My Events Cleared";
            public const string AllEventsCleared = "All Events Cleared";
            public const string EventAdded = "Event Added";
            public const string TestEvent = "Test Event";
            public const string TestMajorEvent = "Test Major Event";

            public const string NoAlarmToDisplay = "No alarm to display";

            public const string ID = "ID";
            public const string Name = "Name";
            public const string StartTime = "Start Time";
            public const string StopTime = "Stop Time";
            public const string Severity = "Severity";
            public const string SeverityType = "Severity Type";
            public const string SeverityLevel = "Severity Level";
            public const string Relay = "Relay";
            public const string IsSet = "Is Set";
            public const string SetDelay = "Set Delay";
            public const string ClearDelay = "Clear Delay";
            public const string Modify = "Modify";
            public const string Execute = "Execute";
            public const string DateTime = "DateTime";

            public const string NoDescriptionToDisplay = "No description to display";
            public const string NoDataToDisplay = "No data to display";
            public const string NoConfigurationToDisplay = "No configuration to display";
            public const string NoControlFunctionsToDisplay = "No Control functions to display";
            public const string NoEventToDisplay = "No Event To Display";

            public const string Description = "Description";
            public const string Alarm = "Alarm";
            public const string Data = "Data";
            public const string Record = "Record";
            public const string Configuration = "Configuration";
            public const string Control = "Control";
            public const string AccessDenied = "Access Denied";
            public const string PathNotFound = "Path Not Found";
            public const string NotAvailableNotRunningForEnoughTime = "Not Available, Not Running For Enough Time";
            public const string Minimum = "Minimum";
            public const string Maximum = "Maximum";
            public const string Average = "Average";
            public const string StandardDeviation = "Standard Deviation";
            public const string ListOfTheAvailableRecordedData = "List Of The Available Recorded Data";
            public const string DataName = "Data Name";
            public const string Group = "Group";
            public const string Value = "Value";
            public const string RecordPeriod = "Record Period";
            public const string LicenseRequired = "License Required";
            public const string DownloadAllDataRecordsInCSVFormat = "Download All Data Records In CSV Format";
            public const string RecordsOfAverage = "Records Of Average";
            public const string RecordsOfMinimum = "Records Of Minimum";
            public const string RecordsOfMaximum = "Records Of Maximum";
            public const string NoRecordToDisplay = "No Record To Display";
            public const string NoRecordAvailable = "No Record Available";
            public const string LastRefresh = "Last Refresh";
            public const string LoggedAs = "Logged as";
            public const string Uptime = "Uptime";
            public const string Logout = "Logout";
            public const string MainPage = "Main Page";
            public const string MainPageWithoutJavascript = "Main Page Without JavaScript";
            public const string Summary = "Summary";
            public const string NormalMode = "Normal Mode";
            public const string EditMode = "Edit Mode";
            public const string Advanced = "Advanced";
            public const string LoadingTree = "Loading Tree";
            public const string LoadingContent = "Loading Content";
            public const string CompasTheDaltaliaInnovationsMonitoringSystem = "Comp@s : the Northwind Power Monitoring System";
            public const string CompasOnlineHelp = "Comp@s Online Help";
            public const string CompasElementRenameTool = "Comp@s Element Rename Tool";
            public const string StatusIs = "Status is";
            public const string Normal = "normal";
            public const string Absent = "absent";
            public const string Alarms = "alarms";
            public const string Unknown = "unknown";
            public const string None = "none";
            public const string Warning = "warning";
            public const string Minor = "minor";
            public const string Major = "major";
            public const string Critical = "critical";
            public const string Disabled = "disabled";
            public const string AlarmSet = "Alarm Set";
            public const string AlarmClear = "Alarm Clear";

            public const string FirmwareVersion = "Firmware Version";
            public const string SerialNumber = "Serial Number";
            public const string ManufacturingDate = "Manufacturing Date";
            public const string High = "High";
            public const string Low = "Low";
            public const string Energized = "Energized";
            public const string DeEnergized = "DeEnergized";
            /// <summary>
            /// Same text as Alarm, so both names share one dictionary entry and one translation.
            /// </summary>
            public const string AlarmConfig = "Alarm";

            public const string CANNodeId = "CAN Node Id";
            public const string CANNodeIdHelp = "The identifier of the device on the CAN bus.";
            public const string CANBus = "CAN Bus";
            public const string OutputBus = "Output Bus";
            public const string Locate = "Locate";

        }
        #endregion

        #region "String definition" _Remote
        /// <summary>
        /// _Remote
        /// </summary>
        public class _Remote
        {

            public const string RemotePowerFeedingSystem = "Remote Power Feeding System";
            public const string NumberOfUpConverterNOK = "Number Of Up Converter NOK";
            public const string NumberOfUpConverterCardNOK = "Number Of Up Converter Card NOK";
            public const string PoweredSiteIds = "Powered Site Ids";
            public const string MonitoredSiteIds = "Monitored Site Ids";
            public const string PoweredSiteIdswithPossibleLineFeedProblem = "Powered Site Ids with Possible Line Feed Problem";
            public const string UpConverterSystem = "Up Converter System";
            public const string UpConverters = "Up Converters";
            public const string OneUpConverterFailure = "One Up Converter Failure";
            public const string MoreThanOneUpConverterFailure = "More Than One Up Converter Failure";
            public const string MoreThanOneUpConverterCardFailure = "More Than One Up Converter Card Failure";
            public const string OneFANFailure = "One FAN Failure";
            public const string MoreThanOneFanFailure = "More Than One FAN Failure";

            public const string SlotsStatus = "Slots Status";
            public const string StatusSlot0 = "Status Slot 0";
            public const string StatusSlot1 = "Status Slot 1";
            public const string StatusSlot2 = "Status Slot 2";
            public const string StatusSlot3 = "Status Slot 3";
            public const string StatusSlot4 = "Status Slot 4";
            public const string StatusSlot5 = "Status Slot 5";
            public const string StatusSlot6 = "Status Slot 6";
            public const string StatusSlot7 = "Status Slot 7";
            public const string StatusSlot8 = "Status Slot 8";
            public const string StatusSlot9 = "Status Slot 9";
            public const string StatusSlot10 = "Status Slot 10";
            public const string StatusSlot11 = "Status Slot 11";
            public const string StatusSlot12 = "Status Slot 12";
            public const string StatusSlot13 = "Status Slot 13";
            public const string StatusSlot14 = "Status Slot 14";
            public const string StatusSlot15 = "Status Slot 15";
            public const string StatusSlot16 = "Status Slot 16";
            public const string Slot0 = "Slot 0";
            public const string Slot1 = "Slot 1";
            public const string Slot2 = "Slot 2";
            public const string Slot3 = "Slot 3";
            public const string Slot4 = "Slot 4";
            public const string Slot5 = "Slot 5";
            public const string Slot6 = "Slot 6";
            public const string Slot7 = "Slot 7";
            public const string Slot8 = "Slot 8";
            public const string Slot9 = "Slot 9";
            public const string Slot10 = "Slot 10";
            public const string Slot11 = "Slot 11";
            public const string Slot12 = "Slot 12";
            public const string Slot13 = "Slot 13";
            public const string Slot14 = "Slot 14";
            public const string Slot15 = "Slot 15";
            public const string Slot16 = "Slot 16";

            public const string ConfigSite = "Config Site";
            public const string UrgentRelayEnergizedBooleanCondition = "Urgent Relay Energized Boolean Condition";
            public const string NonUrgentRelayEnergizedBooleanCondition = "Non Urgent Relay Energized Boolean Condition";
            public const string Relays = "Relays";
            public const string RemoteRackDetected = "Remote Rack Detected";
            public const string NoInputManagement = "No Input Management";
            public const string Input1OkInput2Ok = "Input 1 OK - Input 2 OK";
            public const string Input1NokInput2Ok = "Input 1 NOK - Input 2 OK";
            public const string Input1OkInput2Nok = "Input 1 OK - Input 2 NOK";
            public const string Input1NokInput2Nok = "Input 1 NOK - Input 2 NOK";
            public const string Error = "ERROR";
            public const string FanMissing = "FAN: missing";
            public const string FanOk = "FAN OK";
            public const string FANERROR1FANFailure = "FAN ERROR: 1 FAN Failure";
            public const string FANERRORMorethanOneFailure = "FAN ERROR: More than One Failure";
            public const string FANERROR = "FAN ERROR";
            public const string EmptySlot = "Empty Slot";
            public const string ConfigurationProblem = "Configuration Problem";
            public const string UpConverterCardOK = "Up Converter Card OK";
            public const string UpConverterCardERROR1UpFailure = "Up Converter Card ERROR: 1 Up Failure";
            public const string UpConverterCardERROR2UpFailure = "Up Converter Card ERROR: 2 Up Failure";
            public const string UpConverterCardERROR3UpFailure = "Up Converter Card ERROR: 3 Up Failure";
            public const string UpConverterCardERROR4UpFailure = "Up Converter Card ERROR: 4 Up Failure";
            public const string Monitoring1OK = "Monitoring 1 - OK";
            public const string Monitoring1ERRORCANFailure = "Monitoring 1 - ERROR: CAN Failure";
            public const string Monitoring2OK = "Monitoring 2 - OK";
            public const string Monitoring2ERRORCANFailure = "Monitoring 2 - ERROR: CAN Failure";
            public const string Monitoring3OK = "Monitoring 3 - OK";
            public const string Monitoring3ERRORCANFailure = "Monitoring 3 - ERROR: CAN Failure";
            public const string Monitoring4OK = "Monitoring 4 - OK";
            public const string Monitoring4ERRORCANFailure = "Monitoring 4 - ERROR: CAN Failure";
            public const string MonitoringERRORTooMany = "Monitoring  - ERROR: Too Many";
            public const string Rack = "Rack";
            public const string RemoteSite = "Remote Site";
            public const string Converters = "Converters";
            public const string Configuration = "Configuration";
            public const string OneDownConverterFailure = "One Down Converter Failure";
            public const string MoreThanOneDownConverterFailure = "More Than One Down Converter Failure";
            public const string OneFanFailure = "One Fan Failure";
            public const string OneDownConverterOVT = "One Down Converter Over Temperature";
            public const string PossiblePowerFeedReduced = "Possible Power Feed Reduced";
            public const string Output1Off = "Output 1 Off";
            public const string Output2Off = "Output 2 Off";
            public const string Outputs = "Outputs";
            public const string CommunicationFailure = "Communication Failure";
            public const string Communication = "Communication";
            public const string Lines = "Lines";
            public const string NumberofConfiguredPowerLines = "Number of Configured Power Lines";
            public const string LineConfiguredforMonitoring = "Line Configured for Monitoring";
            public const string RemoteType = "Remote Type";
            public const string RemoteDCSystem = "Remote DC System";
            public const string InputCommonModeVoltage = "Input Common Mode Voltage";
            public const string NumberOfDeclaredDownConverters = "Number Of Declared Down Converters";

        }
        #endregion

        #region "String definition" DcSystConv
        /// <summary>
        /// DcSystConv
        /// </summary>
        public class DcSystConv
        {
            public const string DCSystem = "DC System Converter";
            public const string EnergySystem = "Energy System";

            public const string Description = "Description";
            public const string Reference = "Reference";
            public const string ProductInfo = "Product Info";
            public const string Customer = "Customer";
            public const string Monitoring = "Monitoring";
            public const string ProductName = "Product Name";
            public const string HardwareReference = "Hardware Reference";
            public const string HardwareRevision = "Hardware Revision";
            public const string SoftwareReference = "Software Reference";
            public const string SerialNumber = "Serial Number";
            public const string ManufacturingID = "Manufacturing ID";
            public const string ManufacturingDate = "Manufacturing Date";

            public const string Converter = "Converter";
            public const string Digital = "Digital";
            public const string Voltage = "Voltage";
            public const string Current = "Current";
            public const string Temperature = "Temperature";
            public const string Humidity = "Humidity";
            public const string Miscellaneous = "Miscellaneous";
            public const string Adio = "Adio";
            public const string Custom = "Custom";

            public const string DCBusExtraLow = "DC Bus Extra Low";
            public const string DCBusLow = "DC Bus Low";
            public const string DCBusHigh = "DC Bus High";
            public const string DCBusExtraHigh = "DC Bus Extra High";
            public const string DCBusVoltageSenseFailure = "DC Bus Voltage Sense Failure";
            public const string MainsFailure = "Mains Failure";
            public const string MainsPartialFailure = "Mains Partial Failure";
            public const string MainsLow = "Mains Low";
            public const string MainsHigh = "Mains High";
            public const string OneConverterFailure = "One Converter Failure";
            public const string MoreThanOneConverterFailure = "More Than One Converter Failure";
            public const string MissingConverters = "Missing Converters";
            public const string MissingConvertersCommLost = "Missing Converters - Comm Lost";
            public const string BatteryLastTestFailed = "Battery Last Test Failed";
            public const string BatteryOnDischarge = "Battery On Discharge";
            public const string BatteryLvdRelayOpen = "Battery LVD Relay Open";
            public const string BatteryTemperatureTooHigh = "Battery Temperature Too High";
            public const string BatteryTemperatureTooLow = "Battery Temperature Too Low";
            public const string BatteryTemperatureSensorFail = "Battery Temperature Sensor Fail";
            public const string AmbientTemperatureTooHigh = "Ambient Temperature Too High";
            public const string AmbientTemperatureTooLow = "Ambient Temperature Too Low";
            public const string AmbientTemperatureSensorFail = "Ambient Temperature Sensor Fail";
            public const string HumidityOutOfRange = "Humidity Out Of Range";
            public const string DistributionBreakerOpen = "Distribution Breaker Open";
            public const string BatteryBreakerOpen = "Battery Breaker Open";
            public const string DigitalInput1 = "Digital Input 1";
            public const string DigitalInput2 = "Digital Input 2";
            public const string DigitalInput3 = "Digital Input 3";
            public const string DigitalInput4 = "Digital Input 4";
            public const string DigitalInput5 = "Digital Input 5";
            public const string DigitalInput6 = "Digital Input 6";
            public const string DigitalInput7 = "Digital Input 7";
            public const string DigitalInput8 = "Digital Input 8";
            public const string DigitalInput9 = "Digital Input 9";
            public const string DigitalInput10 = "Digital Input 10";
            public const string DigitalInput11 = "Digital Input 11";
            public const string DigitalInput12 = "Digital Input 12";

            public const string General = "General";
            public const string DCMode = "DC Mode";
            public const string PreviousDCMode = "Previous DC Mode";
            public const string BusVoltage = "Bus Voltage";
            public const string RatioDeliveredOnAvailablePower = "Ratio Delivered On Available Power";
            public const string MinutesSinceLastACFailureBegin = "Minutes Since Last AC Failure Begin";
            public const string MinutesSinceLastACFailureEnd = "Minutes Since Last AC Failure End";

            public const string Mains = "Mains";

            public const string Converters = "Converters";
            public const string ConvertersOutputPower = "Converters Output Power";
            public const string ConvertersOutputCurrent = "Converters Output Current";
            public const string ConvertersOutputPowerMax = "Converters Output Power Max";
            public const string ConvertersOutputCurrentMax = "Converters Output Current Max";
            public const string NumberOfConverterMax = "Number Of Converter Max";
            public const string NumberOfPresentConverter = "Number Of Present Converter";
            public const string NumberOfAbsentConverter = "Number Of Absent Converter";
            public const string NumberOfActiveConverter = "Number Of Active Converter";
            public const string NumberOfACFailConverter = "Number Of AC-Fail Converter";
            public const string NumberOfDCFailConverter = "Number Of DC-Fail Converter";
            public const string NumberOfRemoteOffConverter = "Number Of Remote Off Converter";
            public const string NumberOfOverTemperatureConverter = "Number Of Over Temperature Converter";
            public const string NumberOfCommFailConverter = "Number Of Comm Fail Converter";
            public const string MainsPhase1Voltage = "Mains Phase 1 Voltage";
            public const string MainsPhase2Voltage = "Mains Phase 2 Voltage";
            public const string MainsPhase3Voltage = "Mains Phase 3 Voltage";

            public const string Load = "Load";
            public const string LoadPower = "Load Power";
            public const string LoadCurrent = "Load Current";

            public const string Battery = "Battery";
            public const string BatteryInputCurrent = "Battery Input Current";
            public const string BatteryString1InputCurrent = "Battery String 1 Input Current";
            public const string BatteryString2InputCurrent = "Battery String 2 Input Current";
            public const string BatteryString3InputCurrent = "Battery String 3 Input Current";
            public const string BatteryInputPower = "Battery Input Power";
            public const string BatteryTemperature = "Battery Temperature";
            public const string BatteryTestState = "Battery Test State";
            public const string BatteryTestDischargedCapacity = "Battery Test Discharged Capacity";
            public const string BatteryTestFinalVoltage = "Battery Test Final Voltage";
            public const string PreviousBatteryTestState = "Previous Battery Test State";
            public const string MinutesSinceLastTestBattery = "Minutes Since Last Test Battery";
            public const string BatteryChargeCapacity = "Battery Charge Capacity";
            public const string CalculatedAutonomy = "Calculated Autonomy";
            public const string BatteryCurrentIntegration = "Battery Current Integration";

            public const string AmbientTemperature = "Ambient Temperature";

            public const string Sensors = "Sensors";
            public const string VoltageSense = "Voltage Sense";
            public const string VoltageSense1 = "Voltage Sense 1";
            public const string VoltageSense2 = "Voltage Sense 2";
            public const string VoltageSense3 = "Voltage Sense 3";
            public const string DigitalInput4Counter = "Digital Input 4 Counter";
            public const string Temperature1 = "Temperature 1";
            public const string Temperature2 = "Temperature 2";
            public const string ShuntVoltage = "Shunt Voltage";

            public const string DryAlarm1AlternativeBooleanCondition = "Dry Alarm 1 Alternative Boolean Condition";
            public const string DryAlarm2AlternativeBooleanCondition = "Dry Alarm 2 Alternative Boolean Condition";
            public const string DryAlarm3AlternativeBooleanCondition = "Dry Alarm 3 Alternative Boolean Condition";
            public const string DryAlarm4AlternativeBooleanCondition = "Dry Alarm 4 Alternative Boolean Condition";
            public const string DryAlarm1BooleanCondition = "Dry Alarm 1 Boolean Condition";
            public const string DryAlarm2BooleanCondition = "Dry Alarm 2 Boolean Condition";
            public const string DryAlarm3BooleanCondition = "Dry Alarm 3 Boolean Condition";
            public const string DryAlarm4BooleanCondition = "Dry Alarm 4 Boolean Condition";
            public const string LvdPldDriverOffBooleanCondition = "LVD_PLD Driver Off Boolean Condition";
            public const string DCBusFloatVoltageat25DegC = "DC Bus Float Voltage at 25 degC";
            public const string DCBusVoltageExtraLow = "DC Bus Voltage Extra Low";
            public const string DCBusVoltageExtraLowHysteresis = "DC Bus Voltage Extra Low Hysteresis";
            public const string DCBusVoltageLow = "DC Bus Voltage Low";
            public const string DCBusVoltageLowHysteresis = "DC Bus Voltage Low Hysteresis";
            public const string DCBusVoltageHigh = "DC Bus Voltage High";
            public const string DCBusVoltageHighHysteresis = "DC Bus Voltage High Hysteresis";
            public const string DCBusVoltageExtraHigh = "DC Bus Voltage Extra High";
            public const string DCBusVoltageExtraHighHysteresis = "DC Bus Voltage Extra High Hysteresis";
            public const string LVDDisconnectVoltage = "LVD Disconnect Voltage";
            public const string LVDDisconnectDelay = "LVD Disconnect Delay";
            public const string TemperatureCompensation = "Temperature Compensation";
            public const string TemperatureCompensationSlope = "Temperature Compensation Slope";
            public const string MaximumPositiveTemperatureCompensation = "Maximum Positive Temperature Compensation";
            public const string MaximumNegativeTemperatureCompensation = "Maximum Negative Temperature Compensation";
            public const string MinimalNumberOfPresentConverters = "Minimal Number Of Present Converters";
            public const string ForcedRemoteOffRectifers = "Forced Remote Off Rectifers";
            public const string BatteryChargeCurrentLimit = "Battery Charge Current Limit";
            public const string Battery2ChargeCurrentLimit = "Battery 2 Charge Current Limit";
            public const string Battery3ChargeCurrentLimit = "Battery 3 Charge Current Limit";
            public const string BatteryStringCapacity = "Battery String Capacity";
            public const string Battery2StringCapacity = "Battery 2 String Capacity";
            public const string Battery3StringCapacity = "Battery 3 String Capacity";
            public const string BatteryTemperatureLow = "Battery Temperature Low";
            public const string BatteryTemperatureHigh = "Battery Temperature High";
            public const string BatteryTemperatureHysteresis = "Battery Temperature Hysteresis";
            public const string MinimalCurrentForDischargingAlarm = "Minimal Current For Discharging Alarm";
            public const string CurrentHysteresisForDischargingAlarm = "Current Hysteresis For Discharging Alarm";
            public const string PeukertNumber = "Peukert Number";
            public const string ShuntRatingAt60mV = "Shunt Rating At 60mV";
            public const string Shunt1RatingAt60mV = "Shunt 1 Rating At 60mV";
            public const string Shunt2RatingAt60mV = "Shunt 2 Rating At 60mV";
            public const string Shunt3RatingAt60mV = "Shunt 3 Rating At 60mV";

            public const string Boost = "Boost";
            public const string BoostAutomatic = "Boost Automatic";
            public const string BoostActivationLowVoltage = "Boost Activation Low Voltage";
            public const string BoostTerminationVoltage = "Boost Termination Voltage";
            public const string BoostTerminationCurrent = "Boost Termination Current";
            public const string BoostTerminationTime = "Boost Termination Time";

            public const string Equalize = "Equalize";
            public const string EqualizeAutomatic = "Equalize Automatic";
            public const string EqualizeActivationLowVoltage = "Equalize Activation Low Voltage";
            public const string EqualizeTerminationVoltage = "Equalize Termination Voltage";
            public const string EqualizeTerminationCurrent = "Equalize Termination Current";
            public const string EqualizeTerminationTime = "Equalize Termination Time";

            public const string BatteryTest = "Battery Test";
            public const string BatteryTestEndVoltage = "Battery Test End Voltage";
            public const string BatteryTestDischargeRatio = "Battery Test Discharge Ratio";
            public const string BatteryTestInterval = "Battery Test Interval";
            public const string BatteryTestDischargeCurrent = "Battery Test Discharge Current";
            public const string BatteryTestMinimalDischargeCurrent = "Battery Test Minimal Discharge Current";
            public const string BatteryTestTimeOut = "Battery Test Time Out";
            public const string BatteryTestRequestedMinutesWithoutMainsFailure = "Battery Test Requested Minutes Without Mains Failure";

            public const string SmartEnergyBooleanCondition = "Smart Energy Boolean Condition";
            public const string SmartEnergy = "Smart Energy";
            public const string PowerSave = "Power Save";
            public const string DryAlarms = "Dry Alarms";
            public const string DigitalInputs = "Digital Inputs";

            public const string DigitalInput1Name = "Digital Input 1 Name";
            public const string DigitalInput1NormallyClosed = "Digital Input 1 Normally Closed";

            public const string DigitalInput2Name = "Digital Input 2 Name";
            public const string DigitalInput2NormallyClosed = "Digital Input 2 Normally Closed";

            public const string DigitalInput3Name = "Digital Input 3 Name";
            public const string DigitalInput3NormallyClosed = "Digital Input 3 Normally Closed";

            public const string DigitalInput4Name = "Digital Input 4 Name";
            public const string DigitalInput4NormallyClosed = "Digital Input 4 Normally Closed";

            public const string DigitalInput5Name = "Digital Input 5 Name";
            public const string DigitalInput5NormallyClosed = "Digital Input 5 Normally Closed";

            public const string DigitalInput6Name = "Digital Input 6 Name";
            public const string DigitalInput6NormallyClosed = "Digital Input 6 Normally Closed";

            public const string DigitalInput7Name = "Digital Input 7 Name";
            public const string DigitalInput7NormallyClosed = "Digital Input 7 Normally Closed";

            public const string DigitalInput8Name = "Digital Input 8 Name";
            public const string DigitalInput8NormallyClosed = "Digital Input 8 Normally Closed";

            public const string DigitalInput9Name = "Digital Input 9 Name";
            public const string DigitalInput9NormallyClosed = "Digital Input 9 Normally Closed";

            public const string DigitalInput10Name = "Digital Input 10 Name";
            public const string DigitalInput10NormallyClosed = "Digital Input 10 Normally Closed";

            public const string DigitalInput11Name = "Digital Input 11 Name";
            public const string DigitalInput11NormallyClosed = "Digital Input 11 Normally Closed";

            public const string DigitalInput12Name = "Digital Input 12 Name";
            public const string DigitalInput12NormallyClosed = "Digital Input 12 Normally Closed";

            public const string AmbientTemperatureLow = "Ambient Temperature Low";
            public const string AmbientTemperatureHigh = "Ambient Temperature High";
            public const string AmbientTemperatureHysteresis = "Ambient Temperature Hysteresis";
            public const string ACVoltageHigh = "AC Voltage High";
            public const string ACVoltageLow = "AC Voltage Low";
            public const string ACVoltageHysteris = "AC Voltage Hysteresis";

            public const string BackToFloat = "Back To Float";
            public const string StartBatteryTest = "Start Battery Test";
            public const string ForceBatteryTest = "Force Battery Test";
            public const string StartBoostMode = "Start Boost Mode";
            public const string StartEqualizeMode = "Start Equalize Mode";
            public const string OpenTheLVD = "Open The LVD";
            public const string CloseTheLVD = "Close The LVD";
            public const string CorrectBatteryCurrentOffset = "Correct Battery Current Offset";
            public const string ResetBatteryCurrentIntegration = "Reset Battery Current Integration";
            public const string ResetLastBatteryTestState = "Reset Last Battery Test State";
            public const string SaveConfigurationInMCU = "Save Configuration In MCU";
            public const string LVD = "LVD";
            public const string EfficiencyOptimizedNumberOfConverter = "Efficiency Optimized Number Of Converter";

            public const string AssetData = "Asset Data";

            public const string ListoftheAvailableRecordedBatteryTest = "List of the Available Recorded Battery Test";
            public const string BatteryRecordInfo = "Battery Record Info";
            public const string Download = "Download";
        }
        #endregion

        #region "String definition" Event
        /// <summary>
        /// Event
        /// </summary>
        public class Event
        {
            public const string CompasMonitoringStarted = "Comp@s Monitoring Started";
            public const string CompasIsRebooting = "Comp@s is rebooting";
            public const string CANBusNodeDetected = "CAN Bus Node Detected";
            public const string CANBusNodeRemoved = "CAN Bus Node Removed";
            public const string BadgeReaderErrorCode = "Badge Reader Error Code";
            public const string ElectronicLock1Disabled = "Electronic Lock 1 Disabled";
            public const string ElectronicLock2Disabled = "Electronic Lock 2 Disabled";
            public const string ElectronicLock1Enabled = "Electronic Lock 1 Enabled";
            public const string ElectronicLock2Enabled = "Electronic Lock 2 Enabled";
            public const string AccessRequestBadgeReader1 = "Access Request Badge Reader 1";
            public const string DCSystemDying = "DC System Dying";
            public const string DCSystemStarted = "DC System Started";
            public const string DCModeChanged = "DC Mode Changed";
            public const string ConfigurationSaved = "Configuration Saved";
            public const string ErrorWhileSavingConfiguration = "Error While Saving Configuration";
            public const string ErrorWhileSavingRecords = "Error While Saving Records";
            public const string EventsSaved = "Events Saved";
            public const string RecordsSaved = "Records Saved";
            public const string RecordsArchived = "Records Archived";
            public const string ErrorWhileSavingEvents = "Error While Saving Events";
        }
        #endregion

        #region "String definition" _enum
        /// <summary>
        /// _enum
        /// </summary>
        public class _enum
        {
            public const string Float = "Float";
            public const string Boost = "Boost";
            public const string Equalize = "Equalize";
            public const string BatteryTest = "Battery Test";
            public const string MainsFailure = "Mains Failure";
            public const string Slave = "Slave";
            public const string Safe = "Safe";
            public const string NeverTested = "Never Tested";
            public const string Success = "Success";
            public const string OnGoing = "On Going";
            public const string FailedTimeout = "Failed : Timeout";
            public const string FailedVbusTooLow = "Failed : Bus Voltage Too Low";
            public const string FailedLoadTooLow = "Failed : Load Too Low";
            public const string FailedACFailure = "Failed : Mains Failure";
            public const string FailedCanceled = "Failed : Canceled";
            public const string FailedLVDOpened = "Failed : LVD Opened";
        }
        #endregion

        #region "String definition" DcSyst
        /// <summary>
        /// DcSyst
        /// </summary>
        public class DcSyst
        {
            public const string DCSystem = "DC System";
            public const string EnergySystem = "Energy System";

            public const string Description = "Description";
            public const string Reference = "Reference";
            public const string ProductInfo = "Product Info";
            public const string Customer = "Customer";
            public const string Monitoring = "Monitoring";
            public const string ProductName = "Product Name";
            public const string HardwareReference = "Hardware Reference";
            public const string HardwareRevision = "Hardware Revision";
            public const string SoftwareReference = "Software Reference";
            public const string SerialNumber = "Serial Number";
            public const string ManufacturingID = "Manufacturing ID";
            public const string ManufacturingDate = "Manufacturing Date";

            public const string Rectifier = "Rectifier";
            public const string Digital = "Digital";
            public const string Voltage = "Voltage";
            public const string Current = "Current";
            public const string Temperature = "Temperature";
            public const string Humidity = "Humidity";
            public const string Miscellaneous = "Miscellaneous";
            public const string Adio = "Adio";
            public const string Custom = "Custom";

            public const string DCBus = "DC Bus";
            public const string DCBusExtraLow = "DC Bus Extra Low";
            public const string DCBusLow = "DC Bus Low";
            public const string DCBusHigh = "DC Bus High";
            public const string DCBusExtraHigh = "DC Bus Extra High";
            public const string DCBusVoltageSenseFailure = "DC Bus Voltage Sense Failure";

            public const string ACBus = "AC Bus";
            public const string MainsFailure = "Mains Failure";
            public const string MainsPartialFailure = "Mains Partial Failure";
            public const string MainsLow = "Mains Low";
            public const string MainsHigh = "Mains High";
            public const string OneRectifierFailure = "One Rectifier Failure";
            public const string MoreThanOneRectifierFailure = "More Than One Rectifier Failure";
            public const string MissingRectifiers = "Missing Rectifiers";
            public const string MissingRectifiersCommLost = "Missing Rectifiers - Comm Lost";
            public const string BatteryLastTestFailed = "Battery Last Test Failed";
            public const string BatteryOnDischarge = "Battery On Discharge";
            public const string BatteryLvdRelayOpen = "Battery LVD Relay Open";
            public const string BatteryTemperatureTooHigh = "Battery Temperature Too High";
            public const string BatteryTemperatureTooLow = "Battery Temperature Too Low";
            public const string BatteryTemperatureSensorFail = "Battery Temperature Sensor Fail";
            public const string AmbientTemperatureTooHigh = "Ambient Temperature Too High";
            public const string AmbientTemperatureTooLow = "Ambient Temperature Too Low";
            public const string AmbientTemperatureSensorFail = "Ambient Temperature Sensor Fail";
            public const string HumidityOutOfRange = "Humidity Out Of Range";
            public const string DistributionBreakerOpen = "Distribution Breaker Open";
            public const string BatteryBreakerOpen = "Battery Breaker Open";
            public const string DigitalInput1 = "Digital Input 1";
            public const string DigitalInput2 = "Digital Input 2";
            public const string DigitalInput3 = "Digital Input 3";
            public const string DigitalInput4 = "Digital Input 4";
            public const string DigitalInput5 = "Digital Input 5";
            public const string DigitalInput6 = "Digital Input 6";
            public const string DigitalInput7 = "Digital Input 7";
            public const string DigitalInput8 = "Digital Input 8";
            public const string DigitalInput9 = "Digital Input 9";
            public const string DigitalInput10 = "Digital Input 10";
            public const string DigitalInput11 = "Digital Input 11";
            public const string DigitalInput12 = "Digital Input 12";



            public const string General = "General";
            public const string DCMode = "DC Mode";
            public const string PreviousDCMode = "Previous DC Mode";
            public const string BusVoltage = "Bus Voltage";
            public const string RatioDeliveredOnAvailablePower = "Ratio Delivered On Available Power";
            public const string MinutesSinceLastACFailureBegin = "Minutes Since Last AC Failure Begin";
            public const string MinutesSinceLastACFailureEnd = "Minutes Since Last AC Failure End";

            public const string Mains = "Mains";

            public const string Rectifiers = "Rectifiers";
            public const string RectifiersOutputPower = "Rectifiers Output Power";
            public const string RectifiersOutputCurrent = "Rectifiers Output Current";
            public const string RectifierOutput = "Rectifier Output";
            public const string AverageOutputVoltage = "Average Output Voltage";
            public const string AverageOutputVoltageHelp = "The average output voltage of all communicating and non-failed rectifiers.";
            public const string AverageInputVoltage = "Average AC Mains Input Voltage";
            public const string AverageInputVoltageHelp = "The average AC mains input voltage of all communicating and non-failed rectifiers.";
            public const string RectifiersOutputPowerMax = "Rectifiers Output Power Max";
            public const string RectifiersOutputCurrentMax = "Rectifiers Output Current Max";
            public const string RectifiersOutputPowerMaxLive = "Rectifiers Output Power Max Live";
            public const string RectifiersOutputCurrentMaxLive = "Rectifiers Output Current Max Live";
            public const string RectifiersOutputPowerMaxNominal = "Rectifiers Output Power Max Nominal";
            public const string RectifiersOutputCurrentMaxNominal = "Rectifiers Output Current Max Nominal";
            public const string NumberOfRectifierMax = "Number Of Rectifier Max";
            public const string NumberOfPresentRectifier = "Number Of Present Rectifier";
            public const string NumberOfAbsentRectifier = "Number Of Absent Rectifier";
            public const string NumberOfActiveRectifier = "Number Of Active Rectifier";
            public const string NumberOfACFailRectifier = "Number Of AC-Fail Rectifier";
            public const string NumberOfDCFailRectifier = "Number Of DC-Fail Rectifier";
            public const string NumberOfRemoteOffRectifier = "Number Of Remote Off Rectifier";
            public const string NumberOfOverTemperatureRectifier = "Number Of Over Temperature Rectifier";
            public const string NumberOfCommFailRectifier = "Number Of Comm Fail Rectifier";
            public const string NumberOfCommFailRectifierHelp = "The actual number of rectifier with communication failure.";
            public const string NumberOfMinorAlarmRectifier = "Number Of Minor Alarm Rectifier";
            public const string NumberOfMinorAlarmRectifierHelp = "Number Of rectifiers with one or more active minor alarms";
            public const string NumberOfFanFailRectifier = "Number Of Fan Fail Rectifier";
            public const string NumberOfFanFailRectifierHelp = "Number Of rectifiers with one or more failed fans";
            public const string MainsPhase1Voltage = "Mains Phase 1 Voltage";
            public const string MainsPhase2Voltage = "Mains Phase 2 Voltage";
            public const string MainsPhase3Voltage = "Mains Phase 3 Voltage";

            public const string Load = "Load";
            public const string LoadPower = "Load Power";
            public const string LoadCurrent = "Load Current";

            public const string Battery = "Battery";
            public const string BatteryInputCurrent = "Battery Input Current";
            public const string BatteryString1InputCurrent = "Battery String 1 Input Current";
            public const string BatteryString2InputCurrent = "Battery String 2 Input Current";
            public const string BatteryString3InputCurrent = "Battery String 3 Input Current";
            public const string BatteryInputPower = "Battery Input Power";
            public const string BatteryTemperature = "Battery Temperature";
            public const string BatteryTestState = "Battery Test State";
            public const string BatteryTestDischargedCapacityRatio = "Battery Test Discharged Capacity Ratio";
            public const string BatteryTestDischargedCapacity = "Battery Test Discharged Capacity";
            public const string BatteryTestFinalVoltage = "Battery Test Final Voltage";
            public const string PreviousBatteryTestState = "Previous Battery Test State";
            public const string MinutesSinceLastTestBattery = "Minutes Since Last Test Battery";
            public const string DaysSinceLastTestBattery = "Days Since Last Test Battery";
            public const string BatteryChargeCapacity = "Battery Charge Capacity";
            public const string CalculatedAutonomy = "Calculated Autonomy";
            public const string BatteryCurrentIntegration = "Battery Current Integration";

            public const string AmbientTemperature = "Ambient Temperature";

            public const string Sensors = "Sensors";
            public const string VoltageSense = "Voltage Sense";
            public const string VoltageSense1 = "Voltage Sense 1";
            public const string VoltageSense2 = "Voltage Sense 2";
            public const string VoltageSense3 = "Voltage Sense 3";
            public const string DigitalInput4Counter = "Digital Input 4 Counter";
            public const string Temperature1 = "Temperature 1";
            public const string Temperature2 = "Temperature 2";
            public const string ShuntVoltage = "Shunt Voltage";

            public const string DryAlarm1AlternativeBooleanCondition = "Dry Alarm 1 Alternative Boolean Condition";
            public const string DryAlarm2AlternativeBooleanCondition = "Dry Alarm 2 Alternative Boolean Condition";
            public const string DryAlarm3AlternativeBooleanCondition = "Dry Alarm 3 Alternative Boolean Condition";
            public const string DryAlarm4AlternativeBooleanCondition = "Dry Alarm 4 Alternative Boolean Condition";
            public const string DryAlarm1BooleanCondition = "Dry Alarm 1 Boolean Condition";
            public const string DryAlarm2BooleanCondition = "Dry Alarm 2 Boolean Condition";
            public const string DryAlarm3BooleanCondition = "Dry Alarm 3 Boolean Condition";
            public const string DryAlarm4BooleanCondition = "Dry Alarm 4 Boolean Condition";
            public const string LvdPldDriverOffBooleanCondition = "LVD_PLD Driver Off Boolean Condition";
            public const string DCBusFloatVoltageat25DegC = "DC Bus Float Voltage at 25 degC";
            public const string DCBusVoltageExtraLow = "DC Bus Voltage Extra Low";
            public const string DCBusVoltageExtraLowHysteresis = "DC Bus Voltage Extra Low Hysteresis";
            public const string DCBusVoltageLow = "DC Bus Voltage Low";
            public const string DCBusVoltageLowHysteresis = "DC Bus Voltage Low Hysteresis";
            public const string DCBusVoltageHigh = "DC Bus Voltage High";
            public const string DCBusVoltageHighHysteresis = "DC Bus Voltage High Hysteresis";
            public const string DCBusVoltageExtraHigh = "DC Bus Voltage Extra High";
            public const string DCBusVoltageExtraHighHysteresis = "DC Bus Voltage Extra High Hysteresis";
            public const string LVDDisconnectVoltage = "LVD Disconnect Voltage";
            public const string LVDDisconnectDelay = "LVD Disconnect Delay";
            public const string TemperatureCompensation = "Temperature Compensation";
            public const string TemperatureCompensationSlope = "Temperature Compensation Slope";
            public const string MaximumPositiveTemperatureCompensation = "Maximum Positive Temperature Compensation";
            public const string MaximumNegativeTemperatureCompensation = "Maximum Negative Temperature Compensation";
            public const string EnableTemperatureCompensationInFloatMode = "Enable Temperature Compensation In Float Mode";
            public const string EnableTemperatureCompensationInEqualizeMode = "Enable Temperature Compensation In Equalize Mode";
            public const string MinimalNumberOfPresentRectifiers = "Minimal Number Of Present Rectifiers";
            public const string ForcedRemoteOffRectifers = "Forced Remote Off Rectifers";
            public const string BatteryChargeCurrentLimit = "Battery Charge Current Limit";
            public const string Battery2ChargeCurrentLimit = "Battery 2 Charge Current Limit";
            public const string Battery3ChargeCurrentLimit = "Battery 3 Charge Current Limit";
            public const string BatteryStringCapacity = "Battery String Capacity";
            public const string Battery2StringCapacity = "Battery 2 String Capacity";
            public const string Battery3StringCapacity = "Battery 3 String Capacity";
            public const string BatteryTemperatureLow = "Battery Temperature Low";
            public const string BatteryTemperatureHigh = "Battery Temperature High";
            public const string BatteryTemperatureHysteresis = "Battery Temperature Hysteresis";
            public const string MinimalCurrentForDischargingAlarm = "Minimal Current For Discharging Alarm";
            public const string CurrentHysteresisForDischargingAlarm = "Current Hysteresis For Discharging Alarm";
            public const string PeukertNumber = "Peukert Number";
            public const string ShuntRatingAt60mV = "Shunt Rating At 60mV";
            public const string Shunt1RatingAt60mV = "Shunt 1 Rating At 60mV";
            public const string Shunt2RatingAt60mV = "Shunt 2 Rating At 60mV";
            public const string Shunt3RatingAt60mV = "Shunt 3 Rating At 60mV";

            public const string Boost = "Boost";
            public const string BoostAutomatic = "Boost Automatic";
            public const string BoostActivationLowVoltage = "Boost Activation Low Voltage";
            public const string BoostTerminationVoltage = "Boost Termination Voltage";
            public const string BoostTerminationCurrent = "Boost Termination Current";
            public const string BoostTerminationTime = "Boost Termination Time";

            public const string Equalize = "Equalize";
            public const string EqualizeVoltage = "Equalize Voltage";
            public const string EqualizeDuration = "Equalize Duration";

            //Checkbox
            public const string EnablePeriodicEqualize = "Enable Periodic Equalize";
            public const string PeriodicEqualizeInterval = "Periodic Equalize Interval";

            //Checkbox
            public const string EnableAutoEqualize = "Enable Auto Equalize";
            public const string EqualizeArmingVoltageThreshold = "Equalize Arming Voltage Threshold";
            public const string EqualizeActivationThreshold = "Equalize Activation Voltage Threshold";

            //Checkbox
            public const string EnableEqualizeBatteryCurrentTerminated = "Enable Equalize Battery Current Terminated";
            public const string EqualizeTerminationCurrentThreshold = "Equalize Battery Current Terminated Threshold";
            public const string EqualizeTerminationCurrentDuration = "Equalize Battery Current Terminated Duration";
            public const string EqualizeLiveStatus = "Equalize Live Status";
            public const string EqualizeRemainingTime = "Equalize Remaining Time";

            /// <summary>
            /// This value is the same text as EqualizeTerminationCurrentDuration, so the two names
            /// share one key and one translation.
            /// </summary>
            public const string EqualizeTerminationTime = "Equalize Battery Current Terminated Duration";  //récupéré plus haut

            public const string BatteryTest = "Battery Test";
            public const string BatteryTestEndVoltage = "Battery Test End Voltage";
            public const string BatteryTestDischargeRatio = "Battery Test Discharge Ratio";
            public const string BatteryTestInterval = "Battery Test Interval";
            public const string BatteryTestDischargeCurrent = "Battery Test Discharge Current";
            public const string BatteryTestMinimalDischargeCurrent = "Battery Test Minimal Discharge Current";
            public const string BatteryTestTimeOut = "Battery Test Time Out";
            public const string BatteryTestRequestedMinutesWithoutMainsFailure = "Battery Test Requested Minutes Without Mains Failure";

            public const string SmartEnergyBooleanCondition = "Smart Energy Boolean Condition";
            public const string SmartEnergy = "Smart Energy";
            public const string PowerSave = "Power Save";
            public const string DryAlarms = "Dry Alarms";
            public const string DigitalInputs = "Digital Inputs";

            public const string DigitalInput1Name = "Digital Input 1 Name";
            public const string DigitalInput1NormallyClosed = "Digital Input 1 Normally Closed";

            public const string DigitalInput2Name = "Digital Input 2 Name";
            public const string DigitalInput2NormallyClosed = "Digital Input 2 Normally Closed";

            public const string DigitalInput3Name = "Digital Input 3 Name";
            public const string DigitalInput3NormallyClosed = "Digital Input 3 Normally Closed";

            public const string DigitalInput4Name = "Digital Input 4 Name";
            public const string DigitalInput4NormallyClosed = "Digital Input 4 Normally Closed";


            public const string DigitalInput5Name = "Digital Input 5 Name";
            public const string DigitalInput5NormallyClosed = "Digital Input 5 Normally Closed";

            public const string DigitalInput6Name = "Digital Input 6 Name";
            public const string DigitalInput6NormallyClosed = "Digital Input 6 Normally Closed";

            public const string DigitalInput7Name = "Digital Input 7 Name";
            public const string DigitalInput7NormallyClosed = "Digital Input 7 Normally Closed";

            public const string DigitalInput8Name = "Digital Input 8 Name";
            public const string DigitalInput8NormallyClosed = "Digital Input 8 Normally Closed";

            public const string DigitalInput9Name = "Digital Input 9 Name";
            public const string DigitalInput9NormallyClosed = "Digital Input 9 Normally Closed";

            public const string DigitalInput10Name = "Digital Input 10 Name";
            public const string DigitalInput10NormallyClosed = "Digital Input 10 Normally Closed";

            public const string DigitalInput11Name = "Digital Input 11 Name";
            public const string DigitalInput11NormallyClosed = "Digital Input 11 Normally Closed";

            public const string DigitalInput12Name = "Digital Input 12 Name";
            public const string DigitalInput12NormallyClosed = "Digital Input 12 Normally Closed";

            //genereal configuration
            public const string AmbientTemperatureLow = "Ambient Temperature Low";
            public const string AmbientTemperatureHigh = "Ambient Temperature High";
            public const string AmbientTemperatureHysteresis = "Ambient Temperature Hysteresis";
            public const string ACVoltageHigh = "AC Voltage High";
            public const string ACVoltageLow = "AC Voltage Low";
            public const string ACVoltageHysteris = "AC Voltage Hysteresis";

            public const string BackToFloat = "Back To Float";
            public const string StartBatteryTest = "Start Battery Test";
            public const string ForceBatteryTest = "Force Battery Test";
            public const string StartBoostMode = "Start Boost Mode";
            public const string StartEqualizeMode = "Start Equalize Mode";
            public const string OpenTheLVD = "Open The LVD";
            public const string CloseTheLVD = "Close The LVD";
            public const string CorrectBatteryCurrentOffset = "Correct Battery Current Offset";
            public const string ResetBatteryCurrentIntegration = "Reset Battery Current Integration";
            public const string ResetLastBatteryTestState = "Reset Last Battery Test State";
            public const string SaveConfigurationInMCU = "Save Configuration In MCU";
            public const string LVD = "LVD";
            public const string EfficiencyOptimizedNumberOfRectifier = "Efficiency Optimized Number Of Rectifier";

            public const string AssetData = "Asset Data";

            public const string ListoftheAvailableRecordedBatteryTest = "List of the Available Recorded Battery Test";
            public const string BatteryRecordInfo = "Battery Record Info";
            public const string Download = "Download";
        }
        #endregion

        #region "String definition" Emulate
        /// <summary>
        /// Emulator
        /// </summary>
        public class Emulate
        {
            public const string Emulator = "Emulator";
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

            public const string Converter = "Converter";
            public const string ConverterGroup = "Converter Group";
            public const string IntakeTemperature = "Intake Temperature";
            public const string CapturedOutputCurrent = "Captured Output Current";
            public const string OverTemperatureFoldback = "Over Temperature Foldback";
            public const string ProductInfo = "Product Info";
            public const string ProductName = "Product Name";
            public const string ProductNameHelp = "The product name of the converter.";
            /// <summary>
            /// The name differs from the text. The key is "Firmware Version", which it shares with
            /// Gen.FirmwareVersion.
            /// </summary>
            public const string SoftwareVersion = "Firmware Version";
            public const string SoftwareVersionHelp = "The version of the firmware running on the converter.";
            public const string SoftwareRevision = "Software Revision";
            public const string SerialNumber = "Serial Number";
            public const string OutputCurrent = "Output Current";
            public const string OutputPower = "Output Power";
            public const string OutputVoltage = "Output Voltage";
            public const string OutputCurrentMax = "Output Current Max";
            public const string OutputPowerMax = "Output Power Max";
            public const string Output = "Output";
            public const string Input = "Input";
            public const string InputVoltage = "Input Voltage";
            public const string Temperature = "Temperature";
            #endregion

            #region Cphy: system information
            /// <summary>
            /// System information (data) - this data may come from CAN messages or from analog sensor values
            /// </summary>
            public const string SystemData = "System Data";
            public const string ConverterGroupData = "Converter Group Data";

            public const string LoadVoltage = "Load Voltage";
            public const string LoadVoltageHelp = "The system load voltage in volts.";
            public const string LoadCurrent = "Load Current";
            public const string LoadCurrentHelp = "The system load current in amps.";
            #endregion

            #region Chib: converter group stats
            /// <summary>
            /// Converter statistics data
            /// </summary>
            public const string ConverterStatsData = "Converter Statistics Data";

            public const string TotalConvertersAcquired = "Total Converters Acquired";
            public const string TotalConvertersAcquiredHelp = "The number of converters acquired on the CAN bus.";
            public const string TotalSourcingConverters = "Total Sourcing Converters";
            public const string TotalSourcingConvertersHelp = "The number of converters sourcing current.";
            /// <summary>
            /// The trailing space is part of the key.
            /// </summary>
            public const string TotalFailedConverters = "Total Failed Converters ";
            public const string TotalFailedConvertersHelp = "The number of failed converters.";
            public const string TotalMinorAlarmConverters = "Total Minor Alarm Converters ";
            public const string TotalMinorAlarmConvertersHelp = "The number of converters with a minor alarm but no fail alarm.";
            public const string TotalCommsLostConverters = "Total Communication Lost Converters ";
            public const string TotalCommsLostConvertersHelp = "The number of converters that have lost CAN communication.";
            public const string TotalFoldbackConverters = "Total Converters with Reduced Output";
            public const string TotalFoldbackConvertersHelp = "The number of converters that have reduced output power capability.";
            public const string TotalFanFailConverters = "Total Fan Failed Converters";
            public const string TotalFanFailConvertersHelp = "The number of converters that have a failed fan.";
            public const string TotalCurrentLimitConverters = "Total Converters in Current Limit";
            public const string TotalCurrentLimitConvertersHelp = "The number of converters that are in current limit.";
            public const string TotalInputVoltageFailConverters = "Total Converters in Input Voltage Fail";
            public const string TotalInputVoltageFailConvertersHelp = "The number of converters that have lost input voltage.";
            public const string AverageConverterOutputVoltage = "Average Converter Output Voltage";
            public const string AverageConverterOutputVoltageHelp = "The average output voltage of all communicating, non-failed converters.";

            //The output voltage used just the single element here, not including live and Nominal levels
            public const string TotalConverterOuputCurrent = "Total Converter Output Current";
            public const string TotalConverterOuputCurrentHelp = "The output current sum of all communicating, non-failed converters.";
            public const string TotalConverterOuputPower = "Total Converter Output Power";
            public const string TotalConverterOuputPowerHelp = "The output power sum of all communicating, non-failed converters.";

            // new system data sources
            public const string LoadVoltageSource = "Load Voltage Source";
            public const string LoadVoltageSourceHelp = "The live-data source of the Load Voltage data element.";
            public const string LoadCurrentSource = "Load Current Source";
            public const string LoadCurrentSourceHelp = "The live-data source of the Load Current data element.";
            public const string SystemDataSources = "System Data Sources";
            #endregion

            #region Cphc system settings
            #region configuration: System Settings
            /// <summary>
            /// system configuration data settings
            /// </summary>
            public const string SystemSettings = "System";

            public const string OutputVoltageSetpoint = "Output Voltage Setpoint";
            public const string OutputVoltageSetpointHelp = "The desired output voltage setpoint for the converter system.";
            #endregion

            #region Cphd Converter settings
            /// <summary>
            /// converter configuration data settings
            /// </summary>
            public const string ConverterSettings = "Converter";

            public const string ConverterOVP = "Overvoltage Protection";
            public const string ConverterOVPHelp = "If the output voltage bus exceeds this threshold the converter will shutdown.";
            public const string ConverterInputVoltageShutdown = "Input Voltage Shutdown";
            public const string ConverterInputVoltageShutdownHelp = "If the input voltage falls below this threshold the converter will shutdown.";
            public const string ConverterInputVoltageRestart = "Input Voltage Restart";
            public const string ConverterInputVoltageRestartHelp = "If the input voltage rises above this threshold the converter will turn on.";
            public const string ConverterStartDelay = "Start Delay";
            public const string ConverterStartDelayHelp = "When input voltage is first applied, the converter will delay it's start up.";
            public const string ConverterCurrentLimitEnable = "Current Limit Enable";
            public const string ConverterCurrentLimitEnableHelp = "This will enable/disable the current limit alarm.";
            #endregion

            #region Cphe alarm configuration
            /// <summary>
            /// System alarm configuration - ACCEPT ALARM = TRUE/FALSE
            /// </summary>
            public const string OutputVoltageHigh = "Output Voltage High";
            public const string OutputVoltageHighHelp = "The output voltage has exceeded the threshold.";
            public const string OutputVoltageLow = "Output Voltage Low";
            public const string OutputVoltageLowHelp = "The output voltage has fallen below the threshold.";
            public const string LoadCurrentHigh = "Load Current High";
            public const string LoadCurrentHighHelp = "The current to the load has exceeded the threshold.";
            public const string MajorFailCount = "Major Fail Count";
            public const string FailCountHelp = "The number of failed converters exceeds the threshold.";
            public const string MinorFailCount = "Minor Fail Count";
            public const string ConverterFail = "Converter Fail";
            public const string ConverterFailHelp = "At least one converter has failed";
            public const string ConverterMinor = "Converter Minor";
            public const string ConverterMinorHelp = "At least one converter has a minor alarm";
            public const string ConverterCommsLost = "Converter Comms Lost";
            public const string ConverterCommsLostHelp = "At least one converter has lost communication with the controller.";
            public const string ConverterFanFail = "Converter Fan Fail";
            public const string ConverterFanFailHelp = "At least one converter has a fan fail alarm";
            public const string ConverterInputVoltageFail = "Converter Input Voltage Fail";
            public const string ConverterInputVoltageFailHelp = "At least one converter has an input voltage fail alarm.";
            #endregion

            #region Chid alarm thresholds
            /// <summary>
            /// Alarm thresholds
            /// </summary>
            public const string OutputVoltageHighThreshold = "Output Voltage High Threshold";
            public const string OutputVoltageHighThresholdHelp = "The output voltage must be greater than this value to trigger the output voltage high alarm.";
            public const string OutputVoltageHighHysteresis = "Output Voltage High Hysteresis";
            public const string OutputVoltageHighHysteresisHelp = "The hysteresis to be applied to the output voltage high alarm.";
            public const string OutputVoltageLowThreshold = "Output Voltage Low Threshold";
            public const string OutputVoltageLowThresholdHelp = "The output voltage must be less than this value to trigger the output voltage low alarm.";
            public const string OutputVoltageLowHysteresis = "Output Voltage Low Hysteresis";
            public const string OutputVoltageLowHysteresisHelp = "The hysteresis to be applied to the output voltage low alarm.";
            public const string LoadCurrentHighThreshold = "Load Current High Threshold";
            public const string LoadCurrentHighThresholdHelp = "The load current must be greater than this value to trigger the load current high alarm.";
            public const string LoadCurrentHighHysteresis = "Load Current High Hysteresis";
            public const string LoadCurrentHighHysteresisHelp = "The hysteresis to be applied to the load current high alarm.";
            public const string MajorFailCountThreshold = "Major Fail Count Threshold";
            public const string MajorFailCountThresholdHelp = "The number of failed converters must be equal to or greater than that this value to trigger the major fail count alarm.";
            public const string MinorFailCountThreshold = "Minor Fail Count Threshold";
            public const string MinorFailCountThresholdHelp = "The number of failed converters must be equal to or greater than that this value to trigger the minor fail count alarm.";
            #endregion
            #endregion

            /// <summary>
            /// Converter commands
            /// </summary>
            public const string LocateConverter = "Locate Converter";

        }
        #endregion
        #region "String definition" _site
        /// <summary>
        /// Site, network, security and maintenance labels. Each value is an exact translation key.
        /// </summary>
        public class _site
        {
            public const string SiteNumber = "Site Number";
            public const string SiteName = "Site Name";
            public const string ShortDescription = "Short Description";
            public const string Info = "Info";
            public const string ContactName = "Contact Name";
            public const string PhoneNumber = "Phone Number";
            public const string Site = "Site";
            public const string Contact = "Contact";
            public const string Street = "Street";
            public const string City = "City";
            public const string Province = "Province";
            public const string PostalCode = "Postal Code";
            public const string Region = "Region";
            public const string Country = "Country";
            public const string Address = "Address";
            public const string GPSPosition = "GPS Position";
            public const string Latitude = "Latitude";
            public const string Longitude = "Longitude";
            public const string Altitude = "Altitude";


            public const string SoftwareRevision = "Software Revision";
            public const string OsRevision = "Operating System Revision";
            public const string _Compas = "Comp@s";
            public const string CANBusFailure = "CAN Bus Failure";
            public const string CANBusAddressingError = "CAN Bus Addressing Error";
            public const string MissingCANBusNodeIDs = "Missing CAN Bus Node IDs";
            public const string RS485BusFailure = "RS 485 Bus Failure";
            public const string MonitoringRebootRequired = "Monitoring Reboot Required";
            public const string XMLHearbeatPostFailure = "XML Hearbeat Post Failure";
            public const string XMLHeartbeatTime = "XML Heartbeat Time";
            public const string Heartbeat = "Heartbeat";
            public const string CurrentIPAddress = "Current IP Address";
            public const string CurrentIPMask = "Current IP Mask";
            public const string CurrentMACAddress = "Current MAC Address";
            public const string Network = "Network";
            public const string License = "License";
            public const string LicensedOptions = "Licensed Options";
            public const string Time = "Time";
            public const string DateAndTimeLocal = "Date And Time Local";
            public const string DateAndTimeUTC = "Date And Time UTC";
            public const string MonitoringMemoryUsed = "Monitoring Memory Used";
            public const string CpuPercentageUsage = "CPU Percentage Usage";
            public const string FreeFlashMemorySpace = "Free Flash Memory Space";
            public const string OperatingSystemInfo = "Operating System Info";
            public const string CANBusNodeIDs = "CAN Bus Node IDs";
            public const string CANBus = "CAN Bus";
            public const string Rs485Bus = "RS485 Bus";
            public const string DhcpEnabled = "DHCP Enabled";
            public const string IPAddressIfStatic = "IP Address If Static";
            public const string SubnetMaskIfStatic = "Subnet Mask If Static";
            public const string DefaultGatewayIfStatic = "Default Gateway If Static";
            public const string DnsIfStatic = "DNS If Static";
            public const string SNTPTimeServer = "SNTP Time Server";
            public const string TimeZoneName = "Time Zone Name";
            public const string WebServerActivated = "Web Server Activated";
            public const string WebServer = "Web Server";
            public const string WebServerSecurityEnabled = "Web Server Security Enabled";
            public const string WebServerPort = "Web Server Port";
            public const string WebAuthenticationMethod = "Web Authentication Method";
            public const string EventPosting = "Event Posting";
            public const string XMLEventPostingActivated = "XML Event Posting Activated";
            public const string XMLEventPostingRefreshTime = "XML Event Posting Refresh Time";
            public const string XMLEventPostingTimeout = "XML Event Posting Timeout";
            public const string XMLEventsSecondaryPostOnlyIfPrimaryFailure = "XML Event Posting To Secondary Only If Primary Failure";
            public const string SNMPActivated = "SNMP Activated";
            public const string SNMPTrapVersion = "SNMP Trap Version";
            public const string SNMPGETMinimumSecurityLevel = "SNMP GET Minimum Security Level";
            public const string SNMPSETMinimumSecurityLevel = "SNMP SET Minimum Security Level";
            public const string SNMPV3AuthAlgorithm = "SNMP V3 Auth Algorithm";
            public const string SNMPV3PrivacyAlgorithm = "SNMP V3 Privacy Algorithm";
            public const string SNMPV3PrivacyPassword = "SNMP V3 Privacy Password";
            public const string SNMPV3EngineID = "SNMP V3 Engine ID";
            public const string SNMPV3TrapAuthAlgorithm = "SNMP V3 Trap Auth Algorithm";
            public const string SNMPV3TrapPrivacyAlgorithm = "SNMP V3 Trap Privacy Algorithm";
            public const string SNMPV3TrapUsername = "SNMP V3 Trap Username";
            public const string SNMPV3TrapAuthPassword = "SNMP V3 Trap Auth Password";
            public const string SNMPV3TrapPrivacyPassword = "SNMP V3 Trap Privacy Password";
            public const string GenerateEventOnConfigurationChanges = "Generate Event On Configuration Changes";
            public const string RequiredCANBusNodeIDs = "Required CAN Bus Node IDs";
            public const string RectifierRangeNodeIDs = "Rectifier Range Node IDs";
            public const string SNMP = "SNMP";
            public const string SNMPSecurityEnabled = "SNMP Security Enabled";
            public const string AdministratorLogPass = "Administrator Login:Password";
            public const string Users = "Users";
            public const string User1LogPass = "User 1 Login:Password";
            public const string User2LogPass = "User 2 Login:Password";
            public const string User3LogPass = "User 3 Login:Password";
            public const string User4LogPass = "User 4 Login:Password";
            public const string User5LogPass = "User 5 Login:Password";
            public const string RebootMonitoring = "Reboot Monitoring";
            public const string SaveConfigurationAndRebootMonitoring = "Save Configuration And Reboot Monitoring";
            public const string RebootMonitoringWithoutSavingRecords = "Reboot Monitoring Without Saving Records";
            public const string ApplyLanConfiguration = "Apply LAN Configuration";
            public const string ForceSNTPTimeRefresh = "Force SNTP Time Refresh";
            public const string SetLocalTime = "Set Local Time";
            public const string SetUTCTime = "Set UTC Time";
            public const string ResetUptime = "Reset Uptime";
            /// <summary>
            /// The label of the command that reloads translations. Reloading runs LoadDico again,
            /// which restarts the columns from the first file.
            /// </summary>
            public const string ReloadTranslations = "Reload Translations";
            public const string Translation = "Translation";
            public const string ReloadLicense = "Reload License";
            public const string Save = "Save";
            public const string SaveXMLUserConfiguration = "Save XML User Configuration";
            public const string SaveEvents = "Save Events";
            public const string ResetCANBusNode = "Reset CAN Bus Node";
            public const string UpgradeNodeFirmware = "Upgrade Node Firmware";
            public const string CanceFirmwareUpgrade = "Cancel Firmware Upgrade";
            public const string SaveDataRecords = "Save Data Records";
            public const string ExportDataRecordsinCSV = "Export Data Records in CSV";
            public const string EmulateRecords = "Emulate Records";
        }
        #endregion

        #region "String definition" ESyst
        /// <summary>
        /// Energy System
        /// </summary>
        public class ESyst
        {
            public const string EnergyMeterPulseCounterPointer = "Energy Meter Pulse Counter Pointer";
            public const string EnergyMeterCounterSetFunctionPointer = "Energy Meter Counter Set Function Pointer";
            public const string EnergyMeter = "Energy Meter";
            public const string EnergyMeterPulsePerkWh = "Energy Meter Pulse Per kWh";
            public const string EnergyMeterCounterValue = "Energy Meter Counter Value";
            public const string SetEnergyMeterCounterValuekWh = "Set Energy Meter Counter Value in kWh";
            public const string CommunicationLost = "Communication Lost";
        }
        #endregion
    }
}
