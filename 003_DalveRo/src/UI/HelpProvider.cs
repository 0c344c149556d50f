/*
 * Adds a "HelpString" attached property and handles the Help command for every FrameworkElement.
 * When Help is executed, the handler walks up from the element that sent it to the nearest element
 * that has a help string. It maps that string to a topic through HelpMapper and opens the help
 * file with Windows Forms Help. Errors from showing help are reported through ConnectorService.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Forms;
namespace DalveRo.UI
{
    static class HelpProvider
    {
        public static readonly DependencyProperty HelpStringProperty;

        static HelpProvider()
        {
            HelpStringProperty = DependencyProperty.RegisterAttached(
                "HelpString",
                typeof(string),
                typeof(HelpProvider)
                );

            // A class-level binding applies to all FrameworkElements, and it is registered once,
            // when the static constructor runs.
            CommandManager.RegisterClassCommandBinding(
                typeof(FrameworkElement),
                new CommandBinding(
                    ApplicationCommands.Help,
                    new ExecutedRoutedEventHandler(Executed),
                    new CanExecuteRoutedEventHandler(CanExecute)
                )
            );
        }
        private static void CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Help is always offered, whatever the element.
            e.CanExecute = true;
        }

        private static void Executed(object sender, ExecutedRoutedEventArgs e)
        {
            FrameworkElement senderElement = sender as FrameworkElement;
            // The walk follows the logical Parent and stops at the first element whose help string
            // is not null or empty.
            while (senderElement != null && String.IsNullOrEmpty(HelpProvider.GetHelpString(senderElement)))
            {
                senderElement = senderElement.Parent as FrameworkElement;
            }
            try
            {
                Help.ShowHelp(null, HelpMapper.Instance.HelpFile, HelpNavigator.Topic, HelpMapper.Instance.getHelpURL(HelpProvider.GetHelpString(senderElement)));
            }
            catch (Exception ex)
            {
                ConnectorService.Instance.doError(ex.Message, "HelpProvider.Executed");
            }
        }

        public static string GetHelpString(DependencyObject obj)
        {
            return (string)obj.GetValue(HelpProvider.HelpStringProperty);
        }

        public static void SetHelpString(DependencyObject obj, string value)
        {
            obj.SetValue(HelpProvider.HelpStringProperty, value);
        }
    }
}
