using System.Windows;
using OnGuardMigrationWizard.Resources;

namespace OnGuardMigrationWizard.ViewModel
{
    /// <summary>
    /// The pages' message boxes over the main window. The page hooks call them here, so a hook
    /// names no WPF type and runs (up to a message box) where WPF does not.
    /// </summary>
    internal static class Dialogs
    {
        public static void Warn(string text)
        {
            MessageBox.Show(Application.Current.MainWindow, text, StringResources.Warning, MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }

        /// <returns>true when the user answers Yes.</returns>
        public static bool AskYesNo(string text)
        {
            return MessageBox.Show(Application.Current.MainWindow, text, StringResources.Warning, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
        }
    }
}
