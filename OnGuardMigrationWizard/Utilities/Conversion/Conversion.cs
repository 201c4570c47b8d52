/*
 * Converts panels to new firmware by driving the winngpupdate.exe console tool and a panel web
 * service, and records each step in a ConversionReport. UpgradeToDirecDoor and UpgradeToNGP run a
 * fixed sequence of steps. They check that the tool and binary are present, compare the binary's
 * MD5, and check that the panel is reachable and on the expected version. They then flash through
 * Upgrade, sleep while the panel reboots and poll its version until it matches. Any failed step
 * adds an event and returns at once. Panel versions come from GetPanelInfo, whose
 * PanelInfoOutputHandler parses the tool's full output after the process ends.
 * PanelUpgradeOutputHandler watches the flashing output line by line for progress and error text.
 */
using CommonUtilities.ProcessUtilities;
using libsp14bin;
using OnGuardMigrationWizard.Resources;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Threading;
using CommonUtilities.AcsWebservices;
using CommonUtilities.Interfaces;

namespace OnGuardMigrationWizard.Utilities.Conversion
{
    internal static partial class Conversion
    {
        /// <summary>
        /// Sleep after DirecDoor flashing, before ValidateDirecDoorVersion starts polling.
        /// </summary>
        private const int IPSDCU_SLEEP_AFTER_UPGRADE = 120000;  // ~120 sec.

        /// <summary>
        /// Sleep after NGP flashing, before ValidateNGPVersion starts polling.
        /// </summary>
        private const int TP_SLEEP_AFTER_UPGRADE = 120000; // ~120 sec.
        /// <summary>
        /// Sleep after UpgradeToNGP switches the panel from DHCP to a static address, before any
        /// upload starts.
        /// </summary>
        private const int TP_SLEEP_AFTER_NETPARAMS_CHG = 60000; //~60 sec.
        /// <summary>
        /// Total budget passed to WaitForPanel after the passwords plugin is uploaded; with a
        /// 10-second pause before each request, this allows up to 21 requests.
        /// </summary>
        private const int TP_SLEEP_AFTER_PASS_CHG = 210000; // ~210 sec.

        /// <summary>
        /// Timeout for each winngpupdate.exe query run by GetPanelInfo, so one version poll can
        /// take up to this plus PANEL_PING_SLEEP.
        /// </summary>
        private const int GETPANELINFO_TIMEOUT = 10000; // 10 sec.

        /// <summary>
        /// Timeout for one flashing run; UpgradeToDirecDoor also hands the unspent part of it back
        /// to its ConversionTimer.
        /// </summary>
        private const int UPGRADE_TIMEOUT = 5 * 60 * 1000;  // 5 min.

        /// <summary>
        /// Pause between version polls and between WaitForPanel requests.
        /// </summary>
        private const int PANEL_PING_SLEEP = 10000; // 10 sec.
        /// <summary>
        /// 24 tries with 10-second pauses give the roughly four minutes named, not counting the
        /// time each query itself takes.
        /// </summary>
        private const int PANEL_PING_COUNT = 24;    // 4 min.

        // Firmware versions
        private const string IPSDCU_VERSION = "5.4.1";
        /// <summary>
        /// Target version for IPSDCU panels; a panel already reporting it counts as already
        /// converted.
        /// </summary>
        private const string DIRECDOOR_VERSION = "2.4.2";
        /// <summary>
        /// Starting version checked by ValidateTruPortalVersion.
        /// </summary>
        private const string TRUPORTAL_VERSION = "4.3.1";
        /// <summary>
        /// Revision threshold in UpgradeToNGP: above it, signed content is uploaded; at or below
        /// it, the passwords plugin is uploaded first.
        /// </summary>
        private const string PRE_SP1_VER = "1.60.122";
        /// <summary>
        /// Target version that ValidateNGPVersion polls for after flashing.
        /// </summary>
        private const string NGP_VERSION = "1.4.12";

        // Upgrade executable
        private const string NGP_UPGRADE_EXE = "winngpupdate.exe";

        // Firmware binaries
        private const string DD_BIN_PATH = "Ddoor.bin";
        /// <summary>
        /// Container file read by LoadNGPBinItems; its items are uploaded as signed content, and
        /// the same file is passed to the flashing tool.
        /// </summary>
        private const string NGP_BIN_PATH = "NGP.bin";

        // truPortal_passwords_plugin_4135048727.lff
        private const string PASSWORDS_PLUGIN_NAME = "truPortal_passwords_plugin_4135048727.lff";

        // Conversion check support file name
        private const string NGP_CONFIGURATION_PATCH_UPLOADED = "pswdpatch.html";

        // Size of a total upload progress bar
        public const int PROGRESSBARMAX = 13;

