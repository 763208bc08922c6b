/*
 * Manages an FTP server's on/off state and its user accounts for the controller's web pages.
 * ExecuteCommand parses space-separated text commands and changes either a marker file or the
 * shared static _userList; after a user change it writes the whole list to the user XML file and
 * reloads it through UpdateUserList. GetManagerHtml reads the status through IsDisabled, refreshes
 * the list and renders a status panel plus a user table whose buttons and form send the same
 * command strings back. The disabled flag and the user list are cached in static fields, refreshed
 * only after 30 seconds or when the user file's write time changes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using ZalmeMex.CStr;
using ZalmeMex.Elements;
using ZalmeMex.Equipments;
using ZalmeMex.Helpers;
using ZalmeMex.Monitoring;
using ZalmeMex.WebSrv.Content.HtmlV2;

namespace ZalmeMex.OperatingSystem {
    public static class FtpServerManager {
        /// <summary>
        /// UTF-8 without a byte-order mark, used to turn passwords into bytes before hashing.
        /// </summary>
        private static readonly Encoding Encoding = new UTF8Encoding(false, false);
        /// <summary>
        /// One MD5 instance shared by all password hashing here; its digest is stored as uppercase
        /// hex.
        /// </summary>
        private static readonly MD5CryptoServiceProvider Md5 = new MD5CryptoServiceProvider();
        /// <summary>
        /// Write time of the user file at the last load; UpdateUserList reloads only when the
        /// file's current time differs from it.
        /// </summary>
        private static DateTime _lastWriteTimeUtc;
        /// <summary>
        /// When the marker file was last read or set; starting at MinValue makes the first
        /// IsDisabled call read the file.
        /// </summary>
        private static DateTime _lastStatusRead = DateTime.MinValue;

        /// <summary>
        /// Disabled state that IsDisabled returns between file checks.
        /// </summary>
        private static bool _disabled;

        /// <summary>
        /// Dispatches on the first space-separated word. For example, "edit bob pw \Data
        /// \Data\Logs" splits into five parts and reaches AddUser, while a value containing a space
        /// yields more parts and returns BadArgument. Splitting on single spaces turns a double
        /// space into an empty part, which AddUser also rejects. User names are matched
        /// case-sensitively.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static SomeEnum.SetValueCode ExecuteCommand(string command, CompasGlobals minenorGlobal) {

            if (string.IsNullOrEmpty(command)) {
                return SomeEnum.SetValueCode.BadArgument;
            }

            string[] commandSplitted = command.Trim().Split(' ');

            switch (commandSplitted[0]) {
                case "enable":
                    Enable(minenorGlobal);
                    return SomeEnum.SetValueCode.CommandExecuted;
                case "disable":
                    Disable(minenorGlobal);
                    return SomeEnum.SetValueCode.CommandExecuted;

                case "delete":
                case "del":
                    if (commandSplitted.Length != 2) {
                        return SomeEnum.SetValueCode.BadArgument;
                    }
                    // The lookup runs outside the lock; only the removal itself is locked.
                    FtpUser usr = _userList.Find(X => X.Username == commandSplitted[1]);

                    if (usr == null) {
                        return SomeEnum.SetValueCode.NotFound;
                    }
                    lock(_userList){_userList.Remove(usr);}
                    // Writing always targets the user file, and its new write time makes the
                    // following UpdateUserList reload the list from disk.
                    WriteUserFile(minenorGlobal);
                    UpdateUserList(minenorGlobal);
                    return SomeEnum.SetValueCode.CommandExecuted;

                case "add":
                case "edit":
                    if (commandSplitted.Length != 5) {
                        return SomeEnum.SetValueCode.BadArgument;
                    }

                    // Reloading first applies the edit to the users currently in the file rather
                    // than to a stale cached list.
                    UpdateUserList(minenorGlobal);

                    if (!AddUser(commandSplitted)) {
                        return SomeEnum.SetValueCode.BadArgument;
                    }

                    WriteUserFile(minenorGlobal);

                    UpdateUserList(minenorGlobal);

                    return SomeEnum.SetValueCode.CommandExecuted;

                case "reset":
                    // After the empty list is written, UpdateUserList finds no users and puts the
                    // default admin account back in memory only; the file stays empty until the
                    // next write.
                    lock(_userList){_userList.Clear();}
                    WriteUserFile(minenorGlobal);

                    UpdateUserList(minenorGlobal);
                    return SomeEnum.SetValueCode.CommandExecuted;
                default:
                    return SomeEnum.SetValueCode.BadArgument;
            }
        }

        /// <summary>
        /// Status is read before the list is refreshed, and the status block is appended ahead of
        /// the user table.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static StringBuilder GetManagerHtml(CompasGlobals minenorGlobal) {
            StringBuilder html = new StringBuilder();
            bool isDisabled = IsDisabled(minenorGlobal);
            UpdateUserList(minenorGlobal);

            GetStatusHtml(ref html, isDisabled, minenorGlobal);

            GetUserListHtml(ref html, minenorGlobal);
            return html;
        }

        /// <summary>
        /// Validates and applies an add or edit, where parts 1 to 4 are name, password, access
        /// directory and home directory. The home directory must begin with the access directory by
        /// ordinal comparison, and at least one of the two must exist on disk. A user with the same
        /// name is updated in place, otherwise a new one is appended. Any failed check returns
        /// false before the list is touched.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool AddUser(string[] command) {
            for (int i = 1; i <= 4; i++) {
                if (string.IsNullOrEmpty(command[i])) {
                    return false;
                }
                // Trimming in place means the later checks and the stored values both use the
                // trimmed text.
                command[i] = command[i].Trim();
            }

            // Example: access "\Data" with home "\Data\Logs" passes, while home "\Other" fails.
            if (!command[4].StartsWith(command[3],StringComparison.Ordinal)) {
                return false;
            }

            if (!Directory.Exists(command[3]) && !Directory.Exists(command[4])) {
                return false;
            }

            FtpUser ftpUser = _userList.Find(x => x.Username == command[1]) ?? new FtpUser();
            ftpUser.Username = command[1];
            // A 32-character value is kept as an already hashed password, which lets the edit form
            // resubmit the stored hash unchanged; anything else is hashed. A plain password of
            // exactly 32 characters is therefore stored as given.
            ftpUser.Password = command[2].Length != 32 ? BytesToHex(Md5.ComputeHash(Encoding.GetBytes(command[2]))) : command[2];
            ftpUser.AccessDir = command[3];
            ftpUser.HomeDir = command[4];

            // A reference check, true for an entry found above, so only a new user is added.
            if (!_userList.Contains(ftpUser)) {
                lock(_userList){_userList.Add(ftpUser);}
            }

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string BytesToHex(byte[] bytes) {
            StringBuilder hexString = new StringBuilder(bytes.Length * 2);
            foreach (byte x in bytes) {
                hexString.Append(x.ToString("X2", CultureInfo.InvariantCulture));
            }
            return hexString.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string HtmlEncode(string value) {
            if (string.IsNullOrEmpty(value)) {
                return value;
            }
            StringBuilder encoded = new StringBuilder(value.Length);
            foreach (char c in value) {
                switch (c) {
                    case '&': encoded.Append("&amp;"); break;
                    case '<': encoded.Append("&lt;"); break;
                    case '>': encoded.Append("&gt;"); break;
                    case '"': encoded.Append("&quot;"); break;
                    case '\'': encoded.Append("&#39;"); break;
                    default: encoded.Append(c); break;
                }
            }
            return encoded.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Disable(CompasGlobals minenorGlobal) {
            string pathToDisabledFile = minenorGlobal.GetFullPath("\\ftp_disabled.txt");

            if (!File.Exists(pathToDisabledFile)) {
                using (File.Create(pathToDisabledFile)) {
                }
            }
            _disabled = true;
            _lastStatusRead = DateTime.UtcNow;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Enable(CompasGlobals minenorGlobal) {
            string pathToDisabledFile = minenorGlobal.GetFullPath("\\ftp_disabled.txt");

            if (File.Exists(pathToDisabledFile)) {
                File.Delete(pathToDisabledFile);
            }
            _disabled = false;
            _lastStatusRead = DateTime.UtcNow;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void GetStatusHtml(ref StringBuilder html, bool isDisabled, CompasGlobals minenorGlobals) {
            StringBuilder statusDiv = new StringBuilder();
            statusDiv.Append("<div class=\"panel panel-default\"><div class=\"panel-body\"><div class=\"row\">");
            // In emulation mode a warning cell takes part of the left spacer; both branches leave
            // one div open, which the next append closes.
            statusDiv.Append(CompasStaticVars.IsEmulationMode ? "<div class=\"col-md-1\" ></div><div class=\"col-md-2 alert alert-warning text-center\" >Not running in emulation</div><div class=\"col-md-1\" >" : "<div class=\"col-md-4\" >");

            statusDiv.Append("</div>");

            if (isDisabled) {
                statusDiv.Append("<div class=\"alert alert-danger col-md-4 text-center\" >" +
                "<span class=\"glyphicon glyphicon-stop\"></span> FTP Server Disabled</div>");
            }
            else {
                statusDiv.Append("<div class=\"alert alert-success col-md-4 text-center\" >" +
                            "<span class=\"glyphicon glyphicon-refresh glyphicon-refresh-animate\"></span> FTP Server Running</div>");
            }

            statusDiv.Append("<div class=\"col-md-1\" ></div>");
            if (isDisabled) {
                statusDiv.Append("<div class=\"alert alert-warning col-md-2 text-center\" onclick=\"ModifyValueAndReloadPage('" + minenorGlobals.Site.GetAbolutePath() + "/control_table/control/55', 'enable'); \"><span class=\"glyphicon glyphicon-play\" aria-hidden=\"true\"></span> Enable FTPServer</div>");

            }
            else {
                statusDiv.Append("<div class=\"alert alert-warning col-md-2 text-center\" onclick=\"ModifyValueAndReloadPage('" + minenorGlobals.Site.GetAbolutePath() + "/control_table/control/55', 'disable'); \"><span class=\"glyphicon glyphicon-stop\" aria-hidden=\"true\"></span> Disable FTPServer</div>");
            }
            statusDiv.Append("<div class=\"col-md-1\" ></div></div></div></div>");

            // Wraps the panel in a titled block before it joins the page.
            HtmlV2Generic.IncludeInHtmlBlock(ref statusDiv, "FTP Status", "FTP_Status");
            html.Append(statusDiv);
        }

        /// <summary>
        /// Renders one row per cached user, with each value HTML-encoded before it goes into cell
        /// text and data attributes. The stored hash is placed in data-password, so the edit button
        /// fills the form with it and a resubmission keeps it as is. The script joins the form
        /// fields with spaces into an "edit" command, and the delete button sends "delete" plus the
        /// name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void GetUserListHtml(ref StringBuilder html, CompasGlobals minenorGlobal) {
            StringBuilder ftpUserDiv = new StringBuilder();
            ftpUserDiv.Append(@"<table class=""table table-hover"">");
            ftpUserDiv.Append(@"<thead><tr><th>User Name</th><th>Access right</th><th>Default directory</th><th>Actions</th></tr></thead><tbody>");
            foreach (FtpUser usr in _userList) {
                string username = HtmlEncode(usr.Username);
                string accessDir = HtmlEncode(usr.AccessDir);
                string homeDir = HtmlEncode(usr.HomeDir);
                string password = HtmlEncode(usr.Password);
                ftpUserDiv.Append(@"<tr><td>" + username + @"</td><td>" + accessDir + @"</td><td>" + homeDir + @"</td><td class=""btn-toolbar""><button type=""button"" data-username=""" + username + @""" data-accessright=""" + accessDir + @""" data-homefolder=""" + homeDir + @""" data-password=""" + password + @"""class=""btn btn-sm ftpEdit"" aria-label=""Edit " + username + @"""><span class=""glyphicon glyphicon-edit"" aria-hidden=""true""></span></button><button type=""button"" class=""btn btn-danger btn-sm ftpDel"" data-username=""" + username + @""" aria-label=""Remove " + username + @"""><span class=""glyphicon glyphicon-remove"" aria-hidden=""true""></span></button></td></tr>");
            }

            ftpUserDiv.Append(@"</tbody></table>");


            ftpUserDiv.Append(@"<div class=""col-md-4""></div><button id=""button_show_ftp"" class=""btn btn-success"" onclick=""$('#button_show_ftp').hide()"" type=""button"" data-toggle=""collapse"" data-target=""#collapseFtpForm"" aria-expanded=""false"" aria-controls=""collapseFtpForm""><span class=""glyphicon glyphicon-plus "" aria-hidden=""true""></span> Add user</button>");

            ftpUserDiv.Append(@"<form class=""col-md-4 collapse"" id=""collapseFtpForm""><div class=""form-group ""><label for=""ftp_username"">User Name</label><input type=""text"" class=""form-control"" id=""ftp_username"" placeholder=""User Name""></div>" +
            @"<div class=""form-group""><label for=""ftp_userpassword"">Password (will be stored encrypted)</label><input type=""text"" class=""form-control"" id=""ftp_userpassword"" placeholder=""Password""></div>" +
            @"<div class=""form-group""><label for=""ftp_useraccess"">Access</label><input type=""text"" class=""form-control"" id=""ftp_useraccess"" placeholder=""\""></div>" +
            @"<div class=""form-group""><label for=""ftp_userdefaultDir"">Default Directory</label><input type=""text"" class=""form-control"" id=""ftp_userdefaultDir"" placeholder=""" + minenorGlobal.GetFullPath("")+ @"""></div>" +
            @"<button type=""button"" class=""btn btn-success"" id=""ftp_form_submit""><span class=""glyphicon glyphicon-plus "" aria-hidden=""true""></span> Add or edit user </button></form>");


            ftpUserDiv.Append(@"<script type=""text/javascript"">$('.ftpEdit').click(function(){$('#ftp_username').val($(this).data('username'));$('#ftp_userpassword').val($(this).data('password'));$('#ftp_useraccess').val($(this).data('accessright'));$('#ftp_userdefaultDir').val($(this).data('homefolder'));$('#button_show_ftp').hide();$('#collapseFtpForm').collapse('show');});" +
                @"$('.ftpDel').click(function(){ModifyValueAndReloadPage('" + minenorGlobal.Site.GetAbolutePath() + @"/control_table/control/55', 'delete '+$(this).data('username')); });" +
            @"$('#ftp_form_submit').click(function(){ModifyValueAndReloadPage('" + minenorGlobal.Site.GetAbolutePath() + @"/control_table/control/55', 'edit '+$('#ftp_username').val() +' '+ $('#ftp_userpassword').val() +' '+ $('#ftp_useraccess').val() +' '+ $('#ftp_userdefaultDir').val()   ); });" +
            @"</script>");
            HtmlV2Generic.IncludeInHtmlBlock(ref ftpUserDiv, "FTP User List", "FTP_User");


            html.Append(ftpUserDiv);
        }

        #region XML SERIALIZER
        /// <summary>
        /// One account as held in memory; Password holds the uppercase hex MD5 hash rather than
        /// plain text.
        /// </summary>
        private class FtpUser {
            [XmlAttribute("accessdir")]
            public string AccessDir { get; set; }

            [XmlAttribute("homedir")]
            public string HomeDir { get; set; }

            [XmlAttribute("password")]
            public string Password { get; set; }

            [XmlAttribute("username")]
            public string Username { get; set; }
        }
        #endregion
        #region CheckDisabled/UserListUpdate
        /// <summary>
        /// Shared list read by rendering and changed by commands; UpdateUserList recreates it when
        /// null.
        /// </summary>
        private static List<FtpUser> _userList = new List<FtpUser>();


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsDisabled(CompasGlobals minenorGlobal) {
            if (CompasStaticVars.FTPServerUserRevision == "-" && CompasStaticVars.FTPServerFactoryRevision == "-") {
                _disabled = true;
                return _disabled;
            }
            // The user revision wins unless it is "-", the same choice RevisionInUse makes.
            string[] version = CompasStaticVars.FTPServerUserRevision != "-" ? CompasStaticVars.FTPServerUserRevision.Split('.') : CompasStaticVars.FTPServerFactoryRevision.Split('.');
            if (version.Length != 4 || ( Convert.ToInt16(version[0], CultureInfo.InvariantCulture) <= 2 && Convert.ToInt16(version[1], CultureInfo.InvariantCulture) < 26 )) {
                _disabled = false;
                return _disabled;
            }


            // The marker file is read at most once every 30 seconds; in between, the cached flag
            // is returned.
            if (DateTime.UtcNow.Subtract(_lastStatusRead).TotalSeconds > 30) {
                string pathToDisabledFile = minenorGlobal.GetFullPath("\\ftp_disabled.txt");

                _disabled = File.Exists(pathToDisabledFile);
                _lastStatusRead = DateTime.UtcNow;
            }

            return _disabled;
        }

        /// <summary>
        /// Reloads the cached users from the first storage file found, only when its write time
        /// differs from the last load. With no file the list becomes a single default admin
        /// account. Each user element needs a login and either a passwordHash or a plain password,
        /// which is hashed on load; a missing accessDir defaults to "\" and a missing homeDir to
        /// the application path. An empty result also falls back to the default admin.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void UpdateUserList(CompasGlobals minenorGlobals) {
            if (_userList == null) {
                _userList = new List<FtpUser>();
            }
            lock (_userList) {

                string pathToUserFile = UserStorageFile(minenorGlobals);
                if (string.IsNullOrEmpty(pathToUserFile)) {
                    _userList.Clear();
                    _userList.Add(new FtpUser() { Username = "admin", Password = BytesToHex(Md5.ComputeHash(Encoding.GetBytes("minenor"))), HomeDir = minenorGlobals.GetFullPath(""), AccessDir = "\\" });
                    // Recording a fixed date means any user file that appears later has a
                    // different write time and is loaded.
                    _lastWriteTimeUtc = new DateTime(1905, 5, 5);
                    return;
                }

                // An unchanged time means nothing was written since the last load, so the cached
                // list stays.
                if (_lastWriteTimeUtc == File.GetLastWriteTime(pathToUserFile)) {
                    return;
                }
                _userList.Clear();
                _lastWriteTimeUtc = File.GetLastWriteTime(pathToUserFile);

                XmlDocument xmlFtpUsers = new XmlDocument();
                xmlFtpUsers.Load(pathToUserFile);
                // Only user elements under ftpserver/ftpusers are read, the layout WriteUserFile
                // produces.
                XmlNodeList usernodes = xmlFtpUsers.SelectNodes("/ftpserver/ftpusers/user");
                if (usernodes != null)
                    foreach (XmlNode userNode in usernodes) {
                        if (userNode.Attributes != null && userNode.Attributes["login"] != null) {
                            if (userNode.Attributes["password"] == null && userNode.Attributes["passwordHash"] == null)
                                continue;


                            string hash = userNode.Attributes["passwordHash"] != null ? userNode.Attributes["passwordHash"].Value
                                : BytesToHex(Md5.ComputeHash(Encoding.GetBytes(userNode.Attributes["password"].Value)));

                            string accessdir = userNode.Attributes["accessDir"] != null ? userNode.Attributes["accessDir"].Value : "\\";
                            string homedir = userNode.Attributes["homeDir"] != null ? userNode.Attributes["homeDir"].Value : minenorGlobals.GetFullPath("");
                            _userList.Add(new FtpUser() { HomeDir = homedir, Username = userNode.Attributes["login"].Value, Password = hash, AccessDir = accessdir });
                        }
                    }
                if (_userList.Count == 0) {
                    _userList.Add(new FtpUser() { Username = "admin", Password = BytesToHex(Md5.ComputeHash(Encoding.GetBytes("minenor"))), HomeDir = minenorGlobals.GetFullPath(""), AccessDir = "\\" });
                }
            }
        }
        /// <summary>
        /// Picks the storage file in order: the user copy, then the factory copy, then a file in
        /// the working directory; an empty string when none exists.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string UserStorageFile(CompasGlobals minenorGlobal) {
            if (File.Exists(minenorGlobal.GetFullPathUser(@"\Compas_FTPServer.xml"))) {
                return minenorGlobal.GetFullPathUser(@"\Compas_FTPServer.xml");
            }
            if (File.Exists(minenorGlobal.GetFullPath(@"\factory\Minenor_FTPServer.xml"))) {
                return minenorGlobal.GetFullPath(@"\factory\Minenor_FTPServer.xml");
            }
            if (File.Exists("Minenor_FTPServer.xml")) {
                return "Minenor_FTPServer.xml";
            }

            return "";
        }



        /// <summary>
        /// Saves the whole cached list to the user path, whatever file it was loaded from, so after
        /// the first change the user copy takes precedence in UserStorageFile. Each user becomes a
        /// user element with login, passwordHash, accessDir and homeDir attributes, which
        /// UpdateUserList reads back.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void WriteUserFile(CompasGlobals minenorGlobal) {
            string pathToUserFile = minenorGlobal.GetFullPathUser(@"\Compas_FTPServer.xml");
            if (File.Exists(pathToUserFile)) {
                // Any previous file is removed, so the saved file holds only the current list.
                File.Delete(pathToUserFile);
            }
            XmlDocument xmlFtpUsers = new XmlDocument();
            XmlNode ftpServerNode = xmlFtpUsers.CreateElement("ftpserver");
            XmlNode ftpUserNodes = xmlFtpUsers.CreateElement("ftpusers");

            ftpServerNode.AppendChild(ftpUserNodes);
            xmlFtpUsers.AppendChild(ftpServerNode);

            foreach (FtpUser user in _userList) {
                XmlNode userNode = xmlFtpUsers.CreateElement("user");

                XmlAttribute accattr = xmlFtpUsers.CreateAttribute("login");
                accattr.Value = user.Username;
                if (userNode.Attributes != null) {
                    userNode.Attributes.Append(accattr);
                }
                accattr = xmlFtpUsers.CreateAttribute("passwordHash");
                accattr.Value = user.Password;
                if (userNode.Attributes != null) {
                    userNode.Attributes.Append(accattr);
                }

                accattr = xmlFtpUsers.CreateAttribute("accessDir");
                accattr.Value = user.AccessDir;
                if (userNode.Attributes != null) {
                    userNode.Attributes.Append(accattr);
                }
                accattr = xmlFtpUsers.CreateAttribute("homeDir");
                accattr.Value = user.HomeDir;
                if (userNode.Attributes != null) {
                    userNode.Attributes.Append(accattr);
                }
                ftpUserNodes.AppendChild(userNode);
            }
            xmlFtpUsers.Save(pathToUserFile);
        }

        #endregion

        /// <summary>
        /// DA 35 of the controller (PlatformMgr binds it on the WinCE controller only): the revision
        /// of the FTP server in use, the user copy before the factory one, "-" when none is installed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void BindDa35(Equipment bindedEqu, CompasGlobals compasGlobals) {
            new ElementData(bindedEqu, 35, "Ftp Server Revision", CStrGeneric.Controller, CStrGeneric.Software, SomeEnum.Unit.NoneString,
                            RevisionInUse, RevisionInUse, RecordMode.DisabledByDefault,
                            "The revision of the FTP server of the controller");
        }

        /// <summary>
        /// Uses the same precedence as IsDisabled, so the revision shown is the one whose version
        /// decides whether the marker file is checked.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string RevisionInUse() {
            return CompasStaticVars.FTPServerUserRevision != "-" ? CompasStaticVars.FTPServerUserRevision : CompasStaticVars.FTPServerFactoryRevision;
        }
    }
}
