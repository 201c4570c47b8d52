/*
 * Exposes OnGuard data through WMI via System.Management: segments, badge types, access levels and
 * other named lookup lists, cardholders with an optional picture, and badges with their access
 * levels. The constructor connects, binds one ManagementClass per WMI class, tests read access and
 * probes the cardholder schema, and throws OnGuardAPIException if any step fails. Reads build WQL
 * SELECT queries and hand each row to a caller callback instead of returning collections. Most
 * writes make an instance from a shared class object, set only the supplied fields and Put it,
 * then parse the new key from the returned path; WMI errors become OnGuardAPIException.
 */
using System;
using System.Management;
using System.Collections.Generic;
using System.IO;

namespace OnGuardUtilities.API
{
    /// <summary>
    /// Every public method works through the scope and the class objects that the constructor sets
    /// once for the life of the instance.
    /// </summary>
    public class DataConduITAPI : IOnGuardAPI
    {
        /// <summary>
        /// Scope that every search runs against; it is assigned only after Connect has succeeded.
        /// </summary>
        private ManagementScope _scope;
        /// <summary>
        /// One class object per OnGuard WMI class, bound in the constructor. NewInstance disposes
        /// and reuses these for every add and delete, and searches read their ClassPath.ClassName
        /// to build queries.
        /// </summary>
        private ManagementClass _segmentMC, _badgeTypeMC, _accessLevelMC, _titleMC, _departmentMC, _divisionMC, _locationMC, _buildingMC, _badgeMC, _personMC, _pictureMC, _accessLevelAssignmentMC;
        /// <summary>
        /// Set once in the constructor from the cardholder class schema and returned unchanged by
        /// IsPersonSegmented.
        /// </summary>
        private bool _isPersonSegmented;
        /// <summary>
        /// These filter values are matched by GetPersons and written by AddPerson for picture
        /// records, so changing only one side would stop stored pictures from being found.
        /// </summary>
        private const int _pictureDataType = 0;
        private const int _pictureObjectType = 1;

        /// <summary>
        /// Defaults to the root\OnGuard namespace on the local machine, written as "." in the path.
        /// </summary>
        public DataConduITAPI() : this(new ManagementScope("\\\\.\\root\\OnGuard"))
        {
        }

        /// <summary>
        /// Steps run in order: connect, bind the classes, test read access with a query, then probe
        /// the schema. Each failing step raises OnGuardAPIException, so a constructed instance is
        /// always connected.
        /// </summary>
        public DataConduITAPI(ManagementScope scope)
        {
            // Connect to WMI scope
            try {
                // Any exception from Connect, or a scope that still reports itself unconnected, is
                // replaced by one message, and the original exception is not kept as the inner
                // exception.
                scope.Connect();
                if (!scope.IsConnected)
                    throw new Exception();
            } catch (Exception) {
                throw new OnGuardAPIException("Unable to connect to OnGuard!");
            }

            _scope = scope;

            // Initialize the ManagementClass objects
            _segmentMC = new ManagementClass(scope, new ManagementPath("Lnl_Segment"), null);
            _badgeTypeMC = new ManagementClass(scope, new ManagementPath("Lnl_BadgeType"), null);
            _accessLevelMC = new ManagementClass(scope, new ManagementPath("Lnl_AccessLevel"), null);
            _titleMC = new ManagementClass(scope, new ManagementPath("Lnl_Title"), null);
            _departmentMC = new ManagementClass(scope, new ManagementPath("Lnl_Department"), null);
            _divisionMC = new ManagementClass(scope, new ManagementPath("Lnl_Division"), null);
            _locationMC = new ManagementClass(scope, new ManagementPath("Lnl_Location"), null);
            _buildingMC = new ManagementClass(scope, new ManagementPath("Lnl_Building"), null);
            _badgeMC = new ManagementClass(scope, new ManagementPath("Lnl_Badge"), null);
            _personMC = new ManagementClass(scope, new ManagementPath("Lnl_Cardholder"), null);
            _pictureMC = new ManagementClass(scope, new ManagementPath("Lnl_MultimediaObject"), null);
            _accessLevelAssignmentMC = new ManagementClass(scope, new ManagementPath("Lnl_AccessLevelAssignment"), null);

            try {
                // These reads are done only to touch each class object. Any exception they raise
                // is reported as one error that does not say which class failed.
                _segmentMC.ClassPath.ToString();
                _badgeTypeMC.ClassPath.ToString();
                _accessLevelMC.ClassPath.ToString();
                _titleMC.ClassPath.ToString();
                _departmentMC.ClassPath.ToString();
                _divisionMC.ClassPath.ToString();
                _locationMC.ClassPath.ToString();
                _buildingMC.ClassPath.ToString();
                _badgeMC.ClassPath.ToString();
                _personMC.ClassPath.ToString();
                _pictureMC.ClassPath.ToString();
                _accessLevelAssignmentMC.ClassPath.ToString();
            } catch {
                throw new OnGuardAPIException("Unable to access to all objects!");
            }

            bool permission = false;
            // Lists badge types with -2, which means no segment filter. The flag turns true only
            // if at least one row comes back, so any query that returns nothing ends in
            // "Permission denied", including one on an empty badge type table.
            GetBadgeTypes((id, segmentID, name) => { permission = true; }, -2);
            if (!permission)
                throw new OnGuardAPIException("Permission denied!");

            _isPersonSegmented = false;
            try {
                // The property indexer throws when the cardholder class has no PRIMARYSEGMENTID
                // property, and the empty catch turns that into false. True means AddPerson's
                // segmentID has a property to go into.
                _isPersonSegmented = !(_personMC.Properties["PRIMARYSEGMENTID"] == null);
            } catch {
            }
        }

