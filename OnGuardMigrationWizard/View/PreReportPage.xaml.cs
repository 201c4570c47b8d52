/*
 * Code-behind for a WPF report page: once the control loads, it passes its report reader control
 * and the shared pre-configuration report's save routine to ReportViewer.Show.
 */
using OnGuardMigrationWizard.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace OnGuardMigrationWizard.View
{
    public partial class PreReportPage : UserControl
    {

        public PreReportPage()
        {
            InitializeComponent();
        }

        ~PreReportPage()
        {
        }

        public PreReportPageViewModel ViewModel
        {
            get
            {
                return DataContext as PreReportPageViewModel;
            }
        }

        /// <summary>
        /// Shows the report the page has built.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // This runs from the Loaded handler, so the data context must already hold this page's
            // view model, with its wizard data and pre-configuration report set.
            ReportViewer.Show(PreReportReader, ViewModel.WizardData.PreConfigReport.SaveConfigReport);
        }
    }
}
