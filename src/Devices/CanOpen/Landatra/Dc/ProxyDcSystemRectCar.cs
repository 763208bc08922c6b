using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using ZalmeMex.Devices;
using ZalmeMex.CStr;
using ZalmeMex.Elements;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Entry;
using ZalmeMex.Features.Time;
using ZalmeMex.Features.CanOpen;
using ZalmeMex.Features.CanOpen.OdEntries;
using ZalmeMex.Features.Strings;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.Equipments;
using ZalmeMex.Products;
using ZalmeMex.Devices.CanOpen.Landatra.Dc;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.TimeLib;

namespace ZalmeMex.Devices.CanOpen.Landatra.Dc
{
	/// <inheritdoc />
	/// <summary>
	/// Proxy of the DC System for CAR Landatra
	/// </summary>
	public partial class ProxyDcSystemRectCar : ProxyDcSystemRect
	{
		// ----------------------------- DataMember -----------------------------
		#region DataMember

		/// <summary>
		/// MCU MASTER node
		/// </summary>
		public NodeMcu MyNodeMcuMaster;

		/// <summary>
		/// MCU SLAVE node list
		/// </summary>
		public readonly List<NodeMcu> MyNodesMcuSlave;

		/// <summary>
		/// LVD node
		/// </summary>
		public NodeLvd MyNodeLvd;

		/// <summary>
		/// product model of MCU, to be automatically detected
		/// null: unknown model
		/// </summary>
		public LandatraProductMcu McuModel;

		/// <summary>
		/// product model of MCU with DipSwitch Config, to be automatically detected
		/// </summary>
		public EMcuDipSwitchConfig McuModelWithDipSwitchConfig;

		/// <summary>
		/// product model of rectifier. null: unknow model
		/// </summary>
		public RectifierModel TheRectifierModel;

		private string _rectifierModelDefinedConfig;
		/// <summary>
		/// product model of rectifier defined if Config : null AUTODETECT or rectifier product category (Name) 
		/// </summary>
		public string RectifierModelDefinedConfig
		{
			get { return _rectifierModelDefinedConfig; }
			set
			{
				// Any assignment, even of the same value, forces rectifier model detection to run
				// again.
				_rectifierModelDefinedConfig = value;
				_needToDetectRectifierModel = true;
			}
		}

		/// <summary>
		/// Number of mcu configured front rack rightly working.
		/// </summary>
		private uint _numberOfRackWithMcu;

		/// <summary>
		/// theoretical max possible rectifier count
		/// </summary>
		private uint _numberRectMaxTotal;

		/// <summary>
		/// theoretical max rectifier by rack
		/// </summary>
		public uint NumberRectMaxByRack;

		/// <summary>
		/// needed rectifier count for having best efficiency
		/// </summary>
		private uint _numberRectEfficiencyOptimised;

		/// <summary>
		/// true when rectifier configuration modifications has to be taken into consideration
		/// </summary>
		private bool _needToDetectRectifierModel;

		/// <summary>
		/// the MCU has not read this vector for alarm and evaluate binary input state
		/// </summary>
		private uint _alarmVector;

		/// <summary>
		/// manage Nimh Battery mode: idle, charge or discharge
		/// </summary>
		private Elements.SomeEnum.NiMhBatMode _myNimhBatMode;

		/// <summary>
		/// true when the Battery interactions with rectifiers have to been cut (module absent etc), informed to MCU
		/// </summary>
		public bool MustCommandPld;

		/// <summary>
		/// ambiant temperature measured by MCU
		/// </summary>
		private EntFloat _temperatureAmbient;

		private EntFloatCf _temperatureAmbientConfLow;

		private EntFloatCf _temperatureAmbientConfHigh;

		private EntFloatCf _temperatureAmbientConfHysteresis;

		/// <summary>
		/// ambient humidity measured by MCU
		/// </summary>
		private float _humidity;
		private float _maxHumidity;
		private float _minHumidity;

		/// <summary>
		/// ac mesurements
		/// </summary>
		private ExpressionEvalEqu _evalAcPhase1Voltage;
		private ExpressionEvalEqu _evalAcPhase2Voltage;
		private ExpressionEvalEqu _evalAcPhase3Voltage;

		/// <summary>
		/// expression to evaluate the time (second) on active level : raises an alarm if exceeded.
		/// Value 0 : no action. (unit : second)
		/// </summary>
		public ExpressionEvalEqu EvalDryAlarm1, EvalDryAlarm2, EvalDryAlarm3, EvalDryAlarm4;
		/// <summary>
		/// counter to check the time at active level.
		/// Value 0 : no alarm or no active level.
		/// </summary>
		public uint CounterRelayPulse1, CounterRelayPulse2, CounterRelayPulse3, CounterRelayPulse4;

		/// <summary>
		/// Expression evaluate to operate the opening/closing the relay for LVD cut.
		/// If true  (time in second >= value) then activate the cut according to settings.
		/// </summary>
		public ExpressionEvalEqu EvalCmd1;
		public ExpressionEvalEqu EvalPld1;

