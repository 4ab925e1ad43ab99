/*
 * Runs the program's entry point end to end against a newer Professional list. It checks that the
 * served Fixpack-D's setup.exe ran, that BZip was emptied and that the zip's files were unpacked
 * into BUnzip.
 */
using System;
using System.Globalization;
using System.IO;
using Xunit;

namespace LMLiveUpdate.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void MainRunsTheSetupOfANewerFixpackD()
        {
            UpdateServer server = new UpdateServer();
            UpdateServer.SetEdition("Professional");
            // 8p1 on 64-bit and 8p2 on 32-bit are the SKU folders the program is expected to
            // request for Professional.
            server.WriteList(Environment.Is64BitOperatingSystem ? "8p1" : "8p2", "en", UpdateServer.Product, "9.0.0.0");
            string mark = Path.Combine(server.Root, "mark");
            server.WriteFixpackD(mark);
            // The en-US UI culture is what makes the program ask for the "en" list written above.
            CultureInfo.CurrentUICulture = new CultureInfo("en-US");

            typeof(LiveUpdate).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });

            Assert.Equal("ran", File.ReadAllText(mark));
            Assert.Empty(Directory.GetFiles(Path.Combine(server.FixpackDFolder, "BZip")));
            Assert.True(File.Exists(Path.Combine(server.FixpackDFolder, "BUnzip", "readme.txt")));
        }
    }
}
