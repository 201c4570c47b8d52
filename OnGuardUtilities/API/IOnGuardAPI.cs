/*
 * Declares the callback-based contract that OnGuardManager uses to read and write records in the
 * access control store. Each Get method streams rows into a caller-supplied delegate instead of
 * returning a collection. Each Add method returns the new record's integer ID, and each Delete
 * method takes that ID. Lookup lists are queried per segment ID, and person and badge rows carry
 * lookup IDs rather than names.
 */
using CommonUtilities.PanelConfig;
using System;

namespace OnGuardUtilities.API
{
    public interface IOnGuardAPI
    {
        void GetSegments(Action<int, string> callback);

        void GetBadgeTypes(Action<int, int, string> callback, int segmentID);

        void GetAccessLevels(Action<int, int, string> callback, int segmentID);

        int AddAccessLevel(int segmentID, string name);

        void DeleteAccessLevel(int id);

        void GetTitles(Action<int, int, string> callback, int segmentID);

        int AddTitle(int segmentID, string name);

        void DeleteTitle(int id);

        void GetDepartments(Action<int, int, string> callback, int segmentID);

        int AddDepartment(int segmentID, string name);

        void DeleteDepartment(int id);

        /// <summary>
        /// This is the only lookup query that declares a default segment argument; OnGuardManager
        /// passes -2 explicitly to every list query when no segment is given.
        /// </summary>
        void GetDivisions(Action<int, int, string> callback, int segmentID = -2);

        int AddDivision(int segmentID, string name);

        void DeleteDivision(int id);

        void GetLocations(Action<int, int, string> callback, int segmentID);

        int AddLocation(int segmentID, string name);

        void DeleteLocation(int id);

        void GetBuildings(Action<int, int, string> callback, int segmentID);

        int AddBuilding(int segmentID, string name);

        void DeleteBuilding(int id);

        /// <summary>
        /// OnGuardManager depends on this argument order: person ID, nine text fields, birth date,
        /// email, then the title, department, division, location and building IDs, floor, extension
        /// and picture bytes.
        /// </summary>
        void GetPersons(Action<int, string, string, string, string, string, string, string, string, string,
            string, DateTime, string, int, int, int, int, int, string, string, byte[]> callback, bool withPicture = false, 
            int id = -1);

        bool IsPersonSegmented();

        /// <summary>
        /// segmentID is nullable; OnGuardManager passes null unless IsPersonSegmented returns true
        /// and a segment has been selected.
        /// </summary>
        int AddPerson(string firstName, string midName, string lastName, int? segmentID, string ssno, string address, string city, 
            string state, string zip, string phone, string officePhone, DateTime birthDate, string email, 
            int titleID, int departmentID, int divisionID, int locationID, int buildingID,
            string floor, string extension, byte[] picture);

        void DeletePerson(int id);

        /// <summary>
        /// Argument order: badge key, person ID, badge type ID, status, credential ID, issue code,
        /// PIN, embossed number, two flags, active-from, active-to, use limit and the access level
        /// IDs.
        /// </summary>
        void GetBadges(Action<int, int, int, int, long, int, string, int, bool, bool, DateTime, DateTime, 
            int, int[]> callback, int id = -1);

        int AddBadge(int personID, int badgeTypeID, int status, long credentialID, int issueCode, string pin, int embossed, bool useExTimes, 
            bool apbExcept, DateTime activeFrom, DateTime activeTo, int useLimit, int[] accessLevels);

        void DeleteBadge(int id);
    }
}
