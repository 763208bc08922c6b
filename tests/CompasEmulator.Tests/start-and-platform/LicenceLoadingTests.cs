/*
 * Loads a licence from a flash folder of its own in a chosen mode and checks which options it
 * grants. A key file written by the test still shows in the files table with its own options and
 * MAC address, yet only Basic is granted. The PC emulator with no key file gets Ultimate and
 * Modbus. The static flash path and mode are saved as each test instance is built and put back in
 * Dispose. The CompasStaticVars collection keeps these tests from running alongside others.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using Xunit;
using ZalmeMex.Elements;
using ZalmeMex.Features.Platform;
using ZalmeMex.Monitoring;
using ZalmeMex.OperatingSystem;
using ZalmeMex.Registration;

namespace CompasEmulator.Tests
{
    [Collection("CompasStaticVars")]
    public class LicenceLoadingTests : IDisposable
    {
        /// <summary>
        /// A new folder name for each test instance, so one test's key files never reach another.
        /// </summary>
        readonly string _flash = Path.Combine(Path.GetTempPath(), "licence-flash-" + Guid.NewGuid().ToString("N"));
        readonly string _oldFlash = CompasStaticVars.FlashPath;
        readonly CompasMode _oldMode = CompasStaticVars.CompasMode;

        public void Dispose()
        {
            CompasStaticVars.FlashPath = _oldFlash;
            CompasStaticVars.CompasMode = _oldMode;
            // The last entry, the folder itself, is deleted recursively, so whatever remains below
            // it goes too.
            foreach (var dir in new[] { _flash + "\\user", _flash + "\\factory", _flash })
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
        }

        /// <summary>
        /// Skips the CompasGlobals constructor and sets only Debug and NetConnection; every other
        /// member keeps its default before UpdateLicence runs.
        /// </summary>
        MyLicence LoadLicence(CompasMode mode)
        {
            CompasStaticVars.FlashPath = _flash;
            CompasStaticVars.CompasMode = mode;
            var globals = (CompasGlobals)FormatterServices.GetUninitializedObject(typeof(CompasGlobals));
            globals.Debug = new CompasDebug(globals);
            globals.NetConnection = new NetConnection(globals);
            var licence = new MyLicence(globals);
            licence.UpdateLicence();
            return licence;
        }

        [Fact]
        public void AForgedKeyGivesOnlyTheBasicLicence()
        {
            Directory.CreateDirectory(_flash + "\\user");
            File.WriteAllText(Path.Combine(_flash + "\\user", "licenseKey_forged.xml"),
                "<licenseKey version=\"1\"><product version=\"4.0\">Compas</product><options>ultimate</options>" +
                "<macAddress>00-00-00-00-00-00</macAddress><key>" + Convert.ToBase64String(new byte[64]) + "</key></licenseKey>");

            // The board is switched just for loading and put back in finally, so a failing load
            // does not leave PXA300 set for later tests.
            var oldPxa = CompasStaticVars.ThePXA;
            CompasStaticVars.ThePXA = CompasStaticVars.PXA.PXA300;
            MyLicence licence;
            try
            {
                licence = LoadLicence(CompasMode.Cf);
            }
            finally
            {
                CompasStaticVars.ThePXA = oldPxa;
            }

            Assert.True(licence.HasOption(SomeEnum.LicOptions.Basic));
            Assert.False(licence.HasOption(SomeEnum.LicOptions.Modbus));
            Assert.False(licence.HasOption(LicInfo.Ultimate));
            var files = new System.Text.StringBuilder();
            licence.AppendFilesToHtml(files);
            // The row keeps the file's name, its "ultimate" option and its MAC address even though
            // the licence grants none of those options.
            Assert.Contains("<td>licenseKey_forged.xml</td><td>ultimate</td><td>00-00-00-00-00-00</td><td>False</td>", files.ToString());
        }

        [Fact]
        public void WithoutAnyKeyTheEmulatorGetsItsDefaultOptions()
        {
            var licence = LoadLicence(CompasMode.PcEmulator);
            Assert.True(licence.HasOption(LicInfo.Ultimate));
            Assert.True(licence.HasOption(SomeEnum.LicOptions.Modbus));
        }
    }
}