        /// <summary>
        /// Writes a class's schema to the given writer. It prints one line per property with its
        /// CIM type, then each method with its input and output parameters when those objects are
        /// present; it only reads c.Properties and c.Methods.
        /// </summary>
        public static void ClassDump(ManagementClass c, TextWriter stream)
        {
            stream.WriteLine("Class {0} properties:", c.Path);
            foreach (PropertyData p in c.Properties)
                stream.WriteLine("[{0}] {1}", p.Type.ToString(), p.Name);

            stream.WriteLine("Class {0} methods:", c.Path);
            foreach (MethodData m in c.Methods) {
                stream.WriteLine("{0}()", m.Name);
                if (m.InParameters != null) {
                    stream.WriteLine("\tInput parameters:");
                    foreach (PropertyData p in m.InParameters.Properties)
                        stream.WriteLine("\t\t[{0}] {1}", p.Type.ToString(), p.Name);
                }
                if (m.OutParameters != null) {
                    stream.WriteLine("\tOutput parameters:");
                    foreach (PropertyData p in m.OutParameters.Properties)
                        stream.WriteLine("\t\t[{0}] {1}", p.Type.ToString(), p.Name);
                }
            }
        }

        /// <summary>
        /// Extracts a key value from the text of a ManagementPath. For path text ending in
        /// Lnl_Title.ID="17", the pattern is .ID=", the characters up to the next quote are 17, and
        /// ChangeType makes them the int 17. The text must contain the pattern and a closing quote
        /// after it.
        /// </summary>
        private static T GetID<T>(ManagementPath path, string idField = "ID")
        {
            string pattern = "." + idField + "=\"";
            string text = Convert.ToString(path);
            int startPos = text.IndexOf(pattern) + pattern.Length;
            int length = text.IndexOf("\"", startPos) - startPos;
            return (T)(Convert.ChangeType(text.Substring(startPos, length), typeof(T)));
        }

        /// <summary>
        /// Every add and delete starts here, so the shared class object is disposed once per call
        /// before the new instance is made from it.
        /// </summary>
        private static ManagementObject NewInstance(ManagementClass mc)
        {
             // Dispose needed in order to get fresh object results
            mc.Dispose();
            return mc.CreateInstance();
        }

        private static string TruncateString(string str, int length)
        {
            // Returns at most length characters, so ("ABCDEFGHIJ", 8) gives "ABCDEFGH". str must
            // not be null, which is why callers test for null first.
            return str.Length > length ? str.Substring(0, length) : str;
        }

