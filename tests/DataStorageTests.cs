using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using DE.Velmerix.UniConf.Base.Model;
using DE.Velmerix.UniConf.Base.Model.DataLogger;
using DE.Velmerix.UniConf.Base.Storage;
using DE.Velmerix.UniConf.Base.Storage.Implementation;
using DE.Velmerix.UniConf.Base.Storage.Implementation.DataStorage;
using Renci.SshNet;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A test that needs the FTP or SFTP test server named by an environment variable (a URI with user, password,
    /// port and base directory). .ci/run starts the servers and sets the variables; without them the test is skipped
    /// with this note, with them a server that is not there fails the test.
    /// </summary>
    public sealed class ServerFactAttribute : FactAttribute
    {
        public ServerFactAttribute(string variable)
        {
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable(variable)))
            {
                this.Skip = variable + " is not set: run bash .ci/run (as root), which starts the test servers";
            }
        }
    }

    public class DataStorageTests
    {
        private const string Ftp = "VELMERIX_TEST_FTP";
        private const string Sftp = "VELMERIX_TEST_SFTP";

        private static FtpServer FtpServer(string password = null)
        {
            var server = new FtpServer();
            Assert.True(server.CanHandle(Environment.GetEnvironmentVariable(Ftp)));
            if (password != null)
            {
                server.Password = password;
            }

            return server;
        }

        private static IDataLogger Logger(string serNo)
        {
            var project = new Project { Configuration = new RecordingConfiguration() };
            var logger = new UC2S1210101 { SerNo = serNo };
            project.AddDataLogger(logger);
            return logger;
        }

        /// <summary>
        /// Prepares the storage for a logger (twice: the second time finds its directories), writes its measurement
        /// configuration with the repository copy and a data file, and checks them through <paramref name="read"/>
        /// (text of a file by its path in the storage).
        /// </summary>
        private static void PrepareAndWrite(Uri location, string serNo, Func<string, string> read)
        {
            var logger = Logger(serNo);
            using (var accessor = StorageAccessor.CreateStorageAccessor(location))
            {
                Assert.True(accessor.Prepare(logger));
                Assert.True(accessor.Prepare(logger));
                Assert.True(accessor.Write(logger, new MemoryStream(Encoding.UTF8.GetBytes("measurement")), ConfigurationType.Measurement, false, true));
                Assert.True(accessor.WriteData(logger, new MemoryStream(Encoding.UTF8.GetBytes("data")), "DAT_1.clg"));
            }

            Assert.Equal("measurement", read(serNo + "/CONFIG/MSR.cxp"));
            Assert.Equal("measurement", read("REPOSITORY/CFG_" + logger.Project.Configuration.Guid.ToString().ToUpperInvariant() + ".VELMERIX"));
            Assert.Equal("data", read(serNo + "/DATA/DAT_1.clg"));
        }

        private static string ServerSerNo()
        {
            // the server's directory outlives a test run: a fresh logger directory each time
            return "9" + new Random().Next(100000, 999999);
        }

        [Theory]
        [InlineData("ftp://user:secret@127.0.0.1:2121/data/", typeof(FtpServer), 2121u)]
        [InlineData("ftps://user:secret@example.org:990/data/", typeof(FtpsServer), 990u)]
        [InlineData("sftp://user:secret@example.org:2222/data/", typeof(SftpStorage), 2222u)]
        [InlineData("http://user:secret@example.org/upload/", typeof(HttpServer), 80u)]
        [InlineData("https://user:secret@example.org:8443/upload/", typeof(HttpsServer), 8443u)]
        public void FactoryFindsTheServerForAUriWithItsSettings(string uri, Type type, uint port)
        {
            var storage = DataStorageFactory.GetStorage(uri);

            Assert.IsType(type, storage);
            var server = (IStorageServer)storage;
            Assert.Equal("user", server.UserName);
            Assert.Equal("secret", (string)server.Password);
            Assert.Equal(port, server.Port);
        }

        [Fact]
        public void FactoryFindsTheAzureBlobServerAndNothingForAnUnknownScheme()
        {
            var azure = Assert.IsType<AzureBlobServer>(DataStorageFactory.GetStorage("azure://logs/BASEDIR"));
            Assert.Equal("logs", azure.Container);
            Assert.Equal("/BASEDIR", azure.BasePath);

            Assert.Null(DataStorageFactory.GetStorage("gopher://example.org/"));
        }

        [Fact]
        public void FileStorageAccessorPreparesTheLoggerAndWritesItsConfiguration()
        {
            var root = Path.Combine(Path.GetTempPath(), "storage-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            try
            {
                PrepareAndWrite(new Uri(root + "/"), "4711", path => File.ReadAllText(Path.Combine(root, path)));
                Assert.True(Directory.Exists(Path.Combine(root, "4711", "ARCHIVE")));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void ZipStorageAccessorPreparesTheLoggerAndWritesItsConfiguration()
        {
            var zip = Path.Combine(Path.GetTempPath(), "storage-" + Guid.NewGuid().ToString("N") + ".zip");
            try
            {
                PrepareAndWrite(new Uri("zip://" + zip), "4711", path =>
                {
                    using (var archive = ZipFile.OpenRead(zip))
                    using (var reader = new StreamReader(archive.GetEntry(path).Open()))
                    {
                        return reader.ReadToEnd();
                    }
                });
                using (var archive = ZipFile.OpenRead(zip))
                {
                    Assert.NotNull(archive.GetEntry("4711/ARCHIVE/"));
                }
            }
            finally
            {
                File.Delete(zip);
            }
        }

        [ServerFact(Ftp)]
        public void FtpStorageAccessorPreparesTheLoggerAndWritesItsConfiguration()
        {
            PrepareAndWrite(new Uri(Environment.GetEnvironmentVariable(Ftp)), ServerSerNo(), path =>
            {
                using (var server = FtpServer())
                using (var reader = new StreamReader(server.Open(new Uri(server.Location, path), FileAccess.Read)))
                {
                    return reader.ReadToEnd();
                }
            });
        }

        [ServerFact(Sftp)]
        public void SftpStorageAccessorPreparesTheLoggerAndWritesItsConfiguration()
        {
            var location = new Uri(Environment.GetEnvironmentVariable(Sftp));
            var user = location.UserInfo.Split(':');
            using (var client = new SftpClient(location.Host, location.Port, Uri.UnescapeDataString(user[0]), Uri.UnescapeDataString(user[1])))
            {
                client.Connect();
                PrepareAndWrite(location, ServerSerNo(), path => client.ReadAllText(location.AbsolutePath + path));
            }
        }

        [ServerFact(Ftp)]
        public void FtpServerUploadsAFileUnderItsFinalName()
        {
            var name = "upload-" + Guid.NewGuid().ToString("N") + ".txt";
            using (var server = FtpServer())
            {
                var target = new Uri(server.Location, name);
                server.Write(new MemoryStream(Encoding.UTF8.GetBytes("first")), target);
                server.Write(new MemoryStream(Encoding.UTF8.GetBytes("second")), target);
            }

            using (var server = FtpServer())
            {
                using (var reader = new StreamReader(server.Open(new Uri(server.Location, name), FileAccess.Read)))
                {
                    Assert.Equal("second", reader.ReadToEnd());
                }
            }

            using (var server = FtpServer())
            {
                // the temporary name is gone after the rename
                Assert.Throws<WebException>(() => server.Open(new Uri(server.Location, name + "~"), FileAccess.Read));
            }
        }

        [ServerFact(Ftp)]
        public void FtpServerRefusingTheLoginThrows()
        {
            using (var server = FtpServer())
            using (var stream = server.Open(new Uri(server.Location, "accepted.txt"), FileAccess.Write))
            {
                // the server is there and takes the test user's login
                Assert.NotNull(stream);
            }

            using (var server = FtpServer("not-the-password"))
            {
                Assert.Throws<WebException>(() => server.Open(new Uri(server.Location, "refused.txt"), FileAccess.Write));
            }
        }
    }
}
