/*
 * Declares two plain holder classes with public string fields; each constructor sets every field
 * to an empty string, so a new instance starts with no null fields.
 */
using System.Web;
using System.Security.Cryptography;
using System.IO;
using System.Drawing.Imaging;
using ZalmeMex.WebSrv.Content.json.Vars;

namespace ZalmeMex.WebSrv.Content.json.Vars
{
	internal class Json_post_Variable
	{
		public string Monitoring_Id;
		public string Path_Rel;
		public string TableName;
		public string RecordId;
		public string Field;

		public Json_post_Variable()
		{
			Monitoring_Id="";
			Path_Rel="";
			TableName="";
			RecordId="";
			Field="";
		}
	}

	internal class Json_post_request
	{
		public string Id;
		public string Path;

		/// <summary>
		/// Unlike the five-field class, this one carries only an Id and a Path; both read as empty
		/// until the caller assigns them.
		/// </summary>
		public Json_post_request()
		{
			Id="";
			Path="";
		}
	}
}
