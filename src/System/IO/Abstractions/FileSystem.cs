/*
 * Gives access to the real file system through five properties. Each property creates its wrapper
 * or factory on first read, keeps it in a field, and returns that same instance on every later
 * read from this FileSystem object.
 */
using System.Runtime.CompilerServices;

namespace System.IO.Abstractions {
	/// <summary>
	/// Wrapper for <see cref="FileSystem"/>.
	/// </summary>
	[Serializable]
	public class FileSystem : IFileSystem {
		/// <summary>
		/// Null until Directory is first read; after that it holds the one DirectoryWrapper this
		/// instance hands out.
		/// </summary>
		DirectoryBase directory;

		/// <inheritdoc />
		public DirectoryBase Directory
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.directory ?? (this.directory = new DirectoryWrapper()); }
		}

		FileBase file;

		/// <inheritdoc />
		public FileBase File
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.file ?? (this.file = new FileWrapper()); }
		}

		FileInfoFactory fileInfoFactory;

		/// <inheritdoc />
		public IFileInfoFactory FileInfo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.fileInfoFactory ?? (this.fileInfoFactory = new FileInfoFactory()); }
		}

		PathBase path;

		/// <inheritdoc />
		public PathBase Path
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.path ?? (this.path = new PathWrapper()); }
		}

		DirectoryInfoFactory directoryInfoFactory;
		/// <inheritdoc />
		public IDirectoryInfoFactory DirectoryInfo
		{
			// Same lazy pattern as the other getters, written as an explicit null check.
			// NoInlining keeps each getter a real call that the JIT does not fold into its
			// callers.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (directoryInfoFactory == null)
				{
					directoryInfoFactory = new DirectoryInfoFactory();
				}
				return directoryInfoFactory;
			}
		}
	}
}
