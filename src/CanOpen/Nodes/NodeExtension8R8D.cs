/*
 * Models a CANopen extension node with eight digital inputs and eight relays and exposes them to
 * the monitoring equipment tables. The constructor calls InitExensionAdio8R8D, which builds three
 * entry lists: segmented text entries for product identity, unsigned entries for counts and for
 * the bit-packed input and relay states, and boolean entries that each take one channel from those
 * bits. AutoCreateEquipmentTables then registers description, data, config and control elements
 * whose lambdas read the lists each time they are called. Config elements rename data elements,
 * and control elements write relay bits back through CheckAndUpdateIfNecessary. Every list is
 * indexed by the constants below, so the order in which the lists are filled matters.
 */
using System;
using CanOpenNodeType = ZalmeMex.Features.CanOpen.CanOpenNodeType;
using System.Collections.Generic;
using System.Windows.Forms;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.Equipments;
using ZalmeMex.Inventory;
using static ZalmeMex.Models.LssDevs;
using ZalmeMex.Monitoring;
using TpdoEnt = ZalmeMex.Features.CanOpen.OdEntries.TpdoEnt;

namespace ZalmeMex.CanOpen.Nodes
{
	public class NodeExtension8R8D : CanOpenNode
	{
		//Object Dictionary Index
		public const int OdManufacturerDeviceName = 0;
		public const int OdManufacturerHardwareVersion = 1;
		public const int OdManufacturerSoftwareVersion = 2;
		public const int OdTextSerialNumber = 3;
		public const int OdDateOfManufacture = 4;

		public const int OdSupportedFeatures = 0;
		public const int OdHardwareBoardID = 1;
		public const int OdStatus = 2;
		public const int OdNumberOfDigitalInputs = 3;
		public const int OdNumberOfRelays = 4;
		public const int OdDigitalInputState = 5;
		public const int OdRelayState = 6;


		/// <summary>
		/// Positions of the eight inputs in BoolDelegateEntries, DataElements and ConfigElements,
		/// and also each input's bit number in the input-state value.
		/// </summary>
		private const int D1 = 0;
		private const int D2 = 1;
		private const int D3 = 2;
		private const int D4 = 3;
		private const int D5 = 4;
		private const int D6 = 5;
		private const int D7 = 6;
		private const int D8 = 7;

		/// <summary>
		/// Relays follow the inputs at positions 8 to 15. A relay's bit in the relay-state value is
		/// its constant minus R1, so R3 maps to bit 2, mask 0x04.
		/// </summary>
		private const int R1 = 8;
		private const int R2 = 9;
		private const int R3 = 10;
		private const int R4 = 11;
		private const int R5 = 12;
		private const int R6 = 13;
		private const int R7 = 14;
		private const int R8 = 15;

		public SensorsAndActuators MySensorsAndActuators;

		public List<OdEntSegmented> SegmentedOdEntries;
		public List<OdEntUInt> UIntOdEntries;
		public List<EntBoolDelegate> BoolDelegateEntries;


		/// <summary>
		/// Filled by the table functions, not by the constructor. Capacity 16 covers eight inputs
		/// plus eight relays.
		/// </summary>
		public List<ElementConfig> ConfigElements;
		public List<ElementData> DataElements;
		public TpdoEnt OdPDO;

		public NodeExtension8R8D(CompasGlobals compasMonitoringGlobals, CANOpen localCANOpen, DeviceInfoCanOpenNode dic) : base(compasMonitoringGlobals, localCANOpen, dic)
		{
			SegmentedOdEntries = new List<OdEntSegmented>();
			UIntOdEntries = new List<OdEntUInt>();
			BoolDelegateEntries = new List<EntBoolDelegate>();


			ConfigElements = new List<ElementConfig>(16);
			DataElements = new List<ElementData>(16);

			GC.KeepAlive(InfoCO);

			MyCanOpenNodeType = CanOpenNodeType.Extension8R8D;


			NodeFullyCreated = true;

			// Runs after the base constructor, so the entry lists are filled before any table
			// function or info property reads them.
			InitExensionAdio8R8D();
		}
		 

		/// <summary>
		/// Static and marked new, so it hides the base class's check instead of overriding it. The
		/// type test itself is left to LssAdioExtensionType.
		/// </summary>
		public static new bool NodeIsOfMyType(CanOpenNode anode)
		{
			return LssAdioExtensionType.IsOfMyType(anode);
		}

