using System.Text;

using ZalmeMex.CustLibs.Mqtt.Messages;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Features.Mqtt
{
    /// <summary>
    /// One message
    /// </summary>
    public class MqttMessage
    {
        /// <summary>
        /// To get the data when was a message has been received
        /// </summary>
        public int TickCountReceived { get { return _tickCountReceived; } }
        /// <summary>
        /// Taken from CachedTickCount when the message object is built, so it has the cache's
        /// resolution.
        /// </summary>
        private int _tickCountReceived;

        /// <summary>
        /// The message Topic
        /// </summary>
        public string Topic { get { return _e.Topic; } }

        /// <summary>
        /// The message Payload
        /// </summary>
        public byte[] Payload { get { return _e.Message; } }

        /// <summary>
        /// Topic and Payload are read through the event args each time.
        /// </summary>
        private readonly MqttMsgPublishEventArgs _e;

        private readonly string[] _split;

        /// <summary>
        /// Construtor
        /// </summary>
        public MqttMessage(MqttMsgPublishEventArgs e)
        {
            _e = e;
            // Split once on '/'. Empty segments are kept: "a//b/" gives "a", "", "b", "".
            _split = (e.Topic).Split('/');
            _tickCountReceived = CompasStaticVars.CachedTickCount;
        }

        /// <summary>
        /// Payload as a string
        /// </summary>
        public string GetPayloadAsString()
        {
            return Encoding.UTF8.GetString(Payload, 0, Payload.Length);
        }

        /// <summary>
        /// Splitted Topic
        /// </summary>
        public string[] Split
        {
            get { return _split; }
        }
    }
}
