/*
 * Runs the wizard's conversion steps inside a fresh temporary folder. The constructor makes that
 * folder the current directory and Dispose removes it, because the steps look for their tool and
 * firmware files there. Tool writes a shell script under the tool's name that prints PanelInfo,
 * and the output handlers are driven through ProcessUtilities.LaunchConsoleProgram with small
 * scripts. Events reads a ConversionReport back by saving it and stripping the time stamps, and
 * Text gives the resource string a step reports. FakeService, a RealProxy over IWebService,
 * records upload blocks and fails chosen calls. The last test compiles a small program so
 * GetChecksumFromArgs can read its own command line.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Security.Cryptography;
using CommonUtilities.AcsWebservices;
using CommonUtilities.Interfaces;
using CommonUtilities.ProcessUtilities;
using Microsoft.CSharp;
using OnGuardMigrationWizard.Resources;
using OnGuardMigrationWizard.Utilities.Conversion;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The wizard's conversion steps. They find winngpupdate.exe and the firmware files in the
    /// current folder, so each test runs in a folder of its own: the tool there is a shell script
    /// that prints what the real one would.
    /// </summary>
    public class WizardConversionTests : IDisposable
    {
        /// <summary>
        /// {0} takes each test's firmware version; the other lines give the partition versions and
        /// the license flag that PanelInfoOutputHandler reads.
        /// </summary>
        private const string PanelInfo = "FW VERSION = {0}\ngoEntry FW VERSION = 2.0.7\nbootloader version = 3\nlinuxkernel version = 12\n" +
            "rootfilesystem version = 7\napplication version = 25\ngoentry version = 4\nioboard version = 2\n" +
            "emergency filesystem version = 5\ngoentry aux version = 6\nLicense present = True\n";

        private readonly string _folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        /// <summary>
        /// xunit builds a new instance per test, so each test gets its own random folder; the
        /// earlier current directory is kept for Dispose.
        /// </summary>
        private readonly string _previousFolder = Environment.CurrentDirectory;

        public WizardConversionTests()
        {
            Directory.CreateDirectory(_folder);
            Environment.CurrentDirectory = _folder;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = _previousFolder;
            // The current directory is moved back before the folder and everything in it is
            // deleted.
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Puts a winngpupdate.exe into the current folder that prints the panel info with the
        /// given firmware version.
        /// </summary>
        private static void Tool(string version)
        {
            File.WriteAllText("winngpupdate.exe", "#!/bin/sh\nprintf '" + string.Format(PanelInfo, version) + "'\n");
            // The script must be executable for the steps to launch it, and waiting makes sure
            // chmod is done before the test goes on.
            Process.Start("chmod", "+x winngpupdate.exe").WaitForExit();
        }

        /// <summary>
        /// The report's events without their time stamps; the report's header is checked on the way.
        /// </summary>
        private static string[] Events(ConversionReport report, string header)
        {
            string path = Path.GetTempFileName();
            report.SaveReport(path);
            string[] lines = File.ReadAllLines(path);
            File.Delete(path);
            // The first three report lines are the header, compared joined with |; the fourth line
            // is skipped.
            Assert.Equal(header, string.Join("|", lines.Take(3)));
            // Each event line drops a time stamp the length of the pattern plus two spaces, 21
            // characters.
            return lines.Skip(4).Select(l => l.Substring("yyyy-MM-dd HH:mm:ss  ".Length)).ToArray();
        }

        private static string Text(string resourceKey)
        {
            // A missing resource falls back to the key itself, so plain messages such as Invalid
            // version (5.4.0) can be passed as keys.
            return StringResources.ResourceManager.GetString(resourceKey) ?? resourceKey;
        }

        [Fact]
        public void PanelInfoOutputHandler_ReadsTheToolsOutput()
        {
            File.WriteAllText("info.sh", string.Format("printf '" + PanelInfo + "'\n", "01.04.12"));
            var handler = new PanelInfoOutputHandler();

            Assert.True(ProcessUtilities.LaunchConsoleProgram("/bin/sh", "info.sh", handler, 10000, true));

            // Leading zeros are dropped: 01.04.12 reads as 1.4.12.
            Assert.Equal("1.4.12", handler._panelFirmwareVersion);
            // The two FW VERSION lines give no partition entry; every other version line maps its
            // name to its number.
            Assert.Equal(new Dictionary<string, long>
            {
                { "bootloader", 3 }, { "goentry", 4 }, { "linuxkernel", 12 }, { "ioboard", 2 },
                { "rootfilesystem", 7 }, { "emergency filesystem", 5 }, { "application", 25 }, { "goentry aux", 6 }
            }, handler._panelPartitionVersions);
            Assert.True(handler._hasLicense);
        }

        /// <summary>
        /// The first script has the word error only inside a cygwin warning, which does not count,
        /// and two completion lines in different case, both counted. The second script prints a
        /// Fatal line and exits with 4.
        /// </summary>
        [Theory]
        [InlineData("echo 'cygwin warning: an error here is not one'\necho 'Firmware transfer completed'\necho 'FIRMWARE TRANSFER COMPLETED'\n", false, 2, 0)]
        [InlineData("echo 'Firmware transfer completed'\necho 'Fatal: file is not valid'\nexit 4\n", true, 1, 4)]
        public void PanelUpgradeOutputHandler_CountsTransfersAndSpotsErrors(string script, bool error, int transfers, int exitCode)
        {
            File.WriteAllText("flash.sh", script);
            var report = new ConversionReport("name", "ip", "1");
            var progress = new List<int>();
            var handler = new PanelUpgradeOutputHandler(progress.Add, report);

            Assert.True(ProcessUtilities.LaunchConsoleProgram("/bin/sh", "flash.sh", handler, 10000, true));

            Assert.Equal(error, handler._bFlashingError);
            // Progress receives 1, 2 and so on, one value per completed transfer.
            Assert.Equal(Enumerable.Range(1, transfers), progress);
            // Every line is reported as printed, and then the exit code.
            var printed = script.Split('\n').Where(l => l.StartsWith("echo")).Select(l => l.Substring(6, l.Length - 7));
            // Substring(6, length - 7) strips the leading echo and quote, six characters, and the
            // closing quote, leaving each printed line.
            Assert.Equal(printed.Concat(new[] { Text("ProcessExitedWithCode") + "=" + exitCode }), Events(report, "Panel: name|IP address: ip|Serial number: 1"));
        }

        /// <summary>
        /// Each row passes one more step than the row before: no tool, no Ddoor.bin, a wrong hash,
        /// then an octet of 300. After those come a 2.4.2 panel counted as already converted and
        /// 05.4.0 refused as invalid. An address with a port gets past the address step.
        /// </summary>
        [Theory]
        [InlineData(null, false, false, "127.0.0.1", "WINNGPUPDATEMISSING")]
        [InlineData("5.4.1", false, false, "127.0.0.1", "BINFILEISMISSING")]
        [InlineData("5.4.1", true, false, "127.0.0.1", "BINCRCERROR")]
        [InlineData("5.4.1", true, true, "127.0.0.300", "ConvFailedIvalidIPaddress")]
        [InlineData("2.4.2", true, true, "127.0.0.1:8080", "Conversion Not Needed - Already Converted")]
        [InlineData("05.4.0", true, true, "127.0.0.1", "Invalid version (5.4.0)")]
        public void UpgradeToDirecDoor_StopsAtTheFirstFailingStep(string toolVersion, bool binary, bool rightHash, string ip, string expected)
        {
            if (toolVersion != null)
            {
                Tool(toolVersion);
            }
            if (binary)
            {
                File.WriteAllBytes("Ddoor.bin", new byte[] { 1, 2, 3 });
            }
            // Without a hash the package's own one is used, which this file does not match.
            byte[] hash = rightHash ? MD5.Create().ComputeHash(new byte[] { 1, 2, 3 }) : null;
            var ipsdcu = new IPSDCUData { Name = "Reader 1", IPAddress = ip, SerialNumber = 77 };

            var report = Conversion.UpgradeToDirecDoor(ipsdcu, hash, new ConversionTimer(TimeSpan.Zero));

            string[] events = Events(report, "Panel: Reader 1|IP address: " + ip + "|Serial number: 77");
            Assert.Equal(Text("ConversionStarted"), events.First());
            Assert.Equal(Text(expected), events.Last());
            Assert.Equal(Text("ConversionFailed"), ipsdcu.Status);
            // Every row, the already converted one included, ends with ConversionFailed as status
            // and the panel not marked migrated.
            Assert.False(ipsdcu.IsMigrated);
        }

        /// <summary>
        /// The records are hex pairs written after a header. A non-empty string gets SP14 and an
        /// empty one only NGP.
        /// </summary>
        [Theory]
        [InlineData(false, null, "WINNGPUPDATEMISSING")]
        [InlineData(true, null, "BINFILEISMISSING")]
        [InlineData(true, "", "BINFILEISMISSING")]                              // not a container
        [InlineData(true, "0101000000070401000000aaFF0100000001", "BINFILEISMISSING")] // a field NGP.bin's items must not have
        [InlineData(true, "0101000000070201000000010301000000aaFF0100000001", "BINCRCERROR")]
        public void UpgradeToNGP_StopsAtTheFirstFailingStep(bool tool, string containerRecords, string expected)
        {
            if (tool)
            {
                Tool("4.3.1");
            }
            if (containerRecords != null)
            {
                // Each pair of hex digits becomes one byte after the ASCII header.
                File.WriteAllBytes("NGP.bin", System.Text.Encoding.ASCII.GetBytes(containerRecords.Length > 0 ? "SP14" : "NGP")
                    .Concat(Enumerable.Range(0, containerRecords.Length / 2).Select(i => Convert.ToByte(containerRecords.Substring(2 * i, 2), 16))).ToArray());
            }
            var statuses = new List<string>();
            ConversionReport report;

            // The service is not reached before these steps.
            Assert.False(Conversion.UpgradeToNGP("127.0.0.1", "S1", "1.70.1", p => Assert.Equal(0, p), statuses.Add, out report, "user", "pass", null));

            // Only the start and the first failure are reported, and the report's events match the
            // status list.
            Assert.Equal(new[] { Text("ConversionStarted"), Text(expected) }, statuses);
            Assert.Equal(statuses, Events(report, "Panel: truPortal|IP address: 127.0.0.1|Serial number: S1"));
        }

        /// <summary>
        /// Stands in for the panel's web service: records the blocks written and throws from the
        /// call named Fail once FailAfterBlocks blocks have been written.
        /// </summary>
        private class FakeService : RealProxy
        {
            /// <summary>
            /// Each entry reads status, block length and total size, as in NEW 10000 of 25000.
            /// </summary>
            public readonly List<string> Blocks = new List<string>();
            public string Fail;
            /// <summary>
            /// 0 fails the first call of that name; 1 lets one block through and fails the second.
            /// </summary>
            public int FailAfterBlocks;

            public FakeService() : base(typeof(IWebService)) { }

            public IWebService Client { get { return (IWebService)GetTransparentProxy(); } }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                if (call.MethodName == Fail && Blocks.Count == FailAfterBlocks)
                {
                    // A ReturnMessage built from an exception makes the call throw it at the
                    // caller.
                    return new ReturnMessage(new InvalidOperationException("refused"), call);
                }
                if (call.MethodName == "WriteMultipartFile")
                {
                    // Every block must carry the session key that GetSessionKey returned.
                    Assert.Equal("key", call.Args[2]);
                    Blocks.Add(call.Args[9] + " " + call.Args[7] + " of " + call.Args[6]);
                }
                // GetSessionKey answers key; every other call returns null.
                return new ReturnMessage(call.MethodName == "GetSessionKey" ? "key" : null, null, 0, call.LogicalCallContext, call);
            }
        }

        /// <summary>
        /// 25000 bytes go as 10000, 10000 and 5000, marked NEW, IN_PROGRESS and COMPLETED, and
        /// 20000 as two blocks. 4000 goes as one NEW block of 4000 followed by a COMPLETED block of
        /// 0.
        /// </summary>
        [Theory]
        [InlineData(25000, "NEW 10000 of 25000|IN_PROGRESS 10000 of 25000|COMPLETED 5000 of 25000")]
        [InlineData(20000, "NEW 10000 of 20000|COMPLETED 10000 of 20000")]
        [InlineData(4000, "NEW 4000 of 4000|COMPLETED 0 of 4000")]
        public void UploadFile_SendsBlocksOfAtMost10000Bytes(int size, string blocks)
        {
            var service = new FakeService();
            var report = new ConversionReport("truPortal", "127.0.0.1", "S1");

            Assert.True(Conversion.UploadFile("127.0.0.1", "user", "pass", service.Client, new byte[size], size,
                "signed.content", FileTypes.SIGNEDUPDATE, ref report));

            Assert.Equal(blocks, string.Join("|", service.Blocks));
            Assert.Equal(new[] { Text("FileUploadComplete") }, Events(report, "Panel: truPortal|IP address: 127.0.0.1|Serial number: S1"));
        }

        [Fact]
        public void UploadFile_ReportsAFailedSessionKeyOrBlock()
        {
            var noKey = new FakeService { Fail = "GetSessionKey" };
            var report = new ConversionReport("truPortal", "127.0.0.1", "S1");
            Assert.False(Conversion.UploadFile("127.0.0.1", "user", "pass", noKey.Client, new byte[100], 100, "a.lff", FileTypes.LFF, ref report));
            // Without a session key no block is written, and the report carries the exception
            // message.
            Assert.Empty(noKey.Blocks);

            var secondBlock = new FakeService { Fail = "WriteMultipartFile", FailAfterBlocks = 1 };
            // The second block fails, so the report names the file and offset 10000.
            Assert.False(Conversion.UploadFile("127.0.0.1", "user", "pass", secondBlock.Client, new byte[25000], 25000, "signed.content", FileTypes.SIGNEDUPDATE, ref report));

            // One report collects both failures, the session key one first.
            Assert.Equal(new[]
            {
                Text("FailedSessionKeyForFileUpload") + "refused",
                Text("FailedAttemptUploadingFile") + "signed.content" + Text("AtOffset") + "10000, " + Text("Error") + " - refused"
            }, Events(report, "Panel: truPortal|IP address: 127.0.0.1|Serial number: S1"));
        }

        /// <summary>
        /// GetChecksumFromArgs reads the program's own command line, so it runs in a small program
        /// built here. That program is named Tests to see the wizard's internals as this assembly does.
        /// </summary>
        [Theory]
        [InlineData("-x 1 -DD \"0a, FF,zz,1ff\" -DD 00", "0A-FF-FF")]
        [InlineData("-NGP 01", "null")]
        [InlineData("-NGP 01 -DD", "null")]
        public void GetChecksumFromArgs_ReadsTheHexBytesAfterTheOption(string arguments, string checksum)
        {
            // In the first row, zz yields no byte and the later -DD 00 adds none, which gives
            // three bytes. With no -DD, or -DD with nothing after it, the answer is null.
            string wizard = typeof(Conversion).Assembly.Location;
            // The wizard assembly is copied next to Tests.exe so the built program can load it
            // when run.
            File.Copy(wizard, Path.GetFileName(wizard));
            var options = new CompilerParameters(new[] { wizard }, Path.Combine(_folder, "Tests.exe")) { GenerateExecutable = true };
            var built = new CSharpCodeProvider().CompileAssemblyFromSource(options,
                "class P { static void Main() { var h = OnGuardMigrationWizard.Utilities.Conversion.Conversion.GetChecksumFromArgs(\"-DD\");" +
                " System.Console.Write(h == null ? \"null\" : System.BitConverter.ToString(h)); } }");
            Assert.Empty(built.Errors);

            // The program runs under mono with the row's arguments as its own command line, which
            // GetChecksumFromArgs reads.
            var program = Process.Start(new ProcessStartInfo("mono", "Tests.exe " + arguments) { UseShellExecute = false, RedirectStandardOutput = true });
            // The program prints the bytes in BitConverter form, as in 0A-FF-FF, or prints null.
            Assert.Equal(checksum, program.StandardOutput.ReadToEnd());
            program.WaitForExit();
        }
    }
}
