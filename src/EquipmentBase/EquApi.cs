/*
 * Describes a write aimed at one element of an equipment and carries it out. A SetRequest is built
 * from a site path, copied from a Target or set up directly. Execute then checks the equipment and
 * the caller's write rights, picks the element table by TargetType and finds the element by
 * TargetId. It passes TargetProperty and WantedValue to that element's RestPut. Failures come back
 * as SetValueCode values: NotFound, AccessDenied or CommandError.
 */
using System;
using System.Web;


using ZalmeMex.Entry;
using ZalmeMex.Features.WebSrv;
using ZalmeMex.Equipments;
using ZalmeMex.Elements;
using ZalmeMex.Monitoring;

namespace ZalmeMex.EquipmentBase
{
	public class EquApi
	{
		public enum RequestOriginator
		{
			Undefined,
			WebApi,
			Snmp,
			ModbusEth,
			ModbusRtu,
			Mqtt,
			Lua
		}

		public class Target
		{
			public Equipment TargetEqu;
			public string TargetType;
			public int TargetId;
			public string TargetProperty;

			public Target()
			{
				// Both strings start empty, not null, and the parameterless SetRequest constructor
				// gets the same through the base constructor.
				TargetType = String.Empty;
				TargetProperty = String.Empty;
			}
		}

		public class SetRequest : Target
		{
			public RequestInfo HttpRequestInfo;
			public string Options;
			public string WantedValue;
			public RequestOriginator Originator;
			/// <summary>
			/// A text about the outcome of the last Execute, for the site API's answer, or null: no element of
			/// this version gives one.
			/// </summary>
			public string Info;

			public bool NoEvent
			{
				get
				{
					if (Options == null) return false;
					// Options is a comma list matched exactly and case-sensitively: "Fast,NoEvent"
					// matches, but "Fast, NoEvent" does not because of the space.
					string[] strs = Options.Split(new char[]{','});
					foreach(string s in strs)
					{
						if (s == "NoEvent") 
							return true;
					}
					return false;
				}
			}

			public static SetRequest FromEquApiTarget(EquApi.Target equApiTarget)
			{
				// Only the four target fields are copied; WantedValue, Options and HttpRequestInfo
				// stay null and Originator stays Undefined.
				SetRequest setRequest = new SetRequest();
				setRequest.TargetEqu = equApiTarget.TargetEqu;
				setRequest.TargetType = equApiTarget.TargetType;
				setRequest.TargetId = equApiTarget.TargetId;
				setRequest.TargetProperty = equApiTarget.TargetProperty;
				return setRequest;
			}

			public SetRequest() 
			{
			}

			public SetRequest(Equipment equ, string txtAfterId, string wantedValue, RequestOriginator originator)
				: base()
			{
				TargetEqu = equ;
				TargetProperty = txtAfterId;
				WantedValue = wantedValue;
				Originator = originator;
			}

			public bool ContextAllowsToWrite()
			{
				// Requests without HTTP info skip the user check and are always allowed.
				if (HttpRequestInfo != null && !TargetEqu.IsWriteAllowed(HttpRequestInfo.User.Id)) return false;
				return true;
			}

			public static SetRequest FromApiPath(Site site, string path, string value)
			{
				SetRequest request = new SetRequest();
				// The whole path is URL-decoded before splitting, so an encoded slash (%2F) also
				// splits segments.
				path = HttpUtility.UrlDecode(path);
				Equipment.EquTypeIdTxt decoded = new Equipment.EquTypeIdTxt();
				// DecodePath fills decoded from the segments, and its four results become the
				// target; if AnEqu is left null, Execute reports NotFound.
				site.DecodePath(path.Split(new char[] { '/' }), decoded);
				request.TargetEqu = decoded.AnEqu;
				request.TargetType = decoded.Atype;
				request.TargetId = decoded.Anid;
				request.TargetProperty = decoded.TxtAfterid;
				request.WantedValue = value;
				return request;
			}

			public SomeEnum.SetValueCode Execute(CompasGlobals compasGlobals)
			{
				// The equipment check must come first because ContextAllowsToWrite reads
				// TargetEqu.
				if (TargetEqu == null) return SomeEnum.SetValueCode.NotFound;
				if (!ContextAllowsToWrite()) return SomeEnum.SetValueCode.AccessDenied;
				try
				{
					switch (this.TargetType)
					{
						case "description":
							{
								// TargetId is cast to uint, so a negative id such as -1 becomes
								// 4294967295 and is looked up as that key.
								ElementDescription elementDescription = TargetEqu.TableDescription.GetByKeyNullIfNotFound((uint)TargetId);
								if(elementDescription!=null) return elementDescription.RestPut(TargetProperty, WantedValue, TargetEqu);
							}
							break;
						case "alarm":
							{
								ElementAlarm elementAlarm = TargetEqu.TableAlarm.GetByKeyNullIfNotFound((uint)TargetId);
								// Alarms take the write on their own (no equipment argument).
								if(elementAlarm!=null) return elementAlarm.RestPut(TargetProperty, WantedValue);
							}
							break;
						case "data":
							{
								ElementData elementData = TargetEqu.TableData.GetByKeyNullIfNotFound((uint)TargetId);
								// A LUA request with no property writes WantedValue straight into
								// a string data value and bypasses RestPut; any data type other
								// than EntString gives CommandError.
								if (this.HttpRequestInfo != null && HttpRequestInfo.AskedFile == "LUA" && TargetProperty == "")
								{
									EntString str = elementData.TheIdata as EntString;
									if (str != null)
									{
										str.Value = WantedValue;
										return SomeEnum.SetValueCode.Ok;
									}
									return SomeEnum.SetValueCode.CommandError;
								}
								else if(elementData!=null) return elementData.RestPut(TargetProperty, WantedValue, TargetEqu);
							}
							break;
						case "config":
							{
								ElementConfig elementConfig = TargetEqu.TableConfig.GetByKeyNullIfNotFound((uint)TargetId);
								if(elementConfig!=null) return elementConfig.RestPut(TargetProperty, WantedValue, TargetEqu);
							}
							break;
						case "control":
							{
								ElementControl elementControl = TargetEqu.TableControl.GetByKeyNullIfNotFound((uint)TargetId);
								if(elementControl!=null) return elementControl.RestPut(TargetProperty, WantedValue, TargetEqu);
							}
							break;
						default:
							break;
					}
				}
				catch (Exception e)
				{
					// Any exception from a lookup or a RestPut is logged and turned into
					// CommandError instead of reaching the caller.
					compasGlobals.LogMgr.LogStringsExceptions.Exception(e);
					return SomeEnum.SetValueCode.CommandError;
				}
				// Reached for an unknown TargetType or for an id with no element in its table.
				return SomeEnum.SetValueCode.NotFound;
			}
		}
	}
}