        /// <summary>
        /// Deletes by building an object path from the class path plus an unquoted key, for example
        /// the class path then .ID=42. An id of 0 does nothing.
        /// </summary>
        private static void Delete(ManagementClass mc, int id, string idField = "ID")
        {
            if (id != 0) {
                ManagementObject obj = NewInstance(mc);
                obj.Path = new ManagementPath(obj.ClassPath + "." + idField + "=" + id);
                try {
                    obj.Delete();
                } catch (ManagementException ex) {
                    throw new OnGuardAPIException(ex.Message);
                }
            }
        }

        public void GetSegments(Action<int, string> callback)
        {
            // Segments are listed without a filter and reported as (ID, NAME) only, unlike
            // GetListItems, which also passes SEGMENTID.
            string query = "SELECT * FROM " + _segmentMC.ClassPath.ClassName;
            var searcher = new ManagementObjectSearcher(_scope, new ObjectQuery(query));
            foreach (ManagementObject obj in searcher.Get()) {
                var id = Convert.ToInt32(obj["ID"]);
                var name = Convert.ToString(obj["NAME"]);
                callback(id, name);
            }
        }

        // Generic function for Lnl_BadgeType, Lnl_AccessLevel, Lnl_Title, Lnl_Department, Lnl_Division, Lnl_Location, Lnl_Building, etc.
        private static void GetListItems(ManagementClass mc, Action<int, int, string> callback, int segmentID = -2)
        {
            // A segmentID of -2 means every segment. Any other value, including -1 or 0, adds a
            // WHERE clause; for the title class, 3 gives SELECT * FROM Lnl_Title WHERE
            // SEGMENTID=3.
            string query = "SELECT * FROM " + mc.ClassPath.ClassName;
            if (segmentID != -2)
                query += " WHERE SEGMENTID=" + segmentID;
            // Uses the class's own scope, which the constructor set to the same scope as _scope.
            var searcher = new ManagementObjectSearcher(mc.Scope, new ObjectQuery(query));
            foreach (ManagementObject obj in searcher.Get()) {
                var id = Convert.ToInt32(obj["ID"]);
                // Convert.ToInt32 turns a null property into 0, so rows without a SEGMENTID are
                // reported with segment 0.
                var segmentId = Convert.ToInt32(obj["SEGMENTID"]);
                var name = Convert.ToString(obj["NAME"]);
                callback(id, segmentId, name);
            }
        }

        // Generic function for Lnl_BadgeType, Lnl_AccessLevel, Lnl_Title, Lnl_Department, Lnl_Division, Lnl_Location, Lnl_Building, etc.
        private static int AddListItem(ManagementClass mc, int segmentID, string name, int maxNameLength)
        {
            // The name is cut to maxNameLength before Put. A null name throws from TruncateString
            // before anything is written.
            ManagementObject item = NewInstance(mc);
            item["SEGMENTID"] = segmentID;
            item["NAME"] = TruncateString(name, maxNameLength);
            try {
                // Put returns the new object's path, from which GetID parses the ID. A parse error
                // is not a ManagementException, so it is not translated.
                return GetID<int>(item.Put()); // _ID
            } catch (ManagementException ex) {
                throw new OnGuardAPIException(ex.Message);
            }
        }

        // Specific functions
        public void GetBadgeTypes(Action<int, int, string> callback, int segmentID = -2)
        {
            GetListItems(_badgeTypeMC, callback, segmentID);
        }

        public void GetAccessLevels(Action<int, int, string> callback, int segmentID = -2)
        {
            GetListItems(_accessLevelMC, callback, segmentID);
        }

        public int AddAccessLevel(int segmentID, string name)
        {
            // Access level names allow 64 characters; titles, departments, divisions, locations
            // and buildings allow 32.
            return AddListItem(_accessLevelMC, segmentID, name, 64);
        }

        public void DeleteAccessLevel(int id)
        {
            Delete(_accessLevelMC, id);
        }

        public void GetTitles(Action<int, int, string> callback, int segmentID = -2)
        {
            GetListItems(_titleMC, callback, segmentID);
        }

        public int AddTitle(int segmentID, string name)
        {
            return AddListItem(_titleMC, segmentID, name, 32);
        }

        public void DeleteTitle(int id)
        {
            Delete(_titleMC, id);
        }

        public void GetDepartments(Action<int, int, string> callback, int segmentID = -2)
        {
            GetListItems(_departmentMC, callback, segmentID);
        }

        public int AddDepartment(int segmentID, string name)
        {
            return AddListItem(_departmentMC, segmentID, name, 32);
        }