		/// <summary>
		/// Expression evaluate to operate the "PLC Condition" remote control digital signal.
		/// If true, activate the "PLC Condition" remote control digital signal according to settings.
		/// </summary>		
		public ExpressionEvalEqu EvalRemoteOffCondition;

		private float _vSense1;

		private float _vSense2;

		private float _vSense3;

		private float _vSense4;

		private float _vSense5;

		private float _vSense6;

		/// <summary>
		/// physical inputs information where NC indicates this is logical level 0 when input active (else level 1)
		/// => implies that MCU DIn vector bit is inverted in equipment context 
		/// </summary>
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
		/// list of Id of rectifier who had to be considered OFF, if possible.
		/// </summary>
		public List<uint> ListAutomaticRectifierOffId;

		/// <summary>
		/// list of Id of rectifier who had to be considered OFF, locked
		/// </summary>
		public List<uint> ListForcedRectifierOffId;

		/// <summary>
		///  AltCanOneRectifierDetection
		/// </summary>
		public List<uint> ListRectifierDeclared;

		/// <summary>
		///  AltCanOneRectifierDetection
		/// </summary>
		public List<uint> ListRectifierRescueBranchDeclared;

		public DcSystem DCsyst;

		/// <summary>
		/// nb rectif in the system minus 1 for full Can Mode
		/// </summary>
		private bool Remove1FromMaxRectifierCountInFullCanMode;

		/// <summary>
		/// When no MCU in the front rack and X rectifiers in the rack, manage remote signals with analog levels
		/// </summary>
		public bool ManageRemoteWithAnalog;

		/// <summary>
		/// options for managing mcu by master node
		/// </summary>
		private Options _proxyOptions;
		/// <summary>
		/// list of available ECU Id
		/// </summary>
		private List<uint> _electronicNodeIdList;
		/// <summary>
		/// preventive disconnecting the lvd is mandatory
		/// </summary>
		private bool _lvdWillBeDisconnected;
		/// <summary>
		/// lvd disconnect timer
		/// </summary>
		private WaitForTicks _lvdDisconnectTimer;

		/// <summary>
		/// The date saved when battery test starting 
		/// </summary>
		public DateTime BatteryTestStartTime;

		/// <summary>
		/// timer to regulate others shunts (2 and 3) to the first
		/// </summary>
		private WaitForTicks _timerRegulationLoopOtherShunts;

		/// <summary>
		/// the voltage consigne offset that MCU has to remotly command Smartpack
		/// </summary>
		private float _compasVoltageConsigneOffset;

		/// <summary>
		/// Linkable Landatra LVD
		/// </summary>
		private LinkableElectronicLvd _linkableElectronicLvd;

		/// <summary>
		/// modelisation of BattTest counter means that we have to hold BatteryTestConfig for all modes
		/// modelisation of channel digital input 4 number of pulse for minutes count
		/// </summary>
		private bool _hasJustExitedBattTestMode;

		public bool PlcConditionForcedRemoteOff;

		/// <summary>
		/// always empty list
		/// </summary>
		private List<uint> ListEmpty;

		/// <summary>
		/// list of Id of rectifier who are currently FORCED-OFF with condition
		/// </summary>
		public List<uint> ListForcedOffRectifierWithCondition;

		/// <summary>
		/// InternalIsOk
		/// </summary>
		private bool _internalIsOk;
		/// <summary>
		/// InternalIsOkTimeStamp
		/// </summary>
		private int _internalIsOkTimeStamp;

		/// <summary>
		/// true: all configuration inserted by the user in Compas is saved into MCU EEPROM
		/// </summary>
		private bool _allConfigIsSavedInMcu;

		/// <summary>
		/// cron user programming disables CRON applications in Landatra MCU.
		/// </summary>
		private bool _cronManaged;
		private bool _cronSoHManaged;

		/// <summary>
		/// smart rectifiers management
		/// </summary>
		private readonly ExpressionEvalEqu _smartRectOffCondition;

		/// <summary>
		/// rectifier on/off control
		/// </summary>
		private bool _smartRectOn;

		private WaitForTicks _waitToSetOff;

		private WaitForTicks _waitToSetOn;

		/// <summary>
		/// random generator
		/// </summary>
		private readonly Random _rand;

		/// <summary>
		/// command off counter
		/// </summary>
		private int _counterSetoff;

		/// <summary>
		/// command on counter
		/// </summary>
		private int _counterSeton;

		private LinkableNiMh _linkableNiMh;

		/// <summary>
		/// linkable SoH battery current offset management
		/// </summary>
		private LinkableSoH _linkableSoH;

		/// <summary>
		/// element EC of MCU LVD Voltage
		/// </summary>
		private ElementConfig _ecLvdDisconnectVoltage;

		/// <summary>
		/// element EC of MCU LVD Disconnect Delay
		/// </summary>
		private ElementConfig _ecLvdDisconnectDelay;

		/// <summary>
		/// element EC of Rectifier model
		/// </summary>
		private ElementConfig _ecRectifierModel;

		/// <summary>
		/// element EC of Rectifier ForcedRemoteOff
		/// </summary>
		private ElementConfig _ecForcedRemoteOffRectifiers;

		/// <summary>
		/// element EC of Rectifier range CAN NodeId
		/// </summary>
		private ElementConfig _ecRectifierRangeCANNodeIDs;

