/*
 * Answers SNMP get and get-next requests for one equipment's part of the OID tree. Both public
 * methods strip SNMPRelOid from the requested OID and read the remaining numeric components; the
 * first component picks a scalar or a table. SNMPGet maps those components to a typed
 * SnmpObjectCompas, read from the equipment's status and severity fields or from its description,
 * alarm, event, data, config and control tables, and returns null when nothing matches.
 * SNMPGetNextOid walks the same layout in a fixed order: four scalars, then the six tables in
 * turn, with SNMPGetNextEntry computing each step inside a table. An OID outside the local layout
 * goes to the first sub-equipment whose SNMPRelOid prefixes it, so requests travel down nested
 * equipments.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using ZalmeMex.Elements;
using ZalmeMex.Monitoring;
using ZalmeMex.SnmpLib;
using ZalmeMex.Inventory;
using ZalmeMex.Features.Inventory;
using static ZalmeMex.Elements.SomeEnum;
using SnmpagentObjTypes2 = ZalmeMex.Features.Snmp.SnmpagentObjTypes2;


namespace ZalmeMex.Equipments
{
    abstract public partial class Equipment:IDevice
    {
        #region snmp functions

        /// <summary>
        /// the snmp get
        /// 
        /// return the value of the requested oid
        /// 
        /// </summary>
        /// <param name="oid"></param>
        /// <returns></returns>
        public SnmpObjectCompas SNMPGet(string oid, int authID, ref SetValueCode statusOnGet)
        {

            //remove the rool oid

            string[] splitoid = oid.Remove(0, SNMPRelOid.Length).Split('.');

            // Every component after the prefix is parsed into this array. Each table uses the same
            // shape: Table.1.0 is the row count, Table.2.1.column.row is one cell, and
            // Table.3.id.0 is an element's value addressed by its id.
            uint[] newOid = new uint[splitoid.Length];

            // oid.Remove assumes the request starts with SNMPRelOid; an oid shorter than the
            // prefix makes Remove throw ArgumentOutOfRangeException before this loop runs.
            for(int i = 0 ; i < newOid.Length ; i++)
            {
                // A component that fails to parse is swallowed here and stays 0, so the lookup
                // goes on with a zero in that place. For example, a remainder "5.x.0" becomes {5,
                // 0, 0}.
                try
                {
                    // An empty component, such as the one produced by a leading or doubled dot,
                    // also throws inside this try and so becomes 0.
                    newOid[i] = UInt32.Parse(splitoid[i]);
                }
                catch
                {
                }
            }

            //if the oid is a table take the nextline oné

            if (newOid.Length > 1)
            {
                // Only first components up to EquipementControlTable need read permission for
                // authID. statusOnGet is written only on this denial; every other path leaves the
                // caller's value untouched, including a null "not found" result.
                if (newOid[0] <= (int)TableUniqueId.EquipementControlTable && !IsReadAllowed(authID))
                {
                    statusOnGet = SetValueCode.AccessDenied;
                    return null;
                }

                // Each case returns on a match or breaks. A break, or a first component with no
                // case, drops to the sub-equipment search below.
                switch (newOid[0])
                {
                    //------------- description -------------------
                    case (int)TableUniqueId.EquipementStatus:
                        // Scalars answer only at instance 0, for example Status.0. Any other
                        // second component, and any extra components after it, are ignored here
                        // and fall through.
                        if (newOid[1] == 0)
                        {
                            return new SnmpObjectCompas(SomeEnum.StatusToString(Status), SnmpagentObjTypes2.OtOctetString);
                        }
                        break;

                    case (int)TableUniqueId.EquipementAlarmSeverityType:
                        if (newOid[1] == 0)
                        {
                            return new SnmpObjectCompas(SomeEnum.SeverityTypeToString(MyAlarmSeverityType), SnmpagentObjTypes2.OtOctetString);
                        }
                        break;

                    case (int)TableUniqueId.EquipementAlarmSeverityLevel:
                        if (newOid[1] == 0)
                        {
                            // The level is formatted with the application's culture, while the
                            // total severity below is the enum's integer value formatted
                            // invariantly.
                            return new SnmpObjectCompas(MyAlarmSeverityLevel.ToString(CompasStaticVars.TheCultureInfo), SnmpagentObjTypes2.OtInteger);
                        }
                        break;

                    case (int)TableUniqueId.EquipementTotalAlarmSeverityType:
                        if (newOid[1] == 0)
                        {
                            return new SnmpObjectCompas(((int)MyAlarmSeverityType).ToString(CultureInfo.InvariantCulture), SnmpagentObjTypes2.OtInteger);
                        }
                        break;

                    //------------- DESCRIPTION -------------
                    case (int)TableUniqueId.EquipementDescriptionTable:
                        // Three components can only be the row-count node .1.0; five are a cell;
                        // four are a lookup by element id.
                        if (newOid.Length == 3)
                        {
                            if (newOid[1] == 1 && newOid[2] == 0)
                            {
                                return new SnmpObjectCompas(TableDescription.Count.ToString(CompasStaticVars.TheCultureInfo), SnmpagentObjTypes2.OtInteger);
                            }
                        }
                        else if (newOid.Length == 5)
                        {
                            // The row is 1-based and must lie in 1..Count. For example, with 3
                            // descriptions, Table.2.1.2.3 reads the Name of List[2], while row 0
                            // or row 4 matches nothing.
                            if (newOid[4] > 0 && newOid[4] <= TableDescription.Count && newOid[1] == 2 && newOid[2] == 1)
                            {
                                if (newOid[3] == 1)
                                {
                                    // Rows map to list positions by subtracting one. The bounds
                                    // check above keeps the index inside the list.
                                    return new SnmpObjectCompas(TableDescription.List[(int)newOid[4] - 1].Id.ToString(CompasStaticVars.TheCultureInfo), SnmpagentObjTypes2.OtInteger);
                                }
                                else if (newOid[3] == 2)
                                {
                                    return new SnmpObjectCompas(TableDescription.List[(int)newOid[4] - 1].Name.ToString(CompasStaticVars.TheCultureInfo), SnmpagentObjTypes2.OtOctetString);
                                }
                                else if (newOid[3] == 3)
                                {
                                    // The value column goes through GetIfLicenceIsOk with the
                                    // global license, so the text returned depends on that
                                    // license, not only on the stored value.
                                    return new SnmpObjectCompas(TableDescription.List[(int)newOid[4] - 1].GetIfLicenceIsOk(CompasMonitoringGlobals.MyLicense), SnmpagentObjTypes2.OtOctetString);
                                }
                                else if (newOid[3] == 4)
                                {
                                    // Column 4 is a constant "1" for every row; the alarm, event,
                                    // data, config and control tables follow the same pattern in
                                    // their last column.
                                    return new SnmpObjectCompas("1", SnmpagentObjTypes2.OtOctetString);
                                }
                            }
                        }
                        else if ((newOid.Length == 4) && (newOid[1] == 3) && (newOid[3] == 0) && TableDescription.Contains(newOid[2])) //cas d'une tentative d'acces a la valeur d'un element connaissant son id 2000
                        {
                            // Addressing by id: Contains has just confirmed that the third
                            // component is present, and the same uint is then used to index the
                            // table.
                            return new SnmpObjectCompas(TableDescription[newOid[2]].GetIfLicenceIsOk(CompasMonitoringGlobals.MyLicense), SnmpagentObjTypes2.OtOctetString);
                        }
                        break;

                    //------------- ALARM -------------
                    case (int)TableUniqueId.EquipementAlarmTable:
                        if (newOid.Length == 3)
                        {
                            if (newOid[1] == 1 && newOid[2] == 0)
                            {
                                return new SnmpObjectCompas(TableAlarm.Count.ToString(CompasStaticVars.TheCultureInfo), SnmpagentObjTypes2.OtInteger);
                            }
                            else if (newOid[1] == 3 && newOid[2] == 0)
                            {
                                // Besides the row count, the alarm table exposes a second scalar
                                // at .3.0, whose text is built by GetSNMPAlarmBitVector.
                                return new SnmpObjectCompas(GetSNMPAlarmBitVector(), SnmpagentObjTypes2.OtOctetString);
                            }
                        }
                        else if (newOid.Length == 5)
                        {
                            if (newOid[4] > 0 && newOid[4] <= TableAlarm.Count && newOid[1] == 2 && newOid[2] == 1)
                            {
                                if (newOid[3] == 1)
                                {
                                    return new SnmpObjectCompas(TableAlarm[(int)newOid[4] - 1].Id.ToString(CompasStaticVars.TheCultureInfo), SnmpagentObjTypes2.OtInteger);
                                }
                                else if (newOid[3] == 2)
                                {
                                    return new SnmpObjectCompas(TableAlarm[(int)newOid[4] - 1].Name, SnmpagentObjTypes2.OtOctetString);
                                }
                                else if (newOid[3] == 3)
                                {
                                    // The on/off state is reported as the string "1" or "0", not
                                    // as an SNMP integer.
                                    if (TableAlarm[(int)newOid[4] - 1].IsOn)
                                    {
                                        return new SnmpObjectCompas("1", SnmpagentObjTypes2.OtOctetString);
                                    }
                                    else
                                    {
                                        return new SnmpObjectCompas("0", SnmpagentObjTypes2.OtOctetString);
                                    }
                                }
                                else if (newOid[3] == 4)
                                {
                                    return new SnmpObjectCompas(TableAlarm[(int)newOid[4] - 1].SeverityType.ToString(), SnmpagentObjTypes2.OtOctetString);
                                }
                                else if (newOid[3] == 5)
                                {
                                    return new SnmpObjectCompas(TableAlarm[(int)newOid[4] - 1].SeverityLevel.ToString(CompasStaticVars.TheCultureInfo), SnmpagentObjTypes2.OtInteger);
                                }
                                else if (newOid[3] == 6)
                                {
                                    // A time still equal to new DateTime(0), which is zero ticks,
                                    // is reported as an empty string instead of a formatted date.
                                    if (TableAlarm[(int)newOid[4] - 1].StartTime == new DateTime(0))
                                    {
                                        return new SnmpObjectCompas("", SnmpagentObjTypes2.OtOctetString);
                                    }
                                    else
                                    {
                                        return new SnmpObjectCompas(TableAlarm[(int)newOid[4] - 1].StartTime.ToString(CompasStaticVars.TheCultureInfo), SnmpagentObjTypes2.OtOctetString);
                                    }
                                }
                                else if (newOid[3] == 7)
                                {
                                    // The stop time follows the same rule: an unset stop time
                                    // gives an empty string.
                                    if (TableAlarm[(int)newOid[4] - 1].StopTime == new DateTime(0))
                                    {
                                        return new SnmpObjectCompas("", SnmpagentObjTypes2.OtOctetString);
                                    }
                                    else
                                    {
                                        return new SnmpObjectCompas(TableAlarm[(int)newOid[4] - 1].StopTime.ToString(CompasStaticVars.TheCultureInfo), SnmpagentObjTypes2.OtOctetString);
                                    }
                                }
                                else if (newOid[3] == 8)
                                {
                                    // Column 8 is the alarm table's last column, matching the
                                    // entrySize of 8 that SNMPGetNextOid passes for this table.
                                    return new SnmpObjectCompas("1", SnmpagentObjTypes2.OtOctetString);
                                }
                            }
                        }
                        break;

                    //------------- EVENT -------------
                    case (int)TableUniqueId.EquipementEventTable:
                        if (newOid.Length == 3)
                        {
                            if (newOid[1] == 1 && newOid[2] == 0)
                            {
                                return new SnmpObjectCompas(TableEvent.Count.ToString(CompasStaticVars.TheCultureInfo), SnmpagentObjTypes2.OtInteger);
                            }
                        }
                        else if (newOid.Length == 5)
                        {
                            if (newOid[4] > 0 && newOid[4] <= TableEvent.Count && newOid[1] == 2 && newOid[2] == 1)
                            {
                                // The index and the entry are worked out once, after the bounds
                                // check, and shared by all seven event columns.
                                int eventIndex = ((int)newOid[4]) - 1;
                                ElementEvent myEvent = TableEvent.List[eventIndex];
                                if (newOid[3] == 1)
                                {
                                    // Column 1 returns the zero-based list index, so row 1 reports
                                    // "0". It does not report the OID row number.
                                    return new SnmpObjectCompas(eventIndex.ToString(CompasStaticVars.TheCultureInfo), SnmpagentObjTypes2.OtInteger);
                                }
                                else if (newOid[3] == 2)
                                {
                                    return new SnmpObjectCompas(myEvent.Id.ToString(CompasStaticVars.TheCultureInfo), SnmpagentObjTypes2.OtOctetString);
                                }
                                else if (newOid[3] == 3)
                                {
                                    return new SnmpObjectCompas(myEvent.Name, SnmpagentObjTypes2.OtOctetString);
                                }
                                else if (newOid[3] == 4)
                                {
                                    return new SnmpObjectCompas(myEvent.Time.ToString(CompasStaticVars.TheCultureInfo), SnmpagentObjTypes2.OtOctetString);
                                }
                                else if (newOid[3] == 5)
                                {
                                    return new SnmpObjectCompas(SomeEnum.SeverityTypeToString(myEvent.TheEventSeverityType), SnmpagentObjTypes2.OtOctetString);
                                }
                                else if (newOid[3] == 6)
                                {
                                    return new SnmpObjectCompas(myEvent.TheEventSeverityLevel.ToString(CompasStaticVars.TheCultureInfo), SnmpagentObjTypes2.OtOctetString);
                                }
                                else if (newOid[3] == 7)
                                {
                                    return new SnmpObjectCompas("1", SnmpagentObjTypes2.OtOctetString);
                                }
                            }
                        }
                        break;

                    //------------- DATA -------------
                    case (int)TableUniqueId.EquipementDataTable:
                        if (newOid.Length == 3)
                        {
                            if (newOid[1] == 1 && newOid[2] == 0)
                            {
                                return new SnmpObjectCompas(TableData.Count.ToString(CompasStaticVars.TheCultureInfo), SnmpagentObjTypes2.OtInteger);
                            }
                        }
                        else if (newOid.Length == 5)
                        {
                            if (newOid[4] > 0 && newOid[4] <= TableData.Count && newOid[1] == 2 && newOid[2] == 1)
                            {
                                if (newOid[3] == 1)
                                {
                                    return new SnmpObjectCompas(TableData[(int)newOid[4] - 1].Id.ToString(CompasStaticVars.TheCultureInfo), SnmpagentObjTypes2.OtInteger);
                                }
                                else if (newOid[3] == 2)
                                {
                                    return new SnmpObjectCompas(TableData[(int)newOid[4] - 1].Name, SnmpagentObjTypes2.OtOctetString);
                                }
                                else if (newOid[3] == 3)
                                {
                                    return new SnmpObjectCompas(TableData[(int)newOid[4] - 1].GetIfLicenceIsOk(CompasMonitoringGlobals.MyLicense), SnmpagentObjTypes2.OtOctetString);
                                }
                                else if (newOid[3] == 4)
                                {
                                    return new SnmpObjectCompas("1", SnmpagentObjTypes2.OtOctetString);
                                }
                            }
                        }
                        else if (newOid.Length == 4 && newOid[1] == 3 && newOid[3] == 0 && TableData.Contains(newOid[2])) //cas d'une tentative d'acces a la valeur d'un element connaissant son id 2000
                        {
                            // In the id lookup, a null from GetObject gives an empty octet string;
                            // otherwise the license-checked value is returned.
                            var type = TableData[newOid[2]].GetObject();
                            if (type == null)
                                return new SnmpObjectCompas("", SnmpagentObjTypes2.OtOctetString);
                            if (type == typeof (System.Single))
                            {
                                return new SnmpObjectCompas(Convert.ToInt32((float)type).ToString(CompasStaticVars.TheCultureInfo), SnmpagentObjTypes2.OtInteger);
                            }
                            return new SnmpObjectCompas(TableData[newOid[2]].GetIfLicenceIsOk(CompasMonitoringGlobals.MyLicense), SnmpagentObjTypes2.OtOctetString);
                        }
                        break;

                    //------------- CONFIG -------------
                    case (int)TableUniqueId.EquipementConfigTable:
                        if (newOid.Length == 3)
                        {
                            if (newOid[1] == 1 && newOid[2] == 0)
                            {
                                return new SnmpObjectCompas(TableConfig.Count.ToString(CompasStaticVars.TheCultureInfo), SnmpagentObjTypes2.OtInteger);
                            }
                        }
                        else if (newOid.Length == 5)
                        {
                            if (newOid[4] > 0 && newOid[4] <= TableConfig.Count && newOid[1] == 2 && newOid[2] == 1)
                            {
                                if (newOid[3] == 1)
                                {
                                    return new SnmpObjectCompas(TableConfig[(int)newOid[4] - 1].Id.ToString(CompasStaticVars.TheCultureInfo), SnmpagentObjTypes2.OtInteger);
                                }
                                else if (newOid[3] == 2)
                                {
                                    return new SnmpObjectCompas(TableConfig[(int)newOid[4] - 1].Name, SnmpagentObjTypes2.OtOctetString);
                                }
                                else if (newOid[3] == 3)
                                {
                                    // Config values are read through Get(), without the license
                                    // check that the description and data tables apply.
                                    return new SnmpObjectCompas(TableConfig[(int)newOid[4] - 1].Get(), SnmpagentObjTypes2.OtOctetString);
                                }
                                else if (newOid[3] == 4)
                                {
                                    return new SnmpObjectCompas("1", SnmpagentObjTypes2.OtOctetString);
                                }
                            }
                        }
                        else if ((newOid.Length == 4) && (newOid[1] == 3) && (newOid[3] == 0) && TableConfig.Contains(newOid[2])) //cas d'une tentative d'acces a la valeur d'un element connaissant son id 2000
                        {
                            return new SnmpObjectCompas(TableConfig[newOid[2]].Get(), SnmpagentObjTypes2.OtOctetString);
                        }
                        break;


                    //------------- control -------------
                    case (int)TableUniqueId.EquipementControlTable:
                        if (newOid.Length == 3)
                        {
                            if (newOid[1] == 1 && newOid[2] == 0)
                            {
                                return new SnmpObjectCompas(TableControl.Count.ToString(CompasStaticVars.TheCultureInfo), SnmpagentObjTypes2.OtInteger);
                            }
                        }
                        else if (newOid.Length == 5)
                        {
                            if (newOid[4] > 0 && newOid[4] <= TableControl.Count && newOid[1] == 2 && newOid[2] == 1)
                            {
                                if (newOid[3] == 1)
                                {
                                    return new SnmpObjectCompas(TableControl[(int)newOid[4] - 1].Id.ToString(CompasStaticVars.TheCultureInfo), SnmpagentObjTypes2.OtInteger);
                                }
                                else if (newOid[3] == 2)
                                {
                                    return new SnmpObjectCompas(TableControl[(int)newOid[4] - 1].Name, SnmpagentObjTypes2.OtOctetString);
                                }
                                else if (newOid[3] == 3)
                                {
                                    // Control entries have no readable value: column 3 and the id
                                    // lookup both always answer "0".
                                    return new SnmpObjectCompas("0", SnmpagentObjTypes2.OtOctetString);
                                }
                                else if (newOid[3] == 4)
                                {
                                    return new SnmpObjectCompas("1", SnmpagentObjTypes2.OtOctetString);
                                }
                            }
                        }
                        else if ((newOid.Length == 4) && (newOid[1] == 3) && (newOid[3] == 0) && TableControl.Contains(newOid[2])) //cas d'une tentative d'acces a la valeur d'un element connaissant son id 2000
                        {
                            // This returns only for ids that Contains finds in TableControl; an
                            // unknown id breaks out to the sub-equipment search.
                            return new SnmpObjectCompas("0", SnmpagentObjTypes2.OtOctetString);
                        }
                        break;
                }

                //if the oid is not concerned inside this object = transmit request to the sub elements
                for (int i = 0 ; i < ListOfSubEquipment.Count ; i++)
                {
                    // Only sub-equipments whose MyLevel is below 5 are searched, and the first one
                    // whose prefix matches gets the full, unstripped oid. The loop runs only when
                    // there are at least two components.
                    if (oid.StartsWith(ListOfSubEquipment[i].SNMPRelOid) && ListOfSubEquipment[i].MyLevel < 5)
                    {
                        // The sub-equipment parses the oid against its own SNMPRelOid, and its
                        // result and statusOnGet come back unchanged.
                        return ListOfSubEquipment[i].SNMPGet(oid, authID, ref statusOnGet);
                    }
                }
            }
            // Null means "no such object", both for unmatched OIDs and for OIDs with fewer than
            // two components after the prefix.
            return null;
        }


        /// <summary>
        /// function to do first step of getnext Value
        /// </summary>
        /// <param name="baseOid"></param>
        /// <param name="nextbaseOid"></param>
        /// <param name="tableSize"></param>
        /// <param name="entrySize"></param>
        /// <param name="array"></param>
        /// <returns></returns>
        private string SNMPGetNextEntry(int baseOid, int nextbaseOid, int tableSize, int entrySize, uint[] array, bool listExist)
        {
            // array[0] is the table id and is taken to equal baseOid. With two or fewer components
            // there is nothing to step within, so control falls to the final return.
            if (array.Length > 2)
            {
                // From the row-count node the walk enters the table at column 1, row 1, or skips
                // to the next step when the table is empty.
                if (array[1] == 1 && array[2] == 0) //1.0 : aller au premier elmt de la category
                {
                    if (tableSize > 0)
                    {
                        // All results are relative to SNMPRelOid; the caller adds the prefix back.
                        return baseOid + ".2.1.1.1";
                    }
                    else
                    {
                        // A zero nextbaseOid marks the last table. The walk then descends into the
                        // first sub-equipment, and its relative path is made by stripping this
                        // equipment's prefix from the sub's full OID.
                        if (nextbaseOid == 0)
                        {
                            // If no sub-equipment qualifies, the code falls out of this chain to
                            // the final return, which gives null because nextbaseOid is 0.
                            if (ListOfSubEquipment.Count > 0 && ListOfSubEquipment[0].MyLevel < 3) return ListOfSubEquipment[0].SNMPRelOid.Remove(0, SNMPRelOid.Length) + "1.0";
                        }
                        else
                            return (nextbaseOid) + ".1.0";
                    }
                }
                else if (array.Length == 2 || array.Length == 3 || array.Length == 4) //incomplete = someone try to get a category table value from the not activable value part
                {
                    // Only three or four components reach here, since the outer test already needs
                    // more than two. Three components, other than .1.0, jump to the first cell,
                    // and four components handle the id lookup or a partial cell address.
                    if (array.Length == 4)
                    {
                        // For .3.id.0 the next OID is the next id in the table's ListOfKeys order.
                        // Alarm and event tables give no key list, so they always move on to the
                        // next step.
                        if (array[1] == 3)  //someone try to get a category table value from the activable value part
                        {
                            List<uint> myKeys = null;
                            if (baseOid == (int)TableUniqueId.EquipementDescriptionTable) myKeys = TableDescription.ListOfKeys;
                            else if (baseOid == (int)TableUniqueId.EquipementDataTable) myKeys = TableData.ListOfKeys;
                            else if (baseOid == (int)TableUniqueId.EquipementConfigTable) myKeys = TableConfig.ListOfKeys;
                            else if (baseOid == (int)TableUniqueId.EquipementControlTable) myKeys = TableControl.ListOfKeys;

                            // -1 stands for "id not found"; together with a null key list it sends
                            // the walk out of the id part.
                            int descIndex = -1;
                            if (myKeys != null)
                            {
                                //for list of equipment refresh with index of prev equipment descrition list
                                descIndex = myKeys.IndexOf(array[2]);
                            }
                            // The key list must hold an element after the current one. For
                            // example, with keys {10, 20}, Table.3.10.0 leads to Table.3.20.0, and
                            // Table.3.20.0 leaves the table.
                            if (myKeys != null && descIndex != -1 && myKeys.Count > descIndex + 1)
                            {
                                return array[0] + "." + array[1] + "." + myKeys[descIndex + 1] + ".0";
                            }
                            else
                            {
                                if (nextbaseOid == 0)
                                {
                                    // When sub-equipments exist, the first one is entered only if
                                    // its MyLevel is below 3; otherwise "" is returned. With no
                                    // sub-equipments the code reaches the final return, which
                                    // gives null.
                                    if (ListOfSubEquipment.Count > 0)
                                        if (ListOfSubEquipment[0].MyLevel < 3) return ListOfSubEquipment[0].SNMPRelOid.Remove(0, SNMPRelOid.Length) + "1.0";
                                        else return "";
                                }
                                else
                                {
                                    return (nextbaseOid) + ".1.0";
                                }
                            }
                        }
                        else
                        {
                            // A four-component address such as Table.2.1.c is completed to the
                            // first row of column c. An empty table moves to the next table, or
                            // gives null after the last one.
                            if (tableSize > 0)
                            {
                                return baseOid + ".2.1." + array[3] + ".1";
                            }
                            else
                            {
                                if (nextbaseOid != 0)
                                    return (nextbaseOid) + ".1.0";
                                else
                                    return null;
                            }
                        }
                    }
                    else
                        return baseOid + ".2.1.1.1";
                }
                else if (array.Length == 5 && array[1] == 2 && array[2] == 1 && array[3] > 0 && array[3] <= entrySize)
                {
                    // A row below tableSize steps down the same column. The walk is column-major,
                    // so all rows of column 1 come before column 2. For example, with 2 alarms,
                    // Alarm.2.1.3.1 leads to Alarm.2.1.3.2.
                    if (tableSize > array[4])
                    {
                        return array[0] + "." + array[1] + "." + array[2] + "." + array[3] + "." + (array[4] + 1);
                    }
                    else if (array[3] == entrySize)
                    {
                        // After the last row of the last column, tables with an id list continue
                        // into their .3.id.0 part. Alarm and event tables go straight to the next
                        // table.
                        if (listExist && tableSize > 0)
                        {
                            string lastInTable = "1";
                            // The id part is entered at the first key in ListOfKeys, whatever the
                            // variable name says. The default "1" remains only if baseOid matches
                            // none of the four tables.
                            if (baseOid == (int)TableUniqueId.EquipementDescriptionTable) lastInTable = TableDescription.ListOfKeys[0] + "";
                            else if (baseOid == (int)TableUniqueId.EquipementDataTable) lastInTable = TableData.ListOfKeys[0] + "";
                            else if (baseOid == (int)TableUniqueId.EquipementConfigTable) lastInTable = TableConfig.ListOfKeys[0] + "";
                            else if (baseOid == (int)TableUniqueId.EquipementControlTable) lastInTable = TableControl.ListOfKeys[0] + "";

                            // For example, a data table whose first key is 7 continues to
                            // Data.3.7.0, and from there the id branch above steps through the
                            // remaining keys.
                            return baseOid + ".3." + lastInTable + ".0"; 
                        }
                        else
                        {
                            if (nextbaseOid == 0)
                            {
                                // This descent uses the sub-equipment's full SNMPRelOid without
                                // stripping this equipment's prefix, and applies MyLevel below 2.
                                // The other descents in this method strip the prefix and use
                                // MyLevel below 3.
                                if (ListOfSubEquipment.Count > 0)
                                    if (ListOfSubEquipment[0].MyLevel < 2) return ListOfSubEquipment[0].SNMPRelOid + "1.0";
                                    else return "";
                            }
                            else
                                return (nextbaseOid) + ".1.0";
                        }
                    }
                    else
                    {
                        // After the last row of any column except the last, the walk moves to row
                        // 1 of the next column. For example, Event.2.1.3.4 leads to Event.2.1.4.1.
                        return array[0] + "." + array[1] + "." + array[2] + "." + (array[3] + 1) + ".1";
                    }
                }
            }
            // No successor inside this table: the walk goes on at the next table's count, or null
            // after the last table.
            return nextbaseOid != 0 ? nextbaseOid + ".1.0" : null;
        }


        /// <summary>
        /// function to tell the next oid available for getnext funtion (manage all the tree search inside the derived objects)
        /// make search in equipement description, then in activable data(event, perf,..) using provisored function
        /// </summary>
        /// <param name="oid"></param>
        /// <returns></returns>
        public string SNMPGetNextOid(string oid)
        {
            if (oid.EndsWith("21.1.15.3.902.0"))
                GC.KeepAlive(oid);
            //remove the rool oid
            string[] OldSplitOid = oid.Remove(0, SNMPRelOid.Length).Split('.');

            // Unlike SNMPGet, this parse has no try/catch: a component that is not a valid
            // unsigned integer, empty components included, throws out of UInt32.Parse to the
            // caller.
            uint[] OldNewOid = new uint[OldSplitOid.Length];
            for(int i = 0 ; i < OldNewOid.Length ; i++)
            {
                OldNewOid[i] = UInt32.Parse(OldSplitOid[i]);
            }

            // This holds the relative step returned by SNMPGetNextEntry before the prefix is added
            // back.
            string returnNewOid = null;




            //if the oid is a table take the nextline oné
            
            if (OldNewOid.Length > 1)
            {
                // Each case returns, so only first components outside these ten ids reach the
                // sub-equipment loop. No read permission is checked on this path.
                switch (OldNewOid[0])
                {
                    //------------- description -------------------
                    case (int)TableUniqueId.EquipementStatus:
                        if (OldNewOid[1] == 0)
                        {
                            // The scalars form a fixed chain, Status.0 to AlarmSeverityType.0 to
                            // AlarmSeverityLevel.0 to TotalAlarmSeverityType.0. A scalar address
                            // not ending in .0 falls through to the sub-equipment search.
                            return SNMPRelOid + (int)TableUniqueId.EquipementAlarmSeverityType + ".0";
                        }
                        break;

                    case (int)TableUniqueId.EquipementAlarmSeverityType:
                        if (OldNewOid[1] == 0)
                        {
                            return SNMPRelOid + (int)TableUniqueId.EquipementAlarmSeverityLevel + ".0";
                        }
                        break;

                    case (int)TableUniqueId.EquipementAlarmSeverityLevel:
                        if (OldNewOid[1] == 0)
                        {
                            return SNMPRelOid + (int)TableUniqueId.EquipementTotalAlarmSeverityType + ".0";
                        }
                        break;

                    case (int)TableUniqueId.EquipementTotalAlarmSeverityType:
                        if (OldNewOid[1] == 0)
                        {
                            // The last scalar hands over to the description table's row-count
                            // node, where the table walk begins.
                            return SNMPRelOid + (int)TableUniqueId.EquipementDescriptionTable + ".1.0";
                        }
                        break;



                    //------------- DESCRIPTION -------------
                    case (int)TableUniqueId.EquipementDescriptionTable:

                        //get the next increment of the oid.
                        returnNewOid = SNMPGetNextEntry((int)TableUniqueId.EquipementDescriptionTable, (int)TableUniqueId.EquipementAlarmTable, TableDescription.Count, 4, OldNewOid, true);

                        // The column count of 4 passed above matches the four description columns
                        // that SNMPGet serves. A null step concatenates as an empty string, so the
                        // result is then SNMPRelOid alone.
                        return SNMPRelOid + returnNewOid;



                    //------------- ALARM -------------
                    case (int)TableUniqueId.EquipementAlarmTable:

                        //get the next increment of the oid.
                        returnNewOid = SNMPGetNextEntry((int)TableUniqueId.EquipementAlarmTable, (int)TableUniqueId.EquipementEventTable, TableAlarm.Count, 8, OldNewOid, false);

                        // Alarm passes 8 columns and no id list, so after its last cell the walk
                        // jumps to the event table's row-count node.
                        return SNMPRelOid + returnNewOid;



                    //------------- EVENT -------------
                    case (int)TableUniqueId.EquipementEventTable:

                        //get the next increment of the oid.
                        returnNewOid = SNMPGetNextEntry((int)TableUniqueId.EquipementEventTable, (int)TableUniqueId.EquipementDataTable, TableEvent.Count, 7, OldNewOid, false);

                        // Event passes 7 columns and also has no id list, so it continues to the
                        // data table's count.
                        return SNMPRelOid + returnNewOid;



                    //------------- DATA -------------
                    case (int)TableUniqueId.EquipementDataTable:

                        //get the next increment of the oid.
                        returnNewOid = SNMPGetNextEntry((int)TableUniqueId.EquipementDataTable, (int)TableUniqueId.EquipementConfigTable, TableData.Count, 4, OldNewOid, true);

                        // Data, config and control pass true, so after their cells the walk
                        // continues through their .3.id.0 values.
                        return SNMPRelOid + returnNewOid;


                    //------------- CONFIG -------------
                    case (int)TableUniqueId.EquipementConfigTable:

                        //get the next increment of the oid.
                        returnNewOid = SNMPGetNextEntry((int)TableUniqueId.EquipementConfigTable, (int)TableUniqueId.EquipementControlTable, TableConfig.Count, 4, OldNewOid, true);

                        // Config hands over to the control table, which is the last table of this
                        // equipment.
                        return SNMPRelOid + returnNewOid;


                    //------------- CONTROLS -------------
                    case (int)TableUniqueId.EquipementControlTable:

                        //get the next increment of the oid.
                        returnNewOid = SNMPGetNextEntry((int)TableUniqueId.EquipementControlTable, 0, TableControl.Count, 4, OldNewOid, true);

                        // Control is the last table, so a null or empty step means this equipment
                        // has nothing left in its own tables. The prefix is added only to a real
                        // step.
                        if (!String.IsNullOrEmpty(returnNewOid))
                        {
                            return SNMPRelOid + returnNewOid;
                        }

                        // "" is the signal, used throughout this method, that a subtree is
                        // exhausted. The parent's loop below reads it to move to the next sibling.
                        return "";
                }


                //the oid is not concerned inside this object
                for (int i = 0 ; i < ListOfSubEquipment.Count ; i++)
                {
                    // Get-next descends only into sub-equipments whose MyLevel is below 4, a
                    // tighter limit than the 5 used by SNMPGet.
                    if (oid.StartsWith(ListOfSubEquipment[i].SNMPRelOid) && ListOfSubEquipment[i].MyLevel < 4)
                    {
                        //find next
                        string returnedNextoid = ListOfSubEquipment[i].SNMPGetNextOid(oid);

                        // A non-empty answer from the sub-equipment is already a full OID and is
                        // passed back as it is.
                        if (returnedNextoid != "")
                        {
                            return returnedNextoid;
                        }
                        else if (i < ListOfSubEquipment.Count - 1)
                        {
                            // When the matching sub-equipment is exhausted, the walk enters the
                            // next sibling at its first node, SNMPRelOid + "1.0".
                            return ListOfSubEquipment[i + 1].SNMPRelOid + "1.0";
                        }
                        else
                        {
                            // After the last sibling the whole level is exhausted, and "" tells
                            // this equipment's own caller to move on.
                            return "";
                        }
                    }
                }
            }
            // "" is also returned for OIDs with fewer than two components and for OIDs that no
            // sub-equipment prefix matches.
            return "";
        }


        #endregion snmp functions
    }
}