		/// <summary>
		/// Initialize all of the data structures we use to talk on the CAN Network, such as TPDO's, SDO's, LSS online entries
		/// and configuration object dictionary entries.
		/// </summary>
		public void InitExensionAdio8R8D()
		{
			// Each Insert uses an index equal to the list's current count, so it acts as Add. If
			// these lines are reordered, Insert throws ArgumentOutOfRangeException once an index
			// exceeds the count. 0x1008, 0x1009 and 0x100A are the CiA 301 device name, hardware
			// version and software version entries.
			SegmentedOdEntries.Insert(OdManufacturerDeviceName, new OdEntSegmented(this, 0x1008, 0, (1 << 5), 1000 * 60 * 24));
			SegmentedOdEntries.Insert(OdManufacturerHardwareVersion, new OdEntSegmented(this, 0x1009, 0, (1 << 5), 1000 * 60 * 24));
			SegmentedOdEntries.Insert(OdManufacturerSoftwareVersion, new OdEntSegmented(this, 0x100A, 0, (1 << 5), 1000 * 60 * 24));
			SegmentedOdEntries.Insert(OdTextSerialNumber, new OdEntSegmented(this, 0x2004, 0, (1 << 5), 1000 * 60 * 24));
			SegmentedOdEntries.Insert(OdDateOfManufacture, new OdEntSegmented(this, 0x2006, 0, (1 << 5), 1000 * 60 * 24));

			UIntOdEntries.Insert(OdSupportedFeatures, new OdEntUInt(this, "", 0x2007, 0, 4, 1000 * 60 * 60 * 24, SomeDelegates.OdUIntDelegateNothing));
			UIntOdEntries.Insert(OdHardwareBoardID, new OdEntUInt(this, "", 0x200A, 0, 4, 1000 * 60 * 60 * 24, SomeDelegates.OdUIntDelegateNothing));
			UIntOdEntries.Insert(OdStatus, new OdEntUInt(this, "", 0x2020, 0, 4, 0, SomeDelegates.OdUIntDelegateNothing));
			UIntOdEntries.Insert(OdNumberOfDigitalInputs, new OdEntUInt(this, "", 0x6020, 0, 1, 1000 * 60 * 60 * 24, SomeDelegates.OdUIntDelegateNothing));
			UIntOdEntries.Insert(OdNumberOfRelays, new OdEntUInt(this, "", 0x6022, 0, 1, 1000 * 60 * 60 * 24, SomeDelegates.OdUIntDelegateNothing));
			// Subindex 1 here, where the other entries use 0. These two values carry one bit per
			// input and one bit per relay, which the boolean entries below split apart.
			UIntOdEntries.Insert(OdDigitalInputState, new OdEntUInt(this, "", 0x6000, 1, 1, 2000, SomeDelegates.OdUIntDelegateNothing));
			UIntOdEntries.Insert(OdRelayState, new OdEntUInt(this, "", 0x6200, 1, 1, 2000, SomeDelegates.OdUIntDelegateNothing));

			// Each lambda masks one bit out of the input-state value at the moment it is read, so
			// the flags follow the latest reading. With a value of 0x05, DI1 and DI3 get nonzero
			// masks and DI2 gets zero; the masked value then goes through ByteToBool.
			BoolDelegateEntries.Insert(D1, new EntBoolDelegate(this, "DI1", () => SomeFunctions.ByteToBool((UIntOdEntries[OdDigitalInputState].Value & (0x01u << D1))), null));
			BoolDelegateEntries.Insert(D2, new EntBoolDelegate(this, "DI2", () => SomeFunctions.ByteToBool((UIntOdEntries[OdDigitalInputState].Value & (0x01u << D2))), null));
			BoolDelegateEntries.Insert(D3, new EntBoolDelegate(this, "DI3", () => SomeFunctions.ByteToBool((UIntOdEntries[OdDigitalInputState].Value & (0x01u << D3))), null));
			BoolDelegateEntries.Insert(D4, new EntBoolDelegate(this, "DI4", () => SomeFunctions.ByteToBool((UIntOdEntries[OdDigitalInputState].Value & (0x01u << D4))), null));
			BoolDelegateEntries.Insert(D5, new EntBoolDelegate(this, "DI5", () => SomeFunctions.ByteToBool((UIntOdEntries[OdDigitalInputState].Value & (0x01u << D5))), null));
			BoolDelegateEntries.Insert(D6, new EntBoolDelegate(this, "DI6", () => SomeFunctions.ByteToBool((UIntOdEntries[OdDigitalInputState].Value & (0x01u << D6))), null));
			BoolDelegateEntries.Insert(D7, new EntBoolDelegate(this, "DI7", () => SomeFunctions.ByteToBool((UIntOdEntries[OdDigitalInputState].Value & (0x01u << D7))), null));
			BoolDelegateEntries.Insert(D8, new EntBoolDelegate(this, "DI8", () => SomeFunctions.ByteToBool((UIntOdEntries[OdDigitalInputState].Value & (0x01u << D8))), null));

			// Relay entries sit at positions 8 to 15 but test bits 0 to 7 of the relay-state
			// value, because R1 is subtracted. R1 tests mask 0x01 and R8 tests mask 0x80.
			BoolDelegateEntries.Insert(R1, new EntBoolDelegate(this, "R1", () => SomeFunctions.ByteToBool((UIntOdEntries[OdRelayState].Value & (0x01u << (R1 - R1)))), null));
			BoolDelegateEntries.Insert(R2, new EntBoolDelegate(this, "R2", () => SomeFunctions.ByteToBool((UIntOdEntries[OdRelayState].Value & (0x01u << (R2 - R1)))), null));
			BoolDelegateEntries.Insert(R3, new EntBoolDelegate(this, "R3", () => SomeFunctions.ByteToBool((UIntOdEntries[OdRelayState].Value & (0x01u << (R3 - R1)))), null));
			BoolDelegateEntries.Insert(R4, new EntBoolDelegate(this, "R4", () => SomeFunctions.ByteToBool((UIntOdEntries[OdRelayState].Value & (0x01u << (R4 - R1)))), null));
			BoolDelegateEntries.Insert(R5, new EntBoolDelegate(this, "R5", () => SomeFunctions.ByteToBool((UIntOdEntries[OdRelayState].Value & (0x01u << (R5 - R1)))), null));
			BoolDelegateEntries.Insert(R6, new EntBoolDelegate(this, "R6", () => SomeFunctions.ByteToBool((UIntOdEntries[OdRelayState].Value & (0x01u << (R6 - R1)))), null));
			BoolDelegateEntries.Insert(R7, new EntBoolDelegate(this, "R7", () => SomeFunctions.ByteToBool((UIntOdEntries[OdRelayState].Value & (0x01u << (R7 - R1)))), null));
			BoolDelegateEntries.Insert(R8, new EntBoolDelegate(this, "R8", () => SomeFunctions.ByteToBool((UIntOdEntries[OdRelayState].Value & (0x01u << (R8 - R1)))), null));


		}


