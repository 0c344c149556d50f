/*
 * Drives the SharePointWebServices client against a private site. It lists libraries, subsites and
 * folders, also in pages. It creates folders, checks files out, uploads, and checks in minor and
 * major versions. It undoes checkouts and reads user info and document properties. It searches
 * recursively. It also shows how failures are reported for unknown folders and for files another
 * user holds. Me is the default user's display name, passed to listing and search calls that
 * return IsCheckedOutByMe.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;
using DalveRo.Search;
using Xunit;

namespace DalveRo.Tests
{
    public class SharePointWebServicesTests : IDisposable
    {
        private const string Me = "Alice Author";
        private SharePointSite fSite = new SharePointSite();

        private SharePointWebServices Services
        {
            get { return SharePointWebServices.Instance; }
        }

        public void Dispose()
        {
            fSite.Dispose();
        }

        private static string names(RepositoryNodeList nodes)
        {
            // Folders get a trailing slash, so one string shows both the order and the kind of
            // every node.
            return string.Join(",", nodes.Select(n => n.Name + (n is RepositoryFile ? "" : "/")));
        }

        [Fact]
        public void ListsTheLibrariesAndSubsitesOfTheSite()
        {
            RepositoryNodeList root = Services.getListCollection();

            // Here the subsite comes first and is typed Subsite; listing a subsite by name yields
            // its libraries, and a library path yields its files.
            Assert.Equal("team/,Docs/", names(root));
            Assert.Equal(RepositoryNodeType.Subsite, root[0].NodeType);
            Assert.Equal("TeamDocs/", names(Services.getListItems("team", Me)));
            Assert.Equal("notes.xml", names(Services.getListItems("team/TeamDocs", Me)));
        }

        [Fact]
        public void ListsAFolderAcrossSeveralPages()
        {
            // With a batch size of "1", each two-item folder spans several pages. The joined
            // result must still match a single listing and keep full URLs as ids.
            Module.Instance.CustomProperties = new Hashtable { { "listBatchSize", "1" } };

            Assert.Equal("guide.xml,specs/", names(Services.getListItems("Docs", Me)));
            RepositoryNodeList specs = Services.getListItems("Docs/specs", Me);
            Assert.Equal("spec-a.xml,spec-b.xml", names(specs));
            Assert.Equal(fSite.Url + "/Docs/specs/spec-b.xml", specs[1].Id);
        }

        [Fact]
        public void CreatesAFolder()
        {
            Assert.True(Services.createFolder("Docs/specs/drafts"));

            Assert.Equal("drafts/,spec-a.xml,spec-b.xml", names(Services.getListItems("Docs/specs", Me)));
            // A full site URL is accepted as well as a site-relative path.
            Assert.True(Services.createFolder(fSite.Url + "/Docs/specs/final"));
        }

        [Fact]
        public void ChecksOutUploadsAndChecksInMinorAndMajorVersions()
        {
            string url = fSite.Url + "/Docs/guide.xml";

            Assert.True(Services.checkOutFile(url));
            RepositoryFile listed = (RepositoryFile)Services.getListItems("Docs", Me)[0];
            Assert.True(listed.IsCheckedOutByMe);
            Assert.NotNull(Services.uploadData(url, Encoding.UTF8.GetBytes("<topic>v1.1</topic>")));
            // The minor check-in takes 1.0 to 1.1 and releases the checkout, so the next listing
            // shows the file as not checked out.
            Assert.True(Services.checkInFile(url, "minor", false));
            Assert.Equal("1.1", Services.getLatestVersion(url));
            Assert.False(((RepositoryFile)Services.getListItems("Docs", Me)[0]).IsCheckedOut);

            Assert.True(Services.checkOutFile(url));
            // The major check-in, with the flag true, takes 1.1 to 2.0. Nothing was uploaded in
            // between, so the 1.1 content carries over.
            Assert.True(Services.checkInFile(url, "major", true));
            Assert.Equal("2.0", Services.getLatestVersion(url));
            Assert.Equal("<topic>v1.1</topic>", Encoding.UTF8.GetString(Services.downloadData(url)));
        }

        [Fact]
        public void UndoingACheckoutRestoresTheCheckedInContent()
        {
            string url = fSite.Url + "/team/TeamDocs/notes.xml";
            byte[] original = Services.downloadData(url);

            Assert.True(Services.checkOutFile(url));
            Assert.NotNull(Services.uploadData(url, Encoding.UTF8.GetBytes("draft")));
            Assert.True(Services.undoCheckOutFile(url));

            // Undoing discards the uploaded draft along with the checkout, byte for byte.
            Assert.Equal(original, Services.downloadData(url));
            Assert.False(((RepositoryFile)Services.getListItems("team/TeamDocs", Me)[0]).IsCheckedOut);
        }

        [Fact]
        public void ReadsTheUserInfoOfTheSignedInUser()
        {
            SPUserInfo user = new SPUserInfo("DEV\\alice");

            // The result only reports success; Id, display name and email are written into the
            // object passed in.
            Assert.True(Services.getUserInfo(user));
            Assert.Equal("1", user.Id);
            Assert.Equal(Me, user.Name);
            Assert.Equal("alice@example.com", user.Email);
        }

        [Fact]
        public void SearchesRecursivelyWithTheCriteriaOfABuiltinQuery()
        {
            Services.checkOutFile(fSite.Url + "/Docs/specs/spec-b.xml");
            BuiltinQuery query = new BuiltinQuery { FileName = "spec", FileNameOperator = TextOperator.StartsWith };

            Assert.Equal("spec-a.xml,spec-b.xml", names(search(query)));
            query.CheckedOutByMe = true;
            Assert.Equal("spec-b.xml", names(search(query)));
            // Tomorrow is the bound: every file was modified before it and none after, so the date
            // alone selects all three files or none.
            query = new BuiltinQuery { ModifiedDate = DateTime.Today.AddDays(1), ModifiedDateOperator = DateOperator.Before };
            Assert.Equal("guide.xml,spec-a.xml,spec-b.xml", names(search(query)));
            query.ModifiedDateOperator = DateOperator.After;
            Assert.Equal("", names(search(query)));
        }

        private RepositoryNodeList search(BuiltinQuery query)
        {
            // Searches below Docs, so guide.xml and the files in specs are all candidates;
            // criterion and ordering come from the query object.
            return Services.searchListItems("Docs", Me, 1, query.Criterion, query.OrderByFields, true, true);
        }

        [Fact]
        public void ReadsTheDocumentsProperties()
        {
            FetchInfo info = new FetchInfo();

            Services.doFetchInfoExtra(info, fSite.Url + "/Docs/specs/spec-a.xml", Me);

            Assert.Equal("1.0", info.VersionId);
            Assert.Equal("DEV\\alice", info.CreatedBy);
            Assert.Equal(Me, info.ModifiedBy);
            // The reported size must equal the copied file's length on disk.
            Assert.Equal(new System.IO.FileInfo(fSite.Folder + "/Docs/specs/spec-a.xml").Length, (long)info.Size);
            // Raw list fields stay available in DocumentProperties under their ows_ names.
            Assert.Equal("spec-a.xml", info.DocumentProperties["ows_FileLeafRef"]);
        }

        [Fact]
        public void AnUnknownFolderIsReportedAsAnError()
        {
            Assert.Null(Services.getListItems("Docs/missing", Me));
            // An unknown folder yields null plus a nonzero ErrorId, not an exception, and creating
            // a folder below it returns false.
            Assert.NotEqual(0, Services.ErrorId);
            Assert.False(Services.createFolder("Docs/missing/child"));
        }

        [Fact]
        public void AFileCheckedOutByAnotherUserCanNeitherBeCheckedOutNorWritten()
        {
            string url = fSite.Url + "/Docs/guide.xml";
            fSite.signIn("bob");
            // The other user's checkout makes the file held by someone other than the default
            // user.
            Assert.True(Services.checkOutFile(url));

            fSite.signIn("alice");
            // While another user holds the file, checkout, upload and check-in all fail, and
            // listings report the holder's display name as CheckoutUser.
            Assert.False(Services.checkOutFile(url));
            Assert.Null(Services.uploadData(url, new byte[] { 1 }));
            Assert.False(Services.checkInFile(url, "", false));
            Assert.Equal("Bob Reviewer", ((RepositoryFile)Services.getListItems("Docs", Me)[0]).CheckoutUser);
        }
    }
}
