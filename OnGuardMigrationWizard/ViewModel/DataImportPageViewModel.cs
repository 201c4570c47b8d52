/*
 * Runs the wizard page that copies mapped cardholders and their badges into the target system on a
 * background worker, and can undo that by deleting them again in reverse order. Progress is one
 * shared index, CurrentCardholder: importing moves it up through
 * WizardData.OnGuardMappedCardholders and deleting moves it down. Both runs save the configuration
 * every ten persons, so OnEnterPage can rebuild the index from the saved imported-person records.
 * Commands are gated so that only one worker runs at a time, and the navigation and closing
 * handlers ask the user before leaving partial or failed work. Two value converters at the end
 * turn a field-mapping error bit mask into an icon path and a tooltip.
 */
using CommonUtilities.PanelConfig;
using GalaSoft.MvvmLight.Command;
using Microsoft.Win32;
using OnGuardMigrationWizard.Model;
using OnGuardMigrationWizard.Resources;
using OnGuardUtilities.FieldMapping;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using CommonWizard.ViewModel;

namespace OnGuardMigrationWizard.ViewModel
{
    public class DataImportPageViewModel : WizardPageViewModel
    {
        /// <summary>
        /// Starts true so the first OnEnterPage builds the cardholder list. It is set again when
        /// OGConfig changes, or when the user goes back after importing, so the list is rebuilt on
        /// the next entry.
        /// </summary>
        private bool _hasPanelConfigChanged;
        private BackgroundWorker _importWorker;
        private BackgroundWorker _deleteImportedWorker;
        public string _importButtonLabel;
        public string _deleteImportedButtonLabel;

        /// <summary>
        /// Index of the next cardholder to import. Every entry before it has been processed, so it
        /// also serves as the processed count.
        /// </summary>
        private int _currentCardholder;
        /// <summary>
        /// Value of CurrentCardholder when the current import or delete run began; TimeOfCompletion
        /// measures speed against it.
        /// </summary>
        private int _cardholderStart;
        private int _cardholdersNotProperlyImported;
        /// <summary>
        /// Always true here, so OnEnterPage leaves out cardholders that have no badge.
        /// </summary>
        private readonly bool _withBadgesOnly = true;
        private static readonly string _pathToLog = Environment.GetFolderPath(Environment.
            SpecialFolder.Personal) + @"\OnGuardMigrationWizardImport.log";
        /// <summary>
        /// Seconds since the current run started, counted up by a one-second timer inside each
        /// worker.
        /// </summary>
        private long _elapsedTime;

        /// <summary>
        /// Both workers support cancellation because the same command that starts a run also
        /// cancels it. The PropertyChanged subscription lets an OGConfig change invalidate the
        /// built list.
        /// </summary>
        public DataImportPageViewModel(MigrationWizardData wizardData)
        {
            WizardData = wizardData;

            _importWorker = new BackgroundWorker();
            _importWorker.DoWork += ImportWork;
            _importWorker.RunWorkerCompleted += ImportWorkCompleted;
            _importWorker.WorkerSupportsCancellation = true;


            _deleteImportedWorker = new BackgroundWorker();
            _deleteImportedWorker.DoWork += DeleteImportedWork;
            _deleteImportedWorker.RunWorkerCompleted += DeleteImportedWorkComplited;
            _deleteImportedWorker.WorkerSupportsCancellation = true;

            CurrentCardholder = 0;
            CardholdersNotProperlyImported = 0;
            ElapsedTime = 0;
            PageName = StringResources.DataImportPageTitle;
            ImportCommand = new RelayCommand(OnImport, CanImport);
            DeleteImportedCommand = new RelayCommand(OnDeleteImported, CanDeleteImported);
            ImportButtonLabel = StringResources.Import;
            DeleteImportedButtonLabel = StringResources.Delete;
            
            ViewLogCommand = new RelayCommand(OnViewLog, CanViewLog);
            ViewDataConduITLogCommand = new RelayCommand(OnViewDataConduITLog, CanViewDataConduITLog);
            

            _hasPanelConfigChanged = true;

            wizardData.PropertyChanged += WizardDataPropertyChanged;
        }