		#region AUTO CREATE TABLE FUNCTIONS

		/// <summary>
		///  AUTO CREATE TABLE FUNCTIONS
		/// <param name="equipment"></param>
		/// </summary>
		public override void AutoCreateEquipmentTables(Equipment equipment)
		{
			// Data must be added before config, because the config getters and setters index
			// DataElements, which AddToDataTable fills.
			AddToDescriptionTable(equipment);
			AddToDataTable(equipment);
			AddToAlarmTable(equipment);
			AddToConfigTable(equipment);
			AddToControlTable(equipment);
		}


		public void RefreshSlow()
		{
		}

		/// <summary>
		/// Registers read-only entries under ids 1 to 5 and 21. Each getter reads its stored entry
		/// when the element is shown; nothing is copied here.
		/// </summary>
		public void AddToDescriptionTable(Equipment equ)
		{
			//Manufacturer Device Name, Hardware Version, Firmware Version, Serial number, manufacturing date 
			//NON EDITABLE
			new ElementDescription(equ, 1, "Product Name", "Product Info", "", () => SegmentedOdEntries[OdManufacturerDeviceName].GetEntryAsString(), null, "The device product name", SomeEnum.LicOptions.Asset);
			new ElementDescription(equ, 2, "Hardware Revision", "Product Info", "", () => SegmentedOdEntries[OdManufacturerHardwareVersion].GetEntryAsString(), null, "The device hardware revision code.", SomeEnum.LicOptions.Asset);
			new ElementDescription(equ, 3, "Firmware Version", "Product Info", "", () => SegmentedOdEntries[OdManufacturerSoftwareVersion].GetEntryAsString(), null, "The version of the firmware running on the device.", SomeEnum.LicOptions.Asset);
			new ElementDescription(equ, 4, "Serial Number", "Product Info", "", () => SegmentedOdEntries[OdTextSerialNumber].GetEntryAsString(), null, "The manufacturer serial number of the device.", SomeEnum.LicOptions.Asset);
			new ElementDescription(equ, 5, "Manufacturing Date", "Product Info", "", () => SegmentedOdEntries[OdDateOfManufacture].GetEntryAsString(), null, "The date of manufacture of the device.", SomeEnum.LicOptions.Asset);

			new ElementDescription(equ, 21, "CAN Node Id", "CAN Bus", "", () => MyNodeId.ToString(CompasStaticVars.TheCultureInfo), null, "The CAN Bus Node ID", SomeEnum.LicOptions.Basic);
		}

