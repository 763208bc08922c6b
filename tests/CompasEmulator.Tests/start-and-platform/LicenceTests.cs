using System;
using System.IO;
using Xunit;
using ZalmeMex.Features.License;

namespace CompasEmulator.Tests
{
    public class LicenceTests
    {
        [Fact]
        public void AFileThatIsNoLicenceKeyIsRefused()
        {
            var dir = Path.Combine(Path.GetTempPath(), "licence-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                // A key file in all but its root element.
                var path = Path.Combine(dir, "licenseKey_test.xml");
                File.WriteAllText(path, "<somethingElse version=\"1\"><product version=\"4.0\">Compas</product><options>ultimate</options>" +
                    "<macAddress>AB-CD-00-00-00-01</macAddress><key></key></somethingElse>");
                Assert.ThrowsAny<Exception>(() => new LicenseKey(path, "AB-CD-00-00-00-01"));
                Assert.Throws<FileNotFoundException>(() => new LicenseKey(Path.Combine(dir, "none.xml"), ""));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
