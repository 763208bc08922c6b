/*
 * Exposes CompasMqtt's settings, state, apply control and failure alarm as site elements of one
 * linkable collection. InitWithoutIdShifts binds config elements 0 to 6 to CompasMqtt's settings
 * objects, then adds a state data element, an apply control and a communication alarm, each at
 * local id 0 of its own kind. Enable shows or hides all of them except the enable switch, so the
 * link can still be turned on while the rest is hidden.
 */
using ZalmeMex.Collections;
using ZalmeMex.CStr;
using ZalmeMex.Elements;
using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.Entry;
using static ZalmeMex.Entry.EntryDelegates;
using ZalmeMex.Features.License;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.WebSrv;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Features.Mqtt
{
    public class LinkableMqttAgent : LinkableCollectionWithSameStartId
    {
        private ElementConfig _ecServer;

        private ElementConfig _ecPort;

        private ElementConfig _ecSecured;

        private ElementConfig _ecCredential;

        private ElementConfig _ecCLuster;

        private ElementConfig _ecPostEnabled;

        private ElementData _edState;

        private ElementControl _ecApply;

        private ElementAlarm _eaComFailure;

        private readonly CompasMqtt _compasMqtt;

        protected override void InitWithoutIdShifts()
        {
            // Enable never touches this switch, so it stays available while the other elements are
            // disabled.
            ElementConfig elementConfig = new ElementConfig(this, 0u, CStrGeneric.Enabled, Unit.None, _compasMqtt.MqttEnabled, "Enable Cloud Connection", LicInfo.Iot);
            elementConfig.ImpactOtherElements = true;
            _ecServer = new ElementConfig(this, 1u, CStrGeneric.Server, Unit.None, _compasMqtt.MqttServer, "Cloud Server", LicInfo.Iot);
            _ecPort = new ElementConfig(this, 2u, CStrGeneric.Port, Unit.None, _compasMqtt.MqttPort, "Cloud Port", LicInfo.Iot);
            _ecSecured = new ElementConfig(this, 3u, CStrGeneric.EncryptionEnabled, Unit.None, _compasMqtt.MqttSecured, "Encryption", LicInfo.Iot);
            string additionalInfo = "";
            // The wizard's extra info points at a fixed config path only for Id 1 or 2; any other
            // Id passes the user name alone.
            if (_compasMqtt.Id == 1)
            {
                additionalInfo = "password_path=/site/config_table/config/175&user_name=";
            }
            else if (_compasMqtt.Id == 2)
            {
                additionalInfo = "password_path=/site/config_table/config/185&user_name=";
            }
            _ecCredential = new ElementConfig(this, 4u, CStrGeneric.Credentials, Unit.None, _compasMqtt.MqttCredential, "Enter Credential of your IOT account in order to connect. You have to enter username:password in order to save your credential.", LicInfo.Iot)
            {
                Wizard = new WizardInfo(WizardPages.PasswordInfo, additionalInfo + _compasMqtt.Credential.Username)
            };
            _ecCLuster = new ElementConfig(this, 5u, CStrGeneric.Cluster, Unit.None, _compasMqtt.MqttCluster, "Cloud Cluster", LicInfo.Iot);
            _ecPostEnabled = new ElementConfig(this, 6u, CStrSite.LiveSyncEnabled, Unit.None, _compasMqtt.MqttPostEnabled, "Enable Live Post of all events", LicInfo.Iot);
            // The state text and the alarm condition are not stored here; they are read from
            // CompasMqtt through lambdas.
            _edState = new ElementData(this, 0u, CStrGeneric.State, Unit.None, () => _compasMqtt.GetState(), null, RecordMode.DisabledByDefault, "Cloud Link State");
            _ecApply = ElementControl(0u, CStrSite.ApplyMqttConfigurationChanges, _ecControl_ControlFunction, "Writing a '1' to this control element will reconfigure the Cloud Mqtt Connection according to the Network Configuration.");
            _eaComFailure = new ElementAlarm(this, 0u, CStrGeneric.CommunicationFailure, SeverityType.Minor, 0, () => _compasMqtt.ConnectionFailure(), "This alarm is active when the IOT Link is configured and not connected")
            {
                Fixing = "Check IOT server configuration"
            };
            // The elements start disabled unless the core is in FakeForManual creation mode; after
            // that, RefreshElements sets them from MqttEnabled.
            Enable(_compasMqtt.CompasGlobals.CoreOptions.CreationMode == CoreFeaturesOptions.ECreationMode.FakeForManual);
        }

        public void Enable(bool enable)
        {
            _ecServer.Disabled = !enable;
            _ecPort.Disabled = !enable;
            _ecCredential.Disabled = !enable;
            _ecCLuster.Disabled = !enable;
            _edState.Disabled = !enable;
            _ecSecured.Disabled = !enable;
            _ecPostEnabled.Disabled = !enable;
            _ecApply.Disabled = !enable;
            _eaComFailure.Disabled = !enable;
        }

        /// <summary>
        /// The written value is ignored: any write flags a restart through RefreshConfig, and
        /// CommandExecuting is returned because the reconnect happens later, on a pass of
        /// ManageConnection.
        /// </summary>
        private SetValueCode _ecControl_ControlFunction(string a)
        {
            _compasMqtt.RefreshConfig();
            return SetValueCode.CommandExecuting;
        }
    }
}
