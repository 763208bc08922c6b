using System;
using System.Net;
using System.Net.Sockets;
using ZalmeMex.Monitoring;
using ZalmeMex.Features.Platform;
using System.Threading;
using ZalmeMex.WebSrv;

namespace ZalmeMex.Features.WebSrv
{
    /// <summary>
    /// HTTP Request Listener
    /// Listen for request and handle them
    /// </summary>
  public class HttpRequestListener
  {
	 /// <summary>
	 /// Size of each block written when streaming a large reply body, 131072 bytes (128 KB).
	 /// </summary>
	 public const int FileSendBuffer = 131072;

	 private readonly CompasGlobals _compasGlobals;

	 ///<summary>
	 /// http request processor
	 ///</summary>
	 private readonly HttpRequestProcessor _httpRequestProcessor;

	 ///<summary>
	 /// web server
	 ///</summary>
	 private readonly WebServer _webServer;

	 ///<summary>
	 /// event that notifcate if a client is currently connected
	 ///</summary>
	 private readonly ManualResetEvent _allDone;

	 ///<summary>
	 /// is the thread currently running ?
	 ///</summary>
	 private bool _active;

	 ///<summary>
	 /// listener object
	 ///</summary>
	 private Socket _listenerWeb;

	 ///<summary>
	 /// Port listened
	 ///</summary>
	 private int _port;

	 /// <summary>
	 /// manage keep alive
	 /// </summary>
	 public static bool ManageKeepAlive = true;

	 #region constructor

	 /// <summary>
	 /// constructor
	 /// </summary>
	 /// <param name="compasGlobals"></param>
	 /// <param name="webServer"></param>
	 public HttpRequestListener(CompasGlobals compasGlobals, WebServer webServer)
	 {
		_allDone = new ManualResetEvent(false);

		_active = true;

		_port = 80;

		_compasGlobals = compasGlobals;

		_httpRequestProcessor = new HttpRequestProcessor(compasGlobals, webServer);

		_webServer = webServer;
	 }

	 #endregion

	 #region Start and stop listening

	 /// <summary>
    /// start listening
    /// </summary>
    /// <param name="port"></param>
    public void StartListening(int port)
    {
      _port = port;

      // Binds only to loopback when the web server asks for it, otherwise to every IPv4 interface.
      var localIpEndPoint = new IPEndPoint(_webServer.IsLoopBack() ? IPAddress.Loopback : IPAddress.Any, _port);

      _listenerWeb = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
      
      try
      {
        _listenerWeb.Bind(localIpEndPoint);
        // Backlog of 10 pending connections; further connection attempts may be refused while the
        // backlog is full.
        _listenerWeb.Listen(10);

			while (_active)
			{
				try
				{
					// The event is reset before each accept so that WaitOne blocks until the
					// callback (or StopListening) sets it, giving one accept in flight at a time.
					_allDone.Reset();
					_listenerWeb.BeginAccept(AcceptCallbackSimple, _listenerWeb);
					_allDone.WaitOne();
				}
				catch (Exception exc)
				{
					// Sets the event so the loop does not stay blocked after a failed BeginAccept
					// and can retry.
					_allDone.Set();
					_webServer.Logger.Exception(exc);
				}
			}
      }
      catch(SocketException e)
      {
        // A failed bind or listen ends StartListening; the counter lets callers see that the
        // server never started.
        _webServer.BindFailureCounter++;
        if (PlatformMgr.CompasMode == CompasMode.Pc || PlatformMgr.CompasMode == CompasMode.PcEmulator)
        {
          Console.WriteLine("Cannot start web server as Port "+_port+ "is already in use");
        }

        _webServer.Logger.Exception(e);

		  try
		  {
			  _listenerWeb.Close();
		  }
		  catch (Exception ex)
		  {
			  _webServer.Logger.Exception(ex);
		  }
      }
		catch (Exception e)
		{
			_webServer.BindFailureCounter++;
			
			_webServer.Logger.Exception(e);
			
			try
			{
				_listenerWeb.Close();
			}
			catch (Exception ex)
			{
				_webServer.Logger.Exception(ex);
			}
		}
    }

	 /// <summary>
	 /// stop listening
	 /// </summary>
	 public void StopListening()
	 {
		 _webServer.Logger.Error("Stopping web server");

		 // Clearing the flag before closing the socket makes the pending accept callback return
		 // early instead of handling a client.
		 _active = false;
		 
		 _allDone.Reset();

		if(_listenerWeb!=null)
		{
			_listenerWeb.Close();
		}

		_allDone.Reset();

		_listenerWeb = null;

	   // Final Set releases the loop in StartListening so it re-reads the cleared flag and exits.
	   _allDone.Set();
	 }

	 #endregion

	 #region async socket listener

