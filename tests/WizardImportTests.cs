using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using OnGuardMigrationWizard.Model;
using OnGuardMigrationWizard.Resources;
using OnGuardMigrationWizard.ViewModel;
using Xunit;
using static OnGuardMigrationWizard.Model.TruPortalField.FieldType;
using OG = OnGuardUtilities.FieldMapping.OnGuardField.FieldType;

namespace Tests
{
    /// <summary>
    /// The data import page's import and delete, run on its background workers from its commands,
    /// from the panel stand-in into a copy of the WMI stand-in's seed store.
    /// </summary>
    [Collection("config")]
    public class WizardImportTests
    {
        // The page hands its button label back when a worker has completed.
        private static void WaitFor(Func<bool> completed)
        {
            var watch = Stopwatch.StartNew();
            while (!completed())
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(60), "the worker did not complete");
                Thread.Sleep(20);
            }
        }

        // Persons of the store as "first last ssno department", by ID.
        private static Dictionary<int, string> Persons(MigrationWizardData data)
        {
            var persons = new Dictionary<int, string>();
            data.OnGuardManager.GetPersons((id, f, m, l, ss, a, c, st, z, p, o, b, e, t, d, dv, lc, bu, fl, x, pic) => persons[id] = f + " " + l + " " + ss + " " + d);
            return persons;
        }

        [Fact]
        public void Import_AddsMappedCardholdersWithBadges_ResumesAndDeletesThem()
        {
            using (var session = new WizardSession())
            {
                MigrationWizardData data = session.Data;
                session.Settle();
                data.MapSettings.AddFieldMappingRule(UserDefined1, OG.Department);
                data.MapSettings.AddFieldMappingRule(UserDefined2, OG.SSNO);
                // All Doors to the server's Main Entrance, Main Entrance dropped, Lobby created under
                // its own name (the page stores the choice's name, "Create new").
                data.MapSettings.AddAccessLevelMappingRule(1, new KeyValuePair<int, string>(2, "Main Entrance"));
                data.MapSettings.AddAccessLevelMappingRule(2, new KeyValuePair<int, string>(MapSettings.DoNotMapID, StringResources.DoNotMap));
                data.MapSettings.AddAccessLevelMappingRule(3, new KeyValuePair<int, string>(MapSettings.CreateNewID, StringResources.CreateNew));

                var page = new DataImportPageViewModel(data);
                page.OnEnterPage();
                // Eva has no card.
                Assert.Equal(new[] { 1, 2 }, data.OnGuardMappedCardholders.Select(x => x.ID));
                page.ImportCommand.Execute(null);
                WaitFor(() => page.ImportButtonLabel == StringResources.Import);

                Assert.Equal((2, 0), (page.CurrentCardholder, page.CardholdersNotProperlyImported));
                Assert.Equal(new[] { (1, 4, false), (2, 5, false) }, data.Configuration.ImportedPersons.Persons.Select(x => (x.Key, x.Value.Item1, x.Value.Item2)));
                Assert.Equal("Anna Berg 1001 Sales", Persons(data)[4]);
                Assert.Equal("Carl Dahl 1002 Logistics", Persons(data)[5]);
                var badges = new List<(int, string, long, string)>();
                data.OnGuardManager.GetBadges((key, pid, bt, cid, ic, pin, em, ue, apb, af, at, ul, al) =>
                    badges.Add((pid, bt, cid, string.Join(",", al.Values))));
                Assert.Equal(new[] { (4, "Contractor", 100001L, "Main Entrance"), (5, "Contractor", 100002L, "Lobby"), (5, "Contractor", 100003L, "Main Entrance") },
                    badges.Where(x => x.Item1 > 3));
                Assert.Single(data.OnGuardManager.AccessLevels, x => x.Name == "Lobby");

                // Entering again resumes after the imported ones, from the configuration.
                page = new DataImportPageViewModel(data);
                page.OnEnterPage();
                Assert.Equal(2, page.CurrentCardholder);
                Assert.False(page.ImportCommand.CanExecute(null));

                page.DeleteImportedCommand.Execute(null);
                WaitFor(() => page.DeleteImportedButtonLabel == StringResources.Delete);
                Assert.Equal(0, page.CurrentCardholder);
                Assert.Empty(data.Configuration.ImportedPersons.Persons);
                Assert.Equal(new[] { 1, 2, 3 }, Persons(data).Keys);
                // The server deletes their badges with them.
                var badgeOwners = new List<int>();
                data.OnGuardManager.GetBadges((key, pid, bt, cid, ic, pin, em, ue, apb, af, at, ul, al) => badgeOwners.Add(pid));
                Assert.DoesNotContain(badgeOwners, x => x > 3);
                Assert.All(data.OnGuardMappedCardholders, x => Assert.Equal(-1, x.ImportedID));

                // Only the leading run of imported persons counts, with their errors.
                data.Configuration.ImportedPersons.Persons[2] = Tuple.Create(5, true);
                page = new DataImportPageViewModel(data);
                page.OnEnterPage();
                Assert.Equal(0, page.CurrentCardholder);
                data.Configuration.ImportedPersons.Persons[1] = Tuple.Create(4, true);
                page = new DataImportPageViewModel(data);
                page.OnEnterPage();
                Assert.Equal((2, 2), (page.CurrentCardholder, page.CardholdersNotProperlyImported));
            }
        }
    }
}
