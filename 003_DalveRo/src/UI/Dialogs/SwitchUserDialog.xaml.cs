/*
 * WPF dialog that asks how to handle checked-out documents before switching user: check them all
 * in, undo all checkouts, or discard them. SwitchUserModel is the DataContext; it keeps the three
 * choices mutually exclusive and raises OptionSelected on every change. The OK handler turns off
 * Module's switch-user-at-login setting and disables the window, runs the chosen
 * SwitchUserController action, closes on success or cancel, and restores both settings in finally.
 * Any exception logs the data provider off and shows the message in the error panel.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows;
using DalveRo;
using System.Windows.Threading;

namespace DalveRo.UI.Dialogs
{
	/// <summary>
	/// Interaction logic for SwitchUserDialog.xaml
	/// </summary>
    public partial class SwitchUserDialog : Window
    {
        /// <summary>
        /// Setting a choice to true first clears the other two, so at most one of the three is
        /// true. Example: setting CheckIn to true sets UndoCheckout and DiscardCheckout to false;
        /// their setters see false and clear nothing further, so the mutual calls do not loop.
        /// </summary>
        private class SwitchUserModel : INotifyPropertyChanged
        {
            private Boolean fCheckIn = false;
            private Boolean fUndoCheckout = false;
            private Boolean fDiscardCheckout = false;
            
            public SwitchUserModel() { }

            // Properties
            public Boolean CheckIn
            {
                get
                {
                    return this.fCheckIn;
                }
                set
                {
                    if (value)
                    {
                        this.UndoCheckout = false;
                        this.DiscardCheckout = false;
                    }
                    this.fCheckIn = value;
                    this.NotifyPropertyChanged("CheckIn");
                    this.OptionSelected = true;
                }
            }
            public Boolean UndoCheckout
            {
                get
                {
                    return this.fUndoCheckout;
                }
                set
                {
                    if (value)
                    {
                        this.CheckIn = false;
                        this.DiscardCheckout = false;
                    }
                    this.fUndoCheckout = value;
                    this.NotifyPropertyChanged("UndoCheckout");
                    this.OptionSelected = true;
                }
            }
            public Boolean DiscardCheckout
            {
                get
                {
                    return this.fDiscardCheckout;
                }
                set
                {
                    if (value)
                    {
                        this.CheckIn = false;
                        this.UndoCheckout = false;
                    }
                    this.fDiscardCheckout = value;
                    this.NotifyPropertyChanged("DiscardCheckout");
                    this.OptionSelected = true;
                }
            }
            /// <summary>
            /// Computed from the three flags; its setter ignores the value and only raises the
            /// change notification, which each choice setter uses to refresh bindings.
            /// </summary>
            public Boolean OptionSelected
            {
                get
                {
                    return (this.CheckIn || this.UndoCheckout || this.DiscardCheckout);
                }
                set
                {
                    this.NotifyPropertyChanged("OptionSelected");
                }
            }
            private void UncheckAll()
            {
                this.CheckIn = false;
                this.UndoCheckout = false;
                this.DiscardCheckout = false;
            }


            // INotifyPropertyChanged implementation
            public event PropertyChangedEventHandler PropertyChanged;
            private void NotifyPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
        }

        private SwitchUserModel switchUserModel = new SwitchUserModel();
        private SwitchUserController switchUserController = new SwitchUserController();
        /// <summary>
        /// Holds the setting from before the OK click so that finally can put it back.
        /// </summary>
        private Boolean wasEnableSwitchUserWhenLogin;

        public Boolean CancelSwitchUser { get; set; }

        public SwitchUserDialog()
        {
            this.InitializeComponent();
            this.init();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;


            // An empty message hides the error panel left by a previous attempt.
            this.showError("");
            this.wasEnableSwitchUserWhenLogin = Module.Instance.EnableSwitchUserWhenLogin;
            // The switch-user-at-login setting stays off while the controller works and is
            // restored in finally, even after Close.
            Module.Instance.EnableSwitchUserWhenLogin = false;
            this.EnableDialog(false);

            SwitchUserModel switchingUserModel = this.DataContext as SwitchUserModel;
            try
            {
                if (switchingUserModel.CheckIn)
                {
                    Boolean cancel;
                    // A true result means success, so DialogResult is set to true and the dialog
                    // closes. A cancel closes the dialog without setting DialogResult. When
                    // neither happens, the dialog stays open for another try.
                    if (this.switchUserController.CheckInAllFiles(out cancel))
                    {
                        this.DialogResult = true;
                        this.Close();
                    }

                    if (cancel)
                    {
                        this.Close();
                    }

                    return;
                }
                if (switchingUserModel.UndoCheckout)
                {
                    Boolean cancel;
                    if (this.switchUserController.UndoCheckoutAllFiles(out cancel))
                    {
                        this.DialogResult = true;
                        this.Close();
                    }

                    if (cancel)
                    {
                        this.Close();
                    }

                    return;
                }
                // Discard has no cancel outcome; a false result just leaves the dialog open.
                if (switchingUserModel.DiscardCheckout)
                {
                    if (this.switchUserController.DiscardAllCheckoutFiles())
                    {
                        this.DialogResult = true;
                        this.Close();
                    }
                    return;
                }
            }
            catch (Exception ex)
            {
                // Any exception logs the data provider off before the error is logged and shown,
                // and the dialog stays open.
                Module.Instance.DataProvider.logoff();
                Module.logException(ex);
                this.showError(ex.Message);
            }
            finally
            {
                Module.Instance.EnableSwitchUserWhenLogin = this.wasEnableSwitchUserWhenLogin;
                this.EnableDialog(true);
            }
        }

        public void EnableDialog(Boolean enable)
        {
            // Goes through the Dispatcher at Normal priority, so it can be called from any thread
            // and takes effect when the queued operation runs, not immediately.
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new DispatcherOperationCallback
            (
                delegate{
                    this.IsEnabled = enable;
                    return null;
                }
            ), null);
        }
      
        private void init()
        {
            DataContext = this.switchUserModel;
            this.CancelSwitchUser = false;
        }

        private void showError(String msg)
        {
            this.vwErrros.Visibility = Visibility.Visible;
            // Even an empty message passes through ConnectorErrorFactory; the panel is shown first
            // and collapsed again when the message is empty, and OK becomes the default button.
            this.txtErrors.Text = Module.Instance.ConnectorErrorFactory(msg).Message;
            this.btnOK.IsDefault = true;

            if (String.IsNullOrEmpty(msg))
            {
                this.vwErrros.Visibility = Visibility.Collapsed;
            }
        }
    }
}
