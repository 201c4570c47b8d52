/*
 * Drives the wizard page that upgrades the connected panel. Once the user confirms, it runs
 * Conversion.UpgradeToNGP on a background thread and shows its progress and status through bound
 * properties. It then writes a text report and records the outcome in the shared
 * MigrationWizardData configuration. The migrated flag, the confirmation checkbox and the two
 * commands are linked: each setter re-raises CanExecuteChanged so the buttons follow the state.
 * Navigation and exit hooks save the configuration, and they block or confirm leaving while a
 * conversion runs or has not succeeded.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using CommonUtilities.Interfaces;
using CommonWizard.ViewModel;
using GalaSoft.MvvmLight.Command;
using OnGuardMigrationWizard.Model;
using OnGuardMigrationWizard.Utilities.Conversion;
using OnGuardMigrationWizard.Resources;
using System.Diagnostics;

namespace OnGuardMigrationWizard.ViewModel
{
    public class PanelConversionPageViewModel : WizardPageViewModel
    {
        private readonly MigrationWizardData _wizardData;
        private IWebService _serviceClient;

        private bool _isConversionInProgress;

        private string _reportFile;

        private int _progress;
        private string _status;

        private bool _isConfirmed;
        private bool _isConfirmationEnabled;

        /// <summary>
        /// Stored in the shared configuration, so it persists across visits; null counts as not
        /// migrated.
        /// </summary>
        private bool IsMigrated
        {
            get { return _wizardData.Configuration.IsPanelMigrated.GetValueOrDefault(false); }
            set 
            {
                _wizardData.Configuration.IsPanelMigrated = value;
                ConvertPanelButtonCommand.RaiseCanExecuteChanged();
            }
        }

        public bool IsConfirmed
        {
            get { return _isConfirmed; }
            set 
            {
                _isConfirmed = value;
                RaisePropertyChanged("IsConfirmed");
                ConvertPanelButtonCommand.RaiseCanExecuteChanged();
            }
        }

        public bool IsConfirmationEnabled
        {
            get { return _isConfirmationEnabled; }
            set
            {
                _isConfirmationEnabled = value;
                RaisePropertyChanged("IsConfirmationEnabled");
            }
        }

        public RelayCommand ConvertPanelButtonCommand { get; private set; }

        public RelayCommand ViewReportButtonCommand { get; private set; }


        /// <summary>
        /// The command predicates read the backing field directly, so it is assigned before
        /// CanExecuteChanged is raised. The confirmation checkbox is disabled for as long as a
        /// conversion runs.
        /// </summary>
        public bool IsConversionInProgress
        {
            get { return _isConversionInProgress; }
            set 
            {
                _isConversionInProgress = value;
                ViewReportButtonCommand.RaiseCanExecuteChanged();
                ConvertPanelButtonCommand.RaiseCanExecuteChanged();
                IsConfirmationEnabled = !value;
            }
        }

        public int Progress
        {
            get { return _progress; }
            set 
            {
                // Progress and Status are also set from the worker thread through the UpgradeToNGP
                // callbacks, not only from the UI thread.
                Console.WriteLine("progress = {0}", value);
                _progress = value;
                RaisePropertyChanged("Progress");
            }
        }

        public string Status
        {
            get { return _status; }
            set 
            {
                _status = value;
                RaisePropertyChanged("Status");
            }
        }

        public PanelConversionPageViewModel(MigrationWizardData wizardData, IWebService serviceClient)
        {
            PageName = StringResources.PanelConversionPage;

            _wizardData = wizardData;
            _serviceClient = serviceClient;

            // Convert is enabled only when the user has confirmed, nothing is running and the
            // panel is not already marked migrated. View Report needs a report written during this
            // visit of the page.
            ConvertPanelButtonCommand = new RelayCommand(OnNavigateConvertPanel, () => IsConfirmed && !_isConversionInProgress && !IsMigrated);
            ViewReportButtonCommand = new RelayCommand(OnNavigateViewReport, () => !_isConversionInProgress && _reportFile != null);            
        }        

        public override void OnEnterPage()
        {
            // Clearing the report path disables View Report until a conversion on this visit
            // produces a new one.
            _reportFile = null;
            IsConversionInProgress = false;
            IsConfirmed = false;
            // The field is cleared without notification because Progress is assigned with
            // notification at the end of this method.
            _progress = 0;
            Status = string.Empty;

            // if user has changed the panel reset IsMigrated to false
            if (_wizardData.Configuration.MigratedSerialNumber != _wizardData.WSConfig.SysInfo.serialNumber)
            {
                IsMigrated = false;
            }

            // A panel that is already migrated shows a full bar on entry, for example
            // PROGRESSBARMAX rather than 0.
            Progress = IsMigrated ? Conversion.PROGRESSBARMAX : 0;
        }

        private void OnNavigateConvertPanel()
        {
            IsConversionInProgress = true;
            // Navigation stays locked until the dispatcher callback below re-enables it.
            CanNavigateNext = false;
            CanNavigatePrevious = false;
            Status = string.Empty;

            new Thread(() =>
            {
                ConversionReport report;
                // The status callback prefixes each message, so a value v is shown as
                // StringResources.Status, a space, then v. The report comes back through the out
                // parameter whether or not res is true.
                bool res = Conversion.UpgradeToNGP(_wizardData.WSConfig.IP, _wizardData.WSConfig.SysInfo.serialNumber, _wizardData.WSConfig.SysInfo.revision, value => Progress = value, value => Status = StringResources.Status + " " + value, out report, _wizardData.Username, _wizardData.Password, _serviceClient);                
                _reportFile = CreateReportFile(report);

                // Everything that touches commands, navigation, the saved configuration or message
                // boxes is marshalled back to the UI thread; the result is passed in as succeeded.
                Application.Current.Dispatcher.BeginInvoke(new Action<bool>(succeeded =>
                {
                    IsConversionInProgress = false;
                    CanNavigateNext = true;
                    CanNavigatePrevious = true;
                    IsMigrated = succeeded;
                    // The serial number is recorded even after a failure. On the next visit
                    // IsMigrated is then kept as saved (false) rather than reset by the serial
                    // check.
                    _wizardData.Configuration.MigratedSerialNumber = _wizardData.WSConfig.SysInfo.serialNumber;

                    SaveConfig();

                    if (succeeded)
                    {
                        ShowResult(StringResources.ConversionSuccessful);
                    }                    
                    else
                    {
                        ShowResult(StringResources.ConversionFailed);
                    }
                }), res);
            }){IsBackground = true}.Start();
        }

        private void OnNavigateViewReport()
        {
            Process.Start(_reportFile);
        }       

        private static string CreateReportFile(ConversionReport report)
        {
            // The report has a fixed name in the user's Personal folder, so each conversion
            // replaces the previous report.
            string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal) +
                          @"\truportal_report.txt";

            report.SaveReport(path);

            return path;
        }

        public static void ShowResult(string result)
        {
            MessageBox.Show(Application.Current.MainWindow, result);
        }

        public override void OnExit()
        {
            // The configuration is not saved while a conversion is running; the worker's
            // completion callback saves it instead.
            if (!IsConversionInProgress)
            {
                SaveConfig();
            }
        }

        public override bool OnNavigatePrevious()
        {
            SaveConfig();
            return true;
        }

        public override bool OnNavigateNext()
        {
            // If the panel is not migrated, the user must answer Yes before the wizard moves on;
            // any other answer keeps them on this page.
            if (!IsMigrated)
            {
                if (MessageBox.Show(Application.Current.MainWindow, StringResources.ExitTruPortalReflashingNotFinishedQuestion, StringResources.Warning, MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                {
                    return false;
                }
            }
            
            SaveConfig();
            return true;
        }

        public override bool OnClosing()
        {
            // Closing is refused while a conversion is running, which is why Previous and Next are
            // also disabled then.
            if (IsConversionInProgress)
            {
                MessageBox.Show(Application.Current.MainWindow, StringResources.CantCloseApp, StringResources.Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            return true;
        }
        
        private void SaveConfig()
        {
            try
            {
                _wizardData.Configuration.Save();
            }
            catch (Exception ex)
            {
                // A failed save does not stop navigation. It only shows the exception text next to
                // the cache warning.
                MessageBox.Show(Application.Current.MainWindow, StringResources.UnableToSaveConfigCache + ", error: " + ex, StringResources.Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }
    }    
}
