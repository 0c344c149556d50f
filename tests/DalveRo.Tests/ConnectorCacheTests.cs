/*
 * Exercises the connector's local cache of repository documents: a ConnectorCache set up for user
 * Alice, and the CacheManager that writes copies and their records under that user's folder. Each
 * test instance points the shared Module at a new folder, used as both cache path and backup
 * location. Tests add copies through a separate CacheManager, then start a new ConnectorCache so
 * it reads what was stored. They check lookup by id and by file path, lock status, emptying with a
 * backup zip, and the latest-id map.
 */
using System;
using System.Collections;
using System.IO;
using System.IO.Compression;
using System.Text;
using Xunit;

namespace DalveRo.Tests
{
    public class ConnectorCacheTests
    {
        private const string Guide = "http://localhost/sites/dev/Docs/guide.xml";
        private const string Spec = "http://localhost/sites/dev/Docs/specs/spec-a.xml";
        /// <summary>
        /// The trailing slash lets the user folder and file names be appended directly.
        /// </summary>
        private string fRoot = TestFiles.NewFolder() + "/";
        private MemoryDataProvider fProvider = new MemoryDataProvider("http://localhost/sites/dev");

        public ConnectorCacheTests()
        {
            // The module is shared by all tests, so each test instance points it at its own new
            // folder.
            Module.Instance.CustomProperties = new Hashtable { { "cachePath", fRoot }, { "cacheBackupLocation", fRoot } };
            // Registering the user makes the user's cache folder.
            startCache();
        }

        /// <summary>
        /// The cache as the connector sets it up for a user.
        /// </summary>
        private ConnectorCache startCache()
        {
            // configure is given the memory provider; the view-fallback test sets versions on that
            // provider.
            ConnectorCache cache = new ConnectorCache();
            cache.registerUser("Alice");
            cache.configure("", fProvider, null);
            return cache;
        }

        private CacheManager userCacheManager()
        {
            return new CacheManager(fRoot + "alice\\");
        }

        [Fact]
        public void ACachedCopyIsFoundAgainByIdAndByItsFilePath()
        {
            // The true argument marks an edit copy. The next two arguments are the latest id and
            // the version-specific id, both the guide URL here.
            CacheRecord edited = userCacheManager().add(Encoding.UTF8.GetBytes("<topic/>"), "guide_1-0.xml", true, Guide, Guide, "", "1.0");

            // The cache is started after the add, so it finds the record written by the separate
            // manager.
            ConnectorCache cache = startCache();

            Assert.Equal("<topic/>", File.ReadAllText(edited.FilePath));
            Assert.True(cache.canRecoverFromFilePath(edited.FilePath));
            Assert.Equal(Guide, cache.getIdFromFilePath(edited.FilePath));
            // An edit copy in the cache gives -1, mine. Spec has no copy and gives 0.
            Assert.Equal(-1, cache.getLockStatus(Guide));
            Assert.Equal(0, cache.getLockStatus(Spec));
            Assert.Equal(edited.FilePath, cache.getFileByIdFromCache(Guide, true).FilePath);
            // A path that belongs to no cache record is not recoverable.
            Assert.False(cache.canRecoverFromFilePath(fRoot + "elsewhere.xml"));
        }

        [Fact]
        public void EmptyingTheCacheWithBackupZipsTheCheckedOutCopiesAndClearsTheRecords()
        {
            CacheManager manager = userCacheManager();
            CacheRecord edited = manager.add(Encoding.UTF8.GetBytes("draft"), "guide_1-0.xml", true, Guide, Guide, "", "1.0");
            CacheRecord viewed = manager.add(Encoding.UTF8.GetBytes("spec"), "spec-a_1-0_v.xml", false, Spec, Spec, "", "1.0");
            ConnectorCache cache = startCache();

            // true asks for a backup; the returned string is the zip's path.
            string zip = cache.emptyCache(true);

            using (ZipArchive archive = ZipFile.OpenRead(zip))
            {
                // Only the edit copy is backed up; the view copy is deleted without one.
                Assert.Single(archive.Entries);
                Assert.Equal("guide_1-0.xml", archive.Entries[0].Name);
            }
            Assert.False(File.Exists(edited.FilePath));
            Assert.False(File.Exists(viewed.FilePath));
            Assert.False(cache.canRecoverFromFilePath(edited.FilePath));
            // A freshly started cache confirms the records are gone from disk, not only from
            // memory.
            Assert.False(startCache().canRecoverFromFilePath(viewed.FilePath));
            // With nothing left to back up, emptying again makes no zip and returns "".
            Assert.Equal("", cache.emptyCache(true));
        }