	 /// <summary>
	 /// Accept callback simple
	 /// </summary>
	 /// <param name="ar"></param>
	 private void AcceptCallbackSimple(IAsyncResult ar)
    {
      // After StopListening the listener socket is closed, so the accept result is not ended; the
      // loop is only released.
      if (!_active)
      {
		  _allDone.Set();
        return;
      }

      try
      {
        // Get the listener socket that handles the client request.
        var listener = (Socket)ar.AsyncState;
        var handler = listener.EndAccept(ar);

        // Create the state object.
		  if (handler == null || !handler.Connected)
		  {
			 // Every exit path sets the event, otherwise StartListening would wait forever for the
			 // next accept.
			 _allDone.Set();
			 return;
		  }

        var state = new StateObjectHttpRequest(_webServer, _httpRequestProcessor);

        state.CompasSocket = new CompasSocket(handler, _webServer.CompasSockets);

        var ipEndPoint = (IPEndPoint)handler.RemoteEndPoint;
              string remoteAddress = ipEndPoint.Address.ToString();
              if (remoteAddress.StartsWith("::ffff:"))
              {
			   remoteAddress = remoteAddress.Substring(7);
		  }
		  state.HttpReq.IpAddress = remoteAddress;
        handler.BeginReceive(state.Buffer, 0, state.BufferSize, 0, ReadCallback, state);
      }
      catch (Exception exp)
      {
        // to avoid a bug in .NET Compact Framework that pop a exception
        _compasGlobals.LogMgr.LogStringsExceptions.Exception(exp);
      }

      // at the end
      _allDone.Set();
    }

    /// <summary>
    /// Read call back
    /// </summary>
    /// <param name="ar"></param>
    private static void ReadCallback(IAsyncResult ar)
    {
      // Retrieve the state object and the handler socket
      // from the asynchronous state object.
      var state = (StateObjectHttpRequest)ar.AsyncState;

      // is the socket still active ?
      var c = state.CompasSocket;

	   var fullDebug = state.WebServer.Logger.IsFullDebug;
	   
	   // A socket disconnected while a read was pending is closed and its state disposed, and no
	   // further read is queued.
	   if(!c.Socket.Connected)
      {
		   if (fullDebug)
		   {
			   state.WebServer.Logger.Debug("Closing connection as not connected (2)");
		   }
         c.Close();
         state.Dispose();
         return;
      }

      try
      {
        // read bytes received from network bytes
        // we can have in input :
        // 1) TCP chunked packet that don't finish with \r\n\r\n
        // 2) for POST request : header + Content Length
        int nbRead = c.Socket.EndReceive(ar);
        
        // packet is not empty, we continue to read
        if (nbRead > 0)
        {
           
          // Request data may arrive in several packets, so the state object accumulates them until
          // the header and body are complete.
          state.ProcessReceivedBytes(nbRead);

          // all bytes have been received
          if (state.ReceivedComplete)
          {
              string debugString;
				if (fullDebug)
				{
					debugString = state.CompasSocket.Socket.RemoteEndPoint + " : " + state.HttpReq.Ressource;
					state.WebServer.Logger.Debug(debugString);
				}
				var httpRes = state.GetResponseHttp();
        

            // cancel temp file if any
            state.CancelTempFile();
            
            // and send response
            if (httpRes != null)
            {
					// Keep-alive is honoured only while the connection is younger than 60000 ms
					// (60 s), so long-lived connections are eventually closed.
					httpRes.KeepAlive = state.HttpReq.KeepAlive && c.DurationMs < 60000;
					// The flag marks the connection as busy while the full reply is built in
					// memory.
					c.BusyProcessing = true;
					// force to generate memory
					var memStream = httpRes.GetMemoryStream();

					c.BusyProcessing = false;

               Send(state, memStream);
            }

         } // wait for new bytes
         else if (state.IndexContent == -1)
         {
           // IndexContent of -1 means the end of the header has not been found yet, so the read
           // continues into the header buffer.
           c.Socket.BeginReceive(state.Buffer, 0, state.BufferSize, 0,
                                 ReadCallback, state);
         }
         // for POST request
         else if (state.HttpReq.IsDirectWrite)
         {
      
           // In direct-write mode each read fills ContentArray from offset 0.
           c.Socket.BeginReceive(state.HttpReq.ContentArray, 0, state.HttpReq.ContentArray.Length, 0,
                                 ReadCallback, state);
         }
         else
         {
          // retrieve the remaining bytes
          // index content is the positition of End of header in the current buffer
          c.Socket.BeginReceive(state.HttpReq.ContentArray, state.IndexContent, state.RemainingBytes, 0,
                                ReadCallback, state);
         }
      }
      else
      {
			// Connection is closed
			 
			 
			 c.Close();

			 // Zero bytes read means the peer closed the connection; the temp file and state are
			 // released with the socket.
			 state.CancelTempFile();
			 
			 state.Dispose();
		}
	  }
	  catch(Exception exc)
	  {
		  // Always true, so every read failure is logged before the connection is dropped.
		  var trace = true;

		  // System.Exception: System.Net.Sockets.SocketException : A connection attempt failed because the connected party did not properly respond after a period, or establi
		  // shed connection failed because connected host has failed to respond
		  // problem with GPRS connection
		  if(trace)
		  {
		  	state.WebServer.Logger.Exception(exc);
			}
			
			// Terminate the connection and dispose temp file
			
			c.Close();

        // cancel temp file
        state.CancelTempFile();
        
        // Free resources
        state.Dispose();
      }
    }

