/*
 * Gives each test its own SharePoint replacement server on a private copy of the sample site, so
 * no test's writes reach the shared sample or other tests. The constructor copies the site and
 * starts the server. It then points the SharePointWebServices singleton at the server's URL with
 * custom properties cleared, and signs in a default user. Tests switch users with signIn and stop
 * the server with Dispose.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using SharePointServer;

namespace DalveRo.Tests
{
    /// <summary>
    /// A fresh copy of the sample site served by the SharePoint replacement, with the connector's
    /// SharePoint client pointed at it as the data provider sets it up.
    /// </summary>
    internal sealed class SharePointSite : IDisposable
    {
        private SiteServer fServer;

        public SharePointSite()
        {
            string here = AppDomain.CurrentDomain.BaseDirectory;
            Folder = TestFiles.NewFolder();
            copy(Path.Combine(here, "sample-site"), Folder);
            // users.xml is read from the output folder, not copied; "/sites/dev" is the path the
            // site is served under.
            fServer = new SiteServer(Folder, Path.Combine(here, "users.xml"), "/sites/dev");
            Url = fServer.start(0);
            // A new table drops settings an earlier test put on the shared module, such as a list
            // batch size.
            Module.Instance.CustomProperties = new Hashtable ();
            SharePointWebServices.Instance.Url = Url;
            signIn("alice");
        }

        public string Folder { get; private set; }

        public string Url { get; private set; }

        public void signIn(string user)
        {
            // Only the account name changes; the domain and password stay fixed.
            SharePointWebServices.Instance.Credentials = new NetworkCredential(user, "any password", "DEV");
        }

        public void Dispose()
        {
            fServer.Dispose();
        }

        /// <summary>
        /// Copies recursively; File.Copy is called without overwrite, which the fresh target folder
        /// allows.
        /// </summary>
        private static void copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
            {
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            }
            foreach (string dir in Directory.GetDirectories(from))
            {
                copy(dir, Path.Combine(to, Path.GetFileName(dir)));
            }
        }
    }
}