        /// <summary>
        /// Runs the whole DirecDoor conversion for one IPSDCU and updates ipsdcu.Status at each
        /// step so the caller can show progress. The report is returned on every path, and
        /// IsMigrated is set only when the final version check passes. A non-null hash replaces the
        /// built-in MD5 for Ddoor.bin.
        /// </summary>
        public static ConversionReport UpgradeToDirecDoor(IPSDCUData ipsdcu, byte[] hash, ConversionTimer maxTime)
        {
            // The report is created first so that each early return below still hands back the
            // events recorded so far.
            var report = new ConversionReport(ipsdcu.Name, ipsdcu.IPAddress, ipsdcu.SerialNumber.ToString());
            report.AddEvent(StringResources.ConversionStarted);
            ipsdcu.Status = StringResources.Converting;

            // Check if winngpupdate.exe exists
            if (!File.Exists(NGP_UPGRADE_EXE))
            {
                report.AddEvent(StringResources.WINNGPUPDATEMISSING);
                ipsdcu.Status = StringResources.ConversionFailed;
                return report;
            }

            // Check if the neccessary binary is dropped in package folder
            if (!File.Exists(DD_BIN_PATH))
            {
                report.AddEvent(StringResources.BINFILEISMISSING);
                ipsdcu.Status = StringResources.ConversionFailed;
                return report;
            }

            // Check the CRC of the file
            var checksum = hash ?? DD_BIN_HASH; //assign default hash if no checksum was specified
            // A non-null hash of the wrong length, such as an empty array, fails here because
            // isArraysEqual compares lengths first.
            if (!ValidateFileCRC(DD_BIN_PATH, checksum))
            {
                report.AddEvent(StringResources.BINCRCERROR);
                ipsdcu.Status = StringResources.ConversionFailed;
                return report;
            }

            report.AddEvent(StringResources.CheckingIPaddress);
            string errStr;
            // Only the part before any colon is parsed; the port stays in ipsdcu.IPAddress, and
            // the later tool calls strip it themselves.
            if (!IsValidIPAddress(ipsdcu.IPAddress, out errStr))
            {
                report.AddEvent(StringResources.ConvFailedIvalidIPaddress);
                ipsdcu.Status = StringResources.ConversionFailed;
                return report;
            }

            report.AddEvent(StringResources.CheckingIPSDCUversion);
            // Fails both when the panel is not on IPSDCU_VERSION and when it already reports
            // DIRECDOOR_VERSION; errStr tells the two apart and is copied into the report as is.
            if (!ValidateIPSDCUVersion(ipsdcu.IPAddress, out errStr))
            {
                report.AddEvent(errStr);
                ipsdcu.Status = StringResources.ConversionFailed;
                return report;
            }

            // Start the upgrade, it can take some time
            ipsdcu.Status = StringResources.Partitions + " 0/4";

            // The handler increments its counter on each "firmware transfer completed" line, so
            // the status reads Partitions 1/4, 2/4 and so on during flashing.
            var panelUpgOutput = new PanelUpgradeOutputHandler(progress =>
            {
                ipsdcu.Status = StringResources.Partitions + " " + progress + "/4";
            }, report);

            report.AddEvent(StringResources.Flashing);
            var sw = new Stopwatch();
            sw.Start();
            // Blocks until winngpupdate.exe exits or UPGRADE_TIMEOUT passes; a false result covers
            // both a launch failure and a timeout.
            if (!Upgrade(ipsdcu.IPAddress, DD_BIN_PATH, panelUpgOutput))
            {
                report.AddEvent(StringResources.ExecutionErrorOrTimeout);
                ipsdcu.Status = StringResources.ConversionFailed;
                return report;
            }
            sw.Stop();
            // Passes the negative of the unused flashing budget: a run of 90,000 ms gives
            // -(300,000 - 90,000) = -210,000.
            maxTime.Add(-(UPGRADE_TIMEOUT - sw.ElapsedMilliseconds));

            // Check the output to find it errors has occured during flashing
            if (panelUpgOutput._bFlashingError)
            {
                // The tool can exit normally yet print error text, so the flag set by the output
                // handler is checked separately from the Upgrade result.
                report.AddEvent(StringResources.PanelFlashingError);
                ipsdcu.Status = StringResources.ConversionFailed;
                return report;
            }

            ipsdcu.Status = StringResources.Rebooting;
            // Fixed wait for the reboot; the version poll that follows can add up to 24 more
            // tries.
            Thread.Sleep(IPSDCU_SLEEP_AFTER_UPGRADE);

            report.AddEvent(StringResources.CheckingDirecDoorVersion);
            // Polls until the panel reports DIRECDOOR_VERSION or PANEL_PING_COUNT tries run out;
            // errStr then holds the last failure.
            if (!ValidateDirecDoorVersion(ipsdcu.IPAddress, out errStr))
            {
                report.AddEvent(errStr);
                ipsdcu.Status = StringResources.ConversionFailed;
                return report;
            }

            report.AddEvent(StringResources.ConversionSuccessful);
            ipsdcu.Status = StringResources.ConversionSuccessful;
            ipsdcu.IsMigrated = true;

            return report;
        }

