/*
 * Copies an alarm element into a flat object of public fields through the static From factory. The
 * group and name come from the element's pointer strings, and the severity is turned into text.
 */
using ZalmeMex.Elements;

namespace ZalmeMex.WebSrv.Content.json.Vars
{
    internal class JsonActiveAlarm
    {
        #region Public Fields

        #region Public Methods

        public static JsonActiveAlarm From(ElementAlarm elementAlarm)
        {
            JsonActiveAlarm jsonActiveAlarm = new JsonActiveAlarm
                {
                    Id = elementAlarm.Id,
                    Group = elementAlarm.GroupPtr.Str,
                    Name = elementAlarm.NamePtr.Str,
                    SeverityType = SomeEnum.SeverityTypeToString(elementAlarm.SeverityType)
                };
            return jsonActiveAlarm;
        }

        #endregion Public Methods

        public uint Id;
        /// <summary>
        /// The string fields start empty rather than null, and From overwrites each of them.
        /// </summary>
        public string Name = "";
        public string Group = "";
        public string SeverityType = "";

        #endregion Public Fields
    }
}
