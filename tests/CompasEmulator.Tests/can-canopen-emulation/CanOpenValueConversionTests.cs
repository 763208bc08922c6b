using Xunit;
using ZalmeMex.CanOpen;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// The raw values an emulated node serves are written with an entry's set converter and read
    /// back by the monitor with its get converter.
    /// </summary>
    public class CanOpenValueConversionTests
    {
        [Fact]
        public void SignedSixteenBitValuesKeepTheirSignThroughTheRawValue()
        {
            var hundredths = SomeDelegates.FloatDivideBy100FromSint16;
            Assert.Equal(65436u, hundredths.SetDelegate(-1.00f));
            Assert.Equal(-1.00f, hundredths.GetDelegate(65436u));

            var tenths = SomeDelegates.FloatFromSint16DivBy10;
            Assert.Equal(0xFFF6u, tenths.SetDelegate(-1.0f));
            Assert.Equal(-1.0f, tenths.GetDelegate(0xFFF6u));
        }

        [Fact]
        public void TemperaturesOffsetBySixtyComeBackAsWritten()
        {
            var temperature = SomeDelegates.FloatDivideBy100Less60FromUint16;
            Assert.Equal(8500u, temperature.SetDelegate(25f));
            Assert.Equal(25f, temperature.GetDelegate(8500u));
            Assert.Equal(-60f, temperature.GetDelegate(0u));
        }
    }
}
