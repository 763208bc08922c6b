/*
 * Holds the state of a DC power system proxy: its CAN nodes, rectifier counts, battery-test
 * results, configuration, control and data elements, and alarms, as one part of the
 * ProxyDcSystemCar class built on ProxyDcSystem. InitWithNodeMcu takes the master MCU node, picks
 * the range of CAN node ids that count as rectifiers from the MCU model, its specific-id setting
 * and DCsyst.Id, resets the battery variables and runs the remaining initialisation.
 * AddNodeRectifierIfMatch then tests each incoming rectifier node against that range
 * (MyDcSystem.FirstRectNodeId and LastRectNodeId), so the range must be set before nodes are
 * matched. Both that method and the RectifierModelDefinedConfig setter raise
 * NeedToDetectRectifierModel. The remaining helpers pack input flags into a bit vector, test alarm
 * bits, and convert rectifier-id lists to and from comma-separated text.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ZalmeMex.CanOpen;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Elements;
using ZalmeMex.Equipments;
using ZalmeMex.EquLinkables.Ixdefen;
using ZalmeMex.Entry;
using ZalmeMex.ExpressionEvaluation;
using ZalmeMex.Models;
using ZalmeMex.Monitoring;
using ZalmeMex.Features.Strings;
using ZalmeMex.TimeLib;
using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Features.CanOpen.OdEntries;

namespace ZalmeMex.EquipmentProxy {
	using CStr = ZalmeMex.Strings.CStr;

	public partial class ProxyDcSystemCar : ProxyDcSystem {

		private static Entry.EntryDelegates.MyGetObjectDelegate PowShareLoadTransoAssistEvaluationDelegate;
		private static Entry.EntryDelegates.MyGetObjectDelegate PowShareAcAssistEvaluationDelegate;
		private static Entry.EntryDelegates.MyGetObjectDelegate PowShareOdhDcEvaluationDelegate;

		/// <summary>
		/// Master MCU node; set only when InitWithNodeMcu receives a non-null node, and linked back
		/// to DCsyst there.
		/// </summary>
		public NodeMcu MyNodeMcuMaster;
		public List<NodeMcu> MyNodesMcuSlave;
		public NodeLvd MyNodeLvd;
		public PellaNorMCU McuModel;
		public RectifierModel TheRectifierModel;

		private DcSystemModel _sysModel;

		private string _rectifierModelDefinedConfig;
		/// <summary>
		/// Any assignment, even of the value already held, raises NeedToDetectRectifierModel; the
		/// getter has no side effect.
		/// </summary>
		public string RectifierModelDefinedConfig {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get {return _rectifierModelDefinedConfig;}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set {
				_rectifierModelDefinedConfig = value;
				// The flag is only raised here; nothing in this part of the class clears it.
				NeedToDetectRectifierModel = true;
			}
		}

		/// <summary>
		/// Rectifier counters kept as unsigned values, so a count here is never negative.
		/// </summary>
		private uint _numberOfRackWithMcu;
		private uint _numberRectMaxTotal;
		public uint NumberRectMaxByRack;
		/// <summary>
		/// Each "Previous" field is kept next to the current count of the same name.
		/// </summary>
		private uint _numberRectPresentPrevious;
		private uint _numberRectPresent;
		private uint _numberRectAbsent;
		private uint _numberRectActivePrevious;
		private uint _numberRectActive;
		private uint _numberRectAcFail;
		private uint _numberRectDcFail;
		private uint _numberRectRemoteOff;
		private uint _numberRectOvt;
		private uint _numberDcPoweredRectPresent;
		private uint _numberDcPoweredRectActive;
		private uint _numberDcPoweredRectInputFail;
		private uint _numberDcPoweredRectRemoteOff;
		private uint _numberDcPoweredRectOvt;
		private uint _numberDcPoweredRectDcFail;
		private uint _numberRectEfficiencyOptimised;
		private float _dcSystemLoad;
		private uint _minutesSinceLastAcFailEnd;
		private uint _minutesSinceLastAcFailBegin;
		private float _batteryChargeCapacity;
		private float _calculatedMinutesAutonomy;
		private BatteryTestState _myBatteryTestState;
		private BatteryTestState _myPreviousBatteryTestState;
		private BatteryTestState _myBatteryTestState2;
		private BatteryTestState _myPreviousBatteryTestState2;
		private float _actualBatteryCurrentIntegrationAh;
		private EntryFloat _lastBatTestDischargedCapacity;
		private EntryFloat _lastBatTestDischargedCapacityAh;
		private EntryFloat _lastBatTestFinalVoltage;
		private EntryFloat _lastBatteryTestDuration;
		private EntryFloat _previousBatTestDischargedCapacity;
		private EntryFloat _previousBatTestDischargedCapacityAh;
		private EntryFloat _previousBatTestFinalVoltage;
		private EntryFloat _previousBatteryTestDuration;

		/// <summary>
		/// Raised by the RectifierModelDefinedConfig setter and by every successful
		/// AddNodeRectifierIfMatch; it is public, so code elsewhere can read or reset it.
		/// </summary>
		public bool NeedToDetectRectifierModel;
		public uint RelayVector;
		private uint _alarmVector;

		/// <summary>
		/// Backing value for the minimal number of rectifiers; it sits next to
		/// _ecMinimalNumberOfPresentRectifiers in the config elements below.
		/// </summary>
		private uint _confMinimalNumberOfRectifiers;

		private DCMode _myDcMode;
		private DCMode _myPreviousDcMode;
		private NiMHBatMode _myNimhBatMode;

		private static ElementControl.GetArgument GetArgumentDelegate1;
		private static ElementControl.GetArgument GetArgumentDelegate2;
		private static ElementControl.GetArgument GetArgumentDelegate3;
		private static ElementControl.GetArgument GetArgumentDelegate4;
		private static ElementControl.GetArgument GetArgumentDelegate5;
		private static ElementControl.GetArgument GetArgumentDelegate6;

		public Output TheOutput;
		public bool MustCommandPld;
		public BatteryVar TheBatteryVar;
		public BatteryPredefinedConfigurations TheBatteryPredefinedConfigurations;

		private float _temperatureAmbient;
		private float _temperatureAmbientConfLow;
		private float _temperatureAmbientConfHigh;
		private float _temperatureAmbientConfHysteresis;
		private float _humidity;
		private float _maxHumidity;
		private float _minHumidity;

		private EntryFloat _phase1Voltage;
		private EntryFloat _phase2Voltage;
		private EntryFloat _phase3Voltage;

		private ExpressionEvalEqu _evalAcPhase1Voltage;
		private ExpressionEvalEqu _evalAcPhase2Voltage;
		private ExpressionEvalEqu _evalAcPhase3Voltage;

		private EntFloatCf _phase123LowLimit;
		private EntFloatCf _phase123HighLimit;
		private EntFloatCf _phase123Hysteresis;

		public ExpressionEvalEqu EvalDryAlarm1;
		public ExpressionEvalEqu EvalDryAlarm2;
		public ExpressionEvalEqu EvalDryAlarm3;
		public ExpressionEvalEqu EvalDryAlarm4;

		public uint CounterRelayPulse1;
		public uint CounterRelayPulse2;
		public uint CounterRelayPulse3;
		public uint CounterRelayPulse4;

		public ExpressionEvalEqu EvalCmd1;
		public ExpressionEvalEqu EvalPld1;
		public ExpressionEvalEqu EvalRemoteOffCondition;
		private float _vSense1;
		private float _vSense2;
		private float _vSense3;
		private float _vSense4;
		private float _vSense5;
		private float _vSense6;
		private EntBoolCf _input1IsNC;
		private EntBoolCf _input2IsNC;
		private EntBoolCf _input3IsNC;
		private EntBoolCf _input4IsNC;
		private EntBoolCf _input5IsNC;
		private EntBoolCf _input6IsNC;
		private EntBoolCf _input7IsNC;
		private EntBoolCf _input8IsNC;
		private EntBoolCf _input9IsNC;
		private EntBoolCf _input10IsNC;
		private EntBoolCf _input11IsNC;

		/// <summary>
		/// Lists of rectifier ids; the comma-separated text helpers below rebuild them as new,
		/// sorted lists.
		/// </summary>
		public List<uint> ListAutomaticRectifierOffId;
		public List<uint> ListForcedRectifierOffId;
		public List<uint> ListRectifierDeclared;
		public List<uint> ListRectifierRescueBranchDeclared;

		/// <summary>
		/// Tests bit num-1 of value, so num counts from 1. Any num outside 1 to 32 returns false
		/// before the shift runs, which keeps the shift count in range. For num 3 and value 6
		/// (binary 110) the mask is 4, and the masked value 4 is handed to ByteToBool.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool AlarmVector(int num, uint value) {
			// For num 32 the mask is 1 shifted left by 31, which is int.MinValue, so the cast of
			// value to int still lets the top bit be tested.
			return num <= 32 && num > 0 && SomeFunctions.ByteToBool((int)value & 1 << (num - 1));
		}

		public DcSystem DCsyst;

		/// <summary>
		/// Packs the normally-closed flags into a bit vector: input n sets bit n-1. Only inputs 1
		/// to 8 take part, so the result lies between 0 and 255, and the flags of inputs 9 to 11
		/// have no effect on it. For example, if only inputs 1 and 3 are NC the result is 1 + 4 =
		/// 5.
		/// </summary>
		public uint VectorInputsIsNc {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get {
				uint vector = 0;
				if (_input1IsNC.Value) {
					vector ++;
				}
				if (_input2IsNC.Value) {
					vector += 2;
				}
				if (_input3IsNC.Value) {
					vector += 4;
				}
				if (_input4IsNC.Value) {
					vector += 8;
				}
				if (_input5IsNC.Value) {
					vector += 16;
				}
				if (_input6IsNC.Value) {
					vector += 32;
				}
				if (_input7IsNC.Value) {
					vector += 64;
				}
				if (_input8IsNC.Value) {
					vector += 128;
				}
				return vector;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ListForcedRectifierIdToString() {
			string result = "";
			foreach (uint id in ListForcedRectifierOffId) {
				if (result != "") {
					result += ",";
				}
				result += id.ToString(CompasStaticVars.TheCultureInfo);
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ListForcedRectifierIdFromString(string value) {
			ListForcedRectifierOffId = new List<uint>();
			if (string.IsNullOrEmpty(value)) {
				return;
			}
			string[] parts = value.Split(',');
			if (parts.Length == 0) {
				return;
			}
			for (int i = 0; i < parts.Length; i++) {
				uint id = 0;
				// Empty parts, as in "3,,5", are skipped, and so is any part that
				// TryParseAndWriteUInt rejects when called with the arguments 1 and 100.
				// Duplicates are kept.
				if (parts[i] != "" && SomeFunctions.TryParseAndWriteUInt(parts[i], ref id, 1, 100)) {
					ListForcedRectifierOffId.Add(id);
				}
			}
			// Sorting puts the ids in ascending order whatever order the text had, so "5,2" yields
			// 2 then 5.
			ListForcedRectifierOffId.Sort();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string UintListToString(List<uint> list) {
			string result = "";
			foreach (uint id in list) {
				if (result != "") {
					result += ",";
				}
				result += id.ToString(CompasStaticVars.TheCultureInfo);
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void UpdateListFromString(string value, ref List<uint> list) {
			list = new List<uint>();
			if (string.IsNullOrEmpty(value)) {
				return;
			}
			string[] parts = value.Split(',');
			if (parts.Length == 0) {
				return;
			}
			for (int i = 0; i < parts.Length; i++) {
				uint id = 0;
				if (parts[i] != "" && SomeFunctions.TryParseAndWriteUInt(parts[i], ref id, 1, 100)) {
					list.Add(id);
				}
			}
			// As in ListForcedRectifierIdFromString, the kept ids come out sorted ascending and
			// duplicates remain.
			list.Sort();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool AddNodeRectifierIfMatch(NodeRectifierCar node) {
			if (node.MyNodeId >= MyDcSystem.FirstRectNodeId && node.MyNodeId <= MyDcSystem.LastRectNodeId) {
				// Rectifier ids count from 1 at the start of the range. With FirstRectNodeId 3 and
				// LastRectNodeId 4, node 4 becomes rectifier 2.
				uint rectifierId = 1 + node.MyNodeId - MyDcSystem.FirstRectNodeId;
				if (DicoOfRectifiers.ContainsKey(rectifierId)) {
					// A rectifier already in DicoOfRectifiers is handed the node. Otherwise one is
					// created or taken from the device inventory and handed the node.
					DicoOfRectifiers[rectifierId].NotifyNewIDevice(node);
				} else {
					Rectifier rectifier = Rectifier.CreateOrGetFromDeviceInventory(CompasMonitoringGlobals, MyDcSystem, rectifierId, 0);
					rectifier.NotifyNewIDevice(node);
				}
				// Raised for every accepted node, whether the rectifier was new or already known.
				NeedToDetectRectifierModel = true;
				return true;
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void InitWithNodeMcu(NodeMcu mcuMaster) {
			if (mcuMaster == null) {
				McuModel = null;
			} else {
				MyNodeMcuMaster = mcuMaster;
				MyNodeMcuMaster.EquipmentSimpleLink = DCsyst;
				// Defaults of node ids 1 to 6 and six rectifiers per rack, kept by any model that
				// no branch below matches when DCsyst.Id is 1 or less.
				MyDcSystem.FirstRectNodeId = 1;
				MyDcSystem.LastRectNodeId = 6;
				NumberRectMaxByRack = 6;
				McuModel = PellaNors.GetMCUProductFromSoftwareCode(MyNodeMcuMaster.SwInfo);
				// The 0348 models use nodes up to 4. A specific id of 2 leaves nodes 3 to 4 (two
				// rectifiers), 1 leaves nodes 2 to 4 (three), and any other value leaves nodes 1
				// to 4 (four).
				if (ReferenceEquals(McuModel, PellaNors.MCU0348M4) || ReferenceEquals(McuModel, PellaNors.MCU0348M4NG)) {
					MyDcSystem.LastRectNodeId = 4;
					if (MyNodeMcuMaster.CoConfSoftSpecificId.Value == 2) {
						MyDcSystem.FirstRectNodeId = 3;
						NumberRectMaxByRack = 2;
					} else if (MyNodeMcuMaster.CoConfSoftSpecificId.Value == 1) {
						MyDcSystem.FirstRectNodeId = 2;
						NumberRectMaxByRack = 3;
					} else {
						MyDcSystem.FirstRectNodeId = 1;
						NumberRectMaxByRack = 4;
					}
				} else if (ReferenceEquals(McuModel, PellaNors.MCU3048M6)) {
					MyDcSystem.FirstRectNodeId = 1;
					MyDcSystem.LastRectNodeId = 90;
				} else if (ReferenceEquals(McuModel, PellaNors.MCU300Vdc)) {
					MyDcSystem.FirstRectNodeId = 1;
					MyDcSystem.LastRectNodeId = 90;
					NumberRectMaxByRack = 3;
				} else if (ReferenceEquals(McuModel, PellaNors.Adio12Mcu)) {
					MyDcSystem.FirstRectNodeId = 1;
					MyDcSystem.LastRectNodeId = 90;
				} else if (ReferenceEquals(McuModel, PellaNors.MCU0948M4) || ReferenceEquals(McuModel, PellaNors.MCU0948M4NG)) {
					NumberRectMaxByRack = 4;
					if (DCsyst.Id == 1 || DCsyst.Id == 11) {
						MyDcSystem.FirstRectNodeId = 1;
						MyDcSystem.LastRectNodeId = 4;
						// For system 1 or 11 only, when BackPanel2IsClearTo0 is set the range
						// grows to nodes 1 to 6 with six per rack.
						if (MyNodeMcuMaster.BackPanel2IsClearTo0) {
							MyDcSystem.LastRectNodeId = 6;
							NumberRectMaxByRack = 6;
						}
					} else if (DCsyst.Id == 2 || DCsyst.Id == 12) {
						MyDcSystem.FirstRectNodeId = 6;
						MyDcSystem.LastRectNodeId = 9;
					} else if (DCsyst.Id == 3 || DCsyst.Id == 13) {
						MyDcSystem.FirstRectNodeId = 11;
						MyDcSystem.LastRectNodeId = 14;
					} else if (DCsyst.Id == 4 || DCsyst.Id == 14) {
						MyDcSystem.FirstRectNodeId = 16;
						MyDcSystem.LastRectNodeId = 19;
					}
					// A specific id of 1 or 2 moves the start up by two and sets two per rack. For
					// example, system 2's range of 6 to 9 becomes 8 to 9.
					if (MyNodeMcuMaster.CoConfSoftSpecificId.Value == 1) {
						MyDcSystem.FirstRectNodeId += 2;
						NumberRectMaxByRack = 2;
					} else if (MyNodeMcuMaster.CoConfSoftSpecificId.Value == 2) {
						MyDcSystem.FirstRectNodeId += 2;
						NumberRectMaxByRack = 2;
					}
				} else if (DCsyst.Id > 1) {
					NumberRectMaxByRack = 6;
					MyDcSystem.FirstRectNodeId = (DCsyst.Id - 1) * NumberRectMaxByRack + 1;
					MyDcSystem.LastRectNodeId = MyDcSystem.FirstRectNodeId + NumberRectMaxByRack - 1;
				}
			}
			// Runs whether or not a node was given: the LVD is left unlocked and not commanded
			// open, every current is zeroed, and one battery string is assumed.
			TheBatteryVar.MustUnlockLvd = true;
			TheBatteryVar.MustOpenLvd = false;
			TheBatteryVar.ForceOpenLvd = false;
			TheBatteryVar.Current = 0f;
			TheBatteryVar.CurrentString1 = 0f;
			TheBatteryVar.CurrentString2 = 0f;
			TheBatteryVar.CurrentString3 = 0f;
			TheBatteryVar.NumberOfString = 1;
			MustCommandPld = false;
			// These initialisation calls come after the node-id range is set, so anything they
			// read from it sees the new values.
			InitVodDc();
			InitConfig();
			DCsyst.InitTableAll();
			// Each call logs a Major cold-start event, so calling InitWithNodeMcu again logs
			// another one.
			DCsyst.AddEvent(new ElementEvent(0, CStr.Event.DCSystemStarted, CStr._site.Controller, null, SeverityType.Major, EventType.ColdStart));
		}

		public bool ManageRemoteWithAnalog;

		public Options ProxyOptions;

		/// <summary>
		/// Timer and flag that hold the LVD disconnect state; they sit beside the BatteryVar LVD
		/// commands reset in InitWithNodeMcu.
		/// </summary>
		private List<uint> _electronicNodeIdList;
		private bool _lvdWillBeDisconnected;
		private WaitForTicks _lvdDisconnectTimer;
		public DateTime BatteryTestStartTime;

		private WaitForTicks _timerRegulationLoopOtherShunts;
		private float _compasVoltageConsigneOffset;
		private bool _hasJustExitedBattTestMode;

		public bool PlcConditionForcedRemoteOff;
		/// <summary>
		/// A list field kept alongside ListForcedOffRectifierWithCondition; neither is assigned in
		/// this part of the class.
		/// </summary>
		private List<uint> ListEmpty;
		public List<uint> ListForcedOffRectifierWithCondition;

		/// <summary>
		/// Tick stamps for the start and end of the last mains failure, kept as int values next to
		/// the minute counters above.
		/// </summary>
		private int _tickstampLastMainsFailStart;
		private int _tickstampLastMainsFailEnd;

		private bool _internalIsOk;
		private int _internalIsOkTimeStamp;

		private bool _allConfigIsSavedInMcu;

		private WaitForTicks _waitTimeoutBatteryIntegration;

		private ElementBatteryCurrentAnalyser _tempEBatCurAnalyser;
		private bool CronManaged;
		private ExpressionEvalEqu _smartRectOffCondition;
		private bool _smartRectOn;
		private WaitForTicks _waitToSetOff;
		private WaitForTicks _waitToSetOn;
		/// <summary>
		/// Readonly, so it can only be assigned in a constructor or initializer, and none is shown
		/// here.
		/// </summary>
		private readonly Random _rand;
		private int _counterSetoff;
		private int _counterSeton;
		private LinkableNiMh linkableNiMh;

		/// <summary>
		/// Configuration elements for DC bus voltage levels; each low or high level is paired with
		/// its own hysteresis entry, and the extra-low and extra-high levels have one too.
		/// </summary>
		private ElementConfig _ecDCBusVotageAt25;
		private ElementConfig _ecDCBusVoltageExtraLow;
		private ElementConfig _ecDCBusVoltageExtraLowHyst;
		private ElementConfig _ecDCBusVoltageLow;
		private ElementConfig _ecDCBusVoltageLowHyst;
		private ElementConfig _ecDCBusVoltageHigh;
		private ElementConfig _ecDCBusVoltageHighHyst;
		private ElementConfig _ecDCBusVoltageExtraHigh;
		private ElementConfig _ecDCBusVoltageExtraHighHyst;
		private ElementConfig _ecLVDDisconnectVoltage;
		private ElementConfig _ecLVDDisconnectDelay;
		private ElementConfig _ecTemperatureCompensationSlope;
		private ElementConfig _ecMaximumPositiveTemperatureCompensation;
		private ElementConfig _ecMaximumNegativeTemperatureCompensation;


		/// <summary>
		/// Configuration elements for rectifier model, minimal count, forced-off ids and CAN
		/// node-id ranges. The string forms handled by the list helpers above are comma-separated
		/// ids.
		/// </summary>
		private ElementConfig _ecRectifierModel;
		private ElementConfig _ecMinimalNumberOfPresentRectifiers;
		private ElementConfig _ecForcedRemoteOffRectifiers;
		private ElementConfig _ecRectifierRangeCANNodeIDs;
		private ElementConfig _ecRectifierDeclaredPresentCANNodeIDs;

		/// <summary>
		/// Battery string settings, with entries for up to three strings, matching the three string
		/// currents in BatteryVar.
		/// </summary>
		private ElementConfig _ecBatteryChargeCurrentLimit;
		private ElementConfig _ecBatteryChargeCurrentLimit2;
		private ElementConfig _ecBatteryChargeCurrentLimit3;
		private ElementConfig _ecBatteryStringCapacity;
		private ElementConfig _ecBatteryStringCapacity2;
		private ElementConfig _ecBatteryStringCapacity3;
		private ElementConfig _ecBatteryTemperatureLow;
		private ElementConfig _ecBatteryTemperatureHigh;
		private ElementConfig _ecBatteryTemperatureHysteresis;
		private ElementConfig _ecMinimalCurrentForDischargingAlarm;
		private ElementConfig _ecCurrentHysteresisForDischargingAlarm;
		private ElementConfig _ecShuntRatingAt60mV;
		private ElementConfig _ecNumberOfBatteryString;
		private ElementConfig _ecShuntMCU2RatingAt60mV;
		private ElementConfig _ecShuntMCU3RatingAt60mV;

		/// <summary>
		/// Configuration elements for boost charging: automatic mode, activation voltage, and
		/// termination by voltage, current or time.
		/// </summary>
		private ElementConfig _ecBoostAutomatic;
		private ElementConfig _ecBoostActivationLowVoltage;
		private ElementConfig _ecBoostTerminationVoltage;
		private ElementConfig _ecBoostTerminationCurrent;
		private ElementConfig _ecBoostTerminationTime;

		/// <summary>
		/// Configuration elements for battery testing, including type, end voltage, discharge
		/// limits, interval, timeout and scheduler.
		/// </summary>
		private ElementConfig _ecBatteryTestType;
		private ElementConfig _ecBatteryTestEndVoltage;
		private ElementConfig _ecBatteryTestDischargeRatio;
		private ElementConfig _ecBatteryTestInterval;
		private ElementConfig _ecBatteryTestDischargeCurrent;
		private ElementConfig _ecBatteryTestMinimalDischargeCurrent;
		private ElementConfig _ecBatteryTestTimeOut;
		private ElementConfig _ecBatteryTestRequiredMinutesWithoutMainsFailure;
		private ElementConfig _ecBatteryTestScheduler;
		private ElementConfig _ecPeukertNumber;

		/// <summary>
		/// Control elements for battery tests, boost mode and the LVD; the ECO prefix is used as it
		/// stands.
		/// </summary>
		private ElementControl ECO_BackToFloat;
		private ElementControl ECO_StartBattTest;
		private ElementControl ECO_StartBattTest1;
		private ElementControl ECO_StartBattTest2;
		private ElementControl ECO_ForceBattTest1;
		private ElementControl ECO_ForceBattTest2;
		private ElementControl ECO_ForceBattTest;
		private ElementControl ECO_StartBoostMode;
		private ElementControl ECO_OpenTheLVD;
		private ElementControl ECO_CloseTheLVD;
		private ElementControl ECO_ResetLastBatTestState;

		/// <summary>
		/// Control elements for saving the configuration in the MCU, setting a counter, and pulsing
		/// each of the four dry alarm outputs.
		/// </summary>
		private ElementControl ECO_SaveConfigurationInMCU;
		private ElementControl ECO_SetCounterValue;
		private ElementControl ECO_GeneratePulseForXSecondsOnDryAlarm1;
		private ElementControl ECO_GeneratePulseForXSecondsOnDryAlarm2;
		private ElementControl ECO_GeneratePulseForXSecondsOnDryAlarm3;
		private ElementControl ECO_GeneratePulseForXSecondsOnDryAlarm4;

		private BatTestOptions lastBatTestOptions;

		private uint _counterApplicationOk;
		/// <summary>
		/// Readonly integer config entry that sits beside _counterApplicationOk.
		/// </summary>
		private readonly EntIntCf _applicationCounterTimeout;

		private bool _rescueBranchDisconnectionAllowed;

		/// <summary>
		/// Static value delegates declared between the data elements they sit beside;
		/// WriteValueDelegate1 is the only write delegate among them.
		/// </summary>
		private static VodEntry.GetValue GetValueDelegate1;
		private static VodEntry.GetValue GetValueDelegate2;
		private static VodEntry.GetValue GetValueDelegate3;
		private static VodEntry.GetValue GetValueDelegate4;
		private static VodEntry.GetValue GetValueDelegate5;
		private ElementData _edBatteryCurrent;
		private static VodEntry.GetValue GetValueDelegate6;
		private ElementData _edBusVoltage;
		private static VodEntry.GetValue GetValueDelegate7;
		private ElementData _edTempBat;
		private static VodEntry.GetValue GetValueDelegate8;
		private ElementData _edCounterDigin4;
		private static VodEntry.GetValue GetValueDelegate9;
		private static VodEntry.WriteValue WriteValueDelegate1;
		private static VodEntry.GetValue GetValueDelegate10;
		private static VodEntry.GetValue GetValueDelegate11;
		private ElementData _edBatteryChargeCapacity;
		private ElementData _edCalculatedAutonomy;
		private ElementData _edBatteryCurrentIntegrationAh;
		private ElementData _edEfficiencyOptimizedNumberOfRectifier;
		private ElementData _EdSystemLossWithoutOptimisation;
		private ElementData _EdSystemLossWithOptimisation;
		private ElementData _edDischargedCapacity;
		private ElementData _edDischargedCapacityRatio;
		private ElementData _edBattTestFinalVoltage;
		private ElementData _edLastBatteryTestTime;
		private ElementData EdNimhBatteryMode;
		private ElementData _edTempAmbient;
		private ElementData _edHumiditySensor;
		private ElementData _edSense1;
		private ElementData _edSense2;
		private ElementData _edSense3;
		private ElementData _edOut0GroundIso;
		private ElementData _edOut1_VOLT_SENSOR;
		private ElementData _edOut2_DISCHRES_FAIL;
	
		// ReSharper disable ArrangeTypeMemberModifiers
		public ElementAlarm Ea01DcBusExtraLow;
		/// <summary>
		/// Alarm elements; the number in each name is used as it stands and does not follow field
		/// order, as the later groups show.
		/// </summary>
		public ElementAlarm Ea02DcBusLow;
		public ElementAlarm Ea03DcBusHigh;
		public ElementAlarm Ea04DcBusExtraHigh;
		public ElementAlarm Ea05BusVoltageSenseFailure;
		public ElementAlarm Ea06MainsFailure;
		public ElementAlarm Ea07PartialMainsFailure;
		public ElementAlarm Ea08MainsLow;
		public ElementAlarm Ea09MainsHigh;
		public ElementAlarm Ea10OneRectifierFailure;
		public ElementAlarm Ea11MoreThanOneRectifierFailure;
		public ElementAlarm Ea12MissingRectifiers;
		public ElementAlarm Ea13BatteryLastTestFailed;
		public ElementAlarm Ea14BatteryOnDischarge;
		public ElementAlarm Ea15HighStringFloatCurrent;
		public ElementAlarm Ea16BatterySmartCapacityLow;
		public ElementAlarm Ea17LvdOpened;
		public ElementAlarm Ea18BatteryTemperatureHigh;
		public ElementAlarm Ea19BatteryTemperatureLow;
		public ElementAlarm Ea20BatteryTemperatureSensorFailure;
		public ElementAlarm Ea21AmbientTemperatureHigh;
		public ElementAlarm Ea22AmbientTemperatureLow;
		public ElementAlarm Ea23AmbientTemperatureSensorFailure;
		public ElementAlarm Ea24HumidityOutOfRange;
		public ElementAlarm Ea25DigitalInput1;
		public ElementAlarm Ea26DigitalInput2;
		public ElementAlarm Ea27DigitalInput3;
		public ElementAlarm Ea28DigitalInput4;
		public ElementAlarm Ea29DigitalInput5;
		public ElementAlarm Ea30DigitalInput6;
		public ElementAlarm Ea31DigitalInput7;
		public ElementAlarm Ea32DigitalInput8;
		public ElementAlarm Ea33DigitalInput9;
		public ElementAlarm Ea34DigitalInput10;
		public ElementAlarm Ea35DigitalInput11;
		public ElementAlarm Ea36DigitalInput12;

		/// <summary>
		/// Alarms for DC-powered rectifiers and the DC input. Ea10OneDcPoweredRectifierFailure
		/// shares its number prefix with Ea10OneRectifierFailure but is a separate field.
		/// </summary>
		public ElementAlarm Ea55DcInputFailure;
		public ElementAlarm Ea56DcInputPartialFailure;
		public ElementAlarm Ea10OneDcPoweredRectifierFailure;
		public ElementAlarm Ea61MoreThanOneDcPoweredRectifierFailure;

		/// <summary>
		/// Alarm elements for the first and second battery disconnect.
		/// </summary>
		public ElementAlarm Ea41Batt1Disc;
		public ElementAlarm Ea42Batt2Disc;

		// ReSharper restore ArrangeTypeMemberModifiers
	}
}
