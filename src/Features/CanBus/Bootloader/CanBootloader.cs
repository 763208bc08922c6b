/*
 * Runs firmware updates of CAN bus nodes, from a "target,file" command string down to the frames
 * sent on the bus. StartBootloadFromString parses the command and picks a kind of bootload, either
 * from an explicit FTI prefix or from the file extension through SelectTheProgrammer.
 * StartBootload then takes one of two routes: for text files it decodes the records for the local
 * PIC-style state machine, and for other types it hands the file to the node's own upgrade
 * objects. For text files, ProcessMessage advances State on each CAN message it is given and
 * queues control and data frames on the CAN manager's priority send queue until the checksum is
 * sent and the node is reset. For "all compatible" requests, qualifying nodes are queued and a
 * background thread launches them one by one, polling the shared flags IsActive, TheNodeIdMulti
 * and the two wait flags; the HTML builders read the same state.
 */
namespace ZalmeMex.Features.CanBus.Bootloader
{
using System;
using System.Collections.Generic;


using System.IO;

using System.Text;
using System.Threading;
using ZalmeMex.CStr;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Features.CanOpen;
using ZalmeMex.Features.Feature;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.Threads;
using ZalmeMex.Features.Trace;
using ZalmeMex.Elements;

using ZalmeMex.Autopsy.TAutopsyTrace;
using ZalmeMex.Procolecommun;
using ZalmeMex.Features.Html;

public class CanBootloader : CompasFeature
{
	/// <summary>
	/// One kept data record of the text hex file: three address bytes, where AdressUpper comes from
	/// the last 04 record, plus 1 to 8 data bytes, as built by DecodeTxtFile.
	/// </summary>
	private struct StructDataHex
	{
		public byte AdressHigh;
		public byte AdressLow;
		public byte AdressUpper;
		public byte[] Data;
	}

	/// <summary>
	/// Fields of an 8-byte control frame; SendMessageControl lays them out as low, high and upper
	/// address, a zero byte, control bits, command, DataA and DataB.
	/// </summary>
	private struct StructTheCommand
	{
		public byte AdressHigh;
		public byte AdressLow;
		public byte AdressUpper;
		public byte Command;
		public byte ControlBits;
		public byte DataA;
		public byte DataB;
	}

	/// <summary>
	/// Unknown (0) means "not chosen yet": StartBootload falls back to SelectTheProgrammer whenever
	/// _typoOfCurrentBootload holds Unknown.
	/// </summary>
	public enum TypeOfBootload
	{
	    Unknown = 0,
        BePic,
        BeTi,
        Eafu,
        CaAcan = 10
	}

	/// <summary>
	/// Pending node/file tasks, filled by UpgradeOrDowngradeAllCompatibleNodes and drained by
	/// ThreadCheckAndLaunchBootload; while it is non-empty, SiteAlarmActive stays true.
	/// </summary>
	private readonly Queue<BootloadTask> _bootloadTasksQueue = new Queue<BootloadTask>();

	private string _filename;

	/// <summary>
	/// Set by StartBootload and cleared by EndTheBootload, CancelBootloading or a failed text
	/// decode; StartBootloadFromString refuses new commands while it is true, and the launch thread
	/// waits on it.
	/// </summary>
	public bool IsActive;

	/// <summary>
	/// Index into _theListStrucDataHex of the next record to send; the BePic progress text shows it
	/// against the record count.
	/// </summary>
	public int LineToSend;

	/// <summary>
	/// Step of the ProcessMessage state machine (0 to 8); EndTheBootload sets 10 and a finished
	/// text transfer leaves 99.
	/// </summary>
	public int State;
	/// <summary>
	/// Node being programmed; 0 when idle, after cancel or end, and for an "F" launch, which runs
	/// without a node id.
	/// </summary>
	public uint TheNodeIdMulti;
	private TypeOfBootload _typoOfCurrentBootload;
	/// <summary>
	/// Public flag reset to false by every start command; the launch thread keeps waiting while it
	/// is true.
	/// </summary>
	public bool WaitBeforeBeingDetectedByLss;

	/// <summary>
	/// Manager passed to the last StartBootloadFromString call; CancelBootloading sets it to null,
	/// after which GetBusyNode returns null.
	/// </summary>
	private CanOpenMgr canOpenMgr;

	/// <summary>
	/// Shown as "current/total" in the status table; a single launch reads 1/1, and UAC/DAC set the
	/// total to the queue length.
	/// </summary>
	private int _currentBootload;
	private int _numberOfBootloads;
	private List<StructDataHex> _theListStrucDataHex;
	/// <summary>
	/// Public flag that also holds the launch thread in its wait loop while true.
	/// </summary>
	public bool WaitBeforeTryingToLaunchNextBootload;

	private Thread _threadAutomaticLaunchBootload;

	/// <summary>
	/// Returns null when no manager is set or when TheNodeIdMulti is not in the node dictionary,
	/// for example 0 after a cancel or an end.
	/// </summary>
	public CanOpenNode GetBusyNode()
	{
		return canOpenMgr == null || !canOpenMgr.DicoCanOpenNode.Contains(TheNodeIdMulti) ? null : canOpenMgr.DicoCanOpenNode[TheNodeIdMulti];
	}


	/// <summary>
	/// True while a transfer runs or tasks are still queued; this is the value alarm 5 reads
	/// through IsBootloadAlarmActive.
	/// </summary>
	public Boolean SiteAlarmActive
	{
		get { return (IsActive || this._bootloadTasksQueue.Count > 0); }
	}

