/*
 * Describes the Cordex rectifier node to the CANopen layer. The constructor sets the node's flags,
 * heartbeat time and type, then creates one entry per value, each tied to this node by object
 * index and subindex with a conversion delegate. Alarm bytes arrive two ways: as their own 0x6006
 * entries, and through the second transmit PDO, whose handler refreshes all seven at once. SwInfo
 * and ProductName read back the identity string entries.
 */
using System;
using CanOpenNodeType = ZalmeMex.Features.CanOpen.CanOpenNodeType;
using ZalmeMex.Inventory;
using static ZalmeMex.Models.LssDevs;
using TpdoEnt = ZalmeMex.Features.CanOpen.OdEntries.TpdoEnt;
using OdEntFloat = ZalmeMex.Features.CanOpen.OdEntries.OdEntFloat;

namespace ZalmeMex.CanOpen.Nodes
{
	/// <summary>
	/// Cordex 4 kW rectifier, an LSS node (LssCordex). Its object dictionary follows the Cordex
	/// converter's (NodeConverterCordex): live values at 0x6000, captured current at 0x6002, status
	/// at 0x6005, alarm bytes at 0x6006 (also sent in the second transmit PDO), settings at 0x6100,
	/// identity strings at 0x1008-0x100A.
	/// </summary>
	public class NodeRectifierCordex : CanOpenNode
	{
		public OdEntUInt OdRectStatus;
		public OdEntFloat OdVout;
		public OdEntFloat OdVin;
		public OdEntFloat OdIout;
		public OdEntFloat OdTamb;
		public OdEntFloat OdCapturedCurrentOutputRatio;
		/// <summary>
		/// Subindexes 1 to 7 of 0x6006 match payload bytes 1 to 7 of Tpdo2, so both paths feed the
		/// same fields.
		/// </summary>
		public OdEntUInt OdAlarmByte1;
		public OdEntUInt OdAlarmByte2;
		public OdEntUInt OdAlarmByte3;
		public OdEntUInt OdAlarmByte4;
		public OdEntUInt OdAlarmByte5;
		public OdEntUInt OdAlarmByte6;
		public OdEntUInt OdAlarmByte7;
		public OdEntFloat OdConfFloatVoltage;
		public OdEntFloat OdConfOvpLevel;
		public OdEntUInt OdConfSystemStartDelay;
		/// <summary>
		/// These identity strings sit on subindex 0 of 0x1008, 0x1009 and 0x100A.
		/// </summary>
		public OdEntSegmented OdManufacturerDeviceName;
		public OdEntSegmented OdManufacturerHardwareVersion;
		public OdEntSegmented OdManufacturerSoftwareVersion;

		public OdEntFloat OdPout;
		public OdEntFloat OdPmax;
		public OdEntFloat OdImaxHW;
		public OdEntFloat OdPercentLoading;
		public OdEntFloat OdEnergy;
		public OdEntUInt OdServiceTime;
		public OdEntFloat OdLoadShare;
		public OdEntFloat OdChargeCurrentControl;
		public OdEntFloat OdCurrentLimitMinimum;
		public OdEntFloat OdCurrentLimitMaximum;
		public OdEntFloat OdCurrentLimitNominal;
		public OdEntFloat OdPowerLimitNominal;
		public OdEntFloat OdConfEqualizeVoltage;
		public OdEntFloat OdConfBatteryTestVoltage;
		public OdEntFloat OdConfSafeModeVoltage;
		public OdEntFloat OdConfLowOutputVoltageAlarm;
		public OdEntFloat OdConfHighOutputVoltageAlarm;
		public OdEntUInt OdConfBooleanSettings;

		/// <summary>
		/// Its OnReceivedPdo handler, set in the constructor, is the only code here that fills the
		/// alarm bytes from a frame.
		/// </summary>
		public TpdoEnt Tpdo2;

		/// <summary>
		/// Hands the test to LssCordex.IsOfMyType and uses no instance state. It can therefore run
		/// on any CanOpenNode before an instance of this class exists.
		/// </summary>
		public static bool NodeIsOfMyType(CanOpenNode anode)
		{
			return LssCordex.IsOfMyType(anode);
		}

