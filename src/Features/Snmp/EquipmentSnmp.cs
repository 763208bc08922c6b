/*
 * Serves an equipment's status and its description, alarm, event, data, config and control tables
 * as an SNMP tree under the equipment's relative OID. SnmpGet, SnmpSet and SnmpGetNextOid strip
 * that prefix and split the rest into numbers. The first number picks a branch: 1 to 4 are status
 * scalars, and 10, 11, 12, 13, 15 and 16 are tables. When no branch matches, the request falls
 * through to a sub-equipment whose own prefix matches. The walk goes count, table columns,
 * per-element list, then sibling and child equipment. The shared static TablesV2 picks keyed or
 * positional rows for all three methods, and SendEventTrap and GetMyMib emit a trap and MIB text
 * in the same layout.
 */
using System;
using System.Collections.Generic;
using System.Text;
using nsoftware.IPWorksSSNMP;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Elements;
using ZalmeMex.Authentication;
using ZalmeMex.Features.Authentication;
using ZalmeMex.Entry;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.Snmp;
using ZalmeMex.Features.Time;
using static ZalmeMex.EquipmentBase.EquApi;
using ZalmeMex.Optimization;


namespace ZalmeMex.Features.Snmp
{
    /// <summary>
    /// This class allows to emulate SNMP for devices
    /// </summary>
    public static class EquipmentSnmp
    {
        public const string OidDescription   = "10.";
        public const string OidAlarm         = "11.";
        public const string OidEvent         = "12.";
        public const string OidData          = "13.";
        public const string OidDataRecord    = "14.";
        public const string OidConfig        = "15.";
        public const string OidControl       = "16.";

        /// <summary>
        /// Chooses how the last part of a table row OID (branch.2.1.column.row) is read. True
        /// treats it as an element Id, looked up with GetByKeyNullIfNotFound and walked with
        /// GetEnabledKeyAfter. False treats it as a 1-based position, so row 3 is item index 2.
        /// Get, Set and GetNext all read this one static flag, so changing it switches the layout
        /// for every equipment at once.
        /// </summary>
        public static bool TablesV2 = true;

        #region Functions to send an SNMP Trap

        /// <summary>
        /// Send the snmp trap of the event of the equipment
        /// </summary>
        public static void SendEventTrap(Equipment equ,
                                         ElementEvent anEvent,
                                         System.Collections.ObjectModel.ReadOnlyCollection<ElementNameGroupSubgroup> linkedElements)
        {
            // Bindings are sent in the order they are added: five event columns, the alarm
            // summary, then the selected site descriptions, then the linked elements.
            List<SNMPObject> list = new List<SNMPObject>();

            // The table suffixes below are appended with no separator, so this absolute prefix
            // (the system OID plus the equipment's relative OID) has to end with a dot.
            string prefixOid = SnmpMgr.SystemOjbId + equ.SnmpRelOid;
            
            // Columns 2 to 6 of the event table (12.2.1.x) are sent with no row index appended.
            // They carry the values SnmpGet returns for those event columns, but every one goes
            // out as an octet string, the Id and level included.
            var vbs1 = new SNMPObject()
            {
                Oid = prefixOid + "12.2.1.2",
                Value = anEvent.Id.ToString(StringMgr.TheCultureInfo),
                ObjectType = SNMPObjectTypes.otOctetString
            };
            list.Add(vbs1);

            var vbs2 = new SNMPObject()
            {
                Oid = prefixOid + "12.2.1.3",
                Value = anEvent.NamePtr.Str,
                ObjectType = SNMPObjectTypes.otOctetString
            };
            list.Add(vbs2);

            // Uses the same formatting helper and ETimeZone.Local as event column 4 in SnmpGet, so
            // the trap and a later read show the same time text.
            var vbs3 = new SNMPObject()
            {
                Oid = prefixOid + "12.2.1.4",
                Value = DateTimeOptimized.ToStringKindUtcToIso(anEvent.Time, ETimeZone.Local),
                ObjectType = SNMPObjectTypes.otOctetString
            };
            list.Add(vbs3);

            // The severity type becomes text through SeverityTypeToString, as in column 5 of
            // SnmpGet's event table.
            var vbs4 = new SNMPObject()
            {
                Oid = prefixOid + "12.2.1.5",
                Value = SomeEnum.SeverityTypeToString(anEvent.TheEventSeverityType).Str,
                ObjectType = SNMPObjectTypes.otOctetString
            };
            list.Add(vbs4);

            // The level is formatted with StringMgr.TheCultureInfo and sent as an octet string,
            // while SnmpGet's equipment-level severity at 3.0 is an integer.
            var vbs5 = new SNMPObject()
            {   
                Oid = prefixOid + "12.2.1.6",
                Value = anEvent.TheEventSeverityLevel.ToString(StringMgr.TheCultureInfo),
                ObjectType = SNMPObjectTypes.otOctetString
            };
            list.Add(vbs5);

            // 11.3.0 is the alarm summary bit vector, the same string SnmpGet answers for that
            // OID. The receiver therefore gets the state of every alarm at the moment of the
            // event.
            var vbs6 = new SNMPObject()
            {
                Oid = prefixOid + "11.3.0",
                Value = GetSnmpAlarmBitVector(equ),
                ObjectType = SNMPObjectTypes.otOctetString
            };
            list.Add(vbs6);

            // With no Site, the site descriptions are left out. An Id listed in
            // SiteDescriptionsIdsToSendOnTrap but absent from the site's description table is
            // skipped and does not stop the trap.
            if (equ.CompasMonitoringGlobals.Site != null)
            {
                foreach (uint id in equ.CompasMonitoringGlobals.SnmpMgr.SiteDescriptionsIdsToSendOnTrap)
                {
                    if (equ.CompasMonitoringGlobals.Site.TableDescription.Contains(id))
                    {
                        AddElementInTrap(equ.CompasMonitoringGlobals.Site.TableDescription[id], list);
                    }
                }
            }

            // A null list of linked elements is allowed and adds nothing.
            if (linkedElements != null)
            {
                foreach (var element in linkedElements)
                {
                    AddElementInTrap(element, list);
                }
            }

            // 18.0.1 is the NotificationOfEvent OID that GetMyMib declares under Notifications 0,
            // and equ.TrapTargetIPsMod selects the receivers.
            equ.CompasMonitoringGlobals.SnmpMgr.SendAlarmTrap(prefixOid + "18.0.1", list, equ.TrapTargetIPsMod);
        }

        /// <summary>
        /// Appends one binding for a description or data element and ignores any other element
        /// type. The OID is built from the element's own Equip, not from the trapping equipment, so
        /// a site description carries the site's path. For a description that is prefix +
        /// "10.3.&lt;Id&gt;.0", the scalar form SnmpGet reads back.
        /// </summary>
        public static void AddElementInTrap(ElementNameGroupSubgroup element, List<SNMPObject> list)
        {
            if (element is ElementDescription)
            {
                var elementDescription = element as ElementDescription;

                var vbs = new SNMPObject()
                {
                    Oid = SnmpMgr.SystemOjbId + elementDescription.Equip.SnmpRelOid + OidDescription + "3." + elementDescription.Id + ".0",
                    Value = elementDescription.GetIfLicenceIsOk(),
                    ObjectType = SNMPObjectTypes.otOctetString
                };
                list.Add(vbs);
            }
            else if (element is ElementData)
            {
                var elementData = element as ElementData;
                // Null here means the value is not numeric; such a value then goes out as text,
                // the same way a NaN does.
                float? value = elementData.GetObjectAsFloat();

                var vbs = new SNMPObject()
                {
                    Oid = SnmpMgr.SystemOjbId + elementData.Equip.SnmpRelOid + OidData + "3." + elementData.Id + ".0",
                };                

                // As on the Get path, a numeric value is sent as Integer32 and anything else as
                // text; NaN, which the Get path answers as null, is sent as text too.
                if (value.HasValue && !Single.IsNaN(value.Value))
                {
                    // Convert.ToInt32 rounds halves to even, as on the Get path, and values outside
                    // the Int32 range are clamped to it.
                    float val = value.Value;
                    // Int32.MaxValue becomes 2147483648 when compared as a float, so >= catches
                    // every value Convert.ToInt32 would reject on the high side. For example, 3e9f
                    // yields 2147483647 and -5e9f yields -2147483648 rather than an
                    // OverflowException.
                    int fixedval = val >= Int32.MaxValue ? Int32.MaxValue
                                 : val <= Int32.MinValue ? Int32.MinValue
                                 : Convert.ToInt32(val);
                    vbs.Value = fixedval.ToString(StringMgr.TheCultureInfo); // must be int32
                    vbs.ObjectType = SNMPObjectTypes.otInteger;
                }
                else
                {
                    // Non-numeric and NaN values are sent as the text from GetIfLicenceIsOk.
                    vbs.Value = elementData.GetIfLicenceIsOk();
                    vbs.ObjectType = SNMPObjectTypes.otOctetString;
                }

                list.Add(vbs);
            }
        }

        #endregion Functions to send an SNMP Trap



        #region SNMP Handling

