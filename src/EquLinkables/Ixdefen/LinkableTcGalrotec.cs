/*
 * Models one track circuit as a collection of description, data, alarm, configuration and control
 * elements, and grades its received voltage into an alarm state. A caller passes a GalrotecInfo to
 * RefreshRxAlarms on each sample. That method turns the raw voltage into Vmes and resolves the
 * partner circuit from LinkedId. Every IntegrationTime samples it also compares Vmes with the
 * shared advanced thresholds and SeuilB to set State. The State setter may replace an alarm B or C
 * with the partner's state, and the alarm elements built in InitWithoutIdShifts read State through
 * AlarmA to AlarmD and TxAlarm.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;

using ZalmeMex.CanOpen;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.Equipments;
using ZalmeMex.Monitoring;
using ZalmeMex.Strings;
using ZalmeMex.Collections;
using ZalmeMex.Features.Strings;
using ZalmeMex.WebSrv.Content.HtmlV2;

namespace ZalmeMex.EquLinkables.Ixdefen
{
	/// <summary>
	/// The members of this collection are the elements created in InitWithoutIdShifts, and
	/// GetHighestSeverityActiveAlarm walks them by enumerating this.
	/// </summary>
	public class LinkableTcGalrotec : LinkableCollectionWithSameStartId
	{
	    private readonly CompasGlobals _compasGlobals;

		/// <summary>
		/// Display strings for the modes, in the same order as TcMode; they are the choice list of
		/// EcMode and are matched by TcModeFromString.
		/// </summary>
		public static string[] AllModes;
		/// <summary>
		/// Circuit number: it names every element, is refused as its own link target, and offsets
		/// the occupancy alarm key in CvStatus.
		/// </summary>
		public uint Id;
		/// <summary>
		/// Number of the partner circuit, 0 when unlinked; SetLinkedId keeps both partners pointing
		/// at each other.
		/// </summary>
		public int LinkedId;

		/// <summary>
		/// Resolved from LinkedId at the start of each RefreshRxAlarms; when it is null the State
		/// setter applies no substitution.
		/// </summary>
		public LinkableTcGalrotec LinkedTcGalrotec;
		public EntBoolDelegate DiPointer;
	    /// <summary>
	    /// Raw received voltage; readings above 30000 become -1, both in Vmes and when a reference
	    /// is stored.
	    /// </summary>
	    private readonly OdEntUInt _voltage;
	    /// <summary>
	    /// The input value that counts as a Tx fault; TxAlarm compares DiPointer.Value against it.
	    /// </summary>
	    public bool NormallyClosed;

		public enum TcMode
		{
			TxRx,
			Tx,
			Rx,
			Disabled
		}

		public enum TcState
		{
			Ok,
			AlarmA,
			AlarmB,
			AlarmC,
			AlarmBusy,
			AlarmD
		}

		/// <summary>
		/// Defaults to TxRx, the first enum member; Tx and Disabled skip Rx grading and report
		/// status as --.
		/// </summary>
		public TcMode Mode;

		public EntStringCf TcCode;
		public EntUintCf TcLength;
		public EntUintCf TcFreq;
		/// <summary>
		/// Per-circuit level that chooses between the upper and lower grading branches in
		/// RefreshRxAlarms; starts at 0.
		/// </summary>
		public EntUintCf SeuilB;
		public EntStringCf TcInes;
		public EntStringCf TcTechPost;
		/// <summary>
		/// Minutes a circuit may stay AlarmBusy before RefreshRxAlarms raises it to AlarmD.
		/// </summary>
		public EntUintCf DeltaTminutes;
		/// <summary>
		/// Grading runs once every this many valid samples; it starts at 1, and the modulo in
		/// RefreshRxAlarms needs a nonzero value.
		/// </summary>
		public EntUintCf IntegrationTime;
		/// <summary>
		/// When false, CvStatus reports -- whatever the mode.
		/// </summary>
		public EntBoolCf TcStatusEnabled;

		// REM : TC Reference voltage
		public int RefRxVoltage;
		public DateTime DatetimeRefRxVoltage;
		public string RefOperatorName;

		public ElementDescription EdName;
		public ElementDescription EdCode;
		public ElementDescription EdLength;
		public ElementDescription EdFreq;
		public ElementDescription EdTechPost;
		public ElementDescription EdInes;
		public ElementData EdRxVoltage;
		public ElementData EdTxLevel;
		public ElementData EdTcStatus;
		public ElementData EdRefRxVoltage;
		public ElementData EdDateRefRxVoltage;
		public ElementData EdOperatorRefVoltage;
		public ElementAlarm EaTx;
		public ElementAlarm EaAlA;
		public ElementAlarm EaAlB;
		public ElementAlarm EaAlC;
		public ElementAlarm EaAlD;

		public ElementConfig EcTcStatusEnabled;
	    public ElementConfig EcMode;
		public ElementConfig EcSeuilB;
		public ElementConfig EcDeltaTminutes;
		public ElementConfig EcLinkedId;
		public ElementControl EcStoreRxVoltage;
		public ElementControl EcTcSetTcAlarmsDelays;

		public static string[] Frequencies;
		public static string[] Codes;

		// (0 à 12)
		public static string[] LkTc;

		private TcState _state;
		/// <summary>
		/// Tick at which _state last changed; StateDurationInMs measures from it.
		/// </summary>
		private int _tickLastChangeState;
		/// <summary>
		/// Counts valid samples; RefreshRxAlarms grades only when this count is a multiple of
		/// IntegrationTime.
		/// </summary>
		private int _counterSecond;

		[MethodImpl(MethodImplOptions.NoInlining)]
		static LinkableTcGalrotec()
		{
			AllModes = new[] {CStr.Specific.TxRx.Str, CStr.Specific.Tx.Str, CStr.Specific.Rx.Str, CStr.Gen.Disabled.Str};
			// Choice list offered by EdFreq.
			Frequencies = new[] {"0", "1600", "1900", "2200", "2500", "2800", "3100", "3400", "3700"};
			// Codes[0] is the default code set by the constructor.
			Codes = new[] {"?", "AB", "CD", "EF"};
			// Choices for EcLinkedId; SetLinkedId treats 0 as unlinking.
			LkTc = new[] {"0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "10", "11", "12"};
		}

		/// <summary>
		/// Track circuit id of the ADIO SP0151 (1 to 12), read from its digital input and its received
		/// voltage. Its settings start empty: no code, length, frequency or thresholds, status
		/// monitoring off, and an integration time of one sample.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public LinkableTcGalrotec(CompasGlobals compasGlobals, uint id, EntBoolDelegate diPointer, OdEntUInt voltage)
			: base(CStr.Specific.TrackCircuitsConfiguration, StrPtrWithParams.New(StrPtr.New("TC {0}"), id))
		{
			_compasGlobals = compasGlobals;
			Id = id;
			DiPointer = diPointer;
			_voltage = voltage;
			TcCode = new EntStringCf(Codes[0]);
			TcLength = new EntUintCf(0, 0, uint.MaxValue);
			TcFreq = new EntUintCf(0, 0, uint.MaxValue);
			SeuilB = new EntUintCf(0, 0, uint.MaxValue);
			TcInes = new EntStringCf("");
			TcTechPost = new EntStringCf("");
			DeltaTminutes = new EntUintCf(0, 0, uint.MaxValue);
			IntegrationTime = new EntUintCf(1, 1, uint.MaxValue);
			TcStatusEnabled = new EntBoolCf(false);
		}

		/// <summary>
		/// Time spent in the current state, taken from the cached tick count; writes that leave
		/// State unchanged do not restart it.
		/// </summary>
		public uint StateDurationInMs
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (uint)(CompasStaticVars.CachedTickCount - _tickLastChangeState); }
		}

		public TcState State
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _state; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				TcState v = value;
				// When linked, a request for alarm B or C is replaced by the partner's current
				// state whenever the partner's Vmes is below the busy threshold. Example: with a
				// busy threshold of 200 and a partner at Vmes 100 in AlarmBusy, an AlarmC request
				// stores AlarmBusy.
				if (LinkedTcGalrotec != null)
				{
					if (value == TcState.AlarmB || value == TcState.AlarmC)
					{
						if (LinkedTcGalrotec.Vmes < NodeExtensionAdioSp0151.AdvTcConfig.ThresholdTcBusy.Value)
							v = LinkedTcGalrotec.State;
					}
				}
				// The change tick only moves on a real change, so repeated AlarmBusy writes let
				// StateDurationInMs keep growing toward the AlarmD delay.
				if (v != _state)
				{
					_tickLastChangeState = CompasStaticVars.CachedTickCount;
					_state = v;
				}
			}
		}

	    /// <summary>
	    /// Last received voltage as an int, or -1 when the raw value exceeds 30000; the partner's
	    /// State setter also reads it.
	    /// </summary>
	    public int Vmes;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IStrPtr TcModeToString(TcMode tracCircuitMode)
		{
			// Any value outside the three active modes is shown as Disabled.
			switch (tracCircuitMode)
			{
				case TcMode.TxRx: return CStr.Specific.TxRx;
				case TcMode.Rx: return CStr.Specific.Rx;
				case TcMode.Tx: return CStr.Specific.Tx;
				default: return CStr.Gen.Disabled;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public TcMode TcModeFromString(string t)
		{
			// Exact string comparison; any other text, including null, falls back to Disabled.
			if (t == CStr.Specific.TxRx.Str) return TcMode.TxRx;
			if (t == CStr.Specific.Rx.Str) return TcMode.Rx;
			if (t == CStr.Specific.Tx.Str) return TcMode.Tx;
		    
            return TcMode.Disabled;
		}


		/// <summary>
		/// These predicates are the conditions of EaAlA to EaAlD; AlarmBusy has no alarm element of
		/// its own.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool AlarmA()
		{
			return State == TcState.AlarmA;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool AlarmB()
		{
			return State == TcState.AlarmB;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool AlarmC()
		{
			return State == TcState.AlarmC;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool AlarmD()
		{
			return State == TcState.AlarmD;
		}

		private string CvStatus
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Status is only reported for circuits with an Rx side and with status monitoring
				// enabled.
				if (Mode == TcMode.Tx || Mode == TcMode.Disabled || !TcStatusEnabled.Value) return "--";
				switch (NodeExtensionAdioSp0151.AdvTcConfig.TheFreeOccupiedSource)
				{
					case LinkableTcGalrotecAdvancedConfig.FreeOccupiedSource.ADIO7:
				    {
                        // With the ADIO7 source, the state comes from the site's sensor group
                        // keyed 3, at alarm key 70 + Id (Id 4 reads key 74); a missing group or
                        // alarm falls through to --.
                        if (!_compasGlobals.Site.DicoOfSensorsAndActuators.ContainsKey(3)) break;
				        var sensorsAndActuators = _compasGlobals.Site.DicoOfSensorsAndActuators[3];
				        ElementAlarm alarmOccupied = sensorsAndActuators.TableAlarm.GetByKeyNullIfNotFound(70u + Id);
                        if (alarmOccupied == null) break;
                        if (alarmOccupied.IsOn) return "Occupied";
                        return "Free";
					}
					case LinkableTcGalrotecAdvancedConfig.FreeOccupiedSource.VoltageThreshold:
                    {
                        // Below the free/occupied threshold counts as occupied. Example: with a
                        // threshold of 500, Vmes 300 reads Occupied and 500 reads Free.
                        return Vmes < NodeExtensionAdioSp0151.AdvTcConfig.ThresholdFreeOccupiedStatus.Value ? "Occupied" : "Free";
				    }
					default:
						return "--";
				}
				return "--";
			}
		}


		/// <summary>
		/// Gives EdTxLevel its numeric form of a bool.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static float BoolAsFloat(bool bo)
		{
			return bo ? 1.0f : 0.0f;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ElementAlarm GetHighestSeverityActiveAlarm()
		{
			SomeEnum.SeverityType highestSeverity = SomeEnum.SeverityType.None;
			ElementAlarm alarmWithHighestSeverity = null;
			foreach (var o in this)
			{
				ElementAlarm a = o as ElementAlarm;
				if (a != null && a.IsOn && a.SeverityType > highestSeverity)
				{
					highestSeverity = a.SeverityType;
					alarmWithHighestSeverity = a;
				}
			}
			return alarmWithHighestSeverity;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private SomeEnum.SetValueCode SetLinkedId(string value)
		{
			// This seed is overwritten only by a successful parse, which accepts 0 through 12.
			uint writtenValue = 99;
			if (SomeFunctions.TryParseAndWriteUInt(value, ref writtenValue, 0, 12))
			{
				// Rewriting the current partner succeeds without changing anything.
				if (writtenValue == LinkedId) return SomeEnum.SetValueCode.Ok;
				GalrotecInfo ai = new GalrotecInfo(_compasGlobals);
				// A circuit cannot be linked to itself.
				if (writtenValue == Id) return SomeEnum.SetValueCode.InvalidData;
				// Zero unlinks both sides; if the current partner cannot be found, nothing changes
				// and the call fails.
				if (writtenValue == 0)
				{
					var linked = ai.GetTcWithId(LinkedId);
					if (linked == null) return SomeEnum.SetValueCode.InvalidData;
					linked.LinkedId = 0;
					LinkedId = 0;
					return SomeEnum.SetValueCode.Ok;
				}
				// A new partner must exist and be free, and the previous partner is then released.
				// Example: with 2 linked to 5, setting 2 to a free 7 leaves 5 unlinked and 2 and 7
				// pointing at each other.
				LinkableTcGalrotec otherPrevious = ai.GetTcWithId(LinkedId);
				LinkableTcGalrotec a = ai.GetTcWithId((int) writtenValue);
				if (a == null) return SomeEnum.SetValueCode.InvalidData;
				if (a.LinkedId == 0)
				{
					if (otherPrevious != null) otherPrevious.LinkedId = 0;
					a.LinkedId = (int) Id;
					LinkedId = (int) writtenValue;
					return SomeEnum.SetValueCode.Ok;
				}
				// A target already linked elsewhere is refused rather than taken over.
				return SomeEnum.SetValueCode.InvalidData;
			}
			return SomeEnum.SetValueCode.InvalidData;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool TxAlarm()
		{
			// A Tx fault needs the input to equal NormallyClosed and the mode to drive Tx.
			return (DiPointer.Value == NormallyClosed) && (Mode == TcMode.TxRx || Mode == TcMode.Tx);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateSubGroup(string value)
		{
			// Subgroup doubles as the circuit name that EdName reads and writes.
			Subgroup = StrPtr.GetUpdatedIfDifferent(value, Subgroup);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void InitWithoutIdShifts()
		{
			EdName = new ElementDescription(this, 0, StrPtrWithParams.New(CStr.Specific.ReferenceX, Id),
				() => Subgroup.Str,
				value =>
				{
					UpdateSubGroup(value);
					return SomeEnum.SetValueCode.Ok;
				},
				"The name of the track circuit (linked to the subgroup). TC x by default.");
			EdFreq = new ElementDescription(this, 1, StrPtrWithParams.New(CStr.Specific.FrequencyX, Id), TcFreq,
				"The frequency of the track circuit.") {Unit = SomeEnum.Unit.Hertz, MyGetArrayOfAvailableArguments = () => Frequencies};
			EdCode = new ElementDescription(this, 2, StrPtrWithParams.New(CStr.Specific.CodeX, Id), TcCode, "The coding of the track circuit (AB,CD or EF)")
			{
				MyGetArrayOfAvailableArguments = () => Codes
			};
			EdLength = new ElementDescription(this, 3, StrPtrWithParams.New(CStr.Specific.LengthX, Id), TcLength,
				"The length of the track circuit") {Unit = Unit.Meter};
			EdTechPost = new ElementDescription(this, 6, StrPtrWithParams.New(CStr.Specific.TechPostX, Id), TcTechPost,
				"The Technical Post of the track circuit") {Unit = SomeEnum.Unit.None};
			EdInes = new ElementDescription(this, 7, StrPtrWithParams.New(CStr.Specific.InesIdX, Id), TcInes,
				"The INES/RIAM ID of the track circuit") {Unit = SomeEnum.Unit.None};


			// Rx data publishes Vmes, so out-of-range readings appear as -1.
			EdRxVoltage = new ElementData(this, 0, StrPtrWithParams.New(CStr.Specific.CvXRxVoltage, Id), SomeEnum.Unit.mVolt, () => Vmes.ToString(CultureInfo.InvariantCulture), () => Vmes, RecordMode.EnabledByDefault, "The actual measured voltage, on RX");
			// The Tx level is the inverse of the digital input: 1 when DiPointer is false.
			EdTxLevel = new ElementData(this, 1, StrPtrWithParams.New(CStr.Specific.CvXTxLevel, Id), SomeEnum.Unit.None, () => BoolAsFloat(!DiPointer.Value).ToString(CultureInfo.InvariantCulture), () => BoolAsFloat(!DiPointer.Value), RecordMode.EnabledByDefault, "The state of the TX, 1 or 0") {DataType = CStr.DataTypes.Binary};
	        EdTcStatus = new ElementData(this, 2, StrPtrWithParams.New(CStr.Specific.Status, Id), SomeEnum.Unit.None, () => CvStatus, () => 0, RecordMode.EnabledByDefault, "--, Free or Occupied") {DataType = CStr.DataTypes.Binary};
	        // Restoring a saved reference accepts -1 through 30000, the same range
	        // EcStoreRxVoltage produces.
	        EdRefRxVoltage = new ElementData(this, 5, StrPtrWithParams.New(CStr.Specific.CvXRefRxVoltage, Id), SomeEnum.Unit.mVolt, () => RefRxVoltage.ToString(CultureInfo.InvariantCulture), () => RefRxVoltage, RecordMode.DisabledByDefault, "The reference measured voltage, at a certain date, by an operator") {FctInitState = astring => SomeFunctions.TryParseAndWriteInt(astring, ref RefRxVoltage, true, -1, 30000) ? SomeEnum.SetValueCode.Ok : SomeEnum.SetValueCode.InvalidData};
	        // Written with the sortable "s" pattern and read back through
	        // TryParseAndWriteDateTime.
	        EdDateRefRxVoltage = new ElementData(this, 6, StrPtrWithParams.New(CStr.Specific.CvXDatetimeRefRxVoltage, Id), SomeEnum.Unit.None, () => DatetimeRefRxVoltage.ToString("s"), null, RecordMode.DisabledByDefault, "The Date and Time of the reference measured voltage")
	        {
		        FctInitState = astring => SomeFunctions.TryParseAndWriteDateTime(astring, ref DatetimeRefRxVoltage) ? SomeEnum.SetValueCode.Ok : SomeEnum.SetValueCode.InvalidData
	        };
	        EdOperatorRefVoltage = new ElementData(this, 7, StrPtrWithParams.New(CStr.Specific.CvXOpeatorRefRxVoltage, Id), SomeEnum.Unit.None, () => RefOperatorName, null, RecordMode.DisabledByDefault, "The operator name who stored the reference measured voltage") { FctInitState = astring => { RefOperatorName = astring; return SomeEnum.SetValueCode.Ok; } };

			// Every alarm starts with zero set and clear delays and is linked to the name and Rx
			// voltage elements; EcTcSetTcAlarmsDelays changes all five together.
			EaTx = new ElementAlarm(this, 0, StrPtrWithParams.New(CStr.Specific.CvXTxAlarm, Id), SomeEnum.SeverityType.Major, 0, TxAlarm, "The Tx alarm"){DelayClear = 0, DelaySet = 0};
			EaTx.LinkWithElement(this.EdName);
			EaTx.LinkWithElement(this.EdRxVoltage);
			EaAlA = new ElementAlarm(this, 1, StrPtrWithParams.New(CStr.Specific.CvXRxAlarmA, Id), SomeEnum.SeverityType.Major, 0, AlarmA, "Level A Rx Alarm"){DelayClear = 0, DelaySet = 0};
			EaAlA.LinkWithElement(this.EdName);
			EaAlA.LinkWithElement(this.EdRxVoltage);
			EaAlB = new ElementAlarm(this, 2, StrPtrWithParams.New(CStr.Specific.CvXRxAlarmB, Id), SomeEnum.SeverityType.Minor, 0, AlarmB, "Level B Rx Alarm"){DelayClear = 0, DelaySet = 0};
			EaAlB.LinkWithElement(this.EdName);
			EaAlB.LinkWithElement(this.EdRxVoltage);
			EaAlC = new ElementAlarm(this, 3, StrPtrWithParams.New(CStr.Specific.CvXRxAlarmC, Id), SomeEnum.SeverityType.Major, 0, AlarmC, "Level C Rx Alarm"){DelayClear = 0, DelaySet = 0};
			EaAlC.LinkWithElement(this.EdName);
			EaAlC.LinkWithElement(this.EdRxVoltage);
			EaAlD = new ElementAlarm(this, 4, StrPtrWithParams.New(CStr.Specific.CvXRxAlarmD, Id), SomeEnum.SeverityType.Warning, 0, AlarmD, "Level D Rx Alarm"){DelayClear = 0, DelaySet = 0};
			EaAlD.LinkWithElement(this.EdName);
			EaAlD.LinkWithElement(this.EdRxVoltage);

			// Writes go through TcModeFromString, so unknown text becomes Disabled and the call
			// still reports Ok.
			EcMode = new ElementConfig(this, 0, StrPtrWithParams.New(CStr.Specific.TrackCircuitModeX, Id), Group, Subgroup
				, SomeEnum.Unit.None
				, () => TcModeToString(Mode).Str
				, value =>
				{
					Mode = TcModeFromString(value);
					return SomeEnum.SetValueCode.Ok;
				}
				, "Allows to select what is cabled and should be monitored by the controller", "Tx/Rx,Tx,Rx,Disabled") { GetArrayOfChoices = () => AllModes };
			EcSeuilB = new ElementConfig(this, 1, StrPtrWithParams.New(CStr.Specific.CircuitDeVoieXControlLevelValue, Id), SomeEnum.Unit.mVolt, SeuilB, "Control Level Value");
			EcDeltaTminutes = new ElementConfig(this, 3, StrPtrWithParams.New(CStr.Specific.CircuitDeVoieXDDelay, Id), SomeEnum.Unit.minute, DeltaTminutes, "TC Delay Time for TC Occupied Alarm (D)");

			// Reads show 0 when unlinked; writes go through SetLinkedId, which updates the partner
			// too.
			EcLinkedId = new ElementConfig(this, 4, StrPtrWithParams.New(CStr.Specific.CircuitDeVoieXLink, Id), Group, Subgroup
				, SomeEnum.Unit.None
				, () => LinkedId.ToString(CultureInfo.InvariantCulture)
				, SetLinkedId, "Allows to define a link between two TC. The relation is bidirectionnal.", "")
			{
				GetArrayOfChoices = () => LkTc
			};

			EcTcStatusEnabled = new ElementConfig(this, 8, StrPtrWithParams.New(CStr.Specific.TcStatusEnabled, Id), SomeEnum.Unit.None, TcStatusEnabled, "Allows to enable the monitoring of TC status with ADIO7");

			// Takes the reference from the raw _voltage at command time, not from Vmes, with the
			// same above-30000-to--1 rule; the operator name is the command argument.
			EcStoreRxVoltage = new ElementControl(this, 5, StrPtrWithParams.New(CStr.Specific.TcSaveRxVoltageAsReference, Id), Group, Subgroup, operatorName =>
			{
				DatetimeRefRxVoltage = CompasStaticVars.CachedNow;
				RefOperatorName = operatorName;
				RefRxVoltage = _voltage.Value <= 30000 ? (int)_voltage.Value : -1;
				return SomeEnum.SetValueCode.CommandExecuted;
			}, "", true, () => "operator");

			// The wizard link carries the control's path and id, plus the circuit name from
			// EdName.
			EcStoreRxVoltage.Wizard = new HtmlV2Wizards.WizardInfo(HtmlV2Wizards.WizardPages.GalrotecRefStoreWizard, () => "path=" + EcStoreRxVoltage.Equip.FullPath + "/control_table/" + EcStoreRxVoltage.Id + "&TC=" + EdName.ValueString);

		    // Accepts 0 through 60 and applies it as the set and clear delay of all five alarms;
		    // the value shown is EaAlA's set delay.
		    EcTcSetTcAlarmsDelays = new ElementControl(this, 8, StrPtrWithParams.New(CStr.Specific.TcSetTCAlarmsDelays, Id), Group, Subgroup, value =>
			{
				int intValue = 0;
				if (!SomeFunctions.TryParseAndWriteInt(value, ref intValue, false, 0, 60)) return SomeEnum.SetValueCode.InvalidData;
				EaAlA.DelaySet = intValue; EaAlB.DelaySet = intValue; EaAlC.DelaySet = intValue; EaAlD.DelaySet = intValue; EaTx.DelaySet = intValue;
				EaAlA.DelayClear = intValue; EaAlB.DelayClear = intValue; EaAlC.DelayClear = intValue; EaAlD.DelayClear = intValue; EaTx.DelayClear = intValue;
				return SomeEnum.SetValueCode.CommandExecuted;
			}, "", true, () => EaAlA.DelaySet.ToString(CultureInfo.InvariantCulture));

		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RefreshRxAlarms(GalrotecInfo galrotecInfo)
		{
	        // Invalid samples neither count toward integration nor change Vmes or State.
	        if (!this._voltage.Valid) return;
            _counterSecond++;
		    if (_voltage.Value > 30000)
                Vmes = -1;
            else
                Vmes = (int)_voltage.Value;

		    // The link must be resolved before grading, because the State setter reads
		    // LinkedTcGalrotec.
		    if (this.LinkedId == 0)
                this.LinkedTcGalrotec = null;
		    else
		    {
		        // Resolved on every call, so a link changed through SetLinkedId takes effect on
		        // the next sample.
		        this.LinkedTcGalrotec = galrotecInfo.GetTcWithId(this.LinkedId);
            }
			// Example: with IntegrationTime 3, samples 3, 6 and 9 are graded, while Vmes and the
			// link still refresh on every valid sample.
			if ((_counterSecond % IntegrationTime.Value) != 0) return;

			// Circuits without an Rx side are forced to Ok.
			if (Mode == TcMode.Disabled || Mode == TcMode.Tx)
			{
				State = TcState.Ok;
			}
			else
			{
                // Example thresholds: A at 3000, SeuilB at 1200, C at 800 and busy at 300. Then
                // 3500 gives AlarmA, 1500 gives Ok, 1000 gives AlarmB, 500 gives AlarmC, and 200
                // enters busy handling.
                if (Vmes > NodeExtensionAdioSp0151.AdvTcConfig.ThresholdOvervoltageA.Value)
                    State = TcState.AlarmA;
                else if (Vmes > this.SeuilB.Value)
                {
                    if (Vmes > NodeExtensionAdioSp0151.AdvTcConfig.ThresholdCriticalC.Value)
                        State = TcState.Ok;
                    else
                        State = TcState.AlarmC;
                }
                else
                {
                    if (Vmes > NodeExtensionAdioSp0151.AdvTcConfig.ThresholdCriticalC.Value)
                        State = TcState.AlarmB;
                    else
                    {
                        if (Vmes > NodeExtensionAdioSp0151.AdvTcConfig.ThresholdTcBusy.Value)
                            State = TcState.AlarmC;
                        else
                        {
                            // Once reached, AlarmD holds while Vmes stays at or below the busy
                            // threshold, instead of dropping back to AlarmBusy and restarting the
                            // timer.
                            if (State != TcState.AlarmD)
                            {
                                State = TcState.AlarmBusy;
                                // AlarmBusy is written first and only restarts the timer on entry.
                                // Example: DeltaTminutes 5 gives 300000 ms, so AlarmD is set on
                                // the first graded busy sample more than five minutes after
                                // entering AlarmBusy.
                                if (StateDurationInMs > (DeltaTminutes.Value * 1000 * 60))
                                    State = TcState.AlarmD;
                            }
                        }
                    }
                }
            }
        }
	}
}
