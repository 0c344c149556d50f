/*
 * Shows a read-only view of one fetched document. The constructor copies the name, folder path,
 * version, size, dates, user names and property list from a FetchInfo into labels, makes the
 * FetchInfo the DataContext, then runs init under a wait cursor. The window closes either through
 * the Close button, which sets DialogResult to false, or through a loading failure, which sets
 * IsLoadingFailed for the caller to read afterwards. A copy command puts the selected property
 * item's text on the clipboard.
 */
namespace DalveRo.UI.Dialogs
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Threading;
    using DalveRo.UI.Commons;
        
    public partial class DocumentProperties : Window, IDisposable
    {
        /// <summary>
        /// Set only by repoview_LoadingFailed, just before the window closes; otherwise it stays
        /// false.
        /// </summary>
        private bool fIsLoadingFailed;
        public bool IsLoadingFailed
        {
            get { return this.fIsLoadingFailed; }
        }


        private bool fIsDisposed;

        public DocumentProperties(FetchInfo fetchInfo)
        {
            this.InitializeComponent();
            string fileName = fetchInfo.FileName + fetchInfo.FileExtension;
            this.lblNameValue.Text = fileName;
            // The path is ItemId with the trailing file name cut off. For example, ItemId
            // "/lib/a/report.docx" with name "report.docx" gives "/lib/a/". An ItemId that does
            // not end with the name is shown whole.
            this.lblPathValue.Text = fetchInfo.ItemId.EndsWith(fileName) ? fetchInfo.ItemId.Substring(0, fetchInfo.ItemId.Length - fileName.Length) : fetchInfo.ItemId;
            this.lblVersionValue.Text = fetchInfo.VersionId;
            // Shows bytes as kilobytes with one decimal, using the current culture's separator;
            // for example, 1536 gives "1.5".
            this.lblSizeValue.Text = string.Format("{0:0.0}", fetchInfo.Size / 1024d);
            this.lblCreatedValue.Text = convertDateTimeToString(fetchInfo.Created);
            this.lblCreatedByValue.Text = fetchInfo.CreatedBy;
            this.lblModifiedValue.Text = convertDateTimeToString(fetchInfo.Modified);
            this.lblModifiedByValue.Text = fetchInfo.ModifiedBy;
            // A null and an empty CheckoutBy both show as an empty label.
            if (string.IsNullOrEmpty(fetchInfo.CheckoutBy))
            {
                this.lblCheckoutByValue.Text = "";
            }
            else
            {
                this.lblCheckoutByValue.Text = fetchInfo.CheckoutBy;
            }

            // The document's other properties fill the list; each item shows, and copies, as
            // "[name, value]".
            this.listDocumentProperties.ItemsSource = fetchInfo.DocumentProperties;

            this.DataContext = fetchInfo;

            this.init();
        }
        

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
        }

        #region event handlers
        private void repoview_DoubleClickFileItem(object sender, RoutedEventArgs e)
        {
        }

        private void repoview_LoadingFailed(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            // The flag is set before Close, so it is already true when the caller regains control
            // after the dialog ends.
            this.fIsLoadingFailed = true;
            this.Close();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            // Setting DialogResult on a window shown with ShowDialog closes it, so this handler
            // needs no Close call.
            this.DialogResult = false;
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
        }
        #endregion
               

        #region override methods
        private void init()
        {
            // XMWaitCursor is null when UIService has no active dialog. A using block accepts null
            // and then disposes nothing.
            using (XMWaitCursor waitCursor = UIService.Instance.XMWaitCursor)
            {
                this.initRepoView();
            }
        }

        private void initRepoView()
        {

        }
        #endregion

        /// <summary>
        /// When EnableLocalTime is off, the value is converted to UTC and tagged. For example, a
        /// local 10:00 at UTC+2 shows as 08:00 with " (UTC)". ToUniversalTime treats a value of
        /// Unspecified kind as local.
        /// </summary>
        private string convertDateTimeToString(DateTime datetime)
        {
            if (!Module.Instance.EnableLocalTime)
            {
                 return datetime.ToUniversalTime().ToString() + " (UTC)";
            }
            else
            {
                return datetime.ToString();
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            try
            {
                if (!this.fIsDisposed)
                {
                    this.fIsDisposed = true;
                }
            }
            catch (Exception ex)
            {
                Module.logException(ex);
            }
        }

        #endregion

        #region event handlers for copy commands

        private void CopyCommandHandler(object target, ExecutedRoutedEventArgs e)
        {
            // With nothing selected, the event is left unhandled, so it can route on to other
            // handlers.
            if (this.listDocumentProperties.SelectedValue != null)
            {
                string selectedValue = this.listDocumentProperties.SelectedValue.ToString();
                Clipboard.SetText(selectedValue);
                e.Handled = true;
            }
        }

        private void CanCopyExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
        {
            if (this.listDocumentProperties.SelectedValue != null)
            {
                // When nothing is selected, CanExecute keeps its default of false, which disables
                // Copy.
                e.CanExecute = true;
            }
        }
        #endregion

        private void Window_ContentRendered(object sender, EventArgs e)
        {
        }
    }
}
