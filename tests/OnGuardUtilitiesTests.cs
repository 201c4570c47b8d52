/*
 * Tests three layers of OnGuardUtilities: DataConduITAPI on a WmiStore-backed store,
 * OnGuardManager's name-lookup rules, and the field and value maps. FakeOnGuard gives
 * OnGuardManager an in-memory IOnGuardAPI. It gives each list kind two items (ID 1 in segment 0,
 * ID 2 in segment 7), one person and one badge. It logs every add as kind|segment|name, with IDs
 * counting up from 101, and the manager tests assert against those values. The mapping tests build
 * maps directly and check which rules are accepted and how failed conversions surface.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using OnGuardUtilities.API;
using OnGuardUtilities.FieldMapping;
using Xunit;

namespace Tests
{
    /// <summary>
    /// DataConduITAPI and its self-test on copies of the WMI stand-in's seed store.
    /// </summary>
    [Collection("wmi")]
    public class DataConduITAPITests
    {
        [Fact]
        public void SelfTest_EveryStepPasses()
        {
            using (new WmiStore())
            {
                var output = new StringWriter();
                new OnGuardAPITest(new DataConduITAPI(), output).Test();
                // Only lines containing " [" count as steps. Splitting on '\n' can leave a
                // trailing '\r', which TrimEnd removes before the PASS check.
                var steps = output.ToString().Split('\n').Where(l => l.Contains(" [")).ToList();
                Assert.Equal(25, steps.Count);
                Assert.All(steps, l => Assert.EndsWith("[PASS]", l.TrimEnd()));
            }
        }

        [Theory]
        [InlineData(null, "Unable to connect to OnGuard!")]
        [InlineData("class", "Unable to access to all objects!")]
        [InlineData("instances", "Permission denied!")]
        public void Constructor_RefusesAStoreItCannotUse(string remove, string message)
        {
            // No store at all, a store without the Lnl_BadgeType class, or one without badge types.
            using (new WmiStore(s =>
            {
                // Single throws unless the seed holds exactly one Lnl_BadgeType class, so an
                // unexpected seed fails here instead of giving a misleading result.
                XElement badgeTypes = s.Root.Elements("class").Single(c => (string)c.Attribute("name") == "Lnl_BadgeType");
                if (remove == "class")
                    badgeTypes.Remove();
                else
                    badgeTypes.Elements("instance").Remove();
            }))
            {
                // In the null case the callback has still removed the badge type instances, but
                // the variable is then pointed at a file that does not exist in the temp folder.
                if (remove == null)
                    Environment.SetEnvironmentVariable("WMI_STANDIN_STORE", Path.Combine(Path.GetTempPath(), "no-such-store.xml"));
                Assert.Equal(message, Assert.Throws<OnGuardAPIException>(() => new DataConduITAPI()).Message);
            }
        }

        [Fact]
        public void Picture_IsStoredWithThePersonAndReadBack()
        {
            using (new WmiStore())
            {
                var api = new DataConduITAPI();
                // The bytes include 0, 254 and 255, so the round trip has to preserve arbitrary
                // byte values.
                byte[] picture = { 66, 77, 0, 1, 254, 255 };
                int id = api.AddPerson("Ada", null, "King", null, null, null, null, null, null, null, null,
                    new DateTime(), null, 0, 0, 0, 0, 0, null, null, picture);

                var pictures = new Dictionary<int, byte[]>();
                // With withPicture true, the callback keeps only each person's ID and picture,
                // keyed so the new person can be found by the ID AddPerson returned.
                api.GetPersons((pid, f, m, l, ss, a, c, st, z, p, o, b, e, t, d, dv, lc, bu, fl, x, pic) => pictures[pid] = pic, true);
                Assert.Equal(picture, pictures[id]);
                // Persons 1 and 2 come from the seed store: one with a 70-byte picture and one
                // with none.
                Assert.Equal(70, pictures[1].Length);
                Assert.Null(pictures[2]);
            }
        }
    }

    /// <summary>
    /// OnGuardManager's rules, on an IOnGuardAPI kept in memory.
    /// </summary>
    public class OnGuardManagerTests
    {
        /// <summary>
        /// Segment 0, list items per kind, one person and one badge to read, and a log of adds.
        /// </summary>
        class FakeOnGuard : IOnGuardAPI
        {
            /// <summary>
            /// Segment 0 is the only segment, so every item the fake places in segment 7 has no
            /// matching segment.
            /// </summary>
            public List<Tuple<int, string>> Segments = new List<Tuple<int, string>> { Tuple.Create(0, "Default") };
            /// <summary>
            /// Each kind holds Kind1 (ID 1, segment 0) and Kind2 (ID 2, segment 7), for example
            /// Title1 and Title2.
            /// </summary>
            public Dictionary<string, List<Tuple<int, int, string>>> Lists = new[] { "BadgeType", "AccessLevel", "Title", "Department", "Division", "Location", "Building" }
                .ToDictionary(k => k, k => new List<Tuple<int, int, string>> { Tuple.Create(1, 0, k + "1"), Tuple.Create(2, 7, k + "2") });
            public List<string> Added = new List<string>();
            public List<object[]> Persons = new List<object[]>();
            public object[] Badge;
            public bool Segmented;

            private void Get(string kind, Action<int, int, string> callback) { foreach (var i in Lists[kind]) callback(i.Item1, i.Item2, i.Item3); }
            /// <summary>
            /// The returned ID is 100 plus the log size after adding, so the first add gives 101
            /// and the second 102. These are the 101 and 102 expected in the person and badge
            /// assertions.
            /// </summary>
            private int Add(string kind, int segmentID, string name) { Added.Add(kind + "|" + segmentID + "|" + name); return 100 + Added.Count; }

            public void GetSegments(Action<int, string> callback) { foreach (var s in Segments) callback(s.Item1, s.Item2); }
            public void GetBadgeTypes(Action<int, int, string> callback, int segmentID) { Get("BadgeType", callback); }
            public void GetAccessLevels(Action<int, int, string> callback, int segmentID) { Get("AccessLevel", callback); }
            public int AddAccessLevel(int segmentID, string name) { return Add("AccessLevel", segmentID, name); }
            public void DeleteAccessLevel(int id) { }
            public void GetTitles(Action<int, int, string> callback, int segmentID) { Get("Title", callback); }
            public int AddTitle(int segmentID, string name) { return Add("Title", segmentID, name); }
            public void DeleteTitle(int id) { }
            public void GetDepartments(Action<int, int, string> callback, int segmentID) { Get("Department", callback); }
            public int AddDepartment(int segmentID, string name) { return Add("Department", segmentID, name); }
            public void DeleteDepartment(int id) { }
            public void GetDivisions(Action<int, int, string> callback, int segmentID) { Get("Division", callback); }
            public int AddDivision(int segmentID, string name) { return Add("Division", segmentID, name); }
            public void DeleteDivision(int id) { }
            public void GetLocations(Action<int, int, string> callback, int segmentID) { Get("Location", callback); }
            public int AddLocation(int segmentID, string name) { return Add("Location", segmentID, name); }
            public void DeleteLocation(int id) { }
            public void GetBuildings(Action<int, int, string> callback, int segmentID) { Get("Building", callback); }
            public int AddBuilding(int segmentID, string name) { return Add("Building", segmentID, name); }
            public void DeleteBuilding(int id) { }
            public bool IsPersonSegmented() { return Segmented; }
            public void DeletePerson(int id) { }
            public void DeleteBadge(int id) { }

            public void GetPersons(Action<int, string, string, string, string, string, string, string, string, string,
                string, DateTime, string, int, int, int, int, int, string, string, byte[]> callback, bool withPicture = false, int id = -1)
            {
                // The five lookup IDs are title 1, department 2, division 0, location 1 and
                // building 99.
                callback(1, "F", "M", "L", "S", "A", "C", "ST", "Z", "P", "O", new DateTime(), "E", 1, 2, 0, 1, 99, "FL", "X", null);
            }

            public int AddPerson(string firstName, string midName, string lastName, int? segmentID, string ssno, string address, string city,
                string state, string zip, string phone, string officePhone, DateTime birthDate, string email,
                int titleID, int departmentID, int divisionID, int locationID, int buildingID, string floor, string extension, byte[] picture)
            {
                // Only the segment and the five lookup IDs are recorded, and the new count doubles
                // as the returned person ID.
                Persons.Add(new object[] { segmentID, titleID, departmentID, divisionID, locationID, buildingID });
                return Persons.Count;
            }

            public void GetBadges(Action<int, int, int, int, long, int, string, int, bool, bool, DateTime, DateTime, int, int[]> callback, int id = -1)
            {
                // Badge type 1 with access levels 1 and 2, where level 2 is the item in segment 7.
                callback(5, 1, 1, 1, 1001, 0, "1234", 0, false, false, new DateTime(), new DateTime(), 0, new[] { 1, 2 });
            }

            public int AddBadge(int personID, int badgeTypeID, int status, long credentialID, int issueCode, string pin, int embossed, bool useExTimes,
                bool apbExcept, DateTime activeFrom, DateTime activeTo, int useLimit, int[] accessLevels)
            {
                // Records only what the badge test asserts: type, status, use limit and the
                // resolved level IDs.
                Badge = new object[] { badgeTypeID, status, useLimit, accessLevels };
                return 9;
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ListItems_OfUnknownSegmentsAreDroppedUnlessThereAreNoSegments(bool segments)
        {
            var og = new FakeOnGuard();
            // Segments are emptied before the manager is created from the fake.
            if (!segments)
                og.Segments.Clear();
            var manager = new OnGuardManager(og);

            // Item 2 is in segment 7, which the fake does not have.
            if (segments)
            {
                // With segment 0 known, Title2's segment 7 is unknown, so only Title1 remains and
                // it carries the Default segment.
                Assert.Equal("Title1", manager.Titles.Single().Name);
                Assert.Equal("Default", manager.Titles.Single().Segment.Name);
            }
            else
            {
                // With no segments at all, both titles are kept and neither has a segment.
                Assert.Equal(new[] { "Title1", "Title2" }, manager.Titles.Select(x => x.Name));
                Assert.All(manager.Titles, x => Assert.Null(x.Segment));
            }
        }

        [Fact]
        public void AddPerson_CreatesEachLookupNameOnceCutTo32AndSendsZeroForNull()
        {
            var og = new FakeOnGuard { Segmented = true };
            var manager = new OnGuardManager(og);
            // 40 characters is over the 32 kept for lookup names. The second call appends 'x', so
            // the two names differ in full but share their first 32 characters and resolve to the
            // same department.
            string longName = new string('D', 40);

            manager.AddPerson("F", null, "L", null, null, null, null, null, null, null, new DateTime(), null,
                "Title1", longName, null, "Location9", null, null, null, null);
            manager.SelectedSegment = 0;
            manager.AddPerson("F", null, "L", null, null, null, null, null, null, null, new DateTime(), null,
                "Title1", longName + "x", null, "Location9", null, null, null, null);

            // The known title is reused; the new department and location are created once, the
            // department under its first 32 characters, with segment 0 as none was selected.
            Assert.Equal(new[] { "Department|0|" + longName.Substring(0, 32), "Location|0|Location9" }, og.Added);
            // The order is segment, title, department, division, location, building. Title1 exists
            // as 1, the new department and location got 101 and 102, null division and building
            // become 0, and the segment is null because none was selected yet.
            Assert.Equal(new object[] { null, 1, 101, 0, 102, 0 }, og.Persons[0]);
            // Persons carry the selected segment when the target segments them.
            Assert.Equal(new object[] { 0, 1, 101, 0, 102, 0 }, og.Persons[1]);
        }

        [Fact]
        public void AddBadge_SkipsNullAndRepeatedLevelsAndCreatesUnknownOnesCutTo64()
        {
            var og = new FakeOnGuard();
            var manager = new OnGuardManager(og);
            // Badge type 1 is the fake's BadgeType1 in segment 0.
            manager.SelectedBadgeType = 1;
            string longName = new string('L', 70);

            // AccessLevel1 resolves to 1 and its repeat is ignored, and null is skipped. "New" is
            // created once as 101, and the 70-character name is cut to 64 and created as 102.
            manager.AddBadge(1, 1001, 0, "1234", 0, false, false, new DateTime(), new DateTime(),
                new[] { "AccessLevel1", null, "New", "New", longName, "AccessLevel1" });

            Assert.Equal(new[] { "AccessLevel|0|New", "AccessLevel|0|" + longName.Substring(0, 64) }, og.Added);
            // Badge type 1, status 1, use limit 0, each level once.
            Assert.Equal(new object[] { 1, 1, 0, new[] { 1, 101, 102 } }, og.Badge);
        }

        [Fact]
        public void GetPersonsAndGetBadges_ResolveNames()
        {
            // The fake's person and badge each reference one item from the dropped segment 7,
            // which shows how each lookup reports a missing name.
            var manager = new OnGuardManager(new FakeOnGuard());

            // Title 1 is known; department 2 was dropped with its segment, division 0 and building
            // 99 do not exist: all three read as empty.
            string[] names = null;
            manager.GetPersons((id, f, m, l, ss, a, c, st, z, p, o, b, e, t, d, dv, lc, bu, fl, x, pic) => names = new[] { t, d, dv, lc, bu });
            Assert.Equal(new[] { "Title1", "", "", "Location1", "" }, names);

            string badgeType = null;
            Dictionary<int, string> levels = null;
            // The access level map goes from level ID to name. Level 2 belongs to the dropped
            // segment, so its name is null here, while the missing person lookups above read as
            // empty strings.
            manager.GetBadges((key, pid, bt, cid, ic, pin, em, ue, apb, af, at, ul, al) => { badgeType = bt; levels = al; });
            Assert.Equal("BadgeType1", badgeType);
            Assert.Equal(new Dictionary<int, string> { { 1, "AccessLevel1" }, { 2, null } }, levels);
        }
    }

    /// <summary>
    /// The field and value maps the import maps source fields with.
    /// </summary>
    public class FieldMappingTests
    {
        /// <summary>
        /// The properties are set directly per case, so each row of the theory controls numeric,
        /// unique and length checks alone.
        /// </summary>
        class Descriptor : IFieldDescriptor
        {
            public Field Field { get; set; }
            public bool IsNumeric { get; set; }
            public bool IsUnique { get; set; }
            public long Max { get; set; }
        }

        /// <summary>
        /// FirstName accepts a 64 maximum but not 65 unless forced, and EmbossedNumber rejects a
        /// non-numeric source unless forced. SSNO rejects a non-unique source even when forced.
        /// </summary>
        [Theory]
        [InlineData(OnGuardField.FieldType.FirstName, true, true, 64, false, true)]
        [InlineData(OnGuardField.FieldType.FirstName, true, true, 65, false, false)]
        [InlineData(OnGuardField.FieldType.FirstName, true, true, 65, true, true)]
        [InlineData(OnGuardField.FieldType.EmbossedNumber, false, true, 10, false, false)]
        [InlineData(OnGuardField.FieldType.EmbossedNumber, false, true, 10, true, true)]
        [InlineData(OnGuardField.FieldType.SSNO, true, false, 13, true, false)]
        public void AddFieldMapping_ForceOverridesLengthAndNumericButNeverUniqueness(
            OnGuardField.FieldType type, bool numeric, bool unique, long max, bool force, bool added)
        {
            var map = new OnGuardFieldMap();
            var descriptor = new Descriptor { Field = new Field(1, o => o), IsNumeric = numeric, IsUnique = unique, Max = max };

            if (added)
                map.AddFieldMapping(type, descriptor, force);
            else
                Assert.Throws<OnGuardFieldVerificationException>(() => map.AddFieldMapping(type, descriptor, force));
            // A rejected rule must leave no key behind, so a thrown verification does not leave a
            // partial entry in MappingRules.
            Assert.Equal(added, map.MappingRules.ContainsKey((int)type));
        }

        [Fact]
        public void ValueMap_ArrayLookupLeavesOutUnknownAndDefaultValues()
        {
            var map = new ValueMap<string, int>();
            map.AddValueMapping("a", 1);
            map.AddValueMapping("zero", 0);
            map.AddValueMapping("b", 2);

            // "unknown" has no mapping and "zero" maps to 0, the default for int, so both are left
            // out. The rest keep input order: b then a gives 2, 1.
            Assert.Equal(new[] { 2, 1 }, map.GetValue(new[] { "b", "unknown", "zero", "a" }));
        }

        [Fact]
        public void GetValue_TurnsAFailedConversionIntoFormatException()
        {
            var map = new FieldMap();
            // Rule 1 reads the first element of the source array.
            map.AddFieldMapping(1, new Field<string[], string>(2, o => o[0]));

            Assert.Equal(42, map.GetValue<int>(1, new[] { "42" }));
            // A null source value gives 0 instead of failing, and key 3 has no rule, so it also
            // gives 0.
            Assert.Equal(0, map.GetValue<int>(1, new string[] { null }));
            Assert.Equal(0, map.GetValue<int>(3, new[] { "42" }));
            // "x" cannot become an int, and the FormatException keeps the underlying conversion
            // failure as its InnerException.
            var e = Assert.Throws<FormatException>(() => map.GetValue<int>(1, new[] { "x" }));
            Assert.NotNull(e.InnerException);
        }
    }
}