	/// <summary>
	/// Does nothing when idle. For the node-driven types it stops the node's segment transmission
	/// and its EAFU bootloader when present; for BePic only the local state is cleared. The queue
	/// counters are left as they are.
	/// </summary>
	public void CancelBootloading()
	{
		if (!IsActive)
			return;
		// The queue is cleared first so that the launch thread's outer loop ends once its current
		// wait is released.
		_bootloadTasksQueue.Clear();
		if (_typoOfCurrentBootload == TypeOfBootload.CaAcan || _typoOfCurrentBootload == TypeOfBootload.BeTi || _typoOfCurrentBootload == TypeOfBootload.Eafu)
		{
			if (canOpenMgr.DicoCanOpenNode.Contains(TheNodeIdMulti))
			{
				var node = canOpenMgr.DicoCanOpenNode[TheNodeIdMulti];
				if (node.OdNewFirmwareObject != null)
				{
					node.OdNewFirmwareObject.TerminateSegmentTransmission();
				}
				if (node.BootLoaderEafu != null)
				{
					node.BootLoaderEafu.Cancel();
				}
			}
		}
		// Zeroing the node id and IsActive lets the launch thread's wait loop finish, as long as
		// both wait flags are also false.
		TheNodeIdMulti = 0;
		canOpenMgr = null;
		IsActive = false;
		State = 0;
		_typoOfCurrentBootload = TypeOfBootload.Unknown;
	}

	/// <summary>
	/// Normal completion. For node-driven types the node leaves bootloader mode and is removed from
	/// the manager's dictionary. Unlike CancelBootloading it keeps canOpenMgr and sets State to 10.
	/// </summary>
	public void EndTheBootload()
	{
		if (!IsActive)
			return;
		if (_typoOfCurrentBootload == TypeOfBootload.CaAcan || _typoOfCurrentBootload == TypeOfBootload.BeTi || _typoOfCurrentBootload == TypeOfBootload.Eafu)
		{
			canOpenMgr.DicoCanOpenNode[TheNodeIdMulti].BootloaderMode = false;
			canOpenMgr.RemoveCanOpenNode(TheNodeIdMulti);
		}
		IsActive = false;
		State = 10;
		TheNodeIdMulti = 0;
		_typoOfCurrentBootload = TypeOfBootload.Unknown;
	}

	public StringBuilder GetHtmlBootloaderAllCompatibleInfoV2(CanOpenMgr localCanOpenMgr)
	{
		var myString = new StringBuilder();
		try
		{
			//------------------------------
			// firmware files
			//------------------------------
			string pathname = CompasGlobals.FileMgr.GetFullPathUser("\\firmware\\");
			string[] wFiles = null;
			if (Directory.Exists(pathname))
			{
				wFiles = Directory.GetFiles(pathname);
			}

			// A missing or empty firmware folder returns an empty builder with no table at all.
			if (wFiles == null || wFiles.Length <= 0)
				return myString;

			//------------------------------
			// Table
			//------------------------------
			myString.Append("<table class=\"table table-condensed table-responsive\">");
			myString.Append("<tr><th colspan='3'>Physical Channel: CAN</th></tr>");
			myString.Append("<tr>");
			myString.Append("<th>Available Update File</th>");
			myString.Append("<th></th>");
			myString.Append("<th></th>");
			myString.Append("</tr>");

			//------------------------------

			// remove path part
			for (int i = 0; i < wFiles.Length; i++)
			{
				// Cuts the folder prefix so only the file name remains, the form that
				// StartBootloadFromString appends to "\firmware\" again.
				wFiles[i] = wFiles[i].Substring(CompasGlobals.FileMgr.GetFullPathUser("\\firmware\\").Length);
			}


			//------------------------------
			// Loop in nodes
			//------------------------------
			CanOpenNode[] theNodes = localCanOpenMgr.DicoCanOpenNode.ItemsCopyCached;
			// Holds file indexes, not node ids: a file already listed for one node is skipped for
			// later nodes, so each compatible file appears once.
			var updatedNodeList = new List<int>();
			foreach (CanOpenNode theNode in theNodes)
			{
				//------------------------------
				// loop in files
				//------------------------------
				for (int indexfile = 0; indexfile < wFiles.Length; indexfile++)
				{
					if (!updatedNodeList.Contains(indexfile) && theNode.IsCompatibleWithSoftware(wFiles[indexfile]))
					{
						myString.Append("<tr>");
						myString.Append("<td>");
						myString.Append(wFiles[indexfile] + "  ");

						//---------------------------------------------
						// upgrade button
						//---------------------------------------------
						myString.Append("</td><td>");

						updatedNodeList.Add(indexfile);
						myString.Append(HtmlV2Generic.ActionButton("upgAll" + indexfile,
							"ModifyValue('" + CompasGlobals.Site.GetAbsolutePath() + "/control_table/control/91','UAC," +
							wFiles[indexfile] + "')", "Upgrade All Compatible"));


						//---------------------------------------------
						// downgrade button
						//---------------------------------------------
						myString.Append("</td><td>");

						myString.Append(HtmlV2Generic.ActionButton("upgAll" + indexfile,
							"ModifyValue('" + CompasGlobals.Site.GetAbsolutePath() + "/control_table/control/91','DAC," +
							wFiles[indexfile] + "')", "Downgrade All Compatible"));

						//------------------------------

						myString.Append("</td>");
						myString.Append("</tr>");
					}
				}
			}



			myString.Append("</table>");
			myString.Append("<br/>");
			//------------------------------
		}
		catch (Exception ex)
		{
			CompasGlobals.LogMgr.LogStringsExceptions.Exception(ex);
			myString.Append("Error, No file");
		}
		return myString;
	}