		/// <summary>
		/// element EC of Rectifier declaredPresent CAN NodeId
		/// </summary>
		private ElementConfig _ecRectifierDeclaredPresentCANNodeIDs;

		// battery current limits

		/// <summary>
		/// user-managed absolute maximum for current limit to allow for charging batteries.
		/// </summary>
		private ElementConfig _ecBatteryChargeCurrentLimit2;

		/// <summary>
		/// user-managed absolute maximum for current limit to allow for charging batteries.
		/// </summary>
		private ElementConfig _ecBatteryChargeCurrentLimit3;

		/// <summary>
		/// element EC of battery capacity of the string #2, in Ah
		/// </summary>
		private ElementConfig _ecBatteryStringCapacity2;

		/// <summary>
		/// element EC of battery capacity of the string #3, in Ah
		/// </summary>
		private ElementConfig _ecBatteryStringCapacity3;

		/// <summary>
		/// element EC of Shunt 1 rating at 60mV
		/// </summary>
		private ElementConfig _ecShuntRatingAt60Mv;

		/// <summary>
		/// element EC of number of Battery String
		/// </summary>
		private ElementConfig _ecNumberOfBatteryString;

		/// <summary>
		/// element EC of Shunt 2 rating at 60mV
		/// </summary>
		private ElementConfig _ecShuntMCU2RatingAt60Mv;

		/// <summary>
		/// element EC of Shunt 3 rating at 60mV
		/// </summary>
		private ElementConfig _ecShuntMCU3RatingAt60Mv;

		/// <summary>
		/// element EC of BoostAutomatic
		/// </summary>
		private ElementConfig _ecBoostAutomatic;

		/// <summary>
		/// element EC of BoostActivationLowVoltage, in V
		/// </summary>
		private ElementConfig _ecBoostActivationLowVoltage;

		/// <summary>
		/// element EC of BoostTerminationVoltage, in V
		/// </summary>
		private ElementConfig _ecBoostTerminationVoltage;

		/// <summary>
		/// element EC of BoostTerminationCurrent, in A
		/// </summary>
		private ElementConfig _ecBoostTerminationCurrent;

		/// <summary>
		/// element EC of BoostTerminationTime, in minute
		/// </summary>
		private ElementConfig _ecBoostTerminationTime;

		/// <summary>
		/// element CO open LVD
		/// </summary>
		private ElementControl _ecoOpenTheLvd;

		/// <summary>
		/// element CO close LVD
		/// </summary>
		private ElementControl _ecoCloseTheLvd;

		private ElementControl _ecoResetLastBatTestState;

		private ElementControl _ecoSaveConfigurationInMCU;

		private ElementControl _ecoSetCounterValue;

		private ElementControl _ecoGeneratePulseForXSecondsOnDryAlarm1;
		private ElementControl _ecoGeneratePulseForXSecondsOnDryAlarm2;
		private ElementControl _ecoGeneratePulseForXSecondsOnDryAlarm3;
		private ElementControl _ecoGeneratePulseForXSecondsOnDryAlarm4;


		private BatTestOptions _lastBatTestOptions;
		private static readonly EntUInt Ent5;

		/// <summary>
		/// counter of success from MCU
		/// </summary>
		private uint _counterApplicationOk;

		/// <summary>
		/// timeout applied on application where 0 disables the feature.
		/// </summary>
		private readonly EntIntCfK _applicationCounterTimeout;

		/// <summary>
		/// rectifier detection based on single voltage reading allow rescue branch disconnection
		/// </summary>
		private bool _rescueBranchDisconnectionAllowed;

		#endregion

		// ----------------------------- ElementData -----------------------------
		#region ElementData

		/// <summary>
		/// element data of event cDiginI4, "cDiginI4;real;Connector J8-I4: Continuous digital input Instant life loss pulse counter DipSwitch left hold counter pulse",
		/// needed for battery test counter.
		/// </summary>
		private ElementData _edCounterDigin4;

		/// <summary>
		/// element data of SystemLoss Nb rectifiers without Optimisation
		/// </summary>
		private ElementData _edSystemLossWithoutOptimisation;

		/// <summary>
		/// element data of SystemLoss Nb rectifiers with Optimisation
		/// </summary>
		private ElementData _edSystemLossWithOptimisation;

		/// <summary>
		/// element data of NimhBatteryMode: Idle, Charge, Discharge
		/// </summary>
		private ElementData _edNimhBatteryMode;

		#endregion

		// ----------------------------- ElementAlarm -----------------------------
		#region ElementAlarm

		/// <summary>
		/// element alarm of DigitalIn 1 Lvd Closed
		/// </summary>
		public ElementAlarm Ea25DigitalInput1;

		/// <summary>
		/// element alarm of external Digital Input 2 Earth Fault Active
		/// </summary>
		public ElementAlarm Ea26DigitalInput2;

		/// <summary>
		/// element alarm of external Digital Input 3 Battery Fail
		/// </summary>
		public ElementAlarm Ea27DigitalInput3;

		/// <summary>
		/// element alarm of external Digital Input 4 External Rectifier Fail
		/// </summary>
		public ElementAlarm Ea28DigitalInput4;

