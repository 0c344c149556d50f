/*
 * A progress window that also acts as the monitor for a long operation. When it loads, it shows
 * InitStatus and then passes itself to the operation's doWork. The operation reports status,
 * errors and completion through the monitor methods. Each of these queues its UI update with
 * Dispatcher.BeginInvoke, so it can be called from any thread and returns at once. Calls queued
 * from one thread at the same priority run in order, so errors sent before complete are already in
 * the list when complete checks it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.VisualStyles;
using System.Windows.Threading;

namespace DalveRo.UI.Dialogs
{
    /// <summary>
    /// Interaction logic for ProgressDialog.xaml
    /// </summary>
    public partial class ProgressDialog : System.Windows.Window, DalveRo.Operations.IOperationMonitor
    {
        #region member fields
        private Operations.ProgressOperation fOp;
        private delegate void OperationDelegate(DalveRo.Operations.IOperationMonitor monitor);
        #endregion
        
        #region public properties
        /// <summary>
        /// Set this before the window loads. Window_Loaded copies it into the status text only
        /// once.
        /// </summary>
        public string InitStatus
        {
            get
            {
                return fInitStatus;
            }
            set
            {
                fInitStatus = value;
            }
        }
        private string fInitStatus = string.Empty;
        #endregion

        #region public methods
        public ProgressDialog(Operations.ProgressOperation op)
        {
            InitializeComponent();
            fOp = op;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {            
            txtStatus.Text = fInitStatus;            
            if(fOp != null)
            {
                // The operation starts only after the window has loaded, so its controls exist
                // before any monitor call updates them.
                fOp.doWork(this);
            }
        }

        /// <summary>
        /// This just closes the window. complete makes the button visible only when errors were
        /// reported.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            this.Close();            
        }
        #endregion
        #region IOperationMonitor interface methods
        public void setStatus(string status)
        {
            // The status value is captured by the callback and written later on the UI thread.
            System.Windows.Threading.DispatcherOperationCallback proc = delegate(object arg)
            {
                txtStatus.Text = status;
                return null; //required by DispatcherOperationCallback delegate                
            };
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, proc, null);
        }

        public void setErrors(string[] errors)
        {
            System.Windows.Threading.DispatcherOperationCallback proc = delegate(object arg)
            {
                // The array is bound as the list's items, so its length decides what complete does
                // next.
                lstErrors.ItemsSource = errors;
                return null;
            };
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, proc, null);
        }

        public void complete()
        {
            System.Windows.Threading.DispatcherOperationCallback proc = delegate(object arg)
            {
                Module.log("ProgressDialog.onComplete");
                // If setErrors was never called or got an empty array, the window closes.
                // Otherwise it shows the errors and the button, and grows to 200 pixels so they
                // fit.
                if(lstErrors.Items.Count > 0)
                {
                    btnCancel.Visibility = Visibility.Visible;
                    btnCancel.Focus();
                    lstErrors.Visibility = Visibility.Visible;
                    Height = 200.0d;
                }
                else
                {
                    Close();
                }
                return null;
            };
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, proc, null);
        }
        #endregion
    }
}
