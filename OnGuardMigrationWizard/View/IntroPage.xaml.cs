/*
 * Code-behind of the intro page's view: it builds its XAML controls when created and exposes its
 * DataContext as the typed view model.
 */
using OnGuardMigrationWizard.ViewModel;
using System.Windows.Controls;

namespace OnGuardMigrationWizard.View
{
    public partial class IntroPage : UserControl
    {

        public IntroPage()
        {
            InitializeComponent();
        }

        ~IntroPage()
        {
        }

        /// <summary>
        /// Returns null when DataContext is not an IntroPageViewModel.
        /// </summary>
        public IntroPageViewModel ViewModel
        {
            get
            {
                // Evaluated each time, never cached.
                return DataContext as IntroPageViewModel;
            }
        }
    }
}
