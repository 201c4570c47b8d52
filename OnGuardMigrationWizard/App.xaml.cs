using System.Windows;

namespace OnGuardMigrationWizard
{
    /// <summary>
    /// The wizard's application: holds the view model locator as the resource "Locator" and shows
    /// the main window at start.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            new MainWindow().Show();
        }
    }
}
