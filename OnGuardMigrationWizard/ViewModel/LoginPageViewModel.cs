/*
 * Drives the wizard's login page. It fetches a panel configuration over the web service, or
 * reloads the copy cached in a file under the user's Personal folder, and builds the matching OG
 * tree from it. It then checks the OG branch and connection, and only then publishes the results
 * into the shared MigrationWizardData. All the work runs on a BackgroundWorker: doDownload reports
 * any failure as a message string in e.Result, and completedDownload stops the animation, shows
 * that message and re-enables navigation whenever some configuration, new or previous, is held.
 * OnEnterPage starts a cache-only load, while the login command starts a full download or cancels
 * the running one.
 */
namespace OnGuardMigrationWizard.ViewModel
{
    using CommonUtilities.Interfaces;
    using CommonUtilities.MockClasses;
    using CommonUtilities.PanelConfig;
    using CommonUtilities.ProgressImage;
    using CommonUtilities.WebService;
    using CommonWizard.ViewModel;
    using GalaSoft.MvvmLight.Command;
    using Microsoft.Win32;
    using OnGuardMigrationWizard.Model;
    using OnGuardMigrationWizard.Resources;
    using OnGuardUtilities.API;
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Reflection;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Page to log into GlobalD to get the panel configuration, and into ALL the panels to get the configuration (this is not done here, but only read here)
    /// </summary>
    public class LoginPageViewModel : WizardPageViewModel
    {
        /// <summary>
        /// Shared wizard state: the worker writes its results into it, and the settings page reads
        /// the manager and configuration from it.
        /// </summary>
        private MigrationWizardData _wizardData;
        private IWebService _serviceClient;

        private string _progressString;
        // Wait Animation
        private bool _downloadStarted;
        /// <summary>
        /// One worker is reused for every load. The bool argument passed to RunWorkerAsync chooses
        /// a fresh download (true) or a cache read (false), and cancellation is polled through the
        /// CancelHandler delegates set in doDownload.
        /// </summary>
        private BackgroundWorker _downloader;
        private GifAnimation _gifAnimation;

        /// <summary>
        /// Image that the GIF animation is attached to in the constructor; the animation is started
        /// before each run and stopped in completedDownload.
        /// </summary>
        public Image ProgressImage
        {
            get;
            private set;
        }

        public RelayCommand LoginButtonCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Initializes a new instance of the LoginPageViewModel class.
        /// </summary>
        /// <param name="wizardData"></param>
        public LoginPageViewModel(MigrationWizardData wizardData, IWebService serviceClient)

        {
            this._wizardData = wizardData;
            this._serviceClient = serviceClient;
            this._downloadStarted = false;
            this._downloader = new BackgroundWorker();
            this._downloader.DoWork += this.doDownload;
            this._downloader.RunWorkerCompleted += this.completedDownload;
            this._downloader.WorkerSupportsCancellation = true;
            this.ProgressImage = new Image();
            this._gifAnimation = new GifAnimation();

            this._gifAnimation.SetImage(this.ProgressImage);
            this.DownloadProgress = string.Empty;
            this.PageName = OnGuardMigrationWizard.Resources.StringResources.LoginPageTitle;
            this.LoginButtonCommand = new RelayCommand(this.OnLogin, this.CanLogin);
        }

        /// <summary>
        /// Path of the cache file. The serialized WSPanelConfig is written here right after a panel
        /// download succeeds, even if the later OG steps fail, and it is read back on a cache-only
        /// load.
        /// </summary>
        private string WSConfigImagePath()
        {
            return System.Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\tp.data";
        }

        /// <summary>
        /// progress of the downloading, sent back to the user
        /// </summary>
        public string DownloadProgress
        {
            get
            {
                return this._progressString;
            }

            set
            {
                this._progressString = value;
                this.RaisePropertyChanged(() => this.DownloadProgress);
            }
        }

        public MigrationWizardData WizardData
        {
            get
            {
                return this._wizardData;
            }
        }

