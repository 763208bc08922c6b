using System;
using System.Collections.Generic;
using System.IO;
using ZalmeMex.Equipments;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Features.Platform;
using ZalmeMex.Monitoring;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// A test on a flash folder of its own, run as the emulator runs (the default tree then holds the node emulator
    /// too); the flash path and the mode are given back at the end.
    /// </summary>
    public abstract class FlashFolderTest : IDisposable
    {
        private readonly string _folder;
        private readonly string _savedFlash;
        private readonly CompasMode _savedMode;

        protected FlashFolderTest()
        {
            _folder = Path.Combine(Path.GetTempPath(), "flash-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_folder);
            _savedFlash = CompasStaticVars.FlashPath;
            // The program writes FlashPath + "\User\..." : under Linux, files of the test folder.
            CompasStaticVars.FlashPath = Path.Combine(_folder, "flash");
            _savedMode = CompasStaticVars.CompasMode;
            CompasStaticVars.CompasMode = CompasMode.PcEmulator;
        }

        public void Dispose()
        {
            CompasStaticVars.FlashPath = _savedFlash;
            CompasStaticVars.CompasMode = _savedMode;
            try { Directory.Delete(_folder, true); } catch (IOException) { }
        }

        /// <summary>The start chain's steps for the files and the tree (CompasMonitoring.StartApplication).</summary>
        protected static CompasGlobals StartFilesAndInventory()
        {
            var globals = new CompasGlobals(new List<ICanDriverPhy>());
            EquipmentConfig.LoadAllFilesAtStartup(globals);
            globals.Devices.LoadInventory();
            return globals;
        }

        /// <summary>The same, then the inventory's links of the nodes (ManageUnlinkNodes), as the start goes on.</summary>
        protected static CompasGlobals StartFilesInventoryAndLinks()
        {
            var globals = StartFilesAndInventory();
            globals.Devices.ManageUnlinkNodes(false);
            return globals;
        }
    }
}
