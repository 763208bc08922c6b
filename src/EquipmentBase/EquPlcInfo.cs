/*
 * Keeps an equipment's PLC data points and PLC alarms as two numbered lists whose lengths follow
 * two configurable counts. Each count entry carries a change callback. When the count's value
 * changes, the callback grows or shrinks the matching list to that value. New items are linked to
 * the equipment and removed ones are unlinked. Items are numbered from 1 in list order, and the
 * lists change only at their end; the first-id fields start from the default constants and stay
 * public and writable.
 */
using System.Collections.Generic;
using ZalmeMex.Equipments;

namespace ZalmeMex.EquipmentBase
{
    public class EquPlcInfo
    {
        public const uint DefaultAlarmFirstConfigId = 1001;
        public const uint DefaultAlarmFirstAlarmId = 101;

        public const uint DefaultDataFirstDataId = 351;
        public const uint DefaultDataFirstConfigId = 1301;

        public readonly Entry.EntUintCfWithOnChange EntPlcDataNum;
        public readonly List<LinkablePlcData> PlcDatas;

        public readonly Entry.EntUintCfWithOnChange EntPlcAlarmNum;
        public readonly List<LinkablePlcAlarm> PlcAlarms;

        public readonly Equipment Equip;

        public uint AlarmFirstConfigId;
        public uint AlarmFirstAlarmId;

        public uint DataFirstDatagId;
        public uint DataFirstConfigId;

        /// <summary>
        /// The lists and Equip are assigned before the count entries that carry the callbacks are
        /// built, so the callbacks find them set.
        /// </summary>
        public EquPlcInfo(Equipment equip)
        {
            PlcDatas = new List<LinkablePlcData>();
            PlcAlarms = new List<LinkablePlcAlarm>();

            AlarmFirstConfigId = DefaultAlarmFirstConfigId;
            AlarmFirstAlarmId = DefaultAlarmFirstAlarmId;

            DataFirstDatagId = DefaultDataFirstDataId;
            DataFirstConfigId = DefaultDataFirstConfigId;

            Equip = equip;
            EntPlcDataNum = new Entry.EntUintCfWithOnChange(0, 0, LinkablePlcData.MaxPlcByEqu, OnchangePlcData);
            EntPlcAlarmNum = new Entry.EntUintCfWithOnChange(0, 0, LinkablePlcAlarm.MaxPlcByEqu, OnchangePlcAlarm);
        }

        private void OnchangePlcData()
        {
            // Example: raising the count from 2 to 5 gives dif 3 and adds items numbered 3, 4 and
            // 5. Lowering it from 5 to 2 gives dif -3 and unlinks and removes 5, 4 and 3 in that
            // order. An unchanged count leaves the list alone.
            int dif = (int)EntPlcDataNum.Value - PlcDatas.Count;
            if (dif > 0)
            {
                for (int i = 0; i < dif; i++)
                {
                    // The number is Count + 1 taken before Add, so numbers stay 1-based and
                    // contiguous as long as removal happens only from the end.
                    var p = new LinkablePlcData((uint)(PlcDatas.Count + 1), this);
                    PlcDatas.Add(p);
                    p.LinkWithEquipment(Equip);
                }
            }
            else if (dif < 0)
            {
                for (int i = 0; i < -dif; i++)
                {
                    int last = PlcDatas.Count - 1;
                    PlcDatas[last].UnlinkWithEquipment(true);
                    PlcDatas.RemoveAt(last);
                }
            }
        }

        private void OnchangePlcAlarm()
        {
            // Same resize rule as OnchangePlcData, applied to the alarm list and its count.
            int dif = (int)EntPlcAlarmNum.Value - PlcAlarms.Count;
            if (dif > 0)
            {
                for (int i = 0; i < dif; i++)
                {
                    var p = new LinkablePlcAlarm((uint)(PlcAlarms.Count + 1), this);
                    PlcAlarms.Add(p);
                    p.LinkWithEquipment(Equip);
                }
            }
            else if (dif < 0)
            {
                for (int i = 0; i < -dif; i++)
                {
                    int last = PlcAlarms.Count - 1;
                    PlcAlarms[last].UnlinkWithEquipment(true);
                    PlcAlarms.RemoveAt(last);
                }
            }
        }
    }
}
