/*
 * Runs the built audGestureBuilder.exe under mono as a child process and checks its exit code,
 * console text and the files it writes. Each test gets its own temporary directory, which serves
 * as the output folder and, through MONO_EVENTLOG_TYPE, as the place where Mono writes event-log
 * entries. Run returns stdout followed by stderr, so assertions match text from either stream.
 */
using System.Diagnostics;
using Xunit;

namespace audGestureBuilder.Tests
{
    public class JobTests
    {
        /// <summary>
        /// Goes four levels up from the test output folder to the folder that holds src/ and
        /// example/.
        /// </summary>
        private static readonly string Root = Path.GetFullPath(AppContext.BaseDirectory + "../../../..");
        private readonly string m_dir = Directory.CreateTempSubdirectory().FullName;

        private (int Code, string Output) Run(params string[] args)
        {
            var start = new ProcessStartInfo("mono", args.Prepend(Root + "/src/bin/Debug/net48/audGestureBuilder.exe"))
            {
                RedirectStandardOutput = true, RedirectStandardError = true
            };
            start.Environment["MONO_EVENTLOG_TYPE"] = "local:" + m_dir + "/log";
            using var process = Process.Start(start)!;
            // Stdout is read asynchronously while stderr is drained, so a full pipe on one stream
            // cannot stall the child.
            var output = process.StandardOutput.ReadToEndAsync();
            var error = process.StandardError.ReadToEnd();
            process.WaitForExit();
            return (process.ExitCode, output.Result + error);
        }

        /// <summary>
        /// Gives the raw IEEE bits of a float, so float fields fit in the expected uint list; for
        /// example, F(1) is 0x3F800000.
        /// </summary>
        private static uint F(float value) => BitConverter.SingleToUInt32Bits(value);

        [Fact]
        public void BuildWritesOrderedRescaledTriggersInPlatformByteOrder()
        {
            byte[] Build(string platform)
            {
                var result = Run("-input", Root + "/example/hello.processed.wav", "-output", m_dir, "-platform", platform,
                    "-waveProperties", Root + "/example/hello.xml");
                Assert.Equal(0, result.Code);
                Assert.Contains("Building gesture file: ", result.Output);
                return File.ReadAllBytes(m_dir + "/hello.processed.gesture");
            }

            // "wave" at 1000 before "g_s:Wave" at 2000, both hashed as "wave"; 48 kHz to 24 kHz halves positions.
            var pc = Build("PC");
            // Each marker becomes nine 32-bit words, starting with the hash and the rescaled
            // position; the words are decoded in the host's byte order.
            Assert.Equal(new[] { 0x84C5269Eu, 500u, F(3), F(4), F(1), F(1), F(0), F(0), 0u,
                0x84C5269Eu, 1000u, F(1), F(2), F(1), F(1), F(0.25f), F(0.5f), 1u },
                pc.Chunk(4).Select(value => BitConverter.ToUInt32(value)));
            // The PS3 output must equal the PC output with every 4-byte word reversed, which holds
            // only because every field is 32 bits wide.
            Assert.Equal(pc.Chunk(4).SelectMany(value => value.Reverse()), Build("PS3"));
        }

        [Fact]
        public void EmptyMarkerSetWritesNothingAndClearsOldOutput()
        {
            File.WriteAllText(m_dir + "/X.gesture", "<bwGestureFile><Markers /></bwGestureFile>");
            // The file is filled first, so a zero-length result shows that the old output was
            // truncated rather than left in place.
            File.WriteAllText(m_dir + "/X.processed.gesture", "old");

            var result = Run("-input", m_dir + "/X.processed.wav", "-output", m_dir, "-platform", "PC");

            Assert.Equal(0, result.Code);
            Assert.Contains("Skipping gesture file with no markers: ", result.Output);
            Assert.Equal(0, new FileInfo(m_dir + "/X.processed.gesture").Length);
        }

        [Fact]
        public void NothingToBuildWritesNothing()
        {
            Assert.Equal(0, Run("-output", m_dir).Code);
            Assert.Equal(0, Run("-input", m_dir + "/X.wav", "-output", m_dir).Code);
            Assert.Empty(Directory.GetFiles(m_dir));
        }

        [Fact]
        public void FailureExitsWithMinusOneAndLogsTheEvent()
        {
            File.WriteAllText(m_dir + "/X.gesture", "<bwGestureFile><Mark");

            var result = Run("-input", m_dir + "/X.wav", "-output", m_dir);

            // An exit code of -1 is seen as 255, because Unix exit statuses keep only the low 8
            // bits.
            Assert.Equal(255, result.Code);
            Assert.Contains("XmlException", result.Output);
            // Exactly one log entry file may exist anywhere under the log folder.
            var entry = File.ReadAllText(Directory.GetFiles(m_dir + "/log", "*", SearchOption.AllDirectories).Single());
            Assert.Contains("Source: Audio Build", entry);
            Assert.Contains("GestureBuilder: -input " + m_dir + "/X.wav -output " + m_dir + "  - System.", entry);
        }
    }
}
