/*
 * Presents one rectifier to the monitoring layer, whether it is fed by analog signals or by a
 * linked CAN node, and builds its description, alarm and data tables. The constructor creates the
 * output entries and starts in analog mode. LinkWithCANNodeRectifier and
 * UnlinkWithCANNodeRectifier swap the node and rebuild the tables so that CAN-only entries appear
 * or disappear. Alarm delegates read the AcFail, DcFail, Ovt, RemoteOff and RectCommsLost
 * properties, which mix the analog flags, the CAN node state and lists held by the DC system
 * proxy. RefreshSlow runs periodically: it sets the phase, renames the AC alarm, pushes remote-off
 * commands and fills the output entries.
 */
using System;

using ZalmeMex.Elements;
using ZalmeMex.Entry;
using LicInfo = ZalmeMex.Elements.SomeEnum.LicOptions;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.EquipmentProxy {
	using CStr = ZalmeMex.Strings.CStr;

	public class ProxyRectifierCar : ProxyEquipment {
		/// <summary>
		/// Compared as a whole string with the CAN software reference in IsInRescueBranch; an exact
		/// match makes the rescue-mode flag decide, whatever the reference's last two digits are.
		/// </summary>
		private const string FORCED_NON_DCDC_VERSION_STRING = "SOFT 000133 XX";
		/// <summary>
		/// Highest value of the software reference's last two digits for which IsInRescueBranch
		/// reads the DC/DC mode flag instead of the rescue-mode flag.
		/// </summary>
		private const int DCDC_LAST_DEPOINTAGE = 4;

		/// <summary>
		/// Created once, on the first InitTableAlarm call; RefreshSlow later changes EaAcFail's
		/// display name to match the rescue-branch state.
		/// </summary>
		public ElementAlarm EaAcFail,
		EaDcFail,
		EaTempError,
		EaRemoteOff,
		EaCommError;
		/// <summary>
		/// When true, IsInRescueBranch returns true without consulting the CAN node.
		/// </summary>
		public bool DeclaredAsRescueBranch;
		/// <summary>
		/// Recomputed by GetPhase on every RefreshSlow, so it always holds 1, 2 or 3.
		/// </summary>
		public uint PhaseNumber;

		/// <summary>
		/// Assigned only by InitTableData while a CAN node is linked; an optional one stays
		/// unassigned when the node lacks the matching object.
		/// </summary>
		public ElementData EdInputVoltage,
		EdTemperature,
		EdTemperatureMaxReached,
		EdFanSpeed,
		EdPowerRating,
		EdServiceTime,
		EdThermalAging,
		EdConvertedEnergy;

		/// <summary>
		/// Raw analog inputs; alarms go through the combined properties below, which also weigh CAN
		/// state and the DC system's lists.
		/// </summary>
		public bool AnalogAcFail,
		AnalogDcFail,
		AnalogOvt,
		AnalogRemoteoff,
		AnalogPresent;
		/// <summary>
		/// Used as the output current only while CAN is not usable (see RefreshSlow).
		/// </summary>
		public float AnalogCurrent;

		/// <summary>
		/// Filled only from the linked node's product by UpdateMyRectifierModel; the last value is
		/// kept after an unlink.
		/// </summary>
		public Models.RectifierModel MyRectifierModel;

		/// <summary>
		/// A null value means analog mode, and most members branch on it.
		/// </summary>
		public CanOpen.Nodes.NodeRectifierCar MyCANRectifier;

		public Equipments.Rectifier Rect;

		/// <summary>
		/// RefreshSlow writes these values, and the data table entries 1 to 5 and the AC input
		/// voltage entry are bound to these objects.
		/// </summary>
		public EntryFloat OutputVoltage,
		OutputCurrent,
		OutputPower,
		OutputCurrentMax,
		OutputPowerMax,
		AcInputVoltage;

		#region override Equipment


		public override System.String MyShortDescription() {
			if (IsInRescueBranch) {
				return "RESCUE";
			} else {
				return "";
			}
		}


		public override void InitTableDescription() {
			TableDescription.Clear();
			if (MyCANRectifier != null) {	//Legacy rectifiers do not have description.
				// Each getter is a lambda that reads the node when the value is displayed, so the
				// table follows the node's current values.
				new Elements.ElementDescription(BindedEqu, 1, CStr.Gen.ProductName, CStr.Gen.ProductInfo, null, () => MyCANRectifier.ProductName, null,
					"The rectifier product name (With CAN capable rectifiers)", LicInfo.Asset);

				new Elements.ElementDescription(BindedEqu, 2, CStr.Gen.HardwareReference, CStr.Gen.ProductInfo, null, () => MyCANRectifier.HwInfo, null,
					"The rectifier hardware reference. This corresponds to the Example Power Systems 12NC (With CAN capable rectifiers)", LicInfo.Asset);
				new Elements.ElementDescription(BindedEqu, 3, CStr.Gen.HardwareRevision, CStr.Gen.ProductInfo, null, () => MyCANRectifier.HWRev, null,
					"The rectifier hardware revision. (With CAN capable Rectifiers)", LicInfo.Asset);
				new Elements.ElementDescription(BindedEqu, 4, CStr.Gen.SoftwareReference, CStr.Gen.ProductInfo, null, () => MyCANRectifier.SwInfo, null,
					"The rectifier software reference. This corresponds to the Example Power Systems 12NC (With CAN capable rectifiers)", LicInfo.Asset);


				new Elements.ElementDescription(BindedEqu, 6, CStr.Gen.SerialNumber, CStr.Gen.ProductInfo, null, () => MyCANRectifier.SerialNumber, null,
					"The rectifier serial number - Wb (With CAN capable rectifiers)", LicInfo.Asset);

				new Elements.ElementDescription(BindedEqu, 8, CStr.Gen.ManufacturingDate, CStr.Gen.ProductInfo, null, () => MyCANRectifier.MfgDate, null,
					"The rectifier production date (With CAN capable rectifiers)", LicInfo.Asset);

				new Elements.ElementDescription(BindedEqu, 21, CStr.Gen.CanNodeId, CStr.Gen.CanBus, null, delegate () {
					return MyCANRectifier.MyNodeIdMulti.ToString(Monitoring.CompasStaticVars.TheCultureInfo);
				}, null, "The CAN Bus Node ID", LicInfo.Basic);
			}

			BindedEqu.DescriptionIdsToDisplayInSummary = new Equipments.ListOfIds
				{
					1,
					4,
					6,
					21
				};
		}


		/// <summary>
		/// Only the first call creates the five common alarms; later calls just refresh the
		/// CAN-specific ids, so relinking keeps the same alarm objects.
		/// </summary>
		public override void InitTableAlarm() {


			if (EaAcFail == null) {
				// Each alarm's condition is a delegate that reads the property when the alarm is
				// evaluated, not when the table is built.
				this.EaAcFail = new Elements.ElementAlarm(BindedEqu, 1, CStr.Rect.ACFailure, SomeEnum.SeverityType.Critical, 0, 0, delegate () {
					return AcFail;
				}, "The rectifier is in AC Failure.") { Fixing = "Check rectifier or AC IN" };

				this.EaDcFail = new Elements.ElementAlarm(BindedEqu, 2, CStr.Rect.DCFailure, SomeEnum.SeverityType.Critical, 0, 0, delegate () {
					return DcFail;
				}, "The rectifier must be replaced because of a DC Failure.") { Fixing = "Check rectifier" };

				this.EaTempError = new Elements.ElementAlarm(BindedEqu, 3, CStr.Rect.OverTemperature, SomeEnum.SeverityType.Critical, 0, 0, delegate () {
					return Ovt;
				}, "The rectifier is too warm.") { Fixing = "Check rectifier temperature" };

				this.EaRemoteOff = new Elements.ElementAlarm(BindedEqu, 4, CStr.Rect.RemoteOff, SomeEnum.SeverityType.Major, 0, 0, delegate () {
					return RemoteOff;
				}, "The rectifier is in remote off.") { Fixing = "Check rectifier" };

				this.EaCommError = new Elements.ElementAlarm(BindedEqu, 7, CStr.Gen.CommunicationError, SomeEnum.SeverityType.Major, 0, 0, delegate () {
					return RectCommsLost;
				}, "The Communication With the rectifier has been lost.") { Fixing = "Check rectifier communication, or replace it" };
			}

			// CAN-specific alarms (ids 10 to 15) are taken out, so none stays from a node no longer
			// linked, and added by the linked node itself, on every call.
			for (uint id = 10; id <= 15; id++) TableAlarm.RemoveIfExist(id);
			if (MyCANRectifier != null) {
				MyCANRectifier.AddToAlarmTable(BindedEqu);
			}
		}

		/// <summary>
		/// False in analog mode, so the communication alarm can only rise while a CAN node is
		/// linked and reports itself unavailable.
		/// </summary>
		public bool RectCommsLost {
			get {
				if (MyCANRectifier == null) {
					return false;
				} else {
					return !MyCANRectifier.IsAvailable;
				}
			}
		}

		public bool IsInRescueBranch {
			get {

				if (DeclaredAsRescueBranch) {
					return true;
				} else {
					if (MyCANRectifier == null) {
						return false;
					} else {
						// Until the node has detected its mode, the method returns false, so a
						// non-declared rectifier is never treated as rescue.
						if (MyCANRectifier.MyState.ModeDetected) {
							string ver = MyCANRectifier.SwInfo.ToString();
							int dpt = 0;
							// The last two characters of the software reference are parsed into
							// dpt. For example, a reference ending in "03" gives 3, which is at
							// most 4, so ModeDcDc decides; one ending in "12" leaves ModeRescue to
							// decide.
							Elements.SomeFunctions.TryParseAndWriteInt(ver.Substring(ver.Length - 2, 2), ref dpt, false, 0, 99);
							if (ver != ProxyRectifierCar.FORCED_NON_DCDC_VERSION_STRING && dpt <= DCDC_LAST_DEPOINTAGE) {
								if (MyCANRectifier.MyState.ModeDcDc) {
									return true;
								}
							} else {
								if (MyCANRectifier.MyState.ModeRescue) {
									return true;
								}
							}
						}
						return false;
					}
				}
			}
		}

		/// <summary>
		/// The table is rebuilt from scratch. The five output entries always exist, while ids from
		/// 11 upward exist only with a CAN node.
		/// </summary>
		public override void InitTableData() {
			TableData.Clear();
			new Elements.ElementData(BindedEqu, 1, CStr.Rect.OutputCurrent, CStr.Rect.Output, null, Elements.SomeEnum.Unit.Ampere,
				OutputCurrent, Elements.RecordMode.DisabledByDefault, "The current delivered by the rectifier");

			new Elements.ElementData(BindedEqu, 2, CStr.Rect.OutputPower, CStr.Rect.Output, null, Elements.SomeEnum.Unit.Watt,
				OutputPower, Elements.RecordMode.DisabledByDefault, "The power delivered by the rectifier");

			new Elements.ElementData(BindedEqu, 3, CStr.Rect.OutputVoltage, CStr.Rect.Output, null, Elements.SomeEnum.Unit.Volt,
				OutputVoltage, Elements.RecordMode.DisabledByDefault, "The output voltage of the rectifier");

			new Elements.ElementData(BindedEqu, 4, CStr.Rect.OutputCurrentMax, CStr.Rect.Output, null, Elements.SomeEnum.Unit.Ampere,
				OutputCurrentMax, Elements.RecordMode.DisabledByDefault, "The maximal current deliverable by the rectifier. This takes into account the derating for CAN capable rectifiers.");

			new Elements.ElementData(BindedEqu, 5, CStr.Rect.OutputPowerMax, CStr.Rect.Output, null, Elements.SomeEnum.Unit.Watt,
				OutputPowerMax, Elements.RecordMode.DisabledByDefault, "The maximal power deliverable by the rectifier. This takes into account the derating for CAN capable rectifiers.");

			if (MyCANRectifier != null) {
				// ++id pre-increments, so the first CAN entry gets 11, and skipped optional
				// objects leave no gap. For example, without OdVin the temperature gets id 11
				// instead of 12, and every later id shifts down by one.
				uint id = 10;
				if (MyCANRectifier.OdVin != null) {
					EdInputVoltage = new Elements.ElementData(BindedEqu, ++id, CStr.Rect.InputVoltage, CStr.Rect.Input, null, Elements.SomeEnum.Unit.Volt,
											AcInputVoltage, Elements.RecordMode.DisabledByDefault, "The rectifier AC Input voltage (For CAN capable rectifiers)") { RequLic = LicInfo.Asset };
				}
				EdTemperature = new Elements.ElementData(BindedEqu, ++id, CStr.Sensact.Temperature, CStr.Gen.General, null, Elements.SomeEnum.Unit.DegreeCelcius,
										MyCANRectifier.OdTamb, Elements.RecordMode.DisabledByDefault, "The rectifier temperature (For CAN capable rectifiers)") { RequLic = LicInfo.Asset };

				if (MyCANRectifier.OdFanspeed != null) {
					EdFanSpeed = new Elements.ElementData(BindedEqu, ++id, CStr.Rect.FanSpeed, CStr.Gen.General, null, Elements.SomeEnum.Unit.RPM,
											MyCANRectifier.OdFanspeed, Elements.RecordMode.DisabledByDefault, "The rectifier FAN Speed in RPM. (For CAN capable rectifiers)") { RequLic = LicInfo.Asset };
				}

				if (MyCANRectifier.OdPrating != null) {
					EdPowerRating = new Elements.ElementData(BindedEqu, ++id, CStr.Rect.PowerRating, CStr.Gen.General, null, Elements.SomeEnum.Unit.Percent,
											MyCANRectifier.OdPrating, Elements.RecordMode.DisabledByDefault, "The rectifier power rating (For CAN capable rectifiers)") { RequLic = LicInfo.Asset };
				}

				EdServiceTime = new Elements.ElementData(BindedEqu, ++id, CStr.Rect.ServiceTime, CStr.Gen.General, null, Elements.SomeEnum.Unit.second,
										MyCANRectifier.OdServiceTime, Elements.RecordMode.DisabledByDefault, "The rectifier total service time, in second (For CAN capable rectifiers)") { RequLic = LicInfo.Asset };

				EdThermalAging = new Elements.ElementData(BindedEqu, ++id, CStr.Rect.ThermalAgingTime, CStr.Gen.General, null, Elements.SomeEnum.Unit.second,
										MyCANRectifier.OdThermalAging, Elements.RecordMode.DisabledByDefault, "The rectifier thermal aging time, in second (For CAN capable rectifiers)") { RequLic = LicInfo.Asset };
				if (MyCANRectifier.OdEnergy != null) {
					EdConvertedEnergy = new Elements.ElementData(BindedEqu, ++id, CStr.Rect.ConvertedEnergy, CStr.Gen.General, null, Elements.SomeEnum.Unit.kJ,
											MyCANRectifier.OdEnergy, Elements.RecordMode.DisabledByDefault, "The total energy converted by the rectifier since the production. (For CAN capable rectifiers)") { RequLic = LicInfo.Asset };
				}
			}

			BindedEqu.DataIdsToDisplayInSummary = new Equipments.ListOfIds
				{
					1,
					2
				};
		}

		/// <summary>
		/// This equipment exposes no configuration entries, so the table is only emptied.
		/// </summary>
		public override void InitTableConfig() {
			TableConfig.Clear();
		}

		/// <summary>
		/// This equipment exposes no control entries, so the table is only emptied.
		/// </summary>
		public override void InitTableControl() {
			TableControl.Clear();
		}


		#endregion

		/// <summary>
		/// The entries must exist before InitAsAnalog, because InitTableData binds the data
		/// elements to these EntryFloat objects.
		/// </summary>
		public ProxyRectifierCar(Equipments.Rectifier rect)
			: base(rect) {
			this.Rect = rect;
			// The equipment is marked present and left to be removed automatically by the base
			// equipment logic once it is absent.
			this.Rect.Present = true;
			this.Rect.AutoRemoveIfAbsent = true;

			this.OutputVoltage = new EntryFloat(BindedEqu, "OutputVoltage", "F1");
			this.OutputCurrent = new EntryFloat(BindedEqu, "OutputCurrent", "F1");
			this.OutputPower = new EntryFloat(BindedEqu, "OutputPower", "F1");
			this.OutputCurrentMax = new EntryFloat(BindedEqu, "OutputCurrentMax", "F1");
			this.OutputPowerMax = new EntryFloat(BindedEqu, "OutputPowerMax", "F1");
			this.AcInputVoltage = new EntryFloat(BindedEqu, "AcInVoltage", "F1");
			InitAsAnalog();
		}

		public bool CanIsOk {
			get {
				return (MyCANRectifier != null && MyCANRectifier.IsAvailable);
			}
		}

		/// <summary>
		/// Maps the rectifier id to an AC phase from the rack size. With 6 per rack and other MCU
		/// models, id 8 gives 8%6=2, so phase 1, and id 6 gives 0, so phase 3. The two MCU0948
		/// models use fixed pairs, and ids above 6 fall back to 1. With 4 per rack, id 7 gives 3,
		/// so phase 3. Any rack size other than 3, 4 or 6 gives 1.
		/// </summary>
		private uint GetPhase() {
			uint nbRectFdz = this.ProxyDcCar.NumberRectMaxByRack;
			if (nbRectFdz == 6) {
				if (this.ProxyDcCar.McuModel == Models.PellaNors.MCU0948M4 || this.ProxyDcCar.McuModel == Models.PellaNors.MCU0948M4NG) {
					if (this.Rect.Id == 1 || this.Rect.Id == 4) {
						return 1;
					}
					if (this.Rect.Id == 2 || this.Rect.Id == 5) {
						return 2;
					}
					if (this.Rect.Id == 3 || this.Rect.Id == 6) {
						return 3;
					}
					return 1;

				} else {
					if (this.Rect.Id % nbRectFdz == 1 || this.Rect.Id % nbRectFdz == 2)
						return 1;
					if (this.Rect.Id % nbRectFdz == 3 || this.Rect.Id % nbRectFdz == 4)
						return 2;
					return 3;
				}
			} else {
				if (nbRectFdz == 4) {
					if (this.Rect.Id % nbRectFdz == 1)
						return 1;
					if (this.Rect.Id % nbRectFdz == 2)
						return 2;
					return 3;
				} else {
					if (nbRectFdz == 3) {
						if (this.Rect.Id % nbRectFdz == 1)
							return 1;
						if (this.Rect.Id % nbRectFdz == 2)
							return 2;
						return 3;
					} else {
						return 1;
					}
				}
			}
		}
		/// <summary>
		/// Suppressed during AC failure or remote off, so a rectifier without input or switched off
		/// does not also raise a DC failure.
		/// </summary>
		public bool DcFail {
			get {
				return this.AnalogDcFail && !this.AcFail && !this.RemoteOff;
			}
		}
		/// <summary>
		/// Suppressed during AC failure, so an over-temperature alarm does not appear alongside it.
		/// </summary>
		public bool Ovt {
			get {
				return this.AnalogOvt && !this.AcFail;
			}
		}

		/// <summary>
		/// True on the analog flag or on the CAN node's AC error. Otherwise a rectifier listed as
		/// declared, normal or rescue, reads as AC failure whenever CAN is unusable, including when
		/// no node is linked. An undeclared rectifier without CAN reads false.
		/// </summary>
		public bool AcFail {
			get {
				if (this.AnalogAcFail) {
					return true;
				} else {
					bool ok = this.CanIsOk;
					if (ok && this.MyCANRectifier.MyState.AcError) {
						return true;
					} else {
						if (this.ProxyDcCar.ListRectifierDeclared.Contains(this.Rect.Id) || this.ProxyDcCar.ListRectifierRescueBranchDeclared.Contains(this.Rect.Id)) {
							if (!ok) {
								return true;
							}
						}
						return false;
					}
				}
			}
		}
		public bool RemoteOff {
			get {
				// On MCU3048M6 only the CAN state counts, and an unusable CAN gives false. Other
				// models OR the analog flag, both DC system off lists and the node's flags, even
				// when the node is unavailable.
				if (this.ProxyDcCar.McuModel == Models.PellaNors.MCU3048M6) {
					if (!CanIsOk) {
						return false;
					} else {
						return this.MyCANRectifier.MyState.RemoteOff || this.MyCANRectifier.MyState.CANOff;
					}
				} else {
					return this.AnalogRemoteoff || this.ProxyDcCar.ListAutomaticRectifierOffId.Contains(this.Rect.Id) || this.ProxyDcCar.ListForcedOffRectifierWithCondition.Contains(this.Rect.Id) || (this.MyCANRectifier != null && (this.MyCANRectifier.MyState.RemoteOff || this.MyCANRectifier.MyState.CANOff));
				}
			}
		}
		/// <summary>
		/// Resolved through the rectifier's DC system on every access rather than cached.
		/// </summary>
		public ProxyDcSystemCar ProxyDcCar {
			get {
				return this.Rect.MyDCSystem.ProxyDCSystemCar;
			}
		}




		/// <summary>
		/// The analog fault flags are cleared and every table is rebuilt, so CAN-only descriptions,
		/// alarms and data appear. The model is updated last, from the node's product.
		/// </summary>
		public void LinkWithCANNodeRectifier(CanOpen.Nodes.NodeRectifierCar nodeCar) {
			this.MyCANRectifier = nodeCar;
			this.MyCANRectifier.EquipmentSimpleLink = this.Rect;
			this.AnalogAcFail = false;
			this.AnalogDcFail = false;
			InitTableDescription();
			InitTableAlarm();
			InitTableData();
			InitTableConfig();
			UpdateMyRectifierModel();
		}

		/// <summary>
		/// Leaves the previous model in place when no product is known yet.
		/// </summary>
		public void UpdateMyRectifierModel() {
			if (this.MyCANRectifier != null && this.MyCANRectifier.MyProductRect != null) {
				this.MyRectifierModel = this.MyCANRectifier.MyProductRect.rectModel;
			}
		}

		public void InitAsAnalog() {
			this.AnalogAcFail = false;	//Must be ALWAYS false !
			InitTableDescription();
			InitTableAlarm();
			InitTableData();
			InitTableConfig();
		}

		/// <summary>
		/// The argument is not read; whatever node is currently linked is dropped and the tables
		/// are rebuilt for analog mode.
		/// </summary>
		public void UnlinkWithCANNodeRectifier(CanOpen.Nodes.NodeRectifierCar nodeCar) {
			this.MyCANRectifier = null;
			this.AnalogAcFail = false;
			InitTableDescription();
			InitTableAlarm();
			InitTableData();
			InitTableConfig();
		}
		public override void RefreshSlow() {
			this.PhaseNumber = GetPhase();
			// The same alarm object is renamed, so its id and state are kept when the
			// rescue-branch state changes.
			if (this.IsInRescueBranch) {
				this.EaAcFail.NamePtr = CStr.Rect.InputFailure;
			} else {

				this.EaAcFail.NamePtr = CStr.Rect.ACFailure;
			}

			if (this.MyCANRectifier != null) {
				bool res = this.MyCANRectifier.IsAvailable;
			}

			// A remote-off command is sent only when the node's current off state differs from
			// what the DC system requires, so a matching state causes no command on each refresh.
			if (!this.ProxyDcCar.ManageRemoteWithAnalog && this.MyCANRectifier != null) {
				bool shldbeforcedoff = this.ProxyDcCar.RectifierWithIdMustBeRemoteOff(this.Rect.Id);
				if ((this.MyCANRectifier.MyState.CANOff || (this.MyCANRectifier.MyState.ModeRescue && this.MyCANRectifier.MyProductRect == Models.PellaNors.RectECOR1048TN)) != shldbeforcedoff) {
					this.MyCANRectifier.SetRectiferRemoteOff(shldbeforcedoff);
				}
			}
			if (CanIsOk && this.MyCANRectifier != null) {
				this.OutputVoltage.Value = this.MyCANRectifier.OdVout.Value;
				this.OutputCurrent.Value = this.MyCANRectifier.OdIout.Value;
				this.OutputPower.Value = this.MyCANRectifier.OdPout.Value;
				this.OutputPowerMax.Value = this.MyCANRectifier.OdPmax.Value;
				this.OutputCurrentMax.Value = this.MyCANRectifier.OdImax.Value;
				if (this.MyCANRectifier.OdVin != null) {
					this.AcInputVoltage.Value = this.MyCANRectifier.OdVin.Value;
				} else {
					// -1 marks that the node provides no input voltage reading.
					this.AcInputVoltage.Value = -1f;
				}
			} else {
				// In analog mode, power is derived from the DC output voltage and the analog
				// current, e.g. 54 V × 20 A = 1080 W.
				this.OutputVoltage.Value = this.ProxyDcCar.TheOutput.Voltage;
				this.OutputCurrent.Value = this.AnalogCurrent;
				this.OutputPower.Value = (this.OutputVoltage.Value * this.OutputCurrent.Value);
				// The nominal power of the DC system's rectifier model is used only when that
				// model is known and there is no DC failure; otherwise it is 0.
				if (this.ProxyDcCar != null && !this.DcFail && this.ProxyDcCar.TheRectifierModel != null) {
					this.OutputPowerMax.Value = this.ProxyDcCar.TheRectifierModel.NominalPower;

				} else {
					this.OutputPowerMax.Value = 0;		//In analog case : No equipment => 0kw
				}

				// The maximum current is the maximum power divided by the voltage, e.g. 3000 W /
				// 54 V ≈ 55.6 A, capped at the model's MaxCurrent when that is lower.
				float actCurrentBeforeDerating = (this.OutputPowerMax.Value / this.OutputVoltage.Value);
				if (this.ProxyDcCar.TheRectifierModel != null && actCurrentBeforeDerating > this.ProxyDcCar.TheRectifierModel.MaxCurrent) {
					this.OutputCurrentMax.Value = this.ProxyDcCar.TheRectifierModel.MaxCurrent;
				} else {
					this.OutputCurrentMax.Value = actCurrentBeforeDerating;
				}
				this.AcInputVoltage.Value = -1f;
			}
		}


	}
}
