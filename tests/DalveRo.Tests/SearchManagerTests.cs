/*
 * Round-trips saved searches through XML files in a fresh temp folder. Two searches are saved: a
 * builtin query that sets text, date, flag and and/or criteria, and a raw SQL query. They are
 * loaded into a new manager and saved again, and both files must hold the same text. A search with
 * no query also survives the trip. load refuses a repeated search id, and any element it does not
 * know, with a ConnectorException that names the cause.
 */
using System;
using System.IO;
using DalveRo.Search;
using Xunit;

namespace DalveRo.Tests
{
    public class SearchManagerTests
    {
        [Fact]
        public void SavedBuiltinSearchLoadsBackWithTheSameQuery()
        {
            string dir = TestFiles.NewFolder();
            string first = Path.Combine(dir, "searches.xml");
            string second = Path.Combine(dir, "searches2.xml");

            BuiltinQuery query = new BuiltinQuery
            {
                StartFolder = "Docs/Specs",
                CustromCriteriaOperator = AndOrOperator.Or,
                FileName = "spec",
                FileNameOperator = TextOperator.StartsWith,
                ModifiedDate = new DateTime(2026, 3, 4),
                ModifiedDateOperator = DateOperator.After,
                CheckedOut = true,
                AddedLastWeek = true
            };
            SearchManager manager = new SearchManager();
            manager.addSearch(new SearchInfo { Id = "s1", Name = "Specs", MaxResults = 50, Query = query });
            manager.addSearch(new SearchInfo { Id = "s2", Name = "Raw", Query = new SqlQuery { Sql = "SELECT 1" } });
            manager.save(first, false);

            SearchManager reloaded = new SearchManager();
            reloaded.load(first);
            // Saving with the second argument true must still give exactly the text of the first
            // save, made with false.
            reloaded.save(second, true);

            Assert.Equal(File.ReadAllText(first), File.ReadAllText(second));
            // Operators are written as lower-case attributes on their criterion element, with the
            // value as its text.
            Assert.Contains("<file-name operator=\"startswith\">spec</file-name>", File.ReadAllText(second));

            // A search loaded without a query is saved back as it was.
            File.WriteAllText(first, "<searches><search id='s3'><name>Draft</name></search></searches>");
            reloaded.load(first);
            reloaded.save(second, false);
            // A missing max-results is written back as 0, and no query element is added.
            Assert.Contains("<search id=\"s3\"><name>Draft</name><max-results>0</max-results></search>", File.ReadAllText(second));
        }

        [Fact]
        public void LoadRejectsDuplicateIdsAndUnknownTags()
        {
            string dir = TestFiles.NewFolder();
            string file = Path.Combine(dir, "bad.xml");
            File.WriteAllText(file, "<searches><search id='a'><name>x</name></search><search id='a'><name>y</name></search></searches>");
            // The two searches differ in name; only their shared id makes load throw.
            ConnectorException duplicate = Assert.Throws<ConnectorException>(() => new SearchManager().load(file));
            Assert.Contains("already present", duplicate.Message);

            File.WriteAllText(file, "<searches><search id='a'><colour>red</colour></search></searches>");
            ConnectorException unknown = Assert.Throws<ConnectorException>(() => new SearchManager().load(file));
            // The message names the offending tag, so a bad file can be traced to its element.
            Assert.Contains("Unknown node tag: colour", unknown.Message);
        }
    }
}
