using System.IO;
using System.Windows;
using GalaSoft.MvvmLight.Command;

namespace OnGuardMigrationWizard.ViewModel
{
    /// <summary>
    /// OnGuard Configuration page view model, it allows the user to see a report about the configuration in OnGuard
    /// </summary>
    public class OnGuardSettingsPageViewModel : CommonWizard.ViewModel.WizardPageViewModel
    {
        public RelayCommand SaveReportButtonCommand { get; private set; }

        #region Supporting Variables

        /// <summary>
        /// The tool's data. 
        /// </summary>
        protected Model.MigrationWizardData _wizardData;

        /// <summary>
        /// The default filename of the report, when saving.
        /// </summary>
        protected string defaultFilename;

        #endregion

        /// <summary>
        /// Default constructor.
        /// </summary>
        public OnGuardSettingsPageViewModel(Model.MigrationWizardData wizardData)
        {
            _wizardData = wizardData;

            // instantiate our relay commands
            SaveReportButtonCommand = new RelayCommand(OnSave, CanSave);
        }

        #region Properties

        /// <summary>
        /// The data of the wizard
        /// </summary>
        public OnGuardMigrationWizard.Model.MigrationWizardData WizardData
        {
            get { return _wizardData; }
        }

        #endregion

        #region Inheritable function area

        /// <summary>
        /// Function to create the report, to be inherited.
        /// </summary>
        protected virtual void CreateReport()
        {

        }

        /// <summary>
        /// Function to save the report to a given location.
        /// </summary>
        /// <param name="path">File path to save the file to.</param>
        protected virtual void SaveReport(string path)
        {

        }

        /// <summary>
        /// The saved file for the derived class.
        /// </summary>
        protected virtual string SavedFile { get; set; }

        #endregion

        #region Binding Properties

        /// <summary>
        /// Refreshes every property tied to the saved file.
        /// </summary>
        private void RefreshSavedFile()
        {
            // All three bindings depend on Saved, so each one must be told whenever the saved file
            // changes.
            RaisePropertyChanged(() => Saved);
            RaisePropertyChanged(() => SaveInfo);
            RaisePropertyChanged(() => SaveWarning);
        }

        /// <summary>
        /// The file that was saved.
        /// </summary>
        public string Saved
        {
            get
            {
                return SavedFile;
            }
            set
            {
                SavedFile = value;
                RefreshSavedFile();
            }
        }

        /// <summary>
        /// Warning visibility, displayed when the report has not been saved.
        /// </summary>
        public Visibility SaveWarning
        {
            get
            {
                // Saved being null or empty is what "not saved yet" means; an empty path counts as
                // unsaved too.
                if (!string.IsNullOrEmpty(Saved))
                {
                    // Hidden rather than Collapsed keeps the layout space, so the page does not
                    // shift after saving.
                    return Visibility.Hidden;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Information text.
        /// </summary>
        public string SaveInfo
        {
            get
            {
                if (string.IsNullOrEmpty(Saved))
                {
                    return Resources.StringResources.ConfReportSaveRequest;
                }
                else
                {
                    return string.Format(Resources.StringResources.ConfReportSaved, Saved);
                }
            }
        }

        #endregion

        #region Button Commands

        /// <summary>
        /// Opens a save file dialog to save the report to a given location and name.
        /// </summary>
        public void OnSave()
        {
            System.Windows.Forms.SaveFileDialog saveDialog = new System.Windows.Forms.SaveFileDialog
            {
                FileName = defaultFilename,
                DefaultExt = "rtf",
                Filter = "RTF Files | *.rtf"
            };

            if (saveDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string filePath = saveDialog.FileName;

                // Saved is set only after SaveReport returns, so a failed write never unlocks the
                // Next button.
                try
                {
                    SaveReport(filePath);
                    Saved = filePath;
                }
                catch
                {
                    MessageBox.Show(System.Windows.Application.Current.MainWindow,
                                    string.Format(Resources.StringResources.ConfReportUnableToSave, filePath));
                }
            }
        }

        /// <summary>
        /// Determines when the save button should be disabled
        /// </summary>
        /// <returns>true if the save button can be called, false otherwise.</returns>
        public bool CanSave()
        {
            return true;
        }

        #endregion

        #region Override Virtual Methods from WizardPageViewModel

        /// <summary>
        /// Overridden from wizard page to prohibit the user see the rest of the pages until it clicks the save button
        /// </summary> 
        public override bool CanNavigateNext
        {
            get
            {
                // Going forward needs a saved report as well as whatever the base page requires.
                return !string.IsNullOrEmpty(Saved) && base.CanNavigateNext;
            }
            // The setter stores only the base flag; the saved-file part is recomputed on every
            // read.
            protected set
            {
                base.CanNavigateNext = value;
            }
        }

        //! Overridden from wizard page to create the report and refresh the saved file state
        public override void OnEnterPage()
        {
            // The report is built or rebuilt first, and the refresh comes after because rebuilding
            // may have cleared the saved file.
            CreateReport();
            RefreshSavedFile();
        }


        #endregion
    }
}
