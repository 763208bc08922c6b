using ZalmeMex.Elements;
using ZalmeMex.Features.Authentication;
using ZalmeMex.Helpers;

namespace ZalmeMex.Features.WebSrv
{
	/// <summary>
	/// Http Route for routing
	/// </summary>
	public class HttpRoute : CountObject
	{
		#region variables

		/// <summary>
		/// split directory
		/// </summary> 
		private readonly string[] _directorySplit;

		/// <summary>
		/// filename
		/// </summary> 
		private readonly string _filename;

		/// <summary>
		/// http method
		/// </summary> 
		public readonly HttpMethod _httpMethod;

		/// <summary>
		/// low priority thread
		/// </summary> 
		public bool InLowPriorityThread;

		/// <summary>
		/// is optimized multiPart
		/// </summary> 
		public bool IsOptimizedMultipart;

		/// <summary>
		/// auth level
		/// </summary> 
		public AuthLevel AuthLevel;

		/// <summary>
		/// Info
		/// </summary>
		public int UsageCounter;

		/// <summary>
		/// Route Info delegate
		/// </summary>
		public GetRouteInfoDelegate GetRouteInfo;

		/// <summary>
		/// Gets the route debug info
		/// </summary>
		/// <returns></returns>
		public string RouteDebugInfo()
		{
			// Method Pad Right 10
			return _httpMethod.ToString().PadRight(10)+ FullPath().PadRight(100)+"  #"+UsageCounter.ToString().PadRight(10);
		}
		#endregion
		#region accessors

		/// <summary>
		/// Gets the Full Path
		/// </summary>
		/// <returns></returns>
		public string FullPath()
		{
			// The result always starts and ends the directory part with "/"; empty segments are
			// skipped, so directory "a//b" and file "x" give "/a/b/x".
			var directoryRes = "/";
			
			if(_directorySplit!= null && _directorySplit.Length > 0)
			{
				foreach(var directory in _directorySplit)
				{
					if (!string.IsNullOrEmpty(directory))
					{
						directoryRes = directoryRes + directory + "/";
					}
				}
			}

			return directoryRes + _filename;
		}

		/// <summary>
		/// Route a get request
		/// </summary>
		/// <returns></returns>
		public static HttpRoute Get(string directory, string filename)
		{
			return new HttpRoute(HttpMethod.Get, directory, filename, AuthLevel.Basic);
		}

		/// <summary>
		/// Flag the route as for low priority
		/// </summary>
		/// <returns></returns>
		public HttpRoute InLowPriority()
		{
			InLowPriorityThread = true;
			return this;
		}

		/// <summary>
		/// Route a request of any method
		/// </summary>
		/// <returns></returns>
		public static HttpRoute Any(string directory, string filename, AuthLevel authLevel)
		{
			return new HttpRoute(HttpMethod.Any, directory, filename, authLevel);
		}

		/// <summary>
		/// Route a get request
		/// </summary>
		/// <returns></returns>
		public static HttpRoute Get(string directory, string filename, AuthLevel authLevel)
		{
			return new HttpRoute(HttpMethod.Get, directory, filename, authLevel);
		}


		/// <summary>
		/// Route a post request
		/// </summary>
		/// <param name="directory"></param>
		/// <param name="filename"></param>
		/// <param name="authLevel"></param>
		/// <param name="isOptimizedMultipart"></param>
		/// <returns></returns>
		public static HttpRoute Post(string directory, string filename, AuthLevel authLevel, bool isOptimizedMultipart)
		{
			return new HttpRoute(HttpMethod.Post, directory, filename, authLevel) { IsOptimizedMultipart = isOptimizedMultipart };
		}

		/// <summary>
		/// Route a post request
		/// </summary>
		/// <param name="directory"></param>
		/// <param name="filename"></param>
		/// <param name="authLevel"></param>
		/// <returns></returns>
		public static HttpRoute Post(string directory, string filename, AuthLevel authLevel)
		{
			return new HttpRoute(HttpMethod.Post, directory, filename, authLevel);
		}