        public void DeleteDepartment(int id)
        {
            Delete(_departmentMC, id);
        }

        public void GetDivisions(Action<int, int, string> callback, int segmentID = -2)
        {
            GetListItems(_divisionMC, callback, segmentID);
        }

        public int AddDivision(int segmentID, string name)
        {
            return AddListItem(_divisionMC, segmentID, name, 32);
        }

        public void DeleteDivision(int id)
        {
            Delete(_divisionMC, id);
        }

        public void GetLocations(Action<int, int, string> callback, int segmentID = -2)
        {
            GetListItems(_locationMC, callback, segmentID);
        }

        public int AddLocation(int segmentID, string name)
        {
            return AddListItem(_locationMC, segmentID, name, 32);
        }

        public void DeleteLocation(int id)
        {
            Delete(_locationMC, id);
        }

        public void GetBuildings(Action<int, int, string> callback, int segmentID = -2)
        {
            GetListItems(_buildingMC, callback, segmentID);
        }

        public int AddBuilding(int segmentID, string name)
        {
            return AddListItem(_buildingMC, segmentID, name, 32);
        }

        public void DeleteBuilding(int id)
        {
            Delete(_buildingMC, id);
        }

        public void GetPersons(
            Action<
                int,                    // ID
                string,                 // First name
                string,                 // Middle name
                string,                 // Last name
                string,                 // SSNO
                string,                 // Address
                string,                 // City
                string,                 // State
                string,                 // Zip
                string,                 // Phone
                string,                 // Office Phone
                DateTime,               // Birth date
                string,                 // Email
                int,                    // Title ID
                int,                    // Department ID
                int,                    // Division ID
                int,                    // Location ID
                int,                    // Building ID
                string,                 // Floor
                string,                 // Extension
                byte[]                  // Picture
                > callback, bool withPicture = false, int id = -1)
        {
            // The default id of -1, or any other negative value, returns every cardholder; an id
            // of 0 or above filters on ID.
            string query = "SELECT * FROM " + _personMC.ClassPath.ClassName;
            if (id >= 0)
                query += " WHERE ID=" + id;
            var searcher = new ManagementObjectSearcher(_scope, new ObjectQuery(query));
            foreach (ManagementObject obj in searcher.Get()) {
                // ID
                var _id = Convert.ToInt32(obj["ID"]);

                // FirstName
                var firstName = Convert.ToString(obj["FIRSTNAME"]);

                // MidName
                var midName = Convert.ToString(obj["MIDNAME"]);

                // LastName
                var lastName = Convert.ToString(obj["LASTNAME"]);

                // SSNO
                var ssno = Convert.ToString(obj["SSNO"]);

                // ADDR1
                var address = Convert.ToString(obj["ADDR1"]);

                // CITY
                var city = Convert.ToString(obj["CITY"]);

                // STATE
                var state = Convert.ToString(obj["STATE"]);

                // ZIP
                var zip = Convert.ToString(obj["ZIP"]);

                // PHONE
                var phone = Convert.ToString(obj["PHONE"]);

                // OPHONE
                var oPhone = Convert.ToString(obj["OPHONE"]);

                // BDATE
                var bdate = Convert.ToString(obj["BDATE"]);
                // Convert.ToString turns a missing BDATE into an empty string, which becomes
                // default(DateTime). AddPerson treats that same value as no birth date, so an
                // unset date round-trips.
                var birthDate = (bdate != null && bdate.Length > 0) ? ManagementDateTimeConverter.ToDateTime(bdate) : new System.DateTime();

                // EMAIL
                var email = Convert.ToString(obj["EMAIL"]);

                // TITLE
                var titleID = Convert.ToInt32(obj["TITLE"]);

                // DEPT
                var departmentID = Convert.ToInt32(obj["DEPT"]);

                // DIVISION
                var divisionID = Convert.ToInt32(obj["DIVISION"]);

                // LOCATION
                var locationID = Convert.ToInt32(obj["LOCATION"]);

                // BUILDING
                var buildingID = Convert.ToInt32(obj["BUILDING"]);

                // FLOOR
                var floor = Convert.ToString(obj["FLOOR"]);

                // EXT
                var extension = Convert.ToString(obj["EXT"]);

                // Picture (Lnl_MultimediaObject.PersonID= Lnl_Cardholder.ID)
                byte[] picture = null;
                // One extra query per cardholder fetches a picture record matched on PersonID and
                // the two picture constants. picture stays null when no such record exists.
                query =
                    "SELECT * FROM " + _pictureMC.ClassPath.ClassName +
                    " WHERE PersonID=" + _id + " AND ObjectType=" + _pictureObjectType + " AND DataType=" + _pictureDataType;
                var searcher2 = new ManagementObjectSearcher(_scope, new ObjectQuery(query));
                foreach (ManagementObject obj2 in searcher2.Get()) {
                    // Only the first matching record's DATA is used; any further matches are
                    // ignored.
                    picture = (byte[])Convert.ChangeType(obj2["DATA"], typeof(Byte[]));
                    break;
                }

                // The link fields from TITLE through BUILDING go through Convert.ToInt32, so an
                // absent link is reported as 0, the same value AddPerson skips.
                callback(
                    _id, firstName, midName, lastName, ssno,
                    address, city, state, zip, phone, oPhone, birthDate, email,
                    titleID, departmentID, divisionID, locationID, buildingID, floor, extension,
                    picture);

                // Must break because there are multiple results (Lnl_Cardholder_Parent)
                if (id >= 0)
                    break;
            }
        }