        /// <summary>
        /// Answers one Get; the OID must begin with equ.SnmpRelOid, which is removed before
        /// parsing. The result is the value text with its SNMP type, or null for any path that no
        /// branch or sub-equipment knows. statusOnGet is written only for AccessDenied, so
        /// otherwise the caller's initial value stands. Example with prefix "2.": "2.11.2.1.3.7"
        /// parses to [11,2,1,3,7], the alarm branch, and with TablesV2 returns "1" or "0" for alarm
        /// 7's active state.
        /// </summary>
        public static SnmpObjectCompas SnmpGet(Equipment equ, string oid, UserInfo user, ref SomeEnum.SetValueCode statusOnGet)
        {
            // Remove throws when oid is shorter than the prefix, and a trailing dot leaves an
            // empty last part.
            string[] arrayStr = oid.Remove(0, equ.SnmpRelOid.Length).Split('.');
            uint[] oidArray = new uint[arrayStr.Length];
            for (int i = 0; i < oidArray.Length; i++)
            {
                // A part that does not parse, such as an empty string or a number above
                // uint.MaxValue, stays 0. So "13..0" is read as 13.0.0 instead of throwing.
                try
                {
                    oidArray[i] = uint.Parse(arrayStr[i]);
                }
                catch { }
            }

            // One-part OIDs such as "13" match no branch and return null.
            if (oidArray.Length > 1)
            {
                // Only branch numbers up to 16 check this equipment's read permission. A larger
                // first part goes straight to the sub-equipment loop, where the recursive call
                // applies the sub-equipment's own check once its longer prefix matches.
                if (oidArray[0] <= 16 && !equ.IsReadAllowed(user))
                {
                    statusOnGet = SomeEnum.SetValueCode.AccessDenied;
                    return null;
                }
                switch (oidArray[0])
                {
                    // The scalars 1.0 to 4.0 answer, in order: status text, severity type text,
                    // severity level, and the severity type as an integer. Any second part other
                    // than 0 falls through.
                    case 1: // Status
                        if (oidArray[1] == 0)
                            return new SnmpObjectCompas(
                                SomeEnum.StatusToString(equ.Status).Str,
                                SnmpagentObjTypes2.OtOctetString);
                        break;
                    case 2: // Alarm Severity
                        if (oidArray[1] == 0)
                            return new SnmpObjectCompas(
                                SomeEnum.SeverityTypeToString(equ.MyAlarmSeverityType).Str,
                                SnmpagentObjTypes2.OtOctetString);
                        break;
                    case 3: // Alarm Severity Level
                        if (oidArray[1] == 0)
                            return new SnmpObjectCompas(
                                equ.MyAlarmSeverityLevel.ToString(StringMgr.TheCultureInfo),
                                SnmpagentObjTypes2.OtInteger);
                        break;

                    case 4:// Alarm Int
                        if (oidArray[1] == 0)
                        {
                            // The cast gives the enum's underlying number, formatted with the
                            // invariant culture rather than StringMgr.TheCultureInfo.
                            var t = (int)equ.MyAlarmSeverityType;
                            return new SnmpObjectCompas(
                                t.ToString(System.Globalization.CultureInfo.InvariantCulture),
                                SnmpagentObjTypes2.OtInteger);
                        }
                        break;

                    // Description answers three shapes: 10.1.0 for the count, 10.2.1.column.row
                    // for the table and 10.3.Id.0 for one element. Any other length falls to the
                    // sub-equipment loop.
                    case 10: // Description
                        if (oidArray.Length == 3)
                        {
                            if (oidArray[1] == 1 && oidArray[2] == 0)
                                return new SnmpObjectCompas(
                                    equ.TableDescription.Count.ToString(StringMgr.TheCultureInfo),
                                    SnmpagentObjTypes2.OtInteger);
                        }
                        else if (oidArray.Length == 5)
                        {
                            // Keyed layout: the last part is an element Id, and an Id that is not
                            // in the table returns null through the final break.
                            if (TablesV2)
                            {
                                var entry = equ.TableDescription.GetByKeyNullIfNotFound(oidArray[4]);

                                if (entry != null)
                                {
                                    // The columns are: 1 the Id; 2 group, subgroup and name joined
                                    // by slashes; 3 the value text from GetIfLicenceIsOk with the
                                    // licence; 4 a constant RowStatus.
                                    if (oidArray[3] == 1)
                                        return new SnmpObjectCompas(
                                            entry.Id.ToString(StringMgr.TheCultureInfo),
                                            SnmpagentObjTypes2.OtInteger);
                                    if (oidArray[3] == 2)
                                        return new SnmpObjectCompas(
                                            entry.GroupSubgroupNameConcatWithSlash,
                                            SnmpagentObjTypes2.OtOctetString);
                                    if (oidArray[3] == 3)
                                        return new SnmpObjectCompas(
                                            entry.GetIfLicenceIsOk(equ.CompasMonitoringGlobals.MyLicense), 
                                            SnmpagentObjTypes2.OtOctetString);
                                    if (oidArray[3] == 4)
                                        return new SnmpObjectCompas("1", //RowStatus - 1 : active, 2 : notInService
                                            SnmpagentObjTypes2.OtOctetString);
                                }
                            }
                            else
                            {
                                // Positional layout: the row must lie in 1..Count and maps to
                                // ItemsCopyCached[row-1], so row 1 is the first cached item.
                                // Column 2 here answers NamePtr.Str instead of the slash path.
                                if (oidArray[4] > 0 && oidArray[4] <= equ.TableDescription.Count && oidArray[1] == 2 && oidArray[2] == 1)
                                {
                                    if (oidArray[3] == 1)
                                        return new SnmpObjectCompas(equ.TableDescription.ItemsCopyCached[(int)oidArray[4] - 1].Id.ToString(StringMgr.TheCultureInfo),
                                            SnmpagentObjTypes2.OtInteger);
                                    if (oidArray[3] == 2)
                                        return new SnmpObjectCompas(equ.TableDescription.ItemsCopyCached[(int)oidArray[4] - 1].NamePtr.Str,
                                            SnmpagentObjTypes2.OtOctetString);
                                    if (oidArray[3] == 3)
                                        return new SnmpObjectCompas(equ.TableDescription.ItemsCopyCached[(int)oidArray[4] - 1].GetIfLicenceIsOk(equ.CompasMonitoringGlobals.MyLicense),
                                            SnmpagentObjTypes2.OtOctetString);
                                    if (oidArray[3] == 4)
                                        return new SnmpObjectCompas("1", //RowStatus - 1 : active, 2 : notInService
                                            SnmpagentObjTypes2.OtOctetString);
                                }                                
                            }
                        }
                       
                        else if (oidArray.Length == 4 && oidArray[1] == 3 && oidArray[3] == 0 && equ.TableDescription.Contains(oidArray[2]))
                        {
                            // The scalar form 10.3.Id.0 is tested with Contains before indexing,
                            // so an unknown Id falls to the break instead of throwing.
                            return new SnmpObjectCompas(
                                equ.TableDescription[oidArray[2]].GetIfLicenceIsOk(equ.CompasMonitoringGlobals.MyLicense),
                                SnmpagentObjTypes2.OtOctetString);
                        }
                        break;
                    case 11: // Alarm

                        // Alarm has two three-part scalars: 11.1.0 is the count and 11.3.0 the
                        // summary bit vector from GetSnmpAlarmBitVector. There is no per-element
                        // 11.3.Id.0 form.
                        if (oidArray.Length == 3)
                        {
                            if (oidArray[1] == 1 && oidArray[2] == 0)
                                return new SnmpObjectCompas(equ.TableAlarm.Count.ToString(StringMgr.TheCultureInfo),
                                    SnmpagentObjTypes2.OtInteger);
                            else if (oidArray[1] == 3 && oidArray[2] == 0)
                                return new SnmpObjectCompas(GetSnmpAlarmBitVector(equ),
                                    SnmpagentObjTypes2.OtOctetString);
                        }
                        else if (oidArray.Length == 5)
                        {
                            if (TablesV2)
                            {
                                // Unlike the other keyed tables, the alarm table also requires the
                                // 2.1 entry prefix and a row above 0 before it looks up the Id.
                                if (oidArray[4] > 0 && oidArray[1] == 2 && oidArray[2] == 1)
                                {
                                    var entry = equ.TableAlarm.GetByKeyNullIfNotFound(oidArray[4]);

                                    if (entry != null)
                                    {
                                        if (oidArray[3] == 1)
                                            return new SnmpObjectCompas(entry.Id.ToString(StringMgr.TheCultureInfo),
                                                SnmpagentObjTypes2.OtInteger);
                                        if (oidArray[3] == 2)
                                            return new SnmpObjectCompas(entry.GroupSubgroupNameConcatWithSlash,
                                                SnmpagentObjTypes2.OtOctetString);
                                        // The active state is sent as the text "1" or "0", not as
                                        // a boolean or integer type.
                                        if (oidArray[3] == 3)
                                            if (entry.IsOn)
                                                return new SnmpObjectCompas("1", SnmpagentObjTypes2.OtOctetString);
                                            else
                                                return new SnmpObjectCompas("0", SnmpagentObjTypes2.OtOctetString);
                                        // SeverityType.ToString() gives the enum member name,
                                        // while the equipment-level scalar uses
                                        // SeverityTypeToString.
                                        if (oidArray[3] == 4)
                                            return new SnmpObjectCompas(entry.SeverityType.ToString(), SnmpagentObjTypes2.OtOctetString);
                                        if (oidArray[3] == 5)
                                            return new SnmpObjectCompas(entry.SeverityLevel.ToString(StringMgr.TheCultureInfo),
                                                SnmpagentObjTypes2.OtInteger);
                                        // new DateTime(0), the tick-zero date, means the time was
                                        // never set and answers an empty string. Any other time is
                                        // formatted as ISO text in the local zone, and the stop
                                        // time in column 7 follows the same rule.
                                        if (oidArray[3] == 6)
                                            if (entry.StartTime == new DateTime(0))
                                                return new SnmpObjectCompas("", SnmpagentObjTypes2.OtOctetString);
                                            else
                                                return new SnmpObjectCompas(
                                                    DateTimeOptimized.ToStringKindUtcToIso(entry.StartTime, ETimeZone.Local),
                                                    SnmpagentObjTypes2.OtOctetString);
                                        if (oidArray[3] == 7)
                                            if (entry.StopTime == new DateTime(0))
                                                return new SnmpObjectCompas("", SnmpagentObjTypes2.OtOctetString);
                                            else
                                                return new SnmpObjectCompas(
                                                    DateTimeOptimized.ToStringKindUtcToIso(entry.StopTime, ETimeZone.Local), 
                                                    SnmpagentObjTypes2.OtOctetString);
                                        // Column 8 is the RowStatus column and answers "1"; column
                                        // 9 is the relay number as an integer.
                                        if (oidArray[3] == 8)
                                            return new SnmpObjectCompas("1", SnmpagentObjTypes2.OtOctetString);
                                        if (oidArray[3] == 9)
                                            return new SnmpObjectCompas(entry.RelayNumber.ToString(StringMgr.TheCultureInfo),
                                                SnmpagentObjTypes2.OtInteger);
                                    }
                                }
                            }
                            else
                            {
                                // Positional alarm rows index TableAlarm directly by row-1,
                                // bounded by Count.
                                if (oidArray[4] > 0 && oidArray[4] <= equ.TableAlarm.Count && oidArray[1] == 2 && oidArray[2] == 1)
                                {
                                    if (oidArray[3] == 1)
                                        return new SnmpObjectCompas(equ.TableAlarm[(int)oidArray[4] - 1].Id.ToString(StringMgr.TheCultureInfo),
                                            SnmpagentObjTypes2.OtInteger);
                                    if (oidArray[3] == 2)
                                        return new SnmpObjectCompas(equ.TableAlarm[(int)oidArray[4] - 1].NamePtr.Str,
                                            SnmpagentObjTypes2.OtOctetString);
                                    if (oidArray[3] == 3)
                                        if (equ.TableAlarm[(int)oidArray[4] - 1].IsOn)
                                            return new SnmpObjectCompas("1", SnmpagentObjTypes2.OtOctetString);
                                        else
                                            return new SnmpObjectCompas("0", SnmpagentObjTypes2.OtOctetString);
                                    if (oidArray[3] == 4)
                                        return new SnmpObjectCompas(equ.TableAlarm[(int)oidArray[4] - 1].SeverityType.ToString(),
                                            SnmpagentObjTypes2.OtOctetString);
                                    if (oidArray[3] == 5)
                                        return new SnmpObjectCompas(equ.TableAlarm[(int)oidArray[4] - 1].SeverityLevel.ToString(StringMgr.TheCultureInfo),
                                            SnmpagentObjTypes2.OtInteger);
                                    // In this layout, times are formatted with ToString and
                                    // StringMgr.TheCultureInfo instead of the ISO helper. The same
                                    // alarm's time text therefore differs depending on TablesV2.
                                    if (oidArray[3] == 6)
                                        if (equ.TableAlarm[(int)oidArray[4] - 1].StartTime == new DateTime(0))
                                            return new SnmpObjectCompas("", SnmpagentObjTypes2.OtOctetString);
                                        else
                                            return new SnmpObjectCompas(
                                                equ.TableAlarm[(int)oidArray[4] - 1].StartTime.ToString(StringMgr.TheCultureInfo),
                                                SnmpagentObjTypes2.OtOctetString);
                                    if (oidArray[3] == 7)
                                        if (equ.TableAlarm[(int)oidArray[4] - 1].StopTime == new DateTime(0))
                                            return new SnmpObjectCompas("", SnmpagentObjTypes2.OtOctetString);
                                        else
                                            return new SnmpObjectCompas(equ.TableAlarm[(int)oidArray[4] - 1].StopTime.ToString(StringMgr.TheCultureInfo), SnmpagentObjTypes2.OtOctetString);
                                    if (oidArray[3] == 8)
                                        return new SnmpObjectCompas("1", SnmpagentObjTypes2.OtOctetString);
                                    if (oidArray[3] == 9)
                                        return new SnmpObjectCompas(equ.TableAlarm[(int)oidArray[4] - 1].RelayNumber.ToString(StringMgr.TheCultureInfo),
                                            SnmpagentObjTypes2.OtInteger);
                                }
                            }
                        }
                        break;
                    // Event has a count and a table but no 12.3 list form.
                    case 12: // Event

                        if (oidArray.Length == 3)
                        {
                            if (oidArray[1] == 1 && oidArray[2] == 0)
                                return new SnmpObjectCompas(equ.TableEvent.Count.ToString(StringMgr.TheCultureInfo),
                                    SnmpagentObjTypes2.OtInteger);
                        }
                        else if (oidArray.Length == 5)
                        {
                            if (TablesV2)
                            {
                                var entry = equ.TableEvent.GetByKeyNullIfNotFound(oidArray[4]);

                                if (entry != null)
                                {
                                    if (oidArray[3] == 1)
                                        return new SnmpObjectCompas(
                                            entry.Id.ToString(StringMgr.TheCultureInfo),
                                            SnmpagentObjTypes2.OtInteger);
                                    // The event table has both an index column and an Id column,
                                    // so column 2 repeats the Id as text. The name then moves to
                                    // column 3, the time to 4, the severity type to 5 and the
                                    // level to 6.
                                    if (oidArray[3] == 2)
                                        return new SnmpObjectCompas(
                                            entry.Id.ToString(StringMgr.TheCultureInfo), 
                                            SnmpagentObjTypes2.OtOctetString);
                                    if (oidArray[3] == 3)
                                        return new SnmpObjectCompas(
                                            entry.GroupSubgroupNameConcatWithSlash,
                                            SnmpagentObjTypes2.OtOctetString);
                                    if (oidArray[3] == 4)
                                        return new SnmpObjectCompas(
                                            DateTimeOptimized.ToStringKindUtcToIso(entry.Time, ETimeZone.Local),
                                            SnmpagentObjTypes2.OtOctetString);
                                    if (oidArray[3] == 5)
                                        return new SnmpObjectCompas(
                                            SomeEnum.SeverityTypeToString(entry.TheEventSeverityType).Str, 
                                            SnmpagentObjTypes2.OtOctetString);
                                    // The level goes out as an octet string here, whereas the
                                    // equipment-level severity at 3.0 is an integer.
                                    if (oidArray[3] == 6)
                                    {
                                        var entrySeverityLevel = entry.TheEventSeverityLevel;
                                        return new SnmpObjectCompas(
                                            entrySeverityLevel.ToString(StringMgr.TheCultureInfo),
                                            SnmpagentObjTypes2.OtOctetString);
                                    }
                                    if (oidArray[3] == 7)
                                        return new SnmpObjectCompas(
                                            "1", 
                                            SnmpagentObjTypes2.OtOctetString);
                                }
                            }
                            else
                            {
                                // The bound comes from ItemsCopyCached.Length and the lookup below
                                // indexes the same cached array.
                                if (oidArray[4] > 0 && oidArray[4] <= equ.TableEvent.ItemsCopyCached.Length && oidArray[1] == 2 && oidArray[2] == 1)
                                {
                                    int ind = (int)oidArray[4] - 1;
                                    var anEvent = equ.TableEvent.ItemsCopyCached[ind];
                                    // Column 1 answers ind, the zero-based position, so row 1
                                    // reports 0 while column 2 reports the event Id.
                                    if (oidArray[3] == 1)
                                        return new SnmpObjectCompas(ind.ToString(StringMgr.TheCultureInfo),
                                            SnmpagentObjTypes2.OtInteger);
                                    if (oidArray[3] == 2)
                                        return new SnmpObjectCompas(anEvent.Id.ToString(StringMgr.TheCultureInfo),
                                            SnmpagentObjTypes2.OtOctetString);
                                    if (oidArray[3] == 3)
                                        return new SnmpObjectCompas(anEvent.NamePtr.Str, 
                                            SnmpagentObjTypes2.OtOctetString);
                                    if (oidArray[3] == 4)
                                        return new SnmpObjectCompas(
                                            DateTimeOptimized.ToStringKindUtcToIso(anEvent.Time, ETimeZone.Local),
                                            SnmpagentObjTypes2.OtOctetString);
                                    if (oidArray[3] == 5)
                                        return new SnmpObjectCompas(
                                            SomeEnum.SeverityTypeToString(anEvent.TheEventSeverityType).Str, 
                                            SnmpagentObjTypes2.OtOctetString);
                                    if (oidArray[3] == 6)
                                    {

                                        int anEventSeverityLevel = anEvent.TheEventSeverityLevel;
                                        return new SnmpObjectCompas(
                                            anEventSeverityLevel.ToString(StringMgr.TheCultureInfo), 
                                            SnmpagentObjTypes2.OtOctetString);
                                    }
                                    if (oidArray[3] == 7)
                                        return new SnmpObjectCompas(
                                            "1", 
                                            SnmpagentObjTypes2.OtOctetString);
                                }
                            }
                        }
                        break;
                    // Data mirrors Description: a count, a four-column table and the scalar
                    // 13.3.Id.0. Only the scalar form returns a typed number.
                    case 13: // Data
                        
                        if (oidArray.Length == 3)
                        {
                            if (oidArray[1] == 1 && oidArray[2] == 0)
                                return new SnmpObjectCompas(
                                    equ.TableData.Count.ToString(StringMgr.TheCultureInfo),
                                    SnmpagentObjTypes2.OtInteger);
                        }
                        else if (oidArray.Length == 5)
                        {
                            if (TablesV2)
                            {
                                var entry = equ.TableData.GetByKeyNullIfNotFound(oidArray[4]);

                                if (entry != null)
                                {
                                    if (oidArray[3] == 1)
                                        return new SnmpObjectCompas(
                                            entry.Id.ToString(StringMgr.TheCultureInfo),
                                            SnmpagentObjTypes2.OtInteger);
                                    if (oidArray[3] == 2)
                                        return new SnmpObjectCompas(
                                            entry.GroupSubgroupNameConcatWithSlash,
                                            SnmpagentObjTypes2.OtOctetString);
                                    if (oidArray[3] == 3)
                                        return new SnmpObjectCompas(
                                            entry.GetIfLicenceIsOk(equ.CompasMonitoringGlobals.MyLicense), 
                                            SnmpagentObjTypes2.OtOctetString);
                                    if (oidArray[3] == 4)
                                        return new SnmpObjectCompas(
                                            "1", 
                                            SnmpagentObjTypes2.OtOctetString);
                                }
                            }
                            else
                            {
                                if (oidArray[4] > 0 && oidArray[4] <= equ.TableData.Count && oidArray[1] == 2 && oidArray[2] == 1)
                                {
                                    if (oidArray[3] == 1)
                                        return new SnmpObjectCompas(
                                            equ.TableData[(int)oidArray[4] - 1].Id.ToString(StringMgr.TheCultureInfo),
                                            SnmpagentObjTypes2.OtInteger);
                                    if (oidArray[3] == 2)
                                        return new SnmpObjectCompas(equ.TableData[(int)oidArray[4] - 1].NamePtr.Str,
                                            SnmpagentObjTypes2.OtOctetString);
                                    if (oidArray[3] == 3)
                                        return new SnmpObjectCompas(equ.TableData[(int)oidArray[4] - 1].GetIfLicenceIsOk(equ.CompasMonitoringGlobals.MyLicense),
                                            SnmpagentObjTypes2.OtOctetString);
                                    if (oidArray[3] == 4)
                                        return new SnmpObjectCompas("1", SnmpagentObjTypes2.OtOctetString);
                                }
                            }
                        }
                        else if (oidArray.Length == 4 && oidArray[1] == 3 && oidArray[3] == 0 
                            && equ.TableData.Contains(oidArray[2]))
                        {
                            // The scalar read sends numeric values as Integer32, NaN as the SNMP
                            // null type and non-numeric values as licence-checked text. The table
                            // column 3 stays text for all values.
                            var value = equ.TableData[oidArray[2]].GetObjectAsFloat();
                            if (value != null)
                            {
                                // must be int32
                                int fixedval = -1;
                                // NaN fails both range comparisons, so it reaches the IsNaN test,
                                // which has to come before Convert.ToInt32 because that call
                                // throws on NaN. If anything in this block throws, the catch
                                // leaves fixedval at -1 and -1 is returned.
                                try
                                {
                                    var val = (float)value.Value;
                                    // Compared as a float, Int32.MaxValue is 2147483648, so this
                                    // test catches every value too large for Convert.ToInt32; for
                                    // example, 5e9f answers 2147483647.
                                    if (val >= Int32.MaxValue)
                                    {
                                        fixedval = Int32.MaxValue;
                                    }
                                    else if (val <= Int32.MinValue)
                                    {
                                        fixedval = Int32.MinValue;
                                    }
                                    else if (Single.IsNaN(val))
                                    {
                                        // snmp null value
                                        return new SnmpObjectCompas("null",
                                            SnmpagentObjTypes2.OtNull);
                                    }
                                    else
                                    {
                                        // Convert.ToInt32 rounds halves to the even integer: 2.5
                                        // gives 2, 3.5 gives 4 and -1.5 gives -2.
                                        fixedval = Convert.ToInt32(val);
                                    }
                                }
                                catch { }
                                return new SnmpObjectCompas(
                                    fixedval.ToString(StringMgr.TheCultureInfo),
                                    SnmpagentObjTypes2.OtInteger);
                            }
                            else
                                return new SnmpObjectCompas(
                                    equ.TableData[oidArray[2]].GetIfLicenceIsOk(equ.CompasMonitoringGlobals.MyLicense), 
                                    SnmpagentObjTypes2.OtOctetString);
                        }
                        break;

                    // Config follows the Description layout. Branch 14 has no case, so an OID
                    // starting with 14 reaches the sub-equipment loop.
                    case 15: // Config
                        
                        if (oidArray.Length == 3)
                        {
                            if (oidArray[1] == 1 && oidArray[2] == 0)
                                return new SnmpObjectCompas(equ.TableConfig.Count.ToString(StringMgr.TheCultureInfo),
                                    SnmpagentObjTypes2.OtInteger);
                        }
                        else if (oidArray.Length == 5)
                        {
                            if (TablesV2)
                            {
                                var entry = equ.TableConfig.GetByKeyNullIfNotFound(oidArray[4]);

                                if (entry != null)
                                {
                                    if (oidArray[3] == 1)
                                        return new SnmpObjectCompas(
                                            entry.Id.ToString(StringMgr.TheCultureInfo),
                                            SnmpagentObjTypes2.OtInteger);
                                    if (oidArray[3] == 2)    
                                        return new SnmpObjectCompas(
                                            entry.GroupSubgroupNameConcatWithSlash,
                                            SnmpagentObjTypes2.OtOctetString);
                                    // Column 3 is the Get() text for every config entry,
                                    // enumerated ones included.
                                    if (oidArray[3] == 3)
                                        return new SnmpObjectCompas(
                                            entry.Get(), 
                                            SnmpagentObjTypes2.OtOctetString);
                                    if (oidArray[3] == 4)
                                        return new SnmpObjectCompas(
                                            "1", 
                                            SnmpagentObjTypes2.OtOctetString);
                                }
                            }
                            else
                            {
                                // Positional config rows are bounded by Count and read from
                                // TableConfig[row-1].
                                if (oidArray[4] > 0 && oidArray[4] <= equ.TableConfig.Count && oidArray[1] == 2 && oidArray[2] == 1)
                                {
                                    if (oidArray[3] == 1)
                                        return new SnmpObjectCompas(equ.TableConfig[(int)oidArray[4] - 1].Id.ToString(StringMgr.TheCultureInfo),
                                            SnmpagentObjTypes2.OtInteger);
                                    if (oidArray[3] == 2)
                                        return new SnmpObjectCompas(equ.TableConfig[(int)oidArray[4] - 1].NamePtr.Str,
                                            SnmpagentObjTypes2.OtOctetString);
                                    if (oidArray[3] == 3)
                                        return new SnmpObjectCompas(
                                            equ.TableConfig[(int)oidArray[4] - 1].Get(),
                                            SnmpagentObjTypes2.OtOctetString);
                                    if (oidArray[3] == 4)
                                        return new SnmpObjectCompas("1", SnmpagentObjTypes2.OtOctetString);
                                }
                            }
                        }
                        else if (oidArray.Length == 4 && oidArray[1] == 3 && oidArray[3] == 0
                                 && equ.TableConfig.Contains(oidArray[2]))
                        {
                            // In the scalar form, an enumerated entry (IEntEnumDico) answers its
                            // ModbusValue as an integer, matching the INTEGER { ... } syntax
                            // GetSyntaxFor writes into the MIB. Any other entry answers its Get()
                            // text.
                            if (equ.TableConfig[oidArray[2]].EntryConfig is IEntEnumDico)
                                return new SnmpObjectCompas(
                                    equ.TableConfig[oidArray[2]].ModbusValue.ToString(StringMgr.TheCultureInfo),
                                    SnmpagentObjTypes2.OtInteger);

                            return new SnmpObjectCompas(
                                equ.TableConfig[oidArray[2]].Get(),
                                SnmpagentObjTypes2.OtOctetString);
                        }
                        break;
                    // Control has the same three shapes, but its value reads as a constant in both
                    // column 3 and 16.3.Id.0.
                    case 16: //Control
                        if (oidArray.Length == 3)
                        {
                            if (oidArray[1] == 1 && oidArray[2] == 0)
                                return new SnmpObjectCompas(equ.TableControl.Count.ToString(StringMgr.TheCultureInfo),
                                    SnmpagentObjTypes2.OtInteger);
                        }
                        else if (oidArray.Length == 5)
                        {
                            if (TablesV2)
                            {
                                var entry = equ.TableControl.GetByKeyNullIfNotFound(oidArray[4]);

                                if (entry != null)
                                {
                                    if (oidArray[3] == 1)
                                        return new SnmpObjectCompas(
                                            entry.Id.ToString(StringMgr.TheCultureInfo),
                                            SnmpagentObjTypes2.OtInteger);
                                    if (oidArray[3] == 2)
                                        return new SnmpObjectCompas(
                                            entry.GroupSubgroupNameConcatWithSlash,
                                            SnmpagentObjTypes2.OtOctetString);
                                    if (oidArray[3] == 3)
                                        return new SnmpObjectCompas(
                                            "0", //always zero
                                            SnmpagentObjTypes2.OtOctetString);
                                    if (oidArray[3] == 4)
                                        return new SnmpObjectCompas(
                                            "1", 
                                            SnmpagentObjTypes2.OtOctetString);
                                }
                            }
                            else
                            {
                                if (oidArray[4] > 0 && oidArray[4] <= equ.TableControl.Count && oidArray[1] == 2 && oidArray[2] == 1)
                                {
                                    if (oidArray[3] == 1)
                                        return new SnmpObjectCompas(equ.TableControl[(int)oidArray[4] - 1].Id.ToString(StringMgr.TheCultureInfo),
                                            SnmpagentObjTypes2.OtInteger);
                                    if (oidArray[3] == 2)
                                        return new SnmpObjectCompas(equ.TableControl[(int)oidArray[4] - 1].NamePtr.Str,
                                            SnmpagentObjTypes2.OtOctetString);
                                    if (oidArray[3] == 3)
                                        return new SnmpObjectCompas("0",//always zero
                                            SnmpagentObjTypes2.OtOctetString);
                                    if (oidArray[3] == 4)
                                        return new SnmpObjectCompas("1", SnmpagentObjTypes2.OtOctetString);
                                }
                            }
                        }
                        else if (oidArray.Length == 4 && oidArray[1] == 3 && oidArray[3] == 0
                            && equ.TableControl.Contains(oidArray[2]))
                        {
                            return new SnmpObjectCompas(
                                "0",//always zero
                                SnmpagentObjTypes2.OtOctetString);
                        }
                        break;
                }

                // Sub Equipments
                for (int i = 0; i < equ.ListOfSubEquipment.Count; i++)
                {
                    // Reached only when no branch returned. The first sub-equipment whose
                    // SnmpRelOid begins the OID and whose MyLevel is below 5 gets the whole OID.
                    // The recursive call strips that longer prefix and applies its own read check
                    // to branches up to 16.
                    if (oid.StartsWith(equ.ListOfSubEquipment[i].SnmpRelOid) && equ.ListOfSubEquipment[i].MyLevel < 5)
                    {
                        return SnmpGet(equ.ListOfSubEquipment[i], oid, user, ref statusOnGet);
                    }
                }
            }
            // Null covers unknown paths, one-part OIDs and paths that no sub-equipment claims.
            return null;
        }

