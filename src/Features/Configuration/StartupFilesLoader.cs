/*
 * Loads the persisted startup files in a fixed order: the site configuration XML, then events,
 * stored states and data records, all feeding ConfigurationMgr.SiteConfig or the stored states.
 * Each loader catches and logs its own exceptions, so a missing or broken file does not stop the
 * loads after it. Events prefer a flat file and fall back to an older format, setting flags on
 * CompasGlobals so the flat file is rebuilt or the old one removed later. The watchdog is reset
 * before the configuration load and again before the records load.
 */
using System;
using System.IO;
using ZalmeMex.Features.Platform;
using ZalmeMex.Equipments;
using ZalmeMex.Features.Xml;
using ZalmeMex.Monitoring;
using ZalmeMex.Optimization;

namespace ZalmeMex.Features.Configuration
{
    internal static class StartupFilesLoader
    {
        #region STARTUP
        public static void LoadAllFilesAtStartup(CompasGlobals compasGlobals)
        {
            compasGlobals.PlatformMgr.ResetWatchdogDuringStartupIfRelevant();
            // Configuration goes first, and the platform hook below is told it was parsed once
            // this call returns, even if loading failed and was only logged.
            LoadConfiguration(compasGlobals);
            try
            {
                // Wrapped separately so a failing platform hook is logged without skipping the
                // diagnostics and the remaining loads.
                PlatformMgr.OsPlatformInterface.EventConfigurationXmlParsed(compasGlobals);
            }
            catch (Exception e)
            {
                compasGlobals.ConfigurationMgr.Logger.Exception(e);
            }

            compasGlobals.ConfigurationMgr.Logger.Notice("TimeZone for conversion if any is: " + TimeZone.CurrentTimeZone.StandardName);
            // Logs the result of converting a fixed local timestamp to UTC in sortable "s" form,
            // so the active time zone's effect can be checked in the log.
            compasGlobals.ConfigurationMgr.Logger.Notice("Test conversion of local 2022-12-20T23:07 -> UTC: " + DateTimeOptimized.ParseDtOptimizedToUtc("2022-12-20T23:07").ToString("s"));

            LoadEvents(compasGlobals);
            LoadStates(compasGlobals);
            compasGlobals.PlatformMgr.ResetWatchdogDuringStartupIfRelevant();
            LoadRecords(compasGlobals);
        }


        static void LoadConfiguration(CompasGlobals compasGlobals)
        {
            // Declared outside the try so the catch can still log which path was being loaded.
            string xmlPath = "";
            try
            {
                xmlPath = compasGlobals.FileMgr.GetXmlConfigurationFilePath();
                using (System.Xml.XmlReader xmlReaderConfig = EquipmentConfig.GetXmlReaderAtSiteLevel(xmlPath))
                {
                    compasGlobals.ConfigurationMgr.SiteConfig.SetFromXmlReaderEquipmentLoop(xmlReaderConfig, true);
                    compasGlobals.ConfigurationMgr.Logger.Notice("configuration.xml loaded: " + xmlPath);
                }
            }
            catch (Exception e)
            {
                compasGlobals.ConfigurationMgr.Logger.Exception(e);
                compasGlobals.ConfigurationMgr.Logger.Error(xmlPath);
            }
        }


        static void LoadEvents(CompasGlobals compasGlobals)
        {
            try
            {
                string eventFilePathOld = compasGlobals.FileMgr.GetFilePathEventsOld();
                string eventFilePathFlat = compasGlobals.FileMgr.GetFilePathEventsFlat();

                // A non-empty flat path takes precedence; the old-format file is read only when no
                // flat path is returned.
                if (!string.IsNullOrEmpty(eventFilePathFlat))
                {
                    FileInfo fi = new FileInfo(eventFilePathFlat);
                    long size = fi.Length;
                    // Size is logged in whole kilobytes by integer division, e.g. 5000 bytes gives
                    // 4.
                    compasGlobals.LogMgr.Logger.Notice("events_flat.xml size is " + size / 1024 + "Ko");
                    // The limit is 1024 * 3072 = 3,145,728 bytes; a flat file at or above it is
                    // deleted instead of parsed.
                    if (size < 1024 * 3072)
                    {
                        using (System.Xml.XmlReader xmlReaderEvents = compasGlobals.GetXMLReaderAndGoToXpath(eventFilePathFlat, "")) // NOSONAR : disposing this instance is taken care of
                        {
                            // A false return means part of the file could not be read, so
                            // MustRecreateEventsFlatFile asks for it to be rewritten.
                            if (!compasGlobals.ConfigurationMgr.SiteConfig.SetEventFromXmlReaderFlat(xmlReaderEvents))
                            {
                                compasGlobals.ConfigurationMgr.Logger.Error("events_flat.xml partially corrupted, will be rewritten: " + eventFilePathFlat);
                                compasGlobals.MustRecreateEventsFlatFile = true;
                            }
                            else
                                compasGlobals.ConfigurationMgr.Logger.Notice("events_flat.xml loaded: " + eventFilePathFlat);
                        }
                    }
                    else
                    {
                        compasGlobals.ConfigurationMgr.Logger.Notice("Deleting events_flat.xml");
                        File.Delete(eventFilePathFlat);
                    }

                    // With a flat path present, any old-format file is flagged for deletion
                    // whether the flat file parsed, failed or was deleted.
                    if (!string.IsNullOrEmpty(eventFilePathOld))
                        compasGlobals.MustDeleteOldFileEvents = true;
                }
                else if (!string.IsNullOrEmpty(eventFilePathOld))
                {
                    using (System.Xml.XmlReader xmlReaderEvents = EquipmentConfig.GetXmlReaderAtSiteLevel(eventFilePathOld)) // NOSONAR : disposing this instance is taken care of
                    {
                        // Loading from the old format sets both flags so the events are later
                        // written as a flat file and the old file removed.
                        compasGlobals.MustRecreateEventsFlatFile = true;
                        compasGlobals.MustDeleteOldFileEvents = true;
                        compasGlobals.ConfigurationMgr.SiteConfig.SetFromXmlReaderEquipmentLoop(xmlReaderEvents, true);
                        compasGlobals.ConfigurationMgr.Logger.Notice("events.xml loaded: " + eventFilePathOld);
                    }
                }
            }
            catch (Exception e)
            {
                // Event and state failures go to the LogMgr exception log, not the configuration
                // logger used by the other loaders.
                compasGlobals.LogMgr.LogStringsExceptions.Exception(e);
            }
        }


        static void LoadStates(CompasGlobals compasGlobals)
        {
            try
            {
                compasGlobals.CompasStoredStates.LoadFromFile();
                compasGlobals.ConfigurationMgr.Logger.NoticeAccurate("states_flat.xml loaded");
            }
            catch (Exception e)
            {
                compasGlobals.LogMgr.LogStringsExceptions.Exception(e);
            }
        }


        static void LoadRecords(CompasGlobals compasGlobals)
        {
            try
            {
                using (System.Xml.XmlReader xmlReaderRecords = EquipmentConfig.GetXmlReaderAtSiteLevel(compasGlobals.FileMgr.GetXmlDocDataRecordsUserFilePath())) // NOSONAR : disposing this instance is taken care of
                {
                    compasGlobals.ConfigurationMgr.SiteConfig.SetFromXmlReaderEquipmentLoop(xmlReaderRecords, true);
                    compasGlobals.ConfigurationMgr.Logger.NoticeAccurate("data_records.xml loaded");
                }
            }
            catch (Exception e)
            {
                compasGlobals.ConfigurationMgr.Logger.Exception(e);
            }
        }
        #endregion // STARTUP
    }
}
