namespace ZalmeMex.Abstractions
{
    /// <summary>
    /// Redundancy state of a group of modules, from the modules configured (the redundant ones
    /// included), the redundant ones and those delivering output.
    /// </summary>
    public enum ERedundancyState
    {
        /// <summary>
        /// The counts are not known, or no module is configured.
        /// </summary>
        Unknown,
        /// <summary>
        /// Every configured module delivers output.
        /// </summary>
        Ok,
        /// <summary>
        /// Some modules are lost, but more than the modules needed still deliver output.
        /// </summary>
        LessConvertersThanConfigured,
        /// <summary>
        /// Exactly the modules needed deliver output: one more failure and the group is short.
        /// </summary>
        RedundancyLost,
        /// <summary>
        /// Fewer modules than needed deliver output.
        /// </summary>
        RedundancyPlusOneLost
    }
}
