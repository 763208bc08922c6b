using Xunit;
using ZalmeMex.Elements;

namespace CompasEmulator.Tests
{
    public class CoreModelTests
    {
        [Fact]
        public void RecordQueueKeepsOnlyTheNewestSamples()
        {
            var minutes = new QueueSafe<DateAvMinMax>(3);
            for (var i = 0; i < 5; i++)
            {
                minutes.EnqueueAndReduceTo(new DateAvMinMax { Average = i, Min = i, Max = i }, 3);
            }

            Assert.Equal(3, minutes.Count);
            Assert.Equal(2f, minutes.Dequeue().Average);
            Assert.Equal(3f, minutes.Dequeue().Average);
            Assert.Equal(4f, minutes.Dequeue().Average);
        }

        [Fact]
        public void ValueOutsideItsRangeIsRefusedWithTheRangeInTheAnswer()
        {
            var code = SomeEnum.SetValueCode.InvalidData.NotInValidRange("0", "7200");

            Assert.False(SomeEnum.SetValueSuccess(code));
            Assert.Equal("INVALID DATA (valid range: 0 .. 7200)", SomeEnum.SetValueCodeToString(code));
            Assert.True(SomeEnum.SetValueSuccess(SomeEnum.SetValueCode.Ok));
        }
    }
}
