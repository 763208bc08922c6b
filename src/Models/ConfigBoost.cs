/*
 * Holds the settings of an equalize charge: voltages, current threshold, times and enable flags.
 * It is filled through the six-argument constructor, the empty constructor with field
 * initializers, or ConfigCordex4Kw.
 */
using System;

namespace ZalmeMex.Models
{
    //Matches the FixBoost in Cordex
    public class ConfigBoost
    {
        public float EqualizeVoltage;
        public UInt32 TerminationTime;
        /// <summary>
        /// Field initializers run before either constructor body, so this starts at 2 and the
        /// interval at 30 unless overwritten.
        /// </summary>
        public UInt32 MinimalTimeInEqualize = 2;
        public bool EnablePeriodicEqualize;
        public float PeriodicEqualizeIntervalInDays = 30;
        public bool EnableAutoEqualize;
        public float ArmingLowVoltage;
        public float ActivationThresholdVoltage;
        public bool EnableBatteryCurrentTerminatedEqualize;
        public float TerminationCurrentThreshold;
        public UInt32 TimeAfterTerminationCurrentThreshold;

        /// <summary>
        /// Leaves ActivationThresholdVoltage and TimeAfterTerminationCurrentThreshold at 0 and the
        /// periodic and current-terminated flags false.
        /// </summary>
        public ConfigBoost(bool enableAutoEqualize, float armingLowVoltage, float equalizeVoltage, float terminationCurrentThreshold, uint terminationTime, uint minimalTimeInEqualize)
        {
            this.EnableAutoEqualize = enableAutoEqualize;
            this.ArmingLowVoltage = armingLowVoltage;
            this.EqualizeVoltage = equalizeVoltage;
            this.MinimalTimeInEqualize = minimalTimeInEqualize;
            this.TerminationCurrentThreshold = terminationCurrentThreshold;
            this.TerminationTime = terminationTime;
        }

        public ConfigBoost()
        {
        }

        public static ConfigBoost ConfigCordex4Kw(bool enableAutoEqualize, float armingLowVoltage, float activationThresholdVoltage, float equalizeVoltage, float terminationCurrentThreshold, uint terminationTime)
        {
            // The object initializer runs after the empty constructor, so unset members keep their
            // defaults. It fixes TimeAfterTerminationCurrentThreshold at 20 and
            // MinimalTimeInEqualize at 2 whatever the caller passes.
            ConfigBoost configBoost = new ConfigBoost
            {
                EnableAutoEqualize = enableAutoEqualize, 
                ArmingLowVoltage = armingLowVoltage, 
                ActivationThresholdVoltage = activationThresholdVoltage, 
                EqualizeVoltage = equalizeVoltage, 
                TerminationTime = terminationTime,
                TerminationCurrentThreshold = terminationCurrentThreshold,
                TimeAfterTerminationCurrentThreshold = 20,
                MinimalTimeInEqualize = 2
            };
            return configBoost;
        }

    }
}
