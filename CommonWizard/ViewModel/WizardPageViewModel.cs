using GalaSoft.MvvmLight;

namespace CommonWizard.ViewModel
{
    /// <summary>
    /// Base of every wizard page: its name, whether it is the page shown, whether the user may leave
    /// it forwards or backwards, and the hooks the navigator calls on the page.
    /// </summary>
    public abstract class WizardPageViewModel : ViewModelBase
    {
        private string _pageName;
        private bool _pageActive;
        private bool _canNavigateNext = true;
        private bool _canNavigatePrevious = true;

        /// <summary>
        /// The page's title.
        /// </summary>
        public string PageName
        {
            get
            {
                return _pageName;
            }
            protected set
            {
                _pageName = value;
                RaisePropertyChanged(() => PageName);
            }
        }

        /// <summary>
        /// True while this page is the one the wizard shows.
        /// </summary>
        public bool PageActive
        {
            get
            {
                return _pageActive;
            }
            set
            {
                _pageActive = value;
                RaisePropertyChanged(() => PageActive);
            }
        }

        /// <summary>
        /// Whether the user may go on to the next page; true unless the page says otherwise. Setting
        /// it raises PropertyChanged, which the navigator follows to enable or disable Next.
        /// </summary>
        public virtual bool CanNavigateNext
        {
            get
            {
                return _canNavigateNext;
            }
            protected set
            {
                _canNavigateNext = value;
                RaisePropertyChanged(() => CanNavigateNext);
            }
        }

        /// <summary>
        /// Whether the user may go back to the previous page; true unless the page says otherwise.
        /// </summary>
        public virtual bool CanNavigatePrevious
        {
            get
            {
                return _canNavigatePrevious;
            }
            protected set
            {
                _canNavigatePrevious = value;
                RaisePropertyChanged(() => CanNavigatePrevious);
            }
        }

        /// <summary>
        /// Called when the page becomes the one shown.
        /// </summary>
        public virtual void OnEnterPage()
        {
        }

        /// <summary>
        /// Called when the page is left, forwards, backwards or by closing the wizard.
        /// </summary>
        public virtual void OnExit()
        {
        }

        /// <summary>
        /// Called when the user asks for the next page; false keeps the user on this page.
        /// </summary>
        public virtual bool OnNavigateNext()
        {
            return true;
        }

        /// <summary>
        /// Called when the user asks for the previous page; false keeps the user on this page.
        /// </summary>
        public virtual bool OnNavigatePrevious()
        {
            return true;
        }

        /// <summary>
        /// Called when the wizard is about to close; false keeps it open.
        /// </summary>
        public virtual bool OnClosing()
        {
            return true;
        }
    }
}
