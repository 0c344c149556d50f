/*
 * Runs the SharePoint data provider against a fresh copy of the sample site; the site is disposed
 * after each test. login accepts the listed user and sets UserName to the account without its
 * domain. Any refused login, including one with an empty name, clears UserName. searchFiles stays
 * below its start folder and applies the query's criteria. loadRepoFileInfo fills a file's version
 * only when none is set yet.
 */
using System;
using DalveRo.Search;
using Xunit;

namespace DalveRo.Tests
{
    public class SPDataProviderTests : IDisposable
    {
        private SharePointSite fSite = new SharePointSite();
        private SPDataProvider fProvider = new SPDataProvider();

        /// <summary>
        /// The provider as the connector sets it up: configured with the site's URL, then
        /// initialised.
        /// </summary>
        public SPDataProviderTests()
        {
            fProvider.configure("<Properties/>", fSite.Url, null);
            fProvider.initialize();
        }

        public void Dispose()
        {
            fSite.Dispose();
        }

        [Fact]
        public void LoggingInAsAListedUserFillsTheUserNameAndAnUnlistedUserIsRefused()
        {
            Assert.True(fProvider.login("DEV\\alice", "any password", ""));
            Assert.Equal("alice", fProvider.UserName);

            Assert.False(fProvider.login("DEV\\mallory", "any password", ""));
            Assert.Equal("", fProvider.UserName);

            fProvider.login("DEV\\alice", "any password", "");
            // A refusal after an earlier success still resets UserName, so a stale name never
            // survives a failed login.
            Assert.False(fProvider.login("", "any password", ""));
            Assert.Equal("", fProvider.UserName);
        }

        [Fact]
        public void SearchFindsTheDocumentsTheQueryAsksForBelowItsStartFolder()
        {
            fProvider.login("DEV\\alice", "any password", "");
            // The checkout runs as the user SharePointSite signed in, so the CheckedOutByMe search
            // below matches exactly this file.
            SharePointWebServices.Instance.checkOutFile(fSite.Url + "/Docs/specs/spec-b.xml");

            RepositoryNodeList mine = fProvider.searchFiles(new BuiltinQuery { StartFolder = "Docs", CheckedOutByMe = true });
            // Contains matching on "a.xml" picks spec-a.xml but not spec-b.xml in the same folder.
            RepositoryNodeList named = fProvider.searchFiles(new BuiltinQuery { StartFolder = "Docs/specs", FileName = "a.xml", FileNameOperator = TextOperator.Contains });

            Assert.Equal(fSite.Url + "/Docs/specs/spec-b.xml", Assert.Single(mine).Id);
            Assert.Equal("spec-a.xml", Assert.Single(named).Name);
            // A start folder in another subsite gives an empty list, while an unknown folder gives
            // null, so callers must tell "no matches" apart from a failure.
            Assert.Empty(fProvider.searchFiles(new BuiltinQuery { StartFolder = "team/TeamDocs", CheckedOutByMe = true }));
            Assert.Null(fProvider.searchFiles(new BuiltinQuery { StartFolder = "Docs/missing" }));
        }

        [Fact]
        public void LoadingAFilesInfoFillsItsVersionOnce()
        {
            fProvider.login("DEV\\alice", "any password", "");
            RepositoryFile guide = new RepositoryFile { Id = fSite.Url + "/Docs/guide.xml" };
            RepositoryFile known = new RepositoryFile { Id = guide.Id, Version = "0.9" };

            fProvider.loadRepoFileInfo(guide);
            // known already holds "0.9" and keeps it, while guide, created without a version,
            // receives the server's "1.0".
            fProvider.loadRepoFileInfo(known);

            Assert.Equal("1.0", guide.Version);
            Assert.Equal("0.9", known.Version);
        }
    }
}
