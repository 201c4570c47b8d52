using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Threading;
using CommonUtilities.ProcessUtilities;
using OnGuardMigrationWizard.Resources;

namespace OnGuardMigrationWizard.Utilities.Conversion
{
    #region Supporting classes

	#region Conversion enums

	static partial class Conversion
	{
        /// <summary>
        /// A signature's TLV tag.
        /// </summary>
        public enum SignatureTag
        {
            /// <summary>
            /// Signature Type.
            /// </summary>
            SIG_TYPE = 0x00,
            /// <summary>
            /// Signature Data.
            /// </summary>
            SIG_DATA = 0x01,
            /// <summary>
            /// Signed Pathname.
            /// </summary>
            SIG_PATH = 0x02
        }
        /// <summary>
        /// A signature's type.
        /// </summary>
        public enum TagType
        {
            /// <summary>
            /// Filesystem archives.
            /// </summary>
            SIG_TYPE_TGZ = 0x00
        }
	}

	#endregion

    /// <summary>
    /// Contains formatted information about a NGP panel firmware and partitions versions.
    /// </summary>
    public class NGPPanelInfo
    {
        /// <summary>
        /// Name of partition in the left column 
        /// </summary>
        public string PartitionNameLeft { get; set; }

        /// <summary>
        /// Version of partition in the left column
        /// </summary>
        public string VersionLeft { get; set; }

        /// <summary>
        /// Name of partition in the right column
        /// </summary>
        public string PartitionNameRight { get; set; }

        /// <summary>
        /// Version of partition in the right column
        /// </summary>
        public string VersionRight { get; set; }
    }

    #region Output handlers

    /// <summary>
    /// Handles the output of the driver that queries panel information and stores it in memory after parsing
    /// </summary>
    internal class PanelInfoOutputHandler : IProcessOutputHandler
    {
        #region Constants

        /// <summary>
        /// Tags are matched by substring with IndexOf, so a row holding "goEntry FW VERSION" also
        /// contains "FW VERSION"; the goEntry constant is not in the tag list and such a row is
        /// read as the firmware version.
        /// </summary>
        private const string FWVERSION = "FW VERSION";
        private const string GOENTRYFWVERSION = "goEntry FW VERSION";
        private const string BOOTLOADER = "bootloader";
        private const string LINUXKERNEL = "linuxkernel";
        private const string ROOTFILESYSTEM = "rootfilesystem";
        private const string APPLICATION = "application";
        private const string GOENTRY = "goentry";
        private const string IOBOARD = "ioboard";
        private const string EMERGENCYFILESYSTEM = "emergency filesystem";
        private const string BOOTSTRAP = "bootstrap";
        private const string GOENTRYAUX = "goentry aux";
        private const string LICENSEPRESENT = "License present";

        #endregion

        #region Private fields

        /// <summary>
        /// List of tags to read from the query output 
        /// </summary>
        private List<string> _tagList = new List<string>
                                            {
                                                FWVERSION,
                                                BOOTLOADER,
                                                LINUXKERNEL,
                                                ROOTFILESYSTEM,
                                                APPLICATION,
                                                GOENTRY,                                               
                                                IOBOARD,
                                                EMERGENCYFILESYSTEM,
                                                GOENTRYAUX,
                                                LICENSEPRESENT
                                            };

        /// <summary>
        /// Dictionary that stores information for every tag
        /// </summary>
        private Dictionary<string, string> _panelInfoDictionary = new Dictionary<string, string> ();

        private ConsoleExecutableDriver _conExecDrv;

        #endregion

        #region Public properties

        /// <summary>
        /// Panel's firmware version 
        /// </summary>
        public string _panelFirmwareVersion
        {
            get;
            private set;
        } 

        /// <summary>
        /// Maps partition name to a long corresponding to its version
        /// </summary>
        public Dictionary<string, long> _panelPartitionVersions
        {
            get;
            private set;
        }

        /// <summary>
        /// Indicates wether the panel has guest license
        /// </summary>
        public bool _hasLicense
        {
            get;
            private set;
        }

        #endregion

        #region IProcessOutputHandler implementation
        
        public void SetConsoleExecutableDriver (ConsoleExecutableDriver conExecDrv)
        {
            this._conExecDrv = conExecDrv;
        }

        public ConsoleExecutableDriver.ExecutionTerminationHandler GetExecutionTermination ()
        {
            return new ConsoleExecutableDriver.ExecutionTerminationHandler (ExecutionTermination);
        }

        public ConsoleExecutableDriver.NewConsoleLineHandler GetNewConsoleLine ()
        {
            return null;
        }

        #endregion

        #region Utilities

