/*
 * Saves and loads the wizard Configuration through the file at ConfigCollection.SavedFile.Path and
 * checks what comes back, including a refused foreign type. The second test copies field and
 * access level mapping rules into a MapSettings over a WizardSession's server and panel data, and
 * back again. It then reads the access level names MigrationWizardData gives the configuration
 * report.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using OnGuardMigrationWizard.Model;
using OnGuardMigrationWizard.Utilities.Conversion;
using Xunit;
using static OnGuardMigrationWizard.Model.TruPortalField.FieldType;
using OG = OnGuardUtilities.FieldMapping.OnGuardField.FieldType;

namespace Tests
{
    /// <summary>
    /// The wizard's saved configuration, its mapping parts and the access level names the reports get.
    /// </summary>
    [Collection("config")]
    public class WizardConfigurationTests
    {
        /// <summary>
        /// A serializable type outside those the configuration reader allows, written over the
        /// saved file so that Load must refuse it.
        /// </summary>
        [Serializable]
        public class Foreign
        {
        }

        [Fact]
        public void SaveAndLoad_KeepEverythingAndRefuseForeignTypes()
        {
            var config = new Configuration { SegmentID = 1, BadgeTypeID = 3, ImportPictures = false,
                PreConfReportFile = "pre.rtf", PanelConfReportFile = "conf.rtf", IPSDCUReportFile = "ipsdcu.rtf" };
            config.FieldMapping.MappingRules[UserDefined2] = OG.SSNO;
            // Panel group 1 is set to be created anew and group 2 to server level 7.
            config.AccessLevelMapping.MappingRules[1] = MapSettings.CreateNewID;
            config.AccessLevelMapping.MappingRules[2] = 7;
            config.ImportedPersons.Persons[1] = Tuple.Create(4, true);
            config.IpsdcuList.Add(new IPSDCUData { IsChecked = true, Name = "Reader", SerialNumber = 3001, IPAddress = "127.0.0.1" });
            config.Save();

            Configuration loaded = Configuration.Load();
            Assert.Equal((1, 3, false), (loaded.SegmentID, loaded.BadgeTypeID, loaded.ImportPictures));
            Assert.Equal(("pre.rtf", "conf.rtf", "ipsdcu.rtf"), (loaded.PreConfReportFile, loaded.PanelConfReportFile, loaded.IPSDCUReportFile));
            Assert.Equal(config.FieldMapping.MappingRules, loaded.FieldMapping.MappingRules);
            Assert.Equal(config.AccessLevelMapping.MappingRules, loaded.AccessLevelMapping.MappingRules);
            Assert.Equal(config.ImportedPersons.Persons, loaded.ImportedPersons.Persons);
            IPSDCUData reader = Assert.Single(loaded.IpsdcuList);
            Assert.Equal((true, "Reader", 3001, "127.0.0.1"), (reader.IsChecked, reader.Name, reader.SerialNumber, reader.IPAddress));

            // Nothing set is nothing saved: the loaded defaults stay.
            new Configuration().Save();
            loaded = Configuration.Load();
            // Every value set in the first save is gone, so the second Save replaced the file
            // rather than merging with it.
            Assert.Equal((null, null, null, 0, 0), (loaded.SegmentID, loaded.PreConfReportFile, loaded.ImportPictures, loaded.IpsdcuList.Count, loaded.FieldMapping.MappingRules.Count));

            using (var stream = new FileStream(ConfigCollection.SavedFile.Path, FileMode.Create))
                new BinaryFormatter().Serialize(stream, new Foreign());
            // Load throws a SerializationException naming the type as not allowed instead of
            // returning the object.
            Assert.Contains("Type not allowed", Assert.Throws<SerializationException>(() => Configuration.Load()).Message);
        }

        [Fact]
        public void MappingConfigurations_RestoreWhatThePanelAndServerStillHave()
        {
            using (var session = new WizardSession())
            {
                MigrationWizardData data = session.Data;
                var map = new MapSettings(data.OnGuardManager, data.OGConfig);
                var fields = new FieldMappingConfiguration();
                // Floor is too short for the Department field, which force lets through; the panel
                // has no third field.
                fields.MappingRules[UserDefined1] = OG.Floor;
                fields.MappingRules[UserDefined2] = OG.SSNO;
                fields.MappingRules[UserDefined3] = OG.City;
                fields.CopyToMap(map);
                // Keys are the server field values and IDs the panel field positions: Floor at 0
                // and SSNO at 1, with City absent.
                Assert.Equal(new[] { ((int)OG.Floor, 0), ((int)OG.SSNO, 1) }, map.FieldMap.MappingRules.Select(x => (x.Key, x.Value.ID)));
                fields = new FieldMappingConfiguration();
                fields.CopyFromMap(map);
                // Copying back yields only what the map holds, so the City rule is lost for good.
                Assert.Equal(new[] { (UserDefined1, OG.Floor), (UserDefined2, OG.SSNO) }, fields.MappingRules.Select(x => (x.Key, x.Value)));

                // Targets take the server level's name, create-new the panel group's; unmapped groups,
                // groups the panel lacks and levels the server lacks are left out.
                var levels = new AccessLevelMappingConfiguration();
                levels.MappingRules[1] = 2;
                levels.MappingRules[2] = MapSettings.DoNotMapID;
                levels.MappingRules[3] = MapSettings.CreateNewID;
                // Group 9 is mapped even though the panel has no such group.
                levels.MappingRules[9] = 1;
                levels.CopyToMap(map);
                // Group 1 shows server level 2's name, and group 3 shows the create-new value -2
                // with the panel group's name; groups 2 and 9 are absent.
                Assert.Equal(new[] { (1, 2, "Main Entrance"), (3, -2, "Lobby") }, map.AccessLevelMap.MappingRules.Select(x => (x.Key, x.Value.Key, x.Value.Value)));
                levels.MappingRules[1] = 99;
                // Group 1 now points at server level 99, which the server lacks. A second
                // CopyToMap leaves only group 3, so entries from the earlier copy do not survive.
                levels.CopyToMap(map);
                Assert.Equal(new[] { 3 }, map.AccessLevelMap.MappingRules.Keys);
                levels = new AccessLevelMappingConfiguration();
                levels.CopyFromMap(map);
                Assert.Equal(new[] { (3, -2) }, levels.MappingRules.Select(x => (x.Key, x.Value)));

                // The names the configuration report gets: create-new takes the panel group's name.
                data.Configuration.AccessLevelMapping.MappingRules[1] = 2;
                data.Configuration.AccessLevelMapping.MappingRules[2] = MapSettings.DoNotMapID;
                data.Configuration.AccessLevelMapping.MappingRules[3] = MapSettings.CreateNewID;
                data.Configuration.AccessLevelMapping.MappingRules[9] = MapSettings.CreateNewID;
                data.Configuration.AccessLevelMapping.MappingRules[8] = 99;
                // Group 9 is create-new but the panel lacks it, and group 8 points at a missing
                // server level, so both get an empty name. Do-not-map group 2 is left out.
                Assert.Equal(new[] { (1, "Main Entrance"), (3, "Lobby"), (9, ""), (8, "") }, data.AccessLevelMapping().Select(x => (x.Key, x.Value)));
                data.Configuration = null;
                // With no configuration the mapping is null rather than empty.
                Assert.Null(data.AccessLevelMapping());
            }
        }
    }
}
