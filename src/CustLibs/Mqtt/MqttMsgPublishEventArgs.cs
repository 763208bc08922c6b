/*
 * Carries one received PUBLISH from the receive thread to MqttMsgPublishReceived handlers: the
 * topic and payload as parsed, plus the DUP, QoS and retain bits from the packet's flags, all
 * fixed at construction.
 */
using System;

namespace ZalmeMex.CustLibs.Mqtt.Messages
{
    /// <summary>
    /// A message published on a topic, as received.
    /// </summary>
    public class MqttMsgPublishEventArgs : EventArgs
    {
        /// <summary>
        /// qosLevel is the packet's own two-bit value, so it ranges from 0 to 3.
        /// </summary>
        public MqttMsgPublishEventArgs(string topic, byte[] message, bool dupFlag, byte qosLevel, bool retain)
        {
            Topic = topic;
            Message = message;
            DupFlag = dupFlag;
            QosLevel = qosLevel;
            Retain = retain;
        }

        public string Topic { get; private set; }

        public byte[] Message { get; private set; }

        public bool DupFlag { get; private set; }

        public byte QosLevel { get; private set; }

        public bool Retain { get; private set; }
    }

    public delegate void MqttMsgPublishEventHandler(object sender, MqttMsgPublishEventArgs e);
}
