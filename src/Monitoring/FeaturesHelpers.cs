using System;
using ZalmeMex.Features;
using ZalmeMex.Features.Platform;
using ZalmeMex.Features.CanOpen;

namespace ZalmeMex.Monitoring
{
    /// <summary>
    /// Small static helper class to create easily commun sets of compas features
    /// </summary>
    public class FeaturesHelpers
    {
        #region Enum
        /// <summary>
        /// Feature packs definition
        /// </summary>
        public enum FeaturePack
        {
            /// <summary>
            /// Generic Feature pack no mqtt or rest
            /// </summary>
            CompasCf,

            /// <summary>
            /// Generic feature pack including MQTT and REST
            /// </summary>
            CompasNg,

            /// <summary>
            /// MQTT/REST feature pack specific to INVIEW codesys application
            /// </summary>
            CompasInview,

            /// <summary>
            /// MQTT/REST Feature pack specific to ORISON indistry codesys application
            /// </summary>
            CompasOrison
        }
        #endregion
    }
}
