/*
 * Gives the connector one shared object for reporting errors to the user and for checking names
 * the user types. doError chooses its route from shared state. Before Module reports the adapter
 * as initialized, it only stores the message in Module.LastError. While a ProgressDialog is the
 * active dialog, it throws. Otherwise it shows a modal task dialog between UIService's pre and
 * post hooks. isFileNameValid and isFileNameExist show their own error through doError before
 * returning, so callers only act on the boolean.
 */
using System;
using System.Web;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using DalveRo.UI.Dialogs;
using DalveRo.UI.Services;
using DalveRo.UI.Controls;
using DalveRo;
using System.Collections.Generic;
using System.IO;

namespace DalveRo
{
    public sealed class ConnectorService
    {
        #region Singleton

        /// <summary>
        /// Created eagerly when the type loads; the private constructor makes Instance the only way
        /// to reach it.
        /// </summary>
        private static readonly ConnectorService sInstance = new ConnectorService();

        private ConnectorService()
        {
        }

        public static ConnectorService Instance
        {
            get { return sInstance; }
        }

        #endregion

        // Called by connector/service to display error msg box
        public void doError(String message, String caption, MessageBoxImage image)
        {
            Window activeDialog = UIService.Instance.ActiveDialog;

            // This check runs before the progress-dialog check, so nothing is thrown before
            // initialization. A later message here overwrites an earlier one, and reading
            // LastError clears it.
            if (!Module.Instance.AdapterInited)
            {// If adapter is not initiated, just log the error, which will be displayed later.
                Module.Instance.LastError = message;
                return;
            }

            if ((activeDialog != null) && (activeDialog is ProgressDialog))
            {// Switch to main thread to show error
                // The caller must catch this, because the text travels only as the exception
                // message.
                throw new Exception(message);
            }

            XMTaskDialog td = new XMTaskDialog(message, caption, image);

            try
            {
                // postWPFDialog sits in finally so it follows every preWPFDialog, even when
                // showing the dialog fails; such failures are logged and not rethrown.
                UIService.Instance.preWPFDialog(td);
                td.ShowDialog();
            }
            catch (Exception ex)
            {
                Module.logException(ex);
            }
            finally
            {
                UIService.Instance.postWPFDialog();
            }
        }

        public void doError(String message, String caption)
        {
            doError(message, caption, MessageBoxImage.Hand);
        }

        public String convertToAlphaNumericString(String str)
        {
            if (String.IsNullOrEmpty(str))
            {
                return str;
            }

            // Decoding first turns escape sequences into single characters: "a%20b+c" decodes to
            // "a b c" and returns "a_b_c". Letters and digits from any script are kept, and the
            // result has the decoded length.
            String str0 = HttpUtility.UrlDecode(str);
            StringBuilder sb = new StringBuilder(str0.Length);

            foreach (char c in str0)
            {
                if (Char.IsLetterOrDigit(c))
                {
                    sb.Append(c);
                }
                else
                {
                    sb.Append('_');
                }
            }

            return sb.ToString();
        }

        public Boolean isFileNameValid(String filename)
        {
            if (String.IsNullOrEmpty(filename))
            {
                return false;
            }

            // Characters {#, {, }, %, ~, &} are restricted in addition to the invalid file name characters.
            char[] invCh = Path.GetInvalidFileNameChars();
            List<char> invalidFileNameCharList = new List<char>(invCh);
            // Example: "report#1.txt" contains '#', so the error is shown and false is returned
            // before the pattern check runs.
            invalidFileNameCharList.AddRange(new char[] { '#', '{', '}', '%', '~', '&' });

            if ((filename.IndexOfAny(invalidFileNameCharList.ToArray())) >= 0)
            {
                String errMsg = "A file or folder name cannot contain any of the following characters: \\ / : * ? \" < > | # { } % ~ &";
                doError(errMsg, "Invalid name");
                return false;
            }

            Regex fileNameCharSet = Module.Instance.FileNameCharSet;

            if (fileNameCharSet != null)
            {
                foreach (char ch in filename)
                {
                    // Each character is tested on its own, so the pattern must describe one
                    // allowed character. An unset fileNameCharSet property gives an empty pattern,
                    // which matches every character.
                    if (!fileNameCharSet.IsMatch(ch.ToString()))
                    {
                        String msg = "A file name does not match the pattern: " + fileNameCharSet.ToString();
                        doError(msg, "Invalid name");
                        return false;
                    }
                }
            }

            return true;
        }

        public Boolean isFileNameExist(RepoView repoView, String filename)
        {
            // A null view or an empty name counts as existing but shows no error, so callers stop
            // silently; only a real match in the repository list shows ErrFileExists.
            if ((repoView == null) || String.IsNullOrEmpty(filename))
            {
                return true;
            }

            if (repoView.isFileNameInRepoFileList(filename))
            {
                doError(MessageProvider.ErrFileExists, MessageProvider.ErrCaption);
                return true;
            }
            return false;
        }
    }
}
