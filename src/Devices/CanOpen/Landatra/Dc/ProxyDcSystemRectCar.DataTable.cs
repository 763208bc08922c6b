/*
 * Builds the data record table for the Landatra DC system proxy: InitTableData creates numbered
 * ElementData records in one fixed pass, some through BindDa… helpers and some inline with getter
 * lambdas that read proxy properties. Which records exist is decided by _proxyOptions flags and by
 * the MCU model, so two installations can expose different sets of ids. A few records are kept in
 * fields (test states, smart-energy values, counter 4) so later code can reach them. The closing
 * steps disable several stored records for one MCU model and set the dashboard ids, so they must
 * stay after every record they refer to.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using ZalmeMex;
using ZalmeMex.CStr;
using ZalmeMex.Devices.CanOpen;
using ZalmeMex.Devices.CanOpen.Landatra.Dc;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.EquipmentBase;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.Features;
using ZalmeMex.Features.License;
using ZalmeMex.Features.Modbus;
using ZalmeMex.Features.ModbusAgent;
using ZalmeMex.Features.Strings;
using ZalmeMex.Products;
using MyGetDelegate = ZalmeMex.Entry.EntryDelegates.MyGetDelegate;
using MyGetObjectDelegate = ZalmeMex.Entry.EntryDelegates.MyGetObjectDelegate;

namespace ZalmeMex.Devices.CanOpen.Landatra.Dc
{
	public partial class ProxyDcSystemRectCar : ProxyDcSystemRect
	{
		/// <summary>
		/// Runs the whole table build in one pass; the order of calls sets the order in which
		/// records are created, and the trailing disable and dashboard steps depend on that order.
		/// </summary>
		public override void InitTableData()
		{
			// Records 1 to 3 and 11 to 12 are bound whatever the options are.
			BindDa01DcMode();
			BindDa02PreviousDcMode();
			BindDa03SecondsSinceLastModeChange();
			// Record 4 is a fixed placeholder: the numeric getter always returns 3, the text
			// getter always returns "Not supported", and Disabled is set at construction; the
			// field keeps it reachable after this method.
			_edNimhBatteryMode = new ElementData(BindedEqu, 4, CStrDcSys.NiMhChargeMode, CStrGeneric.System, null, Unit.NoneNumber, (MyGetDelegate)((IEntry e, ref Notif _notificationReason, ref Feature _forbiddingFeature, ref ModbusChange _modbusChange) => 3), (MyGetObjectDelegate)((IEntry e, ref Notif _notificationReason, ref Feature _forbiddingFeature) => "Not supported"), RecordMode.DisabledByDefault, "") { Disabled = true };
			BindDa11BusVoltage();
			BindaDa12RatioDeliveredOnAvailablePower();
			// Records 13 and 14 exist only when the proxy runs with an MCU; without one they are
			// never created.
			if (_proxyOptions.ModeWithMcu)
			{
				BindDa13MinutesSinceLastAcFailureBegin();
				BindaDa14MinutesSinceLastAcFailureEnd();
			}
			BindDa21RectifiersOutputPower();
			BindaDa22RectifiersOutputCurrent();
			BindDa23RectifierInstalledPower();
			// Record 24 reads MyDcOutput.CurrentMax directly instead of through a getter lambda,
			// and it is not kept in a local or field, so nothing later in this method can adjust
			// it.
			new ElementData(BindedEqu, 24, CStrGeneric.InstalledCurrent, CStrGeneric.Converters, CStrGeneric.Output, Unit.Ampere, MyDcOutput.CurrentMax, RecordMode.DisabledByDefault, "The sum of the deliverable rectifier current");
			// Records 26 to 29 describe the rescue branch and exist only with SupportRescueBranch;
			// the two power records also get the Watt data type, the two current records keep the
			// default.
			if (_proxyOptions.SupportRescueBranch)
			{
				ElementData edDa26 = new ElementData(BindedEqu, 26, CStrGeneric.Power, CStrDcSys.RescueBranchModules, CStrGeneric.Output, Unit.Watt, MyDcOutput.RescuePower, RecordMode.EnabledByDefault, "The sum of the delivered rectifier power");
				edDa26.DataType = ZalmeMex.Features.Strings.InternalDataTypes.Watt;
				new ElementData(BindedEqu, 27, CStrGeneric.Current, CStrDcSys.RescueBranchModules, CStrGeneric.Output, Unit.Ampere, MyDcOutput.RescueCurrent, RecordMode.EnabledByDefault, "The sum of the delivered rectifier current");
				ElementData edDa28 = new ElementData(BindedEqu, 28, CStrGeneric.InstalledPower, CStrDcSys.RescueBranchModules, CStrGeneric.Output, Unit.Watt, MyDcOutput.RescuePowerMax, RecordMode.DisabledByDefault, "The sum of the deliverable rectifier power");
				edDa28.DataType = ZalmeMex.Features.Strings.InternalDataTypes.Watt;
				new ElementData(BindedEqu, 29, CStrGeneric.InstalledCurrent, CStrDcSys.RescueBranchModules, CStrGeneric.Output, Unit.Ampere, MyDcOutput.RescueCurrentMax, RecordMode.DisabledByDefault, "The sum of the deliverable rectifier current");
			}
			// Record 31 reads the rectifier count from _rootArgument.Equipment.TheProxyOptions
			// rather than _proxyOptions, and is sent over Modbus as a short.
			if (_proxyOptions.ShowAllRectifiersNumbers)
			{
				new ElementData(BindedEqu, 31, CStrGeneric.Maximum, CStrGeneric.Converters, CStrGeneric.Count, Unit.NoneNumber, (MyGetDelegate)((IEntry e, ref Notif _notificationReason, ref Feature _forbiddingFeature, ref ModbusChange _modbusChange) => _rootArgument.Equipment.TheProxyOptions.NumberOfRectifier), (MyGetObjectDelegate)((IEntry e, ref Notif _notificationReason, ref Feature _forbiddingFeature) => "Number"), RecordMode.DisabledByDefault, "The maximum possible number of rectifier in this dc system") { TheModbusConversion = ZalmeMex.Features.ModbusAgent.ModbusConversion.CastAsShort };
			}
			// Record 32 (present rectifiers) is always bound, while 31 and 33 both need
			// ShowAllRectifiersNumbers.
			BindaDa32NumberOfPresentRectifier();
			if (_proxyOptions.ShowAllRectifiersNumbers)
			{
				BindDa33NumberOfAbsentRectifier();
			}
			BindDa34NumberOfActiveRectifier();
			// Record 35 (AC-failed rectifiers) only makes sense with an MCU, so it is gated like
			// 13 and 14.
			if (_proxyOptions.ModeWithMcu)
			{
				BindDa35NumberOfACFailRectifier();
			}
			BindDa36NumberOfDCFailRectifier();
			BindDa37NumberOfRemoteOffRectifier();
			BindDa38NumberOfOverTemperatureRectifier();
			// Mains voltage records 41 to 44 are created only for the listed MCU models or for the
			// MCUx48_1000W DIP-switch configuration; any other model simply lacks them.
			if (
				  (McuModel == CompatibleProducts.Mcu30125)
				||
				  (McuModel == CompatibleProducts.Mcu30110M6)
				||
				  (McuModel == CompatibleProducts.Mcu3096)
				||
				  (McuModel == CompatibleProducts.Mcu0024)
				||
				  (McuModel == CompatibleProducts.Mcu0948M4)
				||
				  (McuModel == CompatibleProducts.Mcu0948M4Ng)
				||
				  (McuModelWithDipSwitchConfig == EMcuDipSwitchConfig.MCUx48_1000W)
				||
				  (McuModel == CompatibleProducts.Mcu0948Dw)
				||
				  (McuModel == CompatibleProducts.Mcu3048M6)
			)
			{
				BindDa41MainsPhase1Voltage();
				BindDa42MainsPhase2Voltage();
				BindDa43MainsPhase3Voltage();
				BindDa44AverageInputVoltage();
			}
			{
				// The brace above is a plain block, not an else, so this test runs for every MCU
				// model; when McuManageBattery is false, none of the battery records 51 to 101 is
				// created.
				if (_proxyOptions.McuManageBattery)
				{
					BindDa51LoadPower();
					BindDa52LoadCurrent();
					BindDa58BatteryState();
					BindDa61BatteryInputCurrent();
					BindDa62BatteryInputPower();
					// Per-string battery currents 63 to 65 and the shunt offset 67 exist only on
					// Mcu3048M6.
					if (
						  (McuModel == CompatibleProducts.Mcu3048M6)
					)
					{
						new ElementData(BindedEqu, 63, StrPtrWithParams.New(CStrDcSys.BatteryStringXInputCurrent, 1), CStrGeneric.Battery, null, Unit.Ampere, MyBattery.CurrentString1, RecordMode.EnabledByDefault, "Measurement of the battery 1 input current. A negative value means that the battery is discharging");
						new ElementData(BindedEqu, 64, StrPtrWithParams.New(CStrDcSys.BatteryStringXInputCurrent, 2), CStrGeneric.Battery, null, Unit.Ampere, MyBattery.CurrentString2, RecordMode.EnabledByDefault, "Measurement of the battery 2 input current. A negative value means that the battery is discharging");
						new ElementData(BindedEqu, 65, StrPtrWithParams.New(CStrDcSys.BatteryStringXInputCurrent, 3), CStrGeneric.Battery, null, Unit.Ampere, MyBattery.CurrentString3, RecordMode.EnabledByDefault, "Measurement of the battery 3 input current. A negative value means that the battery is discharging");
						// Record 67 has no Modbus representation: NotSupported is set right after
						// construction.
						ElementData edDa67 = new ElementData(BindedEqu, 67, CStrDcSys.VoltageOffsetForShuntRegulation, CStrGeneric.Battery, null, Unit.Volt, (MyGetDelegate)((IEntry e, ref Notif _notificationReason, ref Feature _forbiddingFeature, ref ModbusChange _modbusChange) => MyBattery.VoltageOffsetComputedByMcuForShuntRegulation), (MyGetObjectDelegate)((IEntry e, ref Notif _notificationReason, ref Feature _forbiddingFeature) => "None"), RecordMode.DisabledByDefault, "");
						edDa67.TheModbusConversion = ZalmeMex.Features.ModbusAgent.ModbusConversion.NotSupported;
					}
					// Record 71 must precede 72 only by convention of numbering; each Bind call is
					// independent of the others.
					BindDa71BatteryTemperature();
					// Label for record 72: the generic result label by default, switched to the
					// string-1 label when two battery strings share one shunt, so that 72 and 86
					// read as string 1 and string 2.
					IStrPtr isp62 = CStrGeneric.Result;
					{
						if (_proxyOptions.McuManage2BatteryStringWith2LvdsAndOneShunt)
						{
							isp62 = StrPtrWithParams.New(CStrDcSys.BatteryStringXTestState, 1);
						}
					}
					ElementData eD345DcSysProxyRectCar_BatteryTestState = new ElementData(
																				  BindedEqu
																				 ,72
																				 ,isp62
																				 ,CStrGeneric.Battery
																				 ,CStrGeneric.Test
																				 ,Unit.NoneNumber
																				 ,MyBatteryTestState
																				 ,RecordMode.DisabledByDefault
																				 ,"This is about the result of the last battery test. 10 values are possible : 'Never Tested'(0), 'Success'(1), 'On Going'(2), 'Failed: Timeout'(3), 'Failed: Vbus Too Low'(4), 'Failed: Load Too Low'(5), 'Failed: Ac Failure'(6), 'Failed: Canceled' (7), 'Failed: Lvd Opened'(8), 'Failed: No Battery'(9)"
																			);
					// The test state is an enumerated code, so it goes to Modbus as a short.
					eD345DcSysProxyRectCar_BatteryTestState.TheModbusConversion = ModbusConversion.CastAsShort;
					// The lambda runs when FctInitState is invoked later, not now; it only
					// installs the masked Modbus read delegate on the element it is given.
					eD345DcSysProxyRectCar_BatteryTestState.FctInitState = ((ElementData _ed) =>
					{

						_ed.MyGetFromModbusMemoryDelegateWithMask = ((IEntry e, ref ModbusChange modbusChange16) =>
						{
							// The cast throws InvalidCastException if the entry's equipment proxy
							// is not a ProxyDcSystemRectCar; the delegate relies on being attached
							// only to this proxy's elements.
							ProxyDcSystemRectCar specificProxy = (
								(ProxyDcSystemRectCar)
								(
									((Element)e).TheEquipment.Proxy
								)
							); ;
							ModbusMemoryAccess_Map16Bits realRegisterTheValueIsObtainedFrom;
							// CheckReadLatchedValue may change modbusChange16 and reports, through
							// the out parameter, which register actually holds the value to read.
							specificProxy.CheckReadLatchedValue(
																 e as ElementData
																,ref modbusChange16
																,out realRegisterTheValueIsObtainedFrom
															   );
							// The raw 16-bit register value is passed through Mask_TestState, so
							// the returned test state is the masked value and not the whole
							// register.
							return specificProxy.Mask_TestState(specificProxy.TheModbusMemory16Bits[realRegisterTheValueIsObtainedFrom].ValueUint);
						});
					}); /*end of MySetDelegate FctInitState*/
					// Stored so other code can reach record 72 after construction.
					EdBatteryTestState = eD345DcSysProxyRectCar_BatteryTestState;
					// Records 73 to 80 cover the last and previous battery test results.
					BindDa73LastBatteryTestDischargedCapacityRatio();
					BindDa74LastBatteryTestDischargedCapacity();
					BindDa75LastBatteryTestFinalVoltage();
					BindDa76BatteryTestDuration();
					BindDa77PreviousBatteryTestDischargedCapacityRatio();
					BindDa78PreviousBatteryTestDischargedCapacity();
					BindDa79PreviousBatteryTestFinalVoltage();
					BindDa80PreviousBatteryTestDuration();
					// Same labelling rule as for record 72: the generic previous-result label, or
					// the string-1 variant for two strings with two LVDs and one shunt.
					IStrPtr isp335 = CStrDcSys.PreviousResult;
					{
						if (_proxyOptions.McuManage2BatteryStringWith2LvdsAndOneShunt)
						{
							isp335 = StrPtrWithParams.New(CStrDcSys.PreviousBatteryStringXTestState, 1);
						}
					}
					ElementData eD345DcSysProxyRectCar_PreviousBatteryTestState = new ElementData(BindedEqu, 81, isp335, CStrGeneric.Battery, CStrGeneric.Test, Unit.NoneNumber, MyPreviousBatteryTestState, RecordMode.DisabledByDefault, "The result of the previous battery test - 10 values are possible: 'Never Tested'(0), 'Success'(1), 'On Going'(2), 'Failed: Timeout'(3), 'Failed: Vbus Too Low'(4), 'Failed: Load Too Low'(5), 'Failed: Ac Failure'(6), 'Failed: Canceled', 'Failed: Lvd Opened'(8), 'Failed: No Battery'(9)") { TheModbusConversion = ModbusConversion.CastAsShort };
					// Installs the same masked, latched read as record 72, here for record 81.
					eD345DcSysProxyRectCar_PreviousBatteryTestState.FctInitState = ((ElementData _ed) =>
					{

						_ed.MyGetFromModbusMemoryDelegateWithMask = ((IEntry e, ref ModbusChange modbusChange16) =>
						{
							ProxyDcSystemRectCar specificProxy = (
								(ProxyDcSystemRectCar)
								(
									((Element)e).TheEquipment.Proxy
								)
							); ;
							ModbusMemoryAccess_Map16Bits realRegisterTheValueIsObtainedFrom;
							specificProxy.CheckReadLatchedValue(
																 e as ElementData
																,ref modbusChange16
																,out realRegisterTheValueIsObtainedFrom
															   );
							return specificProxy.Mask_TestState(specificProxy.TheModbusMemory16Bits[realRegisterTheValueIsObtainedFrom].ValueUint);
						});
					}); /*end of MySetDelegate FctInitState*/
					// Record 82 reads MMinutesSinceLastTestBattery through Root.Equipment.Proxy
					// cast to ProxyDcSystemRectCar; the cast throws if that proxy is another type.
					new ElementData(BindedEqu, 82, CStrDcSys.MinutesSinceLastTestBattery, CStrGeneric.Battery, CStrGeneric.Test, Unit.Minute, (MyGetDelegate)((IEntry e, ref Notif _notificationReason, ref Feature _forbiddingFeature, ref ModbusChange _modbusChange) => ((ProxyDcSystemRectCar)Root.Equipment.Proxy).MMinutesSinceLastTestBattery), (MyGetObjectDelegate)((IEntry e, ref Notif _notificationReason, ref Feature _forbiddingFeature) => "Number of minute since the end of last battery test"), RecordMode.DisabledByDefault, "The number of minute since the end of last battery test");
					// Record 84 holds a time value (Unit.NoneTime) and both getters return the
					// same property, so its Modbus conversion is set to NotSupported.
					ElementData edDa84 = new ElementData(BindedEqu, 84, CStrDcSys.NextScheduledBatteryTest, CStrGeneric.Battery, CStrGeneric.Test, Unit.NoneTime, (MyGetDelegate)((IEntry e, ref Notif _notificationReason, ref Feature _forbiddingFeature, ref ModbusChange _modbusChange) => MyBattery.NextScheduledBatteryTest), (MyGetObjectDelegate)((IEntry e, ref Notif _notificationReason, ref Feature _forbiddingFeature) => MyBattery.NextScheduledBatteryTest), RecordMode.DisabledByDefault, "The date and time of the next time the scheduled battery test will run");
					edDa84.TheModbusConversion = ModbusConversion.NotSupported;
					// Records 86 and 87 are the string-2 counterparts of 72 and 81 and exist only
					// for the two-string, two-LVD, one-shunt layout.
					if (_proxyOptions.McuManage2BatteryStringWith2LvdsAndOneShunt)
					{
						ElementData eD346DcSysProxyRectCar_BatteryTestState2 = new ElementData(BindedEqu, 86, StrPtrWithParams.New(CStrDcSys.BatteryStringXTestState, 2), CStrGeneric.Battery, CStrGeneric.Test, Unit.NoneNumber, MyBatteryTestState2, RecordMode.DisabledByDefault, "The result of the previous battery test - 10 values are possible: 'Never Tested'(0), 'Success'(1), 'On Going'(2), 'Failed: Timeout'(3), 'Failed: Vbus Too Low'(4), 'Failed: Load Too Low'(5), 'Failed: Ac Failure'(6), 'Failed: Canceled', 'Failed: Lvd Opened'(8), 'Failed: No Battery'(9)") { TheModbusConversion = ModbusConversion.CastAsShort };
						// Same masked, latched register read as record 72.
						eD346DcSysProxyRectCar_BatteryTestState2.FctInitState = ((ElementData _ed) =>
						{

							_ed.MyGetFromModbusMemoryDelegateWithMask = ((IEntry e, ref ModbusChange modbusChange16) =>
							{
								ProxyDcSystemRectCar specificProxy = (
									(ProxyDcSystemRectCar)
									(
										((Element)e).TheEquipment.Proxy
									)
								); ;
								ModbusMemoryAccess_Map16Bits realRegisterTheValueIsObtainedFrom;
								specificProxy.CheckReadLatchedValue(
																	 e as ElementData
																	,ref modbusChange16
																	,out realRegisterTheValueIsObtainedFrom
																   );
								return specificProxy.Mask_TestState(specificProxy.TheModbusMemory16Bits[realRegisterTheValueIsObtainedFrom].ValueUint);
							});
						}); /*end of MySetDelegate FctInitState*/
						ElementData eD347DcSysProxyRectCar_PreviousBatteryTestState2 = new ElementData(BindedEqu, 87, StrPtrWithParams.New(CStrDcSys.PreviousBatteryStringXTestState, 2), CStrGeneric.Battery, CStrGeneric.Test, Unit.NoneNumber, MyPreviousBatteryTestState2, RecordMode.DisabledByDefault, "The result of the previous battery test") { TheModbusConversion = ModbusConversion.CastAsShort };
						// Same masked, latched register read as record 72, for record 87.
						eD347DcSysProxyRectCar_PreviousBatteryTestState2.FctInitState = ((ElementData _ed) =>
						{

							_ed.MyGetFromModbusMemoryDelegateWithMask = ((IEntry e, ref ModbusChange modbusChange16) =>
							{
								ProxyDcSystemRectCar specificProxy = (
									(ProxyDcSystemRectCar)
									(
										((Element)e).TheEquipment.Proxy
									)
								); ;
								ModbusMemoryAccess_Map16Bits realRegisterTheValueIsObtainedFrom;
								specificProxy.CheckReadLatchedValue(
																	 e as ElementData
																	,ref modbusChange16
																	,out realRegisterTheValueIsObtainedFrom
																   );
								return specificProxy.Mask_TestState(specificProxy.TheModbusMemory16Bits[realRegisterTheValueIsObtainedFrom].ValueUint);
							});
						}); /*end of MySetDelegate FctInitState*/
					}
					// Records 91, 92 and 94 are bound through helpers; on Mcu3048M6 the records
					// they store are disabled again near the end of this method.
					BindDa91BatteryStateOfCharge();
					BindaDa92CalculatedAutonomy();
					BindDa94BatteryCurrentIntegration();
					// Record 101 returns MBatteryLvd from both getters and uses Unit.NoneString,
					// so the state is presented as text.
					new ElementData(BindedEqu, 101, CStrGeneric.State, CStrGeneric.LowVoltageDisconnect, null, Unit.NoneString, (MyGetDelegate)((IEntry e, ref Notif _notificationReason, ref Feature _forbiddingFeature, ref ModbusChange _modbusChange) => ((ProxyDcSystemRectCar)Root.Equipment.Proxy).MBatteryLvd), (MyGetObjectDelegate)((IEntry e, ref Notif _notificationReason, ref Feature _forbiddingFeature) => ((ProxyDcSystemRectCar)Root.Equipment.Proxy).MBatteryLvd), RecordMode.DisabledByDefault, "Actual state of the LVD");
				}
			}
			{
				// Relay records need NumberOfRelays of at least 1, 2, 3 or 4 in turn; with
				// NumberOfRelays = 2 only 111 and 112 are created. The nested braces are plain
				// blocks, so records after the relays do not depend on the relay count.
				if (_proxyOptions.NumberOfRelays >= 1)
				{
					ElementData edDa111 = new ElementData(BindedEqu, 111, CStrGeneric.State, CStrGeneric.Relay, CStrSensAct.Relay1, Unit.NoneNumber, (MyGetDelegate)((IEntry e, ref Notif _notificationReason, ref Feature _forbiddingFeature, ref ModbusChange _modbusChange) => ((ProxyDcSystemRectCar)Root.Equipment.Proxy).MRelay1), (MyGetObjectDelegate)((IEntry e, ref Notif _notificationReason, ref Feature _forbiddingFeature) => ((ProxyDcSystemRectCar)Root.Equipment.Proxy).MRelay1), RecordMode.DisabledByDefault, "Actual state of the Relay 1");
					// AsEnergized selects how the relay state is converted for Modbus.
					edDa111.TheModbusConversion = ModbusConversion.AsEnergized;
				}
				{
					// Checked on its own rather than inside the relay-1 test; since the thresholds
					// rise, the effect is the same.
					if (_proxyOptions.NumberOfRelays >= 2)
					{
						ElementData edDa112 = new ElementData(BindedEqu, 112, CStrGeneric.State, CStrGeneric.Relay, CStrSensAct.Relay2, Unit.NoneNumber, (MyGetDelegate)((IEntry e, ref Notif _notificationReason, ref Feature _forbiddingFeature, ref ModbusChange _modbusChange) => ((ProxyDcSystemRectCar)Root.Equipment.Proxy).MRelay2), (MyGetObjectDelegate)((IEntry e, ref Notif _notificationReason, ref Feature _forbiddingFeature) => ((ProxyDcSystemRectCar)Root.Equipment.Proxy).MRelay2), RecordMode.DisabledByDefault, "Actual state of the Relay 2");
						edDa112.TheModbusConversion = ModbusConversion.AsEnergized;
					}
					{
						if (_proxyOptions.NumberOfRelays >= 3)
						{
							ElementData edDa113 = new ElementData(BindedEqu, 113, CStrGeneric.State, CStrGeneric.Relay, CStrSensAct.Relay3, Unit.NoneNumber, (MyGetDelegate)((IEntry e, ref Notif _notificationReason, ref Feature _forbiddingFeature, ref ModbusChange _modbusChange) => ((ProxyDcSystemRectCar)Root.Equipment.Proxy).MRelay3), (MyGetObjectDelegate)((IEntry e, ref Notif _notificationReason, ref Feature _forbiddingFeature) => ((ProxyDcSystemRectCar)Root.Equipment.Proxy).MRelay3), RecordMode.DisabledByDefault, "Actual state of the Relay 3");
							edDa113.TheModbusConversion = ModbusConversion.AsEnergized;
						}
						{
							if (_proxyOptions.NumberOfRelays >= 4)
							{
								// With NumberOfRelays of 4 or more all four relay records exist;
								// larger values add nothing.
								ElementData edDa114 = new ElementData(BindedEqu, 114, CStrGeneric.State, CStrGeneric.Relay, CStrSensAct.Relay4, Unit.NoneNumber, (MyGetDelegate)((IEntry e, ref Notif _notificationReason, ref Feature _forbiddingFeature, ref ModbusChange _modbusChange) => ((ProxyDcSystemRectCar)Root.Equipment.Proxy).MRelay4), (MyGetObjectDelegate)((IEntry e, ref Notif _notificationReason, ref Feature _forbiddingFeature) => ((ProxyDcSystemRectCar)Root.Equipment.Proxy).MRelay4), RecordMode.DisabledByDefault, "Actual state of the Relay 4");
								edDa114.TheModbusConversion = ModbusConversion.AsEnergized;
							}
							// Smart-energy records 121 to 125 need both an MCU and
							// AllowSmartEnergy; record 121 is the only place in this method that
							// assigns EdEfficiencyOptimizedNumberOfRectifier.
							if (_proxyOptions.ModeWithMcu && _proxyOptions.AllowSmartEnergy)
							{
								// The numeric getter casts the proxy value to Int32, while the
								// text getter formats the value itself with ToString.
								EdEfficiencyOptimizedNumberOfRectifier = new ElementData(BindedEqu, 121, CStrDcSys.EfficiencyOptimizedNumberOfRectifier, CStrGeneric.Converters, CStrDcSys.SmartEnergy, Unit.NoneNumber, (MyGetDelegate)((IEntry e, ref Notif _notificationReason, ref Feature _forbiddingFeature, ref ModbusChange _modbusChange) => (Int32)((ProxyDcSystemRect)Root.Equipment.Proxy).MEfficiencyOptimizedNumberOfRectifier), (MyGetObjectDelegate)((IEntry e, ref Notif _notificationReason, ref Feature _forbiddingFeature) => ((ProxyDcSystemRect)Root.Equipment.Proxy).MEfficiencyOptimizedNumberOfRectifier.ToString()), RecordMode.DisabledByDefault, "The optimal number of ON rectifier for Efficiency Optimization ", LicInfo.Asset);
								// Records 122 and 123 pass LicInfo.UnderDev, unlike 121, 124 and
								// 125 which pass LicInfo.Asset.
								_edSystemLossWithoutOptimisation = new ElementData(BindedEqu, 122, CStrDcSys.SystemLossWithoutOptimisation, CStrGeneric.Converters, CStrDcSys.SmartEnergy, Unit.Watt, (MyGetDelegate)((IEntry e, ref Notif _notificationReason, ref Feature _forbiddingFeature, ref ModbusChange _modbusChange) => (Int32)((ProxyDcSystemRect)Root.Equipment.Proxy).MSystemLossWithoutOptimisation), (MyGetObjectDelegate)((IEntry e, ref Notif _notificationReason, ref Feature _forbiddingFeature) => ((ProxyDcSystemRect)Root.Equipment.Proxy).MSystemLossWithoutOptimisation.ToString()), RecordMode.DisabledByDefault, "Estimation of the losses without optimisation", LicInfo.UnderDev);
								_edSystemLossWithOptimisation = new ElementData(BindedEqu, 123, CStrDcSys.SystemLossWithOptimisation, CStrGeneric.Converters, CStrDcSys.SmartEnergy, Unit.Watt, (MyGetDelegate)((IEntry e, ref Notif _notificationReason, ref Feature _forbiddingFeature, ref ModbusChange _modbusChange) => (Int32)((ProxyDcSystemRect)Root.Equipment.Proxy).MSystemLossWithOptimisation), (MyGetObjectDelegate)((IEntry e, ref Notif _notificationReason, ref Feature _forbiddingFeature) => ((ProxyDcSystemRect)Root.Equipment.Proxy).MSystemLossWithOptimisation.ToString()), RecordMode.DisabledByDefault, "Estimation of the losses with optimisation", LicInfo.UnderDev);
								new ElementData(BindedEqu, 124, CStrDcSys.RectifierModelUsedForCalculation, CStrGeneric.Converters, CStrDcSys.SmartEnergy, Unit.NoneString, (MyGetDelegate)((IEntry e, ref Notif _notificationReason, ref Feature _forbiddingFeature, ref ModbusChange _modbusChange) => ((ProxyDcSystemRect)Root.Equipment.Proxy).MRectifierModelUsedForCalculation), (MyGetObjectDelegate)((IEntry e, ref Notif _notificationReason, ref Feature _forbiddingFeature) => ((ProxyDcSystemRect)Root.Equipment.Proxy).MRectifierModelUsedForCalculation.ToString()), RecordMode.DisabledByDefault, "The rectifier model used", LicInfo.Asset);
								// Record 125 is the difference without minus with optimisation;
								// for example 300 W without and 220 W with gives 80, cast to Int32
								// for the numeric getter and formatted with ToString for the text.
								new ElementData(BindedEqu, 125, CStrDcSys.SmartEnergySavings, CStrGeneric.Converters, CStrDcSys.SmartEnergy, Unit.Watt, (MyGetDelegate)((IEntry e, ref Notif _notificationReason, ref Feature _forbiddingFeature, ref ModbusChange _modbusChange) => (Int32)(((ProxyDcSystemRect)Root.Equipment.Proxy).MSystemLossWithoutOptimisation - ((ProxyDcSystemRect)Root.Equipment.Proxy).MSystemLossWithOptimisation)), (MyGetObjectDelegate)((IEntry e, ref Notif _notificationReason, ref Feature _forbiddingFeature) => (((ProxyDcSystemRect)Root.Equipment.Proxy).MSystemLossWithoutOptimisation - ((ProxyDcSystemRect)Root.Equipment.Proxy).MSystemLossWithOptimisation).ToString()), RecordMode.DisabledByDefault, "Estimation of the losses with optimization", LicInfo.Asset);
							}
							// Rescue branch counters 142 and 144 to 148 exist only with
							// SupportRescueBranch, like records 26 to 29.
							if (_proxyOptions.SupportRescueBranch)
							{
								new ElementData(BindedEqu, 142, CStrGeneric.Members, CStrDcSys.RescueBranchModules, CStrGeneric.Count, Unit.NoneNumber, NumberRescueBranchRectPresent, RecordMode.DisabledByDefault, "The actual number of present DC-POWERED rectifier in this dc system");
								new ElementData(BindedEqu, 144, CStrGeneric.Active, CStrDcSys.RescueBranchModules, CStrGeneric.Count, Unit.NoneNumber, NumberRescueBranchRectActive, RecordMode.DisabledByDefault, "The actual number of active DC-POWERED rectifier in this dc system. An active rectifier is a rectifier which is present, DC OK, AC OK and not in remote off.");
								new ElementData(BindedEqu, 145, CStrGeneric.SourceFailure, CStrDcSys.RescueBranchModules, CStrGeneric.Count, Unit.NoneNumber, NumberRescueBranchRectInputFail, RecordMode.DisabledByDefault, "The actual number or DC-POWERED rectifier in AC Failure.");
								new ElementData(BindedEqu, 146, CStrGeneric.DcFailure, CStrDcSys.RescueBranchModules, CStrGeneric.Count, Unit.NoneNumber, NumberRescueBranchRectDcFail, RecordMode.DisabledByDefault, "The actual number or DC-POWERED rectifier with DC Failure.");
								new ElementData(BindedEqu, 147, CStrGeneric.RemoteOff, CStrDcSys.RescueBranchModules, CStrGeneric.Count, Unit.NoneNumber, NumberRescueBranchRectRemoteOff, RecordMode.DisabledByDefault, "The actual number or DC-POWERED rectifier in remote off.");
								new ElementData(BindedEqu, 148, CStrGeneric.OverTemperature, CStrDcSys.RescueBranchModules, CStrGeneric.Count, Unit.NoneNumber, NumberRescueBranchRectOvt, RecordMode.DisabledByDefault, "The actual number or DC-POWERED rectifier in Over Temperature.");
							}
							{
								if (_proxyOptions.McuHasAmbientTemperature)
								{
									// Record 151 reads _temperatureAmbient directly and gets the
									// Temperature data type.
									ElementData edDa151 = new ElementData(BindedEqu, 151, CStrGeneric.AmbientTemperature, CStrSensAct.Sensors, CStrGeneric.Temperature, Unit.DegreeCelsius, _temperatureAmbient, RecordMode.EnabledByDefault, "The ambient temperature (second temperature sense)");
									edDa151.DataType = ZalmeMex.Features.Strings.InternalDataTypes.Temperature;
								}
								{
									if (
										  (McuModel == CompatibleProducts.Mcu0548M4)
									)
									{
										// Relative humidity (record 152) exists only on Mcu0548M4.
										ElementData edDa152 = new ElementData(BindedEqu, 152, CStrSensAct.RelativeHumidity, CStrSensAct.Sensors, CStrGeneric.Humidity, Unit.Percent, (MyGetDelegate)((IEntry e, ref Notif _notificationReason, ref Feature _forbiddingFeature, ref ModbusChange _modbusChange) => MySensRelHumidity), (MyGetObjectDelegate)((IEntry e, ref Notif _notificationReason, ref Feature _forbiddingFeature) => MySensRelHumidity), RecordMode.EnabledByDefault, "The relative humidity in the cabinet");
										edDa152.DataType = ZalmeMex.Features.Strings.InternalDataTypes.RelativeHumidity;
									}
									{
										{
											{
												{
													{
														{
															{
																// Records 161 to 163 come from one of two mutually
																// exclusive branches; if both HasV1V2V3 and
																// HasV1V2For2BatStrings are set, the first branch
																// wins. Neither flag means none of the three is
																// created.
																if (_proxyOptions.HasV1V2V3)
																{
																	ElementData edDa161 = new ElementData(BindedEqu, 161, StrPtrWithParams.New(CStrSensAct.VoltageX, 1), CStrSensAct.Sensors, StrPtrWithParams.New(CStrSensAct.VoltageX, 1), Unit.Volt, (MyGetDelegate)((IEntry e, ref Notif _notificationReason, ref Feature _forbiddingFeature, ref ModbusChange _modbusChange) => MySens1Voltage), (MyGetObjectDelegate)((IEntry e, ref Notif _notificationReason, ref Feature _forbiddingFeature) => MySens1Voltage), RecordMode.EnabledByDefault, "The voltage measured by the sense 1. Can be used for battery symmetry measurement. Calculation can be done with the PLC");
																	// Voltage60 is applied to each sense voltage record
																	// right after it is built.
																	edDa161.DataType = ZalmeMex.Features.Strings.InternalDataTypes.Voltage60;
																	ElementData edDa162 = new ElementData(BindedEqu, 162, StrPtrWithParams.New(CStrSensAct.VoltageX, 2), CStrSensAct.Sensors, StrPtrWithParams.New(CStrSensAct.VoltageX, 2), Unit.Volt, (MyGetDelegate)((IEntry e, ref Notif _notificationReason, ref Feature _forbiddingFeature, ref ModbusChange _modbusChange) => MySens2Voltage), (MyGetObjectDelegate)((IEntry e, ref Notif _notificationReason, ref Feature _forbiddingFeature) => MySens2Voltage), RecordMode.EnabledByDefault, "The voltage measured by the sense 2. Can be used for battery symmetry measurement. Calculation can be done with the PLC");
																	edDa162.DataType = ZalmeMex.Features.Strings.InternalDataTypes.Voltage60;
																	ElementData edDa163 = new ElementData(BindedEqu, 163, StrPtrWithParams.New(CStrSensAct.VoltageX, 3), CStrSensAct.Sensors, StrPtrWithParams.New(CStrSensAct.VoltageX, 3), Unit.Volt, (MyGetDelegate)((IEntry e, ref Notif _notificationReason, ref Feature _forbiddingFeature, ref ModbusChange _modbusChange) => MySens3Voltage), (MyGetObjectDelegate)((IEntry e, ref Notif _notificationReason, ref Feature _forbiddingFeature) => MySens3Voltage), RecordMode.EnabledByDefault, "The voltage measured by the sense 3. Can be used for battery symmetry measurement. Calculation can be done with the PLC");
																	edDa163.DataType = ZalmeMex.Features.Strings.InternalDataTypes.Voltage60;
																}
																else if (_proxyOptions.HasV1V2For2BatStrings)
																{
																	// Same ids and getters as above; only the names and
																	// descriptions change, naming senses 1 and 2 as
																	// battery strings.
																	ElementData edDa161 = new ElementData(BindedEqu, 161, StrPtrWithParams.New(CStrSensAct.BatteryStringXVoltage, 1), CStrSensAct.Sensors, StrPtrWithParams.New(CStrSensAct.VoltageX, 1), Unit.Volt, (MyGetDelegate)((IEntry e, ref Notif _notificationReason, ref Feature _forbiddingFeature, ref ModbusChange _modbusChange) => MySens1Voltage), (MyGetObjectDelegate)((IEntry e, ref Notif _notificationReason, ref Feature _forbiddingFeature) => MySens1Voltage), RecordMode.EnabledByDefault, "The voltage measured at battery string 1");
																	edDa161.DataType = ZalmeMex.Features.Strings.InternalDataTypes.Voltage60;
																	ElementData edDa162 = new ElementData(BindedEqu, 162, StrPtrWithParams.New(CStrSensAct.BatteryStringXVoltage, 2), CStrSensAct.Sensors, StrPtrWithParams.New(CStrSensAct.VoltageX, 2), Unit.Volt, (MyGetDelegate)((IEntry e, ref Notif _notificationReason, ref Feature _forbiddingFeature, ref ModbusChange _modbusChange) => MySens2Voltage), (MyGetObjectDelegate)((IEntry e, ref Notif _notificationReason, ref Feature _forbiddingFeature) => MySens2Voltage), RecordMode.EnabledByDefault, "The voltage measured at battery string 2");
																	edDa162.DataType = ZalmeMex.Features.Strings.InternalDataTypes.Voltage60;
																	// Sense 3 keeps the generic VoltageX label in this
																	// branch, since only two strings are mapped.
																	ElementData edDa163 = new ElementData(BindedEqu, 163, StrPtrWithParams.New(CStrSensAct.VoltageX, 3), CStrSensAct.Sensors, StrPtrWithParams.New(CStrSensAct.VoltageX, 3), Unit.Volt, (MyGetDelegate)((IEntry e, ref Notif _notificationReason, ref Feature _forbiddingFeature, ref ModbusChange _modbusChange) => MySens3Voltage), (MyGetObjectDelegate)((IEntry e, ref Notif _notificationReason, ref Feature _forbiddingFeature) => MySens3Voltage), RecordMode.EnabledByDefault, "The voltage measured by the sense 3. Can be used freely");
																	edDa163.DataType = ZalmeMex.Features.Strings.InternalDataTypes.Voltage60;
																}
																{
																	{
																		{
																			// Records 164 to 166 also require the MCU master
																			// node to expose CalnoraOd. If CalnoraOd is null, none of
																			// them is created.
																			if (
																				    _proxyOptions.ModeWithMcu
																				&&MyNodeMcuMaster.CalnoraOd != null
																			)
																			{
																				// These three records use literal display names via
																				// InternalStr.New and continue the VoltageX subgroup
																				// numbering at 4, 5 and 6.
																				ElementData edDa164 = new ElementData(BindedEqu, 164, InternalStr.New("Insulation Voltage"), CStrSensAct.Sensors, StrPtrWithParams.New(CStrSensAct.VoltageX, 4), Unit.Volt, (MyGetDelegate)((IEntry e, ref Notif _notificationReason, ref Feature _forbiddingFeature, ref ModbusChange _modbusChange) => MySensInsulationVoltage), (MyGetObjectDelegate)((IEntry e, ref Notif _notificationReason, ref Feature _forbiddingFeature) => MySensInsulationVoltage), RecordMode.EnabledByDefault, "The diffenrential voltage measured bewteen the earth and the middle of the battery string");
																				edDa164.DataType = ZalmeMex.Features.Strings.InternalDataTypes.Voltage60;
																				ElementData edDa165 = new ElementData(BindedEqu, 165, InternalStr.New("Voltage Sensor 24V 1"), CStrSensAct.Sensors, StrPtrWithParams.New(CStrSensAct.VoltageX, 5), Unit.Volt, (MyGetDelegate)((IEntry e, ref Notif _notificationReason, ref Feature _forbiddingFeature, ref ModbusChange _modbusChange) => MySens24V1Voltage), (MyGetObjectDelegate)((IEntry e, ref Notif _notificationReason, ref Feature _forbiddingFeature) => MySens24V1Voltage), RecordMode.EnabledByDefault, "The first 24V voltage measurement");
																				edDa165.DataType = ZalmeMex.Features.Strings.InternalDataTypes.Voltage60;
																				ElementData edDa166 = new ElementData(BindedEqu, 166, InternalStr.New("Discharge Resistor Failure Computation"), CStrSensAct.Sensors, StrPtrWithParams.New(CStrSensAct.VoltageX, 6), Unit.Volt, (MyGetDelegate)((IEntry e, ref Notif _notificationReason, ref Feature _forbiddingFeature, ref ModbusChange _modbusChange) => {
																					{
																						// The numeric getter computes sense 3 minus (bus
																						// voltage minus 1.2) times 0.98 here from two
																						// separate property reads; for example sense 3 =
																						// 26.0 and bus = 54.0 gives level 52.8, scaled
																						// 51.744, result -25.744.
																						float val163 = MySens3Voltage;
																						float val11 = MyBusVoltage;
																						float level = val11 - 1.2f;
																						float ratio = 0.98f;
																						float temp = val163 - level * ratio;
																						return temp;
																					}
																				}), (MyGetObjectDelegate)((IEntry e, ref Notif _notificationReason, ref Feature _forbiddingFeature) => MySensDischargeResistorFailure), RecordMode.EnabledByDefault, "This value is the result of @(data163)-(@(data11)-1.2)*0.98 which is directly computed inside the MCU since the values need to be actual when computed together. The result has to be evaluated inside a PLC.");
																				edDa166.DataType = ZalmeMex.Features.Strings.InternalDataTypes.Voltage60;
																			}
																			if (_proxyOptions.McuHasCounter4)
																			{
																				// Record 204 needs McuHasCounter4, is kept in
																				// _edCounterDigin4, and goes to Modbus as a short.
																				_edCounterDigin4 = new ElementData(BindedEqu, 204, StrPtrWithParams.New(CStrSensAct.PulseCounterX, 4), CStrSensAct.Sensors, StrPtrWithParams.New(CStrSensAct.PulseCounterX, 4), Unit.NoneNumber, (MyGetDelegate)((IEntry e, ref Notif _notificationReason, ref Feature _forbiddingFeature, ref ModbusChange _modbusChange) => MyCounterDigitalInput4), (MyGetObjectDelegate)((IEntry e, ref Notif _notificationReason, ref Feature _forbiddingFeature) => MyCounterDigitalInput4.ToString()), RecordMode.DisabledByDefault, "The counter value of the digital input 4.") { TheModbusConversion = ZalmeMex.Features.ModbusAgent.ModbusConversion.CastAsShort };
																			}
																			{
																				{
																					{
																						// On Adio12Mcu four batteries are mapped, each
																						// getting an LVD state, current and capacity record.
																						if (
																							McuModel == CompatibleProducts.Adio12Mcu
																						)
																						{
																							// i is declared outside the loop, so every lambda
																							// capturing it would share one variable.
																							Int16 i;
																							// Four passes give ids 211 to 214, 221 to 224 and
																							// 231 to 234.
																							for (i = 0; i < 4; i++)
																							{
																								// Copies i into a per-iteration local so each lambda
																								// keeps its own battery index; capturing i would
																								// make every getter read index 4 after the loop and
																								// fail on a four-element array.
																								Int16 batteryIndex = i;
																								// Subgroup label numbered from 1, so battery index 0
																								// is shown as battery 1.
																								StrPtrWithParams sp221 = StrPtrWithParams.New(CStrDcSys.BatteryX, batteryIndex + 1);
																								{
																									// The numeric getter returns "Disconnected" when
																									// MBatteryLvdxState at this index is true and
																									// "Connected" otherwise; the text getter reports
																									// "Inverted Logic" when LvdNC at this index is false
																									// and "Normal" otherwise.
																									new ElementData(
																										  BindedEqu
																										 ,(uint)(211 + i)
																										 ,StrPtrWithParams.New(CStrSensAct.BatteryLvdxState, 1 + i)
																										 ,CStrGeneric.Battery
																										 ,sp221
																										 ,Unit.NoneString
																										 ,(MyGetDelegate)(
																											 (
																												  IEntry e
																												 ,ref Notif _notificationReason
																												 ,ref Feature _forbiddingFeature
																												 ,ref ModbusChange _modbusChange
																											 )

																											=> InlineIff(
																													((ProxyDcSystemRectCar) Root.Equipment.Proxy).MBatteryLvdxState[batteryIndex] == true

																													,"Disconnected"

																													,"Connected")
																										 )
																										 ,(MyGetObjectDelegate)((IEntry e, ref Notif _notificationReason, ref Feature _forbiddingFeature) => MyNodeMcuMaster.LvdNC[batteryIndex] == false ? "Inverted Logic": "Normal")
																										 ,RecordMode.DisabledByDefault,""
																									);
																								}
																								// Current and capacity records take the node's
																								// per-battery values directly instead of a getter
																								// lambda.
																								new ElementData(BindedEqu, (uint)(221 + i), StrPtrWithParams.New(CStrSensAct.BatteryXCurrent, 1 + i), CStrGeneric.Battery, sp221, Unit.Ampere, MyNodeMcuMaster.CoOpNetBattCurr[batteryIndex], RecordMode.EnabledByDefault, "");
																								new ElementData(BindedEqu, (uint)(231 + i), StrPtrWithParams.New(CStrSensAct.BatteryXCapacity, 1 + i), CStrGeneric.Battery, sp221, Unit.AmpereHour, MyNodeMcuMaster.CoOpNetBattCap[batteryIndex], RecordMode.EnabledByDefault, "");
																							}
																						}
																						// On Mcu3048M6, four stored records are disabled
																						// after creation;
																						// EdEfficiencyOptimizedNumberOfRectifier is assigned
																						// in this method only when ModeWithMcu and
																						// AllowSmartEnergy both hold, so it can still be
																						// unset here.
																						if (
																							(McuModel == CompatibleProducts.Mcu3048M6)
																						)
																						{
																							ElementNameGroupSubgroup.SetDisabledIfNotNull(EdBatteryStateOfCharge, true);
																							ElementNameGroupSubgroup.SetDisabledIfNotNull(EdCalculatedAutonomy, true);
																							ElementNameGroupSubgroup.SetDisabledIfNotNull(EdBatteryCurrentIntegrationAh, true);
																							ElementNameGroupSubgroup.SetDisabledIfNotNull(EdEfficiencyOptimizedNumberOfRectifier, true);
																						}
																						// Assigned unconditionally as the last step, so
																						// every option set shows records 11 and 21 on the
																						// dashboard; a new list replaces any earlier one.
																						BindedEqu.DataRecordIdsToDisplayInDashboard = new ListOfIds { 11, 21 };
																					}
																				}
																			}
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}
	}
}
