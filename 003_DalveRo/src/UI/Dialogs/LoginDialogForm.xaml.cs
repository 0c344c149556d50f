/*
 * Login dialog that fills a LoginDialogResult, which is also its data context. The username is
 * prefilled with the last successful username from application settings, or else with a default
 * from the parameters. OK validates the result, then calls the supplied login delegate; on success
 * it stores the credentials in Module.Instance.LoginInfo, saves the username to settings and
 * closes the dialog. Failures and exceptions are shown in the dialog's error area and the dialog
 * stays open. Switch user closes with a true result and RequestSwitchUser set, and every close
 * goes through the dispatcher-queued Close(bool).
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using DalveRo.Commons;
using DalveRo.UI.Commons;

namespace DalveRo.UI.Dialogs
{
    /// <summary>
    /// Interaction logic for LoginDialog.xaml
    /// </summary>
    public partial class LoginDialog : Window
    {
        /// <summary>
        /// The login callback from the parameters. When it is null, doLogin returns false and OK
        /// never closes the dialog.
        /// </summary>
        private LoginDelegate fLoginOp;

        public LoginDialogResult Result
        {
            get { return fResult; }
        }

        private LoginDialogResult fResult = new LoginDialogResult();

        public LoginDialog(LoginDialogParams args)
        {
            InitializeComponent();
            init(args);
            if (!Module.Instance.EnableSwitchUserWhenLogin)
            {
                btnSwitchUser.Visibility = System.Windows.Visibility.Collapsed;
                HelpProvider.SetHelpString(this, "Help_SwitchUserLoginDialog");
            }
        }

        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // With no prefilled username, focus goes to the username box. Otherwise the name is
            // selected and focus moves to the password, so a returning user only has to type the
            // password.
            if (string.IsNullOrEmpty(fResult.Username))
            {
                txtUsername.Focus();
                return;
            }
            txtUsername.Text = fResult.Username;
            txtUsername.SelectAll();
            txtPassword.Focus();
        }

        private void txtPassword_Changed(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            // PasswordBox.Password is not a dependency property and cannot be bound, so the value
            // is copied into the result on each change.
            fResult.Password = txtPassword.Password;
        }

        private void btnOK_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            e.Handled = true;
            // When validate() returns false, the dialog stays open and this class shows no
            // message.
            if (!fResult.validate())
            {
                return;
            }
            if (!doLogin())
            {
                return;
            }
            Close(true);
        }

        private void btnCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Close(false);
        }

        private void btnSwitchUser_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Switch user skips validation and the login delegate. The caller sees a true
            // DialogResult and has to check RequestSwitchUser.
            fResult.RequestSwitchUser = true;
            Close(true);
        }

        private void Close(bool dialogResult)
        {
            // The close is queued on the calling thread's dispatcher, which here is the UI thread,
            // so the click handler returns before DialogResult is set and the window closes.
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Normal, new DispatcherOperationCallback(delegate
            {
                DialogResult = dialogResult;
                Close();
                return null;
            }), null);
        }

        private void init(LoginDialogParams args)
        {
            this.DataContext = fResult;
            txtUsername.Focus();
            if (!string.IsNullOrEmpty(args.RepositoryName))
            {
                this.Title = "Login to " + args.RepositoryName + " at " + args.RepositoryAddress;
            }            
            // The saved username takes priority; args.DefaultUserName is used only when no
            // username has been saved.
            fResult.LastLoginUsername = DalveRo.Properties.Settings.Default.LastLoginUsername;
            fResult.Username = fResult.LastLoginUsername;
            if (string.IsNullOrEmpty(fResult.Username) && !string.IsNullOrEmpty(args.DefaultUserName))
            {
                fResult.Username = args.DefaultUserName;
            }
            // Without a label text, both the optional label and its text box are hidden, but
            // fResult.Optional is still passed to the login delegate.
            if (string.IsNullOrEmpty(args.OptionalInfoLabel))
            {
                lblOptional.Visibility = System.Windows.Visibility.Collapsed;
                txtOptional.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                lblOptional.Content = args.OptionalInfoLabel;
            }
            fLoginOp = args.LoginOp;
        }

        private bool doLogin()
        {
            // The wait cursor is disposed at the end of the using on every path, including failure
            // and exception.
            using (XMWaitCursor wc = UIService.Instance.XMWaitCursor)
            {
                try
                {
                    if (fLoginOp != null)
                    {
                        // An exception from the delegate is caught below and shown as an error, so
                        // the dialog stays open.
                        fResult.LoggedIn = fLoginOp(fResult.Username, fResult.Password, fResult.Optional);
                        if (fResult.LoggedIn)
                        {
                            // The credentials go to Module only after a successful login, and only
                            // the username is written to settings.
                            Module.Instance.LoginInfo = new LoginInfo(fResult.Username, fResult.Password, fResult.Optional);
                            fResult.LastLoginUsername = fResult.Username;
                            DalveRo.Properties.Settings.Default.LastLoginUsername = fResult.Username;
                            DalveRo.Properties.Settings.Default.Save();
                            return true;
                        }                        
                        showError("Login Failed.");
                    }
                }
                catch (Exception ex)
                {
                    showError(ex.Message);                    
                }
            }

            return false;
        }

        private void showError(string msg)
        {
            vwErrros.Visibility = System.Windows.Visibility.Visible;
            // The text shown is the Message of the exception that ConnectorErrorFactory builds
            // from msg, so that factory decides the final wording. Making OK the default button
            // lets Enter retry the login.
            txtErrors.Text = Module.Instance.ConnectorErrorFactory(msg).Message;
            btnOK.IsDefault = true;
        }
    }
}