        /// <summary>
        /// Private flag for a running load. Its setter also refreshes LoginLabel and
        /// CanNavigateNext, so the button shows Cancel and Next is re-evaluated at both the start
        /// and the end of each run.
        /// </summary>
        private bool DownloadStarted
        {
            get
            {
                return this._downloadStarted;
            }

            set
            {
                this._downloadStarted = value;

                this.RaisePropertyChanged(() => this.DownloadStarted);
                this.RaisePropertyChanged(() => this.LoginLabel);
                this.RaisePropertyChanged(() => this.CanNavigateNext); //CanLogin does not call this because we don't want to keep rechecking while it's downloading
            }
        }

        /// <summary>
        /// can only go to next page when the panel data has been loaded into the wizard data 
        /// </summary>
        public override bool CanNavigateNext
        {
            get
            {
                // ConfigLoaded is cleared when a run starts and set again in completedDownload
                // whenever a configuration is held.
                return this.WizardData.ConfigLoaded;

            }
        }

        /// <summary>
        /// not needed, all done in the download. Here simply as a safeguard - shouldn't be able to reach this status and complete()
        /// </summary>
        /// <returns></returns>
        public override bool OnNavigateNext()
        {
            return this.WizardData.ConfigLoaded;
        }


        /// <summary>
        /// Runs a cache-only load whenever the page is entered and no configuration has been
        /// published yet. A missing cache file ends quietly, with nothing loaded and no message.
        /// </summary>
        public override void OnEnterPage()
        {
            if (this.WizardData.WSConfig == null)
            {
                this.StartWaitAnimation();
                this._downloader.RunWorkerAsync(false);
            }
        }

        //Property for the label of the "Login" button. Heeds to the status of the login download. 
        public string LoginLabel
        {
            get
            {
                // Cancel while a load runs, Login before any configuration is loaded, and Reload
                // afterwards.
                if (this.DownloadStarted)
                {
                    return OnGuardMigrationWizard.Resources.StringResources.Cancel;
                }
                else
                {
                    if (!this.CanNavigateNext)
                    {
                        return OnGuardMigrationWizard.Resources.StringResources.Login;
                    }
                    else
                    {
                        return OnGuardMigrationWizard.Resources.StringResources.Reload;
                    }
                }
            }
        }

