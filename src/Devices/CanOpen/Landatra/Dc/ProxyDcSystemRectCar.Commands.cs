/*
 * Turns operator commands and periodic polling into CANopen object writes on the master MCU node
 * and, where present, its slave MCU nodes, and folds the values read back into the DC system
 * model. InitConfig picks the rectifier model and system configuration from the detected MCU
 * model. AddMcuSlave grows the slave list, which UpdateRectifierPresence later uses to map
 * rectifier ids to racks and to discover new rectifiers. CmdForceBattTest records the chosen
 * battery option in _lastBatTestOptions, and CheckForDcModeChange reads it when the MCU enters
 * test mode. When test mode ends, CheckForDcModeChange computes the discharge results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalmeMex.CStr;
using ZalmeMex.Entry;
using ZalmeMex.Equipments;
using ZalmeMex.Elements;
using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.Models;
using ZalmeMex.Features.Log;
using ZalmeMex.Features.License;
using ZalmeMex.Features.CanOpen;
using ZalmeMex.Features.CanOpen.OdEntries;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.Time;
using ZalmeMex.Abstractions;
using ZalmeMex.Products;
using ZalmeMex.CanOpen.Nodes;

namespace ZalmeMex.Devices.CanOpen.Landatra.Dc
{
	public partial class ProxyDcSystemRectCar : ProxyDcSystemRect
	{
		/// <summary>
		/// Stores the option before writing so that CheckForDcModeChange knows which string's
		/// previous state to snapshot when test mode begins. Each of the three options writes its
		/// own value. Any other option writes nothing, but the event is still added and the method
		/// still returns true.
		/// </summary>
		private bool CmdForceBattTest(BatTestOptions batTestOptions)
		{
			_lastBatTestOptions = batTestOptions;
			switch (batTestOptions)
			{
				case BatTestOptions.BatAll:
					MyNodeMcuMaster.CoForceBatteryTest.Write(0x0001);
					break;
				case BatTestOptions.Bat1:
					MyNodeMcuMaster.CoForceBatteryTest.Write(0x0010);
					break;
				case BatTestOptions.Bat2:
					MyNodeMcuMaster.CoForceBatteryTest.Write(0x0020);
					break;
			}
			MyDcSystem.AddEvent(ElementEvent.NewInformation(CStrDcSys.BatteryTestRequested,
			CStrGeneric.Battery, CStrGeneric.Test, SeverityType.None));

			return true;
		}

		private bool CmdStartBattImpedanceTest()
		{
			MyNodeMcuMaster.CoStartBatteryImpedanceTest.Write(1);
			return true;
		}

		private bool CmdForceBattImpedanceTest()
		{
			MyNodeMcuMaster.CoForceBatteryImpedanceTest.Write(1);
			return true;
		}

		private void CmdBackToFloat()
		{
			MyNodeMcuMaster.CoReturnFloatMode.Write(1);
		}

		private void CmdStartBoost()
		{
			MyNodeMcuMaster.CoStartBoost.Write(1);
		}


		/// <summary>
		/// Returns false only when the write throws, after logging the exception.
		/// </summary>
		private bool CmdSaveConfig()
		{
			try
			{
				MyNodeMcuMaster.CoSaveConfig.Write(1);
				return true;
			}
			catch (Exception e)
			{
				CompasGlobals.LogMgr.LogStringsExceptions.Exception(e);
			}

			return false;
		}

		/// <summary>
		/// Returns true when either argument is null or when an exception is caught. Only the
		/// result of CheckAndUpdateIfNecessary can make it return false.
		/// </summary>
		private bool WriteAlarmRelayIfPossibleAndNecessary(OdEntUInt anOd, ElementAlarm anEa)
		{
			try
			{
				if (anEa != null && anOd != null)
				{
					return CanOpenNode.CheckAndUpdateIfNecessary((uint)anEa.RelayNumber, anOd);
				}
				else
				{
					return true;
				}

			}
			catch (Exception e)
			{
				CompasGlobals.LogMgr.LogStringsExceptions.Exception(e);
			}

			return true;
		}

		public void CmdResetCompas()
		{
			if (MyNodeMcuMaster == null)
				return;
			MyNodeMcuMaster.CoResetCompas.Write(1);
		}

		private void CmdResetBatCurrentIntegration()
		{
			if (MyNodeMcuMaster == null)
				return;
			MyNodeMcuMaster.CoResetBatCurrentIntegration.Write(1);
		}

		/// <summary>
		/// The local test states are reset even when no master node exists. Only the write to the
		/// MCU is skipped in that case. The second string is reset only when multiple strings are
		/// supported.
		/// </summary>
		private void CmdResetLastBatTestState()
		{
			MyPreviousBatteryTestState.Value = MyBatteryTestState.Value;
			MyBatteryTestState.Value = BatteryTestState.NeverTested;
			if (_proxyOptions.SupportMultipleString)
			{
				MyPreviousBatteryTestState2.Value = MyBatteryTestState2.Value;
				MyBatteryTestState2.Value = BatteryTestState.NeverTested;
			}
			if (MyNodeMcuMaster == null)
				return;
			MyNodeMcuMaster.CoResetLastBatTestState.Write(1);
		}

		private void CmdSetCounterDig4(uint value)
		{
			if (MyNodeMcuMaster == null)
				return;
			MyNodeMcuMaster.CoSetCounterDig4.Write(value);
		}

		/// <summary>
		/// On Mcu3048M6 the command also goes to one slave per extra battery string: slave 0 from
		/// two strings, slave 1 from three. It skips a slave when the list is too short. Exceptions
		/// from the slave writes are swallowed, so the master write still counts.
		/// </summary>
		private void CmdCorrectIbatOffset()
		{
			if (MyNodeMcuMaster == null)
				return;
			MyNodeMcuMaster.CoCorrectIBatOffset.Write(1);
			if (McuModel == CompatibleProducts.Mcu3048M6)
			{
				try
				{
					if (MyBattery.NumberOfString > 1 && MyNodesMcuSlave.Count >= 1)
					{
						MyNodesMcuSlave[0].CoCorrectIBatOffset.Write(1);
					}
					if (MyBattery.NumberOfString > 2 && MyNodesMcuSlave.Count >= 2)
					{
						MyNodesMcuSlave[1].CoCorrectIBatOffset.Write(1);
					}
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// The options must be initialised first, because SpecificConfig is read just after. The
		/// branches are tested in order and the first match wins, so the dip-switch tests in the 1
		/// kW and 300 W branches only apply when no earlier model matched. Branches that do not
		/// assign ManageRemoteWithAnalog leave its current value.
		/// </summary>
		private void InitConfig(RectifierModel rectModel)
		{
			_proxyOptions.Init(McuModel, MyNodeMcuMaster, McuModelWithDipSwitchConfig);
			if (_proxyOptions.SpecificConfig == ProxyDcSystemRectCar.Options.ESpecificConfig.Sp0123)
			{
				DcSysTopology.Value = EDcSysTopology.Load;
			}
			MyBattery.Current.Value = 0;
			MyBattery.Temperature.Value = 25;
			MyBattery.MustOpenLvd = false;
			MyBattery.MustUnlockLvd = true;
			if (McuModel == CompatibleProducts.Mcu1848M6)
			{
				TheRectifierModel = RectifierModel.Car1848Tn;
				DcSysConfiguration = new DcSystemConfiguration(48, 200);
				ManageRemoteWithAnalog = true;
			}
			else if (McuModel == CompatibleProducts.Mcu1X6)
			{
				if (McuModelWithDipSwitchConfig == EMcuDipSwitchConfig.MCU1x6_24V)
				{
					TheRectifierModel = RectifierModel.Car24V;
					DcSysConfiguration = new DcSystemConfiguration(24, 200);
				}
				else
				{
					TheRectifierModel = RectifierModel.Car1848Tn;
					DcSysConfiguration = new DcSystemConfiguration(48, 200);
				}

				ManageRemoteWithAnalog = true;
			}
			else if (McuModel == CompatibleProducts.Mcu3048M6)
			{
				TheRectifierModel = RectifierModel.Car2648Tn;
				DcSysConfiguration = new DcSystemConfiguration(48, 250);
				if (MyNodeMcuMaster != null)
				{
					MyNodeMcuMaster.SetNumberOfAnalogRectifierCurrent(0);
				}
			}
			else if (McuModel == CompatibleProducts.Mcu1848M3)
			{
				TheRectifierModel = RectifierModel.Car1848Tn;
				DcSysConfiguration = new DcSystemConfiguration(48, 150);
				ManageRemoteWithAnalog = true;
			}
			else if (McuModel == CompatibleProducts.Mcu1X6M3)
			{
				TheRectifierModel = RectifierModel.Car1848Tn;
				DcSysConfiguration = new DcSystemConfiguration(48, 150);
				ManageRemoteWithAnalog = true;
			}
			else if (McuModel == CompatibleProducts.Mcu30110M6)
			{
				TheRectifierModel = RectifierModel.Car3Kw110V;
				DcSysConfiguration = new DcSystemConfiguration(96, 150, float.NaN, 84);
				ManageRemoteWithAnalog = false;
			}
			else if (McuModel == CompatibleProducts.Mcu3096)
			{
				TheRectifierModel = RectifierModel.Car3Kw96V;
				DcSysConfiguration = new DcSystemConfiguration(84, 150);
				ManageRemoteWithAnalog = true;
			}
			else if (McuModel == CompatibleProducts.Mcu0024)
			{
				TheRectifierModel = RectifierModel.Car24V;
				DcSysConfiguration = new DcSystemConfiguration(24, 150);
				ManageRemoteWithAnalog = true;
			}
			else if (McuModel == CompatibleProducts.Mcu0948M4 || McuModel == CompatibleProducts.Mcu0948Dw
			|| McuModel == CompatibleProducts.Mcu0948M4Ng || McuModelWithDipSwitchConfig == EMcuDipSwitchConfig.MCUx48_1000W)
			{
				TheRectifierModel = RectifierModel.Car0948Tn;
				DcSysConfiguration = new DcSystemConfiguration(48, 100);
			}
			else if (McuModel == CompatibleProducts.Mcu0548M4)
			{
				TheRectifierModel = RectifierModel.Car0548Tn;
				DcSysConfiguration = new DcSystemConfiguration(48, 50);
				ManageRemoteWithAnalog = true;
			}
			else if (McuModel == CompatibleProducts.Mcu0348M4 || McuModel == CompatibleProducts.Mcu0348M4Ng
			|| McuModelWithDipSwitchConfig == EMcuDipSwitchConfig.MCUx48_300W)
			{
				TheRectifierModel = RectifierModel.Ecor0348Tn;
				DcSysConfiguration = new DcSystemConfiguration(48, 25);
				ManageRemoteWithAnalog = true; //tes a true car sinon pas de rect list autom, et pas de rect dans la config !!! option compas
			}
			else if (McuModel == CompatibleProducts.Mcu30125)
			{
				TheRectifierModel = RectifierModel.Car3Kw110V;
				DcSysConfiguration = new DcSystemConfiguration(108, 150);
				ManageRemoteWithAnalog = true;
			}
			else if (McuModel == CompatibleProducts.Adio12Mcu)
			{
				TheRectifierModel = RectifierModel.Car1048Tn;
				DcSysConfiguration = new DcSystemConfiguration(48, 100);
				// Auxiliary rectifier are not supported with Adio12 (No flexible can allowed)
				if (MyNodeMcuMaster != null)
				{
					MyNodeMcuMaster.SetNumberOfAnalogRectifierCurrent(0);
				}
			}
			else if (McuModel == CompatibleProducts.Mcu300Vdc)
			{
				// No rectifier model is assigned here. Automatic removal of an absent equipment is
				// turned off, and the battery test type is set to Time.
				DcSysConfiguration = new DcSystemConfiguration(300, 60);
				_rescueBranchDisconnectionAllowed = false;
				BindedEqu.AutoRemoveIfAbsent = false;
				DcSysConfiguration.MyConfigTestBat.TestType.Value = ConfigTestBat.BatteryTestType.Time;
			}
			else if (McuModel == null)
			{
				// With no MCU, the nominal voltage selects the configuration. For example, 26
				// falls in 24 to under 28 and gets the 24 configuration, while 48 or a null model
				// gets the 48 one.
				if (rectModel != null && rectModel.NominalVoltage >= 24 && rectModel.NominalVoltage < 28)
				{
					DcSysConfiguration = new DcSystemConfiguration(24, 100);
				}
				else
				{
					DcSysConfiguration = new DcSystemConfiguration(48, 100);
				}

				// The Beldatia license option replaces whatever configuration the voltage test
				// above chose.
				if (CompasGlobals.MyLicense.HasOption(LicInfo.Beldatia))
				{
					DcSysConfiguration = new DcSystemConfiguration(48, 100, 120, float.NaN);
				}
			}
		}

		/// <summary>
		/// A reading at or below -50 counts as a sensor error and never raises the alarm. The
		/// hysteresis keeps an active alarm on until the value drops to the limit minus the
		/// hysteresis. For example, with a limit of 40 and a hysteresis of 2, the alarm raises
		/// above 40 and clears at 38 or below.
		/// </summary>
		public bool AmbientTemperatureHighAlarm()
		{
			if (_temperatureAmbient.Value <= -50) return false;
			if (_temperatureAmbient.Value > _temperatureAmbientConfHigh.Value)
				return true;
			if (Ea21AmbientTemperatureHigh.IsOn
			&& _temperatureAmbient.Value > (_temperatureAmbientConfHigh.Value - _temperatureAmbientConfHysteresis.Value))
				return true;
			return false;
		}

		/// <summary>
		/// Mirror of the high alarm. With a limit of 5 and a hysteresis of 2, the alarm raises
		/// below 5 and stays on while the value is under 7.
		/// </summary>
		public bool AmbientTemperatureLowAlarm()
		{
			if (_temperatureAmbient.Value <= -50) return false;
			if (_temperatureAmbient.Value < _temperatureAmbientConfLow.Value)
				return true;
			if (Ea22AmbientTemperatureLow.IsOn
			&& _temperatureAmbient.Value < (_temperatureAmbientConfLow.Value + _temperatureAmbientConfHysteresis.Value))
				return true;
			return false;
		}

		public bool AmbientTemperatureSenseError()
		{
			if (_temperatureAmbient.Value <= -50) return true;
			return false;
		}

		/// <summary>
		/// Uses a fixed band of 2 on both limits. For example, with a maximum of 80, the alarm
		/// raises above 80 and, once on, holds while the value is above 78.
		/// </summary>
		public bool HumidityRelAlarm()
		{
			if (_humidity > _maxHumidity)
				return true;
			if (Ea24HumidityOutOfRange.IsOn && _humidity > (_maxHumidity - 2))
				return true;

			if (_humidity < _minHumidity)
				return true;
			if (Ea24HumidityOutOfRange.IsOn && _humidity < (_minHumidity + 2))
				return true;

			return false;
		}

		/// <summary>
		/// Produces the comma-separated format that SetLvdNodeIdString parses. An empty list gives
		/// an empty string.
		/// </summary>
		public string GetLvdNodeIdString()
		{
			string returnedString = "";
			for (int i = 0; i < _electronicNodeIdList.Count; i++)
			{
				if (i > 0) returnedString += ",";
				returnedString += _electronicNodeIdList[i].ToString(StringMgr.TheCultureInfo);
			}
			return returnedString;
		}

		/// <summary>
		/// A null or empty string clears the list. Otherwise each entry must parse within the
		/// bounds 121 and 124. The first entry that fails returns BadArgument and leaves the
		/// current list untouched. On success the list is replaced by a sorted copy. Duplicates are
		/// kept. For example, "124,121" is stored as 121,124.
		/// </summary>
		public SetValueCode SetLvdNodeIdString(string nodeString)
		{
			if (string.IsNullOrEmpty(nodeString))
			{
				_electronicNodeIdList.Clear();
				return SetValueCode.Ok;
			}
			string[] splitted = nodeString.Split(new char[] { ',' });
			List<uint> newList = new List<uint>();
			for (int i = 0; i < splitted.Length; i++)
			{
				uint nodeId = 0;
				if (SomeFunctions.TryParseAndWriteUInt(splitted[i], ref nodeId, 121, 124))
				{
					newList.Add(nodeId);
				}
				else
				{
					return SetValueCode.BadArgument;
				}
			}
			newList.Sort();
			_electronicNodeIdList = newList;
			return SetValueCode.Ok;
		}

		public void AddMcuSlave(NodeMcu nodeSlave)
		{
			nodeSlave.EquipmentSimpleLink = MyDcSystem;
			MyNodesMcuSlave.Add(nodeSlave);
			nodeSlave.IsAssignedAsSlave = true;  // to avoid master condition tests in some methods !
			// The tables are numbered from the master as 1, so the first slave added gets 2.
			AddMcuSlaveDataTable((uint)(MyNodesMcuSlave.Count + 1));
			AddMcuSlaveConfigTable((uint)(MyNodesMcuSlave.Count + 1));
			AddMcuSlaveDescriptionTable((uint)(MyNodesMcuSlave.Count + 1));
			if (McuModel == CompatibleProducts.Mcu30110M6 || McuModel == CompatibleProducts.Mcu3096
			|| McuModel == CompatibleProducts.Mcu3048M6)
			{
				nodeSlave.SetNumberOfAnalogRectifierCurrent(0);
			}

			// Update last rect with last numero with mcu
			uint computedCanAddressLastRect = MyDcSystem.FirstRectNodeId - 1 + NumberRectMaxByRack * (uint)(1 + MyNodesMcuSlave.Count);
			if (MyDcSystem.LastRectNodeId < computedCanAddressLastRect)
			{
				MyDcSystem.LastRectNodeId = computedCanAddressLastRect;
			}
		}

		/// <summary>
		/// The list consulted depends on whether smart rectifier mode is on.
		/// </summary>
		public bool RectifierWithIdMustBeRemoteOff(uint rectId)
		{
			if (_smartRectOn)
			{
				return ListAutomaticRectifierOffId.Contains(rectId);
			}
			else
			{
				return ListForcedOffRectifierWithCondition.Contains(rectId);
			}
		}

		/// <summary>
		/// Does nothing unless the mode uses an MCU. The master write result is not checked. A
		/// failed slave heartbeat is only logged, and the loop goes on to the next slave.
		/// </summary>
		public void SendHeartBeats()
		{
			if (_proxyOptions.ModeWithMcu == false)
				return;
			MyNodeMcuMaster.CoHeartbeatCompas.Write(1);
			bool ok;
			foreach (NodeMcu nodeSlave in MyNodesMcuSlave)
			{
				ok = nodeSlave.CoHeartbeatCompas.Write(1);
				if (!ok)
				{
					nodeSlave.CanOpenMgr.Logger.Notice("Cannot send MCU slave heartbeat");
				}
			}
		}

		public void UpdateRectifierPresence()
		{
			foreach (var anEq in DicoOfRectifiers.Values)
			{
				var aRect = anEq as Rectifier;
				ProxyRectifierCar proxyRectifierCar = aRect.Proxy as ProxyRectifierCar;
				if (proxyRectifierCar == null)
				{
					CompasGlobals.LogMgr.LogStringsExceptions.Error("ERROR - Proxy of CAR is null");
					continue;
				}
				if (_proxyOptions.SupportRescueBranch)
					proxyRectifierCar.DeclaredAsRescueBranch = ListRectifierRescueBranchDeclared.Contains(aRect.Id);
			}
			// In full CAN mode the maximum is the node-id span, so first 1 and last 12 give 12, or
			// 11 when one is removed. Otherwise it is the number of racks times the rectifiers per
			// rack.
			_numberOfRackWithMcu = (uint)(MyNodesMcuSlave.Count + 1);
			if (_proxyOptions.ModeFullCan)
			{
				// Full can remove extra master rect => 1 by MU
				if (Remove1FromMaxRectifierCountInFullCanMode)
				{
					_numberRectMaxTotal = MyDcSystem.LastRectNodeId - MyDcSystem.FirstRectNodeId;
				}
				else
				{
					_numberRectMaxTotal = MyDcSystem.LastRectNodeId - MyDcSystem.FirstRectNodeId + 1;
				}
			}
			else
			{
				_numberRectMaxTotal = _numberOfRackWithMcu * NumberRectMaxByRack;
			}

			foreach (uint rectId in DicoOfRectifiers.Keys)
			{
				ProxyRectifierCar proxyRectifierCar = DicoOfRectifiers[rectId].Proxy as ProxyRectifierCar;
				if (proxyRectifierCar == null)
				{
					CompasGlobals.LogMgr.LogStringsExceptions.Error("Proxy of CAR is null");
					continue;
				}
				int aRackNumber = 1;
				// this rack may be outside of mcu 1++
				if (NumberRectMaxByRack != 0)
				{
					// Maps the id to a rack and a position in it. For example, with 6 per rack, id
					// 8 gives rack (8-1)/6 = 1 and position 2, which is slave 0. Id 6 gives rack 0
					// and position 6, which is the master.
					aRackNumber = (int)((rectId - 1) / NumberRectMaxByRack);
				}
				int anIdInRack = (int)(rectId - NumberRectMaxByRack * aRackNumber);
				NodeMcu aNode = MyNodeMcuMaster;
				if (aRackNumber > 0)
				{
					if (MyNodesMcuSlave.Count >= aRackNumber)
					{
						aNode = MyNodesMcuSlave[aRackNumber - 1];
					}
					else
					{
						aNode = null;
					}
				}

				// This block is not used if proxy is ok, but test uninitialized mcu
				if (aNode == null || McuModel == CompatibleProducts.Adio12Mcu ||
				 McuModel == CompatibleProducts.Mcu300Vdc)
				{
					if (proxyRectifierCar.CanIsOk == false)
					{
						if (ListRectifierDeclared.Contains(rectId) || ListRectifierRescueBranchDeclared.Contains(rectId))
						{
							continue;
						}
						else
						{
							DicoOfRectifiers[rectId].Present = false;
							continue;
						}
					}
					else
					{
						DicoOfRectifiers[rectId].Present = true;
					}
				}
				else
				{
					if (aNode.RectIsPresent(anIdInRack) == false)
					{
						DicoOfRectifiers[rectId].Present = false;
						continue;
					}
					else
					{
						if (aNode.RectIsPresent(anIdInRack)
						)
						{
							DicoOfRectifiers[rectId].Present = true;
						}
					}

					// Copied only when the rectifier is present on its node, because a rectifier
					// that is absent there leaves the loop just above.
					proxyRectifierCar.AnalogDcFail = aNode.RectIsDcFail(anIdInRack);
					proxyRectifierCar.AnalogPresent = aNode.RectIsPresent(anIdInRack);
					proxyRectifierCar.AnalogOvt = aNode.RectIsOvt(anIdInRack);
					proxyRectifierCar.AnalogRemoteoff = aNode.RectIsRemoteOff(anIdInRack);
					proxyRectifierCar.AnalogAcFail = aNode.RectIsAcFail(anIdInRack);
					proxyRectifierCar.AnalogCurrent = aNode.RectOutputCurrent(anIdInRack);
				}

			}

			//Search for new external rectifier
			if (_proxyOptions.ModeWithMcu)
			{
				// Scans every id the racks can hold and creates rectifiers present on an MCU but
				// not yet in the dictionary. For example, with 6 per rack, id 9 gives slave index
				// 1 and position 3, which reads slave [0].
				for (uint candId = 1; candId <= NumberRectMaxByRack * _numberOfRackWithMcu; candId++)
				{
					if (candId > NumberRectMaxByRack)
					{
						uint anIndexOfSlave = (candId - 1) / NumberRectMaxByRack;
						uint anIdInRack = candId - NumberRectMaxByRack * anIndexOfSlave;
						if (MyNodesMcuSlave[(int)anIndexOfSlave - 1] != null && MyNodesMcuSlave[(int)anIndexOfSlave - 1].RectIsPresent((int)anIdInRack))
						{
							if (DicoOfRectifiers.ContainsKey(candId) == false)
							{
								Rectifier newRect = Rectifier.CreateOrGetFromDeviceInventory(CompasGlobals, MyDcSystem, candId);
								ProxyRectifierCar.BindWithRectifier(newRect);
							}
						}
					}
					else
					{
						// MCU 1 test
						if ((MyNodeMcuMaster.RectIsPresent((int)candId)) && (DicoOfRectifiers.ContainsKey(candId) == false))
						{
							Rectifier newRect = Rectifier.CreateOrGetFromDeviceInventory(CompasGlobals, MyDcSystem, candId);
							ProxyRectifierCar.BindWithRectifier(newRect);
						}
					}
				}
			}

			//List all possible rectifiers with presences only in cmd parameter, to search for new external rectifier
			if (_proxyOptions.ModeFullCan)
			{
				// Candidate ids run from 1 to the node-id span plus one. Only declared rectifiers
				// not yet in the dictionary are created.
				for (uint candId = 0; candId <= (MyDcSystem.LastRectNodeId - MyDcSystem.FirstRectNodeId); candId++)
				{
					if (DicoOfRectifiers.ContainsKey(candId + 1) == false)
					{
						if (ListRectifierDeclared.Contains(candId + 1) || ListRectifierRescueBranchDeclared.Contains(candId + 1))
						{
							Rectifier rectifier = Rectifier.CreateOrGetFromDeviceInventory(CompasGlobals, MyDcSystem, candId + 1);
							ProxyRectifierCar.BindWithRectifier(rectifier);
						}
					}
				}
			}
		}

		/// <summary>
		/// Accepts only the LVD whose node id equals 120 plus the DC system id, and only in MCU
		/// mode. The id is added to the list once, and any earlier link is undone before the new
		/// node is linked.
		/// </summary>
		public bool ManageElectronicLvdDevice(NodeLvd nodeLvd)
		{
			if (_proxyOptions.ModeWithMcu == false)
				return false;
			if (nodeLvd.InfoCo.NodeId != 120 + MyDcSystem.Id)
				return false;

			// this lvd is new (subnode hb only is active)
			if (!_electronicNodeIdList.Contains((uint)nodeLvd.InfoCo.NodeId))
				_electronicNodeIdList.Add((uint)nodeLvd.InfoCo.NodeId);

			if (_linkableElectronicLvd != null)
				_linkableElectronicLvd.UnlinkWithEquipment(false);
			MyNodeLvd = nodeLvd;
			MyNodeLvd.EquipmentSimpleLink = BindedEqu;
			_linkableElectronicLvd = new LinkableElectronicLvd(MyNodeLvd);
			_linkableElectronicLvd.InitAndGetCollection().LinkWithEquipment(BindedEqu);

			return true;
		}

		private void CheckForDcModeChange()
		{
			// Without an MCU the mode is always Float. On Mcu300Vdc, Float is reported as
			// MainsFailure while the mains-failure alarm is on.
			EDcOperatingMode aDcMode;
			if (_proxyOptions.ModeWithMcu)
			{
				aDcMode = (EDcOperatingMode)MyNodeMcuMaster.CodcMode.Value;
				if ((McuModel == CompatibleProducts.Mcu300Vdc) && aDcMode == EDcOperatingMode.Float && Ea06MainsFailure.IsOn)
					aDcMode = EDcOperatingMode.MainsFailure;
			}
			else
			{
				aDcMode = EDcOperatingMode.Float;
			}

			if (aDcMode != MyDcMode.Value)
			{
				TickstampLastModeChange = TimeMgr.CachedTickCount;
				TimeLastModeChange = TimeMgr.CachedNow;
				// The timestamps are set from the old and new mode before MyDcMode is overwritten
				// at the end of this block, so the mode being left is still readable here.
				if (MyDcMode.Value == EDcOperatingMode.MainsFailure)
				{
					TickstampLastMainsFailEnd = TimeMgr.CachedTickCount;
				}
				if (aDcMode == EDcOperatingMode.MainsFailure)
				{
					TickstampLastMainsFailStart = TimeMgr.CachedTickCount;
				}
				if (aDcMode == EDcOperatingMode.Test)
				{
					BatteryTestStartTime = TimeMgr.CachedNow;
					// Which string's state is snapshotted depends on the option recorded by
					// CmdForceBattTest. Bat2 is honoured only when the MCU manages two strings
					// with two LVDs and one shunt.
					if (_lastBatTestOptions == BatTestOptions.BatAll || _lastBatTestOptions == BatTestOptions.Bat1)
					{
						MyPreviousBatteryTestState.Value = MyBatteryTestState.Value;
					}
					else if (_proxyOptions.McuManage2BatteryStringWith2LvdsAndOneShunt && _lastBatTestOptions == BatTestOptions.Bat2)
					{
						MyPreviousBatteryTestState2.Value = MyBatteryTestState2.Value;
					}
				}
				else if (MyDcMode.Value == EDcOperatingMode.Test)
				{
					_hasJustExitedBattTestMode = true;
					if (MyNodeMcuMaster != null)
					{
						MyNodeMcuMaster.CoBatteryTestState.AskRefreshSoonerAndInvalidate();
						if (McuModel == CompatibleProducts.Mcu300Vdc)
						{
							MyNodeMcuMaster.CalnoraOd.OdBattInfo.Value = 0;
							MyBattery.BatteryCustomStatus.Value = MyNodeMcuMaster.CalnoraOd.OdBattInfo.Value;
							Ea41Batt1Disc.DelayClearCounter = 100;
							MyDcSystem.ForceAlarmState(false, Ea41Batt1Disc);
							Ea42Batt2Disc.DelayClearCounter = 100;
							MyDcSystem.ForceAlarmState(false, Ea42Batt2Disc);
						}
					}

					// Compute battery test state
					try
					{
						// Compute battery capacity before changing the date and state
						ElementBatteryDischargingRecord batteryDischargingData =
							new ElementBatteryDischargingRecord(EdBatteryCurrent.TheElementDataRecord,
							EdBusVoltage.TheElementDataRecord,
							EdTempBat.TheElementDataRecord, BatteryTestStartTime, CompasGlobals.CsvMgr.Logger);
						// The last results are copied to the previous ones before being
						// overwritten. The percentage is discharged Ah over configured capacity,
						// so 50 Ah from a 100 Ah battery gives 50. Any failure is logged, and the
						// mode change still completes.
						PreviousBatTestDischargedCapacity.Value = LastBatTestDischargedCapacity.Value;
						PreviousBatTestDischargedCapacityAh.Value = LastBatTestDischargedCapacityAh.Value;
						PreviousBatTestFinalVoltage.Value = LastBatTestFinalVoltage.Value;
						PreviousBatteryTestDuration.Value = LastBatteryTestDuration.Value;
						LastBatTestDischargedCapacityAh.Value = batteryDischargingData.GetDischargedAh();
						LastBatTestDischargedCapacity.Value = LastBatTestDischargedCapacityAh.Value * 100 / DcSysConfiguration.BatteryCfg.Capacity.Value;

						DateAvMinMax apprDateAvMinMax = EdBusVoltage.TheElementDataRecord.LastSeconds.GetDateAvMinMaxForLast(TimeMgr.CachedNow, 60);
						// The final voltage is the lower of the discharge record's final value and
						// the bus minimum over the last 60 seconds.
						LastBatTestFinalVoltage.Value = Math.Min(batteryDischargingData.GetFinalVoltage(), apprDateAvMinMax.Min);
						EdBattTestFinalVoltage.ForceStateRewrite = true;
						LastBatteryTestDuration.Value = Convert.ToSingle((TimeMgr.CachedNow - BatteryTestStartTime).TotalMinutes);
						EdLastBatteryTestTime.ForceStateRewrite = true;
						batteryDischargingData.SaveAsCsv(MyDcSystem.Id, BindedEqu.CompasMonitoringGlobals);
					}
					catch (Exception e)
					{
						CompasGlobals.LogMgr.LogStringsExceptions.Exception(e);
					}
				}
				MyDcMode.Value = aDcMode;
				MyDcSystem.AddEvent(ElementEvent.NewInformation(new StrPtrEventName(CStrGeneric.DCModeChanged, MyDcMode.ValueStringPtr), CStrGeneric.System, null, SeverityType.None));
			}

			// Read on every call, whether or not the DC mode changed.
			if (_proxyOptions.McuSupportNiMh && MyNodeMcuMaster != null && MyNodeMcuMaster.NiMhOd != null)
			{
				_myNimhBatMode = (NiMhBatMode)MyNodeMcuMaster.NiMhOd.OdBatMode.Value;
			}
		}

		/// <summary>
		/// Ids missing from TableData are skipped. For example, ids 3 and 5 with only 5 present
		/// give "[DA5=value]".
		/// </summary>
		private string ExtraInfos(List<uint> list)
		{
			string computedString = "";
			foreach (uint id in list)
			{
				if (TableData.Contains(id))
				{
					if (computedString != "") computedString += ",";
					computedString += ExtraInfo(TableData[id]);
				}
			}

			return computedString;
		}

		private string ExtraInfo(ElementData ed)
		{
			return "[DA" + ed.Id + "=" + ed.ValueString + "]";
		}

		private float GetTotalBatteryCapacity()
		{
			return DcSysConfiguration.BatteryCfg.Capacity.Value;
		}

		/// <summary>
		/// The flags must be set before the declared node ids are initialised again, so that this
		/// step sees full CAN mode.
		/// </summary>
		public void SwitchToFullCanModeWithExtraRect()
		{
			_proxyOptions.ModeFullCan = true;
			_proxyOptions.McuHasAnalogRectifierInfo = false;
			InitEcRectifierDeclaredPresentCANNodeIDs();
		}
	}
}
