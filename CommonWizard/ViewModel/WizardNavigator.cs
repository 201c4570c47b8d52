using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace CommonWizard.ViewModel
{
    /// <summary>
    /// Leads the user through an ordered list of wizard pages: one page is shown at a time, Next and
    /// Previous move only when the page allows it, and closing asks the page first.
    /// </summary>
    public class WizardNavigator : ObservableObject
    {
        private readonly List<WizardPageViewModel> _pages;
        private WizardPageViewModel _currentPage;
        // The thread the navigator was created on (the UI thread, in the wizard), and its context.
        private readonly Thread _thread = Thread.CurrentThread;
        private readonly SynchronizationContext _context = SynchronizationContext.Current;

        /// <summary>
        /// Shows the first of the pages, in the order given.
        /// </summary>
        public WizardNavigator(IEnumerable<WizardPageViewModel> pages)
        {
            _pages = new List<WizardPageViewModel>(pages);
            NextCommand = new RelayCommand(Next, CanNext);
            PreviousCommand = new RelayCommand(Previous, CanPrevious);
            Enter(_pages[0]);
        }

        /// <summary>
        /// The page shown.
        /// </summary>
        public WizardPageViewModel CurrentPage
        {
            get
            {
                return _currentPage;
            }
            private set
            {
                _currentPage = value;
                RaisePropertyChanged(() => CurrentPage);
            }
        }

        public RelayCommand NextCommand { get; private set; }

        public RelayCommand PreviousCommand { get; private set; }

        /// <summary>
        /// Asks the page shown whether the wizard may close, and leaves it when it may.
        /// </summary>
        /// <returns>false when the page keeps the wizard open.</returns>
        public bool Close()
        {
            if (!CurrentPage.OnClosing())
            {
                return false;
            }

            CurrentPage.OnExit();
            return true;
        }

        private bool CanNext()
        {
            return CurrentPage.CanNavigateNext;
        }

        private bool CanPrevious()
        {
            return _pages.IndexOf(CurrentPage) > 0 && CurrentPage.CanNavigatePrevious;
        }

        private void Next()
        {
            if (!CanNext() || !CurrentPage.OnNavigateNext())
            {
                return;
            }

            // The last page has no page after it: its own hook ends the wizard.
            int index = _pages.IndexOf(CurrentPage);
            if (index + 1 < _pages.Count)
            {
                MoveTo(_pages[index + 1]);
            }
        }

        private void Previous()
        {
            if (!CanPrevious() || !CurrentPage.OnNavigatePrevious())
            {
                return;
            }

            MoveTo(_pages[_pages.IndexOf(CurrentPage) - 1]);
        }

        private void MoveTo(WizardPageViewModel page)
        {
            CurrentPage.OnExit();
            CurrentPage.PropertyChanged -= PagePropertyChanged;
            CurrentPage.PageActive = false;
            Enter(page);
        }

        private void Enter(WizardPageViewModel page)
        {
            page.PageActive = true;
            page.PropertyChanged += PagePropertyChanged;
            CurrentPage = page;
            page.OnEnterPage();
            RefreshCommands();
        }

        /// <summary>
        /// A page that changes CanNavigateNext or CanNavigatePrevious enables or disables the buttons.
        /// A change made on another thread reaches the buttons through the navigator's context.
        /// </summary>
        private void PagePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CanNavigateNext" || e.PropertyName == "CanNavigatePrevious")
            {
                if (_context != null && Thread.CurrentThread != _thread)
                {
                    _context.Post(state => RefreshCommands(), null);
                }
                else
                {
                    RefreshCommands();
                }
            }
        }

        /// <summary>
        /// Has the buttons ask the commands again whether they can run.
        /// </summary>
        public void RefreshCommands()
        {
            NextCommand.RaiseCanExecuteChanged();
            PreviousCommand.RaiseCanExecuteChanged();
        }
    }
}