        // Returns whether the conversion step was started or not (There are some other tasks too, e.g. ip polling)
        public static bool UpgradeToNGP(string ipAddr, string serialNumber, string revision,
            Action<int> setProgress, Action<string> setStatus, out ConversionReport report,
            string username, string password, IWebService serviceClient)
        {
            // The report uses a fixed name and is assigned before any return, so the out parameter
            // is always set.
            report = new ConversionReport("truPortal", ipAddr, serialNumber);

            // Progress runs 0, 2, 3, 4 and 7, then 7 plus each completed firmware transfer, and
            // reaches PROGRESSBARMAX only on success.
            setProgress(0);
            // Register and assign a fancier adding event function to use it comfortably
            Action<ConversionReport, string> addEvent = (pReport, text) =>
            {
                // Each event goes both to the report and to the caller's status display.
                pReport.AddEvent(text);
                setStatus(text);
            }; // lambda func for conciseness
            addEvent(report, StringResources.ConversionStarted);


            // Check if winngpupdate.exe and NGP.bin exist:

            if (!File.Exists(NGP_UPGRADE_EXE))
            {
                // This path has no status object; the failure text reaches the caller through
                // setStatus and the returned false.
                addEvent(report, StringResources.WINNGPUPDATEMISSING);
                return false;
            }
            // Filled by LoadNGPBinItems; the short-circuit || below examines the container's tags
            // only after it has loaded.
            Container firmwareContainer = null;
            // Check if the neccessary NGP binary is dropped in package folder and is restorable.
            if (!File.Exists(NGP_BIN_PATH) || !LoadNGPBinItems(out firmwareContainer, NGP_BIN_PATH) ||
                !ValidateItemsTags(firmwareContainer))
            {
                addEvent(report, StringResources.BINFILEISMISSING);
                return false;
            }

            // Check the CRC of the file
            var checksum = GetChecksumFromArgs("-NGP") ?? NGP_BIN_HASH; //assign default hash if no checksum was specified
            // The expected MD5 comes from a -NGP command-line option when one is present, and from
            // NGP_BIN_HASH otherwise.
            if (!ValidateFileCRC(NGP_BIN_PATH, checksum))
            {
                addEvent(report, StringResources.BINCRCERROR);
                return false;
            }

            addEvent(report, StringResources.OpeningWebServices);
            string connectedUrlBase;
            bool isSecureConnection;
            // Passing true lets the check try https too; isSecureConnection records which scheme
            // answered and is later handed to WaitForPanel.
            if (!serviceClient.IsWebServiceAvailable(ipAddr, out connectedUrlBase, true, out isSecureConnection)) // If don't have to try https: change 2nd bool to false
            {
                // The detailed reason goes only to the report, while the status shows the generic
                // failure.
                report.AddEvent(StringResources.CouldntOpenWebServices);
                addEvent(report, StringResources.ConversionFailed);
                return false;
            }
            setProgress(2);

            // Check if DHCP is on - if yes, switch it off
            addEvent(report, StringResources.CheckingDynamicIP);
            try
            {
                // Reads and rewrites only the first entry of the returned network parameters; any
                // exception from these calls is reported through the catch below.
                var newParams = serviceClient.GetNetworkParameters(username, password);
                setProgress(3);
                if (newParams[0].usingDHCP == 1)
                {
                    addEvent(report, StringResources.SettingStaticIP);
                    newParams[0].usingDHCP = 0;
                    serviceClient.ModifyNetworkParameters(username, password, newParams[0]);
                    // Gives the panel time to apply the static setting before the uploads begin.
                    Thread.Sleep(TP_SLEEP_AFTER_NETPARAMS_CHG);
                }
            }
            catch (Exception ex)
            {
                report.AddEvent(StringResources.ExceptionOnCheckingDHCP + ex.Message);
                setStatus(StringResources.ConversionFailed);
                return false;
            }

            setProgress(4);

            var uploadReady = false;
            // Compares as System.Version: revision 1.60.123 is greater and takes the
            // signed-content branch, while 1.60.122 or 1.60.9 takes the passwords-plugin branch.
            if (new Version(revision).CompareTo(new Version(PRE_SP1_VER)) > 0)
            {
                // Every container item is uploaded in turn under the same name, signed.content;
                // the first failed upload ends the conversion.
                foreach (var item in firmwareContainer.Items)
                {
                    uploadReady = UploadFile(ipAddr, username, password, serviceClient, item.Data,
                        item.Data.Length, "signed.content", FileTypes.SIGNEDUPDATE, ref report);
                    if (!uploadReady)
                    {
                        addEvent(report, StringResources.ConversionFailed);
                        return false;
                    }
                }
            }
            else
            {
                // Upload the passwords patch file - file is not checked, when upload finishes switching to https
                addEvent(report, StringResources.UploadingPswdPatch);
                // Uploaded as an LFF file; UploadFile then asks the panel to validate it and makes
                // one request to the https root.
                uploadReady = UploadFile(ipAddr, username, password, serviceClient, lffBytes,
                    lffBytes.Length, PASSWORDS_PLUGIN_NAME, FileTypes.LFF, ref report);
                if (!uploadReady)
                {
                    addEvent(report, StringResources.ConversionFailed);
                    return false;
                }

                // Wait for the panel to reboot with new passwords and is pingable
                if (!WaitForPanel(ipAddr, TP_SLEEP_AFTER_PASS_CHG, isSecureConnection))
                {
                    addEvent(report, StringResources.CouldntConnectPanelPswdChg);
                    addEvent(report, StringResources.ConversionFailed);
                    return false;
                }
            }

            setProgress(7);
            // Start the upgrade
            var panelUpgOutput = new PanelUpgradeOutputHandler(progress =>
            {
                // Each completed transfer reported by the handler moves the bar one step past 7.
                setProgress(7 + progress);
            }, report);

            // A login that throws or returns no users stops the conversion before flashing starts.
            if (!Login(username, password, serviceClient))
            {
                addEvent(report, StringResources.ExecutionErrorOrTimeout);
                return false;
            }
            addEvent(report, StringResources.Flashing);
            if (!Upgrade(ipAddr, NGP_BIN_PATH, panelUpgOutput))
            {
                addEvent(report, StringResources.ExecutionErrorOrTimeout);
                return false;
            }

            // Check the output to find it errors has occured during flashing
            if (panelUpgOutput._bFlashingError)
            {
                addEvent(report, StringResources.PanelFlashingError);
                return false;
            }

            // Fixed wait for the panel to reboot into the new firmware before its version is
            // polled.
            Thread.Sleep(TP_SLEEP_AFTER_UPGRADE);

            addEvent(report, StringResources.CheckingNGPVersion);
            string errStr;
            if (!ValidateNGPVersion(ipAddr, out errStr))
            {
                addEvent(report, errStr);
                return false;
            }

            setProgress(PROGRESSBARMAX);
            addEvent(report, StringResources.ConversionSuccessful);
            return true;
        }

