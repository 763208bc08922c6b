/*
 * Builds a zip archive in memory from byte arrays, memory streams and disk folders, then saves it
 * as bytes or as a stream. Added streams are kept in _toClose and stay open until the save,
 * because the zip library reads entry streams when saving. They are closed right after the save.
 */
using System.Collections.Generic;
using System.IO;
using Ionic.Zip;

namespace ZalmeMex.Features.Files
{
    public class ZipMultipleFile
    {
        private readonly ZipFile _zip;
        private readonly List<MemoryStream> _toClose;

        public ZipMultipleFile()
        {
            _toClose = new List<MemoryStream>();
            _zip = new ZipFile();
        }

        /// <summary>
        /// Rewinds the stream so the entry receives its whole content, not only what follows the
        /// current position.
        /// </summary>
        public void Add(string fileName, MemoryStream ms)
        {
            _toClose.Add(ms);
            ms.Seek(0, SeekOrigin.Begin);
            AddFileFromStream(fileName, ms);
        }

        public void Add(string fileName, byte[] data)
        {
            _zip.AddEntry(fileName, data);
        }

        /// <summary>
        /// UpdateDirectory puts the folder's contents under folderName in the archive and replaces
        /// any entries with the same names.
        /// </summary>
        public void AddFolder(string path, string folderName)
        {
            _zip.UpdateDirectory(path, folderName);
        }

        private void Free()
        {
            foreach (var m in _toClose)
            {
                try
                {
                    m.Close();
                }
                catch
                {
                    // ignored
                }
            }
            _toClose.Clear();
        }

        private void AddFileFromStream(string fileName, Stream stream)
        {
            _zip.AddEntry(fileName, stream);
        }

        /// <summary>
        /// Call only one of the two Get methods, and only once, because afterwards the added
        /// streams are closed.
        /// </summary>
        public byte[] GetCompressedBytesAndCloseStreams()
        {
            using (var ms = new MemoryStream())
            {
                _zip.Save(ms);
                Free();
                var bytes = ms.ToArray();
                return bytes;
            }
        }

        /// <summary>
        /// The returned stream is rewound to the start and belongs to the caller, who must dispose
        /// it.
        /// </summary>
        public MemoryStream GetCompressedStreamAndCloseStreams()
        {
            var ms = new MemoryStream();
            _zip.Save(ms);
            Free();
            ms.Seek(0, SeekOrigin.Begin);
            return ms;
        }
    }
}
