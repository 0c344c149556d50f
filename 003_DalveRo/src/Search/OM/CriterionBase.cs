/*
 * Provides the common base of every criterion class here.
 */
namespace DalveRo.Search.OM
{
    public abstract class CriterionBase : ISearchCriterion
    {
        protected CriterionBase()
        {
        }
    }
}
