/*
 * Runs maintenance actions for the controller against the shared globals object: firmware flashing
 * through an external updater, registry clearing, delayed reboots, saving and archiving
 * configuration and records, CSV export, record emulation, LED status output and a
 * serial/USB/CAN/Ethernet self-test. Blocking work runs on its own thread: UpdateOs checks the
 * request and starts ThreadUpdateOs, and RebootCompasAsync starts RebootCompas. Most actions
 * report their outcome by adding an event to the site. The cron reboot rule lives in static
 * fields, so every instance shares it. CheckIfWeNeedToRebootAutomatically reads that rule and the
 * memory figure that RefreshInfo keeps, and starts the same asynchronous reboot.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using ZalmeMex.CanOpen.Nodes;
using NCrontab;
using ZalmeMex.Crontab;
using ZalmeMex.Csv;
using ZalmeMex.Elements;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.Equipments;
using ZalmeMex.Features.Platform;
using ZalmeMex.Features.Strings;
using ZalmeMex.OperatingSystem;
using ZalmeMex.Strings;
using ZalmeMex.WebSrv;

namespace ZalmeMex.Monitoring
{
    public class ControllerHelper
    {
        private readonly CompasGlobals _compasGlobals;
        /// <summary>
        /// Set to true as soon as a flash is launched or the registry clear is started, even if the
        /// flash then fails.
        /// </summary>
        public bool MustReboot;
        /// <summary>
        /// Full path of the firmware image. UpdateOs writes it only after winning the busy flag,
        /// and the flash thread reads it.
        /// </summary>
        private string _fileOsToUdpate;
        /// <summary>
        /// Bare file name of the image, used only as the argument text of the flash events.
        /// </summary>
        private string _filenameOsToUpdate;
        /// <summary>
        /// 0 when idle, 1 while a flash request is claimed or running. It is changed only through
        /// Interlocked, so two concurrent UpdateOs calls cannot both start a thread.
        /// </summary>
        private int _osUpgradeBusy;
        /// <summary>
        /// Once set by RebootCompasAsync, later reboot requests and the automatic checks return at
        /// once.
        /// </summary>
        private bool _rebootOnGoing;

        public bool HasEmulatedRecords;
        /// <summary>
        /// Managed heap size divided by 1000, refreshed by RefreshInfo. The automatic reboot check
        /// falls back to it when no minute average is available.
        /// </summary>
        public float MemoryUsedByCompasInKo;

        public float CpuUsage;

        /// <summary>
        /// Toggled on each SetLedAndStatus call so that the lowest bit of the sent status
        /// alternates.
        /// </summary>
        private bool _lastValueStatus = true;

        public bool Testhpmode = true;
        private SerialPort Com1ForTest;
        /// <summary>
        /// Receive buffer for VoidRunEcho. Reads are capped at its length of 256 bytes.
        /// </summary>
        private readonly byte[] readBuf = new byte[256];

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ControllerHelper(CompasGlobals compasGlobals)
        {
            // Both paths start empty, so they are never null when UpdateOs or the flash thread
            // reads them.
            _fileOsToUdpate = "";
            _filenameOsToUpdate = "";
            _compasGlobals = compasGlobals;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SetAutoSaveDataRecordPeriod(string text)
        {
            // The parse helper is given the bounds 0 and 366. Only when it accepts the text is the
            // global period replaced; otherwise the old period stays and false is returned.
            uint periodInHour = 0;
            if (SomeFunctions.TryParseAndWriteUInt(text, ref periodInHour, 0, 366))
            {
                _compasGlobals.AutoArchivePeriodInHour = (int) periodInHour;
                return true;
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ThreadUpdateOs()
        {
            // The image may have been removed after UpdateOs checked it. The busy flag must still
            // be released here, or every later flash request would be refused.
            if (!File.Exists(_fileOsToUdpate))
            {
                Interlocked.Exchange(ref _osUpgradeBusy, 0);
                return;
            }

            var site = _compasGlobals.Site;

            var proc = new Process();
            try
            {
                // The updater is started with "/u" and the quoted full path so that paths
                // containing spaces stay one argument.
                proc.StartInfo.FileName = @"\windows\update.exe";
                proc.StartInfo.Arguments = "/u \"" + _fileOsToUdpate + "\"";


                site.AddEvent(new ElementEvent(0, new StrPtrEventName(CStr._site.BinaryFlashStarted,
                                                                      StrPtr.New(_filenameOsToUpdate)),
                                               CStr._site.Controller));
                // The reboot flag is raised before the updater runs, because a partly written
                // flash also needs a restart.
                MustReboot = true;

                proc.Start();
                // This blocks the flash thread only. UpdateOs has already returned Ok to its
                // caller.
                proc.WaitForExit();


                // Only exit code 1 counts as success. Any other code, including 0, is logged as a
                // flash error.
                if (proc.ExitCode == 1)
                {
                    // A second updater run with "/cu" follows a successful flash. It is not waited
                    // for, and its exit code is not checked.
                    proc = new Process {StartInfo = {FileName = @"\windows\update.exe", Arguments = "/cu"}};
                    proc.Start();

                    // Message Succès.

                    site.AddEvent(new ElementEvent(0, new StrPtrEventName(CStr._site.BinaryFlashSuccess,
                                                                          StrPtr.New(_filenameOsToUpdate)),
                                                   CStr._site.Controller));

                    // A failed delete is reported as its own event and does not turn the flash
                    // into an error.
                    try
                    {
                        File.Delete(_fileOsToUdpate);
                        site.AddEvent(new ElementEvent(0, new StrPtrEventName(CStr._site.BinaryFileDeleted,
                                                                              StrPtr.New(_filenameOsToUpdate)),
                                                       CStr._site.Controller));
                    }
                    catch
                    {
                        site.AddEvent(new ElementEvent(0, new StrPtrEventName(CStr._site.BinaryFileCouldNotBeDeleted,
                                                                              StrPtr.New(_filenameOsToUpdate)),
                                                       CStr._site.Controller));
                    }
                }
                else
                {
                    //Message Erreur.
                    site.AddEvent(new ElementEvent(0, new StrPtrEventName(CStr._site.BinaryFlashError,
                                                                          StrPtr.New(_filenameOsToUpdate)),
                                                   CStr._site.Controller));
                }
            }
            catch
            {
                // Any exception from starting or waiting on the updater is logged as a flash error
                // instead of escaping the thread.
                site.AddEvent(new ElementEvent(0, new StrPtrEventName(CStr._site.BinaryFlashError,
                                                                      StrPtr.New(_filenameOsToUpdate)),
                                               CStr._site.Controller));
            }
            // Every path through the try reaches this line, so the next UpdateOs call can claim
            // the flag again.
            Interlocked.Exchange(ref _osUpgradeBusy, 0);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SomeEnum.SetValueCode UpdateOs(string filename)
        {
            // Flashing and registry clearing are allowed only in normal mode. Emulator and other
            // modes get CommandCanceled without any side effect.
            if (CompasStaticVars.CompasMode != CompasMode.Normal)
            {
                return SomeEnum.SetValueCode.CommandCanceled;
            }

            // This keyword is compared after upper-casing, so "clear registry" also matches. It
            // takes no file and skips every file check below.
            if (filename.ToUpper() == @"CLEAR REGISTRY")
            {
                try
                {
                    var site = _compasGlobals.Site;
                    var proc = new Process {StartInfo = {FileName = @"\windows\update.exe", Arguments = "/cu"}};
                    //Message Registry Cleared
                    site.AddEvent(new ElementEvent(0,
                                                   new StrPtrEventName(CStr._site.ControllerRebootRequired,
                                                                       CStr._site.RegistryCleared), CStr._site.Controller,
                                                   CStr._site.Reboot, SomeEnum.SeverityType.Major));

                    MustReboot = true;

                    // The updater is started without waiting. CommandExecuted therefore means that
                    // the process was launched, not that the registry is already cleared.
                    proc.Start();
                }
                catch
                {
                    return SomeEnum.SetValueCode.CommandError;
                }
                return SomeEnum.SetValueCode.CommandExecuted;
            }

            // Invalid file name characters include path separators. A name that passes this test
            // cannot leave the firmware folder that is prefixed below.
            if (filename.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                return SomeEnum.SetValueCode.BadArgument;
            }

            // The name must end in .bin or .img and must contain "vf50" on a VF50 board, or "pxa"
            // otherwise, case-insensitively. Because the index must be above 0, the tag cannot be
            // at the start: "os_pxa.bin" passes, while "pxa_os.bin" (index 0) and "os.bin" (-1)
            // get BadArgument.
            if ((!filename.EndsWith(".bin", StringComparison.InvariantCultureIgnoreCase) &&
                 (!filename.EndsWith(".img", StringComparison.InvariantCultureIgnoreCase))) ||
                (filename.IndexOf(CompasStaticVars.ThePXA == CompasStaticVars.PXA.VF50 ? "vf50" : "pxa",
                                  StringComparison.CurrentCultureIgnoreCase) <= 0))
            {
                return SomeEnum.SetValueCode.BadArgument;
            }

            // The relative firmware path is resolved by GetFullPath before the existence test.
            var fullname = _compasGlobals.GetFullPath(@"\user\firmware\" + filename);
            if (!File.Exists(fullname))
                return SomeEnum.SetValueCode.BadArgument;

            // These fields are read later by the flash thread. A second request is refused until
            // that thread has finished.
            if (Interlocked.CompareExchange(ref _osUpgradeBusy, 1, 0) != 0)
                return SomeEnum.SetValueCode.CommandCanceled;
            _fileOsToUdpate = fullname;
            _filenameOsToUpdate = filename;

            // The busy flag is already 1 here, and only the new thread sets it back to 0.
            var thr = new Thread(ThreadUpdateOs) {Priority = ThreadPriority.Normal};
            thr.Start();
            return SomeEnum.SetValueCode.Ok;
        }



        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RebootCompasAsync(bool saveRecords, bool saveConfig)
        {
            // This guard makes reboot requests idempotent. A second call, for example from both
            // the cron and the memory checks, starts no second thread.
            if (_rebootOnGoing)
            {
                return;
            }
            _rebootOnGoing = true;
            // The reboot runs on a new thread because RebootCompas sleeps for 10 s and then resets
            // the hardware.
            var thr = new Thread(() => RebootCompas(saveRecords, saveConfig));
            thr.Start();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RebootCompas(bool saveRecords, bool saveConfig)
        {       

            if (saveConfig)
            {
                // Passing false is accepted and ignored by SaveConfig, whose body never reads the
                // flag.
                SaveConfig(false);
            }

            // The rebooting event is added before the forced event save that follows, so it is
            // part of what gets written.
            _compasGlobals.Site.AddEvent(new ElementEvent(0, CStr.Event.CompasIsRebooting, CStr._site.Controller,
                                                          null, SomeEnum.SeverityType.Major));

            _compasGlobals.XMLGenerator.ForceEventsSaveSync(false);
            if (saveRecords)
            {
                // The records save result is ignored. A failed save does not stop the reboot.
                _compasGlobals.XMLGenerator.SaveRecords("", false);
            }

            // This gives pending writes and event delivery 10 s before the reset.
            Thread.Sleep(10000);
            // The hard reset is issued only in normal or CF emulator mode. In other modes the
            // method continues to the DC system command below.
            if (CompasStaticVars.CompasMode == CompasMode.Normal || CompasStaticVars.CompasMode == CompasMode.CfEmulator)
                WinceApi.HardReset();

            // Only the DC system with key 1 of energy system 1 is sent the reset command. It is
            // skipped if that key or its proxy is missing.
            if (_compasGlobals.Site.EnergySystem1.DicoDcSystems.ContainsKey(1))
            {
                var proxyDcSystemCar = _compasGlobals.Site.EnergySystem1.DicoDcSystems[1].ProxyDCSystemCar;
                if (proxyDcSystemCar != null)
                {
                    proxyDcSystemCar.CmdResetCompas();
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SaveConfig(bool clean)
        {
            // On success the "must be saved" flag is cleared, so the pending-change state follows
            // the last good write. A failed save leaves the flag set.
            if (_compasGlobals.XMLGenerator.SaveConfiguration())
            {
                _compasGlobals.ConfigurationMustBeSaved = false;
                _compasGlobals.Site.AddEvent(new ElementEvent(0, CStr.Event.ConfigurationSaved, CStr._site.Controller));
            }
            else
            {
                _compasGlobals.Site.AddEvent(new ElementEvent(0, CStr.Event.ErrorWhileSavingConfiguration,
                                                              CStr._site.Controller));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SaveRecords()
        {
            // The empty first argument and false are passed unchanged, the same values
            // RebootCompas uses.
            if (_compasGlobals.XMLGenerator.SaveRecords("", false))
            {
                _compasGlobals.Site.AddEvent(new ElementEvent(0, CStr.Event.RecordsSaved, CStr._site.Controller));
                return true;
            }
            _compasGlobals.Site.AddEvent(new ElementEvent(0, CStr.Event.ErrorWhileSavingRecords, CStr._site.Controller));
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ArchiveRecords()
        {
            if (_compasGlobals.XMLGenerator.ArchiveRecords())
            {
                _compasGlobals.Site.AddEvent(new ElementEvent(0, CStr.Event.RecordsArchived, CStr._site.Controller));
                return true;
            }
            // An archive failure reports the same event as a records save failure. Only the return
            // value tells the two apart.
            _compasGlobals.Site.AddEvent(new ElementEvent(0, CStr.Event.ErrorWhileSavingRecords, CStr._site.Controller));
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SaveCSVRecords()
        {
            try
            {
                // Energy system 1 may be absent, and then only the sensor and actuator files are
                // written.
                if (_compasGlobals.Site.EnergySystem1 != null)
                {
                    foreach (var dc in _compasGlobals.Site.EnergySystem1.DicoDcSystems.Values)
                    {
                        // Six files are written per DC system: hour and day periods, each in
                        // plain, max and min variants, all named after the system id. For example,
                        // id 3 gives "es1dc3_records_hour.csv" up to "es1dc3_records_day_min.csv".
                        // The last two numbers are passed unchanged to the CSV writer.
                        CsvEquipment.SaveCsvRecordsFile(dc, "es1dc" + dc.Id.ToString(CompasStaticVars.TheCultureInfo) +
                                                            "_records_hour.csv", "hour", "", 4000, 200);
                        CsvEquipment.SaveCsvRecordsFile(dc, "es1dc" + dc.Id.ToString(CompasStaticVars.TheCultureInfo) +
                                                            "_records_hour_max.csv", "hour", "max", 4000, 200);
                        CsvEquipment.SaveCsvRecordsFile(dc, "es1dc" + dc.Id.ToString(CompasStaticVars.TheCultureInfo) +
                                                            "_records_hour_min.csv", "hour", "min", 4000, 200);
                        CsvEquipment.SaveCsvRecordsFile(dc, "es1dc" + dc.Id.ToString(CompasStaticVars.TheCultureInfo) +
                                                            "_records_day.csv", "day", "", 4000, 200);
                        CsvEquipment.SaveCsvRecordsFile(dc, "es1dc" + dc.Id.ToString(CompasStaticVars.TheCultureInfo) +
                                                            "_records_day_max.csv", "day", "max", 4000, 200);
                        CsvEquipment.SaveCsvRecordsFile(dc, "es1dc" + dc.Id.ToString(CompasStaticVars.TheCultureInfo) +
                                                            "_records_day_min.csv", "day", "min", 4000, 200);
                    }
                }

                // The same six files are written for each sensor or actuator with an "sa" prefix.
                // For example, id 12 gives "sa12_records_day_max.csv".
                foreach (var sa in _compasGlobals.Site.DicoOfSensorsAndActuators.Values)
                {
                    CsvEquipment.SaveCsvRecordsFile(sa, "sa" + sa.Id.ToString(CompasStaticVars.TheCultureInfo) +
                                                        "_records_hour.csv", "hour", "", 4000, 200);
                    CsvEquipment.SaveCsvRecordsFile(sa, "sa" + sa.Id.ToString(CompasStaticVars.TheCultureInfo) +
                                                        "_records_hour_max.csv", "hour", "max", 4000, 200);
                    CsvEquipment.SaveCsvRecordsFile(sa, "sa" + sa.Id.ToString(CompasStaticVars.TheCultureInfo) +
                                                        "_records_hour_min.csv", "hour", "min", 4000, 200);
                    CsvEquipment.SaveCsvRecordsFile(sa, "sa" + sa.Id.ToString(CompasStaticVars.TheCultureInfo) +
                                                        "_records_day.csv", "day", "", 4000, 200);
                    CsvEquipment.SaveCsvRecordsFile(sa, "sa" + sa.Id.ToString(CompasStaticVars.TheCultureInfo) +
                                                        "_records_day_max.csv", "day", "max", 4000, 200);
                    CsvEquipment.SaveCsvRecordsFile(sa, "sa" + sa.Id.ToString(CompasStaticVars.TheCultureInfo) +
                                                        "_records_day_min.csv", "day", "min", 4000, 200);
                }

                return true;
            }
            catch
            {
                // Any exception stops the export at once and returns false. Files already written
                // by earlier calls remain on disk.
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ResetUptime()
        {
            // Moving the start time to now also restarts the five-minute grace period of the
            // automatic reboot check, since that check reads the uptime.
            _compasGlobals.Time.StartTimeUTC = DateTime.UtcNow;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EmulateRecords()
        {
            // The flag is set before the loop, so it is true even if no record qualifies.
            HasEmulatedRecords = true;
            foreach (var edr in _compasGlobals.ElementDataRecords)
            {
                // Records with no related data are neither emulated nor resized.
                if (edr.RelatedData != null)

                {
                    // The emulator is chosen from the data name. Energy meter counter values get a
                    // counter, bus voltages a voltage pattern, and every other name a sine wave.
                    if (edr.RelatedData.NamePtr.Str.StartsWith("Energy Meter") &&
                        edr.RelatedData.NamePtr.Str.EndsWith("Counter Value"))
                        edr.EmulateEnergyMeterCounter();
                    else if (edr.RelatedData.NamePtr.Str.StartsWith("Bus Voltage"))
                        edr.EmulateBusVoltage();
                    else if (edr.RelatedData.NamePtr.Str.StartsWith("Total active Power"))
                        continue;
                    else
                        edr.EmulateSinus();
                    edr.CheckQueueSizes();
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ClearAllDataRecords()
        {
            try
            {
                // Queues are cleared before the files are deleted. If the deletion throws, memory
                // is already empty and false is returned.
                foreach (var edr in _compasGlobals.ElementDataRecords)
                {
                    edr.ClearAllQueues();
                }
                _compasGlobals.FileMgr.DeleteDataRecordFiles();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RefreshInfo()
        {
            // The heap size is read without forcing a collection, so it may include garbage not
            // yet collected. For example, 12,500,000 bytes gives 12500.
            MemoryUsedByCompasInKo = (GC.GetTotalMemory(false)/1000f);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetLedAndStatus()
        {
            var s = _compasGlobals.Site;
            // A missing site leaves the last sent status on the CAN channel unchanged.
            if (s == null)
            {
                return;
            }
            SomeEnum.SeverityType severity;

            // SiteOnly uses the device's own severity. Global and any other value use the alarm
            // severity.
            switch (_compasGlobals.LedBehaviour)
            {
                case SomeEnum.LedBehaviour.SiteOnly:
                    severity = s.MyDeviceSeverity;
                    break;
                case SomeEnum.LedBehaviour.Global:
                    severity = s.MyAlarmSeverityType;
                    break;
                default:
                    severity = s.MyAlarmSeverityType;
                    break;
            }

            // Major or Critical sets bit value 2 and Minor sets 4. Other severities leave 0.
            byte val = 0;
            if (severity == SomeEnum.SeverityType.Major || severity == SomeEnum.SeverityType.Critical)
            {
                val += 2;
            }
            else if (severity == SomeEnum.SeverityType.Minor)
            {
                val += 4;
            }

            // Only normal mode writes to physical CAN channel 0. Other modes compute the value and
            // discard it.
            if (CompasStaticVars.CompasMode == CompasMode.Normal)
            {
                {
                    // The lowest bit alternates from call to call. With a Major severity,
                    // successive calls send 3, 2, 3, 2, and with Minor they send 5, 4, 5, 4. The
                    // status keeps changing even when the severity stays the same.
                    if (_lastValueStatus == true)
                    {
                        _compasGlobals.PhysicalCANChannels[0].SetMajorMinorStatus((byte) (val + 1));
                        _lastValueStatus = false;
                    }
                    else
                    {
                        _compasGlobals.PhysicalCANChannels[0].SetMajorMinorStatus(val);
                        _lastValueStatus = true;
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void VoidRunEcho()
        {
            try
            {
                // The port is created once and kept between calls, so repeated polling reuses the
                // same port object.
                if (Com1ForTest == null)
                {
                    Com1ForTest = new SerialPort("COM1", 9600, Parity.None, 8, StopBits.One)
                                      {
                                          ReadBufferSize = 4096,
                                          WriteBufferSize = 16,
                                          ReadTimeout = 100,
                                          WriteTimeout = 100,
                                          DiscardNull = false,
                                      };
                }
                if (Com1ForTest.IsOpen == false)
                {
                    // "READY TO TEST" is sent only when the port is opened, not on every poll.
                    Com1ForTest.Open();
                    Com1ForTest.Write("READY TO TEST");
                }
                // Nothing is read until at least four bytes are waiting. The read then takes up to
                // 256 of them and tests only the first four.
                if (Com1ForTest.BytesToRead >= 4)
                {
                    Com1ForTest.Read(readBuf, 0, Math.Min(Com1ForTest.BytesToRead, readBuf.Length));
                    // A received "TEST" is answered with "OK". This is the request and reply that
                    // RunSelfTest sends and expects on its own COM1.
                    if (readBuf[0] == 'T' && readBuf[1] == 'E' && readBuf[2] == 'S' && readBuf[3] == 'T')
                    {
                        Com1ForTest.Write("OK");
                    }
                }
            }
            catch
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RunSelfTest(StringBuilder str, InfoForResponseGeneration info)
        {
            var start = Environment.TickCount;
            str.Append("Starting RS232/RS485/CAN/USB/ETHERNET Hp Test\r\n");

            var nodeCompas = this._compasGlobals.CANChannel.CanOpenBus0.NodeCompas;
            // The detection flag is cleared before a new detection is requested. It is read only
            // after the serial and USB tests, which gives the CAN node that time to answer.
            nodeCompas.OtherNodeCompasDetected = false;
            nodeCompas.AskToDetectOtherNode();

            var serialPort = new SerialPort("COM1", 9600, Parity.None, 8, StopBits.One)
                                 {
                                     ReadBufferSize = 4096,
                                     WriteBufferSize = 16,
                                     ReadTimeout = 50000,
                                     WriteTimeout = -1,
                                     DiscardNull = false
                                 };
            try
            {
                serialPort.Open();
                serialPort.Write("TEST");

                var buf = new byte[4096];
                var timeout = 200;
                // The loop waits up to 200 × 5 ms, about 1 s, for the two reply bytes before the
                // serial test counts as failed.
                while (serialPort.BytesToRead < 2 && timeout > 0)
                {
                    timeout--;
                    Thread.Sleep(5);
                }
                if (serialPort.BytesToRead >= 2)
                {
                    // Exactly two bytes are read and compared with "OK". Any other reply is
                    // reported as an RS232 error.
                    serialPort.Read(buf, 0, 2);
                    if (buf[0] == 'O' && buf[1] == 'K')
                    {
                        str.Append("RS232 OK\r\n");
                    }
                    else
                    {
                        str.Append("RS232 ERROR\r\n");
                    }
                }
                else
                {
                    str.Append("RS232 ERROR\r\n");
                }

                serialPort.Close();


                // The USB test only checks that the USB disk folder is mounted. Nothing is read
                // from or written to it.
                if (Directory.Exists(@"\USB HD"))
                {
                    str.Append("USB OK\r\n");
                }
                else
                {
                    str.Append("USB ERROR\r\n");
                }

                if (nodeCompas.OtherNodeCompasDetected)
                {
                    str.Append("CAN OK\r\n");
                }
                else
                {
                    str.Append("CAN ERROR\r\n");
                }

                HttpWebRequest wr = null;

                try
                {
                    if (this._compasGlobals.NetConnection.MyIP.StartsWith("0"))
                    {
                        str.Append("ETHERNET ERROR\r\n");
                    }
                    else
                    {
                        wr =
                            (HttpWebRequest)
                            WebRequest.Create("http://192.168.45.10/threads.txt?timestamp=" + Environment.TickCount);
                        var nc = new NetworkCredential("USERNAME_PLACEHOLDER", "PASSWORD_PLACEHOLDER");
                        wr.Credentials = nc;
                        wr.Method = "GET";
                        // The request times out after 5 s. A timeout or HTTP error reaches the
                        // inner catch and is reported as an Ethernet error, while the serial, USB
                        // and CAN results stay in the report.
                        wr.Timeout = 5000;
                        var strpage = "";
                        using (var myHttpWebResponse = (HttpWebResponse) wr.GetResponse())
                        {
                            using (var sr = new StreamReader(myHttpWebResponse.GetResponseStream(), Encoding.UTF8))
                            {
                                strpage = sr.ReadToEnd();
                            }
                        }

                        // The Ethernet test counts as OK only if the response body has more than
                        // 20 characters.
                        if (strpage.Length > 20)
                        {
                            str.Append("ETHERNET OK\r\n");
                        }
                        else
                        {
                            str.Append("ETHERNET ERROR\r\n");
                        }
                    }
                }
                catch (Exception)
                {
                    str.Append("ETHERNET ERROR\r\n");
                }
                finally
                {
                    if (wr != null)
                    {
                        // The request is aborted in every case, so no connection is left open
                        // after the test.
                        wr.Abort();
                    }
                }

                var tt = Environment.TickCount - start;
                // The elapsed time is taken from TickCount, in milliseconds, and spans all four
                // tests.
                str.Append("Test run in " + tt.ToString(CultureInfo.InvariantCulture) + " ms");


            }
            catch (Exception)
            {
                // An exception outside the inner Ethernet catch, for example when COM1 fails to
                // open, ends the report with this text. The remaining tests are not run.
                str.Append("TIMEOUT RX");
            }
        }

        #region Cron restart
        /// <summary>
        /// Null means that no cron reboot is configured. The schedule is static, so all instances
        /// share it.
        /// </summary>
        private static CrontabSchedule rebootCronSchedule = null;
        /// <summary>
        /// Holds the text of the last rule that parsed, so the getter returns the active rule and
        /// not a rejected one.
        /// </summary>
        private static string rebootCronRule = string.Empty;

        public static string RebootCronRule
        {
            [MethodImpl( MethodImplOptions.NoInlining )]
            get { return rebootCronRule; }
        }

        [MethodImpl( MethodImplOptions.NoInlining )]
        public static SomeEnum.SetValueCode SetRebootCronScheduleFromString( string rule )
        {
            // A null or empty rule disables the cron reboot and is reported as Ok.
            if ( string.IsNullOrEmpty( rule ) )
            {
                rebootCronRule = string.Empty;
                rebootCronSchedule = null;
                return SomeEnum.SetValueCode.Ok;
            }
            try
            {
                // The rule text is stored only after parsing succeeds. An invalid rule returns
                // InvalidData and keeps the previous schedule and text.
                rebootCronSchedule = CrontabSchedule.Parse( rule );
                rebootCronRule = rule;
                return SomeEnum.SetValueCode.Ok;
            }
            catch ( Exception )
            {
                return SomeEnum.SetValueCode.InvalidData;
            }
        }


        [MethodImpl( MethodImplOptions.NoInlining )]
        public void CheckIfWeNeedToRebootAutomatically()
        {
            // Nothing is checked during the first five minutes of uptime or while a reboot is
            // running. Because the cron test looks back one minute, this also stops a restart that
            // ends within that minute from matching the same occurrence again.
            if ( _compasGlobals.Time.GetUptime() < TimeSpan.FromMinutes( 5 ) || _rebootOnGoing )
            {
                return;
            }

            if ( rebootCronSchedule != null )
            {
                // This asks for the first occurrence after one minute ago. If that time is not
                // after now, an occurrence falls inside the last minute. For example, with rule "0
                // 3 * * *" and now at 03:00:30, the next time after 02:59:30 is 03:00, so the
                // reboot starts.
                if ( rebootCronSchedule.GetNextOccurrence( CompasStaticVars.CachedNow.AddMinutes(-1) ) <= CompasStaticVars.CachedNow )
                {
                    _compasGlobals.Site.AddEvent(
                        new ElementEvent(
                            0, CStr.Event.CompasIsRebootingCronRule, CStr._site.Controller, null,
                            SomeEnum.SeverityType.Major ) );

                    // The method does not return here, so the memory check below still runs. A
                    // second reboot request from it returns at once because the reboot flag is
                    // set.
                    _compasGlobals.ControllerHelper.RebootCompasAsync( true, true );
                }

            }
            // The memory limit is 25000 on a VF50 and 12000 otherwise, in the same units as the
            // memory figure that RefreshInfo stores.
            int maxSize = CompasStaticVars.ThePXA == CompasStaticVars.PXA.VF50 ? 25000 : 12000;
            float memoryUsed = _compasGlobals.Site.ProxyS.GetLastMinuteMemoryUsageAverage();
            // A negative average means none is available, and the last RefreshInfo value is used
            // instead. For example, a reading of 13000 on a non-VF50 board exceeds 12000 and
            // triggers a reboot that saves records and configuration.
            if ( memoryUsed < 0f ) memoryUsed = MemoryUsedByCompasInKo;
            if ( memoryUsed > maxSize )
            {
                _compasGlobals.Site.AddEvent(
                    new ElementEvent(
                        0, CStr.Event.CompasIsRebootingMemory, CStr._site.Controller, null,
                        SomeEnum.SeverityType.Major ) );
                _compasGlobals.ControllerHelper.RebootCompasAsync( true, true );
            }
        }
        #endregion
    }
}
