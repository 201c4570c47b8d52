using System;

namespace OnGuardMigrationWizard.Utilities.Conversion
{
    /// <summary>
    /// A wrapper for the timestamp used to work out the conversion duration.
    /// </summary>
    internal class ConversionTimer
    {
        /// <summary>
        /// The timer.
        /// </summary>
        private TimeSpan _time;
        /// <summary>
        /// Object to lock on when modifying the timer between multiple threads.
        /// </summary>
        private object _addLock = new object();

        /// <summary>
        /// The starting duration is given by the caller; Add only accumulates on top of it.
        /// </summary>
        public ConversionTimer(TimeSpan time)
        { _time = time; }

        /// <summary>
        /// Adds the duration of a process extracting a signed archive.
        /// </summary>
        /// <param name="milliseconds">Milliseconds of duration.</param>
        public void Add(long milliseconds)
        {
            // Several extraction processes may finish at the same time; the lock keeps their
            // additions from being lost.
            lock (_addLock)
            {
                _time = _time.Add(TimeSpan.FromMilliseconds(milliseconds));
            }
        }

        /// <summary>
        /// Checks if the conversion report timer is empty.
        /// </summary>
        /// <returns>Returns if the duration of the conversion is zero.</returns>
        public bool IsZero()
        {
            return _time == TimeSpan.Zero;
        }

        /// <summary>
        /// Represents the duration of the conversion in the string format.
        /// </summary>
        /// <param name="format">String with a TimeSpan format in it.</param>
        /// <returns>The formatted duration.</returns>
        public string ToString(string format)
        {
            // The format string follows TimeSpan formatting, for example "hh\:mm\:ss"; an invalid
            // format throws FormatException.
            return _time.ToString(format);
        }
    }
}
