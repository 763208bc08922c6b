/*
 * Event data that carries the HttpProcessorWebRequest that HttpRequestExtractor builds for one
 * complete request and passes to its OnProcessCompletion handlers.
 */
using System;
using System.Runtime.CompilerServices;

namespace ZalmeMex.WebSrv
{
	public class ExtractorEventArgs : EventArgs
	{
		private HttpProcessorWebRequest _processorWebRequest;

		public HttpProcessorWebRequest ProcessorWebRequest
		{
			get
			{
				return _processorWebRequest;
			}
			set
			{
				_processorWebRequest = value;
			}
		}

		public ExtractorEventArgs()
		{
		}
	}
}
