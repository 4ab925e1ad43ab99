/*
 * Drives LiveUpdate.GetLiveUpdateURL and DownloadLiveUpdate against an UpdateServer that serves
 * lists and fix packs from a temp folder. xUnit builds a new class instance for every test, so
 * each test gets its own server folder and environment.
 */
using System;
using System.IO;
using Xunit;

namespace LMLiveUpdate.Tests
{
    public class LiveUpdateTests
    {
        private readonly UpdateServer server = new UpdateServer();

        [Fact]
        public void GetLiveUpdateURLDerivesBothFixpackPathsFromInstallFile()
        {
            server.WriteList("8m1", "en", UpdateServer.Product, "9.0.0.0");

            FixPackPath paths = LiveUpdate.GetLiveUpdateURL(UpdateServer.Product, "8m1", "en");

            // The listed InstallFile is Application\Fixpack\EN-US_201305011200\Launch Manager.zip.
            // Both expected paths are that folder in lowercase, with the zip name replaced by
            // Fixpack-D or Fixpack-B.
            Assert.Equal(@"application\fixpack\en-us_201305011200\Fixpack-D.zip", paths.szFixpackD);
            Assert.Equal(@"application\fixpack\en-us_201305011200\Fixpack-B.zip", paths.szFixpackB);
        }

        [Theory]
        [InlineData(UpdateServer.Product, "1.0.0.0")]
        [InlineData("Another Product", "9.0.0.0")]
        public void GetLiveUpdateURLGivesNoPathsForAnOlderOrOtherNode(string name, string version)
        {
            server.WriteList("8m1", "en", name, version);

            FixPackPath paths = LiveUpdate.GetLiveUpdateURL(UpdateServer.Product, "8m1", "en");

            Assert.Null(paths.szFixpackD);
            Assert.Null(paths.szFixpackB);
        }

        [Fact]
        public void GetLiveUpdateURLThrowsTheServiceError()
        {
            // No "de" list is written, so the download fails, and the service's error has to
            // surface as an Exception with a message.
            Exception error = Assert.Throws<Exception>(() => LiveUpdate.GetLiveUpdateURL(UpdateServer.Product, "8m1", "de"));

            Assert.NotEmpty(error.Message);
        }

        [Fact]
        public void DownloadLiveUpdateGivesNullWhenTheZipIsNotServed()
        {
            server.WriteList("8m1", "en", UpdateServer.Product, "9.0.0.0");
            FixPackPath paths = LiveUpdate.GetLiveUpdateURL(UpdateServer.Product, "8m1", "en");

            // The list is served but Fixpack-D.zip is not, so the job ends in an error state.
            Assert.Null(LiveUpdate.DownloadLiveUpdate(paths.szFixpackD, server.FixpackDFolder));
        }

        [Fact]
        public void DownloadLiveUpdateWaitsForAJobThatIsStillConnecting()
        {
            server.WriteList("8m1", "en", UpdateServer.Product, "9.0.0.0");
            server.WriteFixpackD(Path.Combine(server.Root, "mark"));
            // Every answer is held back for 1.5 s, so the job is still connecting when its state
            // is first checked.
            server.AnswerAfter(1500);
            FixPackPath paths = LiveUpdate.GetLiveUpdateURL(UpdateServer.Product, "8m1", "en");

            Assert.Equal(Path.Combine(server.FixpackDFolder, "BUnzip") + "\\setup.exe", LiveUpdate.DownloadLiveUpdate(paths.szFixpackD, server.FixpackDFolder));
            Assert.True(File.Exists(Path.Combine(server.FixpackDFolder, "BUnzip", "readme.txt")));
        }

        [Fact]
        public void DownloadLiveUpdateIsCancelledWhenNoProgressWindowIsOpen()
        {
            server.WriteList("8m1", "en", UpdateServer.Product, "9.0.0.0");
            server.WriteFixpackD(Path.Combine(server.Root, "mark"));
            FixPackPath paths = LiveUpdate.GetLiveUpdateURL(UpdateServer.Product, "8m1", "en");

            // With the third argument true and no progress window open, the call returns "c" and
            // leaves BUnzip empty.
            Assert.Equal("c", LiveUpdate.DownloadLiveUpdate(paths.szFixpackD, server.FixpackDFolder, true));
            Assert.Empty(Directory.GetFiles(Path.Combine(server.FixpackDFolder, "BUnzip")));
        }
    }
}
