/*
 * Checks cardholder data in an OnGuard XML export against a TruPortal XML export and reports PASS
 * or FAIL for each compared field. Records from the two exports are paired through the ID mapping
 * in the loaded migration configuration. Main reads the arguments, empties the optional report
 * file, loads the configuration and builds two dictionaries from the exports. It then walks the
 * TruPortal persons and calls ValidateCardholder, which calls ValidateBadge for each badge. Every
 * result passes through ValidateMessage and OutputMessage, which indent by nesting level and write
 * each line to the console and, when set, to the report file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using CommonUtilities.General;
using OnGuardCardholderExport;
namespace OnGuardMigrationTest
{
    class Program
    {
        /// <summary>
        /// Set once by ParseArguments and read by the later steps; a null _outputFile means results
        /// go only to the console.
        /// </summary>
        private static string _onGuardCardholdersFile;
        private static string _truPortalCardholdersFile;
        private static string _outputFile;
        private static string _today;

        /// <summary>
        /// Holds the person ID pairs, the field mapping rules and the access level mapping rules
        /// that every validation step reads.
        /// </summary>
        private static OnGuardMigrationWizard.Model.Configuration _configuration;

        static void Main(string[] args)
        {
            if (!ParseArguments(args))
            {
                return;
            }
           
            // Opening a StreamWriter on the path creates the file or empties an existing one, so
            // each run starts a fresh report that OutputMessage then appends to.
            if (_outputFile != null)
            {
                using (StreamWriter writer = new StreamWriter(_outputFile))
                {
                }
            }

            try
            {
                // Any exception from loading ends the run, because the person pairing and both
                // mapping rule sets come from this object.
                _configuration = OnGuardMigrationWizard.Model.Configuration.Load();
            }
            catch
            {
                Console.WriteLine("Unable to load migration cached data!");
                return;
            }

            // Keyed by the Key of the matching ImportedPersons entry, which the second loop
            // matches against TruPortal person IDs, so the final loop can find a cardholder by
            // person.ID.
            Dictionary<int, OnGuardCardholder> ogCardholders = new Dictionary<int, OnGuardCardholder>();
            List<OnGuardCardholder> ogCardholdersList = new List<OnGuardCardholder>();

            XmlSerializer xmlSerOGCardholders = new XmlSerializer(typeof(List<OnGuardCardholder>));

            try
            {
                // Any failure, such as a missing file or XML that does not fit
                // List<OnGuardCardholder>, is reported and ends the run.
                using (TextReader reader = new StreamReader(_onGuardCardholdersFile))
                {
                    ogCardholdersList = (List<OnGuardCardholder>)xmlSerOGCardholders.Deserialize(reader);
                }
            }
            catch
            {
                Console.WriteLine("Unable to open: " + _onGuardCardholdersFile);
                return;
            }

            foreach (OnGuardCardholder cardholder in ogCardholdersList)
            {
                try
                {
                    // First throws when no imported entry has Item1 equal to this cardholder's ID,
                    // and Add throws when two cardholders map to the same key. Both are swallowed,
                    // so such a cardholder is left out and never validated.
                    var pair = _configuration.ImportedPersons.Persons.First(x => x.Value.Item1 == cardholder.ID);
                    ogCardholders.Add(pair.Key, cardholder);
                }
                catch
                {
                    // there is no cardholder
                }
            }

            // Keyed by the entry's Item1. This dictionary is only enumerated, so the key just
            // keeps one person per imported entry.
            Dictionary<int, TruPortalPersonExport.TruPortalPerson> tpPersons = new Dictionary<int, TruPortalPersonExport.TruPortalPerson>();
            List<TruPortalPersonExport.TruPortalPerson> tpPersonsList = new List<TruPortalPersonExport.TruPortalPerson>();

            var xmlSerTPPersons = new XmlSerializer(typeof(List<TruPortalPersonExport.TruPortalPerson>));
            try
            {
                using (TextReader reader = new StreamReader(_truPortalCardholdersFile))
                {
                    tpPersonsList = (List<TruPortalPersonExport.TruPortalPerson>)xmlSerTPPersons.Deserialize(reader);
                }
            }
            catch
            {
                Console.WriteLine("Unable to open: " + _truPortalCardholdersFile);
                return;
            }

            foreach (TruPortalPersonExport.TruPortalPerson person in tpPersonsList)
            {
                try
                {
                    // Matches on Key here, the side opposite to the OnGuard loop. A person with no
                    // entry, or whose entry duplicates an earlier one, is dropped without a report
                    // line.
                    var pair = _configuration.ImportedPersons.Persons.First(x => x.Key == person.ID);
                    tpPersons.Add(pair.Value.Item1, person);
                }
                catch
                {
                    // there is no person
                }
            }
            // A person that reached this loop but has no paired cardholder gets a single FAIL line
            // instead of field checks.
            foreach (KeyValuePair<int, TruPortalPersonExport.TruPortalPerson> pair in tpPersons)
            {

                TruPortalPersonExport.TruPortalPerson person = pair.Value;

                OutputMessage(string.Format("Person ({0} {1} {2}):", person.FirstName, person.MiddleName, person.LastName));

                OnGuardCardholder cardholder;
                if (ogCardholders.TryGetValue(person.ID, out cardholder))
                {
                    ValidateCardholder(cardholder, person);
                }
                else
                {
                    ValidateMessage(false, "Unable to find person", 1);
                }
            }
        }

        /// <summary>
        /// Returns false after printing usage when help is asked for or either required input path
        /// is missing; Main then exits without writing anything else.
        /// </summary>
        private static bool ParseArguments(string[] args)
        {
            Arguments argument = new Arguments(args);

            // A null from the indexer is taken to mean the switch was not given.
            if (argument["help"] != null ||
                argument["h"] != null ||
                argument["og"] == null ||
                argument["tp"] == null)
            {
                Usage();
                return false;
            }

            _onGuardCardholdersFile = argument["og"];
            _truPortalCardholdersFile = argument["tp"];
            _outputFile = argument["out"];
            _today = argument["today"];

            return true;
        }

        private static void Usage()
        {
            Console.WriteLine("Usage:");
            Console.WriteLine("  --og      OnGuard XML data.");
            Console.WriteLine("  --tp      TruPortal XML data.");
            Console.WriteLine("  --out     Path to output file with test results.");
            Console.WriteLine("  --today   Date of migration (current date if not defined).");
        }

        /// <summary>
        /// Each string field is compared with the TruPortal value cut to the width used here for
        /// that OnGuard field, for example 64 characters for names and 13 for the cardholder ID.
        /// The report line shows both uncut values. Fields other than names come through
        /// GetMappedValue, so a field without a custom-field mapping must be empty in OnGuard to
        /// pass.
        /// </summary>
        private static void ValidateCardholder(OnGuardCardholder cardholder, TruPortalPersonExport.TruPortalPerson person)
        {
            Validate("First Name", cardholder.FirstName, Substring(person.FirstName, 64), cardholder.FirstName, person.FirstName, 1);
            Validate("Middle Name", cardholder.MiddleName, Substring(person.MiddleName, 32), cardholder.MiddleName, person.MiddleName, 1);
            Validate("Last Name", cardholder.LastName, Substring(person.LastName, 64), cardholder.LastName, person.LastName, 1);


            string mappedValue = GetMappedValue(OnGuardUtilities.FieldMapping.OnGuardField.FieldType.SSNO, person);
            Validate("Cardholder ID", cardholder.SSNO, Substring(mappedValue, 13), cardholder.SSNO, mappedValue, 1);

            mappedValue = GetMappedValue(OnGuardUtilities.FieldMapping.OnGuardField.FieldType.Address, person);
            Validate("Address", cardholder.Address, Substring(mappedValue, 80), cardholder.Address, mappedValue, 1);

            mappedValue = GetMappedValue(OnGuardUtilities.FieldMapping.OnGuardField.FieldType.City, person);
            Validate("City", cardholder.City, Substring(mappedValue, 40), cardholder.City, mappedValue, 1);

            mappedValue = GetMappedValue(OnGuardUtilities.FieldMapping.OnGuardField.FieldType.State, person);
            Validate("State", cardholder.State, Substring(mappedValue, 32), cardholder.State, mappedValue, 1);

            mappedValue = GetMappedValue(OnGuardUtilities.FieldMapping.OnGuardField.FieldType.Zip, person);
            Validate("Zip", cardholder.Zip, Substring(mappedValue, 15), cardholder.Zip, mappedValue, 1);

            mappedValue = GetMappedValue(OnGuardUtilities.FieldMapping.OnGuardField.FieldType.Phone, person);
            Validate("Phone", cardholder.Phone, Substring(mappedValue, 15), cardholder.Phone, mappedValue, 1);

            mappedValue = GetMappedValue(OnGuardUtilities.FieldMapping.OnGuardField.FieldType.OfficePhone, person);
            Validate("Office phone", cardholder.OfficePhone, Substring(mappedValue, 15), cardholder.OfficePhone, mappedValue, 1);

            // Passes only when the OnGuard birth date is DateTime.MinValue; no TruPortal value
            // takes part.
            Validate("Birth date", cardholder.BirthDate, DateTime.MinValue, 1);

            mappedValue = GetMappedValue(OnGuardUtilities.FieldMapping.OnGuardField.FieldType.Email, person);
            Validate("E-mail", cardholder.Email, Substring(mappedValue, 80), cardholder.Email, mappedValue, 1);

            mappedValue = GetMappedValue(OnGuardUtilities.FieldMapping.OnGuardField.FieldType.Title, person);
            Validate("Title", cardholder.Title, Substring(mappedValue, 32), cardholder.Title, mappedValue, 1);

            mappedValue = GetMappedValue(OnGuardUtilities.FieldMapping.OnGuardField.FieldType.Department, person);
            Validate("Department", cardholder.Department, Substring(mappedValue, 32), cardholder.Department, mappedValue, 1);

            mappedValue = GetMappedValue(OnGuardUtilities.FieldMapping.OnGuardField.FieldType.Division, person);
            Validate("Division", cardholder.Division, Substring(mappedValue, 32), cardholder.Division, mappedValue, 1);

            mappedValue = GetMappedValue(OnGuardUtilities.FieldMapping.OnGuardField.FieldType.Location, person);
            Validate("Location", cardholder.Location, Substring(mappedValue, 32), cardholder.Location, mappedValue, 1);

            mappedValue = GetMappedValue(OnGuardUtilities.FieldMapping.OnGuardField.FieldType.Building, person);
            Validate("Building", cardholder.Building, Substring(mappedValue, 32), cardholder.Building, mappedValue, 1);

            mappedValue = GetMappedValue(OnGuardUtilities.FieldMapping.OnGuardField.FieldType.Floor, person);
            Validate("Floor", cardholder.Floor, Substring(mappedValue, 8), cardholder.Floor, mappedValue, 1);

            mappedValue = GetMappedValue(OnGuardUtilities.FieldMapping.OnGuardField.FieldType.Extension, person);
            Validate("Extension", cardholder.Extension, Substring(mappedValue, 8), cardholder.Extension, mappedValue, 1);

            // Badges are paired by CredentialID, and List.Find returns the first match or null.
            // Badges that exist only on the OnGuard side are not reported.
            foreach (TruPortalPersonExport.TruPortalBadge tpBadge in person.Badges)
            {
                OutputMessage(string.Format("Badge ({0}):", tpBadge.CredentialID),1);
                OnGuardBadge ogBadge = cardholder.Badges.Find(x => x.CredentialID == tpBadge.CredentialID);
                if (ogBadge != null)
                {
                    ValidateBadge(ogBadge, tpBadge);
                }
                else
                {
                    ValidateMessage(false, "Unable to find badge",2);
                }
            }
        }

        /// <summary>
        /// Compares badge flags and dates at report level 2. Embossed and UseLimit are expected to
        /// be 0 whatever TruPortal holds. The access level check then counts how many OnGuard
        /// levels the mapping rules call for.
        /// </summary>
        private static void ValidateBadge(OnGuardBadge ogBadge, TruPortalPersonExport.TruPortalBadge tpBadge)
        {
            Validate("Cardholder ID", ogBadge.CredentialID, tpBadge.CredentialID,2);
            Validate("Issue Code", ogBadge.IssueCode, tpBadge.IssueCode,2);
            Validate("Embossed", ogBadge.Embossed, 0,2);
            Validate("Use Extended Times", ogBadge.UseExtendedTimes, tpBadge.UseExtendedTimes,2);
            Validate("APB Exempt", ogBadge.APBExempt, tpBadge.APBExempt,2);

            DateTime today = (_today == null) ? DateTime.Now : DateTime.Parse(_today);
            today = new DateTime(today.Year, today.Month, today.Day);

           
            // A TruPortal date of DateTime.MinValue is treated as no date and passes without
            // looking at the OnGuard value.
            if (tpBadge.ActiveFrom == DateTime.MinValue)
            {
                ValidateMessage(true, "Activate Date",2);
            }
            else
            {
                Validate("Activate Date", ogBadge.ActiveFrom, tpBadge.ActiveFrom,2);
            }

            if (tpBadge.ActiveTo == DateTime.MinValue)
            {
                ValidateMessage(true, "Deactivate Date",2);
            }
            else
            {
                Validate("Deactivate Date", ogBadge.ActiveTo, tpBadge.ActiveTo,2);
            }

            Validate("Use Limit", ogBadge.UseLimit, 0,2);

            // Counts the levels expected on the OnGuard badge: each TruPortal level whose rule is
            // CreateNewID or a concrete OnGuard ID. DoNotMapID levels and levels without a rule
            // add nothing.
            int size = 0;
            foreach (KeyValuePair<int, string> pair in tpBadge.AccessLevels)
            {
                int mapValue;
                // A TruPortal level with no mapping rule is skipped without any report line.
                if (_configuration.AccessLevelMapping.MappingRules.TryGetValue(pair.Key, out mapValue))
                {
                    switch (mapValue)
                    {
                        case OnGuardMigrationWizard.Model.MapSettings.DoNotMapID:
                            // Checked by level name, since an unmapped level has no OnGuard ID to
                            // look up.
                            if (ogBadge.AccessLevels.ContainsValue(pair.Value))
                            {
                                ValidateMessage(false, string.Format("Access level <{0}> should not be mapped", pair.Value),2);
                            }
                            else
                            {
                                ValidateMessage(true, string.Format("Access level <{0}> is not mapped", pair.Value),2);
                            }
                            break;
                        case OnGuardMigrationWizard.Model.MapSettings.CreateNewID:
                            size++;
                            // A newly created level is also found by name, because its OnGuard ID
                            // is not in the mapping rules.
                            if (!ogBadge.AccessLevels.ContainsValue(pair.Value))
                            {
                                ValidateMessage(false, string.Format("Unable to find new access level <{0}>", pair.Value),2);
                            }
                            else
                            {
                                ValidateMessage(true, string.Format("New access level <{0}>", pair.Value),2);
                            }
                            break;
                        default:
                            // Any other rule value is taken as the OnGuard access level ID and
                            // looked up as a key of the badge's levels.
                            size++;
                            string ogAccessLevel;
                            if (!ogBadge.AccessLevels.TryGetValue(mapValue, out ogAccessLevel))
                            {
                                ValidateMessage(false, string.Format("Unable to find mapped access level from <{0}>", pair.Value),2);
                            }
                            else
                            {
                                ValidateMessage(true, string.Format("Mapped access level <{0}> to <{1}>", pair.Value, ogAccessLevel),2);
                            }
                            break;
                    }
                }
            }

            // For example, TruPortal levels 1, 2 and 3 with rules DoNotMapID, CreateNewID and an
            // OnGuard ID give size 2, so an OnGuard badge holding three levels fails here even
            // when every earlier check passed.
            if (size != ogBadge.AccessLevels.Count)
            {
                ValidateMessage(false, string.Format("Expected {0} acces levels but have {1}", size, ogBadge.AccessLevels.Count),2);
            }
        }

        /// <summary>
        /// Some fields could be mapped to TruPortal's custom fields
        /// </summary>
        ///
        private static string GetMappedValue(OnGuardUtilities.FieldMapping.OnGuardField.FieldType field, TruPortalPersonExport.TruPortalPerson person)
        {
            try
            {
                // First picks the first rule whose OnGuard side is the requested field. It throws
                // when no rule exists, and the catch turns that into an empty result.
                KeyValuePair<OnGuardMigrationWizard.Model.TruPortalField.FieldType, OnGuardUtilities.FieldMapping.OnGuardField.FieldType> pair
                   = _configuration.FieldMapping.MappingRules.First(x => x.Value == field);
                // Only fields mapped to one of the custom fields UserDefined1 to UserDefined10 yield a
                // value. Every other mapping returns the empty string.
                if (pair.Key >= OnGuardMigrationWizard.Model.TruPortalField.FieldType.UserDefined1 && pair.Key <=
                OnGuardMigrationWizard.Model.TruPortalField.FieldType.UserDefined10)
                {
                    // The enum's numeric value is used directly as the index into Custom, so
                    // Custom must be laid out by those numeric values. An index past the end falls
                    // through to the empty string.
                    int ind = (int)pair.Key;
                    if (ind < person.Custom.Count)
                    {
                        return person.Custom[ind];
                    }
                }
            }
            catch
            {
                // expected exception, thus do nothing
            }

            // An empty result makes the caller expect an empty OnGuard field.
            return String.Empty;
        }

        /// <summary>
        /// Expects a non-null string. For example, "Alexandria" with length 8 becomes "Alexandr",
        /// while "Paris" with length 8 comes back unchanged.
        /// </summary>
        private static string Substring(string str, int length)
        {
            if (str.Length <= length)
            {
                return str;
            }
            return str.Substring(0, length);
        }

        private static void Validate<T>(string name, T value1, T value2, int level)
        {
            // Equality goes through Equals on value1, so value1 must not be null; the message
            // shows the same two values that were compared.
            ValidateMessage(value1.Equals(value2), string.Format("`{0}` <{1}> <{2}>", name, value1, value2), level);
        }

        private static void Validate<T>(string name, T value1, T value2, T origValue1, T origValue2, int level)
        {
            // Compares the cut values but prints the uncut ones. For example, OnGuard "Alexandr"
            // against TruPortal "Alexandria" cut to 8 passes, and the report shows <Alexandr>
            // <Alexandria>.
            ValidateMessage(value1.Equals(value2), string.Format("`{0}` <{1}> <{2}>", name, origValue1, origValue2), level);
        }

        private static void ValidateMessage(bool pass, string message, int level = 0)
        {
            // Produces lines such as "[FAIL] `City` <Paris> <Lyon>"; level sets the indent, with 0
            // for persons, 1 for person fields and badge headers, and 2 for badge fields.
            OutputMessage(string.Format("[{0}] {1}", pass ? "PASS" : "FAIL", message),level);
        }

        private static void OutputMessage(string msg,int level=0)
        {
            // The indent is level spaces, and the same prefix goes to the report file so both
            // outputs match.
            Console.Write("".PadLeft(level,' '));
            Console.WriteLine(msg);

            if (_outputFile != null)
            {
                // The file is opened in append mode and disposed for each message, so every line
                // reaches the file before the next step runs. FileShare.Read lets other processes
                // read the report meanwhile.
                using (StreamWriter writer = new StreamWriter(new FileStream(_outputFile, FileMode.Append, FileAccess.Write, FileShare.Read)))
                {
                    writer.Write("".PadLeft(level,' '));
                    writer.WriteLine(msg);
                    
                }
            }
        }
    }
}
