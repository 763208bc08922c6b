using ZalmeMex.CStr;
using ZalmeMex.Elements;
using ZalmeMex.Equipments;
using ZalmeMex.Features.Platform;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Features.Ftp
{
    /// <summary>
    /// The FTP server of the WinCE controller as the site shows it (PlatformMgr binds it there
    /// only): DA 35 gives the revision of the server in use, the user copy before the factory one,
    /// or "-" when none is installed. The server's users are managed by
    /// OperatingSystem/FtpServerManager.
    /// </summary>
    public static class FtpServerManager
    {
        public static void BindDa35(Equipment bindedEqu, CompasGlobals compasGlobals)
        {
            new ElementData(bindedEqu, 35, "Ftp Server Revision", CStrGeneric.Controller, CStrGeneric.Software, SomeEnum.Unit.NoneString,
                            RevisionInUse, RevisionInUse, RecordMode.DisabledByDefault,
                            "The revision of the FTP server of the controller");
        }

        private static string RevisionInUse()
        {
            return PlatformMgr.FtpServerUserRevision != "-" ? PlatformMgr.FtpServerUserRevision : PlatformMgr.FtpServerFactoryRevision;
        }
    }
}