        // Tries to reach the given path of a panel until totalTime (ms) elapses
        private static bool WaitForPanel(string ipAddr, int totalTime, bool isSSL)
        {
            // One WebClient serves all attempts and is disposed after the loop.
            var webClient = new WebClient();
            bool found = false;
            uint elapsedTime = 0;
            do
            {
                // With a positive budget, a 10-second pause comes before each request, so 210,000
                // ms allows up to 21 requests; a budget of zero or less makes one request with no
                // pause.
                if (totalTime > 0)
                {
                    Thread.Sleep(PANEL_PING_SLEEP);
                    elapsedTime += PANEL_PING_SLEEP;
                }
                try
                {
                    // Success means only that the GET for the status page returned without
                    // throwing; the stream is closed unread.
                    using (webClient.OpenRead((isSSL ? "https://" : "http://") + ipAddr + "/" + NGP_CONFIGURATION_PATCH_UPLOADED))
                    {
                    }
                    found = true;
                }
                catch (Exception) { }

            } while (!found && elapsedTime < totalTime);
            webClient.Dispose();

            return found;
        }

        private static bool Login(string username, string password, IWebService serviceClient)
        {
            // Login to the panel to see it's connectable
            var userProfile = false;
            User[] user = null;
            try
            {
                // Any exception, including one from reading Length on a null result, leaves
                // userProfile false.
                user = serviceClient.Login(username, password);
                if (user.Length > 0)
                {
                    userProfile = true;
                }
            }
            catch { }

            return userProfile;
        }

