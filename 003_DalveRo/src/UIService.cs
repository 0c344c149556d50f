/*
 * Keeps one process-wide UIService that tracks nested WPF dialogs on a stack. Callers bracket each
 * dialog with preWPFDialog, which sets its owner and pushes it, and postWPFDialog, which pops it
 * and clears its owner. These calls must pair in last-in, first-out order. The top of the stack is
 * ActiveDialog, which also decides where XMWaitCursor shows the wait cursor.
 */
namespace DalveRo
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interop;
    using DalveRo.UI.Commons;
    using System.Windows.Threading;

    public sealed class UIService
    {
        // singleton implemenation w/o mutex
        // Explicit static constructor to tell C# compiler
        // not to mark type as beforefieldinit
        static UIService()
        {
        }

        private UIService()
        {
        }

        public static UIService Instance
        {
            get
            {
                return sInstance;
            }
        }
        // this is singleton implementation

        // supports modal and non-modal dialog
        // call preWPFDialog at the beginning of WPFDialog
        // call postWPFDialog before return
        public Window ActiveDialog
        {
            get
            {
                if (this.fShownDialogs.Count == 0)
                {
                    return null;
                }

                return this.fShownDialogs.Peek();
            }
        }

        private IntPtr fOwnerWindowHandle = IntPtr.Zero;
        public IntPtr OwnerWindowHandle
        {
            get { return this.fOwnerWindowHandle; }
            set { this.fOwnerWindowHandle = value; }
        }

        /// <summary>
        /// sets a wait cursor on the active dialog
        /// </summary>
        public XMWaitCursor XMWaitCursor
        {
            get
            {
                // Returns null when no dialog is open; a using block accepts null.
                return (this.ActiveDialog != null) ? new XMWaitCursor(this.ActiveDialog) : null;
            }
        }

        public void preWPFDialog(Window wpfDialog)
        {
            // The owner is set before the push because setUIOwner reads ActiveDialog, which after
            // the push would be this dialog itself.
            this.setUIOwner(wpfDialog);
            this.fShownDialogs.Push(wpfDialog);
        }

        public void postWPFDialog()
        {
            // Pop throws on an empty stack, so a call without a matching preWPFDialog fails.
            Window wpfDialog = this.fShownDialogs.Pop();
            wpfDialog.Owner = null;
        }
        private Stack<Window> fShownDialogs = new Stack<Window>();

        private void setUIOwner(Window wpfDialog)
        {
            try
            {
                // The first dialog is owned by the native window in OwnerWindowHandle, and each
                // nested one by the dialog below it. Any exception is swallowed, and the dialog
                // then opens without an owner.
                if (ActiveDialog == null)
                {
                    WindowInteropHelper helper = new WindowInteropHelper(wpfDialog);
                    helper.Owner = this.OwnerWindowHandle;
                }
                else
                {
                    wpfDialog.Owner = ActiveDialog;
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Created once during type initialization, which the runtime runs at most once.
        /// </summary>
        private static readonly UIService sInstance = new UIService();
    }
}
