/*
 * Models one track circuit with a transmit (Tx) and/or receive (Rx) side. It publishes its
 * settings, measurements, alarms, configs and controls as elements of the collection, and turns
 * the received voltage into a TcState that drives the alarms. The constructor binds the digital Tx
 * input and the CANopen voltage entry by Id, and InitWithoutIdShifts then builds the elements
 * around those entries. RefreshRxAlarms copies the voltage into Vmes, re-resolves the linked track
 * circuit from LinkedId, and periodically classifies the voltage against thresholds. The State
 * setter can substitute the linked circuit's state, which ties two linked instances together.
 */
using System;
using System.Globalization;
using ZalmeMex.Collections;
using ZalmeMex.CStr;
using ZalmeMex.Elements;
using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.Entry;
using ZalmeMex.Equipments;
using ZalmeMex.Features.CanOpen.OdEntries;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.Time;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Features.Specific.Galrotec
{
    public class LinkableTcGalrotec : LinkableCollectionWithSameStartId
    {
        /// <summary>
        /// Gives access to the site's sensor and actuator dictionary for CvStatus, and is passed to
        /// GalrotecInfo when links are looked up.
        /// </summary>
        private readonly CompasGlobals   _compasGlobals;
        
        // misc
		public static string[]	AllModes;
		/// <summary>
		/// Identifies this track circuit. It is used in element names, in the digital-input key, as
		/// CANopen subindex Id - 1, as an offset into the ADIO alarm keys, and as the value a
		/// partner stores in its LinkedId.
		/// </summary>
		public uint				Id;
		/// <summary>
		/// Holds 0 when unlinked, otherwise the Id of the partner circuit. SetLinkedId keeps both
		/// sides in step.
		/// </summary>
		public int				LinkedId;
		/// <summary>
		/// Holds the partner object resolved from LinkedId on every valid RefreshRxAlarms call, or
		/// null when LinkedId is 0. The State setter reads it.
		/// </summary>
		public LinkableTcGalrotec	LinkedTcGalrotec;
        
        
        /// <summary>
        /// Holds the digital Tx input. When it equals NormallyClosed, TxAlarm is raised, and its
        /// negation is published as the Tx level.
        /// </summary>
        public EntBoolCfDelegateK DiPointer;

        // rx input
        private readonly OdEntUInt _voltage;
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
        #region States

        /// <summary>
        /// Maps each mode to its display string. Any value outside the four modes also yields the
        /// disabled string.
        /// </summary>
        public Features.Strings.IStrPtr TcModeToString(TcMode tracCircuitMode)
        {
            switch (tracCircuitMode)
            {
                case TcMode.Disabled: return CStrApi.Disabled;
                case TcMode.TxRx: return CStrSpecAlst.TxRx;
                case TcMode.Tx: return CStrSpecAlst.Tx;
                case TcMode.Rx: return CStrSpecAlst.Rx;
                default: return CStrApi.Disabled;
            }
        }

        /// <summary>
        /// Reverses TcModeToString by comparing against the same string objects' text. Any string
        /// that matches none of TxRx, Rx or Tx, including the disabled text, gives Disabled.
        /// </summary>
        public TcMode TcModeFromString(string t)
        {
            if (t == CStrSpecAlst.TxRx.Str) { return TcMode.TxRx; }
            if (t == CStrSpecAlst.Rx.Str) { return TcMode.Rx; }
            if (t == CStrSpecAlst.Tx.Str) { return TcMode.Tx; }
            return TcMode.Disabled;
        }



    






		public TcMode               Mode;    
		public EntStringCf          TcCode;      // AB,CD,EF
		public EntUintCfK           TcLength;    // m
		public EntUintCfK           TcFreq;      // Hz
		public EntUintCfK           SeuilB;      // mV
		public EntStringCf          TcInes;
		public EntStringCf          TcTechPost;
		public EntUintCf            TcKtx;
		public EntUintCf            TcKrx;	
		public EntUintCfK           DeltaTminutes; // Delta T in minutes
		public EntUintCfK           IntegrationTime;
		public EntBoolCf            TcStatusEnabled; // Enables TC status monitoring with ADIO
		/// <summary>
		/// Holds the stored reference voltage in mV, where -1 marks an out-of-range reading. Both
		/// the store control and the init path keep it within -1 to 30000.
		/// </summary>
		public int                  RefRxVoltage;
        public EntDateTime          DatetimeRefRxVoltage;
        public EntUInt              RefKtx;
        public EntUInt              RefKrx;
        public String               RefOperatorName;

        public ElementDescription   EdName;
        public ElementDescription   EdCode;
        public ElementDescription   EdLength;
        public ElementDescription   EdFreq;
        public ElementDescription   EdTechPost;
        public ElementDescription   EdInes;
        public ElementDescription   EdKtx;
        public ElementDescription   EdKrx;
        public ElementData          EdRxVoltage;
        public ElementData          EdTxLevel;
        public ElementData          EdTcStatus;
        public ElementData          EdRefRxVoltage;
        public ElementData          EdDateRefRxVoltage;
        public ElementData          EdOperatorRefVoltage;
        public ElementData          EdRefKtx;
        public ElementData          EdRefKrx;
        public ElementAlarm         EaTx;
        public ElementAlarm         EaAlA;
        public ElementAlarm         EaAlB;
        public ElementAlarm         EaAlC;
        public ElementAlarm         EaAlD;
        public ElementConfig        EcTcStatusEnabled;
        public ElementConfig        EcMode;
        public ElementConfig        EcSeuilB;
        public ElementConfig        EcDeltaTminutes;
        public ElementConfig        EcLinkedId;
        public ElementControl       EcStoreRxVoltage;
        public ElementControl       EcTcSetTcAlarmsDelays;

    
        /// <summary>
        /// These predicates are passed to the Rx alarms as their conditions, so each alarm is on
        /// exactly while State holds the matching value.
        /// </summary>
        public bool AlarmA() { return State == TcState.AlarmA; }
		public bool AlarmB() { return State == TcState.AlarmB; }
		public bool AlarmC() { return State == TcState.AlarmC; }
		public bool AlarmD() { return State == TcState.AlarmD; }

		#endregion

		#region TcStatus

		/// <summary>
		///     Returns a string representing the TC status:
		/// "Free" if the TC is Rx and free, "Occupied" is the TC is Rx and occupied, "--" for error values.
		/// </summary>
		private string CvStatus
		{
			// Reports "--" when the mode has no Rx side or status monitoring is off. Otherwise it
			// uses the configured source: either an ADIO7 alarm or a comparison of Vmes with a
			// threshold.
			get
			{
				// Values are known only for Rx and Tx/Rx TCs and if the status of the TC is enabled
                if (Mode == TcMode.Tx || Mode == TcMode.Disabled || TcStatusEnabled.Value == false)
                    return "--";

				if (AdvTcConfig.TheFreeOccupiedSource == LinkableTcGalrotecAdvancedConfig.FreeOccupiedSource.AdioAlarms)
				{
					// The ADIO7 unit may be absent from the site. In that case the method falls
					// through to "--" instead of throwing on the dictionary lookup.
					if (_compasGlobals.Site.DicoOfSensorsAndActuators.ContainsKey((uint) CSAList.SensorsActuatorsKeys.Adio7))
					{
						var adio7 = _compasGlobals.Site.DicoOfSensorsAndActuators[(uint) CSAList.SensorsActuatorsKeys.Adio7];

						// Each circuit uses the alarm at TC1_IN1 + Id. For example, Id 3 reads the
						// key three places after TC1_IN1.
						var alarm = adio7.TableAlarm.GetByKeyNullIfNotFound((uint) NodeExtensionAdioSp0151.AdioAlarms.TC1_IN1 + Id);

						if (alarm != null)
						{
							if (alarm.IsOn == true)
								return "Occupied";
							else
								return "Free";
						}
					}
				}
				else if (AdvTcConfig.TheFreeOccupiedSource == LinkableTcGalrotecAdvancedConfig.FreeOccupiedSource.VoltageThreshold)
				{
					// A low voltage means the circuit is occupied. With a threshold of 200, Vmes
					// 150 gives "Occupied" and Vmes 200 gives "Free".
					if (Vmes.Value < (long) AdvTcConfig.ThresholdFreeOccupiedStatus.Value)
						return "Occupied";
					else
						return "Free";
				}

				return "--";
			}
		}

		#endregion

		#region Helpers

		public static float BoolAsFloat(bool bo)
		{
			return bo ? 1 : 0;
		}

		#endregion

		#region Alarms

		/// <summary>
		///     Returns the highest severity currently active alarm.
		/// </summary>
		public ElementAlarm GetHighestSeverityActiveAlarm()
		{
			SeverityType highestSeverityFnd = SeverityType.None;
			ElementAlarm highestActiveAlarm = null;

			// Walks every element of this collection and keeps only the alarms that are on.
			foreach (var item in this)
			{
				var ealarm = item as ElementAlarm;

				if (ealarm == null || ealarm.IsOn == false)
					continue;

				// Strict comparison means the first alarm met wins a severity tie. Alarms whose
				// severity is not above None are never returned, so the result is null when none
				// qualify.
				if (ealarm.SeverityType > highestSeverityFnd)
				{
					highestSeverityFnd = ealarm.SeverityType;
					highestActiveAlarm = ealarm;
				}
			}

			return highestActiveAlarm;
		}

		#endregion

		#region LinkedId

		/// <summary>
		/// Applies a new link Id from a config string and keeps the link bidirectional. Both this
		/// circuit and the partner store each other's Id, and any previous partner is reset to 0.
		/// </summary>
		private SetValueCode SetLinkedId(string value)
		{
			uint linkId = 99;

			// The bounds 0 and 12 match the LkTc choices. A parse failure skips everything and
			// returns InvalidData.
			if (SomeFunctions.TryParseAndWriteUInt(value, ref linkId, 0, 12))
			{
				// Setting the current value again is accepted without touching either side.
				if (linkId == (uint)LinkedId)
					return SetValueCode.Ok;

				var galrotecInfo = new GalrotecInfo(_compasGlobals);

				// We can't be linked to ourself
				if (linkId == Id)
					return SetValueCode.InvalidData;

				// Unlink
				if (linkId == 0)
				{
					// Unlinking needs the old partner to be found, so that its LinkedId can be
					// cleared together with this one.
					var oldLinkedTcGalrotec = galrotecInfo.GetTcWithId(LinkedId);

					if (oldLinkedTcGalrotec == null)
						return SetValueCode.InvalidData;

					oldLinkedTcGalrotec.LinkedId = 0;
					LinkedId = 0;

					return SetValueCode.Ok;
				}

				// The old partner is looked up before the new one is checked, so it can be
				// released only once the new link is known to be possible.
				var oldLinkedTc = galrotecInfo.GetTcWithId(LinkedId);
				var wantedTc = galrotecInfo.GetTcWithId((int)linkId);

				if (wantedTc == null)
					return SetValueCode.InvalidData;

				// Only a free target is accepted. For example, if circuit 2 is already linked to
				// 5, a request from 4 to link to 2 returns InvalidData and changes nothing.
				if (wantedTc.LinkedId == 0)
				{
					if (oldLinkedTc != null)
						oldLinkedTc.LinkedId = 0;

					wantedTc.LinkedId = (int) Id;
					LinkedId = (int)linkId;

					return SetValueCode.Ok;
				}
				return SetValueCode.InvalidData;
			}

			return SetValueCode.InvalidData;
		}

		#endregion

        public readonly EntInt     Vmes;
        /// <summary>
        /// Raised in TxRx and Tx modes only, when the input equals the NormallyClosed level. With
        /// NormallyClosed true, an input of true raises it.
        /// </summary>
        private bool       TxAlarm() { return DiPointer.Value == NormallyClosed && (Mode == TcMode.TxRx || Mode == TcMode.Tx); }


        #region SubGroup

        public void UpdateSubGroup(string value)
        {
            Subgroup = Features.Strings.StrPtr.GetUpdatedIfDifferent(value, Subgroup);
        }

        #endregion

        #region Init

        /// <summary>
        /// Creates every element against the entries bound in the constructor. Ids are numbered per
        /// element kind, so description, data, alarm, config and control ids may repeat across
        /// kinds.
        /// </summary>
        protected override void InitWithoutIdShifts()
        {
            #region Elements
            {
                EdName = new ElementDescription(
                    this, 0u, 
                    StrPtrWithParams.New(CStrSpecAlst.ReferenceX, Id), 
                    () => Subgroup.Str, 
                    value => { UpdateSubGroup(value); return SetValueCode.Ok; }, 
                    "The name of the track circuit (linked to the subgroup). TC x by default.");

                EdFreq = new ElementDescription(
                    this, 1u, 
                    StrPtrWithParams.New(CStrSpecAlst.FrequencyX, Id), 
                    TcFreq, 
                    "The frequency of the track circuit.")
                    { Unit = Unit.Hertz, GetArrayOfChoices = () => Frequencies };

                EdCode = new ElementDescription(
                    this, 2u, 
                    StrPtrWithParams.New(CStrSpecAlst.CodeX, Id), 
                    TcCode, 
                    "The coding of the track circuit (AB,CD or EF)")
                    { GetArrayOfChoices = () => Codes };

                EdLength = new ElementDescription(
                    this, 3u, 
                    StrPtrWithParams.New(CStrSpecAlst.LengthX, Id), 
                    TcLength, 
                    "The length of the track circuit")
                    { Unit = Unit.Meter };

                EdTechPost = new ElementDescription(
                    this, 6u, 
                    StrPtrWithParams.New(CStrSpecAlst.RiamTechnoPostX, Id), 
                    TcTechPost, 
                    "The RIAM Technical Post of the track circuit")
                    { Unit = Unit.None };

                EdInes = new ElementDescription(
                    this, 7u, 
                    StrPtrWithParams.New(CStrSpecAlst.InesIdX, Id), 
                    TcInes, 
                    "The INES ID of the track circuit")
                    { Unit = Unit.None };

                EdKtx = new ElementDescription(
                    this, 8u, 
                    StrPtrWithParams.New(CStrSpecAlst.KtxIdX, Id), 
                    TcKtx, 
                    "");

                EdKrx = new ElementDescription(
                    this, 9u, 
                    StrPtrWithParams.New(CStrSpecAlst.KrxIdX, Id), 
                    TcKrx, 
                    "");

                EdRxVoltage = new ElementData(
                    this, 0u, 
                    StrPtrWithParams.New(CStrSpecAlst.CvXRxVoltage, Id), 
                    Unit.MilliVolt, 
                    Vmes, 
                    RecordMode.EnabledByDefault, 
                    "The actual measured voltage, on RX")
                    { InDashboardDefault = true };

                // Shows the inverted Tx input as 1 or 0, both as text and as a numeric value.
                EdTxLevel = new ElementData(
                    this, 1u, 
                    StrPtrWithParams.New(CStrSpecAlst.CvXTxLevel, Id), 
                    Unit.None, 
                    () => BoolAsFloat(!DiPointer.Value).ToString(CultureInfo.InvariantCulture), 
                    () => BoolAsFloat(!DiPointer.Value), 
                    RecordMode.EnabledByDefault, 
                    "The state of the TX, 1 or 0")
                    { DataType = InternalDataTypes.Binary };

                EdTcStatus = new ElementData(
                    this, 2u, 
                    StrPtrWithParams.New(CStrSpecAlst.Status, Id), 
                    Unit.None, 
                    () => CvStatus, 
                    () => 0, 
                    RecordMode.EnabledByDefault, 
                    "--, Free or Occupied")
                    { DataType = InternalDataTypes.Binary };

                // FctInitState restores the reference from saved text within -1 to 30000.
                // Out-of-range or unparsable text returns InvalidData.
                EdRefRxVoltage = new ElementData(
                    this, 5u, 
                    StrPtrWithParams.New(CStrSpecAlst.CvXRefRxVoltage, Id), 
                    Unit.MilliVolt, 
                    () => RefRxVoltage.ToString(CultureInfo.InvariantCulture), 
                    () => RefRxVoltage, 
                    RecordMode.DisabledByDefault, 
                    "The reference measured voltage, at a certain date, by an operator")
                    { FctInitState = value => SomeFunctions.TryParseAndWriteInt(value, ref RefRxVoltage, true, -1, 30000)
                                                        ? SetValueCode.Ok
                                                        : SetValueCode.InvalidData };

                EdDateRefRxVoltage = new ElementData(
                    this, 6u, 
                    StrPtrWithParams.New(CStrSpecAlst.CvXDatetimeRefRxVoltage, Id), 
                    Unit.None, 
                    DatetimeRefRxVoltage, 
                    RecordMode.DisabledByDefault, 
                    "The Date and Time of the reference measured voltage")
                    { FctInitState = value => DatetimeRefRxVoltage.InitFromString(value) };

                EdOperatorRefVoltage = new ElementData(
                    this, 7u,
                    StrPtrWithParams.New(CStrSpecAlst.CvXOpeatorRefRxVoltage, Id), 
                    Unit.None, 
                    () => RefOperatorName, 
                    null, 
                    RecordMode.DisabledByDefault, 
                    "The operator name who stored the reference measured voltage")
                    { FctInitState = value => { RefOperatorName = value; return SetValueCode.Ok; } };

                // The Ktx and Krx references are parsed into a local first, so a rejected value
                // outside 0 to 40 leaves the stored reference unchanged.
                EdRefKtx = new ElementData(
                    this, 8u, 
                    StrPtrWithParams.New(CStrSpecAlst.CvXRefKtx, Id), 
                    Unit.NoneNumber, 
                    RefKtx, 
                    RecordMode.DisabledByDefault, 
                    "")
                    { FctInitState = value =>
                        {
                            uint k = 0;
                            if (SomeFunctions.TryParseAndWriteUInt(value, ref k, 0, 40))
                            {
                                RefKtx.Value = k;
                                return SetValueCode.Ok;
                            }
                            return SetValueCode.InvalidData;
                        } };

                EdRefKrx = new ElementData(
                    this, 9u, 
                    StrPtrWithParams.New(CStrSpecAlst.CvXRefKrx, Id), 
                    Unit.NoneNumber, 
                    RefKrx, 
                    RecordMode.DisabledByDefault, 
                    "")
                    { FctInitState = value =>
                        {
                            uint k = 0;
                            if (SomeFunctions.TryParseAndWriteUInt(value, ref k, 0, 40))
                            {
                                RefKrx.Value = k;
                                return SetValueCode.Ok;
                            }
                            return SetValueCode.InvalidData;
                        } };
            }
            #endregion

            #region Alarms
            // The Tx alarm and the four Rx alarms start with zero set and clear delays until
            // EcTcSetTcAlarmsDelays changes them.
            EaTx = new ElementAlarm(
                this, 0u, 
                StrPtrWithParams.New(CStrSpecAlst.CvXTxAlarm, Id), 
                SeverityType.Major, 0, 
                TxAlarm, 
                "The Tx alarm")
                { DelayClear = 0, DelaySet = 0 };

            // Linking to the name and Rx voltage lets an alarm carry the circuit's name and the
            // measured voltage. The same pair is linked to every alarm below.
            EaTx.LinkWithElement(EdName);
            EaTx.LinkWithElement(EdRxVoltage);

            EaAlA = new ElementAlarm(
                this, 1u, 
                StrPtrWithParams.New(CStrSpecAlst.CvXRxAlarmA, Id), 
                SeverityType.Major, 0,
                AlarmA, 
                "Level A Rx Alarm")
                { DelayClear = 0, DelaySet = 0 };

            EaAlA.LinkWithElement(EdName);
            EaAlA.LinkWithElement(EdRxVoltage);

            EaAlB = new ElementAlarm(
                this, 2u, 
                StrPtrWithParams.New(CStrSpecAlst.CvXRxAlarmB, Id), 
                SeverityType.Minor, 0, 
                AlarmB, 
                "Level B Rx Alarm")
                { DelayClear = 0, DelaySet = 0 };

            EaAlB.LinkWithElement(EdName);
            EaAlB.LinkWithElement(EdRxVoltage);

            EaAlC = new ElementAlarm(
                this, 3u, 
                StrPtrWithParams.New(CStrSpecAlst.CvXRxAlarmC, Id), 
                SeverityType.Major, 0,
                AlarmC, 
                "Level C Rx Alarm")
                { DelayClear = 0, DelaySet = 0 };

            EaAlC.LinkWithElement(EdName);
            EaAlC.LinkWithElement(EdRxVoltage);

            EaAlD = new ElementAlarm(
                this, 4u, 
                StrPtrWithParams.New(CStrSpecAlst.CvXRxAlarmD, Id), 
                SeverityType.Warning, 0, 
                AlarmD, 
                "Level D Rx Alarm")
                { DelayClear = 0, DelaySet = 0 };

            EaAlD.LinkWithElement(EdName);
            EaAlD.LinkWithElement(EdRxVoltage);
            #endregion

            #region Configs
            {
                // The setter always returns Ok, because TcModeFromString maps unknown text to
                // Disabled instead of rejecting it.
                EcMode = new ElementConfig(
                    this, 0u, 
                    StrPtrWithParams.New(CStrSpecAlst.TrackCircuitModeX, Id), 
                    Group, Subgroup, 
                    Unit.None, 
                    () => TcModeToString(Mode).Str, 
                    value => { Mode = TcModeFromString(value); return SetValueCode.Ok; }, 
                    "Allows to select what is cabled and should be monitored by the controller", 
                    "Tx/Rx,Tx,Rx,Disabled")
                    { GetArrayOfChoices = () => AllModes };

                EcSeuilB = new ElementConfig(
                    this, 1u, 
                    StrPtrWithParams.New(CStrSpecAlst.CircuitDeVoieXControlLevelValue, Id), 
                    Unit.MilliVolt, 
                    SeuilB, 
                    "Control Level Value");

                EcDeltaTminutes = new ElementConfig(
                    this, 3u, 
                    StrPtrWithParams.New(CStrSpecAlst.CircuitDeVoieXdDelay, Id), 
                    Unit.Minute, 
                    DeltaTminutes, 
                    "TC Delay Time for TC Occupied Alarm (D)");

                // The choices 0 to 12 come from LkTc. Writes go through SetLinkedId, which can
                // refuse a link.
                EcLinkedId = new ElementConfig(
                    this, 4u, 
                    StrPtrWithParams.New(CStrSpecAlst.CircuitDeVoieXLink, Id), 
                    Group, Subgroup, 
                    Unit.None, 
                    () => LinkedId.ToString(CultureInfo.InvariantCulture), 
                    SetLinkedId, 
                    "Allows to define a link between two TC. The relation is bidirectionnal.", "")
                    { GetArrayOfChoices = () => LkTc };

                EcTcStatusEnabled = new ElementConfig(
                    this, 8u, 
                    StrPtrWithParams.New(CStrSpecAlst.TcStatusEnabled, Id), 
                    Unit.None, 
                    TcStatusEnabled, 
                    "Allows to enable the monitoring of TC status with ADIO7");

                // The control's string argument is stored as the operator name. The current time,
                // voltage and Ktx/Krx settings are snapshotted together as the new references.
                EcStoreRxVoltage = ElementControl(5u, StrPtrWithParams.New(CStrSpecAlst.TcSaveRxVoltageAsReference, Id), Group, Subgroup, value =>
                {
                    DatetimeRefRxVoltage.Value = TimeMgr.CachedNow;
                    RefOperatorName = value;
                    // Applies the same above-30000 → -1 rule as RefreshRxAlarms, so the reference
                    // and Vmes stay comparable.
                    RefRxVoltage = _voltage.Value > 30000 ? -1 : (int)_voltage.Value;

                    RefKrx.Value = TcKrx.Value;
                    RefKtx.Value = TcKtx.Value;
                    return SetValueCode.CommandExecuted;
                }, "", InternalStr.New("operator"));

                // The wizard address is built when it is requested. It therefore uses the current
                // equipment path and the circuit name at that moment.
                EcStoreRxVoltage.Wizard = new WizardInfo(WizardPages.GalrotecRefStoreWizard, () => "path=" + EcStoreRxVoltage.Equip.FullPath + "/control_table/" + EcStoreRxVoltage.Id + "&TC=" + EdName.ValueString);

                // Must be assigned before the next control is created, because that control takes
                // it as its displayed value. It reports the level A set delay as representative of
                // all five alarms.
                _entEaAlADelaySet = new EntIntDelegate(() => EaAlA.DelaySet);

                EcTcSetTcAlarmsDelays = ElementControl(8u, StrPtrWithParams.New(CStrSpecAlst.TcSetTcAlarmsDelays, Id), Group, Subgroup, value =>
                {
                    int delay = 0;
                    // Accepts 0 to 60. The value is applied as both set and clear delay to the Tx
                    // alarm and all four Rx alarms, so they stay uniform.
                    if (SomeFunctions.TryParseAndWriteInt(value, ref delay, false, 0, 60) == false)
                        return SetValueCode.InvalidData;

                    EaAlA.DelaySet = delay;
                    EaAlB.DelaySet = delay;
                    EaAlC.DelaySet = delay;
                    EaAlD.DelaySet = delay;
                    EaTx.DelaySet = delay;

                    EaAlA.DelayClear = delay;
                    EaAlB.DelayClear = delay;
                    EaAlC.DelayClear = delay;
                    EaAlD.DelayClear = delay;
                    EaTx.DelayClear = delay;

                    return SetValueCode.CommandExecuted;
                }, "", _entEaAlADelaySet);
            }
            #endregion
        }

        #endregion

        #region Frequencies

        public static string[] Frequencies = {"0", "1600", "1900", "2200", "2500", "2800", "3100", "3400", "3700"};

        #endregion

        #region Codes

        public static string[] Codes = { "?", "AB", "CD", "EF" };

        #endregion

        #region AllModes

        /// <summary>
        /// Builds the mode choices from the same strings that TcModeToString returns and
        /// TcModeFromString compares, so each choice read back maps to its mode.
        /// </summary>
        static LinkableTcGalrotec()
        {
            AllModes = new[] { CStrSpecAlst.TxRx.Str, CStrSpecAlst.Tx.Str, CStrSpecAlst.Rx.Str, CStrApi.Disabled.Str };
        }

        #endregion

        #region Possible Linked Tc

        /// <summary>
        /// "0" stands for no link. The other entries are the Ids that SetLinkedId may accept.
        /// </summary>
        public static string[] LkTc = { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "10", "11", "12" };

        #endregion

        #region StateDurationInMs

        /// <summary>
        /// Elapsed time since State last changed value, computed from the cached tick count.
        /// Writing the same state again does not reset it.
        /// </summary>
        public uint StateDurationInMs
        {
            get { return (uint) (TimeMgr.CachedTickCount - _tickLastChangeState); }
        }

        #endregion

        private int _tickLastChangeState;
        private int _counterSecond;

        #region State

        private TcState _state;

        public TcState State
        {
            get { return _state; }

            // The linked circuit's state replaces AlarmB or AlarmC only while its own Vmes is
            // below the busy threshold. It takes whatever State that circuit last computed.
            set
            {
                // If value is AlarmB or AlarmC and the linked TC is occupied (approaching train),
                // we take the state of the linked TC.
                var newState = value;

                if (LinkedTcGalrotec != null)
                {
                    if (value == TcState.AlarmB || value == TcState.AlarmC)
                    {
                        // Example: with a busy threshold of 100, a partner at Vmes 60 holding
                        // AlarmBusy turns this circuit's AlarmC into AlarmBusy. A partner at Vmes
                        // 250 leaves AlarmC in place.
                        if (LinkedTcGalrotec.Vmes.Value < AdvTcConfig.ThresholdTcBusy.Value)
                            newState = LinkedTcGalrotec.State;
                    }
                }

                // The tick is recorded only on a real change. This lets the AlarmBusy → AlarmD
                // timing measure continuous occupancy.
                if (newState != _state)
                {
                    _tickLastChangeState = TimeMgr.CachedTickCount;
                    _state = newState;
                }
            }
        }

        #endregion

        /// <summary>
        /// Binds the hardware entries from the Id alone. Elements are created later in
        /// InitWithoutIdShifts and depend on these entries.
        /// </summary>
        public LinkableTcGalrotec(CompasGlobals compasGlobalsCi, uint id)
        {
            _compasGlobals = compasGlobalsCi;
            Id = id;

            // Keyed by Id, which the creator gives, as it is known before construction.
            DiPointer = entrySite.SyBoolCfDictWithFunc.GetEntPointer(GalrotecKey.TcInput(Id), EntryPointerMode.CreateNew, () => false);

            // The voltage is read from a CANopen object dictionary entry at index 0x2600 with
            // subindex Id - 1, so circuit 1 reads subindex 0.
            _voltage = CoFactory.GetOdEntUInt(0x2600, (byte) (Id - 1), "TC " + Id + " Voltage Rx", ObjAccess.Both, 0, 0x1000);
        }

        #region Refresh Alarms

        /// <summary>
        /// Runs the periodic Rx evaluation, using galrotecInfo to resolve the linked circuit. The
        /// thresholds are checked in order from highest to lowest voltage, and the first match sets
        /// State.
        /// </summary>
        public void RefreshRxAlarms(GalrotecInfo galrotecInfo)
        {
            // Without a valid reading, nothing is updated and the counter does not advance, so
            // Vmes keeps its last value.
            if (_voltage.Valid == false)
                return;

            // Vmes and the link are refreshed on every valid call. The state is evaluated only
            // when this count is a multiple of IntegrationTime: with 5, on calls 5, 10, 15 and so
            // on.
            _counterSecond++;

            // Readings above 30000 are stored as -1. That value sits below any positive threshold,
            // so it is classed as busy.
            if (_voltage.Value > 30000)
                Vmes.Value = -1;
            else
            	Vmes.Value = (int)_voltage.Value;

            if (LinkedId == 0)
            {
                LinkedTcGalrotec = null;
            }
            else
            {
                LinkedTcGalrotec = galrotecInfo.GetTcWithId(LinkedId);
            }

            // We check voltage every IntegrationTime seconds
            if (_counterSecond % IntegrationTime.Value != 0)
                return;

            // Without an Rx side, the state is forced to Ok, so none of the Rx alarms can be on.
            if (Mode == TcMode.Disabled || Mode == TcMode.Tx)
            {
                State = TcState.Ok;
                return;
            }

            // Overvoltage is tested first, so it wins over every lower band.
            if (Vmes.Value > AdvTcConfig.ThresholdOvervoltageA.Value)
            {
                State = TcState.AlarmA;
                return;
            }

            // Above the control level, the voltage counts as normal if it is also above the
            // critical level. Otherwise it is AlarmC. Example: with SeuilB 500 and critical 300,
            // Vmes 600 gives Ok.
            if (Vmes.Value > SeuilB.Value)
            {
                if (Vmes.Value > AdvTcConfig.ThresholdCriticalC.Value)
                {
                    State = TcState.Ok;
                    return;
                }

                State = TcState.AlarmC;
                return;
            }

            // Reached only when Vmes is at or below SeuilB. With the numbers above, Vmes 400 gives
            // AlarmB.
            if (Vmes.Value > AdvTcConfig.ThresholdCriticalC.Value)
            {
                State = TcState.AlarmB;
                return;
            }

            // Between the busy and critical levels the state is AlarmC. With busy 100 and critical
            // 300, Vmes 200 gives AlarmC.
            if (Vmes.Value > AdvTcConfig.ThresholdTcBusy.Value)
            {
                State = TcState.AlarmC;
                return;
            }

            // At or below the busy level, AlarmD holds until the voltage rises again. Otherwise
            // the state enters or stays in AlarmBusy, which the setter does not reset.
            if (State != TcState.AlarmD)
            {
                State = TcState.AlarmBusy;

                // Escalates after DeltaTminutes of continuous busy. With 2 minutes the limit is
                // 120000 ms, and reaching it needs an evaluation after that time.
                if (StateDurationInMs > DeltaTminutes.Value * 1000 * 60)
                {
                    State = TcState.AlarmD;
                    return;
                }
            }
        }

        #endregion

        /// <summary>
        /// Exposes the level A set delay to EcTcSetTcAlarmsDelays and is created inside
        /// InitWithoutIdShifts.
        /// </summary>
        private EntIntDelegate _entEaAlADelaySet;
    }
}
