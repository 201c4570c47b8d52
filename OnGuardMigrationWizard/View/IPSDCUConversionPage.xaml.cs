/*
 * Code-behind of the IPSDCU conversion page's view: it builds its XAML-declared controls when
 * created and exposes its DataContext as the typed page view model.
 */
using OnGuardMigrationWizard.ViewModel;
using System.Windows.Controls;

namespace OnGuardMigrationWizard.View
{
    public partial class IPSDCUConversionPage : UserControl
    {

        public IPSDCUConversionPage()
        {
            InitializeComponent();
        }

        ~IPSDCUConversionPage()
        {
        }

        /// <summary>
        /// Returns null when DataContext is not an IPSDCUConversionPageViewModel.
        /// </summary>
        public IPSDCUConversionPageViewModel ViewModel
        {
            get
            {
                // Read on each call, so it follows any later change of DataContext.
                return DataContext as IPSDCUConversionPageViewModel;
            }
        }
    }
}
