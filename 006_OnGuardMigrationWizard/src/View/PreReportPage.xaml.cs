using OnGuardMigrationWizard.ViewModel;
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
    }
}
