/*
 * Drives firmware updates of nodes on a CAN bus, either one node at a time from a "node,file"
 * command string or in batches of every node that accepts a file. StartBootloadFromString parses
 * the command, and StartBootload then takes one of two paths. For the frame-level kind, the file's
 * hex records are decoded into a list that ProcessMessage streams out, one step per received
 * reply. For the two CANopen kinds, the node object performs the transfer and this class only
 * tracks it. Batches are queued and run one after another on a background thread that waits for
 * each bootload to end before starting the next. IsActive, State, TheNodeId, LineToSend and the
 * record list are shared by all these paths and read by the HTML status builders.
 */
namespace ZalmeMex.Can.Bootloader
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using System.Threading;

    using ZalmeMex.Can;
    using ZalmeMex.CanOpen;
    using ZalmeMex.CanOpen.Nodes;
    using ZalmeMex.Collections;
    using ZalmeMex.Elements;
    using static ZalmeMex.Elements.SomeEnum;
    using CanMsg = ZalmeMex.Features.CanBus.CanMsg;
    using ZalmeMex.Monitoring;
    using CStr = ZalmeMex.Strings.CStr;
    using ZalmeMex.Features.Strings;
    using ZalmeMex.WebSrv.Content.HtmlV2;

    /// <summary>
    /// Summary description for Bootloader.
    /// </summary>
    public class Bootloader
    {

        #region Fields (12)

        /// <summary>
        /// Pending per-node tasks of an upgrade-all or downgrade-all batch.
        /// UpgradeOrDowngradeAllCompatibleNodes fills it, ThreadCheckAndLaunchBootload drains it
        /// and CancelBootloading empties it. While it holds anything, SiteAlarmActive stays true
        /// even between two bootloads.
        /// </summary>
        private readonly Queue<BootloadTask> _bootloadTasksQueue;

        private readonly CompasGlobals _compasMonitoringGlobals;

        /// <summary>
        /// Name of the firmware file relative to the user firmware folder, as given in the command.
        /// It is empty until a bootload is configured and again after a batch finishes.
        /// </summary>
        private string _filename;

        /// <summary>
        /// True from the start of a bootload until it ends, fails or is cancelled.
        /// StartBootloadFromString refuses new commands while it is set, and the CANopen copy loop
        /// in StartBootload stops as soon as it is cleared.
        /// </summary>
        public bool IsActive;

        /// <summary>
        /// Index in the record list of the next record to send. ProcessMessage advances it after
        /// each data frame, and the status pages show it as lines sent.
        /// </summary>
        public int LineToSend;

        /// <summary>
        /// Step of the frame-level exchange in ProcessMessage (0 to 8). It is 10 after
        /// EndTheBootload and 99 after a cancel or a bootload finalized with errors.
        /// </summary>
        public int State;

        /// <summary>
        /// States set by the CANopen side around a bootload (after the download's own 0 to 10, 99
        /// being a cancelled or failed one): the last command is sent, the node's bootloader is
        /// awaited, the node is seen again through LSS.
        /// </summary>
        public static class States
        {
            public const int BootloadCommandSent = 11;
            public const int WaitingBootloaderSetup = 12;
            public const int DetectedThroughLss = 13;
        }

        /// <summary>
        /// Node being bootloaded, 0 when none is. Node 0 is also the target of the "F" command,
        /// which skips the node reset in StartBootload.
        /// </summary>
        public byte TheNodeId;

        /// <summary>
        /// Kind of the current bootload, Unknown when idle. StartBootload reuses it when it is
        /// already set (as the FTI command does) instead of choosing from the file name, and
        /// ProcessMessage acts only while it is BePic.
        /// </summary>
        private TypeOfBootload _typoOfCurrentBootload;

        /// <summary>
        /// Read by the batch thread as one of the conditions to keep waiting before the next task.
        /// It is cleared at each new command.
        /// </summary>
        public bool WaitBeforeBeingDetectedByLss;

        /// <summary>
        /// Another hold condition of the batch thread's wait loop; this class only reads it.
        /// </summary>
        public bool WaitBeforeTryingToLaunchNextBootload;

        /// <summary>
        /// CANopen bus of the current bootload, given to StartBootloadFromString. CancelBootloading
        /// sets it to null.
        /// </summary>
        private CANOpen _canOpen;

        /// <summary>
        /// 1-based position of the running bootload within a batch, shown with _numberOfBootloads
        /// on the status page. Both are 1 for a single bootload and 0 once a batch ends.
        /// </summary>
        private int _currentBootload;

        private int _numberOfBootloads;

        /// <summary>
        /// Records to send. DecodeTxtFile and StartBootload each replace it with a new list rather
        /// than clearing it.
        /// </summary>
        private List<StructDataHex> _theListStrucDataHex;

        /// <summary>
        /// Background thread running a batch; a new one is started for each UAC or DAC command that
        /// queues at least one node.
        /// </summary>
        private Thread _threadAutomaticLaunchBootload;

        /// <summary>
        /// Lines of the firmware file being sent (the status pages show their count)
        /// </summary>
        public System.Collections.ICollection TheListStrucDataHex
        {
            get { return _theListStrucDataHex; }
        }

        /// <summary>
        /// Firmware file of the bootload in progress
        /// </summary>
        public string Filename
        {
            get { return _filename; }
        }

        #endregion Fields

        #region Constructors (1)

        /// <summary>
        /// Starts idle with no file, an empty record list, node 0 and an empty task queue. The
        /// CANopen bus is only known once a command arrives.
        /// </summary>
        public Bootloader(CompasGlobals compasMonitoringGlobals)
        {
            _filename = string.Empty;
            _theListStrucDataHex = new List<StructDataHex>();
            TheNodeId = 0;
            _compasMonitoringGlobals = compasMonitoringGlobals;
            _bootloadTasksQueue = new Queue<BootloadTask>();
        }

        #endregion Constructors

        #region Properties (1)

        /// <summary>
        /// Gets a value indicating whether site alarm active.
        /// Site alarm is activated when a bootloader is started manually or
        /// is an automated bootload is in progress.
        /// </summary>
        public bool SiteAlarmActive
        {
            get
            {
                return IsActive || _bootloadTasksQueue.Count > 0;
            }
        }

        #endregion Properties

        #region Methods (18)

        // Public Methods (9) 

        public void CancelBootloading()
        {
            // Does nothing unless a bootload is active, so the batch queue is only cleared by a
            // cancel made while a bootload is running.
            if (IsActive)
            {
                // Dropping the queued tasks lets the batch thread finish after its current wait
                // instead of starting the next node.
                _bootloadTasksQueue.Clear();
                if (_typoOfCurrentBootload == TypeOfBootload.CaAcan || _typoOfCurrentBootload == TypeOfBootload.BeTi)
                {
                    // For the CANopen kinds, the node object's own segment transfer must be
                    // stopped, since that object sends the data and this class does not.
                    if (_canOpen.DicoCanOpenNode.ContainsKey(TheNodeId) && _canOpen.DicoCanOpenNode[TheNodeId].OdNewFirmwareObject != null)
                    {
                        _canOpen.DicoCanOpenNode[TheNodeId].OdNewFirmwareObject.TerminateSegmentTransmission();
                    }
                }

                // Resetting the kind to Unknown below also makes ProcessMessage return at its
                // first check, so it never reaches the null bus.
                _canOpen = null;
                IsActive = false;
                State = 99;
                TheNodeId = 0;
                _typoOfCurrentBootload = TypeOfBootload.Unknown;
            }
        }

        /// <summary>
        /// Marks a bootload as completed with state 10. ProcessMessage calls it after the final
        /// check, and it does nothing when no bootload is active.
        /// </summary>
        public void EndTheBootload()
        {
            if (IsActive)
            {
                if (_typoOfCurrentBootload == TypeOfBootload.CaAcan || _typoOfCurrentBootload == TypeOfBootload.BeTi)
                {
                    // The upgraded CANopen node leaves bootloader mode and is dropped from the
                    // bus's node dictionary. The dictionary indexer requires the node to still be
                    // present, as it throws otherwise.
                    _canOpen.DicoCanOpenNode[TheNodeId].BootloaderMode = false;
                    _canOpen.RemoveCanOpenNode(TheNodeId);
                }

                IsActive = false;
                State = 10;
                TheNodeId = 0;
                _typoOfCurrentBootload = TypeOfBootload.Unknown;
            }
        }

        /// <summary>
        /// Builds the batch table: one row per firmware file that at least one node on the given
        /// bus accepts. Each row has buttons posting "UAC,file" or "DAC,file" to control 91, the
        /// batch form that StartBootloadFromString parses. It returns an empty builder when the
        /// folder is missing or empty, and the text "Error, No file" after any exception.
        /// </summary>
        public StringBuilder GetHtmlBootloaderAllCompatibleInfoV2(CANOpen localCanOpen)
        {
           
            var returnStr = new StringBuilder();
            try
            {
                string[] fileEntries = null;
                // Firmware files are listed from the user firmware folder; with no folder,
                // fileEntries stays null and no table is written.
                string directory = _compasMonitoringGlobals.GetFullPathUser("\\firmware\\");
                if (Directory.Exists(directory))
                {
                    fileEntries = Directory.GetFiles(directory);
                }

                if (fileEntries != null && fileEntries.Length != 0)
                {
                    returnStr.Append("<table class=\"table table-condensed table-responsive\">");
                    returnStr.Append("<tr><th colspan='3'>Physical Channel: CAN" + localCanOpen.CANDriverID + "</th></tr>");
                    returnStr.Append("<tr>");
                    returnStr.Append("<th>Available Update File</th>");
                    returnStr.Append("<th></th>");
                    returnStr.Append("<th></th>");
                    returnStr.Append("</tr>");
                    // Reduces each full path to the name relative to the firmware folder by
                    // cutting the folder path's length off the front. For example, the folder path
                    // followed by "node.txt" becomes "node.txt".
                    for (int currentFileEntry = 0; currentFileEntry < fileEntries.Length; currentFileEntry++)
                    {
                        fileEntries[currentFileEntry] = fileEntries[currentFileEntry].Substring(
                            _compasMonitoringGlobals.GetFullPathUser("\\firmware\\").Length);
                    }
                    // Enumerates the nodes under the dictionary's lock, the same object
                    // UpgradeOrDowngradeAllCompatibleNodes locks.
                    lock (localCanOpen.DicoCanOpenNode)
                    {
                        // Indexes of files that already have a row, so a file accepted by three
                        // nodes is listed once, under the first of them.
                        var filesDone = new List<int>();
                        foreach (CanOpenNode theNode in localCanOpen.DicoCanOpenNode.Values)
                        {
                            for (int currentFileEntry = 0; currentFileEntry < fileEntries.Length; currentFileEntry++)
                            {
                                if (filesDone.Contains(currentFileEntry) == false)
                                {
                                    if (
                                        theNode.IsCompatibleWithSoftware(
                                            fileEntries[currentFileEntry]))
                                    {
                                        returnStr.Append("<tr>");
                                        returnStr.Append("<td>");

                                        returnStr.Append(fileEntries[currentFileEntry] + "  ");
                                        returnStr.Append("</td><td>");

                                        filesDone.Add(currentFileEntry);
                                        returnStr.Append(
                                            HtmlV2Generic.ActionButton(
                                                "upgAll" + currentFileEntry,
                                                "ModifyValue('" + _compasMonitoringGlobals.Site.GetAbolutePath() + "/control_table/control/91','UAC,"
                                                + fileEntries[currentFileEntry] + "')",
                                                "Upgrade All Compatible"));
                                        
                                        
                                        returnStr.Append("</td><td>");
                                         returnStr.Append(
                                            HtmlV2Generic.ActionButton(
                                                "upgAll" + currentFileEntry,
                                                "ModifyValue('" + _compasMonitoringGlobals.Site.GetAbolutePath()  + "/control_table/control/91','DAC,"
                                                + fileEntries[currentFileEntry] + "')",
                                                "Downgrade All Compatible"));
                                        returnStr.Append("</td>");
                                        returnStr.Append("</tr>");
                                    }
                                }
                            }
                        }
                    }
                    returnStr.Append("</table>");
                    returnStr.Append("<br/>");
                }

            }
            catch (Exception e)
            {
                _compasMonitoringGlobals.Debug.DebugStringsExceptions.AddException(e);
                // Whatever was built before the error is kept ahead of the message.
                returnStr.Append("Error, No file");
            }
            return returnStr;
        }

        /// <summary>
        /// Builds the per-node table for the given bus: for each node, one row per firmware file it
        /// accepts. Each row has a Start Upgrade button posting "nodeId,file" to control 91, the
        /// single-node form of StartBootloadFromString. The header is written even when no file
        /// exists, and nodes with no compatible file get no row.
        /// </summary>
        public StringBuilder GetHtmlBootloaderNodeInfoV2(CANOpen localCanOpen)
        {
            var returnStr = new StringBuilder();
            try
            {
                string[] fileEntries = null;
                string directory = _compasMonitoringGlobals.GetFullPathUser("\\firmware\\");
                if (Directory.Exists(directory))
                {
                    fileEntries = Directory.GetFiles(directory);
                }

                returnStr.Append("<table class=\"table table-condensed table-responsive\">");
                returnStr.Append("<colgroup>");
                returnStr.Append("<col class = 'td_id'>");
                returnStr.Append("<col class = 'td_name'>");
                returnStr.Append("<col>");
                returnStr.Append("<col>");

                returnStr.Append("</colgroup>");

                returnStr.Append("<tr><th colspan = '4'>Physical Channel: CAN" + localCanOpen.CANDriverID + "</th></tr>");

                returnStr.Append("<tr>");
                returnStr.Append("<th>Node ID</th>");
                returnStr.Append("<th>Actual SW Info</th>");
                returnStr.Append("<th>Available Upgrade File</th>");
                returnStr.Append("<th>Command</th>");
                returnStr.Append("</tr>");

                if (fileEntries != null)
                {
                    for (int currentFileEntry = 0; currentFileEntry < fileEntries.Length; currentFileEntry++)
                    {
                        fileEntries[currentFileEntry] = fileEntries[currentFileEntry].Substring(
                            _compasMonitoringGlobals.GetFullPathUser("\\firmware\\").Length);
                    }
                }

                lock (localCanOpen.DicoCanOpenNode)
                {
                    foreach (CanOpenNode theNode in localCanOpen.DicoCanOpenNode.Values)
                    {

                        // Only the node's first row shows its id and software info; later rows put
                        // one blank cell across both columns. For example, a node 5 accepting two
                        // files yields a row with 5 and its info, then a row starting with the
                        // spanning blank cell.
                        bool idDone = false;

                        if (fileEntries != null)
                        {
                            for (int currentFileEntry = 0; currentFileEntry < fileEntries.Length; currentFileEntry++)
                            {

                                if (theNode.IsCompatibleWithSoftware(fileEntries[currentFileEntry]))
                                {
                                    returnStr.Append("<tr>");
                                    if (idDone == false)
                                    {
                                        idDone = true;
                                        returnStr.Append("<td>" + theNode.MyNodeId.ToString(CompasStaticVars.TheCultureInfo) + "</td>");
                                        returnStr.Append("<td>" + theNode.SwInfo + "</td>");
                                    }
                                    else
                                    {
                                        returnStr.Append("<td class='td-help' colspan='2'/>");
                                    }

                                    returnStr.Append("<td>");
                                    returnStr.Append(fileEntries[currentFileEntry]);
                                    returnStr.Append("</td>");
                                    returnStr.Append("<td>");
                                    returnStr.Append(
                                        HtmlV2Generic.ActionButton(
                                            "upgNode" + localCanOpen.CANDriverID + theNode.MyNodeId,
                                            "ModifyValue('" + _compasMonitoringGlobals.Site.GetAbolutePath() + "/control_table/control/91','"
                                            + theNode.MyNodeId.ToString(CompasStaticVars.TheCultureInfo) + "," + fileEntries[currentFileEntry] + "')",
                                            "Start Upgrade"));


                                    returnStr.Append("</td>");
                                    returnStr.Append("</tr>");
                                }
                            }
                        }
                    }
                    returnStr.Append("</table>");
                }
            }
            catch (Exception e)
            {
                _compasMonitoringGlobals.Debug.DebugStringsExceptions.AddException(e);
                returnStr.Append("Error, No file");
            }
            return returnStr;
        }

        /// <summary>
        /// The progress of the bootload as one line of text (the tools' console prints it): the
        /// node, the lines sent of the file's total, the file and the state.
        /// </summary>
        public string GetProgressInfo()
        {
            return "Node " + TheNodeId.ToString(CompasStaticVars.TheCultureInfo) + ": line "
                   + LineToSend.ToString(CompasStaticVars.TheCultureInfo) + "/"
                   + _theListStrucDataHex.Count.ToString(CompasStaticVars.TheCultureInfo) + " of " + _filename
                   + ", state " + State.ToString(CompasStaticVars.TheCultureInfo);
        }

        /// <summary>
        /// Status table of the current or last bootload; while one is active it also offers a
        /// Cancel link posting 1 to control 92. Lines sent is LineToSend over the record count, and
        /// the queue row shows the position within a batch.
        /// </summary>
        public StringBuilder GetHtmlBootloaderStatusInfoV2()
        {
            var returnStr = new StringBuilder("<table class=\"table table-condensed table-responsive\">");
            returnStr.Append("<tr>");
            returnStr.Append("<td>Bootloader Actif</td>");
            returnStr.Append("<td>" + IsActive.ToString(CompasStaticVars.TheCultureInfo));
            if (IsActive)
            {
                returnStr.Append(" <a href='#' onclick=\"ModifyValueAndReloadPage('/site/" + _compasMonitoringGlobals.Site.Id
                                 + "/control_table/control/92','1')\">Cancel</a>");
            }

            returnStr.Append("</td>");
            returnStr.Append("</tr>");

            returnStr.Append("<tr>");
            returnStr.Append("<td>Node</td>");
            returnStr.Append("<td>" + TheNodeId.ToString(CompasStaticVars.TheCultureInfo) + "</td>");
            returnStr.Append("</tr>");

            returnStr.Append("<tr>");
            returnStr.Append("<td>Line Sent /Total Line </td>");
            returnStr.Append("<td>" + LineToSend.ToString(CompasStaticVars.TheCultureInfo) + "/"
                                    + _theListStrucDataHex.Count.ToString(CompasStaticVars.TheCultureInfo) + "</td>");
            returnStr.Append("</tr>");

            returnStr.Append("<tr>");
            returnStr.Append("<td>File Name</td>");
            returnStr.Append("<td>" + _filename + "</td>");
            returnStr.Append("</tr>");

            returnStr.Append("<tr>");
            returnStr.Append("<td>State</td>");
            returnStr.Append("<td>" + State.ToString(CompasStaticVars.TheCultureInfo) + "</td>");
            returnStr.Append("</tr>");

            returnStr.Append("<tr>");
            returnStr.Append("<td>Bootload task queue</td>");
            returnStr.Append("<td>" + _currentBootload.ToString(CompasStaticVars.TheCultureInfo) + "/"
                             + _numberOfBootloads.ToString(CompasStaticVars.TheCultureInfo) + "</td>");
            returnStr.Append("</tr>");
            returnStr.Append("</table>");
            return returnStr;
        }

        /// <summary>
        /// Process the message.
        /// </summary>
        /// <param name="myMsg">
        /// Message to process.
        /// </param>
        public void ProcessMessage(CanMsg myMsg)
        {
            // Only the frame-level kind is driven from received frames; for the CANopen kinds the
            // node object does the transfer.
            if (_typoOfCurrentBootload != TypeOfBootload.BePic)
            {
                return;
            }

            // Frames are ignored for a known node that is not flagged NodeIsNotLss, or whose
            // software info starts with that prefix.
            if (_canOpen.DicoCanOpenNode.ContainsKey(TheNodeId))
            {
                if (!_canOpen.DicoCanOpenNode[TheNodeId].NodeIsNotLss || _canOpen.DicoCanOpenNode[TheNodeId].SwInfo.StartsWith("SOFT 000141"))
                {
                    return;
                }
            }


            // A 0x6FB frame in the middle of an exchange restarts it from step 0 and the first
            // record, so the whole file is sent again. Case 0 below then handles that same frame
            // at once.
            if (State != 0 && State != 99)
            {
                if (myMsg.Id == 0x6FB)
                {
                    State = 0;
                    LineToSend = 0;
                }
            }

            switch (State)
            {
                // Step 0 answers 0x6FB with command 0 at upper address 0xF0 and moves to step 1.
                // It does so only while active, so a 0x6FB seen when idle is ignored.
                case 0:
                    if (myMsg.Id == 0x6FB)
                    {
                        if (IsActive)
                        {
                            StructTheCommand theControl = new StructTheCommand
                                                              {
                                                                  AdressLow = 0,
                                                                  AdressHigh = 0,
                                                                  AdressUpper = 0xF0
                                                              };
                            theControl.ControlBits = 21;
                            theControl.DataA = 0;
                            theControl.DataB = 0;
                            theControl.Command = 0x00;
                            SendMessageControl(theControl);
                            State = 1;
                        }
                    }

                    break;

                // Step 1 answers a 0x6FE reply with an empty 0x6FF request.
                case 1:
                    if (myMsg.Id == 0x6FE)
                    {
                        GetMessageData();
                        State = 2;
                    }

                    break;
                // Step 2 answers each 8-byte reply with a single 0xFF data byte. An empty reply
                // ends this step, resets the checksum (command 2) and moves to step 3.
                case 2:
                    if (myMsg.Id == 0x6FE)
                    {
                        if (myMsg.Length == 8)
                        {
                            byte[] demo = { 0xFF };
                            SendMessageData(demo);
                        }
                        else if (myMsg.Length == 0)
                        {
                            State = 3;
                            SendResetChescksum();
                        }
                    }

                    break;
                // Step 3 sends the address of the current record before its data.
                case 3:
                    if (myMsg.Id == 0x6FE)
                    {
                        SendAdress(LineToSend);
                        State = 5;
                    }

                    break;
                // Step 4 follows a record whose successor is not contiguous, so a new address is
                // sent first. Once every record is sent, the checksum step starts instead.
                case 4:
                    if (myMsg.Id == 0x6FE)
                    {
                        if (LineToSend == _theListStrucDataHex.Count)
                        {
                            ProcessEndUpload();
                        }
                        else
                        {
                            SendAdress(LineToSend);
                            State = 5;
                        }
                    }

                    break;
                // Step 5 sends the current record's data and moves to step 4 only when the next
                // record does not follow on. For example, records at 0x0001F8 and 0x000200 are 8
                // apart, so the step stays 5 and the second record goes out with no new address. A
                // gap between records sends the step to 4.
                case 5:
                    if (myMsg.Id == 0x6FE)
                    {
                        if (LineToSend == _theListStrucDataHex.Count)
                        {
                            ProcessEndUpload();
                        }
                        else
                        {
                            SendMessageData(_theListStrucDataHex[LineToSend].Data);
                            // NextAdressFollow is true for the last record, so the step stays 5
                            // after it. The next reply then finds LineToSend equal to the count
                            // and starts ProcessEndUpload.
                            State = NextAdressFollow(LineToSend) ? 5 : 4;

                            LineToSend++;
                        }
                    }

                    break;
                // Step 6 follows the checksum command and sends command 0 at 0xF0 again. Step 7
                // then requests data, and step 8 reads the result.
                case 6:
                    if (myMsg.Id == 0x6FE)
                    {
                        StructTheCommand theControl = new StructTheCommand { AdressLow = 0, AdressHigh = 0, AdressUpper = 0xF0 };
                        theControl.ControlBits = 21;
                        theControl.Command = 0x00;
                        theControl.DataA = 0;
                        theControl.DataB = 0;
                        SendMessageControl(theControl);
                        State = 7;
                    }

                    break;
                case 7:
                    if (myMsg.Id == 0x6FE)
                    {
                        GetMessageData();
                        State = 8;
                    }

                    break;
                case 8:
                    if (myMsg.Id == 0x6FE)
                    {
                        // A first data byte of 0 counts as success; any other value is logged as
                        // finalized with errors. Both paths send the reset command twice and end
                        // the bootload.
                        if (myMsg.Data[0] == 0)
                        {
                            _compasMonitoringGlobals.Site.AddEvent(
                                new ElementEvent(
                                    0,
                                    new StrPtrEventName(
                                        CStr.Event.CANBusBootloaderFinalized, StrPtr.New((_filename + " on node " + TheNodeId))),
                                    CStr.Gen.Inventory,
                                    CStr.Gen.CanBus,
                                    SeverityType.None,
                                    EventType.Information));

                            SendResetDevice();
                            SendResetDevice();
                            EndTheBootload();
                        }
                        else
                        {
                            _compasMonitoringGlobals.Site.AddEvent(
                                new ElementEvent(
                                    0,
                                    new StrPtrEventName(
                                        CStr.Event.CANBusBootloaderFinalizedWithErrors, StrPtr.New((_filename + " on node " + TheNodeId))),
                                    CStr.Gen.Inventory,
                                    CStr.Gen.CanBus,
                                    SeverityType.None,
                                    EventType.Information));

                            SendResetDevice();
                            SendResetDevice();
                            EndTheBootload();
                            // A bootload finalized with errors ends in 99, as a cancelled one; a
                            // finalized one keeps EndTheBootload's 10.
                            State = 99;
                        }

                        // Idle again whatever the outcome, so the next command is accepted.
                        TheNodeId = 0;
                        IsActive = false;
                    }

                    break;

                default:
                    return;
            }
        }

        /// <summary>
        /// Config a bootload
        /// </summary>
        /// <param name="value">config string with value = "nodeID,fileName"</param>
        /// <param name="newCanOpen">pointeur on the can bus targeted</param>
        /// <returns>Result of the config command</returns>
        public SetValueCode StartBootloadFromString(string value, CANOpen newCanOpen)
        {
            // Accepted forms are "id,file" for one node, "F,file" for node 0, "FTI<id>,file"
            // forcing BeTi, and "UAC,file" or "DAC,file" for a batch. The file must exist in the
            // user firmware folder. A command arriving while a bootload is active is refused with
            // CommandCanceled. For example, "5,app.txt" with node 5 on the bus starts a BePic
            // bootload of node 5.
            if (IsActive)
            {
                return SetValueCode.CommandCanceled;
            }

            // Stored before the checks, so even a rejected command replaces the bus used by later
            // calls.
            _canOpen = newCanOpen;

            // Anything but exactly one comma is rejected, including a file name that itself
            // contains a comma.
            string[] values = value.Split(',');

            // Check that syntax is "nodeIdList, file"
            if (values.Length != 2)
            {
                return SetValueCode.BadArgument;
            }

            string file = values[1];

            if (File.Exists(_compasMonitoringGlobals.GetFullPathUser("\\firmware\\" + file)) == false)
            {
                return SetValueCode.BadArgument;
            }

            WaitBeforeBeingDetectedByLss = false;

            _typoOfCurrentBootload = TypeOfBootload.Unknown;
            byte nodeId = 0;

            // special case for Test Fail Node Id Should contains FTI
            if (values[0].StartsWith("FTI", StringComparison.OrdinalIgnoreCase))
            {
                // Reads the id after the three-letter prefix with the bounds 0 and 128, then
                // normalizes the tag so the switch matches whatever case was used. For example,
                // "fti7" becomes node 7 with tag "FTI".
                SomeFunctions.TryParseAndWriteUInt8(values[0].Substring(3), ref nodeId, 0, 128);
                values[0] = "FTI";
            }

            _numberOfBootloads = 1;
            _currentBootload = 1;

            switch (values[0])
            {
                // Node 0 always selects BePic in SelectTheProgrammer, and StartBootload then skips
                // the node reset.
                case "F":
                    nodeId = 0;
                    if (!StartBootload(nodeId, file))
                    {
                        return SetValueCode.CommandError;
                    }

                    break;
                case "FTI":
                    // special test for test fail.
                    _typoOfCurrentBootload = TypeOfBootload.BeTi;
                    if (!StartBootload(nodeId, file))
                    {
                        return SetValueCode.CommandError;
                    }

                    break;
                case "UAC":
                case "DAC":
                    // Queues every node that needs the change. This fails only if a batch is
                    // already pending or the file name holds no readable revision.
                    if (!UpgradeOrDowngradeAllCompatibleNodes(file, values[0] == "UAC"))
                    {
                        return SetValueCode.CommandError;
                    }

                    // When no node needs the change, CommandCanceled is returned and no thread
                    // starts.
                    if (_bootloadTasksQueue.Count > 0)
                    {
                        _numberOfBootloads = _bootloadTasksQueue.Count;
                        _threadAutomaticLaunchBootload = new Thread(ThreadCheckAndLaunchBootload) { Priority = ThreadPriority.Normal };
                        _threadAutomaticLaunchBootload.Start();
                        return SetValueCode.CommandExecuting;
                    }

                    return SetValueCode.CommandCanceled;
                default:
                    

                    // Check that the first part of the value, nodeIdList, contains a single CanID
                    // and get this CanId if so.
                    SomeFunctions.TryParseAndWriteUInt8(values[0], ref nodeId, 0, 128);


                    // Reached for a plain node id, which must belong to a node already on the bus.
                    if (_canOpen.DicoCanOpenNode.ContainsKey(nodeId) == false)
                    {
                        return SetValueCode.BadArgument;
                    }

                    if (!StartBootload(nodeId, file))
                    {
                        return SetValueCode.BadArgument;
                    }

                    break;
            }

            return SetValueCode.CommandExecuting;
        }

        #endregion Methods

        #region Struct StructDataHex

        /// <summary>
        /// One decoded record: the 24-bit load address split into upper, high and low bytes, plus
        /// up to 8 data bytes. StartBootload's CANopen path fills only Data, since its list only
        /// counts progress.
        /// </summary>
        private struct StructDataHex
        {
            #region Fields (4)

            public byte AdressHigh;

            public byte AdressLow;

            public byte AdressUpper;

            public byte[] Data;

            #endregion Fields
        }

        #endregion Struct StructDataHex

        #region Struct StructTheCommand

        /// <summary>
        /// Fields of one 8-byte control frame. SendMessageControl packs them as low, high and upper
        /// address, a zero byte, control bits, command and two data bytes.
        /// </summary>
        private struct StructTheCommand
        {
            #region Fields (7)

            public byte AdressHigh;

            public byte AdressLow;

            public byte AdressUpper;

            public byte Command;

            public byte ControlBits;

            public byte DataA;

            public byte DataB;

            #endregion Fields
        }

        #endregion Struct StructTheCommand

        #region Enums (1)

        /// <summary>
        /// BePic is the frame-level exchange run by ProcessMessage, while BeTi and CaAcan are
        /// handed to the CANopen node object. Unknown means none is running or the kind is still to
        /// be chosen.
        /// </summary>
        private enum TypeOfBootload
        {
            Unknown = 0,
            BePic = 1,
            BeTi = 2,
            CaAcan = 10
        }

        #endregion Enums

        #region Methods (18)

        // Private Methods (11) 

        private short CalculateCheckSum()
        {
            // Adds every data byte of every record into a 16-bit sum, record by record. For
            // example, two records holding 0x10 and 0x20 give 0x0030.
            short checkSumLong = 0;
            for (int i = 0; i < _theListStrucDataHex.Count; i++)
            {
                short checkSumStrucData = 0;
                for (int j = 0; j < _theListStrucDataHex[i].Data.Length; j++)
                {
                    checkSumStrucData += _theListStrucDataHex[i].Data[j];
                }

                checkSumLong += checkSumStrucData;
            }

            return checkSumLong;
        }

        /// <summary>
        /// Records node, file and kind only; callers set IsActive and State themselves.
        /// </summary>
        private void ConfigBootloader(string textfile, byte nodeId, TypeOfBootload typeOfBootload)
        {
            TheNodeId = nodeId;
            _filename = textfile;
            _typoOfCurrentBootload = typeOfBootload;
        }

        /// <summary>
        /// Parses an Intel HEX text file from the firmware folder into _theListStrucDataHex. Every
        /// line must start with ':' and pass BootloaderHelper.LineIsValid, or the whole file is
        /// refused with false. On refusal, the list keeps the records read so far.
        /// </summary>
        private bool DecodeTxtFile(string textfile)
        {
            _theListStrucDataHex = new List<StructDataHex>();

            // One struct is reused for every record. Being a value type, each Add stores a copy,
            // and each record gets its own new Data array.
            StructDataHex theData = new StructDataHex();
            using (var sr = new StreamReader(_compasMonitoringGlobals.GetFullPathUser("\\firmware\\" + textfile)))
            {
                // Upper address byte set by the last type-4 record and applied to every following
                // record; it is 0 until the first one.
                byte adressUpper = 0;
                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    if (line.StartsWith(":", StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (!BootloaderHelper.LineIsValid(line))
                        {
                            sr.Close();
                            return false;
                        }

                        // Record type from characters 7 and 8, after the length at 1–2 and the
                        // address at 3–6.
                        byte kindOfRecord = Convert.ToByte(line.Substring(7, 2), 16);

                        if (kindOfRecord == 4)
                        {
                            // Type 4 carries a 16-bit upper address in characters 9–12; only its
                            // low byte, characters 11–12, is kept.
                            adressUpper = Convert.ToByte(line.Substring(11, 2), 16);
                        }
                        else
                        {
                            // Every record type other than 4 is read as data.
                            theData.AdressUpper = adressUpper;
                            short i = 1;
                            byte lenghtData = Convert.ToByte(line.Substring(i, 2), 16);
                            // Lengths outside 1 to 8 refuse the file, since each record is sent as
                            // one CAN data frame, which holds at most 8 bytes.
                            if (lenghtData > 8 || lenghtData <= 0)
                            {
                                sr.Close();
                                return false;
                            }

                            // While the upper address is 0, every record must carry exactly 8
                            // bytes.
                            if (lenghtData != 8 && adressUpper == 0)
                            {
                                sr.Close();
                                return false;
                            }

                            i += 2;
                            theData.AdressHigh = Convert.ToByte(line.Substring(i, 2), 16);
                            i += 2;
                            theData.AdressLow = Convert.ToByte(line.Substring(i, 2), 16);
                            // Skips the 2-character record type, so data starts at character 9.
                            // For example, a line beginning ":08010000" gives length 8, high byte
                            // 0x01, low byte 0x00 and record type 0.
                            i += 4;
                            theData.Data = new byte[lenghtData];
                            for (int j = 0; j < lenghtData; j++)
                            {
                                theData.Data[j] = Convert.ToByte(line.Substring(i, 2), 16);
                                i += 2;
                            }

                            // Only records with upper address 0x00, 0xF0 or 0x30 are kept; the
                            // others are parsed and dropped.
                            if (MustBeSent(theData.AdressUpper))
                            {
                                _theListStrucDataHex.Add(theData);
                            }
                        }
                    }
                    else
                    {
                        sr.Close();
                        return false;
                    }
                }

                sr.Close();
                return true;
            }
        }

        /// <summary>
        /// Empty frame with identifier 0x6FF, sent by ProcessMessage as the reply in steps 1 and 7.
        /// </summary>
        private void GetMessageData()
        {
            _canOpen.AddToPrioritySendMessageQueue(0x6FF, 0, null);
        }

        /// <summary>
        /// Upper address bytes whose records DecodeTxtFile keeps for sending; records with any
        /// other upper byte are skipped.
        /// </summary>
        private static bool MustBeSent(byte adressUp)
        {
			switch (adressUp)
			{
			case 0x00:
			case 0xF0:
			case 0x30:
				return true;

			default:
				return false;
			}
		}

        /// <summary>
        /// True when the next record starts exactly 8 bytes further on, and always true for the
        /// last record. A record shorter than 8 bytes still needs a gap of 8 for its successor to
        /// count as following.
        /// </summary>
        private bool NextAdressFollow(int line)
        {
            if (_theListStrucDataHex.Count - 1 == line)
            {
                return true;
            }

            // Address as one number: upper×65536 + high×256 + low. For example, upper 0x00, high
            // 0x01, low 0xF8 gives 504, so a next record at 512 follows on.
            int adress = _theListStrucDataHex[line].AdressUpper * 65536 + _theListStrucDataHex[line].AdressHigh * 256 + _theListStrucDataHex[line].AdressLow;
            int nextAdress = _theListStrucDataHex[line + 1].AdressUpper * 65536 + _theListStrucDataHex[line + 1].AdressHigh * 256 + _theListStrucDataHex[line + 1].AdressLow;
            return nextAdress == adress + 8;
        }

        /// <summary>
        /// Sends command 3 with the two's-complement negation of the checksum, low byte in DataA
        /// and high byte in DataB, then moves to step 6. For example, a sum of 0x0030 becomes
        /// 0xFFD0, sent as 0xD0 then 0xFF.
        /// </summary>
        private void ProcessEndUpload()
        {
            short checkSum = CalculateCheckSum();
            short toSend = (short)-checkSum;
            byte low = (byte)(toSend & 0xFF);
            byte high = (byte)((toSend >> 8) & 0xFF);
            StructTheCommand theControl = new StructTheCommand { AdressLow = 0, AdressHigh = 0, AdressUpper = 0 };
            theControl.ControlBits = 21;
            theControl.Command = 0x03; //Start Check CheckSum
            theControl.DataA = low;
            theControl.DataB = high;
            SendMessageControl(theControl);
            State = 6;
        }

        /// <summary>
        /// Control frame carrying the address of record num. Control bits are 21 for upper address
        /// 0x30 and 29 for any other.
        /// </summary>
        private void SendAdress(int num)
        {
            StructTheCommand theControl = new StructTheCommand
                                              {
                                                  AdressUpper = this._theListStrucDataHex[num].AdressUpper,
                                                  AdressHigh = this._theListStrucDataHex[num].AdressHigh,
                                                  AdressLow = this._theListStrucDataHex[num].AdressLow
                                              };
            if (_theListStrucDataHex[num].AdressUpper != 0x30)
            {
                theControl.ControlBits = 29;
            }
            else
            {
                theControl.ControlBits = 21;
            }

            this.SendMessageControl(theControl);
        }

        /// <summary>
        /// Every control frame is 8 bytes on identifier 0x6FC and goes through the bus's priority
        /// send queue, as the data and request frames do.
        /// </summary>
        private void SendMessageControl(StructTheCommand theCommand)
        {
            byte[] data = new byte[8];
            data[0] = theCommand.AdressLow;
            data[1] = theCommand.AdressHigh;
            data[2] = theCommand.AdressUpper;
            data[3] = 0;
            data[4] = theCommand.ControlBits;
            data[5] = theCommand.Command;
            data[6] = theCommand.DataA;
            data[7] = theCommand.DataB;

            _canOpen.AddToPrioritySendMessageQueue(0x6FC, 8, data);
        }

        /// <summary>
        /// Data frame on identifier 0x6FD whose length is that of the array.
        /// </summary>
        private void SendMessageData(byte[] data)
        {
            _canOpen.AddToPrioritySendMessageQueue(0x6FD, (byte)data.Length, data);
        }

        /// <summary>
        /// Command 2 with no address or data, sent by ProcessMessage before the first address.
        /// </summary>
        private void SendResetChescksum()
        {
            StructTheCommand theControl = new StructTheCommand { AdressLow = 0, AdressHigh = 0, AdressUpper = 0 };
            theControl.ControlBits = 21;
            theControl.Command = 0x02;
            theControl.DataA = 0;
            theControl.DataB = 0;
            SendMessageControl(theControl);
        }

        /// <summary>
        /// Command 1 with no address or data, sent twice by ProcessMessage at the end of each
        /// bootload.
        /// </summary>
        private void SendResetDevice()
        {
            StructTheCommand theControl = new StructTheCommand { AdressLow = 0, AdressHigh = 0, AdressUpper = 0 };
            theControl.ControlBits = 21;
            theControl.Command = 0x01;
            theControl.DataA = 0;
            theControl.DataB = 0;
            SendMessageControl(theControl);
        }

        /// <summary>
        /// Chooses the kind from node and file. An unknown nonzero node gives Unknown, which makes
        /// StartBootload fail. Node 0 or a ".txt" file gives BePic, ".hex" gives BeTi, and any
        /// other extension gives CaAcan. For example, node 5 on the bus with "fw.bin" gives CaAcan.
        /// </summary>
        private TypeOfBootload SelectTheProgrammer(byte nodeId, string file)
        {
            if (nodeId != 0 && !_canOpen.DicoCanOpenNode.ContainsKey(nodeId))
            {
                return TypeOfBootload.Unknown;
            }

            if (nodeId == 0 || file.EndsWith(".txt", StringComparison.InvariantCultureIgnoreCase))
            {
                return TypeOfBootload.BePic;
            }

            if (file.EndsWith(".hex", StringComparison.InvariantCultureIgnoreCase))
            {
                return TypeOfBootload.BeTi;
            }

            return TypeOfBootload.CaAcan;
        }

        private bool StartBootload(byte nodeId, string file)
        {
            // A kind set before the call, as by the FTI command, overrides the choice from the
            // file.
            TypeOfBootload theTypeOfBootload = _typoOfCurrentBootload != TypeOfBootload.Unknown
                                                   ? _typoOfCurrentBootload
                                                   : SelectTheProgrammer(nodeId, file);
            switch (theTypeOfBootload)
            {
                case TypeOfBootload.BePic:

                    // BePic decodes the file first. On success, the exchange starts at step 0 with
                    // the first record, a nonzero node is reset, and a start event is logged;
                    // ProcessMessage then waits for the 0x6FB frame. On failure, false is returned
                    // and IsActive is left unchanged.
                    ConfigBootloader(file, nodeId, TypeOfBootload.BePic);
                    bool theResult = DecodeTxtFile(_filename);

                    if (theResult)
                    {
                        IsActive = true;
                        LineToSend = 0;
                        State = 0;
                        if (nodeId != 0)
                        {
                            this._canOpen.ResetNode(TheNodeId);
                        }

                        _compasMonitoringGlobals.Site.AddEvent(
                            new ElementEvent(
                                0,
                                new StrPtrEventName(
                                    CStr.Event.CANBusBootloaderStarted, StrPtr.New((_filename + " on node " + TheNodeId))),
                                CStr.Gen.Inventory,
                                CStr.Gen.CanBus,
                                SeverityType.None,
                                EventType.Information));

                        return true;
                    }

                    return false;

                case TypeOfBootload.CaAcan:
                case TypeOfBootload.BeTi:
                    // CaAcan and BeTi are marked active before the node is touched, so
                    // CancelBootloading can act on them. The node is put in bootload mode (true
                    // only for CaAcan), told to jump to its bootloader and, 3 seconds later, given
                    // the file. The calling thread blocks for those 3 seconds.
                    IsActive = true;
                    ConfigBootloader(file, nodeId, theTypeOfBootload);
                    CanOpenNode nodeToUpgrade = _canOpen.DicoCanOpenNode[nodeId];
                    nodeToUpgrade.SetInBootLoadMode(theTypeOfBootload == TypeOfBootload.CaAcan);
                    nodeToUpgrade.JumpToBootloader();
                    Thread.Sleep(3000);
                    nodeToUpgrade.UpgradeFirmware(_filename);
                    byte[] theLine = new byte[7];
                    LineToSend = 0;
                    // This list only sizes the progress display. An entry is added at each index
                    // that is a nonzero multiple of 7, so a 15-byte file gives 2 entries, at
                    // indexes 7 and 14.
                    _theListStrucDataHex = new List<StructDataHex>();
                    if (nodeToUpgrade.fileAsArray != null)
                    {
                        for (int i = 0; i < nodeToUpgrade.fileAsArray.Length; i++)
                        {
                            // Stops with false once a cancel clears IsActive.
                            if (!IsActive)
                            {
                                return false;
                            }

                            if ((i % 7 == 0) && (i > 0))
                            {
                                StructDataHex theStructDataHex = new StructDataHex();
                                theStructDataHex.Data = theLine;
                                _theListStrucDataHex.Add(theStructDataHex);
                                theLine[0] = nodeToUpgrade.fileAsArray[i];
                            }
                            else
                            {
                                theLine[i % 7] = nodeToUpgrade.fileAsArray[i];
                            }
                        }

                        // State 1 here only marks the CANopen transfer as started. ProcessMessage
                        // ignores these kinds, and the batch thread's reset check applies only to
                        // BePic.
                        State = 1;
                        return true;
                    }

                    return false;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Runs a batch on its own thread. Each task is started, then waited on with a check every
        /// 5 seconds until the bootload is over, no node is set and both wait flags are clear.
        /// Another 5 seconds pass before the next task, and at the end the progress fields are
        /// cleared for the status page.
        /// </summary>
        private void ThreadCheckAndLaunchBootload()
        {
            while (_bootloadTasksQueue.Count > 0)
            {
                var bootloadTask = _bootloadTasksQueue.Dequeue();
                if (!StartBootload(bootloadTask.BootloadCanId, bootloadTask.BootloadFile))
                {
                    // Clearing the node lets the wait loop end once nothing else holds it, so a
                    // failed start moves on to the next task.
                    TheNodeId = 0;
                }
                while (IsActive || WaitBeforeBeingDetectedByLss || TheNodeId != 0 || WaitBeforeTryingToLaunchNextBootload)
                {
                    Thread.Sleep(5000);
                    // A BePic node still at step 1 and flagged NodeIsNotLss after a 5-second wait
                    // is reset again, and the reset is logged as a lost one, since the exchange
                    // has not passed its first reply.
                    if (State == 1 && _canOpen.DicoCanOpenNode.ContainsKey(TheNodeId) && _canOpen.DicoCanOpenNode[TheNodeId].NodeIsNotLss
                        && _typoOfCurrentBootload == TypeOfBootload.BePic)
                    {
                        this._compasMonitoringGlobals.Debug.DebugStringsCan.AddString("Reset Msg Lost in bootloading : Resetting Node " + TheNodeId + " For Bootloader");
                        this._canOpen.ResetNode(TheNodeId);
                    }
                }

                // Counts the task for the status page's current/total display, even when its start
                // failed.
                ++_currentBootload;
                Thread.Sleep(5000);
            }

            // Runs once the queue is empty, including after a cancel. The status page then shows
            // no file and a 0/0 queue, and State returns to 0, replacing 10 or 99.
            LineToSend = 0;
            _theListStrucDataHex = new List<StructDataHex>();
            _filename = string.Empty;
            State = 0;
            _numberOfBootloads = 0;
            _currentBootload = 0;
        }

        /// <summary>
        /// Queues every compatible node whose current revision is older than the file's (upgrade)
        /// or newer (downgrade); a node at the same revision is not queued. It returns false only
        /// when a batch is already queued or the file name yields no revision. An exception while
        /// scanning is logged, and the method still returns true with whatever was queued.
        /// </summary>
        private bool UpgradeOrDowngradeAllCompatibleNodes(string file, bool isUpgrade)
        {
            if (_bootloadTasksQueue.Count > 0)
            {
                return false;
            }

            uint requestedMajor = 0;
            uint requestedMinor = 0;
            string requestedRemaining = string.Empty;
            if (!BootloaderHelper.GetRevisionFromFileName(file, ref requestedMajor, ref requestedMinor, ref requestedRemaining))
            {
                return false;
            }

            uint nodeMajor = 0;
            uint nodeMinor = 0;
            string nodeRemaining = string.Empty;
            try
            {
                // The nodes come from the first CANopen bus of the first CAN channel, not from the
                // bus passed to StartBootloadFromString.
                CANOpen theBus = _compasMonitoringGlobals.CANChannels[0].CANOpenChannels[0];
                Dictionary<uint, CanOpenNode> listOfNodeToUpgrade = theBus.DicoCanOpenNode;
                lock (listOfNodeToUpgrade)
                {
                    foreach (CanOpenNode aNodeToUpgrade in listOfNodeToUpgrade.Values)
                    {
                        if (aNodeToUpgrade.IsCompatibleWithSoftware(file))
                        {
                            string currentSw = aNodeToUpgrade.SwInfo;
                            // The node's revision is read from its software info and compared with
                            // the file's. A negative result queues the node for an upgrade and a
                            // positive one for a downgrade.
                            BootloaderHelper.GetSWRevisionFromString(ref currentSw, ref nodeMajor, ref nodeMinor, ref nodeRemaining);
                            if (isUpgrade)
                            {
                                if (BootloaderHelper.CompareRevisionGlobal(nodeMajor, nodeMinor, nodeRemaining, requestedMajor, requestedMinor, requestedRemaining) < 0)
                                {
                                    _bootloadTasksQueue.Enqueue(new BootloadTask((byte)aNodeToUpgrade.MyNodeId, file));
                                }
                            }
                            else
                            {
                                if (BootloaderHelper.CompareRevisionGlobal(nodeMajor, nodeMinor, nodeRemaining, requestedMajor, requestedMinor, requestedRemaining) > 0)
                                {
                                    _bootloadTasksQueue.Enqueue(new BootloadTask((byte)aNodeToUpgrade.MyNodeId, file));
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _compasMonitoringGlobals.Debug.DebugStringsExceptions.AddException(ex);
            }

            return true;
        }

        #endregion Methods
    }
}
