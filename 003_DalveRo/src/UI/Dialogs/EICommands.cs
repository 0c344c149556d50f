/*
 * Declares two routed UI commands, created once in the static constructor and owned by EICommands,
 * for opening the selected file and starting an import.
 */
using System.Windows.Input;

namespace DalveRo.UI.Dialogs
{
    public static class EICommands
    {
        public static readonly RoutedUICommand OpenSelectedFile;

        public static readonly RoutedUICommand StartImport;

        static EICommands()
        {
            OpenSelectedFile = new RoutedUICommand("Opens selected File", "OpenSelectedFile", typeof(EICommands));
            StartImport = new RoutedUICommand("Start import data from file system", "StartImport", typeof(EICommands));
        }
    }
}
