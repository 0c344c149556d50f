/*
 * Table tests for FileService converting between document-relative and absolute paths, with the
 * document's folder as the base.
 */
using Xunit;

namespace DalveRo.Tests
{
    public class FileServiceTests
    {
        [Theory]
        [InlineData("./test/test.xml", "D:/docs/abc.xml", "D:/docs/test/test.xml")]
        [InlineData("test.xml", "/Docs/sub/a.xml", "/Docs/sub/test.xml")]
        [InlineData("../b.xml", "/Docs/sub/a.xml", "/Docs/b.xml")]
        [InlineData("../../../b.xml", "/Docs/a.xml", "../../../b.xml")]
        [InlineData("", "/Docs/a.xml", "")]
        public void RelativePathsResolveAgainstTheDocumentsFolder(string relative, string document, string expected)
        {
            // Going above the root, as ../../../b.xml from /Docs/a.xml does, returns the relative
            // path unchanged. An empty path stays empty.
            Assert.Equal(expected, FileService.Instance.convertToAbsolutePath(relative, document));
        }

        [Theory]
        [InlineData("D:/docs/test/test.xml", "D:/docs/abc.xml", "test/test.xml")]
        [InlineData("/Docs/b.xml", "/Docs/sub/a.xml", "../b.xml")]
        [InlineData("/docs/SUB/c.xml", "/Docs/sub/a.xml", "c.xml")]
        [InlineData("E:/docs/b.xml", "D:/docs/a.xml", "E:/docs/b.xml")]
        public void AbsolutePathsBecomeRelativeToTheDocumentsFolder(string absolute, string document, string expected)
        {
            // Folder names match in any case, so /docs/SUB equals /Docs/sub. A path on another
            // drive stays absolute.
            Assert.Equal(expected, FileService.Instance.convertToRelativePath(absolute, document));
        }
    }
}
