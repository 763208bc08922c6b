/*
 * Wraps one CANopen converter node. The constructor registers object-dictionary entries for
 * configuration, measurements, the status word and seven alarm bytes, and installs a handler that
 * refreshes the alarm bytes from an eight-byte TPDO 2 frame. The many boolean properties decode
 * the current Value of those entries with bit masks. The four mode properties share
 * GetModeValueFromStatusField. The hardware, software and product strings fall back to the
 * base-class defaults when reading their entry throws.
 */
using System;
using CanOpenNodeType = ZalmeMex.Features.CanOpen.CanOpenNodeType;
using ZalmeMex.Can;
using ZalmeMex.Inventory;
using static ZalmeMex.Models.LssDevs;
using TpdoEnt = ZalmeMex.Features.CanOpen.OdEntries.TpdoEnt;
using OdEntFloat = ZalmeMex.Features.CanOpen.OdEntries.OdEntFloat;

namespace ZalmeMex.CanOpen.Nodes
{
	public class NodeConverterCordex : CanOpenNode
	{
		/// <summary>
		/// Mode codes live in the low four bits of the status word, which ModeMask isolates; any
		/// other value of those bits matches no mode property.
		/// </summary>
		private const int RunConst = 1;
		private const int SoftStartConst = 5;
		private const int SystemStartDelayConst = 6;
		private const int OffConst = 8;
		private const int ModeMask = 15;
		/// <summary>
		/// These are single-bit flags in the status word above the mode bits, and each is tested
		/// for nonzero.
		/// </summary>
		private const int DiagnosticModeMask = 16;
		private const int LocateModuleMask = 128;
		private const int AlarmChangedMask = 512;
		private const int CurrentLimitStatusMask = 1024;
		private const int BalanceBusyMask = 4096;
		private const int BalanceBlockedMask = 8192;
		private const int FoldbackActiveMask = 16384;
		/// <summary>
		/// The same bit values repeat across alarm bytes, so a mask only has meaning together with
		/// the byte its property reads. For example, 16 is input-voltage-low in AlarmByte1,
		/// over-temperature foldback in AlarmByte2, OVP shutdown in AlarmByte4 and
		/// heatsink-temp-invalid in AlarmByte6.
		/// </summary>
		private const int MinorAlarmMask = 1;
		private const int FailAlarmMask = 2;
		private const int InputVoltageHighMask = 8;
		private const int InputVoltageLowMask = 16;
		private const int FanFailMask = 64;
		private const int CurrentLimitMask = 4;
		private const int OverTempFoldbackMask = 16;
		private const int TempSensorFailMask = 32;
		private const int SoftstartMask = 128;
		private const int OutputCurrentLowMask = 64;
		private const int CommsLostMask = 128;
		private const int OutputFuseOpenMask = 1;
		private const int InputVoltageFailMask = 4;
		private const int ModuleFailMask = 8;
		private const int OvpShutDownMask = 16;
		private const int ThermalShutdownMask = 32;
		private const int NoOutputPowerMask = 1;
		private const int StartupPendingMask = 4;
		private const int InFuseVoltageInvalidMask = 1;
		private const int InAmbientTempInvalidMask = 2;
		private const int InOutputCurrentInvalidMask = 4;
		private const int InAuxVoltageInvalidMask = 8;
		private const int InHeatsinkTempInvalidMask = 16;
		private const int InInputVoltageInvalidMask = 32;
		private const int InOutputVoltageInvalidMask = 64;
		private const int InFanFailShutdownMask = 128;
		private const int OutputVoltageFoldbackMask = 2;
		private const int ScNFailedMask = 4;
		public OdEntFloat VOutConf;
		public OdEntFloat OvpConf;
		public OdEntFloat InputVoltageShutdownConf;
		public OdEntFloat InputVoltageRestartConf;
		public OdEntInt StartDelayConf;
		/// <summary>
		/// In this status word the low four bits are the mode and the higher bits are the flags
		/// tested by the Is... properties.
		/// </summary>
		public OdEntInt OdStatus;
		public OdEntFloat OutputVoltage;
		public OdEntFloat InputVoltage;
		public OdEntFloat OutputCurrent;
		public OdEntFloat IntakeTemperature;
		public OdEntFloat ExhauseTemperature;
		public OdEntFloat CapturedOutputCurrent;
		public OdEntInt Revision;
		/// <summary>
		/// Each of the seven alarm bytes is refreshed from one payload byte of the TPDO 2 frame
		/// handled in the constructor.
		/// </summary>
		public OdEntInt AlarmByte1;
		public OdEntInt AlarmByte2;
		public OdEntInt AlarmByte3;
		public OdEntInt AlarmByte4;
		public OdEntInt AlarmByte5;
		public OdEntInt AlarmByte6;
		public OdEntInt AlarmByte7;
		public OdEntSegmented SoftwareVersion;
		public OdEntSegmented DeviceName;
		public OdEntSegmented TextSerialNumber;
		public OdEntSegmented HardwareVersion;
		public TpdoEnt Tpdo2;
		/// <summary>
		/// The type test for a generic node is answered entirely by LssConverterCordex.IsOfMyType.
		/// </summary>
		public static bool NodeIsOfMyType(CanOpenNode anode)
		{
			return LssConverterCordex.IsOfMyType(anode);
		}
		/// <summary>
		/// At most one of the four mode properties is true at a time, and none is when the mode
		/// bits hold another code. For example, status 1025 gives 1025 &amp; 15 = 1, so IsInRunMode
		/// is true while IsInCurrentLimit (bit 1024) is also true.
		/// </summary>
		public bool IsInRunMode
		{
			get
			{
				return GetModeValueFromStatusField() == RunConst;
			}
		}
		public bool IsInSoftStartMode
		{
			get
			{
				return GetModeValueFromStatusField() == SoftStartConst;
			}
		}
		public bool IsInSystemStartDelayMode
		{
			get
			{
				return GetModeValueFromStatusField() == SystemStartDelayConst;
			}
		}
		public bool IsInOffMode
		{
			get
			{
				return GetModeValueFromStatusField() == OffConst;
			}
		}
		public bool IsDiagnosticModeActive
		{
			get
			{
				return (OdStatus.Value & DiagnosticModeMask) != 0;
			}
		}
		public bool IsLocateModuleActive
		{
			get
			{
				return (OdStatus.Value & LocateModuleMask) != 0;
			}
		}
		public bool IsAlarmChanged
		{
			get
			{
				return (OdStatus.Value & AlarmChangedMask) != 0;
			}
		}
		public bool IsInCurrentLimit
		{
			get
			{
				return (OdStatus.Value & CurrentLimitStatusMask) != 0;
			}
		}
		public bool IsBalanceBusy
		{
			get
			{
				return (OdStatus.Value & BalanceBusyMask) != 0;
			}
		}
		public bool IsBalanceBlocked
		{
			get
			{
				return (OdStatus.Value & BalanceBlockedMask) != 0;
			}
		}
		public bool IsFoldbackActive
		{
			get
			{
				return (OdStatus.Value & FoldbackActiveMask) != 0;
			}
		}
		/// <summary>
		/// Comparing the masked value with the mask is the same as a nonzero test for these
		/// single-bit masks. For example, AlarmByte1 = 66 (64 + 2) makes InFanFailAlarm and
		/// InFailAlarm true and InMinorAlarm false.
		/// </summary>
		public bool InMinorAlarm
		{
			get
			{
				return (AlarmByte1.Value & MinorAlarmMask) == MinorAlarmMask;
			}
		}
		public bool InFailAlarm
		{
			get
			{
				return (AlarmByte1.Value & FailAlarmMask) == FailAlarmMask;
			}
		}
		public bool InInputVoltageHighAlarm
		{
			get
			{
				return (AlarmByte1.Value & InputVoltageHighMask) == InputVoltageHighMask;
			}
		}
		public bool InInputVoltageLowAlarm
		{
			get
			{
				return (AlarmByte1.Value & InputVoltageLowMask) == InputVoltageLowMask;
			}
		}
		public bool InFanFailAlarm
		{
			get
			{
				return (AlarmByte1.Value & FanFailMask) == FanFailMask;
			}
		}
		public bool InCurrentLimitAlarm
		{
			get
			{
				return (AlarmByte2.Value & CurrentLimitMask) == CurrentLimitMask;
			}
		}
		public bool InOverTempFoldBackAlarm
		{
			get
			{
				return (AlarmByte2.Value & OverTempFoldbackMask) == OverTempFoldbackMask;
			}
		}
		public bool InTempSensorFailAlarm
		{
			get
			{
				return (AlarmByte2.Value & TempSensorFailMask) == TempSensorFailMask;
			}
		}
		public bool InSoftstartAlarm
		{
			get
			{
				return (AlarmByte2.Value & SoftstartMask) == SoftstartMask;
			}
		}
		public bool InOutputCurrentLowAlarm
		{
			get
			{
				return (AlarmByte3.Value & OutputCurrentLowMask) == OutputCurrentLowMask;
			}
		}
		public bool InCommsLostAlarm
		{
			get
			{
				return (AlarmByte3.Value & CommsLostMask) == CommsLostMask;
			}
		}
		public bool InOutputFuseOpenAlarm
		{
			get
			{
				return (AlarmByte4.Value & OutputFuseOpenMask) == OutputFuseOpenMask;
			}
		}
		public bool InInputVoltageFailAlarm
		{
			get
			{
				return (AlarmByte4.Value & InputVoltageFailMask) == InputVoltageFailMask;
			}
		}
		public bool InModuleFailAlarm
		{
			get
			{
				return (AlarmByte4.Value & ModuleFailMask) == ModuleFailMask;
			}
		}
		public bool InOvpShutdownAlarm
		{
			get
			{
				return (AlarmByte4.Value & OvpShutDownMask) == OvpShutDownMask;
			}
		}
		public bool InThermalShutdownAlarm
		{
			get
			{
				return (AlarmByte4.Value & ThermalShutdownMask) == ThermalShutdownMask;
			}
		}
		public bool InNoOutputPowerAlarm
		{
			get
			{
				return (AlarmByte5.Value & NoOutputPowerMask) == NoOutputPowerMask;
			}
		}
		public bool InStartupPendingAlarm
		{
			get
			{
				return (AlarmByte5.Value & StartupPendingMask) == StartupPendingMask;
			}
		}
		public bool InFuseVoltageInvalidAlarm
		{
			get
			{
				return (AlarmByte6.Value & InFuseVoltageInvalidMask) == InFuseVoltageInvalidMask;
			}
		}
		public bool InAmbientTempInvalidAlarm
		{
			get
			{
				return (AlarmByte6.Value & InAmbientTempInvalidMask) == InAmbientTempInvalidMask;
			}
		}
		public bool InOutputCurrentInvalidAlarm
		{
			get
			{
				return (AlarmByte6.Value & InOutputCurrentInvalidMask) == InOutputCurrentInvalidMask;
			}
		}
		public bool InAuxVoltageInvalidAlarm
		{
			get
			{
				return (AlarmByte6.Value & InAuxVoltageInvalidMask) == InAuxVoltageInvalidMask;
			}
		}
		public bool InHeatsinkTempInvalidAlarm
		{
			get
			{
				return (AlarmByte6.Value & InHeatsinkTempInvalidMask) == InHeatsinkTempInvalidMask;
			}
		}
		public bool InInputVoltageInvalidAlarm
		{
			get
			{
				return (AlarmByte6.Value & InInputVoltageInvalidMask) == InInputVoltageInvalidMask;
			}
		}
		public bool InOutputVoltageInvalidAlarm
		{
			get
			{
				return (AlarmByte6.Value & InOutputVoltageInvalidMask) == InOutputVoltageInvalidMask;
			}
		}
		public bool InFanFailShutdownAlarm
		{
			get
			{
				return (AlarmByte6.Value & InFanFailShutdownMask) == InFanFailShutdownMask;
			}
		}
		public bool OutputVoltageFoldbackAlarm
		{
			get
			{
				return (AlarmByte7.Value & OutputVoltageFoldbackMask) == OutputVoltageFoldbackMask;
			}
		}
		public bool ScNFailedAlarm
		{
			get
			{
				return (AlarmByte7.Value & ScNFailedMask) == ScNFailedMask;
			}
		}
		/// <summary>
		/// The value is computed on each read from the two decoded values rather than stored; for
		/// example, 54.0 × 10.5 = 567.0.
		/// </summary>
		public float OutputPower
		{
			get
			{
				return OutputVoltage.Value * OutputCurrent.Value;
			}
		}
		/// <summary>
		/// Sets the node's behaviour flags and type, then creates each entry with this node as
		/// owner. The status, measurement and revision entries get a nonzero fifth argument, while
		/// the configuration and alarm entries get 0.
		/// </summary>
		public NodeConverterCordex(Monitoring.CompasGlobals compasMonitoringGlobals, CANOpen localCANOpen, DeviceInfoCanOpenNode dic)
			: base(compasMonitoringGlobals, localCANOpen, dic)
		{
			this.OneMessageAtTheTime = true;
			this.HeartBeatTime100Ms = 1800;
			GC.KeepAlive(this.InfoCO);
			this.MyCanOpenNodeType = CanOpenNodeType.ConverterCordex;
			this.NodeFullyCreated = true;
			// Configuration and measurement floats share one decoder delegate, so changing that
			// delegate changes the scaling of every float entry here.
			this.VOutConf = new OdEntFloat(this, "VOutConf", 24832, 1, 2, 0, SomeDelegates.FloatDivideBy100FromUint16);
			this.OvpConf = new OdEntFloat(this, "OvpConf", 24832, 4, 2, 0, SomeDelegates.FloatDivideBy100FromUint16);
			this.InputVoltageShutdownConf = new OdEntFloat(this, "InVShtDwnConf", 24832, 5, 2, 0, SomeDelegates.FloatDivideBy100FromUint16);
			this.InputVoltageRestartConf = new OdEntFloat(this, "InVRstrtConf", 24832, 6, 2, 0, SomeDelegates.FloatDivideBy100FromUint16);
			this.StartDelayConf = new OdEntInt(this, "DlyStrtConf", 24832, 13, 2, 0, SomeDelegates.OdIntDelegateIntFromSint16);
			this.OdStatus = new OdEntInt(this, "Status", 24581, 0, 2, 1000, SomeDelegates.OdIntDelegateIntFromSint16);
			this.OutputVoltage = new OdEntFloat(this, "VOut", 24576, 9, 2, 1000, SomeDelegates.FloatDivideBy100FromUint16);
			this.InputVoltage = new OdEntFloat(this, "InputV", 24576, 8, 2, 1000, SomeDelegates.FloatDivideBy100FromUint16);
			this.OutputCurrent = new OdEntFloat(this, "IOut", 24576, 5, 2, 1000, SomeDelegates.FloatDivideBy100FromUint16);
			this.IntakeTemperature = new OdEntFloat(this, "InTemp", 24576, 4, 2, 30000, SomeDelegates.FloatDivideBy100FromUint16);
			this.ExhauseTemperature = new OdEntFloat(this, "ExhTemp", 24576, 7, 2, 30000, SomeDelegates.FloatDivideBy100FromUint16);
			this.CapturedOutputCurrent = new OdEntFloat(this, "CapIOut", 24578, 0, 2, 30000, SomeDelegates.FloatDivideBy100FromUint16);
			this.Revision = new OdEntInt(this, "Rev", 4120, 3, 2, 86400000, SomeDelegates.OdIntDelegateIntFromSint16);
			this.AlarmByte1 = new OdEntInt(this, "AlrB1", 24582, 1, 2, 0, SomeDelegates.OdIntDelegateIntFromSint16);
			this.AlarmByte2 = new OdEntInt(this, "AlrB2", 24582, 2, 2, 0, SomeDelegates.OdIntDelegateIntFromSint16);
			this.AlarmByte3 = new OdEntInt(this, "AlrB3", 24582, 3, 2, 0, SomeDelegates.OdIntDelegateIntFromSint16);
			this.AlarmByte4 = new OdEntInt(this, "AlrB4", 24582, 4, 2, 0, SomeDelegates.OdIntDelegateIntFromSint16);
			this.AlarmByte5 = new OdEntInt(this, "AlrB5", 24582, 5, 2, 0, SomeDelegates.OdIntDelegateIntFromSint16);
			this.AlarmByte6 = new OdEntInt(this, "AlrB6", 24582, 6, 2, 0, SomeDelegates.OdIntDelegateIntFromSint16);
			this.AlarmByte7 = new OdEntInt(this, "AlrB7", 24582, 7, 2, 0, SomeDelegates.OdIntDelegateIntFromSint16);
			this.SoftwareVersion = new OdEntSegmented(this, 4106, 0, 32u, 7260000);
			this.DeviceName = new OdEntSegmented(this, 4104, 0, 32u, 7260000);
			this.TextSerialNumber = new OdEntSegmented(this, 25600, 0, 16u, 7320000);
			this.Tpdo2 = new TpdoEnt(this, 2, 0);
			// Any frame that is not exactly eight bytes is ignored, as is one whose first byte is
			// not the expected marker. Otherwise bytes 1 to 7 refresh AlarmByte1 to AlarmByte7 in
			// order.
			this.Tpdo2.OnReceivedPdo = delegate(byte[] thedata, byte len)
			{
				if (len != 8)
				{
					return;
				}
				if (thedata[0] != 69)
				{
					len = 0;
					return;
				}
				// Each payload byte is widened to uint before NewRefresh, so the alarm values stay
				// within 0 to 255.
				this.AlarmByte1.NewRefresh((uint)thedata[1]);
				this.AlarmByte2.NewRefresh((uint)thedata[2]);
				this.AlarmByte3.NewRefresh((uint)thedata[3]);
				this.AlarmByte4.NewRefresh((uint)thedata[4]);
				this.AlarmByte5.NewRefresh((uint)thedata[5]);
				this.AlarmByte6.NewRefresh((uint)thedata[6]);
				this.AlarmByte7.NewRefresh((uint)thedata[7]);
			};
		}
		/// <summary>
		/// Any nonzero value maps to true: 128 gives true and 0 gives false.
		/// </summary>
		public bool ToBool(uint a)
		{
			return a != 0u;
		}
		/// <summary>
		/// Reading the Revision entry may throw, and any exception yields the base class's
		/// HwInfoDefault instead of reaching the caller.
		/// </summary>
		public override string HwInfo
		{
			get
			{
				string result;
				try
				{
					result = this.Revision.ToString();
				}
				catch
				{
					result = this.HwInfoDefault;
				}
				return result;
			}
		}
		/// <summary>
		/// Uses the same fallback as HwInfo, returning SwInfoDefault when reading the
		/// software-version string throws.
		/// </summary>
		public override string SwInfo
		{
			get
			{
				string result;
				try
				{
					result = this.SoftwareVersion.GetEntryAsString();
				}
				catch
				{
					result = this.SwInfoDefault;
				}
				return result;
			}
		}
		/// <summary>
		/// Uses the same fallback, returning ProductNameDefault when reading the device-name string
		/// throws.
		/// </summary>
		public override string ProductName
		{
			get
			{
				string result;
				try
				{
					result = this.DeviceName.GetEntryAsString();
				}
				catch
				{
					result = this.ProductNameDefault;
				}
				return result;
			}
		}
		/// <summary>
		/// Masks the status word to its low four bits and drops the flags above them. For example,
		/// 16390 &amp; 15 = 6, the system-start-delay code.
		/// </summary>
		private int GetModeValueFromStatusField()
		{
			return this.OdStatus.Value & ModeMask;
		}
	}
}
