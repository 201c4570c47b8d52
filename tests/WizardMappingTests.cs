/*
 * Tests the settings, access level and field mapping pages, the map settings behind them, and the
 * navigator leading through those real pages. Each test opens a WizardSession, builds a page on
 * its Data and calls OnEnterPage before reading the page's lists. It then changes choices and
 * checks the errors, CanNavigateNext and what is written back into Data.Configuration and
 * Data.MapSettings. The "config" collection keeps these tests from running in parallel with the
 * rest of that collection, since they share the session's stores and the saved configuration file.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using CommonWizard.ViewModel;
using OnGuardMigrationWizard.Model;
using OnGuardMigrationWizard.ViewModel;
using Xunit;
using static OnGuardMigrationWizard.Model.TruPortalField.FieldType;
using ErrorType = OnGuardMigrationWizard.ViewModel.AccessLevelMappingPageViewModel.MappingRule.ErrorType;
using OG = OnGuardUtilities.FieldMapping.OnGuardField.FieldType;

namespace Tests
{
    /// <summary>
    /// The wizard's settings and mapping pages and the map settings behind them, on the panel
    /// stand-in's configuration and a copy of the WMI stand-in's seed store.
    /// </summary>
    [Collection("config")]
    public class WizardMappingTests
    {
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void Settings_OfferSegmentsAndTheirBadgeTypes_FromTheConfiguration(bool segments)
        {
            // When segments is false, the setup removes every instance of the Lnl_Segment class
            // from the seed document, so the configuration has no segmentation at all.
            using (var session = new WizardSession(s => { if (!segments) s.Root.Elements("class").First(c => (string)c.Attribute("name") == "Lnl_Segment").Elements("instance").Remove(); }))
            {
                // The stored choices are set before the page is built so that OnEnterPage picks
                // them up; only the segmented case has a segment 1 to point at.
                if (segments)
                {
                    session.Data.Configuration.SegmentID = 1;
                    session.Data.Configuration.BadgeTypeID = 3;
                    session.Data.Configuration.ImportPictures = false;
                }
                var page = new SettingsPageViewModel(session.Data);
                page.OnEnterPage();
                Assert.NotNull(session.Data.MapSettings);
                Assert.Equal(segments, page.HasSegmentation);
                Assert.Equal(segments ? new[] { 0, 1 } : new[] { -1 }, page.Segments.Select(x => x.ID));
                // A segment offers its own badge types; without segments every badge type is offered.
                Assert.Equal(segments ? new[] { "Visitor" } : new[] { "Contractor", "Employee", "Visitor" }, page.BadgeTypes.Select(x => x.Name));
                // Without segments nothing was stored, so the page falls back to segment -1, badge
                // type 2 and importing pictures, which are the values asserted here.
                Assert.Equal((segments ? 1 : -1, segments ? 3 : 2, !segments), (page.SelectedSegment, page.SelectedBadgeType, page.ImportPictures));
                Assert.True(page.CanNavigateNext);

                // Badge type 1 is not among segment 1's offered types, so Next is blocked only in
                // the segmented case; switching to segment 0 makes it valid again, while without
                // segments the selection stays -1.
                page.SelectedBadgeType = 1;
                Assert.Equal(!segments, page.CanNavigateNext);
                page.SelectedSegment = 0;
                Assert.Equal(segments ? 0 : -1, page.SelectedSegment);
                Assert.True(page.CanNavigateNext);
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void Settings_FlagTheBadgeTypeWhenThereIsNoneToOffer(bool manager)
        {
            // Segment 1's only badge type is gone, or there is no manager to list badge types.
            using (var session = new WizardSession(s => s.Root.Descendants("instance").First(i => (string)i.Attribute("NAME") == "Visitor").Remove()))
            {
                // Segment 1 is chosen because removing Visitor leaves it with no badge type; with
                // a null manager there is no list at all.
                session.Data.Configuration.SegmentID = 1;
                if (!manager)
                    session.Data.OnGuardManager = null;
                var page = new SettingsPageViewModel(session.Data);
                page.OnEnterPage();
                Assert.Empty(page.BadgeTypes);
                Assert.True(page.IsSelectedBadgeTypeNotValid);
                Assert.False(page.CanNavigateNext);
            }
        }

        [Fact]
        public void AccessLevelRules_FlagDuplicatesAndForeignSegmentsAndReuseSameNamedLevels()
        {
            using (var session = new WizardSession())
            {
                // The stored rule for group 1 is set to create-new; the assertion on the IDs below
                // shows it comes back as level 1, the server level with the same name.
                session.Settle();
                // A stored create-new for a group the server has a level named like becomes that level.
                session.Data.Configuration.AccessLevelMapping.MappingRules[1] = MapSettings.CreateNewID;
                var page = new AccessLevelMappingPageViewModel(session.Data);
                page.OnEnterPage();
                var rules = page.MappingRules;
                Assert.Equal(new[] { "All Doors", "Main Entrance", "Lobby" }, rules.Select(x => x.TruPortalAccessLevel.Value));
                Assert.Equal(new[] { 1, 2, MapSettings.CreateNewID }, rules.Select(x => x.OnGuardAccessLevelID));
                // Choosing create-new again for All Doors is turned straight back into level 1 by
                // the rule itself.
                rules[0].OnGuardAccessLevelID = MapSettings.CreateNewID;
                Assert.Equal(1, rules[0].OnGuardAccessLevelID);
                Assert.True(page.CanNavigateNext);

                // Every rule of a group is flagged, and the last one left is cleared.
                rules[1].OnGuardAccessLevelID = 1;
                rules[2].OnGuardAccessLevelID = 1;
                Assert.All(rules, r => Assert.Equal(ErrorType.Duplicated, Assert.Single(r.Errors)));
                Assert.False(page.CanNavigateNext);
                // Main Entrance dropping out still leaves rules 0 and 2 both on level 1, so both
                // keep the Duplicated error and rule 1 loses it.
                rules[1].OnGuardAccessLevelID = MapSettings.DoNotMapID;
                Assert.Equal(new[] { true, false, true }, rules.Select(x => x.Errors.Contains(ErrorType.Duplicated)));
                // Once Lobby goes back to create-new, level 1 belongs to rule 0 alone and no rule
                // has an error left.
                rules[2].OnGuardAccessLevelID = MapSettings.CreateNewID;
                Assert.All(rules, r => Assert.Empty(r.Errors));

                // Warehouse is in segment 1, the settings chose segment 0.
                rules[2].OnGuardAccessLevelID = 3;
                Assert.Equal(ErrorType.InvalidSegment, Assert.Single(rules[2].Errors));
                // 42 matches no server level, so the error changes from InvalidSegment to
                // InvalidID.
                rules[2].OnGuardAccessLevelID = 42;
                Assert.Equal(ErrorType.InvalidID, Assert.Single(rules[2].Errors));
                rules[2].OnGuardAccessLevelID = MapSettings.CreateNewID;
                // SaveMappings succeeds once no rule has an error. The stored configuration keeps
                // group to level IDs, where the expected "2:-1" and "3:-2" are the do-not-map and
                // create-new choices, while the map settings keep the level names or the choice
                // labels.
                Assert.True(page.SaveMappings());
                Assert.Equal(new[] { "1:1", "2:-1", "3:-2" }, session.Data.Configuration.AccessLevelMapping.MappingRules.Select(x => x.Key + ":" + x.Value));
                Assert.Equal(new[] { "All Doors", "Do not map", "Create new" }, session.Data.MapSettings.AccessLevelMap.MappingRules.Values.Select(x => x.Value));
            }
        }

        /// <summary>
        /// Each row gives the target field, the error code expected on the Department rule, and
        /// whether Next stays allowed; 99 names a field that does not exist.
        /// </summary>
        [Theory]
        [InlineData(OG.SSNO, 5u, false)]
        [InlineData(OG.EmbossedNumber, 2u, true)]
        [InlineData(OG.Floor, 4u, true)]
        [InlineData((OG)99, 8u, false)]
        [InlineData(OG.Department, 0u, true)]
        public void FieldRules_CarryTheVerificationsErrorsAndBlockOnlyOnUniqueOrUnknown(OG target, uint error, bool canNext)
        {
            using (var session = new WizardSession())
            {
                session.Settle();
                var page = new FieldMappingPageViewModel(session.Data);
                page.OnEnterPage();
                var rules = page.MappingRules;
                // Department: text of 32, neither numeric nor unique; Employee Number: numeric, unique, 10.
                Assert.Equal(new[] { "Department", "Employee Number" }, rules.Select(x => x.TruPortalField.Name));
                // Employee Number takes the target first, so that giving the same field to
                // Department shows how the earlier holder reacts.
                rules[1].OnGuardFieldID = (int)target;

                rules[0].OnGuardFieldID = (int)target;
                Assert.Equal(error, rules[0].ErrorCode);
                Assert.Equal(canNext, page.CanNavigateNext);
                // The rule that had the field gives it up; a field that does not exist is no one's.
                Assert.Equal((error == 8 ? (int)target : -1, error & 8), (rules[1].OnGuardFieldID, rules[1].ErrorCode));
            }
        }

        [Fact]
        public void MapSettings_OfferOnlyNamedUserDefinedFieldsAndRefuseOthers()
        {
            using (var session = new WizardSession())
            {
                // Built directly from the manager and the OG configuration, with no page involved.
                var map = new MapSettings(session.Data.OnGuardManager, session.Data.OGConfig);
                // The panel's third field is disabled and has no slot.
                Assert.Equal(new[] { "Department", "Employee Number" }, map.AvailableTruPortalFields.Select(x => x.Name));
                TruPortalField number = map.AvailableTruPortalFields[1];
                Assert.Equal((UserDefined2, true, true, 10L), (number.Type, number.IsNumeric, number.IsUnique, number.Max));

                // Verifying an allowed rule must not throw; adding it then lets the field map read
                // SSNO from a cardholder.
                map.VerifyFieldMappingRule(UserDefined2, OG.SSNO);
                map.AddFieldMappingRule(UserDefined2, OG.SSNO);
                // The expected "1001" is the value that cardholder holds in the panel's Employee
                // Number field.
                Assert.Equal("1001", map.FieldMap.GetValue<string>(OG.SSNO, session.Data.OGConfig.OG_Cardholders[1]));
                // UserDefined3 has no slot, so both Verify and Add throw ArgumentException, Add
                // even with its third argument true.
                Assert.Throws<ArgumentException>(() => map.VerifyFieldMappingRule(UserDefined3, OG.City));
                Assert.Throws<ArgumentException>(() => map.AddFieldMappingRule(UserDefined3, OG.City, true));
                // The refused rule was not added, so only the SSNO rule is left.
                Assert.Single(map.FieldMap.MappingRules);
            }
        }

        [Fact]
        public void Navigator_LeadsThroughRealPagesCallingTheirHooksInOrder()
        {
            using (var session = new WizardSession())
            {
                var intro = new IntroPageViewModel();
                var settings = new SettingsPageViewModel(session.Data);
                var levels = new AccessLevelMappingPageViewModel(session.Data);
                var fields = new FieldMappingPageViewModel(session.Data);
                // The navigator starts on the intro page; the map settings stay null until the
                // settings page is entered.
                var navigator = new WizardNavigator(new WizardPageViewModel[] { intro, settings, levels, fields });
                Assert.Null(session.Data.MapSettings);

                // Entering the settings page builds the map settings and picks segment 0, badge type 2.
                navigator.NextCommand.Execute(null);
                Assert.Same(settings, navigator.CurrentPage);
                Assert.Equal((0, 2), (settings.SelectedSegment, settings.SelectedBadgeType));

                // A badge type of another segment keeps the user.
                settings.SelectedBadgeType = 3;
                // With an invalid badge type Next is disabled, and executing it anyway leaves the
                // settings page current.
                Assert.False(navigator.NextCommand.CanExecute(null));
                navigator.NextCommand.Execute(null);
                Assert.Same(settings, navigator.CurrentPage);

                // Leaving the settings page stores the choice; entering the next builds its rules.
                settings.SelectedBadgeType = 1;
                settings.ImportPictures = false;
                // Deleting the saved file first lets the File.Exists check below show that leaving
                // the settings page wrote it.
                File.Delete(ConfigCollection.SavedFile.Path);
                navigator.NextCommand.Execute(null);
                Assert.Same(levels, navigator.CurrentPage);
                Assert.Equal((true, false, true), (levels.PageActive, settings.PageActive, File.Exists(ConfigCollection.SavedFile.Path)));
                Assert.Equal((0, 1, false), (session.Data.Configuration.SegmentID, session.Data.Configuration.BadgeTypeID, session.Data.Configuration.ImportPictures));
                // The chosen segment and badge type also reach the manager, not only the
                // configuration.
                Assert.Equal((0, 1), (session.Data.OnGuardManager.SelectedSegment, session.Data.OnGuardManager.SelectedBadgeType));
                Assert.Equal(3, levels.MappingRules.Count);

                // Next stores the access level rules, then the field mapping page shows its rules.
                levels.MappingRules.ForEach(x => x.OnGuardAccessLevelID = MapSettings.CreateNewID);
                // Leaving the access level page stores all three rules before the field page
                // builds its two rules.
                navigator.NextCommand.Execute(null);
                Assert.Same(fields, navigator.CurrentPage);
                Assert.Equal(3, session.Data.Configuration.AccessLevelMapping.MappingRules.Count);
                Assert.Equal(2, fields.MappingRules.Count);

                // On the last page Next runs its hook (storing the field rules) and stays.
                fields.MappingRules[0].OnGuardFieldID = (int)OG.Department;
                fields.MappingRules[1].OnGuardFieldID = (int)OG.SSNO;
                // On the last page Next stores the field rules without moving, so UserDefined2 now
                // maps to SSNO in the configuration.
                navigator.NextCommand.Execute(null);
                Assert.Same(fields, navigator.CurrentPage);
                Assert.Equal(OG.SSNO, session.Data.Configuration.FieldMapping.MappingRules[UserDefined2]);

                navigator.PreviousCommand.Execute(null);
                Assert.Same(levels, navigator.CurrentPage);
                // Close succeeds because none of these pages refuses closing.
                Assert.True(navigator.Close());
            }
        }
    }
}