        /// <summary>
        /// Sends bytes through WriteMultipartFile in chunks of up to 10,000 bytes, tagging each
        /// chunk NEW, IN_PROGRESS or COMPLETED. fileSize, not bytes.Length, decides how much is
        /// sent. On failure it adds an event with the offset reached and returns false.
        /// </summary>
        internal static bool UploadFile(string ipAddr, string username, string password, IWebService serviceClient, byte[] bytes,
            int fileSize, string fileName, FileTypes fileType, ref ConversionReport report)
        {
            var sessionKey = "";
            try
            {
                // One session key serves every chunk of this upload.
                sessionKey = serviceClient.GetSessionKey(username, password);
            }
            catch (Exception e)
            {
                report.AddEvent(StringResources.FailedSessionKeyForFileUpload + e.Message);
                return false;
            }

            // The buffer is reused across chunks and shrunk only when a chunk is shorter than
            // 10,000 bytes.
            var block = new byte[10000];
            var offset = 0L;
            var read = 0;

            var uploadState = UploadState.NEW;
            try
            {
                do
                {
                    var remainingBytes = fileSize - offset;
                    // For a 25,000-byte file, the loop sends 10,000, 10,000 and then 5,000 bytes.
                    read = remainingBytes >= 10000 ? 10000 : (int) remainingBytes;
                    Buffer.BlockCopy(bytes, (int) offset, block, 0, read);

                    // For 25,000 bytes, the state is NEW at offset 0, IN_PROGRESS at 10,000 and
                    // COMPLETED at 20,000. A file of 10,000 bytes or less goes out as NEW, and a
                    // zero-byte COMPLETED chunk then ends the loop.
                    uploadState = (offset == 0)
                                      ? uploadState
                                      : (offset + read < fileSize ? UploadState.IN_PROGRESS : UploadState.COMPLETED);
                    if (read < 10000)
                    {
                        // Keeps the array length equal to read, so a short chunk carries no
                        // leftover bytes from the previous one.
                        Array.Resize(ref block, read);
                    }
                    serviceClient.WriteMultipartFile(username, password, sessionKey, fileName, fileType,
                        ChecksumTypes.MD5, (uint)fileSize, (uint)read, block, uploadState);
                    offset += read;
                } while (uploadState != UploadState.COMPLETED);

                // Validate the file - if passwords, reboot and switch to https; on NGP switch to https
                if (fileType == FileTypes.LFF)
                {
                    // Only LFF uploads get this checksum validation; the last argument selects the
                    // controller type.
                    serviceClient.ValidateFirmwareCksum(username, password, fileName, 1); // == Controller type

                    using (var webClient = new WebClient())
                    {
                        try
                        {
                            // Makes one request to the https root and ignores any failure; its
                            // result is not used.
                            using (webClient.OpenRead("https://" + ipAddr))
                            {
                                //https
                            }
                        }
                        catch (Exception) { }
                    }
                }
            }
            catch (Exception ex)
            {
                report.AddEvent(StringResources.FailedAttemptUploadingFile + fileName + 
                                StringResources.AtOffset + offset + ", " + StringResources.Error + " - " + ex.Message);
                return false;
            }
            report.AddEvent(StringResources.FileUploadComplete);
            return true;
        }


        /// <summary>
        /// Expects IPSDCU_VERSION and treats DIRECDOOR_VERSION as already converted.
        /// </summary>
        private static bool ValidateIPSDCUVersion(string ipAddr, out string errStr)
        {
            return ValidatePanelVersion(ipAddr, IPSDCU_VERSION, DIRECDOOR_VERSION, out errStr);
        }

        /// <summary>
        /// Each of the up to 24 tries runs GetPanelInfo with a 10-second timeout and pauses 10
        /// seconds after a failure, so a panel that never answers takes about eight minutes to
        /// fail.
        /// </summary>
        private static bool ValidateDirecDoorVersion(string ipAddr, out string errStr)
        {
            errStr = "";
            for (var i = 0; i < PANEL_PING_COUNT; i++)
            {
                if (ValidatePanelVersion(ipAddr, DIRECDOOR_VERSION, out errStr))
                {
                    return true;
                }
                Thread.Sleep(PANEL_PING_SLEEP);
            }
            return false;
        }

        /// <summary>
        /// Checks for TRUPORTAL_VERSION and treats NGP_VERSION as already converted.
        /// </summary>
        private static bool ValidateTruPortalVersion(string ipAddr, out string errStr)
        {
            return ValidatePanelVersion(ipAddr, TRUPORTAL_VERSION, NGP_VERSION, out errStr);
        }

        /// <summary>
        /// Polls the same way as ValidateDirecDoorVersion, waiting for NGP_VERSION.
        /// </summary>
        private static bool ValidateNGPVersion(string ipAddr, out string errStr)
        {
            errStr = "";
            for (var i = 0; i < PANEL_PING_COUNT; i++)
            {
                if (ValidatePanelVersion(ipAddr, NGP_VERSION, out errStr))
                {
                    return true;
                }
                Thread.Sleep(PANEL_PING_SLEEP);
            }
            return false;
        }