        /// <summary>
        /// Returns the enabled key that follows elementId in the table of branch baseOid. Callers
        /// pass 0 to get the first enabled key and treat a result of 0 as no more rows. A branch
        /// number without a case, such as 14, also yields 0.
        /// </summary>
        public static uint GetNextElementId(Equipment equ, int baseOid, uint elementId)
        {
            uint res = 0;
            switch (baseOid)
            {
                case 10: // Description
                    res = equ.TableDescription.GetEnabledKeyAfter(elementId);
                    break;
                case 11: // Alarm
                    res = equ.TableAlarm.GetEnabledKeyAfter(elementId);
                    break;
                case 12: // Event
                    res = equ.TableEvent.GetEnabledKeyAfter(elementId);
                    break;
                case 13: // Data
                    res = equ.TableData.GetEnabledKeyAfter(elementId);
                    break;
                case 15: // Config
                    res = equ.TableConfig.GetEnabledKeyAfter(elementId);
                    break;
                case 16: // Control
                    res = equ.TableControl.GetEnabledKeyAfter(elementId);
                    break;
            }

            return res;
        }

        /// <summary>
        /// Computes the successor inside one table branch as a path relative to the equipment; the
        /// caller adds the prefix. The walk order is count baseOid.1.0, then the table column by
        /// column over all rows, then the list baseOid.3.Id.0 when listExist is true, then
        /// nextbaseOid.1.0. entrySize is the number of columns, tableSize the row count, and
        /// nextbaseOid 0 marks the last table.
        /// </summary>
        private static string SnmpGetNextEntry(Equipment equ, int baseOid, int nextbaseOid, int tableSize, int entrySize,
                                               uint[] array, bool listExist)
        {
            // A bare branch such as "10" continues at its count, 10.1.0.
            if (array.Length <= 1)
                return baseOid.ToString(StringMgr.TheCultureInfo) + ".1.0";
            else
            {
                switch (array[1])
                {
                    // From the count, a non-empty table continues at column 1 of its first enabled
                    // row: 13.1.0 becomes 13.2.1.1.<first Id>.
                    case 1:
                        if (tableSize > 0)
                        {
                            uint id = GetNextElementId(equ, baseOid, 0);
                            return baseOid.ToString(StringMgr.TheCultureInfo) + ".2.1.1." + id;
                        }
                        else
                        {
                            // An empty table skips to the next table's count. The last table
                            // instead enters the first sub-equipment when its MyLevel is below 3,
                            // stripping this equipment's prefix because the caller prepends it
                            // again.
                            if (nextbaseOid == 0)
                            {
                                if (equ.ListOfSubEquipment.Count > 0)
                                {
                                    if (equ.ListOfSubEquipment.GetFirst().MyLevel < 3)// We dont't go beyond level 2
                                        return equ.ListOfSubEquipment.GetFirst().SnmpRelOid.Remove(0,
                                            equ.SnmpRelOid.Length) + "1.0";
                                }
                            }
                            else
                                return nextbaseOid.ToString(StringMgr.TheCultureInfo) + ".1.0";
                        }
                        // A break here reaches the closing return, which gives the next table's
                        // count or null.
                        break;
                    case 2:
                        if (array.Length < 5)
                        {
                            if (tableSize > 0)
                            {
                                if (TablesV2)
                                {
                                    uint id = GetNextElementId(equ, baseOid, 0);
                                    if (id != 0)
                                        return baseOid + ".2.1." + (array.Length < 4 ? "1" : array[3].ToString(StringMgr.TheCultureInfo)) + "." + id;
                                }
                                else
                                {
                                    return baseOid + ".2.1." + (array.Length < 4 ? "1" : array[3].ToString(StringMgr.TheCultureInfo)) + ".1";
                                }
                            }

                            // An empty table, or a keyed table with no enabled row, continues at
                            // the next table's count.
                            if (nextbaseOid != 0)
                                return nextbaseOid + ".1.0";
                        }
                        else
                        {
                            // A complete row path is handled only for entry 1 and a column within
                            // 1..entrySize. Other values fall to the closing return.
                            if (array[2] == 1 && array[3] > 0 && array[3] <= entrySize)
                            {
                                if (TablesV2)
                                {
                                    // The keyed layout steps to the next enabled Id in the same
                                    // column: with Ids 1, 2 and 5, 13.2.1.3.2 becomes 13.2.1.3.5.
                                    uint id = GetNextElementId(equ, baseOid, array[4]);
                                    if (id != 0)
                                        return array[0].ToString(StringMgr.TheCultureInfo) +
                                                "." + array[1].ToString(StringMgr.TheCultureInfo) +
                                                "." + array[2].ToString(StringMgr.TheCultureInfo) +
                                                "." + array[3].ToString(StringMgr.TheCultureInfo) +
                                                "." + id.ToString(StringMgr.TheCultureInfo);
                                }
                                else
                                {
                                    // The positional layout steps to the next position while one
                                    // remains: with 4 rows, row 3 becomes row 4, and row 4 moves
                                    // on below.
                                    if (tableSize > array[4])
                                        return array[0].ToString(StringMgr.TheCultureInfo) +
                                                "." + array[1].ToString(StringMgr.TheCultureInfo) +
                                                "." + array[2].ToString(StringMgr.TheCultureInfo) +
                                                "." + array[3].ToString(StringMgr.TheCultureInfo) +
                                                "." + (array[4] + 1).ToString(StringMgr.TheCultureInfo);
                                }

                                // After the last row of the last column, a table with a list
                                // continues at baseOid.3.<first enabled Id>.0, so 13.2.1.4.<last>
                                // becomes 13.3.<first>.0. A table without a list goes on to the
                                // next table's count.
                                if (array[3] == entrySize)
                                {
                                    if (listExist & tableSize > 0)
                                    {
                                        // entryStr keeps "1" only for a base that none of the
                                        // branches below matches.
                                        var entryStr = "1";

                                        if (baseOid == 10)
                                        {
                                            uint key = equ.TableDescription.GetFirstEnabledKey();
                                            entryStr = key.ToString(StringMgr.TheCultureInfo);
                                        }
                                        else if (baseOid == 11)
                                        {
                                            uint key = equ.TableAlarm.GetFirstEnabledKey();
                                            entryStr = key.ToString(StringMgr.TheCultureInfo);
                                        }
                                        else if (baseOid == 12)
                                        {
                                            uint key = equ.TableEvent.GetFirstEnabledKey();
                                            entryStr = key.ToString(StringMgr.TheCultureInfo);
                                        }
                                        else if (baseOid == 13)
                                        {
                                            uint key = equ.TableData.GetFirstEnabledKey();
                                            entryStr = key.ToString(StringMgr.TheCultureInfo);
                                        }
                                        else if (baseOid == 15)
                                        {
                                            uint key = equ.TableConfig.GetFirstEnabledKey();
                                            entryStr = key.ToString(StringMgr.TheCultureInfo);
                                        }
                                        else if (baseOid == 16)
                                        {
                                            uint key = equ.TableControl.GetFirstEnabledKey();
                                            entryStr = key.ToString(StringMgr.TheCultureInfo);
                                        }

                                        return baseOid.ToString(StringMgr.TheCultureInfo) + ".3." + entryStr + ".0";
                                    }
                                    else
                                    {
                                        // Only the Control call passes nextbaseOid 0. The walk
                                        // then enters the first sub-equipment when its MyLevel is
                                        // below 2, returning that sub-equipment's full SnmpRelOid
                                        // plus "1.0". A deeper sub-equipment gives an empty
                                        // string.
                                        if (nextbaseOid == 0)
                                        {
                                            if (equ.ListOfSubEquipment.Count > 0)
                                            {
                                                if (equ.ListOfSubEquipment.GetFirst().MyLevel < 2)// We dont't go beyond level 1
                                                    return equ.ListOfSubEquipment.GetFirst().SnmpRelOid + "1.0";
                                                else
                                                    return "";
                                            }
                                        }
                                        else
                                            return nextbaseOid.ToString(StringMgr.TheCultureInfo) + ".1.0";
                                    }
                                }
                                else
                                {
                                    // Any column other than the last continues at the next
                                    // column's first row: 13.2.1.2.<last Id> becomes
                                    // 13.2.1.3.<first Id>.
                                    uint id = GetNextElementId(equ, baseOid, 0);
                                    if (id != 0)
                                        return array[0].ToString(StringMgr.TheCultureInfo) +
                                                "." + array[1].ToString(StringMgr.TheCultureInfo) +
                                                "." + array[2].ToString(StringMgr.TheCultureInfo) +
                                                "." + (array[3] + 1).ToString(StringMgr.TheCultureInfo) +
                                                "." + id;
                                }
                            }
                        }
                        break;
                    case 3:
                        uint id2 = GetNextElementId(equ, baseOid, array.Length < 3 ? 0 : array[2]);
                        if (id2 != 0)
                            return array[0].ToString(StringMgr.TheCultureInfo) +
                                    "." + array[1].ToString(StringMgr.TheCultureInfo) +
                                    "." + id2.ToString(StringMgr.TheCultureInfo) +
                                    ".0";
                        // After the last element, the last table gives an empty string, which the
                        // Control caller turns into a move to the sub-equipments.
                        if (nextbaseOid == 0)
                            return "";
                        return nextbaseOid.ToString(StringMgr.TheCultureInfo) + ".1.0";
                }
            }
            // No successor inside this table: the walk goes on at the next table's count, or null
            // after the last table.
            return nextbaseOid != 0 ? nextbaseOid.ToString(StringMgr.TheCultureInfo) + ".1.0" : null;
        }

