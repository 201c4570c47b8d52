using System;
using OnGuardUtilities.API;

namespace OnGuardApiSelfTest
{
    /// <summary>
    /// Runs the library's self-test on the local server and prints one line per step; every step
    /// line reads [PASS] when the server (or the stand-in store) behaves as the library expects.
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            try
            {
                new OnGuardAPITest(new DataConduITAPI(), Console.Out).Test();
            }
            catch (OnGuardAPIException e)
            {
                // Connection, class binding and permission failures of DataConduITAPI.
                Console.WriteLine(e.Message);
                return 1;
            }
            return 0;
        }
    }
}
