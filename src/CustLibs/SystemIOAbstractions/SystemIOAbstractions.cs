/*
 * Factory interfaces that return System.IO.Abstractions base types for a named directory, a named
 * file, or the list of drives.
 */
using System.IO.Abstractions;

namespace ZalmeMex.CustLibs.SystemIOAbstractions
{
	public interface IDirectoryInfoFactory
	{
		DirectoryInfoBase FromDirectoryName(string directoryName);
	}
	public interface IDriveInfoFactory
	{
		DriveInfoBase[] GetDrives();
	}
	public interface IFileInfoFactory
	{
		FileInfoBase FromFileName(string fileName);
	}
}
