/*
 * Builds XML event documents into byte buffers and sends them by HTTP POST to a primary and a
 * secondary server. PrepareNextPostIfNecessary, called from the scheduler, fills three buffers:
 * primary events, secondary events and heartbeat. PostIfNecessay, on its own worker, sends them
 * and clears each buffer after a successful post, so a non-null buffer means a post is still
 * pending and is retried. BusyPreparing makes the poster wait while the buffers are being built.
 * XMLEventsSecondaryPostOnlyIfPrimaryFailure decides whether the secondary server gets its own
 * copy or takes primary posts that fail.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Net;
using System.Threading;
using ZalmeMex.Elements;
using ZalmeMex.TimeLib;

namespace ZalmeMex.Monitoring
{
		public class XmlEventPoster
		{
			/// <summary>
			/// Heartbeat interval in minutes; 0 turns the heartbeat off.
			/// </summary>
			private float _heartBeatTimeMinutes;
			/// <summary>
			/// Created by the HeartBeatTimeMinutes setter; while the interval stays 0,
			/// PrepareNextPostIfNecessary never reads it.
			/// </summary>
			private WaitForTicks _waitSendHeartbeat;
			private readonly CompasGlobals _compasGlobals;
			/// <summary>
			/// When true, no separate secondary copy is built and the secondary server takes
			/// primary and heartbeat posts that fail; when false, the secondary gets its own event
			/// copy and no fallback.
			/// </summary>
			public bool XMLEventsSecondaryPostOnlyIfPrimaryFailure;
			/// <summary>
			/// Milliseconds, as given to HttpWebRequest.Timeout; the default 100000 is 100 s.
			/// </summary>
			public uint PostTimeout;
			public string PostTargetUrlPrimary;
			public string PostLoginPrimary;
			public string PostPasswordPrimary;
			public string PostTargetUrlSecondary;
			public string PostLoginSecondary;
			public string PostPasswordSecondary;
			/// <summary>
			/// Null means nothing is pending; filled by the Update methods and cleared after a
			/// successful post.
			/// </summary>
			private byte[] _bytesToPost1; //holds the xml string data in bytes
			private byte[] _bytesToPost2; //holds the xml string data in bytes
			private byte[] _bytesToPostHeartBeat; //holds the xml string data in bytes

			public bool HearBeatPostFailure;
			/// <summary>
			/// Set by the preparer and polled every 100 ms by PostIfNecessay before it sends.
			/// </summary>
			public bool BusyPreparing = false;

			public float HeartBeatTimeMinutes
			{
				get { return _heartBeatTimeMinutes; }
				set
				{
					_heartBeatTimeMinutes = value;
					// Setting the interval restarts the wait, e.g. 0.5 gives a 30 s wait from now.
					_waitSendHeartbeat = new WaitForTicks(TimeSpan.FromMinutes(_heartBeatTimeMinutes));
				}
			}

			public XmlEventPoster(CompasGlobals compasGlobals)
			{
				XMLEventsSecondaryPostOnlyIfPrimaryFailure = true;

        PostTimeout = 100000;
      // An empty URL means no target: nothing is built for it, and PostMsg returns Error.
      PostTargetUrlPrimary = "";
      PostLoginPrimary = "";
      PostPasswordPrimary = "";

      PostTargetUrlSecondary = "";
      PostLoginSecondary = "";
      PostPasswordSecondary = "";

			  _compasGlobals = compasGlobals;
			}

			public byte[] ConvertMemoryStreamToBytes(MemoryStream mem)
			{
					// The writer leaves the position at the end, so the stream is rewound and read
					// over its full length.
					mem.Position = 0;
					Byte[] buffer = new Byte[mem.Length];
					BinaryReader br = new BinaryReader(mem);
					br.Read(buffer, 0, buffer.Length);

					br.Close();
					return buffer;
			}

			/// <summary>
			/// called by xmlgenerator
			/// </summary>
			public void UpdateBytesToPostTo1()
			{
				try
				{
					// Built only with a primary URL and new events; otherwise the buffer stays
					// null and is checked again on the next prepare.
					if (PostTargetUrlPrimary != "" && _compasGlobals.Site.HasNewEventToPostToPrimaryRecursive() )
					{
						MemoryStream mem = new MemoryStream();
						XmlTextWriter tw = new XmlTextWriter(mem, Encoding.UTF8);
						tw.Formatting = Formatting.Indented;
						tw.WriteStartDocument(true);
						// This call differs from the secondary one only in passing 1 where that
						// one passes 2.
						_compasGlobals.Site.XmlWriterAddNodeInfo("", tw, EventListIndex.AddFirstAndLastItems, true, true, true, true, false, true, false, true, 1, 0, false, false, false, true, null);
						tw.WriteEndDocument();
						tw.Flush();
						// Copied after Flush so that all written XML is in the stream.
						_bytesToPost1 = ConvertMemoryStreamToBytes(mem);
						tw.Close();
						mem.Close();
					}
				}
				catch (Exception e)
				{
					// A failure leaves the buffer null, so the next prepare builds it again.
					_bytesToPost1 = null;
					_compasGlobals.Debug.AddToListExceptions(e);
				}
			}

			/// <summary>
			/// called by xmlgenerator
			/// </summary>
			public void UpdateBytesToPostTo2()
			{
				try
				{
					// Built only when the secondary server gets its own copy rather than serving
					// as fallback.
					if (!XMLEventsSecondaryPostOnlyIfPrimaryFailure && PostTargetUrlSecondary != "" && _compasGlobals.Site.HasNewEventToPostToSecondaryRecursive())
					{
						MemoryStream mem = new MemoryStream();
						XmlTextWriter tw = new XmlTextWriter(mem, Encoding.UTF8);
						tw.Formatting = Formatting.Indented;
						tw.WriteStartDocument(true);
						_compasGlobals.Site.XmlWriterAddNodeInfo("", tw, EventListIndex.AddFirstAndLastItems, true, true, true, true, false, true, false, true, 2, 0, false, false, false, true, null);
						tw.WriteEndDocument();
						tw.Flush();
						_bytesToPost2 = ConvertMemoryStreamToBytes(mem);
						tw.Close();
						mem.Close();
					}
				}
				catch (Exception e)
				{
					_bytesToPost2 = null;
					_compasGlobals.Debug.AddToListExceptions(e);
				}
			}

			/// <summary>
			/// called by xmlgenerator
			/// </summary>
			public void UpdateBytesXmlHeartBeat()
			{
				try
				{
					MemoryStream mem = new MemoryStream();
					XmlTextWriter tw = new XmlTextWriter(mem, Encoding.UTF8);
					tw.Formatting = Formatting.Indented;
					tw.WriteStartDocument(true);
					// The heartbeat passes false for every flag argument that the event calls set
					// to true, and 0 instead of 1 or 2.
					_compasGlobals.Site.XmlWriterAddNodeInfo("", tw, EventListIndex.AddFirstAndLastItems, false, false, false, false, false, false, false, false, 0, 0, false, false, false, true, null);
					tw.WriteEndDocument();

					tw.Flush();
					_bytesToPostHeartBeat = ConvertMemoryStreamToBytes(mem);

					tw.Close();
					mem.Close();
				}
				catch (Exception e)
				{
					_bytesToPostHeartBeat = null;
					_compasGlobals.Debug.AddToListExceptions(e);
				}
			}

			public void PrepareNextPostIfNecessary()
			{
				try
				{
					BusyPreparing = true;
					// Only empty buffers are rebuilt; a buffer whose post failed is kept and
					// resent with the same content.
					if (_bytesToPost1 == null)
					{
						UpdateBytesToPostTo1();
					}
					if (_bytesToPost2 == null)
					{
						UpdateBytesToPostTo2();
					}
					// A zero interval also discards any heartbeat still waiting to be sent.
					if (_heartBeatTimeMinutes == 0)
					{
						HearBeatPostFailure = false;
						_bytesToPostHeartBeat = null;
					}
					else if (_waitSendHeartbeat.TimeIsUp)
					{
						// The wait restarts only once the previous heartbeat has been sent; while
						// it is still pending, nothing is rebuilt and the expired wait stays
						// expired.
						if (_bytesToPostHeartBeat == null)
						{
							_waitSendHeartbeat = new WaitForTicks(TimeSpan.FromMinutes(_heartBeatTimeMinutes));
							UpdateBytesXmlHeartBeat();
						}
					}
					BusyPreparing = false;
				}
				catch (Exception e)
				{
					_compasGlobals.Debug.AddToListExceptions(e);
					// The flag is also cleared on failure; otherwise the poster would wait on it
					// forever.
					BusyPreparing = false;
				}
			}


			public void PostIfNecessay()
			{
        while (BusyPreparing) Thread.Sleep(100);
				// PostTargetUrl should be the URL of an aspx file to receive the xml via POST.
				// The POST should be of type "text/xml".
				// The received Xml might be based on CmpEventsPostGenerator.xml because it should be an event Xml structure.
				if (_bytesToPostHeartBeat != null)
				{
					// The heartbeat goes to the primary server, with the secondary used only as
					// fallback.
					SomeEnum.PostStatus postStatus = PostMsg(PostTargetUrlPrimary, PostLoginPrimary, PostPasswordPrimary, _bytesToPostHeartBeat, PostTimeout);
					if (postStatus == SomeEnum.PostStatus.Ok)
					{
						HearBeatPostFailure = false;
						_bytesToPostHeartBeat = null;
						_compasGlobals.Debug.AddToListXmlPost("Hearbeat Post Ok to Server 1");
					}
					else
					{
						_compasGlobals.Debug.AddToListXmlPost("Hearbeat Post NOk to Server 1 : " + postStatus);
						// The fallback needs both the fallback mode and a secondary URL; otherwise
						// the buffer stays pending for the next run.
						if (XMLEventsSecondaryPostOnlyIfPrimaryFailure && PostTargetUrlSecondary != "")
						{
							postStatus = PostMsg(PostTargetUrlSecondary, PostLoginSecondary, PostPasswordSecondary, _bytesToPostHeartBeat, PostTimeout);
							if (postStatus == SomeEnum.PostStatus.Ok)
							{
								_bytesToPostHeartBeat = null;
								_compasGlobals.Debug.AddToListXmlPost("Hearbeat Post Ok to Server 2 (1 Unavailable)");
							}
							else
							{
								_compasGlobals.Debug.AddToListXmlPost("Hearbeat Post NOk to Server 2 : " + postStatus);
							}
						}
					}
				}
				if (_bytesToPost1 != null)
				{
					SomeEnum.PostStatus postStatus = PostMsg(PostTargetUrlPrimary, PostLoginPrimary, PostPasswordPrimary, _bytesToPost1, PostTimeout);
					if (postStatus == SomeEnum.PostStatus.Ok)
					{
						_compasGlobals.Debug.AddToListXmlPost("Event Post Ok to Server 1");
						_bytesToPost1 = null;
					}
					else
					{
						_compasGlobals.Debug.AddToListXmlPost("Event Post NOk to Server 1 : " + postStatus);
						if (XMLEventsSecondaryPostOnlyIfPrimaryFailure && PostTargetUrlSecondary != "")
						{
							postStatus = PostMsg(PostTargetUrlSecondary, PostLoginSecondary, PostPasswordSecondary, _bytesToPost1, PostTimeout);
							if (postStatus == SomeEnum.PostStatus.Ok)
							{
								_bytesToPost1 = null;
								_compasGlobals.Debug.AddToListXmlPost("Event Post Ok to Server 2 (1 Unavailable)");
							}
							else
							{
								_compasGlobals.Debug.AddToListXmlPost("Event Post NOk to Server 2 : " + postStatus);
							}
						}
					}
				}
				// The secondary server's own copy, present only when fallback mode is off.
				if (_bytesToPost2 != null && PostTargetUrlSecondary != "")
				{
					SomeEnum.PostStatus postStatus = PostMsg(PostTargetUrlSecondary, PostLoginSecondary, PostPasswordSecondary, _bytesToPost2, PostTimeout);
					if (postStatus == SomeEnum.PostStatus.Ok)
					{
						_bytesToPost2 = null;
						_compasGlobals.Debug.AddToListXmlPost("Event Post Ok to Server 2");
					}
					else
					{
						_compasGlobals.Debug.AddToListXmlPost("Event Post NOk to Server 2 : " + postStatus);
					}
				}
			}

			private SomeEnum.PostStatus PostMsg(string server, string login, string password, byte[] bytes, uint timeout)

			{
				try
				{
					// No request is made for an empty URL.
					if (server == "")
					{
						return SomeEnum.PostStatus.Error;
					}
					HttpWebRequest objRequest = (HttpWebRequest)WebRequest.Create(server);
					objRequest.ContentType = "text/xml";
					// Each post uses its own connection, closed afterwards.
					objRequest.KeepAlive = false;
					// Basic authentication is added only when both login and password are
					// non-empty. The header carries the Base64 form of "login:password" encoded as
					// ASCII, where any non-ASCII character becomes '?'.
					if (login != "" && password != "")
					{
						Encoding ascii = System.Text.Encoding.ASCII;
						var bytesCred = new byte[ascii.GetByteCount("xxx:xxx")];
						bytesCred = ascii.GetBytes(login + ":" + password);
						objRequest.Headers.Add("Authorization", "Basic " + Convert.ToBase64String(bytesCred));
					      }
					objRequest.Method = "POST";
					objRequest.Timeout = (int)timeout;

					// Set before GetRequestStream, which HttpWebRequest requires once the body is
					// being written.
					objRequest.ContentLength = bytes.Length;
					try
					{
						using (var objStream = objRequest.GetRequestStream())
						{
							objStream.Write(bytes, 0, bytes.Length);
						}

						using (var objResponse = (HttpWebResponse)objRequest.GetResponse())
						{
							using (var objResponseStream = objResponse.GetResponseStream())
							{
								if (objResponseStream == null)
								{
									objRequest.Abort();
									return SomeEnum.PostStatus.Error;
								}
								using (StreamReader objReader = new StreamReader(objResponseStream, System.Text.Encoding.UTF8))
								{
									// The response body is read and discarded; any response that
									// reaches this point counts as Ok.
									objReader.ReadToEnd();

									objRequest.Abort();
									return SomeEnum.PostStatus.Ok;
								}
							}
						}
					}
					catch (IOException ioException)
					{
						objRequest.Abort();
						_compasGlobals.Debug.AddToListExceptions(ioException);
						return SomeEnum.PostStatus.Timeout;
					}
					catch (WebException webException)
					{
						objRequest.Abort();
						_compasGlobals.Debug.AddToListExceptions(webException);
						// Only ConnectFailure is told apart; an HTTP error status such as 500
						// makes GetResponse throw a WebException with ProtocolError, which comes
						// back as Timeout.
						if (webException.Status == WebExceptionStatus.ConnectFailure)
						{
							return SomeEnum.PostStatus.ConnectFailure;
						}
						return SomeEnum.PostStatus.Timeout;
					}
					catch (Exception e)
					{
						objRequest.Abort();
						_compasGlobals.Debug.AddToListExceptions(e);
						return SomeEnum.PostStatus.Timeout;
					}
				}
				catch (IOException ioException)
				{

					_compasGlobals.Debug.AddToListExceptions(ioException);
					return SomeEnum.PostStatus.Timeout;
				}
				catch (Exception e)
				{
					_compasGlobals.Debug.AddToListExceptions(e);
					return SomeEnum.PostStatus.Timeout;
				}
			}
		}
	}
