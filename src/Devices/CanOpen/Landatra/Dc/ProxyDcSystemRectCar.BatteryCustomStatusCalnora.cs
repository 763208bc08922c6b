namespace ZalmeMex.Devices.CanOpen.Landatra.Dc
{
    /// <summary>
    /// Description résumée de ProxyDcSystemRectCar.
    /// </summary>
    public partial class ProxyDcSystemRectCar
    {
        /// <summary>
        /// Bit 0 : =1 : alarme déconnexion batterie 1
        /// Bit 1 : =1 : alarme polarité batterie 1
        /// Bit 4 : =1 : alarme déconnexion batterie 2
        /// Bit 5 : =1 : alarme polarité batterie 2
        /// </summary>
        public class BatteryCustomStatusCalnora
        {
            /// <summary>
            /// Value that stores few alarms, one in the same byte
            /// </summary>
            public uint Value;

            /// <summary>
            /// Masks follow the class summary: 1 and 16 flag disconnection, 2 and 32 flag polarity.
            /// Each battery 2 bit is the matching battery 1 bit shifted left by four.
            /// </summary>
            public bool Bat1PolAlarm { get { return (Value & 2) != 0; } }

            public bool Bat2PolAlarm { get { return (Value & 32) != 0; } }

            public bool Bat1Disconnected { get { return (Value & 1) != 0; } }

            public bool Bat2Disconnected { get { return (Value & 16) != 0; } }
        }
    }
}
