/*
 * Defines one set of RoutedUICommand objects for folder, file, check-in, maintenance and search
 * actions. They are created once in the static constructor and exposed through get-only static
 * properties, so every use of a property such as XMCommands.RefreshAll returns the same object.
 * Bindings and handlers elsewhere can therefore refer to these shared instances rather than
 * creating their own.
 */
using System.Windows.Input;

namespace DalveRo.UI.Controls
{
    internal sealed class XMCommands
    {
        /// <summary>
        /// These fields are assigned only in the static constructor; no setter in this class
        /// changes them afterward.
        /// </summary>
        private static RoutedUICommand CreateFolderCommand;
        private static RoutedUICommand RefreshFilesCommand;
        private static RoutedUICommand MaintenanceCommand;
        private static RoutedUICommand RepairCacheViewOnlyFilesCommand;
        private static RoutedUICommand RefreshAllCommand;
        private static RoutedUICommand UndoCheckoutInFolderCommand;
        private static RoutedUICommand CheckInFilesCommand;
        private static RoutedUICommand UndoCheckoutFilesCommand;
        private static RoutedUICommand DocumentPropertiesCommand;
        private static RoutedUICommand StartSearchCommand;

        public static RoutedUICommand CreateFolder
        {
            get { return CreateFolderCommand; }
        }

        public static RoutedUICommand RefreshFiles
        {
            get { return RefreshFilesCommand; }
        }

        public static RoutedUICommand Maintenance
        {
            get { return MaintenanceCommand; }
        }

        public static RoutedUICommand RepairCacheViewOnlyFiles
        {
            get { return RepairCacheViewOnlyFilesCommand; }
        }

        public static RoutedUICommand RefreshAll
        {
            get { return RefreshAllCommand; }
        }

        public static RoutedUICommand UndoCheckoutInFolder
        {
            get { return UndoCheckoutInFolderCommand; }
        }

        public static RoutedUICommand CheckInFiles
        {
            get { return CheckInFilesCommand; }
        }

        public static RoutedUICommand UndoCheckoutFiles
        {
            get { return UndoCheckoutFilesCommand; }
        }

        public static RoutedUICommand DocumentProperties
        {
            get { return DocumentPropertiesCommand; }
        }

        public static RoutedUICommand StartSearch
        {
            get { return StartSearchCommand; }
        }

        #region Constructors

        /// <summary>
        /// Runs once, before the class is first used. The arguments are the display text, the
        /// command name and the owner type. Both undo commands show the same text, Undo Checkout,
        /// but have different names, UndoCheckoutInFolder and UndoCheckout.
        /// RepairCacheViewOnlyFiles shows Refresh View-only Files under the name
        /// RefreshViewonlyFiles, and CheckInFiles is named CheckIn.
        /// </summary>
        static XMCommands()
        {
            CreateFolderCommand = new RoutedUICommand("Create Folder", "CreateFolder", typeof(XMCommands));
            RefreshFilesCommand = new RoutedUICommand("Refresh Files", "RefreshFiles", typeof(XMCommands));
            MaintenanceCommand = new RoutedUICommand("Maintenance", "Maintenance", typeof(XMCommands));
            RepairCacheViewOnlyFilesCommand = new RoutedUICommand("Refresh View-only Files", "RefreshViewonlyFiles", typeof(XMCommands));
            RefreshAllCommand = new RoutedUICommand("Refresh", "RefreshAll", typeof(XMCommands));
            UndoCheckoutInFolderCommand = new RoutedUICommand("Undo Checkout", "UndoCheckoutInFolder", typeof(XMCommands));
            CheckInFilesCommand = new RoutedUICommand("Check In", "CheckIn", typeof(XMCommands));
            UndoCheckoutFilesCommand = new RoutedUICommand("Undo Checkout", "UndoCheckout", typeof(XMCommands));
            DocumentPropertiesCommand = new RoutedUICommand("Document Properties", "DocumentProperties", typeof(XMCommands));
            StartSearchCommand = new RoutedUICommand("Start Search", "StartSearch", typeof(XMCommands));
        }

        #endregion
    }
}
