using System.Text;
using ZalmeMex.Features.Json;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.WebSrv;
using ZalmeMex.WebSrv;
using ZalmeMex.WebSrv.Content;

namespace ZalmeMex.Elements
{
    /// <summary>
    /// The JSON of an element as the web's JSON answers write it (equipments.json, the site API): the
    /// element's own form where it has one (ElementNameGroupSubgroup), else its id, group, subgroup and name.
    /// </summary>
    public static class ElementJsonExtension
    {
        /// <summary>
        /// The element as the site API writes it: {"id", "group" and "subGroup" (when the request does not
        /// group the elements), "name"}, texts translated to the request's language.
        /// </summary>
        public static void AppendJson(this IElementNameGroupSubGroup elem, StringBuilder str, RequestInfo requestInfo)
        {
            var withOwnJson = elem as ElementNameGroupSubgroup;
            if (withOwnJson != null)
            {
                withOwnJson.AppendJson(str, requestInfo);
                return;
            }
            var withId = elem as IElementId;
            str.Append("{");
            JsonSiteApi.Js(str, "id", withId == null ? 0 : withId.Id);
            if (requestInfo.Grouping == RequestInfo.EElemGrouping.None)
            {
                str.Append(", ");
                JsonSiteApi.Js(str, "group", StrPtr.Translate(elem.Group, requestInfo.Lang));
                str.Append(", ");
                JsonSiteApi.Js(str, "subGroup", StrPtr.Translate(elem.Subgroup, requestInfo.Lang));
            }
            str.Append(", ");
            JsonSiteApi.Js(str, "name", StrPtr.Translate(withId == null ? "" : withId.Name, requestInfo.Lang));
            str.Append("}");
        }

        /// <summary>
        /// The element as the running web's JSON answers write it: {"id", "name", "group", "subGroup"}, texts
        /// in English.
        /// </summary>
        public static void AppendJson(this IElementNameGroupSubGroup elem, StringBuilder str, InfoForResponseGeneration info)
        {
            var withId = elem as IElementId;
            str.Append("{");
            JsonGenerator.Js(str, "id", withId == null ? 0 : withId.Id);
            str.Append(", ");
            JsonGenerator.Js(str, "name", StrPtr.Translate(withId == null ? "" : withId.Name, "EN"));
            str.Append(", ");
            JsonGenerator.Js(str, "group", StrPtr.Translate(elem.Group, "EN"));
            str.Append(", ");
            JsonGenerator.Js(str, "subGroup", StrPtr.Translate(elem.Subgroup, "EN"));
            str.Append("}");
        }
    }
}
