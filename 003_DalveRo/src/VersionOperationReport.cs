using System.Collections.Generic;

namespace DalveRo
{
    /// <summary>
    /// The result of a check-in or undo-checkout over several documents, one entry per document.
    /// </summary>
    public class VersionOperationReport
    {
        private List<VersionOperationReportEntry> fEntries = new List<VersionOperationReportEntry>();

        public void AddEntry(VersionOperationReportEntry entry)
        {
            fEntries.Add(entry);
        }

        public IEnumerable<VersionOperationReportEntry> Entries
        {
            get { return fEntries; }
        }
    }
}