		/// <summary>
		/// element alarm of external Digital Input 5 Lvd Closed Shunt2
		/// </summary>
		public ElementAlarm Ea29DigitalInput5;

		/// <summary>
		/// element alarm of external Digital Input 6 Fail AC
		/// </summary>
		public ElementAlarm Ea30DigitalInput6;

		/// <summary>
		/// element alarm of external Digital Input 7 Battery Fuse Blown
		/// </summary>
		public ElementAlarm Ea31DigitalInput7;

		/// <summary>
		/// element alarm of external Digital Input 8  Low Impedance
		/// </summary>
		public ElementAlarm Ea32DigitalInput8;

		/// <summary>
		/// element alarm of external Digital Input 9  Low Impedance
		/// </summary>
		public ElementAlarm Ea33DigitalInput9;

		/// <summary>
		/// element alarm of external Digital Input 10  Low Impedance
		/// </summary>
		public ElementAlarm Ea34DigitalInput10;

		/// <summary>
		/// element alarm of external Digital Input 11  Low Impedance
		/// </summary>
		public ElementAlarm Ea35DigitalInput11;

		/// <summary>
		/// element alarm of external Digital Input 12  Low Impedance
		/// </summary>
		public ElementAlarm Ea36DigitalInput12;

		/// <summary>
		/// element alarm of ImpedanceNok
		/// </summary>
		public ElementAlarm Ea48ImpedanceAlarm;

		/// <summary>
		/// element alarm of DC input
		/// </summary>
		public ElementAlarm Ea55DcInputFailure;

		/// <summary>
		/// element alarm of DC input partial failure
		/// </summary>
		public ElementAlarm Ea56DcInputPartialFailure;

		/// <summary>
		/// element alarm OneDcPoweredRectifierFailure
		/// </summary>
		public ElementAlarm Ea10OneDcPoweredRectifierFailure;

		/// <summary>
		/// element alarm MoreThanOneDcPoweredRectifierFailure
		/// </summary>
		public ElementAlarm Ea61MoreThanOneDcPoweredRectifierFailure;

		/// <summary>
		/// element alarm Batt 1  Disconnected
		/// </summary>
		public ElementAlarm Ea41Batt1Disc;

		/// <summary>
		/// element alarm Batt 2  Disconnected
		/// </summary>
		public ElementAlarm Ea42Batt2Disc;

		#endregion

		// ----------------------------- methods -----------------------------
		#region methods

		/// <summary>
		/// return the alarm state of the alarm number irrespectively of the MCU setting
		/// </summary>
		/// <param name="num"></param>
		/// <returns></returns>
		private bool AlarmVector(int num, uint value)
		{
			// num is a 1-based bit index; values outside 1 to 32 return false. For example, num 3
			// tests mask 0b100, and num 32 tests the sign bit of the cast value.
			return ((num <= 32) && (num > 0)) && Elements.SomeFunctions.ByteToBool((int)value & (1 << (num - 1)));
		}

		/// <summary>
		/// Eval digital input IsNc definition
		/// </summary>
		public uint VectorInputsIsNc
		{
			get
			{
				uint value = 0;
				if (_input1IsNC.Value)
				{
					// Input n sets bit n-1. Each bit is added at most once, so the sum equals a
					// bitwise OR. For example, inputs 1 and 3 set as NC give 0b101 = 5. Only
					// inputs 1 to 8 contribute, so the result fits in 8 bits.
					value += 0b000000000001;
				}
				if (_input2IsNC.Value)
				{
					value += 0b000000000010;
				}
				if (_input3IsNC.Value)
				{
					value += 0b000000000100;
				}
				if (_input4IsNC.Value)
				{
					value += 0b000000001000;
				}
				if (_input5IsNC.Value)
				{
					value += 0b000000010000;
				}
				if (_input6IsNC.Value)
				{
					value += 0b000000100000;
				}
				if (_input7IsNC.Value)
				{
					value += 0b000001000000;
				}
				if (_input8IsNC.Value)
				{
					value += 0b000010000000;
				}
				
				return value;
			}
		}

		/// <summary>
		/// ListRectifierOffFixedToString
		/// </summary>
		/// <returns></returns>
		public string ListForcedRectifierIdToString()
		{
			// Writes ids comma-separated without spaces, for example "1,3,7", in the form
			// ListForcedRectifierIdFromString reads back. An empty list gives an empty string.
			string result = "";
			foreach (uint id in ListForcedRectifierOffId)
			{
				if (result != "") result += ",";
				result += id.ToString(StringMgr.TheCultureInfo);
			}
			return result;
		}

		/// <param name="value"></param>
		public void ListForcedRectifierIdFromString(string value)
		{
			// A new list replaces the field on every call, so references to the previous list see
			// no updates. A null or empty string leaves it empty.
			ListForcedRectifierOffId = new List<uint>();
			if (string.IsNullOrEmpty(value))
			{
				return;
			}
			string[] temps = value.Split(new[] { ',' });
			if (temps.Length == 0)
			{
				return;
			}
			for (int num = 0; num < temps.Length; num++)
			{
				uint newId = 0;
				// Empty segments are skipped, as are entries that TryParseAndWriteUInt rejects
				// with bounds 1 and 100. Duplicates are kept, so "3,,1,3" yields 1, 3, 3.
				if ((temps[num] != "") && (Elements.SomeFunctions.TryParseAndWriteUInt(temps[num], ref newId, 1, 100)))
				{
					ListForcedRectifierOffId.Add(newId);
				}
			}
			// Sorted ascending so ListForcedRectifierIdToString writes the ids in a stable order.
			ListForcedRectifierOffId.Sort();
		}

