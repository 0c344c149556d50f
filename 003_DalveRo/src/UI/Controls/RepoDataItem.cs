using System;
using System.ComponentModel;

namespace DalveRo.UI.Controls
{
    /// <summary>
    /// A repository node as the folder tree and the file list show it: the node itself in Data,
    /// its place in the tree, and the expanded and selected states the views bind to.
    /// </summary>
    public class RepoDataItem : INotifyPropertyChanged
    {
        public RepoDataItem(RepositoryNode repoNode, RepoDataItem parent)
        {
            fData = repoNode;
            fParent = parent;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #region Properties

        public string Id
        {
            get { return fData.Id; }
        }

        public string Name
        {
            get { return fData.Name; }
        }

        public RepoDataItem Parent
        {
            get { return fParent; }
        }

        public RepoDataItemList Children
        {
            get { return fChildren; }
        }

        /// <summary>
        /// Expanding an item expands its parents too, so that it shows.
        /// </summary>
        public bool IsExpanded
        {
            get { return fIsExpanded; }
            set
            {
                if (value != fIsExpanded)
                {
                    fIsExpanded = value;
                    onExpandedChanged();
                    OnPropertyChanged("IsExpanded");
                }
                if (value && fParent != null)
                {
                    fParent.IsExpanded = true;
                }
            }
        }

        public bool IsSelected
        {
            get { return fIsSelected; }
            set
            {
                if (value != fIsSelected)
                {
                    fIsSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        protected object Data
        {
            get { return fData; }
        }

        #endregion

        /// <summary>
        /// Called when the item is expanded or collapsed, before the change is announced.
        /// </summary>
        protected virtual void onExpandedChanged()
        {
        }

        /// <summary>
        /// "*" announces that every property may have changed.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName == "*" ? String.Empty : propertyName));
            }
        }

        #region Attributes

        protected RepoDataItemList fChildren = new RepoDataItemList();
        protected bool fIsExpanded;
        protected bool fIsSelected;
        private RepositoryNode fData;
        private RepoDataItem fParent;

        #endregion
    }
}
