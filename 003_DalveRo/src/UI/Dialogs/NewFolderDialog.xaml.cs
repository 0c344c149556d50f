using System;
using System.Windows;

namespace DalveRo.UI.Dialogs
{
    /// <summary>
    /// Asks for the name of a new folder; the dialog stays open until the name is valid.
    /// </summary>
    internal partial class NewFolderDialog : Window
    {
        private NewFolderDialogResult fResult = new NewFolderDialogResult();

        public NewFolderDialog()
        {
            InitializeComponent();
        }

        public NewFolderDialogResult Result
        {
            get { return fResult; }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            string name = txtFolderName.Text.Trim();
            // isFileNameValid reports what is wrong itself.
            if (!ConnectorService.Instance.isFileNameValid(name))
            {
                return;
            }
            fResult.NewFolderName = name;
            DialogResult = true;
        }
    }
}
