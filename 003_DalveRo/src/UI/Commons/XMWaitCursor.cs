using System;
using System.Windows;
using System.Windows.Input;

namespace DalveRo.UI.Commons
{
    /// <summary>
    /// Shows the wait cursor over a dialog until disposed, then gives back the cursor it had.
    /// </summary>
    public class XMWaitCursor : IDisposable
    {
        private Window fDialog;
        private Cursor fPreviousCursor;

        public XMWaitCursor(Window activeDialog)
        {
            fDialog = activeDialog;
            fPreviousCursor = fDialog.Cursor;
            fDialog.Cursor = Cursors.Wait;
        }

        public void Dispose()
        {
            fDialog.Cursor = fPreviousCursor;
        }
    }
}
