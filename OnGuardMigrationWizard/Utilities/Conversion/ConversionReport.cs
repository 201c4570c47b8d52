using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace OnGuardMigrationWizard.Utilities.Conversion
{
    /// <summary>
    /// The events of one panel's conversion, each with the time it was added, saved as plain text.
    /// </summary>
    public class ConversionReport
    {
        private readonly string _name;
        private readonly string _ipAddress;
        private readonly string _serialNumber;

        // Events come from the conversion thread and from the threads reading the upgrade tool's
        // output, so they are added one at a time.
        private readonly List<string> _events = new List<string>();
        private readonly object _eventsLock = new object();

        public ConversionReport(string name, string ipAddress, string serialNumber)
        {
            _name = name;
            _ipAddress = ipAddress;
            _serialNumber = serialNumber;
        }

        /// <summary>
        /// Adds an event, stamped with the current date and time.
        /// </summary>
        public void AddEvent(string text)
        {
            lock (_eventsLock)
            {
                _events.Add(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "  " + text);
            }
        }

        /// <summary>
        /// Writes the panel's name, address and serial number and then the events, one a line, to
        /// path, replacing any file there.
        /// </summary>
        public void SaveReport(string path)
        {
            var text = new StringBuilder();
            text.AppendLine("Panel: " + _name);
            text.AppendLine("IP address: " + _ipAddress);
            text.AppendLine("Serial number: " + _serialNumber);
            text.AppendLine();
            lock (_eventsLock)
            {
                foreach (var line in _events)
                {
                    text.AppendLine(line);
                }
            }
            File.WriteAllText(path, text.ToString());
        }
    }
}
