using System;
using System.IO;
using System.Text;
using DE.Velmerix.UniConf.Base.Storage;
using DE.Velmerix.UniConf.Base.Storage.Implementation;
using DE.Velmerix.UniConf.Base.Storage.Implementation.DataStorage;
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
        public void FactoryFindsAzureBlobAndLocalStorages()
        {
            var azure = Assert.IsType<AzureBlobServer>(DataStorageFactory.GetStorage("azure://logs/BASEDIR"));
            Assert.Equal("logs", azure.Container);
            Assert.Equal("/BASEDIR", azure.BasePath);

            Assert.IsType<LocalStorage>(DataStorageFactory.GetStorage(new Uri(Path.GetTempPath()).AbsoluteUri));
            Assert.Null(DataStorageFactory.GetStorage("gopher://example.org/"));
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
                Assert.Null(server.Open(new Uri(server.Location, name + "~"), FileAccess.Read));
            }
        }

        [ServerFact(Ftp)]
        public void FtpServerRefusingTheLoginGivesNoStream()
        {
            using (var server = FtpServer("not-the-password"))
            {
                Assert.Null(server.Open(new Uri(server.Location, "refused.txt"), FileAccess.Write));
            }
        }
    }
}