        /// <summary>
        /// For an equipment below level 2, returns the Status OID (SnmpRelOid + "1.0") of the first
        /// sub-equipment at or after relOid[0], ordered by StdInfo.SNMPRelOid and then Id. Subs
        /// (slot 3, Id 8), (5, Id 2) and (5, Id 1) with relOid [4] give slot 5, Id 1. Returns an
        /// empty string when none qualifies or the level is 2 or more.
        /// </summary>
        private static string GetFirstIfAny(Equipment equ, uint[] relOid)
        {
            if (equ.MyLevel < 2)
            {
                Equipment first = null;

                // Only the first part of relOid is compared, so deeper parts do not narrow the
                // choice; a null, empty or zero relOid lets every sub-equipment qualify.
                uint refOid = relOid != null && relOid.Length > 0 ? relOid[0] : 0;

                foreach (Equipment subEqu in equ.ListOfSubEquipment)
                {
                    // A slot equal to refOid qualifies, so the sub-equipment numbered by the
                    // requested part itself can be chosen.
                    if (refOid == 0 || subEqu.StdInfo.SNMPRelOid >= refOid)
                    {
                        if (first == null)
                        {
                            first = subEqu;
                        }
                        else if (subEqu.StdInfo.SNMPRelOid < first.StdInfo.SNMPRelOid)
                        {
                            first = subEqu;
                        }
                        else if (subEqu.StdInfo.SNMPRelOid == first.StdInfo.SNMPRelOid && subEqu.Id < first.Id)
                        {
                            first = subEqu;
                        }
                    }
                }

                // The OID returned is the sub-equipment's full SnmpRelOid, and callers pass it on
                // without adding this equipment's prefix.
                if (first!= null)
                    return first.SnmpRelOid + "1.0";
            }

            return "";
        }

        /// <summary>
        /// Snmp GetNext(OID) function
        /// </summary>
        public static string SnmpGetNextOid(Equipment equ, string oid)
        {
            // Returns the next OID as a path relative to the root. It returns an empty string when
            // nothing follows inside this equipment, and "END" when the root has nothing more. A
            // parent treats an empty string from a sub-equipment as the signal to try the next
            // sibling.
            string globalOidPrefix = equ.SnmpRelOid;
            // Each part must parse as a uint, because uint.Parse throws FormatException or
            // OverflowException otherwise. An OID equal to the prefix yields one empty part, which
            // also throws.
            string[] arrayStr = oid.Remove(0, equ.SnmpRelOid.Length).Split('.');
            uint[] oidArray = new uint[arrayStr.Length];
            for (int i = 0; i < oidArray.Length; i++)
            {
                oidArray[i] = uint.Parse(arrayStr[i]);
            }

            if (oidArray.Length > 0)
            {
                switch (oidArray[0])
                {
                    // The scalars chain 1.0, 2.0, 3.0, 4.0 and then the Description count 10.1.0.
                    // Any suffix after the branch number is ignored, so 2.5 also leads to 3.0.
                    case 1: // Status
                        return globalOidPrefix + "2.0";
                    case 2:  // Alarm Severity
                        return globalOidPrefix + "3.0";
                    case 3:  // Alarm Severity Level
                        return globalOidPrefix + "4.0";
                    case 4:  // Alarm Int
                        return globalOidPrefix + "10.1.0";
                    // The tables chain 10, 11, 12, 13, 15, 16, skipping 14, with column counts 4,
                    // 9, 7, 4, 4, 4 matching the columns SnmpGet answers. Alarm and Event pass
                    // listExist false, so after their last column the walk goes straight to the
                    // next table.
                    case 10: // Description
                        return globalOidPrefix + SnmpGetNextEntry(equ, 10, 11,
                            equ.TableDescription.Count, 4, oidArray, true);
                    case 11: // Alarm
                        return globalOidPrefix + SnmpGetNextEntry(equ, 11, 12, 
                            equ.TableAlarm.Count, 9, oidArray, false);
                    case 12: // Event
                        return globalOidPrefix + SnmpGetNextEntry(equ, 12, 13,
                            equ.TableEvent.Count, 7, oidArray, false);
                    case 13: // Data
                        return globalOidPrefix + SnmpGetNextEntry(equ, 13, 15,
                            equ.TableData.Count, 4, oidArray, true);
                    case 15: // Config
                        return globalOidPrefix + SnmpGetNextEntry(equ, 15, 16,
                            equ.TableConfig.Count, 4, oidArray, true);
                    case 16: // Control
                        // Control is the last table (nextbaseOid 0). When it has no successor, the
                        // walk moves into the first sub-equipment through GetFirstIfAny, which
                        // yields an empty string if there is none.
                        string res = SnmpGetNextEntry(equ, 16, 0, equ.TableControl.Count, 4, oidArray, true);
                        if (!string.IsNullOrEmpty(res))
                        {
                            return globalOidPrefix + res;
                        }
                        else
                        {
                            //End of this equ/subequs
                            return GetFirstIfAny(equ, null);
                        }
                }

                // Sub Equipments
                // We dont't go beyond level 2
                if (equ.MyLevel < 3)
                {
                    // Reached for a first part that is not a branch number, such as a
                    // sub-equipment slot, and only while MyLevel is below 3.
                    Equipment subEquFound = null;
                    foreach (Equipment subEqu in equ.ListOfSubEquipment)
                    {
                        // The first sub-equipment whose prefix begins the OID is asked. A
                        // non-empty answer is final; an empty one means that sub-equipment is
                        // exhausted, and its next sibling is sought.
                        if (oid.StartsWith(subEqu.SnmpRelOid))
                        {
                            string res = SnmpGetNextOid(subEqu, oid);
                            if (res != "") return res; //found  
                            subEquFound = subEqu;
                            break;
                        }
                    }

                    if (subEquFound!= null)
                    {
                        //we search the next available slot
                        Equipment mySlot = null;

                        // The next sibling is the smallest (SNMPRelOid, Id) pair strictly after
                        // the exhausted one. With siblings (3, Id 8), (5, Id 1) and (5, Id 2), (5,
                        // 2) follows (5, 1), and nothing follows (5, 2).
                        foreach (Equipment subEqu in equ.ListOfSubEquipment)
                        {
                            if (subEqu != subEquFound)
                            {
                                if (subEqu.StdInfo.SNMPRelOid > subEquFound.StdInfo.SNMPRelOid
                                    || (subEqu.StdInfo.SNMPRelOid == subEquFound.StdInfo.SNMPRelOid
                                        && subEqu.Id > subEquFound.Id))
                                {
                                    if (mySlot == null)
                                    {
                                        mySlot = subEqu;
                                    }
                                    else if (mySlot.StdInfo.SNMPRelOid > subEqu.StdInfo.SNMPRelOid)
                                    {
                                        mySlot = subEqu;
                                    }
                                    else if (mySlot.StdInfo.SNMPRelOid == subEqu.StdInfo.SNMPRelOid &&
                                             subEqu.Id < mySlot.Id)
                                    {
                                        mySlot = subEqu;
                                    }
                                }
                            }
                        }

                        // The walk enters the chosen sibling at its Status object.
                        if (mySlot != null)
                            return mySlot.SnmpRelOid + "1.0";
                    }
                    else
                    {
                        // An OID that falls between sub-equipments, such as slot 4 when slots 3
                        // and 5 exist, continues at the first sub-equipment at or after that slot.
                        string res = GetFirstIfAny(equ, oidArray);
                        if (!string.IsNullOrEmpty(res))
                        {
                            return res;
                        }
                    }

                    //in this branch there is no more snmp slot, we go up
                    if (equ.ParentEquipment == null)
                    {
                        // Only an equipment with no ParentEquipment reports "END"; a sub-equipment
                        // returns an empty string so its parent continues with the next sibling.
                        return "END";
                    }
                }                
            }

            // Any equipment at level 3 or deeper, and a sub-equipment with nothing left, returns
            // an empty string here.
            return ""; 
        }
        #endregion SNMP Handling

        /// <summary>
        /// Maps a set result code onto the SNMP error status that SnmpSet returns.
        /// </summary>
        public static ESnmpErrorCode ESetValueToESnmpErrorCode(SomeEnum.SetValueCode eSetValueCode)
        {
            switch (eSetValueCode.ValueCode)
            {
                case SomeEnum.ESetValueCode.Ok:
                // A command still executing is reported as success, the same as Ok.
                case SomeEnum.ESetValueCode.CommandExecuting:
                    return ESnmpErrorCode.NoError;
                case SomeEnum.ESetValueCode.ReadOnlyVariable:
                    return ESnmpErrorCode.ReadOnly;
                case SomeEnum.ESetValueCode.CommandCanceled:
                case SomeEnum.ESetValueCode.BadArgument:
                    return ESnmpErrorCode.WrongValue;
                case SomeEnum.ESetValueCode.NeedLicense:
                    return ESnmpErrorCode.ResourceUnavailable;
                case SomeEnum.ESetValueCode.AccessDenied:
                    return ESnmpErrorCode.NoAccess;
                // Any code not listed above becomes GenErr.
                default:
                    return ESnmpErrorCode.GenErr;
            }
        }

