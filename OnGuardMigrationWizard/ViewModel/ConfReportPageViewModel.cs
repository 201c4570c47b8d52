using System.Linq;
using System.Windows;
using OnGuardMigrationWizard.Utilities.ConfigReport;

namespace OnGuardMigrationWizard.ViewModel
{
    /// <summary>
    /// View model instance to handle the report associated with the whole system configuration.
    /// </summary>
    public class ConfReportPageViewModel : OnGuardSettingsPageViewModel
    {
        private string _segment;
        private System.Collections.Generic.Dictionary<int, string> _mapping;

        /// <summary>
        /// The saved file associated with the configuration report, stored in settings.
        /// </summary>
        protected override string SavedFile
        {
            get
            {
                try
                {
                    return WizardData.Configuration.PanelConfReportFile;
                }
                catch
                {
                    return null;
                }
            }
            set
            {
                WizardData.Configuration.PanelConfReportFile = value;
                WizardData.Configuration.Save();
            }
        }

        /// <summary>
        /// Specialized method to create a system config report.
        /// </summary>
        protected override void CreateReport()
        {
            // Cache the checks for efficiency
            bool needsNew = false;
            string newSegment = _wizardData.SegmentName();
            // Mappings are compared by their sorted key/value pairs, so their insertion order does
            // not matter.
            var newMapping = _wizardData.AccessLevelMapping();

            // OnGuard reported needed because the report hasn't been created
            if (_wizardData.ConfigReport == null)
            {
                needsNew = true;
            }

            // We have a segment number and it is different from the previous one
            if (_segment != newSegment)
            {
                needsNew = true;
            }

            // We got a different mapping
            if (_mapping != null &&
                 newMapping != null &&
                !_mapping.OrderBy(m => m.Key).SequenceEqual(newMapping.OrderBy(m => m.Key)))
            {
                needsNew = true;
            }

            if (needsNew)
            { 
                _wizardData.ConfigReport = new PanelConfReport(
                    _wizardData.WSConfig,
                    _wizardData.OGConfig,
                    newSegment,
                    newMapping);

                // _mapping is null only before the first build, so a saved file recorded in
                // settings survives the first entry to the page.
                if (_mapping != null)
                {
                    SavedFile = null;
                }

                _segment = newSegment;
                _mapping = newMapping; 
            }
        }

        /// <summary>
        /// Specialized method to save a system configuration report to a given save location.
        /// </summary>
        /// <param name="path">File path to save to.</param>
        protected override void SaveReport(string path)
        {
            _wizardData.ConfigReport.SaveConfigReport(path);
        }

        #region MVVM-related methods

        /// <summary>
        /// Default constructor
        /// </summary>
        public ConfReportPageViewModel(Model.MigrationWizardData wizardData)
            : base(wizardData)
        {
            PageName = Resources.StringResources.SysConfigInOGPageTitle;
            defaultFilename = "ConfigurationReport.rtf";
            _segment = null;
            _mapping = null;
        }

        /// <summary>
        /// Override of the OnNavigateNext method
        /// </summary>
        /// <returns>True if the user confirmed leaving the page</returns>
        public override bool OnNavigateNext()
        {
            MessageBoxResult msgResult = MessageBox.Show(System.Windows.Application.Current.MainWindow,
                                                          Resources.StringResources.ExitSystemSettingsPageQuestion,
                                                          Resources.StringResources.Warning,
                                                          MessageBoxButton.YesNo,
                                                          MessageBoxImage.Question);

            if (msgResult != MessageBoxResult.Yes)
            {
                return false;

            }

            // This is the final page: confirming shuts the application down rather than moving to
            // another page.
            System.Windows.Application.Current.Shutdown();
            return true;
        }


        #endregion
    }
}
