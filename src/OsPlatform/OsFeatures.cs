using System.Diagnostics;

namespace ZalmeMex.OsPlatform
{
    /// <summary>
    /// Abilities a platform may have or not (IOsPlatform.HasOsFeature).
    /// </summary>
    public enum ESupportedOsFeature
    {
        CanMakeCoffe,
        HttpsTlsVersionConfiguration
    }

    /// <summary>
    /// Limits of the user container of the operating system; a platform that has no containers
    /// refuses them (SetUserContainerLimits returns false).
    /// </summary>
    public class OsContainerLimits
    {
    }

    /// <summary>
    /// A process to run under the limits the platform puts on started programs; on the platforms
    /// here, a plain process built from the start information.
    /// </summary>
    public class LimitedProcess
    {
        public readonly Process Process;

        public LimitedProcess(ProcessStartInfo processStartInfo)
        {
            Process = new Process { StartInfo = processStartInfo };
        }
    }

    /// <summary>
    /// Raises Exit when the operating system asks the program to stop (Ctrl-C, closing, ...).
    /// </summary>
    public interface IExitSignal
    {
        event System.EventHandler Exit;
    }
}
