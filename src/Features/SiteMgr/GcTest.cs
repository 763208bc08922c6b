/*
 * Defines a test command whose Run logs the command name and arguments as a notice and reports
 * success, with no other effect.
 */
using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Features.SiteMgr

{
	public class GcTest : GenericCommand
	{
		public GcTest() : base("TEST", "Specific Test Command") {

		}

		override public SetValueCode Run(string args, CompasGlobals cg)
		{
			cg.SiteMgr.Logger.Notice("Specific Command: " + Name + " args: " + args);

			// The result is the same for any args; args only appears in the log text.
			return SetValueCode.CommandExecuted;
		}
	}
}
