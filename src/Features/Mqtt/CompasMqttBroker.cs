/*
 * Runs the program's embedded MQTT broker on MqttBrokerPort and passes every message published to
 * it on to named handlers. The broker and the handler table are static, so all instances share
 * them. InitIfnot creates and starts the broker once and wires connect and disconnect tracking
 * into ConnectedClientId; later calls reuse that broker until StopFeature clears it. Publish sends
 * directly through the broker, and RegisterContent exposes the broker's debug dump as the virtual
 * file mqtt_broker.txt.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ZalmeMex.CustLibs.Mqtt;
using ZalmeMex.CustLibs.Mqtt.Messages;
using ZalmeMex.Features.Feature;
using ZalmeMex.Features.Log;
using ZalmeMex.Features.WebSrv;
using ZalmeMex.Monitoring;
using ZalmeMex.Optimization;

namespace ZalmeMex.Features.Mqtt
{
	public class CompasMqttBroker : CompasFeature, IGenerateContent
	{
		/// <summary>
		/// Shared by all instances; null until InitIfnot succeeds, and null again after
		/// StopFeature.
		/// </summary>
		private static MqttBroker _broker;

		/// <summary>
		/// Ids of the clients that are currently connected, each listed once; access is guarded by
		/// locking the list itself.
		/// </summary>
		public readonly List<string> ConnectedClientId = new List<string>();

		public delegate void MqttMessageHandler(MqttMessage msg);

		public static int MqttBrokerPort = 1883;
		/// <summary>
		/// Static, so registered handlers outlive any one instance; guarded by locking the
		/// dictionary.
		/// </summary>
		private static readonly Dictionary<string, MqttMessageHandler> DicoMqttMessageHandlers = new Dictionary<string, MqttMessageHandler>();

		public override string FeatureDescription()
		{
			return "Implement MQTT broker";
		}

		public CompasMqttBroker(CompasGlobals compasMonitoringGlobals)
			: base(compasMonitoringGlobals, "MQTT Broker")
		{
			InitLogger("mqtt_broker", 300);
		}

		/// <summary>
		/// Returns true at once if a broker already exists; otherwise it starts one and returns
		/// false only when that throws.
		/// </summary>
		public bool InitIfnot()
		{
			if (_broker != null)
			{
				return true;
			}

			try
			{
				Logger.Notice("Init Mqtt Broker");
				InitBroker();
			}
			catch (Exception e)
			{
				Logger.Exception(e);
				return false;
			}

			return true;
		}

		private void InitBroker()
		{
			_broker = new MqttBroker(CompasGlobals, MqttBrokerPort);
			_broker.ClientConnected += b_ClientConnected;
			_broker.ClientDisconnected += b_ClientDisconnected;
			_broker.UserAuth = b_UserAuth;
			_broker.MqttMsgPublishReceivedDirectHandler += ClientMqttMsgPublishReceived;
			_broker.Start();
			Logger.Notice("#Broker is ready");
		}

		/// <summary>
		/// Needs a started broker, because _broker is null until InitIfnot succeeds.
		/// </summary>
		public void Publish(string topic, string content)
		{
			byte[] payLoad = Encoding.UTF8.GetBytes(content);
			if (Logger.NeedLog(LogEntryLevel.Debug))
			{
				Logger.Debug("[TX] " + topic + " (" + payLoad.Length + ")");
			}
			_broker.DirectPublish(topic, payLoad);
		}

		protected override void StopFeature()
		{
			if (_broker != null)
			{
				try
				{
					_broker.Stop();
				}
				catch (Exception e)
				{
					Console.WriteLine(e);
				}
				_broker = null;
			}
		}

		private void ClientConnectionClosed(object sender, EventArgs e)
		{
			Logger.Notice("#Mqtt broker: Client Connection Lost");
		}


		/// <summary>
		/// Replaces any handler already registered under the same name, so registering "a" twice
		/// keeps only the second delegate.
		/// </summary>
		public void AddMqttMessageHandler(string name, MqttMessageHandler mqttMessageHandler)
		{
			lock (DicoMqttMessageHandlers)
			{
				if (DicoMqttMessageHandlers.ContainsKey(name))
				{
					DicoMqttMessageHandlers.Remove(name);
				}

				DicoMqttMessageHandlers.Add(name, mqttMessageHandler);
			}
		}

		/// <summary>
		/// Handlers run under the table lock on the broker's receive path; an exception in one of
		/// them skips the rest and the echo, and is only logged.
		/// </summary>
		private void ClientMqttMsgPublishReceived(object sender, MqttMsgPublishEventArgs e)
		{
			try
			{
				if (Logger.NeedLog(LogEntryLevel.Debug))
				{
					Logger.Debug("[RX] " + e.Topic + "  (L" + e.Message.Length + " Q" + e.QosLevel + " R" + e.Retain + ")");
				}
				MqttMessage msg = new MqttMessage(e);
				lock (DicoMqttMessageHandlers)
				{
					foreach (MqttMessageHandler handler in DicoMqttMessageHandlers.Values)
					{
						handler.Invoke(msg);
					}
				}

				// Topics under test/echo are echoed back, for example test/echo/x to
				// test/echo/x/response.
				if (e.Topic.StartsWith("test/echo"))
				{
					Publish(e.Topic + "/response", Encoding.UTF8.GetString(e.Message, 0, e.Message.Length));
				}
			}
			catch (Exception ex)
			{
				Logger.Exception(ex);
			}
		}

		public void RegisterContent()
		{
			CompasGlobals.Webserver.AddVirtualFileStringBuilder("mqtt_broker.txt", ProcessRequestDelegate);
		}

		/// <summary>
		/// Replaces the caller's builder with a new one that holds either the broker's dump or a
		/// not-started note.
		/// </summary>
		private void ProcessRequestDelegate(ref StringBuilder strB, ZalmeMex.WebSrv.InfoForResponseGeneration info)
		{
			StringBuilder strb = new StringBuilder();
			if (_broker != null)
			{
				_broker.AppendDebugInfo(strb);
			}
			else
			{
				strb.Append("Broker is not started");
			}

			strB = strb;
		}

		private void b_ClientConnected(MqttBrokerClient c)
		{
			lock (ConnectedClientId)
			{
				if (!ConnectedClientId.Contains(c.ClientId))
				{
					ConnectedClientId.Add(c.ClientId);
				}
			}

			Logger.Notice("#Broker connection: " + c.ClientId);
		}

		private void b_ClientDisconnected(MqttBrokerClient c)
		{
			lock (ConnectedClientId)
			{
				if (ConnectedClientId.Contains(c.ClientId))
				{
					ConnectedClientId.Remove(c.ClientId);
				}
			}

			Logger.Notice("#Broker disconnection: " + c.ClientId);
		}

		private static bool b_UserAuth(string name, string pwd)
		{
			return true;
		}
	}
}
