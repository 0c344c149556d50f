/*
 * Holds the settings of a predefined document search and turns them into two forms: a tree of
 * criterion objects through Criterion, and one SQL-like statement through toSql. Both forms read
 * the same properties. Three user-chosen conditions on name, creation date and modification date
 * are joined by CustromCriteriaOperator, and a set of boolean flags is joined by AND. Each form
 * drops any condition whose operator is None or whose text is null or empty. Nothing is cached:
 * every call rebuilds the result from the current property values.
 */
using System;
using System.Collections.Generic;

using DalveRo.Search.OM;

namespace DalveRo.Search
{
    [Serializable]
    /// <summary>
    /// Predefined parameterized query.
    /// </summary>
    public class BuiltinQuery : Query
    {
        /// <summary>
        /// Gets or sets starting folder for search query
        /// </summary>
        public string StartFolder { get; set; }

        /// <summary>
        /// Joins only the name, created and modified conditions, in both Criterion and toSql. The
        /// flag conditions below are joined by AND whatever this holds.
        /// </summary>
        public AndOrOperator CustromCriteriaOperator { get; set; }

        // Creation date
        public DateTime CreatedDate { get; set; }

        /// <summary>
        /// A value of None, which the constructor sets, makes CreatedDate have no effect in either
        /// form.
        /// </summary>
        public DateOperator CreatedDateOperator { get; set; }

        // Modification date
        public DateTime ModifiedDate { get; set; }

        public DateOperator ModifiedDateOperator { get; set; }

        // Name of file
        public string FileName { get; set; }

        public TextOperator FileNameOperator { get; set; }

        /// <summary>
        /// Adds Author = current user to the options group of Criterion. Setting it together with
        /// CreatedByOthers gives an Author equal to and not equal to the user, ANDed, which no item
        /// can satisfy.
        /// </summary>
        public bool CreatedByMe { get; set; }

        public bool CreatedByOthers { get; set; }

        /// <summary>
        /// Adds an Editor condition in Criterion, and a LastModifier match against the login user
        /// name in toSql.
        /// </summary>
        public bool LastModifiedByMe { get; set; }

        public bool LastModifiedByOthers { get; set; }

        /// <summary>
        /// Criterion tests that CheckoutUser is not null, while toSql tests [IsReserved] = True.
        /// </summary>
        public bool CheckedOut { get; set; }

        /// <summary>
        /// Both forms compare the creation time with seven days before today's midnight.
        /// AddedLastMonth works the same way with 31 days.
        /// </summary>
        public bool AddedLastWeek { get; set; }

        public bool AddedLastMonth { get; set; }

        /// <summary>
        /// Read only by toSql, where it becomes a ClassificationStatus comparison.
        /// </summary>
        public bool NotClassified { get; set; }

        public bool SearchAllVersions { get; set; }

        public bool CheckedOutByMe { get; set; }

        public bool CheckedOutByOthers { get; set; }

        /// <summary>
        /// Adds CheckoutUser IS NULL. Combined with CheckedOut, the ANDed pair matches nothing.
        /// </summary>
        public bool NoLock { get; set; }

        /// <summary>
        /// The dates start at the current time, but with every operator None they stay inert until
        /// a caller picks an operator.
        /// </summary>
        public BuiltinQuery()
        {
            this.CustromCriteriaOperator = AndOrOperator.And;
            this.CreatedDate = DateTime.Now;
            this.ModifiedDate = DateTime.Now;

            this.CreatedDateOperator = DateOperator.None;
            this.ModifiedDateOperator = DateOperator.None;
            this.FileNameOperator = TextOperator.None;
            this.Recursive = true;
        }

