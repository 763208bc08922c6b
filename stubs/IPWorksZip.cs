// Stands in for nsoftware.IPWorksZip (the IPWorks Zip library's Zip and Zipstream components),
// which no package registry serves. Only the members the program calls are here (Helpers/
// Compression.cs): gzip compression of a buffer, a zip archive written to a stream, and the
// listing and extraction of the entries of a zip file, done with System.IO.Compression.
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace nsoftware.IPWorksZip
{
    public enum ZipstreamStreamFormats
    {
        sfGzip
    }

    /// <summary>
    /// Compresses a buffer as one gzip stream.
    /// </summary>
    public class Zipstream
    {
        public string RuntimeLicense { get; set; }

        public ZipstreamStreamFormats StreamFormat { get; set; }

        public byte[] CompressData(byte[] inputData)
        {
            using (var output = new MemoryStream())
            {
                using (var gzip = new GZipStream(output, CompressionMode.Compress, true))
                {
                    gzip.Write(inputData, 0, inputData.Length);
                }
                return output.ToArray();
            }
        }
    }

    /// <summary>
    /// One entry of a zip archive: its name, and its content when it is to be compressed.
    /// </summary>
    public class ZIPFile
    {
        public string DecompressedName { get; set; }

        public string CompressedName { get; set; }

        public Stream InputStream { get; set; }

        public ZIPFile(string decompressedName, Stream inputStream)
        {
            DecompressedName = decompressedName;
            CompressedName = decompressedName;
            InputStream = inputStream;
        }
    }

    /// <summary>
    /// A zip archive: Compress writes Files into the archive; Scan lists the entries of
    /// ArchiveFile into Files; Extract writes one entry under ExtractToPath.
    /// </summary>
    public class Zip
    {
        private Stream _archiveOutputStream;

        public string RuntimeLicense { get; set; }

        public string ArchiveFile { get; set; }

        public string ExtractToPath { get; set; }

        public List<ZIPFile> Files { get; private set; }

        public Zip()
        {
            Files = new List<ZIPFile>();
        }

        public void SetArchiveOutputStream(Stream outputStream)
        {
            _archiveOutputStream = outputStream;
        }

        public void Compress()
        {
            Stream output = _archiveOutputStream ?? new FileStream(ArchiveFile, FileMode.Create);
            try
            {
                using (var archive = new ZipArchive(output, ZipArchiveMode.Create, true))
                {
                    foreach (ZIPFile file in Files)
                    {
                        ZipArchiveEntry entry = archive.CreateEntry(file.CompressedName);
                        using (Stream entryStream = entry.Open())
                        {
                            file.InputStream.CopyTo(entryStream);
                        }
                    }
                }
            }
            finally
            {
                if (_archiveOutputStream == null)
                {
                    output.Dispose();
                }
            }
        }

        public void Scan()
        {
            Files.Clear();
            using (ZipArchive archive = ZipFile.OpenRead(ArchiveFile))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    Files.Add(new ZIPFile(entry.FullName, null));
                }
            }
        }

        public void Extract(string compressedName)
        {
            using (ZipArchive archive = ZipFile.OpenRead(ArchiveFile))
            {
                ZipArchiveEntry entry = archive.GetEntry(compressedName);
                if (entry == null)
                {
                    throw new FileNotFoundException("No entry " + compressedName + " in " + ArchiveFile);
                }
                string destination = Path.Combine(ExtractToPath ?? "", entry.FullName);
                string folder = Path.GetDirectoryName(destination);
                if (!string.IsNullOrEmpty(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                entry.ExtractToFile(destination, true);
            }
        }
    }
}
