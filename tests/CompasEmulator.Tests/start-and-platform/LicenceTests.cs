using System;
using System.IO;
using Xunit;
using ZalmeMex.Features.License;

namespace CompasEmulator.Tests
{
    public class LicenceTests : IDisposable
    {
        readonly string _dir = Path.Combine(Path.GetTempPath(), "licence-tests-" + Guid.NewGuid().ToString("N"));

        public LicenceTests()
        {
            Directory.CreateDirectory(Path.Combine(_dir, "factory"));
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        string WriteKeyFile(string folder, string root, string key)
        {
            var path = Path.Combine(_dir, folder, "licenseKey_test.xml");
            File.WriteAllText(path,
                "<" + root + " version=\"1\" created=\"2020-01-01\">" +
                "<product version=\"4.0\" supplier=\"s\" pn=\"p\" sn=\"1\">Compas</product>" +
                "<options>ultimate</options>" +
                "<macAddress>AB-CD-00-00-00-01</macAddress>" +
                "<key>" + key + "</key>" +
                "</" + root + ">");
            return path;
        }

        [Fact]
        public void AKeyFileWhoseSignatureDoesNotVerifyGivesNoValidLicence()
        {
            var forgedSignature = Convert.ToBase64String(new byte[64]);
            var key = new LicenseKey(WriteKeyFile("factory", "licenseKey", forgedSignature), "AB-CD-00-00-00-01");

            Assert.Equal("ultimate", key.Options);
            Assert.Equal("factory", key.FilePath);
            Assert.False(key.SignatureValid);
            Assert.False(key.Valid);
        }

        [Fact]
        public void AFileThatIsNoLicenceKeyIsRefused()
        {
            var path = WriteKeyFile("factory", "somethingElse", "");
            Assert.ThrowsAny<Exception>(() => new LicenseKey(path, "AB-CD-00-00-00-01"));
            Assert.Throws<FileNotFoundException>(() => new LicenseKey(Path.Combine(_dir, "none.xml"), ""));
        }
    }
}
