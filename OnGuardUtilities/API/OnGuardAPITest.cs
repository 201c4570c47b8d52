/*
 * Runs a live round-trip check of an IOnGuardAPI implementation and writes one PASS or FAIL line
 * per step to a TextWriter. Test drives the sequence: it lists segments and badge types, then adds
 * an access level, title, department, division, location and building. It next adds a person that
 * refers to them and badges for that person, and finally deletes everything, dependents first.
 * Each step goes through GetListTest for listings, AddTest for add-then-read-back-and-compare, or
 * DeleteTest for delete-then-confirm-absent. Read-backs are compared by reflection over the Test*
 * holder classes, so every compared field must be a public instance field whose name matches its
 * string exactly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace OnGuardUtilities.API
{
    /// <summary>
    /// All output goes to one writer in call order, so the result lines follow the order in which
    /// the public test methods are called; the two explicit throws in Test, and a failing field
    /// lookup in TestFields, are the only things that stop a run.
    /// </summary>
    public class OnGuardAPITest
    {

        /// <summary>
        /// Target of every read, add and delete; nothing read from it is cached, so each get-by-id
        /// issues a fresh listing call.
        /// </summary>
        private IOnGuardAPI _api;
        /// <summary>
        /// Receives the random key line, one line per check (an add whose delete throws writes a
        /// second line under the same name) and the picture warning.
        /// </summary>
        private TextWriter _stream;

        public OnGuardAPITest(IOnGuardAPI api, TextWriter stream)
        {
            _api = api;
            _stream = stream;
        }

        /// <summary>
        /// A null error means PASS; any non-null error means FAIL, with its text appended in
        /// parentheses only when non-empty. Example: Result("AddTitle", "Could not find") writes
        /// "AddTitle [FAIL] (Could not find)", while an empty string writes just "AddTitle [FAIL]".
        /// </summary>
        private void Result(string testName, string error = null)
        {
            _stream.WriteLine(testName + " [" + (error == null ? "PASS" : "FAIL") + "]" + (error == null ? "" : (error.Length == 0 ? "" : " (" + error + ")")));
        }

        /// <summary>
        /// Returns null when every named field matches, or else a message naming the first field
        /// that differs, which Result turns into a FAIL. GetField finds public fields only, so a
        /// misspelled or non-public name gives a null FieldInfo and a NullReferenceException;
        /// AddTest calls this outside its try blocks, so that exception reaches the caller.
        /// </summary>
        private string TestFields(object o1, object o2, string[] names)
        {
            foreach(var name in names)
            {
                var f1 = o1.GetType().GetField(name).GetValue(o1);
                var f2 = o2.GetType().GetField(name).GetValue(o2);
                // Arrays (the picture, the access levels) are compared element by element.
                if (f1 is Array || f2 is Array)
                {
                    // Equal only when both arrays have the same length and equal elements in the
                    // same order, regardless of instance; a null on one side and an array on the
                    // other count as different.
                    if (!StructuralComparisons.StructuralEqualityComparer.Equals(f1, f2))
                        return "Parameter '" + name + "' is different";
                    continue;
                }
                // Scalars (int, long, bool, string, DateTime) compare through IComparable; two
                // nulls count as equal and one null as different. DateTime compares by ticks, so a
                // date that comes back with any time-of-day part fails the check.
                var v1 = f1 as IComparable;
                var v2 = f2 as IComparable;

                if ((v1 == null && v2 != null) || (v1 != null && v2 == null) || (v1 != null && v1.CompareTo(v2) != 0))
                    return "Parameter '" + name + "' is different";
            }

            return null;
        }

        public void Test()
        {

            Random r = new Random();
            // The key in 1000..9998 has the four digits the PIN below needs. It is used as a suffix
            // on item names and as a base for person and badge values. This keeps a run from
            // reusing names left behind by an earlier run.
            int uniqueKey = r.Next(1000, 9999);

            _stream.WriteLine("Random number: " + uniqueKey);

            // Stays -1 when the segment list is empty or unreadable; the adds below then pass -1
            // as their segment, and the read-back must report -1 back for the check to pass.
            int defaultSegmentID = -1;
            var segments = GetSegmentsTest();
            // A failed fetch has been reported and gives null; the run goes on as with no segments.
            if (segments != null && segments.Count > 0)
            {
                // Picks the first segment with a non-negative id, in the order the API reported
                // them.
                var defaultSegment = segments.Find(x => x.id >= 0);
                if (defaultSegment == null)
                    throw new Exception("Could not find 'Default Segment' segment! Have you segmented yout OnGuard system?");
                defaultSegmentID = defaultSegment.id;
            }

            // The -2 is forwarded unchanged as the segment filter, the same value DelegateGetItem
            // uses for every id lookup.
            var badgeTypes = GetBadgeTypesTest(-2);

            // Both badges below use badge type id 1. A failed listing (null) is treated like a
            // missing type and stops the run here.
            var employeeBadgeType = badgeTypes == null ? null : badgeTypes.Find(x => x.id == 1);
            if(employeeBadgeType == null)
                throw new Exception("Could not find 'Employee' badge type!");

            // The listings are only checked and reported; their results are not used. Each add
            // passes delete=false so the item survives the check, can be referenced by the person
            // and badges, and is removed at the end of Test.
            GetAccessLevelsTest(-2);
            var accessLevel = AddAccessLevelTest(defaultSegmentID, "OGAPI_" + uniqueKey, false);

            GetTitlesTest(-2);
            var title = AddTitleTest(defaultSegmentID, "OGAPI_" + uniqueKey, false);

            GetDepartmentsTest(-2);
            var department = AddDepartmentTest(defaultSegmentID, "OGAPI_" + uniqueKey, false);

            GetDivisionsTest(-2);
            var division = AddDivisionTest(defaultSegmentID, "OGAPI_" + uniqueKey, false);

            GetLocationsTest(-2);
            var location = AddLocationTest(defaultSegmentID, "OGAPI_" + uniqueKey, false);

            GetBuildingsTest(-2);
            var building = AddBuildingTest(defaultSegmentID, "OGAPI_" + uniqueKey, false);

            // The file is opened relative to the working directory. Any failure to open or read it
            // leaves picture null, and the person is then added and compared with a null picture
            // on both sides.
            Byte[] picture = null;
            try
            {
                var fs = new FileStream("DataConduITPictureTest.bmp", FileMode.Open, FileAccess.Read);
                using (MemoryStream ms = new MemoryStream())
                {
                    fs.CopyTo(ms);
                    picture = ms.ToArray();
                }
                fs.Close();
            }
            catch
            {
                _stream.WriteLine("Could not open picture. Continuing tests without picture.");
            }

            // Items whose add failed are passed as id 0. The key string doubles as the ssno value.
            // With delete false the person outlives its own check and is deleted further down,
            // after its badge.
            var person = AddPersonTest(
                "OGAPI_FN",
                "OGAPI_MN",
                "OGAPI_LN",
                uniqueKey.ToString(),
                "OGAPI_ADDR",
                "OGAPI_CITY",
                "OGAPI_STATE",
                "OGAPI_ZIP",
                "0-123-456-7890",
                "0-123-456-7891",
                new DateTime(1985, 1, 10),
                "OGAPI_EMAIL@HOST.COM",
                title == null ? 0 : title.id,
                department == null ? 0 : department.id,
                division == null ? 0 : division.id,
                location == null ? 0 : location.id,
                building == null ? 0 : building.id,
                "OGAPITST",
                "OGAPITST",
                picture,
                false);

            if(person != null)
            {
                // Without the access level no badge is attempted, but the person is still deleted.
                if(accessLevel != null)
                {
                    // The PIN is the key's own four digits: for key 4821, "4821" + 2 gives
                    // "48212", and Substring(0, 4) gives "4821". The credential is the key, the
                    // issue code key+1 and embossed key+3; status 1 and use limit 63 are fixed.
                    var badge = AddBadgeTest(person.id, employeeBadgeType.id, 1, uniqueKey, uniqueKey + 1, (uniqueKey.ToString() + 2).Substring(0, 4), uniqueKey + 3, true, true, new DateTime(2000, 3, 10), new DateTime(2020, 6, 12), 63, new int[] { accessLevel.id }, false);
                    // Differs from the first badge only in its credential (key+1); its returned
                    // object is not kept.
                    AddBadgeTest(person.id, employeeBadgeType.id, 1, uniqueKey + 1, uniqueKey + 1, (uniqueKey.ToString() + 2).Substring(0, 4), uniqueKey + 3, true, true, new DateTime(2000, 3, 10), new DateTime(2020, 6, 12), 63, new int[] { accessLevel.id }, false);
                    // The badge is deleted before the person it points to.
                    if (badge != null)
                        DeleteBadgeTest(badge);
                }
                DeletePersonTest(person);
            }

            // The lookup items go last because the person and badges refer to them; each is
            // deleted only if its add returned an object.
            if(accessLevel != null)
                DeleteAccessLevelTest(accessLevel);
            if(title != null)
                DeleteTitleTest(title);
            if(department != null)
                DeleteDepartmentTest(department);
            if(division != null)
                DeleteDivisionTest(division);
            if(location != null)
                DeleteLocationTest(location);
            if(building != null)
                DeleteBuildingTest(building);
        }

        /// <summary>
        /// An empty list is a FAIL only when failIfEmpty is set, and that list is still returned.
        /// An exception, including the one list.Count raises on a null list when failIfEmpty is
        /// set, is reported as FAIL and null is returned; Test checks for that null on segments and
        /// badge types.
        /// </summary>
        private List<T> GetListTest<T>(string testName, Func<List<T>> getCallback, bool failIfEmpty)
        {
            List<T> list = null;

            try
            {
                list = getCallback();

                if (failIfEmpty && list.Count == 0)
                    Result(testName, "Empty list");
                else
                    Result(testName);
                return list;
            }
            catch(Exception e)
            {
                Result(testName, "Exception caught[" + e.Message + "]");
            }

            return list;
        }

        /// <summary>
        /// Adds an item, reads it back by id, compares the two, then optionally deletes it. Returns
        /// default(T) (null for these classes) only when the add itself throws. After a read-back
        /// exception or a failed compare the added object is still returned, so the caller can
        /// still delete what was created.
        /// </summary>
        private T AddTest<T, U>(string testName, Func<T> addCallback, Func<U, T> getCallback, Func<T, T, string> compareCallback, Action<U> deleteCallback)
        {
            T added = default(T);

            try
            {
                added = addCallback();
            }
            catch(Exception e)
            {
                Result(testName, "Exception caught on adding operation [" + e.Message + "]");
                return added;
            }

            // The id comes from the public "id" field and is converted to U, which is int for
            // every caller here, so T must expose such a field.
            U id = (U)Convert.ChangeType(added.GetType().GetField("id").GetValue(added), typeof(U));

            T gotted;
            try
            {
                gotted = getCallback(id);
            }
            catch(Exception e)
            {
                Result(testName, "Exception caught on getting by id operation [" + e.Message + "]");
                return added;
            }

            // A null read-back is a FAIL that skips both the compare and the delete, so the item
            // stays in place.
            if (gotted == null)
                Result(testName, "Could not find");
            else
            {
                // A null from compareCallback means PASS, and any message means FAIL. The delete
                // that follows runs whether the compare passed or not, and it is not re-checked by
                // a later read.
                Result(testName, compareCallback(added, gotted));

                if (deleteCallback != null)
                {
                    try
                    {
                        deleteCallback(id);
                    }
                    catch(Exception e)
                    {
                        Result(testName, "Exception caught on deleting operation [" + e.Message + "]");
                        return added;
                    }
                }
            }

            return added;
        }
        
        /// <summary>
        /// Passes only when the delete returns normally and a fresh read by the same id yields
        /// null. A delete exception ends the check before the read-back.
        /// </summary>
        private void DeleteTest<T, U>(string testName, U id, Action<U> deleteCallback, Func<U, T> getCallback)
        {
            try
            {
                deleteCallback(id);
            }
            catch(Exception e)
            {
                Result(testName, "Exception caught on deleting operation [" + e.Message + "]");
                return;
            }

            T gotted;
            try
            {
                gotted = getCallback(id);
            }
            catch(Exception e)
            {
                Result(testName, "Exception caught on getting by id operation [" + e.Message + "]");
                return;
            }

            if (gotted != null)
                Result(testName, "Still exists");
            else
                Result(testName);
        }


        /// <summary>
        /// Segments arrive one by one through a callback. They are gathered into a new list on each
        /// call, then judged by GetListTest.
        /// </summary>
        public List<TestNamedObject> GetSegmentsTest(bool failIfEmpty = true)
        {
            return GetListTest("GetSegments", () =>
            {
                var newList = new List<TestNamedObject>();
                _api.GetSegments((id, name) =>
                {
                    newList.Add(new TestNamedObject(id, name));
                });
                return newList;
            }, failIfEmpty);
        }
        
        /// <summary>
        /// The fields must stay public because TestFields and AddTest read them by name through
        /// reflection.
        /// </summary>
        public class TestNamedObject
        {
            public int id;
            public string name;

            public TestNamedObject(int id, string name)
            {
                this.id = id;
                this.name = name;
            }
        }

        private TestListItem NewItem(int id, int segmentID, string name)
        {
            return new TestListItem(id, segmentID, name);
        }
        
        /// <summary>
        /// Shared shape for every segment-scoped lookup; TestItemFields compares id, segmentID and
        /// name.
        /// </summary>
        public class TestListItem : TestNamedObject
        {
            public int segmentID;

            public TestListItem(int id, int segmentID, string name) : base(id, name)
            {
                this.segmentID = segmentID;
            }

        }
        
        /// <summary>
        /// Turns a listing call into the get-by-id that AddTest and DeleteTest need. Each call
        /// fetches the whole list with segment -2 and returns the first item with a matching id, or
        /// null when absent, which is the result DeleteTest needs in order to pass.
        /// </summary>
        private Func<int, TestListItem> DelegateGetItem(Action<Action<int, int, string>, int> callback)
        {
            return (id) =>
            {
                List<TestListItem> list = new List<TestListItem>();
                callback((iid, siid, name) => { list.Add(new TestListItem(iid, siid, name)); }, -2);
                return list.Find(x => x.id == id);
            };
        }

        /// <summary>
        /// Wraps a listing call in a factory that builds a fresh list each time; segmentID is
        /// forwarded unchanged.
        /// </summary>
        private Func<List<TestListItem>> DelegateGetItems(Action<Action<int, int, string>, int> callback, int segmentID)
        {
            return () =>
            {
                List<TestListItem> list = new List<TestListItem>();
                callback((iid, siid, name) => { list.Add(new TestListItem(iid, siid, name)); }, segmentID);
                return list;
            };
        }

        /// <summary>
        /// The id returned by the API replaces the placeholder 0 in the object initializer, so the
        /// object holds exactly what was requested plus its new id. If the API throws, no object is
        /// produced and AddTest reports the add as failed.
        /// </summary>
        private Func<TestListItem> DelegateAddItem(Func<int, string, int> callback, int segmentID, string name)
        {
            return () =>
            {
                return new TestListItem(0, segmentID, name) { id = callback(segmentID, name) };
            };
        }

        /// <summary>
        /// Example: an item added with segment 3 and name "OGAPI_4821" passes only if the read-back
        /// reports the same id, segment 3 and the same name.
        /// </summary>
        private string TestItemFields(TestListItem i1, TestListItem i2)
        {
            return TestFields(i1, i2, new string[] { "id", "segmentID", "name" });
        }


        /// <summary>
        /// Like every Get*Test below, it reports under its own test name, and by default an empty
        /// result counts as a FAIL.
        /// </summary>
        public List<TestListItem> GetBadgeTypesTest(int segmentID = -2, bool failIfEmpty = true)                                                   
        {
            return GetListTest("GetBadgeTypes", DelegateGetItems(_api.GetBadgeTypes, segmentID), failIfEmpty);
        }
        
        public List<TestListItem> GetAccessLevelsTest(int segmentID = -2, bool failIfEmpty = true)                                                
        {
            return GetListTest("GetAccessLevels", DelegateGetItems(_api.GetAccessLevels, segmentID), failIfEmpty);
        }

        /// <summary>
        /// With delete true, the default, a standalone call removes the item after its check; Test
        /// passes false and removes it through DeleteAccessLevelTest. The cast gives the
        /// conditional a type, since a method group and null have none on their own.
        /// </summary>
        public TestListItem AddAccessLevelTest(int segmentID, string name, bool delete = true)                                                     
        {
            return AddTest("AddAccessLevel", DelegateAddItem(_api.AddAccessLevel, segmentID, name), DelegateGetItem(_api.GetAccessLevels), TestItemFields, delete ? (Action<int>)_api.DeleteAccessLevel : null);
        }

        /// <summary>
        /// Only the item's id is used.
        /// </summary>
        public void DeleteAccessLevelTest(TestListItem accessLevel)
        {
            DeleteTest("DeleteAccessLevel", accessLevel.id, _api.DeleteAccessLevel, DelegateGetItem(_api.GetAccessLevels));
        }
        
        public List<TestListItem> GetTitlesTest(int segmentID = -2, bool failIfEmpty = true)                                                       
        {
            return GetListTest("GetTitles", DelegateGetItems(_api.GetTitles, segmentID), failIfEmpty);
        }
        
        public TestListItem AddTitleTest(int segmentID, string name, bool delete = true)                                                           
        {
            // Same flow as AddAccessLevelTest, checked against the title listing.
            return AddTest("AddTitle", DelegateAddItem(_api.AddTitle, segmentID, name), DelegateGetItem(_api.GetTitles), TestItemFields, delete ? (Action<int>)_api.DeleteTitle : null);
        }

        public void DeleteTitleTest(TestListItem title)
        {
            DeleteTest("DeleteTitle", title.id, _api.DeleteTitle, DelegateGetItem(_api.GetTitles));
        }
        
        public List<TestListItem> GetDepartmentsTest(int segmentID = -2, bool failIfEmpty = true)                                                  
        {
            return GetListTest("GetDepartments", DelegateGetItems(_api.GetDepartments, segmentID), failIfEmpty);
        }
        
        public TestListItem AddDepartmentTest(int segmentID, string name, bool delete = true)                                                      
        {
            // Same flow as AddAccessLevelTest, checked against the department listing.
            return AddTest("AddDepartment", DelegateAddItem(_api.AddDepartment, segmentID, name), DelegateGetItem(_api.GetDepartments), TestItemFields, delete ? (Action<int>)_api.DeleteDepartment : null);
        }
        
        public void DeleteDepartmentTest(TestListItem department)
        {
            DeleteTest("DeleteDepartment", department.id, _api.DeleteDepartment, DelegateGetItem(_api.GetDepartments));
        }
        
        public List<TestListItem> GetDivisionsTest(int segmentID = -2, bool failIfEmpty = true)                                                    
        {
            return GetListTest("GetDivisions", DelegateGetItems(_api.GetDivisions, segmentID), failIfEmpty);
        }

        public TestListItem AddDivisionTest(int segmentID, string name, bool delete = true)                                                        
        {
            // Same flow as AddAccessLevelTest, checked against the division listing.
            return AddTest("AddDivision", DelegateAddItem(_api.AddDivision, segmentID, name), DelegateGetItem(_api.GetDivisions), TestItemFields, delete ? (Action<int>)_api.DeleteDivision : null);
        }

        public void DeleteDivisionTest(TestListItem division)
        {
            DeleteTest("DeleteDivision", division.id, _api.DeleteDivision, DelegateGetItem(_api.GetDivisions));
        }
        
        public List<TestListItem> GetLocationsTest(int segmentID = -2, bool failIfEmpty = true)                                                    
        {
            return GetListTest("GetLocations", DelegateGetItems(_api.GetLocations, segmentID), failIfEmpty);
        }
        
        public TestListItem AddLocationTest(int segmentID, string name, bool delete = true)                                                        
        {
            // Same flow as AddAccessLevelTest, checked against the location listing.
            return AddTest("AddLocation", DelegateAddItem(_api.AddLocation, segmentID, name), DelegateGetItem(_api.GetLocations), TestItemFields, delete ? (Action<int>)_api.DeleteLocation : null);
        }

        public void DeleteLocationTest(TestListItem location)
        {
            DeleteTest("DeleteLocation", location.id, _api.DeleteLocation, DelegateGetItem(_api.GetLocations));
        }
        
        public List<TestListItem> GetBuildingsTest(int segmentID = -2, bool failIfEmpty = true)                                                    
        {
            return GetListTest("GetBuildings", DelegateGetItems(_api.GetBuildings, segmentID), failIfEmpty);
        }
        
        public TestListItem AddBuildingTest(int segmentID, string name, bool delete = true)                                                        
        {
            // Same flow as AddAccessLevelTest, checked against the building listing.
            return AddTest("AddBuilding", DelegateAddItem(_api.AddBuilding, segmentID, name), DelegateGetItem(_api.GetBuildings), TestItemFields, delete ? (Action<int>)_api.DeleteBuilding : null);
        }
        
        public void DeleteBuildingTest(TestListItem building)
        {
            DeleteTest("DeleteBuilding", building.id, _api.DeleteBuilding, DelegateGetItem(_api.GetBuildings));
        }

        /// <summary>
        /// The true flag and the id are passed through as given. The callback overwrites person on
        /// each call, so if it fires more than once the last record wins, and null means nothing
        /// came back.
        /// </summary>
        private TestPerson GetPerson(int id)
        {
            TestPerson person = null;
            _api.GetPersons((pid, fn, mn, ln, ssno, addr, city, state, zip, ph, oph, bd, em, tid, dpid, diid, lid, bid, flr, ext, pic) =>
            {
                person = new TestPerson(pid, fn, mn, ln, ssno, addr, city, state, zip, ph, oph, bd, em, tid, dpid, diid, lid, bid, flr, ext, pic);
            }, true, id);
            return person;
        }

        /// <summary>
        /// The field names are the strings AddPersonTest compares, including the spelling "addess".
        /// Renaming a field without updating that list makes GetField return null.
        /// </summary>
        public class TestPerson
        {
            public int id;
            public string firstName;
            public string midName;
            public string lastName;
            public string ssno;
            public string addess;
            public string city;
            public string state;
            public string zip;
            public string phone;
            public string officePhone;
            public DateTime birthDate;
            public string email;
            public int titleID;
            public int departmentID;
            public int divisionID;
            public int locationID;
            public int buildingID;
            public string floor;
            public string extension;
            public Byte[] picture;

            public TestPerson(int id, string firstName, string midName, string lastName, string ssno, string addess, string city, string state, string zip, string phone, string officePhone, DateTime birthDate, string email, int titleID, int departmentID, int divisionID, int locationID, int buildingID, string floor, string extension, Byte[] picture = null)
            {
                this.id = id;
                this.firstName = firstName;
                this.midName = midName;
                this.lastName = lastName;
                this.ssno = ssno;
                this.addess = addess;
                this.city = city;
                this.state = state;
                this.zip = zip;
                this.phone = phone;
                this.officePhone = officePhone;
                this.birthDate = birthDate;
                this.email = email;
                this.titleID = titleID;
                this.departmentID = departmentID;
                this.divisionID = divisionID;
                this.locationID = locationID;
                this.buildingID = buildingID;
                this.floor = floor;
                this.extension = extension;
                this.picture = picture;
            }
        }
        
        /// <summary>
        /// The expected object is built from the arguments, not from what the API stores. The API
        /// argument after lastName is null and has no matching field, so it is never compared. The
        /// picture compares element by element, so null and null match but null and any array do
        /// not.
        /// </summary>
        public TestPerson AddPersonTest(string firstName, string midName, string lastName, string ssno, string address, string city, string state, string zip, string phone, string officePhone, DateTime birthDate, string email, int titleID, int departmentID, int divisionID, int locationID, int buildingID, string floor, string extension, Byte[] picture = null, bool delete = true)
        {
            return AddTest("AddPerson",
                () =>
                {
                    return new TestPerson(0, firstName, midName, lastName, ssno, address, city, state, zip, phone, officePhone, birthDate, email, titleID, departmentID, divisionID, locationID, buildingID, floor, extension, picture) { id = _api.AddPerson(firstName, midName, lastName, null, ssno, address, city, state, zip, phone, officePhone, birthDate, email, titleID, departmentID, divisionID, locationID, buildingID, floor, extension, picture) };
                },
                GetPerson,
                (p1, p2) => { return TestFields(p1, p2, new string[] { "id", "firstName", "midName", "lastName", "ssno", "addess", "city", "state", "zip", "phone", "officePhone", "birthDate", "email", "titleID", "departmentID", "divisionID", "locationID", "buildingID", "floor", "picture", "extension" }); },
                delete ? (Action<int>)_api.DeletePerson : null);
        }

        public void DeletePersonTest(TestPerson person)
        {
            DeleteTest("DeletePerson", person.id, _api.DeletePerson, GetPerson);
        }

        /// <summary>
        /// The callback overwrites badge on each call, so the last record wins; null means no badge
        /// has that id.
        /// </summary>
        private TestBadge GetBadge(int id)
        {
            TestBadge badge = null;
            _api.GetBadges((bk, pid, bid, stat, cid, ic, pin, em, uet, apbex, af, at, ul, als) =>
            {
                badge = new TestBadge(bk, pid, bid, stat, cid, ic, pin, em, uet, apbex, af, at, ul, als);
            }, id);
            return badge;
        }

        /// <summary>
        /// accessLevels is compared as a whole array, so its order and count must match what the
        /// API returns.
        /// </summary>
        public class TestBadge
        {
            public int id;
            public int personID;
            public int badgeTypeID;
            public int status;
            public long credentialID;
            public int issueCode;
            public string pin;
            public int embossed;
            public bool useExtendedTimes;
            public bool apbExempt;
            public DateTime activeFrom;
            public DateTime activeTo;
            public int useLimit;
            public int[] accessLevels;

            public TestBadge(int id, int personID, int badgeTypeID, int status, Int64 credentialID, int issueCode, string pin, int embossed, bool useExtendedTimes, bool apbExempt, DateTime activeFrom, DateTime activeTo, int useLimit, int[] accessLevels)
            {
                this.id = id;
                this.personID = personID;
                this.badgeTypeID = badgeTypeID;
                this.status = status;
                this.credentialID = credentialID;
                this.issueCode = issueCode;
                this.pin = pin;
                this.embossed = embossed;
                this.useExtendedTimes = useExtendedTimes;
                this.apbExempt = apbExempt;
                this.activeFrom = activeFrom;
                this.activeTo = activeTo;
                this.useLimit = useLimit;
                this.accessLevels = accessLevels;
            }
        }

        /// <summary>
        /// pin is not among the compared fields, so a PIN that differs on read-back does not fail
        /// the check; every other field, including the access level array, must match.
        /// </summary>
        public TestBadge AddBadgeTest(int personID, int badgeTypeID, int status, Int64 credentialID, int issueCode, string pin, int embossed, bool useExTimes, bool apbExcept, DateTime activeFrom, DateTime activeTo, int useLimit, int[] accessLevels, bool delete = true)
        {
            return AddTest("AddBadge",
                () =>
                {
                    return new TestBadge(0, personID, badgeTypeID, status, credentialID, issueCode, pin, embossed, useExTimes, apbExcept, activeFrom, activeTo, useLimit, accessLevels) { id = _api.AddBadge(personID, badgeTypeID, status, credentialID, issueCode, pin, embossed, useExTimes, apbExcept, activeFrom, activeTo, useLimit, accessLevels) };
                },
                GetBadge,
                (b1, b2) => { return TestFields(b1, b2, new string[] { "id", "personID", "badgeTypeID", "status", "credentialID", "issueCode", "embossed", "useExtendedTimes", "apbExempt", "activeFrom", "activeTo", "useLimit", "accessLevels" }); },
                delete ? (Action<int>)_api.DeleteBadge : null);
        }

        /// <summary>
        /// Passes only when GetBadge finds nothing under the old id after the delete.
        /// </summary>
        public void DeleteBadgeTest(TestBadge badge)
        {
            DeleteTest("DeleteBadge", badge.id, _api.DeleteBadge, GetBadge);
        }

    }
}
