/*
 * Publishes the cloud MQTT settings of a CompasMqtt instance as site elements. InitWithoutIdShifts
 * creates config, state and apply elements whose initial values come from the agent, then disables
 * all but the enable switch. Enable toggles those elements together. Writing to the apply control
 * calls back into ApplyConfigChanges, which asks the agent to reload its configuration.
 */
using ZalmeMex.Elements;
using ZalmeMex.Features.Mqtt;
using ZalmeMex.Registration;
using ZalmeMex.Strings;

namespace ZalmeMex.Mqtt
{
    using CStr = ZalmeMex.Strings.CStr;

    public class LinkableMqttAgent : LinkableElements
    {
        private readonly CompasMqtt _compasMqtt;

        private ElementConfig _ecServer;
        private ElementConfig _ecPort;
        private ElementConfig _ecSecured;
        private ElementConfig _ecCredential;
        private ElementConfig _ecCLuster;
        private ElementConfig _ecPostEnabled;
        private ElementData _edState;
        private ElementControl _ecApply;
        private ElementAlarm _eaIotFailure;

        public LinkableMqttAgent(CompasMqtt compasMqtt)
        {
            _compasMqtt = compasMqtt;
        }

        public override void InitWithoutIdShifts()
        {
            // The enable switch is not kept in a field and is left out of Enable, so it stays
            // usable while the other elements are disabled.
            var ecmqttIsEnable = new ElementConfig(this, 0, CStr._site.IotMqttEnabled, SomeEnum.Unit.None,
                _compasMqtt.MqttEnabled, "Enable Cloud Connection", LicInfo.Premium);
            ecmqttIsEnable.ImpactOtherElements = true;

            _ecServer = new ElementConfig(this, 1, CStr._site.IotMqttServer, SomeEnum.Unit.None, _compasMqtt.MqttServer,
                "Cloud Server", LicInfo.Premium);

            _ecPort = new ElementConfig(this, 2, CStr._site.IotMqttPort, SomeEnum.Unit.None, _compasMqtt.MqttPort,
                "Cloud Port", LicInfo.Premium);

            _ecSecured = new ElementConfig(this, 3, CStr._site.IotMqttEncryptionEnabled, SomeEnum.Unit.None,
                _compasMqtt.MqttSecured, "Encryption", LicInfo.Premium);

            // The wizard query string is built once here from the current username, so it reflects
            // only the credential known at initialisation.
            _ecCredential = new ElementConfig(this, 4, CStr._site.IotMqttCredential, SomeEnum.Unit.None,
                _compasMqtt.MqttCredential,
                "Enter Credential of your IxnoRel account in order to connect. You have to enter username:password in order to save your credential.")
                {
                    Wizard = new WebSrv.Content.HtmlV2.HtmlV2Wizards.WizardInfo(WebSrv.Content.HtmlV2.HtmlV2Wizards.WizardPages.PasswordInfo,
                        "password_path=/site/config_table/config/175" +
                        "&user_name=" + _compasMqtt.Credential.Username)
                };

            _ecCLuster = new ElementConfig(this, 5, CStr._site.IotMqttCluster, SomeEnum.Unit.None,
                _compasMqtt.MqttCluster, "Cloud Cluster", LicInfo.Premium);

            _ecPostEnabled = new ElementConfig(this, 6, CStr._site.IotMqttLiveSyncEnabled, SomeEnum.Unit.None,
                _compasMqtt.MqttPostEnabled, "Enable Live Post of all events", LicInfo.Premium);

            // The state value is read through the _compasMqtt.GetState callback, and recording is
            // disabled by default.
            _edState = new ElementData(this, 0, CStr._site.IotMqttLinkState, CStr._site.IotMqttLink,
                null, SomeEnum.Unit.None,
                _compasMqtt.GetState, null, RecordMode.DisabledByDefault,
                "Cloud Link State");

            // Writes to this control are routed to ApplyConfigChanges.
            _ecApply = new ElementControl(this, 0, CStr._site.ApplyMQTTConfigurationChanges, CStr._site.IotMqttLink,
                null, ApplyConfigChanges,
                "Writing a '1' to this control element will reconfigure the Cloud Mqtt Connection according to the Network Configuration.",
                false, null);

            // Everything except the enable switch starts disabled, so a caller must call
            // Enable(true) to expose the cloud settings.
            Enable(false);
        }

        /// <summary>
        /// Enables or disables the cloud connection elements
        /// </summary>
        /// <param name="enable"></param>
        public void Enable(bool enable)
        {
            // Each element stored in a field is switched to the same state. Each element's
            // Disabled flag is the inverse of enable.
            _ecServer.Disabled = !enable;
            _ecPort.Disabled = !enable;
            _ecCredential.Disabled = !enable;
            _ecCLuster.Disabled = !enable;
            _edState.Disabled = !enable;
            _ecSecured.Disabled = !enable;
            _ecPostEnabled.Disabled = !enable;
            _ecApply.Disabled = !enable;
        }


        /// <summary>
        ///  applys the mqtt config changes
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        SomeEnum.SetValueCode ApplyConfigChanges(string arg)
        {
            // The written argument is ignored, and any write triggers a reload. CommandExecuting
            // is returned once RefreshConfig returns.
            _compasMqtt.RefreshConfig();
			return SomeEnum.SetValueCode.CommandExecuting;
        }
    }
}
