using System;
using System.IO;
using System.Xml.Linq;

namespace Tests
{
    /// <summary>
    /// A copy of the WMI stand-in's seed store (stubs/wmi-seed.xml) in a temporary file, optionally
    /// changed first, with WMI_STANDIN_STORE pointing at it until disposed. Tests that use it are in
    /// the "wmi" collection, so no two of them set the variable at the same time.
    /// </summary>
    class WmiStore : IDisposable
    {
        private string _file = Path.GetTempFileName();

        public WmiStore(Action<XDocument> change = null)
        {
            LoadStubFile("wmi-seed.xml", change).Save(_file);
            Environment.SetEnvironmentVariable("WMI_STANDIN_STORE", _file);
        }

        /// <summary>
        /// A data file of stubs/, found above the test's folder, optionally changed.
        /// </summary>
        public static XDocument LoadStubFile(string name, Action<XDocument> change)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "stubs", name)))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            XDocument data = XDocument.Load(Path.Combine(dir, "stubs", name));
            change?.Invoke(data);
            return data;
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("WMI_STANDIN_STORE", null);
            File.Delete(_file);
        }
    }
}
