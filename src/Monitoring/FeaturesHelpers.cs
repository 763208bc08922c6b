using System;
using ZalmeMex.Features;
using ZalmeMex.Features.Modbus;
using ZalmeMex.Features.Mqtt;
using ZalmeMex.Features.Platform;
using ZalmeMex.Features.REST;
using ZalmeMex.Platforms.Std.Mqtt;
using ZalmeMex.Features.OpcUa;
using ZalmeMex.Features.Archive;
using ZalmeMex.Features.Link;
using ZalmeMex.Features.JSON;
using ZalmeMex.Features.BacNet;
using ZalmeMex.Features.BacNet.Config;
using ZalmeMex.Features.MicroHardCf;
using ZalmeMex.Features.MicroHard;
using ZalmeMex.Platforms.ET1;
using ZalmeMex.Features.CanOpen;
using ZalmeMex.Features.CanOpen.Features;
using ZalmeMex.Features.CanOpen.Autoscan;
using ZalmeMex.Features.CanOpen.Configuration;
using ZalmeMex.Features.Discord;
using ZalmeMex.Features.Alarms.BitMask;
using ZalmeMex.Features.UpgradeableModules.UpgradeableModule;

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
