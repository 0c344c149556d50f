using System.IO;
using System.Windows;

namespace DalveRo.UI.Dialogs
{
    /// <summary>
    /// Shows the log an import or export wrote.
    /// </summary>
    public partial class EIStatusDlg : Window
    {
        public EIStatusDlg(string logFilePath)
        {
            InitializeComponent();
            txtLog.Text = File.Exists(logFilePath) ? File.ReadAllText(logFilePath) : string.Empty;
        }
    }
}
