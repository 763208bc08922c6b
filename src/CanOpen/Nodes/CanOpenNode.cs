/*
 * Represents one CANopen node for the bus driver. It holds the node's object dictionary entries,
 * schedules their SDO refreshes, paces outgoing writes and reads, and takes in the responses that
 * the CANOpen driver passes to it. AskNecessaryRefresh is the periodic entry point: it drains the
 * write, refresh, TPDO and segmented queues through SendNextMessages, then refills them with
 * UpdateEntriesToUpdate once all four are empty. The On* handlers update the liveness ticks, entry
 * values and the request/response counters used to detect a duplicate node, and BusyOdEntSegmented
 * tracks one segmented transfer at a time. Identity strings come from standard entries, and the
 * Emul* methods build simulated SDO response frames.
 */
using System;
using CanOpenNodeType = ZalmeMex.Features.CanOpen.CanOpenNodeType;
using System.Collections.Generic;
using TpdoEnt = ZalmeMex.Features.CanOpen.OdEntries.TpdoEnt;
using OdEntFloat = ZalmeMex.Features.CanOpen.OdEntries.OdEntFloat;

namespace ZalmeMex.CanOpen.Nodes {
	public class CanOpenNode : ZalmeMex.Features.Inventory.IDevice {
		public int				CounterInRemoveCondition;
		public CanOpenNodeType	MyCanOpenNodeType;
		public bool				IsEmulated;
		public bool				HasBeenRemovedByCanOpenDriver;
		/// <summary>
		/// Created in the constructor on 0x1F51 sub 1; JumpToBootloader writes 1 to it.
		/// </summary>
		public OdEntUInt				OdJumpObject;
		/// <summary>
		/// Created in the constructor on 0x1F50 sub 1; UpgradeFirmware streams the firmware bytes
		/// through it as a segmented write.
		/// </summary>
		public OdEntSegmented			OdNewFirmwareObject;
		/// <summary>
		/// Set by SetInBootLoadMode. It makes GetNodeExtensionFullObject return null and raises
		/// AskNecessaryRefresh's segmented transfer timeout from 60 s to 600 s.
		/// </summary>
		public bool				BootloaderMode;
		/// <summary>
		/// Counted in 100 ms units: ResetHeartBeatTimeOut multiplies it by 100, so the default of
		/// 100 gives a 10,000 ms wait.
		/// </summary>
		public int				HeartBeatTime100Ms;
		/// <summary>
		/// Replaced at every ResetHeartBeatTimeOut. While it is null, HeartBeatTimeOut reports
		/// true.
		/// </summary>
		public ZalmeMex.TimeLib.WaitForTicks	WaitHeartBeatTimeOut;
		/// <summary>
		/// Milliseconds between the two latest ResetHeartBeatTimeOut calls, or 0 when no earlier
		/// wait existed, as in the constructor's first call.
		/// </summary>
		public int				MsBetweenHeartBeat;
		/// <summary>
		/// Environment.TickCount at the last message from the node. It is only ever compared by
		/// subtraction, so TickCount wrap-around does not break the checks.
		/// </summary>
		public int				TickLastCANMsgReceived;
		/// <summary>
		/// Tick of the last request; the constructor starts it 60 s in the past.
		/// </summary>
		public int				TickLastRequest;	
		/// <summary>
		/// Driver the node is registered in; when it is null, IsAvailable is false and no emulated
		/// frames can be queued.
		/// </summary>
		public CANOpen			CANOpen;
		public bool				NodeFullyCreated;
        /// <summary>
        /// Created empty by the constructor and exposed read-only through Entries.
        /// </summary>
        public Dictionary<String,ZalmeMex.Entry.IEntry> DicoEntries ;
	
        public Dictionary<String,ZalmeMex.Entry.IEntry> Entries
        {
          get
          {
            return DicoEntries; 
          }
        }
        /// <summary>
        /// The linkable collections the node's BindWithSensorsAndActuators built (their owner list:
        /// InitAndGetCollection adds each one), as Features.CanOpen.CanOpenNode holds them.
        /// </summary>
        public List<ZalmeMex.Elements.LinkableElements> CollectionOfLinkable
        {
          get
          {
            return _collectionOfLinkable;
          }
        }
        private readonly List<ZalmeMex.Elements.LinkableElements> _collectionOfLinkable = new List<ZalmeMex.Elements.LinkableElements>();
	    // Used for dynamic association with updated entries
		public Dictionary<int, OdEnt>		EntriesGlobalDico;
		/// <summary>
		/// Scanned by UpdateEntriesToUpdate; entries that are due are queued in
		/// EntriesTpdoEntToUpdate.
		/// </summary>
		public List<TpdoEnt>				EntriesTpdoEnt;
		/// <summary>
		/// Uses the same key format as EntriesGlobalDico: the index shifted left 8 bits plus the
		/// subindex, so 0x1F50 sub 1 is 0x1F5001.
		/// </summary>
		public Dictionary<int, OdEntSegmented>		EntriesSegmented;
		
		//Event
		public delegate void ReceivedSHeartBeat(byte aStateHearBeat); 
		public ReceivedSHeartBeat		OnReceivedSHeartBeat;
		
		//Produced Messages, are added to this in canOpen.Tpdo form, according to canOpenConfigFile (cocf or eds)
		public	TpdoEnt		Tpdo1, Tpdo2, Tpdo3, Tpdo4;
		
		//Sdo Segmented operation in progress
		public	OdEntSegmented	BusyOdEntSegmented = null;
		/// <summary>
		/// Start tick against which AskNecessaryRefresh times out the busy segmented transfer.
		/// </summary>
		public	int				BusyOdEntSegmentedTickStart = System.Environment.TickCount;
		//For monitoring
		public ZalmeMex.Monitoring.CompasGlobals	CompasMonitoringGlobals;

		
		//State Transition (might be tricky, as it is unknown how it is generated...)
		public enum StateHeartBeatType : byte {
			BootUp = 0,
			Stopped = 0x04,
			Operational = 0x05,
			PreOperational = 0x7F
		};
		


		/// <summary>
		/// Counts constructions across all nodes; nothing in this class decrements it.
		/// </summary>
		private static int 			_totalNodeCreated = 0;
		
		/// <summary>
		/// Created by the constructor only for non-LSS nodes, and read only by the non-LSS branches
		/// of the identity properties.
		/// </summary>
		public ObjDictStdIxdefenEntry		TheObjDictStdIxdefenEntry = null;
		/// <summary>
		/// The name the emulated nodes of Features.Emulation give the node's standard entries.
		/// </summary>
		public ObjDictStdIxdefenEntry TheObjDictStdLandatraEntry
		{
			get { return TheObjDictStdIxdefenEntry; }
		}
		/// <summary>
		/// Created by the constructor for every node. The LSS branches read vendor, product,
		/// revision and serial number from it.
		/// </summary>
		public ObjDictStdDeviceEntry	TheObjDictStdDeviceEntry = null;
		/// <summary>
		/// Tries the software string read from the node first, then the software recorded in the
		/// device info; either match is enough.
		/// </summary>
		public bool IsMatchingSoftwareOfProduct(ZalmeMex.Models.PellaNor product)
		{
			if(product.SoftwareIsMatching (SwInfo)) return true;
			if(product.SoftwareIsMatching (InfoCO.Software)) return true;
			return false;
		}

		// Public Method for Emulated NEW FIRMWARE
		public byte[]	fileAsArray;	// made global for debug purpose only
		/// <summary>
		/// Earliest tick at which UpdateEntriesToUpdate scans the entries again.
		/// </summary>
		public int		GlobalNextTick;
		/// <summary>
		/// Pending writes; SendNextMessages sends these before any refresh.
		/// </summary>
		public List<OdEnt> 					EntriesToWrite;
		/// <summary>
		/// OdEnt refreshes that UpdateEntriesToUpdate found due; SendNextMessages drains them after
		/// the writes.
		/// </summary>
		public List<OdEnt> 					EntriesToUpdate;
		public List<TpdoEnt> 				EntriesTpdoEntToUpdate;
		public List<OdEntSegmented> 		EntriesSegmentedToUpdate;
		/// <summary>
		/// Message budget that AskNecessaryRefresh passes to SendNextMessages. The constructor sets
		/// it to 1, and one-message mode forces it back to 1.
		/// </summary>
		protected int	MaxMsgIn100Ms;
		/// <summary>
		/// A node counts as available if it answered within 15 s. If it did not, it counts as
		/// unavailable only when a request went out within the last 10 s and got no answer. Silence
		/// with no recent request is still treated as available. Example: last message 20 s ago and
		/// last request 3 s ago gives false; the same message age with the last request 30 s ago
		/// gives true.
		/// </summary>
		public bool IsAvailable {
			get {
				if (CANOpen == null) {
					return false;
				} //No canOpenCleitn available
				if (HasBeenRemovedByCanOpenDriver) return false;
				if(!CANOpen.DicoCanOpenNode.ContainsKey(MyNodeId)) return false;
				// Hearbeat is normally used
                if(!DeviceIsNotRespondingSince(15000)) return true;
				if(!DeviceLastRequestMoreThan(10000)) return false;
				return true;
		}
		}
		
