using System;
using System.IO;
using System.Linq;
using CommonUtilities.PanelConfig;
using OnGuardMigrationWizard.Model;
using OnGuardMigrationWizard.ViewModel;
using OnGuardUtilities.API;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Tests that write or read the wizard's configuration file (a fixed file in the user's
    /// Documents folder, which the wizard's pages save) are in this collection. It runs alone, after
    /// the parallel collections, so its tests may also point the WMI stand-in at their own store.
    /// The file that was there before is put back at the end.
    /// </summary>
    [CollectionDefinition("config", DisableParallelization = true)]
    public class ConfigCollection : ICollectionFixture<ConfigCollection.SavedFile>
    {
        public class SavedFile : IDisposable
        {
            public static readonly string Path = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\OnGuardMigrationWizard.cfg";

            private byte[] _saved = File.Exists(Path) ? File.ReadAllBytes(Path) : null;

            public void Dispose()
            {
                if (_saved != null)
                    File.WriteAllBytes(Path, _saved);
                else
                    File.Delete(Path);
            }
        }
    }

    /// <summary>
    /// The wizard's data as the login page leaves it: the panel stand-in's configuration (access
    /// group 3 renamed "Lobby", a name the server does not have) downloaded and built, an
    /// OnGuardManager on DataConduITAPI over a copy of the seed store (kept until disposed), and a
    /// new Configuration.
    /// </summary>
    class WizardSession : IDisposable
    {
        private WmiStore _store;

        public MigrationWizardData Data = new MigrationWizardData();

        public WizardSession(Action<System.Xml.Linq.XDocument> changeStore = null)
        {
            _store = new WmiStore(changeStore);
            using (var panel = new PanelStandIn(d => d.Descendants("group").Last().Element("name").Value = "Lobby"))
            {
                var ws = new WSPanelConfig(panel.Client(), panel.IP, PanelStandIn.User, PanelStandIn.Pass);
                ws.GetConfig(true);
                var og = new OGPanelConfig();
                og.BuildOGTree(ws);
                Data.WSConfig = ws;
                Data.OGConfig = og;
            }
            Data.Configuration = new Configuration();
            Data.OnGuardManager = new OnGuardManager(new DataConduITAPI());
        }

        /// <summary>
        /// Enters the settings page, which builds MapSettings and picks segment 0 and badge type 2,
        /// and leaves it with Next, which hands the choice to the configuration and the manager.
        /// </summary>
        public void Settle()
        {
            var settings = new SettingsPageViewModel(Data);
            settings.OnEnterPage();
            Assert.True(settings.OnNavigateNext());
        }

        public void Dispose()
        {
            _store.Dispose();
        }
    }
}
