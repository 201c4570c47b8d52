/*
 * Drives a wizard page that lists the IPSDCU boards found in the shared wizard data, lets the user
 * check and confirm them, and upgrades the checked ones on background threads. Entering the page
 * loads or creates the configuration and syncs its panel list in place against the IO board
 * dictionary, matching by serial number. The convert command starts a coordinator thread that runs
 * at most four panel upgrades at once. Each panel counts down its own timer on the UI dispatcher
 * and may write a report whose path is kept in the configuration. While a conversion runs,
 * navigation, closing and saving on exit are held back; the coordinator saves the configuration
 * and re-enables them once all panel threads end.
 */
using CommonWizard.ViewModel;
using GalaSoft.MvvmLight.Command;
using OnGuardMigrationWizard.Model;
using OnGuardMigrationWizard.Resources;
using OnGuardMigrationWizard.Utilities.Conversion;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using CommonUtilities.AcsWebservices;

namespace OnGuardMigrationWizard.ViewModel
{
    public class IPSDCUConversionPageViewModel : WizardPageViewModel
    {
        /// <summary>
        /// Device type code that RefreshIPSDCUList uses, in both its add pass and its removal pass,
        /// to pick IPSDCU boards out of the IO board dictionary.
        /// </summary>
        private const int IpsdcuDeviceType = 73;

        /// <summary>
        /// Shared wizard state. The page reads its configuration, panel list and IO boards from
        /// here and writes the report path back into the configuration.
        /// </summary>
        private readonly MigrationWizardData _wizardData;
        private ObservableCollection<IPSDCUData> _ipsdcuList;
        private bool _isConversionInProgress;
        private bool _isIPSDCUListEnabled;
        private bool _isConfirmed;

        /// <summary>
        /// Part of the convert command's can-execute check. It is reset to false on every page
        /// entry, so each conversion needs a fresh confirmation.
        /// </summary>
        public bool IsConfirmed
        {
            get
            {
                return _isConfirmed;
            }
            set
            {
                _isConfirmed = value;
                RaisePropertyChanged("IsConfirmed");
            }
        }
        #region Fileds
        /// <summary>
        /// Gets the IpsdcuList property.  
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public ObservableCollection<IPSDCUData> IpsdcuList
        {
            get
            {
                return _ipsdcuList;
            }
            set
            {
                _ipsdcuList = value;
                RaisePropertyChanged("IpsdcuList");
            }
        }

        public RelayCommand ConvertPanelsButtonCommand { get; private set; }
        public RelayCommand ViewReportButtonCommand { get; private set; }

        /// <summary>
        /// The setter refreshes both commands and locks or unlocks the panel list, but raises no
        /// PropertyChanged of its own. The coordinator thread sets it back through the dispatcher
        /// because the commands belong to the UI.
        /// </summary>
        public bool IsConversionInProgress
        {
            get
            {
                return _isConversionInProgress;
            }
            set
            {
                _isConversionInProgress = value;
                ViewReportButtonCommand.RaiseCanExecuteChanged();
                ConvertPanelsButtonCommand.RaiseCanExecuteChanged();
                IsIPSDCUListEnabled = !value;
            }
        }

        public bool IsIPSDCUListEnabled
        {
            get { return _isIPSDCUListEnabled; }
            set
            {
                _isIPSDCUListEnabled = value;
                RaisePropertyChanged("IsIPSDCUListEnabled");
            }
        }

        /// <summary>
        /// Stored in the shared configuration, not in this view model. It reads null while no
        /// configuration exists, which keeps the view report command disabled.
        /// </summary>
        private string ReportFile
        {
            get
            {
                if (_wizardData != null && _wizardData.Configuration != null)
                {
                    return _wizardData.Configuration.IPSDCUReportFile;
                }
                return null;
            }
            set
            {
                if (_wizardData != null && _wizardData.Configuration != null)
                {
                    _wizardData.Configuration.IPSDCUReportFile = value;
                }
                // Set by the panels' threads: the button hears the change on the UI thread.
                Application.Current.Dispatcher.BeginInvoke(new Action(ViewReportButtonCommand.RaiseCanExecuteChanged));
            }
        }
        #endregion


        public IPSDCUConversionPageViewModel(MigrationWizardData wizardData)
        {
            PageName = StringResources.IPSDCUConversionPage;
            _wizardData = wizardData;
            // Convert needs confirmation, no running conversion and at least one checked panel.
            // View report needs no running conversion and a recorded report path.
            ConvertPanelsButtonCommand = new RelayCommand(OnNavigateConvertPanels, () => IsConfirmed &&
                                                                                         (!_isConversionInProgress) &&
                                                                                         IsAnyIPSDCUSelected());
            ViewReportButtonCommand = new RelayCommand(OnNavigateViewReport, () => !_isConversionInProgress && ReportFile != null);
        }

