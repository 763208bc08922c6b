/*
 * Contract for objects that take a CAN message and return a bool.
 */
namespace ZalmeMex.Features.CanBus
{
	public interface IProcessCanMessage
	{
		bool ProcessCanMsg(CanMsg msg);
	}
}
