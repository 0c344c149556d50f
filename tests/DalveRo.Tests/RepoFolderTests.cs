/*
 * Exercises a folder tree that loads its contents lazily, over an in-memory provider. A folder
 * lists its subfolders once expanded and its files only when asked. Expanding a folder expands its
 * parents. Inserted files take their place by name, and reset discards everything loaded. The
 * constructor builds Docs with guide.xml and a specs folder, which holds spec-a.xml and a drafts
 * folder. It installs the provider on the module before making the root RepoFolder.
 */
using System.Linq;
using DalveRo.UI.Controls;
using Xunit;

namespace DalveRo.Tests
{
    public class RepoFolderTests
    {
        private MemoryDataProvider fProvider = new MemoryDataProvider("http://localhost/sites/dev");
        private RepoFolder fDocs;

        public RepoFolderTests()
        {
            RepositoryNode docs = fProvider.addFolder(null, "Docs");
            // addFolder returns a node whose Id locates the new folder; files below are then added
            // by folder path, such as "Docs/specs".
            fProvider.addFolder(fProvider.addFolder("Docs", "specs").Id, "drafts");
            fProvider.addFile("Docs", "guide.xml", new byte[0]);
            fProvider.addFile("Docs/specs", "spec-a.xml", new byte[0]);
            Module.Instance.DataProvider = fProvider;
            fDocs = new RepoFolder(docs, null);
        }

        private RepoFolder child(RepoFolder folder, string name)
        {
            return (RepoFolder)folder.Children.First(c => c.Name == name);
        }

        [Fact]
        public void AFolderLoadsItsFoldersWhenExpandedAndItsFilesWhenAsked()
        {
            // Before expansion Children already holds one entry, but getSelfAndDescendantFolders
            // reports no folder beyond Docs itself.
            Assert.Single(fDocs.Children);
            Assert.Empty(fDocs.getSelfAndDescendantFolders().Skip(1));

            fDocs.IsExpanded = true;
            fDocs.loadRepoFiles();

            Assert.Equal("specs", Assert.Single(fDocs.Children).Name);
            Assert.Equal("guide.xml", Assert.Single(fDocs.RepoFiles).Name);
            // After expansion the real subfolder replaces that entry, and the descendant walk
            // starts with the folder itself.
            Assert.Equal(new[] { "Docs", "specs" }, fDocs.getSelfAndDescendantFolders().Select(f => f.Name));
        }

        [Fact]
        public void ExpandingAFolderExpandsItsParentsAndTheDeepestAreTheLeaves()
        {
            fDocs.IsExpanded = true;
            RepoFolder specs = child(fDocs, "specs");
            specs.IsExpanded = true;
            RepoFolder drafts = child(specs, "drafts");
            drafts.IsExpanded = true;

            // With all three levels expanded only the deepest is a leaf. Collapsing specs makes
            // Docs the leaf, and expanding drafts again re-expands specs.
            Assert.Same(drafts, Assert.Single(fDocs.getAllExpandedLeafFolders()));
            specs.IsExpanded = false;
            Assert.Same(fDocs, Assert.Single(fDocs.getAllExpandedLeafFolders()));
            drafts.IsExpanded = true;
            Assert.True(specs.IsExpanded);
        }

        [Fact]
        public void NewFilesGoIntoLoadedListsInNameOrderAndAResetForgetsThem()
        {
            fDocs.IsExpanded = true;
            RepoFolder specs = child(fDocs, "specs");
            specs.loadRepoFiles();
            specs.insertFile(new RepositoryFile { Id = "b", Name = "SPEC-0.xml" });
            specs.insertFile(new RepositoryFile { Id = "c", Name = "spec-a.xml" });

            // Only two entries remain. "SPEC-0.xml" sorts first, and inserting "spec-a.xml", a
            // name already loaded from the provider, leaves one entry that carries the new Id.
            Assert.Equal(new[] { "b", "c" }, specs.RepoFiles.Select(f => f.Id));
            Assert.Same(specs, fDocs.searchFolder("Docs/specs"));
            Assert.Same(specs.RepoFiles[1], fDocs.searchFile("c"));

            // After reset, path lookups return null and the file list is empty until folders are
            // expanded and loaded again.
            fDocs.reset();
            Assert.Null(fDocs.searchFolder("Docs/specs"));
            Assert.Empty(fDocs.RepoFiles);
        }
    }
}