        /// <summary>
        /// Applies one Set with the same prefix stripping and branch dispatch as SnmpGet, and
        /// returns an SNMP error status instead of a value. Counts, Ids, names and times answer
        /// ReadOnly. The writable objects are the description value, the alarm severity type, level
        /// and relay number, the config value and the control value. Unknown paths end as
        /// NoSuchName after the sub-equipment loop.
        /// </summary>
        public static ESnmpErrorCode SnmpSet(Equipment equ, string oid, string value, UserInfo user)
        {
            // The parts are parsed with no catch, so a non-numeric part throws FormatException to
            // the caller.
            string[] arrayStr = oid.Remove(0, equ.SnmpRelOid.Length).Split('.');
            uint[] oidArray = new uint[arrayStr.Length];
            for (int i = 0; i < oidArray.Length; i++)
            {
                oidArray[i] = uint.Parse(arrayStr[i]);
            }

            if (oidArray.Length > 1)
            {
                // Write permission is checked only for branch numbers up to 16. A refusal returns
                // NoAccess before any element is looked up.
                if (oidArray[0] <= 16 && !equ.IsWriteAllowed(user))
                {
                    return ESnmpErrorCode.NoAccess;
                }
                switch (oidArray[0])
                {
                    // Status is the only scalar with a case here. 2.0 to 4.0 have none and end as
                    // NoSuchName unless a sub-equipment claims them.
                    case 1: // Status
                        if (oidArray[1] == 0)
                            return ESnmpErrorCode.ReadOnly;
                        break;
                    case 10:// Description
                        if (oidArray.Length == 3)
                        {
                            if (oidArray[1] == 1 && oidArray[2] == 0)
                                return ESnmpErrorCode.ReadOnly;
                        }
                        else if (oidArray.Length == 5)
                        {
                            if (TablesV2)
                            {
                                var elemDesc = equ.TableDescription.GetByKeyNullIfNotFound(oidArray[4]);

                                if (elemDesc != null)
                                {
                                    if (oidArray[3] == 1)
                                        return ESnmpErrorCode.ReadOnly;
                                    if (oidArray[3] == 2)
                                        return ESnmpErrorCode.ReadOnly;
                                    // The value text goes to SetIfLicenceIsOk, and
                                    // ESetValueToESnmpErrorCode maps the result code; NeedLicense,
                                    // for instance, becomes ResourceUnavailable.
                                    if (oidArray[3] == 3)
                                    {
                                        SomeEnum.SetValueCode ocval = elemDesc.SetIfLicenceIsOk(value);
                                        return ESetValueToESnmpErrorCode(ocval);
                                    }
                                }
                            }
                            else
                            {
                                if (oidArray[4] > 0 && oidArray[4] <= equ.TableDescription.ItemsCopyCached.Length && oidArray[1] == 2 && oidArray[2] == 1)
                                {
                                    if (oidArray[3] == 1)
                                        return ESnmpErrorCode.ReadOnly;
                                    if (oidArray[3] == 2)
                                        return ESnmpErrorCode.ReadOnly;
                                    if (oidArray[3] == 3)
                                    {
                                        SomeEnum.SetValueCode ocval = equ.TableDescription.ItemsCopyCached[(int)oidArray[4] - 1].SetIfLicenceIsOk(value);
                                        return ESetValueToESnmpErrorCode(ocval);
                                    }
                                }
                            }
                        }
                        else if (oidArray.Length == 4 && oidArray[3] == 0 && equ.TableDescription.Contains(oidArray[2]))
                        {
                            // The four-part form 10.3.Id.0 writes the description with that Id
                            // through the same licence-checked setter.
                            SomeEnum.SetValueCode ocval = equ.TableDescription[oidArray[2]].SetIfLicenceIsOk(value);
                            return ESetValueToESnmpErrorCode(ocval);
                        }
                        break;

                    case 11: // Alarm
                        if (oidArray.Length == 3 )
                        {
                            if (oidArray[1] == 1 && oidArray[2] == 0)
                                return ESnmpErrorCode.ReadOnly;
                        }
                        else if (oidArray.Length == 5)
                        {
                            if (TablesV2)
                            {
                                var entry = equ.TableAlarm.GetByKeyNullIfNotFound(oidArray[4]);

                                if (entry != null)
                                {
                                    if (oidArray[3] == 1)
                                        return ESnmpErrorCode.ReadOnly;
                                    if (oidArray[3] == 2)
                                        return ESnmpErrorCode.ReadOnly;
                                    if (oidArray[3] == 3)
                                        return ESnmpErrorCode.ReadOnly;
                                    if (oidArray[3] == 4)
                                    {
                                        // Alarm writes go through SetLogged with a SetRequest that
                                        // names the field ("severity_type", "severity_level" or
                                        // "relay_number"), this equipment and
                                        // RequestOriginator.Snmp. The value text is passed
                                        // unchanged.
                                        SomeEnum.SetValueCode ocval = entry.SetLogged(
                                            new SetRequest(equ, "severity_type", value, RequestOriginator.Snmp));
                                        return ESetValueToESnmpErrorCode(ocval);
                                    }
                                    if (oidArray[3] == 5)
                                    {
                                        SomeEnum.SetValueCode ocval = entry.SetLogged(
                                            new SetRequest(equ, "severity_level", value, RequestOriginator.Snmp));
                                        return ESetValueToESnmpErrorCode(ocval);
                                    }
                                    // Column 6 is refused as ReadOnly. Columns 7 and 8 have no
                                    // case and end as NoSuchName.
                                    if (oidArray[3] == 6)
                                        return ESnmpErrorCode.ReadOnly;
                                    if (oidArray[3] == 9)
                                    {
                                        SomeEnum.SetValueCode ocval = entry.SetLogged(
                                            new SetRequest(equ, "relay_number", value, RequestOriginator.Snmp));
                                        return ESetValueToESnmpErrorCode(ocval);
                                    }
                                }
                            }
                            else
                            {
                                // In positional layout, a failed row check returns NoSuchName at
                                // once without trying the sub-equipments.
                                if (oidArray[4] > 0 && oidArray[4] <= equ.TableAlarm.ItemsCopyCached.Length && oidArray[1] == 2 && oidArray[2] == 1 && equ.TableAlarm.ItemsCopyCached[(int)oidArray[4] - 1] != null)
                                {
                                    if (oidArray[3] == 1)
                                        return ESnmpErrorCode.ReadOnly;
                                    if (oidArray[3] == 2)
                                        return ESnmpErrorCode.ReadOnly;
                                    if (oidArray[3] == 3)
                                        return ESnmpErrorCode.ReadOnly;
                                    if (oidArray[3] == 4)
                                    {
                                        SomeEnum.SetValueCode ocval = equ.TableAlarm.ItemsCopyCached[(int)oidArray[4] - 1].SetLogged(
                                            new SetRequest(equ, "severity_type", value, RequestOriginator.Snmp));
                                        return ESetValueToESnmpErrorCode(ocval);
                                    }
                                    if (oidArray[3] == 5)
                                    {
                                        SomeEnum.SetValueCode ocval = equ.TableAlarm.ItemsCopyCached[(int)oidArray[4] - 1].SetLogged(
                                            new SetRequest(equ, "severity_level", value, RequestOriginator.Snmp));
                                        return ESetValueToESnmpErrorCode(ocval);
                                    }
                                    if (oidArray[3] == 6)
                                        return ESnmpErrorCode.ReadOnly;
                                    if (oidArray[3] == 9)
                                    {
                                        SomeEnum.SetValueCode ocval = equ.TableAlarm.ItemsCopyCached[(int)oidArray[4] - 1].SetLogged(
                                            new SetRequest(equ, "relay_number", value, RequestOriginator.Snmp));
                                        return ESetValueToESnmpErrorCode(ocval);
                                    }
                                }
                                else
                                    return ESnmpErrorCode.NoSuchName;
                            }
                        }
                        break;
                    // Event and Data accept no writes: their known columns answer ReadOnly and the
                    // rest NoSuchName. Data also has no scalar Set form.
                    case 12: // Event
                        if (oidArray.Length == 3)
                        {
                            if (oidArray[1] == 1 && oidArray[2] == 0)
                                return ESnmpErrorCode.ReadOnly;
                        }
                        else if (oidArray.Length == 5)
                        {
                            if (TablesV2)
                            {
                                var entry = equ.TableEvent.GetByKeyNullIfNotFound(oidArray[4]);

                                if (entry != null)
                                {
                                    if (oidArray[3] == 1)
                                        return ESnmpErrorCode.ReadOnly;
                                    if (oidArray[3] == 2)
                                        return ESnmpErrorCode.ReadOnly;
                                    if (oidArray[3] == 3)
                                        return ESnmpErrorCode.ReadOnly;
                                    if (oidArray[3] == 4)
                                        return ESnmpErrorCode.ReadOnly;
                                }
                            }
                            else
                            {
                                if (oidArray[4] > 0 && oidArray[4] <= equ.TableEvent.ItemsCopyCached.Length && oidArray[1] == 2 && oidArray[2] == 1)
                                {
                                    if (oidArray[3] == 1)
                                        return ESnmpErrorCode.ReadOnly;
                                    if (oidArray[3] == 2)
                                        return ESnmpErrorCode.ReadOnly;
                                    if (oidArray[3] == 3)
                                        return ESnmpErrorCode.ReadOnly;
                                    if (oidArray[3] == 4)
                                        return ESnmpErrorCode.ReadOnly;
                                }
                            }
                        }
                        break;
                    case 13: // Data
                        if (oidArray.Length == 3)
                        {
                            if (oidArray[1] == 1 && oidArray[2] == 0)
                                return ESnmpErrorCode.ReadOnly;
                        }
                        else if (oidArray.Length == 5)
                        {
                            if (TablesV2)
                            {
                                var entry = equ.TableData.GetByKeyNullIfNotFound(oidArray[4]);

                                if (entry != null)
                                {
                                    if (oidArray[3] == 1)
                                        return ESnmpErrorCode.ReadOnly;
                                    if (oidArray[3] == 2)
                                        return ESnmpErrorCode.ReadOnly;
                                    if (oidArray[3] == 3)
                                        return ESnmpErrorCode.ReadOnly;
                                }
                            }
                            else
                            {
                                if (oidArray[4] > 0 && oidArray[4] <= equ.TableData.ItemsCopyCached.Length && oidArray[1] == 2 && oidArray[2] == 1)
                                {
                                    if (oidArray[3] == 1)
                                        return ESnmpErrorCode.ReadOnly;
                                    if (oidArray[3] == 2)
                                        return ESnmpErrorCode.ReadOnly;
                                    if (oidArray[3] == 3)
                                        return ESnmpErrorCode.ReadOnly;
                                }
                            }
                        }
                        break;
                    case 15: // Config
                        if (oidArray.Length == 3)
                        {
                            if (oidArray[1] == 1 && oidArray[2] == 0)
                                return ESnmpErrorCode.ReadOnly;
                        }
                        else if (oidArray.Length == 5)
                        {
                            if (TablesV2)
                            {
                                var entry = equ.TableConfig.GetByKeyNullIfNotFound(oidArray[4]);

                                if (entry != null)
                                {
                                    if (oidArray[3] == 1)
                                        return ESnmpErrorCode.ReadOnly;
                                    if (oidArray[3] == 2)
                                        return ESnmpErrorCode.ReadOnly;
                                    if (oidArray[3] == 3)
                                    {
                                        // Config values are written through
                                        // SetIfLicenceIsOkAndLog, both in the table column and in
                                        // the scalar form 15.3.Id.0.
                                        SomeEnum.SetValueCode ocval = entry.SetIfLicenceIsOkAndLog(value);
                                        return ESetValueToESnmpErrorCode(ocval);
                                    }
                                }
                            }
                            else
                            {
                                if (oidArray[4] > 0 && oidArray[4] <= equ.TableConfig.ItemsCopyCached.Length && oidArray[1] == 2 && oidArray[2] == 1)
                                {
                                    if (oidArray[3] == 1)
                                        return ESnmpErrorCode.ReadOnly;
                                    if (oidArray[3] == 2)
                                        return ESnmpErrorCode.ReadOnly;
                                    if (oidArray[3] == 3)
                                    {
                                        SomeEnum.SetValueCode ocval = equ.TableConfig.ItemsCopyCached[(int)oidArray[4] - 1].SetIfLicenceIsOkAndLog(value);
                                        return (ESetValueToESnmpErrorCode(ocval));
                                    }
                                }
                            }
                        }
                        else if (oidArray.Length == 4 && oidArray[3] == 0
                                 && equ.TableConfig.Contains(oidArray[2]))
                        {
                            SomeEnum.SetValueCode ocval = equ.TableConfig[oidArray[2]].SetIfLicenceIsOkAndLog(value);
                            return (ESetValueToESnmpErrorCode(ocval));
                        }
                        break;
                    case 16: //Control
                        if (oidArray.Length == 3)
                        {
                            if (oidArray[1] == 1 && oidArray[2] == 0)
                                return ESnmpErrorCode.ReadOnly;
                        }
                        else if (oidArray.Length == 5)
                        {
                            if (TablesV2)
                            {
                                var entry = equ.TableControl.GetByKeyNullIfNotFound(oidArray[4]);

                                if (entry != null)
                                {
                                    if (oidArray[3] == 1)
                                        return ESnmpErrorCode.ReadOnly;
                                    if (oidArray[3] == 2)
                                        return ESnmpErrorCode.ReadOnly;
                                    if (oidArray[3] == 3)
                                    {
                                        // Writing a control's value passes the text to
                                        // ExecuteIfLicenceIsOk. A result of CommandExecuting still
                                        // maps to NoError.
                                        SomeEnum.SetValueCode ocval = entry.ExecuteIfLicenceIsOk(value);
                                        return ESetValueToESnmpErrorCode(ocval);
                                    }
                                }
                            }
                            else
                            {
                                if (oidArray[4] > 0 && oidArray[4] <= equ.TableControl.ItemsCopyCached.Length && oidArray[1] == 2 && oidArray[2] == 1)
                                {
                                    if (oidArray[3] == 1)
                                        return ESnmpErrorCode.ReadOnly;
                                    if (oidArray[3] == 2)
                                        return ESnmpErrorCode.ReadOnly;
                                    if (oidArray[3] == 3)
                                    {
                                        SomeEnum.SetValueCode ocval = equ.TableControl.ItemsCopyCached[(int)oidArray[4] - 1].ExecuteIfLicenceIsOk(value);
                                        return (ESetValueToESnmpErrorCode(ocval));
                                    }
                                }
                            }
                        }
                        else if (oidArray.Length == 4 && oidArray[3] == 0
                                 && equ.TableControl.Contains(oidArray[2]))
                        {
                            SomeEnum.SetValueCode ocval = equ.TableControl[oidArray[2]].ExecuteIfLicenceIsOk(value);
                            return (ESetValueToESnmpErrorCode(ocval));
                        }
                        break;
                }
                // Sub Equipments
                for (int i = 0; i < equ.ListOfSubEquipment.Count; i++)
                {
                    // Set descends only into sub-equipments whose MyLevel is below 4, one level
                    // less than Get allows.
                    if (oid.StartsWith(equ.ListOfSubEquipment[i].SnmpRelOid) && equ.ListOfSubEquipment[i].MyLevel < 4)
                    {
                        return SnmpSet(equ.ListOfSubEquipment[i], oid, value, user);
                    }
                }
            }
            // NoSuchName covers unknown paths and one-part OIDs.
            return ESnmpErrorCode.NoSuchName;
        }

        #region SNMP MIB Creation
        /// <summary>
        /// Help text is written inside double quotes in the MIB, so double quotes become single
        /// quotes. The degree sign becomes deg, curly single quotes are dropped and the en dash
        /// becomes a hyphen; a help text of Set "max" to 5° thus becomes Set 'max' to 5deg.
        /// </summary>
        public static string SnmpCleanHelp(string str)
        {
            return
                str.Replace("\"", "'")
                   .Replace("°", "deg")
                   .Replace("‘", "")
                   .Replace("’", "")
                   .Replace("–", "-");
        }

        /// <summary>
        /// Turns an element path into a MIB descriptor by shortening words, then removing spaces
        /// and punctuation. The replacements are ordinal, case-sensitive and run in sequence, so
        /// later ones see earlier results. "Advanced Battery Management" becomes "Adv Bat
        /// Management", then "AdvBatManagement" once spaces are gone, then "BatMgt". The final long
        /// replacements likewise match only after spaces are removed.
        /// </summary>
        public static string SnmpCleanAndShortName(string str)
        {
            return
                str.Replace("Digital", "Dig")
                   .Replace("Output", "Out")
                   .Replace("Relay", "Rel")
                   .Replace("Condition", "Cond")
                   .Replace("Temperature", "Temp")
                   .Replace("Maximum", "Max")
                   .Replace("Minimum", "Min")
                   .Replace("Positive", "Pos")
                   .Replace("Negative", "Neg")
                   .Replace("Primary", "Prim")
                   .Replace("Secondary", "Sec")
                   .Replace("Regulation", "Reg")
                   .Replace("Configuration", "Conf")
                   .Replace("Failure", "Fail")
                   .Replace("Battery", "Bat")
                   .Replace("Requested", "Requ")
                   .Replace("Pointer", "Ptr")
                   .Replace("Variable", "Var")
                   .Replace("Advanced", "Adv")
                   .Replace("StateofCharge", "SoC")
                   .Replace("-","")
                   .Replace("(", "")
                   .Replace(")", "")
                   .Replace("_", "")
                   .Replace("/", "")
                   .Replace(" ", "")
                   .Replace("+", "")
                   .Replace(":", "")
                   .Replace(".", "")
                   .Replace("<", "")
                   .Replace(">", "")
                   .Replace("@", "a")
                   .Replace("SiteIdswithPossibleLineFeedProblem", "SiteIdPossFeedPr")
                   .Replace("ResetDefaultNamesandGroupsRecursive", "NameGroupRecursive")
                   .Replace("LimitationOverrideMaxConsumedPowerTimeout", "MaxPowerTimeout")
                   .Replace("AdvBatManagement", "BatMgt")
                   .Replace("frequencyOpenLoopReponseTime", "freqOLRespTime");
        }

        /// <summary>
        /// Makes an enumeration label usable in an INTEGER { } list: it removes spaces, +, &amp;,
        /// ., : and -, then lower-cases the result, so "On + Off" gives "onoff".
        /// </summary>
        public static string SnmpCleanEnum(string str)
        {
            return
                str.Replace(" ", "")
                  .Replace("+", "")
                        .Replace("&", "")
                        .Replace(".", "")
                        .Replace(":", "")
                        .Replace("-", "")
                        .ToLower();
        }

        /// <summary>
        /// Builds the alarm summary as one octet string. Alarm Id n maps to byte (n-1)/8 and to bit
        /// 7-((n-1)%8), counted from the high bit. Example: alarms with Ids 1 to 5 where only Id 3
        /// is on give count = (5+7)/8 = 1 byte, ind = 2 and bit 5, so the byte is 0x20. Ids must
        /// start at 1, and the last table entry must carry the largest Id, because the array size
        /// comes from it.
        /// </summary>
        public static string GetSnmpAlarmBitVector(Equipment equ)
        {
            int count;

            // An empty alarm table still produces one zero byte.
            if (equ.TableAlarm.Count == 0)
            {
                count = 1;
            }
            else
            {
                // The size comes from the Id of the last entry, not from Count, so gaps in the Ids
                // still get room. Example: a last Id of 20 gives (20+7)/8 = 3 bytes.
                count = (int)((equ.TableAlarm[equ.TableAlarm.Count - 1].Id + 7) / 8);
            }
            var answBytes = new byte[count];

            for (int i = 0; i < equ.TableAlarm.Count; i++)
            {
                // Ids start at 1, so Id n sits at index n-1.
                int ind = (int)(equ.TableAlarm[i].Id - 1);
                if (equ.TableAlarm[i].IsOn)
                {
                    // Adding the bit sets it only as long as each Id appears once in the table.
                    answBytes[ind / 8] += (byte)(1 << (7 - (ind % 8)));
                }
            }
            // Encoding.Default turns the bytes into the string that SnmpGet at 11.3.0 and the
            // event trap both send as an octet string. The octets received therefore depend on how
            // that encoding maps bytes.
            return Encoding.Default.GetString(answBytes, 0, answBytes.Length);
        }

