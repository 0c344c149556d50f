/*
 * Checks how a BuiltinQuery turns its form fields into a criteria tree and into SQL. A private
 * describe helper flattens the tree into one string, so each test compares a whole tree at once.
 * The first test sets custom criteria and options together; the second sets a few options at a
 * time. Before calling toSql, the SQL check sets a login on the shared Module instance.
 */
using System;
using System.Linq;
using DalveRo.Search;
using DalveRo.Search.OM;
using Xunit;

namespace DalveRo.Tests
{
    public class BuiltinQueryTests
    {
        /// <summary>
        /// Writes a criteria tree as text: And(...), Or(...), Field Op 'value', Field Op @me.
        /// </summary>
        private static string describe(ISearchCriterion criterion)
        {
            // Joins recurse through describe, so nested groups print as nested And(...) or
            // Or(...).
            LogicalJoinCriterion join = criterion as LogicalJoinCriterion;
            if (join != null)
            {
                return join.LogicJointOption + "(" + string.Join(", ", join.Criteria.Select(describe)) + ")";
            }
            // Tested before the plain comparison below, whose cast throws for any other criterion
            // type.
            ComparisonOperatorCurrentUserCriterion user = criterion as ComparisonOperatorCurrentUserCriterion;
            if (user != null)
            {
                return user.FieldName + " " + user.ComparisonOperator + " @me";
            }
            ComparisonOperatorCriterion cmp = (ComparisonOperatorCriterion)criterion;
            // Dates print as yyyy-MM-dd, so expectations ignore the time part and culture. A null
            // value, as with IsNull or IsNotNull, prints no value part at all.
            object value = cmp.FieldValue is DateTime ? (object)((DateTime)cmp.FieldValue).ToString("yyyy-MM-dd") : cmp.FieldValue;
            return cmp.FieldName + " " + cmp.ComparisonOperator + (value == null ? "" : " '" + value + "'");
        }

        [Fact]
        public void CustomCriteriaAreJoinedByTheChosenOperatorAndOptionsByAnd()
        {
            BuiltinQuery query = new BuiltinQuery
            {
                CustromCriteriaOperator = AndOrOperator.Or,
                FileName = "spec",
                FileNameOperator = TextOperator.StartsWith,
                CreatedDate = new DateTime(2026, 1, 2),
                CreatedDateOperator = DateOperator.On,
                ModifiedDate = new DateTime(2026, 3, 4),
                ModifiedDateOperator = DateOperator.Before,
                CreatedByMe = true,
                LastModifiedByOthers = true,
                NoLock = true
            };

            // The custom criteria sit under the chosen Or. The options CreatedByMe,
            // LastModifiedByOthers and NoLock sit under their own And. Both groups are joined by
            // the outer And.
            Assert.Equal("And(Or(FileLeafRef BeginsWith 'spec', Created Eq '2026-01-02', Modified Lt '2026-03-04'), "
                + "And(Author Eq @me, Editor Neq @me, CheckoutUser IsNull))", describe(query.Criterion));
            // toSql needs a login on the shared module, so one is set before it is called.
            Module.Instance.LoginInfo = new LoginInfo("alice", "", "");
            query.CheckedOut = true;
            query.NotClassified = true;
            Assert.Contains("(([IsReserved] = True) AND ([ClassificationStatus] = 3))", query.toSql()[0]);
        }

        [Fact]
        public void EachOptionAddsItsCriterion()
        {
            // A file name with no operator set adds no criterion and leaves an empty And.
            Assert.Equal("And()", describe(new BuiltinQuery { FileName = "x" }.Criterion));
            Assert.Equal("And(And(FileLeafRef Neq 'x'))",
                describe(new BuiltinQuery { FileName = "x", FileNameOperator = TextOperator.DoesNotEqual }.Criterion));
            Assert.Equal("And(And(CheckoutUser IsNotNull, CheckoutUser Eq @me))",
                describe(new BuiltinQuery { CheckedOut = true, CheckedOutByMe = true }.Criterion));
            // CheckedOutByOthers nests one level deeper than CheckedOut combined with
            // CheckedOutByMe above.
            Assert.Equal("And(And(And(CheckoutUser IsNotNull, CheckoutUser Neq @me)))",
                describe(new BuiltinQuery { CheckedOutByOthers = true }.Criterion));
            // AddedLastWeek compares Created with today minus seven days. The expectation is
            // computed the same way, so the test holds on any day.
            Assert.Equal("And(And(Created Gt '" + DateTime.Today.AddDays(-7).ToString("yyyy-MM-dd") + "'))",
                describe(new BuiltinQuery { AddedLastWeek = true }.Criterion));
        }
    }
}
