/*
 * Base for named commands: a subclass fixes Name and Description in its constructor and implements
 * Run, which takes the argument text and the globals and returns a SetValueCode. Match tests a
 * command line by prefix, and SplitCommandAndArgs splits one at its first space.
 */
using System;
using ZalmeMex.Elements;

namespace ZalmeMex.Features.SiteMgr  
{
  public abstract class GenericCommand
  {
    public abstract SomeEnum.SetValueCode Run(string args, Monitoring.CompasGlobals cg);

    public bool Match(string cmd)
    {

      // Case-sensitive prefix test, so "DELAYX 1" also matches DELAY.
      return cmd.StartsWith(this.Name);
    }

    public string Name { get; protected set; }
    public string Description { get; protected set; }

    protected string GetArgs(string cmd)
    {
      if (cmd.Length > this.Name.Length)
      {
        string args;
        // Skips the name plus one separator: "DELAY 2.5" gives "2.5", and an input equal to the
        // name gives "".
        args = cmd.Substring(this.Name.Length + 1);
        return args;
      }
      else
      {
        return "";
      }

    }

    protected GenericCommand(string name, string description)
    {
      this.Name = name;
      this.Description = description;
    }



    public static void SplitCommandAndArgs(string rawCommand, out string command, out string arguments)
    {
      int index = rawCommand.IndexOf(' ');
      if (index == -1)
      {
        // No Spaces
        command = rawCommand;
        arguments = "";
      }
      else
      {
        // "TEST a b" gives command "TEST" and arguments "a b".
        command = rawCommand.Substring(0, index);
        arguments = rawCommand.Substring(index + 1);
      }
    }
  }
}