                public ZalmeMex.Elements.SomeEnum.DevStatus	DevStatus {
			get {
				if (IsAvailable) { return ZalmeMex.Elements.SomeEnum.DevStatus.Ok;}
				return ZalmeMex.Elements.SomeEnum.DevStatus.Absent;
				        }
		}
		public OdEnt	lastRequestOd;
		/// <summary>
		/// When true, AskNecessaryRefresh holds back while WaitingResponse is set, and each SDO
		/// response sends the next queued message at once through SendNextMessages(1).
		/// </summary>
		public	bool	OneMessageAtTheTime;
		/// <summary>
		/// Cleared by download and error responses, and by AskNecessaryRefresh once the last
		/// request is more than 1 s old.
		/// </summary>
		public	bool	WaitingResponse;
		/// <summary>
		/// The base class never claims a node. Node classes listed in GetListOfTYpes provide their
		/// own static test.
		/// </summary>
		public static	bool	NodeIsOfMyType(CanOpenNode anode)
		{
			return false;
		}
		
        public bool NodeIsNotLss
        {
          get
          {
            // Reads InfoCO, so InfoCO must be set before this property or any identity property is
            // used.
            return !InfoCO.IsLss;
          }
        }
        public bool EqualTo(ZalmeMex.Features.Inventory.IDevice idev)
    			{
				// Anything that is not a CanOpenNode, including null, is never equal.
				CanOpenNode aCon = idev as CanOpenNode;
				if (aCon == null)
				{
					return false;
				}
				// Two devices are equal only for non-LSS nodes with the same bus and node id.
				if (NodeIsNotLss && ( aCon.MyNodeIdMulti == MyNodeIdMulti))return true;			
				return false;
			}		

			
			//used to inform _Canopen that device is alive
			public void ResetTickLastCANMsgReceived()
			{
				// Called on every received response, so it feeds IsAvailable and
				// DurationSinceLastCommunication.
				TickLastCANMsgReceived = System.Environment.TickCount;
			}
			
			public void ResetTickLastMsgRequest()
			{
				TickLastRequest = System.Environment.TickCount;			
			}
			// true if CANOpen Device Did is not responding
			public	bool DeviceIsNotRespondingSince(int timeInMs) {
				   // Subtracting ticks, rather than comparing them, stays correct across the
				   // TickCount wrap as long as the gap is below Int32.MaxValue ms. Example: last
				   // message at 1000, now 17000, timeInMs 15000: diff 16000 > 15000, so true.
				   int diff = System.Environment.TickCount-TickLastCANMsgReceived;
				   return diff>timeInMs;				   
			}
			public	bool DeviceLastRequestMoreThan(int timeInMs) {
				   // Same subtraction rule as DeviceIsNotRespondingSince, applied to
				   // TickLastRequest.
				   int diff = System.Environment.TickCount-TickLastRequest;
				   return diff>timeInMs;				   
			}
                        
			public int DurationSinceLastCommunication {
			get { 
				// Milliseconds since the last message from the node, with the same wrap-safe
				// subtraction.
				return System.Environment.TickCount-TickLastCANMsgReceived;
			}
		}
			
			public void				ResetHeartBeatTimeOut() {
				// Counts as a received message as well, so a heartbeat keeps the node available.
				ResetTickLastCANMsgReceived();
				// Measures how long the previous wait ran before it is replaced, which gives the
				// observed heartbeat period.
				if(WaitHeartBeatTimeOut != null) MsBetweenHeartBeat = System.Environment.TickCount - WaitHeartBeatTimeOut.StartTicks;
				else MsBetweenHeartBeat =  0;
				// Example: HeartBeatTime100Ms 100 gives a TimeSpan of 10,000 ms.
				WaitHeartBeatTimeOut = new ZalmeMex.TimeLib.WaitForTicks(new TimeSpan(0,0,0,0,HeartBeatTime100Ms*100));
			}
			
			public	static Dictionary<String,Type>	GetListOfTYpes()
			{
				// A new dictionary on every call. Dictionary.Add throws on a duplicate key, so
				// every key added here must be distinct.
				Dictionary<String,Type> aListOfTypes = new Dictionary<String,Type>();
			   aListOfTypes.Add(   "RectCordex"		, typeof(NodeRectifierCordex));
			   aListOfTypes.Add(   "ConvCordex"                        ,typeof(NodeConverterCordex)     );
			   aListOfTypes.Add(   "MCU"                               ,typeof(NodeMcu)	                );
			   aListOfTypes.Add(   "1"               ,typeof(NodeExtensionAdio7)		);
			   aListOfTypes.Add(   "2"               ,typeof(NodeExtensionAdio8)		);
			   aListOfTypes.Add(   "3"               ,typeof(NodeExtensionSam       ) );
			   aListOfTypes.Add(   "4"                 ,typeof(NodeExtensionBiom       ) );
			   aListOfTypes.Add(   "5" ,typeof(NodeExtensionAdio9LordaDor  ) );
			   aListOfTypes.Add(   "6"        ,typeof(NodeExtensionAdio10Mcu  ) );
			   aListOfTypes.Add(   "7",typeof(NodeExtensionAlphaBcm2V ) );
			   aListOfTypes.Add(   "8"             ,typeof(NodeCentral				 ) );
			   aListOfTypes.Add(   "9"              ,typeof(NodeCdm					 ) );
			   aListOfTypes.Add(   "10"              ,typeof(NodeExtensionBiom       ) );
			   aListOfTypes.Add(   "11"            ,typeof(NodeLvd					 ) );
			   aListOfTypes.Add(   "12"            ,typeof(NodeT2S					 ) );
			   
			   
			   aListOfTypes.Add(   "RectMitra"		, typeof(NodeRectifierCar)	);
			   aListOfTypes.Add(   "8r8d"			, typeof(NodeExtension8R8D)	);
			   aListOfTypes.Add(   "ShuntMux"		, typeof(NodeExtensionShuntMux)	);
						   
			   return(aListOfTypes);
			}
			
			public CanOpenNode	GetNodeExtensionFullObject(CANOpen localCANOpen)
			{
				// A node in bootloader mode is never replaced by a specialised type.
				if(BootloaderMode) return null;

				Dictionary<String,Type>  aListOfTypes = GetListOfTYpes();

				// Each listed type's static NodeIsOfMyType is asked about this node, and the first
				// type found that answers true is built.
				foreach(String type in aListOfTypes.Keys) {

					// GetMethod without FlattenHierarchy does not return inherited static methods,
					// so a listed type without its own public static NodeIsOfMyType gives null
					// here and is skipped.
					System.Reflection.MethodInfo method = aListOfTypes[type].GetMethod("NodeIsOfMyType");
					if(method != null ) {
						object o = method.Invoke(null, new Object[1] { this });
						if (o != null) {
							if((bool) o) {
								// Only a constructor taking exactly (CompasGlobals, CANOpen,
								// DeviceInfoCanOpenNode) is used; a matching type without it is
								// passed over.
								System.Reflection.ConstructorInfo cons = aListOfTypes[type].GetConstructor(new Type[] {typeof(ZalmeMex.Monitoring.CompasGlobals), 
																													typeof(CANOpen), 
																													typeof(ZalmeMex.Inventory.DeviceInfoCanOpenNode)});
								if(cons != null) {
									// Set before the constructor runs so the new object's
									// constructor copies this node's live values and then clears
									// the field.
									InfoCO.NodeWithInfoToCopy = this;

                  // The new node shares this node's InfoCO object rather than a new one.
                  object o1 = cons.Invoke(new Object[] { CompasMonitoringGlobals, localCANOpen, InfoCO });
									if (o1 != null) {
											CanOpenNode	toReturn = o1 as CanOpenNode;
											return toReturn;
									}
								}
							}
						}
					}
				}
				return null;
			}
			
			// Coy all values from given node
			public void CopyOdEntriesValueFrom(CanOpenNode oldNode)
			{
				
				// Entries are matched by IndexSubIndex key. Keys the old node has but this node
				// lacks are skipped, and entries only this node has keep their own values.
				foreach(OdEnt anOdEnt in oldNode.EntriesGlobalDico.Values) {
					if(EntriesGlobalDico.ContainsKey(anOdEnt.IndexSubIndex)) { 
						EntriesGlobalDico[anOdEnt.IndexSubIndex].CopyLiveDataFrom(anOdEnt);
					}
				}
			}

			
			
		// Methods used to store received values to OdEnt with Valid == false
		// As CanIf doesn't do Real Floating point arithmetic + Truncate dor short
		// Values will be look like "toogling"
		// Next Methods are usefull to check if any value has changed
		
