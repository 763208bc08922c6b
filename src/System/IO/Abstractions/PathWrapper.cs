/*
 * Forwards each PathBase member it overrides to the static System.IO.Path member of the same name,
 * so results follow the platform the process runs on. It holds no state, and each accessor and
 * method is marked NoInlining so the JIT keeps it a separate call. None of these calls touch the
 * disk except GetTempFileName, and GetFullPath depends on the process's current directory.
 */
using System.Runtime.CompilerServices;

namespace System.IO.Abstractions
{
    /// <summary>
    /// Wrapper for <see cref="Path"/>.
    /// </summary>
    [Serializable]
    public class PathWrapper : PathBase
    {
        /// <inheritdoc />
        public override char AltDirectorySeparatorChar
        {
            // On Windows this is '/' while DirectorySeparatorChar is '\'; on Unix-like systems
            // both are '/'.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Path.AltDirectorySeparatorChar; }
        }

        /// <inheritdoc />
        public override char DirectorySeparatorChar
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Path.DirectorySeparatorChar; }
        }

        /// <inheritdoc />
        [Obsolete("Please use GetInvalidPathChars or GetInvalidFileNameChars instead.")]
        public override char[] InvalidPathChars 
        {
            // Reads the obsolete Path.InvalidPathChars field. The Obsolete attribute makes any
            // caller get a compiler warning that points to the two replacement methods.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Path.InvalidPathChars; }
        }

        /// <inheritdoc />
        public override char PathSeparator
        {
            // Separates entries in path lists such as environment variables: ';' on Windows and
            // ':' elsewhere.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Path.PathSeparator; }
        }

        /// <inheritdoc />
        public override char VolumeSeparatorChar
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Path.VolumeSeparatorChar; }
        }

        /// <inheritdoc />
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ChangeExtension(string path, string extension)
        {
            // For example, ChangeExtension("a.txt", "md") gives "a.md", because the leading dot is
            // optional. A null extension removes the current extension instead.
            return Path.ChangeExtension(path, extension);
        }

        /// <inheritdoc />
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string Combine(string path1, string path2)
        {
            // If path2 is rooted, Combine returns path2 and drops path1. Otherwise, for example,
            // Combine("a", "b") gives "a\b" on Windows.
            return Path.Combine(path1, path2);
        }

        /// <inheritdoc />
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDirectoryName(string path)
        {
            // Returns null for a root such as "C:\" and for a null path, so callers walking up a
            // tree can stop on null.
            return Path.GetDirectoryName(path);
        }

        /// <inheritdoc />
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetExtension(string path)
        {
            return Path.GetExtension(path);
        }

        /// <inheritdoc />
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetFileName(string path)
        {
            return Path.GetFileName(path);
        }

        /// <inheritdoc />
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetFileNameWithoutExtension(string path)
        {
            // Only the last extension is removed, so "archive.tar.gz" gives "archive.tar".
            return Path.GetFileNameWithoutExtension(path);
        }

        /// <inheritdoc />
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetFullPath(string path)
        {
            // Relative paths are resolved against the process's current directory, so the same
            // input can give different results if that directory changes.
            return Path.GetFullPath(path);
        }

        /// <inheritdoc />
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override char[] GetInvalidPathChars()
        {
            return Path.GetInvalidPathChars();
        }

        /// <inheritdoc />
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetPathRoot(string path)
        {
            return Path.GetPathRoot(path);
        }

        /// <inheritdoc />
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetTempFileName()
        {
            // Creates a real zero-byte file on disk, not just a name, and throws IOException once
            // the temp directory holds too many such files.
            return Path.GetTempFileName();
        }

        /// <inheritdoc />
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetTempPath()
        {
            return Path.GetTempPath();
        }

        /// <inheritdoc />
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool HasExtension(string path)
        {
            return Path.HasExtension(path);
        }

        /// <inheritdoc />
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsPathRooted(string path)
        {
            return Path.IsPathRooted(path);
        }
    }
}
