/*
 * Wraps an IOnGuardAPI with cached, name-sorted lookup lists (segments, badge types, access
 * levels, titles, departments, divisions, locations, buildings) loaded once in the constructor.
 * Reads translate the IDs in person and badge rows into names from those caches. Writes go the
 * other way: names are resolved to IDs, and any missing lookup entry is created through the API
 * and appended to its cache. The selected segment and badge type are shared state that later adds
 * depend on, so they must be set before adding badges.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace OnGuardUtilities.API
{
    public class OnGuardManager
    {
        /// <summary>
        /// Immutable ID and display-name pair used for segments and as the base of every lookup
        /// entry.
        /// </summary>
        public class NamedItem
        {
            private int _id;
            private string _name;

            public NamedItem(int id, string name)
            {
                _id = id;
                _name = name;
            }

            public int ID
            {
                get { return _id; }
            }

            public string Name
            {
                get { return _name; }
            }
        }

        /// <summary>
        /// Lookup entry tagged with the segment it belongs to; Segment is null when the store
        /// reports no segments or none was selected at creation.
        /// </summary>
        public class ListItem : NamedItem
        {
            private NamedItem _segment;
            
            public ListItem(int id, NamedItem segment, string name) :
                base(id, name)
            {
                _segment = segment;
            }

            public NamedItem Segment
            {
                get { return _segment; }
            }
        }

        /// <summary>
        /// Both selections stay null until the matching setter finds an ID; reading SelectedSegment
        /// or SelectedBadgeType, or calling AddBadge, before then throws NullReferenceException.
        /// </summary>
        private NamedItem _selectedSegment;
        private NamedItem _selectedBadgeType;

        public OnGuardManager(IOnGuardAPI og)
        {
            API = og;

            // Segments must be loaded before the other lists, because GetListItemsFromOG looks
            // each row's segment up in Segments.
            Segments = GetSegmentsFromOG();

            _selectedSegment = null;
            _selectedBadgeType = null;
            BadgeTypes = GetBadgeTypes(null);
            AccessLevels = GetAccessLeves(null);

            Titles = GetTitles(null);
            Departments = GetDepartments(null);
            Divisions = GetDivisions(null);
            Locations = GetLocations(null);
            Buildings = GetBuildings(null);            
        }

        public IOnGuardAPI API { get; protected set; }

        #region GENERAL

        /// <summary>
        /// Collects every row the API callback delivers, then returns them sorted by name. The API
        /// call finishes synchronously from this method's view, so the list is complete when it is
        /// sorted.
        /// </summary>
        private List<NamedItem> GetNamedItemsFromOG(Action<Action<int, string>> callback)
        {
            List<NamedItem> namedItems = new List<NamedItem>();

            callback((id, name) => { namedItems.Add(new NamedItem(id, name)); });

            return namedItems.OrderBy(x => x.Name).ToList<NamedItem>();
        }

        private NamedItem GetNamedItemFromList(List<NamedItem> list, string name)
        {
            NamedItem item = null;

            // Matching is exact and case-sensitive; a null name or a name not in the list both
            // raise ArgumentException.
            if (name == null || (item = list.Find(x => x.Name.Equals(name))) == null)
            {
                throw new ArgumentException("Invalid name!", "name");
            }

            return item;
        }

        #endregion #GENERAL
        #region SEGMENT

        private List<NamedItem> GetSegmentsFromOG()
        {
            return GetNamedItemsFromOG(API.GetSegments);
        }

        public List<NamedItem> Segments { get; protected set; }

        public int SelectedSegment
        {
            get { return _selectedSegment.ID; }
            // An ID not present in Segments sets the selection back to null rather than throwing.
            set { _selectedSegment = Segments.Find(x => x.ID == value); }
        }

        #endregion #SEGMENT
        #region BADGES

        private List<ListItem> GetBadgeTypes(NamedItem segment)
        {
            return GetListItemsFromOG(API.GetBadgeTypes, null);
        }

        public List<ListItem> BadgeTypes { get; protected set; }

        public int SelectedBadgeType
        {
            get
            {
                return _selectedBadgeType.ID;
            }
            set
            {
                _selectedBadgeType = BadgeTypes.Find(x => x.ID == value);
            }
        }

        #endregion #BADGES
        #region ACCESS LEVELS

        /// <summary>
        /// Rows whose segment ID is not among the loaded Segments are dropped, unless Segments is
        /// empty, in which case every row is kept with a null Segment. For example, with segments
        /// {1, 2}, a row tagged 3 is skipped. A null segment argument is sent to the API as -2.
        /// </summary>
        private List<ListItem> GetListItemsFromOG(Action<Action<int, int, string>, int> callback, NamedItem segment)
        {
            List<ListItem> listItems = new List<ListItem>();

            callback((id, segmentID, name) =>
            {
                NamedItem itemSegment = Segments.Find(x => x.ID == segmentID);

                if(itemSegment != null || Segments.Count == 0)
                {
                    listItems.Add(new ListItem(id, itemSegment, name));
                }
            }, (segment == null ? -2 : segment.ID));

            return listItems.OrderBy(x => x.Name).ToList<ListItem>();
        }

        /// <summary>
        /// Returns null for a null name. Otherwise the name is cut to maxNameLength, so a
        /// 40-character title with limit 32 keeps its first 32 characters. It then returns the
        /// cached entry with exactly that name, or creates one through the API. A new entry goes
        /// into the cached list, so repeat names in later calls reuse its ID.
        /// </summary>
        private ListItem AddListItem(List<ListItem> items, Func<int, string, int> callback, 
            string name, int maxNameLength)
        {
            ListItem item = null;

            if (name != null)
            {
                if (name.Length > maxNameLength)
                {
                    name = name.Substring(0, maxNameLength);
                }

                if ((item = items.Find(x => x.Name.Equals(name))) == null)
                {
                    // With no selected segment, segment ID 0 is sent to the API and the new
                    // entry's Segment is null.
                    int segmentID = (_selectedSegment == null) ? 0 : _selectedSegment.ID;
                    int id = callback(segmentID, name);
                    item = new ListItem(id, _selectedSegment, name);
                    items.Add(item);
                }
            }

            return item;
        }

        /// <summary>
        /// Looks up ID and Name through reflection, so it works for any list element type exposing
        /// those properties.
        /// </summary>
        private string GetName<T>(List<T> items, int id)
        {
            System.Reflection.PropertyInfo idInfo = typeof(T).GetProperty("ID");
            System.Reflection.PropertyInfo nameInfo = typeof(T).GetProperty("Name");

            string name;

            try
            {
                name = (string)nameInfo.GetValue(items.Find(x => idInfo.GetValue(x, null).Equals(id)), null);
            }
            catch
            {
                name = "";
            }

            return name;            
        }

        private List<ListItem> GetAccessLeves(NamedItem segment)
        {
            return GetListItemsFromOG(API.GetAccessLevels, segment);
        }

        public ListItem AddAccessLevel(string name)
        {
            return AddListItem(AccessLevels, API.AddAccessLevel, name, 64);
        }

        public List<ListItem> AccessLevels { get; protected set; }

        #endregion #ACCESS LEVELS
        #region TITLES

        private List<ListItem> GetTitles(NamedItem segment)
        {
            return GetListItemsFromOG(API.GetTitles, segment);
        }

        private ListItem AddTitle(string name)
        {
            return AddListItem(Titles, API.AddTitle, name, 32);
        }


        public List<ListItem> Titles { get; protected set; }

        #endregion #TITLES
        #region DEPARTMENTS

        private List<ListItem> GetDepartments(NamedItem segment)
        {
            return GetListItemsFromOG(API.GetDepartments, segment);
        }

        private ListItem AddDepartment(string name)
        {
            return AddListItem(Departments, API.AddDepartment, name, 32);
        }


        public List<ListItem> Departments { get; protected set; }

        #endregion #DEPARTMENTS
        #region DIVISIONS

        private List<ListItem> GetDivisions(NamedItem segment)
        {
            return GetListItemsFromOG(API.GetDivisions, segment);
        }

        private ListItem AddDivision(string name)
        {
            return AddListItem(Divisions, API.AddDivision, name, 32);
        }

        public List<ListItem> Divisions { get; protected set; }

        #endregion #DIVISIONS
        #region LOCATIONS

        private List<ListItem> GetLocations(NamedItem segment)
        {
            return GetListItemsFromOG(API.GetLocations, segment);
        }

        private ListItem AddLocation(string name)
        {
            return AddListItem(Locations, API.AddLocation, name, 32);
        }

        public List<ListItem> Locations { get; protected set; }

        #endregion #LOCATIONS
        #region BUILDINGS

        private List<ListItem> GetBuildings(NamedItem segment)
        {
            return GetListItemsFromOG(API.GetBuildings, segment);
        }

        private ListItem AddBuilding(string name)
        {
            return AddListItem(Buildings, API.AddBuilding, name, 32);
        }

        public List<ListItem> Buildings { get; protected set; }

        #endregion #BUILDINGS
        #region PERSONS

        /// <summary>
        /// Streams persons from the API and replaces the five lookup IDs with names from the cached
        /// lists; unknown IDs become empty strings.
        /// </summary>
        public void GetPersons(Action<int, string, string, string, string, string, string, string, string, string,
            string, DateTime, string, string, string, string, string, string, string, string, byte[]> callback, 
            bool withPicture = false, int id = -1)
        {
            API.GetPersons((personID, firstName, midName, lastName, ssno, address, city, state, zip,
                phone, officePhone, birthDate, email, title, department, division, location, building, floor,
                extension, picture) =>
                {
                    string titleName = GetName<ListItem>(Titles, title);
                    string departmentName = GetName<ListItem>(Departments, department);
                    string divisionName = GetName<ListItem>(Divisions, division);
                    string locationName = GetName<ListItem>(Locations, location);
                    string buildingName = GetName<ListItem>(Buildings, building);


                    callback(personID, firstName, midName, lastName, ssno, address, city, state, zip,
                    phone, officePhone, birthDate, email, titleName, departmentName, divisionName, locationName, buildingName, floor,
                    extension, picture);
                }, withPicture, id);
        }

        public int AddPerson(string firstName, string midName, string lastName, string ssno, string address, string city, 
            string state, string zip, string phone, string officePhone, DateTime birthDate, string email, 
            string title, string department, string division, string location, string building, string floor,
            string extension, byte[] picture)
        {
            // Each name is resolved to an existing lookup entry or created on the fly; a null name
            // yields null and is sent as ID 0.
            ListItem titleItem = AddTitle(title);
            ListItem departmentItem = AddDepartment(department);
            ListItem divisionItem = AddDivision(division);
            ListItem locationItem = AddLocation(location);
            ListItem buildingItem = AddBuilding(building);

            int? segment = null;
            // A segment is passed only when the store segments persons and one is selected;
            // otherwise null is sent.
            if (API.IsPersonSegmented() && _selectedSegment != null)
            {
                segment = _selectedSegment.ID;
            }

            return API.AddPerson(firstName, midName, lastName, segment, ssno, address, city, state, zip, phone, officePhone, birthDate,
                email, (titleItem == null ? 0 : titleItem.ID), (departmentItem == null ? 0 : departmentItem.ID), (divisionItem == null ? 0 : divisionItem.ID), 
                (locationItem == null ? 0 : locationItem.ID), (buildingItem == null ? 0 : buildingItem.ID), floor, extension, picture);
        }
        #endregion #PERSONS
        #region BADGES

        /// <summary>
        /// Streams badges from the API with the badge type replaced by its name and each access
        /// level ID paired with its cached name.
        /// </summary>
        public void GetBadges(Action<int, int, string, long, int, string, int, bool, bool, DateTime, DateTime, int, 
            Dictionary<int, string>> callback, int id = -1)
        {
            API.GetBadges((badgeKey, personID, badgeType, status, credentialID, issueCode, pin, embossed, useExTimes, 
                apbExempt, activeFrom, activeTo, useLimit, accessLevels) =>
                {
                    // The status argument received from the API is not forwarded to the caller's
                    // callback.
                    string bt = GetName<ListItem>(BadgeTypes, badgeType);

                    Dictionary<int, string> al = new Dictionary<int, string>();

                    foreach(int accessLevel in accessLevels)
                    {
                        try
                        {
                            al.Add(accessLevel, AccessLevels.Find(x => x.ID == accessLevel).Name);
                        }
                        catch
                        {
                            al.Add(accessLevel, null);
                        }
                    }

                    callback(badgeKey, personID, bt, credentialID, issueCode, pin, embossed, useExTimes,
                apbExempt, activeFrom, activeTo, useLimit, al);
                }, id);
        }

        /// <summary>
        /// Access level names are created if missing and their IDs are deduplicated, so ["A", "A"]
        /// sends one ID. The selected badge type is used, status is fixed at 1 and use limit at 0.
        /// </summary>
        public int AddBadge(int personID, long credentialID, int issueCode, string pin, int embossed, bool useExTimes, bool apbExcept, 
            DateTime activeFrom, DateTime activeTo, string[] accessLevels)
        {
            List<int> al = new List<int>();

            if (accessLevels != null)
            {
                foreach (string accessLevel in accessLevels)
                {
                    ListItem lvl = AddAccessLevel(accessLevel);

                    if (lvl != null && !al.Contains(lvl.ID))
                    {
                        al.Add(lvl.ID);
                    }
                }
            }

            return API.AddBadge(personID, _selectedBadgeType.ID, 1, credentialID, issueCode, pin, embossed, useExTimes, 
                apbExcept, activeFrom, activeTo, 0, al.ToArray());
        }

        #endregion #BADGES
    }
}