        /// <summary>
        /// Builds a new tree on every read. The root is an AND node with at most two children, the
        /// custom group and the options group. Each child is attached only if something was added
        /// to it. With no operators and no flags set, the result is an AND node with no children.
        /// </summary>
        public ISearchCriterion Criterion
        {
            get
            {
                LogicalJoinCriterion andGroup = new LogicalJoinCriterion(LogicalJoinOption.And);

                // Becomes an OR node only when CustromCriteriaOperator is Or. Any other value
                // gives AND.
                LogicalJoinCriterion customCriteriaGroup = 
                    this.CustromCriteriaOperator == AndOrOperator.And ?
                        new LogicalJoinCriterion(LogicalJoinOption.And) :
                        new LogicalJoinCriterion(LogicalJoinOption.Or);
                // Tracks whether any custom condition was produced, so that an empty join node is
                // not attached to the root.
                bool customCriteriaGroupValid = false;
                ISearchCriterion cri;
                // For example, a FileNameOperator of Contains with FileName "plan" yields a
                // FileLeafRef Contains "plan" leaf. The same operator with an empty FileName
                // yields null and is skipped.
                cri = this.ConvertCustomCriterionToOM("FileLeafRef", this.FileNameOperator, this.FileName);
                if (cri != null)
                {
                    customCriteriaGroup.Add(cri);
                    customCriteriaGroupValid = true;
                }

                cri = this.ConvertCustomCriterionToOM("Created", this.CreatedDateOperator, this.CreatedDate);
                if (cri != null)
                {
                    customCriteriaGroup.Add(cri);
                    customCriteriaGroupValid = true;
                }

                cri = this.ConvertCustomCriterionToOM("Modified", this.ModifiedDateOperator, this.ModifiedDate);
                if (cri != null)
                {
                    customCriteriaGroup.Add(cri);
                    customCriteriaGroupValid = true;
                }

                if (customCriteriaGroupValid)
                {
                    andGroup.Add(customCriteriaGroup);
                }
                
                // Every set flag is ANDed here, so enabling more flags can only narrow the result.
                LogicalJoinCriterion optionsGroup = new LogicalJoinCriterion(LogicalJoinOption.And);
                bool optionsGroupValid = false;

                if (this.CreatedByMe)
                {
                    cri = new ComparisonOperatorCurrentUserCriterion("Author", ComparisonOperator.Eq);
                    if (cri != null)
                    {
                        optionsGroup.Add(cri);
                        optionsGroupValid = true;
                    }
                }

                if (this.CreatedByOthers)
                {
                    // Neq against the current user selects items whose author is someone else.
                    cri = new ComparisonOperatorCurrentUserCriterion("Author", ComparisonOperator.Neq); // not equal
                    if (cri != null)
                    {
                        optionsGroup.Add(cri);
                        optionsGroupValid = true;
                    }
                }

                if (this.LastModifiedByMe)
                {
                    cri = new ComparisonOperatorCurrentUserCriterion("Editor", ComparisonOperator.Eq);
                    if (cri != null)
                    {
                        optionsGroup.Add(cri);
                        optionsGroupValid = true;
                    }
                }

                if (this.LastModifiedByOthers)
                {
                    cri = new ComparisonOperatorCurrentUserCriterion("Editor", ComparisonOperator.Neq);
                    if (cri != null)
                    {
                        optionsGroup.Add(cri);
                        optionsGroupValid = true;
                    }
                }

                if (this.CheckedOut)
                {
                    cri = new ComparisonOperatorCriterion("CheckoutUser", null, ComparisonOperator.IsNotNull);
                    if (cri != null)
                    {
                        optionsGroup.Add(cri);
                        optionsGroupValid = true;
                    }
                }

                if (this.CheckedOutByMe)
                {
                    cri = new ComparisonOperatorCurrentUserCriterion("CheckoutUser", ComparisonOperator.Eq);
                    if (cri != null)
                    {
                        optionsGroup.Add(cri);
                        optionsGroupValid = true;
                    }
                }

                if (this.CheckedOutByOthers)
                {
                    // An AND of "has a checkout user" and "checkout user is not the current user".
                    // Only items checked out by somebody else match, and items with no checkout
                    // user are excluded.
                    LogicalJoinCriterion orGroupOfNotNullAndNotidentical = new LogicalJoinCriterion(LogicalJoinOption.And);
                    cri = new ComparisonOperatorCriterion("CheckoutUser", null, ComparisonOperator.IsNotNull);
                    if (cri != null)
                    {
                        orGroupOfNotNullAndNotidentical.Add(cri);
                    }

                    cri = new ComparisonOperatorCurrentUserCriterion("CheckoutUser", ComparisonOperator.Neq); // not equal
                    if (cri != null)
                    {
                        orGroupOfNotNullAndNotidentical.Add(cri);
                    }
                    // The nested group is attached only when it holds at least one condition.
                    if (orGroupOfNotNullAndNotidentical.Criteria != null &&
                        orGroupOfNotNullAndNotidentical.Criteria.Count > 0)
                    {
                        optionsGroup.Add(orGroupOfNotNullAndNotidentical);
                        optionsGroupValid = true;
                    }
                }

                if (this.NoLock)
                {
                    cri = new ComparisonOperatorCriterion("CheckoutUser", null, ComparisonOperator.IsNull);
                    if (cri != null)
                    {
                        optionsGroup.Add(cri);
                        optionsGroupValid = true;
                    }
                }

                if (this.AddedLastWeek)
                {
                    // The bound is today's midnight minus seven days, compared with Gt. It keeps
                    // no time-of-day part of the current moment.
                    cri = ConvertCustomCriterionToOM("Created", DateOperator.After, DateTime.Today.Subtract(TimeSpan.FromDays(7.0)));
                    if (cri != null)
                    {
                        optionsGroup.Add(cri);
                        optionsGroupValid = true;
                    }
                }

                if (this.AddedLastMonth)
                {
                    cri = ConvertCustomCriterionToOM("Created", DateOperator.After, DateTime.Today.Subtract(TimeSpan.FromDays(31.0)));
                    if (cri != null)
                    {
                        optionsGroup.Add(cri);
                        optionsGroupValid = true;
                    }
                }

                if (optionsGroupValid)
                {
                    andGroup.Add(optionsGroup);
                }

                return andGroup;
            }
        }

