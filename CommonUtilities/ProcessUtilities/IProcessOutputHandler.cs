namespace CommonUtilities.ProcessUtilities
{
    /// <summary>
    /// Receives the output of a console program started by ProcessUtilities.LaunchConsoleProgram.
    /// </summary>
    public interface IProcessOutputHandler
    {
        /// <summary>
        /// Hands over the driver that runs the program, before it starts.
        /// </summary>
        void SetConsoleExecutableDriver(ConsoleExecutableDriver conExecDrv);

        /// <summary>
        /// The handler called once the program has ended, or null for none.
        /// </summary>
        ConsoleExecutableDriver.ExecutionTerminationHandler GetExecutionTermination();

        /// <summary>
        /// The handler called for every output line, or null for none.
        /// </summary>
        ConsoleExecutableDriver.NewConsoleLineHandler GetNewConsoleLine();
    }
}
