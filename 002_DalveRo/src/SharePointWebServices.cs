/*
 * Wraps the SharePoint Lists, Dws, Versions, UserGroup and Webs SOAP services, plus plain HTTP
 * transfers, behind a lazily created singleton whose Url and Credentials feed every request. Most
 * path-based operations first remove the site URL from their argument where it is present.
 * GetSubsitePaths then splits the rest into candidate subsite and directory pairs, and each pair
 * is tried against the endpoint built by getService until one succeeds. A static CacheNode tree
 * remembers subsite and library names learned from successful calls, so later splits can skip a
 * known subsite prefix. Failures are mostly caught and reported through ErrorId and ErrorMsg, with
 * a null or false result.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Collections;
using System.Xml;
using System.Windows.Forms;
using System.IO;
using DalveRo.Search.OM;

namespace DalveRo {

  /// <summary>
  /// Provides low-level access to SharePoint web services.
  /// Note: This is not a general-purpose wrapper for SharePoint web services,
  /// since the methods provided by this class are customized/modified to meet
  /// the needs of this plugin.
  /// </summary>
  public class SharePointWebServices {

    /// <summary>
    /// One candidate split of a path. Subsite selects the web whose _vti_bin endpoints are called,
    /// and Directory is the remainder handed to the service call, such as a list, folder or
    /// list/folder path.
    /// </summary>
    public class SubsitePath {
      public SubsitePath(string subsite, string directory) {
        this.Subsite = subsite;
        this.Directory = directory;
      }

      public string Subsite { get; private set; }
      public string Directory { get; private set; }
    }

    /// <summary>
    /// Node of the static subsite cache. Each node holds one path segment, and IsSubsite tells
    /// whether that segment belongs to a subsite or is the first segment below one, such as a
    /// document library name.
    /// </summary>
    private class CacheNode {
      public CacheNode(CacheNode parent, string partName, bool isSubsite)
        : this(parent, partName, isSubsite, false) {

      }

      /// <summary>
      /// Only rootCacheNode is built with isRoot set. BuildPath stops at a root node and
      /// DetermineSubsite skips name matching for it, so the root's PartName is never compared.
      /// </summary>
      public CacheNode(CacheNode parent, string partName, bool isSubsite, bool isRoot) {
        this.IsRoot = isRoot;
        this.Parent = parent;
        this.PartName = partName;
        this.IsSubsite = isSubsite;
      }

      public bool IsRoot { get; private set; }

      public CacheNode Parent { get; private set; }

      public string PartName { get; private set; }

      public bool IsSubsite { get; private set; }


      /// <summary>
      /// Children keep insertion order, and DetermineSubsite returns the first child branch that
      /// matches, so this order decides between competing branches.
      /// </summary>
      private List<CacheNode> children = new List<CacheNode>();

      /// <summary>
      /// List.Contains compares references here, because the class does not override equality.
      /// cacheSubsite looks up an existing child by name before creating one, so names stay unique
      /// under each parent.
      /// </summary>
      public void AddChild(CacheNode childNode) {
        if (!children.Contains(childNode)) {
          children.Add(childNode);
        }
      }

      public List<CacheNode> Children {
        get { return children; }
      }

      /// <summary>
      /// Joins the PartName values from the node up to, but not including, the root. Example: root
      /// -&gt; "a" -&gt; "b" is built as "/a/b" by prepending, and the leading slash is then
      /// removed to give "a/b". A null node gives null, and the root itself gives "".
      /// </summary>
      public static string BuildPath(CacheNode cacheNode) {
        if (cacheNode == null) {
          return null;
        }
        StringBuilder path = new StringBuilder();

        CacheNode currentCacheNode = cacheNode;
        while (currentCacheNode != null && !currentCacheNode.IsRoot) {
          path.Insert(0, currentCacheNode.PartName);
          path.Insert(0, '/');
          currentCacheNode = currentCacheNode.Parent;
        }

        if (path.Length > 0) {
          path.Remove(0, 1);
        }

        return path.ToString();
      }
    }

    /// <summary>
    /// Shared by every instance and left untouched by Dispose, so cached subsites persist for the
    /// life of the process.
    /// </summary>
    private static CacheNode rootCacheNode = new CacheNode(null, "/", true, true);

    /// <summary>
    /// Walks the cache tree against the split path. The root consumes no part and tries each child
    /// at the same index. A matching subsite node tries its children at the next index and returns
    /// its own path if none matches deeper. A matching non-subsite node, such as a library, returns
    /// its parent's path. Example: with cache a(subsite)-&gt;Docs(library) and path "a/Docs/f", a
    /// matches part 0 and Docs matches part 1 without being a subsite, so "a" is returned. Null
    /// means no cached prefix applies.
    /// </summary>
    private static string DetermineSubsite(string[] parts, int partIndex, CacheNode currentCacheNode) {

      // Running out of parts before a cached branch ends yields null for that branch, so a path
      // shorter than a cached chain does not match it.
      if (parts == null || parts.Length <= 0 || currentCacheNode == null || partIndex >= parts.Length) {
        return null;
      }

      if (currentCacheNode.IsRoot || String.Compare(parts[partIndex], currentCacheNode.PartName) == 0) {

        if (currentCacheNode.IsRoot || currentCacheNode.IsSubsite) {

          if (currentCacheNode.Children != null && currentCacheNode.Children.Count > 0) {

            // The index stays put at the root because the root's "/" name corresponds to no
            // element of parts.
            int nextPartIndex = currentCacheNode.IsRoot ? partIndex : partIndex + 1;
            foreach (CacheNode childNode in currentCacheNode.Children) {

              string returnVal = DetermineSubsite(parts, nextPartIndex, childNode);
              if (returnVal != null) {
                return returnVal;
              }
            }
          }

          // Nothing under the root matched, so there is no cached prefix at all.
          if (currentCacheNode.IsRoot) {
            return null;
          }
          return CacheNode.BuildPath(currentCacheNode);

        } else {
          if (currentCacheNode.Parent == null) {
            return "";
          }
          // The library belongs to its parent subsite, so the parent's path is the subsite. A
          // library cached directly under the root gives "", which GetSubsitePaths ignores because
          // it needs a non-empty prefix, but which IsCachedSubsite still counts as a match.
          return CacheNode.BuildPath(currentCacheNode.Parent);
        }
      } else {
        return null;
      }
    }

    /// <summary>
    /// Stores subsite and path information in cache.
    /// </summary>
    /// <param name="subsite"></param>
    /// <param name="path"></param>
    private static void cacheSubsite(string subsite, string path) {

      // A subsite of "/" denotes the top-level site and contributes no tokens.
      if (String.Compare(subsite, "/") == 0) {
        subsite = "";
      }
      CacheNode currentCacheNode = rootCacheNode;

      // The tokens are every segment of subsite followed by only the first segment of path, so
      // deeper folder segments are never cached. Example: subsite "a/b" with path "Docs/x/y" gives
      // the tokens a, b, Docs.
      List<string> tokens = new List<string>();
      if (!String.IsNullOrEmpty(subsite)) {
        string[] subsiteParts = subsite.Split('/');
        tokens.AddRange(subsiteParts);
      }
      if (!String.IsNullOrEmpty(path)) {
        string[] pathParts = path.Split('/');
        tokens.Add(pathParts[0]);
      }

      // Walks down from the root, reusing a child whose PartName compares equal (a case-sensitive,
      // culture-based String.Compare) and creating one otherwise. IsSubsite is set only when a
      // node is created, so an existing node keeps its original flag whatever later calls pass.
      for (int i = 0; i < tokens.Count; i++) {
        string partName = tokens[i];
        CacheNode nextNode = null;
        foreach (CacheNode node in currentCacheNode.Children) {
          if (String.Compare(node.PartName, partName) == 0) {
            nextNode = node;
            break;
          }
        }
        if (nextNode == null) {
          // If the path is not empty, we need to explicitly indicate
          // if the node is a subsite only if it's one of the subsite's
          // tokens.
          nextNode = new CacheNode(currentCacheNode, partName, String.IsNullOrEmpty(path) || i < (tokens.Count - 1));
          currentCacheNode.AddChild(nextNode);
        }
        currentCacheNode = nextNode;
      }
    }

    /// <summary>
    /// Cache-assisted overload, used by every public operation that resolves a path into
    /// candidates.
    /// </summary>
    private static SubsitePath[] GetSubsitePaths(string path) {
      return GetSubsitePaths(path, true);
    }

    /// <summary>
    /// Determine if give path start with cached Subsite
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public static bool IsCachedSubsite(string path) {

      // A null path throws here. The result is true whenever DetermineSubsite finds any match,
      // including "" for a library cached directly under the root, so a top-level library path
      // such as "Docs/f" also counts.
      string[] pathParts = path.Split('/');

      string returnVal = DetermineSubsite(pathParts, 0, rootCacheNode);

      return !(returnVal == null);
    }

    /// <summary>
    /// Return an array of supsite paths for the given path.
    /// </summary>
    /// <param name="path">a path.</param>
    /// <returns>an array of subsite paths.</returns>
    private static SubsitePath[] GetSubsitePaths(string path, bool useCache) {

      //keep track of all sites
      List<SubsitePath> subsiteList = new List<SubsitePath>();

      path = path.Trim();

      // The site root is a single candidate with no directory.
      if (path == "/") {
        subsiteList.Add(new SubsitePath("/", ""));
        return subsiteList.ToArray();
      }

      //check the Subsites list
      string nextSubsite = "";

      if (useCache) {
        // Check with it there is already a subsite cached. If there is then we can
        // use it, else we would have to do recursive search for subsite.
        string[] pathParts = path.Split('/');

        string cachedSubsitePath = DetermineSubsite(pathParts, 0, rootCacheNode);

        // A cached prefix is used only when it is non-empty, appears in the path and is shorter
        // than the path. The prefix and the slash after it are then removed and carried in
        // nextSubsite, so no candidate shorter than the cached subsite is produced. Example:
        // cached "a" and path "a/b/c" leave path "b/c".
        if ((cachedSubsitePath != null) && (cachedSubsitePath.Length > 0) && path.Contains(cachedSubsitePath) && path.Length > cachedSubsitePath.Length) {
          nextSubsite = cachedSubsitePath;
          path = path.Remove(0, cachedSubsitePath.Length + 1);
        }
      }

      // The whole path as a subsite with no directory is added first; the front insertions below
      // push it to the end of the list.
      subsiteList.Add(new SubsitePath((String.IsNullOrEmpty(nextSubsite) ? "" : (nextSubsite + "/")) + path, ""));

      string testSubSite = null;
      string testDir = "";

      int len = path.Length;

      // Each slash found while scanning backward from the end yields a split, inserted at the
      // front so that shorter subsites come first. A slash at index 0 is not a split point.
      // Example without cache, "a/b/c": slashes at 3 and then 1 give ("a/b","c") and then
      // ("a","b/c"), and the loop stops when LastIndexOf returns -1.
      while ((len = path.LastIndexOf('/', len - 1)) > 0) {
        testSubSite = (String.IsNullOrEmpty(nextSubsite) ? "" : (nextSubsite + "/")) + path.Substring(0, len);
        testDir = path.Substring(len + 1, path.Length - len - 1);
        subsiteList.Insert(0, new SubsitePath(testSubSite, testDir));
      }

      // The cached subsite, or "" for the top level, with the whole path as directory goes first.
      // The final order for "a/b/c" without cache is therefore ("","a/b/c"), ("a","b/c"),
      // ("a/b","c"), ("a/b/c",""). Callers stop at the first candidate that succeeds.
      subsiteList.Insert(0, new SubsitePath(nextSubsite, path));

      return subsiteList.ToArray();
    }

    /// <summary>
    /// Emits one CAML comparison element named after the operator enum value. It holds a FieldRef
    /// by Name and, when FieldValue is not null, a Value typed Text for strings or DateTime for
    /// dates. Any other value type throws UnsupportedSearchFieldException, which propagates out of
    /// CreateSearchQuery to the caller's handler.
    /// </summary>
    private void CreateComparisonOperatorNode(XmlDocument xmlDoc, XmlElement parentElem, ComparisonOperatorCriterion searchCriterion) {
      XmlElement nodeElem = xmlDoc.CreateElement(searchCriterion.ComparisonOperator.ToString());
      parentElem.AppendChild(nodeElem);
      XmlElement fieldRefElem = xmlDoc.CreateElement("FieldRef");
      nodeElem.AppendChild(fieldRefElem);
      XmlAttribute attr = xmlDoc.CreateAttribute("Name");
      attr.Value = searchCriterion.FieldName;
      fieldRefElem.Attributes.Append(attr);
      if (searchCriterion.FieldValue != null) {
        XmlElement valueElem = xmlDoc.CreateElement("Value");
        nodeElem.AppendChild(valueElem);
        XmlAttribute att = xmlDoc.CreateAttribute("Type");
        valueElem.Attributes.Append(att);
        string value;
        if (searchCriterion.FieldValue is string) {
          att.Value = "Text";
          value = searchCriterion.FieldValue as string;
        }
        else if (searchCriterion.FieldValue is DateTime) {
          att.Value = "DateTime";
          // Only the date part is written in yyyy-MM-dd form, so any time of day in the value is
          // dropped from the comparison.
          value = XmlConvert.ToString((DateTime) searchCriterion.FieldValue, "yyyy-MM-dd");
        }
        else {
          throw new UnsupportedSearchFieldException(searchCriterion.FieldName, searchCriterion.FieldValue);
        }

        valueElem.InnerText = value;
      }
    }

    /// <summary>
    /// Builds the same shape as CreateComparisonOperatorNode but compares against a user by numeric
    /// id. LookupId="TRUE" on the FieldRef and a User-typed Value holding userId mean that only
    /// userId supplies the compared value.
    /// </summary>
    private void CreateComparisonOperatorByUserIdNode(XmlDocument xmlDoc, XmlElement parentElem, ComparisonOperatorCurrentUserCriterion searchCriterion, int userId) {
      XmlElement nodeElem = xmlDoc.CreateElement(searchCriterion.ComparisonOperator.ToString());
      parentElem.AppendChild(nodeElem);
      XmlElement fieldRefElem = xmlDoc.CreateElement("FieldRef");
      nodeElem.AppendChild(fieldRefElem);
      XmlAttribute attr = xmlDoc.CreateAttribute("Name");
      attr.Value = searchCriterion.FieldName;
      fieldRefElem.Attributes.Append(attr);
      attr = xmlDoc.CreateAttribute("LookupId");
      attr.Value = "TRUE";
      fieldRefElem.Attributes.Append(attr);

      XmlElement valueElem = xmlDoc.CreateElement("Value");
      nodeElem.AppendChild(valueElem);
      XmlAttribute att = xmlDoc.CreateAttribute("Type");
      att.Value = "User";
      valueElem.Attributes.Append(att);

      string value = userId.ToString();
      valueElem.InnerText = value;

    }

    /// <summary>
    /// Translates a criterion tree into CAML under parentElem. A join with two or more criteria
    /// opens a join element. After each criterion except the last two, a new join element is nested
    /// and becomes the target, so with supported criterion types every join element gets exactly
    /// two children. Example with c0..c3 and And: And(c0, And(c1, And(c2, c3))). A join with one
    /// criterion writes it directly under parentElem, and a join with none writes nothing.
    /// </summary>
    private void CreateCriterionNode(XmlDocument xmlDoc, XmlElement parentElem, ISearchCriterion searchCriterion, int userId) {
      XmlElement currElem = parentElem;

      if (searchCriterion is LogicalJoinCriterion) {
        LogicalJoinCriterion jointCriterion = searchCriterion as LogicalJoinCriterion;

        if (jointCriterion.Criteria.Count > 1) {
          XmlElement elem = xmlDoc.CreateElement(jointCriterion.LogicJointOption.ToString());
          parentElem.AppendChild(elem);
          currElem = elem;
        }

        for (int i = 0; i < jointCriterion.Criteria.Count; i++) {
          ISearchCriterion crit = jointCriterion.Criteria[i];
          if (crit is ComparisonOperatorCriterion) {
            CreateComparisonOperatorNode(xmlDoc, currElem, crit as ComparisonOperatorCriterion);
          }
          else if (crit is LogicalJoinCriterion) {
            CreateCriterionNode(xmlDoc, currElem, crit, userId);
          }
          else if (crit is ComparisonOperatorCurrentUserCriterion) {
            CreateComparisonOperatorByUserIdNode(xmlDoc, currElem, crit as ComparisonOperatorCurrentUserCriterion, userId);
          }

          // need to insert additional joint element between the criteria
          if (i >= 0 && i <= (jointCriterion.Criteria.Count - 3)) {
            XmlElement elem = xmlDoc.CreateElement(jointCriterion.LogicJointOption.ToString());
            currElem.AppendChild(elem);
            currElem = elem;
          }
        }
      }
      else if (searchCriterion is ComparisonOperatorCriterion) {
        CreateComparisonOperatorNode(xmlDoc, currElem, searchCriterion as ComparisonOperatorCriterion);
      }
      else if (searchCriterion is ComparisonOperatorCurrentUserCriterion) {
        CreateComparisonOperatorByUserIdNode(xmlDoc, currElem, searchCriterion as ComparisonOperatorCurrentUserCriterion, userId);
      }
    }

    /// <summary>
    /// Builds a detached Query element in a new XmlDocument. It holds a Where with the criterion
    /// tree when a criterion is given, and an OrderBy with one FieldRef per sort field, with
    /// Ascending set to "TRUE" or "FALSE". With no criterion and no sort fields the result is an
    /// empty Query element. userId is read only by current-user criteria.
    /// </summary>
    private XmlNode CreateSearchQuery(ISearchCriterion searchCriterion, SearchOrderByField[] searchOrderByFieldList, int userId) {

      XmlDocument xmlDoc = new XmlDocument();
      XmlNode query = xmlDoc.CreateElement("Query");

      if (searchCriterion != null) {
        XmlElement where = xmlDoc.CreateElement("Where");

        query.AppendChild(where);

        CreateCriterionNode(xmlDoc, where, searchCriterion, userId);
      }

      if (searchOrderByFieldList != null && searchOrderByFieldList.Length > 0) {
        XmlElement orderby = xmlDoc.CreateElement("OrderBy");
        query.AppendChild(orderby);

        foreach (SearchOrderByField orderbyField in searchOrderByFieldList) {
          XmlElement element = xmlDoc.CreateElement("FieldRef");
          orderby.AppendChild(element);

          XmlAttribute attName = xmlDoc.CreateAttribute("Name");
          element.Attributes.Append(attName);
          attName.Value = orderbyField.FieldName;

          XmlAttribute attAscending = xmlDoc.CreateAttribute("Ascending");
          element.Attributes.Append(attAscending);
          attAscending.Value = orderbyField.Ascending ? "TRUE" : "FALSE";
        }
      }

      return query;
    }

    /// <summary>
    /// Get common sub sequence string of 2 strings.
    /// </summary>
    /// <param name="str1"></param>
    /// <param name="str2"></param>
    /// <param name="sequences">an array of strings that contain common words.</param>
    /// <returns>the length of the longest common substring of str1 and str2</returns>
    public int FindCommonSubstrings(string str1, string str2, out List<string> sequences) {
      sequences = new List<string>();
      if (String.IsNullOrEmpty(str1) || String.IsNullOrEmpty(str2)) {
        return 0;
      }

      // Use Dynamic programming to find out list of sub sequences that is
      // common in both the strings.
      int[,] arr = new int[str1.Length, str2.Length];
      int maxCommonSubStrLength = 0;
      int startIndexInStr1 = 0;

      StringBuilder sequenceBuilder = new StringBuilder();

      // arr[i,j] is the length of the common run ending at str1[i] and str2[j], so time and memory
      // grow with the product of the two lengths.
      for (int i = 0; i < str1.Length; i++) {
        for (int j = 0; j < str2.Length; j++) {
          if (str1[i] != str2[j]) {
            arr[i, j] = 0;
          }
          else {
            // if one of the chars is a starting index.
            if (i == 0 || j == 0) {
              arr[i, j] = 1;
            }
            else {
              arr[i, j] = 1 + arr[i - 1, j - 1];
            }
            // Each time the best length grows, the run either extends the one being built (same
            // start in str1, one more character) or starts anew, pushing the previous builder
            // contents. sequences thus holds successively longer record runs taken from str1,
            // often starting with "", and its last entry is the longest. Example: "xab" and "ab"
            // push "" when "a" is found at index 1, then extend it to "ab", returning 2 with
            // sequences ["", "ab"].
            if (arr[i, j] > maxCommonSubStrLength) {
              maxCommonSubStrLength = arr[i, j];

              int newStartIndexInStr1 = i - arr[i, j] + 1;
              if (startIndexInStr1 == newStartIndexInStr1) {
                sequenceBuilder.Append(str1[i]);
              }
              else {
                startIndexInStr1 = newStartIndexInStr1;

                sequences.Add(sequenceBuilder.ToString());
                sequenceBuilder.Length = 0;

                sequenceBuilder.Append(str1.Substring(startIndexInStr1, (i + 1) - startIndexInStr1));
              }

            }
          }
        }
      }
      sequences.Add(sequenceBuilder.ToString());
      return maxCommonSubStrLength;
    }

    /// <summary>
    /// Return the Repository Path by removing any components that are local to the document library
    /// </summary>
    /// <param name="localId"></param>
    /// <param name="title"></param>
    /// <returns></returns>
    private static string GetRepoPath(string localId, string title) {
      // Drops the trailing title and then one trailing slash: "Docs/Folder/file.doc" with title
      // "file.doc" gives "Docs/Folder". If localId does not end with title, only a trailing slash
      // is removed.
      string repoPath = localId;
      if (!String.IsNullOrEmpty(localId) && !String.IsNullOrEmpty(title) && localId.EndsWith(title)) {
        repoPath = repoPath.Remove(localId.Length - title.Length, title.Length);
      }
      if (repoPath.EndsWith("/")) {
        repoPath = repoPath.Remove(repoPath.Length - 1, 1);
      }
      return repoPath;
    }

    /// <summary>
    /// Turns the row elements of one GetListItems response into repository nodes appended to rnl.
    /// Type 0 rows become files, type 1 rows become folders unless fileOnly is set, and other types
    /// are only logged. Each item's site-relative path comes from ows_FileRef when possible;
    /// otherwise it is rebuilt from the subsite, list, folder and title.
    /// </summary>
    private void AddItemCollectionToRepositoryNodeList(string subsitePath,
      string docLibName,
      string listName,
      string username,
      XmlNode itemCollection,
      RepositoryNodeList rnl,
      bool fileOnly) {

      // Rows are found by local name anywhere in the response, so namespace prefixes do not affect
      // the match.
      XmlNodeList nodes = itemCollection.SelectNodes("//*[local-name()='row']");
      Module.debug("SPWebServices.getListItems: number of nodes returned=" + nodes.Count);
      foreach (XmlNode node in nodes) {
        string title = node.Attributes.GetNamedItem("ows_LinkFilename") == null ? "<No title>" : node.Attributes.GetNamedItem("ows_LinkFilename").Value;
        XmlNode typeAttNode = node.Attributes.GetNamedItem("ows_FSObjType");
        // Only the last character of ows_FSObjType is parsed, so a value such as "7;#1" gives 1. A
        // missing attribute gives -1 and lands in the default branch, while a non-digit last
        // character makes int.Parse throw.
        int type = typeAttNode == null ? -1 : int.Parse(typeAttNode.Value.Substring(typeAttNode.Value.Length - 1, 1));
        string id = node.Attributes.GetNamedItem("ows_UniqueId") == null ? "<Unknown>" : node.Attributes.GetNamedItem("ows_UniqueId").Value;

        // Check ows_FileRef
        string localIdPath = "";
        if (node.Attributes.GetNamedItem("ows_FileRef") != null) {
          string fileRef = node.Attributes.GetNamedItem("ows_FileRef").Value;
          // Text up to and including the first '#' is dropped. With no '#', IndexOf returns -1 and
          // the whole value is kept.
          fileRef = fileRef.Substring(fileRef.IndexOf('#') + 1);
          List<string> sequences = new List<string>();
          FindCommonSubstrings(this.fUrl, fileRef, out sequences);
          string bestSubStr = "";
          foreach (string str in sequences) {
            if (!String.IsNullOrEmpty(str) && this.fUrl.EndsWith(str)) {
              if (fileRef.StartsWith(str) && str.Length > bestSubStr.Length && !bestSubStr.Contains(str)) {
                bestSubStr = str;
              }
            }
          }
          if (!String.IsNullOrEmpty(bestSubStr)) {
            localIdPath = fileRef.Remove(0, bestSubStr.Length + 1);
          }
        }
        // Fallback when no such overlap is found: subsite "s", list "Docs", folder "F" and title
        // "f.doc" give "s/Docs/F/f.doc".
        if (String.IsNullOrEmpty(localIdPath)) {
          localIdPath = (String.IsNullOrEmpty(subsitePath) ? "" : (subsitePath + "/")) + listName + "/"
            + (String.IsNullOrEmpty(docLibName) ? "" : (docLibName + "/")) + title;
        }

        switch (type) {
          case 0:
            RepositoryFile rf = new RepositoryFile();
            rf.Name = title;
            // A file's Id and ExternalId are both the absolute URL, whereas folders below keep a
            // site-relative Id.
            rf.Id = fUrl + "/" + localIdPath;
            rf.ExternalId = rf.Id;
            // The presence of ows_CheckoutUser alone marks the file as checked out. The user is
            // the text after the first '#', and ows_Modified is parsed whole as the checkout date.
            rf.IsCheckedOut = (node.Attributes.GetNamedItem("ows_CheckoutUser") == null ? false : true);
            if (rf.IsCheckedOut) {
              string fname = node.Attributes.GetNamedItem("ows_CheckoutUser").Value;
              rf.CheckoutUser = fname.Substring(fname.IndexOf('#') + 1);
            }
            if (rf.IsCheckedOut && node.Attributes.GetNamedItem("ows_Modified") != null) {
              string sCheckoutDate = node.Attributes.GetNamedItem("ows_Modified").Value;
              rf.CheckoutDate = DateTime.Parse(sCheckoutDate);
            }
            if (node.Attributes.GetNamedItem("ows_Editor") != null) {
              string fname = node.Attributes.GetNamedItem("ows_Editor").Value;
              rf.RevisionUser = fname.Substring(fname.IndexOf('#') + 1);
            }
            if (node.Attributes.GetNamedItem("ows_Last_x0020_Modified") != null) {
              string sRevisionDate = node.Attributes.GetNamedItem("ows_Last_x0020_Modified").Value;
              // Revision and creation dates are parsed from the text after the first '#'.
              // DateTime.Parse throws on text it cannot read, which ends the whole search in the
              // caller's handler.
              rf.RevisionDate = DateTime.Parse(sRevisionDate.Substring(sRevisionDate.IndexOf('#') + 1));
            }
            if (node.Attributes.GetNamedItem("ows_Created_x0020_Date") != null) {
              string sRevisionDate = node.Attributes.GetNamedItem("ows_Created_x0020_Date").Value;
              rf.CreationDate = DateTime.Parse(sRevisionDate.Substring(sRevisionDate.IndexOf('#') + 1));
            }
            // An exact, case-sensitive string comparison between username and the text taken from
            // ows_CheckoutUser.
            rf.IsCheckedOutByMe = (rf.IsCheckedOut && rf.CheckoutUser == username);
            rf.Version = null;
            rf.RepoPath = GetRepoPath(localIdPath, title);
            rnl.add(rf);
            break;
          case 1: // folder
            if (!fileOnly) {
              RepositoryNode rn = new RepositoryNode();
              rn.Name = title;
              rn.Id = localIdPath;
              rn.ExternalId = (fUrl + "/" + localIdPath);
              rn.RepoPath = GetRepoPath(localIdPath, title);
              rnl.add(rn);
            }
            break;
          default:
            Module.log("SPWebServices.getListItems: Unknown item type: title=" + title + "/id=" + id + "/type=" + type);
            break;
        }
      }
    }

    /// <summary>
    /// Tries each candidate split of name in order and returns the first non-null result. If all
    /// fail, null is returned and ErrorId and ErrorMsg hold whatever the last attempt recorded.
    /// </summary>
    public RepositoryNodeList searchListItems(string name, string username, int userId, ISearchCriterion searchCriterion, SearchOrderByField[] searchOrderByFieldList, bool recursiveSearch, bool fileOnly) {
      RepositoryNodeList rnl = null;
      foreach (SubsitePath subsitePath in GetSubsitePaths(name)) {
        rnl = searchListItems(subsitePath.Subsite, subsitePath.Directory, username, userId, searchCriterion,searchOrderByFieldList, recursiveSearch, fileOnly);
        if (rnl != null) {
          return rnl;
        }
      }
      return rnl;
    }
    /// <summary>
    /// Queries one list through the Lists service at subsitePath and follows paging until no
    /// continuation token is returned. name holds the list name and optionally a folder path, which
    /// becomes a Folder query option. recursiveSearch adds a Recursive scope. All pages are
    /// gathered into one list, and an error result or exception on any page discards them and
    /// yields null.
    /// </summary>
    private RepositoryNodeList searchListItems(string subsitePath, string name, string username, int userId, ISearchCriterion searchCriterion, SearchOrderByField[] searchOrderByFieldList, bool recursiveSearch, bool fileOnly) {
      try {
        RepositoryNodeList nodeList = new RepositoryNodeList();

        // Splits at the first slash only: "Docs/Sub/Deep" gives listName "Docs" and docLibName
        // "Sub/Deep", and the Folder option becomes "Docs/Sub/Deep".
        string[] list = name.Split(new char[] { '/' }, 2);

        string listName = list[0];
        Module.debug("SPWebServices.searchListItems: listName=" + listName);
        string docLibName = list.Length > 1 ? list[1] : null;

        XmlNode query = CreateSearchQuery(searchCriterion, searchOrderByFieldList, userId);
        Module.debug("SPWebServices.searchListItems: query=" + query.InnerXml);

        XmlDocument queryOptionDoc = new XmlDocument();
        XmlNode queryOptions = queryOptionDoc.CreateElement("QueryOptions");
        string options = "";
        if (!String.IsNullOrEmpty(docLibName)) {
          string folderName = listName + "/" + docLibName;
          // A leading slash arises only when listName is empty, that is, when name began with '/'.
          if (folderName.StartsWith("/")) {
            folderName = folderName.Substring(1);
          }
          XmlElement folder = queryOptionDoc.CreateElement("Folder");
          queryOptions.AppendChild(folder);
          folder.InnerText = folderName;
        }

        if (recursiveSearch) {
          XmlElement viewAttribute = queryOptionDoc.CreateElement("ViewAttributes");
          queryOptions.AppendChild(viewAttribute);
          XmlAttribute scope = queryOptionDoc.CreateAttribute("Scope");
          scope.Value = "Recursive";
          viewAttribute.Attributes.Append(scope);
        }

        DalveRo.SPListsAPI.Lists lists = (DalveRo.SPListsAPI.Lists)getService(ServiceType.Lists, subsitePath);

        // The configured batch size is passed as the row limit of each GetListItems call, with
        // "1000" used when none is configured.
        string batchSize = String.IsNullOrEmpty(Module.Instance.ListBatchSize) ? "1000" : Module.Instance.ListBatchSize;
        Module.log("SPWebServices.searchListItems: batch size=" + batchSize);

        // Every later page repeats the Folder and Scope of the first.
        options = queryOptions.InnerXml;
        XmlNode nextPageInfoNode = null;
        int batchNum = 0;
        do {
          Module.log("SPWebServices.getListItems: batch #" + batchNum++);
          Module.debug("SPWebServices.getListItems: queryOptions=" + queryOptions.InnerXml);

          // Every page sends the same list, query and batch size; only the content of queryOptions
          // changes from page to page.
          XmlNode itemCollection = lists.GetListItems(listName, String.Empty, query, null, batchSize, queryOptions, String.Empty);

          // An Error element on any page ends the whole search with null, and rows collected from
          // earlier pages are dropped.
          if (isErrorResult(itemCollection.OuterXml)) {
            parseErrorResult(itemCollection.OuterXml, out fErrorId, out fErrorMsg);
            return null;
          }
          AddItemCollectionToRepositoryNodeList(subsitePath, docLibName, listName, username, itemCollection, nodeList, fileOnly);

          // The continuation token is read from the ListItemCollectionPositionNext attribute
          // wherever it appears. The next request replaces the queryOptions content with the saved
          // Folder and Scope markup plus a Paging element carrying the token. The loop ends on the
          // first page without that attribute.
          nextPageInfoNode = itemCollection.SelectSingleNode("//@ListItemCollectionPositionNext");
          if (nextPageInfoNode != null) {
            queryOptions.InnerXml = options + "<Paging ListItemCollectionPositionNext='" + nextPageInfoNode.InnerXml + "' />";
          }
        }
        while (nextPageInfoNode != null);

        Module.log("SPWebServices.getListItems: total number of nodes=" + nodeList.Count);
        Module.log("SPWebServices.getListItems: done");
        return nodeList;
      }
      catch (Exception e) {
        fErrorId = -1;
        fErrorMsg = e.Message;
      }
      return null;
    }

    /// <summary>
    /// Last error text, paired with fErrorId. Failing operations overwrite both, and successful
    /// operations do not reset them.
    /// </summary>
    private string fErrorMsg = string.Empty;

    /// <summary>
    /// The order must match fServices, because getService indexes that array by the enum value. The
    /// lower-cased name also forms the endpoint file name; for example, UserGroup becomes
    /// usergroup.asmx.
    /// </summary>
    private enum ServiceType {
      Lists,
      DWS,
      Versions,
      UserGroup,
      Webs
    };

    private enum CheckinType {
      MinorCheckIn,
      MajorCheckIn,
      OverwriteCheckIn
    };

    /// <summary>
    /// Created on first access to Instance and cleared by Dispose. The next access after Dispose
    /// builds a fresh instance with new proxies and with Url and Credentials unset.
    /// </summary>
    private static SharePointWebServices fInstance;

    /// <summary>
    /// Applied to the chosen proxy in each getService call and to every WebClient, so a change
    /// takes effect on the next request.
    /// </summary>
    private ICredentials fCredentials;
    /// <summary>
    /// Base site URL. Incoming URLs that contain it lose it plus one separator character, and
    /// endpoint and item URLs are built as fUrl + "/" + path.
    /// </summary>
    private string fUrl;

    /// <summary>
    /// -1 marks a caught exception or a local failure; other values come from the ID attribute of a
    /// service Error element.
    /// </summary>
    private int fErrorId;

    /// <summary>
    /// One reusable proxy per ServiceType, in enum order. getService rewrites the chosen proxy's
    /// Url and Credentials on every call, so each proxy points at whichever web was requested last.
    /// </summary>
    private System.Web.Services.Protocols.SoapHttpClientProtocol[] fServices =
    {
      new DalveRo.SPListsAPI.Lists(), 
      new DalveRo.SPDwsAPI.Dws(), 
      new DalveRo.SPVersionsAPI.Versions(), 
      new DalveRo.SPUserGroupAPI.UserGroup(), 
      new DalveRo.SPWebsAPI.Webs()
    };

    private SharePointWebServices() { }

    /// <summary>
    /// Lazily creates the single instance; all callers share its Url, Credentials, proxies and
    /// error fields.
    /// </summary>
    public static SharePointWebServices Instance {
      get {
        if (fInstance == null) {
          fInstance = new SharePointWebServices();
        }
        return fInstance;
      }
    }

    public ICredentials Credentials {
      get { return fCredentials; }
      set { fCredentials = value; }
    }

    /// <summary>
    /// Disposes every proxy and drops the singleton reference; the static subsite cache is kept.
    /// </summary>
    public void Dispose() {
      foreach (System.Web.Services.Protocols.SoapHttpClientProtocol service in fServices)
        service.Dispose();

      fInstance = null;
    }

    /// <summary>
    /// Write-only. Until it is set, fUrl is null and the Contains checks in the path-based methods
    /// throw ArgumentNullException.
    /// </summary>
    public string Url {
      set {
        this.fUrl = value;
      }
    }

    public int ErrorId {
      get { return fErrorId; }
    }

    public string ErrorMsg {
      get { return fErrorMsg; }
    }

    /// <summary>
    /// Points the proxy for the given type at the requested web. For the Lists service, "" gives
    /// fUrl/_vti_bin/lists.asmx and "team" gives fUrl/team/_vti_bin/lists.asmx.
    /// </summary>
    private System.Web.Services.Protocols.SoapHttpClientProtocol getService(ServiceType type, string subsitePath) {
      System.Web.Services.Protocols.SoapHttpClientProtocol service = fServices[(int) type];

      if (String.IsNullOrEmpty(subsitePath)) {
        service.Url = fUrl + "/_vti_bin/" + type.ToString().ToLower() + ".asmx";
      }
      else {
        service.Url = fUrl + "/" + subsitePath + "/_vti_bin/" + type.ToString().ToLower() + ".asmx";
      }
      service.Credentials = fCredentials;

      return service;
    }
    #region SPDwsAPI

    /// <summary>
    /// Returns the doc workspace data.
    /// </summary>
    /// <param name='urn'></param>
    /// <returns>
    /// The doc workspace data.
    /// </returns>
    public Hashtable getDocData(string urn) {
      string sysPath = urn;
      if (urn.Contains(fUrl)) {
        sysPath = urn.Remove(0, fUrl.Length + 1);
      }
      SubsitePath[] subsiteArray = GetSubsitePaths(sysPath);
      int lastErrorId = 0;
      string lastErrorMsg = "";

      // An exception moves on to the next candidate, but a service Error element returns null at
      // once without trying the rest.
      for (int i = 0; i < subsiteArray.Length; i++) {
        try {
          DalveRo.SPDwsAPI.Dws svc = (DalveRo.SPDwsAPI.Dws)getService(ServiceType.DWS, subsiteArray[i].Subsite);
          String result = svc.GetDwsData(subsiteArray[i].Directory, string.Empty);

          if (isErrorResult(result)) {
            parseErrorResult(result, out fErrorId, out fErrorMsg);
            return null;
          }

          XmlDocument xDoc = new XmlDocument();
          // A null resolver keeps LoadXml from fetching any external resources referenced by the
          // response.
          xDoc.XmlResolver = null;
          xDoc.LoadXml(result);

          Hashtable dwsData = new Hashtable();
          // A missing Title, LastUpdate, User/Name or User/Email element makes InnerText throw,
          // and the loop then tries the next candidate.
          dwsData.Add("title", xDoc.SelectSingleNode("//Title").InnerText);
          dwsData.Add("last_update", xDoc.SelectSingleNode("//LastUpdate").InnerText);
          dwsData.Add("username", xDoc.SelectSingleNode("//User/Name").InnerText);
          dwsData.Add("email", xDoc.SelectSingleNode("//User/Email").InnerText);

          string assignees = string.Empty;
          // A comma follows each name, so two assignees give "A,B," and none gives "".
          foreach (XmlNode member in xDoc.SelectNodes("//Assignees/Member"))
            assignees += member.SelectSingleNode("Name").InnerText + ",";
          dwsData.Add("assignees", assignees);

          string members = string.Empty;
          foreach (XmlNode member in xDoc.SelectNodes("//Members/Member"))
            members += member.SelectSingleNode("Name").InnerText + ",";
          dwsData.Add("members", members);

          string lists = string.Empty;
          // Only List elements that have an ID child contribute.
          foreach (XmlNode list in xDoc.SelectNodes("//List"))
            if (list.SelectNodes("ID").Count > 0)
              lists += list.SelectSingleNode("ID").InnerText + ",";
          dwsData.Add("lists", lists);

          return dwsData;
        }
        catch (Exception err) {
          lastErrorId = -1;
          lastErrorMsg = err.Message;
          continue;
        }
      }

      fErrorId = lastErrorId;
      fErrorMsg = lastErrorMsg;
      return null;
    }

    /// <summary>
    /// Diagnostic variant of getDocData. The raw GetDwsData response from the first candidate that
    /// answers without an Error element is written to a fixed local file and opened with
    /// iexplore.exe. If no candidate succeeds, a message box reports the last service error, or
    /// else the last exception.
    /// </summary>
    public void getDocData2(string document) {
      string sysPath = document;
      if (document.Contains(fUrl)) {
        sysPath = document.Remove(0, fUrl.Length + 1);
      }
      SubsitePath[] subsiteArray = GetSubsitePaths(sysPath);

      Exception exception = null;

      int lastErrorId = 0;
      string lastErrorMsg = "";

      for (int i = 0; i < subsiteArray.Length; i++) {
        DalveRo.SPDwsAPI.Dws svc = (DalveRo.SPDwsAPI.Dws)getService(ServiceType.DWS, subsiteArray[i].Subsite);

        try {
          string result = "";
          result = svc.GetDwsData(subsiteArray[i].Directory, "");

          // Unlike getDocData, an Error element here does not stop the loop; the next candidate is
          // tried.
          if (isErrorResult(result)) {
            // report error
            parseErrorResult(result, out lastErrorId, out lastErrorMsg);
          }
          else {
            // save the result
            string filename = @"C:\GetDwsData.xml";
            TextWriter twSvrInfo = File.CreateText(filename);
            twSvrInfo.WriteLine(result);
            twSvrInfo.Close();

            System.Diagnostics.Process.Start("iexplore.exe", @"file://" + filename);

            return;
          }
        }
        catch (Exception err) {
          exception = err;
        }
      }

      if ((lastErrorId != 0) || (!string.IsNullOrEmpty(lastErrorMsg))) {
        System.Windows.Forms.MessageBox.Show("A document workspace error occurred.\r\nError number: " +
          lastErrorId.ToString() + "\r\nError description: " + lastErrorMsg, "DWS Error", MessageBoxButtons.OK,
          MessageBoxIcon.Error);
        return;
      }

      if (exception != null) {
        System.Windows.Forms.MessageBox.Show("An exception occurred.\r\nDescription: " + exception.Message,
          "Exception", MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    /// <summary>
    /// Creates a new folder.
    /// </summary>
    /// <param name='folder'>The name for the folder.</param>
    /// <returns>
    /// A value of true if the function succeeds; otherwise, false.
    /// </returns>
    public bool createFolder(String folder) {
      string sysPath = folder;
      if (folder.Contains(fUrl)) {
        sysPath = folder.Remove(0, fUrl.Length + 1);
      }
      SubsitePath[] subsiteArray = GetSubsitePaths(sysPath);
      int lastErrorId = 0;
      string lastErrorMsg = "";
      for (int i = 0; i < subsiteArray.Length; i++) {
        try {
          SubsitePath subsitePath = subsiteArray[i];
          DalveRo.SPDwsAPI.Dws svc = (DalveRo.SPDwsAPI.Dws)getService(ServiceType.DWS, subsitePath.Subsite);

          // The DWS CreateFolder call receives the directory part relative to the candidate
          // subsite.
          String result = svc.CreateFolder(subsitePath.Directory);

          if (isErrorResult(result)) {
            parseErrorResult(result, out lastErrorId, out lastErrorMsg);
          }
          else {
            // On success, the subsite and the first directory segment are cached, and the new
            // folder is then confirmed by listing sysPath. Only a non-null listing counts as
            // success; otherwise the loop continues with a "Cannot create folder" error.
            cacheSubsite(subsitePath.Subsite, subsitePath.Directory);
            RepositoryNodeList rnl = this.getListItems(sysPath, "");
            if (rnl != null) {
              return true;
            }

            lastErrorId = -1;
            lastErrorMsg = string.Format("Cannot create folder {0}.", folder);
          }
        }
        catch (Exception e) {
          lastErrorId = -1;
          lastErrorMsg = e.Message;
        }
      }

      fErrorId = lastErrorId;
      fErrorMsg = lastErrorMsg;
      return false;
    }

    /// <summary>
    /// Deletes a folder.
    /// </summary>
    /// <param name='folder'>The name for the folder.</param>
    /// <returns>
    /// A value of true if the function succeeds; otherwise, false.
    /// </returns>
    public bool deleteFolder(String folder) {
      if (folder.Contains(fUrl)) {
        folder = folder.Remove(0, fUrl.Length + 1);

      }
      SubsitePath[] subsiteArray = GetSubsitePaths(folder);
      int lastErrorId = 0;
      string lastErrorMsg = "";
      for (int i = 0; i < subsiteArray.Length; i++) {
        try {
          DalveRo.SPDwsAPI.Dws svc = (DalveRo.SPDwsAPI.Dws)getService(ServiceType.DWS, subsiteArray[i].Subsite);
          String result = svc.DeleteFolder(subsiteArray[i].Directory);

          if (isErrorResult(result)) {
            parseErrorResult(result, out lastErrorId, out lastErrorMsg);
          }
          else {
            // Unlike createFolder, no follow-up listing is made. The first candidate without an
            // Error element wins and is cached.
            cacheSubsite(subsiteArray[i].Subsite, subsiteArray[i].Directory);
            return true;
          }
        }
        catch (Exception e) {
          lastErrorId = -1;
          lastErrorMsg = e.Message;
        }
      }

      fErrorId = lastErrorId;
      fErrorMsg = lastErrorMsg;
      return false;
    }
    #endregion

    #region SPListsAPI

    /// <summary>
    /// Returns information about all the lists in the current site.
    /// </summary>
    /// <returns>An array of nodes</returns>
    public RepositoryNodeList getListCollection() {
      // An empty subsite means the top-level site.
      return getListCollection("");
    }

    /// <summary>
    /// Lists what lies directly in one web: the sub-webs from GetSubWebCollection first, then one
    /// node per document library. Each library is also cached under subsitePath, so later path
    /// splits can recognise "subsite/library" prefixes.
    /// </summary>
    private RepositoryNodeList getListCollection(string subsitePath) {
      try {

        Module.log("RepositoryNodeList.getListCollection -- begin");

        RepositoryNodeList nodeList = new RepositoryNodeList();

        // A null sub-web result, whose error is already recorded, is skipped, so libraries are
        // still listed.
        RepositoryNodeList rnl = GetSubWebCollection(subsitePath);
        if (rnl != null) {
          foreach (RepositoryNode node in rnl) {
            nodeList.add(node);
          }
        }

        DalveRo.SPListsAPI.Lists svc = (DalveRo.SPListsAPI.Lists)getService(ServiceType.Lists, subsitePath);

        XmlNode result = svc.GetListCollection();

        if (isErrorResult(result.OuterXml)) {
          Module.log("RepositoryNodeList.getListCollection -- error");
          parseErrorResult(result.OuterXml, out fErrorId, out fErrorMsg);
          Module.log("Error # " + fErrorId + ": " + fErrorMsg);
          Module.debug("XML response:\n" + result.OuterXml);
          return null;
        }

        Module.debug("Response contains " + result.ChildNodes.Count + " nodes");
        foreach (XmlNode node in result.ChildNodes) {
          // Title, ID and BaseType are required. A missing one throws, and the whole call returns
          // null through the catch.
          string title = node.Attributes.GetNamedItem("Title").Value;
          string id = node.Attributes.GetNamedItem("ID").Value;
          string type = node.Attributes.GetNamedItem("BaseType").Value;
          Module.debug("Node: '" + title + "' [id=" + id + ", type=" + type + "]");
          if (type == "1") { // document library
            RepositoryNode rn = new RepositoryNode();
            rn.Name = title;
            // A library's Id is site-relative (subsite/title), and its ExternalId is the absolute
            // URL.
            rn.Id = (String.IsNullOrEmpty(subsitePath) ? "" : (subsitePath + "/")) + title;
            rn.ExternalId = (fUrl + "/" + rn.Id);
            nodeList.add(rn);
            Module.debug("Node added");
            cacheSubsite(subsitePath, rn.Name);
          }
        }

        Module.log("RepositoryNodeList.getListCollection -- end");

        return nodeList;
      }
      catch (Exception e) {
        fErrorId = -1;
        fErrorMsg = e.Message;
      }
      Module.log("RepositoryNodeList.getListCollection -- end with error");
      return null;
    }

    /// <summary>
    /// Same candidate loop as searchListItems, returning the first split that lists successfully.
    /// </summary>
    public RepositoryNodeList getListItems(string name, string username) {
      RepositoryNodeList rnl = null;
      foreach (SubsitePath subsitePath in GetSubsitePaths(name)) {
        rnl = getListItems(subsitePath.Subsite, subsitePath.Directory, username);
        if (rnl != null) {
          return rnl;
        }
      }
      return rnl;
    }

    private RepositoryNodeList GetSubWebCollection(string subsitePath) {
      RepositoryNodeList subWebNodeList = new RepositoryNodeList();

      DalveRo.SPWebsAPI.Webs svcWebs = (DalveRo.SPWebsAPI.Webs)getService(ServiceType.Webs, subsitePath);
      XmlNode webCollectionNode = svcWebs.GetWebCollection();
      if (isErrorResult(webCollectionNode.OuterXml)) {
        parseErrorResult(webCollectionNode.OuterXml, out fErrorId, out fErrorMsg);
        return null;
      }
      XmlNodeList nodes = webCollectionNode.SelectNodes("//*[local-name()='Web']");

      Module.debug("SPWebServices.GetWebCollection: number of nodes returned=" + nodes.Count);

      foreach (XmlNode node in nodes) {

        string title = node.Attributes.GetNamedItem("Title") == null ? "" : node.Attributes.GetNamedItem("Title").Value;

        // Url is required; a Web element without it throws.
        string url = node.Attributes.GetNamedItem("Url").Value;

        string subsiteIdUrl = (String.IsNullOrEmpty(subsitePath) ? "" : (subsitePath + "/")) + url.Substring(url.LastIndexOf('/') + 1);

        RepositoryNode subWebNode = new RepositoryNode();
        subWebNode.NodeType = RepositoryNodeType.Subsite;

        subWebNode.Name = url.Substring(url.LastIndexOf('/') + 1);
        subWebNode.Id = subsiteIdUrl;

        subWebNode.ExternalId = url;

        subWebNodeList.add(subWebNode);

        cacheSubsite(subsiteIdUrl, "");
      }
      return subWebNodeList;
    }

    private void ClearError() {
      fErrorId = 0;
      fErrorMsg = "";
    }

    /// <summary>
    /// Returns information about a single list in a site.
    /// </summary>
    /// <param name='name'>Document library to look for file.</param>
    /// <returns>An array of nodes</returns>
    private RepositoryNodeList getListItems(string subsitePath, string name, string username) {
      try {

        RepositoryNodeList nodeList = new RepositoryNodeList();

        // A subsite with no remaining name denotes the subsite itself, so its sub-webs and
        // libraries are returned instead of list items. This is how the candidate ("a", "") for
        // path "a" lists web a.
        if (!String.IsNullOrEmpty(subsitePath) && String.IsNullOrEmpty(name)) {
          RepositoryNodeList subWebNodeList = getListCollection(subsitePath);
          if (subWebNodeList == null)
            return null;
          foreach (RepositoryNode node in subWebNodeList) {
            nodeList.add(node);
          }
          return nodeList;
        }

        XmlDocument xmlDoc = new XmlDocument();
        List<SearchOrderByField> orderByList = new List<SearchOrderByField>();
        // Plain listings are sorted by LinkFilename ascending, with no filter, no recursion and
        // folders included. The user id -1 is never read because no criterion is given.
        orderByList.Add(new SearchOrderByField("LinkFilename", true));

        RepositoryNodeList rnl = searchListItems(subsitePath, name, username, -1, null, orderByList.ToArray(), false, false);
        if (rnl == null)
          return null;
        foreach (RepositoryNode node in rnl) {
          nodeList.add(node);
        }

        return nodeList;
      }
      catch (Exception e) {
        fErrorId = -1;
        fErrorMsg = e.Message;
      }
      return null;
    }

    /// <summary>
    /// Check out file in SharePoint server.
    /// </summary>
    /// <param name="url">url to a document</param>
    /// <returns>true if successfully checked out file, false otherwise.</returns>
    public bool checkOutFile(string url) {
      string sysPath = url;
      if (url.Contains(fUrl)) {
        sysPath = url.Remove(0, fUrl.Length + 1);
      }
      SubsitePath[] subsiteArray = GetSubsitePaths(sysPath);
      int lastErrorId = 0;
      string lastErrorMsg = "";
      for (int i = 0; i < subsiteArray.Length; i++) {
        try {
          DalveRo.SPListsAPI.Lists svc = (DalveRo.SPListsAPI.Lists)getService(ServiceType.Lists, subsiteArray[i].Subsite);

          // The full url is sent, not sysPath; the candidates only change which web's Lists
          // endpoint receives it. A false result or an exception moves on to the next candidate.
          bool result = svc.CheckOutFile(url, "true", null);
          if (result) {
            return true;
          }
          lastErrorId = -1;
          lastErrorMsg = "Cannot check out file";

        }
        catch (Exception e) {
          lastErrorId = -1;
          lastErrorMsg = e.Message;
        }
      }

      fErrorId = lastErrorId;
      fErrorMsg = lastErrorMsg;
      return false;
    }

    /// <summary>
    /// Undo check out file in SharePoint server.
    /// </summary>
    /// <param name="url">url to a document</param>
    /// <returns>true if successfully undid the check out, false otherwise.</returns>
    public bool undoCheckOutFile(string url) {
      string sysPath = url;
      if (url.Contains(fUrl)) {
        sysPath = url.Remove(0, fUrl.Length + 1);
      }
      SubsitePath[] subsiteArray = GetSubsitePaths(sysPath);
      int lastErrorId = 0;
      string lastErrorMsg = "";
      for (int i = 0; i < subsiteArray.Length; i++) {
        try {
          DalveRo.SPListsAPI.Lists svc = (DalveRo.SPListsAPI.Lists)getService(ServiceType.Lists, subsiteArray[i].Subsite);

          // As in checkOutFile, the full url goes to each candidate endpoint in turn, and the
          // first true result wins.
          bool result = svc.UndoCheckOut(url);
          if (result) {
            return true;
          }
          lastErrorId = -1;
          lastErrorMsg = "Cannot undo check out file";
        }
        catch (Exception e) {
          lastErrorId = -1;
          lastErrorMsg = e.Message;
        }
      }

      fErrorId = lastErrorId;
      fErrorMsg = lastErrorMsg;
      return false;
    }

    /// <summary>
    /// Check in file in SharePoint server.
    /// </summary>
    /// <param name="url">url to a document</param>
    /// <param name="comment">check in comment</param>
    /// <param name="useMajorVersion">whether to check in as major version</param>
    /// <returns>true if successfully checked in</returns>
    public bool checkInFile(string url, string comment, bool useMajorVersion) {
      string sysPath = url;
      if (url.Contains(fUrl)) {
        sysPath = url.Remove(0, fUrl.Length + 1);
      }
      SubsitePath[] subsiteArray = GetSubsitePaths(sysPath);
      int lastErrorId = 0;
      string lastErrorMsg = "";
      for (int i = 0; i < subsiteArray.Length; i++) {
        try {
          DalveRo.SPListsAPI.Lists svc = (DalveRo.SPListsAPI.Lists)getService(ServiceType.Lists, subsiteArray[i].Subsite);

          // Check-in type "1" is sent when useMajorVersion is true, and "0" otherwise.
          string checkInType = Convert.ToString(useMajorVersion ? 1 : 0);

          bool result = svc.CheckInFile(url, comment, checkInType);
          if (result) {
            return true;
          }
          lastErrorId = -1;
          lastErrorMsg = "Cannot check in file";
        }
        catch (Exception e) {
          lastErrorId = -1;
          lastErrorMsg = e.Message;
        }
      }

      fErrorId = lastErrorId;
      fErrorMsg = lastErrorMsg;
      return false;
    }

    #endregion

    #region SPVersionsAPI

    /// <summary>
    /// Returns the current version of a document.
    /// </summary>
    /// <param name='file'>A string that contains the URL of the file.</param>
    /// <returns>
    /// The current version number, an empty string if no current version is
    /// listed, or null if the versions could not be retrieved.
    /// </returns>
    public string getLatestVersion(string file) {
      string sysPath = file;
      if (file.Contains(fUrl)) {
        sysPath = file.Remove(0, fUrl.Length + 1);
      }
      SubsitePath[] subsiteArray = GetSubsitePaths(sysPath);
      int lastErrorId = 0;
      string lastErrorMsg = "";
      for (int i = 0; i < subsiteArray.Length; i++) {
        try {
          DalveRo.SPVersionsAPI.Versions svc = (DalveRo.SPVersionsAPI.Versions)getService(ServiceType.Versions, subsiteArray[i].Subsite);

          XmlNode vn = svc.GetVersions(file);
          // GetVersions receives the full file URL, and the candidates only select the endpoint.
          // An Error element records the error and moves on to the next candidate.
          if (isErrorResult(vn.OuterXml)) {
            parseErrorResult(vn.OuterXml, out lastErrorId, out lastErrorMsg);
          }
          else {
            XmlNodeList nodes = vn.SelectNodes("//*[local-name()='result']");
            foreach (XmlNode node in nodes) {
              string version = node.Attributes.GetNamedItem("version").Value;
              // The entry whose version starts with '@' is returned without that character, so
              // "@3.0" gives "3.0".
              if (version.StartsWith("@")) {
                return version.Substring(1);
              }
            }
            return string.Empty;
          }
        }
        catch (Exception e) {
          lastErrorId = -1;
          lastErrorMsg = e.Message;
        }
      }

      fErrorId = lastErrorId;
      fErrorMsg = lastErrorMsg;
      return null;
    }
    #endregion

    #region File download and upload

    /// <summary>
    /// Downloads a file.
    /// </summary>
    /// <param name='urn'>The URN of the file.</param>
    /// <returns>
    /// An array of type byte that contains the file contents.
    /// </returns>
    public byte[] downloadData(String urn) {
      // Fetches the given URL as-is with the stored credentials, without any subsite resolution.
      // Any failure returns null with ErrorId -1.
      try {
        System.Net.WebClient client = new System.Net.WebClient();
        client.Credentials = fCredentials;

        byte[] buffer = client.DownloadData(urn);

        client.Dispose();

        return buffer;
      }
      catch (Exception e) {
        fErrorId = -1;
        fErrorMsg = e.Message;
      }
      return null;
    }

    /// <summary>
    /// Uploads a file.
    /// </summary>
    /// <param name='urn'>The URN for the file.</param>
    /// <param name='data'>An array of type byte that contains the file contents.</param>
    /// <returns>
    /// The upload result message.
    /// </returns>
    public string uploadData(String urn, byte[] data) {
      try {
        System.Net.WebClient client = new System.Net.WebClient();
        client.Credentials = fCredentials;

        // Sends data as the body of an HTTP PUT to urn. The reply bytes are decoded as ASCII, so
        // any non-ASCII byte in the reply becomes '?'.
        byte[] result = client.UploadData(urn, "PUT", data);

        return System.Text.Encoding.ASCII.GetString(result);
      }
      catch (Exception e) {
        fErrorId = -1;
        fErrorMsg = e.Message;
      }
      return null;
    }

    /// <summary>
    /// Uploads a file.
    /// </summary>
    /// <param name='urn'>The URN for the file.</param>
    /// <param name='file'>The name of the file.</param>
    /// <returns>
    /// The upload result message.
    /// </returns>
    public string uploadFile(String urn, String file) {
      try {
        System.Net.WebClient client = new System.Net.WebClient();
        client.Credentials = fCredentials;

        // PUTs the contents of the local file named by file to urn, then decodes the reply as
        // ASCII.
        byte[] result = client.UploadFile(urn, "PUT", file);

        return System.Text.Encoding.ASCII.GetString(result);
      }
      catch (Exception e) {
        fErrorId = -1;
        fErrorMsg = e.Message;
      }
      return null;
    }

    /// <summary>
    /// Puts (upload) a file to the server.
    /// </summary>
    public string putFile(string url, string file) {
      // Same behaviour as uploadFile: the local file is PUT to url and the reply is decoded as
      // ASCII.
      try {
        System.Net.WebClient client = new System.Net.WebClient();
        client.Credentials = fCredentials;

        byte[] result = client.UploadFile(url, "PUT", file);

        return System.Text.Encoding.ASCII.GetString(result);
      }
      catch (Exception e) {
        fErrorId = -1;
        fErrorMsg = e.Message;
      }
      return null;
    }
    #endregion

    #region User info

    /// <summary>
    /// Gets the user info.
    /// </summary>
    /// <param name='userInfo'>The user info to fill; its login name identifies the user.</param>
    /// <returns>
    /// true if the user info was retrieved, false otherwise.
    /// </returns>
    public bool getUserInfo(SPUserInfo userInfo) {
      // The top-level site's UserGroup endpoint is used regardless of any subsite.
      DalveRo.SPUserGroupAPI.UserGroup svcUserGroup = (DalveRo.SPUserGroupAPI.UserGroup)getService(ServiceType.UserGroup, "");
      try {
        XmlNode node = svcUserGroup.GetUserInfo(userInfo.LoginName);
        if (isErrorResult(node.OuterXml)) {
          parseErrorResult(node.OuterXml, out fErrorId, out fErrorMsg);
          return false;
        }

        // A response without a User element leaves userNode null, which throws and is reported as
        // ErrorId -1.
        XmlNode userNode = node.SelectSingleNode("//*[local-name()='User']");
        foreach (XmlAttribute attribute in userNode.Attributes)
          switch (attribute.Name.ToLower()) {
            case "sid":
              userInfo.Sid = attribute.Value;
              break;

            case "name":
              userInfo.Name = attribute.Value;
              break;

            case "id":
              userInfo.Id = attribute.Value;
              break;

            case "email":
              userInfo.Email = attribute.Value;
              break;

            case "issiteadmin":
              bool result0;
              Boolean.TryParse(attribute.Value, out result0);
              userInfo.IsSiteAdmin = result0;
              break;

            case "notes":
              userInfo.Notes = attribute.Value;
              break;

            case "isdomaingroup":
              bool result1;
              Boolean.TryParse(attribute.Value, out result1);
              userInfo.IsDomainGroup = result1;
              break;
          }

        return true;
      }
      catch (Exception e) {
        fErrorId = -1;
        fErrorMsg = e.Message;
      }
      return false;
    }
    #endregion

    #region Result Parsing

    /// <summary>
    /// Only the first node read is examined, so the fragment counts as an error only when an Error
    /// element is that first node. Anything read before it, such as an XML declaration, makes the
    /// result false.
    /// </summary>
    private bool isErrorResult(string resultFragment) {
      System.IO.StringReader sr = new System.IO.StringReader(resultFragment);
      XmlTextReader reader = new XmlTextReader(sr);
      reader.DtdProcessing = DtdProcessing.Ignore;

      reader.Read();

      return (reader.Name == "Error");
    }

    /// <summary>
    /// Expects the fragment to start with an Error element. Its ID attribute is converted to an
    /// integer, and a missing or non-numeric ID makes Convert.ToInt32 throw. The string returned by
    /// ReadString becomes the message.
    /// </summary>
    private void parseErrorResult(string errorFragment, out int errorID, out string errorMsg) {
      System.IO.StringReader sr = new System.IO.StringReader(errorFragment);
      XmlTextReader reader = new XmlTextReader(sr);
      reader.DtdProcessing = DtdProcessing.Ignore;

      reader.Read();

      reader.MoveToAttribute("ID");
      reader.ReadAttributeValue();

      errorID = Convert.ToInt32(reader.Value);
      errorMsg = reader.ReadString();
    }

    private string parseSingleResult(string resultFragment) {
      System.IO.StringReader sr = new System.IO.StringReader(resultFragment);
      XmlTextReader reader = new XmlTextReader(sr);
      reader.DtdProcessing = DtdProcessing.Ignore;

      reader.Read();

      return reader.ReadString();
    }
    #endregion

    /// <summary>
    /// Attribute names that doFetchInfoExtra maps to dedicated FetchInfo fields; they are kept out
    /// of DocumentProperties. Only ContainsKey is used, so the values merely repeat the keys.
    /// </summary>
    private static Dictionary<String, String> knownPropertyNameSet = new Dictionary<string, string>();
    private static string[] knownPropertyNameList = { "ows_CheckoutUser", "ows_Modified", "ows_Editor", "ows_Last_x0020_Modified", "ows_Created_x0020_Date" };

    /// <summary>
    /// Fills the set once per process. A repeated name in knownPropertyNameList would make
    /// Dictionary.Add throw during type initialisation.
    /// </summary>
    static SharePointWebServices() {
      foreach (string propertyName in knownPropertyNameList) {
        knownPropertyNameSet.Add(propertyName, propertyName);
      }
    }

    /// <summary>
    /// Fills fetchInfo for one document. resourceId is split into a file name and its parent path,
    /// and the parent path is resolved into candidate subsite splits. For the first candidate that
    /// does not throw, the Lists service is queried by file name within that folder and the
    /// Versions service by the full resourceId. Only the first matching row and the first version
    /// entry are used.
    /// </summary>
    public void doFetchInfoExtra(FetchInfo fetchInfo, string resourceId, string username) {

      string name = resourceId.Substring(resourceId.LastIndexOf('/') + 1);
      string document = resourceId.Substring(0, resourceId.LastIndexOf('/'));
      if (document.Contains(fUrl)) {
        document = document.Remove(0, fUrl.Length + 1);
      }

      SubsitePath[] subsiteArray = GetSubsitePaths(document);
      int lastErrorId = 0;
      string lastErrorMsg = "";

      for (int i = 0; i < subsiteArray.Length; i++) {
        try {

          string subsitePath = subsiteArray[i].Subsite;
          string docLibName = subsiteArray[i].Directory;

          RepositoryNodeList nodeList = new RepositoryNodeList();

          // The first segment of the directory part is the list, and any remainder is the folder:
          // "Docs/F" gives list "Docs" and the Folder option "Docs/F".
          string[] list = docLibName.Split(new char[] { '/' }, 2);

          string listName = list[0];
          Module.debug("SPWebServices.getDocumentProperties: listName=" + listName);
          string docDocName = list.Length > 1 ? list[1] : null;

          // Filters on FileLeafRef equal to the file name, compared as Text, with no sorting.
          ComparisonOperatorCriterion searchCriterion = new ComparisonOperatorCriterion("FileLeafRef", name, ComparisonOperator.Eq);
          XmlNode query = CreateSearchQuery(searchCriterion, null, -1);
          Module.debug("SPWebServices.getDocumentProperties: query=" + query.InnerXml);

          XmlDocument queryOptionDoc = new XmlDocument();
          XmlNode queryOptions = queryOptionDoc.CreateElement("QueryOptions");
          string options = "";
          if (!String.IsNullOrEmpty(docDocName)) {
            string folderName = listName + "/" + docDocName;
            if (folderName.StartsWith("/")) {
              folderName = folderName.Substring(1);
            }
            // The folder path is XML-escaped before being placed into InnerXml, so characters such
            // as '&' remain literal text.
            options = "<Folder>" + System.Security.SecurityElement.Escape(folderName) + "</Folder>";
            queryOptions.InnerXml = options;
          }

          DalveRo.SPListsAPI.Lists lists = (DalveRo.SPListsAPI.Lists)getService(ServiceType.Lists, subsitePath);

          string batchSize = String.IsNullOrEmpty(Module.Instance.ListBatchSize) ? "1000" : Module.Instance.ListBatchSize;
          Module.log("SPWebServices.getDocumentProperties: batch size=" + batchSize);

          Module.debug("SPWebServices.getDocumentProperties: queryOptions=" + queryOptions.InnerXml);

          // A single page is requested; no continuation token is followed here.
          XmlNode itemCollection = lists.GetListItems(listName, String.Empty, query, null, batchSize, queryOptions, String.Empty);
          if (isErrorResult(itemCollection.OuterXml)) {
            parseErrorResult(itemCollection.OuterXml, out fErrorId, out fErrorMsg);
            return;
          }

          XmlNodeList nodes = itemCollection.SelectNodes("//*[local-name()='row']");
          Module.debug("SPWebServices.getDocumentProperties: number of nodes returned=" + nodes.Count);

          if (nodes.Count > 0) {
            // Only the first matching row is used. When no row matches, only the version details
            // below are filled.
            XmlNode node = nodes[0];

            // Check ows_CheckoutUser
            bool isCheckedOut = (node.Attributes.GetNamedItem("ows_CheckoutUser") == null ? false : true);
            if (isCheckedOut) {
              string fname = node.Attributes.GetNamedItem("ows_CheckoutUser").Value;
              fetchInfo.CheckoutBy = fname.Substring(fname.IndexOf('#') + 1);
            }

            if (isCheckedOut && node.Attributes.GetNamedItem("ows_Modified") != null) {
              string sCheckoutDate = node.Attributes.GetNamedItem("ows_Modified").Value;
              fetchInfo.CheckoutDate = DateTime.Parse(sCheckoutDate);
            }

            if (node.Attributes.GetNamedItem("ows_Editor") != null) {
              string fname = node.Attributes.GetNamedItem("ows_Editor").Value;
              fetchInfo.ModifiedBy = fname.Substring(fname.IndexOf('#') + 1);
            }

            if (node.Attributes.GetNamedItem("ows_Last_x0020_Modified") != null) {
              string sRevisionDate = node.Attributes.GetNamedItem("ows_Last_x0020_Modified").Value;
              fetchInfo.Modified = DateTime.Parse(sRevisionDate.Substring(sRevisionDate.IndexOf('#') + 1));
            }

            if (node.Attributes.GetNamedItem("ows_Created_x0020_Date") != null) {
              string sRevisionDate = node.Attributes.GetNamedItem("ows_Created_x0020_Date").Value;
              fetchInfo.Created = DateTime.Parse(sRevisionDate.Substring(sRevisionDate.IndexOf('#') + 1));
            }

            // Every attribute of the row is visited. Attributes not in knownPropertyNameSet lose
            // the text up to their first '#' before being added to DocumentProperties, so
            // "3;#Title" is stored as "Title".
            for (int j = 0; j < node.Attributes.Count; j++) {
              XmlAttribute attr = node.Attributes[j];
              string attrName = attr.Name;
              string attrValue = attr.Value;

              // replace \\ with \
              attrValue = attrValue.Replace("\\\\", "\\");

              if (!knownPropertyNameSet.ContainsKey(attrName)) {
                if (attrValue.IndexOf('#') >= 0) {
                  attrValue = attrValue.Substring(attrValue.IndexOf('#') + 1);
                }

                fetchInfo.DocumentProperties.Add(attrName, attrValue);
              }

              // ows_MetaInfo is not in the known set, so its value has already lost any '#' prefix
              // here. It is split into CRLF-separated lines of the form key|value, and a line
              // whose key is vti_author:SR supplies CreatedBy.
              if (attrName == "ows_MetaInfo") {
                string[] metaInfoLines = attrValue.Split(new string[] { "\r\n" }, StringSplitOptions.None);
                foreach (string metaInfoLine in metaInfoLines) {
                  string[] metaInfoParts = metaInfoLine.Split('|');
                  if (metaInfoParts[0] == "vti_author:SR" && metaInfoParts.Length > 1) {
                    fetchInfo.CreatedBy = metaInfoParts[1];
                  }
                }
              }
            }
          }
          // Versions are looked up for the full resourceId. The first result entry gives Size when
          // present and VersionId with any leading '@' removed. An Error element is recorded
          // without ending the call.
          DalveRo.SPVersionsAPI.Versions svc = (DalveRo.SPVersionsAPI.Versions)getService(ServiceType.Versions, subsiteArray[i].Subsite);

          XmlNode vn = svc.GetVersions(resourceId);
          if (isErrorResult(vn.OuterXml)) {
            parseErrorResult(vn.OuterXml, out fErrorId, out fErrorMsg);
          }
          else {
            XmlNodeList versionNodes = vn.SelectNodes("//*[local-name()='result']");
            foreach (XmlNode node in versionNodes) {

              if (node.Attributes.GetNamedItem("size") != null) {
                string size = node.Attributes.GetNamedItem("size").Value;
                fetchInfo.Size = Double.Parse(size);
              }

              string version = node.Attributes.GetNamedItem("version").Value;
              if (version.StartsWith("@")) {
                version = version.Substring(1);
              }
              fetchInfo.VersionId = version;
              break;
            }
          }

          Module.log("SPWebServices.getListItems: total number of nodes=" + nodeList.Count);
          Module.log("SPWebServices.getListItems: done");
        }
        catch (Exception e) {
          lastErrorId = -1;
          lastErrorMsg = e.Message;
          continue;
        }
        // The first candidate that completes without an exception ends the call, even when no row
        // matched. Only when every candidate throws are ErrorId and ErrorMsg set from the last
        // exception.
        return;
      }
      fErrorId = lastErrorId;
      fErrorMsg = lastErrorMsg;
    }
  }
}