	public StringBuilder GetHtmlBootloaderNodeInfoV2(CanOpenMgr localCanOpenMgr)
	{
		var myString = new StringBuilder();
		try
		{
			//------------------------------
			// firmware files
			//------------------------------
			string pathname = CompasGlobals.FileMgr.GetFullPathUser("\\firmware\\");
			string[] wFiles = null;
			if (Directory.Exists(pathname))
			{
				wFiles = Directory.GetFiles(pathname);
			}


			//------------------------------
			// Table
			//------------------------------
			myString.Append("<table class=\"table table-condensed table-responsive\">");

			//---------------------------------------------
			// colgroup
			//---------------------------------------------
			myString.Append("<colgroup>");
			myString.Append("<col class = 'td_id'>");
			myString.Append("<col class = 'td_name'>");
			myString.Append("<col>");
			myString.Append("<col>");
			myString.Append("</colgroup>");

			myString.Append("<tr><th colspan = '4'>Physical Channel: CAN</th></tr>");
			myString.Append("<tr>");
			myString.Append("<th>Node ID</th>");
			myString.Append("<th>Actual SW Info</th>");
			myString.Append("<th>Available Firmware File</th>");
			myString.Append("<th>Command</th>");
			myString.Append("</tr>");

			//------------------------------

			// remove path part
			if (wFiles != null)
			{
				for (int i = 0; i < wFiles.Length; i++)
				{
					wFiles[i] = wFiles[i].Substring(CompasGlobals.FileMgr.GetFullPathUser("\\firmware\\").Length);
				}
			}

			//------------------------------
			// Loop in nodes
			//------------------------------
			CanOpenNode[] theNodes;
			// Only the copy is taken under the lock; the compatibility checks below run on the
			// copy without holding it.
			lock (localCanOpenMgr.DicoCanOpenNode)
			{
				theNodes = localCanOpenMgr.DicoCanOpenNode.ItemsCopyCached;
			}
			foreach (CanOpenNode theNode in theNodes)
			{
				// The first compatible row of a node shows its id and SwInfo; later rows put an
				// empty two-column cell there so the node's files group under it.
				bool firstLoop = false;

				//------------------------------
				// loop in files
				//------------------------------
				if (wFiles != null)
				{
					for (int indexfile = 0; indexfile < wFiles.Length; indexfile++)
					{
						if (theNode.IsCompatibleWithSoftware(wFiles[indexfile]))
						{
							myString.Append("<tr>");

							if (!firstLoop)
							{
								firstLoop = true;
								myString.Append("<td>" + theNode.MyNodeId.ToString(StringMgr.TheCultureInfo) + "</td>");
								myString.Append("<td>" + theNode.SwInfo + "</td>");
							}
							else
							{
								myString.Append("<td class='td-help' colspan='2'/>");
							}
							myString.Append("<td>");
							myString.Append(wFiles[indexfile]);
							myString.Append("</td>");

							// upgrade button
							myString.Append("<td>");
							myString.Append(HtmlV2Generic.ActionButton("upgNode" + theNode.MyNodeId,
								"ModifyValue('" + CompasGlobals.Site.GetAbsolutePath() + "/control_table/control/91','" +
								theNode.MyNodeId.ToString(StringMgr.TheCultureInfo) + "," + wFiles[indexfile] + "')", "Start Transfer"));
							myString.Append("</td>");

							myString.Append("</tr>");
						}
					}
				}
			}
			myString.Append("</table>");
			//------------------------------
		}
		catch (Exception ex)
		{
			CompasGlobals.LogMgr.LogStringsExceptions.Exception(ex);
			myString.Append("Error, No file");
		}
		return myString;
	}

	/// <summary>
	/// Progress text depends on ActualTypeOfBootload, which Cancel and End do not reset, so the
	/// last type keeps being shown. BeTi and CaAcan give the firmware object's byte index and
	/// length, Eafu delegates to the node's bootloader, and BePic gives records sent over total,
	/// e.g. "3/120". A missing node or array gives "/".
	/// </summary>
	public string GetProgressInfo()
	{
		if (ActualTypeOfBootload == TypeOfBootload.BeTi || ActualTypeOfBootload == TypeOfBootload.CaAcan)
		{
			var node = GetBusyNode();
			if (node != null)
			{
				if (node.OdNewFirmwareObject != null)
				{
					if (node.OdNewFirmwareObject.TempByteArray != null)
					{
						return node.OdNewFirmwareObject.IndexTempByteArray + " / " + node.OdNewFirmwareObject.TempByteArray.Length;
					}
				}
			}
			return "/";
		}
		else if (ActualTypeOfBootload == TypeOfBootload.Eafu)
		{
			var node = GetBusyNode();
			if (node != null && node.BootLoaderEafu != null)
			{
				return node.BootLoaderEafu.GetStringProgressInfo();
			}
			return "/";
		}
		else if (ActualTypeOfBootload == TypeOfBootload.BePic)
		{
			return LineToSend.ToString(StringMgr.TheCultureInfo) + "/" + _theListStrucDataHex.Count.ToString(StringMgr.TheCultureInfo);
		}
		return "Unknown";
	}

	/// <summary>
	/// The Cancel link writes "1" to control 92, which runs CancelBootloadingControl.
	/// </summary>
	public StringBuilder GetHtmlBootloaderStatusInfoV2()
	{
		var txt = new StringBuilder("<table class=\"table table-condensed table-responsive\">");
		txt.Append("<tr>");
		txt.Append("<td>Bootloader Actif</td>");
		txt.Append("<td>" + IsActive.ToString(StringMgr.TheCultureInfo));
		if (IsActive)
		{
			txt.Append(" <a href='#' onclick=\"ModifyValueAndReloadPage('/site/" + CompasGlobals.Site.Id + "/control_table/control/92','1')\">Cancel</a>");
		}
		txt.Append("</td>");
		txt.Append("</tr>");

		txt.Append("<tr>");
		txt.Append("<td>Node</td>");
		txt.Append("<td>" + TheNodeIdMulti.ToString(StringMgr.TheCultureInfo) + "</td>");
		txt.Append("</tr>");

		txt.Append("<tr>");
		txt.Append("<td>Progress </td>");
		txt.Append("<td>" + GetProgressInfo() + "</td>");
		txt.Append("</tr>");

		txt.Append("<tr>");
		txt.Append("<td>File Name</td>");
		txt.Append("<td>" + _filename + "</td>");
		txt.Append("</tr>");

		txt.Append("<tr>");
		txt.Append("<td>State</td>");
		txt.Append("<td>" + State.ToString(StringMgr.TheCultureInfo) + "</td>");

		txt.Append("<tr>");
		txt.Append("<td>Bootload task queue</td>");
		txt.Append("<td>" + _currentBootload.ToString(StringMgr.TheCultureInfo) + "/" + _numberOfBootloads.ToString(StringMgr.TheCultureInfo) + "</td>");
		txt.Append("</tr>");

		txt.Append("</table>");
		return txt;
	}


