using System.Windows;
using OnGuardMigrationWizard.Utilities.ConfigReport;

namespace OnGuardMigrationWizard.ViewModel
{
    /// <summary>
    /// View model instance to handle the report associated with initial settings in OnGuard.
    /// </summary>
    public class PreReportPageViewModel : OnGuardSettingsPageViewModel
    {
        private string _segment;
        private string _badge;

        /// <summary>
        /// The saved file associated with the configuration report, stored in settings.
        /// </summary>
        protected override string SavedFile
        {
            get
            {
                try
                {
                    // If the configuration cannot be read, the page behaves as if nothing was
                    // saved.
                    return WizardData.Configuration.PreConfReportFile;
                }
                catch
                {
                    return null;
                }
            }
            set
            {
                WizardData.Configuration.PreConfReportFile = value;
                // Every change is persisted straight away, so the saved-file state survives a
                // restart of the tool.
                WizardData.Configuration.Save();
            }
        }

        /// <summary>
        /// Specialized method to create an initial settings config report.
        /// </summary>
        protected override void CreateReport()
        {
            // Cache the checks for efficiency
            bool needsNew = false;
            // Both names are compared by reference-free string equality, and null counts as a
            // value of its own.
            string newSegment = _wizardData.SegmentName();
            string newBadge = _wizardData.BadgeTypeName();

            // OnGuard reported needed because the report hasn't been created
            if (_wizardData.PreConfigReport == null)
            {
                needsNew = true;
            }

            // We have a segment and it is different from the previous one
            if (_segment != newSegment)
            {
                needsNew = true;
            }

            // We have a badge type and it is different from the previous one
            if (_badge != newBadge)
            {
                needsNew = true;
            }

            if (needsNew)
            {
                _wizardData.PreConfigReport = new PreConfReport(
                    _wizardData.OGConfig,
                    newSegment,
                    newBadge);

                // _badge is null only before the first build, so a saved file recorded in settings
                // survives the first entry to the page; later rebuilds clear it because the old
                // file no longer matches the report.
                if (_badge != null)
                {
                    // Clearing the saved file also blocks Next until the new report is saved.
                    SavedFile = null;
                }

                _badge = newBadge;
                _segment = newSegment;
            }
        }

        /// <summary>
        /// Specialized method to save an initial settings report to a given save location.
        /// </summary>
        /// <param name="path">File path to save to.</param>
        protected override void SaveReport(string path)
        {
            _wizardData.PreConfigReport.SaveConfigReport(path);
        }

        #region MVVM-related methods

        /// <summary>
        /// Default constructor
        /// </summary>
        public PreReportPageViewModel(Model.MigrationWizardData wizardData)
            : base(wizardData)
        {
            PageName = Resources.StringResources.InitiaOGSettingsPageTitle;
            defaultFilename = "InitialSettings.rtf";
            _segment = null;
            _badge = null;
        }

        /// <summary>
        /// Override of the OnNavigateNext method
        /// </summary>
        /// <returns>True if the user confirmed leaving the page</returns>
        public override bool OnNavigateNext()
        {
            MessageBoxResult msgResult = MessageBox.Show(System.Windows.Application.Current.MainWindow,
                                                          Resources.StringResources.ExitOnGuardSettingsPageQuestion,
                                                          Resources.StringResources.Warning,
                                                          MessageBoxButton.YesNo,
                                                          MessageBoxImage.Question);

            // Anything other than Yes, including closing the box, keeps the user on the page.
            if (msgResult != MessageBoxResult.Yes)
            {
                return false;
            }

            return true;
        }


        #endregion
    }
}