		public static bool CheckAndUpdateIfNecessary(float source, OdEntFloat target)
		{
			bool hasChanged = false;
			// Both values are cut to two decimals with Math.Floor before comparing, so small float
			// noise does not count as a change. Example: target 1.234, source 1.237 both give
			// 1.23, so no update; source 1.241 gives 1.24, so the target is updated. The update
			// also needs target.Valid to be true.
			if ( (Math.Floor(target.Value * 100d) / 100d) != (Math.Floor(source * 100d) / 100d) && target.Valid)
			{
				target.Value = source;
				hasChanged = true;
			}
			return hasChanged;
		}
		public static bool CheckAndUpdateIfNecessary(int source, OdEntInt target)
		{
			bool hasChanged = false;
            // Exact comparison; as with the float overload, a target whose Valid is false is never
            // updated.
            if (target.Value != source && target.Valid)
			{
				target.Value = source;
				hasChanged = true;
			}
			return hasChanged;
		}
				public static bool CheckAndUpdateIfNecessary(UInt32 source, OdEntUInt target)
		{
			bool hasChanged = false;
            if (target.Value != source && target.Valid)
			{
				target.Value = source;
				hasChanged = true;
			}
			return hasChanged;
		}
				public static bool CheckAndUpdateIfNecessary(bool source, OdEntBool target)
		{
			bool hasChanged = false;
            if (target.Value != source && target.Valid)
			{
				target.Value = source;
				hasChanged = true;
			}
			return hasChanged;
		}

		                public ZalmeMex.Inventory.DeviceInfoCanOpenNode InfoCO {
			// Most identity and id properties read through this, so it is assigned early in the
			// constructor.
			get { return _infoCo; }
			set { _infoCo = value; }
		}

		public ZalmeMex.Inventory.DeviceInfo Info {
			get { return InfoCO; }
		}
		
		public uint MyNodeId {
			get { return InfoCO.NodeId; }
		}
		
		/// <summary>
		/// Bus and node id in one key: bus 2, node 5 gives 2005 (node ids stay below 1000).
		/// </summary>
		public uint MyNodeIdMulti {
			// Example: DriverId 2, NodeId 5 gives 2 * 1000 + 5 = 2005.
			get { return InfoCO.DriverId * 1000 + InfoCO.NodeId; }
		}
		
		private ZalmeMex.Inventory.DeviceInfoCanOpenNode _infoCo;
		
		
		/// <summary>
		/// The node stops being polled while its firmware is downloaded. Nodes other than the CAN
		/// ACAN ones are first given factory access (4660 in 0x2008 sub 1).
		/// </summary>
		public void SetInBootLoadMode(bool isCaAcan)
		{
			BootloaderMode = true;
			if (!isCaAcan)
			{
				// The access entry is created on the first call and reused on later ones.
				if (_coSetFactoryAccess == null)
				{
					_coSetFactoryAccess = new OdEntUInt(this, "SetFactAcc", 8200, 1, 2, 0, SomeDelegates.OdUIntDelegateNothing);
				}
				_coSetFactoryAccess.Write(4660);
			}
		}
		private OdEntUInt _coSetFactoryAccess;
		
		//Jump Method
		public	bool JumpToBootloader()
		{
			// Returns the result of the write call.
			return OdJumpObject.Write(1);
		}
		
		//Upgrade Method
		public	void UpgradeFirmware(string newFirmwareFilename)
		{
			// The array is kept in fileAsArray, then passed to the segmented write.
			fileAsArray = GetFirmwareFileAsArray(newFirmwareFilename);
			InitiateFirmwareDownload(fileAsArray);
			
		}
		
		private byte[]	GetFirmwareFileAsArray(string newFirmwareFilename)
		{
			// Firmware files are looked up under the flash path in user\firmware.
			System.IO.BinaryReader 	fileReader = new System.IO.BinaryReader(System.IO.File.Open(Monitoring.CompasStaticVars.FlashPath +"\\user\\firmware\\" + newFirmwareFilename, System.IO.FileMode.Open));

			long length;
			length = fileReader.BaseStream.Length;
			int count = 0;   // counter within the file
			//	Read the header
			byte[] firm = new byte[length-40];
			
			// Reads the file byte by byte and drops its first 40 bytes as a header. Example: a
			// 1040-byte file gives a 1000-byte array that starts at file offset 40.
			while(count < length) {
				byte b = fileReader.ReadByte();
				//Skip the first 40 bytes (header)
				if(count >= 40) {
					firm[count-40] = b;
				}
				count++;
			}
			
			fileReader.Close();
			return firm;
		}
		
		private void	InitiateFirmwareDownload(byte[] fileAsArray)
		{
			// Starts the segmented write. The transfer then proceeds through the segmented
			// response handlers.
			OdNewFirmwareObject.Write(fileAsArray);
		}

		public ZalmeMex.Equipments.Equipment EquipmentSimpleLink {
			get { return equipmentSimpleLink; }
			set{
				// Linking copies the equipment's index into InfoCO. Unlinking resets it to 0 and
				// calls the SetAsNew hook.
				equipmentSimpleLink = value;
				if(equipmentSimpleLink != null) {
					InfoCO.EquIndex = equipmentSimpleLink.Info.Index;
				} else {
					InfoCO.EquIndex = 0;
					SetAsNew();
				}
			}
		}
		private	ZalmeMex.Equipments.Equipment equipmentSimpleLink;
		
		private void InitCanOpenNode(ZalmeMex.Monitoring.CompasGlobals compasMonitoringGlobals, ZalmeMex.Inventory.DeviceInfoCanOpenNode devInfo)
		{ }
		
		// Constructor, should be called to create an unknown connected
		// node using a DiscvoeryResponse message after a hearbeat detection
		public CanOpenNode(ZalmeMex.Monitoring.CompasGlobals	compasMonitoringGlobals, CANOpen newCANOpen, ZalmeMex.Inventory.DeviceInfoCanOpenNode devInfo)
		{
			// 100 in 100 ms units, i.e. a 10 s heartbeat wait.
			HeartBeatTime100Ms = 100; // Default Value
			TickLastCANMsgReceived = System.Environment.TickCount;
			// Backdated by 60 s so DeviceLastRequestMoreThan(10000) is already true, and
			// IsAvailable does not treat a fresh node as unanswered.
			TickLastRequest = System.Environment.TickCount - 60000;
			DicoEntries = new Dictionary<string, ZalmeMex.Entry.IEntry>();
			
			
			BusyOdEntSegmentedTickStart = System.Environment.TickCount;
			GlobalNextTick = System.Environment.TickCount;
			EntriesToWrite = new List<OdEnt>();
			EntriesToUpdate = new List<OdEnt>();
			EntriesTpdoEntToUpdate = new List<TpdoEnt>();
			EntriesSegmentedToUpdate = new List<OdEntSegmented>();
			MaxMsgIn100Ms = 1;
			// Counts this construction in the static total.
			_totalNodeCreated++;
			InfoCO = devInfo;
			// Only a node attached to a driver registers itself as InfoCO's RealNode.
			if(newCANOpen != null) {
				InfoCO.RealNode = this;
			}
			this.CompasMonitoringGlobals = compasMonitoringGlobals;
			
			// The prefix is set before the index lookup below, so a new typed uid for an emulated
			// node is taken from the emulated prefix.
			if(InfoCO.Emulated) {
				InfoCO.TypePrefix = "EMU_CAN";

			}
			
			// Index 0 means no inventory index has been assigned yet.
			if(InfoCO.Index == 0) {
				// look for a node with same nodeId
				
				foreach(CanOpenNode aNode in CompasMonitoringGlobals.Devices.DicoCanOpenNode.Values) {
					// Matching is on NodeId alone, not on the bus, so a known node with the same
					// id on any bus passes its index on.
					if(aNode.MyNodeId == devInfo.NodeId) {
						InfoCO.Index = aNode.InfoCO.Index;
						break;
					}
				}

				if(InfoCO.Index == 0) {
					// Reached only when no known node shares the node id.
					InfoCO.Index = CompasMonitoringGlobals.Devices.GetTypedUid(Info.TypePrefix);
				}

			}

			
			EntriesTpdoEnt = new List<TpdoEnt>();
			// Assigned before the standard entries are built, so their setup can reach the driver
			// through this node.
			this.CANOpen = newCANOpen;
			EntriesSegmented = new Dictionary<int, OdEntSegmented>();
			// Must exist before the standard entry objects below are set up and before values are
			// copied from another node.
			EntriesGlobalDico = new Dictionary<int, OdEnt>();
			// -----------------------------------------------
			if(!InfoCO.IsLss) {
			
			// The null test only guards a re-entry; in a fresh object the field is always null at
			// this point.
			if(TheObjDictStdIxdefenEntry == null) {
				TheObjDictStdIxdefenEntry = new ObjDictStdIxdefenEntry();
				TheObjDictStdIxdefenEntry.InitOnNode(this);
			}
			

			}
			if(TheObjDictStdDeviceEntry == null) {
				TheObjDictStdDeviceEntry = new ObjDictStdDeviceEntry();
				TheObjDictStdDeviceEntry.InitOdFor(this);
				// An emulated node with LSS info reports the LSS identity values as its own
				// standard entries.
				if(InfoCO.Emulated && InfoCO.LssInfo != null) {
		    		TheObjDictStdDeviceEntry.OdProductCode.EmulValue(InfoCO.LssInfo.ProductId);
		    		TheObjDictStdDeviceEntry.OdRevisionNumber.EmulValue(InfoCO.LssInfo.RevisionNumber);
		    		TheObjDictStdDeviceEntry.OdSerialNumber.EmulValue(InfoCO.LssInfo.SerialNumber);
		    		TheObjDictStdDeviceEntry.OdVendorId.EmulValue(InfoCO.LssInfo.VendorId);


		    		
		    	}
			}
			
			
			
			//-------------------------------
			if(devInfo.NodeWithInfoToCopy != null) {
				// Copies live values from the node being replaced (see
				// GetNodeExtensionFullObject), then clears the link so the copy happens only once.
				CopyOdEntriesValueFrom(devInfo.NodeWithInfoToCopy);
				devInfo.NodeWithInfoToCopy = null;
			}
			ResetTickLastCANMsgReceived();
      // Starts the first heartbeat wait; MsBetweenHeartBeat becomes 0 because no earlier wait
      // existed.
      ResetHeartBeatTimeOut();


			// The firmware and jump objects are created after the copy step, so their state is not
			// copied from the old node.
			OdNewFirmwareObject = new OdEntSegmented(this, 0x1F50, 1, 60000, 0, 300000);
			OdJumpObject = new OdEntUInt(this, "JumpObject", 0x1F51, 1, 1, 0, SomeDelegates.OdUIntDelegateNothing);

			}

		
		public void AddMitraStandardDescriptionTable(Equipments.Equipment equ)
		{
			// Each row reads its value through a lambda each time it is shown, so it reflects the
			// node's current entries. The identity getters it calls may themselves request missing
			// parts.
			new ZalmeMex.Elements.ElementDescription(equ, 1, "Product Name", "Product Info", "", () => { return this.ProductName; }, null, "The commercial name of the extension card."); 
			new ZalmeMex.Elements.ElementDescription(equ, 2, "Hardware Reference", "Product Info", "", () => { return this.HwInfo; }, null, "The hardware refence"); 
			new ZalmeMex.Elements.ElementDescription(equ, 3, "Hardware Revision", "Product Info", "", () => { return this.HWRev; }, null, "The hardware revision"); 
			new ZalmeMex.Elements.ElementDescription(equ, 4, "Software Reference", "Product Info", "", () => { return this.SwInfo; }, null, "The software reference"); 



			new ZalmeMex.Elements.ElementDescription(equ, 6, "Serial Number", "Product Info", "", () => { return this.SerialNumber; }, null, "The serial number."); 
			new ZalmeMex.Elements.ElementDescription(equ, 7, "Manufacturing ID", "Product Info", "", () => { return this.MfgID; }, null, "The production batch id."); 
			new ZalmeMex.Elements.ElementDescription(equ, 8, "Manufacturing Date", "Product Info", "", () => { return this.MfgDate; }, null, "The production date."); 
			


		}
		
