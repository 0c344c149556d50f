// SharePoint replacement (stand-in, not the real server): the web methods the connector calls,
// answered from the site on disk. Lists, Dws, Versions, UserGroup and Webs, as SharePoint's SOAP
// services answer them, with the row attributes and result shapes the connector reads.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace SharePointServer
{
    /// <summary>
    /// A failure that the server answers with a SOAP fault.
    /// </summary>
    internal sealed class SoapFault : Exception
    {
        public SoapFault(string message) : base(message)
        {
        }
    }

    internal sealed class SiteServices
    {
        public static readonly XNamespace NS = "http://schemas.microsoft.com/sharepoint/soap/";
        private static readonly XNamespace RS = "urn:schemas-microsoft-com:rowset";
        private static readonly XNamespace Z = "#RowsetSchema";

        private SiteStore fStore;
        private string fSitePath;

        public SiteServices(SiteStore store, string sitePath)
        {
            fStore = store;
            fSitePath = sitePath;
        }

        /// <summary>
        /// Runs one web method of a service for the web at webPath; the result is an XElement, a
        /// string or a bool.
        /// </summary>
        public object invoke(string service, string method, string webPath, XElement args, SiteUser user, string siteUrl)
        {
            switch (service + "." + method)
            {
                case "lists.GetListItems":
                    return getListItems(webPath, args);
                case "lists.GetListCollection":
                    return getListCollection(webPath);
                case "lists.CheckOutFile":
                    return checkOutFile(arg(args, "pageUrl"), user);
                case "lists.UndoCheckOut":
                    return undoCheckOut(arg(args, "pageUrl"), user);
                case "lists.CheckInFile":
                    return checkInFile(arg(args, "pageUrl"), arg(args, "comment"), arg(args, "CheckinType"), user);
                case "dws.GetDwsData":
                    return getDwsData(webPath, arg(args, "document"), user);
                case "dws.CreateFolder":
                    return changeFolder(webPath, arg(args, "url"), true);
                case "dws.DeleteFolder":
                    return changeFolder(webPath, arg(args, "url"), false);
                case "versions.GetVersions":
                    return getVersions(arg(args, "fileName"));
                case "usergroup.GetUserInfo":
                    return getUserInfo(arg(args, "userLoginName"));
                case "webs.GetWebCollection":
                    return getWebCollection(webPath, siteUrl);
                default:
                    throw new SoapFault("Unknown method " + method + " of " + service + ".asmx");
            }
        }

        #region Helpers

        private static XElement child(XElement parent, string localName)
        {
            return parent == null ? null : parent.Elements().FirstOrDefault(e => e.Name.LocalName == localName);
        }

        private static string arg(XElement args, string name)
        {
            XElement e = child(args, name);
            return e == null ? null : e.Value;
        }

        private static string attr(XElement e, string name)
        {
            return e == null ? null : (string)e.Attribute(name);
        }

        private static string format(DateTime date)
        {
            return date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        private static XElement error(int id, string message)
        {
            return new XElement("Error", new XAttribute("ID", id), message);
        }

        /// <summary>
        /// The site-relative path of a document URL, or null when the URL is outside the site.
        /// </summary>
        private string relativePath(string url)
        {
            Uri uri;
            if (url == null || !Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                return null;
            }
            string path = Uri.UnescapeDataString(uri.AbsolutePath);
            return path.StartsWith(fSitePath + "/") ? path.Substring(fSitePath.Length + 1) : null;
        }

        private string existingFile(string url)
        {
            string rel = relativePath(url);
            return (rel != null && File.Exists(fStore.diskPath(rel))) ? rel : null;
        }

        #endregion

        #region Lists

        private XElement getListCollection(string webPath)
        {
            XElement lists = new XElement(NS + "Lists");
            foreach (XElement list in fStore.webDefinition(webPath).Elements().Where(e => e.Name == "Library" || e.Name == "List"))
            {
                string title = attr(list, "Title");
                lists.Add(new XElement(NS + "List", new XAttribute("Title", title),
                    new XAttribute("ID", "{" + fStore.state(SiteStore.join(webPath, title)).UniqueId + "}"),
                    new XAttribute("BaseType", list.Name == "Library" ? "1" : "0")));
            }
            return lists;
        }

        /// <summary>
        /// Lists a library folder (its files and folders) or, with Scope="Recursive", every file
        /// below it; keeps the items the Where clause accepts, orders them, and returns one page of
        /// RowLimit rows, with ListItemCollectionPositionNext when more remain.
        /// </summary>
        private XElement getListItems(string webPath, XElement args)
        {
            string listName = arg(args, "listName");
            XElement list = fStore.listDefinition(webPath, listName);
            if (list == null)
            {
                throw new SoapFault("List '" + listName + "' does not exist at site " + webPath + ".");
            }
            XElement query = child(child(args, "query"), "Query");
            XElement options = child(child(args, "queryOptions"), "QueryOptions");
            string folder = arg(options, "Folder");
            bool recursive = attr(child(options, "ViewAttributes"), "Scope") == "Recursive";
            string position = attr(child(options, "Paging"), "ListItemCollectionPositionNext");
            int rowLimit;
            if (!Int32.TryParse(arg(args, "rowLimit"), out rowLimit) || rowLimit <= 0)
            {
                rowLimit = 100;
            }

            string folderPath = SiteStore.join(webPath, String.IsNullOrEmpty(folder) ? listName : folder);
            if (!String.IsNullOrEmpty(folder) && folder != listName && !folder.StartsWith(listName + "/"))
            {
                throw new SoapFault("Folder '" + folder + "' is not in list '" + listName + "'.");
            }
            List<string> items = new List<string>();
            if (list.Name == "Library")
            {
                string disk = fStore.diskPath(folderPath);
                if (!Directory.Exists(disk))
                {
                    throw new SoapFault("Folder '" + folderPath + "' does not exist.");
                }
                IEnumerable<string> found = recursive
                    ? Directory.GetFiles(disk, "*", SearchOption.AllDirectories)
                    : Directory.GetDirectories(disk).Concat(Directory.GetFiles(disk));
                items = found.Select(p => folderPath + "/" + p.Substring(disk.Length + 1).Replace(Path.DirectorySeparatorChar, '/')).ToList();
                items.Sort(StringComparer.Ordinal);
            }

            XElement where = child(query, "Where");
            if (where != null)
            {
                items = items.Where(item => matches(where.Elements().First(), item)).ToList();
            }
            XElement orderBy = child(query, "OrderBy");
            if (orderBy != null)
            {
                foreach (XElement field in orderBy.Elements().Reverse())
                {
                    bool ascending = attr(field, "Ascending") != "FALSE";
                    string name = attr(field, "Name");
                    List<string> sorted = ascending
                        ? items.OrderBy(item => fieldValue(item, name, false), Comparer.Instance).ToList()
                        : items.OrderByDescending(item => fieldValue(item, name, false), Comparer.Instance).ToList();
                    items = sorted;
                }
            }

            int start = 0;
            if (position != null)
            {
                Int32.TryParse(position.Substring(position.IndexOf("p_ID=") + 5), out start);
            }
            List<string> page = items.Skip(start).Take(rowLimit).ToList();
            XElement data = new XElement(RS + "data", new XAttribute("ItemCount", page.Count), page.Select(row));
            if (start + rowLimit < items.Count)
            {
                data.Add(new XAttribute("ListItemCollectionPositionNext", "Paged=TRUE&p_ID=" + (start + rowLimit)));
            }
            return new XElement(NS + "listitems", new XAttribute(XNamespace.Xmlns + "rs", RS.NamespaceName),
                new XAttribute(XNamespace.Xmlns + "z", Z.NamespaceName), data);
        }

        /// <summary>
        /// A z:row with the ows_ attributes of a file or folder; lookup values are "id;#value".
        /// </summary>
        private XElement row(string relPath)
        {
            ItemState state = fStore.state(relPath);
            string id = state.Id + ";#";
            string name = relPath.Substring(relPath.LastIndexOf('/') + 1);
            bool isFolder = Directory.Exists(fStore.diskPath(relPath));
            XElement row = new XElement(Z + "row",
                new XAttribute("ows_FSObjType", id + (isFolder ? "1" : "0")),
                new XAttribute("ows_LinkFilename", name),
                new XAttribute("ows_FileLeafRef", id + name),
                new XAttribute("ows_FileRef", id + fSitePath.TrimStart('/') + "/" + relPath),
                new XAttribute("ows_UniqueId", id + "{" + state.UniqueId + "}"),
                new XAttribute("ows_Created", format(state.Created)),
                new XAttribute("ows_Modified", format(state.Modified)),
                new XAttribute("ows_Created_x0020_Date", id + format(state.Created)),
                new XAttribute("ows_Last_x0020_Modified", id + format(state.Modified)),
                new XAttribute("ows_Author", state.Author.Id + ";#" + state.Author.Name),
                new XAttribute("ows_Editor", state.Editor.Id + ";#" + state.Editor.Name));
            if (!isFolder)
            {
                // Backslashes in meta-info values are doubled, as SharePoint writes them.
                row.Add(new XAttribute("ows__UIVersionString", state.Version),
                    new XAttribute("ows_File_x0020_Size", id + new FileInfo(fStore.diskPath(relPath)).Length),
                    new XAttribute("ows_MetaInfo", id + "vti_author:SR|" + state.Author.LoginName.Replace("\\", "\\\\")
                        + "\r\nvti_modifiedby:SR|" + state.Editor.LoginName.Replace("\\", "\\\\") + "\r\n"));
                if (state.CheckoutUser != null)
                {
                    row.Add(new XAttribute("ows_CheckoutUser", state.CheckoutUser.Id + ";#" + state.CheckoutUser.Name));
                }
            }
            return row;
        }

        /// <summary>
        /// The value of a field for CAML: text, a date, or a user (by numeric id with LookupId,
        /// else by name); null for an empty field.
        /// </summary>
        private object fieldValue(string relPath, string field, bool lookupId)
        {
            ItemState state = fStore.state(relPath);
            SiteUser user;
            switch (field)
            {
                case "FileLeafRef":
                case "LinkFilename":
                    return relPath.Substring(relPath.LastIndexOf('/') + 1);
                case "Created":
                    return state.Created;
                case "Modified":
                    return state.Modified;
                case "Author":
                    user = state.Author;
                    break;
                case "Editor":
                    user = state.Editor;
                    break;
                case "CheckoutUser":
                    user = state.CheckoutUser;
                    break;
                default:
                    throw new SoapFault("Field '" + field + "' does not exist.");
            }
            return user == null ? null : (lookupId ? user.Id : user.Name);
        }

        /// <summary>
        /// Evaluates a CAML condition: And/Or of two conditions, or a comparison of a field with a
        /// Value. Text compares ignoring case; a DateTime value compares by day.
        /// </summary>
        private bool matches(XElement condition, string relPath)
        {
            string op = condition.Name.LocalName;
            if (op == "And")
            {
                return condition.Elements().All(c => matches(c, relPath));
            }
            if (op == "Or")
            {
                return condition.Elements().Any(c => matches(c, relPath));
            }
            XElement fieldRef = child(condition, "FieldRef");
            object actual = fieldValue(relPath, attr(fieldRef, "Name"), attr(fieldRef, "LookupId") == "TRUE");
            if (op == "IsNull" || op == "IsNotNull")
            {
                return (actual == null) == (op == "IsNull");
            }
            string expected = arg(condition, "Value");
            if (actual == null)
            {
                return op == "Neq";
            }
            int compared = (actual is DateTime)
                ? ((DateTime)actual).Date.CompareTo(DateTime.Parse(expected, CultureInfo.InvariantCulture).Date)
                : String.Compare((string)actual, expected, StringComparison.OrdinalIgnoreCase);
            switch (op)
            {
                case "Eq":
                    return compared == 0;
                case "Neq":
                    return compared != 0;
                case "Gt":
                    return compared > 0;
                case "Lt":
                    return compared < 0;
                case "Contains":
                    return ((string)actual).IndexOf(expected, StringComparison.OrdinalIgnoreCase) >= 0;
                case "BeginsWith":
                    return ((string)actual).StartsWith(expected, StringComparison.OrdinalIgnoreCase);
                default:
                    throw new SoapFault("Unknown CAML element " + op + ".");
            }
        }

        /// <summary>
        /// Orders field values: empty first, text ignoring case.
        /// </summary>
        private sealed class Comparer : IComparer<object>
        {
            public static readonly Comparer Instance = new Comparer();

            public int Compare(object x, object y)
            {
                if (x == null || y == null)
                {
                    return (x == null ? 0 : 1) - (y == null ? 0 : 1);
                }
                return (x is string) ? String.Compare((string)x, (string)y, StringComparison.OrdinalIgnoreCase) : ((IComparable)x).CompareTo(y);
            }
        }

        private bool checkOutFile(string pageUrl, SiteUser user)
        {
            string rel = existingFile(pageUrl);
            if (rel == null || fStore.state(rel).CheckoutUser != null)
            {
                return false;
            }
            ItemState state = fStore.state(rel);
            state.CheckoutUser = user;
            state.CheckedInContent = File.ReadAllBytes(fStore.diskPath(rel));
            return true;
        }

        /// <summary>
        /// Gives back the content the file had when it was checked out; a file never checked in
        /// can't be undone.
        /// </summary>
        private bool undoCheckOut(string pageUrl, SiteUser user)
        {
            string rel = existingFile(pageUrl);
            if (rel == null || fStore.state(rel).CheckoutUser != user || fStore.state(rel).CheckedInContent == null)
            {
                return false;
            }
            ItemState state = fStore.state(rel);
            File.WriteAllBytes(fStore.diskPath(rel), state.CheckedInContent);
            state.CheckoutUser = null;
            state.CheckedInContent = null;
            return true;
        }

        private bool checkInFile(string pageUrl, string comment, string checkinType, SiteUser user)
        {
            string rel = existingFile(pageUrl);
            if (rel == null || fStore.state(rel).CheckoutUser != user)
            {
                return false;
            }
            ItemState state = fStore.state(rel);
            state.Version = SiteStore.nextVersion(state.Version, checkinType);
            state.Editor = user;
            state.Modified = DateTime.Now;
            state.CheckoutUser = null;
            state.CheckedInContent = null;
            state.History.Insert(0, new VersionEntry { Version = state.Version, Size = new FileInfo(fStore.diskPath(rel)).Length, Created = state.Modified, CreatedBy = user, Comment = comment ?? String.Empty });
            return true;
        }

        #endregion

        #region Dws, Versions, UserGroup, Webs

        /// <summary>
        /// Checks that a web-relative path starts with one of the web's libraries; anything else is
        /// a fault, so that the client tries the next subsite split.
        /// </summary>
        private string libraryPath(string webPath, string path)
        {
            if (fStore.listDefinition(webPath, path.Split('/')[0]) == null)
            {
                throw new SoapFault("No list '" + path.Split('/')[0] + "' at site '" + webPath + "'.");
            }
            return SiteStore.join(webPath, path);
        }

        private string getDwsData(string webPath, string document, SiteUser user)
        {
            if (!String.IsNullOrEmpty(document))
            {
                string disk = fStore.diskPath(libraryPath(webPath, document));
                if (!Directory.Exists(disk) && !File.Exists(disk))
                {
                    return error(10, "FolderNotFound").ToString();
                }
            }
            XElement results = new XElement("Results",
                new XElement("Title", attr(fStore.webDefinition(webPath), "Title")),
                new XElement("LastUpdate", DateTime.Now.Ticks),
                new XElement("User", new XElement("Name", user.Name), new XElement("Email", user.Email)),
                new XElement("Members", fStore.Users.Select(u => new XElement("Member", new XElement("Name", u.Name)))),
                new XElement("Assignees"));
            return results.ToString(SaveOptions.DisableFormatting);
        }

        private string changeFolder(string webPath, string url, bool create)
        {
            if (String.IsNullOrEmpty(url))
            {
                return error(10, "FolderNotFound").ToString();
            }
            string disk = fStore.diskPath(libraryPath(webPath, url));
            if (create && Directory.Exists(disk))
            {
                return error(13, "AlreadyExists").ToString();
            }
            if (!Directory.Exists(create ? Path.GetDirectoryName(disk) : disk) || url.IndexOf('/') < 0)
            {
                return error(10, "FolderNotFound").ToString();
            }
            if (create)
            {
                Directory.CreateDirectory(disk);
            }
            else
            {
                Directory.Delete(disk, true);
            }
            return "<Result/>";
        }

        private XElement getVersions(string fileName)
        {
            string rel = existingFile(fileName);
            if (rel == null)
            {
                throw new SoapFault("File '" + fileName + "' does not exist.");
            }
            ItemState state = fStore.state(rel);
            return new XElement(NS + "results", state.History.Select(v => new XElement(NS + "result",
                new XAttribute("version", (v.Version == state.Version ? "@" : "") + v.Version),
                new XAttribute("url", fileName),
                new XAttribute("created", format(v.Created)),
                new XAttribute("createdBy", v.CreatedBy.LoginName),
                new XAttribute("size", v.Size),
                new XAttribute("comments", v.Comment))));
        }

        private XElement getUserInfo(string loginName)
        {
            SiteUser user = fStore.findUser(loginName ?? String.Empty);
            if (user == null)
            {
                throw new SoapFault("User cannot be found.");
            }
            XNamespace directory = NS.NamespaceName + "directory/";
            return new XElement(directory + "GetUserInfo", new XElement(directory + "User",
                new XAttribute("ID", user.Id), new XAttribute("Sid", "S-1-5-21-" + user.Id),
                new XAttribute("Name", user.Name), new XAttribute("LoginName", user.LoginName),
                new XAttribute("Email", user.Email), new XAttribute("Notes", ""),
                new XAttribute("IsSiteAdmin", "False"), new XAttribute("IsDomainGroup", "False")));
        }

        private XElement getWebCollection(string webPath, string siteUrl)
        {
            return new XElement(NS + "Webs", fStore.webDefinition(webPath).Elements("Web").Select(w =>
            {
                string path = SiteStore.join(webPath, attr(w, "Name"));
                return new XElement(NS + "Web", new XAttribute("Title", attr(fStore.webDefinition(path), "Title")),
                    new XAttribute("Url", siteUrl + "/" + path));
            }));
        }

        #endregion
    }
}
