/*
 * Keeps the battery test history as a semicolon-separated CSV file in the records folder and
 * mirrors it in ListBatteryHistoryEntry, which InitFeature fills from that file. New entries get
 * an id, join the list and are appended to the file, while deletions remove record files, update
 * the list and then call the platform file-system commit. The generic helpers read and write any
 * ICsv type: the first line is a header from GetHeaders and each later line is one object's
 * GetValues joined by ';'. RegisterContent also serves a product CSV as a virtual file through
 * ContentMgr.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.Features.Content;
using ZalmeMex.Features.Feature;
using ZalmeMex.Features.Files;
using ZalmeMex.Features.Platform;
using ZalmeMex.Features.WebSrv;
using ZalmeMex.Monitoring;
using ZalmeMex.Models;
using ZalmeMex.Products;
using static ZalmeMex.Elements.SomeFunctions;

namespace ZalmeMex.Features.Csv
{
    public class CsvMgr : CompasFeature, IGenerateContent
    {
        /// <summary>
        /// In-memory copy of the battery_logs.csv rows; it stays null until InitFeature fills it.
        /// </summary>
        public List<BatteryHistoryEntry> ListBatteryHistoryEntry;
        string _recordFileForBatLogHistory;

        public CsvMgr(CompasGlobals compasMonitoringGlobals)
            : base(compasMonitoringGlobals, "CSV Generator", null)
        {
            InitLogger("CSV", 20);
        }

        public void RegisterContent()
        {
            CompasGlobals.ContentMgr.AddVirtualFileStringBuilder("alpha_products.csv", AddAlphaHardCodedContent);
        }

        protected override void InitFeature()
        {
            ListBatteryHistoryEntry = LoadCsvFileToList<BatteryHistoryEntry>(RecordFileForBatLogHistory);
        }

        public void AddNewBatteryHistoryEntry(BatteryHistoryEntry batteryHistoryEntry)
        {
            // Id 0 means unassigned; the new id is the last history file entry's id plus one, e.g. last id 7
            // gives 8, or 1 for an empty file.
            if (batteryHistoryEntry.Id == 0)
            {
                // The id is taken from the file rather than from the list, so the last row on disk
                // decides it.
                var allHistoryEntries = LoadCsvFileToList<BatteryHistoryEntry>(RecordFileForBatLogHistory);
                batteryHistoryEntry.Id = (allHistoryEntries.Count == 0) ? 1 : allHistoryEntries[allHistoryEntries.Count-1].Id +1;
            }

            ListBatteryHistoryEntry.Add(batteryHistoryEntry);

            // autoCreate is true, so the first entry ever added creates the file and writes its
            // header row.
            AppendValuesToCsvFile(RecordFileForBatLogHistory, true,
                new List<BatteryHistoryEntry>() {batteryHistoryEntry});
            
        }

        public List<T> LoadFromCsv<T>(string file) where T : ICsv
        {
            var objectList = new List<T>();

            

            return objectList;
        }

        public StringBuilder GetCsvAsStringBuilder<T>(List<T> list) where T : ICsv
        {
            StringBuilder stringBuilder = new StringBuilder();
            // Headers come from the first element, so the list must be non-empty or the index
            // throws.
            string[] headerRow = list[0].GetHeaders();
            stringBuilder.Append(string.Join(";", headerRow) + "\r\n");
            foreach (T o in list)
            {
                string[] valueRow = o.GetValues();
                stringBuilder.Append(string.Join(";", valueRow) + "\r\n");
            }

            return stringBuilder;
        }

        public string RecordFileForBatLogHistory
        {
            get
            {
                // Built once on first access and cached; GetFilePathInRecord also creates the
                // records folder if needed.
                if (_recordFileForBatLogHistory == null)
                    _recordFileForBatLogHistory = GetFilePathInRecord("battery_logs.csv");
                return _recordFileForBatLogHistory;
            }
        }

        public string GetFilePathInRecord(string fileName)
        {
            // Creates the records directory whenever it is absent, so callers can write straight
            // to the returned path.
            if (!Directory.Exists(CompasGlobals.FileMgr.FlashPathRecords))
                Directory.CreateDirectory(CompasGlobals.FileMgr.FlashPathRecords);

            string filePath = CompasGlobals.FileMgr.FlashPathRecords + FileMgr.FolderSeparator + fileName;
            return filePath;
        }

        public List<T> LoadCsvFileToList<T>(string file) where T : ICsv,new()
        {
            var objectList = new List<T>();
            
            // A missing file yields an empty list rather than an error.
            if (File.Exists(file))
            {
                var isFirst = true;
                using (StreamReader sr = new StreamReader(file))
                {
                    string currentLine;

                    // The first line is taken as the header and skipped; every other line is split
                    // on ';' with no quoting, so a value containing ';' shifts the later columns.
                    while ((currentLine = sr.ReadLine()) != null)
                    {
                        if (isFirst)
                        {
                            isFirst = false;
                            continue;
                        }

                        var newObject = new T();
                        newObject.LoadValues(currentLine.Split(';'));
                        objectList.Add(newObject);
                    }
                }
            }
            return objectList;
        }

        public bool AppendValuesToCsvFile<T>(string filePath, bool autoCreate, List<T> objects) where T : ICsv
        {
            // Returns false without writing for an empty list, or for a missing file when
            // autoCreate is false.
            if (objects.Count == 0)
                return false;
            
            bool fileExists = File.Exists(filePath);
            if (!fileExists && !autoCreate)
                return false;

            try
            {
                // Appends when the file exists and creates it otherwise; UTF-8 is written without
                // a byte order mark.
                using (StreamWriter sw = new StreamWriter(filePath, fileExists, new UTF8Encoding(false)))
                {
                    // The header is written only into a new file and is taken from the first
                    // object.
                    if (!fileExists)
                    {
                        string[] headerRow = objects[0].GetHeaders();
                        sw.WriteLine(string.Join(";", headerRow));
                    }

                    foreach (T o in objects)
                    {
                        string[] valueRow = o.GetValues();
                        sw.WriteLine(string.Join(";", valueRow));
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Exception(e);
                return false;
            }

            return true;
        }

        public void DeleteAllBatteryRecords()
        {
            try
            {
                string[] files = Directory.GetFiles(CompasGlobals.FileMgr.FlashPathRecords);

                foreach (string file in files)
                {
                    // Matching is an ordinal, case-sensitive substring test on the full path, so
                    // any file whose path contains both strings is removed.
                    if (file.IndexOf("Battery_Test_Record", StringComparison.Ordinal) != -1 && file.IndexOf(".csv", StringComparison.Ordinal) != -1)
                        File.Delete(file);
                    // Deleting the history file also empties the in-memory list so that it matches
                    // the disk.
                    if (file.IndexOf("battery_logs.csv", StringComparison.Ordinal) != -1)
                    {
                        File.Delete(file);
                        ListBatteryHistoryEntry.Clear();
                    }
                }
                PlatformMgr.OsPlatformInterface.CommitFileSystem(false);
            }
            catch (Exception e)
            {
                Logger.Exception(e);
            }
        }

        public bool DeleteBatteryRecord(uint u)
        {
            try
            {
                foreach (BatteryHistoryEntry batteryHistoryEntry in ListBatteryHistoryEntry)
                {
                    // Only the first entry with this id whose record file exists is removed;
                    // returning right after Remove keeps the foreach from going on over the
                    // changed list.
                    if (batteryHistoryEntry.Id == u)
                    {
                        string fileToDelete = CompasGlobals.FileMgr.FlashPathRecords + FileMgr.FolderSeparator + batteryHistoryEntry.FileName;
                        if(File.Exists(fileToDelete))
                        {
                            File.Delete(fileToDelete);
                            ListBatteryHistoryEntry.Remove(batteryHistoryEntry);
                            PlatformMgr.OsPlatformInterface.CommitFileSystem(false);
                            return true;
                        }
                    }
                }

                // False means no entry has this id or its record file is not on disk.
                return false;
            }
            catch (Exception e)
            {
                Logger.Exception(e);
                return false;
            }
        }

        static void AddAlphaHardCodedContent(ref StringBuilder html, RequestInfo info)
        {
            // Appends the product CSV text from PellaNors as the whole body of alpha_products.csv.
            html.Append(PellaNors.GetAllProductInfoCsv());
        }
    }
}
