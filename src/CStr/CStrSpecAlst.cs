/*
 * Holds the Alst equipment texts as static readonly StrPtr fields, each built once through
 * StrPtr.New. Most track-circuit texts carry a "{0}" slot for an index. Entry texts such as Code,
 * Frequency or Reference put the slot at the end. Fixed texts such as Rx, Tx or Status take no
 * index at all.
 */
using ZalmeMex.Features.Strings;

namespace ZalmeMex.CStr
{
    /// <summary>
    /// Texts of the Alst specific equipment. Texts whose field names end in X carry a
    /// "{0}" slot for an index.
    /// </summary>
    public static class CStrSpecAlst
    {
        /// <summary>
        /// The slot can sit in the middle of a text, and the index goes where {0} stands. For
        /// example, filling it with 3 turns "Circuit De Voie {0} Link" into "Circuit De Voie 3
        /// Link".
        /// </summary>
        public readonly static StrPtr CircuitDeVoieXControlLevelValue = StrPtr.New("Circuit De Voie {0} Control Level Value");
        public readonly static StrPtr CircuitDeVoieXLink = StrPtr.New("Circuit De Voie {0} Link");
        public readonly static StrPtr CircuitDeVoieXdDelay = StrPtr.New("Circuit De Voie Xd Delay");
        public readonly static StrPtr CodeX = StrPtr.New("Code {0}");
        /// <summary>
        /// The Cv texts put the slot right after Cv. On the receive side there are four alarm texts
        /// (A to D), a voltage and its reference values. On the transmit side there is one alarm
        /// and a level.
        /// </summary>
        public readonly static StrPtr CvXDatetimeRefRxVoltage = StrPtr.New("Cv {0} Datetime Ref Rx Voltage");
        public readonly static StrPtr CvXOpeatorRefRxVoltage = StrPtr.New("Cv {0} Opeator Ref Rx Voltage");
        public readonly static StrPtr CvXRefKrx = StrPtr.New("Cv {0} Ref Krx");
        public readonly static StrPtr CvXRefKtx = StrPtr.New("Cv {0} Ref Ktx");
        public readonly static StrPtr CvXRefRxVoltage = StrPtr.New("Cv {0} Ref Rx Voltage");
        public readonly static StrPtr CvXRxAlarmA = StrPtr.New("Cv {0} Rx Alarm A");
        public readonly static StrPtr CvXRxAlarmB = StrPtr.New("Cv {0} Rx Alarm B");
        public readonly static StrPtr CvXRxAlarmC = StrPtr.New("Cv {0} Rx Alarm C");
        public readonly static StrPtr CvXRxAlarmD = StrPtr.New("Cv {0} Rx Alarm D");
        public readonly static StrPtr CvXRxVoltage = StrPtr.New("Cv {0} Rx Voltage");
        public readonly static StrPtr CvXTxAlarm = StrPtr.New("Cv {0} Tx Alarm");
        public readonly static StrPtr CvXTxLevel = StrPtr.New("Cv {0} Tx Level");
        public readonly static StrPtr FrequencyX = StrPtr.New("Frequency {0}");
        public readonly static StrPtr InesIdX = StrPtr.New("Ines Id {0}");
        public readonly static StrPtr KrxIdX = StrPtr.New("Krx Id {0}");
        public readonly static StrPtr KtxIdX = StrPtr.New("Ktx Id {0}");
        public readonly static StrPtr LengthX = StrPtr.New("Length {0}");
        public readonly static StrPtr ReferenceX = StrPtr.New("Reference {0}");
        public readonly static StrPtr RiamTechnoPostX = StrPtr.New("Riam Techno Post {0}");
        /// <summary>
        /// From here to the end, only TrackCircuitModeX carries a slot. The other texts are shown
        /// exactly as written.
        /// </summary>
        public readonly static StrPtr Rx = StrPtr.New("Rx");
        public readonly static StrPtr Status = StrPtr.New("Status");
        public readonly static StrPtr TcSaveRxVoltageAsReference = StrPtr.New("Tc Save Rx Voltage As Reference");
        public readonly static StrPtr TcSetTcAlarmsDelays = StrPtr.New("Tc Set Tc Alarms Delays");
        public readonly static StrPtr TcStatusEnabled = StrPtr.New("Tc Status Enabled");
        public readonly static StrPtr TrackCircuitIdConfiguration = StrPtr.New("Track Circuit Id Configuration");
        public readonly static StrPtr TrackCircuitModeX = StrPtr.New("Track Circuit Mode {0}");
        public readonly static StrPtr TrackCircuitsAlarmConfiguration = StrPtr.New("Track Circuits Alarm Configuration");
        public readonly static StrPtr TrackCircuitsConfiguration = StrPtr.New("Track Circuits Configuration");
        public readonly static StrPtr Tx = StrPtr.New("Tx");
        public readonly static StrPtr TxRx = StrPtr.New("Tx Rx");
    }
}