		/// <summary>
		/// UintListToString
		/// </summary>
		/// <param name="list"></param>
		/// <returns></returns>
		public static string UintListToString(List<uint> list)
		{
			// An empty list gives an empty string, and a null list throws when enumerated.
			string result = "";
			foreach (uint id in list)
			{
				if (result != "") result += ",";
				result += id.ToString(StringMgr.TheCultureInfo);
			}
			return result;
		}

		/// <summary>
		/// UpdateListFromString
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		private static List<uint> UpdateListFromString(string value)
		{
			// Uses the same parsing rules as ListForcedRectifierIdFromString but returns a new
			// sorted list instead of replacing a field.
			List<uint> temp = new List<uint>();
			if (string.IsNullOrEmpty(value))
			{
				return (temp);
			}
			string[] temps = value.Split(new[] { ',' });
			if (temps.Length == 0)
			{
				return (temp);
			}
			for (int num = 0; num < temps.Length; num++)
			{
				uint newId = 0;
				if ((temps[num] != "") && (Elements.SomeFunctions.TryParseAndWriteUInt(temps[num], ref newId, 1, 100)))
				{
					temp.Add(newId);
				}
			}
			temp.Sort();
			return (temp);
		}

		/// <summary>
		/// AddNodeRectifierIfMatch
		/// </summary>
		/// <param name="node"></param>
		/// <returns></returns>
		public bool AddNodeRectifierIfMatch(NodeRectifierCar node)
		{
			if (node.MyNodeId >= MyDcSystem.FirstRectNodeId && node.MyNodeId <= MyDcSystem.LastRectNodeId)
			{ // NodeId in the targeted DcSyst range
				// The id is 1-based within this DC system. For example, node 7 with
				// FirstRectNodeId 6 gives rectifier 2. The range check above keeps this unsigned
				// subtraction from wrapping.
				uint rectId = node.MyNodeId - MyDcSystem.FirstRectNodeId + 1;
				if (DicoOfRectifiers.ContainsKey(rectId))
				{
					Equipments.Rectifier rec = DicoOfRectifiers[rectId];
					if (MyDcSystem.CompasMonitoringGlobals.InventoryMgr.XmlInventoryLoaded)
					{
						// With an XML inventory loaded, the rectifier is kept even if it later
						// goes absent.
						rec.AutoRemoveIfAbsent = false;
					}

					ProxyRectifierCar proxyCar = rec.Proxy as ProxyRectifierCar;
					if (proxyCar != null) proxyCar.LinkWithCANNodeRectifier(node);
					_needToDetectRectifierModel = true;
				}
				else
				{
					Equipments.Rectifier rectifier = Equipments.Rectifier.CreateOrGetFromDeviceInventory(CompasGlobals, MyDcSystem, rectId, 0);
					// Binding comes before reading Proxy, so the cast below can find a
					// ProxyRectifierCar.
					ProxyRectifierCar.BindWithRectifier(rectifier);

					// rectifier unit proxy
					ProxyRectifierCar ui = rectifier.Proxy as ProxyRectifierCar;
					if (ui != null) ui.LinkWithCANNodeRectifier(node);

					if (MyDcSystem.CompasMonitoringGlobals.InventoryMgr.XmlInventoryLoaded)
					{
						rectifier.AutoRemoveIfAbsent = false;
					}
				}
				// Detection is flagged for both new and existing rectifiers. Returning true tells
				// the caller that this DC system claimed the node.
				_needToDetectRectifierModel = true;
				return true;
			}
			return false;
		}

