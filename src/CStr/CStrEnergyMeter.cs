/*
 * Defines the shared text entries for energy-meter settings and readings as static readonly
 * fields. Every field is declared with a null initializer and then given its real value in the
 * static constructor. Because C# runs static field initializers before the static constructor
 * body, the null is overwritten before the constructor finishes. The line-voltage labels V12, V23
 * and V31 come from InternalStr rather than StrPtr.
 */
using ZalmeMex.Features.Strings;

namespace ZalmeMex.CStr
{
	public static class CStrEnergyMeter
	{
		/// <summary>
		/// Assigns every field once, when the class is first used. Readonly fields can be set only
		/// here or in their initializers, so a new entry must be declared below and assigned here,
		/// or it stays null.
		/// </summary>
		static CStrEnergyMeter()
		{
				// Texts holding {0} are templates in composite-format style, so whatever formats
				// them must supply that one argument. The other entries are fixed text.
				EnergyMeterXPulseCounterPointer			                 = StrPtr.New("Energy Meter {0} Pulse Counter Pointer");
				EnergyMeterXCounterSetFunctionPointer		             = StrPtr.New("Energy Meter {0} Counter Set Function Pointer");
				NumberOfEnergyMeter						                 = StrPtr.New("Number Of Generic Pulse Energy Counter");
				EnergyMeterXPulsePerkWh		                             = StrPtr.New("Pulse Energy Meter {0} Pulse Per kWh");
				EnergyMeterXCounterValue		                         = StrPtr.New("Pulse Energy Meter {0} Counter Value");
				SetEnergyMeterXCounterValuekWh			                 = StrPtr.New("Set pulse Energy Meter {0} Counter Value in kWh");
				GroupConfigReset          				                 = StrPtr.New("Resetables parameters");                     
				NominalFrequency							             = StrPtr.New("Nominal Frequency");
				OperatingTime								             = StrPtr.New("Operating time");
				CurrentTransformerRatio						             = StrPtr.New("Current Transformer Ratio");
				VoltageTransformerRatio						             = StrPtr.New("Voltage Transformer Ratio");
				WiresNumber								                 = StrPtr.New("Wires number");
				PhasesNumber								             = StrPtr.New("Phases number");
				Date                                                     = StrPtr.New("Meter Date");
				PowerFailureCounter 					                 = StrPtr.New("Power failure counter");
				PowerFailureTime                            			 = StrPtr.New("Power failure time");
				// These three are typed as the IStrPtr interface rather than StrPtr, because they
				// are built through InternalStr.New.
				V12                                         = InternalStr.New("V12");
				V23                                         = InternalStr.New("V23");
				V31                                         = InternalStr.New("V31");
		}

        /// <summary>
        /// Each null here is replaced in the static constructor, which runs after these
        /// initializers.
        /// </summary>
        public static readonly IStrPtr V12 = null;
        public static readonly IStrPtr V23 = null;
        public static readonly IStrPtr V31 = null;

        // ----------------------------------------------------------------------------------    v2.xx Generic Pulse Energy Meter
        public static readonly StrPtr EnergyMeterXPulseCounterPointer    = null;
        public static readonly StrPtr EnergyMeterXCounterSetFunctionPointer = null;
        public static readonly StrPtr NumberOfEnergyMeter			     = null;
        public static readonly StrPtr EnergyMeterXPulsePerkWh		     = null;
        public static readonly StrPtr EnergyMeterXCounterValue		     = null;
		public static readonly StrPtr SetEnergyMeterXCounterValuekWh	     = null; 
        public static readonly StrPtr GroupConfigReset                   = null;
        public static readonly StrPtr NominalFrequency				     = null;
        public static readonly StrPtr OperatingTime					     = null;
        public static readonly StrPtr CurrentTransformerRatio		     = null;
        public static readonly StrPtr VoltageTransformerRatio		     = null;
        public static readonly StrPtr WiresNumber					     = null;
        public static readonly StrPtr PhasesNumber					     = null;
        public static readonly StrPtr Date                               = null;
        public static readonly StrPtr PowerFailureCounter                = null;
        public static readonly StrPtr PowerFailureTime                   = null;
	}
}
