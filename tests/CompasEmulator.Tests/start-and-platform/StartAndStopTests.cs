using System.Threading;
using Xunit;

namespace CompasEmulator.Tests
{
    // Starts the program itself (mono CompasEmulator.exe), in the collection of every test that starts it.
    [Collection("Program")]
    public class StartAndStopTests
    {
        /// <summary>Starts the program with the arguments, writes the line to its console, waits for its last line of
        /// start-up, presses Enter and returns all it printed once it has stopped.</summary>
        static string Run(string args, string input)
        {
            using (var program = new ProgramProcess(args))
            {
                if (input != null) program.WriteLine(input);
                Assert.True(program.WaitFor("Press Enter To Stop Application"), program.Output);
                Thread.Sleep(2000); // the threads start after the banner
                Assert.True(program.Stop(), program.Output);
                return program.Output;
            }
        }

        [Fact]
        public void StartsWithItsArgumentsPrintsTheBannerAndStopsOnEnter()
        {
            int web = StartedProgram.FreePort(), snmp = StartedProgram.FreePort();
            var text = Run(web + " " + snmp + " 1", null);
            Assert.Contains("Comp@s Emulator is starting...", text);
            Assert.Contains("* Url http://127.0.0.1:" + web, text);
            Assert.Contains("(port is " + snmp + ")", text);
            Assert.Contains("Stopping Application...", text);
        }

        [Fact]
        public void ListAsksForTheSiteAndAWrongChoiceFallsBackToTheDefaultSite()
        {
            var text = Run(StartedProgram.FreePort() + " " + StartedProgram.FreePort() + " LIST", "not-a-number");
            Assert.Contains("Please enter your choice : ", text);
            Assert.Contains("Wrong Argument, Invalid System Number - starting default system", text);
        }
    }
}