		/// <summary>
		/// init with NodeMcu
		/// </summary>
		private void InitWithNodeMcu(NodeMcu mcuMaster, NodeRectifierCar nodeCar)
		{
			// GENERIC init for MCU and SMART-DIGITAL MCU

			if (mcuMaster == null)
			{
				McuModel = null;
			}
			else
			{
				MyNodeMcuMaster = mcuMaster;
				MyNodeMcuMaster.EquipmentSimpleLink = DCsyst;

				// These defaults (nodes 1 to 6, 6 per rack) stay in force when no model branch
				// below matches. With a null MCU the previous range is left untouched.
				MyDcSystem.FirstRectNodeId = 1;
				MyDcSystem.LastRectNodeId = 6;

				// initialize with front rack
				NumberRectMaxByRack = 6;

				McuModel = CompatibleProducts.GetMcuProductFromSoftwareCode(MyNodeMcuMaster.SwInfo.ValueString);
				// Derived from McuModel, which is read first; a null model is still passed
				// through, and the dip switch value alone can select a branch below.
				McuModelWithDipSwitchConfig = MyNodeMcuMaster.GetMcuModelWithDipSwitchConfig(McuModel);

				if (McuModel != null)
				{
					CompasGlobals.InventoryMgr.Logger.Notice("DC System " + MyDcSystem.Id + " - Detected Mcu Model: " + McuModel.Name + ", Dip Switches: " +
						MyNodeMcuMaster.DipSwitchConfigToString(McuModelWithDipSwitchConfig) + " (" + (int)McuModelWithDipSwitchConfig + ")");
				}
				else
				{
					CompasGlobals.InventoryMgr.Logger.Notice("DC System " + MyDcSystem.Id + " - Detected Mcu Model: undefined Dip Switches: " +
						MyNodeMcuMaster.DipSwitchConfigToString(McuModelWithDipSwitchConfig) + " (" + (int)McuModelWithDipSwitchConfig + ")");
				}

				#region IF 48, 48/4 OR "MCUx48_1000W" THEN little 48V 4+X
				/// <summary>
				/// IF 48, 48/4 OR "MCUx48_1000W" THEN little 48V 4+X
				/// </summary>
				if (McuModel == CompatibleProducts.Mcu0348M4 || McuModel == CompatibleProducts.Mcu0348M4Ng || McuModelWithDipSwitchConfig == EMcuDipSwitchConfig.MCUx48_300W)
				{
					MyDcSystem.LastRectNodeId = 4;
					// The first node moves up while the last stays at 4, so the rack count always
					// equals Last - First + 1. 0x02 gives nodes 3 to 4 (2 rectifiers), 0x01 gives
					// 2 to 4 (3), and anything else gives 1 to 4 (4).
					switch (MyNodeMcuMaster.CoConfSoftSpecificId.Value)
					{
						case 0x02:
							MyDcSystem.FirstRectNodeId = 3;
							NumberRectMaxByRack = 2;
							break;
						case 0x01:
							MyDcSystem.FirstRectNodeId = 2;
							NumberRectMaxByRack = 3;
							break;
						default:
							MyDcSystem.FirstRectNodeId = 1;
							NumberRectMaxByRack = 4;
							break;
					}
				}
				#endregion

				#region IF 48/6 OR "MCUx48_2000W" THEN 48V 6+X
				/// <summary>
				/// IF 48/6 OR "MCUx48_2000W" THEN 48V 6+X
				/// </summary>
				else if (McuModel == CompatibleProducts.Mcu3048M6)
				{
					MyDcSystem.FirstRectNodeId = 1;
					// The range is widened to nodes 1 to 90, and NumberRectMaxByRack keeps the
					// front rack value of 6.
					MyDcSystem.LastRectNodeId = 90;
				}
				#endregion

				#region IF 300Vdc McU THEN 300Vdc 6+X
				/// <summary>
				/// IF 300Vdc McU THEN 300Vdc 6+X
				/// </summary>
				else if (McuModel == CompatibleProducts.Mcu300Vdc)
				{
					// Same node range as the 48/6 case but with 3 rectifiers per rack.
					MyDcSystem.FirstRectNodeId = 1;
					MyDcSystem.LastRectNodeId = 90;
					NumberRectMaxByRack = 3;
				}
				#endregion

				#region IF ADIO12 Mcu THEN ADIO 12 rectifier
				/// <summary>
				/// IF ADIO12 Mcu THEN ADIO 12 rectifier
				/// </summary>
				else if (McuModel == CompatibleProducts.Adio12Mcu)
				{
					MyDcSystem.FirstRectNodeId = 1;
					MyDcSystem.LastRectNodeId = 90;
				}
				#endregion

				#region IF 48, 48/8 OR "MCUx48_1000W" THEN little 48V 8+M, 8 max rectifier/DCsys
				/// <summary>
				/// IF 48, 48/8 OR "MCUx48_1000W" THEN little 48V 8+M, 8 max rectifier/DCsys
				/// </summary>
				else if (McuModel == CompatibleProducts.Mcu0948M4 || McuModel == CompatibleProducts.Mcu0948M4Ng || McuModelWithDipSwitchConfig == EMcuDipSwitchConfig.MCUx48_1000W)
				{
					NumberRectMaxByRack = 4;
					Remove1FromMaxRectifierCountInFullCanMode = true;
					// DC system ids map in pairs (1/0x0B, 2/0x0C, 3/0x0D, 4/0x0E) to blocks of
					// four node ids spaced five apart: 1-4, 6-9, 11-14, 16-19. Any other id keeps
					// the default range 1 to 6 set above.
					switch (DCsyst.Id)
					{
						case 0x0001:
						case 0x000B:
							MyDcSystem.FirstRectNodeId = 1;
							MyDcSystem.LastRectNodeId = 4;
							// For DC system 1 or 0x0B only, this widens the range to nodes 1 to 6
							// and the rack to 6 rectifiers. A later 0x01 or 0x02 specific id still
							// shifts the first node and cuts the rack to 2.
							if (MyNodeMcuMaster.BackPanel2IsClearTo0)
							{
								MyDcSystem.LastRectNodeId = 6;
								NumberRectMaxByRack = 6;
							}
							break;
						case 0x0002:
						case 0x000C:
							MyDcSystem.FirstRectNodeId = 6;
							MyDcSystem.LastRectNodeId = 9;
							break;
						case 0x0003:
						case 0x000D:
							MyDcSystem.FirstRectNodeId = 11;
							MyDcSystem.LastRectNodeId = 14;
							break;
						case 0x0004:
						case 0x000E:
							MyDcSystem.FirstRectNodeId = 16;
							MyDcSystem.LastRectNodeId = 19;
							break;
					}
					// Applied after the DC system switch, so codes 0x01 and 0x02 shift that
					// block's first node by 2 and keep the last one. For example, DC system 2
					// becomes nodes 8 to 9 with 2 rectifiers, while 0x03 forces nodes 6 to 9
					// whatever the DC system id.
					switch (MyNodeMcuMaster.CoConfSoftSpecificId.Value)
					{
						case 0x01:
							MyDcSystem.FirstRectNodeId += 2;
							NumberRectMaxByRack = 2;
							break;
						case 0x02:
							MyDcSystem.FirstRectNodeId += 2;
							NumberRectMaxByRack = 2;
							break;
						case 0x03:
							MyDcSystem.FirstRectNodeId = 6;
							MyDcSystem.LastRectNodeId = 9;
							NumberRectMaxByRack = 4;
							break;
					}
				}
				#endregion

				#region IF more than one DC system in the rack THEN 48V 6+X, for sure
				/// <summary>
				/// IF more than one DC system in the rack THEN 48V 6+X, for sure
				/// </summary>
				else if (DCsyst.Id > 0x01)
				{
					NumberRectMaxByRack = 6;
					// Ranges follow from the DC system id. For example, id 3 gives FirstRectNodeId
					// = 2 * 6 + 1 = 13 and LastRectNodeId = 13 + 6 - 1 = 18.
					MyDcSystem.FirstRectNodeId = ((DCsyst.Id - 1) * NumberRectMaxByRack + 1);
					MyDcSystem.LastRectNodeId = (MyDcSystem.FirstRectNodeId + NumberRectMaxByRack - 1);
				}
				#endregion
			}
		
			// The battery, LVD and PLD state is reset on every init, including when no MCU master
			// is given.
			MyBattery.MustUnlockLvd = true;
			MyBattery.MustOpenLvd = false;
			MyBattery.ForceOpenLvd = false;
			MyBattery.Current.Value = 0.0f;
			MyBattery.CurrentString1.Value = 0.0f;
			MyBattery.CurrentString2.Value = 0.0f;
			MyBattery.CurrentString3.Value = 0.0f;
			MyBattery.NumberOfString = 1;

			MustCommandPld = false;


			InitVodDc();


			// The rectifier software code is used for the product config only when no MCU model
			// was found and a rectifier node was supplied. Otherwise InitConfig gets null.
			if ((McuModel == null) && (nodeCar != null))
			{
				// if no MCU product variant in front rack obtained from SoftwareCode, use rectifier product model config list
				LandatraProductRectifier prod = CompatibleProducts.GetRectifierProductFromSoftwareCode(nodeCar.SwInfo.ValueString);
				InitConfig(prod.RectModel);
			}
			else
			{
				InitConfig(null);
			}
			// Tables are built only after InitVodDc and InitConfig have run, and the cold start
			// event is raised last.
			DCsyst.InitTableAll();
			DCsyst.AddEvent(ElementEvent.NewColdStart(CStrDcSys.DCSystemStarted, CStrGeneric.Controller, null, Elements.SomeEnum.SeverityType.Major));
		}