        /// <summary>
        /// Makes an ASN.1 type name from objIdentifier, such as "ups" to "Ups", because type names
        /// begin upper-case while descriptors begin lower-case. An empty input throws in Substring.
        /// </summary>
        private static string TurnFirstToUpper(string input)
        {
            string str = input.Substring(0, 1);
            return str.ToUpper() + input.Remove(0, 1);
        }

        /// <summary>
        /// BITS labels must begin lower-case, so the cleaned alarm name gets a lower-case first
        /// letter.
        /// </summary>
        private static string TurnFirstToLower(string input)
        {
            string str = input.Substring(0, 1);
            return str.ToLower() + input.Remove(0, 1);
        }

        /// <summary>
        /// Builds an INTEGER enumeration in the dictionary's enumeration order: {1: "On", 0: "Off"}
        /// gives "INTEGER { on(1), off(0) }".
        /// </summary>
        private static string GetEnumSyntax(IEntEnumDico entry)
        {
            var listSnmpEnumCompliant = new List<string>();
            foreach (KeyValuePair<int, string> pair in entry.GetEnumDico())
            {
                listSnmpEnumCompliant.Add(SnmpCleanEnum(pair.Value) + "(" + pair.Key + ")");
            }
            return "INTEGER { " + String.Join(", ", listSnmpEnumCompliant.ToArray()) + " }";
        }

        /// <summary>
        /// Enumerated data gets an INTEGER list, and numeric data gets Integer32, like the integer
        /// SnmpGet returns at 13.3.Id.0. Anything else is DisplayString.
        /// </summary>
        private static string GetSyntaxFor(ElementData ed)
        {
            if (ed.TheIdata is IEntEnumDico)
            {
                return GetEnumSyntax((IEntEnumDico) ed.TheIdata);
            }
            if (ed.GetObjectAsFloat() != null || ed.GetObjectAsFloat() != null)
            {
                return "Integer32";
            }
            return "DisplayString";
        }

        /// <summary>
        /// An enumerated config entry gets an INTEGER list, matching the ModbusValue integer
        /// SnmpGet answers at 15.3.Id.0. Other entries are DisplayString.
        /// </summary>
        private static string GetSyntaxFor(ElementConfig ec)
        {
            if (ec.EntryConfig is IEntEnumDico)
            {
                return GetEnumSyntax((IEntEnumDico) ec.EntryConfig);
            }
            return "DisplayString";
        }