		// true when NMT was no sent for more than HearbeatTime + margin
		public bool HeartBeatTimeOut {
			get {
				// With no wait started, the heartbeat counts as timed out.
				if(WaitHeartBeatTimeOut == null) return true;
				if (WaitHeartBeatTimeOut.TimeIsUp) { return true; }
					return false;
			}
		}
		
		
		public	bool	IsCompatibleWithSoftware(string file)
		{
			bool compatible = false;
			
			// Non-LSS nodes match on the file name. LSS nodes match on the revision number stored
			// inside the file.
			if(NodeIsNotLss) {
				string formatedSw = SwInfo;
				formatedSw = formatedSw.Replace(' ', '_');
			
				// Only a 14-character software string is compared. Example: "1234 5678 9012"
				// becomes "1234_5678_9012", and a file name must start with "1234_5678_90".
				if(formatedSw.Length == 14) {
					compatible = file.StartsWith(formatedSw.Substring(0,12));  //For GSM, etc...
				}				
			}
			else
			{
				// for Mitra (software check = revision number check)
		      if(InfoCO != null)
		      {
						System.IO.BinaryReader 	fileReader = new System.IO.BinaryReader(System.IO.File.Open(Monitoring.CompasStaticVars.FlashPath +"\\user\\firmware\\" + file, System.IO.FileMode.Open));
				// The file's revision number is read from its header by GetRevisionNumberFromFile.
				if(InfoCO.LssInfo.RevisionNumber==  GetRevisionNumberFromFile(fileReader))  {     
					compatible = true; 
				}
				fileReader.Close();
			}            
			}

			return compatible;
		}
		
		private UInt16	GetRevisionNumberFromFile(System.IO.BinaryReader file)
		{
			int count;
			byte[] headerArray = new byte[44];
			// Needs the first 44 bytes. A shorter file yields 0.
			count = file.Read(headerArray, 0, 44);
			if(count == 44) {
				// Bytes 42 and 43 are read high byte first. Example: 0x01, 0x02 gives 0x0102 =
				// 258.
				return (UInt16) ((headerArray[42]<<8) + headerArray[43]);
				} else {
					return 0;
				}
		}
		
		#region Update Methods
		
		public	void UpdateEntriesToUpdate()
		{
			// A new scan runs only once every queue has been drained, so no entry is queued twice.
			if (EntriesToUpdate.Count > 0) return;
			if (EntriesSegmentedToUpdate.Count > 0) return;
			if (EntriesTpdoEntToUpdate.Count > 0) return;
			
			// A previous global tick was determined in order to avoid looking each
			// values, except when it should refresh, to be reviewed
			int nowTicks = System.Environment.TickCount;
			// Wrap-safe check: a positive difference means the next scan time is still in the
			// future.
			if((GlobalNextTick-nowTicks)>0) return;
			// Sets the next scan one second ahead by default. The loops below move it earlier when
			// an entry falls due sooner. Example: now 5000 gives 6000, and an entry due at 5300
			// lowers it to 5300.
			GlobalNextTick = System.Environment.TickCount + 1000;
			
			int aNextTick;
			foreach ( ZalmeMex.CanOpen.OdEnt anOdEnt in EntriesGlobalDico.Values) {
				aNextTick = anOdEnt.NextTick;
					// A RefreshTimeMs of 0 means the entry is never polled.
					if(anOdEnt.RefreshTimeMs != 0 ) {
					// if IodEnt should be refreshed
					if((aNextTick-nowTicks)<0){
						// Due entries are queued and their wait restarts here. TPDO and segmented
						// entries below are only queued.
						EntriesToUpdate.Add(anOdEnt);
						anOdEnt.ResetWaitTick();
					} else if((aNextTick-GlobalNextTick)<0) {
						GlobalNextTick = aNextTick;
					}
				}
			}
			// Same due-or-earliest rule, applied to the TPDO entries.
			for(int i = 0; i<EntriesTpdoEnt.Count;i++) {
				aNextTick = EntriesTpdoEnt[i].NextTick;
				if(EntriesTpdoEnt[i].RefreshTimems != 0 ) {
					// if IodEnt should be refreshed
					if((aNextTick-nowTicks)<0){
						EntriesTpdoEntToUpdate.Add(EntriesTpdoEnt[i]);
					} else if((aNextTick-GlobalNextTick)<0) {
						GlobalNextTick = aNextTick;
					}
				}
			}
			// Same rule, applied to the segmented entries.
			foreach (int indexSubindex in EntriesSegmented.Keys) {
				aNextTick = EntriesSegmented[indexSubindex].NextTick;
								if(EntriesSegmented[indexSubindex].RefreshTimems != 0 ) {
					// if IodEnt should be refreshed
					if((aNextTick-nowTicks)<0){
						EntriesSegmentedToUpdate.Add(EntriesSegmented[indexSubindex]);
					} else if((aNextTick-GlobalNextTick)<0) {
						GlobalNextTick = aNextTick;
					}
				}
			}
		}
		public	void SendNextMessages(int max)
		{
			int count = 0;
			int toRemove = 0;
			// Writes take priority and consume the budget first. Example: with max 1 and three
			// pending writes, one write is sent and the method returns.
			for(int i = 0; count<max && i < EntriesToWrite.Count; i++) {
				EntriesToWrite[i].WriteDirectly(EntriesToWrite[i].CoEntValueToWrite);
				count++;
				toRemove++;
			}
			// update entriesToWrite 
			for(int i = 0; i<toRemove; i++) {
				// The loop handled the first toRemove items, so removing index 0 that many times
				// drops exactly those.
				EntriesToWrite.RemoveAt(0);
			}
			if(count>=max) return;
			
			toRemove = 0;
			
			// Refresh requests use whatever budget the writes left over.
			for(int i = 0; (count<max) && (i < EntriesToUpdate.Count); i++) {
				EntriesToUpdate[i].AskRefresh();
				count++;
				toRemove++;
			}
			// update entriesToUpdate 
			for(int i = 0; i<toRemove; i++) {
				EntriesToUpdate.RemoveAt(0);
			}
			if(count>=max) return;
			toRemove = 0;
			
			
			
			// At most one TPDO refresh and one segmented refresh per call, each only if budget
			// remains.
			if(EntriesTpdoEntToUpdate.Count>0) {
				EntriesTpdoEntToUpdate[0].AskRefresh();
				EntriesTpdoEntToUpdate.RemoveAt(0);
				count++;
			}
			
			if(count>=max) return;
			
			if(EntriesSegmentedToUpdate.Count>0) {
				EntriesSegmentedToUpdate[0].AskRefresh();
				EntriesSegmentedToUpdate.RemoveAt(0);
				count++;
			}

		}
		