        public void WizardDataPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the OGConfig property matters; other changes leave the built list as it is.
            if (e.PropertyName.Equals("OGConfig"))
            {
                _hasPanelConfigChanged = true;
            }
        }

        public MigrationWizardData WizardData { get; protected set; }

        public RelayCommand ImportCommand { get; private set; }

        public RelayCommand DeleteImportedCommand { get; private set; }

        public RelayCommand ViewLogCommand { get; private set; }

        public RelayCommand ViewDataConduITLogCommand { get; private set; }

        public string ImportButtonLabel
        {
            get { return _importButtonLabel; }
            private set
            {
                _importButtonLabel = value;
                RaisePropertyChanged(() => ImportButtonLabel);
            }
        }

        public string DeleteImportedButtonLabel
        {
            get { return _deleteImportedButtonLabel; }
            private set
            {
                _deleteImportedButtonLabel = value;
                RaisePropertyChanged(() => DeleteImportedButtonLabel);
            }
        }

        /// <summary>
        /// Negative values are clamped to 0. Each change also notifies CardholdersProperlyImported,
        /// because that property is derived from this one.
        /// </summary>
        public int CurrentCardholder
        {
            get { return _currentCardholder; }
            set
            {
                _currentCardholder = value < 0 ? 0 : value;
                RaisePropertyChanged(() => CurrentCardholder);
                RaisePropertyChanged(() => CardholdersProperlyImported);
            }
        }

        public int CardholdersNotProperlyImported
        {
            get { return _cardholdersNotProperlyImported; }
            set
            {
                _cardholdersNotProperlyImported = value < 0 ? 0 : value;
                RaisePropertyChanged(() => CardholdersNotProperlyImported);
                RaisePropertyChanged(() => CardholdersProperlyImported);
            }
        }

        /// <summary>
        /// Derived, not stored: for example, 30 processed with 4 marked as errors gives 26.
        /// </summary>
        public int CardholdersProperlyImported
        {
            get { return _currentCardholder - _cardholdersNotProperlyImported; }
        }

        public long TimeOfCompletion
        {
            get
            {
                // Returns 0 until at least one cardholder has been processed in this run; the
                // count runs upward while importing and downward while deleting. This also keeps
                // the divisions below from dividing by zero.
                if (_deleteImportedWorker.IsBusy ? CurrentCardholder >= _cardholderStart : CurrentCardholder <= _cardholderStart)
                    return 0;
                int processed;
                if (!_deleteImportedWorker.IsBusy)
                {
                    // Import estimate: seconds per processed cardholder times the cardholders
                    // left. For example, if the run started at 10 and 20 were done in 40 s out of
                    // 100, then 40 / 20 * (100 - 30) = 140 s.
                    processed = CurrentCardholder - _cardholderStart;
                    return (long)((float)ElapsedTime / processed
                        * (WizardData.OnGuardMappedCardholders.Count - CurrentCardholder));
                }
                // Delete estimate: processed counts downward from the start, and _cardholderStart
                // - processed equals the current index, which is the number of persons left to
                // delete. For example, a run that started at 50 and is now at 30 after 40 s gives
                // 40 / 20 * 30 = 60 s.
                processed = _cardholderStart - CurrentCardholder;
                return (long)((float)ElapsedTime / processed
                        * (_cardholderStart - processed));
            }
        }

        /// <summary>
        /// Setting this also notifies TimeOfCompletion, so the estimate refreshes on every timer
        /// tick.
        /// </summary>
        public long ElapsedTime
        {
            get { return _elapsedTime; }
            set
            {
                _elapsedTime = value;
                RaisePropertyChanged(() => ElapsedTime);
                RaisePropertyChanged(() => TimeOfCompletion);
            }
        }

        /// <summary>
        /// Blocks moving on while either worker is running.
        /// </summary>
        public override bool CanNavigateNext
        {
            get { return !(_deleteImportedWorker.IsBusy || _importWorker.IsBusy); }
        }

