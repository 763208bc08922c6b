using System;
using System.IO;
using System.Linq;
using ZalmeMex.Equipments;
using ZalmeMex.Monitoring;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// The program started in this process on one emulated site (StartedProgram.Start), in a working folder of its own so
    /// that no inventory an earlier start saved (c:\COMPAS_FLASH\User\devices.xml, relative on Mono) is loaded. Stopped
    /// (StartedProgram.Stop) on Dispose.
    /// </summary>
    public class EmulatedSite : IDisposable
    {
        public readonly CompasMonitoring Monitoring;
        private readonly string _savedFolder;
        private readonly string _folder;

        public EmulatedSite(string site)
        {
            _savedFolder = Directory.GetCurrentDirectory();
            _folder = Path.Combine(Path.GetTempPath(), "compas-proxies-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_folder);
            Directory.SetCurrentDirectory(_folder);
            Monitoring = StartedProgram.Start(site);
        }

        public CompasGlobals Globals
        {
            get { return Monitoring.CompasMonitoringGlobals; }
        }

        /// <summary>
        /// The first equipment of type T the inventory holds, once it has a data table (its proxy filled it); null
        /// after the time limit.
        /// </summary>
        public T Equipment<T>() where T : Equipment
        {
            T found = null;
            Until(() =>
            {
                lock (Globals.Devices.DicoEquipments)
                {
                    found = Globals.Devices.DicoEquipments.Values.OfType<T>().FirstOrDefault(e => e.TableData.Count > 0);
                }
                return found != null;
            });
            return found;
        }

        /// <summary>
        /// EmulatedSiteFixture.WaitFor (at most 90 s), a table changed by the program while it is read counting as not yet.
        /// </summary>
        public static bool Until(Func<bool> condition)
        {
            return EmulatedSiteFixture.WaitFor(() =>
            {
                try
                {
                    return condition();
                }
                catch (InvalidOperationException)
                {
                    return false;
                }
            });
        }

        public static string Data(Equipment equ, uint id)
        {
            return equ.TableData.GetByKeyNullIfNotFound(id)?.ValueString;
        }

        public static string Description(Equipment equ, uint id)
        {
            return equ.TableDescription.GetByKeyNullIfNotFound(id).Get();
        }

        public void Dispose()
        {
            StartedProgram.Stop(Monitoring);
            Directory.SetCurrentDirectory(_savedFolder);
            try
            {
                Directory.Delete(_folder, true);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }
}