		/// <summary>
		/// Route a put request
		/// </summary>
		/// <param name="directory"></param>
		/// <param name="filename"></param>
		/// <param name="authLevel"></param>
		/// <returns></returns>
		public static HttpRoute Put(string directory, string filename, AuthLevel authLevel)
		{
			return new HttpRoute(HttpMethod.Put, directory, filename, authLevel);
		}

		/// <summary>
		/// Route a delete request
		/// </summary>
		/// <param name="directory"></param>
		/// <param name="filename"></param>
		/// <param name="authLevel"></param>
		/// <returns></returns>
		public static HttpRoute Delete(string directory, string filename, AuthLevel authLevel)
		{
			return new HttpRoute(HttpMethod.Delete, directory, filename, authLevel);
		}

		/// <summary>
		/// Provides with indications
		/// </summary>
		/// <param name="routeInfoDel"></param>
		/// <returns></returns>
		public HttpRoute WithInfo(GetRouteInfoDelegate routeInfoDel)
		{
			GetRouteInfo = routeInfoDel;

			return this;
		}

		#endregion

		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>
		/// <returns></returns>
		private HttpRoute(HttpMethod httpMethod, string directory, string filename, AuthLevel authLevel)
		{
			_httpMethod = httpMethod;
			
			// One leading slash is dropped so that "/api/v1" and "api/v1" split into the same
			// segments; an empty directory gives one empty segment.
			if(directory.StartsWith("/"))
			{
				directory = directory.Substring(1);
			}
			
			_directorySplit = directory.Split('/') ;
			_filename = filename;

			AuthLevel = authLevel;
		}

		#endregion

		#region Match a request

		/// <summary>
		/// match if it's ok
		/// </summary>
		/// <param name="req"></param>
		/// <returns></returns>
		public bool Match(HttpReq req)
		{
			// cancel if the request doesn't match the method
			if(_httpMethod != HttpMethod.Any && req.Method != _httpMethod)
			{
				return false;
			}

			var requestDirectorySplit = req.DirectorySplit;
			
			// match directory size
			if(requestDirectorySplit.Length != _directorySplit.Length)
			{
				return false;
			}

			// if the filename doesn't match
			if(req.FileName != _filename && _filename != "*")
			{
				return false;
			}

			// For case /custom/api/v1/writes
			if (requestDirectorySplit.Length >= 1 && _filename != "*")
			{
			

				// A leading "custom" or "custom2" segment is removed before comparing, so
				// "custom/api/v1" is checked against the route's first two segments.
				if (requestDirectorySplit[0] == "custom" || requestDirectorySplit[0] == "custom2")
				{
					var tmpDirectorysplit = new string[requestDirectorySplit.Length - 1];
					for (var i = 0; i < tmpDirectorysplit.Length; i++)
					{
						tmpDirectorysplit[i] = requestDirectorySplit[i + 1];
					}

					requestDirectorySplit = tmpDirectorysplit;
				}
			}

			// The loop stops at the shorter array, so after the prefix is removed the route's last
			// segment is not compared.
			for(var i = 0; i < requestDirectorySplit.Length && i < _directorySplit.Length; ++i)
			{
			
				// we match if the directory string is the same or if it's "*" which means any directory string
				if(requestDirectorySplit[i] != _directorySplit[i] && _directorySplit[i] != "*")
				{

					// we match if it's an "**"
					if(_directorySplit[i] == "**")
					{
						// "**" accepts this segment and skips all checks after it.
						break;
					}
					
					return false;
				}
			}

			return true;
		}

		#endregion

		#region delegates

		/// <summary>
		/// String for API explorer
		/// </summary>
		/// <returns></returns>
		public delegate RouteInfo.OperationObjectInfo GetRouteInfoDelegate();

		#endregion
	}
}
