/*
 * Forwards each FileBase operation it overrides to the static System.IO.File method with the same
 * name and arguments. It adds no checks, caching or state of its own. The streams, readers and
 * writers it returns are the ones File opens, so the caller owns them and must dispose them. Every
 * method is marked NoInlining, which keeps it a separate call instead of letting the JIT inline
 * it.
 */
using System.Runtime.CompilerServices;

namespace System.IO.Abstractions
{
    /// <summary>
    /// Wrapper for <see cref="File"/>.
    /// </summary>
    [Serializable]
    public class FileWrapper : FileBase
    {
        /// <inheritdoc />
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StreamWriter AppendText(string path)
        {
            // File.AppendText opens the file for appending, creating it if it is absent, and
            // returns a UTF-8 writer positioned at the end.
            return File.AppendText(path);
        }

        /// <inheritdoc />
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Copy(string sourceFileName, string destFileName)
        {
            // Without an overwrite flag, File.Copy throws IOException when destFileName already
            // exists.
            File.Copy(sourceFileName, destFileName);
        }

        /// <inheritdoc />
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Copy(string sourceFileName, string destFileName, bool overwrite)
        {
            // With overwrite set to true, an existing destination is replaced; with false, this
            // behaves like the two-argument overload.
            File.Copy(sourceFileName, destFileName, overwrite);
        }

        /// <inheritdoc />
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Stream Create(string path)
        {
            // Creates the file, or truncates an existing one to zero length. The FileStream comes
            // back typed as Stream.
            return File.Create(path);
        }

        /// <inheritdoc />
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Stream Create(string path, int bufferSize)
        {
            return File.Create(path, bufferSize);
        }

        /// <inheritdoc />
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StreamWriter CreateText(string path)
        {
            return File.CreateText(path);
        }

        /// <inheritdoc />
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Delete(string path)
        {
            // File.Delete does not throw when the file is absent, but it does throw when the
            // directory part of the path does not exist.
            File.Delete(path);
        }

        /// <inheritdoc />
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Exists(string path)
        {
            // Returns false instead of throwing for a null, empty, invalid or inaccessible path.
            return File.Exists(path);
        }

        /// <inheritdoc />
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override DateTime GetCreationTime(string path)
        {
            return File.GetCreationTime(path);
        }

        /// <inheritdoc />
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override DateTime GetLastAccessTime(string path)
        {
            return File.GetLastAccessTime(path);
        }

        /// <inheritdoc />
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override DateTime GetLastWriteTime(string path)
        {
            return File.GetLastWriteTime(path);
        }

        /// <inheritdoc />
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Move(string sourceFileName, string destFileName)
        {
            // File.Move throws if destFileName already exists; this overload has no overwrite
            // option.
            File.Move(sourceFileName, destFileName);
        }

        /// <inheritdoc />
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Stream Open(string path, FileMode mode)
        {
            return File.Open(path, mode);
        }

        /// <inheritdoc />
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Stream Open(string path, FileMode mode, FileAccess access)
        {
            return File.Open(path, mode, access);
        }

        /// <inheritdoc />
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Stream Open(string path, FileMode mode, FileAccess access, FileShare share)
        {
            return File.Open(path, mode, access, share);
        }

        /// <inheritdoc />
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Stream OpenRead(string path)
        {
            // Opens an existing file for reading only, while letting other openers read it too.
            return File.OpenRead(path);
        }

        /// <inheritdoc />
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StreamReader OpenText(string path)
        {
            return File.OpenText(path);
        }

        /// <inheritdoc />
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Stream OpenWrite(string path)
        {
            // OpenWrite opens or creates the file for writing without truncating it. New content
            // shorter than the old leaves the old trailing bytes in place.
            return File.OpenWrite(path);
        }
    }
}