        /// <summary>
        /// Event handler for when the console process is terminated. Parses lines for pvi query command output 
        /// and stores panel information in memory.
        /// </summary>
        private void ExecutionTermination (object obj, ExecutionTerminationArgs e)
        {
			// Parsing runs only once the process has exited, over the whole captured output, since
			// no per-line handler is supplied.
			var lines = _conExecDrv.ConsoleOutputLines;
            int counter = 0;
            bool goEntryFound = false;

			try
			{
				Console.WriteLine("public void ExecutionTermination(object obj, ExecutionTerminationArgs e) from panel info, {0}, {1}, {2}", 
				                  _conExecDrv.ExecutableName, _conExecDrv.Arguments, lines.Count);
                for (int i = 0; i < lines.Count; i++)
                {
					var rowTemp = lines[i];
					if (rowTemp != null) 
					{
						Console.WriteLine("rowTemp, {0}, {1}, {2}", Thread.CurrentThread.ManagedThreadId, DateTime.Now.TimeOfDay.TotalMilliseconds, rowTemp);
						// The first matching tag in list order claims the row; the break below
						// stops a row from being stored under two tags.
						foreach (var tagName in _tagList) 
						{
							if (rowTemp.IndexOf (tagName) >= 0) 
							{
                                // "goentry" is a substring of "goentry aux", so once the goentry
                                // row is read, later rows skip that tag and fall through to
                                // "goentry aux".
                                if (goEntryFound && tagName == GOENTRY) continue;
								// Example: "linuxkernel version = 12" becomes "linuxkernel 12"
								// after removing "=" and "version" and collapsing whitespace, so
								// the value is field 1.
								var cleanedString = rowTemp.Replace ("=", "");
								cleanedString = cleanedString.Replace ("version", "");
								cleanedString = System.Text.RegularExpressions.Regex.Replace (cleanedString, @"\s+", " ");
								// Multi-word tags such as "emergency filesystem" are joined with
								// underscores so the tag stays a single field when split on
								// spaces.
								var parsedTagName = tagName.Replace (" ", "_");
								cleanedString = cleanedString.Replace (tagName, parsedTagName);
								var splittedString = cleanedString.Split(' ');
                                // A later row with the same tag overwrites the earlier value. "FW
                                // VERSION" splits into two words before its value, which is why
                                // that value is read from field 3 instead of field 1.
                                _panelInfoDictionary[tagName] = splittedString[tagName == FWVERSION ? 3 : 1].Trim();
                                counter++;
                                // Remembers that the goentry partition has been read.
                                if (tagName == GOENTRY)
                                {
                                    goEntryFound = true;
                                    break;
                                }
                                break;
                            }
                        }
                    }
                }

				// A missing tag throws KeyNotFoundException here or below; the empty catch then
				// leaves the public properties unset and the handlers registered.
				_panelFirmwareVersion = FormatVersion(_panelInfoDictionary[FWVERSION].Trim());
                List<NGPPanelInfo> panelInfoList = new List<NGPPanelInfo>();
                Dictionary<string, long> dictionaryTemp = new Dictionary<string, long>();
                NGPPanelInfo panelInfo;

                // Four rows pair tag i+1 with tag i+5, so the left column is bootloader to
                // application and the right column is goentry to goentry aux; the license tag at
                // index 9 is never in the table.
                for (int i = 0; i < 4; i++)
                {
                    panelInfo = new NGPPanelInfo();
                    panelInfo.PartitionNameLeft = _tagList[i + 1];
                    panelInfo.VersionLeft = _panelInfoDictionary[_tagList[i + 1]];
                    // Partition versions must be plain integers; a dotted or non-numeric value
                    // throws and aborts the whole parse.
                    dictionaryTemp.Add(panelInfo.PartitionNameLeft, Convert.ToInt32(panelInfo.VersionLeft));
                    panelInfo.PartitionNameRight = _tagList[i + 5];
                    panelInfo.VersionRight = _panelInfoDictionary[_tagList[i + 5]];
                    dictionaryTemp.Add(panelInfo.PartitionNameRight, Convert.ToInt32(panelInfo.VersionRight));
                    panelInfoList.Add(panelInfo);
                }
                
                _panelPartitionVersions = dictionaryTemp;
                // The license check is case-insensitive, so "True" and "TRUE" both count.
                _hasLicense = String.Compare(_panelInfoDictionary[LICENSEPRESENT], "true", true) == 0;
                _conExecDrv.ClearConsoleEvents(
					new ConsoleExecutableDriver.ExecutionTerminationHandler(ExecutionTermination), null);
			}
			catch
			{
			}
        }

        /// <summary>
        /// Formats version string parsed from panel into well formed version string.
        /// </summary>
        /// <param name="version">version string</param>
        /// <returns>The formatted version string.</returns>
        private static string FormatVersion (string version)
        {
            // Each dot-separated part keeps only its first run of digits, parsed to drop leading
            // zeros; a part with no digits becomes 0. Example: "v02.10.rc" gives "2.10.0".
            string[] versions = version.Split ('.');
            string formattedVersion = "";
            string temp = "";

            Regex regEx = new Regex (@"\d+");
            for (int i = 0; i < versions.Length; ++i)
            {
                Match match = regEx.Match (versions[i]);

                if (match.Success)
                {
                    // Convert.ToInt32 throws OverflowException for a digit run longer than an int
                    // can hold.
                    formattedVersion += temp + Convert.ToString (Convert.ToInt32 (match.Value));
                }
                else
                {
                    formattedVersion += temp + "0";
                }

                temp = ".";
            }
            return formattedVersion;
        }