		#endregion

		/// <summary>
		/// Bind with DcSystem
		/// </summary>
		/// <param name="dcSystem"></param>
		/// <param name="nodeMcu"></param>
		/// <param name="nodeCar"></param>
		public static ProxyDcSystemRectCar BindWithDcSystem(DcSystem dcSystem, NodeMcu nodeMcu, NodeRectifierCar nodeCar)
		{
			// The constructor is private, so this is the only way to create the proxy.
			// Construction also runs the full MCU init.
			return new ProxyDcSystemRectCar(dcSystem, nodeMcu, nodeCar);
		}

		/// <summary>
		/// custom constructor
		/// </summary>
		/// <param name="dcsyt"></param>
		/// <param name="nodeMcu"></param>
		/// <param name="nodeCar"></param>
		private ProxyDcSystemRectCar(DcSystem dcsyt, NodeMcu nodeMcu, NodeRectifierCar nodeCar) : base(dcsyt)
		{
			// specific
			MyNodesMcuSlave = new List<NodeMcu>();

			// The field is written directly, bypassing the setter. The detection flag is set
			// explicitly further down.
			_rectifierModelDefinedConfig = "AUTODETECT";

			_numberOfRackWithMcu = 1;
			_numberRectMaxTotal = 6;
			NumberRectMaxByRack = 6;

			_temperatureAmbient = new EntFloat("F2");

			_temperatureAmbientConfLow = new EntFloatCf(-5, -50, 100, "F1");
			_temperatureAmbientConfHigh = new EntFloatCf(50, -50, 100, "F1");
			_temperatureAmbientConfHysteresis = new EntFloatCf(2, 0, 10, "F1");

			_humidity = 0;
			_maxHumidity = 80;
			_minHumidity = 0;

			_input1IsNC = new EntBoolCf(true);
			_input2IsNC = new EntBoolCf(true);
			_input3IsNC = new EntBoolCf(true);
			_input4IsNC = new EntBoolCf(true);
			_input5IsNC = new EntBoolCf(true);
			_input6IsNC = new EntBoolCf(true);
			_input7IsNC = new EntBoolCf(true);
			_input8IsNC = new EntBoolCf(true);
			_input9IsNC = new EntBoolCf(true);
			_input10IsNC = new EntBoolCf(true);
			_input11IsNC = new EntBoolCf(true);

			ListAutomaticRectifierOffId = new List<uint>();
			ListForcedRectifierOffId = new List<uint>();
			ListRectifierDeclared = new List<uint>();
			ListRectifierRescueBranchDeclared = new List<uint>();

			_proxyOptions = new Options();

			_electronicNodeIdList = new List<uint>();


			// Zero ticks serves as the "no battery test started yet" value.
			BatteryTestStartTime = new DateTime(0);

			PlcConditionForcedRemoteOff = true;

			ListEmpty = new List<uint>();
			ListForcedOffRectifierWithCondition = new List<uint>();

			// Switching rectifiers off waits 30 seconds, and switching them on waits 5 seconds.
			_waitToSetOff = new WaitForTicks(TimeSpan.FromSeconds(30));
			_waitToSetOn = new WaitForTicks(TimeSpan.FromSeconds(5));

			_rand = new Random();

			_rescueBranchDisconnectionAllowed = true;

			// DCsyst must be set before InitWithNodeMcu, which reads DCsyst.Id and links the MCU
			// node to it.
			DCsyst = dcsyt;
			DCsyst.Present = true;
			dcsyt.AutoRemoveIfAbsent = true;

			_needToDetectRectifierModel = true;

			_evalAcPhase1Voltage = new ExpressionEvalEqu(BindedEqu);
			_evalAcPhase2Voltage = new ExpressionEvalEqu(BindedEqu);
			_evalAcPhase3Voltage = new ExpressionEvalEqu(BindedEqu);

			_smartRectOffCondition = new ExpressionEvalEqu(BindedEqu, "False");

			EvalDryAlarm1 = new ExpressionEvalEqu(BindedEqu, "False");
			EvalDryAlarm2 = new ExpressionEvalEqu(BindedEqu, "False");
			EvalDryAlarm3 = new ExpressionEvalEqu(BindedEqu, "False");
			EvalDryAlarm4 = new ExpressionEvalEqu(BindedEqu, "False");
			EvalCmd1 = new ExpressionEvalEqu(BindedEqu, "False");
			EvalPld1 = new ExpressionEvalEqu(BindedEqu, "False");

			// Unlike the other expressions, this one defaults to true.
			EvalRemoteOffCondition = new ExpressionEvalEqu(BindedEqu, "True");

			_applicationCounterTimeout = new EntIntCfK(BindedEqu, "ApplicationTimeout", -1, -1, 3600);

			// This must stay last, since the init reads the lists, expressions and DCsyst assigned
			// above and may overwrite NumberRectMaxByRack.
			InitWithNodeMcu(nodeMcu, nodeCar);
		}

