using System.Collections.Generic;
using Xunit;
using ZalmeMex.Elements;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Monitoring;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// The site's description (Features/SiteMgr/DescriptionUser, held by the site's proxy) as the program builds it:
    /// its name and GPS position set by their element paths, the name heading the web pages' title.
    /// </summary>
    public class SiteDescriptionTests
    {
        [Fact]
        public void TheSiteNameAndPositionAreSetByTheirPathsAndTheNameHeadsThePageTitle()
        {
            var globals = new CompasGlobals(new List<ICanDriverPhy>());
            globals.Devices.InitDefaultIfNoInventory();
            string value = null;

            Assert.DoesNotContain(" - ", globals.HtmlGenerator.WebPageTitle("EN"));
            Assert.Equal(SomeEnum.SetValueCode.Ok, globals.Site.SetValue("site/1/description_table/description/2/value", "North Hill", 0));
            Assert.Equal(SomeEnum.SetValueCode.Ok, globals.Site.GetValue("site/1/description_table/description/2/value", ref value, 0));
            Assert.Equal("North Hill", value);
            Assert.StartsWith("North Hill - ", globals.HtmlGenerator.WebPageTitle("EN"));

            Assert.Equal(SomeEnum.SetValueCode.Ok, globals.Site.SetValue("site/1/description_table/description/31/value", "45.5", 0));
            Assert.NotEqual(SomeEnum.SetValueCode.Ok, globals.Site.SetValue("site/1/description_table/description/31/value", "95", 0));
            Assert.Equal(SomeEnum.SetValueCode.Ok, globals.Site.GetValue("site/1/description_table/description/31/value", ref value, 0));
            Assert.Equal("45.5", value);
        }
    }
}
