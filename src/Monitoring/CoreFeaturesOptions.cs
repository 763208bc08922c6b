namespace ZalmeMex.Monitoring
{
    /// <summary>
    /// Set of options to decide which core Compas features to load
    /// Default mode (smart for debugging)  will only load external device if OsPlatform allow it
    /// FakeAllWhenPlatformCapable is used in fake medium device mode to force all features to be faked
    /// </summary>
    public class CoreFeaturesOptions
    {
        public enum ECreationMode
        {
            /// <summary>
            /// Manual testing, using real feature only if OSplatform is capable of them
            /// </summary>
            FakeForManual,

            /// <summary>
            /// Unit testing, force all core features in fake mode
            /// </summary>
            FakeForMock,

            /// <summary>
            /// Embedded or Emulation mode, using real feature only if OSplatform is capable of them
            /// </summary>
            Default,
        }

        public ECreationMode CreationMode;
        public bool BuzzerMgr, Serial1Mgr, Serial2Mgr, UsbMgr, PmsMgr, CydazoMgr, EthDevMgr, SpecificLandatra, VirtualDevMgr;
        public bool EnableSwaggerUI;
        public bool ShowAllChildSeverity;

        public bool IsPasswordRecoveryDisabled;

        public bool EnableArchiveRecordsOnAlarmByDefault;
        public bool CustomModbusId;

        /// <summary>
        /// Everything except ShowAllChildSeverity, IsPasswordRecoveryDisabled and CustomModbusId is
        /// enabled by default, and the mode is Default.
        /// </summary>
        public CoreFeaturesOptions()
        {
            CreationMode = ECreationMode.Default;
            BuzzerMgr = true;
            Serial1Mgr = true;
            Serial2Mgr = true;
            UsbMgr = true;
            PmsMgr = true;
            CydazoMgr = true;
            EthDevMgr = true;
            SpecificLandatra = true;
            VirtualDevMgr = true;
            EnableSwaggerUI = true;
            EnableArchiveRecordsOnAlarmByDefault = true;
        }
    }
}