		public void AskNecessaryRefresh()
		{
			// Node id 0 is never polled.
			if(MyNodeId == 0) return; //not valid!
			// In one-message mode, a pending response blocks all traffic for up to 1 s after the
			// last request, then the wait is abandoned.
			if(OneMessageAtTheTime && WaitingResponse) {
				if(DeviceLastRequestMoreThan(1000)) WaitingResponse = false;
				else return;
			}else WaitingResponse = false;
			if(OneMessageAtTheTime)  MaxMsgIn100Ms = 1; //only at one time

			// While a segmented transfer is busy, no other message is sent for this node.
			if(BusyOdEntSegmented != null) {
				int delayAccepted = 0;
				if(!BootloaderMode) {
					delayAccepted = 60000;
				} else {
					delayAccepted = 600000;
				}
				// On timeout, the stuck entry is made due immediately and the busy slot is
				// released, so polling resumes on the next call.
				if((System.Environment.TickCount - BusyOdEntSegmentedTickStart)>delayAccepted) {
					BusyOdEntSegmented.NextTick = System.Environment.TickCount;
					BusyOdEntSegmented = null;
					//Set an event to log Debug!
					CompasMonitoringGlobals.Debug.AddToListDebug("CANOpen SDO Segmented Error - Node:"+MyNodeId.ToString(Monitoring.CompasStaticVars.TheCultureInfo) + " - resetting request");
				}
			} else {
				// Unavailable nodes get no traffic, and their queues are not refilled.
				if(IsAvailable) {
                SendNextMessages(MaxMsgIn100Ms);
				// Refilling only when every queue is empty keeps each scan's batch from mixing
				// with a previous one.
				if(EntriesToUpdate.Count == 0 && EntriesSegmentedToUpdate.Count == 0 && EntriesTpdoEntToUpdate.Count == 0) {
                  	UpdateEntriesToUpdate();
                }
				}
			}
		}
		
		// SDO requests sent to this node id and responses received from it (CANOpen counts the
		// requests). A second device answering on the same node id shows up as more responses
		// than requests (as the Features CanOpenNode detects it).
		private readonly object _lockCounter = new object();
		/// <summary>
		/// Incremented by NewSdoRequest, which the driver calls for each request sent.
		/// </summary>
		private int _requestCounter;
		/// <summary>
		/// Incremented by NewSdoResponse on upload and download responses; abort responses are not
		/// counted.
		/// </summary>
		private int _responseCounter;
		/// <summary>
		/// Once set it stays set; nothing in this class clears it.
		/// </summary>
		private bool _duplicationError;

		/// <summary>
		/// True once a second device answering under this node id has been detected
		/// </summary>
		public bool DuplicationError
		{
			get { return _duplicationError; }
		}

		public void NewSdoRequest()
		{
			lock (_lockCounter)
			{
				_requestCounter = _requestCounter + 1;
			}
		}

		private void NewSdoResponse()
		{
			lock (_lockCounter)
			{
				_responseCounter = _responseCounter + 1;
				// The counters restart after 200 responses, so the ratio reflects recent traffic.
				if (_responseCounter > 200)
				{
					_responseCounter = 0;
					_requestCounter = 0;
				}
			}
			// The alarm is checked outside the lock, and only until it first fires.
			if (!_duplicationError && AlarmDuplicate())
			{
				_duplicationError = true;
				CompasMonitoringGlobals.Debug.AddToListDebug("Can Node duplication detected (" + MyNodeId + "): " + _responseCounter + "/" + _requestCounter);
			}
		}

		private bool AlarmDuplicate()
		{
			lock (_lockCounter)
			{
				// At least 30 requests, more than 16 surplus responses and a ratio above 150 %.
				int nDiff = _responseCounter - _requestCounter;
				// Example: 30 requests and 50 responses give a surplus of 20 > 16 and 50 * 100 /
				// 30 = 166 > 150, so the alarm fires. Fewer than 30 requests never fire it, which
				// also keeps the division from being by 0.
				return (nDiff > 16 && _requestCounter >= 30 && (_responseCounter * 100 / _requestCounter) > 150);
			}
		}

		public float	GetotalUploadBySecond()
		{
			// Sums the polling rates of the plain entries. Example: entries refreshed every 500 ms
			// and every 1000 ms give 2 + 1 = 3 requests per second. Segmented and TPDO entries are
			// not counted.
			float toGet = 0f;
			foreach ( ZalmeMex.CanOpen.OdEnt anOdEnt in EntriesGlobalDico.Values) {
				if(anOdEnt.RefreshTimeMs != 0 ) {
					toGet = toGet + 1000f/(float)anOdEnt.RefreshTimeMs;
				}
			}
			return toGet;
		}
		
		public void OnSdoDownloadResponse(int anIndexSubIndex)
		{
			ResetTickLastCANMsgReceived();
			NewSdoResponse();
			
			// A confirmed write marks the entry both written and valid.
			if(EntriesGlobalDico.ContainsKey(anIndexSubIndex)) {
                WaitingResponse = false;
				EntriesGlobalDico[anIndexSubIndex].WriteSuccess = true;
				EntriesGlobalDico[anIndexSubIndex].Valid = true;
				// In one-message mode, the confirmation immediately releases the next queued
				// message.
				if(OneMessageAtTheTime) SendNextMessages(1);
			}
			// A download response for a segmented entry moves its transfer to the next segment.
			foreach (int anIndex in EntriesSegmented.Keys) {
				if(anIndex == anIndexSubIndex) {
					EntriesSegmented[anIndex].TransmitNextSegment();
					return;
				}
			}
		}
		
		public void OnSdoSegmentedDownloadResponse()
		{
			ResetTickLastCANMsgReceived();
			// Responses arriving with no transfer busy only refresh the node's liveness.
			if(BusyOdEntSegmented != null) {
				BusyOdEntSegmented.TransmitNextSegment();
			}
		}
		
		
		public void OnSdoSegmentedDownloadResponseLast()
		{
			ResetTickLastCANMsgReceived();
			if(BusyOdEntSegmented != null) {
				BusyOdEntSegmented.TerminateSegmentTransmission();
			}
		}
		
		
		
		public void OnSdoSegmentedUploadResponse(byte[] array)
		{
			// Received segment data goes to the entry that owns the busy transfer.
			ResetTickLastCANMsgReceived();
			if(BusyOdEntSegmented != null) {
				BusyOdEntSegmented.NewSegmentReceived(array);
			}
	}
		
		public void OnSdoUploadResponse(int anIndexSubIndex, uint value)
		{
			ResetTickLastCANMsgReceived();
			NewSdoResponse();
			// A plain entry takes the value as its new reading, and one-message mode sends the
			// next message at once.
			if(EntriesGlobalDico.ContainsKey(anIndexSubIndex)) {
				EntriesGlobalDico[anIndexSubIndex].NewRefresh(value);
if(OneMessageAtTheTime)  SendNextMessages(1);
				return;
			}
			foreach (int anIndex in EntriesSegmented.Keys) {
				if(anIndex == anIndexSubIndex) {
					// For a segmented entry, the value in the first upload response is taken as
					// the data length.
					EntriesSegmented[anIndex].NewRefreshLength(value);
					return;
				}
			}
		}
		
		public void OnSdoUploadResponseError(int anIndexSubIndex, uint errorCode)
		{
			ResetTickLastCANMsgReceived();
			
			if(EntriesGlobalDico.ContainsKey(anIndexSubIndex)) {
				EntriesGlobalDico[anIndexSubIndex].SdoAbortErrorCode = errorCode;
				// This particular abort code additionally flags the entry as a write error; every
				// abort invalidates the entry and stops waiting.
				if(errorCode == 0x06070010) EntriesGlobalDico[anIndexSubIndex].WriteError = true;
				EntriesGlobalDico[anIndexSubIndex].Valid = false;
				WaitingResponse = false;
			}
		}
		
		public void SendEmulValue(OdEnt anEntry) {
			ZalmeMex.Features.CanBus.CanMsg canMsg = new ZalmeMex.Features.CanBus.CanMsg();
			// 0x580 plus the node id is the CANopen SDO server-to-client identifier.
			canMsg.Id = MyNodeId + 0x580;
			// An expedited upload response. (4 - Length) in bits 2 to 3 is the count of unused
			// data bytes. Example: Length 2 gives 0x43 | 0x08 = 0x4B.
			canMsg.Data[0] = (byte)(0x43 | ((4-anEntry.Length)<<2));
			// The index is sent low byte first, then the subindex.
			canMsg.Data[1] = (byte)(anEntry.Index);
			canMsg.Data[2] = (byte)(anEntry.Index>>8);
			canMsg.Data[3] = anEntry.SubIndex;
			canMsg.Length = (byte)(4+anEntry.Length);
			for(int i = 0; i<anEntry.Length; i++) {
				// The value follows low byte first. The frame is then queued in the driver as if
				// the node had sent it.
				canMsg.Data[4+i] = (byte)(anEntry.CoEntValue>> (i*8));
			}
			CANOpen.AddSimulatedReceivedMsg(canMsg);
			return;
		}
		
