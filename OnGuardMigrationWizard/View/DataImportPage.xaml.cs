/*
 * Code-behind for a WPF user control that loads its markup and exposes its data context cast to
 * DataImportPageViewModel.
 */
using OnGuardMigrationWizard.ViewModel;
using System.Windows.Controls;

namespace OnGuardMigrationWizard.View
{
    public partial class DataImportPage : UserControl
    {

        public DataImportPage()
        {
            InitializeComponent();
        }

        ~DataImportPage()
        {
        }

        public DataImportPageViewModel ViewModel
        {
            get
            {
                // Returns null when the data context is unset or is of another type.
                return DataContext as DataImportPageViewModel;
            }
        }
    }
}
