/*
 * Models one CANopen device on a bus, or an emulated one, whose object dictionary entries sit in
 * EntriesGlobalDico, keyed by their combined index and subindex. AskNecessaryRefresh is called
 * repeatedly. It keeps at most one SDO transfer in flight by tracking _busyOdEnt, and it feeds
 * writes, then reads, then TPDO refreshes from three queues. ProcessSdoResponse clears the busy
 * mark and sends the next queued request straight away, so replies chain requests back to back.
 * Tick counters of the last request and the last reply drive availability, heartbeat and SDO
 * timeouts, and response/request counters flag a duplicated node id. Firmware upgrade goes through
 * a segmented object plus a jump object created on demand for the active bootload type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using ZalmeMex.Collections;
using ZalmeMex.CStr;
using ZalmeMex.Devices.CanOpen.Landatra;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Equipments;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Features.CanBus.Bootloader;
using ZalmeMex.Features.CanOpen.OdEntries;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Features.License;
using ZalmeMex.Features.Platform;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.Time;
using static ZalmeMex.Models.LssDevs;
using ZalmeMex.Monitoring;
using ZalmeMex.Products;

namespace ZalmeMex.Features.CanOpen
{
	/// <summary>
	/// Derived classes supply TryToIntegrateInSite and ManageRemoval, and may assign Tpdo1 to
	/// Tpdo4, which ProcessPdo dispatches received PDOs to.
	/// </summary>
	public abstract class CanOpenNode : CountObject, IDevice, IManageMyIntegration
	{
		/// <summary>
		/// When true, every call to AskNecessaryRefresh that finds the node unavailable marks all
		/// dictionary entries invalid.
		/// </summary>
		public bool ResetOdEntryValidWhenAbsent;

		private readonly CollectionIEntry<IEntryK> _entries;
		private readonly List<LinkableElements> _collectionOfLinkable;

		public CanOpenNodeType MyCanOpenNodeType;
		public bool HasBeenRemovedByCanOpenDriver;
		/// <summary>
		/// Created by SetInBootLoadMode, or by the constructor for LSS nodes, and written with 1 by
		/// JumpToBootloader.
		/// </summary>
		public OdEntUInt OdJumpObject;
		/// <summary>
		/// Created at most once, by the first SetInBootLoadMode call whose type has a layout;
		/// InitiateFirmwareDownload does nothing while it is null.
		/// </summary>
		public OdEntSegmented OdNewFirmwareObject;
		private bool _bootloaderMode;
		private OdEntUInt _coSetFactoryAccess;

		public abstract bool TryToIntegrateInSite(InventoryMgr inventoryMgr);
		public abstract bool ManageRemoval();
		public BootloaderEafu BootLoaderEafu;

		public bool StopPeriodRefreshIfSdoAbort;

		/// <summary>
		/// The constructor sets 100, which ResetHeartBeatTimeOut turns into a 10000 ms wait.
		/// </summary>
		public int HeartBeatTime100Ms; // !!! Time in 100ms, or 0 if not used
		private WaitForTicks waitHeartBeatTimeOut;
		/// <summary>
		/// Milliseconds measured between the two latest ResetHeartBeatTimeOut calls, or 0 on the
		/// first call.
		/// </summary>
		public int MsBetweenHeartBeat;

		/// <summary>
		/// Tick of the last message received from the node, compared against by
		/// DeviceIsNotRespondingSince and IsAvailable.
		/// </summary>
		private int tickMsgReceived;
		/// <summary>
		/// Tick of the last SDO request started, used for SDO timeouts and by IsAvailable.
		/// </summary>
		private int tickMsgRequest;
		public readonly CanOpenMgr CanOpenMgr;

		public bool NodeFullyCreated;


		/// <summary>
		/// SDO replies and requests whose index/subindex has no key here are not routed to any
		/// entry.
		/// </summary>
		public readonly Dictionary<int, OdEntBase> EntriesGlobalDico;
		public readonly List<TpdoEnt> EntriesTpdoEnt;
		protected TpdoEnt Tpdo1;
		protected TpdoEnt Tpdo2;
		protected TpdoEnt Tpdo3;
		protected TpdoEnt Tpdo4;
		public CollectionIEntry<IEntryK> Entries { get { return _entries; } }
		public List<LinkableElements> CollectionOfLinkable { get { return _collectionOfLinkable; } }

		/// <summary>
		/// MyNodeIdMulti folds bus and node id together, so sorting groups nodes by bus first.
		/// </summary>
		public uint IdForSorting { get { return MyNodeIdMulti; } }
		/// <summary>
		/// Matches against either the software string of the active profile or the software
		/// recorded in InfoCo.
		/// </summary>
		public bool IsMatchingSoftwareOfProduct(CompatibleProduct product)
		{
			if (product.SoftwareIsMatching(SwInfo.ValueString)) return true;
			if (product.SoftwareIsMatching(InfoCo.Software)) return true;
			return false;
		}

		public bool BootloaderMode
		{
			get
			{
				return _bootloaderMode;
			}
			// Leaving bootloader mode marks the four identity entries of the device profile valid
			// again; entering it changes nothing else.
			set
			{
				_bootloaderMode = value;
				if (!value)
				{
					TheObjDictStdDeviceEntry.OdVendorId.Valid = true;
					TheObjDictStdDeviceEntry.OdProductCode.Valid = true;
					TheObjDictStdDeviceEntry.OdSerialNumber.Valid = true;
					TheObjDictStdDeviceEntry.OdRevisionNumber.Valid = true;
				}
			}
		}

		/// <summary>
		/// Set only by the constructor within this class.
		/// </summary>
		public int BusyOdEntSegmentedTickStart;

		protected readonly CompasGlobals CompasGlobals;
		public readonly ObjDictStdLandatraEntry TheObjDictStdLandatraEntry;
		public readonly ObjDictStdDeviceEntry TheObjDictStdDeviceEntry;

		/// <summary>
		/// Holds the last firmware image loaded by UpgradeFirmware so it stays referenced while the
		/// segmented write runs.
		/// </summary>
		public byte[] FileAsArray;

		private int globalNextTick;
		/// <summary>
		/// Drained before entriesToRead and the TPDO queue by SendNextRequestIfAny, so pending
		/// writes always go out first.
		/// </summary>
		public readonly QueueSafe<OdEntBase> EntriesToWrite;
		private readonly QueueSafe<OdEntBase> entriesToRead;
		private readonly QueueSafe<TpdoEnt> entriesTpdoEntToUpdate;

		/// <summary>
		/// Prepares the objects needed for the given bootload type and can be called again; objects
		/// that already exist are reused.
		/// </summary>
		public void SetInBootLoadMode(CanBootloader.TypeOfBootload typeOfBootload)
		{
			BootloaderMode = true;
			if (typeOfBootload == CanBootloader.TypeOfBootload.BePic ||
			    typeOfBootload == CanBootloader.TypeOfBootload.BeTi ||
			    typeOfBootload == CanBootloader.TypeOfBootload.Mchp)
			{
				// The factory access object is created once but written with its value on every
				// call for these three types.
				if (_coSetFactoryAccess ==
				    null)
				{
					_coSetFactoryAccess = new OdEntUInt(this, "SetFactAcc", 8200,
						1, 2,
						0, SomeDelegates.OdUIntDelegateNothing);
				}

				_coSetFactoryAccess.Write(4660);
			}

			// The layout of the firmware object depends on the first bootload type that creates
			// it; types not listed here leave it null.
			if (OdNewFirmwareObject == null)
			{
				if (typeOfBootload == CanBootloader.TypeOfBootload.CaAcan)
				{
					OdNewFirmwareObject = new OdEntSegmented(this, "Firmware", 8016,
						1, 60000, 0, 300000
					);
				}
				else if (typeOfBootload == CanBootloader.TypeOfBootload.BeTi)
				{
					OdNewFirmwareObject = new OdEntSegmented(this, "Firmware", 8016,
						2, 60000, 0, 300000
					);
				}
				else if (typeOfBootload == CanBootloader.TypeOfBootload.Eafu)
				{
					OdNewFirmwareObject = new OdEntSegmented(this, "Firmware", 8447,
						1, 60000, 0, 5000
					);
				}
			}

			if (OdJumpObject == null)
			{
				OdJumpObject = new OdEntUInt(this, "JumpObject", 8017,
					1, 1,
					0,
					SomeDelegates.OdUIntDelegateNothing);
			}
		}

		public bool NodeIsNotLss
		{
			get { return InfoCo.Assignment != DeviceInfoCanNode.EAssignment.LSS; }
		}

		/// <summary>
		/// Only an exact match of MyNodeIdMulti counts, so the same node id on another bus is a
		/// different device.
		/// </summary>
		public bool EqualTo(IDevice idev)
		{
			var node = idev as CanOpenNode;
			if (node == null) return false;
			// Both bus and node id are compared. An LSS node never equals another node.
			if (NodeIsNotLss && node.MyNodeIdMulti == MyNodeIdMulti) return true;
			return false;
		}

		public void ResetTickMsgReceived()
		{
			tickMsgReceived = TimeMgr.CachedTickCount;
		}

		/// <summary>
		/// Time-based check against the tick of the last received message, with a limit in
		/// milliseconds.
		/// </summary>
		public bool DeviceIsNotRespondingSince(int timeInMs)
		{
			return TimeMgr.CachedTimeIsUp(tickMsgReceived, timeInMs);
		}

		private bool DeviceLastRequestMoreThan(int timeInMs)
		{
			return TimeMgr.CachedTimeIsUp(tickMsgRequest, timeInMs);
		}

		/// <summary>
		/// Plain subtraction of ticks, so the result stays right across wrap-around of the tick
		/// counter.
		/// </summary>
		public int DurationSinceLastCommunication
		{
			get { return TimeMgr.CachedTickCount - tickMsgReceived; }
		}

		/// <summary>
		/// Also evaluated by the constructor only to run the profile's discovery check.
		/// </summary>
		public bool IsFullyDiscovered
		{
			get
			{
				// The Landatra profile takes precedence. A node with neither profile counts as
				// discovered.
				if (TheObjDictStdLandatraEntry != null) return TheObjDictStdLandatraEntry.CheckIfFullyDiscovered();
				if (TheObjDictStdDeviceEntry != null) return TheObjDictStdDeviceEntry.CheckInit();
				return true;
			}
		}

		/// <summary>
		/// Every received heartbeat restarts the wait. With HeartBeatTime100Ms at 100, a new
		/// WaitForTicks of 100 × 100 = 10000 ms is created, and the gap since the previous wait
		/// began is stored in MsBetweenHeartBeat. With 0 only the receive tick is refreshed.
		/// </summary>
		public void ResetHeartBeatTimeOut()
		{
			ResetTickMsgReceived();
			if (HeartBeatTime100Ms == 0) return;
			if (waitHeartBeatTimeOut != null)
			{
				MsBetweenHeartBeat = TimeMgr.CachedTickCount - waitHeartBeatTimeOut.StartTicks;
			}
			else
			{
				MsBetweenHeartBeat = 0;
			}

			waitHeartBeatTimeOut = new WaitForTicks(TimeSpan.FromMilliseconds(HeartBeatTime100Ms * 100));
		}

		/// <summary>
		/// Only entries whose index/subindex exists in both nodes get the old live data; entries
		/// present on one side only are left as they are.
		/// </summary>
		private void CopyOdEntriesValueFrom(CanOpenNode oldNode)
		{
			foreach (OdEntBase myOdEnt in oldNode.EntriesGlobalDico.Values)
			{
				if (EntriesGlobalDico.ContainsKey(myOdEnt.IndexSubIndex))
				{
					EntriesGlobalDico[myOdEnt.IndexSubIndex].CopyLiveDataFrom(myOdEnt);
				}
			}
		}

		/// <summary>
		/// Compares by passing both values through the entry's SetDelegate, so floats that encode
		/// to the same raw uint count as equal. Returns true when the write already failed or the
		/// values match; otherwise it assigns the source and returns false, so callers repeat until
		/// it returns true. An invalid entry or a missing delegate returns false without assigning.
		/// </summary>
		public static bool CheckAndUpdateIfNecessary(float source, OdEntFloat target)
		{
			if (target.WriteError) return true;
			if (!target.Valid) return false;

			if (target.OnGetSetDelegate.SetDelegate == null) return false;

			uint valueRead = target.OnGetSetDelegate.SetDelegate(target.Value);
			uint valueSource = target.OnGetSetDelegate.SetDelegate(source);
			if (valueRead != valueSource)
			{
				target.Value = source;
				return false;
			}

			target.WriteSuccess = true;

			return true;
		}

		/// <summary>
		/// Example: target holds 5 and source is 7, so Value becomes 7 and false is returned; a
		/// later call with the entry valid and holding 7 sets WriteSuccess and returns true.
		/// </summary>
		public static bool CheckAndUpdateIfNecessary(uint source, OdEntUInt target)
		{
			if (target.WriteError) return true;
			if (!target.Valid) return false;
			if (target.Value != source)
			{
				target.Value = source;
				return false;
			}
			else
			{
				target.WriteSuccess = true;
				return true;
			}
		}

		public static bool CheckAndUpdateIfNecessary(int source, OdEntInt target)
		{
			if (target.WriteError) return true;
			if (!target.Valid) return false;
			if (target.Value != source)
			{
				target.Value = source;
				return false;
			}
			else
			{
				target.WriteSuccess = true;
				return true;
			}
		}

		public DeviceInfoCanNode InfoCo { get; private set; }
		public DeviceInfo Info { get { return InfoCo; } }

		public byte MyNodeId
		{
			get { return InfoCo.NodeId; }
		}

		public byte MyBusId
		{
			get { return InfoCo.DriverId; }
		}

		public uint MyNodeIdMulti
		{
			// Example: DriverId 2 and NodeId 5 give 2005. NodeId is a byte, at most 255, so
			// distinct bus/node pairs never collide.
			get { return (uint)(InfoCo.DriverId * 1000 + InfoCo.NodeId); }
		}

		/// <summary>
		/// Returns false when no jump object was created, otherwise whatever Write reports.
		/// </summary>
		public bool JumpToBootloader()
		{
			return (OdJumpObject != null && OdJumpObject.Write(1));
		}

		public void UpgradeFirmware(string newFirmwareFilename)
		{
			FileAsArray = GetFirmwareFileAsArray(newFirmwareFilename);
			InitiateFirmwareDownload(FileAsArray);
		}

		/// <summary>
		/// Files ending in .acan are read as binary; any other name is read as ASCII lines of hex
		/// pairs.
		/// </summary>
		private byte[] GetFirmwareFileAsArray(string newFirmwareFilename)
		{
			if (newFirmwareFilename.EndsWith(".acan", StringComparison.InvariantCultureIgnoreCase))
			{
				using (BinaryReader br =
					new BinaryReader(
						File.Open(
							CompasGlobals.FileMgr.GetFullPathUser("\\firmware\\" + newFirmwareFilename), FileMode.Open)))
				{
					// The first 40 bytes are skipped, so a 1040 byte file gives a 1000 byte image.
					long length = br.BaseStream.Length;
					int num = 0;
					byte[] arrayOfBytes = new byte[length - 40];
					while (num < length)
					{
						byte dataByte = br.ReadByte();
						if (num >= 40) arrayOfBytes[num - 40] = dataByte;
						num++;
					}

					br.Close();
					return arrayOfBytes;
				}
			}
			else // Read of ascii text file generated by MPLAB
			{
				// The first pass only sizes the array: each non-empty line adds its length minus
				// the first character. The second pass parses two hex digits at a time from
				// position 1. Example: the line "X0A1B" adds 4 characters, giving 2 bytes, 0x0A
				// and 0x1B.
				int count = 0;
				long firmwareLength = 0;

				using (StreamReader sr =
					new StreamReader(CompasGlobals.FileMgr.GetFullPathUser("\\firmware\\" + newFirmwareFilename),
						Encoding.ASCII))
				{
					string valueLine;
					while ((valueLine = sr.ReadLine()) != null)
					{
						if (!string.IsNullOrEmpty(valueLine)) firmwareLength = firmwareLength + (valueLine.Length - 1);
					}
				}

				byte[] arrayOfBytes = new byte[firmwareLength/2];

				using (StreamReader sr =
					new StreamReader(CompasGlobals.FileMgr.GetFullPathUser("\\firmware\\" + newFirmwareFilename),
						Encoding.ASCII))
				{
					string valueLine;
					while ((valueLine = sr.ReadLine()) != null)
					{
						if (!string.IsNullOrEmpty(valueLine))
						{
							for (int RecordDataIndex = 1; RecordDataIndex < valueLine.Length; RecordDataIndex += 2)
							{
								string dataByte = valueLine.Substring(RecordDataIndex, 2);
								arrayOfBytes[count] = byte.Parse(dataByte, NumberStyles.HexNumber);
								count++;
							}
						}
					}
				}

				return arrayOfBytes;
			}
		}

		/// <summary>
		/// Starts the segmented write and hooks the callback that ends the bootload when the
		/// transfer finishes.
		/// </summary>
		private void InitiateFirmwareDownload(byte[] fileAsArray)
		{
			if (OdNewFirmwareObject != null)
			{
				OdNewFirmwareObject.Write(fileAsArray);
				OdNewFirmwareObject.OnWriteFinished = OnWriteTransferFinishedForBootloader;
			}
		}

		private void OnWriteTransferFinishedForBootloader()
		{
			// Ends the bootload only when the bootloader is active and targets this node.
			if (CanOpenMgr.CANBootloader.IsActive && CanOpenMgr.CANBootloader.TheNodeIdMulti == MyNodeIdMulti)

			{
				CanOpenMgr.CANBootloader.EndTheBootload();
			}
		}

		public IEntry ProductNameDft
		{
			get
			{
				if (TheObjDictStdLandatraEntry != null) return TheObjDictStdLandatraEntry.ProductName;
				return TheObjDictStdDeviceEntry.OdProductCode;
			}
		}

		private void InitSegmentedBootloaderIfNot()
		{
			if (OdJumpObject == null)
			{
				OdJumpObject = new OdEntUInt(this, "JumpObject", 8017,
					1, 1,
					0,
					SomeDelegates.OdUIntDelegateNothing);
			}
		}

		/// <summary>
		/// An emulated node feeds its own message back as a received one instead of putting it on
		/// the physical channel; the result is always true.
		/// </summary>
		public bool SendCanMsg(CanMsg msg, bool priorityIsMedium)
		{
			if (InfoCo.Emulated)
			{
				CompasGlobals.CanMgr.AddSimulatedReceivedMsg(msg);
			}
			else
			{
				CanOpenMgr.PhysicalCANChannel.AddToSendMessageQueue(msg, priorityIsMedium);
			}

			return true;
		}

		/// <summary>
		/// Builds the queues and locks before touching InfoCo. tickMsgRequest starts 60000 ms in
		/// the past, so IsAvailable treats the node as not recently asked.
		/// </summary>
		public CanOpenNode(CanOpenMgr newCanOpenMgr, DeviceInfoCanNode devInfo)
		{
			_entries = new CollectionIEntry<IEntryK>();
			_collectionOfLinkable = new List<LinkableElements>();

			StopPeriodRefreshIfSdoAbort = true;
			HeartBeatTime100Ms = 100;
			tickMsgReceived = TimeMgr.CachedTickCount;
			tickMsgRequest = TimeMgr.CachedTickCount - 60000;
			BusyOdEntSegmentedTickStart = TimeMgr.CachedTickCount;
			globalNextTick = TimeMgr.CachedTickCount;

			EntriesToWrite = new QueueSafe<OdEntBase>(5);
			entriesToRead = new QueueSafe<OdEntBase>(5);
			entriesTpdoEntToUpdate = new QueueSafe<TpdoEnt>(0);

			_lockCounter = new object();
			EntriesListLock = new object();

			InfoCo = devInfo;
			CompasGlobals = newCanOpenMgr.CompasGlobals;
			if (InfoCo.Emulated)
			{
				InfoCo.TypePrefix = "EMU_CAN";
			}

			// A node with index 0 takes the index of an existing node with the same bus and node
			// id, so a replacement keeps its inventory index before AssignDeviceIndex runs.
			if (InfoCo.Index == 0)
			{
				foreach (CanOpenNode canOpenNode in CompasGlobals.CanMgr.DicoCanOpenNode)
				{
					if ((uint)canOpenNode.MyNodeIdMulti == (devInfo.DriverId * 1000 + devInfo.NodeId))
					{
						InfoCo.Index = canOpenNode.InfoCo.Index;
						break;
					}
				}
			}

			CompasGlobals.InventoryMgr.AssignDeviceIndex(InfoCo);

			EntriesTpdoEnt = new List<TpdoEnt>();
			CanOpenMgr = newCanOpenMgr;
			EntriesGlobalDico = new Dictionary<int, OdEntBase>();

			// An LSS node gets the Landatra profile only when the node it replaces is an
			// LssLandatraRectifier. Other LSS nodes only get the jump object for firmware upgrade.
			if ((InfoCo.Assignment != DeviceInfoCanNode.EAssignment.LSS) ||
			    (LssLandatraRectifier.IsOfMyType(devInfo.NodeWithInfoToCopy)))
			{
				// Init standard Landatra Profile
				if (TheObjDictStdLandatraEntry == null)
				{
					TheObjDictStdLandatraEntry = new ObjDictStdLandatraEntry();
					TheObjDictStdLandatraEntry.InitOnNode(this);
				}
			}
			else
			{
				// Init Firmware upgrade
				InitSegmentedBootloaderIfNot();
			}

			// The standard device profile is created for every node, and emulated nodes with LSS
			// data get their identity values seeded from it.
			if (TheObjDictStdDeviceEntry == null)
			{
				TheObjDictStdDeviceEntry = new ObjDictStdDeviceEntry();
				TheObjDictStdDeviceEntry.InitOdFor(this);
				if (InfoCo.Emulated && InfoCo.LssInfo != null)
				{
					TheObjDictStdDeviceEntry.OdProductCode.EmulValue(InfoCo.LssInfo.ProductId);
					TheObjDictStdDeviceEntry.OdRevisionNumber.EmulValue(InfoCo.LssInfo.RevisionNumber);
					TheObjDictStdDeviceEntry.OdSerialNumber.EmulValue(InfoCo.LssInfo.SerialNumber);
					TheObjDictStdDeviceEntry.OdVendorId.EmulValue(InfoCo.LssInfo.VendorId);
				}
			}

			// Copies live values from the node being replaced and runs the discovery check. It
			// then drops the reference so the old node is not kept alive through devInfo.
			if (devInfo.NodeWithInfoToCopy != null)
			{
				CopyOdEntriesValueFrom(devInfo.NodeWithInfoToCopy);
				_ = IsFullyDiscovered;

				devInfo.NodeWithInfoToCopy = null;
			}

			ResetTickMsgReceived();
			ResetHeartBeatTimeOut();
		}

		/// <summary>
		/// Builds the standard description linkables into CollectionOfLinkable and links them with
		/// the given equipment.
		/// </summary>
		protected void AddMitraStandardDescriptionTable(Equipment equ)
		{
			new LinkableIxdefenStdCanOpenNodeDesc(this)
				.InitAndGetCollection(CollectionOfLinkable, 1, 0, 0, 0, 0)
				.LinkWithEquipment(equ);
		}

		public bool IsCompatibleWithSoftware(string file)
		{
			bool ret = false;

			if (NodeIsNotLss)
			{
				string softwareString = SwInfo.ValueString;
				softwareString = softwareString.Replace(' ', '_');
				// Expects a 14-character software string (spaces become underscores). The file
				// name must start with its first 12 characters; the last two are the revision, see
				// SwInfoRevLandatra.
				if (softwareString.Length == 14)
				{
					ret = file.StartsWith(
						softwareString.Substring(0, 12),
						StringComparison.InvariantCulture
					);
				}
			}
			else if (InfoCo != null && InfoCo.LssInfo != null && !CompasGlobals.CanBootloader.IsActive)
			{
				// LSS device
				using (BinaryReader br = new BinaryReader(
					File.Open(CompasGlobals.FileMgr.GetFullPathUser("\\firmware\\" + file), FileMode.Open)))
				{
					if (InfoCo.LssInfo.RevisionNumber == GetRevisionNumberFromFile(br))
						ret = true;
				}
			}

			return ret;
		}

		/// <summary>
		/// Reads the first 44 bytes and takes bytes 42 and 43 high byte first. Example: 0x01 then
		/// 0x02 gives 258. If the single Read returns fewer than 44 bytes, the result is 0.
		/// </summary>
		private ushort GetRevisionNumberFromFile(BinaryReader file)
		{
			// revision number is at position 42 and 43
			byte[] bytes = new byte[44];
			int bytesRead = file.Read(bytes, 0, 44);

			// read 44 bytes of the file at the most
			if (bytesRead == 44)
			{
				int revNum = (bytes[42] << 8) + bytes[43];
				return (ushort)revNum;
			}

			return 0;
		}

		private bool _duplicationError;

		/// <summary>
		/// Set once by AskNecessaryRefresh when AlarmDuplicate fires and never cleared in this
		/// class.
		/// </summary>
		public bool DuplicationError
		{
			get { return _duplicationError; }
		}

		/// <summary>
		/// Marks the entry as the one awaiting a reply and stamps the request tick. Starting a new
		/// request while a different entry is still busy is logged for real nodes, but the new
		/// entry replaces it.
		/// </summary>
		public void NewSdoRequest(OdEntBase odEntBase)
		{
			lock (_lockCounter)
			{
				if (_busyOdEnt != null && _busyOdEnt != odEntBase && !InfoCo.Emulated)
				{
					CanOpenMgr.Logger.Error("ERROR BusyOdEnt not null !!!");
				}

				_busyOdEnt = odEntBase;
				tickMsgRequest = TimeMgr.CachedTickCount;
				_requestCounter = _requestCounter + 1;
				GlobalRequestCounter = GlobalRequestCounter + 1;
			}
		}

		public void SegmentedTransferComplete()
		{
			lock (_lockCounter)
			{
				_busyOdEnt = null;
			}
		}

		private OdEntBase _busyOdEnt; // Requested parameter, not answered yet, null = none

		/// <summary>
		/// Largest responses-minus-requests gap seen by AlarmDuplicate.
		/// </summary>
		internal int Maxdiff;
		private readonly object _lockCounter;
		private int _requestCounter = 0;
		private int _responseCounter = 0;

		public uint GlobalResponseCounter = 0;
		public uint GlobalRequestCounter = 0;

		public readonly object EntriesListLock;
		/// <summary>
		/// Re-entrancy guard for SendNextRequestIfAny; a nested call returns false at once.
		/// </summary>
		private int _check;
		/// <summary>
		/// Entry addressed by the last client request when this node answers as SDO server; segment
		/// requests continue on it.
		/// </summary>
		private OdEntBase _busyOdAsSlave;


		private bool IsSdoBusy()
		{
			lock (_lockCounter)
			{
				return (!(_busyOdEnt == null));
			}
		}

		private void NewSdoResponse()
		{
			lock (_lockCounter)
			{
				// We separate segmented and expeditive
				// Read and write session will not change  
				// the not busy status, only the communication partner
				// will act in this regard, by ANSWERING the started transac
				var segmentedBusyOdEnt = _busyOdEnt as OdEntSegmented;
				bool isWritingOrReadingSegmented = false;
				if (segmentedBusyOdEnt != null)
					isWritingOrReadingSegmented = segmentedBusyOdEnt.IsReading || segmentedBusyOdEnt.IsWriting;
				if(!isWritingOrReadingSegmented)
					_busyOdEnt = null;
				_responseCounter = _responseCounter + 1;
				GlobalResponseCounter = GlobalResponseCounter + 1;
				// Both counters are zeroed after 200 responses, so the duplicate check works on
				// windows of roughly 200 exchanges.
				if (_responseCounter > 200)
				{
					_responseCounter = 0;
					_requestCounter = 0;
				}
			}
		}

		/// <summary>
		/// Example: 30 requests and 47 responses give a gap of 17 (over 16) and a ratio of 47 × 100
		/// / 30 = 156 (over 150), so it returns true. Below 30 requests it never fires.
		/// </summary>
		private bool AlarmDuplicate()
		{
			int nDiff;
			lock (_lockCounter)
			{
				nDiff = _responseCounter - _requestCounter;
				if (Maxdiff < nDiff) Maxdiff = nDiff;
				return
					(nDiff > 16 && _requestCounter >= 30 && (_responseCounter*100/_requestCounter) > 150);
			}
		}

		/// <summary>
		/// Returns 100 unless responses exceed requests by more than 20. Example: 50 requests and
		/// 75 responses give 150.
		/// </summary>
		public int GetResponseOnRequestRatio()
		{
			lock (_lockCounter)
			{
				if (_responseCounter - _requestCounter > 20)
				{
					return (_responseCounter*100/_requestCounter);
				}
			}

			return (100);
		}

		/// <summary>
		/// Entries flagged for a manual read are queued first, and the periodic scan is skipped on
		/// such a pass. Otherwise the scan runs when globalNextTick is reached, at most 1000 ms
		/// apart. The next scan time is pulled back to the earliest NextTick still pending. Tick
		/// comparisons use subtraction so they survive counter wrap-around.
		/// </summary>
		private void UpdateEntriesToUpdate()
		{
			bool bRes = false;
			foreach (OdEntBase odEntRead in EntriesGlobalDico.Values)
			{
				if (odEntRead.ManualReadRequired)
				{
					entriesToRead.Enqueue(odEntRead);
					bRes = true;
				}
			}

			if (bRes) return;

			{
				int currentTicksCounter = TimeMgr.CachedTickCount;
				if ((globalNextTick - currentTicksCounter) > 0) return;
				globalNextTick = TimeMgr.CachedTickCount + 1000;

				{
					int ticks;
					foreach (OdEntBase odEntRead in EntriesGlobalDico.Values)
					{
						ticks = odEntRead.NextTick;
						if (odEntRead.RefreshTimeMs != 0)
						{
							if (!odEntRead.ManualReadRequired)
							{
								if ((ticks - currentTicksCounter) < 0) // Needs one update
								{
									entriesToRead.Enqueue(odEntRead);
									odEntRead.ResetWaitTick(); // Assuming that it will be updated
								}
								else if ((ticks - globalNextTick) < 0)
								{
									globalNextTick = ticks;
								}
							}
						}
					}

					// TPDO entries whose refresh is due are queued without resetting their tick
					// here.
					foreach (TpdoEnt tpdoEnt in EntriesTpdoEnt)
					{
						ticks = tpdoEnt.NextTick;
						if (tpdoEnt.RefreshTimems != 0)
						{
							if ((ticks - currentTicksCounter) < 0)
							{
								entriesTpdoEntToUpdate.Enqueue(tpdoEnt);
							}
							else if ((ticks - globalNextTick) < 0)
							{
								globalNextTick = ticks;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Sends at most one item per call, in order: a write, a read, then a TPDO refresh. A TPDO
		/// refresh does not mark the SDO channel busy. Locking _lockCounter again inside
		/// NewSdoRequest and IsSdoBusy works because C# locks are re-entrant on the same thread.
		/// </summary>
		private bool SendNextRequestIfAny()
		{
			if (_check > 0) return false;
			_check = _check + 1;
			bool ret = false;
			lock (_lockCounter)
			{
				if (!IsSdoBusy())
				{
					if (EntriesToWrite.Count > 0)
					{
						OdEntBase odEntWrite = EntriesToWrite.Dequeue();
						NewSdoRequest(odEntWrite);
						odEntWrite.WriteStart();
						ret = true;
					}
					else if (entriesToRead.Count > 0)
					{
						OdEntBase odEntRead = entriesToRead.Dequeue();
						NewSdoRequest(odEntRead);
						odEntRead.StartRefresh();
						ret = true;
					}
					else if (entriesTpdoEntToUpdate.Count > 0)
					{
						TpdoEnt tpdoEntToUpdate = entriesTpdoEntToUpdate.Dequeue();
						tpdoEntToUpdate.AskRefresh();
						ret = true;
					}
				}

				_check = _check - 1;
				return ret;
			}
		}


		public bool NodeIsBootloading()
		{
			return (CanOpenMgr.CANBootloader != null &&
			        CanOpenMgr.CANBootloader.IsActive &&
			        CanOpenMgr.CANBootloader.TheNodeIdMulti == MyNodeIdMulti);
		}

		/// <summary>
		/// Node id 0 is never polled. While an SDO is outstanding the method returns early until
		/// the timeout passes. The timeout is 1000 ms, 30000 ms for BeTi or CaAcan segmented
		/// firmware transfers, and 5000 ms for Eafu. On timeout the busy mark is dropped, and a
		/// bootload of those types is cancelled with a major site event.
		/// </summary>
		public void AskNecessaryRefresh()
		{
			if (MyNodeId == 0) return;
			if (IsSdoBusy())
			{
				int SDORequestTimeOut = 1000; // TICK Normal Timeout
				bool bootloaderMode = NodeIsBootloading();
				if (bootloaderMode && _busyOdEnt is OdEntSegmented)
				{
					if (CanOpenMgr.CANBootloader.ActualTypeOfBootload == CanBootloader.TypeOfBootload.BeTi ||
					    CanOpenMgr.CANBootloader.ActualTypeOfBootload == CanBootloader.TypeOfBootload.CaAcan)
					{
						SDORequestTimeOut = 30000; // Special TIMEOUT FOR FIRMWARE DOWNLOAD
					}
					else if (CanOpenMgr.CANBootloader.ActualTypeOfBootload == CanBootloader.TypeOfBootload.Eafu)
					{
						SDORequestTimeOut = 5000;
					}
				}

				if (DeviceLastRequestMoreThan(SDORequestTimeOut))
				{
					string alarmText = "Timeout for SDO:" + _busyOdEnt.InfoString();
					if (PlatformMgr.CompasMode == CompasMode.Pc)
					{
						Console.WriteLine(alarmText);
					}
					CanOpenMgr.Logger.Notice(alarmText);

					_busyOdEnt = null;
					if (bootloaderMode &&
					    (CanOpenMgr.CANBootloader.ActualTypeOfBootload == CanBootloader.TypeOfBootload.BeTi ||
					     CanOpenMgr.CANBootloader.ActualTypeOfBootload == CanBootloader.TypeOfBootload.CaAcan ||
					     CanOpenMgr.CANBootloader.ActualTypeOfBootload == CanBootloader.TypeOfBootload.Eafu))
					{
						// Firmware Transfer is too lengthy. Generates an error event to notify the operator, and end bootloading
						CompasGlobals.Site.AddEvent(ElementEvent.NewInformation(CStrSite.FirmwareTransferTimeout,
							(CStrGeneric.Inventory), (CStrGeneric.CanBus), SomeEnum.SeverityType.Major));
						CanOpenMgr.CANBootloader.CancelBootloading();
					}
				}
				else
				{
					return;
				}
			}

			if (IsAvailable)
			{
				// If nothing was queued, the queues are rebuilt and one more send is tried in the
				// same call.
				if (!SendNextRequestIfAny())
				{
					UpdateEntriesToUpdate();
					SendNextRequestIfAny();
				}
			}
			else
			{
				CanOpenMgr.Logger.Error("Node " + MyNodeIdMulti + " not available");
				if (ResetOdEntryValidWhenAbsent)
				{
					ResetAllOdEntryValid();
				}
			}

			if (AlarmDuplicate())
			{
				// The duplication error is logged only the first time it is detected.
				if (!_duplicationError)
				{
					_duplicationError = true;
					string DuplicationWarningString;
					lock (_lockCounter)
					{
						DuplicationWarningString = "Can Node duplication detected (" + MyNodeId + "): " +
						                           _responseCounter + "/" + _requestCounter;
					}

					CanOpenMgr.Logger.Error(DuplicationWarningString);
				}
			}
		}

		private void ResetAllOdEntryValid()
		{
			foreach (OdEntBase odEntry in EntriesGlobalDico.Values)
			{
				odEntry.Valid = false;
			}
		}

		/// <summary>
		/// Sums the expected SDO reads per second. Example: entries refreshed every 500 ms and 250
		/// ms give 2 + 4 = 6.
		/// </summary>
		public float GetotalUploadBySecond()
		{
			float MaxUploadCommunication = 0;
			foreach (OdEntBase odEntry in EntriesGlobalDico.Values)
			{
				if (odEntry.RefreshTimeMs != 0)
					MaxUploadCommunication = (MaxUploadCommunication + 1000f/odEntry.RefreshTimeMs);
			}

			return (MaxUploadCommunication);
		}

		/// <summary>
		/// Any reply refreshes the liveness tick and releases the busy mark, unless a segmented
		/// transfer is still reading or writing. The reply is routed by index/subindex, and the
		/// next queued request is sent at the end.
		/// </summary>
		public void ProcessSdoResponse(CanOpenMsg msg)
		{
			ResetTickMsgReceived();
			NewSdoResponse();
			switch (msg.SdoType)
			{
				case CanOpenMsg.SdoTypeE.AbortMsg:
				{
					uint value = msg.AbortValue;
					CanOpenMgr.Logger.Debug(LogString("RX SDO Abort Error", (uint)msg.NodeId, msg.SdoIndexSubIndex, value));
					int meIndexSubIndex = msg.SdoIndexSubIndex;
					if (EntriesGlobalDico.ContainsKey(meIndexSubIndex))
					{
						OdEntBase meOdEnt = EntriesGlobalDico[meIndexSubIndex];
						meOdEnt.ProcessServerInitiateUploadResponseAbort(value);

						// Periodic refresh stops only when both the abort just received and the
						// entry's stored abort code are 0x06020000, and only if
						// StopPeriodRefreshIfSdoAbort is set.
						if (StopPeriodRefreshIfSdoAbort && (meOdEnt.SdoAbortErrorCode == 0x06020000) &&
						    (value == 0x06020000))
						{
							// 0x06020000 = object does not exist in the object dictionary
							meOdEnt.RefreshTimeMs = 0;
							CanOpenMgr.Logger.Notice(
								LogString("Stopping SDO refresh", (uint)MyNodeId, meIndexSubIndex, value));
						}
					}

					if (CanOpenMgr.CANBootloader.TheNodeIdMulti == MyNodeIdMulti &&
					    CanOpenMgr.CANBootloader.IsActive &&
					    value == 0x08000021)
					{
						/* 0x08000021 means : "transfer refused by device, abort"  */
						CanOpenMgr.CANBootloader.EndTheBootload();
						CompasGlobals.Site.AddEvent(ElementEvent.NewInformation(CStrSite.FirmwareRefusedByDevice,
							(CStrGeneric.Inventory), (CStrGeneric.CanBus), SomeEnum.SeverityType.Major));
					}

				}
					break;
				case CanOpenMsg.SdoTypeE.ServerInitiateDownloadResponse:
				{
					if (CanOpenMgr.Logger.IsFullDebug) CanOpenMgr.Logger.Debug(LogString("RX SDO Down Resp", (uint)msg.NodeId, msg.SdoIndexSubIndex, msg.SdoValue));
					int meIndexSubIndex = msg.SdoIndexSubIndex;
					if (EntriesGlobalDico.ContainsKey(meIndexSubIndex))
					{
						EntriesGlobalDico[meIndexSubIndex].ProcessServerInitiateDownloadResponse();
					}
				}
					break;
				case CanOpenMsg.SdoTypeE.ServerInitiateUploadResponse:
				{
					if (CanOpenMgr.Logger.IsFullDebug) CanOpenMgr.Logger.Debug(LogString("RX SDO Init Up Resp", (uint)msg.NodeId, msg.SdoIndexSubIndex, msg.SdoValue));
					int meIndexSubIndex = msg.SdoIndexSubIndex;
					if (EntriesGlobalDico.ContainsKey(meIndexSubIndex))
					{
						EntriesGlobalDico[meIndexSubIndex].ProcessServerInitiateUploadResponse(msg.SdoValue);
					}
				}
					break;
				case CanOpenMsg.SdoTypeE.ServerUploadSegmentResponse:
					// Segment replies carry no index, so they go to whatever entry is busy, which
					// must be segmented.
					if (_busyOdEnt is OdEntSegmented)
					{
						if (CanOpenMgr.Logger.IsFullDebug) CanOpenMgr.Logger.Debug(LogString("RX SDO Seg Up Resp", (uint)msg.NodeId, msg.SdoIndexSubIndex, msg.SdoValue));
						((OdEntSegmented)_busyOdEnt).ProcessServerUploadSegmentResponse(msg.CanMsg.Data);
					}
					else
					{
						CanOpenMgr.Logger.Error(LogString("STRANGE 2", (uint)msg.NodeId));
					}
					break;
				case CanOpenMsg.SdoTypeE.ServerDownloadSegmentResponse:
					// While the bootloader is active, each acknowledged download segment advances
					// LineToSend for LSS nodes or nodes in bootloader mode.
					if (CanOpenMgr.CANBootloader.IsActive)
					{
						if (!NodeIsNotLss || BootloaderMode) CanOpenMgr.CANBootloader.LineToSend++;
					}

					if (_busyOdEnt is OdEntSegmented)
					{
						if (CanOpenMgr.Logger.IsFullDebug) CanOpenMgr.Logger.Debug(LogString("RX SDO Seg Down Resp Ack", (uint)msg.NodeId));
						((OdEntSegmented)_busyOdEnt).ProcessServerDownloadSegmentResponse();
					}
					else
					{
						CanOpenMgr.Logger.Error(LogString("STRANGE 3", (uint)msg.NodeId));
					}
					break;
				default:
					GC.KeepAlive(msg);
					break;
			}

			SendNextRequestIfAny();
		}

		public static string LogString(string action, uint node)
		{
			return action.PadRight(30) + node.ToString().PadRight(5);
		}

		public static string LogString(string action, uint node, int indexSubIndex)
		{
			return action.PadRight(30) + node.ToString().PadRight(5) + indexSubIndex.ToString("X6").PadRight(8);
		}

		public static string LogString(string action, uint node, int indexSubIndex, uint value)
		{
			return action.PadRight(30) + node.ToString().PadRight(5) + indexSubIndex.ToString("X6").PadRight(8) + value.ToString("X8").PadRight(10);
		}

		/// <summary>
		/// PDO types other than TxPdo1 to TxPdo4, or slots left null by the derived class, only
		/// refresh the liveness tick.
		/// </summary>
		public void ProcessPdo(CanOpenMsg msg)
		{
			TpdoEnt tpdoEnt = null;
			switch (msg.MsgType)
			{
				case CanOpenMsg.CanOpenMsgType.TxPdo1:
					tpdoEnt = Tpdo1;
					break;
				case CanOpenMsg.CanOpenMsgType.TxPdo2:
					tpdoEnt = Tpdo2;
					break;
				case CanOpenMsg.CanOpenMsgType.TxPdo3:
					tpdoEnt = Tpdo3;
					break;
				case CanOpenMsg.CanOpenMsgType.TxPdo4:
					tpdoEnt = Tpdo4;
					break;
			}

			ResetTickMsgReceived();
			if (tpdoEnt != null)
			{
				tpdoEnt.OnReivedPdoStandard(msg.DataCopy(), msg.CanMsg.Length);
			}

		}

		/// <summary>
		/// Lets this node answer as an SDO server, which is allowed only when emulated or at node
		/// id 127. An upload request for an unknown entry gets a NotFound abort, while a download
		/// request for an unknown entry is ignored without reply.
		/// </summary>
		public void ProcessSdoRequest(CanOpenMsg coMsg)
		{
			if (!InfoCo.Emulated && MyNodeId != 127)
			{
				CanOpenMgr.Logger.Error("SDO request to node other than 127");
				return;
			}

			ResetTickMsgReceived();
			switch (coMsg.SdoType)
			{
				case CanOpenMsg.SdoTypeE.ClientInitiateUploadRequest:

				{
					int indexsubindex = coMsg.SdoIndexSubIndex;
					if (EntriesGlobalDico.ContainsKey(indexsubindex))
					{
						OdEntBase odEntBase = EntriesGlobalDico[indexsubindex];
						_busyOdAsSlave = odEntBase;
						odEntBase.AnswerClientInitiateUploadRequest();
						return;
					}
					else
					{
						CanMsg canMsg = CanOpenMsg.SdoResponseAbort(MyNodeId, indexsubindex,
							CanOpenMsg.EAbort.NotFound);
						SendCanMsg(canMsg, false);
					}
				}
					break;
				case CanOpenMsg.SdoTypeE.ClientInitiateDownloadRequest:
				{
					int indexsubindex = coMsg.SdoIndexSubIndex;
					if (EntriesGlobalDico.ContainsKey(indexsubindex))
					{
						OdEntBase odEntBase = EntriesGlobalDico[indexsubindex];
						_busyOdAsSlave = odEntBase;
						odEntBase.AnswerClientInitiateDownloadRequest(coMsg.SdoValue);
					}
				}
					break;
				case CanOpenMsg.SdoTypeE.ClientUploadSegmentRequest:
					var odEntSegmented = _busyOdAsSlave as OdEntSegmented;
					if (odEntSegmented != null)

					{
						odEntSegmented.AnswerClientUploadSegmentRequest(coMsg);
					}
					else
					{
						GC.KeepAlive(_busyOdAsSlave);
					}
					break;
				case CanOpenMsg.SdoTypeE.ClientDownloadSegmentRequest: // Bootload
					var odEntSegmentedDown = _busyOdAsSlave as OdEntSegmented;
					if (odEntSegmentedDown != null)
					{
						odEntSegmentedDown.ProcessClientDownloadSegmentRequest(coMsg.CanMsg.Data);
					}
					else
					{
						GC.KeepAlive(_busyOdAsSlave);
					}
					break;
				default:
				{
					GC.KeepAlive(coMsg);
				}
					break;
			}
		}

		/// <summary>
		/// Uses the TheObjDictStdLandatraEntry profile when present, else the LSS info of the
		/// standard device profile; SwInfoDefault, ProductName, HwRev and SerialNumber choose the
		/// same way.
		/// </summary>
		private IEntry HwInfoDefault
		{
			get
			{
				if (TheObjDictStdLandatraEntry != null)
				{
					return TheObjDictStdLandatraEntry.HwInfo;
				}
				return TheObjDictStdDeviceEntry.LssInfo;
			}
		}

		public virtual IEntry HwInfo
		{
			get { return HwInfoDefault; }
		}

		protected IEntry SwInfoDefault
		{
			get
			{
				if (TheObjDictStdLandatraEntry != null)
				{
					return TheObjDictStdLandatraEntry.SwInfo;
				}
				else
				{
					return TheObjDictStdDeviceEntry.LssInfo;
				}
			}
		}

		/// <summary>
		/// Reads characters 12 and 13 of the software string as the revision. "RD" or "XX" give -1;
		/// a string shorter than 14 gives 0. Example: "...07" gives 7, and rev stays 0 when the
		/// parse does not write it.
		/// </summary>
		public int SwInfoRevLandatra()
		{
			if (SwInfo.ValueString.Length >= 14)
			{
				string RevValue = SwInfo.ValueString.Substring(12, 2);
				if ((RevValue == "RD") || (RevValue == "XX")) return -1;
				uint rev = 0;
				SomeFunctions.TryParseAndWriteUInt(RevValue, ref rev, 0, 99);
				return (int)(rev);
			}

			return (0);
		}

		public virtual IEntry SwInfo
		{
			get { return SwInfoDefault; }
		}

		public virtual IEntry ProductName
		{
			get
			{
				if (TheObjDictStdLandatraEntry != null)
				{
					return TheObjDictStdLandatraEntry.ProductName;
				}
				else
				{
					return TheObjDictStdDeviceEntry.OdProductCode;
				}
			}
		}

		public IEntry HwRev
		{
			get 
			{
				if (TheObjDictStdLandatraEntry != null)
				{
					return TheObjDictStdLandatraEntry.OdHwRev;
				}
				else
				{
					return TheObjDictStdDeviceEntry.OdRevisionNumber;
				}
			}
		}

		public IEntry SerialNumber
		{
			get 
			{
				if (TheObjDictStdLandatraEntry != null)
				{
					return TheObjDictStdLandatraEntry.SerialNumber;
				}
				else
				{
					return TheObjDictStdDeviceEntry.OdSerialNumber;
				}				
			}
		}

		/// <summary>
		/// Writes a header and then one row per dictionary entry. Values are decoded only for the
		/// exact types listed, so other types, subclasses included, show "NA".
		/// </summary>
		public void AppendAllInfo(StringBuilder strBuilder)
		{
			strBuilder.Append(
				"Name".PadRight(20) +
				"ind".PadRight(7) +
				"sub".PadRight(5) +
				"L".PadRight(2) +
				"ValueHex".PadRight(11) +
				"ValueDec".PadRight(14) +
				"RateMs".PadRight(8) +
				"Update".PadRight(6) +
				"Valid".PadRight(6) +
				"WrOk".PadRight(6) +
				"AgeReq".PadRight(10) +
				"AgeUpd".PadRight(10) +
				"WrErr\r\n");
			foreach (OdEntBase odEntBase in EntriesGlobalDico.Values)
			{
				string strState;
				string stringValue;
				strState = "";
				stringValue = "NA";
				if (odEntBase.GetType() == typeof(OdEntBool))
				{
					bool value = ((OdEntBool)odEntBase).Value;
					stringValue = value.ToString(StringMgr.TheCultureInfo);
				}
				else if (odEntBase.GetType() == typeof(OdEntFloat))
				{
					float value = (((OdEntFloat)odEntBase)).Value;
					stringValue = value.ToString(StringMgr.TheCultureInfo);
				}
				else if (odEntBase.GetType() == typeof(OdEntInt))
				{
					int value = (((OdEntInt)odEntBase)).Value;
					stringValue = value.ToString(StringMgr.TheCultureInfo);
				}
				else if (odEntBase.GetType() == typeof(OdEntUInt))
				{
					uint value = (((OdEntUInt)odEntBase)).Value;
					stringValue = value.ToString(StringMgr.TheCultureInfo);
				}
				else if (odEntBase.GetType() == typeof(OdEntSegmented))
				{
					strState = "  AsString: " + (((OdEntSegmented)odEntBase)).GetEntryAsString();
				}

				strBuilder.Append(
					(odEntBase.Key.Str.PadRight(20) + "0x" + odEntBase.Index.ToString("X", StringMgr.TheCultureInfo))
						.PadRight(7) +
					(" 0x" + odEntBase.SubIndex.ToString("X", StringMgr.TheCultureInfo)).PadRight(6) +
					odEntBase.Length.ToString(StringMgr.TheCultureInfo).PadRight(2) +
					("0x" + odEntBase.CoEntValue.ToString("X")).PadRight(11) +
					stringValue.PadRight(14) +
					odEntBase.RefreshTimeMs.ToString(StringMgr.TheCultureInfo).PadRight(8) +
					odEntBase.UpdateReceived.ToString(StringMgr.TheCultureInfo).PadRight(6) +
					odEntBase.Valid.ToString(StringMgr.TheCultureInfo).PadRight(6) +
					odEntBase.WriteSuccess.ToString(StringMgr.TheCultureInfo).PadRight(6) +
					(odEntBase.TimeMsSinceLastRequest.ToString(CultureInfo.InvariantCulture) + "ms").PadRight(10) +
					(odEntBase.TimeMsSinceLastUpdate.ToString(CultureInfo.InvariantCulture) + "ms").PadRight(10) +
					odEntBase.AbortCodeAsString +
					odEntBase.WriteError.ToString(CultureInfo.InvariantCulture) +
					"( Req:" + odEntBase.CounterRequest +
					" Resp:" + odEntBase.CounterResponse + ")" +
					strState +
					"\r\n"
					);
			}
		}

		public virtual void RefreshSlow()
		{

		}

		public virtual void BindWithSensorsAndActuators(SensorsAndActuators equipment)
		{

		}

		protected virtual void SetAsNew()
		{
		}

		private Equipment _equipmentSimpleLink;

		/// <summary>
		/// Setting an equipment records its absolute path in InfoCo.EquPath; setting null calls the
		/// SetAsNew hook instead.
		/// </summary>
		public Equipment EquipmentSimpleLink
		{
			get { return _equipmentSimpleLink; }
			set
			{
				_equipmentSimpleLink = value;
				if (_equipmentSimpleLink != null) InfoCo.EquPath = _equipmentSimpleLink.GetAbsolutePath();
				else SetAsNew();
			}
		}

		/// <summary>
		/// Example: if the last reply came within 15 s the node is available. Otherwise a request
		/// sent within the last 10 s makes it unavailable. Failing both, it stays available only if
		/// it replied within 30 s, so last reply 20 s ago with last request 12 s ago gives true.
		/// </summary>
		public bool IsAvailable
		{
			get
			{
				if (CanOpenMgr == null) return false;
				if (HasBeenRemovedByCanOpenDriver) return false;
				if (!CanOpenMgr.DicoCanOpenNode.Contains(MyNodeIdMulti)) return (false);
				if (!DeviceIsNotRespondingSince(15000)) return true;
				if (!DeviceLastRequestMoreThan(10000)) return false;
				return (!DeviceIsNotRespondingSince(30000));
			}
		}

		public SomeEnum.DevStatus DevStatus
		{
			get { return IsAvailable ? SomeEnum.DevStatus.Ok : SomeEnum.DevStatus.Absent; }
		}

		/// <summary>
		/// Derived nodes can override this to require a higher licence than Basic.
		/// </summary>
		public virtual LicInfo RequiredLicence()
		{
			return LicInfo.Basic;
		}

	}

}
