/*
 * Tests how BootloaderHelper compares a node's software revision with a firmware file's, and how
 * it validates HEX lines. Each comparison parses the node string and the file name separately,
 * then passes both revisions to CompareRevisionGlobal. The result is -1 when the node is older
 * than the file, 1 when newer and 0 when equal.
 */
using Xunit;
using ZalmeMex.Can.Bootloader;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// The rules by which the bootloader picks the nodes to upgrade or downgrade to a firmware file
    /// and accepts the lines of a HEX file.
    /// </summary>
    public class BootloaderRevisionTests
    {
        /// <summary>
        /// Both parses must succeed, or the test fails before any comparison. The sign is the
        /// node's revision relative to the file's.
        /// </summary>
        static int CompareNodeSoftwareWithFile(string nodeSoftware, string fileName)
        {
            uint nodeMajor = 0, nodeMinor = 0, fileMajor = 0, fileMinor = 0;
            string nodeLetter = "", fileLetter = "";
            Assert.True(BootloaderHelper.GetSWRevisionFromString(ref nodeSoftware, ref nodeMajor, ref nodeMinor, ref nodeLetter));
            Assert.True(BootloaderHelper.GetRevisionFromFileName(fileName, ref fileMajor, ref fileMinor, ref fileLetter));
            return BootloaderHelper.CompareRevisionGlobal(nodeMajor, nodeMinor, nodeLetter, fileMajor, fileMinor, fileLetter);
        }

        [Fact]
        public void ANodeOnAnOlderSoftwareThanTheFileIsOlderAndOnTheSameIsEqual()
        {
            Assert.Equal(-1, CompareNodeSoftwareWithFile("SOFT 000030 05", "SOFT_000030_06.hex"));
            Assert.Equal(1, CompareNodeSoftwareWithFile("SOFT 000030 07", "SOFT_000030_06.hex"));
            Assert.Equal(0, CompareNodeSoftwareWithFile("SOFT 000030 06", "SOFT_000030_06.hex"));
        }

        [Fact]
        public void AnUnnumberedBuildIsNeverTakenAsNewer()
        {
            // "XX" stands where the revision number goes. On either side it gives -1, so an
            // upgrade to or from such a build is never refused as a downgrade.
            Assert.Equal(-1, CompareNodeSoftwareWithFile("SOFT 000030 XX", "SOFT_000030_06.hex"));
            Assert.Equal(-1, CompareNodeSoftwareWithFile("SOFT 000030 06", "SOFT_000030_XX.hex"));
        }

        [Fact]
        public void RevisionsWithMinorAndLetterCompareMajorThenMinorThenLetter()
        {
            Assert.Equal(-1, CompareNodeSoftwareWithFile("v2.3a", "module_2.3b.acan"));
            // Minors compare as numbers: 12 against 3 gives 1, where a text comparison would give
            // -1.
            Assert.Equal(1, CompareNodeSoftwareWithFile("v2.12", "module_2.3.acan"));
            Assert.Equal(-1, CompareNodeSoftwareWithFile("v1.9", "module_2.1.acan"));
        }

        [Fact]
        public void AZeroMajorRevisionKeepsItsMinor()
        {
            // 0.5 is older than 1.2 (not read as 5.0).
            Assert.Equal(-1, CompareNodeSoftwareWithFile("v0.5", "module_1.2.acan"));
        }

        [Fact]
        public void AHexLineIsValidOnlyWithItsChecksum()
        {
            // The checksum byte makes the record's bytes sum to zero modulo 256. Here
            // 03+00+30+00+02+33+7A is 0xE2, and 0x100−0xE2 is 0x1E, so 1E passes and 1F fails.
            Assert.True(BootloaderHelper.LineIsValid(":0300300002337A1E"));
            Assert.False(BootloaderHelper.LineIsValid(":0300300002337A1F"));
            Assert.False(BootloaderHelper.LineIsValid(""));
        }
    }
}