        public bool IsPersonSegmented()
        {
            // Reports whether the constructor found a PRIMARYSEGMENTID property on the cardholder
            // class.
            return _isPersonSegmented;
        }

        public int AddPerson(
            string firstName,
            string midName,
            string lastName,
            int? segmentID,
            string ssno,
            string address,
            string city,
            string state,
            string zip,
            string phone,
            string officePhone,
            DateTime birthDate,
            string email,
            int titleID,
            int departmentID,
            int divisionID,
            int locationID,
            int buildingID,
            string floor,
            string extension,
            byte[] picture)
        {
            // Only non-null strings are set, each cut to its own limit, such as 13 for SSNO and 8
            // for FLOOR and EXT. Fields left out are not written.
            ManagementObject person = NewInstance(_personMC);
            if (firstName != null)
                person["FIRSTNAME"] = TruncateString(firstName, 64);
            if (midName != null)
                person["MIDNAME"] = TruncateString(midName, 32);
            // Last name is the only required value. The check runs before Put, so a missing last
            // name leaves nothing stored.
            if (lastName == null || lastName.Length == 0)
                throw new ArgumentException("Last name is empty!", "lastName");
            person["LASTNAME"] = TruncateString(lastName,  64);
            // A null segmentID leaves PRIMARYSEGMENTID unset.
            if (segmentID != null)
                person["PRIMARYSEGMENTID"] = segmentID.Value;
            if (ssno != null)
                person["SSNO"] = TruncateString(ssno, 13);
            if (address != null)
                person["ADDR1"] = TruncateString(address, 80);
            if (city != null)
                person["CITY"] = TruncateString(city, 40);
            if (state != null)
                person["STATE"] = TruncateString(state, 32);
            if (zip != null)
                person["ZIP"] = TruncateString(zip, 15);
            if (phone != null)
                person["PHONE"] = TruncateString(phone, 15);
            if (officePhone != null)
                person["OPHONE"] = TruncateString(officePhone, 15);
            // default(DateTime) is the sentinel for no date, matching what GetPersons reports for
            // an empty BDATE.
            if (birthDate != new System.DateTime())
                person["BDATE"] = ManagementDateTimeConverter.ToDmtfDateTime(birthDate);
            if (email != null)
                person["EMAIL"] = TruncateString(email, 80);
            // IDs of 0 or below are not written, so 0 means no title, department, division,
            // location or building.
            if (titleID > 0)
                person["TITLE"] = titleID;
            if (departmentID > 0)
                person["DEPT"] = departmentID;
            if (divisionID > 0)
                person["DIVISION"] = divisionID;
            if (locationID > 0)
                person["LOCATION"] = locationID;
            if (buildingID > 0)
                person["BUILDING"] = buildingID;
            if (floor != null)
                person["FLOOR"] = TruncateString(floor, 8);
            if (extension != null)
                person["EXT"] = TruncateString(extension, 8);
            int personID = 0;
            try {
                // This Put stores the cardholder, and its new ID is parsed from the returned path.
                personID = GetID<int>(person.Put());
            } catch (ManagementException ex) {
                throw new OnGuardAPIException(ex.Message);
            }

            // Picture (Lnl_MultimediaObject.PersonID= Lnl_Cardholder.ID)
            if (picture != null && picture.Length > 0) {
                // The picture is a separate object linked by PersonID and written after the
                // cardholder exists. If this Put fails, the exception is raised but the cardholder
                // just created stays stored.
                ManagementObject objPicture = NewInstance(_pictureMC);
                objPicture["PersonID"] = personID;
                objPicture["ObjectType"] = _pictureObjectType;
                objPicture["DataType"] = _pictureDataType;
                objPicture["Data"] = picture;
                PutOptions options = new PutOptions();
                options.Type = PutType.CreateOnly; // If it already exists an exception is raised
                try {
                    objPicture.Put(options);
                } catch (ManagementException ex) {
                    throw new OnGuardAPIException(ex.Message);
                }
            }

            return personID;
        }

