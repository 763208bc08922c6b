/*
 * Appends the SMIv2 MIB definitions for one equipment to a caller-supplied StringBuilder, building
 * every definition from objIdentifier. First come four global scalars under sub-ids 1 to 4. Then
 * come subtrees for Description (10), Alarm (11), Event (12), Data (13), Config (15), Control
 * (16), Notifications (18) and Compliance (19). The content of these subtrees is driven by the
 * equipment's TableDescription, TableAlarm, TableData, TableConfig and TableControl collections
 * and by StdInfo.DisplayName. While the text is written, the names of the accessible objects are
 * gathered in a local list. The list is emitted last as an OBJECT-GROUP, so the compliance block
 * must stay after every section that adds to it.
 */
using System.Collections.Generic;
using System.Text;
using ZalmeMex.Elements;
using ZalmeMex.Inventory;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Equipments
{
    #region equipment

    /// <summary>
    /// Virtual equipment, based on SNMP.
    /// An equipment comprehends of Object (AOC), Alarms, Events and Data.
    /// Everything is SNMP-driven
    /// </summary>
    public abstract partial class Equipment : IDevice
    {
        /// <summary>
        /// Appends the SNMP MIB definition of this equipment
        /// </summary>
        /// <param name="mib">The MIB text being built</param>
        /// <param name="objIdentifier">The object identifier name of this equipment</param>
        /// <param name="parentIdentifier">The object identifier name of the parent</param>
        /// <param name="subOidNumber">The sub OID number under the parent</param>
        public void GetMyMib(ref StringBuilder mib, string objIdentifier, string parentIdentifier, int subOidNumber)
        {
            #region List of variable required for Compliance

            // Collects object names without the objIdentifier prefix, in emission order; the
            // prefix is added only when the OBJECT-GROUP is written. The list is never empty by
            // the time it is read, because the four global scalars below are always added to it.
            List<string> listOfObjectsForCompliance = new List<string>();

            #endregion

            #region Equipment

            // Anchors this equipment under its parent node, so every other OID below resolves
            // relative to objIdentifier. For example, objIdentifier "eq1", parentIdentifier "root"
            // and subOidNumber 3 produce "eq1   OBJECT IDENTIFIER ::= {root 3}". The number is
            // formatted with CompasStaticVars.TheCultureInfo, so the culture in use decides how
            // the digits are written.
            mib.Append(objIdentifier + "   OBJECT IDENTIFIER ::= {" + parentIdentifier + " " + subOidNumber.ToString(CompasStaticVars.TheCultureInfo) + "}\n");

            // Scalars 1 to 4 are emitted unconditionally, so they exist for every equipment even
            // when all of its tables are empty. Each one is added to the compliance list right
            // after its definition.
            mib.Append(objIdentifier + "GlobalStatus      OBJECT-TYPE \n");
            mib.Append("              SYNTAX  DisplayString (SIZE (0..255)) \n");
            mib.Append("              MAX-ACCESS  read-only \n");
            mib.Append("              STATUS  current \n");
            // StdInfo.DisplayName is inserted verbatim between the quotes of the DESCRIPTION
            // clause, so its text becomes part of the MIB source.
            mib.Append("              DESCRIPTION \"A textual string (alarms, normal or unknown) containing the status of the " + StdInfo.DisplayName + "\" \n");
            mib.Append("              ::={" + objIdentifier + " 1 } \n\n");
            listOfObjectsForCompliance.Add("GlobalStatus");

            mib.Append(objIdentifier + "GlobalAlarmSeverityType  OBJECT-TYPE \n");
            mib.Append("              SYNTAX DisplayString\n");
            mib.Append("              MAX-ACCESS  read-only \n");
            mib.Append("              STATUS  current \n");
            mib.Append("              DESCRIPTION \"The alarm severity type (critical, major, minor, warning, none) of the " + StdInfo.DisplayName + "\" \n");
            mib.Append("              ::= { " + objIdentifier + " 2 }\n\n");
            listOfObjectsForCompliance.Add("GlobalAlarmSeverityType");

            mib.Append(objIdentifier + "GlobalAlarmSeverityLevel  OBJECT-TYPE \n");
            mib.Append("              SYNTAX Integer32\n");
            mib.Append("              MAX-ACCESS  read-only \n");
            mib.Append("              STATUS  current \n");
            mib.Append("              DESCRIPTION \"The alarm severity level (0-9) of the " + StdInfo.DisplayName + "\" \n");
            mib.Append("              ::= { " + objIdentifier + " 3 }\n\n");
            listOfObjectsForCompliance.Add("GlobalAlarmSeverityLevel");

            // Sub-id 4 gives an integer form of the severity type from sub-id 2, with the mapping
            // spelled out in its DESCRIPTION text.
            mib.Append(objIdentifier + "GlobalAlarmSeverityTypeInt  OBJECT-TYPE \n");
            mib.Append("              SYNTAX Integer32\n");
            mib.Append("              MAX-ACCESS  read-only \n");
            mib.Append("              STATUS  current \n");
            mib.Append("              DESCRIPTION \"The alarm severity type as integer (critical=4, major=3, minor=2, warning=1, none=0) of the " + StdInfo.DisplayName + "\" \n");
            mib.Append("              ::= { " + objIdentifier + " 4 }\n\n");
            listOfObjectsForCompliance.Add("GlobalAlarmSeverityTypeInt");
            #endregion

            #region Description
            // The whole Description subtree, including its node at sub-id 10, is emitted only when
            // TableDescription has entries. With zero entries, nothing under 10 appears and none
            // of its names reach the compliance list.
            if (TableDescription.Count > 0)
            {
                mib.Append(objIdentifier + "Description     OBJECT IDENTIFIER ::= { " + objIdentifier + " 10 }\n");

                // DescriptionNumber sits at position 1 under the Description node, followed by the
                // table at 2 and the per-entry list node at 3. The same 1/2/3 layout is used under
                // the Alarm, Data, Config and Control nodes.
                mib.Append(objIdentifier + "DescriptionNumber      OBJECT-TYPE\n");
                mib.Append("              SYNTAX          Integer32\n");
                mib.Append("              MAX-ACCESS      read-only\n");
                mib.Append("              STATUS          current\n");
                mib.Append("              DESCRIPTION    \"The number of entries in the " + StdInfo.DisplayName + " Description table\"\n");
                mib.Append("              ::= { " + objIdentifier + "Description 1 }\n");
                listOfObjectsForCompliance.Add("DescriptionNumber");

                // The table and entry objects are not-accessible, so they are not added to the
                // compliance list. An OBJECT-GROUP only names objects that can be read or written.
                mib.Append(objIdentifier + "DescriptionTable      OBJECT-TYPE\n");
                // The SEQUENCE type name is built by TurnFirstToUpper from objIdentifier. SMIv2
                // type references begin with an uppercase letter, while the object descriptors
                // here use objIdentifier as given. The type must match the name defined a few
                // lines below.
                mib.Append("              SYNTAX          SEQUENCE OF " + TurnFirstToUpper(objIdentifier) + "DescriptionEntry\n");
                mib.Append("              MAX-ACCESS      not-accessible\n");
                mib.Append("              STATUS          current\n");
                mib.Append("              DESCRIPTION    \"The Description table of the " + StdInfo.DisplayName + "\" \n");
                mib.Append("              ::= { " + objIdentifier + "Description 2 }\n");

                mib.Append(objIdentifier + "DescriptionEntry      OBJECT-TYPE\n");
                mib.Append("              SYNTAX          " + TurnFirstToUpper(objIdentifier) + "DescriptionEntry\n");
                mib.Append("              MAX-ACCESS      not-accessible\n");
                mib.Append("              STATUS          current\n");
                mib.Append("              DESCRIPTION    \"A Description entry\"\n");
                // The INDEX clause names the index column, so DescriptionIndex must remain column
                // 1 of the SEQUENCE and be defined as an object.
                mib.Append("              INDEX {" + objIdentifier + "DescriptionIndex}\n");
                mib.Append("              ::= { " + objIdentifier + "DescriptionTable 1 }\n");

                // The column names and syntaxes in this SEQUENCE must match the OBJECT-TYPE
                // definitions that follow, in the same order. That order is columns 1 to 4 under
                // the entry.
                mib.Append(TurnFirstToUpper(objIdentifier) + "DescriptionEntry ::= \n");
                mib.Append("              SEQUENCE{ \n");
                mib.Append("              " + objIdentifier + "DescriptionIndex    Unsigned32,  \n");
                mib.Append("              " + objIdentifier + "DescriptionName     DisplayString,\n");
                mib.Append("              " + objIdentifier + "DescriptionValue    DisplayString, \n");
                mib.Append("              " + objIdentifier + "DescriptionEntryStatus RowStatus \n");
                mib.Append("              }\n");

                // Index columns are not-accessible and, like the table and entry, are left out of
                // the compliance list.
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
                listOfObjectsForCompliance.Add("DescriptionName");


                // The value column is read-create, unlike the read-only name column.
                mib.Append(objIdentifier + "DescriptionValue      OBJECT-TYPE\n");
                mib.Append("              SYNTAX          DisplayString\n");
                mib.Append("              MAX-ACCESS      read-create\n");
                mib.Append("              STATUS          current\n");
                mib.Append("              DESCRIPTION    \"Description Value\"\n");
                mib.Append("              ::= { " + objIdentifier + "DescriptionEntry 3 }\n");
                listOfObjectsForCompliance.Add("DescriptionValue");

                // RowStatus columns are declared read-create, and this one is added to the
                // compliance list like any other accessible column.
                mib.Append(objIdentifier + "DescriptionEntryStatus      OBJECT-TYPE\n");
                mib.Append("              SYNTAX          RowStatus\n");
                mib.Append("              MAX-ACCESS      read-create\n");
                mib.Append("              STATUS          current\n");
                mib.Append("              DESCRIPTION    \"The status of this table entry\"\n");
                mib.Append("              ::= { " + objIdentifier + "DescriptionEntry 4 }\n");
                listOfObjectsForCompliance.Add("DescriptionEntryStatus");

                #region List of Description Objects
                // DescriptionList at position 3 holds one scalar per description entry, each
                // placed at a sub-id equal to that entry's Id.
                mib.Append(objIdentifier + "DescriptionList         OBJECT IDENTIFIER ::= { " + objIdentifier + "Description 3 }\n");
                for (int i = 0; i < TableDescription.Count; i++)
                {
                    // Each object name is "Description" followed by the result of
                    // SnmpCleanAndShortName on the entry's GroupNameConcat. The same name, without
                    // the objIdentifier prefix, goes to the compliance list, so the two must stay
                    // in step.
                    string snmpname = "Description" + SnmpCleanAndShortName(TableDescription[i].GroupNameConcat);
                    mib.Append(objIdentifier + snmpname + "     OBJECT-TYPE\n");
                    mib.Append("              SYNTAX          DisplayString\n");
                    // An entry whose Set member is non-null is advertised as read-write; all other
                    // entries are read-only.
                    if (TableDescription[i].Set != null)
                        mib.Append("              MAX-ACCESS      read-write\n");
                    else
                        mib.Append("              MAX-ACCESS      read-only\n");
                    mib.Append("              STATUS          current\n");
                    // The entry's Help text is placed unchanged between the DESCRIPTION quotes.
                    mib.Append("              DESCRIPTION    \"" + TableDescription[i].Help + "\"\n");
                    // The sub-id comes from the entry's own Id, not from the loop index i. An
                    // entry with Id 7 therefore lands at "DescriptionList 7" whatever its position
                    // in TableDescription.
                    mib.Append("              ::= { " + objIdentifier + "DescriptionList " + TableDescription[i].Id.ToString(CompasStaticVars.TheCultureInfo) + "}\n");
                    listOfObjectsForCompliance.Add(snmpname);
                }
                #endregion
            }
            #endregion

            #region Alarm
            // The Alarm subtree is always emitted, even when TableAlarm is empty. The notification
            // further down references AlarmSummary from it.
            mib.Append(objIdentifier + "Alarm          OBJECT IDENTIFIER ::= { " + objIdentifier + " 11 }\n");
            mib.Append(objIdentifier + "AlarmNumber      OBJECT-TYPE\n");
            mib.Append("              SYNTAX          Integer32\n");
            mib.Append("              MAX-ACCESS      read-only\n");
            mib.Append("              STATUS          current\n");
            mib.Append("              DESCRIPTION    \"The number of entries in the " + StdInfo.DisplayName + " Alarm table\"\n");
            mib.Append("              ::= { " + objIdentifier + "Alarm 1 }\n");
            listOfObjectsForCompliance.Add("AlarmNumber");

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

            // The eight columns here map to sub-ids 1 to 8 in the OBJECT-TYPE definitions below;
            // AlarmIndex at 1 is the INDEX.
            mib.Append(TurnFirstToUpper(objIdentifier) + "AlarmEntry ::= \n");
            mib.Append("             SEQUENCE{ \n");
            mib.Append("             " + objIdentifier + "AlarmIndex         Unsigned32,  \n");
            mib.Append("             " + objIdentifier + "AlarmName          DisplayString,\n");
            mib.Append("             " + objIdentifier + "AlarmActive        DisplayString, \n");
            mib.Append("             " + objIdentifier + "AlarmSeverityType  DisplayString, \n");
            mib.Append("             " + objIdentifier + "AlarmSeverityLevel DisplayString, \n");
            mib.Append("             " + objIdentifier + "AlarmStartTime      DisplayString, \n");
            mib.Append("             " + objIdentifier + "AlarmStopTime       DisplayString, \n");
            mib.Append("              " + objIdentifier + "AlarmEntryStatus  RowStatus \n");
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
            listOfObjectsForCompliance.Add("AlarmName");

            mib.Append(objIdentifier + "AlarmActive   OBJECT-TYPE\n");
            mib.Append("              SYNTAX          DisplayString\n");
            mib.Append("              MAX-ACCESS      read-only\n");
            mib.Append("              STATUS          current\n");
            mib.Append("              DESCRIPTION    \"Is the Alarm active ? 'true' for active, 'false' for not-active\"\n");
            mib.Append("              ::= { " + objIdentifier + "AlarmEntry 3 }\n");
            listOfObjectsForCompliance.Add("AlarmActive");

            // The severity type and level columns of an alarm entry are read-write, while the
            // other alarm columns are read-only.
            mib.Append(objIdentifier + "AlarmSeverityType      OBJECT-TYPE\n");
            mib.Append("              SYNTAX          DisplayString\n");
            mib.Append("              MAX-ACCESS      read-write\n");
            mib.Append("              STATUS          current\n");
            mib.Append("              DESCRIPTION    \"The alarm severity type (major, minor, warning, none) of this alarm entry\" \n");
            mib.Append("              ::= { " + objIdentifier + "AlarmEntry 4 }\n");
            listOfObjectsForCompliance.Add("AlarmSeverityType");

            mib.Append(objIdentifier + "AlarmSeverityLevel      OBJECT-TYPE\n");
            mib.Append("              SYNTAX          DisplayString\n");
            mib.Append("              MAX-ACCESS      read-write\n");
            mib.Append("              STATUS          current\n");
            mib.Append("              DESCRIPTION    \"The alarm severity level (0-9) of this alarm entry\" \n");
            mib.Append("              ::= { " + objIdentifier + "AlarmEntry 5 }\n");
            listOfObjectsForCompliance.Add("AlarmSeverityLevel");

            mib.Append(objIdentifier + "AlarmStartTime      OBJECT-TYPE\n");
            mib.Append("              SYNTAX          DisplayString\n");
            mib.Append("              MAX-ACCESS      read-only\n");
            mib.Append("              STATUS          current\n");
            mib.Append("              DESCRIPTION    \"The last start time of this alarm entry (null if never active)\"\n");
            mib.Append("              ::= { " + objIdentifier + "AlarmEntry 6 }\n");
            listOfObjectsForCompliance.Add("AlarmStartTime");

            mib.Append(objIdentifier + "AlarmStopTime      OBJECT-TYPE\n");
            mib.Append("              SYNTAX          DisplayString\n");
            mib.Append("              MAX-ACCESS      read-only\n");
            mib.Append("              STATUS          current\n");
            mib.Append("              DESCRIPTION    \"The last stop time of this alarm entry (null if alarm active)\"\n");
            mib.Append("              ::= { " + objIdentifier + "AlarmEntry 7 }\n");
            listOfObjectsForCompliance.Add("AlarmStopTime");

            // The row status column is still added to the compliance list, even though its
            // DESCRIPTION text calls it unused.
            mib.Append(objIdentifier + "AlarmEntryStatus      OBJECT-TYPE\n");
            mib.Append("              SYNTAX          RowStatus\n");
            mib.Append("              MAX-ACCESS      read-create\n");
            mib.Append("              STATUS          current\n");
            mib.Append("              DESCRIPTION    \"The status of this table entry - not used, only for MIB compliance \"\n");
            mib.Append("              ::= { " + objIdentifier + "AlarmEntry 8 }\n");
            listOfObjectsForCompliance.Add("AlarmEntryStatus");



            // AlarmSummary is a BITS scalar at position 3 under the Alarm node, with one named bit
            // per entry in TableAlarm.
            mib.Append(objIdentifier + "AlarmSummary      OBJECT-TYPE\n");
            mib.Append("              SYNTAX BITS{\n");
            // A BITS syntax needs at least one named bit. With no alarms, a single placeholder bit
            // "none (0)" is written so the definition still parses.
            if (TableAlarm.Count == 0)
                mib.Append("                  none (0)\n");
            else
                for (int i = 0; i < TableAlarm.Count; i++)
                {
                    // The bit position is the alarm Id minus one, and the bit label comes from
                    // TurnFirstToLower applied to the cleaned group name. For example, alarms with
                    // Ids 1, 2 and 5 get bits 0, 1 and 4. Bits 2 and 3 are not named, and Id 0
                    // would give position -1.
                    mib.Append("                  " + TurnFirstToLower(SnmpCleanAndShortName(TableAlarm[i].GroupNameConcat)) + " (" + (TableAlarm[i].Id - 1).ToString(CompasStaticVars.TheCultureInfo) + ")");
                    // A comma follows every bit except the last. It is written before the trailing
                    // comment so that it stays part of the syntax.
                    if (i < TableAlarm.Count - 1)
                        mib.Append(",");
                    // The "--" text starts an ASN.1 comment that runs to the newline, so the alarm
                    // Name appears in the MIB only as a comment.
                    mib.Append("          -- Alarm : " + TableAlarm[i].Name + "\n");
                }
            mib.Append("              }\n");
            mib.Append("              MAX-ACCESS      read-only\n");
            mib.Append("              STATUS          current\n");
            // Bits with no implemented alarm always read 0, according to this DESCRIPTION text.
            mib.Append("              DESCRIPTION    \"Summary bit vector with all the alarms state of the " + StdInfo.DisplayName + ". A '1' means alarm active, '0' means not active. Unimplemented alarms are always '0'.\" \n");
            mib.Append("              ::= { " + objIdentifier + "Alarm 3 }\n");
            listOfObjectsForCompliance.Add("AlarmSummary");

            #endregion

            #region Event
            // The Event subtree is always emitted, with no loop over any table. Its columns are
            // fixed, and NotificationOfEvent depends on several of them.
            mib.Append(objIdentifier + "Event          OBJECT IDENTIFIER ::= { " + objIdentifier + " 12 }\n");
            mib.Append(objIdentifier + "EventNumber      OBJECT-TYPE\n");
            mib.Append("              SYNTAX          Integer32\n");
            mib.Append("              MAX-ACCESS      read-only\n");
            mib.Append("              STATUS          current\n");
            mib.Append("              DESCRIPTION    \"The number of entries in the Event Table related to the " + StdInfo.DisplayName + "\" \n");
            mib.Append("              ::= { " + objIdentifier + "Event 1 }\n");
            listOfObjectsForCompliance.Add("EventNumber");

            mib.Append(objIdentifier + "EventTable      OBJECT-TYPE\n");
            mib.Append("              SYNTAX          SEQUENCE OF " + TurnFirstToUpper(objIdentifier) + "EventEntry\n");
            mib.Append("              MAX-ACCESS      not-accessible\n");
            mib.Append("              STATUS          current\n");
            mib.Append("              DESCRIPTION    \"The Event table related to the " + StdInfo.DisplayName + "\" \n");
            mib.Append("              ::= { " + objIdentifier + "Event 2 }\n");

            mib.Append(objIdentifier + "EventEntry      OBJECT-TYPE\n");
            mib.Append("              SYNTAX          " + TurnFirstToUpper(objIdentifier) + "EventEntry\n");
            mib.Append("              MAX-ACCESS      not-accessible\n");
            mib.Append("              STATUS          current\n");
            mib.Append("              DESCRIPTION    \".\"\n");
            mib.Append("              INDEX {" + objIdentifier + "EventIndex}\n");
            mib.Append("              ::= { " + objIdentifier + "EventTable 1 }\n");

            // Of the seven columns, EventIndex (1) is the INDEX; EventId (2) is a separate
            // read-only column.
            mib.Append(TurnFirstToUpper(objIdentifier) + "EventEntry ::= \n");
            mib.Append("             SEQUENCE{ \n");
            mib.Append("             " + objIdentifier + "EventIndex           Unsigned32,  \n");
            mib.Append("             " + objIdentifier + "EventId              Unsigned32,  \n");
            mib.Append("             " + objIdentifier + "EventName            DisplayString,\n");
            mib.Append("             " + objIdentifier + "EventDateTime        DisplayString, \n");
            mib.Append("             " + objIdentifier + "EventSeverityType    DisplayString, \n");
            mib.Append("             " + objIdentifier + "EventSeverityLevel   DisplayString,\n");
            mib.Append("              " + objIdentifier + "EventEntryStatus    RowStatus \n");
            mib.Append("             }\n");

            mib.Append(objIdentifier + "EventIndex      OBJECT-TYPE\n");
            mib.Append("              SYNTAX          Unsigned32\n");
            mib.Append("              MAX-ACCESS      not-accessible\n");
            mib.Append("              STATUS          current\n");
            mib.Append("              DESCRIPTION    \"Event Index\"\n");
            mib.Append("              ::= { " + objIdentifier + "EventEntry 1 }\n");

            // EventId is listed in the notification's OBJECTS, so it must stay an accessible
            // column.
            mib.Append(objIdentifier + "EventId      OBJECT-TYPE\n");
            mib.Append("              SYNTAX          Unsigned32\n");
            mib.Append("              MAX-ACCESS      read-only\n");
            mib.Append("              STATUS          current\n");
            mib.Append("              DESCRIPTION    \"Event Index\"\n");
            mib.Append("              ::= { " + objIdentifier + "EventEntry 2 }\n");
            listOfObjectsForCompliance.Add("EventId");

            mib.Append(objIdentifier + "EventName      OBJECT-TYPE\n");
            mib.Append("              SYNTAX          DisplayString\n");
            mib.Append("              MAX-ACCESS      read-only\n");
            mib.Append("              STATUS          current\n");
            mib.Append("              DESCRIPTION    \"Event Name\"\n");
            mib.Append("              ::= { " + objIdentifier + "EventEntry 3 }\n");
            listOfObjectsForCompliance.Add("EventName");

            mib.Append(objIdentifier + "EventDateTime      OBJECT-TYPE\n");
            mib.Append("              SYNTAX          DisplayString\n");
            mib.Append("              MAX-ACCESS      read-only\n");
            mib.Append("              STATUS          current\n");
            mib.Append("              DESCRIPTION    \"The date and time of the event\"\n");
            mib.Append("              ::= { " + objIdentifier + "EventEntry 4 }\n");
            listOfObjectsForCompliance.Add("EventDateTime");

            mib.Append(objIdentifier + "EventSeverityType      OBJECT-TYPE\n");
            mib.Append("              SYNTAX          DisplayString\n");
            mib.Append("              MAX-ACCESS      read-only\n");
            mib.Append("              STATUS          current\n");
            mib.Append("              DESCRIPTION    \"The event severity type ('major', 'minor', 'warning' or 'none')\"\n");
            mib.Append("              ::= { " + objIdentifier + "EventEntry 5 }\n");
            listOfObjectsForCompliance.Add("EventSeverityType");

            mib.Append(objIdentifier + "EventSeverityLevel      OBJECT-TYPE\n");
            mib.Append("              SYNTAX          DisplayString\n");
            mib.Append("              MAX-ACCESS      read-only\n");
            mib.Append("              STATUS          current\n");
            mib.Append("              DESCRIPTION    \"The event severity level (0-9)\"\n");
            mib.Append("              ::= { " + objIdentifier + "EventEntry 6 }\n");
            listOfObjectsForCompliance.Add("EventSeverityLevel");

            mib.Append(objIdentifier + "EventEntryStatus      OBJECT-TYPE\n");
            mib.Append("              SYNTAX          RowStatus\n");
            mib.Append("              MAX-ACCESS      read-create\n");
            mib.Append("              STATUS          current\n");
            mib.Append("              DESCRIPTION    \"The status of this table entry\"\n");
            mib.Append("              ::= { " + objIdentifier + "EventEntry 7 }\n");
            listOfObjectsForCompliance.Add("EventEntryStatus");


            #endregion

            #region Data
            // DataNumber is always emitted and always added to the compliance list. The table and
            // the list of data objects appear only when TableData has entries.
            mib.Append(objIdentifier + "Data            OBJECT IDENTIFIER ::= { " + objIdentifier + " 13 }\n");
            mib.Append(objIdentifier + "DataNumber      OBJECT-TYPE\n");
            mib.Append("              SYNTAX          Integer32\n");
            mib.Append("              MAX-ACCESS      read-only\n");
            mib.Append("              STATUS          current\n");
            mib.Append("              DESCRIPTION    \"The number of entries in the Data Table related to the " + StdInfo.DisplayName + "\" \n");
            mib.Append("              ::= { " + objIdentifier + "Data 1 }\n");
            listOfObjectsForCompliance.Add("DataNumber");
            // With an empty TableData, the Data node holds only DataNumber at position 1.
            if (TableData.Count > 0)
            {
                mib.Append(objIdentifier + "DataTable      OBJECT-TYPE\n");
                mib.Append("              SYNTAX          SEQUENCE OF " + TurnFirstToUpper(objIdentifier) + "DataEntry\n");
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
                // An extra blank line follows this definition only, which does not change how the
                // MIB parses.
                mib.Append("              ::= { " + objIdentifier + "DataEntry 1 }\n\n");

                mib.Append(objIdentifier + "DataName      OBJECT-TYPE\n");
                mib.Append("              SYNTAX          DisplayString\n");
                mib.Append("              MAX-ACCESS      read-only\n");
                mib.Append("              STATUS          current\n");
                mib.Append("              DESCRIPTION    \"The data name\"\n");
                mib.Append("              ::= { " + objIdentifier + "DataEntry 2 }\n");
                listOfObjectsForCompliance.Add("DataName");

                mib.Append(objIdentifier + "DataValue     OBJECT-TYPE\n");
                mib.Append("              SYNTAX          DisplayString\n");
                mib.Append("              MAX-ACCESS      read-only\n");
                mib.Append("              STATUS          current\n");
                mib.Append("              DESCRIPTION    \"The data value\"\n");
                mib.Append("              ::= { " + objIdentifier + "DataEntry 3 }\n");
                listOfObjectsForCompliance.Add("DataValue");

                mib.Append(objIdentifier + "DataEntryStatus      OBJECT-TYPE\n");
                mib.Append("              SYNTAX          RowStatus\n");
                mib.Append("              MAX-ACCESS      read-create\n");
                mib.Append("              STATUS          current\n");
                mib.Append("              DESCRIPTION    \"The status of this table entry - not used, only present for compliance\"\n");
                mib.Append("              ::= { " + objIdentifier + "DataEntry 4 }\n");
                listOfObjectsForCompliance.Add("DataEntryStatus");

                #region List of Data Objects
                // DataList at position 3 holds one read-only scalar per data entry, placed at
                // sub-id Id.
                mib.Append(objIdentifier + "DataList         OBJECT IDENTIFIER ::= { " + objIdentifier + "Data 3 }\n");
                for (int i = 0; i < TableData.Count; i++)
                {
                    // Each name is "Data" plus the cleaned GroupNameConcat and is reused unchanged
                    // for the compliance list. Two entries that clean to the same name would
                    // produce duplicate descriptors.
                    string snmpname = "Data" + SnmpCleanAndShortName(TableData[i].GroupNameConcat);
                    mib.Append(objIdentifier + snmpname + "     OBJECT-TYPE\n");
                    // GetObject is called to pick the SNMP type. A float or int value is declared
                    // Integer32, and any other value is declared DisplayString.
                    if ((TableData[i].GetObject() is float) || (TableData[i].GetObject() is int))
                        mib.Append("              SYNTAX          Integer32\n");
                    else
                        mib.Append("              SYNTAX          DisplayString\n");

                    mib.Append("              MAX-ACCESS      read-only\n");
                    mib.Append("              STATUS          current\n");
                    mib.Append("              DESCRIPTION    \"" + TableData[i].Help + "\"\n");
                    // The OID suffix is the entry's Id, formatted with the shared culture, as in
                    // the Description list.
                    mib.Append("              ::= { " + objIdentifier + "DataList " + TableData[i].Id.ToString(CompasStaticVars.TheCultureInfo) + "}\n");
                    listOfObjectsForCompliance.Add(snmpname);
                }
                #endregion
            }
            #endregion

            #region Config
            // Config uses sub-id 15, so sub-id 14 is left unassigned under this equipment.
            // ConfigNumber is always emitted, even when the table is not.
            mib.Append(objIdentifier + "Config          OBJECT IDENTIFIER ::= { " + objIdentifier + " 15 }\n");
            mib.Append(objIdentifier + "ConfigNumber      OBJECT-TYPE\n");
            mib.Append("              SYNTAX          Integer32\n");
            mib.Append("              MAX-ACCESS      read-only\n");
            mib.Append("              STATUS          current\n");
            mib.Append("              DESCRIPTION    \"The number of entries in the Config table related to the " + StdInfo.DisplayName + "\" \n");
            mib.Append("              ::= { " + objIdentifier + "Config 1 }\n");
            listOfObjectsForCompliance.Add("ConfigNumber");

            // The Config table and the per-entry list appear only when TableConfig has entries.
            if (TableConfig.Count > 0)
            {
                mib.Append(objIdentifier + "ConfigTable      OBJECT-TYPE\n");
                mib.Append("              SYNTAX          SEQUENCE OF " + TurnFirstToUpper(objIdentifier) + "ConfigEntry\n");
                mib.Append("              MAX-ACCESS      not-accessible\n");
                mib.Append("              STATUS          current\n");
                mib.Append("              DESCRIPTION    \"The table of Config entries related to the " + StdInfo.DisplayName + "\" \n");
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
                listOfObjectsForCompliance.Add("ConfigName");


                // ConfigValue is read-write, so a manager may write values through the table
                // column as well as through the per-entry scalars.
                mib.Append(objIdentifier + "ConfigValue     OBJECT-TYPE\n");
                mib.Append("              SYNTAX          DisplayString\n");
                mib.Append("              MAX-ACCESS      read-write\n");
                mib.Append("              STATUS          current\n");
                mib.Append("              DESCRIPTION    \"The Config entry value\"\n");
                mib.Append("              ::= { " + objIdentifier + "ConfigEntry 3 }\n");
                listOfObjectsForCompliance.Add("ConfigValue");

                mib.Append(objIdentifier + "ConfigEntryStatus      OBJECT-TYPE\n");
                mib.Append("              SYNTAX          RowStatus\n");
                mib.Append("              MAX-ACCESS      read-create\n");
                mib.Append("              STATUS          current\n");
                mib.Append("              DESCRIPTION    \"The status of this table entry - not used, only for compliance\"\n");
                mib.Append("              ::= { " + objIdentifier + "ConfigEntry 4 }\n");
                listOfObjectsForCompliance.Add("ConfigEntryStatus");

                #region List of Config Objects
                // Every config scalar is read-write with DisplayString syntax, whatever the entry
                // holds. Each is placed at sub-id Id under ConfigList at position 3.
                mib.Append(objIdentifier + "ConfigList         OBJECT IDENTIFIER ::= { " + objIdentifier + "Config 3 }\n");
                for (int i = 0; i < TableConfig.Count; i++)
                {
                    // The "Config" prefix keeps these descriptors apart from Data or Description
                    // objects built from the same cleaned group name.
                    string snmpname = "Config" + SnmpCleanAndShortName(TableConfig[i].GroupNameConcat);
                    mib.Append(objIdentifier + snmpname + "     OBJECT-TYPE\n");
                    mib.Append("              SYNTAX          DisplayString\n");
                    mib.Append("              MAX-ACCESS      read-write\n");
                    mib.Append("              STATUS          current\n");
                    mib.Append("              DESCRIPTION    \"" + TableConfig[i].Help + "\"\n");
                    mib.Append("              ::= { " + objIdentifier + "ConfigList " + TableConfig[i].Id.ToString(CompasStaticVars.TheCultureInfo) + "}\n");
                    listOfObjectsForCompliance.Add(snmpname);
                }
                #endregion
            }
            #endregion

            #region Control
            // The Control subtree mirrors Config: the count at 1 is always present, and the table
            // and the list appear only when TableControl has entries.
            mib.Append(objIdentifier + "Control          OBJECT IDENTIFIER ::= { " + objIdentifier + " 16 }\n");
            mib.Append(objIdentifier + "ControlNumber      OBJECT-TYPE\n");
            mib.Append("              SYNTAX          Integer32\n");
            mib.Append("              MAX-ACCESS      read-only\n");
            mib.Append("              STATUS          current\n");
            mib.Append("              DESCRIPTION    \"The number of entries in the Control table related to the " + StdInfo.DisplayName + "\" \n");
            mib.Append("              ::= { " + objIdentifier + "Control 1 }\n");
            listOfObjectsForCompliance.Add("ControlNumber");

            if (TableControl.Count > 0)
            {
                mib.Append(objIdentifier + "ControlTable      OBJECT-TYPE\n");
                mib.Append("              SYNTAX          SEQUENCE OF " + TurnFirstToUpper(objIdentifier) + "ControlEntry\n");
                mib.Append("              MAX-ACCESS      not-accessible\n");
                mib.Append("              STATUS          current\n");
                mib.Append("              DESCRIPTION    \"The table of Control entries related to the " + StdInfo.DisplayName + "\" \n");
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
                listOfObjectsForCompliance.Add("ControlName");

                // ControlValue is read-write, like ConfigValue.
                mib.Append(objIdentifier + "ControlValue     OBJECT-TYPE\n");
                mib.Append("              SYNTAX          DisplayString\n");
                mib.Append("              MAX-ACCESS      read-write\n");
                mib.Append("              STATUS          current\n");
                mib.Append("              DESCRIPTION    \"The Control entry value\"\n");
                mib.Append("              ::= { " + objIdentifier + "ControlEntry 3 }\n");
                listOfObjectsForCompliance.Add("ControlValue");

                mib.Append(objIdentifier + "ControlEntryStatus      OBJECT-TYPE\n");
                mib.Append("              SYNTAX          RowStatus\n");
                mib.Append("              MAX-ACCESS      read-create\n");
                mib.Append("              STATUS          current\n");
                mib.Append("              DESCRIPTION    \"The status of this table entry - not used, only for compliance\"\n");
                mib.Append("              ::= { " + objIdentifier + "ControlEntry 4 }\n");
                listOfObjectsForCompliance.Add("ControlEntryStatus");

                #region List of Control Objects
                // ControlList is at position 3, and each control entry becomes a read-write
                // DisplayString at sub-id Id.
                mib.Append(objIdentifier + "ControlList         OBJECT IDENTIFIER ::= { " + objIdentifier + "Control 3 }\n");
                for (int i = 0; i < TableControl.Count; i++)
                {
                    // The name pattern "Control" plus the cleaned group name must match what is
                    // added to the compliance list just below.
                    string snmpname = "Control" + SnmpCleanAndShortName(TableControl[i].GroupNameConcat);
                    mib.Append(objIdentifier + snmpname + "     OBJECT-TYPE\n");
                    mib.Append("              SYNTAX          DisplayString\n");

                    mib.Append("              MAX-ACCESS      read-write\n");
                    mib.Append("              STATUS          current\n");
                    mib.Append("              DESCRIPTION    \"" + TableControl[i].Help + "\"\n");
                    mib.Append("              ::= { " + objIdentifier + "ControlList " + TableControl[i].Id.ToString(CompasStaticVars.TheCultureInfo) + "}\n");
                    listOfObjectsForCompliance.Add(snmpname);
                }
                #endregion
            }
            #endregion

            #region Notifications
            // Notifications take sub-id 18. The notification itself sits under a prefix node
            // numbered 0, following the SMIv2 convention for notification OIDs.
            mib.Append(objIdentifier + "Notifications           OBJECT IDENTIFIER ::= { " + objIdentifier + " 18 }\n");
            mib.Append(objIdentifier + "NotificationPrefix      OBJECT IDENTIFIER ::= { " + objIdentifier + "Notifications 0 }\n");


            // NotificationOfEvent carries the event columns and AlarmSummary as varbinds. All of
            // them are defined unconditionally above, so this block never points to a missing
            // object.
            mib.Append(objIdentifier + "NotificationOfEvent NOTIFICATION-TYPE\n");
            mib.Append("          OBJECTS {\n");
            mib.Append("          " + objIdentifier + "EventId,\n");
            mib.Append("          " + objIdentifier + "EventName,\n");
            mib.Append("          " + objIdentifier + "EventDateTime,\n");
            mib.Append("          " + objIdentifier + "EventSeverityType,\n");
            mib.Append("          " + objIdentifier + "EventSeverityLevel,\n");
            // AlarmSummary is the last entry and takes no trailing comma.
            mib.Append("          " + objIdentifier + "AlarmSummary\n");

            mib.Append("          }\n");
            mib.Append("          STATUS current\n");
            mib.Append("          DESCRIPTION  \"Notification generated when a new event appears\"\n");
            mib.Append("          ::= { " + objIdentifier + "NotificationPrefix 1 }\n\n");
            #endregion

            #region Compliance
            // The compliance subtree at 19 groups everything collected in
            // listOfObjectsForCompliance. It must be written after every section that adds to that
            // list.
            mib.Append(objIdentifier + "Compliance OBJECT IDENTIFIER ::= { " + objIdentifier + " 19}\n");
            mib.Append(objIdentifier + "ComplianceGroups OBJECT IDENTIFIER ::={ " + objIdentifier + "Compliance 1}\n");

            // The MODULE-COMPLIANCE statement makes both groups defined below mandatory.
            mib.Append(objIdentifier + "FullCompliance MODULE-COMPLIANCE\n");
            mib.Append("    STATUS current\n");
            mib.Append("    DESCRIPTION \" The compliance statement for SNMPV2 entities which implement the SNMPV2 MIB. \"\n");
            mib.Append("    MODULE\n");
            mib.Append("        MANDATORY-GROUPS { " + objIdentifier + "GlobalGroup, " + objIdentifier + "NotificationGroup }\n");
            mib.Append("    ::= { " + objIdentifier + "Compliance 2 }\n\n");


            // The OBJECTS list of the global group is built from listOfObjectsForCompliance, with
            // objIdentifier prefixed to each entry.
            mib.Append(objIdentifier + "GlobalGroup OBJECT-GROUP\n");
            mib.Append("     OBJECTS{");
            // Every entry except the last is followed by ", ". The loop stops one short of Count,
            // and the last entry is written separately with the closing brace.
            for (int i = 0; i < listOfObjectsForCompliance.Count - 1; i++)
                mib.Append(objIdentifier + listOfObjectsForCompliance[i] + ", ");
            // Count minus one is always a valid index here, because the four global scalars are
            // always in the list. With an empty Description table and no Data, Config or Control
            // entries, the list still holds about twenty alarm, event and count names.
            mib.Append(objIdentifier + listOfObjectsForCompliance[listOfObjectsForCompliance.Count - 1] + "}\n");
            mib.Append("     STATUS       current\n");
            mib.Append("     DESCRIPTION  \"text\"\n");
            mib.Append("     ::= { " + objIdentifier + "ComplianceGroups 1 }\n\n");

            // This group lists only NotificationOfEvent, which must be defined in the
            // Notifications block above for the group to resolve.
            mib.Append(objIdentifier + "NotificationGroup NOTIFICATION-GROUP\n");
            mib.Append("     NOTIFICATIONS {" + objIdentifier + "NotificationOfEvent}\n");

            mib.Append("     STATUS       current\n");
            mib.Append("     DESCRIPTION  \"text\"\n");
            mib.Append("     ::= { " + objIdentifier + "ComplianceGroups 2 }\n\n");
            // Two blank lines separate this equipment's definitions from whatever the caller
            // appends next to the same builder.
            mib.Append("\n\n");

            #endregion
        }
    }
    #endregion
}
