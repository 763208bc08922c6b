/*
 * Builds an HTML summary email of a site's state and sends it over SMTP. SendSummary checks the
 * mailer settings, has GenerateEmail write a style block and four sections (site summary values,
 * equipment in alarm, active alarms, last events) into one StringBuilder, then passes the text to
 * SendMessage. The alarm helpers walk the equipment tree recursively and lock each equipment's
 * alarm table while reading it. The two alarm section builders emit a plain-text placeholder
 * instead of a table when no rows come back. GetStringBuilderForCompas instead lists events
 * flagged for mail and clears those flags, so each call consumes the pending events.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

using ZalmeMex.Collections;
using ZalmeMex.Elements;
using ZalmeMex.Equipments;
using ZalmeMex.Monitoring;
using ZalmeMex.WebSrv.Content;
using System.Net.Mail;
using ZalmeMex.Helpers;
using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.Collections;

#endregion

namespace ZalmeMex.Mailer
{
    using CStr = ZalmeMex.Strings.CStr;

    public class CompasMailer
    {
        /// <summary>
        /// Returns InvalidData without building anything when the mailer settings are not valid,
        /// CommandExecuted only when SendMessage reports success, and CommandError otherwise.
        /// Because SendMessage catches its own exceptions and returns false, the catch here mainly
        /// covers failures while building the body.
        /// </summary>
        public static SetValueCode SendSummary(CompasGlobals compasGlobals)
        {
            if(!compasGlobals.MailerInfo.Valid)
            {
                return SetValueCode.InvalidData;
            }

            try
            {
                StringBuilder strb = new StringBuilder();

                GenerateEmail(compasGlobals, strb);
                

                bool success = SendMessage("Comp@s - Summary", strb, compasGlobals.MailerInfo);

                if(success)
                {
                    compasGlobals.Debug.DebugStringsEmail.AddString("Mail Sent");
                    return ZalmeMex.Elements.SomeEnum.SetValueCode.CommandExecuted;
                }
                else
                {
                    compasGlobals.Debug.DebugStringsEmail.AddString("Mail NOT Sent");
                }
            }
            catch (Exception e)
            {
                compasGlobals.Debug.DebugStringsEmail.AddString("Mail NOT Sent : " + e.Message);
            }

            return ZalmeMex.Elements.SomeEnum.SetValueCode.CommandError;
        }

        public const string TableStyle = "";

        /// <summary>
        /// Has a side effect: AddEventToHtml clears the MustBeSentByMail flags it reports. A second
        /// call with no new flags returns only the "Events&lt;br&gt;" and "End Events&lt;br&gt;"
        /// markers for each equipment in the tree.
        /// </summary>
        public static StringBuilder GetStringBuilderForCompas(CompasGlobals compasGlobals)
        {
            var strb = new StringBuilder();

            AddEventToHtml(compasGlobals.Site, strb, true);

            return strb;
        }

        /// <summary>
        /// Produces a single row whose cells are the given strings, in list order and appended
        /// unchanged; an empty list yields "&lt;tr&gt;&lt;/tr&gt;".
        /// </summary>
        public static void AppendTr(List<string> tds, ref StringBuilder strb)
        {
            strb.Append("<tr>");
            foreach(var td in tds)
            {
                strb.Append("<td>" + td + "</td>");
            }
            strb.Append("</tr>");
        }

        /// <summary>
        /// Writes one two-column row (name, bold value) per configured ID, description IDs first
        /// and then data IDs, in the order of the display lists. IDs that are absent from their
        /// table are skipped without any row.
        /// </summary>
        public static void AppendSiteSummaryInfo(CompasGlobals compasGlobals, StringBuilder html)
        {

            Site site = compasGlobals.Site;

            html.Append("<table class=\"table table-condensed table-responsive\">");
            html.Append("<tbody>");

            lock (site.TableDescription)
            {
                foreach(uint descId in site.DescriptionIdsToDisplayInSummary)
                {
                    if (site.TableDescription.Contains(descId))
                    {
                        ElementDescription ed = site.TableDescription[descId];
                        html.Append("<tr>");
                        html.Append("<td>" + ed.NamePtr.Str + "</td>");
                        html.Append("<td><b>" + ed.Get() + "</b></td>");
                        html.Append("</tr>");
                    }
                }

                // This lock is taken while TableDescription is still held, so the order is
                // description table, then data table; code elsewhere taking both in the opposite
                // order could deadlock.
                lock (site.TableData)
                {
                    foreach (uint dataId in site.DataIdsToDisplayInSummary)
                    {
                        if (site.TableData.Contains(dataId))
                        {
                            ElementData ed = site.TableData[dataId];
                            html.Append("<tr>");
                            html.Append("<td>" + ed.NamePtr.Str + "</td>");
                            // The data value comes from GetIfLicenceIsOk with the current license,
                            // followed by a space and the unit text.
                            html.Append("<td><b>" + ed.GetIfLicenceIsOk(compasGlobals.MyLicense) + " " + UnitToString(ed.Unit) + "</b></td>");
                            html.Append("</tr>");
                        }
                    }
                }
            }

            html.Append("</tbody></table>");
        }

        public static void GenerateEmail(CompasGlobals compasGlobals, StringBuilder strb)
        {
            // The style block comes first so its rules cover every table that follows; the th and
            // td colours give each section's header and cells their look.
            strb.Append("<style>"
                + "table{border-collapse:collapse;}"
                + " table, th, td {"
                    + " border: 1px solid black;"
                    + " padding-right:10px;"
                    + " padding-left:10px;"
                    + "} "
                    + "h3{color:#5D7B9D;} "
                    + " td{background-color:#F7F6F3;} "
                    + " th{background-color:#5D7B9D; color:white;} </style>");
            
            strb.Append("<h3>Site Information</h3>");
            AppendSiteSummaryInfo(compasGlobals, strb);

            strb.Append("<h3>Equipments In Alarm</h3>");
            // All three tree sections start at the site and use the fixed language code "EN" for
            // translations.
            strb.Append(AppendtTableOfAllEquipmentInAlarm(compasGlobals.Site, "EN"));

            strb.Append("<h3>Active Alarms</h3>");
            strb.Append(AppendtTableOfAllActiveAlarms(compasGlobals.Site, "EN"));

            strb.Append("<h3>Last Events</h3>");
            strb.Append(AppendTableOfLastEvents(compasGlobals.Site, "EN"));
        }

        public static string Head(string h)
        {
            return "<th>" + h + "</th>";
        }

        /// <summary>
        /// Header and table tags are written only when at least one active alarm exists anywhere in
        /// the tree. Otherwise the section is the text "No Active Alarm", because
        /// GetHtmlTableActiveAlarms returns an empty builder in that case.
        /// </summary>
        public static StringBuilder AppendtTableOfAllActiveAlarms(Equipment equ, string lang)
        {
            var strb = new StringBuilder();
            StringBuilder strbListActiveAlarms = GetHtmlTableActiveAlarms(equ, lang);
            if(strbListActiveAlarms.Length == 0)
            {
                strb.Append("No Active Alarm");
            }
            else
            {
                strb.Append("<table >");
                strb.Append("<thead>" + "<tr>");
                strb.Append(Head("From"));
                strb.Append(Head("Name"));
                strb.Append(Head("Start Date-Time"));
                strb.Append(Head("Ack"));
                strb.Append(Head("Severity"));
                strb.Append(Head("Group"));
                strb.Append(Head("Subgroup"));
                strb.Append("</tr></thead>");
                strb.Append("<tbody>");

                strb.Append(strbListActiveAlarms);

                strb.Append("</tbody></table>");
            }

            return strb;
        }

        /// <summary>
        /// Unlike the two alarm sections, this table is always written, header included, even when
        /// no events are returned.
        /// </summary>
        public static StringBuilder AppendTableOfLastEvents(Equipment equ, string lang)
        {
            var strb = new StringBuilder();

            strb.Append("<table >");
            strb.Append("<thead>" + "<tr>");
            strb.Append("<th>From</th>");
            strb.Append("<th>Name</th>");
            strb.Append("<th>Date-Time</th>");
            strb.Append("<th>Severity</th>");
            strb.Append("<th>Group</th>");
            strb.Append("<th>Subgroup</th>");
            strb.Append("</tr></thead>");

            strb.Append("<tbody>");

            // Passes 50 as the size to GetLastEvents; how many events actually come back and in
            // what order is decided by that method.
            strb.Append(GetHtmlTableLastEvents(equ, 50, lang));
            
            strb.Append("</tbody></table>");

            return strb;
        }

        /// <summary>
        /// Gives the translated display name, the ID in parentheses formatted with the shared
        /// culture, and the short description if one exists. For example, ID 12 appears as the name
        /// followed by " (12)".
        /// </summary>
        public static string GetEquInfo(Equipment equ, string lang)
        {
            var strInfo = CStr.Translate(equ.StdInfo.DisplayName, lang) + " (" + equ.Id.ToString(CompasStaticVars.TheCultureInfo) + ")" + EquHtmlHelper.ShortDescriptionIfExist(equ);
            return strInfo;
        }

        /// <summary>
        /// Each row names the equipment taken from the event itself (stdevent.Equipment), so rows
        /// can refer to equipment other than equ. Times use the "u" format, which prints yyyy-MM-dd
        /// HH:mm:ssZ without converting the value's time zone.
        /// </summary>
        public static StringBuilder GetHtmlTableLastEvents(Equipment equ, int size, string lang)
        {
            var strb = new StringBuilder("");

            List<EquipmentElementEvent> list = new List<EquipmentElementEvent>();
            equ.GetLastEvents(ref list, size);

            foreach (EquipmentElementEvent stdevent in list)
            {

                strb.Append("<tr>");
                strb.Append("<td>" + GetEquInfo(stdevent.Equipment, lang) + "</td>");
                strb.Append("<td>" + stdevent.ElementEvent.NamePtr.Translate(lang) + "</td>");
                strb.Append("<td>" + stdevent.ElementEvent.Time.ToString("u") + "</td>");
                // The severity cell gets its background from Bgcolor and its text from the
                // translated severity name; the same pattern appears in the alarm builders.
                strb.Append("<td " + Bgcolor(stdevent.ElementEvent.TheEventSeverityType) + ">" + CStr.Translate(SeverityTypeToString(stdevent.ElementEvent.TheEventSeverityType), lang) + "</td>");
                strb.Append("<td>" + stdevent.ElementEvent.GroupPtr.Translate(lang) + "</td>");
                strb.Append("<td>" + stdevent.ElementEvent.SubgroupPtr.Translate(lang) + "</td>");
                strb.Append("</tr>");
            }

            return strb;
        }

        /// <summary>
        /// Emits one row per alarm that is on for this equipment, then appends the rows of each
        /// sub-equipment, depth first. The alarm-table lock is released before recursing, so only
        /// one equipment's alarm table is locked at a time.
        /// </summary>
        public static StringBuilder GetHtmlTableActiveAlarms(Equipment equ, string lang)
        {
            var strb = new StringBuilder("");
        
            lock (equ.TableAlarm)
            {
                foreach (ElementAlarm al in equ.TableAlarm)
                {
                    if (al.IsOn)
                    {
                        strb.Append("<tr>");
                        strb.Append("<td>" + GetEquInfo(equ, lang) + "</td>");
                        strb.Append("<td>" + al.NamePtr.Translate(lang) + "</td>");
                        strb.Append("<td>" + al.StartTime.ToString("u") + "</td>");
                        strb.Append("<td>");

                        // DateTime0 marks an alarm that has not been acknowledged; such alarms
                        // show "No Ack" instead of a time.
                        if (al.AcknowledgementTime == ElementAlarm.DateTime0)
                            strb.Append("No Ack");
                        else
                            strb.Append(al.AcknowledgementTime.ToString("u"));

                        strb.Append("</td>");

                        strb.Append("<td " + Bgcolor(al.SeverityType) + ">" + CStr.Translate(SeverityTypeToString(al.SeverityType), lang) + "</td>");
                        strb.Append("<td>" + al.GroupPtr.Translate(lang) + "</td>");
                        strb.Append("<td>" + al.SubgroupPtr.Translate(lang) + "</td>" + "</tr>");
                    }
                }
            }

            foreach (var subEqu in equ.ListOfSubEquipment)
            {
                strb.Append(GetHtmlTableActiveAlarms(subEqu, lang));
            }

            return strb;
        }

        /// <summary>
        /// This table has only a body and no header row; each row holds the equipment info and its
        /// overall alarm severity.
        /// </summary>
        public static StringBuilder AppendtTableOfAllEquipmentInAlarm(Equipment equ, string lang)
        {
            var strb = new StringBuilder();

            StringBuilder listEqInAlarm = GetHtmlListEquipmentInAlarm(equ, lang);

            if (listEqInAlarm.Length == 0)
            {
                strb.Append("No Equipment In Alarm");
            }
            else
            {
                strb.Append("<table ><tbody>");

                strb.Append(listEqInAlarm);

                strb.Append("</tbody></table>");
            }

            return strb;
        }

        /// <summary>
        /// An equipment gets at most one row however many of its alarms are on, because the scan
        /// breaks at the first active one. The severity shown is equ.MyAlarmSeverityType, not that
        /// of any single alarm. A parent's row always comes before its children's rows.
        /// </summary>
        public static StringBuilder GetHtmlListEquipmentInAlarm(Equipment equ, string lang)
        {
            var strb = new StringBuilder("");
            
            bool inAlarm = false;
            lock(equ.TableAlarm)
            {
                foreach(ElementAlarm alarm in equ.TableAlarm)
                {
                    if(alarm.IsOn)
                    {
                        inAlarm = true;
                        break;
                    }
                }
            }

            if(inAlarm)
            {
                strb.Append("<tr>");
                strb.Append("<td>" + GetEquInfo(equ, lang) + "</td>");
                strb.Append("<td " + Bgcolor(equ.MyAlarmSeverityType) + ">" + CStr.Translate(SeverityTypeToString(equ.MyAlarmSeverityType), lang) + "</td>");
                strb.Append("</tr>");
            }

            foreach (var subEqu in equ.ListOfSubEquipment)
            {
                strb.Append(GetHtmlListEquipmentInAlarm(subEqu, lang));
            }

            return strb;
        }

        /// <summary>
        /// Major and Critical both map to red, Minor to orange and Warning to yellow. Any other
        /// value returns an empty string, leaving "&lt;td &gt;" with no style. For example, Minor
        /// produces "&lt;td style='background-color:orange;'&gt;".
        /// </summary>
        public static string Bgcolor(SeverityType sev)
        {
            switch (sev)
            {
                case SeverityType.Major: return "style='background-color:red;'";
                case SeverityType.Critical: return "style='background-color:red;'";
                case SeverityType.Minor: return "style='background-color:orange;'";
                case SeverityType.Warning: return "style='background-color:yellow;'";
                default: return "";
            }
        }

        /// <summary>
        /// Writes each event still flagged MustBeSentByMail, appending its invariant-culture ID
        /// immediately followed by its name and a "&lt;br&gt;", then clears the flag so the event
        /// is reported only once. NewEventsToSendByMail is reset under the same lock, even when
        /// nothing was flagged.
        /// </summary>
        public static void AddEventToHtml(Equipment equ, StringBuilder html, bool recursive)
        {
            html.Append("Events<br>");

            lock (equ.TableEvent)
            {
                for (int e = 0; e < equ.TableEvent.Count; e++)
                {
                    ElementEvent ee = equ.TableEvent[e];
                    if (equ.TableEvent[e].MustBeSentByMail)
                    {
                        equ.TableEvent[e].MustBeSentByMail = false;
                        html.Append(ee.Id.ToString(CultureInfo.InvariantCulture));
                        html.Append(ee.NamePtr.Str);
                        html.Append("<br>");
                    }
                }
                equ.NewEventsToSendByMail = false;
            }
            html.Append("End Events<br>");

            // With recursive set, every sub-equipment is handled the same way and passes true on,
            // so the whole subtree is covered.
            if (recursive)
            {
                for (int i = 0; i < equ.ListOfSubEquipment.Count; i++)
                {
                    lock (equ.ListOfSubEquipment)
                    {
                        AddEventToHtml(equ.ListOfSubEquipment[i], html, true);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only when Send completes. Any exception, including a malformed sender or
        /// recipient address, is caught: its message and any inner message go to the email debug
        /// strings, the full exception is logged as well, and the method returns false.
        /// </summary>
        public static bool SendMessage(string subject, StringBuilder messageBody, MailerInfo mi)
        {
            try
            {
                MailMessage msg = new MailMessage();
                SmtpClient snd = new SmtpClient();

                MailAddress sender = new MailAddress(mi.SmtpSender.ValueString);
                msg.From = sender;

                msg.IsBodyHtml = true;

                if (mi.SmtpRecipients.ValueString.Trim().Length > 0)
                {
                    string[] recipients = mi.SmtpRecipients.ValueString.Split(';');

                    foreach (string recipient in recipients)
                    {
                        if (recipient.Trim().Length == 0)
                            continue;
                        msg.To.Add(new MailAddress(recipient));
                    }
                }

                msg.Subject = subject;
                msg.Body = messageBody.ToString();

                // Only the host is set on the client; the port and other connection settings are
                // left at their SmtpClient defaults.
                snd.Host = mi.SmtpServer.ValueString;

                // Credentials are always assigned. With a user name configured, they carry the
                // user, password and domain. Without one, they carry empty user and password but
                // still the configured domain.
                if (mi.SmtpUser.Username != "")
                {
                    snd.Credentials = new SmtpCredential(mi.SmtpUser.Username, mi.SmtpUser.Password, mi.SmtpDomain.ValueString);
                }
                else
                {
                    snd.Credentials = new SmtpCredential("", "", mi.SmtpDomain.ValueString);
                }

                snd.Send(msg);

                return true;
            }
            catch (Exception e)
            {
                mi._compasGlobals.Debug.DebugStringsEmail.AddString(e.Message + (e.InnerException != null ? " - " + e.InnerException.Message : ""));
                mi._compasGlobals.Debug.DebugStringsExceptions.AddException(e);
                return false;
            }
        }

    }
}
