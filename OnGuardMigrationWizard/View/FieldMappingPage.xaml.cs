/*
 * Code-behind for a WPF user control that loads its markup and exposes its data context cast to
 * FieldMappingPageViewModel.
 */
using OnGuardMigrationWizard.ViewModel;
using System.Windows.Controls;

namespace OnGuardMigrationWizard.View
{
    public partial class FieldMappingPage : UserControl
    {

        public FieldMappingPage()
        {
            InitializeComponent();
        }

        ~FieldMappingPage()
        {
        }

        public FieldMappingPageViewModel ViewModel
        {
            get
            {
                // Returns null when the data context is unset or is of another type.
                return DataContext as FieldMappingPageViewModel;
            }
        }
    }
}
