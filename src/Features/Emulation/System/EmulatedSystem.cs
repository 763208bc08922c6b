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

        protected CompasGlobals _compasMonitoringGlobals
        {
            get { return CompasGlobals; }
        }

        /// <summary>
        /// The CANopen buses of the first logical CAN channel, where the systems of
        /// ZalmeMex.Emulation.System put their nodes.
        /// </summary>
        protected global::System.Collections.Generic.List<ZalmeMex.CanOpen.CANOpen> CanOpenList
        {
            get { return CompasGlobals.CANChannels[0].CANOpenChannels; }
        }

        protected global::System.Collections.Generic.Dictionary<ZalmeMex.Emulation.ListOfNodesKey, ZalmeMex.Features.Emulation.Nodes.EmulatedNode> ListOfCanOpenNodes
        {
            get { return CompasGlobals.CANChannels[0].EmulationOfNodes.ListOfNodes; }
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
