/*
 * Runs the program as a separate process through ProgramProcess, passing the web port, the SNMP
 * port and the site as its arguments, and checks what it prints. The second argument of
 * ProgramProcess.Run is the answer given to the site prompt in the LIST case.
 */
using System.Threading;
using Xunit;

namespace CompasEmulator.Tests
{
    // Starts the program itself (mono CompasEmulator.exe), in the collection of every test that starts it.
    [Collection("Program")]
    public class StartAndStopTests
    {
        [Fact]
        public void StartsWithItsArgumentsPrintsTheBannerAndStopsOnEnter()
        {
            int web = StartedProgram.FreePort(), snmp = StartedProgram.FreePort();
            // The output must show the web URL with the chosen web port, the chosen SNMP port, and
            // the stopping message.
            var text = ProgramProcess.Run(web + " " + snmp + " 1", null);
            Assert.Contains("Comp@s Emulator is starting...", text);
            Assert.Contains("* Url http://127.0.0.1:" + web, text);
            Assert.Contains("(port is " + snmp + ")", text);
            Assert.Contains("Stopping Application...", text);
        }

        [Fact]
        public void ListAsksForTheSiteAndAWrongChoiceFallsBackToTheDefaultSite()
        {
            // LIST in place of a site number makes the program ask for one; the non-numeric answer
            // must fall back to the default site.
            var text = ProgramProcess.Run(StartedProgram.FreePort() + " " + StartedProgram.FreePort() + " LIST", "not-a-number");
            Assert.Contains("Please enter your choice : ", text);
            Assert.Contains("Wrong Argument, Invalid System Number - starting default system", text);
        }

        [Fact]
        public void AWebPortOutOfRangeLeavesTheProgramRunningTillEnter()
        {
            // 70000 is above the highest TCP port, 65535, so the web server cannot bind, yet the
            // program must still reach its Enter prompt.
            using (var program = new ProgramProcess("70000 " + StartedProgram.FreePort() + " 1"))
            {
                // The output is passed as the assertion message, so a failure shows what the
                // program printed.
                Assert.True(program.WaitFor("Press Enter To Stop Application"), program.Output);
                Thread.Sleep(10000); // the web server's start fails over and over meanwhile
                program.Stop();
                Assert.Contains("Stopping Application...", program.Output);
            }
        }
    }
}
