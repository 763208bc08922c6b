using System.Text;
using Xunit;
using ZalmeMex.WebSrv.Content;

namespace CompasEmulator.Tests
{
    public class EmbeddedRessourcesTests
    {
        [Fact]
        public void PagesFilesAreServedByTheirFileNames()
        {
            // index.html links ./style.css and functions.js, manual.html style_manual.css: the manifest
            // name ZalmeMex.WebSrv.Content.EmbeddedResources.style_manual.css must come back as the file name.
            Assert.True(EmbeddedRessources.RessourceExist("style.css"));
            Assert.True(EmbeddedRessources.RessourceExist("style_manual.css"));
            Assert.Contains("function GetContentHTML(", Encoding.UTF8.GetString(EmbeddedRessources.GetRessource("functions.js")));
            Assert.Null(EmbeddedRessources.GetRessource("EmbeddedResources/style.css"));
        }
    }
}
