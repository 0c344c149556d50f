using System;
using System.Collections;
using System.Collections.ObjectModel;

namespace DalveRo.UI.Dialogs
{
    /// <summary>
    /// The host's list of files to check in, each wrapped as a CheckinFile; the host's own
    /// objects hold the selection.
    /// </summary>
    internal sealed class CheckinFiles : ObservableCollection<CheckinFile>, IDisposable
    {
        public CheckinFiles(object args)
        {
            foreach (object file in (IEnumerable)args)
            {
                Add(new CheckinFile(file));
            }
        }

        public void selectAll()
        {
            foreach (CheckinFile file in this)
            {
                file.IsSelected = true;
            }
        }

        public void deselectAll()
        {
            foreach (CheckinFile file in this)
            {
                file.IsSelected = false;
            }
        }

        public void Dispose()
        {
            foreach (CheckinFile file in this)
            {
                file.Dispose();
            }
        }
    }
}
