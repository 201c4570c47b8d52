/*
 * Code-behind of the panel conversion page's view: it builds the controls its XAML declares when
 * created and exposes its DataContext as the typed page view model.
 */
using OnGuardMigrationWizard.ViewModel;
using System.Windows.Controls;

namespace OnGuardMigrationWizard.View
{
    public partial class PanelConversionPage : UserControl
    {

        public PanelConversionPage()
        {
            InitializeComponent();
        }

        ~PanelConversionPage()
        {
        }

        /// <summary>
        /// Returns null when DataContext is not a PanelConversionPageViewModel.
        /// </summary>
        public PanelConversionPageViewModel ViewModel
        {
            get
            {
                // Read on each call, so it follows any later change of DataContext.
                return DataContext as PanelConversionPageViewModel;
            }
        }
    }
}
