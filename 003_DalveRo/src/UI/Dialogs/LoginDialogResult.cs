using System;
using System.ComponentModel;

namespace DalveRo.UI.Dialogs
{
    /// <summary>
    /// What the login dialog collects, and whether the login succeeded or the user asked to
    /// switch user instead. It is the dialog's DataContext.
    /// </summary>
    public sealed class LoginDialogResult : INotifyPropertyChanged
    {
        private string fUsername;
        private string fOptional;

        public string Username
        {
            get { return fUsername; }
            set { fUsername = value; NotifyPropertyChanged("Username"); }
        }

        public string Optional
        {
            get { return fOptional; }
            set { fOptional = value; NotifyPropertyChanged("Optional"); }
        }

        public string Password { get; set; }

        public string LastLoginUsername { get; set; }

        public bool LoggedIn { get; set; }

        public bool RequestSwitchUser { get; set; }

        /// <summary>
        /// A user name is needed; the dialog shows nothing when it is missing.
        /// </summary>
        public bool validate()
        {
            return !String.IsNullOrEmpty(fUsername);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// Logs in to the repository with what the login dialog collected.
    /// </summary>
    public delegate bool LoginDelegate(string username, string password, string optional);
}