        public override void OnEnterPage()
        {
            // Any failure to load the saved configuration falls back to a new Configuration
            // instead of blocking the page.
            if (_wizardData.Configuration == null)
            {
                Configuration configuration;
                try
                {
                    configuration = Configuration.Load();
                }
                catch
                {
                    configuration = new Configuration();
                }
                _wizardData.Configuration = configuration;
            }
            IsConversionInProgress = false;
            IsConfirmed = false;
            // Syncs the configuration's list in place. Panels kept from an earlier run keep their
            // checked, status and migrated values; only their names are refreshed.
            RefreshIPSDCUList(_wizardData.WSConfig.IOBrdDict,_wizardData.Configuration.IpsdcuList);
            // The handler is attached only when the list instance changes, so re-entering the page
            // with the same list does not subscribe it twice.
            if (!ReferenceEquals(IpsdcuList, _wizardData.Configuration.IpsdcuList))
            {
                IpsdcuList = _wizardData.Configuration.IpsdcuList;
                IpsdcuList.CollectionChanged += IpsdcuList_CollectionChanged;
            }
        }

        public override void OnExit()
        {
            // Skipped while a conversion runs, because the coordinator thread saves the
            // configuration once every panel thread ends.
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
            // Any unmigrated panel, checked or not, triggers the prompt. Any answer but Yes keeps
            // the user on the page and skips saving.
            if (IsAnyIPSDCUNotMigrated() &&
                MessageBox.Show(Application.Current.MainWindow,
                                StringResources.ExitIPSDCReflashingNotFinishedQuestion,
                                StringResources.Warning,
                                MessageBoxButton.YesNo,
                                MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return false;
            }
            SaveConfig();
            return true;
        }



        /// <summary>
        /// A new entry's address text is the resource text plus the board's position among IPSDCU
        /// boards in dictionary order. For example, with devTypes 73, 12, 73 the two matching
        /// boards get counters 1 and 2. First throws when no entry has the serial number, and that
        /// exception is what adds the new entry. An existing entry only gets its name updated.
        /// </summary>
        private static void RefreshIPSDCUList(Dictionary<int,IOBoard> IOboards, ICollection<IPSDCUData> collection)
        {
            int counter = 0;
            IPSDCUData existing;
            foreach (var ioBoard in IOboards)
            {
                if (ioBoard.Value.device.devType == IpsdcuDeviceType)
                {
                    counter++;
                    var ipsdcu = new IPSDCUData
                    {
                        IsChecked = true,
                        Name = ioBoard.Value.device.devName,
                        SerialNumber = ioBoard.Value.serialNumber , 
                        IPAddress = StringResources.IPAddress + " " + counter,
                        Status = StringResources.UpgradeNotStarted,
                        Timer = "---",
                        IsMigrated = false,
                    };
                    try
                    {
                        existing = collection.First(x => x.SerialNumber == ipsdcu.SerialNumber);
                        existing.Name = ipsdcu.Name;
                    }
                    catch
                    {
                        collection.Add(ipsdcu);
                    }
                }
            }
            // Iterates a copy so removing entries does not break the enumeration. An entry stays
            // if an IPSDCU board has its serial number.
            foreach (var ipsdcu in collection.ToList())
            {
                if (!IOboards.Any(x => x.Value.device.devType == IpsdcuDeviceType && x.Value.serialNumber == ipsdcu.SerialNumber))
                {
                    collection.Remove(ipsdcu);
                }
            }
        }


        #region Navigate

        private void OnNavigateConvertPanels()
        {
            //saved during navigation , must be disabled while convert in progress !
            IsConversionInProgress = true;
            CanNavigateNext = false;
            CanNavigatePrevious = false;
            var startThreadsForIpsdcus = new Thread(() =>
            {
                object reportLock = new object();
                // Computed once and shared by every panel thread.
                var hash = Conversion.GetChecksumFromArgs("-DD");
                // The count starts at 1 for the coordinator itself, so Wait cannot return while
                // panel threads are still being started. Each started panel thread adds one and
                // signals once when it is done.
                using (var thrCnt = new CountdownEvent(1))
                {
                    foreach (var ipsdcu in IpsdcuList)
                    {
                        // Unchecked and already migrated panels are skipped, so running the
                        // conversion again only retries what is left.
                        if (ipsdcu.IsChecked && ipsdcu.IsMigrated == false)
                        {
                            thrCnt.AddCount();
                            var thr = new Thread(() =>
                            {
                                // Each panel gets its own countdown timer. The timer is passed to
                                // the upgrade and mirrored into the panel's Timer text every
                                // second.
                                var timer = new ConversionTimer(TimeSpan.FromMinutes(15.5));
                                var timerUpdater = LaunchTimerUpdater(timer, (str) => ipsdcu.Timer = str);
                                var report = Conversion.UpgradeToDirecDoor(ipsdcu, hash, timer);
                                if (report != null)
                                {
                                    // Every report goes to the same fixed path, so the lock keeps
                                    // the writes from overlapping. ReportFile ends up pointing at
                                    // the report of the last panel that produced one.
                                    lock (reportLock)
                                    {
                                        // generate report - must be synchronized
                                        ReportFile = CreateReportFile(report);
                                    }
                                }
                                thrCnt.Signal();
                                ipsdcu.Timer = "---";
                                timerUpdater.Stop();
                            });
                            thr.IsBackground = true;
                            thr.Start();
                        }
                        
                        // The count is the coordinator's 1 plus the running panel threads, so
                        // waiting while it exceeds 4 caps concurrent upgrades at four. For
                        // example, with four panels running the count is 5, and the loop spins
                        // until one of them signals.
                        while (thrCnt.CurrentCount > 4)
                        {
                            Thread.Yield();
                        }
                    }
                    // Releases the coordinator's initial count, so Wait returns once the last
                    // panel thread signals.
                    thrCnt.Signal();
                    thrCnt.Wait();
                }

                SaveConfig();

                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    IsConversionInProgress = false;
                    CanNavigateNext = true;
                    CanNavigatePrevious = true;
                }));
            });
            startThreadsForIpsdcus.IsBackground = true;
            startThreadsForIpsdcus.Start();
        }

        /// <summary>
        /// Reachable only when a report path is set and no conversion is running, as the
        /// constructor's check requires.
        /// </summary>
        private void OnNavigateViewReport()
        {
            Process.Start(ReportFile);
        }
        #endregion


        #region Helper methods

        private bool IsAnyIPSDCUSelected()
        {
            // IpsdcuList is null until OnEnterPage assigns it, so the convert command stays
            // disabled before then.
            if (IpsdcuList == null)
            {
                return false;
            }
            var checkedPanels = from ipsdcu in IpsdcuList where ipsdcu.IsChecked select ipsdcu;
            return checkedPanels.Any();
        }
        
        /// <summary>
        /// Checks every panel, including unchecked ones; OnNavigateNext uses the result to decide
        /// whether to warn.
        /// </summary>
        private bool IsAnyIPSDCUNotMigrated()
        {
            if (IpsdcuList == null)
            {
                return false;
            }
            var notMigratedPanels = from ipsdcu in IpsdcuList
                                    where !ipsdcu.IsMigrated
                                    select ipsdcu;
            return notMigratedPanels.Any();
        }

        /// <summary>
        /// Fires on adds and removals only. Toggling a panel's IsChecked does not change the
        /// collection, so it does not reach this handler.
        /// </summary>
        private void IpsdcuList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ConvertPanelsButtonCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Uses a fixed file name in the user's Personal folder, so every call targets the same
        /// path.
        /// </summary>
        private static string CreateReportFile(ConversionReport report)
        {
            string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\" + "ipsdcu_report.txt";
            report.SaveReport(path);
            return path;
        }

        /// <summary>
        /// Save failures are shown with the exception text and not rethrown, so navigation still
        /// proceeds. The message is shown on the UI thread, since the conversion saves from its
        /// own thread.
        /// </summary>
        private void SaveConfig()
        {
            try
            {
                _wizardData.Configuration.Save();
            }
            catch (Exception ex)
            {
                // Invoke waits until the message box is closed. When SaveConfig runs on the
                // conversion thread, the UI reset waits until the user dismisses the box.
                Application.Current.Dispatcher.Invoke(new Action(() => MessageBox.Show(Application.Current.MainWindow,
                    StringResources.UnableToSaveConfigCache + ", error: " + ex,
                    StringResources.Warning,
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning)));
            }
        }

        public override bool OnClosing()
        {
            // Returning false refuses the close request while panel threads are still running.
            if (IsConversionInProgress)
            {
                MessageBox.Show(Application.Current.MainWindow,
                                    StringResources.CantCloseApp,
                                    StringResources.Warning,
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Warning);
                return false;
            }
            return true;
        }




        /// <summary>
        /// Calls the provided method with a timer updated every second
        /// </summary>
        /// <param name="timer">The timer to be used</param>
        /// <param name="PrintTime">A method to Print the time :D</param>
        /// <returns>The DispatcherTimer that must be stop after finish using timer</returns>
        private static DispatcherTimer LaunchTimerUpdater(ConversionTimer timer, Action<string> PrintTime)
        {
            // Prints right away, so the panel shows the starting value before the first one-second
            // tick.
            PrintTime(timer.ToString("mm\\:ss"));

            DispatcherTimer timerUpdater = null;
            // timerUpdater is declared first so the tick handler can stop its own timer. The
            // handler runs on the application's dispatcher, so PrintTime sets the panel text on
            // the UI thread.
            timerUpdater = new DispatcherTimer(new TimeSpan(0, 0, 1), DispatcherPriority.Normal, (sender, e) =>
            {
                PrintTime(timer.ToString("mm\\:ss"));
                // The value is printed before the zero check, so the zero value is shown before
                // the timer stops. The decrement still runs once on that last tick.
                if (timer.IsZero())
                {
                    timerUpdater.Stop();
                }
                timer.Add(-1000);
            }, Application.Current.Dispatcher);
            timerUpdater.Start();
            return timerUpdater;
        }
        #endregion
    }




}