		public void AddToAlarmTable(Equipment equ)
		{
		}

		/// <summary>
		/// Add the data entries of the digital inputs and relays.
		/// </summary>
		public void AddToDataTable(Equipment bindedEqu)
		{
			// Inputs must be added before relays. DataElements is filled by Insert at positions 0
			// to 7 and then 8 to 15, and an Insert at position 8 into an empty list throws.
			AddDigitalInputData(bindedEqu);
			AddRelayData(bindedEqu);
		}

		private void AddDigitalInputData(Equipment bindedEqu)
		{
			new ElementData(bindedEqu, 1, "Number of Digital Inputs", "Digital Inputs", "", SomeEnum.Unit.None, () => UIntOdEntries[OdNumberOfDigitalInputs].Value.ToString("D", CompasStaticVars.TheNumberFormat), () => UIntOdEntries[OdNumberOfDigitalInputs].Value, false, "Number of digital inputs on the device.");

			string[] names = { "Digital Input 1", "Digital Input 2", "Digital Input 3", "Digital Input 4", "Digital Input 5", "Digital Input 6", "Digital Input 7", "Digital Input 8" };
			// Element ids run 10 to 17 for the inputs, after id 1 for the count.
			uint c = 10;

			for (int i = D1; i <= D8; i++)
			{
				// Copies the loop counter for the lambdas. A for loop has a single variable, so
				// without the copy every lambda would see 8 after the loop ends and index the
				// wrong entry.
				int index = i;
				string ename = names[index];
				DataElements.Insert(index,new ElementData(bindedEqu, c++, 
					ename, "Digital Inputs", "", 
					SomeEnum.Unit.None, () => BoolDelegateEntries[index].Value?"High":"Low", () => BoolDelegateEntries[index].Value, false, "Digital input status.  True when digital input is high, false when digital input is low."));
			}

		}


		private void AddRelayData(Equipment bindedEqu)
		{
			new ElementData(bindedEqu, 20, "Number of Relays", "Relays", "", SomeEnum.Unit.None, () => UIntOdEntries[OdNumberOfRelays].Value.ToString("D", CompasStaticVars.TheNumberFormat), () => UIntOdEntries[OdNumberOfRelays].Value, false, "Number of relays on the device.");
			string[] names = { "Relay 1", "Relay 2", "Relay 3", "Relay 4", "Relay 5", "Relay 6", "Relay 7", "Relay 8" };
			// Relay ids run 30 to 37, after id 20 for the count. Names are looked up by position
			// minus R1, so position 8 gives "Relay 1".
			uint c = 30;

			for (int i = R1; i <= R8; i++)
			{
				int index = i;
				string ename = names[index - R1];
				DataElements.Insert(index, new ElementData(bindedEqu, c++, ename, "Relays", "", SomeEnum.Unit.None, () => BoolDelegateEntries[index].Value ? "Energized" : "DeEnergized",
				                                       () => BoolDelegateEntries[index].Value, false,"The last state the relay was set to.  True when the relay was energized, false when un-energized"));
			}
		}


		/// <summary>
		/// Add the editable name fields of the digital inputs and relays.
		/// </summary>
		public void AddToConfigTable(Equipment bindedEqu)
		{
			AddDigitalInputConfigBattery(bindedEqu);
			AddRelayConfig(bindedEqu);
		}


