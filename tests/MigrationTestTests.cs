/*
 * Drives the migration test program against hand-built exports and a saved Configuration, then
 * checks its PASS/FAIL report text. Each test gets three temp files: the OnGuard export, the
 * TruPortal export and the report. Dispose deletes these and puts back the configuration bytes
 * captured when the instance was built. SaveConfiguration sets up the person pairs and mappings
 * that the expected report lines in Compare_ReportsEachImportedPersonFieldAndBadge depend on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using OnGuardCardholderExport;
using OnGuardMigrationWizard.Model;
using OnGuardUtilities.FieldMapping;
using TruPortalPersonExport;
using Xunit;

namespace Tests
{
    /// <summary>
    /// OnGuardMigrationTest run through its Main on exports written by TruPortalPersonExport's and
    /// OnGuardCardholderExport's classes and a configuration saved by the wizard's Configuration. Mono reads HOME once per process, so
    /// the real configuration file is kept aside and put back; the "config" collection keeps every
    /// test that touches that file apart.
    /// </summary>
    [Collection("config")]
    public class MigrationTestTests : IDisposable
    {
        // The path Configuration.Save and Load form.
        private static readonly string ConfigFile = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\OnGuardMigrationWizard.cfg";

        /// <summary>
        /// xUnit builds a new instance for each test, so each test restores what existed just
        /// before it ran; null means there was no file, and Dispose then writes nothing back.
        /// </summary>
        private readonly byte[] _savedConfig = File.Exists(ConfigFile) ? File.ReadAllBytes(ConfigFile) : null;
        private readonly string _og = Path.GetTempFileName();
        private readonly string _tp = Path.GetTempFileName();
        private readonly string _out = Path.GetTempFileName();

        public void Dispose()
        {
            // Configuration.Delete runs even when a copy was saved, so a test that had no prior
            // file does not leave its own configuration behind.
            Configuration.Delete();
            if (_savedConfig != null)
                File.WriteAllBytes(ConfigFile, _savedConfig);
            foreach (string file in new[] { _og, _tp, _out })
                File.Delete(file);
        }

        /// <summary>
        /// The program is loaded by assembly name because no type from it is referenced here.
        /// </summary>
        private static string Run(params string[] args)
        {
            return ConsoleRun.Main(Assembly.Load("OnGuardMigrationTest"), args);
        }

        /// <summary>
        /// Serializes the whole list as one List&lt;T&gt; document, overwriting the empty temp file
        /// made in the field initializers.
        /// </summary>
        private static void Write<T>(string file, List<T> list)
        {
            using (var writer = new StreamWriter(file))
                new XmlSerializer(typeof(List<T>)).Serialize(writer, list);
        }

        /// <summary>
        /// Every person is named Berg with custom values Sales and the given number; the second
        /// custom value is the one the report compares against the cardholder's SSNO.
        /// </summary>
        private static TruPortalPerson Person(int id, string first, string employeeNumber, long credential, Dictionary<int, string> levels)
        {
            var person = new TruPortalPerson { ID = id, FirstName = first, MiddleName = "", LastName = "Berg" };
            person.Custom.AddRange(new[] { "Sales", employeeNumber });
            person.Badges.Add(new TruPortalBadge { Person = person, CredentialID = credential, IssueCode = 1, PIN = "1234", AccessLevels = levels });
            return person;
        }

        /// <summary>
        /// The cardholder keeps the person's credential on its badge, and SSNO carries the value
        /// compared with the person's second custom field.
        /// </summary>
        private static OnGuardCardholder Cardholder(int id, string first, string ssno, long credential, Dictionary<int, string> levels)
        {
            var cardholder = new OnGuardCardholder { ID = id, FirstName = first, LastName = "Berg", SSNO = ssno };
            cardholder.Badges.Add(new OnGuardBadge { Cardholder = cardholder, CredentialID = credential, IssueCode = 1, AccessLevels = levels });
            return cardholder;
        }

        private void SaveConfiguration()
        {
            // Panel persons 10 and 20 were imported as cardholders 100 and 200; the panel's second
            // custom field went to SSNO; panel levels 1, 2 and 3 map to level 7, a new level and none.
            var configuration = new Configuration();
            configuration.ImportedPersons.Persons.Add(10, Tuple.Create(100, false));
            configuration.ImportedPersons.Persons.Add(20, Tuple.Create(200, false));
            configuration.FieldMapping.MappingRules.Add(TruPortalField.FieldType.UserDefined2, OnGuardField.FieldType.SSNO);
            configuration.AccessLevelMapping.MappingRules.Add(1, 7);
            configuration.AccessLevelMapping.MappingRules.Add(2, MapSettings.CreateNewID);
            configuration.AccessLevelMapping.MappingRules.Add(3, MapSettings.DoNotMapID);
            configuration.Save();
        }

        [Fact]
        public void Compare_ReportsEachImportedPersonFieldAndBadge()
        {
            SaveConfiguration();
            Write(_tp, new List<TruPortalPerson> {
                Person(10, "Anna", "1001", 5001, new Dictionary<int, string> { { 1, "All Doors" }, { 2, "Lobby" }, { 3, "Warehouse" } }),
                Person(20, "Carl", "2002", 6001, new Dictionary<int, string> { { 1, "All Doors" }, { 3, "Warehouse" } }),
                Person(30, "Nils", "3003", 7001, new Dictionary<int, string>()) });
            // Anna matches on everything: level 1 maps to 7 and 7 is present, Lobby is present by
            // name as a new level, and Warehouse is absent. Carl has SSNO 9999 against 2002 and
            // lacks level 7. He also holds Warehouse as level 9 and has two levels where only one,
            // from level 1, is expected.
            Write(_og, new List<OnGuardCardholder> {
                Cardholder(100, "Anna", "1001", 5001, new Dictionary<int, string> { { 7, "Doors" }, { 12, "Lobby" } }),
                Cardholder(200, "Carl", "9999", 6001, new Dictionary<int, string> { { 8, "Other" }, { 9, "Warehouse" } }) });

            string output = Run("--og", _og, "--tp", _tp, "--out", _out);

            // The report written to --out must equal the console text exactly, so the later
            // substring checks cover the file too.
            Assert.Equal(output, File.ReadAllText(_out));
            // Splitting at Carl's header lets the test forbid any FAIL in Anna's section while
            // looking for failures only in Carl's.
            int carl = output.IndexOf("Person (Carl  Berg):");
            Assert.StartsWith("Person (Anna  Berg):", output);
            Assert.DoesNotContain("[FAIL]", output.Substring(0, carl));
            // Field lines start with one space and access-level lines with two, so the exact
            // spacing is part of what is checked.
            Assert.Contains(" [PASS] `Cardholder ID` <1001> <1001>", output);
            Assert.Contains("  [PASS] Mapped access level <All Doors> to <Doors>", output);
            Assert.Contains("  [PASS] New access level <Lobby>", output);
            Assert.Contains("  [PASS] Access level <Warehouse> is not mapped", output);

            string differs = output.Substring(carl);
            Assert.Contains(" [FAIL] `Cardholder ID` <9999> <2002>", differs);
            Assert.Contains("  [FAIL] Unable to find mapped access level from <All Doors>", differs);
            Assert.Contains("  [FAIL] Access level <Warehouse> should not be mapped", differs);
            Assert.Contains("  [FAIL] Expected 1 acces levels but have 2", differs);
            // A panel person without an imported pair is not reported.
            Assert.DoesNotContain("Nils", output);
        }

        [Fact]
        public void Compare_StopsWithoutConfigurationOrExport()
        {
            // Empty exports are enough because every run here must stop before any comparison.
            Write(_tp, new List<TruPortalPerson>());
            Write(_og, new List<OnGuardCardholder>());
            // A fresh GUID name in the temp folder gives a path with no file behind it.
            string missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

            // With no configuration, the single cached-data line is the whole output, even though
            // both export files exist.
            Configuration.Delete();
            Assert.Equal("Unable to load migration cached data!" + Environment.NewLine, Run("--og", _og, "--tp", _tp));

            SaveConfiguration();
            // Once the configuration exists, a missing file in either the --og or the --tp
            // position produces only the open failure naming that path.
            Assert.Equal("Unable to open: " + missing + Environment.NewLine, Run("--og", missing, "--tp", _tp));
            Assert.Equal("Unable to open: " + missing + Environment.NewLine, Run("--og", _og, "--tp", missing));
        }
    }
}