	/// <summary>
	/// Acts only during a BePic transfer. It returns early when the target node is known and
	/// NodeIsNotLss is false, or when its SwInfo starts with "SOFT 000141". Frames with ids other
	/// than those tested leave State unchanged.
	/// </summary>
	public void ProcessMessage(CanMsg myMsg)
	{
		if (_typoOfCurrentBootload != TypeOfBootload.BePic)
		{
			return;
		}

		if (canOpenMgr.DicoCanOpenNode.Contains(TheNodeIdMulti))
		{
			if (!canOpenMgr.DicoCanOpenNode[TheNodeIdMulti].NodeIsNotLss)
			{
				return;
			}
			else if (canOpenMgr.DicoCanOpenNode[TheNodeIdMulti].SwInfo.ValueString.StartsWith("SOFT 000141"))
			{
				return;
			}
		}

		// Any 0x6FB frame outside states 0 and 99 restarts from the first record; case 0 then
		// handles that same frame immediately.
		if (State != 0 && State != 99 && myMsg.Id == 0x6FB)
		{
			State = 0;
			LineToSend = 0;
		}

		switch (State)
		{
			case 0:
				// The first control frame, with upper address 0xF0, is sent only once a 0x6FB
				// frame arrives while a transfer is active.
				if (myMsg.Id == 0x6FB && IsActive)
				{
					var myCommand = new StructTheCommand { AdressLow = 0, AdressHigh = 0, AdressUpper = 0xF0, ControlBits = 0x15, DataA = 0, DataB = 0, Command = 0 };
					SendMessageControl(myCommand);
					State = 1;
				}
				else
				{
					State++;
					State--;
				}
				break;
			case 1:
				if (myMsg.Id == 0x6FE)
				{
					// Sends the empty 0x6FF request; the reply is expected as a 0x6FE frame.
					GetMessageData();
					State = 2;
				}
				else
				{
					State++;
					State--;
				}
				break;
			case 2:
				// An 8-byte reply is answered with a one-byte 0xFF data frame, and the state stays
				// at 2. An empty reply sends the checksum reset and moves to 3.
				if (myMsg.Id == 0x6FE)
				{
					if (myMsg.Length == 0)
					{
						State = 3;
						SendResetChescksum();
					}
					else if (myMsg.Length == 8)
					{
						var mydt = new[] { byte.MaxValue };
						SendMessageData(mydt);
					}
					else
					{
						State++;
						State--;
					}
				}
				else
				{
					State++;
					State--;
				}
				break;
			case 3:
				if (myMsg.Id == 0x6FE)
				{
					// After the reset is acknowledged, the address of record LineToSend (0 at this
					// point) is sent, and state 5 sends its data.
					SendAdress(LineToSend);
					State = 5;
				}
				else
				{
					State++;
					State--;
				}
				break;
			// State 4 is reached after a record whose successor is not contiguous, so the next
			// record's address is sent before its data.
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
				else
				{
					State++;
					State--;
				}
				break;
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
						// Example: a record at 0x000000 followed by one at 0x000008 keeps state 5,
						// so the next data frame goes out directly; if the next record is at
						// 0x000100, state 4 sends its address first. The last record counts as
						// contiguous, so the next 0x6FE reaches the count check and calls
						// ProcessEndUpload.
						State = NextAdressFollow(LineToSend) ? 5 : 4;

						LineToSend++;
					}
				}
				else
				{
					State++;
					State--;
				}
				break;
			case 6:
				if (myMsg.Id == 0x6FE)
				{
					var myCommand = new StructTheCommand
					{ AdressLow = 0, AdressHigh = 0, AdressUpper = 0xF0, ControlBits = 0x15, Command = 0 };
					SendMessageControl(myCommand);
					State = 7;
				}
				else
				{
					State++;
					State--;
				}
				break;
			case 7:
				if (myMsg.Id == 0x6FE)
				{
					GetMessageData();
					State = 8;
				}
				else
				{
					State++;
					State--;
				}
				break;
			case 8:
				if (myMsg.Id == 0x6FE)
				{
					// Data[0] equal to 0 raises the "finalized" event, and any other value raises
					// "finalized with errors"; both branches send the reset command twice and end
					// the bootload.
					if (myMsg.Data[0] == 0)
					{
						CompasGlobals.Site.AddEvent(ElementEvent.NewInformation(new StrPtrEventName(CStrSite.CANBusBootloaderFinalized, InternalStr.New(this._filename + " on node " + this.TheNodeIdMulti)), CStrGeneric.Inventory, CStrGeneric.CanBus, SomeEnum.SeverityType.None));
						SendResetDevice();
						SendResetDevice();
						EndTheBootload();
					}
					else
					{
						CompasGlobals.Site.AddEvent(ElementEvent.NewInformation(new StrPtrEventName(CStrSite.CANBusBootloaderFinalizedWithErrors, InternalStr.New(this._filename + " on node " + this.TheNodeIdMulti)), CStrGeneric.Inventory, CStrGeneric.CanBus, SomeEnum.SeverityType.None));
						SendResetDevice();
						SendResetDevice();
						EndTheBootload();
					}
					// State 99 is excluded from the restart check at the top, so a later 0x6FB
					// does not restart the finished sequence.
					State = 99;
					TheNodeIdMulti = 0;
					IsActive = false;
				}
				else
				{
					State++;
					State--;
				}
				break;
		}
	}

	/// <summary>
	/// Handler for control 91. It forwards to the global CompasGlobals.CanBootloader instance with
	/// the global CanOpenMgr and turns any exception into InvalidData.
	/// </summary>
	public SomeEnum.SetValueCode StartBootloadFromString(string commandString)
	{
		try
		{
			var result = CompasGlobals.CanBootloader.StartBootloadFromString(commandString, CompasGlobals.CanOpenMgr);
			return result;
		}
		catch (Exception ex)
		{
			Logger.Exception(ex);
			return SomeEnum.SetValueCode.InvalidData;
		}
	}

	public SomeEnum.SetValueCode StartBootloadFromString(string value, CanOpenMgr newCanOpenMgr)
	{
		if (IsActive)
		{
			//Looks like the Bootloader is already running
			return SomeEnum.SetValueCode.CommandCanceled;
		}

		// Stored before any validation, so even a rejected command replaces the manager used later
		// by GetBusyNode and CancelBootloading.
		canOpenMgr = newCanOpenMgr;
		var parameters = value.Split(',');
		if (parameters.Length != 2)
		{
			//BadArgument
			return SomeEnum.SetValueCode.BadArgument;
		}
		string fileName = parameters[1];
		if (!File.Exists(CompasGlobals.FileMgr.GetFullPathUser("\\firmware\\" + fileName)))
		{
			//BadArgument
			return SomeEnum.SetValueCode.BadArgument;
		}

		// set default
		WaitBeforeBeingDetectedByLss = false;
		_typoOfCurrentBootload = TypeOfBootload.Unknown;
		byte nodeId = 0;
		// "FTI12" parses the digits after the prefix in the range 0 to 128, giving node 12; the
		// parameter is then rewritten to "FTI" so the switch below matches it.
		if (parameters[0].StartsWith("FTI", StringComparison.OrdinalIgnoreCase))
		{
			SomeFunctions.TryParseAndWriteUInt8(parameters[0].Substring(3), ref nodeId, 0, 128);
			parameters[0] = "FTI";
		}

		_numberOfBootloads = 1;
		_currentBootload = 1;

		switch (parameters[0])
		{
			case "F":
				nodeId = 0; // direct file launch, need scan
				if (!StartBootload(nodeId, fileName))
				{
					return SomeEnum.SetValueCode.CommandError;
				}
				return SomeEnum.SetValueCode.CommandExecuting;
			case "FTI":
				_typoOfCurrentBootload = TypeOfBootload.BeTi;
				if (!StartBootload(nodeId, fileName))
				{
					return SomeEnum.SetValueCode.CommandError;
				}
				return SomeEnum.SetValueCode.CommandExecuting;
			case "UAC":
			case "DAC":
				{
					var isUpgrade = (parameters[0] == "UAC");
					if (!UpgradeOrDowngradeAllCompatibleNodes(fileName, isUpgrade))
					{
						return SomeEnum.SetValueCode.CommandError;
					}
					// An empty queue, meaning no compatible node needs the change, returns
					// CommandCanceled and starts no thread.
					if (_bootloadTasksQueue.Count > 0)
					{
						_numberOfBootloads = _bootloadTasksQueue.Count;
						//start the thread to look for new node and bootload it
						_threadAutomaticLaunchBootload = CompasThreads.CreateThread(ThreadCheckAndLaunchBootload, ThreadPriority.Normal, "ThreadCheckAndLaunchBootload");
						_threadAutomaticLaunchBootload.Start();
						return SomeEnum.SetValueCode.CommandExecuting;
					}
					return SomeEnum.SetValueCode.CommandCanceled;
				}
		}

		//Check id
		SomeFunctions.TryParseAndWriteUInt8(parameters[0], ref nodeId, 0, 128);
		if (!canOpenMgr.DicoCanOpenNode.Contains(nodeId))
		{
			//BadArgument
			return SomeEnum.SetValueCode.BadArgument;
		}
		if (!StartBootload(nodeId, fileName))
		{
			return SomeEnum.SetValueCode.BadArgument;
		}
		return SomeEnum.SetValueCode.CommandExecuting;
	}

	/// <summary>
	/// Sums every data byte of every kept record, wrapping within 16 bits. Example: records
	/// {0x01,0x02} and {0xFF} give 258 = 0x0102.
	/// </summary>
	private short CalculateCheckSum()
	{
		short checksum = 0;

		for (int i = 0; i < _theListStrucDataHex.Count; i++)
		{
			short lecheck = 0;
			for (int j = 0; j < _theListStrucDataHex[i].Data.Length; j++)
			{
				lecheck += _theListStrucDataHex[i].Data[j];
			}
			checksum += lecheck;
		}
		return checksum;
	}

	private void ConfigBootloader(string textfile, uint nodeId, TypeOfBootload typeOfBootload)
	{
		TheNodeIdMulti = nodeId;
		_filename = textfile;
		_typoOfCurrentBootload = typeOfBootload;
	}

	/// <summary>
	/// Parses the file line by line as hex records: ":" then count (chars 1-2), address high and
	/// low (3-6), record type (7-8) and data from char 9. A line without ":" or one failing
	/// LineIsValid makes the whole decode return false.
	/// </summary>
	private bool DecodeTxtFile(string textfile)
	{
		var myStructDataHex = new StructDataHex();
		// The list is replaced on each decode, so a new start never sends records left over from
		// an earlier file.
		_theListStrucDataHex = new List<StructDataHex>();
		using (var sr = new StreamReader(CompasGlobals.FileMgr.GetFullPathUser("\\firmware\\" + textfile)))
		{
			// Current upper address byte, starting at 0, set by each 04 record and copied into
			// every following data record.
			byte line = 0;

			string oneline;
			while ((oneline = sr.ReadLine()) != null)
			{
				if (oneline.StartsWith(":", StringComparison.InvariantCultureIgnoreCase))
				{
					//Check if line is valid before.

					if (!BootloaderHelper.LineIsValid(oneline))
					{
						sr.Close();
						return false;
					}

					// Type 04 takes its upper byte from chars 11-12, the second data byte; every
					// other type is treated as a data record.
					byte op = Convert.ToByte(oneline.Substring(7, 2), 16);
					if (op == 0x04)
					{
						line = Convert.ToByte(oneline.Substring(11, 2), 16);
					}
					else
					{
						myStructDataHex.AdressUpper = line;
						short num = 1;
						byte nbrByte = Convert.ToByte(oneline.Substring(num, 2), 16);

						// A count of 0 or above 8 fails the decode, and while the upper address is
						// 0 a record must carry exactly 8 bytes.
						if (nbrByte > 8 || nbrByte <= 0)
						{
							sr.Close();
							return false;
						}
						if (nbrByte != 8 && line == 0)
						{
							sr.Close();
							return false;
						}

						num += 2;
						myStructDataHex.AdressHigh = Convert.ToByte(oneline.Substring(num, 2), 16);
						num += 2;
						myStructDataHex.AdressLow = Convert.ToByte(oneline.Substring(num, 2), 16);
						// Skips the address low byte and the two record-type characters so that
						// num points at the first data byte.
						num += 4; //we record 00
						myStructDataHex.Data = new byte[nbrByte];
						for (int i = 0; i < nbrByte; i++)
						{
							myStructDataHex.Data[i] = Convert.ToByte(oneline.Substring(num, 2), 16);
							num += 2;
						}
						// Because the struct is copied into the list and Data gets a new array for
						// each line, the reused local does not alias earlier entries.
						if (MustBeSent(myStructDataHex.AdressUpper))
						{
							_theListStrucDataHex.Add(myStructDataHex);
						}
					}
				}
				else
				{
					sr.Close();
					return false;
				}
			}//fin while
			sr.Close();
		}
		return true;
	}

	private void GetMessageData()
	{
		CompasGlobals.CanMgr.AddToPrioritySendMessageQueue(0, 0x6FF, 0, null);
	}

	/// <summary>
	/// Keeps only records whose upper address byte is 0x00, 0x30 (48) or 0xF0 (240); all others are
	/// dropped during decoding.
	/// </summary>
	private static bool MustBeSent(byte adressUp)
	{
		switch (adressUp)
		{
			#region case

			case 0:
				return true;

			case 48:
				return true;

			case 240:
				return true;

			default:
				return false;
			#endregion case
		}
	}

	/// <summary>
	/// Builds the 24-bit address as upper*65536 + high*256 + low and returns true when the next
	/// record starts exactly 8 bytes later, or when line is the last index. Example: 0x300000
	/// followed by 0x300008 gives true.
	/// </summary>
	private bool NextAdressFollow(int line)
	{
		if ((_theListStrucDataHex.Count - 1) == line)
			return true;

		var adress = (_theListStrucDataHex[line].AdressUpper * 65536) +
						(_theListStrucDataHex[line].AdressHigh * 256) +
						(_theListStrucDataHex[line].AdressLow);
		var adress1 = (_theListStrucDataHex[line + 1].AdressUpper * 65536) +
						(_theListStrucDataHex[line + 1].AdressHigh * 256) +
						(_theListStrucDataHex[line + 1].AdressLow);
		return (adress1 == (adress + 8));
	}

	/// <summary>
	/// Sends the two's complement of the checksum so that checksum plus value is 0 modulo 65536.
	/// Example: 0x0102 gives 0xFEFE, so DataA = 0xFE and DataB = 0xFE, with command 3; it then
	/// moves to state 6.
	/// </summary>
	private void ProcessEndUpload()
	{
		short checksum = CalculateCheckSum();
		short reduc = (short)(0 - checksum);
		byte r1 = (byte)(reduc & 0xFF);
		byte r2 = (byte)((reduc >> 8) & 0xFF);
		var myCommand = new StructTheCommand
		{
			AdressLow = 0,
			AdressHigh = 0,
			AdressUpper = 0,
			ControlBits = 0x15,
			Command = 3,
			DataA = r1,
			DataB = r2
		};
		SendMessageControl(myCommand);
		State = 6;
	}

	/// <summary>
	/// Control frame carrying the record's address with command 0; the control bits are 0x15 for
	/// upper address 0x30 and 0x1D for every other kept upper address.
	/// </summary>
	private void SendAdress(int num)
	{
		var myCommand = new StructTheCommand
		{
			AdressUpper = _theListStrucDataHex[num].AdressUpper,
			AdressHigh = _theListStrucDataHex[num].AdressHigh,
			AdressLow = _theListStrucDataHex[num].AdressLow
		};
		if (_theListStrucDataHex[num].AdressUpper != 0x30)
		{
			myCommand.ControlBits = 0x1D;
		}
		else
		{
			myCommand.ControlBits = 0x15;
		}
		SendMessageControl(myCommand);
	}

	private void SendMessageControl(StructTheCommand theCommand)
	{
		var myDatas = new byte[] { theCommand.AdressLow, theCommand.AdressHigh, theCommand.AdressUpper, 0x00, theCommand.ControlBits, theCommand.Command, theCommand.DataA, theCommand.DataB };
		// Each control frame goes on id 0x6FC with a fixed length of 8.
		CompasGlobals.CanMgr.AddToPrioritySendMessageQueue(0, 0x6FC, 8, myDatas);
	}

	private void SendMessageData(byte[] data)
	{
		// Data frame on id 0x6FD whose length is the array's length, 1 to 8 for decoded records.
		CompasGlobals.CanMgr.AddToPrioritySendMessageQueue(0, 0x6FD, (byte)data.Length, data);
	}

	private void SendResetChescksum()
	{
		// Command 2, sent when the first empty data reply arrives in state 2.
		var myCommand = new StructTheCommand { AdressLow = 0, AdressHigh = 0, AdressUpper = 0, ControlBits = 0x15, Command = 2, DataA = 0, DataB = 0 };
		SendMessageControl(myCommand);
	}

	private void SendResetDevice()
	{
		// Command 1, sent twice at the end of a text transfer.
		var myCommand = new StructTheCommand { AdressLow = 0, AdressHigh = 0, AdressUpper = 0, ControlBits = 0x15, Command = 1, DataA = 0, DataB = 0 };
		SendMessageControl(myCommand);
	}

	/// <summary>
	/// A nonzero id that is not in the dictionary gives Unknown. Id 0 or a ".txt" file gives BePic,
	/// ".eafu" gives Eafu, ".hex" gives BeTi, and anything else gives CaAcan. Example: "F,x.hex"
	/// gives BePic because the id is 0.
	/// </summary>
	private TypeOfBootload SelectTheProgrammer(uint nodeId, string file)
	{
		if (nodeId != 0)
		{
			if (!canOpenMgr.DicoCanOpenNode.Contains(nodeId))
			{
				return TypeOfBootload.Unknown;
			}
		}
		if (nodeId == 0 || file.EndsWith(".txt", StringComparison.InvariantCultureIgnoreCase))
		{
			return TypeOfBootload.BePic;
		}
		if (file.EndsWith(".eafu", StringComparison.InvariantCultureIgnoreCase))
		{
			return TypeOfBootload.Eafu;
		}
		if (file.EndsWith(".hex", StringComparison.InvariantCultureIgnoreCase))
		{
			return TypeOfBootload.BeTi;
		}
		return TypeOfBootload.CaAcan;
	}

	/// <summary>
	/// Type chosen by the last StartBootload; it drives GetProgressInfo and survives cancel and
	/// end.
	/// </summary>
	private TypeOfBootload _actualTypeOfBootload;
	public TypeOfBootload ActualTypeOfBootload
	{
		get
		{
			return this._actualTypeOfBootload;
		}
		private set
		{
			this._actualTypeOfBootload = value;
		}
	}
	/// <summary>
	/// An explicitly set type takes precedence over the file-based choice. BePic succeeds only when
	/// the decode succeeds and resets the node unless its id is 0. BeTi and CaAcan succeed when the
	/// node's FileAsArray is set after UpgradeFirmware. Eafu always returns true once its
	/// bootloader has started.
	/// </summary>
	private bool StartBootload(uint nodeId, string file)
	{
		ActualTypeOfBootload = _typoOfCurrentBootload != TypeOfBootload.Unknown ? _typoOfCurrentBootload : SelectTheProgrammer(nodeId, file);

		switch (ActualTypeOfBootload)
		{
			case TypeOfBootload.BePic:
				IsActive = true;
				ConfigBootloader(file, nodeId, TypeOfBootload.BePic);
				var result = DecodeTxtFile(_filename);
				if (result)
				{
					LineToSend = 0;
					State = 0;
					if (TheNodeIdMulti != 0)
					{
						canOpenMgr.ResetNode(TheNodeIdMulti);
					}
					CompasGlobals.Site.AddEvent(ElementEvent.NewInformation(new StrPtrEventName(CStrSite.CANBusBootloaderStarted, InternalStr.New(this._filename + " on node " + this.TheNodeIdMulti)), CStrGeneric.Inventory, CStrGeneric.CanBus, SomeEnum.SeverityType.None));
					return true;
				}
				IsActive = false;
				return false;
			case TypeOfBootload.BeTi:
			case TypeOfBootload.CaAcan:
				IsActive = true;
				ConfigBootloader(file, nodeId, ActualTypeOfBootload);

				var theNode = canOpenMgr.DicoCanOpenNode[nodeId];
				theNode.SetInBootLoadMode(ActualTypeOfBootload);

				theNode.JumpToBootloader();
				// Blocks the calling thread for 3 seconds between the jump to the bootloader and
				// the firmware transfer.
				Thread.Sleep(3000);
				theNode.UpgradeFirmware(_filename);
				if (theNode.FileAsArray != null)
				{
					return true;
				}
				return false;
			case TypeOfBootload.Eafu:
				IsActive = true;
				ConfigBootloader(file, nodeId, ActualTypeOfBootload);

				var theNode2 = canOpenMgr.DicoCanOpenNode[nodeId];
				theNode2.SetInBootLoadMode(ActualTypeOfBootload);

				var bootloader = new BootloaderEafu(CompasGlobals.FileMgr.GetFullPathUser("\\firmware\\" + file), theNode2, Logger);
				bootloader.StartUpgradeNode();
				return true;
			default:
				return false;
		}
	}

	/// <summary>
	/// Runs one queued task at a time. A failed start zeroes TheNodeIdMulti so the wait can end.
	/// The loop polls every 5 seconds and pauses another 5 seconds between tasks, then clears the
	/// decoded data and the counters once the queue is empty.
	/// </summary>
	private void ThreadCheckAndLaunchBootload()
	{
		while (_bootloadTasksQueue.Count > 0)
		{
			//Take the next node to bootload
			BootloadTask nextnode = _bootloadTasksQueue.Dequeue();

			//start the bootload
			if (!StartBootload(nextnode.BootloadCanId, nextnode.BootloadFile))
			{
				TheNodeIdMulti = 0;
			}

			// wait for termination
			while (IsActive || WaitBeforeBeingDetectedByLss || TheNodeIdMulti != 0 || WaitBeforeTryingToLaunchNextBootload == true)
			{
				//check again 
				Thread.Sleep(5000);
				//Reset node if 707 bootload messages are lost
				if (this.State == 1)
				{
					// While stuck in State 1 on a text transfer to a node that is in the
					// dictionary with NodeIsNotLss set, the node is reset again every poll.
					if (this.canOpenMgr.DicoCanOpenNode.Contains(this.TheNodeIdMulti))
					{
						if (this.canOpenMgr.DicoCanOpenNode[this.TheNodeIdMulti].NodeIsNotLss)
						{
							if (_typoOfCurrentBootload == TypeOfBootload.BePic)
							{
								Logger.Notice("Reset Msg Lost in bootloading : Resetting Node " + this.TheNodeIdMulti + " For Bootloader");
								canOpenMgr.ResetNode(TheNodeIdMulti);
							}
						}
					}
				}
			}
			_currentBootload++;
			Thread.Sleep(5000);
		}
		LineToSend = 0;
		_theListStrucDataHex = new List<StructDataHex>();
		_filename = "";
		State = 0;

		_numberOfBootloads = 0;
		_currentBootload = 0;
	}

	/// <summary>
	/// Returns false when tasks are already queued or when the file name yields no revision.
	/// Upgrade queues compatible nodes whose revision compares lower than the file's, and downgrade
	/// queues those that compare higher; equal revisions are skipped. Exceptions are logged and the
	/// method still returns true.
	/// </summary>
	private bool UpgradeOrDowngradeAllCompatibleNodes(string file, Boolean isUpgrade)
	{
		if (_bootloadTasksQueue.Count > 0)
		{
			return false;
		}
		uint swMajorRevNb1 = 0;
		uint swMinorRevNb1 = 0;
		string swCustomerBase1 = "";
		if (!BootloaderHelper.GetRevisionFromFileName(file, ref swMajorRevNb1, ref swMinorRevNb1, ref swCustomerBase1))
		{
			return false;
		}
		uint swMajorRevNb2 = 0;
		uint swMinorRevNb2 = 0;
		string swCustomerBase2 = "";
		try
		{
			var localCancOpenMgr = CompasGlobals.CanOpenMgr;
			lock (localCancOpenMgr.DicoCanOpenNode)
			{
				foreach (CanOpenNode theNode in localCancOpenMgr.DicoCanOpenNode)
				{
					if (theNode.IsCompatibleWithSoftware(file))
					{
						string swInfo = theNode.SwInfo.ValueString;
						BootloaderHelper.GetSwRevisionFromString(ref swInfo, ref swMajorRevNb2, ref swMinorRevNb2, ref swCustomerBase2);
						if (isUpgrade)
						{
							if (BootloaderHelper.CompareRevisionGlobal(swMajorRevNb2, swMinorRevNb2, swCustomerBase2, swMajorRevNb1, swMinorRevNb1, swCustomerBase1) < 0)
							{
								this._bootloadTasksQueue.Enqueue(new BootloadTask(theNode.MyNodeId, file));
							}
						}
						else
						{
							if (BootloaderHelper.CompareRevisionGlobal(swMajorRevNb2, swMinorRevNb2, swCustomerBase2, swMajorRevNb1, swMinorRevNb1, swCustomerBase1) > 0)
							{
								this._bootloadTasksQueue.Enqueue(new BootloadTask(theNode.MyNodeId, file));
							}
						}
					}
				}
			}
		}
		catch (Exception ex)
		{
			CompasGlobals.LogMgr.LogStringsExceptions.Exception(ex);
		}
		return true;
	}

	public void BindAl5(Equipment bindedEqu)
	{
		// Alarm 5 on the given equipment, with Warning severity; it is active while
		// IsBootloadAlarmActive returns true.
		var temporary = new ElementAlarm(bindedEqu, 5, CStrSite.RunningCanFirmwareUpgrade, CStrGeneric.Inventory, CStrGeneric.CanBus, SomeEnum.SeverityType.Warning, 0, IsBootloadAlarmActive, "This alarm is active when the bootloader is upgrading a can device, or when the queue of upgrade is not empty");
		temporary.Fixing = "Waiting until the end of the upgrade";
	}


	public void BindCt91(Equipment bindedEqu)
	{
		// Control 91 starts an upgrade and runs in the low-priority thread, so the 3-second wait
		// in StartBootload does not block the caller.
		var ctrl1 = bindedEqu.ElementControl(91, CStrSite.UpgradeNodeFirmware, CStrGeneric.Inventory, CStrGeneric.CanBus, StartBootloadFromString, "This control element is used to start the firmware upgrade of a CAN bus Node. You need to upload first the firmware trough ftp in the /user/firmware path. Then you need to write the id number of the CAN Node, followed by a coma, followed by the file name. Example : '101,SOFT_0000030_01.txt'.", InternalStr.New("0,filename"));
		ctrl1.RunInLowPriorityThread = true;

		// Control 92 cancels the running upgrade; its value is ignored.
		bindedEqu.ElementControl(92, CStrSite.CancelFirmwareUpgrade, CStrGeneric.Inventory, CStrGeneric.CanBus, CancelBootloadingControl, "This control element is used to cancel the running firmware upgrade of a CAN bus Node.", null);
	}


	private Boolean IsBootloadAlarmActive()
	{
		return this.SiteAlarmActive;
	}


	/// <summary>
	/// Always reports CommandExecuted, even when nothing was running.
	/// </summary>
	private SomeEnum.SetValueCode CancelBootloadingControl(string value)
	{
		this.CancelBootloading();
		return SomeEnum.SetValueCode.CommandExecuted;
	}
}
}
