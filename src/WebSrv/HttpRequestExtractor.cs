/*
 * Turns raw socket data into HTTP requests. The RequestListener calls ProcessRequest for each
 * accepted connection. It reads bytes until a valid Request parses or 15 seconds pass, then reads
 * the body up to content-length. Requests that carry a method header are handed to
 * OnProcessCompletion subscribers. Activate and Terminate start and stop the listener. The socket
 * is marked as in processing while it is handled. The outer loop repeats while unread bytes
 * remain, so several requests can be served on one connection.
 */
using ZalmeMex.Monitoring;
using ZalmeMex.TimeLib;
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;

namespace ZalmeMex.WebSrv
{
	public class HttpRequestExtractor
	{
		private const int DefBufSize = 32768;

		private readonly RequestListener _aRequestListener;

		private readonly CompasGlobals _compasMonitoringGlobals;

		public event CompleteRequestDelegate OnProcessCompletion;

		public HttpRequestExtractor(CompasGlobals compasMonitoringGlobals)
		{
			_compasMonitoringGlobals = compasMonitoringGlobals;
			_aRequestListener = new RequestListener(_compasMonitoringGlobals.Debug);
			// Subscribing here means Activate only has to start listening.
			_aRequestListener.OnReceiveRequest += ProcessRequest;
		}

		public void Activate(int port)
		{
			_aRequestListener.StartListening(port);
		}

		public void Terminate()
		{
			_aRequestListener.StopListening();
		}

		public void ProcessRequest(object sender, ListenerEventArgs e)
		{
			SocketManager wsm = new SocketManager(e.WorkingSocket);
			// Each normal exit below calls RemoveInProcessing to end this mark.
			wsm.AddInProcessing();
			do
			{
				try
				{
					WaitForTicks wTimer = new WaitForTicks(TimeSpan.FromMilliseconds(15000.0));
					List<byte> wDataBytes = new List<byte>(32768);
					Request wSrr = null;
					int wCounter = 0;
					// The whole collected buffer is parsed again on each pass until the header is
					// valid or the timer runs out. There is no sleep before the first read and a 1
					// ms sleep between later reads.
					while (wSrr == null || (!wSrr.Valid && !wTimer.TimeIsUp))
					{
						if (wCounter != 0)
						{
							Thread.Sleep(1);
						}
						ReadAvailableDataToList(wsm.WorkingStream, wDataBytes, 32768);
						wCounter++;
						// wDataBytes only grows, so this exit happens only when the first read
						// returns nothing.
						if (wDataBytes.Count == 0)
						{
							wsm.RemoveInProcessing();
							return;
						}
						wSrr = new Request(wDataBytes, _compasMonitoringGlobals);
					}
					string sLogText = wsm.WorkingSocket.RemoteEndPoint + " : " + wSrr.UrlAbsolutePath;
					if (!wSrr.Valid)
					{
						wsm.RemoveInProcessing();
						return;
					}
					if (wSrr.Headers.Contains("content-length"))
					{
						// A non-numeric content-length makes Convert.ToInt32 throw, which the
						// catch below handles.
						int iContentLength = Convert.ToInt32(wSrr.Headers["content-length"].ToString());
						if (wSrr.RequestDataBytes.Capacity < iContentLength)
						{
							// Grows the buffer once for the whole body, capped at 5 MB beyond the
							// bytes already held. For example, with content-length 1,000,000 and
							// 200 bytes held, the capacity becomes min(1,016,584, 5,243,080) =
							// 1,016,584.
							wSrr.RequestDataBytes.Capacity = (int)Math.Min((long)iContentLength + wSrr.RequestDataBytes.Count + 16384, 5242880L + wSrr.RequestDataBytes.Count);
						}
						// Keeps reading until the declared length arrives or the same 15-second
						// timer from the header phase runs out.
						while (iContentLength > wSrr.RequestDataBytes.Count && !wTimer.TimeIsUp)
						{
							Thread.Sleep(1);
							ReadAvailableDataToList(wsm.WorkingStream, wSrr.RequestDataBytes, 5242880);
						}
						// Both too few and too many body bytes reject the request.
						if (iContentLength != wSrr.RequestDataBytes.Count)
						{
							wSrr.Valid = false;
							_compasMonitoringGlobals.Debug.AddToListDebug("Invalid Web Request - content-length do not match");
							wsm.RemoveInProcessing();
							return;
						}
					}
					// Only a request with a method header is dispatched; otherwise it is just
					// logged.
					if (wSrr.Headers.Contains("method"))
					{
						sLogText = sLogText + " : " + wSrr.Headers["method"];
						var eea = new ExtractorEventArgs
						{
							ProcessorWebRequest = new HttpProcessorWebRequest(wSrr, wsm, _compasMonitoringGlobals)
						};
						if (this.OnProcessCompletion != null)
						{
							this.OnProcessCompletion(this, eea);
						}
					}
					// Log line format is "endpoint : path : method".
					_compasMonitoringGlobals.Debug.AddToListWebLogHistory(sLogText);
				}
				catch (Exception ex)
				{
					_compasMonitoringGlobals.Debug.AddToListExceptions(ex);
					try
					{
						// After an exception the connection is shut down in both directions and
						// closed, and the method returns without the in-processing removal.
						wsm.WorkingSocket.Shutdown(SocketShutdown.Both);
						wsm.WorkingSocket.Close();
						return;
					}
					catch (Exception ex2)
					{
						Exception wException = ex2;
						_compasMonitoringGlobals.Debug.AddToListExceptions(wException);
					}
				}
			}
			while (wsm.WorkingSocket.Available > 0);
			wsm.RemoveInProcessing();
		}

		/// <summary>
		/// Reads in 32 KB chunks: a full chunk is appended whole, and a partial one byte by byte.
		/// It stops when the stream reports no more data or maxBytesToRead is reached. Because the
		/// limit is checked after each chunk, it can be passed by up to one chunk. It returns the
		/// number of bytes read, or 0 when the stream cannot be read.
		/// </summary>
		public int ReadAvailableDataToList(NetworkStream ns, List<byte> bytes, int maxBytesToRead)
		{
			if (ns.CanRead)
			{
				int iBytesRead = 0;
				byte[] wDataBytes = new byte[32768];
				do
				{
					int wBytesReadCount = ns.Read(wDataBytes, 0, 32768);
					if (wBytesReadCount == 32768)
					{
						bytes.AddRange(wDataBytes);
					}
					else
					{
						for (int wCounter = 0; wCounter < wBytesReadCount; wCounter++)
						{
							bytes.Add(wDataBytes[wCounter]);
						}
					}
					iBytesRead += wBytesReadCount;
				}
				while (ns.DataAvailable && iBytesRead < maxBytesToRead);
				return iBytesRead;
			}
			return 0;
		}
	}
}
