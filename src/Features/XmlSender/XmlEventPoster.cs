/*
 * Builds XML event documents from the site's equipment tree and delivers them to a primary and a
 * secondary HTTP(S) server, to two MQTT clients, and optionally as a periodic heartbeat. A
 * scheduled function runs PrepareNextPostIfNecessary every few seconds to fill whichever byte
 * buffers are empty. The feature thread's ThreadFunction runs PostIfNecessary, which sends each
 * filled buffer and clears it only after a successful delivery, so a failed message stays queued
 * and is retried on the next pass. The two sides share the buffers and the _busyPreparing flag,
 * which makes the sender wait while preparation runs. The Bind methods expose the settings and a
 * heartbeat failure alarm on an equipment.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using ZalmeMex.CStr;
using ZalmeMex.Elements;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Entry;
using ZalmeMex.Features.Authentication;
using ZalmeMex.Features.Feature;
using ZalmeMex.Features.Mqtt;
using ZalmeMex.Features.Scheduler;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.Time;
using ZalmeMex.Features.TrustStore;
using ZalmeMex.Features.Xml;
using ZalmeMex.Monitoring;
using Org.BouncyCastle.Tls;
using uint32 = System.UInt32;
using PostStatus = ZalmeMex.Elements.SomeEnum.PostStatus;

namespace ZalmeMex.Features.XmlSender
{
    public class XmlEventPoster : CompasFeatureWithThread
    {
        #region Private fields

        /// <summary>
        /// Set when a heartbeat reached neither the primary nor, where fallback is allowed, the
        /// secondary server. Cleared by a successful heartbeat post or when the heartbeat is
        /// disabled; the alarm bound in BindCt21 reads it.
        /// </summary>
        private bool _heartbeatPostFailure;
        private string _postTargetUrlPrimary;
        /// <summary>
        /// Milliseconds, copied into HttpWebRequest.Timeout for plain HTTP posts; the configuration
        /// setter limits it to 500–600000.
        /// </summary>
        private uint _postTimeout;
        /// <summary>
        /// True: message 1 and the heartbeat fall back to the secondary server after a failed
        /// primary post, and no separate message 2 is built. False: UpdateBytesToPostTo2 builds its
        /// own message for the secondary server.
        /// </summary>
        private readonly EntBoolCf _xmlEventsSecondaryPostOnlyIfPrimaryFailure;
        /// <summary>
        /// Raised by PrepareNextPostIfNecessary for the whole of its buffer work and lowered in its
        /// finally block; PostIfNecessary polls it before reading any buffer.
        /// </summary>
        private bool _busyPreparing;
        /// <summary>
        /// Pending document for the primary server; null means nothing is waiting. It stays set
        /// after a failed post, so no newer document is built until this one is delivered.
        /// </summary>
        private byte[] _bytesToPost1;
        /// <summary>
        /// Pending document for the secondary server, filled only when fallback-only mode is off.
        /// </summary>
        private byte[] _bytesToPost2;
        /// <summary>
        /// Pending heartbeat document. It is also nulled by ResetHearthbeatTime, which runs after
        /// any successful plain-HTTP post.
        /// </summary>
        private byte[] _bytesToPostHeartBeat;
        /// <summary>
        /// Pending documents for the first and second MQTT client, built and retried the same way
        /// as the HTTP buffers.
        /// </summary>
        private byte[] _bytesToPostMqtt1;
        private byte[] _bytesToPostMqtt2;
        private float _heartbeatTimeMinutes;	// Period in minutes between two identical message (0), in order words hearbeat.
        /// <summary>
        /// Table selection flags, written together by the TablesToPostOnEvent setter and copied
        /// into each event document's EtsiXmlInfo.
        /// </summary>
        private bool _postAlarm;
        private bool _postConfig;
        private bool _postControl;
        private bool _postData;
        private bool _postDescription;
        private string _postLogOnPrimary;
        private string _postLogOnSecondary;
        private string _postPasswordPrimary;
        private string _postPasswordSecondary;
        private string _postTargetUrlSecondary;
        /// <summary>
        /// Countdown to the next heartbeat. It stays null until HeartbeatTimeMinutes is first set,
        /// and the preparer reads it only when the period is non-zero, which requires that setter
        /// to have run.
        /// </summary>
        private WaitForTicks _waitSendHeartbeat;

        #endregion

        #region Public fields

        /// <summary>
        /// Master switch: when false, both preparing and posting return at once and the buffers are
        /// left as they are.
        /// </summary>
        public readonly EntBoolCf EventPostActivated;

        #endregion

        #region Private fields

        /// <summary>
        /// Scheduler registration; null until InitFeature runs, after which the posting period
        /// lives in its PeriodMs.
        /// </summary>
        private ScheduledFunction _postEvents;
        /// <summary>
        /// Period in seconds used for the registration and returned before it exists.
        /// </summary>
        private uint _secondBetweenTwoPost;

        #endregion

        #region Overrides

        public override string FeatureDescription() { return "XML posting agent to remote server"; }
        /// <summary>
        /// Asked both when an MQTT document is built and again when it is sent; a document built
        /// while a client was ready stays queued if the client is not ready at send time.
        /// </summary>
        private bool PostToMqtt1 { get { return CompasGlobals.CompasMqtt.PostIsRequiredAndPossible(); } }
        private bool PostToMqtt2 { get { return CompasGlobals.CompasMqtt2.PostIsRequiredAndPossible(); } }

        #endregion

        #region Construction

        /// <summary>
        /// Sets defaults: a 100000 ms timeout, secondary used only as fallback, every table except
        /// control, a 2 s preparation period and a heartbeat period of 0, which disables the
        /// heartbeat.
        /// </summary>
        public XmlEventPoster(CompasGlobals compasGlobals)
            : base(compasGlobals, "Event Poster", null, 1500, ThreadPriority.BelowNormal)
        {
            // Some data need initialization
            _postTargetUrlPrimary = "";
            _postTimeout = 100000;
            _xmlEventsSecondaryPostOnlyIfPrimaryFailure = new EntBoolCf(true);
            _postAlarm = true;
            _postConfig = true;
            _postData = true;
            _postDescription = true;
            _postLogOnPrimary = "";
            _postLogOnSecondary = "";
            _postPasswordPrimary = "";
            _postPasswordSecondary = "";
            _postTargetUrlSecondary = "";
            _secondBetweenTwoPost = 2;

            InitLogger("xml_post", 300);
            EventPostActivated = new EntBoolCf(true);

            // Both values are static on ServicePointManager, so they apply to every request made
            // through it in the process, not only to this poster. Idle connections are closed
            // after 1000 ms.
            ServicePointManager.DefaultConnectionLimit = 4;
            ServicePointManager.MaxServicePointIdleTime = 1000;
        }

        protected override void InitFeature()
        {
            // The period is converted to milliseconds here; with the default of 2 s the preparer
            // runs every 2000 ms. The largest allowed setting, 3600, gives 3600000, which fits in
            // an int.
            _postEvents = CompasGlobals.ScheduledFunctions.RegisterScheduledFunction("Post Events",
                                                                                        PrepareNextPostIfNecessary,
                                                                                        (int)_secondBetweenTwoPost*1000);
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Before InitFeature, returns the stored seconds. Afterwards, reads the scheduler's period
        /// with integer division, so a period of 2500 ms reads back as 2.
        /// </summary>
        public UInt32 SecondsBetweenTwoPost
        {
            get
            {
                if (_postEvents == null)
                    return _secondBetweenTwoPost;
                else
                    return (UInt32)(_postEvents.PeriodMs / 1000);
            }
            // Updates the live scheduler period when one is registered; otherwise the value is
            // used when InitFeature registers it.
            set
            {
                _secondBetweenTwoPost = value;
                if (_postEvents!=null)
                    _postEvents.PeriodMs = (int)_secondBetweenTwoPost * 1000;
            }
        }

        public float HeartbeatTimeMinutes
        {
            get { return (_heartbeatTimeMinutes); }
            // Each set starts a fresh countdown, so the first heartbeat comes one full period
            // after the change, not immediately.
            set
            {
                _heartbeatTimeMinutes = value;
                _waitSendHeartbeat = new WaitForTicks(TimeSpan.FromMinutes(_heartbeatTimeMinutes));
            }
        }

        public string PostLogOnPrimary
        {
            get { return _postLogOnPrimary; }
            set { _postLogOnPrimary = value; }
        }

        public string PostLogOnSecondary
        {
            get { return _postLogOnSecondary; }
            set { _postLogOnSecondary = value; }
        }

        public string PostPasswordPrimary
        {
            get { return _postPasswordPrimary; }
            set { _postPasswordPrimary = value; }
        }

        public string PostPasswordSecondary
        {
            get { return _postPasswordSecondary; }
            set { _postPasswordSecondary = value; }
        }

        public string PostTargetUrlSecondary
        {
            get { return _postTargetUrlSecondary; }
            set { _postTargetUrlSecondary = value; }
        }

        /// <summary>
        /// Rebuilds a comma list in the fixed order description, alarm, data, config, control,
        /// whatever order was set. Setting "data,alarm" reads back as "alarm,data"; with every flag
        /// off the result is "".
        /// </summary>
        public string TablesToPostOnEvent
        {
            get
            {
                string tables="";

                if (_postDescription) tables += "description";
                if (_postAlarm) { if (!string.IsNullOrEmpty(tables)) tables += ",alarm"; else tables += "alarm"; }
                if (_postData) { if (!string.IsNullOrEmpty(tables)) tables += ",data"; else tables += "data"; }
                if (_postConfig) { if (!string.IsNullOrEmpty(tables)) tables += ",config"; else tables += "config"; }
                if (_postControl) { if (!string.IsNullOrEmpty(tables)) tables += ",control"; else tables += "control"; }

                return tables;
            }
            // Each flag is set by an ordinal, case-sensitive substring search, so spaces and
            // separators do not matter and any text that contains a word enables it. "metadata"
            // enables data, while "Alarm" enables nothing. A null value throws when IndexOf is
            // called.
            set
            {
                string v = value;

                _postDescription = (v.IndexOf("description", StringComparison.Ordinal) != -1);
                _postData = (v.IndexOf("data", StringComparison.Ordinal) != -1);
                _postAlarm = (v.IndexOf("alarm", StringComparison.Ordinal) != -1);
                _postConfig = (v.IndexOf("config", StringComparison.Ordinal) != -1);
                _postControl = (v.IndexOf("control", StringComparison.Ordinal) != -1);
            }
        }

        public bool HeartbeatPostFailure
        {
            get { return _heartbeatPostFailure; }
        }

        public string PostTargetUrlPrimary
        {
            get { return _postTargetUrlPrimary; }
            set { _postTargetUrlPrimary = value; }
        }

        public UInt32 PostTimeout
        {
            get { return _postTimeout; }
            set { _postTimeout = value; }
        }

        public EntBoolCf XmlEventsSecondaryPostOnlyIfPrimaryFailure
        {
            get { return _xmlEventsSecondaryPostOnlyIfPrimaryFailure; }
        }

        #endregion

        #region ThreadFunction

        /// <summary>
        /// Runs one delivery pass in this order: message 1 with fallback, message 2, heartbeat with
        /// fallback, MQTT 1, MQTT 2. A buffer is nulled only when its delivery succeeds, so
        /// failures are retried on later passes without being rebuilt.
        /// </summary>
        private void PostIfNecessary()
        {
            if (!EventPostActivated.Value)
                return;

            // Waits in steps of 100 ms while the scheduled preparer is filling buffers, so a
            // buffer is not read while it is being built.
            while (_busyPreparing)
                Thread.Sleep(100);

            // Post message 1
            if (_bytesToPost1 != null)
            {
                // Primary first. In fallback mode a success on either server clears the buffer.
                // With fallback off, a failed message 1 stays queued for the primary server only.
                PostStatus status = PostMsg(_postTargetUrlPrimary, _postLogOnPrimary, _postPasswordPrimary, _bytesToPost1, PostTimeout);
                if (status == PostStatus.Ok)
                {
                    Logger.Notice("Event Post Ok to Server 1");
                    _bytesToPost1 = null;
                }
                else
                {
                    Logger.Error("Event Post NOk to Server 1 : " + status);
                    // The fallback is tried only when fallback mode is on and a secondary URL is
                    // configured; otherwise message 1 waits for the primary server.
                    if (_xmlEventsSecondaryPostOnlyIfPrimaryFailure.Value && !String.IsNullOrEmpty(_postTargetUrlSecondary))
                    {
                        // We should send data to server 2
                        PostStatus secondaryStatus = PostMsg(_postTargetUrlSecondary, _postLogOnSecondary, _postPasswordSecondary, _bytesToPost1, PostTimeout);
                        if (secondaryStatus == PostStatus.Ok)
                        {
                            _bytesToPost1 = null;
                            Logger.Notice("Event Post Ok to Server 2 (1 Unavailable)");
                        }
                        else
                            Logger.Error("Event Post NOk to Server 2 : " + secondaryStatus);
                    }
                }
            }

            // Post message 2
            if (_bytesToPost2 != null && !String.IsNullOrEmpty(_postTargetUrlSecondary))
            {
                // Message 2 goes only to the secondary server and has no fallback; it is built
                // only when fallback mode is off.
                PostStatus status = PostMsg(_postTargetUrlSecondary, _postLogOnSecondary, _postPasswordSecondary, _bytesToPost2, PostTimeout);
                if (status == PostStatus.Ok)
                {
                    _bytesToPost2 = null;
                    Logger.Notice("Event Post Ok to Server 2");
                }
                else
                    Logger.Error("Event Post NOk to Server 2 : " + status);
            }


            // Message heartbeat
            if (_bytesToPostHeartBeat != null)
            {
                // A successful plain-HTTP post of message 1 or 2 earlier in this pass runs
                // ResetHearthbeatTime, which nulls this buffer. A heartbeat queued before the pass
                // is then not sent.
                PostStatus status = PostMsg(_postTargetUrlPrimary, _postLogOnPrimary, _postPasswordPrimary, _bytesToPostHeartBeat, PostTimeout);
                if (status == PostStatus.Ok)
                {
                    _heartbeatPostFailure = false;
                    _bytesToPostHeartBeat = null;
                    Logger.Notice("Heartbeat Post Ok to Server 1");
                }
                else
                {
                    Logger.Error("Heartbeat Post NOk to Server 1 : " + status);
                    // The failure flag ends up true when the primary fails and either the fallback
                    // is not allowed or the secondary also fails.
                    if (_xmlEventsSecondaryPostOnlyIfPrimaryFailure.Value && !String.IsNullOrEmpty(_postTargetUrlSecondary))
                    {
                        // We should send data to server 2
                        PostStatus secondaryStatus = PostMsg(_postTargetUrlSecondary, _postLogOnSecondary, _postPasswordSecondary, _bytesToPostHeartBeat, PostTimeout);
                        if (secondaryStatus == PostStatus.Ok)
                        {
                            _bytesToPostHeartBeat = null;
                            _heartbeatPostFailure = false;
                            Logger.Notice("Heartbeat Post Ok to Server 2 (1 Unavailable)");
                        }
                        else
                        {
                            _heartbeatPostFailure = true;
                            Logger.Error("Heartbeat Post NOk to Server 2 : " + secondaryStatus);
                        }
                    }
                    else
                        _heartbeatPostFailure = true;
                }
            }

            // Mqtt 1 message
            if (_bytesToPostMqtt1 != null && (PostToMqtt1))
            {
                // Sending is skipped, and the document kept, while the client reports that posting
                // is not both required and possible.
                bool success = CompasGlobals.CompasMqtt.PublishEvent(_bytesToPostMqtt1);
                if (success)
                {
                    _bytesToPostMqtt1 = null;
                    Logger.Notice("Event Post Ok to Server MQTT");
                }
                else
                    Logger.Error("Event Post NOk to Server MQTT");
            }

            // Mqtt 2 message
            if (_bytesToPostMqtt2 != null && (PostToMqtt2))
            {
                bool success = CompasGlobals.CompasMqtt2.PublishEvent(_bytesToPostMqtt2);
                if (success)
                {
                    _bytesToPostMqtt2 = null;
                    Logger.Notice("Event Post Ok to Server MQTT2");
                    // MQTT 2 is the last step, so this return ends the pass just as falling
                    // through would.
                    return;
                }
                Logger.Error("Event Post NOk to Server MQTT2");
            }
        }

        /// <summary>
        /// Fills only buffers that are empty, so a message still waiting to be delivered blocks
        /// newer documents for that destination. Any exception is logged and the busy flag is still
        /// lowered.
        /// </summary>
        private void PrepareNextPostIfNecessary()
        {
            if (!EventPostActivated.Value)
                return;

            try
            {
                _busyPreparing = true;

                // Message 1
                if (_bytesToPost1==null)
                    UpdateBytesToPostTo1();

                // Message 2
                if (_bytesToPost2 == null)
                    UpdateBytesToPostTo2();

                // Mqtt1 Messages
                if (_bytesToPostMqtt1==null)
                    UpdateBytesToPostMqtt1();

                // Mqtt2 Messages
                if (_bytesToPostMqtt2 == null)
                    UpdateBytesToPostMqtt2();

                // Heartbeat
                if (Math.Abs(_heartbeatTimeMinutes) < 0.01f) // Float depend on machine... first have to put the float value to 0.
                {
                    // A period within 0.01 of zero disables the heartbeat. Clearing the failure
                    // flag here turns the alarm off, and clearing the buffer drops any heartbeat
                    // still queued.
                    _heartbeatPostFailure = false;
                    _bytesToPostHeartBeat = null;
                }
                else
                {
                    // When the countdown expires while a heartbeat is still queued, no new one is
                    // built and the countdown is not restarted, so the queued heartbeat keeps
                    // being retried.
                    if (_waitSendHeartbeat.TimeIsUp)
                    {
                        if (_bytesToPostHeartBeat == null)
                        {
                            // Must run before UpdateBytesXmlHeartBeat, because ResetHearthbeatTime
                            // nulls the heartbeat buffer that the builder then fills.
                            ResetHearthbeatTime();
                            UpdateBytesXmlHeartBeat();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
            }
            finally
            {
                _busyPreparing = false;
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Sends the request over a BouncyCastle TLS connection to the URI host and port, using a
        /// hand-written HTTP/1.1 header with Connection: close. The server certificate is handled
        /// by ManagedTlsClient. The result is Ok only when the exchange finishes without an
        /// exception and the reply status is 2xx; the response text is logged, and the timeout
        /// argument is not applied here.
        /// </summary>
        private PostStatus PostMsgHttps(WebRequest webRequest, byte[] content, uint timeout)
        {
            try
            {
                // For an https URI with no explicit port, Uri.Port reports 443.
                using (TcpClient tcpClient = new TcpClient(webRequest.RequestUri.Host, webRequest.RequestUri.Port))
                {
                    // The TLS protocol is constructed over the TCP stream, and Connect runs the
                    // handshake before any HTTP bytes are written.
                    TlsClientProtocol tlsClientProtocol = new TlsClientProtocol(tcpClient.GetStream());
                    tlsClientProtocol.Connect(new ManagedTlsClient(CompasGlobals, webRequest.RequestUri.Host));
                    using (Stream stream = tlsClientProtocol.Stream)
                    {
                        StringBuilder sb = new StringBuilder();
                        // Write http header
                        sb.Append("POST " + webRequest.RequestUri.AbsolutePath + " HTTP/1.1\r\n");
                        sb.Append("Host: " + webRequest.RequestUri.Host + "\r\n");
                        // Reuses the Basic Authorization header that PostMsg added to the request,
                        // if any.
                        string authorization = webRequest.Headers["Authorization"];
                        if (!string.IsNullOrEmpty(authorization))
                            sb.Append("Authorization: " + authorization + "\r\n");
                        sb.Append("Content-Type: text/xml; charset=utf-8\r\n");
                        // Content-Length is the byte count of the already encoded body, not a
                        // character count.
                        sb.Append("Content-Length: " + content.Length + "\r\n");
                        sb.Append("Connection: close\r\n\r\n");
                        // The header is ASCII-encoded; the body bytes are written unchanged after
                        // it.
                        byte[] bytesHttpHeader = System.Text.Encoding.ASCII.GetBytes(sb.ToString());
                        // Send header
                        stream.Write(bytesHttpHeader, 0, bytesHttpHeader.Length);
                        // Send content
                        stream.Write(content, 0, content.Length);
                        // Read response
                        int bytesRead = 0;
                        string responseString = "";
                        byte[] tmpBuffer = new byte[1000];
                        // A read that fills the whole buffer leads to another read, and a shorter
                        // read ends the loop. A 1500-byte reply delivered as 1000 and then 500
                        // bytes is read in full.
                        do
                        {
                            bytesRead = stream.Read(tmpBuffer, 0, tmpBuffer.Length);
                            responseString += System.Text.Encoding.ASCII.GetString(tmpBuffer, 0, bytesRead);
                        } while (bytesRead == tmpBuffer.Length);
                        Logger.Notice("Http Post Result: " + responseString);
                        // The status code is the second space-separated token of the reply.
                        // "HTTP/1.1 204 No Content" gives "204" and Ok; "HTTP/1.1 500 Internal
                        // Server Error" gives Error, as does a reply with no space at all.
                        string[] statusParts = responseString.Split(' ');
                        if (statusParts.Length < 2 || !statusParts[1].StartsWith("2", StringComparison.Ordinal))
                            return PostStatus.Error;
                        return PostStatus.Ok;
                    }
                }
            }
            catch (TlsFatalAlert ex)
            {
                Logger.Error("TLS ERROR: " + ex.Message);
                return PostStatus.Error;
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                return PostStatus.Error;
            }
        }

        /// <summary>
        /// Returns a PostStatus instead of throwing. An empty server gives Error. On the plain
        /// path, IOException and unclassified exceptions give Timeout, a WebException with
        /// ConnectFailure gives FatalError, and other WebExceptions give Error. The https path
        /// returns whatever PostMsgHttps reports.
        /// </summary>
        private PostStatus PostMsg(string server, string login, string password, byte[] bytes, uint timeout)
        {
            try
            {
                if (string.IsNullOrEmpty(server)) return PostStatus.Error;
                HttpWebRequest request = null;
                try
                {
                    // The request is still built for https, because PostMsgHttps reads its URI and
                    // Authorization header.
                    request = (HttpWebRequest)WebRequest.Create(server);
                    request.ContentType = "text/xml";
                    request.KeepAlive = false;
                    // With write buffering off, ContentLength must be set before GetRequestStream
                    // is called, which the order below keeps.
                    request.AllowWriteStreamBuffering = false;
                    if (!string.IsNullOrEmpty(login) && !string.IsNullOrEmpty(password))
                    {
                        Encoding encoding = Encoding.ASCII;
                        // Basic credentials are "login:password" as ASCII, then Base64. They are
                        // added only when both parts are non-empty.
                        byte[] bytesBase64 = encoding.GetBytes(login + ":" + password);
                        request.Headers.Add("Authorization", "Basic " + Convert.ToBase64String(bytesBase64));
                    }
                    request.Method = "POST";
                    // The uint is cast to int; the configured range, at most 600000, fits.
                    request.Timeout = (int)timeout;
                    request.ContentLength = bytes.Length;
                    // A case-sensitive prefix test picks the TLS path; any other URL goes through
                    // HttpWebRequest.
                    if (server.StartsWith("https://"))
                        return PostMsgHttps(request, bytes, timeout);
                    else
                    { 
                        // The request stream is disposed before GetResponse so the body is
                        // complete when the response is read.
                        using (Stream requestStream = request.GetRequestStream())
                        requestStream.Write(bytes, 0, bytes.Length);
                        // HttpWebRequest.GetResponse throws WebException for error status codes,
                        // so reaching this block means the server accepted the post.
                        using (var response = (HttpWebResponse)request.GetResponse())
                        using (var responseStream = response.GetResponseStream())
                        {
                            if (responseStream == null) return PostStatus.Error;
                            using (var reader = new StreamReader(responseStream, Encoding.UTF8))
                            {
                                // The response body is read and discarded; only the absence of an
                                // exception counts.
                                reader.ReadToEnd();
                            }
                            // Any successful plain-HTTP post, not only a heartbeat, restarts the
                            // heartbeat countdown and drops a queued heartbeat.
                            ResetHearthbeatTime();
                            return PostStatus.Ok;
                        }
                    }
                }
                catch (IOException ex)
                {
                    Logger.Exception(ex);
                    return PostStatus.Timeout;
                }
                catch (WebException ex)
                {
                    Logger.Exception(ex);
                    return ex.Status == WebExceptionStatus.ConnectFailure ? PostStatus.FatalError : PostStatus.Error;
                }
                catch (Exception ex)
                {
                    Logger.Exception(ex);
                    return PostStatus.Timeout;
                }
                finally
                {
                    // Abort runs after every outcome, releasing the request and its connection.
                    if (request != null) request.Abort();
                }
            }
            catch (IOException ex)
            {
                Logger.Exception(ex);
                return PostStatus.Timeout;
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                return PostStatus.Timeout;
            }
        }

        /// <summary>
        /// Always clears the queued heartbeat. It restarts the countdown only when the heartbeat is
        /// enabled; when disabled the old timer object stays.
        /// </summary>
        private void ResetHearthbeatTime()
        {
            _bytesToPostHeartBeat = null;
            if (Math.Abs(_heartbeatTimeMinutes) > 0.01f) // Float depend on machine... first have to put the float value to 0.
                _waitSendHeartbeat = new WaitForTicks(TimeSpan.FromMinutes(_heartbeatTimeMinutes));
        }

        /// <summary>
        /// Builds a document only when MQTT 1 is ready and the site reports new events for it.
        /// Otherwise the buffer stays null and the check repeats on the next tick.
        /// </summary>
        private void UpdateBytesToPostMqtt1()
        {
            try
            {
                if (PostToMqtt1 && CompasGlobals.Site.HasNewEventToPostToMqtt1Recursive())
                {
                    using (var ms = new MemoryStream())
                    using (XmlWriter writer = XmlWriter.Create(ms, XmlGenerator.DefaultXmlWriterSettings))
                    {
                        writer.WriteStartDocument(true);
                        EtsiXmlInfo myInfo = new EtsiXmlInfo
                        {
                            User = AuthenticationMgr.UserInternalOperation,
                            Level = 5,
                            GetDescription = _postDescription,
                            GetAlarm = _postAlarm,
                            GetEvent = true,
                            GetData = _postData,
                            GetConfiguration = _postConfig,
                            GetAlarmUnactive = true,
                            GetControl = _postControl,
                            GetOnlyEventToSend = 10
                        };  // We send in priority level 5 (CRITICAL)
                        myInfo.User = AuthenticationMgr.UserInternalOperation;
                        // The GetOnlyEventToSend values that select what each document carries are
                        // 1 primary, 2 secondary, 10 and 11 for the two MQTT clients, and 0 for
                        // the heartbeat.
                        EquipmentXml.XmlWriterAddNodeInfo(myInfo, CompasGlobals.Site, writer, true, myInfo.Level);
                        writer.WriteEndDocument();
                        // The writer is flushed before ToArray so all pending output is in the
                        // memory stream; disposal happens only after the copy.
                        writer.Flush();
                        _bytesToPostMqtt1 = ms.ToArray();
                    }
                }
            }
            catch (Exception ex)
            {
                // A failed build leaves the buffer empty, so the next scheduled run tries again.
                _bytesToPostMqtt1 = null;
                Logger.Exception(ex);
            }
        }

        /// <summary>
        /// Same as the MQTT 1 builder but gated on the second client and its own new-event check.
        /// </summary>
        private void UpdateBytesToPostMqtt2()
        {
            try
            {
                if (PostToMqtt2 && CompasGlobals.Site.HasNewEventToPostToMqtt2Recursive())
                {
                    using (var ms = new MemoryStream())
                    using (XmlWriter writer = XmlWriter.Create(ms, XmlGenerator.DefaultXmlWriterSettings))
                    {
                        writer.WriteStartDocument(true);
                        EtsiXmlInfo myInfo = new EtsiXmlInfo
                        {
                            User = AuthenticationMgr.UserInternalOperation,
                            Level = 5,
                            GetDescription = _postDescription,
                            GetAlarm = _postAlarm,
                            GetEvent = true,
                            GetData = _postData,
                            GetConfiguration = _postConfig,
                            GetAlarmUnactive = true,
                            GetControl = _postControl,
                            GetOnlyEventToSend = 11
                        };  // We send in priority level 5 (CRITICAL)
                        myInfo.User = AuthenticationMgr.UserInternalOperation;
                        EquipmentXml.XmlWriterAddNodeInfo(myInfo, CompasGlobals.Site, writer, true, myInfo.Level);
                        writer.WriteEndDocument();
                        writer.Flush();
                        _bytesToPostMqtt2 = ms.ToArray();
                    }
                }
            }
            catch (Exception ex)
            {
                _bytesToPostMqtt2 = null;
                Logger.Exception(ex);
            }
        }

        /// <summary>
        /// Builds only when a primary URL is set and the site reports new events for the primary
        /// destination.
        /// </summary>
        private void UpdateBytesToPostTo1()
        {
            try
            {
                if (!(String.IsNullOrEmpty(_postTargetUrlPrimary)) && CompasGlobals.Site.HasNewEventToPostToPrimaryRecursive())
                {
                    using (var ms = new MemoryStream())
                    using (XmlWriter writer = XmlWriter.Create(ms, XmlGenerator.DefaultXmlWriterSettings))
                    {
                        writer.WriteStartDocument(true);
                        EtsiXmlInfo myInfo = new EtsiXmlInfo
                        {
                            User = AuthenticationMgr.UserInternalOperation,
                            Level = 5,
                            GetDescription = _postDescription,
                            GetAlarm = _postAlarm,
                            GetEvent = true,
                            GetData = _postData,
                            GetConfiguration = _postConfig,
                            GetAlarmUnactive = true,
                            GetControl = _postControl,
                            GetOnlyEventToSend = 1
                        };  // We send in priority level 5 (CRITICAL)
                        EquipmentXml.XmlWriterAddNodeInfo(myInfo, CompasGlobals.Site, writer, true, myInfo.Level);
                        writer.WriteEndDocument();
                        writer.Flush();
                        _bytesToPost1 = ms.ToArray();
                    }
                }
            }
            catch (Exception ex)
            {
                _bytesToPost1 = null;
                Logger.Exception(ex);
            }
        }

        private void UpdateBytesToPostTo2()
        {
            try
            {
                // Skipped in fallback-only mode, where the secondary server receives message 1
                // instead of its own document.
                if (!(_xmlEventsSecondaryPostOnlyIfPrimaryFailure.Value) && !(String.IsNullOrEmpty(_postTargetUrlSecondary)) && CompasGlobals.Site.HasNewEventToPostToSecondaryRecursive())
                {
                    using (var ms = new MemoryStream())
                    using (XmlWriter writer = XmlWriter.Create(ms, XmlGenerator.DefaultXmlWriterSettings))
                    {
                        writer.WriteStartDocument(true);
                        EtsiXmlInfo myInfo = new EtsiXmlInfo
                        {
                            User = AuthenticationMgr.UserInternalOperation,
                            Level = 5,
                            GetDescription = _postDescription,
                            GetAlarm = _postAlarm,
                            GetEvent = true,
                            GetData = _postData,
                            GetConfiguration = _postConfig,
                            GetAlarmUnactive = true,
                            GetControl = _postControl,
                            GetOnlyEventToSend = 2
                        };  // We send in priority level 5 (CRITICAL)
                        EquipmentXml.XmlWriterAddNodeInfo(myInfo, CompasGlobals.Site, writer, true, myInfo.Level);
                        writer.WriteEndDocument();
                        writer.Flush();
                        _bytesToPost2 = ms.ToArray();
                    }
                }
            }
            catch (Exception ex)
            {
                _bytesToPost2 = null;
                Logger.Exception(ex);
            }
        }

        /// <summary>
        /// Builds unconditionally when called, with every table flag off. It is called only once
        /// the countdown has expired and no heartbeat is queued.
        /// </summary>
        private void UpdateBytesXmlHeartBeat()
        {
            try
            {
                using (var ms = new MemoryStream())
                using (XmlWriter writer = XmlWriter.Create(ms, XmlGenerator.DefaultXmlWriterSettings))
                {
                    writer.WriteStartDocument(true);
                    EtsiXmlInfo myInfo = new EtsiXmlInfo
                    {
                        User = AuthenticationMgr.UserInternalOperation,
                        Level = 5,
                        GetDescription = false,
                        GetAlarm = false,
                        GetEvent = false,
                        GetData = false,
                        GetConfiguration = false,
                        GetControl = false,
                        GetOnlyEventToSend = 0
                    };  // We send in priority level 5 (CRITICAL)
                    EquipmentXml.XmlWriterAddNodeInfo(myInfo, CompasGlobals.Site, writer, true, myInfo.Level);
                    writer.WriteEndDocument();
                    writer.Flush();
                    _bytesToPostHeartBeat = ms.ToArray();
                }
            }
            catch (Exception ex)
            {
                _bytesToPostHeartBeat = null;
                Logger.Exception(ex);
            }
        }
        #endregion

        #region Feature Thread main function

        /// <summary>
        /// Each call runs one delivery pass; how often it runs is left to the base feature thread.
        /// </summary>
        public override void ThreadFunction()
        {
            PostIfNecessary();
        }
        #endregion

        #region Bindings

        /// <summary>
        /// Registers configuration elements 41, 42, 43, 45, 46 and 51 on the given equipment. Each
        /// element binds either an EntBoolCf directly or a getter/setter pair from this class.
        /// </summary>
        public void BindConfigElements41To51(ZalmeMex.EquipmentBase.Equipment bindedEqu)
        {
             new ElementConfig(bindedEqu, 41, CStrGeneric.Enabled, CStrSite.Xml, CStrSite.EventPosting, Unit.None, EventPostActivated,  "This is a True/False parameter used to activate or deactivate the XML event posting.");
             // The range given here, 1 to 3600, matches the bounds that
             // SetSecondsBetweenTwoPostText passes to the parser.
             new ElementConfig(bindedEqu, 42, CStrSite.RefreshPeriod, CStrSite.Xml, CStrSite.EventPosting, Unit.Second, GetSecondsBetweenTwoPostText, SetSecondsBetweenTwoPostText, "The minimal time in second between to calculation of the XML events to send. By default, this is done every two seconds.", SomeFunctions.Range(1,3600,SecondsBetweenTwoPost));
             new ElementConfig(bindedEqu, 43, CStrGeneric.Timeout, CStrSite.Xml, CStrSite.EventPosting, Unit.Millisecond, GetPostTimeoutText, SetPostTimeoutText, "The timeout in millisecond when trying to post XML data to a Web Server.", SomeFunctions.Range(500,600000,PostTimeout));
             new ElementConfig(bindedEqu, 45, CStrSite.PostToSecondaryOnlyIfPrimaryFailure, CStrSite.Xml, CStrSite.EventPosting, Unit.None, XmlEventsSecondaryPostOnlyIfPrimaryFailure, "If this parameter is set to true, the events will be sent to secondary only if primary server is not available. If this parameter is set to false, all the events will be sent to primary and secondary server");
             // The example text contains spaces, which the substring-based TablesToPostOnEvent
             // setter accepts.
             new ElementConfig(bindedEqu, 46, CStrSite.TablesToPostOnEvent, CStrSite.Xml, CStrSite.EventPosting, Unit.None, GetTablesToPostOnEventText, SetTablesToPostOnEventText, "The list of the tables to send when an event is generated. (description,alarm,data,config,control). This allows to have armada database updated on event.", "description, alarm, data, config, control");
             // The "0-2880" range text matches the bounds that SetHeartbeatTimeMinutesText passes
             // to the parser; 0 disables the heartbeat.
             new ElementConfig(bindedEqu, 51, CStrGeneric.Period, CStrSite.Xml, CStrSite.Heartbeat, Unit.Minute, GetHeartbeatTimeMinutesText, SetHeartbeatTimeMinutesText, "This is the time between 2 XML Post of heartbeat. If set to 0, no heartbeat.", "0-2880");
        }

        public void BindCt21(ZalmeMex.EquipmentBase.Equipment bindedEqu)
        {
            // The alarm reads IsHeartbeatPostFailure, so it follows _heartbeatPostFailure and goes
            // inactive when the heartbeat is disabled.
            ElementAlarm ec = new ElementAlarm(bindedEqu, 21, CStrGeneric.Failure, CStrSite.Xml, CStrSite.Heartbeat, SomeEnum.SeverityType.Major, 0, IsHeartbeatPostFailure, "This alarm is active when the heartbeat is not accepted by the primary or the secondary post server. Please note that this alarm is inactive if the heartbeat mechanism is inactive.");
            ec.Fixing = "Check post server";
        }
        #endregion

        #region Element management functions

        private string GetSecondsBetweenTwoPostText() { return SecondsBetweenTwoPost.ToString(StringMgr.TheCultureInfo); } 
        /// <summary>
        /// Rejected text leaves the period unchanged and returns InvalidData, while the timeout and
        /// heartbeat setters return BadArgument.
        /// </summary>
        private SomeEnum.SetValueCode SetSecondsBetweenTwoPostText(string value)
        {
            uint32 val=0;
            if (SomeFunctions.TryParseAndWriteUInt(value, ref val, 1, 3600))
            {
                SecondsBetweenTwoPost = val;
                return (SomeEnum.SetValueCode.Ok);
            }
            else return (SomeEnum.SetValueCode.InvalidData);        
        }

        private string GetPostTimeoutText() { return PostTimeout.ToString(StringMgr.TheCultureInfo); } 
        private SomeEnum.SetValueCode SetPostTimeoutText(string value)
        {
            uint32 val=0;
            // The 500–600000 ms bounds keep the later uint-to-int cast in PostMsg within range.
            if (SomeFunctions.TryParseAndWriteUInt(value, ref val, 500, 600000))
            {
                PostTimeout=val;
                return (SomeEnum.SetValueCode.Ok);
            }
            else return (SomeEnum.SetValueCode.BadArgument);
        }

        private string GetTablesToPostOnEventText() { return (TablesToPostOnEvent); } 
        /// <summary>
        /// Accepts any text and always reports Ok; words it does not recognise simply turn no flag
        /// on.
        /// </summary>
        private SomeEnum.SetValueCode SetTablesToPostOnEventText(string value)
        {
            TablesToPostOnEvent = value;
            return (SomeEnum.SetValueCode.Ok);
        }

        private string GetHeartbeatTimeMinutesText() { return HeartbeatTimeMinutes.ToString(StringMgr.TheCultureInfo); } 
        /// <summary>
        /// A value within 0.01 of zero, including 0, disables the heartbeat on the next preparation
        /// run.
        /// </summary>
        private SomeEnum.SetValueCode SetHeartbeatTimeMinutesText(string value)
        {
            float val=0;
            if (SomeFunctions.TryParseAndWriteFloat(value, ref val, 0, 2880))
            {
                HeartbeatTimeMinutes=val;
                return (SomeEnum.SetValueCode.Ok);
            }
            else return (SomeEnum.SetValueCode.BadArgument);
        }

        /// <summary>
        /// Callback for the alarm bound in BindCt21.
        /// </summary>
        private bool IsHeartbeatPostFailure() { return (HeartbeatPostFailure); }
        #endregion

    }
}
