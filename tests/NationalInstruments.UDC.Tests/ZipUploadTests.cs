/*
 * Tests for zipping and uploading log archives, each run inside a temporary settings folder. The
 * first test fills a logs folder with random data, zips it under a size cap and checks which files
 * were zipped, which were left alone and how the entries were split across archives. The second
 * test uploads archives to a local server process and checks which files were sent, deleted or
 * kept, plus the errors raised when no server is reachable.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using NationalInstruments.UDC.Core.Configuration;
using NationalInstruments.UDC.Core.Uploading;
using NationalInstruments.UDC.Core.Zipping;
using Xunit;

namespace NationalInstruments.UDC.Tests
{
    public class ZipUploadTests
    {
        [Fact]
        public void ZipperFillsArchivesUpToTheMaximumAndLeavesUnreadableFiles()
        {
            using (var settings = new TestSettings("[common]\nMaxZipSize=4000\n"))
            {
                // A fixed seed makes the data repeatable, and random bytes barely compress, so
                // each archive's size stays close to the total size of its files.
                var random = new Random(1);
                var logs = Directory.CreateDirectory(Path.Combine(settings.Folder, "logs")).FullName;
                foreach (var (name, size) in new[] { ("a.log", 1500), ("b.log", 1500), ("c.log", 1500), ("big.log", 6000) })
                {
                    File.WriteAllBytes(Path.Combine(logs, name), Enumerable.Range(0, size).Select(_ => (byte)random.Next(256)).ToArray());
                }

                // An existing zip must be left untouched rather than zipped again.
                File.WriteAllText(Path.Combine(logs, "waiting.zip"), "not zipped again");
                // Holding open.log with FileShare.None makes it unreadable while Zip runs, so the
                // zipper has to skip it.
                using (File.Open(Path.Combine(logs, "open.log"), FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    new DirectoryZipper(new Config(UdcApplicationType.Ceip)).Zip(logs);
                }

                // Zipping a folder that does not exist is expected to return without throwing.
                new DirectoryZipper(new Config(UdcApplicationType.Ceip)).Zip(Path.Combine(settings.Folder, "missing"));

                // The length filter drops the newly created archives, so only the unzipped
                // originals remain; every zipped log must have been deleted.
                Assert.Equal(new[] { "open.log", "waiting.zip" }, Directory.GetFiles(logs).Select(Path.GetFileName).Where(name => name.Length < 15).OrderBy(name => name));
                Assert.Equal("not zipped again", File.ReadAllText(Path.Combine(logs, "waiting.zip")));
                var archives = Directory.GetFiles(logs, "*.zip").Where(path => !path.EndsWith("waiting.zip")).ToList();
                var entries = archives.Select(path =>
                {
                    using (var archive = ZipFile.OpenRead(path))
                    {
                        return archive.Entries.Select(entry => entry.Name).ToList();
                    }
                }).ToList();
                Assert.Equal(new[] { "a.log", "b.log", "big.log", "c.log" }, entries.SelectMany(names => names).OrderBy(name => name));
                Assert.Equal(3, archives.Count);
                // Only archives holding more than one entry are checked against the 4000-byte cap,
                // because big.log alone is 6000 bytes.
                Assert.All(archives.Where((path, index) => entries[index].Count > 1), path => Assert.InRange(new FileInfo(path).Length, 0, 4000));
            }
        }

        [Fact]
        public void UploaderSendsArchivesWithinTheLimitKeepsLargerOnesAndThrowsWithoutServer()
        {
            using (var settings = new TestSettings())
            {
                // The server stores uploads in a subfolder named after this machine id.
                var machineId = new Config(UdcApplicationType.Ceip).GetMachineId();
                var archives = Directory.CreateDirectory(Path.Combine(settings.Folder, "archives")).FullName;
                File.WriteAllBytes(Path.Combine(archives, "one.zip"), new byte[] { 1, 2, 3 });
                File.WriteAllBytes(Path.Combine(archives, "two.zip"), new byte[] { 4, 5 });
                File.WriteAllBytes(Path.Combine(archives, "large.zip"), new byte[100]);
                File.WriteAllText(Path.Combine(archives, "session.log"), "not an archive");
                var uploads = Path.Combine(settings.Folder, "uploads");
                var uploader = new DirectoryUploader(new Config(UdcApplicationType.Ceip));

                using (var server = new UploadServerProcess(uploads))
                {
                    // With a limit of 10, one.zip (3 bytes) and two.zip (2 bytes) are sent and
                    // large.zip (100 bytes) is kept; session.log is not a zip and is ignored.
                    Assert.Equal(1, uploader.UploadAndDeleteArchivesInDirectory(archives, server.Url, "ceip-2", 10));
                }

                Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(uploads, machineId, "one.zip")));
                Assert.Equal(new byte[] { 4, 5 }, File.ReadAllBytes(Path.Combine(uploads, machineId, "two.zip")));
                Assert.Equal(new[] { "large.zip", "session.log" }, Directory.GetFiles(archives).Select(Path.GetFileName).OrderBy(name => name));

                File.WriteAllBytes(Path.Combine(archives, "three.zip"), new byte[] { 6 });
                using (var server = new UploadServerProcess(uploads))
                {
                    // Disposing the server before the call makes the connection fail.
                    server.Dispose();
                    Assert.Throws<WebException>(() => uploader.UploadAndDeleteArchivesInDirectory(archives, server.Url, "ceip-2", 10));
                }
                Assert.Throws<UriFormatException>(() => uploader.UploadAndDeleteArchivesInDirectory(archives, null, "ceip-2", 10));

                // Failed uploads must leave the archive in place.
                Assert.True(File.Exists(Path.Combine(archives, "three.zip")));
            }
        }
    }
}
