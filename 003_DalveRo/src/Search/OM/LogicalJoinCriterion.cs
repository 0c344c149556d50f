/*
 * Groups criteria under one AND or OR option and keeps a node out of the list if it is already
 * there.
 */
using System;
using System.Collections.Generic;

namespace DalveRo.Search.OM
{
    public class LogicalJoinCriterion : CriterionBase
    {
        private List<ISearchCriterion> searchCriteria = new List<ISearchCriterion>();

        public LogicalJoinCriterion(LogicalJoinOption logicJoinOption)
        {
            this.LogicJointOption = logicJoinOption;
        }

        public LogicalJoinOption LogicJointOption { get; set; }

        public List<ISearchCriterion> Criteria
        {
            get { return this.searchCriteria; }
        }

        public void Add(ISearchCriterion criterion)
        {
            // Contains uses Equals. None of the classes shown override it, so a duplicate here
            // means the same instance. Criteria hands out the live list, and adding to it directly
            // skips this check.
            if (!this.searchCriteria.Contains(criterion))
            {
                this.searchCriteria.Add(criterion);
            }
        }
    }
}
