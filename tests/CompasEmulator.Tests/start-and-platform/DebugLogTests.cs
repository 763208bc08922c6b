/*
 * Checks that a CompasDebug built with no globals reports "Empty File" until something is logged.
 * After that, lines added through AddToListDebug and through DebugStrings.AddString come back
 * together in one text in the order they were added, and exceptions come back in a separate text.
 */
using System;
using Xunit;
using ZalmeMex.Monitoring;

namespace CompasEmulator.Tests
{
    public class DebugLogTests
    {
        [Fact]
        public void TheDebugLogsGiveBackWhatWasLoggedUnderEitherName()
        {
            var debug = new CompasDebug(null);
            Assert.Equal("Empty File", debug.GetTextDebug().ToString());

            debug.AddToListDebug("Starting Application");
            debug.DebugStrings.AddString("Loading Inventory");
            debug.AddToListExceptions(new InvalidOperationException("boom"));

            var text = debug.GetTextDebug().ToString();
            Assert.Contains(" : Starting Application\r\n", text);
            Assert.True(text.IndexOf("Starting Application") < text.IndexOf("Loading Inventory"));
            Assert.Contains("InvalidOperationException: boom", debug.GetTextExceptions().ToString());
        }
    }
}