        /// <summary>
        /// One button serves both actions. During a load it only requests cancellation, which the
        /// worker notices through its CancelHandler delegates. Otherwise, if a configuration is
        /// already loaded, the user must confirm before a full download replaces it.
        /// </summary>
        public void OnLogin()
        {
            if (this.DownloadStarted)
            {
                this._downloader.CancelAsync();
            }
            else
            {
                if (this.WizardData.WSConfig != null)
                {
                    if (MessageBox.Show(Application.Current.MainWindow, OnGuardMigrationWizard.Resources.StringResources.ValidConfLoaded, OnGuardMigrationWizard.Resources.StringResources.Warning, MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                    {
                        return;
                    }
                }

                this.StartWaitAnimation();
                this._downloader.RunWorkerAsync(true);  // performs a download of the WS and the OGbjects too
            }
        }

        /// <summary>
        /// can only login when the IP address is not empty
        /// </summary>
        public bool CanLogin()
        {
            // Needs a non-empty IP address. During a load the button, then labelled Cancel, is
            // disabled once cancellation is pending, so it cannot be pressed again until the
            // worker finishes.
            return this.WizardData.IpAddress != null && this.WizardData.IpAddress.Length > 0 && (!this.DownloadStarted || !this._downloader.CancellationPending);
        }

        private void StartWaitAnimation()
        {
            this._gifAnimation.Start();
        }

        private void StopWaitAnimation()
        {
            this._gifAnimation.Stop();
        }

        // Called when the backgroundWorker starts.
        private void doDownload(object sender, DoWorkEventArgs e)
        {
            // The sender is the worker itself; the cancel delegates below poll its
            // CancellationPending flag.
            BackgroundWorker threadOwner = sender as BackgroundWorker;

            WSPanelConfig WSConfig = null;
            // The binder limits which types the formatter may create from the cached file.
            IFormatter formatter = new BinaryFormatter { Binder = new Model.Configuration.ConfigurationBinder() };
            // True for a fresh download from the panels, false for reading the cached file.
            bool downloadConfig = Convert.ToBoolean(e.Argument);

            Model.Configuration cfg;

            // A saved configuration that cannot be loaded is replaced by a fresh default one
            // instead of failing the run; cfg is published into WizardData only when the whole run
            // succeeds.
            try
            {
                cfg = Configuration.Load();
            }
            catch
            {
                cfg = new Model.Configuration();
            }

            // An empty result means there is nothing to show. Each failure path below replaces it
            // with a message and returns.
            e.Result = string.Empty;
            try
            {
                this._serviceClient.RethrowExceptions = true;

                // Set from the worker, so the Cancel label shows and Next stays blocked for the
                // whole run.
                this.DownloadStarted = true;
                this.WizardData.ConfigLoaded = false;

                if (downloadConfig)
                {
                    WSConfig = new WSPanelConfig(this._serviceClient, this.WizardData.IpAddress, this.WizardData.Username, this.WizardData.Password);
                    // Known progress codes map to fixed status texts; any other value is treated
                    // as a percentage and formatted into the downloading message.
                    WSConfig.ProgressHandler = (progress, str) =>
                    {
                        switch (progress)
                        {
                            case (int)BackgroundProcessable.ProgressCodes.ClearProgress:
                                this.DownloadProgress = string.Empty;
                                return;

                            case (int)BackgroundProcessable.ProgressCodes.OpeningPanel:
                                this.DownloadProgress = OnGuardMigrationWizard.Resources.StringResources.Progress_Opening;
                                return;

                            case (int)BackgroundProcessable.ProgressCodes.LoggingInPanel:
                                this.DownloadProgress = OnGuardMigrationWizard.Resources.StringResources.Progress_Logging;
                                return;

                            default:
                                this.DownloadProgress = string.Format(OnGuardMigrationWizard.Resources.StringResources.Progress_DownloadingPercent, progress);
                                return;
                        }
                    };

                    WSConfig.CancelHandler = () => { return threadOwner.CancellationPending; };

                    try
                    {
                        WSConfig.GetConfig(true);

                        // Get the version, checks to see if we support it.
                        Regex r = new Regex(@"^\d+\.\d+\.\d+");
                        // The revision must start with three dot-separated numbers. For example,
                        // 1.62.3-x matches 1.62.3, which compares above 1.60 (minor part 62
                        // against 60) and is kept as the trimmed revision. 1.6.0 has minor part 6
                        // and is rejected as unsupported. A revision without that prefix gives an
                        // empty match, so TryParse fails and the version is reported as unknown.
                        Match m = r.Match(WSConfig.SysInfo.revision);
                        Version ver = null;
                        if (!Version.TryParse(m.Value, out ver))
                        {
                            throw (new WSDownloadException(WSDownloadException.DL_Errors.WSUnknownVersionError));
                        }

                        var minVer = new Version("1.60");
                        if (ver.CompareTo(minVer) < 0)
                        {
                            throw (new WSDownloadException(WSDownloadException.DL_Errors.WSUnsupportedVersionError));
                        }

                        WSConfig.SysInfo.revision = m.Value;
                    }
                    catch (WSDownloadException x)
                    {
                        // Each listed download error becomes a user message. An error code not
                        // listed here leaves e.Result empty, so the run ends without any message.
                        switch (x.error)
                        {
                            case WSDownloadException.DL_Errors.WSCantOpenError:
                                e.Result = OnGuardMigrationWizard.Resources.StringResources.DLErr_UnableToOpenWS;
                                break;

                            case WSDownloadException.DL_Errors.WSLoginIncorrect:
                                e.Result = string.Format(OnGuardMigrationWizard.Resources.StringResources.DLErr_UnableToLoginAs, this.WizardData.Username);
                                break;

                            case WSDownloadException.DL_Errors.WSCantLoadError:
                                e.Result = OnGuardMigrationWizard.Resources.StringResources.DLErr_UnableToLoad;
                                break;

                            case WSDownloadException.DL_Errors.WSWsChanged:
                                e.Result = OnGuardMigrationWizard.Resources.StringResources.DLErr_ConfigChanged;
                                break;

                            case WSDownloadException.DL_Errors.WSUnsupportedVersionError:
                                e.Result = string.Format(OnGuardMigrationWizard.Resources.StringResources.VersionIncorrect, WSConfig.SysInfo.revision);
                                break;

                            case WSDownloadException.DL_Errors.WSUnknownVersionError:
                                e.Result = string.Format(OnGuardMigrationWizard.Resources.StringResources.VersionFormatIncorrect, WSConfig.SysInfo.revision);
                                break;
                        }

                        return;  // Get out of the thread!
                    }

                    // FileMode.Create overwrites any earlier cache, so the file holds the last
                    // panel configuration downloaded successfully.
                    using (FileStream fstream = new FileStream(this.WSConfigImagePath(), FileMode.Create))
                    {
                        formatter.Serialize(fstream, WSConfig);
                    }
                }
                else
                {
                    // Without a new download, read the configuration cached in the file.
                    try
                    {
                        // A missing folder or file leaves WSConfig null and the result empty, so
                        // the OG step below is skipped and the run ends silently. A
                        // TargetInvocationException during deserialization is reported as an
                        // unreadable cache.
                        using (FileStream fstreamWS = new FileStream(this.WSConfigImagePath(), FileMode.Open))
                        {
                            this.DownloadProgress = OnGuardMigrationWizard.Resources.StringResources.Progress_LoadingFromFile;
                            WSConfig = (WSPanelConfig)formatter.Deserialize(fstreamWS);
                        }

                        // The address and credentials restored from the cache are copied back to
                        // the wizard data, so the login fields show them.
                        this.WizardData.IpAddress = WSConfig.IP;
                        this.WizardData.Username = WSConfig.user;
                        this.WizardData.Password = WSConfig.pass;
                    }
                    catch (System.IO.DirectoryNotFoundException)
                    {
                        e.Result = string.Empty;
                    }
                    catch (System.IO.FileNotFoundException)
                    {
                        e.Result = string.Empty;
                    }
                    catch (TargetInvocationException)
                    {
                        e.Result = OnGuardMigrationWizard.Resources.StringResources.DLErr_UnableToLoadFromFile;
                        return;
                    }
                }

                // Now do the OG piece.
                OGPanelConfig OGPanels = new OGPanelConfig();
                // OG progress shows only the text part of each callback; the percentage is
                // ignored.
                OGPanels.ProgressHandler = (percent, str) => { this.DownloadProgress = string.Format(OnGuardMigrationWizard.Resources.StringResources.Progress_CreatingOGObjs, str); };
                OGPanels.CancelHandler = () => { return threadOwner.CancellationPending; };

                if (WSConfig != null)
                {
                    // When BuildOGTree returns false, nothing is published and e.Result stays
                    // empty, so the run ends with no message and any previous configuration stays
                    // in place.
                    if (OGPanels.BuildOGTree(WSConfig))
                    {
                        this.DownloadProgress = OnGuardMigrationWizard.Resources.StringResources.Progress_ConnectingOnGuard;

                        // connect to OG to make sure the branch is right
                        try
                        {
                            string elrevexVersion;
                            // The branch value is read from the 32-bit registry view. A missing
                            // key or value throws inside this try and, like any other failure
                            // here, is reported with the key-not-found message.
                            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                            using (RegistryKey rk = baseKey.OpenSubKey("SOFTWARE\\Elrevex\\Onguard"))
                            {
                                elrevexVersion = rk.GetValue("BranchCompatibility").ToString();
                            }
                            // An unsupported branch stops the run before anything is published.
                            if (!OGPanels.SetOGBranch(elrevexVersion))
                            {
                                e.Result = OnGuardMigrationWizard.Resources.StringResources.DLErr_OnGuardBranchUnsupported;
                                return;
                            }
                        }
                        catch
                        {
                            e.Result = OnGuardMigrationWizard.Resources.StringResources.DLErr_OnGuardKeyNotFound;
                            return;
                        }

                        OnGuardManager ogEngine;
                        try
                        {
                            // Any exception while building the manager is reported as a
                            // communication error and stops the run.
                            ogEngine = new OnGuardManager(new DataConduITAPI());
                        }
                        catch
                        {
                            e.Result = OnGuardMigrationWizard.Resources.StringResources.DLErr_OnGuardCommError;
                            return;
                        }

                        this.DownloadProgress = OnGuardMigrationWizard.Resources.StringResources.Progress_Loaded;
                        Thread.Sleep(200);
                        e.Result = string.Empty;

                        // Results are published only here, after every check has passed. A failed
                        // or cancelled run therefore leaves the previous WSConfig, OGConfig and
                        // manager in WizardData untouched.
                        this.WizardData.WSConfig = WSConfig; // Put this in there.
                        this.WizardData.OGConfig = OGPanels; // Put this in there.
                        this.WizardData.PreConfigReport = null;
                        this.WizardData.ConfigReport = null;

                        this.WizardData.Configuration = cfg;
                        this.WizardData.OnGuardManager = ogEngine;

                        // CleanupOnReload runs only after a fresh download, not after a cache
                        // read.
                        if (downloadConfig)
                        {
                            this.WizardData.CleanupOnReload();
                        }
                    }
                }
            }
            catch (BreakEx)
            {
                // A BreakEx is reported to completedDownload as a cancelled run rather than as an
                // error.
                e.Cancel = true;
            }
            catch (Exception x)
            {
                // Any other exception ends the run with its message. This includes a failure from
                // the panel download that is not a WSDownloadException.
                e.Result = string.Format(OnGuardMigrationWizard.Resources.StringResources.DLErr_Exception, x.Message);
                return;
            }
        }

        //Same thing for the OG objects part of the data download (displays remarks at the end of the OG objects download).
        private void completedDownload(object sender, RunWorkerCompletedEventArgs e)
        {
            string ConfLoadedStr = string.Empty;

            this.StopWaitAnimation();

            // When a previous configuration exists, each message shown below is followed, after
            // two line breaks, by a note that this configuration stays in use.
            if (this.WizardData.WSConfig != null)
            {
                ConfLoadedStr = "\r\r" + OnGuardMigrationWizard.Resources.StringResources.ReturningToPreviousConf;
            }

            // RunWorkerCompletedEventArgs.Result throws on a cancelled run, so the cancelled case
            // is handled first and Result is read only otherwise.
            if (e.Cancelled)
            {
                this.DownloadProgress = string.Format(OnGuardMigrationWizard.Resources.StringResources.ImportExportCanceled, OnGuardMigrationWizard.Resources.StringResources.Import);

                MessageBox.Show(Application.Current.MainWindow, OnGuardMigrationWizard.Resources.StringResources.DownloadCancelled + ConfLoadedStr, OnGuardMigrationWizard.Resources.StringResources.Information, MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                if (!string.IsNullOrEmpty(e.Result.ToString()))
                {
                    this.DownloadProgress = OnGuardMigrationWizard.Resources.StringResources.Progress_Error;
                    MessageBox.Show(Application.Current.MainWindow, e.Result.ToString() + ConfLoadedStr, OnGuardMigrationWizard.Resources.StringResources.Information, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }

            // Whatever WSConfig is now held, new or previous, counts as loaded: Next is enabled
            // and the login fields are refilled from it. With none held, ConfigLoaded stays false
            // from the start of the run.
            if (this.WizardData.WSConfig != null)
            {
                this.WizardData.ConfigLoaded = true;
                this.DownloadProgress = OnGuardMigrationWizard.Resources.StringResources.Progress_Loaded;

                this.WizardData.IpAddress = this.WizardData.WSConfig.IP;
                this.WizardData.Username = this.WizardData.WSConfig.user;
                this.WizardData.Password = this.WizardData.WSConfig.pass;
            }

            // Cleared last, so the label and CanNavigateNext are re-raised after ConfigLoaded has
            // its final value.
            this.DownloadStarted = false;

        }
    }
}
