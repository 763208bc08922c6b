using System;
using System.Runtime.CompilerServices;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.EquLinkables;
using ZalmeMex.Strings;
using ZalmeMex.Collections;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.EquLinkables.Ixdefen
{
	/// <summary>
	/// Items to expose the Ground Fault detection feature.
	/// This feature measure the current and resistance between the ground and the power lines.
	/// This allow to detect if there is a problem in the insulation of the power supply.
	/// </summary>
	public class LinkableGroundFaultDetection : LinkableCollectionWithDifferentStartId 
	{
		#region Measure

        /// <summary>
        /// Resistor Minimal measured between ground and power supply
        /// </summary>
        private readonly IEntryFloat minimumResistancePointer;

		/// <summary>
		/// Current measured between ground and power supply
		/// </summary>
		private readonly IEntryFloat currentToGroundPointer;

		#endregion

		#region Configure

		/// <summary>
		/// Minimal resistance between power supply and ground before having an alarm. 
		/// </summary>
		private readonly EntUintCf cfminimalResistorBeforeAlarm;

		/// <summary>
		/// Maximal current between power supply and ground before having an alarm.
		/// </summary>
		private readonly EntFloatCf cfMaximalGroundCurrentBeforeAlarm;

		/// <summary>
		/// Set this boolean to true if you want to enable ground fault detection.
		/// </summary>
		private readonly EntBoolCf cfActivateGroundFaultDetection;

		#endregion

        /// <summary>
        /// Detection starts disabled, with the usual thresholds of the settings' help: 20 kOhm and 5 mA.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public LinkableGroundFaultDetection(IEntryFloat minimumResistancePointer, IEntryFloat currentToGroundPointer)
            : base(CStr.CStrSensAct.GroundFaultDetection, CStr.Gen.Empty)
        {
            this.minimumResistancePointer = minimumResistancePointer;
            this.currentToGroundPointer = currentToGroundPointer;
            cfActivateGroundFaultDetection = new EntBoolCf(false);
            cfminimalResistorBeforeAlarm = new EntUintCf(20, 0, uint.MaxValue);
            cfMaximalGroundCurrentBeforeAlarm = new EntFloatCf(5f, 0f, float.MaxValue, "F1");
        }

        /// <summary>
        /// Reads the configured flag live on each call, so a change in the setting takes effect
        /// without reinitialising.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsEnabled()
        {
            return cfActivateGroundFaultDetection.Value;
        }

        /// <summary>
        /// Alarm condition: detection must be enabled, then either threshold trips it. The current
        /// is compared by magnitude, so a reading of -6 mA trips a 5 mA limit just as +6 mA does.
        /// Both comparisons include equality, so a reading exactly on a threshold already counts as
        /// a fault.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsInAlarm()
        {
            // The short-circuit on the enabled flag means the measurements are not evaluated at
            // all while detection is off.
            return cfActivateGroundFaultDetection.Value &&
                (Math.Abs(currentToGroundPointer.Value) >= cfMaximalGroundCurrentBeforeAlarm.Value ||
                minimumResistancePointer.Value <= cfminimalResistorBeforeAlarm.Value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void InitWithoutIdShifts()
        {
            // Data ids 0 and 1 and config ids 0 to 2 are separate numbering spaces per element
            // kind; keep each index stable, as it identifies the element within this collection.
            new ElementData(this, 0, CStr.Sensact.ResistanceToGround, Group, Subgroup, Unit.KiloOhm, minimumResistancePointer, RecordMode.DisabledByDefault, "Measurement of the resistance between ground and power alimentation. If this value is too low, there is probably an insulation problem or measurement system conflit. Check you installation.");


            new ElementData(this, 1, CStr.Sensact.CurrentToGround, Group, Subgroup, SomeEnum.Unit.mAmpere, currentToGroundPointer, RecordMode.DisabledByDefault, "Measurement of the current between ground and power alimentation. If this value is too high, there is probably an insulation problem or measurement system conflit. Check you installation.");

            new Elements.ElementConfig(this, 0, CStr.Sensact.GroundFaultDetectionEnabled, SomeEnum.Unit.NoneBool, cfActivateGroundFaultDetection, "Activate the ground fault detection system. Be carefull, ground current can kill.");

            new Elements.ElementConfig(this, 1, CStr.Sensact.MinimalGroundResistanceBeforeAlarm, Unit.KiloOhm, cfminimalResistorBeforeAlarm, "Minimal resistance between ground and power lines before having an alarm. Usually this value is 20 kOhms. Be carefull, ground current can kill.");

            new Elements.ElementConfig(this, 2, CStr.Sensact.MaximalGroundCurrentBeforeAlarm, SomeEnum.Unit.mAmpere, cfMaximalGroundCurrentBeforeAlarm, "Maximal ground current measured in mA before having an alarm. Usually this value is 5 mA. Be carefull, ground current can kill.");
            
            // The alarm uses IsInAlarm as its condition delegate, so it is re-evaluated against
            // the current values rather than a snapshot.
            Elements.ElementAlarm alarm = new Elements.ElementAlarm(this, 0, CStr.Sensact.GroundFaultAlarm, Group, Subgroup, SomeEnum.SeverityType.Major, SomeFunctions.DefaultConvertSeverityTypeToLevel( SomeEnum.SeverityType.Major) , IsInAlarm , "A gound fault has been detected. The insulation to the ground is not as good as expected by your configuration. This could be caused by a default of by another ground fault measurement device. Please check your wiring. Be carefull, ground current can kill.");
            // The condition must hold for the set delay before the alarm is raised and be gone for
            // the clear delay before it is cleared, which filters short spikes in the measurement.
            alarm.DelaySet = 60;
            alarm.DelayClear = 20;
		} 
	}
}