		public NodeRectifierCordex(Monitoring.CompasGlobals compasMonitoringGlobals, CANOpen localCANOpen, DeviceInfoCanOpenNode dic)
			: base(compasMonitoringGlobals, localCANOpen, dic)
		{
			this.OneMessageAtTheTime = true;
			// In the 100 ms units its name gives, 1800 stands for 180 seconds.
			this.HeartBeatTime100Ms = 1800;
			this.MyCanOpenNodeType = CanOpenNodeType.RectifierCordex;
			this.NodeFullyCreated = true;

			// Every entry takes this node as its first argument, so the entries can only be built
			// inside the constructor. Each float entry gets a delegate whose name gives its
			// scaling.
			this.OdConfFloatVoltage = new OdEntFloat(this, "VOutConf", 0x6100, 1, 2, 0, SomeDelegates.FloatDivideBy100FromUint16);
			this.OdConfOvpLevel = new OdEntFloat(this, "OvpConf", 0x6100, 4, 2, 0, SomeDelegates.FloatDivideBy100FromUint16);
			this.OdConfSystemStartDelay = new OdEntUInt(this, "DlyStrtConf", 0x6100, 13, 2, 0, SomeDelegates.OdUIntDelegateNothing);
			this.OdRectStatus = new OdEntUInt(this, "Status", 0x6005, 0, 2, 1000, SomeDelegates.OdUIntDelegateNothing);
			// VOut, InputV and IOut differ only by subindex (9, 8 and 5) of the 0x6000 object.
			this.OdVout = new OdEntFloat(this, "VOut", 0x6000, 9, 2, 1000, SomeDelegates.FloatDivideBy100FromUint16);
			this.OdVin = new OdEntFloat(this, "InputV", 0x6000, 8, 2, 1000, SomeDelegates.FloatDivideBy100FromUint16);
			this.OdIout = new OdEntFloat(this, "IOut", 0x6000, 5, 2, 1000, SomeDelegates.FloatDivideBy100FromUint16);
			this.OdTamb = new OdEntFloat(this, "InTemp", 0x6000, 4, 2, 30000, SomeDelegates.FloatDivideBy100FromUint16);
			this.OdCapturedCurrentOutputRatio = new OdEntFloat(this, "CapIOut", 0x6002, 0, 2, 30000, SomeDelegates.FloatDivideBy100FromUint16);
			this.OdAlarmByte1 = new OdEntUInt(this, "AlrB1", 0x6006, 1, 2, 0, SomeDelegates.OdUIntDelegateNothing);
			this.OdAlarmByte2 = new OdEntUInt(this, "AlrB2", 0x6006, 2, 2, 0, SomeDelegates.OdUIntDelegateNothing);
			this.OdAlarmByte3 = new OdEntUInt(this, "AlrB3", 0x6006, 3, 2, 0, SomeDelegates.OdUIntDelegateNothing);
			this.OdAlarmByte4 = new OdEntUInt(this, "AlrB4", 0x6006, 4, 2, 0, SomeDelegates.OdUIntDelegateNothing);
			this.OdAlarmByte5 = new OdEntUInt(this, "AlrB5", 0x6006, 5, 2, 0, SomeDelegates.OdUIntDelegateNothing);
			this.OdAlarmByte6 = new OdEntUInt(this, "AlrB6", 0x6006, 6, 2, 0, SomeDelegates.OdUIntDelegateNothing);
			this.OdAlarmByte7 = new OdEntUInt(this, "AlrB7", 0x6006, 7, 2, 0, SomeDelegates.OdUIntDelegateNothing);
			this.OdManufacturerDeviceName = new OdEntSegmented(this, 0x1008, 0, 32u, 7260000);
			this.OdManufacturerHardwareVersion = new OdEntSegmented(this, 0x1009, 0, 32u, 7260000);
			this.OdManufacturerSoftwareVersion = new OdEntSegmented(this, 0x100A, 0, 32u, 7260000);

			// The tree gives no object index for the entries below (no rectifier dictionary, no
			// EDS); they follow the live values (0x6000) and the settings (0x6100) of the converter.
			this.OdPout = new OdEntFloat(this, "POut", 0x6000, 10, 2, 5000, SomeDelegates.FloatDivideBy10FromUint16);
			this.OdPmax = new OdEntFloat(this, "PMax", 0x6000, 11, 2, 60000, SomeDelegates.FloatDivideBy10FromUint16);
			this.OdImaxHW = new OdEntFloat(this, "IMaxHw", 0x6000, 12, 2, 60000, SomeDelegates.FloatDivideBy100FromUint16);
			this.OdPercentLoading = new OdEntFloat(this, "PLoad", 0x6000, 13, 2, 5000, SomeDelegates.FloatDivideBy100FromUint16);
			this.OdEnergy = new OdEntFloat(this, "EN", 0x6000, 14, 2, 120000, SomeDelegates.FloatDivideBy100FromUint16);
			// ServiceTime is the only entry here built with 4 instead of 2 as its fifth argument.
			// It keeps its raw number through OdUIntDelegateNothing.
			this.OdServiceTime = new OdEntUInt(this, "ST", 0x6000, 15, 4, 120000, SomeDelegates.OdUIntDelegateNothing);
			// LoadShare and Ccc are the only entries in this node whose delegates are named for a
			// signed source.
			this.OdLoadShare = new OdEntFloat(this, "LoadShare", 0x6002, 1, 2, 0, SomeDelegates.FloatDivideBy100FromSint16);
			this.OdChargeCurrentControl = new OdEntFloat(this, "Ccc", 0x6002, 2, 2, 0, SomeDelegates.FloatFromSint16DivBy10);
			this.OdCurrentLimitMinimum = new OdEntFloat(this, "ClMin", 0x6100, 7, 2, 0, SomeDelegates.FloatDivideBy100FromUint16);
			this.OdCurrentLimitMaximum = new OdEntFloat(this, "ClMax", 0x6100, 8, 2, 0, SomeDelegates.FloatDivideBy100FromUint16);
			this.OdCurrentLimitNominal = new OdEntFloat(this, "ClNom", 0x6100, 9, 2, 0, SomeDelegates.FloatDivideBy100FromUint16);
			// The power entries (POut, PMax, PlNom) use the divide-by-10 delegate, while every
			// voltage entry uses the divide-by-100 one.
			this.OdPowerLimitNominal = new OdEntFloat(this, "PlNom", 0x6100, 10, 2, 0, SomeDelegates.FloatDivideBy10FromUint16);
			this.OdConfEqualizeVoltage = new OdEntFloat(this, "EqConf", 0x6100, 2, 2, 0, SomeDelegates.FloatDivideBy100FromUint16);
			this.OdConfBatteryTestVoltage = new OdEntFloat(this, "BtConf", 0x6100, 3, 2, 0, SomeDelegates.FloatDivideBy100FromUint16);
			this.OdConfSafeModeVoltage = new OdEntFloat(this, "SafeConf", 0x6100, 11, 2, 0, SomeDelegates.FloatDivideBy100FromUint16);
			this.OdConfLowOutputVoltageAlarm = new OdEntFloat(this, "LvaConf", 0x6100, 14, 2, 0, SomeDelegates.FloatDivideBy100FromUint16);
			this.OdConfHighOutputVoltageAlarm = new OdEntFloat(this, "HvaConf", 0x6100, 15, 2, 0, SomeDelegates.FloatDivideBy100FromUint16);
			this.OdConfBooleanSettings = new OdEntUInt(this, "BoolConf", 0x6100, 16, 2, 0, SomeDelegates.OdUIntDelegateNothing);

			// The second transmit PDO carries the seven alarm bytes after the marker 69.
			this.Tpdo2 = new TpdoEnt(this, 2, 0);
			// A frame counts only when it is 8 bytes long and starts with 69. For example, 69, 0,
			// 4, 0, 0, 0, 0, 1 refreshes AlarmByte2 with 4, AlarmByte7 with 1 and the other five
			// with 0. A 7-byte frame, or one starting with any other byte, leaves all seven
			// entries untouched.
			this.Tpdo2.OnReceivedPdo = delegate(byte[] thedata, byte len)
			{
				// The length test comes first because the refreshes below read thedata[1] through
				// thedata[7].
				if (len != 8)
				{
					return;
				}
				if (thedata[0] != 69)
				{
					return;
				}
				this.OdAlarmByte1.NewRefresh(thedata[1]);
				this.OdAlarmByte2.NewRefresh(thedata[2]);
				this.OdAlarmByte3.NewRefresh(thedata[3]);
				this.OdAlarmByte4.NewRefresh(thedata[4]);
				this.OdAlarmByte5.NewRefresh(thedata[5]);
				this.OdAlarmByte6.NewRefresh(thedata[6]);
				this.OdAlarmByte7.NewRefresh(thedata[7]);
			};
		}

		/// <summary>
		/// SwInfo asks the 0x100A entry for its text each time it is read, and ProductName below
		/// does the same with 0x1008. Neither keeps its own copy.
		/// </summary>
		public override string SwInfo
		{
			get { return this.OdManufacturerSoftwareVersion.GetEntryAsString(); }
		}

		public override string ProductName
		{
			get { return this.OdManufacturerDeviceName.GetEntryAsString(); }
		}
	}
}
