// SharePoint replacement (stand-in, not the real server): the site it serves, kept as folders
// and files on disk. Each web is a folder holding a web.xml that names its document libraries,
// other lists and child webs; a library is a folder of the web. What SharePoint keeps beside the
// files (versions, checkouts, authors) lives in memory while the server runs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace SharePointServer
{
    internal sealed class SiteUser
    {
        public string Id;
        public string LoginName;
        public string Name;
        public string Email;
    }

    internal sealed class VersionEntry
    {
        public string Version;
        public long Size;
        public DateTime Created;
        public SiteUser CreatedBy;
        public string Comment;
    }

    /// <summary>
    /// What the server knows of a file or folder beyond its bytes. Version is "" until the first
    /// check-in; History holds the checked-in versions, newest first.
    /// </summary>
    internal sealed class ItemState
    {
        public int Id;
        public Guid UniqueId = Guid.NewGuid();
        public string Version = String.Empty;
        public SiteUser Author;
        public SiteUser Editor;
        public SiteUser CheckoutUser;
        public DateTime Created;
        public DateTime Modified;
        public byte[] CheckedInContent;
        public List<VersionEntry> History = new List<VersionEntry>();
    }

    internal sealed class SiteStore
    {
        private string fRoot;
        private List<SiteUser> fUsers;
        private Dictionary<string, ItemState> fStates = new Dictionary<string, ItemState>(StringComparer.OrdinalIgnoreCase);

        public SiteStore(string root, string usersFile)
        {
            fRoot = Path.GetFullPath(root);
            fUsers = XDocument.Load(usersFile).Root.Elements("User").Select(u => new SiteUser
            {
                Id = (string)u.Attribute("ID"),
                LoginName = (string)u.Attribute("LoginName"),
                Name = (string)u.Attribute("Name"),
                Email = (string)u.Attribute("Email")
            }).ToList();
        }

        public static string join(string webPath, string path)
        {
            return String.IsNullOrEmpty(webPath) ? path : (String.IsNullOrEmpty(path) ? webPath : webPath + "/" + path);
        }

        public string diskPath(string relPath)
        {
            return Path.Combine(fRoot, relPath.Replace('/', Path.DirectorySeparatorChar));
        }

        /// <summary>
        /// The web.xml of a web, or null when the path names no web: every part of it must be a
        /// child web declared by the web above.
        /// </summary>
        public XElement webDefinition(string webPath)
        {
            if (!String.IsNullOrEmpty(webPath))
            {
                int slash = webPath.LastIndexOf('/');
                XElement parent = webDefinition(slash < 0 ? String.Empty : webPath.Substring(0, slash));
                string name = webPath.Substring(slash + 1);
                if (parent == null || !parent.Elements("Web").Any(w => (string)w.Attribute("Name") == name))
                {
                    return null;
                }
            }
            string file = Path.Combine(diskPath(webPath), "web.xml");
            return File.Exists(file) ? XDocument.Load(file).Root : null;
        }

        /// <summary>
        /// The Library or List element of the web with that title, or null.
        /// </summary>
        public XElement listDefinition(string webPath, string listName)
        {
            XElement web = webDefinition(webPath);
            return web == null ? null : web.Elements().FirstOrDefault(
                e => (e.Name == "Library" || e.Name == "List") && (string)e.Attribute("Title") == listName);
        }

        /// <summary>
        /// Finds a user by login name; the domain is not compared, as sign-in is not rebuilt here.
        /// </summary>
        public SiteUser findUser(string loginName)
        {
            string user = loginName.Substring(loginName.LastIndexOf('\\') + 1);
            return fUsers.FirstOrDefault(u => String.Equals(
                u.LoginName.Substring(u.LoginName.LastIndexOf('\\') + 1), user, StringComparison.OrdinalIgnoreCase));
        }

        public IEnumerable<SiteUser> Users
        {
            get { return fUsers; }
        }

        /// <summary>
        /// The state of the file or folder at the path, made on first use: an existing file counts
        /// as checked in once, as version 1.0 by the first user.
        /// </summary>
        public ItemState state(string relPath)
        {
            ItemState state;
            if (!fStates.TryGetValue(relPath, out state))
            {
                string disk = diskPath(relPath);
                state = new ItemState { Id = fStates.Count + 1, Author = fUsers[0], Editor = fUsers[0] };
                state.Created = File.Exists(disk) ? File.GetCreationTime(disk) : Directory.GetCreationTime(disk);
                state.Modified = File.Exists(disk) ? File.GetLastWriteTime(disk) : Directory.GetLastWriteTime(disk);
                if (File.Exists(disk))
                {
                    state.Version = "1.0";
                    state.History.Add(new VersionEntry { Version = "1.0", Size = new FileInfo(disk).Length, Created = state.Modified, CreatedBy = fUsers[0], Comment = String.Empty });
                }
                fStates[relPath] = state;
            }
            return state;
        }

        /// <summary>
        /// The next version after a check-in: "1" is a major check-in (2.3 gives 3.0), anything
        /// else a minor one (2.3 gives 2.4).
        /// </summary>
        public static string nextVersion(string version, string checkinType)
        {
            string[] parts = String.IsNullOrEmpty(version) ? new[] { "0", "0" } : version.Split('.');
            int major = int.Parse(parts[0], CultureInfo.InvariantCulture);
            int minor = int.Parse(parts[1], CultureInfo.InvariantCulture);
            return checkinType == "1" ? (major + 1) + ".0" : major + "." + (minor + 1);
        }
    }
}
