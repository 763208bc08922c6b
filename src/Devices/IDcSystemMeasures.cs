/*
 * Contract for a DC system's measures and I/O. It exposes read-only arrays of temperature, voltage
 * and current entries, settable shunt ratings at 60 mV, a digital-input word with its input count,
 * the relay count and alarm relay, the input and output relay entries, and a settable link to an
 * equipment.
 */
namespace ZalmeMex.Devices
{
	public interface IDcSystemMeasures
	{
		ZalmeMex.Entry.IEntryFloatR[] Temperatures { get; }

		ZalmeMex.Entry.IEntryFloatR[] Voltages { get; }

		ZalmeMex.Entry.IEntryFloatR[] Currents { get; }

		ZalmeMex.Entry.EntFloatKCf[] ShuntRatingAt60Mv { get; set; }

		ZalmeMex.Entry.IEntryUIntR DigInputs { get; }

		uint NumberOfDigInputs { get; }

		uint NumberOfRelay { get; }

		uint DcAlarmRelay { get; set; }

		ZalmeMex.Entry.EntBoolCfDelegateK[] DigitalInputsEntries { get; set; }

		ZalmeMex.EquLinkables.Ixdefen.LinkableOutputRelay[] LinkableOutputRelays { get; set; }

		ZalmeMex.Equipments.Equipment EquipmentSimpleLink { get; set; }
	}
}
