/*
 * Checks how LinkValueConverter stores a link inside a document under each reference mode, and how
 * it turns a stored link back into a full URL. Each converter is built over a MemoryDataProvider
 * whose repository URL ends in a slash.
 */
using Xunit;

namespace DalveRo.Tests
{
    public class LinkValueConverterTests
    {
        private const string Site = "http://localhost:8080/sites/dev";
        private const string Document = Site + "/Docs/guide/intro.xml";

        private static ILinkValueConverter converter(string referenceMode)
        {
            // The trailing slash on the repository URL must not produce a double slash in any
            // result.
            return LinkValueConverter.createLinkValueConvert(new MemoryDataProvider(Site + "/"), referenceMode);
        }

        [Fact]
        public void RelativeLinkResolvesBackToTheAbsoluteIdAndTheReverse()
        {
            ILinkValueConverter relative = converter("relative");

            // From Docs/guide/intro.xml, the target is one folder up, then in shared.
            Assert.Equal("../shared/terms.xml", relative.internalizeResourceId(Site + "/Docs/shared/terms.xml", Document));
            Assert.Equal(Site + "/Docs/shared/terms.xml", relative.convertDocResourceIDIntoResourceLocator("../shared/terms.xml", Document));
            Assert.Equal(Site + "/Docs/guide/img/a.png", relative.convertDocResourceIDIntoResourceLocator("img/a.png", Document));
            // A URL outside the site is passed through unchanged.
            Assert.Equal("http://elsewhere.org/a.xml", relative.convertDocResourceIDIntoResourceLocator("http://elsewhere.org/a.xml", Document));
        }

        [Fact]
        public void EachReferenceModeStoresItsOwnForm()
        {
            string target = Site + "/Docs/shared/terms.xml";

            // Mode names match in any case. Absolute mode stores the path below the site, leading
            // slash included.
            Assert.Equal("/Docs/shared/terms.xml", converter("Absolute").internalizeResourceId(target, Document));
            Assert.Equal(target, converter("absolute").convertDocResourceIDIntoResourceLocator("/Docs/shared/terms.xml", Document));
            Assert.Equal("http://elsewhere/x.xml", converter("absolute").internalizeResourceId("http://elsewhere/x.xml", Document));
            // id mode stores the full URL, and a null mode reads it back unchanged.
            Assert.Equal(target, converter("id").internalizeResourceId(target, Document));
            Assert.Equal(target, converter(null).convertDocResourceIDIntoResourceLocator(target, Document));
        }
    }
}
