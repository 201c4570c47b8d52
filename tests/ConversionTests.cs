using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using CommonUtilities.ProcessUtilities;
using libsp14bin;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The conversion's support in CommonUtilities: console programs run through
    /// ProcessUtilities.LaunchConsoleProgram, and firmware containers read by libsp14bin.
    /// </summary>
    public class ConversionTests
    {
        /// <summary>
        /// Records the lines and the end that the driver raises.
        /// </summary>
        private class RecordingHandler : IProcessOutputHandler
        {
            private ConsoleExecutableDriver _driver;
            public readonly List<string> Lines = new List<string>();
            public int? ReturnCode;
            public int LinesAtEnd;

            public void SetConsoleExecutableDriver(ConsoleExecutableDriver conExecDrv) { _driver = conExecDrv; }

            public ConsoleExecutableDriver.ExecutionTerminationHandler GetExecutionTermination()
            {
                return (sender, e) => { ReturnCode = e.ReturnCode; LinesAtEnd = _driver.ConsoleOutputLines.Count; };
            }

            public ConsoleExecutableDriver.NewConsoleLineHandler GetNewConsoleLine()
            {
                return (sender, e) => Lines.Add(e.NewConsoleLine);
            }
        }

        /// <summary>
        /// Writes a shell script to a temporary file; it runs as "/bin/sh path".
        /// </summary>
        internal static string Script(string text)
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, text.Replace("\r", ""));
            return path;
        }

        [Fact]
        public void LaunchConsoleProgram_RaisesEveryLineOfBothStreamsThenTheEnd()
        {
            string script = Script("echo first\necho to-stderr >&2\nfor i in $(seq 1 300); do echo line$i; done\nexit 3\n");
            var handler = new RecordingHandler();

            Assert.True(ProcessUtilities.LaunchConsoleProgram("/bin/sh", script, handler, 10000, true));

            // Standard output keeps its order; the standard error line falls somewhere among it.
            Assert.Contains("to-stderr", handler.Lines);
            Assert.Equal(new[] { "first" }.Concat(Enumerable.Range(1, 300).Select(i => "line" + i)),
                handler.Lines.Where(l => l != "to-stderr"));
            Assert.Equal(3, handler.ReturnCode);
            Assert.Equal(302, handler.LinesAtEnd);
            File.Delete(script);
        }

        [Fact]
        public void LaunchConsoleProgram_IsFalseWhenTheProgramCannotStartOrRunsPastTheTimeout()
        {
            var missing = new RecordingHandler();
            Assert.False(ProcessUtilities.LaunchConsoleProgram("/no/such/program", "", missing, 10000, true));
            Assert.Null(missing.ReturnCode);

            // The sleep is a child of the shell and keeps the output open after the shell is ended.
            string script = Script("echo started\nsleep 30\necho never\n");
            var slow = new RecordingHandler();
            var watch = Stopwatch.StartNew();

            Assert.False(ProcessUtilities.LaunchConsoleProgram("/bin/sh", script, slow, 1000, true));

            Assert.InRange(watch.ElapsedMilliseconds, 1000, 10000);
            Assert.Equal(new[] { "started" }, slow.Lines);
            Assert.NotNull(slow.ReturnCode);
            File.Delete(script);
        }

        /// <summary>
        /// A container file: the magic, then records of tag, little-endian length and value.
        /// </summary>
        private static string ContainerFile(string magic, params byte[][] records)
        {
            string path = Path.GetTempFileName();
            var bytes = new List<byte>(System.Text.Encoding.ASCII.GetBytes(magic));
            foreach (var record in records)
            {
                bytes.Add(record[0]);
                bytes.AddRange(BitConverter.GetBytes(record.Length - 1));
                bytes.AddRange(record.Skip(1));
            }
            File.WriteAllBytes(path, bytes.ToArray());
            return path;
        }

        [Fact]
        public void Container_ReadsEachItemsFieldsAndData()
        {
            string path = ContainerFile("SP14",
                new byte[] { 0x01, 7 }, new byte[] { 0x03, (byte)'1', (byte)'.', (byte)'4' }, new byte[] { 0xFF, 1, 2, 3 },
                new byte[] { 0x02, 2 }, new byte[] { 0x04, (byte)'n' }, new byte[] { 0xFF });

            var container = new Container(path);

            Assert.Equal(2, container.Items.Count);
            Assert.Equal(new[] { Container.Field.FIELD_TYPE, Container.Field.FIELD_VERSION }, container.Items[0].Fields.Keys.ToArray());
            Assert.Equal(new byte[] { 7 }, container.Items[0].Fields[Container.Field.FIELD_TYPE]);
            Assert.Equal("1.4", System.Text.Encoding.ASCII.GetString(container.Items[0].Fields[Container.Field.FIELD_VERSION]));
            Assert.Equal(new byte[] { 1, 2, 3 }, container.Items[0].Data);
            Assert.Equal(new[] { Container.Field.FIELD_SIGNING_VERSION, Container.Field.FIELD_NAME }, container.Items[1].Fields.Keys.ToArray());
            Assert.Empty(container.Items[1].Data);
            File.Delete(path);
        }

        [Theory]
        [InlineData("SP13", "FF00000000")]            // wrong magic
        [InlineData("SP14", "0900000000FF00000000")]  // unknown tag
        [InlineData("SP14", "0101000000")]            // value cut short
        [InlineData("SP14", "FF000000")]              // length cut short
        [InlineData("SP14", "010100000007")]          // fields without data at the end
        [InlineData("SP14", "010100000007010100000007FF00000000")] // a field twice in an item
        public void Container_ThrowsForAFileThatIsNotOne(string magic, string hex)
        {
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, System.Text.Encoding.ASCII.GetBytes(magic)
                .Concat(Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(2 * i, 2), 16))).ToArray());

            Assert.ThrowsAny<Exception>(() => new Container(path));
            File.Delete(path);
        }
    }
}
