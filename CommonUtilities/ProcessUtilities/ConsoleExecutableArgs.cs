using System;

namespace CommonUtilities.ProcessUtilities
{
    /// <summary>
    /// One line of a console program's output. Every handler of the line gets the same instance,
    /// so a handler that changes the line changes it for the handlers after it.
    /// </summary>
    public class NewConsoleLineArgs : EventArgs
    {
        public NewConsoleLineArgs(string newConsoleLine)
        {
            NewConsoleLine = newConsoleLine;
        }

        /// <summary>
        /// The line without its line break.
        /// </summary>
        public string NewConsoleLine { get; set; }
    }

    /// <summary>
    /// The end of a console program.
    /// </summary>
    public class ExecutionTerminationArgs : EventArgs
    {
        public ExecutionTerminationArgs(int returnCode)
        {
            ReturnCode = returnCode;
        }

        /// <summary>
        /// The exit code of the program.
        /// </summary>
        public int ReturnCode { get; private set; }
    }
}
