using System;
using System.IO;
using System.Xml;
using Xunit;
using ZalmeMex.Elements;
using ZalmeMex.ExpressionEvaluation.STInterpreter;
using ZalmeMex.Features.SiteMgr;
using ZalmeMex.Features.SiteMgr.GenericCommands;
using ZalmeMex.Lua;
using ZalmeMex.PmsFeatures.PowerPlan;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// Jobs whose classes are in the build but that nothing of the running version starts (no caller, no screen,
    /// no registry in the tree: see the README): each runs through its own classes.
    /// </summary>
    public class UnstartedJobTests
    {
        // Job: the Structured Text interpreter runs a program (its PRG block).
        [Fact]
        public void StructuredTextProgramIsParsedAndItsMainBlockRun()
        {
            const string program =
                "FUNCTION_BLOCK PRG (* main\nblock *)\n" +
                "VAR_INPUT // inputs\n" +
                "  x : UINT := 5;\n" +
                "END_VAR\n" +
                "VAR_OUTPUT\n" +
                "  y : BOOL;\n" +
                "END_VAR\n" +
                "y := TRUE;\n" +
                "END_FUNCTION_BLOCK\n";
            var interpreter = new STInterpreter(null, program);
            interpreter.Start();
            // Comments are skipped and the lines counted through them.
            Assert.True(interpreter.DicoParsedTextLines.ContainsKey(9));
            Assert.Equal(4, interpreter.DicoParsedTextLines[9].Count); // y := TRUE ;
        }

        // Job: a plain VAR block declares the block's internal variables, with their initial values.
        [Fact]
        public void StructuredTextVarBlockDeclaresInternalVariablesWithTheirInitialValues()
        {
            var block = new STFunctionBlock(new STInterpreter(null, ""), null, "PRG", 1);
            block.ParseDeclaration(new STExtractor("VAR\n  n : UINT := 7;\n  r : REAL := 2;\nEND_VAR\nn := 1;\n"));
            Assert.Equal("7", STDataType.TypeUint.Get(block, "n", STEnum.VariableSense.Internal));
            Assert.Equal("2", STDataType.TypeReal.Get(block, "r", STEnum.VariableSense.Internal));
        }

        // Job: Lua scripts run (MoonSharp); a failing one counts an error.
        [Fact]
        public void LuaScriptRunsAndAFailingOneCountsAnError()
        {
            var dir = Path.Combine(Path.GetTempPath(), "eil-lua-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                var fs = new System.IO.Abstractions.FileSystem();
                // The script's name is folder + "\" + name (+ "_active" while enabled) + ".lua".
                File.WriteAllText(dir + @"\good_active.lua", "n = (n or 0) + 1 print('run ' .. n)");
                File.WriteAllText(dir + @"\bad_active.lua", "error('boom')");
                var good = new CompasLuaScript(dir, "good", true, null, fs);
                var bad = new CompasLuaScript(dir, "bad", true, null, fs);
                good.Run();
                bad.Run();
                Assert.Contains("run 1", good.Output.ToString());
                Assert.Equal(0, good.NumberOfErrors);
                Assert.Equal(1, bad.NumberOfErrors);
                Assert.True(bad.LastTimeFail());
            }
            finally
            {
                File.Delete(dir + @"\good_active.lua");
                File.Delete(dir + @"\bad_active.lua");
                Directory.Delete(dir, true);
            }
        }

        // Job: the power plan (PmsFeatures/PowerPlan): a CommandRequest XML is parsed and the planned power
        // for a given time is read back; an intraday request merged in wins where it covers the time.
        [Fact]
        public void PowerPlanXmlIsParsedAndThePlannedPowerReadBackForAGivenTime()
        {
            // Tomorrow (UTC): a merge drops entries that ended more than 48 h ago.
            var t = DateTime.UtcNow.Date.AddDays(1).AddHours(10.5);
            Func<double, string> at = h => t.AddHours(h).ToString("yyyy-MM-ddTHH:mm:ssZ", System.Globalization.CultureInfo.InvariantCulture);
            string xml = "<CommandRequest><EAN>871</EAN><unitName>Gen1</unitName>" +
                "<CommandDetail><Power>1500</Power><Start>" + at(-0.5) + "</Start><End>" + at(0.5) + "</End></CommandDetail>" +
                "<CommandDetail><Power>900</Power><Start>" + at(0.5) + "</Start><End>" + at(1.5) + "</End></CommandDetail>" +
                "</CommandRequest>";
            var plan = new PowerPlanning(XmlReader.Create(new StringReader(xml)));
            Assert.True(plan.Valid);
            Assert.Equal("Gen1", plan.UnitName);
            Assert.Equal(2, plan.Count);
            Assert.Equal(1500, plan.GetPlanAt(t).Power);
            Assert.Equal(900, plan.GetPlanAt(t.AddHours(1)).Power);
            Assert.Null(plan.GetPlanAt(t.AddHours(2)));
            Assert.Contains("<commandsProcessed>true</commandsProcessed>", plan.GetResponse());

            var later = new PowerPlanning(new PowerPlanSetpointReq
                { ean = "871", unitName = "Gen1", power_kw = 200, start = at(-0.25), end = at(0.25) },
                DateTime.UtcNow.AddSeconds(1));
            plan.MergeWith(later);
            Assert.Equal(200, plan.GetPlanAt(t).Power);
            Assert.Equal(1500, plan.GetPlanAt(t.AddMinutes(-20)).Power);
        }

        // Job: the power plan reads a CommandRequest whose root follows its XML declaration on the next line.
        [Fact]
        public void PowerPlanXmlWithTheRootOnTheLineAfterTheDeclarationIsParsed()
        {
            string xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<CommandRequest><EAN>871</EAN><unitName>Gen1</unitName></CommandRequest>";
            var plan = new PowerPlanning(XmlReader.Create(new StringReader(xml)));
            Assert.Equal("Gen1", plan.UnitName);
        }

        // Job: generic commands (Features/SiteMgr): a command line is split and the DELAY command runs.
        [Fact]
        public void GenericDelayCommandRunsWithinItsRangeAndRefusesOthers()
        {
            string command, arguments;
            GenericCommand.SplitCommandAndArgs("DELAY 0.05", out command, out arguments);
            var delay = new GcDelay();
            Assert.True(delay.Match(command));
            Assert.Equal(SomeEnum.SetValueCode.CommandExecuted, delay.Run(arguments, null));
            Assert.Equal(SomeEnum.SetValueCode.BadArgument, delay.Run("61", null));
            Assert.Equal(SomeEnum.SetValueCode.BadArgument, delay.Run("soon", null));
        }
    }
}
