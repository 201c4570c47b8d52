/*
 * Code-behind for a WPF user control: the constructor loads the control's markup, and the
 * ViewModel property returns the data context cast to AccessLevelMappingPageViewModel.
 */
using OnGuardMigrationWizard.ViewModel;
using System.Windows.Controls;

namespace OnGuardMigrationWizard.View
{
    public partial class AccessLevelMappingPage : UserControl
    {

        public AccessLevelMappingPage()
        {
            InitializeComponent();
        }

        ~AccessLevelMappingPage()
        {
        }

        public AccessLevelMappingPageViewModel ViewModel
        {
            get
            {
                // Returns null when the data context is unset or is of another type.
                return DataContext as AccessLevelMappingPageViewModel;
            }
        }
    }
}