		public void EmulSdoDownloadResponse(int anIndexSubIndex)
		{
			// For Breakpoint purpose only
			if(anIndexSubIndex == 0x101801) {
				GC.KeepAlive(anIndexSubIndex);
			}
			ResetTickLastCANMsgReceived();
			// Only known entries are answered. For any other key, no frame is produced.
			if(EntriesGlobalDico.ContainsKey(anIndexSubIndex)) {
				SendEmulValue(EntriesGlobalDico[anIndexSubIndex]);
				return;
			} 
			GC.KeepAlive(anIndexSubIndex);
			return;
		}
		
		public void EmulNextSegmentedSdoDownloadResponse (ZalmeMex.Features.CanBus.CanMsg canMsg)
		{
			// Must only be called while BusyOdEntSegmented is set.
			if(BusyOdEntSegmented.IsLastSegmentToTransmit()) {
				
				byte[] toSend = BusyOdEntSegmented.EmulGetLastOrOnlySegmentedSdoResponse(canMsg);
       
				EmulSdoDownloadResponseSegmentedLastSegment(MyNodeId, BusyOdEntSegmented.GetToggleBit(), (byte) toSend.Length, toSend);
				// Clearing the busy slot after the last segment lets other traffic for the node
				// resume.
				BusyOdEntSegmented = null;
			} else {
				EmulSdoDownloadResponseSegmented(MyNodeId, BusyOdEntSegmented.GetToggleBit(), BusyOdEntSegmented.EmulGetFirstOrNextSegmentedSdoResponse(canMsg));
			}
		}
		
		public void	EmulSegmentedSdoDownloadResponse (ZalmeMex.Features.CanBus.CanMsg canMsg)
		{
			// Rebuilds the dictionary key from the request: index low byte in Data[1], high byte
			// in Data[2], subindex in Data[3]. Example: 0x50, 0x1F, 0x01 gives 0x1F5001.
			int indexHL = canMsg.Data[2]<<8;
			indexHL = indexHL + canMsg.Data[1];
			int subIndex = canMsg.Data[3];
			int indexSubIndex = indexHL<<8;
			indexSubIndex+= subIndex;
			if(EntriesSegmented.ContainsKey(indexSubIndex)) {
				// On the first segment, the transfer state is initialised on this emulated node
				// and on the node registered in the driver under the same id. The driver-side node
				// is also given the data length.
				if(EmulIsFirstSegmentToTransmit()) {
					EntriesSegmented[indexSubIndex].InitializeSegmentTransmissionVariables(EntriesSegmented[indexSubIndex].COEntBytes);
					CANOpen.DicoCanOpenNode[MyNodeId].EntriesSegmented[indexSubIndex].InitializeSegmentTransmissionVariables(EntriesSegmented[indexSubIndex].COEntBytes);
					CANOpen.DicoCanOpenNode[MyNodeId].EntriesSegmented[indexSubIndex].RefreshLengthForEmulation(EntriesSegmented[indexSubIndex].Length);
				}
				if(EntriesSegmented[indexSubIndex].IsLastSegmentToTransmit()) {
					
					byte[] toSend = BusyOdEntSegmented.EmulGetLastOrOnlySegmentedSdoResponse(canMsg);
         
					EmulSdoDownloadResponseSegmentedLastSegment(MyNodeId, BusyOdEntSegmented.GetToggleBit(), (byte) toSend.Length, toSend);		
					BusyOdEntSegmented = null;
				} else {
					EmulSdoDownloadResponseSegmented(MyNodeId, BusyOdEntSegmented.GetToggleBit(), BusyOdEntSegmented.EmulGetFirstOrNextSegmentedSdoResponse(canMsg));		
				}
			}
		}
		
		public bool EmulIsFirstSegmentToTransmit() {
			// No busy transfer means the next segment request starts a new one.
			return BusyOdEntSegmented==null;
		}
		
		public void EmulSdoDownloadResponseSegmented(uint id, bool toggle, Byte[] dataToBeTransmited) {
			// Nothing is sent for a node unknown to the driver or one whose heartbeat has timed
			// out.
			if(!CANOpen.DicoCanOpenNode.ContainsKey(id)) return;
			if(CANOpen.DicoCanOpenNode[id].HeartBeatTimeOut) return;
			ZalmeMex.Features.CanBus.CanMsg canMsg = new ZalmeMex.Features.CanBus.CanMsg();
			canMsg.Id = (ushort) (id + 0x580);
			canMsg.Length = 8;
			// A middle-segment response: the toggle bit (0x10) alternates between segments, and
			// exactly seven data bytes follow.
			canMsg.Data[0]=0x00;
			if(toggle) {
				canMsg.Data[0] = 0x10;
			}
			// dataToBeTransmited must hold at least seven bytes.
			canMsg.Data[1]= dataToBeTransmited[0];
			canMsg.Data[2]= dataToBeTransmited[1];
			canMsg.Data[3]= dataToBeTransmited[2];
			canMsg.Data[4]= dataToBeTransmited[3];
			canMsg.Data[5]= dataToBeTransmited[4];
			canMsg.Data[6]= dataToBeTransmited[5];
			canMsg.Data[7]= dataToBeTransmited[6];
			CANOpen.AddSimulatedReceivedMsg(canMsg);
			return;
		}
		
		public void	EmulSdoDownloadResponseSegmentedLastSegment(uint id, bool toggle, byte size, Byte[] dataToBeTransmited) {
			if(!CANOpen.DicoCanOpenNode.ContainsKey(id)) return;
			if(CANOpen.DicoCanOpenNode[id].HeartBeatTimeOut) return;
			ZalmeMex.Features.CanBus.CanMsg canMsg = new ZalmeMex.Features.CanBus.CanMsg();
			canMsg.Id = (ushort) (id + 0x580);
			canMsg.Length = (byte) (1+size);
			// Bits 1 to 3 give the number of unused bytes and bit 0 marks the last segment.
			// Example: size 3 gives (7 - 3) * 2 + 1 = 9, or 0x19 with the toggle bit set.
			canMsg.Data[0]=(byte) ((7-size)*2+1);
			if(toggle) {
				canMsg.Data[0] = (byte) (0x10 + canMsg.Data[0]);
			}
			for(int i =0; i<size; i++) {
				canMsg.Data[1+i]= dataToBeTransmited[i];

			}
			CANOpen.AddSimulatedReceivedMsg(canMsg);
			return;
		}
		
		public void EmulSdoUploadResponse(int anIndexSubIndex, uint value)
		{
			ResetTickLastCANMsgReceived();
			// The emulated entry stores the value that later responses will report.
			if(EntriesGlobalDico.ContainsKey(anIndexSubIndex)) {
				EntriesGlobalDico[anIndexSubIndex].CoEntValue = value;
			}
		}
		
		#endregion Update Methods
		
