/*
 * DELAY command that pauses the calling thread, and so the sequence of sets running on it, for a
 * given number of seconds.
 */
using ZalmeMex.Elements;
using System.Threading;

namespace ZalmeMex.Features.SiteMgr.GenericCommands
{
  public class GcDelay : GenericCommand
  {
    public GcDelay() : base("DELAY", "Allow to generate a delay in sequence of set") { }

    public override SomeEnum.SetValueCode Run(string args, Monitoring.CompasGlobals cg)
    {
      float parsedDelay = 0;
      // Bounds 0 and 60 are passed with the text; a false result maps to BadArgument.
      if (SomeFunctions.TryParseAndWriteFloat(args, ref parsedDelay, 0, 60))
      {
        // Seconds to milliseconds: 2.5 becomes 2500.
        Thread.Sleep((int)(parsedDelay * 1000));
        return SomeEnum.SetValueCode.CommandExecuted;
      }
      else
      {
        return SomeEnum.SetValueCode.BadArgument;
      }
    }

  }
}