		/// <summary>
		/// request the MCU to start a battery test, if the delay since the last AC fail is elapsed
		/// </summary>
		/// <param name="batTestOptions"></param>
		/// <returns></returns>
		private bool CmdStartBattTest(BatTestOptions batTestOptions)
		{
			// The test is sent only once the configured number of minutes has passed since the
			// last AC mains failure ended. A setting of 0 lets it start at once. MyNodeMcuMaster
			// must be set before this is called.
			if (MinutesSinceLastAcFailEnd >= DcSysConfiguration.MyConfigTestBat.OnlyAfterNoACfailMinutes.Value)
			{ // wait for delay since last fail of AC Mains
				// The chosen options are kept before the command is written so later handling can
				// refer to the last requested test.
				_lastBatTestOptions = batTestOptions;

				switch (batTestOptions)
				{
					case BatTestOptions.BatAll:
						MyNodeMcuMaster.CoStartBatteryTest.Write(0x01);    // Start Battery Test all String
						break;
					case BatTestOptions.Bat1:
						MyNodeMcuMaster.CoStartBatteryTest.Write(0x10);    // Start Battery Test String 1
						break;
					case BatTestOptions.Bat2:
						MyNodeMcuMaster.CoStartBatteryTest.Write(0x20);    // Start Battery Test String 2
						break;
				}

				MyDcSystem.AddEvent(ElementEvent.NewInformation(CStrDcSys.BatteryTestRequested, CStrGeneric.Battery, CStrGeneric.Test, Elements.SomeEnum.SeverityType.None));
				return true;
			}
			else
			{
				MyDcSystem.AddEvent(ElementEvent.NewInformation(CStrDcSys.BatteryTestCancelNotEnoughTimeSinceLastAC, CStrGeneric.Battery, CStrGeneric.Test, Elements.SomeEnum.SeverityType.None));
				return false;
			}
		}
	}
}