        /// <summary>
        /// Appends the MIB definitions of one equipment to mib. The node objIdentifier sits under
        /// parentIdentifier at subOidNumber. Objects follow with SnmpGet's numbers: 1 to 4 scalars,
        /// 10 Description, 11 Alarm, 12 Event, 13 Data, 15 Config, 16 Control, 18 Notifications and
        /// 19 Compliance. Every descriptor starts with objIdentifier, so it must be a non-empty,
        /// lower-case-initial MIB name.
        /// </summary>
        public static void GetMyMib(Equipment equ, ref StringBuilder mib, string objIdentifier,
                                    string parentIdentifier, uint subOidNumber)
        {
            // Collects the accessible objects for the GlobalGroup at the end. Indexes, tables and
            // entries are not-accessible and are not added.
            var objectsToDisplay = new List<string>();

            mib.Append(objIdentifier + "   OBJECT IDENTIFIER ::= {"
                       + parentIdentifier + " " + subOidNumber.ToString(StringMgr.TheCultureInfo) + "}\n");

            // The four scalars declared here match SnmpGet's cases 1 to 4.
            mib.Append(objIdentifier + "GlobalStatus      OBJECT-TYPE \n");
            mib.Append("              SYNTAX  DisplayString (SIZE (0..255)) \n");
            mib.Append("              MAX-ACCESS  read-only \n");
            mib.Append("              STATUS  current \n");
            mib.Append("              DESCRIPTION \"A textual string (alarms, normal or unknown) containing the status of the "
                       + equ.StdInfo.DisplayName +
                       "\" \n");
            mib.Append("              ::={" + objIdentifier + " 1 } \n\n");
            objectsToDisplay.Add("GlobalStatus");

            mib.Append(objIdentifier + "GlobalAlarmSeverityType  OBJECT-TYPE \n");
            mib.Append("              SYNTAX DisplayString\n");
            mib.Append("              MAX-ACCESS  read-only \n");
            mib.Append("              STATUS  current \n");
            mib.Append("              DESCRIPTION \"The alarm severity type (critical, major, minor, warning, none, disabled) of the "
                       + equ.StdInfo.DisplayName +
                       "\" \n");
            mib.Append("              ::= { " + objIdentifier + " 2 }\n\n");
            objectsToDisplay.Add("GlobalAlarmSeverityType");

            mib.Append(objIdentifier + "GlobalAlarmSeverityLevel  OBJECT-TYPE \n");
            mib.Append("              SYNTAX Integer32\n");
            mib.Append("              MAX-ACCESS  read-only \n");
            mib.Append("              STATUS  current \n");
            mib.Append("              DESCRIPTION \"The alarm severity level (0-9) of the "
                       + equ.StdInfo.DisplayName +
                       "\" \n");
            mib.Append("              ::= { " + objIdentifier + " 3 }\n\n");
            objectsToDisplay.Add("GlobalAlarmSeverityLevel");

            mib.Append(objIdentifier + "GlobalAlarmSeverityTypeInt  OBJECT-TYPE \n");
            mib.Append("              SYNTAX Integer32\n");
            mib.Append("              MAX-ACCESS  read-only \n");
            mib.Append("              STATUS  current \n");
            mib.Append("              DESCRIPTION \"The alarm severity type as integer (critical=4, major=3, minor=2, warning=1, none=0) of the "
                       + equ.StdInfo.DisplayName +
                       "\" \n");
            mib.Append("              ::= { " + objIdentifier + " 4 }\n\n");
            objectsToDisplay.Add("GlobalAlarmSeverityTypeInt");

            // The Description section is written only for a non-empty table, although SnmpGet
            // still answers its count 10.1.0 with 0.
            if (equ.TableDescription.Count > 0)
            {
                mib.Append(objIdentifier + "Description     OBJECT IDENTIFIER ::= { " + objIdentifier + " 10 }\n");

                mib.Append(objIdentifier + "DescriptionNumber      OBJECT-TYPE\n");
                mib.Append("              SYNTAX          Integer32\n");
                mib.Append("              MAX-ACCESS      read-only\n");
                mib.Append("              STATUS          current\n");
                mib.Append("              DESCRIPTION    \"The number of entries in the " + equ.StdInfo.DisplayName +
                           " Description table\"\n");
                mib.Append("              ::= { " + objIdentifier + "Description 1 }\n");
                objectsToDisplay.Add("DescriptionNumber");

                // Each table follows the same pattern: the table at branch 2, the entry at table 1
                // indexed by the Index column, and one column object per SnmpGet column.
                mib.Append(objIdentifier + "DescriptionTable      OBJECT-TYPE\n");
                mib.Append("              SYNTAX          SEQUENCE OF " + TurnFirstToUpper(objIdentifier) +
                           "DescriptionEntry\n");
                mib.Append("              MAX-ACCESS      not-accessible\n");
                mib.Append("              STATUS          current\n");
                mib.Append("              DESCRIPTION    \"The Description table of the " + equ.StdInfo.DisplayName +
                           "\" \n");
                mib.Append("              ::= { " + objIdentifier + "Description 2 }\n");

                mib.Append(objIdentifier + "DescriptionEntry      OBJECT-TYPE\n");
                mib.Append("              SYNTAX          " + TurnFirstToUpper(objIdentifier) + "DescriptionEntry\n");
                mib.Append("              MAX-ACCESS      not-accessible\n");
                mib.Append("              STATUS          current\n");
                mib.Append("              DESCRIPTION    \"A Description entry\"\n");
                // The index value is the row suffix, which is the element Id when TablesV2 is set.
                mib.Append("              INDEX {" + objIdentifier + "DescriptionIndex}\n");
                mib.Append("              ::= { " + objIdentifier + "DescriptionTable 1 }\n");

                mib.Append(TurnFirstToUpper(objIdentifier) + "DescriptionEntry ::= \n");
                mib.Append("              SEQUENCE{ \n");
                mib.Append("              " + objIdentifier + "DescriptionIndex    Unsigned32,  \n");
                mib.Append("              " + objIdentifier + "DescriptionName     DisplayString,\n");
                mib.Append("              " + objIdentifier + "DescriptionValue    DisplayString, \n");
                mib.Append("              " + objIdentifier + "DescriptionEntryStatus RowStatus \n");
                mib.Append("              }\n");

                mib.Append(objIdentifier + "DescriptionIndex      OBJECT-TYPE\n");
                mib.Append("              SYNTAX          Unsigned32\n");
                mib.Append("              MAX-ACCESS      not-accessible\n");
                mib.Append("              STATUS          current\n");
                mib.Append("              DESCRIPTION    \"Description Index\"\n");
                mib.Append("              ::= { " + objIdentifier + "DescriptionEntry 1 }\n");

                mib.Append(objIdentifier + "DescriptionName      OBJECT-TYPE\n");
                mib.Append("              SYNTAX          DisplayString\n");
                mib.Append("              MAX-ACCESS      read-only\n");
                mib.Append("              STATUS          current\n");
                mib.Append("              DESCRIPTION    \"Description Name\"\n");
                mib.Append("              ::= { " + objIdentifier + "DescriptionEntry 2 }\n");
                objectsToDisplay.Add("DescriptionName");

                mib.Append(objIdentifier + "DescriptionValue      OBJECT-TYPE\n");
                mib.Append("              SYNTAX          DisplayString\n");
                mib.Append("              MAX-ACCESS      read-create\n");
                mib.Append("              STATUS          current\n");
                mib.Append("              DESCRIPTION    \"Description Value\"\n");
                mib.Append("              ::= { " + objIdentifier + "DescriptionEntry 3 }\n");
                objectsToDisplay.Add("DescriptionValue");

                mib.Append(objIdentifier + "DescriptionEntryStatus      OBJECT-TYPE\n");
                mib.Append("              SYNTAX          RowStatus\n");
                mib.Append("              MAX-ACCESS      read-create\n");
                mib.Append("              STATUS          current\n");
                mib.Append(
                    "              DESCRIPTION    \"The status of this table entry\"\n");
                mib.Append(
                    "              ::= { " + objIdentifier + "DescriptionEntry 4 }\n");
                objectsToDisplay.Add("DescriptionEntryStatus");

                //DescriptionList - for each description
                mib.Append(objIdentifier + "DescriptionList         OBJECT IDENTIFIER ::= { " + objIdentifier +
                           "Description 3 }\n");
                // Each enabled description also gets a named object under Description 3 whose
                // sub-identifier is its Id, the 10.3.Id.0 path. Disabled elements are left out.
                foreach (ElementDescription ed in equ.TableDescription.ItemsCopyCached)
                {
                    if (!ed.Disabled)
                    {
                        var name = "Desc" + SnmpCleanAndShortName(ed.GroupSubgroupNameConcat);
                        mib.Append(objIdentifier + name + "     OBJECT-TYPE\n");
                        mib.Append("              SYNTAX          DisplayString\n");
                        // The access written into the MIB follows the element's Writable flag.
                        mib.Append(ed.Writable
                                       ? "              MAX-ACCESS      read-write\n"
                                       : "              MAX-ACCESS      read-only\n");
                        mib.Append("              STATUS          current\n");
                        mib.Append("              DESCRIPTION    \"" + SnmpCleanHelp(ed.Help.ValueString) + "\"\n");
                        mib.Append("              ::= { " + objIdentifier + "DescriptionList " + ed.Id.ToString(StringMgr.TheCultureInfo) + "}\n");
                        objectsToDisplay.Add(name);
                    }
                }                                      
            }

            // The Alarm section is written even for an empty table, because AlarmSummary and the
            // notification refer to it.
            mib.Append(objIdentifier + "Alarm          OBJECT IDENTIFIER ::= { " + objIdentifier + " 11 }\n");

            mib.Append(objIdentifier + "AlarmNumber      OBJECT-TYPE\n");
            mib.Append("              SYNTAX          Integer32\n");
            mib.Append("              MAX-ACCESS      read-only\n");
            mib.Append("              STATUS          current\n");
            mib.Append("              DESCRIPTION    \"The number of entries in the " + equ.StdInfo.DisplayName +
                       " Alarm table\"\n");
            mib.Append("              ::= { " + objIdentifier + "Alarm 1 }\n");
            objectsToDisplay.Add("AlarmNumber");

            mib.Append(objIdentifier + "AlarmTable      OBJECT-TYPE\n");
            mib.Append("              SYNTAX          SEQUENCE OF " + TurnFirstToUpper(objIdentifier) + "AlarmEntry\n");
            mib.Append("              MAX-ACCESS      not-accessible\n");
            mib.Append("              STATUS          current\n");
            mib.Append("              DESCRIPTION    \"The table of Alarm entries\"\n");
            mib.Append("              ::= { " + objIdentifier + "Alarm 2 }\n");

            mib.Append(objIdentifier + "AlarmEntry      OBJECT-TYPE\n");
            mib.Append("              SYNTAX          " + TurnFirstToUpper(objIdentifier) + "AlarmEntry\n");
            mib.Append("              MAX-ACCESS      not-accessible\n");
            mib.Append("              STATUS          current\n");
            mib.Append("              DESCRIPTION    \"An alarm entry\"\n");
            mib.Append("              INDEX {" + objIdentifier + "AlarmIndex}\n");
            mib.Append("              ::= { " + objIdentifier + "AlarmTable 1 }\n");

            // The SEQUENCE order matches SnmpGet's alarm columns 1 to 9.
            mib.Append(TurnFirstToUpper(objIdentifier) + "AlarmEntry ::= \n");
            mib.Append("             SEQUENCE{ \n");
            mib.Append("             " + objIdentifier + "AlarmIndex         Unsigned32,  \n");
            mib.Append("             " + objIdentifier + "AlarmName          DisplayString,\n");
            mib.Append("             " + objIdentifier + "AlarmActive        DisplayString, \n");
            mib.Append("             " + objIdentifier + "AlarmSeverityType  DisplayString, \n");
            mib.Append("             " + objIdentifier + "AlarmSeverityLevel DisplayString, \n");
            mib.Append("             " + objIdentifier + "AlarmStartTime     DisplayString, \n");
            mib.Append("             " + objIdentifier + "AlarmStopTime      DisplayString, \n");
            mib.Append("             " + objIdentifier + "AlarmEntryStatus   RowStatus, \n");
            mib.Append("             " + objIdentifier + "AlarmRelayNumber   Unsigned32 \n");
            mib.Append("             }\n");

            mib.Append(objIdentifier + "AlarmIndex      OBJECT-TYPE\n");
            mib.Append("              SYNTAX          Unsigned32\n");
            mib.Append("              MAX-ACCESS      not-accessible\n");
            mib.Append("              STATUS          current\n");
            mib.Append("              DESCRIPTION    \"Alarm Index\"\n");
            mib.Append("              ::= { " + objIdentifier + "AlarmEntry 1 }\n");

            mib.Append(objIdentifier + "AlarmName      OBJECT-TYPE\n");
            mib.Append("              SYNTAX          DisplayString\n");
            mib.Append("              MAX-ACCESS      read-only\n");
            mib.Append("              STATUS          current\n");
            mib.Append("              DESCRIPTION    \"Alarm Name\"\n");
            mib.Append("              ::= { " + objIdentifier + "AlarmEntry 2 }\n");
            objectsToDisplay.Add("AlarmName");

            mib.Append(objIdentifier + "AlarmActive   OBJECT-TYPE\n");
            mib.Append("              SYNTAX          DisplayString\n");
            mib.Append("              MAX-ACCESS      read-only\n");
            mib.Append(
                "              STATUS          current\n");
            mib.Append(
                "              DESCRIPTION    \"Is the Alarm active ? 'true' for active, 'false' for not-active\"\n");
            mib.Append("              ::= { " + objIdentifier + "AlarmEntry 3 }\n");
            objectsToDisplay.Add("AlarmActive");

            mib.Append(objIdentifier + "AlarmSeverityType      OBJECT-TYPE\n");
            mib.Append("              SYNTAX          DisplayString\n");
            mib.Append("              MAX-ACCESS      read-write\n");
            mib.Append("              STATUS          current\n");
            mib.Append(
                "              DESCRIPTION    \"The alarm severity type (major, minor, warning, none, disabled) of this alarm entry\" \n");
            mib.Append("              ::= { " + objIdentifier + "AlarmEntry 4 }\n");
            objectsToDisplay.Add("AlarmSeverityType");

            mib.Append(objIdentifier + "AlarmSeverityLevel      OBJECT-TYPE\n");
            mib.Append("              SYNTAX          DisplayString\n");
            mib.Append("              MAX-ACCESS      read-write\n");
            mib.Append("              STATUS          current\n");
            mib.Append(
                "              DESCRIPTION    \"The alarm severity level (0-9) of this alarm entry\" \n");
            mib.Append("              ::= { " + objIdentifier + "AlarmEntry 5 }\n");
            objectsToDisplay.Add("AlarmSeverityLevel");

            mib.Append(objIdentifier + "AlarmStartTime      OBJECT-TYPE\n");
            mib.Append("              SYNTAX          DisplayString\n");
            mib.Append("              MAX-ACCESS      read-only\n");
            mib.Append("              STATUS          current\n");
            mib.Append(
                "              DESCRIPTION    \"The last start time of this alarm entry (null if never active)\"\n");
            mib.Append("              ::= { " + objIdentifier + "AlarmEntry 6 }\n");
            objectsToDisplay.Add("AlarmStartTime");

            mib.Append(objIdentifier + "AlarmStopTime      OBJECT-TYPE\n");
            mib.Append("              SYNTAX          DisplayString\n");
            mib.Append("              MAX-ACCESS      read-only\n");
            mib.Append("              STATUS          current\n");
            mib.Append(
                "              DESCRIPTION    \"The last stop time of this alarm entry (null if alarm active)\"\n");
            mib.Append("              ::= { " + objIdentifier + "AlarmEntry 7 }\n");
            objectsToDisplay.Add("AlarmStopTime");

            mib.Append(objIdentifier + "AlarmEntryStatus      OBJECT-TYPE\n");
            mib.Append("              SYNTAX          RowStatus\n");
            mib.Append("              MAX-ACCESS      read-create\n");
            mib.Append("              STATUS          current\n");
            mib.Append("              DESCRIPTION    \"The status of this table entry - not used, only for MIB compliance \"\n");
            mib.Append("              ::= { " + objIdentifier + "AlarmEntry 8 }\n");
            objectsToDisplay.Add("AlarmEntryStatus");

            mib.Append(objIdentifier + "AlarmRelayNumber      OBJECT-TYPE\n");
            mib.Append("              SYNTAX          Unsigned32\n");
            mib.Append("              MAX-ACCESS      read-write\n");
            mib.Append("              STATUS          current\n");
            mib.Append(
                        "              DESCRIPTION    \"The virtual relay linked to this alarm entry\"\n");
            mib.Append(
                "              ::= { " + objIdentifier + "AlarmEntry 9 }\n");
            objectsToDisplay.Add("AlarmRelayNumber");

            // AlarmSummary lists one BITS label per enabled alarm at bit position Id-1, the bit
            // GetSnmpAlarmBitVector sets. An empty table declares the single label none (0).
            mib.Append(objIdentifier + "AlarmSummary      OBJECT-TYPE\n");
            mib.Append("              SYNTAX BITS{\n");
            if (equ.TableAlarm.Count == 0)
            {
                mib.Append("                  none (0)\n");
            }
            else
            {
                foreach(ElementAlarm ea in equ.TableAlarm.ItemsCopyCached)
                {
                    if (!ea.Disabled)
                    {
                        // An alarm with Id 3 whose GroupSubgroupNameConcat is "BatteryLow" gives
                        // the label batLow (2).
                        mib.Append("                  " + TurnFirstToLower(SnmpCleanAndShortName(ea.GroupSubgroupNameConcat)) + " (" + (ea.Id - 1).ToString(StringMgr.TheCultureInfo) + ")");
                        // A comma follows unless GetEnabledKeyAfter finds no later enabled alarm,
                        // so the last enabled label closes the list.
                        if (equ.TableAlarm.GetEnabledKeyAfter(ea.Id) != 0)
                        {
                            mib.Append(",");
                        }
                        mib.Append(
                           "          -- Alarm : " + ea.GroupSubgroupNameConcat + "\n");
                    }
                }
            }
            mib.Append("              }\n");
            mib.Append("              MAX-ACCESS      read-only\n");
            mib.Append("              STATUS          current\n");
            mib.Append(
                "              DESCRIPTION    \"Summary bit vector with all the alarms state of the "
                + equ.StdInfo.DisplayName +
                ". A \'1\' means alarm active, \'0\' means not active. Unimplemented alarms are always \'0\'.\" \n");
            mib.Append("              ::= { " + objIdentifier + "Alarm 3 }\n");
            objectsToDisplay.Add("AlarmSummary");
            // END of A L A R M

            mib.Append(objIdentifier + "Event          OBJECT IDENTIFIER ::= { " + objIdentifier + " 12 }\n");

            // Event objects are written for every equipment, since NotificationOfEvent lists them.
            // There is no per-event list branch, matching SnmpGet.
            mib.Append(objIdentifier + "EventNumber      OBJECT-TYPE\n");
            mib.Append("              SYNTAX          Integer32\n");
            mib.Append("              MAX-ACCESS      read-only\n");
            mib.Append("              STATUS          current\n");
            mib.Append(
                "              DESCRIPTION    \"The number of entries in the Event Table related to the "
                + equ.StdInfo.DisplayName +
                "\" \n");
            mib.Append("              ::= { " + objIdentifier + "Event 1 }\n");
            objectsToDisplay.Add("EventNumber");

            mib.Append(objIdentifier + "EventTable      OBJECT-TYPE\n");
            mib.Append("              SYNTAX          SEQUENCE OF " + TurnFirstToUpper(objIdentifier) +
                       "EventEntry\n");
            mib.Append("              MAX-ACCESS      not-accessible\n");
            mib.Append("              STATUS          current\n");
            mib.Append(
                "              DESCRIPTION    \"The Event table related to the " + equ.StdInfo.DisplayName + "\" \n");
            mib.Append("              ::= { " + objIdentifier + "Event 2 }\n");

            mib.Append(objIdentifier + "EventEntry      OBJECT-TYPE\n");
            mib.Append("              SYNTAX          " + TurnFirstToUpper(objIdentifier) + "EventEntry\n");
            mib.Append("              MAX-ACCESS      not-accessible\n");
            mib.Append("              STATUS          current\n");
            mib.Append("              DESCRIPTION    \".\"\n");
            mib.Append("              INDEX {" + objIdentifier + "EventIndex}\n");
            mib.Append("              ::= { " + objIdentifier + "EventTable 1 }\n");

            mib.Append(TurnFirstToUpper(objIdentifier) + "EventEntry ::= \n");
            mib.Append("             SEQUENCE{ \n");
            mib.Append("             " + objIdentifier + "EventIndex           Unsigned32,  \n");
            mib.Append("             " + objIdentifier + "EventId              Unsigned32,  \n");
            mib.Append("             " + objIdentifier + "EventName            DisplayString,\n");
            mib.Append("             " + objIdentifier + "EventDateTime        DisplayString, \n");
            mib.Append("             " + objIdentifier + "EventSeverityType    DisplayString, \n");
            mib.Append("             " + objIdentifier + "EventSeverityLevel   DisplayString,\n");
            mib.Append("             " + objIdentifier + "EventEntryStatus     RowStatus \n");
            mib.Append("             }\n");

            mib.Append(objIdentifier + "EventIndex      OBJECT-TYPE\n");
            mib.Append("              SYNTAX          Unsigned32\n");
            mib.Append("              MAX-ACCESS      not-accessible\n");
            mib.Append("              STATUS          current\n");
            mib.Append("              DESCRIPTION    \"Event Index\"\n");
            mib.Append("              ::= { " + objIdentifier + "EventEntry 1 }\n");

            // EventId is column 2, a readable copy of the Id beside the not-accessible index in
            // column 1.
            mib.Append(objIdentifier + "EventId      OBJECT-TYPE\n");
            mib.Append("              SYNTAX          Unsigned32\n");
            mib.Append("              MAX-ACCESS      read-only\n");
            mib.Append("              STATUS          current\n");
            mib.Append("              DESCRIPTION    \"Event Index\"\n");
            mib.Append("              ::= { " + objIdentifier + "EventEntry 2 }\n");
            objectsToDisplay.Add("EventId");

            mib.Append(objIdentifier + "EventName      OBJECT-TYPE\n");
            mib.Append("              SYNTAX          DisplayString\n");
            mib.Append("              MAX-ACCESS      read-only\n");
            mib.Append("              STATUS          current\n");
            mib.Append("              DESCRIPTION    \"Event Name\"\n");
            mib.Append("              ::= { " + objIdentifier + "EventEntry 3 }\n");
            objectsToDisplay.Add("EventName");

            mib.Append(objIdentifier + "EventDateTime      OBJECT-TYPE\n");
            mib.Append("              SYNTAX          DisplayString\n");
            mib.Append("              MAX-ACCESS      read-only\n");
            mib.Append("              STATUS          current\n");
            mib.Append("              DESCRIPTION    \"The date and time of the event\"\n");
            mib.Append("              ::= { " + objIdentifier + "EventEntry 4 }\n");
            objectsToDisplay.Add("EventDateTime");

            mib.Append(objIdentifier + "EventSeverityType      OBJECT-TYPE\n");
            mib.Append("              SYNTAX          DisplayString\n");
            mib.Append("              MAX-ACCESS      read-only\n");
            mib.Append("              STATUS          current\n");
            mib.Append(
                "              DESCRIPTION    \"The event severity type ('major', 'minor', 'warning' or 'none')\"\n");
            mib.Append("              ::= { " + objIdentifier + "EventEntry 5 }\n");
            objectsToDisplay.Add("EventSeverityType");

            mib.Append(objIdentifier + "EventSeverityLevel      OBJECT-TYPE\n");
            mib.Append("              SYNTAX          DisplayString\n");
            mib.Append("              MAX-ACCESS      read-only\n");
            mib.Append("              STATUS          current\n");
            mib.Append("              DESCRIPTION    \"The event severity level (0-9)\"\n");
            mib.Append("              ::= { " + objIdentifier + "EventEntry 6 }\n");
            objectsToDisplay.Add("EventSeverityLevel");

            mib.Append(objIdentifier + "EventEntryStatus      OBJECT-TYPE\n");
            mib.Append("              SYNTAX          RowStatus\n");
            mib.Append("              MAX-ACCESS      read-create\n");
            mib.Append("              STATUS          current\n");
            mib.Append("              DESCRIPTION    \"The status of this table entry\"\n");
            mib.Append("              ::= { " + objIdentifier + "EventEntry 7 }\n");
            objectsToDisplay.Add("EventEntryStatus");
            // END of E V E N T

            mib.Append(objIdentifier + "Data            OBJECT IDENTIFIER ::= { " + objIdentifier + " 13 }\n");

            // DataNumber is declared even for an empty table, while the table and list follow only
            // for a non-empty one; Config and Control below use the same rule.
            mib.Append(objIdentifier + "DataNumber      OBJECT-TYPE\n");
            mib.Append("              SYNTAX          Integer32\n");
            mib.Append("              MAX-ACCESS      read-only\n");
            mib.Append("              STATUS          current\n");
            mib.Append("              DESCRIPTION    \"The number of entries in the Data Table related to the " +
                       equ.StdInfo.DisplayName + "\" \n");
            mib.Append("              ::= { " + objIdentifier + "Data 1 }\n");
            objectsToDisplay.Add("DataNumber");

            if (equ.TableData.Count > 0)
            {
                mib.Append(objIdentifier + "DataTable      OBJECT-TYPE\n");
                mib.Append("              SYNTAX          SEQUENCE OF " + TurnFirstToUpper(objIdentifier) +
                           "DataEntry\n");
                mib.Append("              MAX-ACCESS      not-accessible\n");
                mib.Append("              STATUS          current\n");
                mib.Append("              DESCRIPTION    \"The table of Data entries\"\n");
                mib.Append("              ::= { " + objIdentifier + "Data 2 }\n");

                mib.Append(objIdentifier + "DataEntry      OBJECT-TYPE\n");
                mib.Append("              SYNTAX          " + TurnFirstToUpper(objIdentifier) + "DataEntry\n");
                mib.Append("              MAX-ACCESS      not-accessible\n");
                mib.Append("              STATUS          current\n");
                mib.Append("              DESCRIPTION    \"A data entry\"\n");
                mib.Append("              INDEX {" + objIdentifier + "DataIndex}\n");
                mib.Append("              ::= { " + objIdentifier + "DataTable 1 }\n");

                mib.Append(TurnFirstToUpper(objIdentifier) + "DataEntry ::= \n");
                mib.Append("             SEQUENCE{ \n");
                mib.Append("             " + objIdentifier + "DataIndex       Unsigned32,  \n");
                mib.Append("             " + objIdentifier + "DataName        DisplayString,\n");
                mib.Append("             " + objIdentifier + "DataValue       DisplayString, \n");
                mib.Append("              " + objIdentifier + "DataEntryStatus  RowStatus \n");
                mib.Append("             }\n");

                mib.Append(objIdentifier + "DataIndex      OBJECT-TYPE\n");
                mib.Append("              SYNTAX          Unsigned32\n");
                mib.Append("              MAX-ACCESS      not-accessible\n");
                mib.Append("              STATUS          current\n");
                mib.Append("              DESCRIPTION    \"The data index\"\n");
                mib.Append("              ::= { " + objIdentifier + "DataEntry 1 }\n\n");

                mib.Append(objIdentifier + "DataName      OBJECT-TYPE\n");
                mib.Append("              SYNTAX          DisplayString\n");
                mib.Append("              MAX-ACCESS      read-only\n");
                mib.Append("              STATUS          current\n");
                mib.Append("              DESCRIPTION    \"The data name\"\n");
                mib.Append("              ::= { " + objIdentifier + "DataEntry 2 }\n");
                objectsToDisplay.Add("DataName");

                mib.Append(objIdentifier + "DataValue     OBJECT-TYPE\n");
                mib.Append("              SYNTAX          DisplayString\n");
                mib.Append("              MAX-ACCESS      read-only\n");
                mib.Append("              STATUS          current\n");
                mib.Append("              DESCRIPTION    \"The data value\"\n");
                mib.Append("              ::= { " + objIdentifier + "DataEntry 3 }\n");
                objectsToDisplay.Add("DataValue");

                mib.Append(objIdentifier + "DataEntryStatus      OBJECT-TYPE\n");
                mib.Append("              SYNTAX          RowStatus\n");
                mib.Append("              MAX-ACCESS      read-create\n");
                mib.Append(
                    "              STATUS          current\n");
                mib.Append(
                    "              DESCRIPTION    \"The status of this table entry - not used, only present for compliance\"\n");
                mib.Append(
                    "              ::= { " + objIdentifier + "DataEntry 4 }\n");
                objectsToDisplay.Add("DataEntryStatus");

                //DataList - for each Data
                mib.Append(objIdentifier + "DataList         OBJECT IDENTIFIER ::= { " + objIdentifier + "Data 3 }\n");
                // Each enabled data element gets a read-only object under Data 3, named "Data"
                // plus its cleaned path, with the syntax GetSyntaxFor picks.
                foreach (ElementData ed in equ.TableData.ItemsCopyCached)
                {
                    if (!ed.Disabled)
                    {
                        var name = "Data" + SnmpCleanAndShortName(ed.GroupSubgroupNameConcat);
                        mib.Append(objIdentifier + name + "     OBJECT-TYPE\n");
                        mib.Append("              SYNTAX          " + GetSyntaxFor(ed) + "\n");
                        mib.Append("              MAX-ACCESS      read-only\n");
                        mib.Append("              STATUS          current\n");
                        mib.Append("              DESCRIPTION    \"" + SnmpCleanHelp(ed.Help.Str) + "\"\n");
                        mib.Append("              ::= { " + objIdentifier + "DataList " + ed.Id.ToString(StringMgr.TheCultureInfo) + "}\n");
                        objectsToDisplay.Add(name);
                    }
                }                                      
            }

            mib.Append(objIdentifier + "Config          OBJECT IDENTIFIER ::= { " + objIdentifier + " 15 }\n");

            mib.Append(objIdentifier + "ConfigNumber      OBJECT-TYPE\n");
            mib.Append("              SYNTAX          Integer32\n");
            mib.Append("              MAX-ACCESS      read-only\n");
            mib.Append("              STATUS          current\n");
            mib.Append("              DESCRIPTION    \"The number of entries in the Config table related to the " +
                       equ.StdInfo.DisplayName + "\" \n");
            mib.Append("              ::= { " + objIdentifier + "Config 1 }\n");
            objectsToDisplay.Add("ConfigNumber");

            if (equ.TableConfig.Count > 0)
            {
                mib.Append(objIdentifier + "ConfigTable      OBJECT-TYPE\n");
                mib.Append("              SYNTAX          SEQUENCE OF " + TurnFirstToUpper(objIdentifier) +
                           "ConfigEntry\n");
                mib.Append("              MAX-ACCESS      not-accessible\n");
                mib.Append("              STATUS          current\n");
                mib.Append("              DESCRIPTION    \"The table of Config entries related to the " +
                           equ.StdInfo.DisplayName + "\" \n");
                mib.Append("              ::= { " + objIdentifier + "Config 2 }\n");

                mib.Append(objIdentifier + "ConfigEntry      OBJECT-TYPE\n");
                mib.Append("              SYNTAX          " + TurnFirstToUpper(objIdentifier) + "ConfigEntry\n");
                mib.Append("              MAX-ACCESS      not-accessible\n");
                mib.Append("              STATUS          current\n");
                mib.Append("              DESCRIPTION    \"A Config entry\"\n");
                mib.Append("              INDEX {" + objIdentifier + "ConfigIndex}\n");
                mib.Append("              ::= { " + objIdentifier + "ConfigTable 1 }\n");

                mib.Append(TurnFirstToUpper(objIdentifier) + "ConfigEntry ::= \n");
                mib.Append("             SEQUENCE{ \n");
                mib.Append("             " + objIdentifier + "ConfigIndex       Unsigned32,  \n");
                mib.Append("             " + objIdentifier + "ConfigName        DisplayString,\n");
                mib.Append("             " + objIdentifier + "ConfigValue       DisplayString, \n");
                mib.Append("              " + objIdentifier + "ConfigEntryStatus  RowStatus \n");
                mib.Append("             }\n");

                mib.Append(objIdentifier + "ConfigIndex      OBJECT-TYPE\n");
                mib.Append("              SYNTAX          Unsigned32\n");
                mib.Append("              MAX-ACCESS      not-accessible\n");
                mib.Append("              STATUS          current\n");
                mib.Append("              DESCRIPTION    \"The Config entry Index\"\n");
                mib.Append("              ::= { " + objIdentifier + "ConfigEntry 1 }\n");

                mib.Append(objIdentifier + "ConfigName      OBJECT-TYPE\n");
                mib.Append("              SYNTAX          DisplayString\n");
                mib.Append("              MAX-ACCESS      read-only\n");
                mib.Append("              STATUS          current\n");
                mib.Append("              DESCRIPTION    \"The Config entry name\"\n");
                mib.Append("              ::= { " + objIdentifier + "ConfigEntry 2 }\n");
                objectsToDisplay.Add("ConfigName");

                mib.Append(objIdentifier + "ConfigValue     OBJECT-TYPE\n");
                mib.Append("              SYNTAX          DisplayString\n");
                mib.Append("              MAX-ACCESS      read-write\n");
                mib.Append("              STATUS          current\n");
                mib.Append("              DESCRIPTION    \"The Config entry value\"\n");
                mib.Append("              ::= { " + objIdentifier + "ConfigEntry 3 }\n");
                objectsToDisplay.Add("ConfigValue");

                mib.Append(objIdentifier + "ConfigEntryStatus      OBJECT-TYPE\n");
                mib.Append("              SYNTAX          RowStatus\n");
                mib.Append("              MAX-ACCESS      read-create\n");
                mib.Append("              STATUS          current\n");
                mib.Append(
                    "              DESCRIPTION    \"The status of this table entry - not used, only for compliance\"\n");
                mib.Append(
                    "              ::= { " + objIdentifier + "ConfigEntry 4 }\n");
                objectsToDisplay.Add("ConfigEntryStatus");

                //ConfigList - for each Config
                mib.Append(objIdentifier + "ConfigList         OBJECT IDENTIFIER ::= { " + objIdentifier +
                           "Config 3 }\n");
                // Config list objects are read-write and are served by SnmpSet at 15.3.Id.0.
                foreach (ElementConfig ec in equ.TableConfig.ItemsCopyCached)
                {
                    if (!ec.Disabled)
                    {
                        var name = "Cfg" + SnmpCleanAndShortName(ec.GroupSubgroupNameConcat);
                        mib.Append(objIdentifier + name + "     OBJECT-TYPE\n");
                        mib.Append("              SYNTAX          " + GetSyntaxFor(ec) + "\n");
                        mib.Append("              MAX-ACCESS      read-write\n");
                        mib.Append("              STATUS          current\n");
                        mib.Append("              DESCRIPTION    \"" + SnmpCleanHelp(ec.Help.Str) + "\"\n");
                        mib.Append("              ::= { " + objIdentifier + "ConfigList " + ec.Id.ToString(StringMgr.TheCultureInfo) + "}\n");
                        objectsToDisplay.Add(name);
                    }
                }
            }

            mib.Append(objIdentifier + "Control          OBJECT IDENTIFIER ::= { " + objIdentifier + " 16 }\n");

            mib.Append(objIdentifier + "ControlNumber      OBJECT-TYPE\n");
            mib.Append("              SYNTAX          Integer32\n");
            mib.Append("              MAX-ACCESS      read-only\n");
            mib.Append("              STATUS          current\n");
            mib.Append(
                "              DESCRIPTION    \"The number of entries in the Control table related to the " +
                equ.StdInfo.DisplayName + "\" \n");
            mib.Append("              ::= { " + objIdentifier + "Control 1 }\n");
            objectsToDisplay.Add("ControlNumber");

            if (equ.TableControl.Count > 0)
            {
                mib.Append(objIdentifier + "ControlTable      OBJECT-TYPE\n");
                mib.Append("              SYNTAX          SEQUENCE OF " + TurnFirstToUpper(objIdentifier) +
                           "ControlEntry\n");
                mib.Append("              MAX-ACCESS      not-accessible\n");
                mib.Append("              STATUS          current\n");
                mib.Append("              DESCRIPTION    \"The table of Control entries related to the " +
                           equ.StdInfo.DisplayName + "\" \n");
                mib.Append("              ::= { " + objIdentifier + "Control 2 }\n");

                mib.Append(objIdentifier + "ControlEntry      OBJECT-TYPE\n");
                mib.Append("              SYNTAX          " + TurnFirstToUpper(objIdentifier) + "ControlEntry\n");
                mib.Append("              MAX-ACCESS      not-accessible\n");
                mib.Append("              STATUS          current\n");
                mib.Append("              DESCRIPTION    \"A Control entry\"\n");
                mib.Append("              INDEX {" + objIdentifier + "ControlIndex}\n");
                mib.Append("              ::= { " + objIdentifier + "ControlTable 1 }\n");

                mib.Append(TurnFirstToUpper(objIdentifier) + "ControlEntry ::= \n");
                mib.Append("             SEQUENCE{ \n");
                mib.Append("             " + objIdentifier + "ControlIndex       Unsigned32,  \n");
                mib.Append("             " + objIdentifier + "ControlName        DisplayString,\n");
                mib.Append("             " + objIdentifier + "ControlValue       DisplayString, \n");
                mib.Append("              " + objIdentifier + "ControlEntryStatus  RowStatus \n");
                mib.Append("             }\n");

                mib.Append(objIdentifier + "ControlIndex      OBJECT-TYPE\n");
                mib.Append("              SYNTAX          Unsigned32\n");
                mib.Append("              MAX-ACCESS      not-accessible\n");
                mib.Append("              STATUS          current\n");
                mib.Append("              DESCRIPTION    \"The Control entry Index\"\n");
                mib.Append("              ::= { " + objIdentifier + "ControlEntry 1 }\n");

                mib.Append(objIdentifier + "ControlName      OBJECT-TYPE\n");
                mib.Append("              SYNTAX          DisplayString\n");
                mib.Append("              MAX-ACCESS      read-only\n");
                mib.Append("              STATUS          current\n");
                mib.Append("              DESCRIPTION    \"The Control entry name\"\n");
                mib.Append("              ::= { " + objIdentifier + "ControlEntry 2 }\n");
                objectsToDisplay.Add("ControlName");

                mib.Append(objIdentifier + "ControlValue     OBJECT-TYPE\n");
                mib.Append("              SYNTAX          DisplayString\n");
                mib.Append("              MAX-ACCESS      read-write\n");
                mib.Append("              STATUS          current\n");
                mib.Append("              DESCRIPTION    \"The Control entry value\"\n");
                mib.Append("              ::= { " + objIdentifier + "ControlEntry 3 }\n");
                objectsToDisplay.Add("ControlValue");

                mib.Append(objIdentifier + "ControlEntryStatus      OBJECT-TYPE\n");
                mib.Append("              SYNTAX          RowStatus\n");
                mib.Append("              MAX-ACCESS      read-create\n");
                mib.Append("              STATUS          current\n");
                mib.Append(
                    "              DESCRIPTION    \"The status of this table entry - not used, only for compliance\"\n");
                mib.Append(
                    "              ::= { " + objIdentifier + "ControlEntry 4 }\n");
                objectsToDisplay.Add("ControlEntryStatus");

                //Control List - for each Control
                mib.Append(objIdentifier + "ControlList         OBJECT IDENTIFIER ::= { " + objIdentifier +
                           "Control 3 }\n");
                // Control list objects are read-write and reach ExecuteIfLicenceIsOk through
                // SnmpSet at 16.3.Id.0.
                foreach (ElementControl ec in equ.TableControl.ItemsCopyCached)
                {
                    if (!ec.Disabled)
                    {
                        var name = "Ctrl" + SnmpCleanAndShortName(ec.GroupSubgroupNameConcat);
                        mib.Append(objIdentifier + name + "     OBJECT-TYPE\n");
                        mib.Append("              SYNTAX          DisplayString\n");
                        mib.Append("              MAX-ACCESS      read-write\n");
                        mib.Append("              STATUS          current\n");
                        mib.Append("              DESCRIPTION    \"" + SnmpCleanHelp(ec.Help.Str) + "\"\n");
                        mib.Append("              ::= { " + objIdentifier + "ControlList " + ec.Id.ToString(StringMgr.TheCultureInfo) + "}\n");
                        objectsToDisplay.Add(name);
                    }
                }
            }

            // Notifications 18 with prefix 0 puts NotificationOfEvent at 18.0.1, the trap OID that
            // SendEventTrap sends.
            mib.Append(objIdentifier + "Notifications           OBJECT IDENTIFIER ::= { " + objIdentifier + " 18 }\n");
            mib.Append(objIdentifier + "NotificationPrefix      OBJECT IDENTIFIER ::= { " + objIdentifier +
                       "Notifications 0 }\n");
            
            // The OBJECTS order, EventId to EventSeverityLevel and then AlarmSummary, follows the
            // order of the first six bindings SendEventTrap adds.
            mib.Append(objIdentifier + "NotificationOfEvent NOTIFICATION-TYPE\n");
            mib.Append("          OBJECTS {\n");
            mib.Append("          " + objIdentifier + "EventId,\n");
            mib.Append("          " + objIdentifier + "EventName,\n");
            mib.Append("          " + objIdentifier + "EventDateTime,\n");
            mib.Append("          " + objIdentifier + "EventSeverityType,\n");
            mib.Append("          " + objIdentifier + "EventSeverityLevel,\n");
            mib.Append("          " + objIdentifier + "AlarmSummary\n");
            mib.Append("          }\n");
            mib.Append("          STATUS current\n");
            mib.Append(
                "          DESCRIPTION  \"Notification generated when a new event appears\"\n");
            mib.Append("          ::= { " + objIdentifier + "NotificationPrefix 1 }\n\n");
            // END of notifications....

            mib.Append(objIdentifier + "Compliance OBJECT IDENTIFIER ::= { " + objIdentifier + " 19}\n");
            // Compliance subtree 19 holds the two groups and the module compliance that makes them
            // mandatory.
            mib.Append(objIdentifier + "ComplianceGroups OBJECT IDENTIFIER ::={ " + objIdentifier + "Compliance 1}\n");

            mib.Append(objIdentifier + "FullCompliance MODULE-COMPLIANCE\n");
            mib.Append("    STATUS current\n");

            mib.Append(
                "    DESCRIPTION \" The compliance statement for SNMPV2 entities which implement the SNMPV2 MIB. \"\n");
            mib.Append("    MODULE\n");
            mib.Append("        MANDATORY-GROUPS { " + objIdentifier + "GlobalGroup, " + objIdentifier +
                       "NotificationGroup }\n");
            mib.Append("    ::= { " + objIdentifier + "Compliance 2 }\n\n");

            // objectsToDisplay holds at least the four global scalars, so the last index used
            // below is never negative.
            mib.Append(objIdentifier + "GlobalGroup OBJECT-GROUP\n");
            mib.Append("     OBJECTS{");

            // Every descriptor but the last is followed by a comma, and the last one closes the
            // list.
            for (int i = 0; i < objectsToDisplay.Count - 1; i++) 
            {
                mib.Append(objIdentifier + objectsToDisplay[i] + ", ");
            }
            mib.Append(objIdentifier + objectsToDisplay[objectsToDisplay.Count - 1] + "}\n");
            mib.Append("     STATUS       current\n");
            mib.Append("     DESCRIPTION  \"text\"\n");
            mib.Append("     ::= { " + objIdentifier +"ComplianceGroups 1 }\n\n");
            
            // NotificationGroup at ComplianceGroups 2 holds the single event notification.
            mib.Append(objIdentifier + "NotificationGroup NOTIFICATION-GROUP\n");
            mib.Append("     NOTIFICATIONS {" + objIdentifier + "NotificationOfEvent}\n");
            mib.Append("     STATUS       current\n");
            mib.Append("     DESCRIPTION  \"text\"\n");
            mib.Append("     ::= { " + objIdentifier + "ComplianceGroups 2 }\n\n");
            mib.Append("\n\n");
        }
        #endregion  SNMP MIB
    }
}