		public void AppendAllInfo(System.Text.StringBuilder strBuilder)
		{
			string valueString;
			foreach ( ZalmeMex.CanOpen.OdEnt anOdEnt in EntriesGlobalDico.Values) {
                valueString = "NA";
                // Exact type checks: a subclass of these entry types keeps "NA" as its typed
                // value.
                if (anOdEnt.GetType() == typeof(OdEntBool)) { bool aBoolean = ((OdEntBool)anOdEnt).Value; valueString = aBoolean.ToString(Monitoring.CompasStaticVars.TheCultureInfo); }
                else if (anOdEnt.GetType() == typeof(OdEntFloat)) { float aFloat = ((OdEntFloat)anOdEnt).Value; valueString = aFloat.ToString(Monitoring.CompasStaticVars.TheCultureInfo); }
				else if (anOdEnt.GetType() == typeof(OdEntInt)) { int aInt = ((OdEntInt)anOdEnt).Value; valueString = aInt.ToString(Monitoring.CompasStaticVars.TheCultureInfo); }
				else if (anOdEnt.GetType() == typeof(OdEntUInt)) { uint anUInt = ((OdEntUInt)anOdEnt).Value; valueString = anUInt.ToString(Monitoring.CompasStaticVars.TheCultureInfo); }
				// Fixed-width columns (key 25, index 7, subindex 5, length 2, raw value 11, typed
				// value 14, refresh 8, then two flags) keep the rows aligned.
				strBuilder.Append(anOdEnt.Key.PadRight(25) 
					+ ("0x" + anOdEnt.Index.ToString("X")).PadRight(7) 
					+("0x" + anOdEnt.SubIndex.ToString("X")).PadRight(5) 
					+ anOdEnt.Length.ToString(Monitoring.CompasStaticVars.TheCultureInfo).PadRight(2) 
					+("0x" + anOdEnt.CoEntValue.ToString("X")).PadRight(11)
					+ valueString.PadRight(14)
					+ anOdEnt.RefreshTimeMs.ToString(Monitoring.CompasStaticVars.TheCultureInfo).PadRight(8) 
					+ anOdEnt.UpdateReceived.ToString(Monitoring.CompasStaticVars.TheCultureInfo).PadRight(6) 
					+ anOdEnt.Valid.ToString(Monitoring.CompasStaticVars.TheCultureInfo).PadRight(6)
					+ "  Request Update " + anOdEnt.TimeMsSinceLastRequest + " ms ago / Last Received " + anOdEnt.TimeSinceLastUpdateMs + " ms ago \r\n");
         
			}
			// Display for Segmented Entries
			foreach (OdEntSegmented anOdEntSegmen in EntriesSegmented.Values) {
				// Segmented rows use the same column widths, with the typed value column left
				// blank.
				strBuilder.Append(anOdEntSegmen.Key.PadRight(25) 
					+ ("0x" + anOdEntSegmen.Index.ToString("X")).PadRight(7) 
					+("0x" + anOdEntSegmen.SubIndex.ToString("X")).PadRight(5) 
					+ anOdEntSegmen.Length.ToString(Monitoring.CompasStaticVars.TheCultureInfo).PadRight(2) 
					+("0x" + anOdEntSegmen.GetEntryAsString()).PadRight(11)
					+ "".PadRight(14)
					+ anOdEntSegmen.RefreshTimems.ToString(Monitoring.CompasStaticVars.TheCultureInfo).PadRight(8) 
					+ anOdEntSegmen.Valid.ToString(Monitoring.CompasStaticVars.TheCultureInfo).PadRight(6) 
					+ anOdEntSegmen.Valid.ToString(Monitoring.CompasStaticVars.TheCultureInfo).PadRight(6)
					+ "  Request Update " + anOdEntSegmen.TimeMsSinceLastRequest + " ms ago / Last Received TimeSinceLastUpdateMs ms ago \r\n");
          
			}

		}
		
		//-----------------
		#region Static Methods
		
		private static string GetStringFromArray(uint[] anArray)
		{
			System.Text.Encoding ascii = System.Text.Encoding.ASCII;
			string toReturn = "";
			int length = anArray.Length;
			// Each uint becomes four ASCII bytes, least significant byte first. Example:
			// 0x44434241 gives "ABCD".
			byte[] byteArray = new byte[length*4];
			for (int i = 0; i < length; i++)
			{
				byteArray[4 * i] = (byte)((anArray[i] & 0x000000FF));
				byteArray[4 * i + 1] = (byte)((anArray[i] & 0x0000FF00) >> 8);
				byteArray[4 * i + 2] = (byte)((anArray[i] & 0x00FF0000) >> 16);
				byteArray[4 * i + 3] = (byte)((anArray[i] & 0xFF000000) >> 24);
			}
			// The whole buffer is decoded, including trailing zero bytes; callers cut the string
			// at the first NUL.
			toReturn = ascii.GetString(byteArray, 0, length*4);
			return toReturn;
		}
		
		#endregion Static Methods
		// Should be use carefully when scanning V3 devices, because post parsing might be
		// done in each derived class
		
		public string HwInfoDefault {
			get {
				string toReturn;
				int index;
						if(NodeIsNotLss) {
							
				
				// The string is built only when all four parts are valid.
				if((TheObjDictStdIxdefenEntry.OdHw12Nc0.Valid) && (TheObjDictStdIxdefenEntry.OdHw12Nc1.Valid)	
				   && (TheObjDictStdIxdefenEntry.OdHw12Nc2.Valid) && (TheObjDictStdIxdefenEntry.OdHw12Nc3.Valid)) {
					
					toReturn = GetStringFromArray(new uint[] {
					                                      	TheObjDictStdIxdefenEntry.OdHw12Nc0.Value, 
					                                      	TheObjDictStdIxdefenEntry.OdHw12Nc1.Value, 
					                                      	TheObjDictStdIxdefenEntry.OdHw12Nc2.Value, 
					                                      	TheObjDictStdIxdefenEntry.OdHw12Nc3.Value});
					
					index = toReturn.IndexOf('\0');
					// Text without a NUL terminator in its 16 bytes is reported as "unknown".
					if(index != -1) return toReturn.Substring(0, index); 
					else return "unknown";
				} else {
				//Launch new request
				if(TheObjDictStdIxdefenEntry.OdHw12Nc0.DidNotReceivedInitialAnswer) {
					// Each call requests only the first part still lacking an initial answer, so
					// repeated reads fetch the parts one by one.
					TheObjDictStdIxdefenEntry.OdHw12Nc0.AskRefresh();
				} else if (TheObjDictStdIxdefenEntry.OdHw12Nc1.DidNotReceivedInitialAnswer) {
					TheObjDictStdIxdefenEntry.OdHw12Nc1.AskRefresh();
				} else if (TheObjDictStdIxdefenEntry.OdHw12Nc2.DidNotReceivedInitialAnswer) {
					TheObjDictStdIxdefenEntry.OdHw12Nc2.AskRefresh();
				} else if (TheObjDictStdIxdefenEntry.OdHw12Nc3.DidNotReceivedInitialAnswer) {
					TheObjDictStdIxdefenEntry.OdHw12Nc3.AskRefresh();
				}
				return "unknown";
				}
						}
						else
						{
							  // LSS nodes report vendor id and product code. Example: vendor 5,
							  // product 1234 gives "5/1234".
							  UInt32 aUInt32 = TheObjDictStdDeviceEntry.OdVendorId.Value;
							  return aUInt32.ToString(Monitoring.CompasStaticVars.TheCultureInfo)  + "/" + TheObjDictStdDeviceEntry.OdProductCode.Value.ToString(Monitoring.CompasStaticVars.TheCultureInfo);
						}
			}
		}
		public virtual string HwInfo {
			        get {
                // Subclasses may override this; the default is built by HwInfoDefault.
                return HwInfoDefault;
			        }

		}
		
		public string SwInfoDefault {
			get {
				string toReturn;
				int index;
						if(NodeIsNotLss) {

						// Same four-part rule as HwInfoDefault, using the software entries. LSS
						// nodes get the same vendor/product string.
						if((TheObjDictStdIxdefenEntry.OdSw12Nc0.Valid) 
						&& (TheObjDictStdIxdefenEntry.OdSw12Nc1.Valid)
						&& (TheObjDictStdIxdefenEntry.OdSw12Nc2.Valid) 
						&& (TheObjDictStdIxdefenEntry.OdSw12Nc3.Valid)) {
						toReturn = GetStringFromArray(new uint[] {
						                              	TheObjDictStdIxdefenEntry.OdSw12Nc0.Value, 
						                              	TheObjDictStdIxdefenEntry.OdSw12Nc1.Value, 
						                              	TheObjDictStdIxdefenEntry.OdSw12Nc2.Value, 
						                              	TheObjDictStdIxdefenEntry.OdSw12Nc3.Value});
						
						index = toReturn.IndexOf('\0');
						if(index != -1) return toReturn.Substring(0, index); 
						else return "unknown";
					} else {
						//Launch new request
						if(TheObjDictStdIxdefenEntry.OdSw12Nc0.DidNotReceivedInitialAnswer) {
							TheObjDictStdIxdefenEntry.OdSw12Nc0.AskRefresh();
						} else if (TheObjDictStdIxdefenEntry.OdSw12Nc1.DidNotReceivedInitialAnswer) {
							TheObjDictStdIxdefenEntry.OdSw12Nc1.AskRefresh();
						} else if (TheObjDictStdIxdefenEntry.OdSw12Nc2.DidNotReceivedInitialAnswer) {
							TheObjDictStdIxdefenEntry.OdSw12Nc2.AskRefresh();
						} else if (TheObjDictStdIxdefenEntry.OdSw12Nc3.DidNotReceivedInitialAnswer) {
							TheObjDictStdIxdefenEntry.OdSw12Nc3.AskRefresh();
						}
						
						return "unknown";
					}
						}
						else
						{
							  UInt32 aUInt32 = TheObjDictStdDeviceEntry.OdVendorId.Value;
							  return aUInt32.ToString(Monitoring.CompasStaticVars.TheCultureInfo) + "/" + TheObjDictStdDeviceEntry.OdProductCode.Value.ToString(Monitoring.CompasStaticVars.TheCultureInfo);
						}						
									}
		}
		public virtual string SwInfo {
			get {
				
                return SwInfoDefault;
			}
		}
		
