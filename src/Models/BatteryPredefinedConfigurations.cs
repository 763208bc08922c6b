namespace ZalmeMex.Models
{
    /// <summary>
    /// The predefined battery configurations the distribution/LVD module (CanOpen/Nodes/NodeLvd)
    /// takes: 0, 1 or 2 (NodeLvd.ApplyNewBatConfig). While one of the predefined configurations 1 or 2
    /// is in force, the battery settings it fixes (charge limit, capacity) are not set by hand
    /// (ProxyDcSystemCar refuses them); 0 is the battery configured by hand. Without an LVD module
    /// the predefined configurations are disabled.
    /// </summary>
    public class BatteryPredefinedConfigurations
    {
        public enum ReturnCode
        {
            OK,
            BadArgument
        }

        /// <summary>
        /// Configurations the LVD module knows (NodeLvd.ApplyNewBatConfig).
        /// </summary>
        private const int NumberOfConfigs = 3;

        public bool Enabled = true;

        /// <summary>
        /// Configuration last asked for by this controller, the code sent to the LVD module.
        /// </summary>
        public int NewCompasRequestedConfig;

        public bool IsInPredefinedMode
        {
            get { return Enabled && NewCompasRequestedConfig != 0; }
        }

        /// <summary>
        /// Takes the configuration number given as text; a text that is no known configuration
        /// changes nothing.
        /// </summary>
        public ReturnCode ApplyNewConfig(string value)
        {
            int conf;
            if (!int.TryParse(value, out conf) || conf < 0 || conf >= NumberOfConfigs) return ReturnCode.BadArgument;
            NewCompasRequestedConfig = conf;
            return ReturnCode.OK;
        }
    }
}