        /// <summary>
        /// Opens the log in append mode for each message and closes it again. FileShare.Read lets
        /// the log be opened for viewing during a write. With timestamp set, the line is prefixed
        /// with the local time down to milliseconds.
        /// </summary>
        private void ImportLog(string message, bool timestamp = false)
        {
            using (StreamWriter sw = new StreamWriter(new FileStream(_pathToLog, FileMode.Append,
                FileAccess.Write, FileShare.Read)))
            {
                if (timestamp)
                    sw.Write(DateTime.Now.ToString("[ddd MMM dd yyyy HH:mm:ss:fff] "));
                sw.WriteLine(message);
            }
        }

        /// <summary>
        /// Used for the periodic saves during a run, where a failed save must not stop the worker;
        /// the next periodic or final save tries again.
        /// </summary>
        private void SaveConfigurationAndIgnoreErrors()
        {
            try { WizardData.Configuration.Save(); }
            catch { }
        }

        /// <summary>
        /// Translates source access levels through AccessLevelMap. A positive key yields the mapped
        /// target name, the CreateNewID key keeps the source level's own name, and any other key
        /// drops the level from the result.
        /// </summary>
        private List<string> MapAccessLevels(List<OGAccessLevel> accessLevels)
        {
            List<string> mapResult = new List<string>();
            foreach (var panelAccessLevel in accessLevels)
            {
                var mapAccessLevel = WizardData.MapSettings.AccessLevelMap
                    .GetValue((int)panelAccessLevel.ID);
                if (mapAccessLevel.Key > 0)
                    mapResult.Add(mapAccessLevel.Value);
                else if (mapAccessLevel.Key == MapSettings.CreateNewID)
                    mapResult.Add(panelAccessLevel.name);
            }
            return mapResult;
        }

        /// <summary>
        /// A single command toggles. When idle, it switches the label to Cancel, logs the start and
        /// launches the worker. When running, it only requests cancellation, which the loop checks
        /// before each cardholder.
        /// </summary>
        private void OnImport()
        {
            if (!_importWorker.IsBusy)
            {
                ImportButtonLabel = StringResources.Cancel;
                ImportLog(string.Format(StringResources.ImportStartedLog, DateTime.Now.ToString()));
                _importWorker.RunWorkerAsync();
            }
            else
                _importWorker.CancelAsync();
        }

        /// <summary>
        /// Enabled while no delete run is going and cardholders remain past the current index.
        /// </summary>
        private bool CanImport()
        {
            return !_deleteImportedWorker.IsBusy && CurrentCardholder < WizardData.OnGuardMappedCardholders.Count;
        }

        private void ImportWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            // Picture import stays off unless the configuration explicitly enables it.
            bool pictureImport = WizardData.Configuration.ImportPictures.GetValueOrDefault(false);

