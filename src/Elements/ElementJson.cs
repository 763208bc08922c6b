using System.Text;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.WebSrv;
using ZalmeMex.Helpers;
using ZalmeMex.WebSrv;

namespace ZalmeMex.Elements
{
	/// <summary>
	/// The JSON object of one element, as the JSON answers list them (ElementNameGroupSubgroup.AppendJson and
	/// ElementNameGroupSubGroup.AppendJson of the first commit, for the running elements): its id, its group and
	/// subgroup where the answer is not grouped, its name, and on a renaming request whether it may be renamed and
	/// its default texts.
	/// </summary>
	public static class ElementJson
	{
		/// <summary>
		/// The element for the site API (Features.Json.JsonSiteApi): texts in the request's language.
		/// </summary>
		public static void AppendJson(this IElementNameGroupSubGroup elem, StringBuilder str, RequestInfo requestInfo)
		{
			str.Append("{");
			AppendId(elem, str);
			if (requestInfo.Grouping == RequestInfo.EElemGrouping.None)
			{
				str.Append(", ");
				Js(str, "group", elem.GroupPtr.Translate(requestInfo.Lang));
				str.Append(", ");
				Js(str, "subGroup", elem.SubgroupPtr.Translate(requestInfo.Lang));
			}
			str.Append(", ");
			Js(str, "name", elem.NamePtr.Translate(requestInfo.Lang));
			if (requestInfo.Rename) AppendJsonRename(elem, str);
			str.Append("}");
		}

		/// <summary>
		/// The element for the answers of WebSrv's JsonGenerator, which give the group and subgroup around it.
		/// </summary>
		public static void AppendJson(this IElementNameGroupSubGroup elem, StringBuilder str, InfoForResponseGeneration info)
		{
			str.Append("{");
			AppendId(elem, str);
			str.Append(", ");
			Js(str, "name", elem.NamePtr.Translate("EN"));
			str.Append("}");
		}

		private static void AppendId(IElementNameGroupSubGroup elem, StringBuilder str)
		{
			var withId = elem as IElementId;
			str.Append("\"id\":" + (withId == null ? 0 : withId.Id));
		}

		private static void AppendJsonRename(IElementNameGroupSubGroup elem, StringBuilder str)
		{
			var withDefault = elem as IElementNameGroupSubGroupWithDefault;
			if (withDefault == null) return;
			var data = elem as ElementData;
			var alarm = elem as ElementAlarm;
			bool allowRenaming = (data != null && data.AllowRenaming) || (alarm != null && alarm.AllowRenaming) || StrPtr.AllowGlobalRenaming;
			str.Append(", \"renameable\": " + (allowRenaming ? "true" : "false"));
			if (allowRenaming)
			{
				str.Append(", ");
				Js(str, "defaultName", withDefault.NameDef);
				str.Append(", ");
				Js(str, "defaultGroup", withDefault.GroupDef);
				str.Append(", ");
				Js(str, "defaultSubGroup", withDefault.SubGroupDef);
			}
		}

		private static void Js(StringBuilder str, string attribute, string val)
		{
			str.Append("\"" + attribute + "\":");
			str.Append(Sanitize.JavaScriptStringEncode(val, true));
		}
	}
}
