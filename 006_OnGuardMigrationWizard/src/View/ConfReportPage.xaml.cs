using OnGuardMigrationWizard.ViewModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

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

        /// <summary>
        /// Returns null when DataContext is not a ConfReportPageViewModel.
        /// </summary>
        public ConfReportPageViewModel ViewModel
        {
            get
            {
                return DataContext as ConfReportPageViewModel;
            }
        }

        /// <summary>
        /// Shows the report the page has built: it is written to a temporary RTF file, as Save writes
        /// it, and read back into the viewer.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            string path = Path.GetTempFileName();
            try
            {
                ViewModel.WizardData.ConfigReport.SaveConfigReport(path);
                FlowDocument document = new FlowDocument();
                using (FileStream stream = File.OpenRead(path))
                {
                    new TextRange(document.ContentStart, document.ContentEnd).Load(stream, DataFormats.Rtf);
                }
                ConfReportReader.Document = document;
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
