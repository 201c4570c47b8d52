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
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "stubs", "wmi-seed.xml")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            XDocument store = XDocument.Load(Path.Combine(dir, "stubs", "wmi-seed.xml"));
            change?.Invoke(store);
            store.Save(_file);
            Environment.SetEnvironmentVariable("WMI_STANDIN_STORE", _file);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("WMI_STANDIN_STORE", null);
            File.Delete(_file);
        }
    }
}
