using System.Collections.Generic;
using Xunit;
using ZalmeMex.Elements;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Monitoring;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// The site's description (Features/SiteMgr/DescriptionUser, held by the site's proxy) as the program builds it:
    /// its name set by its element path heads the web pages' title and is the site's short description.
    /// </summary>
    public class SiteDescriptionTests
    {
        [Fact]
        public void TheSiteNameSetByItsPathHeadsThePageTitle()
        {
            var globals = new CompasGlobals(new List<ICanDriverPhy>());
            globals.Devices.InitDefaultIfNoInventory();
            string value = null;

            Assert.DoesNotContain(" - ", globals.HtmlGenerator.WebPageTitle("EN"));
            Assert.Equal(SomeEnum.SetValueCode.Ok, globals.Site.SetValue("site/1/description_table/description/2/value", "North Hill", 0));
            Assert.Equal(SomeEnum.SetValueCode.Ok, globals.Site.GetValue("site/1/description_table/description/2/value", ref value, 0));
            Assert.Equal("North Hill", value);
            Assert.StartsWith("North Hill - ", globals.HtmlGenerator.WebPageTitle("EN"));
            Assert.Equal("North Hill", globals.Site.ProxyS.MyShortDescription());
        }
    }
}
