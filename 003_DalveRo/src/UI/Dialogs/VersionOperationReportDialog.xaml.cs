using System;
using System.Windows;

namespace DalveRo.UI.Dialogs
{
    /// <summary>
    /// Lists the outcome of a check-in or undo-checkout for each document. OK answers true; an
    /// empty button text keeps the default caption, and with no Cancel text there is no Cancel.
    /// </summary>
    public partial class VersionOperationReportDialog : Window
    {
        public VersionOperationReportDialog(VersionOperationReport report, string okText, string cancelText)
        {
            InitializeComponent();
            this.DataContext = report;
            if (!String.IsNullOrEmpty(okText))
            {
                btnOK.Content = okText;
            }
            if (String.IsNullOrEmpty(cancelText))
            {
                btnCancel.Visibility = Visibility.Collapsed;
            }
            else
            {
                btnCancel.Content = cancelText;
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
