/*
 * Holds the four numeric parts of a file version and joins them into a dotted string.
 */
using System.Diagnostics;
using ZalmeMex.Monitoring;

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
            return FileMajorPart.ToString(CompasStaticVars.TheCultureInfo) + "." + FileMinorPart.ToString(CompasStaticVars.TheCultureInfo) + "." +
                    FileBuildPart.ToString(CompasStaticVars.TheCultureInfo) + "." + FilePrivatePart.ToString(CompasStaticVars.TheCultureInfo);
        }
    }
}