        public SearchOrderByField[] OrderByFields
        {
            // A new empty array is returned on every read, so no sort order is requested.
            get { return new SearchOrderByField[0]; }
        }

        public bool Recursive { get; set; }

        #region Private Helper Methods
        /// <summary>
        /// Maps a text operator to a comparison leaf. A None operator or a null or empty value
        /// returns null, which Criterion treats as "no condition". An operator with no mapping
        /// throws ConnectorException. The value is stored unchanged.
        /// </summary>
        private ISearchCriterion ConvertCustomCriterionToOM(string field, TextOperator op, string value)
        {
            if (op == TextOperator.None || String.IsNullOrEmpty(value))
            {
                return null;
            }
            ComparisonOperator opMap;
            switch (op)
            {
                case TextOperator.Equals:
                    opMap = ComparisonOperator.Eq;
                    break;
                case TextOperator.DoesNotEqual:
                    opMap = ComparisonOperator.Neq;
                    break;
                case TextOperator.Contains:
                    opMap = ComparisonOperator.Contains;
                    break;
                case TextOperator.StartsWith:
                    opMap = ComparisonOperator.BeginsWith;
                    break;
                default:
                    throw new ConnectorException("Criteria: invalid operator '" +
                        op + "'");
            }
            ComparisonOperatorCriterion criterion = new ComparisonOperatorCriterion(field, value, opMap);
            return criterion;
        }

        /// <summary>
        /// The date counterpart. There is no emptiness check, and the full DateTime, including its
        /// time of day, becomes the leaf's value. For example, After maps to Gt, and On maps to Eq
        /// on that exact instant.
        /// </summary>
        private ISearchCriterion ConvertCustomCriterionToOM(string field, DateOperator op, DateTime value)
        {
            if (op == DateOperator.None)
            {
                return null;
            }
            ComparisonOperator opMap;
            switch (op)
            {
                case DateOperator.After:
                    opMap = ComparisonOperator.Gt;
                    break;
                case DateOperator.Before:
                    opMap = ComparisonOperator.Lt;
                    break;
                case DateOperator.On:
                    opMap = ComparisonOperator.Eq;
                    break;
                default:
                    throw new ConnectorException("Criteria: invalid operator '" +
                        op + "'");
            }
            ComparisonOperatorCriterion criterion = new ComparisonOperatorCriterion(field, value, opMap);
            return criterion;
        }

        /// <summary>
        /// Version 1.0: Convert to a str array consisting of 1 string.
        /// </summary>
        public string[] toSql()
        {
            // Always returns exactly one statement. With no conditions set and StartFolder "/A",
            // it is: SELECT [This],* FROM [Document] WHERE ([This] INSUBFOLDER '/A') OPTIONS
            // (TIMELIMIT 180).
            List<string> sqls = new List<string>();
            var selects = "SELECT [This],* ";
            var options = " OPTIONS (TIMELIMIT 180)"; // Timelimit: In seconds.


            string customCriteria = getCustomCriteriaCondition();
            if (!String.IsNullOrEmpty(customCriteria))
            {
                // The trailing AND lets the folder clause follow directly. When no custom
                // condition exists, nothing is added and the WHERE clause starts with the next
                // part.
                customCriteria += " AND ";
            }

            string stateConstraints = getOptionsCondition();
            if (!String.IsNullOrEmpty(stateConstraints))
            {
                stateConstraints += " AND ";
            }

            // The folder clause is always present, so the WHERE clause is never empty. Single
            // quotes in the folder path are doubled before it is placed between quotes.
            string wheres = "WHERE " + customCriteria + stateConstraints + "([This] INSUBFOLDER '" + escapeSqlLiteral(StartFolder) + "')";

            if (sqls.Count == 0)
            {
                var froms = "FROM [Document] ";
                var sql = selects + froms + wheres + options;
                sqls.Add(sql);
            }

            return sqls.ToArray();
        }

