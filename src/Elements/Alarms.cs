/*
 * Finds the worst severity among the alarms that are on in a collection, either as a SeverityType
 * or as an integer severity level; alarms that are off never count.
 */
#region "Imports"

using System.Windows.Forms;
using ZalmeMex.Elements;

#endregion

namespace ZalmeMex.Elements {
    /// <summary>
    /// Alarm management.
    /// </summary>
    public class Alarms {
        /// <summary>
        /// Get the higher alarm from a collection of alarms.
        /// </summary>
        /// <param name="listOfAlarms">Alarms collection</param>
        public static SomeEnum.SeverityType GetHighestAlarmSeverityType(CollectionOfElements<ElementAlarm> listOfAlarms) {
            // Starting at None, an empty list or one with no alarm on gives None, and severities
            // below None, such as Disabled or Info, are never returned.
            SomeEnum.SeverityType highest = SomeEnum.SeverityType.None;

            for (int i = 0; i < listOfAlarms.Count; i++) {
                if (listOfAlarms[i].IsOn && listOfAlarms[i].SeverityType > highest) {
                    highest = listOfAlarms[i].SeverityType;
                }
            }

            return highest;
        }
        public static int GetHighestAlarmSeverityLevel(CollectionOfElements<ElementAlarm> listOfAlarms) {
            // An empty list gives 0, and negative levels never win.
            int highest = 0;

            for (int i = 0; i < listOfAlarms.Count; i++) {
                if (listOfAlarms[i].IsOn && listOfAlarms[i].SeverityLevel > highest) {
                    highest = listOfAlarms[i].SeverityLevel;
                }
            }

            return highest;
        }
    }
}
