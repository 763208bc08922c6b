using ZalmeMex.Features.Emulation.Nodes;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Features.Emulation.System
{
    public class EmulatedSystem
    {
        protected readonly CompasGlobals CompasGlobals;

        /// <summary>
        /// The systems of ZalmeMex.Emulation.System read the globals under this name.
        /// </summary>
        protected CompasGlobals CompasMonitoringGlobals
        {
            get { return CompasGlobals; }
        }

        protected EmulatedSystem(CompasGlobals compasGlobals)
        {
            this.CompasGlobals = compasGlobals;
            // This runs before any derived constructor body, so the object is already in the list
            // even if that body later throws.
            CompasGlobals.SiteEmulator.ListOfEmulatedSystem.Add(this);
        }

        public virtual void RefreshEmulation()
        {
        }

    }
}