        /// <summary>
        /// Gets a SQL condition for providing parameters for custom criteria
        /// </summary>
        /// <returns></returns>
        private string getCustomCriteriaCondition()
        {
            // Custom criteria
            List<string> customConditions = new List<string>();
            // Uses the SQL property names DocumentTitle, DateCreated and DateLastModified, not the
            // field names used by Criterion. Inactive entries add null to the list and are skipped
            // in the loop.
            customConditions.Add(convertCustomCriteriaToSqlCondition("DocumentTitle", this.FileNameOperator, this.FileName));
            customConditions.Add(convertCustomCriteriaToSqlCondition("DateCreated", this.CreatedDateOperator, this.CreatedDate));
            customConditions.Add(convertCustomCriteriaToSqlCondition("DateLastModified", this.ModifiedDateOperator, this.ModifiedDate));

            String customCondition = String.Empty;
            bool parenthesis = false;

            foreach (String customCon in customConditions)
            {
                if (!String.IsNullOrEmpty(customCon))
                {
                    if (!String.IsNullOrEmpty(customCondition))
                    {
                        // The join word comes from CustromCriteriaOperator, so the same settings
                        // can produce either AND or OR here.
                        customCondition += this.CustromCriteriaOperator == AndOrOperator.And ? " AND " : " OR ";
                        parenthesis = true;
                    }

                    customCondition += "(" + customCon + ")";
                }
            }

            // Outer parentheses are added only when two or more parts were joined. This keeps an
            // OR chain from binding loosely against the AND that toSql appends. For example, two
            // parts give ((A) OR (B)), and one part gives just (A).
            if (parenthesis)
            {
                customCondition = "(" + customCondition + ")";
            }

            return customCondition;
        }

        private string getOptionsCondition()
        {
            // Default/Option criteria
            List<string> optionConditions = new List<string>();
            // The login user name is quoted with its single quotes doubled.
            optionConditions.Add(convertOptionToSqlCondition(
                this.LastModifiedByMe, "LastModifier", "=", Module.Instance.LoginInfo.Username));

            // The boolean overload writes the value with bool.ToString, so this becomes
            // [IsReserved] = True with no quotes.
            optionConditions.Add(convertOptionToSqlCondition(this.CheckedOut, "IsReserved", "=", true));
            // The date condition is built first and passed through only if the flag is set.
            // Because After rounds up to the end of that day, the range starts at the following
            // midnight.
            optionConditions.Add(convertOptionToSqlCondition(this.AddedLastWeek, convertCustomCriteriaToSqlCondition("DateCreated", DateOperator.After, DateTime.Today.Subtract(TimeSpan.FromDays(7.0)))));
            optionConditions.Add(convertOptionToSqlCondition(this.AddedLastMonth, convertCustomCriteriaToSqlCondition("DateCreated", DateOperator.After, DateTime.Today.Subtract(TimeSpan.FromDays(31.0)))));

            // The integer overload writes the number without quotes.
            optionConditions.Add(convertOptionToSqlCondition(this.NotClassified, "ClassificationStatus", "=", 3));

            String optionCondition = String.Empty;
            bool parenthesis = false;

            foreach (String optionCon in optionConditions)
            {
                if (!String.IsNullOrEmpty(optionCon))
                {
                    if (!String.IsNullOrEmpty(optionCondition))
                    {
                        // Options are always joined by AND, as in the Criterion tree.
                        optionCondition += " AND ";
                        // Outer parentheses are added only once a second part is joined, as in
                        // getCustomCriteriaCondition.
                        parenthesis = true;
                    }

                    optionCondition += "(" + optionCon + ")";
                }
            }

            if (parenthesis)
            {
                optionCondition = "(" + optionCondition + ")";
            }

            return optionCondition;
        }