            ElapsedTime = 0;
            // The timer ticks on its own thread and adds one to ElapsedTime each second until it
            // is stopped at the end of the run.
            System.Timers.Timer timer = new System.Timers.Timer();
            timer.Interval = 1000;
            timer.Elapsed += (sr, ev) => ++ElapsedTime;
            timer.Start();
            _cardholderStart = CurrentCardholder;
            while (CurrentCardholder < WizardData.OnGuardMappedCardholders.Count)
            {
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    break;
                }
                var person = WizardData.OnGuardMappedCardholders[CurrentCardholder];
                // Cardholders that already carry a positive imported ID are skipped. They still
                // advance the index, and they still add to the error count if an earlier attempt
                // flagged them.
                if (person.ImportedID <= 0)
                {
                    // A person reaching this point is attempted from scratch, so any error flag
                    // from an earlier attempt is cleared first.
                    person.ImportedWithErrors = false;
                    try
                    {
                        // The date argument is always default DateTime, and the picture is passed
                        // only when picture import is enabled.
                        person.ImportedID = WizardData.OnGuardManager.AddPerson(
                            person.FirstName,
                            person.MiddleName,
                            person.LastName,
                            person.SSNO,
                            person.Address,
                            person.City,
                            person.State,
                            person.Zip,
                            person.Phone,
                            person.OfficePhone,
                            new DateTime(),
                            person.Email,
                            person.Title,
                            person.Department,
                            person.Division,
                            person.Location,
                            person.Building,
                            person.Floor,
                            person.Extension,
                            pictureImport ? person.Cardholder.picture : null);
                    }
                    catch
                    {
                        // A failed AddPerson is logged with the first and last name and flagged.
                        // The loop then carries on instead of stopping.
                        ImportLog(string.Format(StringResources.ImportPersonErrorLog,
                            person.Cardholder.GetTextField(OGTextFieldId.kFirstName) + " " +
                            person.Cardholder.GetTextField(OGTextFieldId.kLastName)), true);
                        person.ImportedWithErrors = true;
                    }
                    // Badges are added under the ID returned by AddPerson, and the person is
                    // recorded in ImportedPersons, the list that OnEnterPage later hands to
                    // CopyToList.
                    if (person.ImportedID >= 0)
                    {
                        foreach (var badge in person.Cardholder.badges)
                        {
                            try
                            {
                                // A missing or empty date string becomes default DateTime;
                                // otherwise the string is parsed with the current culture, and the
                                // end date is moved one second later. A parse failure ends up in
                                // the catch below, like any other badge error.
                                DateTime activeFrom = badge.activeFrom == null || badge.activeFrom.Length == 0 ?
                                    new DateTime() : DateTime.Parse(badge.activeFrom);
                                DateTime activeTo = badge.activeTo == null || badge.activeTo.Length == 0 ?
                                    new DateTime() : DateTime.Parse(badge.activeTo).AddSeconds(1);
                                WizardData.OnGuardManager.AddBadge(
                                    person.ImportedID,
                                    Convert.ToInt64(badge.cardNumber),
                                    (int)badge.issueCode,
                                    badge.pin,
                                    0,
                                    badge.extendedTimes,
                                    badge.apbExempt,
                                    activeFrom,
                                    activeTo,
                                    MapAccessLevels(badge.accessLevels).ToArray());
                            }
                            catch
                            {
                                // Each failing badge is logged with its card number and holder
                                // name. The person's other badges are still tried.
                                ImportLog(string.Format(StringResources.ImportBadgeErrorLog,
                                    badge.cardNumber,
                                    person.Cardholder.GetTextField(OGTextFieldId.kFirstName) + " " +
                                    person.Cardholder.GetTextField(OGTextFieldId.kLastName)), true);
                                person.ImportedWithErrors = true;
                            }
                        }

                        WizardData.Configuration.ImportedPersons.Add(person);
                    }
                }
                // The index advances for every person, whether imported, skipped or failed, so a
                // failed person is not retried in this run.
                CurrentCardholder++;
                if (person.ImportedWithErrors)
                {
                    CardholdersNotProperlyImported++;
                }
                // Saving on every tenth index keeps the saved records at most nine persons behind
                // the index during a run.
                if (CurrentCardholder % 10 == 0)
                    SaveConfigurationAndIgnoreErrors();
            }
            // Access levels are created only when the loop reached the end of the list. A
            // cancelled run skips this step, and the next run that finishes does it. The timer
            // stops and the configuration is saved even when adding a level fails.
            try
            {
                if (CurrentCardholder == WizardData.OnGuardMappedCardholders.Count)
                {
                    MapAccessLevels(WizardData.OGConfig.OG_AccLevels.Values.ToList())
                        .ForEach(x => WizardData.OnGuardManager.AddAccessLevel(x));
                }
            }
            finally
            {
                timer.Stop();
                SaveConfigurationAndIgnoreErrors();
            }
        }

        /// <summary>
        /// Logs whether the run was cancelled or finished, then the reached index against the total
        /// and both counts, and restores the button label. RaiseCanExecuteChanged re-evaluates
        /// CanImport, which turns false once the end of the list is reached.
        /// </summary>
        private void ImportWorkCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled)
                ImportLog(string.Format(StringResources.ImportCanceledLog, DateTime.Now.ToString())); 
            else
                ImportLog(string.Format(StringResources.ImportEndedLog, DateTime.Now.ToString()));
            ImportLog(StringResources.CurrentPersonLabel + " " + CurrentCardholder + "/" + WizardData.OnGuardMappedCardholders.Count);
            ImportLog(StringResources.PersonsProperlyImportedLabel + " " + CardholdersProperlyImported);
            ImportLog(StringResources.PersonsNotProperlyImportedLabel + " " + CardholdersNotProperlyImported);
            ImportButtonLabel = StringResources.Import;
            ImportCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Same toggle as OnImport: it starts the delete worker when idle and requests cancellation
        /// when it is running.
        /// </summary>
        private void OnDeleteImported()
        {
            if (!_deleteImportedWorker.IsBusy)
            {
                DeleteImportedButtonLabel = StringResources.Cancel;
                ImportLog(string.Format(StringResources.DeleteImportedStartedLog, DateTime.Now.ToString()));
                _deleteImportedWorker.RunWorkerAsync();
            }
            else
                _deleteImportedWorker.CancelAsync();
        }

        /// <summary>
        /// Enabled while no import runs and at least one cardholder has been processed.
        /// </summary>
        private bool CanDeleteImported()
        {
            return !_importWorker.IsBusy && CurrentCardholder > 0;
        }

        /// <summary>
        /// Moves the index down from where import stopped, so persons are removed in reverse import
        /// order.
        /// </summary>
        private void DeleteImportedWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            ElapsedTime = 0;
            System.Timers.Timer timer = new System.Timers.Timer();
            timer.Interval = 1000;
            timer.Elapsed += (sr, ev) => ++ElapsedTime;
            timer.Start();
            _cardholderStart = CurrentCardholder;
            while (CurrentCardholder > 0)
            {
                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    break;
                }
                // Pre-decrement: the index points one past the last processed person, so the
                // person removed is the one just below it.
                var person = WizardData.OnGuardMappedCardholders[--CurrentCardholder];
                try
                {
                    // A failed delete is ignored; the person is still removed from the records and
                    // reset, so one failure does not stop the run.
                    WizardData.OnGuardManager.API.DeletePerson(person.ImportedID);
                }
                catch
                {}
                // Records are keyed by cardholder ID, with 0 used when the ID is null.
                WizardData.Configuration.ImportedPersons.Remove(person.Cardholder.ID.GetValueOrDefault());
                // -1 marks the person as not imported, so a later import run attempts it again.
                person.ImportedID = -1;
                // The error count shrinks along with the index, keeping
                // CardholdersProperlyImported consistent.
                if (person.ImportedWithErrors)
                {
                    CardholdersNotProperlyImported--;
                }
                if (CurrentCardholder % 10 == 0)
                    SaveConfigurationAndIgnoreErrors();
            }
            // Stops the tick counter and makes a final save whether the loop finished or was
            // cancelled.
            timer.Stop();
            SaveConfigurationAndIgnoreErrors();
        }

        /// <summary>
        /// Logs the outcome, the index and the error count, then resets the label.
        /// RaiseCanExecuteChanged re-evaluates CanDeleteImported, which turns false once the index
        /// is 0.
        /// </summary>
        private void DeleteImportedWorkComplited(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled)
                ImportLog(string.Format(StringResources.DeleteImportedCanceledLog, DateTime.Now.ToString()));
            else
                ImportLog(string.Format(StringResources.DeleteImportedEndedLog, DateTime.Now.ToString()));
            ImportLog(StringResources.CurrentPersonLabel + " " + CurrentCardholder + "/" + WizardData.OnGuardMappedCardholders.Count);
            ImportLog(StringResources.PersonsNotProperlyImportedLabel + " " + CardholdersNotProperlyImported);
            DeleteImportedButtonLabel = StringResources.Delete;
            DeleteImportedCommand.RaiseCanExecuteChanged();
        }

        private void OnViewLog()
        {
            // Opens the import log with whatever program the shell associates with its file type.
            Process.Start(_pathToLog);
        }

        private bool CanViewLog()
        {
            // Offered only when both workers are idle and something has been processed.
            return !_importWorker.IsBusy && !_deleteImportedWorker.IsBusy && CurrentCardholder > 0;
        }

        /// <summary>
        /// Candidate log paths, in order: the DebugFile value from the registry key, if either the
        /// native or the 32-bit-view key exists, then the system32 and SysWOW64 WMI log folders
        /// under the Windows directory. The first path that exists is opened; if none exists,
        /// nothing happens.
        /// </summary>
        private void OnViewDataConduITLog()
        {
            string windowsDir = Environment.GetEnvironmentVariable("windir");
            List<string> logFilesPossibleLocations = new List<string>()
            {
                windowsDir + @"\system32\wbem\logs" + @"\DataConduIT.log",
                windowsDir + @"\SysWOW64\wbem\Logs" + @"\DataConduIT.log"
            };
            RegistryKey regKey;
            if ((regKey = Registry.LocalMachine.OpenSubKey(@"Software\Lenel\OnGuard\DataConduIT")) != null ||
                (regKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\Lenel\OnGuard\DataConduIT")) != null)
            {
                logFilesPossibleLocations.Insert(0, (string)regKey.GetValue("DebugFile"));
            }
            foreach (var path in logFilesPossibleLocations)
            {
                if (File.Exists(path))
                {
                    Process.Start(path);
                    break;
                }
            }
        }

        private bool CanViewDataConduITLog()
        {
            // Offered only after at least one person has failed.
            return CardholdersNotProperlyImported > 0;
        }

        #region NavigationAndPageMessages
        /// <summary>
        /// Rebuilds the list only when flagged. Badge-holding cardholders from OGConfig are wrapped
        /// with the field map, the list is passed to ImportedPersons.CopyToList, and the index is
        /// set to the length of the leading run of persons with a positive imported ID. For
        /// example, IDs 12, 15, 0, 20 give an index of 2; the fourth person is then skipped when
        /// import reaches it.
        /// </summary>
        public override void OnEnterPage()
        {
            if (_hasPanelConfigChanged)
            {
                _hasPanelConfigChanged = false;
                List<OnGuardMappedCardholder> persons = new List<OnGuardMappedCardholder>();
                foreach (var person in WizardData.OGConfig.OG_Cardholders)
                {
                    if (_withBadgesOnly && person.Value.badges.Count <= 0)
                        continue;
                    persons.Add(new OnGuardMappedCardholder(person.Key, person.Value, WizardData.MapSettings.FieldMap));
                }
                WizardData.Configuration.ImportedPersons.CopyToList(persons);

                int currentCardholder = 0;
                int cardholdersNotProperlyImported = 0;
                foreach (var person in persons)
                {
                    // Counting stops at the first person without an imported ID, because import
                    // proceeds strictly in list order.
                    if (person.ImportedID <= 0)
                        break;
                    ++currentCardholder;
                    if (person.ImportedWithErrors)
                        ++cardholdersNotProperlyImported;
                }
                WizardData.OnGuardMappedCardholders = persons;
                CurrentCardholder = currentCardholder;
                CardholdersNotProperlyImported = cardholdersNotProperlyImported;
            }
        }

        /// <summary>
        /// Answering Yes clears the imported-person records before the save, so a later session
        /// starts with no recorded progress; No keeps them. A failed save is reported but does not
        /// block closing, and the result comes from the base class.
        /// </summary>
        public override bool OnClosing()
        {
            if (MessageBox.Show(Application.Current.MainWindow, StringResources.ExitDataImportPageQuestion,
                StringResources.Warning, MessageBoxButton.YesNo, MessageBoxImage.Question)
                == MessageBoxResult.Yes)
            {
                WizardData.Configuration.ImportedPersons.Persons.Clear();
            }
            try { WizardData.Configuration.Save(); }
            catch
            {
                MessageBox.Show(Application.Current.MainWindow, StringResources.UnableToSaveConfigCache,
                    StringResources.Warning, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            return base.OnClosing();
        }

        /// <summary>
        /// Going back after any progress needs confirmation. On Yes, the records are cleared and
        /// saved, and the flag forces the list to be rebuilt on re-entry. Persons already added to
        /// the target are not deleted here.
        /// </summary>
        public override bool OnNavigatePrevious()
        {
            if (CurrentCardholder > 0)
            {
                if (MessageBox.Show(Application.Current.MainWindow, StringResources.MoveBackFromDataImportPageQuestion,
                    StringResources.Warning, MessageBoxButton.YesNo, MessageBoxImage.Question)
                    != MessageBoxResult.Yes)
                    return false;

                _hasPanelConfigChanged = true;
                WizardData.Configuration.ImportedPersons.Persons.Clear();
                SaveConfigurationAndIgnoreErrors();
            }
            return true;
        }

        /// <summary>
        /// Asks before moving on if cardholders remain, or if all are done but some failed;
        /// declining keeps the user on the page. After that it saves, warning on failure but still
        /// allowing navigation.
        /// </summary>
        public override bool OnNavigateNext()
        {
            if (CurrentCardholder < WizardData.OnGuardMappedCardholders.Count)
            {
                if (MessageBox.Show(Application.Current.MainWindow, StringResources.DataImportNotComplitedQuestion,
                    StringResources.Warning, MessageBoxButton.YesNo, MessageBoxImage.Question)
                    != MessageBoxResult.Yes)
                    return false;
            }
            else if (CardholdersNotProperlyImported > 0 &&
                    MessageBox.Show(Application.Current.MainWindow, StringResources.DataImportComplitedWithErrorsQuestion,
                        StringResources.Warning, MessageBoxButton.YesNo, MessageBoxImage.Question)
                    != MessageBoxResult.Yes)
                return false;
            try { WizardData.Configuration.Save(); }
            catch
            {
                MessageBox.Show(Application.Current.MainWindow, StringResources.UnableToSaveConfigCache,
                    StringResources.Warning, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            return true;
        }
        #endregion
    }

    /// <summary>
    /// Maps a field-mapping error mask to an icon path. 0 gives an empty string, any value above 7
    /// or with bit 0x1 set gives the alarm icon, and the remaining values 2, 4 and 6 give the alert
    /// icon. For example, 3 yields the alarm icon and 6 the alert icon. The value must be a boxed
    /// uint, or the cast throws.
    /// </summary>
    public class ErrorCodeToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            uint errorCode = (uint)value;
            if (errorCode == 0)
                return "";
            else if (errorCode > 7 || (errorCode & 0x1) > 0)
                return "pack://application:,,,/CommonUtilities;component/Images/alarm_small.png";
            return "pack://application:,,,/CommonUtilities;component/Images/alert_small.png";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Conversion is one-way; nothing is written back to the source.
            return null;
        }
    }

    /// <summary>
    /// Builds the tooltip by joining, with line breaks, one resource message for each set bit among
    /// 0x1, 0x2 and 0x4. Other bits add nothing, and 0 gives an empty string. For example, 5 yields
    /// the not-unique and length-exceeded messages on two lines.
    /// </summary>
    public class ErrorCodeToImageTooltipConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            uint errorCode = (uint)value;
            string tooltip = "";
            if ((errorCode & 0x1) > 0)
                tooltip += (tooltip.Length > 0 ? "\r\n" : "") + StringResources.FieldMappingErrorNotUnique;
            if ((errorCode & 0x2) > 0)
                tooltip += (tooltip.Length > 0 ? "\r\n" : "") + StringResources.FieldMappingErrorNotConvertable;
            if ((errorCode & 0x4) > 0)
                tooltip += (tooltip.Length > 0 ? "\r\n" : "") + StringResources.FieldMappingErrorLengthExceeded;
            return tooltip;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way as well; the tooltip never converts back.
            return null;
        }
    }
}
