/*
 * Dialog code-behind that shows the files for check-in as a CheckinFiles model built from the
 * argument passed in, sorted by ShortName. The model handles select-all and deselect-all. Both OK
 * and Cancel dispose that model and clear the data context before the dialog ends.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;


namespace DalveRo.UI.Dialogs
{
    public sealed partial class CheckinFilesSelectionDialog : Window
    {
        public CheckinFilesSelectionDialog(Object args)
        {
            InitializeComponent();
            this.DataContext = new CheckinFiles(args);
            // The sort is applied to the list's item view, not to the model, so items are shown in
            // ascending ShortName order whatever order the model holds.
            SortDescription sd1 = new SortDescription("ShortName", ListSortDirection.Ascending);
            FileList.Items.SortDescriptions.Add(sd1);
        }

        /// <summary>
        /// Called only on the closing paths; afterward DataContext is null and the model has been
        /// disposed.
        /// </summary>
        private void purge()
        {
            ((CheckinFiles)(this.DataContext)).Dispose();
            this.DataContext = null;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            DialogResult = false;
            this.purge();
            Close();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // OK does not call Close. Setting DialogResult on a window shown with ShowDialog
            // closes it, and e is left unhandled.
            e.Handled = false;
            DialogResult = true;
            this.purge();
        }

        private void btnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            ((CheckinFiles)(this.DataContext)).selectAll();
        }

        private void btnDeSelectAll_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            ((CheckinFiles)(this.DataContext)).deselectAll();
        }
    }
}
