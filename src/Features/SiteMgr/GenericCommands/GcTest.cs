/*
 * TEST command that only logs its name and arguments and always reports CommandExecuted.
 */
using ZalmeMex.Elements;

namespace ZalmeMex.Features.SiteMgr.GenericCommands  
{
  public class GcTest : GenericCommand
  {
    public GcTest() : base("TEST", "Specific Test Command") { }

    public override SomeEnum.SetValueCode Run(string args, Monitoring.CompasGlobals cg)
    {
      cg.LogMgr.Logger.Notice("Specific Command: " + this.Name + " args: " + args);

      return SomeEnum.SetValueCode.CommandExecuted;
    }

  }
}
