using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ElbeLix.Tests
{
    /// <summary>
    /// The VTF501 board stand-in, started in a folder of its own that is the working folder meanwhile.
    /// </summary>
    internal sealed class Board : IDisposable
    {
        private readonly Process process;
        /// <summary>
        /// Filled on the output thread by the handler set up in the constructor, and drained in
        /// order by NextLine, so a test can wait for a line not yet printed.
        /// </summary>
        private readonly BlockingCollection<string> lines = new BlockingCollection<string>();
        /// <summary>
        /// Captured before the constructor switches folders, so Dispose can return to it.
        /// </summary>
        private readonly string previous_folder = Directory.GetCurrentDirectory();
        /// <summary>
        /// A fresh folder for each Board, so every test starts with no COM3 link and no port list.
        /// </summary>
        private readonly string folder = Directory.CreateTempSubdirectory("vtf501-").FullName;

        public Board()
        {
            var start = new ProcessStartInfo("dotnet") { WorkingDirectory = folder, RedirectStandardOutput = true };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "VTF501.dll"));
            start.ArgumentList.Add("COM3");
            start.ArgumentList.Add("7");
            process = Process.Start(start);
            // The handler is attached before reading starts, so no line is missed; a null Data
            // marks the end of the output and is not queued.
            process.OutputDataReceived += (sender, line) => { if (line.Data != null) lines.Add(line.Data); };
            process.BeginOutputReadLine();
            Assert.StartsWith("VTF-501 ready on COM3", NextLine());
            Directory.SetCurrentDirectory(folder);
        }

        public string NextLine()
        {
            // Fails the test after 20 seconds without a line, instead of hanging.
            Assert.True(lines.TryTake(out string line, TimeSpan.FromSeconds(20)), "the board said nothing");
            return line;
        }

        public void Dispose()
        {
            ELBELIX_LOADER.ElbeLix_Uninitialize501();
            Directory.SetCurrentDirectory(previous_folder);
            process.Kill();
            process.WaitForExit();
            Directory.Delete(folder, true);
        }
    }

    public class BoardTests
    {
        [Fact]
        public void GetSoftwareVersion_ReadsTheResource()
        {
            Assert.Equal(ELBELIX_LOADER.ElbeLix_ReturnCode.ElbeLix_OK, ELBELIX_LOADER.ElbeLix_GetSoftwareVersion(out string version));
            Assert.Equal("1.4.0", version);
        }

        [Fact]
        public void BoardCalls_NeedAnInitializedBoard()
        {
            Assert.Equal(ELBELIX_LOADER.ElbeLix_ReturnCode.ElbeLix_NotInitialized, ELBELIX_LOADER.ElbeLix_SendHotPlug());
            Assert.Equal(ELBELIX_LOADER.ElbeLix_ReturnCode.ElbeLix_NotInitialized, ELBELIX_LOADER.ElbeLix_Uninitialize501());

            string previous_folder = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory("no-vtf501-").FullName);
            File.WriteAllText("Win32_SerialPort.txt", "Communications Port (COM1)\n");
            try
            {
                Assert.Equal(ELBELIX_LOADER.ElbeLix_ReturnCode.ElbeLix_DeviceNotFound, ELBELIX_LOADER.ElbeLix_Initialize501(out string port));
                Assert.Equal("", port);
                Assert.Equal(ELBELIX_LOADER.ElbeLix_ReturnCode.ElbeLix_NotInitialized, ELBELIX_LOADER.ElbeLix_GetBoardVersion(out _));
            }
            finally
            {
                // Restored in finally so that a failed assertion does not strand later tests in
                // this folder.
                Directory.SetCurrentDirectory(previous_folder);
            }
        }

        [Fact]
        public void Initialize501_OpensTheBoardAndUninitialize501_ClosesIt()
        {
            using var board = new Board();
            Assert.Equal(ELBELIX_LOADER.ElbeLix_ReturnCode.ElbeLix_OK, ELBELIX_LOADER.ElbeLix_Initialize501(out string port));
            Assert.Equal("COM3", port);

            Assert.Equal(ELBELIX_LOADER.ElbeLix_ReturnCode.ElbeLix_OK, ELBELIX_LOADER.ElbeLix_GetBoardVersion(out string version));
            Assert.Equal("Board Version: 7", version);
            // The F0 line shows that the version request went over the port.
            Assert.StartsWith("F0:", board.NextLine());

            Assert.Equal(ELBELIX_LOADER.ElbeLix_ReturnCode.ElbeLix_OK, ELBELIX_LOADER.ElbeLix_Uninitialize501());
            Assert.Equal("port closed", board.NextLine());
            Assert.Equal(ELBELIX_LOADER.ElbeLix_ReturnCode.ElbeLix_NotInitialized, ELBELIX_LOADER.ElbeLix_SendHotPlug());
        }

        [Fact]
        public void BoardJobs_ReachTheBoardAsWritten()
        {
            using var board = new Board();
            ELBELIX_LOADER.ElbeLix_Initialize501(out _);
            // The bytes run from 255 down to 0 with each value once, so a part stored at a wrong
            // offset shows in the dump.
            byte[] edid = Enumerable.Range(0, 256).Select(value => (byte)(255 - value)).ToArray();

            Assert.Equal(ELBELIX_LOADER.ElbeLix_ReturnCode.ElbeLix_OK, ELBELIX_LOADER.ElbeLix_SendCreatedEDID(edid.Take(128).ToArray(), edid.Skip(128).ToArray()));
            // The EDID arrives as eight 32-byte parts, "00" to "07", at offsets 0 to 224, followed
            // by the program command "09".
            for (int part = 0; part < 8; part++)
                Assert.StartsWith("0" + part + " ", board.NextLine());
            Assert.StartsWith("09 ", board.NextLine());
            // The 16 dumped lines of 16 bytes must equal the whole 256-byte EDID.
            string received = string.Join(" ", Enumerable.Range(0, 16).Select(_ => board.NextLine()));
            Assert.Equal(BitConverter.ToString(edid).Replace('-', ' '), received);
            // Skips the two checksum lines printed after the dump.
            board.NextLine();
            board.NextLine();

            Assert.Equal(ELBELIX_LOADER.ElbeLix_ReturnCode.ElbeLix_OK, ELBELIX_LOADER.ElbeLix_SendHotPlug());
            Assert.StartsWith("10:", board.NextLine());
            // The 7 V call sends nothing, so the next line belongs to the 3.3 V call.
            Assert.Equal(ELBELIX_LOADER.ElbeLix_ReturnCode.ElbeLix_InvalidParameters, ELBELIX_LOADER.ElbeLix_SetVoltageProvider(7));
            Assert.Equal(ELBELIX_LOADER.ElbeLix_ReturnCode.ElbeLix_OK, ELBELIX_LOADER.ElbeLix_SetVoltageProvider(3.3f));
            Assert.StartsWith("223300:", board.NextLine());
            Assert.Equal(ELBELIX_LOADER.ElbeLix_ReturnCode.ElbeLix_OK, ELBELIX_LOADER.ElbeLix_VoltageProviderOn());
            Assert.StartsWith("20:", board.NextLine());
            Assert.Equal(ELBELIX_LOADER.ElbeLix_ReturnCode.ElbeLix_OK, ELBELIX_LOADER.ElbeLix_VoltageProviderOff());
            Assert.StartsWith("21:", board.NextLine());
            Assert.Equal(ELBELIX_LOADER.ElbeLix_ReturnCode.ElbeLix_OK, ELBELIX_LOADER.ElbeLix_LoadDefaultEDID());
            Assert.StartsWith("08 ", board.NextLine());
        }
    }
}
