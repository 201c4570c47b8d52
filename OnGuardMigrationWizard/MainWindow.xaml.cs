using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using CommonWizard.ViewModel;
using GalaSoft.MvvmLight.Command;
using OnGuardMigrationWizard.ViewModel;

namespace OnGuardMigrationWizard
{
    /// <summary>
    /// The wizard's window: shows the navigator's current page through the page's view, with Back and
    /// Next buttons.
    /// </summary>
    public partial class MainWindow : Window
    {
        private readonly WizardNavigator _navigator;

        // CommandManager keeps only a weak reference to its handlers, so the window holds this one.
        private readonly EventHandler _requerySuggested;

        public MainWindow()
        {
            InitializeComponent();

            ViewModelLocator locator = (ViewModelLocator)Application.Current.FindResource("Locator");
            _navigator = new WizardNavigator(new WizardPageViewModel[]
            {
                locator.IntroPage,
                locator.LoginPage,
                locator.SettingsPage,
                locator.AccessLevelMappingPage,
                locator.FieldMappingPage,
                locator.PreReportPage,
                locator.DataImportPage,
                locator.IPSDCUConversionPage,
                locator.PanelConversionPage,
                locator.ConfReportPage
            });
            DataContext = _navigator;

            _requerySuggested = OnRequerySuggested;
            CommandManager.RequerySuggested += _requerySuggested;
        }

        /// <summary>
        /// MVVM Light's RelayCommand tells the buttons of a change only when asked, so whenever WPF
        /// re-queries its commands (after input or a change of focus) the navigator's commands and the
        /// shown page's commands are asked again.
        /// </summary>
        private void OnRequerySuggested(object sender, EventArgs e)
        {
            _navigator.RefreshCommands();
            foreach (var property in _navigator.CurrentPage.GetType().GetProperties())
            {
                if (property.PropertyType == typeof(RelayCommand))
                {
                    ((RelayCommand)property.GetValue(_navigator.CurrentPage)).RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// The window closes only when the shown page allows it.
        /// </summary>
        private void OnClosing(object sender, CancelEventArgs e)
        {
            e.Cancel = !_navigator.Close();
        }
    }
}
