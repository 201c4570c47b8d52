using OnGuardMigrationWizard.ViewModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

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

        /// <summary>
        /// Returns null when DataContext is not a PreReportPageViewModel.
        /// </summary>
        public PreReportPageViewModel ViewModel
        {
            get
            {
                return DataContext as PreReportPageViewModel;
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
                ViewModel.WizardData.PreConfigReport.SaveConfigReport(path);
                FlowDocument document = new FlowDocument();
                using (FileStream stream = File.OpenRead(path))
                {
                    new TextRange(document.ContentStart, document.ContentEnd).Load(stream, DataFormats.Rtf);
                }
                PreReportReader.Document = document;
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