        // Upgrade, executing the firmware binary
        private static bool Upgrade(string ipAddr, string binPath, IProcessOutputHandler outHndlr)
        {
            // The tool gets only the host after -p; binPath is quoted so that a path with spaces
            // stays one argument.
            string parameters = " -p " + StripPortFromIP(ipAddr) + " -s -i -f \"" + binPath + "\" -j 250 -a";
            return ProcessUtilities.LaunchConsoleProgram(NGP_UPGRADE_EXE, parameters, outHndlr, UPGRADE_TIMEOUT, true);
        }

        // Obtain the panel info
        private static PanelInfoOutputHandler GetPanelInfo(string ipAddr)
        {
            // The handler parses the output after the process ends; a run that starts but gives
            // unparsable output still returns the handler, with _panelFirmwareVersion left null.
            var piOp = new PanelInfoOutputHandler();
            if (!ProcessUtilities.LaunchConsoleProgram(NGP_UPGRADE_EXE, " -p " + StripPortFromIP(ipAddr) + " -r ", piOp, GETPANELINFO_TIMEOUT, true))
            {
                piOp = null;
            }

            return piOp;
        }

        // Check the version of the firmware of the panel given in ipAddr - version check can be neglected or made
        // optional by assigning null to the appropriate parameter
        private static bool ValidatePanelVersion(string ipAddr, string fromVersion, string toVersion,
            out string errStr)
        {
            var isValid = true;
            errStr = "";

            // Fails when there is no panel info, when the panel is already on toVersion, or when
            // it is on any version other than fromVersion. A handler with a null version fails the
            // last test and reports "Invalid version ()".
            var output = GetPanelInfo(ipAddr);
            if (output == null)
            {
                errStr = "Panel info failed - Could not connect to the panel";
                isValid = false;
            }
            else if (output._panelFirmwareVersion == toVersion)
            {
                errStr = "Conversion Not Needed - Already Converted";
                isValid = false;
            }
            else if (output._panelFirmwareVersion != fromVersion)
            {
                errStr = "Invalid version (" + output._panelFirmwareVersion + ")";
                isValid = false;
            }
            return isValid;
        }

        // Polling version
        private static bool ValidatePanelVersion(string ipAddr, string toVersion,
            out string errStr)
        {
            var isValid = true;
            errStr = "";

            // Succeeds only on an exact string match; FormatVersion has already dropped leading
            // zeros, so 1.04.012 from the panel matches 1.4.12.
            var output = GetPanelInfo(ipAddr);
            if (output == null)
            {
                errStr = "Panel info failed - Could not connect to the panel";
                isValid = false;
            }
            else if (output._panelFirmwareVersion != toVersion)
            {
                errStr = "Panel conversion failed - Invalid version (" + output._panelFirmwareVersion + ")";
                isValid = false;
            }
            return isValid;
        }

        // Validates the given IP address and it's port if it contains one
        private static bool IsValidIPAddress(string ipAddr, out string errStr)
        {
            errStr = "";

            var parts = ipAddr.Split(':');
            var rv = false;
            try
            {
                IPAddress ip;
                rv = IPAddress.TryParse(parts[0], out ip);
                if (!rv)
                {
                    errStr = "Ivalid IP address";
                }
            }
            catch (ArgumentException)
            {
                errStr = "IP address can't contain Unicode characters";
            }

            return rv;
        }
        
        // Returns IP without port number if there any
        private static string StripPortFromIP(string ipAddress)
        {
            return ipAddress.Split(':')[0];
        }