	 /// <summary>
    /// Send auxiliary method
    /// </summary>
    /// <param name="state"></param>
    /// <param name="stream"></param>
    private static void Send(StateObjectHttpRequest state, System.IO.MemoryStream stream)
    {
		try
		{
			// Sending counts as activity, so the connection is not seen as idle while the reply
			// goes out.
			state.CompasSocket.ResetLastCom();
			
			// Begin sending the data to the remote device.
			stream.Seek(0, System.IO.SeekOrigin.Begin);

			// GetBuffer returns the whole internal array, which can be longer than the data; only
			// stream.Length bytes are sent.
			state.CompasSocket.Socket.BeginSend(stream.GetBuffer(), 0, (int) stream.Length, 0, SendCallback, state);
		}
		catch
		{
			state.CompasSocket.Close();
         state.Dispose();
		}
    }

	 /// <summary>
	 /// Send call back
	 /// </summary>
	 /// <param name="ar"></param>
	 private static void SendCallback(IAsyncResult ar)
	 {
		// Retrieve the socket from the state object.
		var state = (StateObjectHttpRequest)ar.AsyncState;
		
		// Header and body are sent here; the body is streamed with blocking Send calls on the
		// callback thread.
		var socket = state.CompasSocket;

		try
		{
			// Complete sending the data to the remote device.
			socket.Socket.EndSend(ar);
		
			// End of header have been sent

			// after that, we need to send content ...
			// we send it by chunk of 128KB
			// Caution : should work while in the main thread

			if (state.HttpReq.TheResponse.SecondaryMemoryStreamToSend != null)
			{
				// The body is written in blocks of at most FileSendBuffer; 300000 bytes go out as
				// 131072, 131072 and 37856.
				var totalLength = (int)state.HttpReq.TheResponse.SecondaryMemoryStreamToSend.Length;

				state.HttpReq.TheResponse.SecondaryMemoryStreamToSend.Seek(0, System.IO.SeekOrigin.Begin);
				var buffer = state.HttpReq.TheResponse.SecondaryMemoryStreamToSend.GetBuffer();
				var i = 0;

				while (i < totalLength)
				{
					// Activity is refreshed before each block so a long transfer does not look
					// idle.
					socket.ResetLastCom();
				    var remaining = Math.Min(totalLength - i, FileSendBuffer);
					socket.Socket.Send(buffer, i, remaining, 0);
				    i += remaining;
				}
			}
			else if (state.HttpReq.TheResponse.ContentFileInfo != null)
			{
				// A file body is read and sent in blocks, so only one block is held in memory at a
				// time instead of the whole file.
				var tmpRemainingBytes = state.HttpReq.TheResponse.ContentLength;

				var minDataBlockSend = Math.Min(FileSendBuffer, tmpRemainingBytes);

				// read from file streaming
				using (var fs = new System.IO.FileStream(state.HttpReq.TheResponse.ContentFileInfo.FullName, System.IO.FileMode.Open, System.IO.FileAccess.Read))
				{
					using (var reader = new System.IO.BinaryReader(fs))
					{
						var data = reader.ReadBytes(minDataBlockSend);
						tmpRemainingBytes -= data.Length;

						while (data.Length > 0)
						{
							socket.ResetLastCom();

							socket.Socket.Send(data);

						   // Each read asks for no more than the bytes still declared, so data
						   // added to the file beyond ContentLength is not sent.
						   data = reader.ReadBytes(Math.Min(minDataBlockSend, tmpRemainingBytes));
							tmpRemainingBytes -= data.Length;
						}
					}
				}
			}

			// Begin reading new request
            if (state.HttpReq.KeepAlive)
            {
                // With keep-alive, the same state object is reset and the next request is read on
                // the same socket.
                state.ResetForKeepAlive();

                socket.Socket.BeginReceive(state.Buffer, 0, state.BufferSize, 0, ReadCallback, state);
            }
            else
            {
                // Without keep-alive, the connection is closed once the whole reply has been sent.
                socket.Close();
                state.Dispose();
            }
		}
		catch(Exception)
		{
			// caused by
			// A blocking operation was interrupted by a call to WSACancelBloc
			
			// In case of exception, we close the socket
			
			socket.Close();
      
			// and free memory
			state.Dispose();
		}
	 }

	 #endregion async socket
  }
}
