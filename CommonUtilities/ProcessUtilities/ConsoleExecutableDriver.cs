using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace CommonUtilities.ProcessUtilities
{
    /// <summary>
    /// Runs a console program, keeps every line it prints and raises an event for each line and
    /// one when the program has ended.
    /// </summary>
    public class ConsoleExecutableDriver
    {
        public delegate void NewConsoleLineHandler(object sender, NewConsoleLineArgs e);

        public delegate void ExecutionTerminationHandler(object sender, ExecutionTerminationArgs e);

        /// <summary>
        /// Raised for every line the program prints, on standard output or standard error.
        /// </summary>
        public event NewConsoleLineHandler NewConsoleLine;

        /// <summary>
        /// Raised once the program has ended and its output has been read (after a timeout, the
        /// output read until then).
        /// </summary>
        public event ExecutionTerminationHandler ExecutionTermination;

        // Lines of the two output streams arrive on different threads; they are kept and raised
        // one at a time, and none after the end has been raised.
        private readonly object _outputLock = new object();
        private bool _ended;

        public ConsoleExecutableDriver(string executableName, string arguments)
        {
            ExecutableName = executableName;
            Arguments = arguments;
            ConsoleOutputLines = new List<string>();
        }

        public string ExecutableName { get; private set; }

        public string Arguments { get; private set; }

        /// <summary>
        /// The lines printed so far, in the order they were read, as the program printed them.
        /// </summary>
        public List<string> ConsoleOutputLines { get; private set; }

        /// <summary>
        /// Removes the given handlers from the events; a null handler removes nothing.
        /// </summary>
        public void ClearConsoleEvents(ExecutionTerminationHandler terminationHandler, NewConsoleLineHandler lineHandler)
        {
            ExecutionTermination -= terminationHandler;
            NewConsoleLine -= lineHandler;
        }

        /// <summary>
        /// Runs the program to its end. Returns false when it cannot start or runs past timeout
        /// (ms); in the latter case it is ended and the termination event is still raised.
        /// </summary>
        internal bool Run(int timeout, bool createNoWindow)
        {
            using (var process = new Process())
            {
                process.StartInfo = new ProcessStartInfo(ExecutableName, Arguments)
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = createNoWindow
                };
                try
                {
                    process.Start();
                }
                catch (Exception)
                {
                    return false;
                }
                var readers = new[] { ReadLines(process.StandardOutput), ReadLines(process.StandardError) };

                var exited = process.WaitForExit(timeout);
                if (exited)
                {
                    // The lines printed before the end are all read before the end is raised.
                    foreach (var reader in readers)
                    {
                        reader.Join();
                    }
                }
                else
                {
                    try
                    {
                        process.Kill();
                    }
                    catch (InvalidOperationException) { } // it ended meanwhile
                    // A program it started may still hold the output open, so the readers are not
                    // waited for; they drop whatever comes after the end.
                    process.WaitForExit();
                }

                lock (_outputLock)
                {
                    _ended = true;
                }
                var terminationHandler = ExecutionTermination;
                if (terminationHandler != null)
                {
                    terminationHandler(this, new ExecutionTerminationArgs(process.ExitCode));
                }
                return exited;
            }
        }

        /// <summary>
        /// Reads one output stream on its own thread, keeping each line and raising NewConsoleLine.
        /// </summary>
        private Thread ReadLines(StreamReader output)
        {
            var reader = new Thread(() =>
            {
                try
                {
                    string line;
                    while ((line = output.ReadLine()) != null)
                    {
                        lock (_outputLock)
                        {
                            if (_ended)
                            {
                                return;
                            }
                            ConsoleOutputLines.Add(line);
                            var lineHandler = NewConsoleLine;
                            if (lineHandler != null)
                            {
                                lineHandler(this, new NewConsoleLineArgs(line));
                            }
                        }
                    }
                }
                catch (IOException) { }             // the stream was closed with the ended program
                catch (ObjectDisposedException) { }
            });
            reader.IsBackground = true;
            reader.Start();
            return reader;
        }
    }
}