        public void DeletePerson(int id)
        {
            Delete(_personMC, id);
        }

        public void GetBadges(
            Action<
                int,                // Badgekey
                int,                // Person ID
                int,                // Type
                int,                // Status
                long,               // Credential ID
                int,                // Issuecode
                string,             // Pin
                int,                // Embossed
                bool,               // Extend strike
                bool,               // APB Exempt
                DateTime,           // Active from
                DateTime,           // Active to
                int,                // Use limit
                int[]               // Access levels
                > callback, int id = -1)
        {
            string query = "SELECT * FROM " + _badgeMC.ClassPath.ClassName;
            // A negative id returns every badge. Otherwise the filter is on BADGEKEY, the badge's
            // own key, not on the credential ID.
            if (id >= 0)
                query += " WHERE BADGEKEY=" + id;
            var searcher = new ManagementObjectSearcher(_scope, new ObjectQuery(query));
            foreach (ManagementObject obj in searcher.Get()) {
                // BADGEKEY
                var badgeId = Convert.ToInt32(obj["BADGEKEY"]); // Lnl_Badge.BADGEKEY

                // PERSONID
                var personID = Convert.ToInt32(obj["PERSONID"]);

                // TYPE
                var badgeType = Convert.ToInt32(obj["TYPE"]);

                // STATUS
                var status = Convert.ToInt32(obj["STATUS"]);

                // ID
                var credentialID = Convert.ToInt64(obj["ID"]);

                // ISSUECODE
                var issueCode = Convert.ToInt32(obj["ISSUECODE"]);

                // PIN
                var pin = Convert.ToString(obj["PIN"]);

                // EMBOSSED
                var embossed = Convert.ToInt32(obj["EMBOSSED"]);

                // EXTEND_STRIKE_HELD
                var useExTimes = Convert.ToBoolean(obj["EXTEND_STRIKE_HELD"]);

                // APBEXEMPT
                var apbExcept = Convert.ToBoolean(obj["APBEXEMPT"]);

                // ACTIVATE
                var activate = Convert.ToString(obj["ACTIVATE"]);
                // An empty ACTIVATE or DEACTIVATE gives default(DateTime), the same no-date value
                // that AddBadge skips.
                var activeFrom = (activate != null && activate.Length > 0) ? ManagementDateTimeConverter.ToDateTime(activate) : new System.DateTime();

                // DEACTIVATE
                var deactivate = Convert.ToString(obj["DEACTIVATE"]);
                var activeTo = (deactivate != null && deactivate.Length > 0) ? ManagementDateTimeConverter.ToDateTime(deactivate) : new System.DateTime();

                // USELIMIT
                var useLimit = Convert.ToInt32(obj["USELIMIT"]);
                
                // Access levels
                var accessLevels = new List<int>();
                // A second query per badge collects the ACCESSLEVELID of every assignment row for
                // this badge key. The array is empty when the badge has none.
                query =
                    "SELECT * FROM " + _accessLevelAssignmentMC.ClassPath.ClassName +
                    " WHERE BADGEKEY=" + badgeId;
                var searcher2 = new ManagementObjectSearcher(_scope, new ObjectQuery(query));
                foreach (ManagementObject obj2 in searcher2.Get()) {
                    var accessLevelId = Convert.ToInt32(obj2["ACCESSLEVELID"]);
                    accessLevels.Add(accessLevelId);
                }

                callback(
                    badgeId, personID, badgeType, status,
                    credentialID, issueCode, pin, embossed,
                    useExTimes, apbExcept,
                    activeFrom, activeTo, useLimit,
                    accessLevels.ToArray());

                // If *id* is given only one record requested: No need for continue searching
                if (id >= 0)
                    break;
            }
        }

