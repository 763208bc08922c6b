/*
 * Publishes the identity, status and link health of an Inview Ethernet gateway as elements:
 * serial, software version and IP address as descriptions, bus and configuration state as data,
 * and one Major alarm for lost communication. Every element reads from _ethernetInviewGw, so that
 * field has to be set before InitWithoutIdShifts runs.
 */
using ZalmeMex.Collections;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.Features.Strings;
using ZalmeMex.CStr;

namespace ZalmeMex.Devices.Ethernet.Gardera
{
    public class LinkableInviewGwInfo : LinkableCollectionWithSameStartId
    {
        private EthernetInviewGw _ethernetInviewGw;

        /// <summary>
        /// Each element kind numbers its own positions from 0, so descriptions, data and alarms
        /// reuse the same index values.
        /// </summary>
        protected override void InitWithoutIdShifts()
        {
            var itemInviewSerial = new ElementDescription(this, 0, CStrInverter.InviewGatewaySerialNumber, _ethernetInviewGw.InviewSerial, "Inview Serial Number");
            var itemInviewSw = new ElementDescription(this, 1, CStrInverter.InviewGatewaySoftwareVersion, _ethernetInviewGw.InviewSoftware, "Inview Software Version");
            // The IP address is passed as a getter rather than a value, so it is read from
            // DeviceInfoEth each time it is requested.
            var itemInviewIp = new ElementDescription(this, 2, CStrInverter.InviewGatewayIpAddress, GetIpAddress, null, "Inview Ip Address");

            var elementBusState = new ElementData(this, 0, InternalStr.New("Bus Status"), SomeEnum.Unit.None, _ethernetInviewGw.BusState, RecordMode.DisabledByDefault, "The State of the bus");
            var elementConfigState = new ElementData(this, 1, InternalStr.New("Configuration Status"), SomeEnum.Unit.None, _ethernetInviewGw.ConfigState, RecordMode.DisabledByDefault, "The state of the configuration");

            var alarmCommFailureGateway = new ElementAlarm(this, 0, InternalStr.New("Communication Failure With Gateway"), Group, Subgroup, SomeEnum.SeverityType.Major, 0, GetCommFailureGateway, "Communication Failure with Gateway, please check ethernet cable");
        }

        private string GetIpAddress()
        {
            return _ethernetInviewGw.DeviceInfoEth.IpAddress;
        }

        /// <summary>
        /// Returns the gateway's ConnectionFailure flag unchanged as the alarm condition.
        /// </summary>
        private bool GetCommFailureGateway()
        {
            return _ethernetInviewGw.ConnectionFailure;
        }
    }
}
