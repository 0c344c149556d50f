/*
 * A bindable holder for the values the create dialog collects: folder id, repository path, file
 * name and item class name. Setters raise PropertyChanged so bound controls refresh, but the
 * FileRepoPath setter does not. The fields are null until init sets them to empty strings.
 */
using System;
using System.ComponentModel;

namespace DalveRo.UI.Dialogs
{
    public sealed class CreateRCDialogResult : INotifyPropertyChanged
    {
        /// <summary>
        /// Assigns the fields directly, so no change notification is raised. Controls that are
        /// already bound keep showing the old values.
        /// </summary>
        public void init()
        {
            fFolderId = string.Empty;
            fFileRepoPath = string.Empty;
            fFileName = string.Empty;
            fItemClassName = string.Empty;            
        }

        #region public properties
        public string FolderId
        {
            get
            {
                return fFolderId;
            }

            set
            {
                fFolderId = value;
                NotifyPropertyChanged("FolderId");
            }
        }

        public string FileRepoPath
        {
            get
            {
                return fFileRepoPath;
            }

            // No notification is raised here, so bindings do not see changes made through this
            // setter.
            set
            {
                fFileRepoPath = value;
            }
        }

        public string FileName
        {
            get
            {
                return fFileName;
            }

            set
            {
                fFileName = value;
                NotifyPropertyChanged("FileName");
            }
        }

        public string ItemClassName
        {
            get
            {
                return fItemClassName;
            }

            set
            {
                fItemClassName = value;
                NotifyPropertyChanged("ItemClassName");
            }
        }

        #endregion

        #region member fields
        private string fFolderId;
        private string fFileRepoPath;
        private string fFileName;
        private string fItemClassName;
        #endregion

        #region INotifyProperty members
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Does nothing when there are no subscribers. Otherwise it passes the exact property name
        /// that the binding listens for.
        /// </summary>
        private void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
