/*
 * Imports a folder tree on disk into the repository folder "Docs" of a MemoryDataProvider, then
 * checks the created folders, stored content, rewritten links and locks. The constructor writes
 * five files into a new source folder, one of them not XML. It also installs the provider and an
 * "id" link converter on the shared Module instance. import() wires an FSSource to an ICCESource
 * through an EIManager. Further tests check FSSource's folder and file listing and the relative
 * and absolute path math in fsHleper.
 */
using System.Collections;
using System.IO;
using System.Text;
using DalveRo.Core;
using DalveRo.UI.Dialogs;
using xmlspToFileSystem;
using Xunit;

namespace DalveRo.Tests
{
    public class ImportTests
    {
        private const string Site = "http://localhost/sites/dev";
        private static readonly char Sep = Path.DirectorySeparatorChar;
        private string fSource = TestFiles.NewFolder();
        private MemoryDataProvider fProvider = new MemoryDataProvider(Site);

        public ImportTests()
        {
            // guide links to a file in a subfolder, and spec-a links to a sibling with a fragment.
            // Import must therefore rewrite links across folders and keep fragments.
            write("guide.xml", "<topic><xref href='specs/spec-a.xml'/></topic>");
            write("notes.txt", "not imported");
            write("specs/spec-a.xml", "<topic><xref href='spec-b.xml#t1'/></topic>");
            write("specs/spec-b.xml", "<topic id='t1'/>");
            write("specs/drafts/spec-c.xml", "<topic/>");
            // Docs must exist before the import; specs and drafts are left for the import to
            // create.
            fProvider.addFolder(null, "Docs");
            Module.Instance.DataProvider = fProvider;
            Module.Instance.LinkValueConverter = LinkValueConverter.createLinkValueConvert(fProvider, "id");
        }

        private void write(string path, string content)
        {
            string file = Path.Combine(fSource, path.Replace('/', Sep));
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, content);
        }

        private string content(string id)
        {
            return Encoding.UTF8.GetString(fProvider.Content[id]);
        }

        /// <summary>
        /// Imports the source folder into the repository folder "Docs" as the import dialog does.
        /// </summary>
        private bool import()
        {
            IDataProvider provider = fProvider;
            DataSource fsSource = new FSSource(fSource, Sep, '#', '/');
            DataSource cmsDestSource = new ICCESource("Docs", Sep, '#', '/', ref provider, "", "/SharePoint/Docs");
            // "*.xml" keeps notes.txt out of the import, and "href" names the attribute whose
            // links are rewritten.
            EIManager manager = new EIManager(ref fsSource, ref cmsDestSource, "*.xml", "xml", "href", false);
            return manager.doStartImport(null);
        }

        [Fact]
        public void ImportsAFolderTreeAndRewritesLinksToTheImportedDocuments()
        {
            Assert.True(import());

            // Folders are created parent first: specs inside Docs, then drafts inside Docs/specs.
            Assert.Equal(new[] { "Docs + specs", "Docs/specs + drafts" }, fProvider.CreatedFolders);
            // Only the four XML files are stored.
            Assert.Equal(4, fProvider.Content.Count);
            Assert.Equal("<topic/>", content(Site + "/Docs/specs/drafts/spec-c.xml"));
            // With the id converter, a link is stored as the target's full URL, with the fragment
            // #t1 kept.
            Assert.Contains("href=\"" + Site + "/Docs/specs/spec-b.xml#t1\"", content(Site + "/Docs/specs/spec-a.xml"));
            Assert.Contains("href=\"" + Site + "/Docs/specs/spec-a.xml\"", content(Site + "/Docs/guide.xml"));
            // The import leaves nothing checked out.
            Assert.Equal(0, fProvider.getLockStatus(Site + "/Docs/guide.xml"));
        }

        [Fact]
        public void ADocumentLockedByAnotherUserIsLeftAsItIs()
        {
            // guide already exists under another user's lock (1). spec-b exists unlocked and may
            // be overwritten.
            string guide = fProvider.addFile("Docs", "guide.xml", Encoding.UTF8.GetBytes("<theirs/>"));
            string spec = fProvider.addFile(fProvider.addFolder("Docs", "specs").Id, "spec-b.xml", Encoding.UTF8.GetBytes("<old/>"));
            fProvider.Locks[guide] = 1;

            Assert.True(import());

            // The locked guide keeps its content and its lock, yet the import still reports
            // success.
            Assert.Equal("<theirs/>", content(guide));
            Assert.Equal(1, fProvider.getLockStatus(guide));
            Assert.Equal("<topic id='t1'/>", content(spec));
            // specs already exists, so drafts is the only folder created.
            Assert.Equal(new[] { "Docs/specs + drafts" }, fProvider.CreatedFolders);
        }

        [Fact]
        public void TheFileSourceListsFoldersBelowItsRootAndTheFilesItsFilterAccepts()
        {
            Hashtable files = new Hashtable();
            Hashtable folders = new Hashtable();

            // The ';'-separated patterns match in any case. *.XML takes the four XML files and
            // notes.* the text file, five in all. Folder keys are relative to the source root.
            new FSSource(fSource, Sep, '#', '/').getDataStructure(ref files, ref folders, "*.XML;notes.*");

            Assert.Equal(5, files.Count);
            Assert.True(files.ContainsKey(Path.Combine(fSource, "notes.txt")));
            ArrayList folderKeys = new ArrayList(folders.Keys);
            folderKeys.Sort();
            Assert.Equal(new object[] { "specs", "specs" + Sep + "drafts" }, folderKeys.ToArray());
        }

        [Theory]
        [InlineData("/src/specs/a.xml", "/src/guide.xml", "../guide.xml")]
        [InlineData("/src/", "/src/specs/drafts/c.xml", "specs/drafts/c.xml")]
        [InlineData("/src/guide.xml", "/other/b.xml", "../other/b.xml")]
        public void RelativePathsAreTakenFromTheBaseFilesFolder(string basePath, string path, string expected)
        {
            EILogText log = null;
            // A file base uses its parent folder, and a base ending in "/" is itself the folder. A
            // path in another tree climbs out with "..".
            Assert.Equal(expected, fsHleper.getRelativePath(basePath, path, '#', '/', ref log));
        }

        [Theory]
        [InlineData("/SharePoint/Docs/specs/a.xml", "../guide.xml", '/', "/SharePoint/Docs/guide.xml")]
        [InlineData("/src/specs/a.xml", "drafts/c.xml", '|', "|src|specs|drafts|c.xml")]
        public void AbsolutePathsResolveAgainstTheBaseFilesFolder(string basePath, string path, char separator, string expected)
        {
            EILogText log = null;
            // The result uses the given separator throughout: with '|', /src/specs/a.xml and
            // drafts/c.xml give |src|specs|drafts|c.xml.
            Assert.Equal(expected, fsHleper.getAbsolutePath(basePath, path, '#', separator, ref log));
        }
    }
}
