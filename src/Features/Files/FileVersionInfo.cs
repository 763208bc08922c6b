using System.Diagnostics;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.Features.Files
{
    public class FileVersionInfo
    {
        public int FileMajorPart;
        public int FileMinorPart;
        public int FileBuildPart;
        public int FilePrivatePart;

        public override string ToString()
        {
            return FileMajorPart.ToString(StringMgr.TheCultureInfo) + "." + FileMinorPart.ToString(StringMgr.TheCultureInfo) + "." +
                    FileBuildPart.ToString(StringMgr.TheCultureInfo) + "." + FilePrivatePart.ToString(StringMgr.TheCultureInfo);
        }
    }
}
