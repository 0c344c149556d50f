/*
 * Keeps an in-memory list of saved searches, unique by id, and reads and writes it as an XML file.
 * load clears the list and rebuilds it through a chain of private update methods, each handling
 * one level of the XML: search, its child fields, query, then either the sql text or a builtin
 * query with its custom criteria and options. Any failure while loading is rethrown as a
 * ConnectorException carrying the file name. save can first move the current file to a .bak copy,
 * then deletes the file and writes the list with saveSearchedToFile in the layout load expects.
 * addSearch rejects duplicate ids, while the remove methods ignore ids that are not present.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Xml;

namespace DalveRo.Search
{
    public class SearchManager
    {
        /// <summary>
        /// Searches in insertion order; ids stay unique because every add, including those made by
        /// load, goes through addSearch.
        /// </summary>
        private List<SearchInfo> searchList;

        public SearchManager()
        {
            searchList = new List<SearchInfo>();
        }

        /// <summary>
        /// The list is cleared only after the file has parsed, so a malformed file leaves the
        /// previous searches in place. If a later search fails, the searches added before it stay
        /// in the list.
        /// </summary>
        public void load(string fileFullName)
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                // With no resolver, external resources that the file refers to are not fetched.
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(fileFullName);
                searchList.Clear();
                updateSearchList(xmlDoc);
            }
            catch (Exception ex)
            {
                throw new ConnectorException("Error loading searches from '" + fileFullName + "': " + ex.Message);
            }
        }

        /// <summary>
        /// An older .bak is deleted first because File.Move throws when the target already exists;
        /// the current file then becomes the backup.
        /// </summary>
        public void save(string fileFullName, bool createBackupFile)
        {
            if (createBackupFile)
            {
                string backupFile = fileFullName + ".bak";
                if (File.Exists(backupFile))
                {
                    File.Delete(backupFile);
                }
                if (File.Exists(fileFullName))
                {
                    File.Move(fileFullName, backupFile);
                }
            }
            // This covers saving without a backup; with a backup the file has already been moved
            // away and this check is false.
            if (File.Exists(fileFullName))
            {
                File.Delete(fileFullName);
            }
            saveSearchedToFile(fileFullName);
        }

        /// <summary>
        /// Ids are compared with string ==, which is ordinal and case-sensitive. A duplicate id
        /// throws and leaves the list unchanged.
        /// </summary>
        public void addSearch(SearchInfo newSearch)
        {
            if (searchList.Find(o => o.Id == newSearch.Id) != null)
            {
                throw new ConnectorException("Search id '" + newSearch.Id + "' already present");
            }
            searchList.Add(newSearch);
        }

        /// <summary>
        /// The search is matched by id, not by reference, so a different SearchInfo object with the
        /// same id removes the stored one.
        /// </summary>
        public void removeSearch(SearchInfo existingSearch)
        {
            SearchInfo si = searchList.Find(o => o.Id == existingSearch.Id);
            if (si == null)
            {
                return;
            }
            searchList.Remove(si);
        }

        public void removeSearchById(string existingSearchId)
        {
            SearchInfo si = searchList.Find(o => o.Id == existingSearchId);
            if (si == null)
            {
                return;
            }
            searchList.Remove(si);
        }

        private void updateSearchList(XmlDocument xmlDoc)
        {
            // descendant::search matches search elements at any depth, not only directly under
            // searches. A search element without an id attribute makes GetNamedItem return null,
            // and the access throws, which load reports as a ConnectorException.
            XmlNodeList nl = xmlDoc.SelectNodes("descendant::search");
            foreach (XmlNode sn in nl)
            {
                string id = sn.Attributes.GetNamedItem("id").InnerText;
                SearchInfo ns = new SearchInfo{Id = id};
                updateSearch(ns, sn);
                // Because this goes through addSearch, a duplicate id in the file stops the load,
                // with the earlier searches already in the list.
                addSearch(ns);
            }
        }

        private void updateSearch(SearchInfo newSearch, XmlNode searchNode)
        {
            foreach (XmlNode cn in searchNode.ChildNodes)
            {
                updateSearchOption(newSearch, cn);
            }
        }

        /// <summary>
        /// Every child node is dispatched by name, so an XML comment inside a search (node name
        /// #comment) reaches the default case and throws.
        /// </summary>
        private void updateSearchOption(SearchInfo newSearch, XmlNode searchChildNode)
        {
            switch (searchChildNode.Name)
            {
                case "name":
                    newSearch.Name = searchChildNode.InnerText;
                    break;
                case "max-results":
                    // Int32.Parse and DateTime.Parse use the current culture, so the dates save
                    // writes with ToString() read back only under a matching culture.
                    newSearch.MaxResults = Int32.Parse(searchChildNode.InnerText);
                    break;
                case "created-by":
                    newSearch.CreatedBy = searchChildNode.InnerText;
                    break;
                case "created-date":
                    newSearch.CreatedDate = DateTime.Parse(searchChildNode.InnerText);
                    break;
                case "modified-by":
                    newSearch.ModifiedBy = searchChildNode.InnerText;
                    break;
                case "modified-date":
                    newSearch.ModifiedDate = DateTime.Parse(searchChildNode.InnerText);
                    break;
                case "query":
                    updateQuery(newSearch, searchChildNode);
                    break;
                default:
                    throw new ConnectorException("Unknown node tag: " + searchChildNode.Name);
            }
        }

        private void updateQuery(SearchInfo newSearch, XmlNode queryNode)
        {
            // The type attribute is matched ignoring case, so SQL or Builtin are also accepted.
            // save writes the values in lowercase.
            string type = queryNode.Attributes.GetNamedItem("type").InnerText;
            if (type.Equals("sql", StringComparison.CurrentCultureIgnoreCase))
            {
                SqlQuery sqlQuery = new SqlQuery();
                updateSqlQuery(sqlQuery, queryNode);
                newSearch.Query = sqlQuery;
                return;
            }
            if (type.Equals("builtin", StringComparison.CurrentCultureIgnoreCase))
            {
                BuiltinQuery builtinQuery = new BuiltinQuery();
                updateBuiltinQuery(builtinQuery, queryNode);
                newSearch.Query = builtinQuery;
                return;
            }
            throw new ConnectorException("Unknown query type: " + type);
        }

        private void updateSqlQuery(SqlQuery sqlQuery, XmlNode queryNode)
        {
            // Only the first sql element below the query is read. Without one, SelectSingleNode
            // returns null and reading InnerText throws.
            sqlQuery.Sql = queryNode.SelectSingleNode("descendant::sql").InnerText;
        }

        private void updateBuiltinQuery(BuiltinQuery builtinQuery, XmlNode queryNode)
        {
            // start-folder is an attribute of the query element, while custom-criteria and options
            // are child elements. Both must be present, because the methods below read from them
            // without a null check.
            builtinQuery.StartFolder = queryNode.Attributes.GetNamedItem("start-folder").InnerText;
            XmlNode cn = queryNode.SelectSingleNode("descendant::custom-criteria");
            udpateQueryCustomCriteria(builtinQuery, cn);
            XmlNode optionsNode = queryNode.SelectSingleNode("descendant::options");
            udpateQueryOptions(builtinQuery, optionsNode);
        }

        private void udpateQueryOptions(BuiltinQuery builtinQuery, XmlNode optionsNode)
        {
            foreach (XmlNode cn in optionsNode.ChildNodes)
            {
                udpateQueryOption(builtinQuery, cn);
            }
        }

        private void udpateQueryOption(BuiltinQuery builtinQuery, XmlNode optionNode)
        {
            // The value is parsed before the tag name is checked, so text other than true or false
            // (in any case) throws even for an unknown tag.
            bool v = Boolean.Parse(optionNode.InnerText);
            switch (optionNode.Name)
            {
                case "created-by-me":
                    builtinQuery.CreatedByMe = v;
                    break;
                case "last-modified-by-me":
                    builtinQuery.LastModifiedByMe = v;
                    break;
                case "checked-out":
                    builtinQuery.CheckedOut = v;
                    break;
                case "added-last-week":
                    builtinQuery.AddedLastWeek = v;
                    break;
                case "added-last-month":
                    builtinQuery.AddedLastMonth = v;
                    break;
                case "not-classified":
                    builtinQuery.NotClassified = v;
                    break;
                case "search-all-versions":
                    builtinQuery.SearchAllVersions = v;
                    break;
                default:
                    throw new ConnectorException("Unknown query option node tag: " + optionNode.Name);
            }
        }

        private void udpateQueryCustomCriteria(BuiltinQuery builtinQuery, XmlNode customCriteriaNode)
        {
            String builtinOperator = customCriteriaNode.Attributes.GetNamedItem("operator").InnerText;
            // The name is parsed ignoring case, which matches save writing enum names in
            // lowercase.
            builtinQuery.CustromCriteriaOperator = (AndOrOperator)Enum.Parse(typeof(AndOrOperator), builtinOperator, true);
            foreach (XmlNode cn in customCriteriaNode.ChildNodes)
            {
                udpateCustomCriteria(builtinQuery, cn);
            }            
        }

        private void udpateCustomCriteria(BuiltinQuery builtinQuery, XmlNode ccNode)
        {
            // Every criterion must carry an operator attribute, and it is read before the tag name
            // is checked.
            string ccOperator = ccNode.Attributes.GetNamedItem("operator").InnerText;
            switch (ccNode.Name)
            {
                case "created-date":
                    builtinQuery.CreatedDate = DateTime.Parse(ccNode.InnerText);
                    builtinQuery.CreatedDateOperator = (DateOperator)Enum.Parse(typeof(DateOperator), ccOperator, true);
                    break;
                case "modified-date":
                    builtinQuery.ModifiedDate = DateTime.Parse(ccNode.InnerText);
                    builtinQuery.ModifiedDateOperator = (DateOperator)Enum.Parse(typeof(DateOperator), ccOperator, true);
                    break;
                case "file-name":
                    builtinQuery.FileName = ccNode.InnerText;
                    builtinQuery.FileNameOperator = (TextOperator)Enum.Parse(typeof(TextOperator), ccOperator, true);
                    break;
                default:
                    throw new ConnectorException("Unknown query custom criteria node tag: " + ccNode.Name);
            }
        }

        /// <summary>
        /// Writes the layout that load reads: searches, then search with an id attribute, then
        /// name, max-results, the created and modified fields that are set, and query. A search
        /// without a query is written without one.
        /// </summary>
        private void saveSearchedToFile(string fileFullName)
        {
            // Disposing the XmlTextWriter at the end of the using also closes the StreamWriter, so
            // the file is complete only after this block.
            using (XmlTextWriter xmlTextWriter = new XmlTextWriter(new StreamWriter(fileFullName)))
            {
                xmlTextWriter.WriteStartDocument();
                xmlTextWriter.WriteComment("This file was automatically generated.");
                xmlTextWriter.WriteStartElement("searches");
                // load does not read the version attribute.
                xmlTextWriter.WriteAttributeString("version", "1.0");
                foreach (SearchInfo si in searchList)                
                {
                    // A search with a null or empty name or id is skipped without notice, so it is
                    // not in the file after the next load.
                    if (si.Name == null || si.Name.Equals(string.Empty) ||
                        si.Id == null || si.Id.Equals(string.Empty))
                    {
                        continue;
                    }
                    xmlTextWriter.WriteStartElement("search");
                    xmlTextWriter.WriteAttributeString("id", si.Id);
                    xmlTextWriter.WriteElementString("name", si.Name);

                    xmlTextWriter.WriteElementString("max-results", si.MaxResults.ToString());
                    if (si.CreatedBy != null)
                        xmlTextWriter.WriteElementString("created-by", si.CreatedBy);
                    // Dates equal to DateTime.MinValue are left out. The others are written with
                    // the current culture's ToString(), which DateTime.Parse in load reads back.
                    if (si.CreatedDate != DateTime.MinValue)
                        xmlTextWriter.WriteElementString("created-date", si.CreatedDate.ToString());
                    if (si.ModifiedBy != null)
                        xmlTextWriter.WriteElementString("modified-by", si.ModifiedBy);
                    if (si.ModifiedDate != DateTime.MinValue)
                        xmlTextWriter.WriteElementString("modified-date", si.ModifiedDate.ToString());
                    // The search element is closed here because the normal path closes it only
                    // after the query.
                    if (si.Query == null)
                    {
                        xmlTextWriter.WriteEndElement();
                        continue;
                    }
                    xmlTextWriter.WriteStartElement("query");
                    // Any query that is not a BuiltinQuery is labeled sql and written through the
                    // SqlQuery branch below.
                    xmlTextWriter.WriteAttributeString("type", ((si.Query as BuiltinQuery) != null)
                                                      ? "builtin"
                                                      : "sql");
                    if (si.Query as BuiltinQuery != null)
                    {
                        BuiltinQuery bq = si.Query as BuiltinQuery;
                        xmlTextWriter.WriteAttributeString("start-folder", bq.StartFolder);
                        xmlTextWriter.WriteStartElement("custom-criteria");
                        xmlTextWriter.WriteAttributeString("operator", bq.CustromCriteriaOperator.ToString().ToLower());
                        // All three criteria are written every time, whatever their values. Dates
                        // use the current culture's short date form, so a time of day is lost
                        // across a save and a load.
                        xmlTextWriter.WriteStartElement("created-date");
                        xmlTextWriter.WriteAttributeString("operator", bq.CreatedDateOperator.ToString().ToLower());
                        xmlTextWriter.WriteString(bq.CreatedDate.ToShortDateString());
                        xmlTextWriter.WriteEndElement();
                        xmlTextWriter.WriteStartElement("modified-date");
                        xmlTextWriter.WriteAttributeString("operator", bq.ModifiedDateOperator.ToString().ToLower());
                        xmlTextWriter.WriteString(bq.ModifiedDate.ToShortDateString());
                        xmlTextWriter.WriteEndElement();
                        xmlTextWriter.WriteStartElement("file-name");
                        xmlTextWriter.WriteAttributeString("operator", bq.FileNameOperator.ToString().ToLower());
                        xmlTextWriter.WriteString(bq.FileName);
                        xmlTextWriter.WriteEndElement();
                        xmlTextWriter.WriteEndElement();
                        xmlTextWriter.WriteStartElement("options");
                        // bool.ToString() gives True or False, and lowering it gives true or
                        // false, which Boolean.Parse reads back.
                        xmlTextWriter.WriteElementString("created-by-me", bq.CreatedByMe.ToString().ToLower());
                        xmlTextWriter.WriteElementString("last-modified-by-me", bq.LastModifiedByMe.ToString().ToLower());
                        xmlTextWriter.WriteElementString("checked-out", bq.CheckedOut.ToString().ToLower());
                        xmlTextWriter.WriteElementString("added-last-week", bq.AddedLastWeek.ToString().ToLower());
                        xmlTextWriter.WriteElementString("added-last-month", bq.AddedLastMonth.ToString().ToLower());
                        xmlTextWriter.WriteElementString("not-classified", bq.NotClassified.ToString().ToLower());
                        xmlTextWriter.WriteElementString("search-all-versions", bq.SearchAllVersions.ToString().ToLower());
                        xmlTextWriter.WriteEndElement();
                    }
                    else
                    {
                        xmlTextWriter.WriteElementString("sql", ((si.Query as SqlQuery).Sql));
                    }
                    // Closes query, then search.
                    xmlTextWriter.WriteEndElement();
                    xmlTextWriter.WriteEndElement();
                }
                // Closes searches.
                xmlTextWriter.WriteEndElement();
                xmlTextWriter.WriteEndDocument();
            }
        }
    }
}
