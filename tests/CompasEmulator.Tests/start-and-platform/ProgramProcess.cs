using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Xunit;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// Starts the program itself (mono CompasEmulator.exe ARGS) in a folder of its own and keeps what it prints; stops it
    /// on Enter (a kill if it still runs after 20 s). One program at a time on this machine (the Modbus slave binds port
    /// 502): for the tests of the collection "Program".
    /// </summary>
    public sealed class ProgramProcess : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "compas-" + Guid.NewGuid().ToString("N"));
        private readonly StringBuilder _output = new StringBuilder();
        private readonly Process _process;

        public ProgramProcess(string args)
        {
            Directory.CreateDirectory(_folder);
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CompasEmulator.exe");
            _process = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + args)
            {
                WorkingDirectory = _folder,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            });
            _process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (_output) _output.AppendLine(e.Data); };
            _process.ErrorDataReceived += (s, e) => { };
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
        }

        public string Output
        {
            get { lock (_output) return _output.ToString(); }
        }

        /// <summary>Waits (at most 90 s) until the program has printed the text; returns whether it has.</summary>
        public bool WaitFor(string text)
        {
            var sw = Stopwatch.StartNew();
            while (!Output.Contains(text) && !_process.HasExited && sw.Elapsed < TimeSpan.FromSeconds(90))
                Thread.Sleep(100);
            return Output.Contains(text);
        }

        /// <summary>Starts the program with the arguments, writes the line to its console, waits for its last line of
        /// start-up, presses Enter and returns all it printed once it has stopped by itself.</summary>
        public static string Run(string args, string input)
        {
            using (var program = new ProgramProcess(args))
            {
                if (input != null) program._process.StandardInput.WriteLine(input);
                Assert.True(program.WaitFor("Press Enter To Stop Application"), program.Output);
                Thread.Sleep(2000); // the threads start after the banner
                Assert.True(program.Stop(), program.Output);
                return program.Output;
            }
        }

        /// <summary>Presses Enter and waits for the program's end; returns whether it stopped by itself.</summary>
        public bool Stop()
        {
            _process.StandardInput.WriteLine();
            if (_process.WaitForExit(20000))
            {
                _process.WaitForExit(); // and the end of what it printed
                return true;
            }
            _process.Kill();
            _process.WaitForExit(5000);
            return false;
        }

        public void Dispose()
        {
            try
            {
                Stop();
            }
            catch (InvalidOperationException)
            {
            }
            catch (IOException)
            {
            }
            _process.Dispose();
            try { Directory.Delete(_folder, true); } catch (IOException) { } catch (UnauthorizedAccessException) { } // files the stopping program still writes
        }
    }
}
