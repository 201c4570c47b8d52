namespace OnGuardMigrationWizard.ViewModel
{
    using CommonWizard.ViewModel;

    /// <summary>
    /// VM that handles the intro page. Currently nothing is behind this page
    /// </summary>
    public class IntroPageViewModel : WizardPageViewModel
    {
        /// <summary>
        /// Initializes a new instance of the IntroPageViewModel class.
        /// </summary>
        public IntroPageViewModel()
        {
            // The title is read from the string resources, so it follows the current UI culture.
            this.PageName = OnGuardMigrationWizard.Resources.StringResources.IntroPage;
            // Nothing in this class clears this flag afterwards.
            this.PageActive = true;
        }
    }
}