		public string	MfgID {
			get {
								// LSS nodes have no manufacturing id here and get an empty string.
								if(!NodeIsNotLss)
								{
							  return "";
									
								}
				string toReturn;
				int index;
				
				// Four parts, with the same build, NUL-cut and one-request-per-call rule as
				// HwInfoDefault.
				if((TheObjDictStdIxdefenEntry.OdMfgID0.Valid) 
				   && (TheObjDictStdIxdefenEntry.OdMfgID1.Valid)
				   && (TheObjDictStdIxdefenEntry.OdMfgID2.Valid) && (TheObjDictStdIxdefenEntry.OdMfgID3.Valid)) {
					
					toReturn = GetStringFromArray(new uint[] {
					                              	TheObjDictStdIxdefenEntry.OdMfgID0.Value, 
					                              	TheObjDictStdIxdefenEntry.OdMfgID1.Value, 
					                              	TheObjDictStdIxdefenEntry.OdMfgID2.Value, 
					                              	TheObjDictStdIxdefenEntry.OdMfgID3.Value});
					
					index = toReturn.IndexOf('\0');
					if(index != -1) return toReturn.Substring(0, index); 
					else return "unknown";
				} else {
					//Launch new request
					if(TheObjDictStdIxdefenEntry.OdMfgID0.DidNotReceivedInitialAnswer) {
						TheObjDictStdIxdefenEntry.OdMfgID0.AskRefresh();
					} else if (TheObjDictStdIxdefenEntry.OdMfgID1.DidNotReceivedInitialAnswer) {
						TheObjDictStdIxdefenEntry.OdMfgID1.AskRefresh();
					} else if (TheObjDictStdIxdefenEntry.OdMfgID2.DidNotReceivedInitialAnswer) {
						TheObjDictStdIxdefenEntry.OdMfgID2.AskRefresh();
					} else if (TheObjDictStdIxdefenEntry.OdMfgID3.DidNotReceivedInitialAnswer) {
						TheObjDictStdIxdefenEntry.OdMfgID3.AskRefresh();
					}
					return "unknown";
				}
				
			}
		}
		
		public string	MfgDate {
			get {
								if(!NodeIsNotLss)
								{
							  
							  return "";
									
								}
                
				string toReturn;
				int index;
				
				// Needs both date parts. Unlike the other identity strings, it sends no request
				// for missing parts.
				if((TheObjDictStdIxdefenEntry.OdMfgDate0.Valid) 
				   && (TheObjDictStdIxdefenEntry.OdMfgDate1.Valid)) {
					
					toReturn = GetStringFromArray(new uint[] {
					                              	TheObjDictStdIxdefenEntry.OdMfgDate0.Value, 
					                              	TheObjDictStdIxdefenEntry.OdMfgDate1.Value});
					
					index = toReturn.IndexOf('\0');
					if(index != -1) return toReturn.Substring(0, index); 
					else return "unknown";
				} else {

					return "unknown";
				}
				
			}
		}
		
		public virtual string ProductName {
			get {
				return ProductNameDefault;
			}
		}

		public string ProductNameDefault {
			get {
				if(!NodeIsNotLss)
				{
					return "";
				}
				string toReturn;
				int index;
				// Eight parts, up to 32 characters. A missing part triggers a request for the
				// first unanswered one, one per call.
				if((TheObjDictStdIxdefenEntry.OdProductname0.Valid) 
				   && (TheObjDictStdIxdefenEntry.OdProductname1.Valid)
				   && (TheObjDictStdIxdefenEntry.OdProductname2.Valid) 
				   && (TheObjDictStdIxdefenEntry.OdProductname3.Valid)
				   && (TheObjDictStdIxdefenEntry.OdProductname4.Valid) 
				   && (TheObjDictStdIxdefenEntry.OdProductname5.Valid)
				   && (TheObjDictStdIxdefenEntry.OdProductname6.Valid) && (TheObjDictStdIxdefenEntry.OdProductname7.Valid)) {
					
					toReturn = GetStringFromArray(new uint[] {
					                              	TheObjDictStdIxdefenEntry.OdProductname0.Value, 
					                              	TheObjDictStdIxdefenEntry.OdProductname1.Value, 
					                              	TheObjDictStdIxdefenEntry.OdProductname2.Value, 
					                              	TheObjDictStdIxdefenEntry.OdProductname3.Value,
					                              	TheObjDictStdIxdefenEntry.OdProductname4.Value, 
					                              	TheObjDictStdIxdefenEntry.OdProductname5.Value, 
					                              	TheObjDictStdIxdefenEntry.OdProductname6.Value, 
					                              	TheObjDictStdIxdefenEntry.OdProductname7.Value});
					
					index = toReturn.IndexOf('\0');
					if(index != -1) return toReturn.Substring(0, index); 
					else return "unknown";
				} else {
					//Launch new request
					if(TheObjDictStdIxdefenEntry.OdProductname0.DidNotReceivedInitialAnswer) {
						TheObjDictStdIxdefenEntry.OdProductname0.AskRefresh();
					} else if (TheObjDictStdIxdefenEntry.OdProductname1.DidNotReceivedInitialAnswer) {
						TheObjDictStdIxdefenEntry.OdProductname1.AskRefresh();
					} else if (TheObjDictStdIxdefenEntry.OdProductname2.DidNotReceivedInitialAnswer) {
						TheObjDictStdIxdefenEntry.OdProductname2.AskRefresh();
					} else if (TheObjDictStdIxdefenEntry.OdProductname3.DidNotReceivedInitialAnswer) {
						TheObjDictStdIxdefenEntry.OdProductname3.AskRefresh();
					} else if (TheObjDictStdIxdefenEntry.OdProductname4.DidNotReceivedInitialAnswer) {
						TheObjDictStdIxdefenEntry.OdProductname4.AskRefresh();
					} else if (TheObjDictStdIxdefenEntry.OdProductname5.DidNotReceivedInitialAnswer) {
						TheObjDictStdIxdefenEntry.OdProductname5.AskRefresh();
					} else if (TheObjDictStdIxdefenEntry.OdProductname6.DidNotReceivedInitialAnswer) {
						TheObjDictStdIxdefenEntry.OdProductname6.AskRefresh();
					} else if (TheObjDictStdIxdefenEntry.OdProductname7.DidNotReceivedInitialAnswer) {
						TheObjDictStdIxdefenEntry.OdProductname7.AskRefresh();
					}
					return "unknown";
				}
			}
		}
		
		
		public string HWRev {
			get {
				if(!NodeIsNotLss)
				{
				
                // For LSS nodes the hardware revision is the LSS revision number.
                UInt32 aUInt32 = TheObjDictStdDeviceEntry.OdRevisionNumber.Value;
				return aUInt32.ToString(Monitoring.CompasStaticVars.TheCultureInfo);
					
				}
				if((TheObjDictStdIxdefenEntry.OdHwRev.Valid)) {
					return TheObjDictStdIxdefenEntry.OdHwRev.Value.ToString(Monitoring.CompasStaticVars.TheCultureInfo);
				}
				return "unknown";
			}
		}
		
		public string SWRev {
			get {
								if(!NodeIsNotLss)
								{
							  return "";
									
								}
                
				// LSS nodes get an empty string; non-LSS nodes report their revision entry once it
				// is valid.
				if((TheObjDictStdIxdefenEntry.OdSwRev.Valid)) {
					return TheObjDictStdIxdefenEntry.OdSwRev.Value.ToString(Monitoring.CompasStaticVars.TheCultureInfo);
				}
				return "unknown";
			}
		}
		
		public string	SerialNumber {
			get {
								if(!NodeIsNotLss)
								{
							  // LSS nodes report the serial number from the standard device
							  // entries.
							  UInt32 aUInt32 = TheObjDictStdDeviceEntry.OdSerialNumber.Value;
							  return aUInt32.ToString(Monitoring.CompasStaticVars.TheCultureInfo);
									
								}
                
				// Non-LSS serials combine MfgID with the OdMfgWb value when it is non-zero.
				// Example: MfgID "X1" and 3 gives "X1-3".
				if((TheObjDictStdIxdefenEntry.OdMfgWb.Valid)) {
					if(TheObjDictStdIxdefenEntry.OdMfgWb.Value == 0) {
						return MfgID;
					}else {
						return MfgID + "-" +  TheObjDictStdIxdefenEntry.OdMfgWb.Value.ToString(Monitoring.CompasStaticVars.TheCultureInfo) ;
					}
				}
				return "unknown";
			}
		}
		
		
		
		/// <summary>
		/// Virtual hook with an empty default.
		/// </summary>
		public virtual void RefreshSlow() {
			
		}
		
		/// <summary>
		/// Virtual hook; the default creates no tables.
		/// </summary>
		public virtual	void AutoCreateEquipmentTables(Equipments.Equipment equipment) {
			// Default
		}
		
		/// <summary>
		/// Hook for the nodes that bind their inputs and outputs to a sensors-and-actuators
		/// equipment; the default binds nothing.
		/// </summary>
		public virtual void BindWithSensorsAndActuators(Equipments.SensorsAndActuators equipment) {
		}
		
		/// <summary>
		/// Hook called when the node loses its equipment link; the default keeps nothing to reset.
		/// </summary>
		public virtual void SetAsNew() {
		}
		
		public bool IsSegementedEntry(int key)
		{
			// Keys use the index-shifted-8-plus-subindex format of EntriesSegmented.
			return EntriesSegmented.ContainsKey(key);
		}
		
	}
}