        public int AddBadge(
            int personID,
            int badgeTypeID,
            int status,
            long credentialID,
            int issueCode,
            string pin,
            int embossed,
            bool useExTimes,
            bool apbExcept,
            DateTime activeFrom,
            DateTime activeTo,
            int useLimit,
            int[] accessLevels)
        {
            // Fields are filled on a local instance that is passed to the class method AddBadge
            // instead of being stored with Put.
            ManagementObject badge = NewInstance(_badgeMC);
            badge["PERSONID"] = personID;
            badge["TYPE"] = badgeTypeID;
            badge["STATUS"] = status;
            badge["ID"] = credentialID;
            // Negative issue codes and use limits are stored as 0, EMBOSSED is set only when
            // positive, and PIN is written even when null.
            badge["ISSUECODE"] = (issueCode > 0) ? issueCode : 0;
            badge["PIN"] = pin;
            if (embossed > 0)
                badge["EMBOSSED"] = embossed;
            badge["EXTEND_STRIKE_HELD"] = useExTimes;
            badge["APBEXEMPT"] = apbExcept;
            // default(DateTime) means no date for either bound.
            if (activeFrom != new System.DateTime())
                badge["ACTIVATE"] = ManagementDateTimeConverter.ToDmtfDateTime(activeFrom);
            if (activeTo != new System.DateTime()) {
                badge["DEACTIVATE"] = ManagementDateTimeConverter.ToDmtfDateTime(activeTo);
                // With no start date and an end date at or before now, ACTIVATE is set one day
                // before DEACTIVATE. For example, an activeTo of a week ago gives an activation
                // eight days ago, so the badge still gets a start that precedes its end.
                if (activeFrom == new System.DateTime() && activeTo <= System.DateTime.Now) {
                    // Bug fix inactive badge (comment this code line for testing the result)
                    badge["ACTIVATE"] = ManagementDateTimeConverter.ToDmtfDateTime(activeTo.AddDays(-1)); // The bug disable a new invalid badge
                }
            }
            badge["USELIMIT"] = (useLimit > 0) ? useLimit : 0;

            // Add new badge
            ManagementBaseObject addBadgeParams = _badgeMC.GetMethodParameters("AddBadge");
            int id = 0;
            try {
                addBadgeParams.Properties["BadgeIn"].Value = badge;
                ManagementBaseObject output = _badgeMC.InvokeMethod("AddBadge", addBadgeParams, null);
                // A null result is raised as OnGuardAPIException directly. The catch below handles
                // only ManagementException, so this exception propagates unchanged.
                if (output == null)
                    throw new OnGuardAPIException("Failed to create person!");
                id = Convert.ToInt32(((ManagementBaseObject)output["BadgeOut"])["BADGEKEY"]);
            } catch (ManagementException ex) {
                throw new OnGuardAPIException(ex.Message);
            }

            // Share access levels
            if (accessLevels != null && accessLevels.Length > 0) {
                // BADGEKEY is copied into the local object so that the instance method
                // AssignAccessLevel refers to the badge just created. All levels go in one call
                // through LevelIn.
                badge["BADGEKEY"] = id;
                addBadgeParams = badge.GetMethodParameters("AssignAccessLevel");
                // If the assignment fails, the badge stays stored and the exception is raised
                // without its key.
                try {
                    addBadgeParams.Properties["LevelIn"].Value = accessLevels;
                    badge.InvokeMethod("AssignAccessLevel", addBadgeParams, null);
                } catch (ManagementException ex) {
                    throw new OnGuardAPIException(ex.Message);
                }
            }

            return id;
        }

        public void DeleteBadge(int id)
        {
            // Badges are keyed by BADGEKEY, so the delete path uses that field instead of ID.
            Delete(_badgeMC, id, "BADGEKEY");
        }
    }
}