        private static string escapeSqlLiteral(string value)
        {
            // Doubles each single quote, so O'Neil becomes O''Neil. A null value comes back as
            // null, and concatenating null adds nothing.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Returns null when the flag is off, which the callers' loops skip. Otherwise returns
        /// [field] op 'value' with the value quote-escaped.
        /// </summary>
        private string convertOptionToSqlCondition(bool enabled, string field, string op, string value)
        {
            if (!enabled)
            {
                return null;
            }

            string condition = "[" + field + "] " + op + " '" + escapeSqlLiteral(value) + "'";
            
            return condition;
        }

        //content condition
        private string convertOptionToSqlSTARTSCondition(bool enabled, string field, string value)
        {
            if (!enabled)
            {
                return null;
            }

            // Only quotes are escaped, so % or _ inside the value still act as wildcards ahead of
            // the trailing %.
            string condition = "[" + field + "] LIKE '" + escapeSqlLiteral(value) + "%'";

            return condition;
        }

        private string convertOptionToSqlCondition(bool enabled, string field, string op, bool value)
        {
            if (!enabled)
            {
                return null;
            }

            string condition = "[" + field + "] " + op + " " + value;

            return condition;
        }


        private string convertOptionToSqlCondition(bool enabled, string field, string op, int value)
        {
            if (!enabled)
            {
                return null;
            }

            string condition = "[" + field + "] " + op + " " + value;

            return condition;
        }

        /// <summary>
        /// Passes through a condition that was already built, or null when the flag is off.
        /// </summary>
        private string convertOptionToSqlCondition(bool enabled, string cond)
        {
            if (!enabled)
            {
                return null;
            }

            return cond;
        }

        /// <summary>
        /// Builds a LIKE condition for the text operators. A None operator or a null or empty value
        /// returns null, and an operator with no mapping throws ConnectorException.
        /// </summary>
        private String convertCustomCriteriaToSqlCondition(string field, TextOperator op, string value)
        {
            // Check for invalid cases
            if (op == TextOperator.None || String.IsNullOrEmpty(value))
            {
                return null;
            }

            // Convert to SQL

            String condition = "[" + field + "] ";
            // Quotes are doubled first, and then _ and % are put in brackets so that LIKE treats
            // them literally. For example, 5%_a becomes 5[%][_]a, and Contains gives
            // [DocumentTitle] LIKE '%5[%][_]a%'.
            value = value.Replace("'", "''");
            value = value.Replace("_", "[_]");
            value = value.Replace("%", "[%]");

            switch (op)
            {
                // Equals uses LIKE with no added wildcards, so the whole value has to match.
                case TextOperator.Equals:
                    condition += "LIKE '" + value + "'";
                    break;
                case TextOperator.DoesNotEqual:
                    // DoesNotEqual wraps the whole comparison, giving NOT([field] LIKE 'value').
                    condition = "NOT(" + condition + "LIKE '" + value + "')";
                    break;
                case TextOperator.Contains:
                    condition += "LIKE '%" + value + "%'";
                    break;
                case TextOperator.StartsWith:
                    condition += "LIKE '" + value + "%'";
                    break;
                default:
                    throw new ConnectorException("toSql: invalid operator '" +
                        op + "'");
            }

            return condition;
        }

        /// <summary>
        /// Expands a date into whole-day bounds built from its local date parts. Each bound has an
        /// unspecified kind, so ToUniversalTime treats it as local before it is written in the
        /// round-trip "o" format.
        /// </summary>
        private String convertCustomCriteriaToSqlCondition(string field, DateOperator op, DateTime value)
        {
            // Check for invalid cases
            if (op == DateOperator.None)
            {
                return null;
            }

            // Convert to SQL
            DateTime dtEnd;
            String condition = String.Empty;
            switch (op)
            {
                case DateOperator.After:
                    // After means after the end of that day: 23:59:59.999 is used, so the chosen
                    // day itself is excluded.
                    dtEnd = new DateTime(value.Year, value.Month, value.Day, 23, 59, 59, 999);
                    condition = "[" + field + "] > " + dtEnd.ToUniversalTime().ToString("o");
                    break;
                case DateOperator.Before:
                    // Before means before that day's midnight, so the chosen day is also excluded
                    // here.
                    dtEnd = new DateTime(value.Year, value.Month, value.Day, 0, 0, 0, 0);
                    condition = "[" + field + "] < " + dtEnd.ToUniversalTime().ToString("o");
                    break;
                case DateOperator.On:
                    {
                        // On becomes an inclusive range from midnight to 23:59:59.999, which
                        // covers the whole day whatever time the value carried.
                        DateTime dtStart = new DateTime(value.Year, value.Month, value.Day, 0, 0, 0, 0);
                        condition = "[" + field + "] >= " + dtStart.ToUniversalTime().ToString("o");
                        dtEnd = new DateTime(value.Year, value.Month, value.Day, 23, 59, 59, 999);
                        condition += " AND [" + field + "] <= " + dtEnd.ToUniversalTime().ToString("o");
                        break;
                    }
                default:
                    throw new ConnectorException("toSql: invalid operator '" +
                        op + "'");
            }

            return condition;
        }
        #endregion Private Helper Methods
    }
}
