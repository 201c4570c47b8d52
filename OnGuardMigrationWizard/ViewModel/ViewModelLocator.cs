/*
 * Registers the wizard's shared data, the web service client and every page view model in the
 * SimpleIoc default container, and exposes each of them through a property for the views.
 * SimpleIoc hands out one cached instance per type, so every page and the WizardData property see
 * the same MigrationWizardData. Constructor parameters, such as those of LoginPageViewModel, are
 * filled from these registrations. In design mode a mock web service replaces the real client.
 */
namespace OnGuardMigrationWizard.ViewModel
{
    using CommonUtilities.Interfaces;
    using CommonUtilities.MockClasses;
    using CommonUtilities.WebService;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Ioc;
    using CommonServiceLocator;
    using OnGuardMigrationWizard.Model;

    /// <summary>
    /// Lists all the VMs used in the UI
    /// </summary>
    public class ViewModelLocator
    {
        /// <summary>
        /// Initializes a new instance of the ViewModelLocator class.
        /// </summary>
        public ViewModelLocator()
        {
            // Must run before any GetInstance call, because the properties below resolve through
            // ServiceLocator.Current.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            SimpleIoc.Default.Register<MigrationWizardData>();

            // Chooses the IWebService implementation that LoginPageViewModel receives.
            if (ViewModelBase.IsInDesignModeStatic)
            {
                SimpleIoc.Default.Register<IWebService, MockWebService>();
            }
            else
            {
                SimpleIoc.Default.Register<IWebService, ElrevexClientWrapper>();
            }

            // SimpleIoc creates each instance on its first request, not at registration, so the
            // order of these calls does not affect resolution.
            SimpleIoc.Default.Register<LoginPageViewModel>();
            SimpleIoc.Default.Register<IntroPageViewModel>();
            SimpleIoc.Default.Register<SettingsPageViewModel>();
            SimpleIoc.Default.Register<AccessLevelMappingPageViewModel>();
            SimpleIoc.Default.Register<FieldMappingPageViewModel>();
            SimpleIoc.Default.Register<PreReportPageViewModel>();
            SimpleIoc.Default.Register<DataImportPageViewModel>();
            SimpleIoc.Default.Register<ConfReportPageViewModel>();
            SimpleIoc.Default.Register<IPSDCUConversionPageViewModel>();
            SimpleIoc.Default.Register<PanelConversionPageViewModel>();
        }

        public LoginPageViewModel LoginPage
        {
            get
            {
                // Returns the same instance on every call, so a page's state survives navigation
                // away and back.
                return ServiceLocator.Current.GetInstance<LoginPageViewModel>();
            }
        }

        public IntroPageViewModel IntroPage
        {
            get
            {
                return ServiceLocator.Current.GetInstance<IntroPageViewModel>();
            }
        }

        public SettingsPageViewModel SettingsPage
        {
            get
            {
                return ServiceLocator.Current.GetInstance<SettingsPageViewModel>();
            }
        }

        public AccessLevelMappingPageViewModel AccessLevelMappingPage
        {
            get
            {
                return ServiceLocator.Current.GetInstance<AccessLevelMappingPageViewModel>();
            }
        }

        public FieldMappingPageViewModel FieldMappingPage
        {
            get
            {
                return ServiceLocator.Current.GetInstance<FieldMappingPageViewModel>();
            }
        }

        public PreReportPageViewModel PreReportPage
        {
            get
            {
                return ServiceLocator.Current.GetInstance<PreReportPageViewModel>();
            }
        }

        public ConfReportPageViewModel ConfReportPage
        {
            get
            {
                return ServiceLocator.Current.GetInstance<ConfReportPageViewModel>();
            }
        }

        public DataImportPageViewModel DataImportPage
        {
            get
            {
                return ServiceLocator.Current.GetInstance<DataImportPageViewModel>();
            }
        }

        public IPSDCUConversionPageViewModel IPSDCUConversionPage
        {
            get
            {
                return ServiceLocator.Current.GetInstance<IPSDCUConversionPageViewModel>();
            }
        }

        public PanelConversionPageViewModel PanelConversionPage
        {
            get
            {
                return ServiceLocator.Current.GetInstance<PanelConversionPageViewModel>();
            }
        }

        public MigrationWizardData WizardData
        {
            get
            {
                return ServiceLocator.Current.GetInstance<MigrationWizardData>();
            }
        }

        public static void Cleanup()
        {
        }
    }
}
