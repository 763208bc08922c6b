/*
 * Decides whether one battery low voltage disconnector must be open and pushes that decision into
 * up to three LvdInfo records, one per LVD type. UpdateWithVoltage turns the battery voltage and
 * DC operating mode into MustBeOpen, and the operator open and close controls set ForceOpen.
 * Either setter runs UpdateState, which gives each record its target state and its feedback. The
 * feedback comes from the bound equipment's alarm table when the record names an alarm.
 * InitWithoutIdShifts publishes the state, an alarm, the disconnect voltage and delay settings,
 * and the two operator controls.
 */
using System;
using ZalmeMex.Collections;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.Features.Strings;
using ZalmeMex.CStr;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Equipments;
using System.Collections.Generic;
using ZalmeMex.Abstractions;

namespace ZalmeMex.Devices.CanOpen.Landatra.Dc
{
    public class LinkableLvd : LinkableCollectionWithDifferentStartId
    {
        public uint Id;

        /// <summary>
        /// One slot per LVD type, filled by UpdateLvdInfo; any slot may stay null, and every reader
        /// checks for that.
        /// </summary>
        private LvdInfo _lvdInfoStd;
        private LvdInfo _lvdInfoLatchOpen;
        private LvdInfo _lvdInfoLatchClose;

        /// <summary>
        /// _mustBeOpen comes from the voltage logic and _forceOpen from the operator controls; the
        /// LVD is opened when either one is true.
        /// </summary>
        private bool _mustBeOpen;
        private bool _forceOpen;

        public bool MustBeOpen
        {
            get { return _mustBeOpen; }
            // UpdateState runs on every assignment, even when the value is unchanged, so the
            // records follow each voltage update.
            set
            {
                _mustBeOpen = value;
                UpdateState();
            }
        }

        /// <summary>
        /// Flags only the latch records whose target is currently open, so they are handled again
        /// as if their target had just changed.
        /// </summary>
        public void ForceLatchRefresh()
        {
            if (_lvdInfoLatchOpen != null && _lvdInfoLatchOpen.MustBeInOpenState)
            {
                _lvdInfoLatchOpen.MustBeEnabledHasChanged = true;
            }
            if (_lvdInfoLatchClose != null && _lvdInfoLatchClose.MustBeInOpenState)
            {
                _lvdInfoLatchClose.MustBeEnabledHasChanged = true;
            }
        }

        public bool ForceOpen
        {
            get { return _forceOpen; }
            set
            {
                // UpdateState must run before ForceLatchRefresh, because the refresh reads the
                // MustBeInOpenState value that UpdateState has just recomputed for the new force
                // value.
                _forceOpen = value;
                UpdateState();
                ForceLatchRefresh();
            }
        }

        /// <summary>
        /// UpdateState reads the open feedback alarms from this equipment's TableAlarm, so it must
        /// be non-null whenever a record has a non-zero AlarmIdForOpenFeedback.
        /// </summary>
        Equipment _bindedEquipment;

        public ElementAlarm Ea;
        private ElementConfig _ecLvdDisconnectVoltage;
        private ElementConfig _ecLvdDisconnectDelay;
        private ElementControl _ecoOpenTheLvd;
        private ElementControl _ecoCloseTheLvd;

        public float LvdDisconectVoltage;
        public uint LvdDisconnectedDelaySeconds;

        /// <summary>
        /// The LVD of number id of the DC system equ (the equipment whose alarm table gives the
        /// open feedback); no group or subgroup text (its callers give none).
        /// </summary>
        public LinkableLvd(uint id, Equipment equ) : base(null, null)
        {
            Id = id;
            _bindedEquipment = equ;
        }

        /// <summary>
        /// Outside mains failure the LVD always closes; during mains failure it opens below the
        /// threshold and applies 5 V of hysteresis before it recloses.
        /// </summary>
        public void UpdateWithVoltage(float batteryVoltage, EDcOperatingMode dcOperatingMode)
        {
            if (dcOperatingMode != EDcOperatingMode.MainsFailure)
            {
                MustBeOpen = false;
                return;
            }

            if (batteryVoltage < LvdDisconectVoltage)
            {
                MustBeOpen = true;
                return;
            }

            if (_mustBeOpen) // If the LVD is currently open, we don't reclose it if the battery voltage is only slightly above the min volt
            {
                // Example with LvdDisconectVoltage 42: while open, a battery at 45 V keeps it open
                // because 45 < 47, and it recloses only from 47 V upward.
                if (batteryVoltage < LvdDisconectVoltage + 5.0f)
                {
                    MustBeOpen = true;
                    return;
                }
            }

            MustBeOpen = false;
        }

