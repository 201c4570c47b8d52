using System;
using System.IO;
using System.Reflection;
using Xunit;

// The programs' tests swap the process-wide Console.Out while a Main runs: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Runs a program's Main in this process and gives back what it printed.
    /// </summary>
    internal static class ConsoleRun
    {
        public static string Main(Assembly program, params string[] args)
        {
            var output = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(output);
            try
            {
                program.EntryPoint.Invoke(null, new object[] { args });
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }
    }
}
