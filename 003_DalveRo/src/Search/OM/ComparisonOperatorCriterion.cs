/*
 * Defines the leaf nodes of a criterion tree. One pairs a field with a value and an operator, and
 * the other pairs a field with an operator and no value. BuiltinQuery uses the second for its
 * current-user flags.
 */
namespace DalveRo.Search.OM
{
    public class ComparisonOperatorCriterion : CriterionBase
    {
        public ComparisonOperatorCriterion(string fieldName, object fieldValue, ComparisonOperator comparisonOperator)
        {
            this.FieldName = fieldName;
            this.FieldValue = fieldValue;
            this.ComparisonOperator = comparisonOperator;
        }

        public string FieldName { get; set; }

        /// <summary>
        /// Can be null. BuiltinQuery passes null along with IsNull and IsNotNull.
        /// </summary>
        public object FieldValue { get; set; }

        public ComparisonOperator ComparisonOperator { get; set; }
    }

    public class ComparisonOperatorCurrentUserCriterion : CriterionBase
    {
        public ComparisonOperatorCurrentUserCriterion(string fieldName, ComparisonOperator comparisonOperator)
        {
            this.FieldName = fieldName;
            this.ComparisonOperator = comparisonOperator;
        }

        public string FieldName { get; set; }

        public ComparisonOperator ComparisonOperator { get; set; }
    }
}