        public void UpdateState()
        {
            List<LvdInfo> ListLvdInfo = new List<LvdInfo>();

            if (_lvdInfoStd != null)
                ListLvdInfo.Add(_lvdInfoStd);
            if (_lvdInfoLatchClose != null)
                ListLvdInfo.Add(_lvdInfoLatchClose);
            if (_lvdInfoLatchOpen != null)
                ListLvdInfo.Add(_lvdInfoLatchOpen);

            foreach (var lvdInfo in ListLvdInfo)
            {
                // A latch-close record is driven inverted: its target is open only while neither
                // the voltage logic nor the operator asks the LVD to open.
                if (lvdInfo.MyLvdType == LvdInfo.LvdType.LatchClose) // for latch remote close type
                {
                    lvdInfo.MustBeInOpenState = !_mustBeOpen && !_forceOpen;
                }
                else
                {
                    lvdInfo.MustBeInOpenState = _mustBeOpen || _forceOpen;
                }

                if (lvdInfo.AlarmIdForOpenFeedback == 0) // just indicate the theorical state
                {
                    lvdInfo.EnabledFeedback = lvdInfo.MustBeInOpenState;
                }
                else
                {
                    // A missing alarm id is handled in the else branch, so indexing TableAlarm
                    // here only happens for ids it contains.
                    if (_bindedEquipment.TableAlarm.Contains(lvdInfo.AlarmIdForOpenFeedback))
                    {
                        lvdInfo.EnabledFeedback = _bindedEquipment.TableAlarm[lvdInfo.AlarmIdForOpenFeedback].IsOn; // indicate the actual state of the Lvd
                    }
                    else
                    {
                        lvdInfo.EnabledFeedback = lvdInfo.MustBeInOpenState; // if the alarm is not there, no way to know the open feedback
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the slot matching the record's type without calling UpdateState, so the new
        /// record gets its target state at the next MustBeOpen or ForceOpen assignment.
        /// </summary>
        public void UpdateLvdInfo(LvdInfo info)
        {
            switch (info.MyLvdType)
            {
                case LvdInfo.LvdType.Std:
                    _lvdInfoStd = info;
                    break;

                case LvdInfo.LvdType.LatchOpen:
                    _lvdInfoLatchOpen = info;
                    break;

                case LvdInfo.LvdType.LatchClose:
                    _lvdInfoLatchClose = info;
                    break;
            }
        }

        /// <summary>
        /// True when any present record reports an alarm; false when all slots are null.
        /// </summary>
        public bool LvdAlarm
        {
            get
            {
                return ((_lvdInfoStd != null && _lvdInfoStd.Alarm) ||
                        (_lvdInfoLatchOpen != null && _lvdInfoLatchOpen.Alarm) ||
                        (_lvdInfoLatchClose != null && _lvdInfoLatchClose.Alarm)); 
            }
        }

        protected override void InitWithoutIdShifts()
        {
            // Reports only the voltage decision: 1/"Open" or 0/"Closed"; it ignores ForceOpen.
            new ElementData(this, 0, StrPtrWithParams.New(CStrDcSys.LvdXState, Id), Unit.NoneNumber, () => ((MustBeOpen) ? "Open" : "Closed"), () => (MustBeOpen) ? 1 : 0, RecordMode.DisabledByDefault, "The state of the LVD/PLD");
            Ea = new ElementAlarm(this, 0, StrPtrWithParams.New(CStrDcSys.LvdxAlarm, Id), SomeEnum.SeverityType.Major, 3, (() => LvdAlarm), "The battery Low Voltage Disconnector is open.");
            new ElementData(this, 0, StrPtrWithParams.New(CStrDcSys.LvdXState, Id), CStrGeneric.LowVoltageDisconnect, null , Unit.NoneString, () => { string lvdState;
			if (_mustBeOpen) {
				lvdState = "Opened";
			} else {
				if (Ea.IsOn) lvdState = "Cannot Close";
				else lvdState = "Closed";
			}
			// Forcing overrides the voltage-based text, so a forced LVD reads "Forced Opened" even
			// when the voltage logic would also open it.
			string state = _forceOpen ? "Forced Opened" : lvdState;
			return state;}, () => { int lvdState;
			// Numeric codes in priority order: 2 forced open, 1 opened by low voltage, 3 closed
			// but the alarm Ea is on, 0 closed.
			if (_forceOpen) {
				lvdState = 2;
			} else if (_mustBeOpen) {
				lvdState = 1;
			} else {
				lvdState = Ea.IsOn ? 3 : 0;
			}
			return lvdState; }, RecordMode.DisabledByDefault, "Actual state of the LVD");

            // Shown with two decimals; a written value is kept only if it parses to a float from 0
            // to 600.
            _ecLvdDisconnectVoltage = new ElementConfig(this, 0, CStrGeneric.Voltage, Unit.Volt,
                    () => LvdDisconectVoltage.ToString("F2", StringMgr.TheNumberFormat),
                    (value) => ProxyEquipment.TrySet(value.TryParseAndWriteFloat(ref LvdDisconectVoltage, 0.0f, 600.0f)),
                    @"The dc bus voltage under which the battery must be disconnected of the bus. This allows preserving the battery life. The load will be unpowered. " +
                    @"This value has to be lower than the Battery test end voltage (CF70)", SomeFunctions.Range(LvdDisconectVoltage, 0, 600));

            // Written values are kept only if they parse to a whole number of seconds from 0 to
            // 60.
            _ecLvdDisconnectDelay = new ElementConfig(this, 1, CStrGeneric.OpeningDelay, Unit.Second,
                () => LvdDisconnectedDelaySeconds.ToString(StringMgr.TheCultureInfo),
                (value) => ProxyEquipment.TrySet(value.TryParseAndWriteUInt(ref LvdDisconnectedDelaySeconds, 0, 60)),
                @"The delay in second before disconnecting the battery if the dc bus voltage is under the configured disconnected voltage. This avoids disconnection during a low bus transient." , SomeFunctions.Range(1, 0, 60));

            // The open and close controls only set or clear ForceOpen; the voltage decision in
            // MustBeOpen is left unchanged.
            _ecoOpenTheLvd = ElementControl(0, CStrDcSys.OpenTheLvd, Group, Subgroup, (a) => { ForceOpen = true; return SomeEnum.SetValueCode.CommandExecuted; },
                @"Try to open the LVD. It could not work if the LVD is electronic, and the request will be canceled after 15 sec.", null);

            _ecoCloseTheLvd = ElementControl(1, CStrDcSys.CloseTheLvd, Group, Subgroup, (a) => { ForceOpen = false; return SomeEnum.SetValueCode.CommandExecuted; },
                @"The LVD must be closed", null);
        }
    }
}
