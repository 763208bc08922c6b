using System;
using System.Windows.Forms;


namespace ZalmeMex.Features.Emulation.Site
{
    /// <summary>
    /// Wrap all parameters linked with modbus tcp emulation
    /// </summary>
    public class EmulationParameters
    {

        #region CustomerInfo


        /// <summary>
        /// Identifies the emulation; the constructor starts it at 1.
        /// </summary>
        public int EmulationId;
        public UInt32 TemplateId;
        public String EmulationState;
        /// <summary>
        /// Set to 80 by the constructor; other ports start at 0 until assigned.
        /// </summary>
        public Int32 WebPort; // by default the port value is 80

        public UInt32 SiteId;
        public String SiteName;
        public String City;
        public String Country;
        public String Province;
        public String Region;
        public String PostalCode;
        public String Street;
        /// <summary>
        /// Single-precision floats hold about 7 significant digits.
        /// </summary>
        public float Latitude;
        public float Longitude;
        #endregion

        /// <summary>
        /// SNMP port to the trap receiver
        /// </summary>
        public Int32 SnmpAgenPort;
        /// <summary>
        /// Port for the Modbus Tcp server
        /// </summary>
        public Int32 ModbusAgenPort;

        /// <summary>
        /// MQTT fields are only kept here; the shown code does not read them.
        /// </summary>
        public bool MqttEnable;
        public bool MqttEnableSecured;
        public String MqttServer;
        public UInt32 MqttPort;
        public String MqttCluster;
        public String MqttLogin;
        public String MqttPassword;
        /// <summary>
        /// Target for XML posting; EnablePost holds whether posting is turned on.
        /// </summary>
        public String XmlPostUrl;
        public bool EnablePost;

        /// <summary>
        /// Constructor
        /// </summary>
        public EmulationParameters()
        {
            this.EmulationId = 1;
            this.TemplateId = 1;
            // State is kept as free text; "Enabled" is the initial value.
            this.EmulationState = "Enabled";
            this.WebPort = 80;
        }
    }
}
