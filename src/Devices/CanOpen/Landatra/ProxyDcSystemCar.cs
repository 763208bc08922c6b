/*
 * Proxy for a DC system driven by a CAN master MCU node. The private constructor, reached through
 * BindWithDcSystem, creates the expression evaluators and then calls InitWithNodeMcu.
 * InitWithNodeMcu picks the rectifier CAN node-id range and the per-rack maximum from the MCU
 * product and the system Id, resets the battery flags and runs the system initialisers.
 * AddNodeRectifierIfMatch uses that range to turn node ids into rectifier numbers, so the range
 * must be set before nodes are offered. Battery-test and boost commands write codes to MCU
 * entries, and id lists convert to and from comma-separated text.
 */
namespace ZalmeMex.Devices.CanOpen.Landatra
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    using ZalmeMex;
    using ZalmeMex.CStr;
    using ZalmeMex.Elements;
    using static ZalmeMex.Elements.SomeEnum;
    using ZalmeMex.Entry;
    using ZalmeMex.EquipmentBase;
    using ZalmeMex.EquipmentProxy;
    using ZalmeMex.Equipments;
    using ZalmeMex.Features.CanOpen.OdEntries;
    using ZalmeMex.Features.Strings;
    using ZalmeMex.Features.Time;
    using ZalmeMex.Models;
    using ZalmeMex.CanOpen.Nodes;
    using ZalmeMex.TimeLib;

    public partial class ProxyDcSystemCar : ProxyDcSystem
	{
		public NodeMcu MyNodeMcuMaster;
		public List<NodeMcu> MyNodesMcuSlave = new List<NodeMcu>();
		public NodeLvd MyNodeLvd;
		public PellaNorMcu McuModel;
		public RectifierModel TheRectifierModel;

		/// <summary>
		/// Defaults to "AUTODETECT". Any assignment through the property also raises
		/// NeedToDetectRectifierModel.
		/// </summary>
		string _rectifierModelDefinedConfig = "AUTODETECT";
		public string RectifierModelDefinedConfig
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _rectifierModelDefinedConfig;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				_rectifierModelDefinedConfig = value;
				// The flag is raised on every set, even when the new value equals the old one.
				NeedToDetectRectifierModel = true;
			}
		}
		uint _numberOfRackWithMcu = 1;
		uint _numberRectMaxTotal = 6;
		/// <summary>
		/// Default of 6 per rack; InitWithNodeMcu overwrites it for a non-null MCU according to the
		/// MCU product or the system Id.
		/// </summary>
		public uint NumberRectMaxByRack = 6;
		uint _numberRectEfficiencyOptimised;
		/// <summary>
		/// Raised by the constructor, by the RectifierModelDefinedConfig setter and by
		/// AddNodeRectifierIfMatch when it links a new rectifier.
		/// </summary>
		public bool NeedToDetectRectifierModel;

		uint _alarmVector;

		[MethodImpl(MethodImplOptions.NoInlining)]
		bool AlarmVector(int num, uint value)
		{
			// num is a 1-based bit index, so num 1 tests bit 0. A num of 0 or above 32 returns
			// false before any shift. For example, value 5 with num 3 masks with 4, and the
			// nonzero result goes to ByteToBool.
			return (num <= 32) && (num > 0) && SomeFunctions.ByteToBool((int)value & (1 << (num - 1)));
		}

		NiMhBatMode _myNimhBatMode;

		public bool MustCommandPld;
		public BatteryPredefinedConfigurations TheBatteryPredefinedConfigurations = new BatteryPredefinedConfigurations();

		float _temperatureAmbient = 25f;
		float _temperatureAmbientConfLow = -5f;
		float _temperatureAmbientConfHigh = 50f;
		float _temperatureAmbientConfHysteresis = 2f;
		float _humidity;
		float _maxHumidity = 80f;
		float _minHumidity;

		ExpressionEvalEqu _evalAcPhase1Voltage;
		ExpressionEvalEqu _evalAcPhase2Voltage;
		ExpressionEvalEqu _evalAcPhase3Voltage;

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

		float _vSense1;
		float _vSense2;
		float _vSense3;
		float _vSense4;
		float _vSense5;
		float _vSense6;

		/// <summary>
		/// Eleven input polarity settings, each defaulting to true.
		/// </summary>
		EntBoolCf _input1IsNC = new EntBoolCf(true);
		EntBoolCf _input2IsNC = new EntBoolCf(true);
		EntBoolCf _input3IsNC = new EntBoolCf(true);
		EntBoolCf _input4IsNC = new EntBoolCf(true);
		EntBoolCf _input5IsNC = new EntBoolCf(true);
		EntBoolCf _input6IsNC = new EntBoolCf(true);
		EntBoolCf _input7IsNC = new EntBoolCf(true);
		EntBoolCf _input8IsNC = new EntBoolCf(true);
		EntBoolCf _input9IsNC = new EntBoolCf(true);
		EntBoolCf _input10IsNC = new EntBoolCf(true);
		EntBoolCf _input11IsNC = new EntBoolCf(true);

		public uint VectorInputsIsNc
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Only inputs 1 to 8 are packed, into bits 0 to 7. With all defaults the result is
				// 255. With only inputs 1 and 3 true it is 1 + 4 = 5.
				uint vect = 0;
				if (_input1IsNC.Value)
					vect += 1;
				if (_input2IsNC.Value)
					vect += 2;
				if (_input3IsNC.Value)
					vect += 4;
				if (_input4IsNC.Value)
					vect += 8;
				if (_input5IsNC.Value)
					vect += 16;
				if (_input6IsNC.Value)
					vect += 32;
				if (_input7IsNC.Value)
					vect += 64;
				if (_input8IsNC.Value)
					vect += 128;
				return vect;
			}
		}

		public List<uint> ListAutomaticRectifierOffId = new List<uint>();
		public List<uint> ListForcedRectifierOffId = new List<uint>();
		public List<uint> ListRectifierDeclared = new List<uint>();
		public List<uint> ListRectifierRescueBranchDeclared = new List<uint>();

		public DcSystem DCsyst;
		public bool ManageRemoteWithAnalog;
		public Options ProxyOptions = new Options();

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ListForcedRectifierIdToString()
		{
			// An empty list gives an empty string. The list [2, 5] gives "2,5", formatted with
			// StringMgr.TheCultureInfo.
			string txt = "";
			foreach (uint u in ListForcedRectifierOffId)
			{
				if (txt != "")
					txt += ",";
				txt += u.ToString(StringMgr.TheCultureInfo);
			}
			return txt;
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ListForcedRectifierIdFromString(string value)
		{
			// A new list replaces the old one before parsing, so a null or empty value leaves the
			// forced-off list empty.
			ListForcedRectifierOffId = new List<uint>();
			if (string.IsNullOrEmpty(value))
				return;
			string[] array = value.Split(',');
			if (array.Length == 0)
				return;
			for (int i = 0; i < array.Length; i++)
			{
				uint u = 0;
				// Empty segments are skipped, and so is any segment that TryParseAndWriteUInt
				// rejects with the limits 1 and 100. Duplicates are kept.
				if ((array[i] != "") && SomeFunctions.TryParseAndWriteUInt(array[i], ref u, 1u, 100u))
					ListForcedRectifierOffId.Add(u);
			}
			// Sorting makes the order independent of the text, so "3,,1" yields [1, 3].
			ListForcedRectifierOffId.Sort();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string UintListToString(List<uint> list)
		{
			string txt = "";
			foreach (uint u in list)
			{
				if (txt != "")
					txt += ",";
				txt += u.ToString(StringMgr.TheCultureInfo);
			}
			return txt;
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		static List<uint> UpdateListFromString(string value)
		{
			List<uint> list2 = new List<uint>();
			if (string.IsNullOrEmpty(value))
				return list2;
			string[] array = value.Split(',');
			if (array.Length == 0)
				return list2;
			for (int i = 0; i < array.Length; i++)
			{
				uint u = 0;
				if ((array[i] != "") && SomeFunctions.TryParseAndWriteUInt(array[i], ref u, 1u, 100u))
					list2.Add(u);
			}
			list2.Sort();
			return list2;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool AddNodeRectifierIfMatch(NodeRectifierCar node)
		{
			// Rejecting ids outside the range first also keeps the unsigned subtraction below from
			// wrapping around.
			if ((node.MyNodeId < MyDcSystem.FirstRectNodeId) || (node.MyNodeId > MyDcSystem.LastRectNodeId))
				return false;
			// Rectifier numbers are 1-based within the range. With FirstRectNodeId 6, node 8
			// becomes rectifier 3.
			uint num = 1 + node.MyNodeId - MyDcSystem.FirstRectNodeId;
			if (DicoOfRectifiers.ContainsKey(num))
			{
				ProxyRectifierCar existing = (DicoOfRectifiers[num].Proxy as ProxyRectifierCar);
				if (existing != null)
				{
					// An already known rectifier is only relinked to the node, and the method
					// returns without requesting model detection.
					existing.LinkWithCANNodeRectifier(node);
					return true;
				}
			}
			else
			{
				// A rectifier that is not yet in the dictionary is created or fetched from the
				// device inventory, then bound to a new car proxy before linking.
				Rectifier rect = Rectifier.CreateOrGetFromDeviceInventory(CompasGlobals, MyDcSystem, num, 0u);
				ProxyRectifierCar.BindWithRectifier(rect);
				ProxyRectifierCar proxy = (rect.Proxy as ProxyRectifierCar);
				if (proxy != null)
					proxy.LinkWithCANNodeRectifier(node);
			}
			// Reached for a newly linked rectifier, and also when the existing entry's proxy is
			// not a ProxyRectifierCar.
			NeedToDetectRectifierModel = true;
			return true;
		}

		List<uint> _electronicNodeIdList = new List<uint>();

		bool _lvdWillBeDisconnected;
		WaitForTicks _lvdDisconnectTimer;
		public DateTime BatteryTestStartTime = new DateTime(0L);
		WaitForTicks _timerRegulationLoopOtherShunts;
		float _compasVoltageConsigneOffset;
		LinkableElectronicLvd _linkableElectronicLvd;
		bool _hasJustExitedBattTestMode;
		public bool PlcConditionForcedRemoteOff = true;
		List<uint> ListEmpty = new List<uint>();
		public List<uint> ListForcedOffRectifierWithCondition = new List<uint>();

		[MethodImpl(MethodImplOptions.NoInlining)]
		void InitWithNodeMcu(NodeMcu mcuMaster)
		{
			// With a null master only McuModel is cleared. The node-id range keeps its earlier
			// values, and the battery reset and initialisers below still run.
			if (mcuMaster == null)
			{
				McuModel = null;
			}
			else
			{
				MyNodeMcuMaster = mcuMaster;
				MyNodeMcuMaster.EquipmentSimpleLink = DCsyst;
				// Defaults are node ids 1 to 6 with 6 per rack. The branches below override them
				// by MCU product.
				MyDcSystem.FirstRectNodeId = 1u;
				MyDcSystem.LastRectNodeId = 6u;
				NumberRectMaxByRack = 6u;
				McuModel = PellaNors.GetMCUProductFromSoftwareCode(MyNodeMcuMaster.SwInfo.ValueString);
				// For these products the last id is 4, and CoConfSoftSpecificId sets the first id.
				// A value of 2 gives ids 3 to 4 with 2 per rack, 1 gives 2 to 4 with 3 per rack,
				// and any other value gives 1 to 4 with 4 per rack.
				if ((McuModel == PellaNors.MCU0348M4) || (McuModel == PellaNors.MCU0348M4Ng))
				{
					MyDcSystem.LastRectNodeId = 4u;
					var num = MyNodeMcuMaster.CoConfSoftSpecificId.Value;
					switch (num)
					{
						case 2u:
							MyDcSystem.FirstRectNodeId = 3u;
							NumberRectMaxByRack = 2u;
							break;
						case 1u:
							MyDcSystem.FirstRectNodeId = 2u;
							NumberRectMaxByRack = 3u;
							break;
						default:
							MyDcSystem.FirstRectNodeId = 1u;
							NumberRectMaxByRack = 4u;
							break;
					}
				}
				else if (McuModel == PellaNors.MCU3048M6)
				{
					// Ids 1 to 90, while NumberRectMaxByRack keeps the default of 6.
					MyDcSystem.FirstRectNodeId = 1u;
					MyDcSystem.LastRectNodeId = 90u;
				}
				else if (McuModel == PellaNors.MCU300Vdc)
				{
					// Ids 1 to 90 with 3 rectifiers per rack.
					MyDcSystem.FirstRectNodeId = 1u;
					MyDcSystem.LastRectNodeId = 90u;
					NumberRectMaxByRack = 3u;
				}
				else if (McuModel == PellaNors.Adio12Mcu)
				{
					MyDcSystem.FirstRectNodeId = 1u;
					MyDcSystem.LastRectNodeId = 90u;
				}
				else if ((McuModel == PellaNors.MCU0948M4) || (McuModel == PellaNors.MCU0948M4Ng))
				{
					// Ranges follow the system Id, where 0xB to 0xE pair with 1 to 4. A system Id
					// outside these cases keeps ids 1 to 6 but with 4 per rack.
					NumberRectMaxByRack = 4u;
					var num = DCsyst.Id;
					switch (num)
					{
						case 1u:
						case 0xBu:
							MyDcSystem.FirstRectNodeId = 1u;
							MyDcSystem.LastRectNodeId = 4u;
							// With BackPanel2IsClearTo0 the first system widens to ids 1 to 6 and
							// 6 per rack.
							if (MyNodeMcuMaster.BackPanel2IsClearTo0)
							{
								MyDcSystem.LastRectNodeId = 6u;
								NumberRectMaxByRack = 6u;
							}
							break;
						case 2u:
						case 0xCu:
							MyDcSystem.FirstRectNodeId = 6u;
							MyDcSystem.LastRectNodeId = 9u;
							break;
						case 3u:
						case 0xDu:
							MyDcSystem.FirstRectNodeId = 11u;
							MyDcSystem.LastRectNodeId = 14u;
							break;
						case 4u:
						case 0xEu:
							MyDcSystem.FirstRectNodeId = 16u;
							MyDcSystem.LastRectNodeId = 19u;
							break;
					}
					// Applied after the Id switch. A value of 1 or 2 moves the first id up by 2
					// and sets 2 per rack, so system Id 2 becomes ids 8 to 9.
					switch (MyNodeMcuMaster.CoConfSoftSpecificId.Value)
					{
						case 1u:
							MyDcSystem.FirstRectNodeId += 2u;
							NumberRectMaxByRack = 2u;
							break;
						case 2u:
							MyDcSystem.FirstRectNodeId += 2u;
							NumberRectMaxByRack = 2u;
							break;
					}
				}
				else if (DCsyst.Id > 1u)
				{
					NumberRectMaxByRack = 6u;
					// Any other model with a system Id above 1 gets consecutive blocks of node
					// ids. For example, Id 2 gives first 7 and last 12, and Id 3 gives first 13
					// and last 18. Id 0 or 1 keeps the defaults of 1 to 6.
					MyDcSystem.FirstRectNodeId = (((DCsyst.Id - 1u) * NumberRectMaxByRack) + 1u);
					MyDcSystem.LastRectNodeId = (MyDcSystem.FirstRectNodeId + NumberRectMaxByRack - 1u);
				}
			}
			// Battery state starts with the LVD unlocked and not commanded open, all currents at
			// zero and a single string.
			MyBattery.MustUnlockLvd = true;
			MyBattery.MustOpenLvd = false;
			MyBattery.ForceOpenLvd = false;
			MyBattery.Current = 0f;
			MyBattery.CurrentString1 = 0f;
			MyBattery.CurrentString2 = 0f;
			MyBattery.CurrentString3 = 0f;
			MyBattery.NumberOfString = 1u;
			MustCommandPld = false;
			InitVodDc();
			InitConfig();
			DCsyst.InitTableAll();
			// The cold-start event is added only after the configuration and tables have been
			// initialised.
			DCsyst.AddEvent(new ElementEvent(0u, CStrDcSys.DCSystemStarted, CStrGeneral.Controller, null, SeverityType.Major, EventType.ColdStart));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ProxyDcSystemCar BindWithDcSystem(DcSystem dcSystem, NodeMcu nodeMcu)
		{
			// The constructor is private, so code outside the class obtains an instance through
			// this factory.
			return new ProxyDcSystemCar(dcSystem, nodeMcu);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		ProxyDcSystemCar(DcSystem dcsyt, NodeMcu nodeMcu):base(dcsyt)
		{
			DcSysModel = DcSystemModel.DcSystem4X850W;
			// DCsyst must be assigned before InitWithNodeMcu runs, because that method reads
			// DCsyst.Id and calls DCsyst methods.
			DCsyst = dcsyt;
			DCsyst.Present = true;
			dcsyt.AutoRemoveIfAbsent = true;
			NeedToDetectRectifierModel = true;
			// The AC phase evaluators get no expression text, while the condition evaluators below
			// start as "False". Only the remote-off condition starts as "True".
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
			EvalRemoteOffCondition = new ExpressionEvalEqu(BindedEqu, "True");
			// Readonly, so it can only be created here. It is named "ApplicationTimeout", with the
			// arguments -1, -1 and 3600.
			_applicationCounterTimeout = new EntIntCf(BindedEqu, "ApplicationTimeout", -1, -1, 3600);
			// Called last so that every evaluator and flag above exists before the range selection
			// and the initialisers run.
			InitWithNodeMcu(nodeMcu);
		}

		bool _internalIsOk;
		int _internalIsOkTimeStamp;
		bool _allConfigIsSavedInMcu;
		bool _cronManaged;
		ExpressionEvalEqu _smartRectOffCondition;
		bool _smartRectOn;
		/// <summary>
		/// Two delay timers, 30 seconds for setting off and 5 seconds for setting on.
		/// </summary>
		WaitForTicks _waitToSetOff = new WaitForTicks(TimeSpan.FromSeconds(30.0));
		WaitForTicks _waitToSetOn = new WaitForTicks(TimeSpan.FromSeconds(5.0));
		readonly Random _rand = new Random();
		int _counterSetoff;
		int _counterSeton;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool CmdStartBattTest(BatTestOptions batTestOptions)
		{
			// The test is refused and logged when fewer minutes have passed since the last AC
			// failure ended than the configured minimum.
			if (MinutesSinceLastAcFailEnd < DcSysModel.MyConfigTestBat.OnlyAfterNoACfailMinutes)
			{
				MyDcSystem.AddEvent(new ElementEvent(0u, CStrDcSys.BatteryTestCancelNotEnoughTimeSinceLastAC, CStrEquipments.Battery, CStrDcSys.BatteryTest, SeverityType.None, EventType.Information));
				return false;
			}
			// The chosen option is stored before the MCU write.
			_lastBatTestOptions = batTestOptions;
			// Codes written are 1 for all batteries, 16 for battery 1 and 32 for battery 2. Any
			// other option writes nothing but is still logged as requested and returns true.
			switch (batTestOptions)
			{
				case BatTestOptions.BatAll:
					MyNodeMcuMaster.CoStartBatteryTest.Write(1u);
					break;
				case BatTestOptions.Bat1:
					MyNodeMcuMaster.CoStartBatteryTest.Write(16u);
					break;
				case BatTestOptions.Bat2:
					MyNodeMcuMaster.CoStartBatteryTest.Write(32u);
					break;
			}
			MyDcSystem.AddEvent(new ElementEvent(0u, CStrDcSys.BatteryTestRequested, CStrEquipments.Battery, CStrDcSys.BatteryTest, SeverityType.None, EventType.Information));
			return true;
		}

		LinkableNiMh _linkableNiMh;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool CmdForceBattTest(BatTestOptions batTestOptions)
		{
			// Same codes as CmdStartBattTest, but sent to the force entry with no check on the
			// time since the last AC failure.
			_lastBatTestOptions = batTestOptions;
			switch (batTestOptions)
			{
				case BatTestOptions.BatAll:
					MyNodeMcuMaster.CoForceBatteryTest.Write(1u);
					break;
				case BatTestOptions.Bat1:
					MyNodeMcuMaster.CoForceBatteryTest.Write(16u);
					break;
				case BatTestOptions.Bat2:
					MyNodeMcuMaster.CoForceBatteryTest.Write(32u);
					break;
			}
			MyDcSystem.AddEvent(new ElementEvent(0u, CStrDcSys.BatteryTestRequested, CStrEquipments.Battery, CStrDcSys.BatteryTest, SeverityType.None, EventType.Information));
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void CmdBackToFloat()
		{
			// Both commands write 1 to a single MCU entry and log no event.
			MyNodeMcuMaster.CoReturnFloatMode.Write(1u);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void CmdStartBoost()
		{
			MyNodeMcuMaster.CoStartBoost.Write(1u);
		}

		/// <summary>
		/// Configuration elements for LVD, rectifier, battery string, shunt and boost settings.
		/// They are held as fields here, and none of them is assigned in this class body.
		/// </summary>
		Elements.ElementConfig _ecLvdDisconnectVoltage;
		Elements.ElementConfig _ecLvdDisconnectDelay;
		Elements.ElementConfig _ecRectifierModel;
		Elements.ElementConfig _ecForcedRemoteOffRectifiers;
		Elements.ElementConfig _ecRectifierRangeCANNodeIDs;
		Elements.ElementConfig _ecRectifierDeclaredPresentCANNodeIDs;

		ElementConfig _ecBatteryChargeCurrentLimit2;
		ElementConfig _ecBatteryChargeCurrentLimit3;
		ElementConfig _ecBatteryStringCapacity2;
		ElementConfig _ecBatteryStringCapacity3;
		ElementConfig _ecShuntRatingAt60Mv;
		ElementConfig _ecNumberOfBatteryString;
		ElementConfig _ecShuntMCU2RatingAt60Mv;
		ElementConfig _ecShuntMCU3RatingAt60Mv;

		ElementConfig _ecBoostAutomatic;
		ElementConfig _ecBoostActivationLowVoltage;
		ElementConfig _ecBoostTerminationVoltage;
		ElementConfig _ecBoostTerminationCurrent;
		ElementConfig _ecBoostTerminationTime;

		/// <summary>
		/// Control elements for LVD, battery-test reset, MCU save, counter and dry-alarm pulse
		/// actions.
		/// </summary>
		ElementControl _ecoOpenTheLvd;
		ElementControl _ecoCloseTheLvd;
		ElementControl _ecoResetLastBatTestState;
		ElementControl _ecoSaveConfigurationInMCU;
		ElementControl _ecoSetCounterValue;

		ElementControl _ecoGeneratePulseForXSecondsOnDryAlarm1;
		ElementControl _ecoGeneratePulseForXSecondsOnDryAlarm2;
		ElementControl _ecoGeneratePulseForXSecondsOnDryAlarm3;
		ElementControl _ecoGeneratePulseForXSecondsOnDryAlarm4;

		BatTestOptions _lastBatTestOptions;

		uint _counterApplicationOk;
		readonly EntIntCf _applicationCounterTimeout;
		bool _rescueBranchDisconnectionAllowed = true;

		ElementData _edCounterDigin4;
		ElementData _edSystemLossWithoutOptimisation;
		ElementData _edSystemLossWithOptimisation;
		ElementData _edNimhBatteryMode;

		/// <summary>
		/// Alarm elements for the twelve digital inputs, DC input failures, DC-powered rectifier
		/// failures and battery disconnection.
		/// </summary>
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
		public ElementAlarm Ea55DcInputFailure;
		public ElementAlarm Ea56DcInputPartialFailure;
		public ElementAlarm Ea10OneDcPoweredRectifierFailure;
		public ElementAlarm Ea61MoreThanOneDcPoweredRectifierFailure;
		public ElementAlarm Ea41Batt1Disc;
		public ElementAlarm Ea42Batt2Disc;
	}
}
