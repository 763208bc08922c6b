using System.Collections.Generic;
using Xunit;
using ZalmeMex.CustLibs.jsonCF;

namespace CompasEmulator.Tests
{
    public class JsonConverterTests
    {
        public class Item
        {
            public string key;
            public string path;
            public int[] ids;
            public double ratio;
        }

        [Fact]
        public void SerializedListReadsBackTheSame()
        {
            var list = new List<Item>
            {
                new Item { key = "a \"quoted\"\r\nline", path = "site/dc_system/1", ids = new[] { 1, 2 }, ratio = 0.1 },
                new Item { key = null, path = "", ids = new int[0], ratio = -2.5e10 },
            };

            string json = JsonConverter.Serialize(list, true);
            var back = JsonConverter.Deserialize<List<Item>>(json);

            Assert.Equal(2, back.Count);
            Assert.Equal(list[0].key, back[0].key);
            Assert.Equal(list[0].path, back[0].path);
            Assert.Equal(list[0].ids, back[0].ids);
            Assert.Equal(0.1, back[0].ratio);
            Assert.Null(back[1].key);
            Assert.Empty(back[1].ids);
            Assert.Equal(-2.5e10, back[1].ratio);
        }

        [Fact]
        public void MalformedJsonThrowsJsonException()
        {
            Assert.Throws<JsonException>(() => JsonConverter.Deserialize<List<Item>>("[{\"key\":\"a\" \"path\":\"b\"}]"));
        }
    }
}