        // Validate the CRC of the file given in file argument
        private static bool ValidateFileCRC(string binFilePath, byte[] binHash)
        {
            // Reads the whole file into memory and compares its MD5 digest with binHash.
            var md5 = MD5.Create();

            var bytes = File.ReadAllBytes(binFilePath);
            var hash = md5.ComputeHash(bytes);

            // ReSharper disable once ConvertIfStatementToReturnStatement
            if (isArraysEqual(binHash, hash))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Compares lengths first, so arrays of different sizes are unequal without any element
        /// being read.
        /// </summary>
        private static bool isArraysEqual(byte[] a1, byte[] a2)
        {
            if (a1.Length != a2.Length)
            {
                return false;
            }

            for (var i = 0; i < a1.Length; i++)
            {
                if (a1[i] != a2[i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Looks for opt among the process's command-line arguments and parses the argument after
        /// it as comma-separated hex bytes. Returns null when opt is absent or is the last
        /// argument.
        /// </summary>
        public static byte[] GetChecksumFromArgs(string opt)
        {
            byte[] chksum = null;
            string[] args = Environment.GetCommandLineArgs();
            var isNextArg = false;

            foreach (string arg in args)
            {
                if (isNextArg)
                {
                    isNextArg = false;
                    var bytes = new List<byte>();
                    foreach (string item in arg.Split(','))
                    {
                        // Items that fail to parse are dropped, so 0a,zz,ff gives {0x0A, 0xFF}. If
                        // no item parses, the result is an empty array rather than null, so the
                        // later MD5 comparison fails instead of falling back to the default hash.
                        try { bytes.Add((byte)Convert.ToInt16(item.Trim(), 16)); }
                        catch (Exception) { }
                    }
                    chksum = bytes.ToArray();
                    break;
                }

                if (arg == opt)
                    isNextArg = true;
            }

            return chksum;
        }

        private static bool LoadNGPBinItems(out Container firmwareContainer, string ngpPath)
        {
            try
            {
                // Any exception while reading the container becomes false with a null container.
                firmwareContainer = new Container(ngpPath);
            }
            catch
            {
                firmwareContainer = null;
                return false;
            }

            return true;
        }

        private static bool ValidateItemsTags(Container firmwareContainer)
        {
            bool rv = true;
            // Every field of every item must be a type, signing-version or version field. The
            // break leaves only the inner loop, but once rv is false it stays false.
            firmwareContainer.Items.ForEach(item =>
            {
                foreach (Container.Field field in item.Fields.Keys)
                    if (field != Container.Field.FIELD_TYPE && field != Container.Field.FIELD_SIGNING_VERSION &&
                        field != Container.Field.FIELD_VERSION)
                    {
                        rv = false;
                        break;
                    }
            });

            return rv;
        }

    }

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
        /// contains "FW VERSION"; the goEntry constant is not in the tag list, and such a row is
        /// skipped for the firmware version.
        /// </summary>
        private const string FWVERSION = "FW VERSION";
        private const string GOENTRYFWVERSION = "goEntry FW VERSION";
        /// <summary>
        /// The partition tags are read in _tagList order, which also fixes their places in the
        /// partition table built in ExecutionTermination.
        /// </summary>
        private const string BOOTLOADER = "bootloader";
        private const string LINUXKERNEL = "linuxkernel";
        private const string ROOTFILESYSTEM = "rootfilesystem";
        private const string APPLICATION = "application";
        /// <summary>
        /// Comes before GOENTRYAUX in _tagList, so a "goentry aux" row also contains this shorter
        /// tag; goEntryFound in ExecutionTermination sends later rows on to GOENTRYAUX.
        /// </summary>
        private const string GOENTRY = "goentry";
        private const string IOBOARD = "ioboard";
        /// <summary>
        /// During parsing its space becomes an underscore, so the tag stays a single token.
        /// </summary>
        private const string EMERGENCYFILESYSTEM = "emergency filesystem";
        private const string BOOTSTRAP = "bootstrap";
        private const string GOENTRYAUX = "goentry aux";
        /// <summary>
        /// Its parsed value is compared with true, ignoring case, to set _hasLicense.
        /// </summary>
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

        /// <summary>
        /// Set through SetConsoleExecutableDriver; ExecutionTermination reads the captured output
        /// lines from it.
        /// </summary>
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
            // Filled only when all eight partition versions are present and parse as integers.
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
            // Output is handled only once the process ends, through ExecutionTermination.
            return new ConsoleExecutableDriver.ExecutionTerminationHandler (ExecutionTermination);
        }

        public ConsoleExecutableDriver.NewConsoleLineHandler GetNewConsoleLine ()
        {
            // No per-line handler is supplied, so the whole output is read from the driver after
            // the process ends.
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
			// Each row is matched against the tags in list order, and only the first tag not
			// skipped by the continues below is taken from that row.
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
						foreach (var tagName in _tagList) 
						{
							// Plain case-sensitive substring match.
							if (rowTemp.IndexOf (tagName) >= 0) 
							{
                                // After the first goentry row, the goentry substring in a "goentry
                                // aux" row is passed over so that the loop reaches GOENTRYAUX.
                                if (goEntryFound && tagName == GOENTRY) continue;
                                // The goEntry firmware version row holds "FW VERSION" too; it is
                                // not the panel's firmware version.
                                if (tagName == FWVERSION && rowTemp.IndexOf (GOENTRYFWVERSION) >= 0) continue;
								// "bootloader version = 12" becomes "bootloader version  12", then
								// "bootloader   12", then "bootloader 12", giving 12. "FW VERSION
								// = 1.4.12" keeps its upper-case VERSION and becomes "FW_VERSION
								// 1.4.12" once the tag's space is replaced, giving 1.4.12.
								var cleanedString = rowTemp.Replace ("=", "");
								cleanedString = cleanedString.Replace ("version", "");
								cleanedString = System.Text.RegularExpressions.Regex.Replace (cleanedString, @"\s+", " ");
								var parsedTagName = tagName.Replace (" ", "_");
								cleanedString = cleanedString.Replace (tagName, parsedTagName);
								// The value must be the second space-separated token, so the tag
								// has to begin the row; a row with leading whitespace would yield
								// the tag itself as the value.
								var splittedString = cleanedString.Split(' ');
                                // A later row with the same tag overwrites the earlier value.
                                _panelInfoDictionary[tagName] = splittedString[1].Trim();
                                counter++;
                                // Remembers that the goentry partition has been read.
                                if (tagName == GOENTRY)
                                {
                                    // From here on, goentry matches in later rows are skipped.
                                    goEntryFound = true;
                                    break;
                                }
                                break;
                            }
                        }
                    }
                }

				// A tag missing from the output throws KeyNotFoundException here or in the loop
				// below; the empty catch swallows it and leaves the properties from that point
				// unset.
				_panelFirmwareVersion = FormatVersion(_panelInfoDictionary[FWVERSION].Trim());
                List<NGPPanelInfo> panelInfoList = new List<NGPPanelInfo>();
                Dictionary<string, long> dictionaryTemp = new Dictionary<string, long>();
                NGPPanelInfo panelInfo;

                // Builds four rows. The left columns take tags 1 to 4 (bootloader, linuxkernel,
                // rootfilesystem, application), and the right columns take tags 5 to 8 (goentry,
                // ioboard, emergency filesystem, goentry aux), so reordering _tagList changes this
                // table.
                for (int i = 0; i < 4; i++)
                {
                    panelInfo = new NGPPanelInfo();
                    panelInfo.PartitionNameLeft = _tagList[i + 1];
                    panelInfo.VersionLeft = _panelInfoDictionary[_tagList[i + 1]];
                    // Each partition version must parse as a 32-bit integer; it is stored widened
                    // to long.
                    dictionaryTemp.Add(panelInfo.PartitionNameLeft, Convert.ToInt32(panelInfo.VersionLeft));
                    panelInfo.PartitionNameRight = _tagList[i + 5];
                    panelInfo.VersionRight = _panelInfoDictionary[_tagList[i + 5]];
                    dictionaryTemp.Add(panelInfo.PartitionNameRight, Convert.ToInt32(panelInfo.VersionRight));
                    panelInfoList.Add(panelInfo);
                }
                
                _panelPartitionVersions = dictionaryTemp;
                _hasLicense = String.Compare(_panelInfoDictionary[LICENSEPRESENT], "true", true) == 0;
                // Unregisters the termination handler; null is passed for the line handler because
                // GetNewConsoleLine supplies none.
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
            // "01.04.012" gives 1.4.12, and "v1.x.3b" gives 1.0.3: the first run of digits in each
            // dot-separated part is parsed, which drops leading zeros, and a part with no digits
            // becomes 0.
            string[] versions = version.Split ('.');
            string formattedVersion = "";
            string separator = "";

            Regex regEx = new Regex (@"\d+");
            for (int i = 0; i < versions.Length; ++i)
            {
                Match match = regEx.Match (versions[i]);

                if (match.Success)
                {
                    formattedVersion += separator + Convert.ToString (Convert.ToInt32 (match.Value));
                }
                else
                {
                    formattedVersion += separator + "0";
                }

                separator = ".";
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

        /// <summary>
        /// Count of "firmware transfer completed" lines seen; it is never reset, so one handler
        /// serves one flashing run.
        /// </summary>
        private int _progress;

        private Action<int> _progressUpdater;

        /// <summary>
        /// Shared with the caller; every non-null output line and the exit code are appended to it.
        /// </summary>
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

        /// <summary>
        /// Lines containing any of these are logged to the report but not checked for errors or
        /// progress.
        /// </summary>
        List<string> _tagsToDiscard = new List<string> ()
                                              {
                                                "cygwin", "cygwin.com", "ms-dos", "posix"
                                              };

        /// <summary>
        /// Matched as lower-case substrings; one match sets _bFlashingError for the rest of the
        /// run.
        /// </summary>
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
            if (consoleLine == null)
                return;


            // The raw line is logged before the discard check, so discarded lines still appear in
            // the report.
            _report.AddEvent(consoleLine);

            if (MustLineBeDiscarded (consoleLine))
            {
                return;
            }
            // The error and progress checks below compare against this lower-case text.
            e.NewConsoleLine = e.NewConsoleLine.ToLower();
            if (IsLineInError (e.NewConsoleLine))
            {
                _bFlashingError = true;
            }

            // Each match raises the counter by one and reports the new total, so the third such
            // line reports 3.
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
            // Every tag is checked without stopping early; a single match is enough to discard the
            // line.
            bool discard = false;
            line = line.ToLower ();
            foreach (var tag in _tagsToDiscard)
            {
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
            // Checks every error tag; a single match marks the line as an error.
            bool error = false;
            line = line.ToLower ();
            foreach (var tag in _errorTags)
            {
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
