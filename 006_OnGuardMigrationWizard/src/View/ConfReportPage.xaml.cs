using OnGuardMigrationWizard.ViewModel;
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
    }
}
