using System.Windows;
using System.Windows.Controls;
using DalveRo.UI;
using DalveRo.UI.Controls;

namespace DalveRo.UI.Dialogs
{
    /// <summary>
    /// A modal dialog used to display the DalveRo task dialog - like with specific icon and buttons
    /// </summary>
    internal partial class XMTaskDialog : Window
    {
        /// <summary>
        /// Creates DalveRo task modal dialog
        /// </summary>
        /// <param name="message">the dialog message display</param>
        /// <param name="caption">the dialog caption - title</param>
        public XMTaskDialog(string message, string caption)
            : this(message, caption, MessageBoxImage.Error)
        {
        }

        /// <summary>
        /// Create DalveRo task dialog with a specific dialog icon
        /// </summary>
        /// <param name="message">message string to be displayed</param>
        /// <param name="caption">the title pf the dialog</param>
        /// <param name="image">select the proper task dialog icon</param>
        public XMTaskDialog(string message, string caption, MessageBoxImage image)
        {
            InitializeComponent();

            this.txtMessage.Text = message;

            // Null or empty caption keeps the title from the XAML.
            if (!string.IsNullOrEmpty(caption))
                this.Title = caption;

            // Only Exclamation sets an image; every other value leaves imgMain without a source.
            switch (image)
            {
                case MessageBoxImage.Exclamation:
                    this.imgMain.Source = UI.Services.ImageProvider.Instance.WarningImage;
                    break;

                default:
                    break;
            }
        }
    }
}
