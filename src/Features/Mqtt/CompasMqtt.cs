/*
 * Keeps one MQTT client linked to a configured broker and relays the requests it receives to the
 * program's own web server. The settings objects are only read into private fields when
 * ManageConnection builds a client. RefreshConfig, OnRouteChange and the site's Apply control just
 * raise _needRestart, which the next thread pass turns into a disconnect and, on the pass after, a
 * rebuilt client and a new connection. Connect chooses Azure IoT Hub mode when the server name
 * contains "azure-devices" and a cluster/mac topic scheme otherwise, and that choice steers how
 * incoming messages are answered.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Web;
using ZalmeMex.CustLibs.jsonCF;
using ZalmeMex.CustLibs.Mqtt;
using ZalmeMex.CustLibs.Mqtt.Messages;
using static ZalmeMex.Elements.SomeEnum;
using Encoding = System.Text.Encoding;
using ZalmeMex.Entry;
using ZalmeMex.Authentication;
using ZalmeMex.Features.Authentication;
using ZalmeMex.Features.Feature;
using ZalmeMex.Features.Platform;
using ZalmeMex.Features.Time;
using ZalmeMex.Helpers;
using ZalmeMex.Monitoring;
using ZalmeMex.Mqtt;
using ZalmeMex.WebSrv;
using ZalmeMex.Optimization;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Macs;
using Org.BouncyCastle.Crypto.Parameters;

namespace ZalmeMex.Features.Mqtt
{
	public class CompasMqtt : CompasFeature
	{
		/// <summary>
		/// Connect sets Azure when the server name contains "azure-devices"; Armada is the enum
		/// default, held until then.
		/// </summary>
		public enum BrokerMode
		{
			Armada,
			Azure
		}

		/// <summary>
		/// Shape of the JSON body of an Azure "HttpRequest" method call: the raw HTTP request bytes
		/// to replay locally, and the URL that receives the web server's answer.
		/// </summary>
		public struct MqttHttpRequest
		{
			public string PostResponseTo;

			public byte[] HttpRequest;
		}

		public readonly LinkableMqttAgent LinkableMqttAgent;

		public readonly EntBoolCf MqttEnabled;

		public readonly EntStringCf MqttServer;

		public readonly EntUintCf MqttPort;

		public readonly EntStringCf MqttCluster;

		public readonly EntStringCfDelegates MqttCredential;

		public readonly EntBoolCf MqttSecured;

		public readonly EntBoolCf MqttPostEnabled;

		/// <summary>
		/// Holds the user name and password set through MqttCredential; ManageConnection copies
		/// them into _login and _password each time it rebuilds the client.
		/// </summary>
		internal readonly UserInfo Credential = new UserInfo(0, "", "");

		/// <summary>
		/// Raised by RefreshConfig and OnRouteChange; ManageConnection consumes it by disconnecting
		/// and clearing _initDone, so the following pass rebuilds the client.
		/// </summary>
		private bool _needRestart;

		private MqttClient _client;

		private string _clientId;

		private string _server;

		private uint _port;

		private string _login;

		private string _password;

		private bool _enabled;

		private bool _secured;

		private string _cluster;

		private BrokerMode _brokerMode;

		private int connectCounter;

		private string mac;

		private string _topicRequest;

		private string _topicRequestTunnel;

		/// <summary>
		/// Counts connect attempts, successful or not, since the last Disconnect; ConnectionFailure
		/// reports nothing while it is zero, so the alarm stays off before the first attempt.
		/// </summary>
		private int _counterConnect;

		/// <summary>
		/// False until ManageConnection has copied the settings and created _client; cleared again
		/// on every restart.
		/// </summary>
		private bool _initDone;

		public string LastExceptionMsg;

		/// <summary>
		/// Makes the first thread pass copy MqttEnabled into _enabled through UpdateEnabled,
		/// without flagging a restart.
		/// </summary>
		private bool _first;

		/// <summary>
		/// The MQTT link's settings, all off or empty (the port is the broker's default,
		/// CompasMqttBroker.MqttBrokerPort); the site links them as its settings 171..177
		/// (LinkableMqttAgent). The thread is CxcHpThreads.ThreadMqtt; its first pass reads MqttEnabled.
		/// </summary>
		public CompasMqtt(CompasGlobals compasGlobals)
			: base(compasGlobals, "MQTT")
		{
			MqttEnabled = new EntBoolCf(false, RefreshElements);
			MqttServer = new EntStringCf("");
			MqttPort = new EntUintCf(1883, 1, 65535);
			MqttCluster = new EntStringCf("");
			MqttCredential = new EntStringCfDelegates(Credential.GetStringLogPassword, Password_Delegate_Set);
			MqttSecured = new EntBoolCf(false);
			MqttPostEnabled = new EntBoolCf(false);
			LinkableMqttAgent = new LinkableMqttAgent(this);
			_first = true;
		}

		public override string FeatureDescription()
		{
			return "Implement MQTT client";
		}

		/// <summary>
		/// True only when both the link and live posting are switched on and the client reports a
		/// connection.
		/// </summary>
		public bool PostIsRequiredAndPossible()
		{
			return MqttEnabled.Value && MqttPostEnabled.Value && IsConnected();
		}

		protected override void StopFeature()
		{
			CompasGlobals.Threads.ThreadMqtt.Stop();
			Disconnect();
		}

		/// <summary>
		/// Callback handed to MqttEnabled. Shows or hides the link's other site elements, and only
		/// when the link goes from on to off does it call RefreshConfig; switching on does not call
		/// RefreshConfig here.
		/// </summary>
		public void RefreshElements()
		{
			LinkableMqttAgent.Enable(MqttEnabled.Value);
			if (!MqttEnabled.Value && _enabled)
			{
				RefreshConfig();
			}
		}

		/// <summary>
		/// Flags a restart whenever the link is on, or when it has just been turned off, then
		/// records the new state; ManageConnection returns at once while _enabled is false, so the
		/// flag is acted on only while the link is on.
		/// </summary>
		public void RefreshConfig()
		{
			if (MqttEnabled.Value)
			{
				_needRestart = true;
			}
			else if (!MqttEnabled.Value && _enabled)
			{
				_needRestart = true;
			}
			_enabled = MqttEnabled.Value;
		}


		public int Id { get; private set; }


		/// <summary>
		/// The answer of the program's own web server (its port on the loopback) to the request's bytes;
		/// null when it gives none.
		/// </summary>
		private byte[] GetResponse(byte[] httpRequest)
		{
			// The 30 s receive timeout bounds the wait for the web server's answer.
			using (var tcpClient = new TcpClient("127.0.0.1", CompasGlobals.Webserver.Port) { ReceiveTimeout = 30000 })
			using (var response = new MemoryStream())
			{
				tcpClient.GetStream().Write(httpRequest, 0, httpRequest.Length);
				// CopyTo reads until the server closes the connection, so the whole raw response,
				// headers included, ends up in the buffer.
				tcpClient.GetStream().CopyTo(response);
				return response.Length == 0 ? null : response.ToArray();
			}
		}

		public string GetState()
		{
			if (_client == null)
			{
				return "Disabled";
			}
			if (_client.IsConnected)
			{
				return "Connected";
			}
			return "Disconnected";
		}

		public bool IsConnected()
		{
			if (_client != null)
			{
				return _client.IsConnected;
			}
			return false;
		}

		/// <summary>
		/// True when the link is on, at least one connect attempt has been made since the last
		/// Disconnect, and no client is connected; the site's communication-failure alarm reads
		/// this.
		/// </summary>
		public bool ConnectionFailure()
		{
			if (_counterConnect > 0 && _enabled)
			{
				if (_client != null)
				{
					return !_client.IsConnected;
				}
				return true;
			}
			return false;
		}

		private void Disconnect()
		{
			if (_client != null)
			{
				try
				{
					if (_client.IsConnected)
					{
						base.Logger.Notice("Disconnecting");
						// Resetting the attempt count keeps ConnectionFailure quiet after a
						// deliberate disconnect.
						_counterConnect = 0;
						_client.Disconnect();
						base.Logger.Notice("Disconnected");
					}
				}
				catch (Exception ex)
				{
					base.Logger.Exception(ex);
				}
			}
		}

		/// <summary>
		/// HMAC-SHA256 of the UTF-8 text under a Base64-encoded key; a key that is not valid Base64
		/// makes Convert.FromBase64String throw.
		/// </summary>
		public static byte[] HashHmacSha256(string text, string key)
		{
			HMac hMac = new HMac(new Sha256Digest());
			hMac.Init(new KeyParameter(Convert.FromBase64String(key)));
			byte[] hash = new byte[hMac.GetMacSize()];
			byte[] bytes = Encoding.UTF8.GetBytes(text);
			hMac.BlockUpdate(bytes, 0, bytes.Length);
			hMac.DoFinal(hash, 0);
			return hash;
		}

		/// <summary>
		/// Builds an Azure IoT Hub shared-access token. The expiry is the Unix time in seconds plus
		/// expiryInSeconds, and the signature is the HMAC of the URL-encoded resource URI, a
		/// newline and that expiry. For example, 1,700,000,000 elapsed seconds plus 60 gives
		/// se=1700000060. The skn field is added only when a policy name is given.
		/// </summary>
		public static string GenerateSasToken(string resourceUri, string key, string policyName, int expiryInSeconds)
		{
			TimeSpan timeSpan = DateTime.UtcNow - new DateTime(1970, 1, 1);
			string expiry = Convert.ToString((int)timeSpan.TotalSeconds + expiryInSeconds);
			string stringToSign = HttpUtility.UrlEncode(resourceUri) + "\n" + expiry;
			string signature = Convert.ToBase64String(HashHmacSha256(stringToSign, key));
			string token = string.Format(CultureInfo.InvariantCulture, "SharedAccessSignature sr={0}&sig={1}&se={2}", HttpUtility.UrlEncode(resourceUri), HttpUtility.UrlEncode(signature), expiry);
			if (!string.IsNullOrEmpty(policyName))
			{
				token = token + "&skn=" + policyName;
			}
			return token;
		}

		/// <summary>
		/// Connects the client that ManageConnection created and subscribes to the request topics,
		/// returning whether the client is connected afterwards; every call, failing or not, raises
		/// _counterConnect.
		/// </summary>
		private bool Connect()
		{
			connectCounter++;
			mac = base.CompasGlobals.NetConnection.MacAddressString;
			try
			{
				int returnCode;
				// Azure mode: the device id is cluster#mac, the user name has the
				// hub/device/?api-version form, and the password is a SAS token valid for 60 s,
				// signed with the stored password as its Base64 key.
				if ((_server.IndexOf("azure-devices", StringComparison.Ordinal) != -1))
				{
					_brokerMode = BrokerMode.Azure;
					_clientId = _cluster + "#" + mac;
					string userName = _server + "/" + _clientId + "/?api-version=2021-04-12";
					string password = GenerateSasToken(_server + "/devices/" + _clientId, _password, null, 60);
					// Direct-method calls arrive under this prefix; ClientMqttMsgPublishReceived
					// drops any topic that does not start with it.
					_topicRequest = "$iothub/methods/POST/";
					returnCode = _client.Connect(_clientId, userName, password);
					if (returnCode == 0)
					{
						Console.WriteLine(DateTimeOptimized.ToStringKindUtcToIso(CompasStaticVars.CachedNow, ETimeZone.Local) + " Connected on Azure");
					}
				}
				else
				{
					// On the PC emulator the client id gets a prefix taken from the process name,
					// with "inview" tested before "ng". For example, "compas_inview.exe" with
					// cluster c1 and mac M gives "compas.inview:c:c1:m:M".
					if (CompasStaticVars.CompasMode == CompasMode.PcEmulator)
					{
						string appName = AppDomain.CurrentDomain.FriendlyName.ToLower();
						string clientIdPrefix = "compas";
						if (appName.IndexOf("inview") != -1)
						{
							clientIdPrefix += ".inview";
						}
						else if (appName.IndexOf("ng") != -1)
						{
							clientIdPrefix += ".ng";
						}

						_clientId = clientIdPrefix + ":c:" + _cluster + ":m:" + mac;
					}
					else
					{
						_clientId = mac;
					}
					_topicRequest = _cluster + "/compas/" + mac + "/http_request/";
					_topicRequestTunnel = _cluster + "/compas/" + mac + "/tcp_up/";
					// Outside Azure the broker user name is cluster|login, for example "c1|u1".
					returnCode = _client.Connect(_clientId, _cluster + "|" + _login, _password);
				}
				base.Logger.Notice("Connected to Mqtt Server: " + _server + " (" + returnCode + ")");
				// QoS 1 for the HTTP request topic and QoS 2 for the tunnel topic, each with a #
				// wildcard that covers all of its sub-topics.
				string[] topics = new string[2]
				{
					_topicRequest + "#",
					_topicRequestTunnel + "#"
				};
				byte[] qosLevels = new byte[2]
				{
					1,
					2
				};
				_client.Subscribe(topics, qosLevels);
				_counterConnect++;
				return _client.IsConnected;
			}
			catch (Exception ex)
			{
				// The inner exception's message is preferred; a socket error as the inner
				// exception also stores its code in LastExceptionMsg, which ManageConnection
				// prints on failure.
				string arg;
				if (ex.InnerException != null)
				{
					arg = ex.InnerException.Message;
					if (ex.InnerException is System.Net.Sockets.SocketException ex2)
					{
						LastExceptionMsg = "Socket error code: " + ex2.ErrorCode;
					}
				}
				else
				{
					arg = ex.Message;
				}
				base.Logger.Error("Failure: " + arg);
				_counterConnect++;
				return false;
			}
		}

		/// <summary>
		/// One pass of the connection cycle: copy the settings and create the client when needed,
		/// honour a pending restart, and otherwise connect if not connected. Does nothing while
		/// _enabled is false.
		/// </summary>
		private void ManageConnection()
		{
			if (!_enabled)
			{
				return;
			}
			try
			{
				if (!_initDone)
				{
					_port = MqttPort.Value;
					_server = MqttServer.Value;
					_login = Credential.Username;
					_password = Credential.Password;
					_secured = MqttSecured.Value;
					_cluster = MqttCluster.Value;
					// A restart flagged before this copy is dropped, because the copy already
					// reflects the current settings.
					_needRestart = false;
					// Unhooking the old client's events means a discarded client no longer calls
					// into this instance.
					if (_client != null)
					{
						_client.MqttMsgPublishReceived -= ClientMqttMsgPublishReceived;
						_client.ConnectionClosed -= ClientConnectionClosed;
						_client = null;
					}
					base.Logger.Notice(string.Concat("Init MQTT configuration (", _server, ":", _port, " on ", _cluster, " - Secured: ", _secured, ")"));
					_client = new MqttClient(base.Logger, _server, (int)_port, _secured, (X509Certificate)null, (X509Certificate)null, MqttSslProtocols.TLSv1_2);
					_client.MqttMsgPublishReceived += ClientMqttMsgPublishReceived;
					_client.ConnectionClosed += ClientConnectionClosed;
					base.Logger.Notice("MQTT Client Created");
					_initDone = true;
				}
				// Returns right after the disconnect; the next pass rebuilds the client with fresh
				// settings and then connects.
				if (_needRestart)
				{
					_needRestart = false;
					Disconnect();
					_initDone = false;
					return;
				}
				if (!_client.IsConnected)
				{
					base.Logger.Notice("Trying to Connect");
					if (!Connect())
					{
						base.Logger.Error("Connection Failure - Check cluster/log/pass - LastError: " + LastExceptionMsg);
					}
				}
			}
			catch (Exception ex)
			{
				base.Logger.Exception(ex);
				// The 10 s pause slows retries after an unexpected error, and it is skipped when
				// the thread is being stopped, so shutdown does not wait on it.
				if (!CompasGlobals.Threads.ThreadMqtt.MustBeStopped)
				{
					LastExceptionMsg = ex.Message;
					Thread.Sleep(10000);
				}
			}
		}

		public void UpdateEnabled()
		{
			_enabled = MqttEnabled.Value;
		}

		private void MqttThreadLoop()
		{
			if (_first)
			{
				UpdateEnabled();
				_first = false;
			}

			ManageConnection();
		}

		/// <summary>
		/// Publishes to cluster/compas/mac/xml_post/ without checking the connection; any failure,
		/// including a client not yet created, is logged and returns false.
		/// </summary>
		public bool PublishEvent(byte[] postBytes)
		{
			string topic = _cluster + "/compas/" + mac + "/xml_post/";
			try
			{
				_client.Publish(topic, postBytes);
				return true;
			}
			catch (Exception e)
			{
				base.Logger.Exception(e);
				return false;
			}
		}

		public bool PublishLegacyCompasHeartBeatIfConnected()
		{
			try
			{
				if (!IsConnected())
				{
					return false;
				}
				// The payload is the client id as UTF-8.
				_client.Publish(_cluster + "/compas/heartbeat", Encoding.UTF8.GetBytes(_clientId));
				return true;
			}
			catch (Exception e)
			{
				base.Logger.Exception(e);
				return false;
			}
		}

		public bool PublishInCLusterCompasClientIdIfConnected(string subTopic, byte[] postBytes)
		{
			try
			{
				if (!IsConnected())
				{
					return false;
				}
				// With cluster c1, mac M and subTopic x, the topic is "c1/compas/M/x".
				string topic = _cluster + "/compas/" + mac + "/";
				_client.Publish(topic + subTopic, postBytes);
				return true;
			}
			catch (Exception e)
			{
				base.Logger.Exception(e);
				return false;
			}
		}

		public bool PublishInCLusterCompasTunnelClientIdIfConnected(string subTopic, byte[] postBytes)
		{
			try
			{
				if (!IsConnected())
				{
					return false;
				}
				// tcp_down is the return direction of the tcp_up tunnel topic that Connect
				// subscribes to.
				string topic = _cluster + "/compas/" + mac + "/tcp_down/";
				_client.Publish(topic + subTopic, postBytes);
				return true;
			}
			catch (Exception e)
			{
				base.Logger.Exception(e);
				return false;
			}
		}

		public bool PublishInCLusterIfConnected(string subTopic, byte[] postBytes)
		{
			try
			{
				if (!IsConnected())
				{
					return false;
				}
				// A cluster-wide topic, for example "c1/" + subTopic.
				string topic = _cluster + "/";
				_client.Publish(topic + subTopic, postBytes);
				return true;
			}
			catch (Exception e)
			{
				base.Logger.Exception(e);
				return false;
			}
		}

		private void ClientConnectionClosed(object sender, EventArgs e)
		{
			base.Logger.Notice("Mqtt Connection Lost");
		}

		/// <summary>
		/// Topics outside _topicRequest are ignored, so tunnel messages are not handled here. Any
		/// exception, from bad JSON to an unreachable web server, is logged and the message is
		/// dropped.
		/// </summary>
		private void ClientMqttMsgPublishReceived(object sender, MqttMsgPublishEventArgs e)
		{
			if (!e.Topic.StartsWith(_topicRequest))
			{
				return;
			}

			try
			{
				if (_brokerMode == BrokerMode.Azure)
				{
					// The request is acknowledged only when Request accepts its bytes, and the web
					// server's real answer then goes by HTTP POST to PostResponseTo, not over
					// MQTT. For example, "$iothub/methods/POST/HttpRequest/?$rid=7" is
					// acknowledged on "$iothub/methods/res/200/?$rid=7".
					if (e.Topic.IndexOf("/POST/HttpRequest/", StringComparison.Ordinal) != -1)
					{
						using (JsonReader reader = new JsonReader(Encoding.UTF8.GetString(e.Message, 0, e.Message.Length)))
						{
							MqttHttpRequest mqttHttpRequest = JsonDeserializer.Deserialize<MqttHttpRequest>(reader);
							Request httpReq = new Request(new List<byte>(mqttHttpRequest.HttpRequest), base.CompasGlobals);
							if (httpReq.Valid)
							{
								Console.WriteLine(httpReq.UrlAbsolutePath);
								byte[] response = GetResponse(mqttHttpRequest.HttpRequest);
								string arg = "{\"status\":200, \"payload\":\"OK\"}";
								string topic = e.Topic.Replace("/POST/HttpRequest/", "/res/200/");
								byte[] bytes = Encoding.UTF8.GetBytes(arg);
								_client.Publish(topic, bytes);
								WebRequestSimple.PostRawBody(mqttHttpRequest.PostResponseTo, response, 30000);
							}
						}
					}
					else if (e.Topic.IndexOf("/POST/Echo/", StringComparison.Ordinal) != -1)
					{
						// Drops the first and last byte, so a payload of hi in quotes echoes hi
						// inside the status JSON; a payload shorter than two bytes throws and is
						// only logged.
						string payload = Encoding.UTF8.GetString(e.Message, 1, e.Message.Length - 2);
						string responseTopic = e.Topic.Replace("/POST/Echo/", "/res/200/");
						string s = "{\"status\":200, \"payload\":\"" + payload + "\"}";
						_client.Publish(responseTopic, Encoding.UTF8.GetBytes(s));
					}
				}
				else
				{
					// Non-Azure mode, where the payload itself is the raw HTTP request. The reply
					// topic swaps every "request" for "response", so "c1/compas/M/http_request/42"
					// becomes "c1/compas/M/http_response/42"; an empty web server answer is
					// replaced by the text ERROR.
					Request httpReq2 = new Request(new List<byte>(e.Message), base.CompasGlobals);
					if (httpReq2.Valid)
					{
						byte[] response2 = GetResponse(e.Message);
						if (response2 != null)
						{
							_client.Publish(e.Topic.Replace("request", "response"), response2);
						}
						else
						{
							_client.Publish(e.Topic.Replace("request", "response"), Encoding.UTF8.GetBytes("ERROR"));
						}
					}
				}
			}
			catch (Exception e2)
			{
				base.Logger.Exception(e2);
			}
		}

		public void ThreadFunction()
		{
			MqttThreadLoop();
		}

		/// <summary>
		/// A route change only flags a restart; the thread's next pass disconnects and rebuilds.
		/// </summary>
		public void OnRouteChange(string from, string to)
		{
			if (MqttEnabled.Value)
			{
				base.Logger.Notice("Changing local connection from " + from + " to " + to);
				_needRestart = true;
			}
		}

		/// <summary>
		/// Accepts "user:password" or a value without a colon, and refuses an empty value or one
		/// with more than one colon, such as "u:p:q"; the parsing itself is left to
		/// UserInfo.UpdateFromConfig.
		/// </summary>
		private SetValueCode Password_Delegate_Set(string value)
		{
			string[] parts = value.Split(':');
			if (parts.Length > 2 || (string.IsNullOrEmpty(value)))
			{
				return SetValueCode.BadArgument;
			}
			Credential.UpdateFromConfig(value);
			return SetValueCode.Ok;
		}
	}
}
