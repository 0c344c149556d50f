using System;
using System.Collections.ObjectModel;

namespace DalveRo.UI.Controls
{
    /// <summary>
    /// The folders or files shown under one item; the views follow its changes.
    /// </summary>
    public class RepoDataItemList : ObservableCollection<RepoDataItem>
    {
        /// <summary>
        /// Names compare ignoring case, as the repository does.
        /// </summary>
        public bool containsFileName(string fileName)
        {
            foreach (RepoDataItem item in this)
            {
                if (item is RepoFile && String.Equals(item.Name, fileName, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        public RepoDataItem findItemById(string id)
        {
            foreach (RepoDataItem item in this)
            {
                if (item.Id == id)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// The next item after 'from' whose name starts with the text (ignoring case) and that the
        /// filter keeps, going round to the start of the list; null when there is none.
        /// </summary>
        public RepoDataItem findNextItemStartsWith(RepoDataItem from, string text, Predicate<object> filter)
        {
            int start = IndexOf(from);
            for (int i = 1; i <= Count; i++)
            {
                RepoDataItem item = this[(start + i) % Count];
                if (item.Name.StartsWith(text, StringComparison.CurrentCultureIgnoreCase) && (filter == null || filter(item)))
                {
                    return item;
                }
            }
            return null;
        }
    }
}
