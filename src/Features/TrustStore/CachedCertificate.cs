/*
 * Pairs a certificate subject with the bare file name, directory stripped, of the given path.
 */
using System.IO;

namespace ZalmeMex.Features.TrustStore
{
    public class CachedCertificate
    {
        public readonly string Subject;
        public readonly string File;
        
        public CachedCertificate(string file, string subject)
        {
            FileInfo fi = new FileInfo(file);
            Subject = subject;
            File = fi.Name ;
        }
    }
}
