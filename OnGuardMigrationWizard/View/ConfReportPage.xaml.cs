/*
 * Code-behind for a WPF report page: once the control loads, it passes its report reader control
 * and the shared configuration report's save routine to ReportViewer.Show.
 */
using OnGuardMigrationWizard.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace OnGuardMigrationWizard.View
{
    public partial class ConfReportPage : UserControl
    {

        public ConfReportPage()
        {
            InitializeComponent();
        }

        ~ConfReportPage()
        {
        }

        public ConfReportPageViewModel ViewModel
        {
            get
            {
                return DataContext as ConfReportPageViewModel;
            }
        }

        /// <summary>
        /// Shows the report the page has built.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // This runs from the Loaded handler, so the data context must already hold this page's
            // view model, with its wizard data and configuration report set.
            ReportViewer.Show(ConfReportReader, ViewModel.WizardData.ConfigReport.SaveConfigReport);
        }
    }
}
