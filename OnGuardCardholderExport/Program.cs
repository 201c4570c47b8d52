/*
 * Downloads persons and badges from OnGuard, writes them to one XML file and checks the file by
 * reading it back. Main first parses the --out argument. It then fills a list of cardholders
 * through the GetPersons callback, and only after that attaches badges through the GetBadges
 * callback by matching person IDs, so the person download must come first. The list is written
 * with XmlSerializer, which delegates to the IXmlSerializable methods of cardholder and badge. The
 * file is then deserialized and compared cardholder by cardholder with Equals.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using CommonUtilities.General;
using OnGuardUtilities.API;

namespace OnGuardCardholderExport
{
    class Program
    {
        /// <summary>
        /// Set by ParseArguments and read by Main after that call has returned true.
        /// </summary>
        static private string _outputFile;

        static void Main(string[] args)
        {
            // Parse command-line arguments.
            if (!ParseArguments(args))
            {
                return;
            }

            // Shared by both callbacks: the person callback appends to it, and the badge callback
            // looks cardholders up in it.
            List<OnGuardCardholder> cardholders = new List<OnGuardCardholder>();

            // Connect
            Console.WriteLine("Connecting to OnGuard ...");
            OnGuardManager onGuard = new OnGuardManager(new DataConduITAPI());

            // Download and build XML file.
            Console.WriteLine("Downloading ...");
            
            // Download persons.
            onGuard.GetPersons((personID, firstName, midName, lastName, ssno, address, city, state, zip, phone, officePhone, birthDate, email, title, department, division, location, building, floor, extension, picture) =>
            {
                // Copies each downloaded person into a new cardholder, which starts with an empty
                // badge list.
                OnGuardCardholder cardholder = new OnGuardCardholder();
                cardholder.ID = personID;
                cardholder.FirstName = firstName;
                cardholder.MiddleName = midName;
                cardholder.LastName = lastName;
                cardholder.SSNO = ssno;
                cardholder.Address = address;
                cardholder.City = city;
                cardholder.State = state;
                cardholder.Zip = zip;
                cardholder.Phone = phone;
                cardholder.OfficePhone = officePhone;
                cardholder.BirthDate = birthDate;
                cardholder.Email = email;
                cardholder.Title = title;
                cardholder.Department = department;
                cardholder.Division = division;
                cardholder.Location = location;
                cardholder.Building = building;
                cardholder.Floor = floor;
                cardholder.Extension = extension;

                cardholders.Add(cardholder);


            }, false, -1);

            // Download badges.
            onGuard.GetBadges((badgeKey, personID, badgeType, credentialID, issueCode, pin, embossed, useExTimes, apbExempt, activeFrom, activeTo, useLimit, accessLevel) =>
            {
                // Linear search by person ID for each badge. A badge whose person is not in the
                // list is dropped without a message.
                OnGuardCardholder cardholder = cardholders.Find(x => x.ID == personID);
                if (cardholder != null)
                {
                    // AccessLevels receives the dictionary instance passed to the callback, not a
                    // copy of it.
                    OnGuardBadge badge = new OnGuardBadge {
                        Cardholder       = cardholder,
                        ID               = badgeKey,
                        BadgeType        = badgeType,
                        CredentialID     = credentialID,
                        IssueCode        = issueCode,
                        PIN              = pin,
                        Embossed         = embossed,
                        UseExtendedTimes = useExTimes,
                        APBExempt        = apbExempt,
                        ActiveFrom       = activeFrom,
                        ActiveTo         = activeTo,
                        UseLimit         = useLimit,
                        AccessLevels     = accessLevel
                    };

                    cardholder.Badges.Add(badge);
                }
            }, -1);

            Console.WriteLine("Cardholders: " + cardholders.Count);

            // Export to data file.
            Console.WriteLine("Exporting to file ...");
            // The export and its check run only when a non-empty path was given.
            if (_outputFile != null && _outputFile.Length > 0)
            {
                // Writes the whole list to one file, with each cardholder in its own element,
                // replacing any existing file at that path.
                XmlSerializer serializer = new XmlSerializer(typeof(List<OnGuardCardholder>));
                using (TextWriter writer = new StreamWriter(_outputFile))
                {
                    serializer.Serialize(writer, cardholders);
                }

                // self-testing the output file by reading it back and compare with the current list.
                List<OnGuardCardholder> readCardholders = new List<OnGuardCardholder>();
                // Reads the file just written through the same IXmlSerializable path, so every
                // element-order rule in ReadXml is exercised.
                XmlSerializer deserializer = new XmlSerializer(typeof(List<OnGuardCardholder>));
                using (TextReader reader = new StreamReader(_outputFile))
                {
                    readCardholders = (List<OnGuardCardholder>)deserializer.Deserialize(reader);
                }
                // A count mismatch prints one message and ends Main without checking individual
                // cardholders.
                if (cardholders.Count != readCardholders.Count)
                {
                    Console.WriteLine("Failed to export!");
                    return;
                }

                foreach (OnGuardCardholder cardholder in readCardholders)
                {
                    // Each read cardholder is matched to the downloaded one by ID, and a mismatch
                    // is reported while the loop goes on. A date with 500 ms is written only to
                    // whole seconds, so the read-back value differs by 500 ms and that cardholder
                    // is reported as invalid.
                    OnGuardCardholder existingCardholder = cardholders.Find(x => x.ID == cardholder.ID);
                    if (null == existingCardholder || !cardholder.Equals(existingCardholder))
                    {
                        Console.WriteLine("Exported cardholder " + cardholder.ID + " is invalid!");
                    }
                }
            }
        }

        /// <summary>
        /// Parse the arguments and put them in the member variables.  If the
        /// required parameters aren't present, display a message and exit.
        /// </summary>
        /// <param name="args"></param>
        /// <returns>true if all the required parameters are found.</returns>
        static private bool ParseArguments(String[] args)
        {
            Arguments cmdLineArgs = new Arguments(args);

            // A null lookup counts as an absent option, so asking for help or leaving out --out
            // shows the usage text and stops Main.
            if (cmdLineArgs["help"] != null || cmdLineArgs["h"] != null || cmdLineArgs["out"] == null)
            {
                Usage();
                return false;
            }

            _outputFile = cmdLineArgs["out"];
            return true;
        }

        /// <summary>
        /// Write usage information.
        /// </summary>
        static private void Usage()
        {
            Console.WriteLine("Usage:");
            Console.WriteLine("  --out     Path to XML output file with the OnGuard persons/cards/access levels.");
        }
    }
}
