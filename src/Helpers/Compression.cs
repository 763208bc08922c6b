/*
 * Wraps the IPWorks Zip component for four jobs: gzip-compressing a byte array, building a
 * one-entry zip archive in memory, listing the entry names of an archive file, and extracting a
 * single-entry archive to a folder. Each call creates its own component and sets its runtime
 * license before use, so the methods share no state.
 */
using System;
using System.Collections.Generic;

namespace ZalmeMex.Helpers
{
    static class Compression
    {
        /// <summary>
        /// Produces the gzip stream format rather than a zip archive, so the result holds the data
        /// without any entry name.
        /// </summary>
        public static byte[] GetCompressedZipOf(byte[] inputdata)
        {
            // Create a Zipstream object
            nsoftware.IPWorksZip.Zipstream myZipper = new nsoftware.IPWorksZip.Zipstream();
            myZipper.RuntimeLicense = "YOUR_IPWORKS_RUNTIME_LICENSE";
            myZipper.StreamFormat = nsoftware.IPWorksZip.ZipstreamStreamFormats.sfGzip;

            byte[] zippedData = myZipper.CompressData(inputdata);
            return zippedData;
        }

        public static byte[] GenerateZipFileOf(byte[] inputdata,string name)
        {
            // Create a Zip object
            nsoftware.IPWorksZip.Zip myZipper = new nsoftware.IPWorksZip.Zip();
            myZipper.RuntimeLicense = "YOUR_IPWORKS_RUNTIME_LICENSE";

            // The input becomes the only entry, under the given name, and the archive is written
            // to a second MemoryStream; ToArray after Compress returns the complete archive bytes.
            nsoftware.IPWorksZip.ZIPFile zf = new nsoftware.IPWorksZip.ZIPFile(name, new System.IO.MemoryStream(inputdata));
            myZipper.Files.Add(zf);

             System.IO.MemoryStream ms = new System.IO.MemoryStream();
            myZipper.SetArchiveOutputStream(ms);
            
            myZipper.Compress();

            byte[] myZipData = ms.ToArray();
            

            return myZipData;
        }

        public static List<string> GetListOfFilesInZip(string archFile)
        {
            List<string > myResult= new List<string>();

            nsoftware.IPWorksZip.Zip myZipper = new nsoftware.IPWorksZip.Zip();
            myZipper.RuntimeLicense = "YOUR_IPWORKS_RUNTIME_LICENSE";


            myZipper.ArchiveFile = archFile;
            
            // Any exception from Scan or from reading the entries makes the method return null
            // rather than an empty list, so a failed read can be told apart from an empty archive.
            try
            {
                myZipper.Scan();

                for (int i=0;i<myZipper.Files.Count;i++)
                {
                    myResult.Add(myZipper.Files[i].DecompressedName);
                }

                return myResult;
            }
            catch (Exception e)
            {
            }
            return null;
        }

        public static bool ExtractZipFile(string archFile, string extractPath)
        {
            nsoftware.IPWorksZip.Zip myZipper = new nsoftware.IPWorksZip.Zip();
            myZipper.RuntimeLicense = "YOUR_IPWORKS_RUNTIME_LICENSE";


            myZipper.ArchiveFile = archFile;
            myZipper.ExtractToPath = extractPath;

            try
            {
                myZipper.Scan();

                // Only an archive with exactly one entry is extracted; zero or several entries
                // return false without extracting anything.
                if (myZipper.Files.Count ==1 )
                {
 
                    myZipper.Extract(myZipper.Files[0].CompressedName);
                }
                else
                {
                    return false;
                }
                
            }
            catch (Exception e)
            {
                return false;
            }
            return true;
        }
    }
}
