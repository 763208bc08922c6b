/*
 * Pairs an equipment with an element event, held in two public fields set by the constructor.
 */
using ZalmeMex.Elements;
using ZalmeMex.Equipments;

namespace ZalmeMex.Equipments
{
public class EquipmentElementEvent
{
	public Equipment Equipment;
	public ElementEvent ElementEvent;

	public EquipmentElementEvent(Equipment anEqu, ElementEvent anEe)
	{
		Equipment = anEqu;
		ElementEvent = anEe;
	}
}
}