        #endregion
    }

    /// <summary>
    /// Handles the output of the driver that upgrades a panel, tracking progress and errors.
    /// </summary>
    public class PanelUpgradeOutputHandler : IProcessOutputHandler
    {
        #region Private fields

        private int _progress;

        private Action<int> _progressUpdater;

        private ConversionReport _report;

        public ConsoleExecutableDriver _conExecDrv;

        #endregion

        #region Public properties

        /// <summary>
        /// Indicates whether an error was reported while flashing
        /// </summary>
        public bool _bFlashingError
        {
            get;
            private set;
        }

        #endregion

        #region List of tags that triger events

        List<string> _tagsToDiscard = new List<string> ()
                                              {
                                                "cygwin", "cygwin.com", "ms-dos", "posix"
                                              };

        List<string> _errorTags = new List<string> ()
                                      {
                                        "error", "failure", "fatal", "file is not valid"
                                      };

        #endregion

        #region Constructor

        public PanelUpgradeOutputHandler (Action<int> progressUpdater, ConversionReport report)
        {
            _progressUpdater = progressUpdater;
            _report = report;
            _progress = 0;
        }
        #endregion

        #region IProcessOutputHandler implementation

        public void SetConsoleExecutableDriver (ConsoleExecutableDriver conExecDrv)
        {
            this._conExecDrv = conExecDrv;
        }

        public ConsoleExecutableDriver.ExecutionTerminationHandler GetExecutionTermination ()
        {
            return new ConsoleExecutableDriver.ExecutionTerminationHandler (ExecutionTermination);
        }

        public ConsoleExecutableDriver.NewConsoleLineHandler GetNewConsoleLine ()
        {
            return new ConsoleExecutableDriver.NewConsoleLineHandler (NewConsoleLine);
        }

        #endregion

        #region Utilities
        
        private void NewConsoleLine (object obj, NewConsoleLineArgs e)
        {
            string consoleLine = e.NewConsoleLine;
            
            Console.WriteLine ("consoleLine = {0}", consoleLine);
            // A null line is neither logged to the report nor parsed.
            if (consoleLine == null)
                return;


            // Every non-null line reaches the report, including those discarded below; discarding
            // only skips the error and progress checks.
            _report.AddEvent(consoleLine);

            if (MustLineBeDiscarded (consoleLine))
            {
                return;
            }
            // The lowered text is written back into the event args, so any later handler sees the
            // lowered line.
            e.NewConsoleLine = e.NewConsoleLine.ToLower();
            if (IsLineInError (e.NewConsoleLine))
            {
                // The flag is never cleared, so a single error line marks the whole run as failed.
                _bFlashingError = true;
            }

            // Progress counts completed transfers (1, 2, 3, ...), not a percentage; the updater
            // receives the running count.
            if (e.NewConsoleLine.IndexOf ("firmware transfer completed") >= 0)
            {
                _progress++;
                _progressUpdater (_progress);
            } 
        }

        /// <summary>
        /// Event handler for when the console process is terminated, removes the handlers and reports the exit code.
        /// </summary>
        private void ExecutionTermination (object obj, ExecutionTerminationArgs e)
        {
            // Get rid of redundant handlers
            _conExecDrv.ClearConsoleEvents (
                                new ConsoleExecutableDriver.ExecutionTerminationHandler (ExecutionTermination),
                                new ConsoleExecutableDriver.NewConsoleLineHandler (NewConsoleLine));

            //Last message to report
            _report.AddEvent (StringResources.ProcessExitedWithCode + "=" + e.ReturnCode);
        }

        /// <summary>
        /// Determines whether the line read from the process's output must be discarded, bypassing the comparison 
        /// to the events list as well as the output to the UI.
        /// </summary>
        /// <param name="line">Console line to evaluate</param>
        /// <returns>true if the line must be discarded when reading the output</returns>
        private bool MustLineBeDiscarded (string line)
        {
            bool discard = false;
            line = line.ToLower ();
            foreach (var tag in _tagsToDiscard)
            {
                // Matching is a case-insensitive substring test, so "cygwin" already covers
                // "cygwin.com".
                if (line.IndexOf (tag) >= 0)
                {
                    discard = true;
                }
            }
            return discard;
        }

        /// <summary>
        /// Determines whether the line read from the process's output reports an error.
        /// </summary>
        /// <param name="line">Console line to evaluate</param>
        /// <returns>true if the line contains one of the error tags</returns>
        private bool IsLineInError (string line)
        {
            bool error = false;
            line = line.ToLower ();
            foreach (var tag in _errorTags)
            {
                // A substring test, so words such as "errors" or "failures" also count as errors.
                if (line.IndexOf (tag) >= 0)
                {
                    error = true;
                }
            }
            return error;
        }

        #endregion
    }

    #endregion

    #endregion
}