		/// <summary>
		/// Each config element edits the Name of the data element at the same position, so setting
		/// "Digital Input 3 Name" renames DataElements[2]. The setter accepts any value and always
		/// reports Ok.
		/// </summary>
		private void AddDigitalInputConfigBattery(Equipment bindedEqu)
		{
			string[] names = { "Digital Input 1 Name", "Digital Input 2 Name","Digital Input 3 Name","Digital Input 4 Name","Digital Input 5 Name","Digital Input 6 Name","Digital Input 7 Name", "Digital Input 8 Name" };

			uint c = 10;
			for (int i = D1; i <= D8; i++)
			{
				int index = i;
				string ename = names[index];
				ConfigElements.Insert(index,new ElementConfig(
									  bindedEqu, c++, ename, "Digital Inputs",
				                      "", SomeEnum.Unit.None,
				                     () => (DataElements[index].Name), 
				                     value =>{DataElements[index].Name = value;return SomeEnum.SetValueCode.Ok;},
				                     "The name of the digital input."));
			}

		}

		private void AddRelayConfig(Equipment bindedEqu)
		{
			string[] names = { "Relay 1 Name", "Relay 2 Name", "Relay 3 Name", "Relay 4 Name", "Relay 5 Name", "Relay 6 Name", "Relay 7 Name", "Relay 8 Name" };

			// Ids 30 to 37 again, paired with DataElements 8 to 15.
			uint c = 30;
			for (int i = R1; i <= R8; i++)
			{
				int index = i;
				string ename = names[index - R1];
				ConfigElements.Insert(index, new ElementConfig(bindedEqu, c++, ename, "Relays", "", SomeEnum.Unit.None, () => DataElements[index].Name, value =>
				{ DataElements[index].Name = value; return SomeEnum.SetValueCode.Ok; }, "The name of the relay."));
			}
		}


		public void AddToControlTable(Equipment equ)
		{
			// Control ids run 1 to 8, and each control takes its relay entry's key text as its
			// name.
			uint controlId = 1;
			for (int i = R1; i <= R8; i++)
			{
				//bit mask of the relay, used in the lambda-expression
				uint relayMask = (uint)(1 << (i - R1));
		
				// relayMask is declared inside the loop body, so each lambda keeps its own mask
				// rather than the last one.
				new ElementControl(
					equ, controlId++, 
					BoolDelegateEntries[i].Key.Str, "Change Relay State", "", 
						ints => 
							{
							    uint relayState = 0;
							    // Input that fails TryParseAndWriteUInt returns BadArgument and
							    // leaves the relay state untouched.
							    if (!SomeFunctions.TryParseAndWriteUInt(ints, ref relayState, 0, 1)) return SomeEnum.SetValueCode.BadArgument;
							
							    // Writing 1 sets the relay's bit and writing 0 clears it, keeping
							    // all other bits. With a state of 0x05, writing 1 to relay 2 (mask
							    // 0x02) gives 0x07, and writing 0 to relay 1 gives 0x04. The
							    // result goes to CheckAndUpdateIfNecessary together with the
							    // relay-state entry.
							    CheckAndUpdateIfNecessary(relayState == 1 ? UIntOdEntries[OdRelayState].Value | relayMask : UIntOdEntries[OdRelayState].Value & ~(relayMask), UIntOdEntries[OdRelayState]);
							    return SomeEnum.SetValueCode.CommandExecuted;
							},
					"Set the relay state.  Write a 1 to energize the relay, 0 to de-energize.", true, 
					() => "0:1");
			}		
		}


		#endregion


		public override string HwInfo
		{
			// Any exception while reading the entry falls back to HwInfoDefault. SwInfo and
			// ProductName do the same with their own defaults.
			get { try	{ return SegmentedOdEntries[OdManufacturerHardwareVersion].GetEntryAsString();}	catch	{return HwInfoDefault;}	}
		}

		public override string SwInfo
		{
			get { try	{ return SegmentedOdEntries[OdManufacturerSoftwareVersion].GetEntryAsString();}	catch	{ return SwInfoDefault;}	}
		}

		public override string ProductName
		{
			get { try	{ return SegmentedOdEntries[OdManufacturerDeviceName].GetEntryAsString(); } catch { return ProductNameDefault; } }
		}


		
	}
}
