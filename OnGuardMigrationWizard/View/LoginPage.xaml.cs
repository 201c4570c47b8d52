using OnGuardMigrationWizard.Model;
using OnGuardMigrationWizard.ViewModel;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace OnGuardMigrationWizard.View
{
    public partial class LoginPage : UserControl
    {

        public LoginPage()
        {
            InitializeComponent();
        }

        ~LoginPage()
        {
        }

        /// <summary>
        /// Returns null when DataContext is not a LoginPageViewModel.
        /// </summary>
        public LoginPageViewModel ViewModel
        {
            get
            {
                return DataContext as LoginPageViewModel;
            }
        }

        // A PasswordBox's password cannot be bound, so the view copies it to and from WizardData. The
        // data is kept from Loaded, because by Unloaded the DataContext may be the next page.
        private MigrationWizardData _wizardData;

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            _wizardData = ViewModel.WizardData;
            ShowPassword();
            _wizardData.PropertyChanged += WizardDataPropertyChanged;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            _wizardData.PropertyChanged -= WizardDataPropertyChanged;
        }

        private void WizardDataPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The download sets the password on its worker thread, so the box is updated on the UI
            // thread.
            if (e.PropertyName == "Password")
            {
                Dispatcher.BeginInvoke(new Action(ShowPassword));
            }
        }

        private void ShowPassword()
        {
            string password = _wizardData.Password ?? string.Empty;
            if (PasswordInput.Password != password)
            {
                PasswordInput.Password = password;
            }
        }

        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            _wizardData.Password = PasswordInput.Password;
        }
    }
}
