using System;
using System.ComponentModel;

namespace OnGuardMigrationWizard.Utilities.Conversion
{
    /// <summary>
    /// One IPSDCU board of the conversion page's list, kept in the saved configuration. Every
    /// property raises PropertyChanged when set.
    /// </summary>
    [Serializable]
    public class IPSDCUData : INotifyPropertyChanged
    {
        private bool _isChecked;
        private string _name;
        private int _serialNumber;
        private string _ipAddress;
        private string _status;
        private string _timer;
        private bool _isMigrated;

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The board is to be converted.
        /// </summary>
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                RaisePropertyChanged("IsChecked");
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                RaisePropertyChanged("Name");
            }
        }

        public int SerialNumber
        {
            get { return _serialNumber; }
            set
            {
                _serialNumber = value;
                RaisePropertyChanged("SerialNumber");
            }
        }

        public string IPAddress
        {
            get { return _ipAddress; }
            set
            {
                _ipAddress = value;
                RaisePropertyChanged("IPAddress");
            }
        }

        /// <summary>
        /// The conversion step the board is in, or its outcome.
        /// </summary>
        public string Status
        {
            get { return _status; }
            set
            {
                _status = value;
                RaisePropertyChanged("Status");
            }
        }

        /// <summary>
        /// The time left of the board's conversion, as shown.
        /// </summary>
        public string Timer
        {
            get { return _timer; }
            set
            {
                _timer = value;
                RaisePropertyChanged("Timer");
            }
        }

        /// <summary>
        /// The board has been converted.
        /// </summary>
        public bool IsMigrated
        {
            get { return _isMigrated; }
            set
            {
                _isMigrated = value;
                RaisePropertyChanged("IsMigrated");
            }
        }

        private void RaisePropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
