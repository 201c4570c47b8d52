namespace CommonUtilities.ProcessUtilities
{
    /// <summary>
    /// Starts console programs whose output is read by an IProcessOutputHandler.
    /// </summary>
    public static class ProcessUtilities
    {
        /// <summary>
        /// Runs executable with arguments and waits for its end, passing its output lines and its
        /// end to the handlers that outputHandler gives. Returns false when the program cannot
        /// start or runs past timeout (ms), in which case it is ended. createNoWindow keeps the
        /// program's console window hidden.
        /// </summary>
        public static bool LaunchConsoleProgram(string executable, string arguments, IProcessOutputHandler outputHandler,
            int timeout, bool createNoWindow)
        {
            var driver = new ConsoleExecutableDriver(executable, arguments);
            outputHandler.SetConsoleExecutableDriver(driver);

            var lineHandler = outputHandler.GetNewConsoleLine();
            if (lineHandler != null)
            {
                driver.NewConsoleLine += lineHandler;
            }
            var terminationHandler = outputHandler.GetExecutionTermination();
            if (terminationHandler != null)
            {
                driver.ExecutionTermination += terminationHandler;
            }

            return driver.Run(timeout, createNoWindow);
        }
    }
}
