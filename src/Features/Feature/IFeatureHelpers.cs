/*
 * Small feature contracts: register content, expose a circular logger, and run a reset-or-reboot
 * action.
 */
using ZalmeMex.Features.Log;

namespace ZalmeMex.Features.Feature
{
	public interface IGenerateContent
	{
		void RegisterContent();
	}

	public interface IHaveMyLogger
	{
		CircularLog Logger { get; }
	}

	public interface IResetOrRebootAction
	{
		void ResetOrRebootAction();
	}
}