        [Fact]
        public void ABackupKeepsTheNameOfAFileGivenByARelativePath()
        {
            // A bare file name, relative to the working directory; the zip entry must keep exactly
            // that name.
            string relative = Guid.NewGuid().ToString("N") + ".xml";
            File.WriteAllText(relative, "draft");
            try
            {
                ZipService.Instance.ZipFiles(new ArrayList { relative }, fRoot + "backup.zip");
            }
            finally
            {
                File.Delete(relative);
            }

            using (ZipArchive archive = ZipFile.OpenRead(fRoot + "backup.zip"))
            {
                Assert.Equal(relative, Assert.Single(archive.Entries).Name);
            }
        }

        [Fact]
        public void LookupsKeepViewAndEditCopiesApartByLatestAndSpecificId()
        {
            CacheManager manager = userCacheManager();
            // Both copies share a latest id and a version-specific id; only the edit flag tells
            // them apart.
            CacheRecord viewed = manager.add(new byte[0], "guide_1-0_v.xml", false, Guide, Guide + "?version=1.0", "", "1.0");
            CacheRecord edited = manager.add(new byte[0], "guide_1-0.xml", true, Guide, Guide + "?version=1.0", "", "1.0");

            Assert.Same(viewed, manager.getRecordByLatestId(Guide, false));
            Assert.Same(edited, manager.getRecordByLatestId(Guide, true));
            Assert.Same(viewed, manager.getRecordBySpecificId(Guide + "?version=1.0", false));
            Assert.Null(manager.getRecordBySpecificId(Guide + "?version=2.0", false));
            Assert.Equal(edited.FilePath, manager.getFilePathFromId(null, Guide, true, false));

            // Removing the edit copy deletes its file but leaves the view copy, which has the same
            // ids.
            manager.remove(Guide + "?version=1.0", Guide, true, false);
            Assert.False(File.Exists(edited.FilePath));
            Assert.Null(manager.getRecordByLatestId(Guide, true));
            Assert.Same(viewed, manager.getRecordByLatestId(Guide, false));
        }

        [Fact]
        public void AViewRequestFallsBackToTheViewCopyWhileItsVersionIsCurrent()
        {
            CacheRecord viewed = userCacheManager().add(new byte[0], "spec-a_1-0_v.xml", false, Spec, Spec, "", "1.0");
            ConnectorCache cache = startCache();
            // The provider reports 1.0, the cached view copy's version, so the cache may serve
            // that copy.
            fProvider.Versions[Spec] = "1.0";

            Assert.Equal(viewed.FilePath, cache.getFileByIdFromCache(Spec, true).FilePath);
            // A document with no cached copy gives a record with an empty path, not null.
            Assert.Equal("", cache.getFileByIdFromCache(Guide, false).FilePath);
        }

        [Fact]
        public void TheLatestIdMapPointsAnOldLatestIdAtTheNewerRecord()
        {
            CacheManager manager = userCacheManager();
            manager.add(new byte[0], "old.xml", false, Guide, Guide + "?version=1.0", "", "1.0");
            // The newer record has its own latest id, Guide#2, until the map is updated below.
            CacheRecord newer = manager.add(new byte[0], "new.xml", false, Guide + "#2", Guide + "?version=2.0", "", "2.0");

            // After this update, a lookup by the old latest id Guide finds the newer record.
            manager.updateLatestIdMap(Guide, Guide + "?version=2.0", Guide + "#2", false);

            Assert.Same(newer, manager.getRecordByLatestId(Guide, false));
            // A new manager over the same folder also sees the mapping, so it is kept on disk.
            Assert.Equal(newer.FilePath, userCacheManager().getRecordByLatestId(Guide, false).FilePath);
        }
    }
}
