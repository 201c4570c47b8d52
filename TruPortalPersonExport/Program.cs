/*
 * Connects to a panel through a web service, can delete persons and access levels whose names
 * start with a given prefix, tops the panel up to a requested number of persons and access levels
 * using random data, and can export the persons with their badges to an XML file. Main parses the
 * command line into static fields, opens the service and logs in. Every later call passes the same
 * username and password through the shared _service. Existing access levels, persons and cards are
 * read in pages of 256 until an empty page comes back, and cards are matched to persons by person
 * ID. New persons draw card numbers and PINs from pools built to avoid values already on the
 * panel, and the export is read back and compared with the in-memory list.
 */
namespace TruPortalPersonExport
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml.Serialization;
    using CommonUtilities.AcsWebservices;
    using CommonUtilities.Data;
    using CommonUtilities.General;
    using CommonUtilities.Interfaces;
    using CommonUtilities.WebService;

    class Program
    {
        /// <summary>
        /// Shared by every random name, card number, PIN, date and pick below.
        /// </summary>
        private static readonly Random _random = new Random();
        /// <summary>
        /// Created once when the class loads; OpenWebService probes the panel with it, and every
        /// later call goes through it with the panel credentials.
        /// </summary>
        private static IWebService _service = new ElrevexClientWrapper();

        // Shell Args
        private static string _panelIP = null;
        private static string _panelUsername = null;
        private static string _panelPassword = null;
        /// <summary>
        /// Required. Created access levels and persons are named with it, and --delete removes only
        /// items whose name, or last name for persons, starts with it. RandomString fills names up
        /// to 32 or 33 characters, so a longer prefix gives a negative size.
        /// </summary>
        private static string _prefix = null;
        private static bool _delete = false;
        /// <summary>
        /// Target total of persons on the panel, counting those already there; 0 or a negative
        /// value skips the add and export step in Main.
        /// </summary>
        private static int _numOfPersons = 0;
        /// <summary>
        /// Badge and access level bounds are inclusive; ParseArguments requires 0 &lt;= bmin &lt;=
        /// bmax and 1 &lt;= almin &lt;= almax &lt;= 8.
        /// </summary>
        private static int _badgesPerPersonMin = 1;
        private static int _badgesPerPersonMax = 1;
        private static int _accessLevelsPerBadgeMin = 1;
        private static int _accessLevelsPerBadgeMax = 1;
        /// <summary>
        /// Null or empty leaves the XML export off.
        /// </summary>
        private static string _outputFile = null;

        static void Main(string[] args)
        {
            // ParseArguments prints usage or an error itself on failure, so Main only has to exit.
            if (!ParseArguments(args))
            {
                return;
            }

            Panel currentPanel = new Panel();
            currentPanel.SelectedIPAddress = _panelIP;
            currentPanel.Username = _panelUsername;
            currentPanel.Password = _panelPassword;

            // Open web services
            Console.WriteLine("Opening web services ...");
            // The panel object carries only the address and credentials for this probe; later
            // calls pass the credentials directly.
            if (OpenWebService(currentPanel, _service) == false)
            {
                Console.WriteLine("Unable to open web services.");
                return;
            }

            // Log into the panel
            Console.WriteLine("Logging into the panel ...");
            User[] arrUsers = _service.Login(_panelUsername, _panelPassword);
            // An empty user array from Login is taken as a failed login.
            if (arrUsers.Length <= 0)
            {
                Console.WriteLine("Unable to login as " + _panelUsername);
                return;
            }

            // Delete existing persons/access levels
            if (_delete)
            {
                // Access levels are listed before any person is deleted, and persons are deleted
                // before access levels; both steps act only on names starting with _prefix.
                List<AccessGroup> existingAccessLevels = GetExistingAccessLevels();
                List<User> existingUsers = GetExistingPersons();

                DeletePersons(existingUsers);
                DeleteAccessLevels(existingAccessLevels);
            }

            // Adding new persons
            if (_numOfPersons > 0)
            {
                // The lists are fetched again here rather than reused from the delete step, so the
                // targets are measured against what the panel holds now.
                List<TruPortalPerson> persons = new List<TruPortalPerson>();
                List<AccessGroup> accessLevels = GetExistingAccessLevels();

                // AddPersons reads this static list to add one custom value per enabled field.
                TruPortalPerson.UserDefinedFields = _service.GetUserDefinedFields(_panelUsername, _panelPassword);

                foreach (User user in GetExistingPersons())
                {
                    persons.Add(new TruPortalPerson(user));
                }

                foreach (Card card in GetExistingCards())
                {
                    // Each card goes to the first wrapped person whose ID equals
                    // credential.personId; a card with no matching person is skipped.
                    TruPortalPerson person = persons.Find(x => x.ID == card.credential.personId);
                    if (person != null)
                    {
                        try
                        {
                            // Any exception while building a badge is caught and reported, and
                            // that card is left out so the rest still load.
                            TruPortalBadge badge = new TruPortalBadge(person, card, accessLevels);
                            person.Badges.Add(badge);
                        }
                        catch
                        {
                            Console.WriteLine("Unable to create badge `{0}` for `{1} {2} {3}`.", card.cardNumber, person.FirstName, person.MiddleName, person.LastName);
                        }
                    }
                }

                // Add new access levels if necessary
                if (_accessLevelsPerBadgeMax > accessLevels.Count)
                {
                    // The panel must hold at least almax levels so a badge can get up to almax
                    // distinct ones. Example: almax 5 with 2 existing levels adds 3.
                    int numOfNewAccessLevels = _accessLevelsPerBadgeMax - accessLevels.Count;
                    accessLevels.AddRange(AddAccessLevels(numOfNewAccessLevels));

                    // AddAccessLevels drops groups the panel refused, so a short list here means
                    // some adds failed.
                    if (_accessLevelsPerBadgeMax > accessLevels.Count)
                    {
                        Console.WriteLine("Adding access level(s) failed.");
                        return;
                    }
                }
                else
                {
                    Console.WriteLine("No need to add new access levels to the panel.");
                }

                // Add new persons if necessary
                if (_numOfPersons > persons.Count)
                {
                    // Example: --persons 50 with 40 persons on the panel adds 10; persons beyond
                    // the target are not removed.
                    int numOfNewPersons = _numOfPersons - persons.Count;
                    AddPersons(persons, numOfNewPersons, _badgesPerPersonMin, _badgesPerPersonMax, accessLevels, _accessLevelsPerBadgeMin, _accessLevelsPerBadgeMax);

                    if (_numOfPersons > persons.Count)
                    {
                        Console.WriteLine("Adding person(s) failed.");
                        return;
                    }
                }
                else
                {
                    Console.WriteLine("No need to add new person to the panel.");
                }

                // Export persons to XML file
                if (_outputFile != null && _outputFile.Length > 0)
                {
                    // The full list, existing and new persons with their badges, is written and
                    // then read back with a second serializer to check the file.
                    XmlSerializer serializer = new XmlSerializer(typeof(List<TruPortalPerson>));
                    using (TextWriter textWriter = new StreamWriter(_outputFile))
                    {
                        serializer.Serialize(textWriter, persons);
                    }

                    List<TruPortalPerson> newPersons = new List<TruPortalPerson>();
                    XmlSerializer deserializer = new XmlSerializer(typeof(List<TruPortalPerson>));
                    using (TextReader textReader = new StreamReader(_outputFile))
                    {
                        newPersons = (List<TruPortalPerson>)deserializer.Deserialize(textReader);
                    }

                    if (persons.Count != newPersons.Count)
                    {
                        Console.WriteLine("Failed to export!");
                        return;
                    }

                    // A person read back is reported when no in-memory person has its ID or Equals
                    // finds a difference; reports do not stop the loop.
                    foreach (TruPortalPerson person in newPersons)
                    {
                        TruPortalPerson existingPerson = persons.Find(x => x.ID == person.ID);
                        if (existingPerson == null || person.Equals(existingPerson) == false)
                        {
                            Console.WriteLine("Exported peron " + person.ID + " is invalid!");
                        }
                    }
                }                
            }
        }

        private static bool ParseArguments(string[] args)
        {
            // The checks below treat a null lookup as an absent option.
            Arguments arg = new Arguments(args);

            // Any help flag, or a missing ip, user, pass or prefix, prints usage and stops the
            // program.
            if (arg["help"] != null || arg["h"] != null || arg["ip"] == null || arg["user"] == null || arg["pass"] == null || arg["prefix"] == null)
            {
                Usage();
                return false;
            }

            _panelIP = arg["ip"];
            _panelUsername = arg["user"];
            _panelPassword = arg["pass"];
            _prefix = arg["prefix"];
            // --delete is a flag; its presence alone turns deletion on.
            _delete = (arg["delete"] != null);

            // Bad argue values will be replaced with the default values
            try { _numOfPersons = Int32.Parse(arg["persons"]); } catch { }
            // An absent option gives null, which Int32.Parse also rejects, so a missing count
            // keeps its default too.
            try { _badgesPerPersonMin = Int32.Parse(arg["bmin"]); } catch { }
            try { _badgesPerPersonMax = Int32.Parse(arg["bmax"]); } catch { }
            try { _accessLevelsPerBadgeMin = Int32.Parse(arg["almin"]); } catch { }
            try { _accessLevelsPerBadgeMax = Int32.Parse(arg["almax"]); } catch { }

            // Example: --bmin 3 --bmax 2 fails here; --bmin 0 passes, so a new person may get no
            // badges.
            if (_badgesPerPersonMin < 0 || _badgesPerPersonMin > _badgesPerPersonMax)
            {
                Console.WriteLine("Invalid number of badges per person.");
                return false;
            }

            if (_accessLevelsPerBadgeMin < 1 || _accessLevelsPerBadgeMin > _accessLevelsPerBadgeMax || _accessLevelsPerBadgeMax > 8)
            {
                Console.WriteLine("Invalid number of access levels per badge.");
                return false;
            }

            _outputFile = arg["out"];

            return true;
        }

        /// <summary>
        /// Printed when a required option is missing or help is asked for.
        /// </summary>
        private static void Usage()
        {
            Console.WriteLine("Usage:");
            Console.WriteLine("  --ip      IP addess of the panel.");
            Console.WriteLine("  --user    Username.");
            Console.WriteLine("  --pass    Password.");
            Console.WriteLine("  --prefix  Prefix used to create or delete person/badges/access level data.");
            Console.WriteLine("  --delete  Delete persons/badges/access levels (only names start with prefix).");
            Console.WriteLine("  --persons Force number of persons in the panel (will add missing persons).");
            Console.WriteLine("  --bmin    Minimum number of badges per person (default 1).");
            Console.WriteLine("  --bmax    Maximum number of badges per person (default 1).");
            Console.WriteLine("  --almin   Minimum number of badges per badge (default 1).");
            Console.WriteLine("  --almax   Maximum number of badges per badge (default 1).");
            Console.WriteLine("  --out     Path to XML output file with the panel persons/cards/access levels.");
        }

        /// <summary>
        /// Pages through access groups 256 at a time, using the running total as the next offset,
        /// and stops at the first empty page. Example: 300 groups arrive as pages of 256 and 44,
        /// then an empty page ends the loop.
        /// </summary>
        private static List<AccessGroup> GetExistingAccessLevels()
        {
            List<AccessGroup> existing = new List<AccessGroup>();

            int offset = 0;

            Console.WriteLine("Getting existing access levels from the panel ...");
            while (true)
            {
                AccessGroup[] accessGroups = _service.GetAccessGroups(_panelUsername, _panelPassword, 256, offset);
                if (accessGroups.Length <= 0)
                {
                    break;
                }
                else
                {
                    existing.AddRange(accessGroups);
                    offset += accessGroups.Length;
                    Console.Write("\rGot: " + offset);
                }
            }
            // The progress line is rewritten in place with \r, so it is closed with a newline only
            // if something was printed.
            if (existing.Count > 0)
            {
                Console.Write("\n");
            }

            return existing;
        }

        /// <summary>
        /// Returns only the groups the panel gave a positive ID, so the list can be shorter than
        /// numOfAccessLevels.
        /// </summary>
        private static List<AccessGroup> AddAccessLevels(int numOfAccessLevels)
        {
            List<AccessGroup> accessLevels = new List<AccessGroup>();

            Console.WriteLine("Adding access levels to the panel ...");
            for (int i = 0; i < numOfAccessLevels; ++i)
            {
                Console.Write("\rAccessLevel: " + (i + 1) + "/" + numOfAccessLevels);

                AccessGroup ag = new AccessGroup();
                // The name totals 32 characters: prefix "AB" gets 30 random characters.
                ag.name = _prefix + RandomString(32 - _prefix.Length);
                Int32 id = _service.AddAccessGroup(_panelUsername, _panelPassword, ag);
                if (id > 0)
                {
                    ag.id = id;
                    accessLevels.Add(ag);
                }
            }

            if (numOfAccessLevels > 0)
            {
                Console.Write("\n");
            }

            return accessLevels;
        }

        private static void DeleteAccessLevels(List<AccessGroup> existing)
        {
            // IDs are gathered first, then each is deleted in order with a progress counter.
            List<int> ids = new List<int>();

            Console.WriteLine("Deleting access levels from the panel ...");
            foreach (AccessGroup group in existing)
            {
                if (group.name.StartsWith(_prefix))
                {
                    ids.Add(group.id);
                }
            }

            if (ids.Count > 0)
            {
                for (int i = 0; i < ids.Count; ++i)
                {
                    Int32 id = ids[i];

                    Console.Write("\rDeleting access level: " + (i + 1) + "/" + ids.Count);
                    _service.DeleteAccessGroup(_panelUsername, _panelPassword, id);
                }

                Console.Write("\n");
            }
            else
            {
                Console.WriteLine("Nothing to delete.");
            }
        }

        /// <summary>
        /// Same paging as GetExistingAccessLevels, applied to users.
        /// </summary>
        private static List<User> GetExistingPersons()
        {
            List<User> existing = new List<User>();

            int offset = 0;
            
            Console.WriteLine("Getting existing persons from the panel ...");
            while (true)
            {
                User[] users = _service.GetUsers(_panelUsername, _panelPassword, 256, offset);
                if (users.Length <= 0)
                {
                    break;
                }
                else
                {
                    existing.AddRange(users);
                    offset += users.Length;
                    Console.Write("\rGot: " + offset);
                }
            }
            if (existing.Count > 0)
            {
                Console.Write("\n");
            }

            return existing;
        }

        /// <summary>
        /// Appends each person the panel accepted to existingPersons, which Main then counts and
        /// exports. Each gets a random number of badges with card numbers and PINs unused on the
        /// panel and random access levels from accessLevels.
        /// </summary>
        private static void AddPersons(List<TruPortalPerson> existingPersons, int numOfPersons, int minBadgesPerPerson, int maxBadgesPerPerson, List<AccessGroup> accessLevels, int minAccessLevelsPerBadge, int maxAccessLevelsPerBadge)
        {
            Console.WriteLine("Building lists ...");

            // Number of PIN digits; it sets both the PIN range and the zero padding of each PIN.
            int pinLength = _service.GetMaxPinCount(_panelUsername, _panelPassword);

            LinkedList<long> cards = new LinkedList<long>();
            LinkedList<int> pins = new LinkedList<int>();

            // Seeded with every card number and PIN already used, so the random draws below cannot
            // repeat them.
            HashSet<long> existingCards = new HashSet<long>();
            HashSet<int> existingPins = new HashSet<int>();

            foreach (TruPortalPerson person in existingPersons)
            {
                foreach (TruPortalBadge badge in person.Badges)
                {
                    existingCards.Add(badge.CredentialID);
                    // Int32.Parse reads a PIN such as "0042" as 42, matching the unpadded numbers
                    // in the pool.
                    existingPins.Add(Int32.Parse(badge.PIN));
                }
            }

            // The card pool holds the cards already on the panel and the most cards the new
            // persons may get.
            int cardPoolSize = existingCards.Count + numOfPersons * maxBadgesPerPerson;
            // Example: 10 existing cards, 5 new persons and bmax 2 give a pool of 20, so 10 new
            // distinct numbers are drawn from 0 to Int32.MaxValue - 1.
            while (existingCards.Count < cardPoolSize)
            {
                existingCards.Add(_random.Next());
            }

            // With pinLength 4 this is 10000.
            Int32 fixedPinCount = (Int32)Math.Pow(10, pinLength);
            // PINs are drawn from 1 to 10^pinLength - 1, so with pinLength 4 the range holds 9999
            // values. The pool stops at 10000 PINs, or at 10^pinLength - 2 when the range is
            // smaller, so the last few values never have to be found by random draws.
            while (existingPins.Count < 10000 && existingPins.Count < (fixedPinCount - 2))
            {
                // The upper bound is exclusive and the lower is 1, so 0 is never drawn as a PIN.
                existingPins.Add(_random.Next(1, fixedPinCount));
            }

            // Removing the panel's own values leaves only freshly drawn card numbers and PINs in
            // the pools.
            foreach (TruPortalPerson person in existingPersons)
            {
                foreach (TruPortalBadge badge in person.Badges)
                {
                    existingCards.Remove(badge.CredentialID);
                    existingPins.Remove(Int32.Parse(badge.PIN));
                }
            }

            // Linked lists let each badge read the first value and drop it cheaply once the panel
            // accepts the card.
            foreach (var card in existingCards)
            {
                cards.AddLast(card);
            }

            foreach (int p in existingPins)
            {
                pins.AddLast(p);
            }

            Console.WriteLine("Adding persons to the panel ...");
            for (int i = 0; i < numOfPersons; ++i)
            {
                Console.Write("\rPerson: " + (i + 1) + "/" + numOfPersons);

                TruPortalPerson person = new TruPortalPerson();
                // Each name totals 33 characters, one more than access level names.
                person.FirstName = _prefix + RandomString(33 - _prefix.Length);
                person.MiddleName = _prefix + RandomString(33 - _prefix.Length);
                person.LastName = _prefix + RandomString(33 - _prefix.Length);

                // One random value per enabled user-defined field, in the order the fields were
                // returned.
                foreach (UserDefinedField field in TruPortalPerson.UserDefinedFields)
                {
                    if (field.enabled > 0)
                    {
                        person.Custom.Add(_prefix + RandomString(33 - _prefix.Length));
                    }
                }

                Result result = _service.AddUser(_panelUsername, _panelPassword, person.ToWebServiceUser());
                if (result.id > 0)
                {
                    person.ID = result.id;

                    // Random.Next excludes its upper bound, hence the +1: bmin 1 and bmax 3 give
                    // 1, 2 or 3 badges.
                    Int32 numOfBadges = _random.Next(minBadgesPerPerson, maxBadgesPerPerson + 1);
                    // The loop also ends early when either pool runs out, leaving the person with
                    // fewer badges.
                    for (int j = 0; j < numOfBadges && pins.Count > 0 && cards.Count > 0; ++j)
                    {
                        TruPortalBadge badge = new TruPortalBadge();

                        badge.CredentialID = cards.First.Value;
                        // Example: pinLength 4 and pool value 42 give PIN "0042".
                        badge.PIN = pins.First.Value.ToString().PadLeft(pinLength, '0');
                        badge.Person = person;
                        // IssueCode is drawn from 0 to 4; the two flags are each set with even
                        // odds.
                        badge.IssueCode = _random.Next(0, 5);
                        badge.UseExtendedTimes = _random.Next(0, 2) > 0;
                        badge.APBExempt = _random.Next(0, 2) > 0;

                        // new DateTime() is DateTime.MinValue, not the current time; RandomDate
                        // treats it as unset and starts from its fixed start date.
                        DateTime now = new DateTime();
                        // Each bound is set with even odds, otherwise left at tick 0. RandomDate
                        // advances now by reference, so when both are set ActiveTo falls 1 to 2999
                        // days after ActiveFrom, less one second.
                        badge.ActiveFrom = (_random.Next(0, 2) > 0 ? RandomDate(ref now) : new DateTime(0));
                        badge.ActiveTo = (_random.Next(0, 2) > 0 ? RandomDate(ref now).AddSeconds(-1) : new DateTime(0));

                        // Draws almin to almax levels, with the top capped at accessLevels.Count.
                        // Example: almin 1, almax 3 and 10 levels give Next(1, 4), so 1 to 3
                        // levels.
                        Int32 numOfLevels = _random.Next(minAccessLevelsPerBadge, maxAccessLevelsPerBadge > accessLevels.Count ? accessLevels.Count + 1 : maxAccessLevelsPerBadge + 1);
                        // Ordering by a random key shuffles the levels, so Take picks distinct
                        // levels at random; the dictionary maps each level's ID to its name.
                        badge.AccessLevels = accessLevels.OrderBy(x => _random.Next()).Take(numOfLevels).ToDictionary(x => x.id, x => x.name);

                        int? cid = _service.AddCard(_panelUsername, _panelPassword, badge.ToWebServiceCard());
                        // Only a positive ID removes the card number and PIN from the pools, so a
                        // refused card leaves them for the person's next badge.
                        if (cid.HasValue && cid.Value > 0)
                        {
                            badge.ID = cid.Value;
                            cards.RemoveFirst();
                            pins.RemoveFirst();

                            person.Badges.Add(badge);
                        }
                    }

                    // Only persons the panel accepted are added, so Main's count check after
                    // AddPersons detects a failed AddUser.
                    existingPersons.Add(person);
                }
            }

            if (numOfPersons > 0)
            {
                Console.Write("\n");
            }
        }

        /// <summary>
        /// Matches on last name only, then deletes by person ID in a second pass.
        /// </summary>
        private static void DeletePersons(List<User> existing)
        {
            List<int> ids = new List<int>();

            Console.WriteLine("Deleting persons from the panel ...");
            foreach (User user in existing)
            {
                if (user.person.lastname.StartsWith(_prefix))
                {
                    ids.Add(user.person.id);
                }
            }

            if (ids.Count > 0)
            {
                for (int i = 0; i < ids.Count; ++i)
                {
                    Int32 id = ids[i];

                    Console.Write("\rDeleting person: " + (i + 1) + "/" + ids.Count);
                    _service.DeleteUser(_panelUsername, _panelPassword, id);
                }

                Console.Write("\n");
            }
            else
            {
                Console.WriteLine("Nothing to delete.");
            }
        }
        /// <summary>
        /// Same paging as GetExistingAccessLevels, applied to cards; Main matches them to persons
        /// by credential.personId.
        /// </summary>
        private static List<Card> GetExistingCards()
        {
            List<Card> cards = new List<Card>();

            int offset = 0;

            Console.WriteLine("Getting existing cards from the panel ...");
            while (true)
            {
                Card[] existing = _service.GetCards(_panelUsername, _panelPassword, 256, offset);
                if (existing.Length <= 0)
                {
                    break;
                }
                else
                {
                    cards.AddRange(existing);
                    offset += existing.Length;
                    Console.Write("\rGot: " + offset);
                }
            }
            if (cards.Count > 0)
            {
                Console.Write("\n");
            }

            return cards;
        }

        /// <summary>
        /// Probes the panel's web service, records on currentPanel whether it uses SSL along with a
        /// status text and state, and returns whether the probe succeeded; the firmware version is
        /// stored in both cases.
        /// </summary>
        private static bool OpenWebService(Panel currentPanel, IWebService serviceClient)
        {
            bool success = false;
            bool isSSL;
            string firmwareVersion = string.Empty;

            // The HTTPS or HTTP status follows from isSSL.
            if (serviceClient.IsWebServiceAvailable(currentPanel.SelectedIPAddress, out firmwareVersion, true, out isSSL))
            {
                success = true;
                currentPanel.IsSSLEnabled = isSSL;

                if (currentPanel.IsSSLEnabled)
                {
                    currentPanel.UpdateWSState(EthernetPort.WebserviceStatus.SSLSuccess, currentPanel.SelectedIPAddress);
                    currentPanel.UpdateWSStatus("HTTPS", currentPanel.SelectedIPAddress);
                }
                else
                {
                    currentPanel.UpdateWSStatus("HTTP", currentPanel.SelectedIPAddress);
                    currentPanel.UpdateWSState(EthernetPort.WebserviceStatus.Success, currentPanel.SelectedIPAddress);
                }
            }
            else
            {
                currentPanel.UpdateWSStatus("Ping Failed.", currentPanel.SelectedIPAddress);
                currentPanel.UpdateWSState(EthernetPort.WebserviceStatus.PingFailure, currentPanel.SelectedIPAddress);
            }
            currentPanel.FirmwareVersion = firmwareVersion;

            return success;
        }

        /// <summary>
        /// Each of the size characters is drawn independently from allowedChars with the shared
        /// generator; the default set holds 62 letters and digits.
        /// </summary>
        private static string RandomString(int size, string allowedChars=null)
        {
            if (allowedChars == null)
            {
                allowedChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz1234567890";
            }

            char[] buffer = new char[size];

            for (int i = 0; i < size; i++)
            {
                buffer[i] = allowedChars[_random.Next(allowedChars.Length)];
            }
            return new string(buffer);
        }

        /// <summary>
        /// Replaces an unset DateTime with a fixed start date, then moves from forward by 1 to 2999
        /// days and returns it. Because from is passed by reference, repeated calls on one variable
        /// give strictly later dates.
        /// </summary>
        private static DateTime RandomDate(ref DateTime from)
        {
            if (from == new DateTime())
            {
                from = new DateTime(2010, 1, 1);
            }

            from = from.AddDays(_random.Next(1, 3000));
            return from;
        }
    }
}
