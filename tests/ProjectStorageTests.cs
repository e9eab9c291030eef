/*
 * Checks the project and summary storages that StorageFactory finds. A project loaded from the
 * test data must yield the object graph asserted in AssertDemo, survive a save and reload, and
 * serialise to identical text when saved twice. Files with a newer major fileVersion or the wrong
 * root element get a null storage. A summary resolves its relative project and configuration
 * paths, links them by configuration GUID, and round-trips through an in-memory zip. Each test
 * works in its own temporary folder, which the constructor creates and Dispose removes.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using DE.Velmerix.UniConf.Base.Interfaces;
using DE.Velmerix.UniConf.Base.Model;
using DE.Velmerix.UniConf.Base.Model.OutputFormat;
using DE.Velmerix.UniConf.Base.Model.Segmentations;
using DE.Velmerix.UniConf.Base.Storage;
using DE.Velmerix.UniConf.Base.Storage.Implementation;
using Xunit;

namespace Tests
{
    public class ProjectStorageTests : IDisposable
    {
        /// <summary>
        /// A folder named with a fresh GUID per test instance, so tests do not share files.
        /// </summary>
        private readonly string dir;

        public ProjectStorageTests()
        {
            // xUnit constructs the class once per test and calls Dispose after it, so every test
            // starts with an empty folder of its own.
            dir = Path.Combine(Path.GetTempPath(), "ProjectStorageTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            // The delete is recursive because tests create subfolders such as "my projects" and
            // "work space".
            Directory.Delete(dir, true);
        }

        private static string Data(string name)
        {
            // Test data is read from the data folder beside the test assembly, so those files have
            // to be in the output directory.
            return Path.Combine(AppContext.BaseDirectory, "data", name);
        }

        private string Temp(string name, string text)
        {
            // Creates any missing parent folders first, so a name may include subfolders.
            string path = Path.Combine(dir, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        private static void AssertDemo(Project project)
        {
            // These expected values come from data/project.ucfx. The same check runs on the loaded
            // and the reloaded project, so a field the writer drops or the reader misreads fails
            // here.
            Assert.Equal("Demo", project.Name);
            Assert.Equal(2, project.ApiLevel);
            Assert.Equal(1, project.ApiLevel3);
            Assert.Equal(new Guid("6f1c2b4e-0d3a-4c55-9e61-2a7b8c9d0e1f"), project.Configuration.Guid);

            Conversion conversion = Assert.Single(project.DataConversions);
            // The active conversion and transport are expected to be the very objects in the
            // single list entries, not equal copies.
            Assert.Same(conversion, project.ActiveConversion);
            Assert.Equal(1u, conversion.Id);
            Assert.Equal("Conversion 1", conversion.Name);
            Assert.Equal("nightly", conversion.Comment);
            Assert.Equal(30u, conversion.CleanAgeLimit);
            Assert.Equal(3u, conversion.DownloadMaxRetries);
            Assert.Equal(20u, conversion.DownloadRetrySchedule);
            ChannelMdfOutput mdf = Assert.IsType<ChannelMdfOutput>(Assert.Single(conversion.Targets));
            Assert.Equal("DEMO_{0}", mdf.FilePattern);
            Assert.Equal("qa", mdf.Author);
            Assert.True(mdf.LogEvents);
            Assert.Equal(TimeSpan.Zero, mdf.TimeZone.BaseUtcOffset);
            RebootSegmentation reboot = Assert.IsType<RebootSegmentation>(Assert.Single(mdf.Segmentations));
            Assert.Equal("reboot", reboot.Name);
            Assert.Equal(30u, reboot.GapTime);
            Assert.Equal(1, conversion.DnvEnv.DnvType);
            Assert.Equal("cfg", conversion.DnvEnv.DirConfiguration);
            Assert.Equal(8080, conversion.DnvEnv.ServicePort);
            Assert.True(conversion.DnvEnv.IsService);
            Assert.Equal(new[] { "00012345678" }, conversion.DnvEnv.DeviceList);
            Assert.True(conversion.ConversionAutoSplitData.DnvAutoSplit);
            Assert.Equal(20, conversion.ConversionAutoSplitData.AutoSplitSize);
            var split = Assert.Single(conversion.ConversionAutoSplitData.LastConfig);
            Assert.Equal("split", split.DirConfiguration);
            Assert.Equal(8081, split.ServicePort);
            Assert.Equal(new[] { "00012345678" }, split.Loggers);

            TransportConfiguration transport = Assert.Single(project.TransportConfigurations);
            Assert.Same(transport, project.ActiveTransportConfiguration);
            Assert.Equal(1u, transport.Id);
            Assert.Equal("Transport 1", transport.Name);
            Assert.True(transport.ContinueEnd);
            Assert.Equal(3u, transport.FastRetryCount);
            Assert.Equal(60u, transport.FastRetryTime);
            Assert.Equal(1024u, transport.FileSize);
            Assert.True(transport.NetAvailable);
            Assert.Equal(new Guid("0a1b2c3d-4e5f-4061-8293-a4b5c6d7e8f9"), transport.Uuid);
            Can can = Assert.IsType<Can>(transport.HardwareInterface);
            Assert.Equal("CAN 1", can.Name);
            Assert.Equal("vehicle bus", can.Comment);
            Assert.Equal(250000u, can.BitRate);
            Assert.Equal(80u, can.SamplePoint);
            Assert.Equal(2u, can.Sjw);
            Assert.True(can.ListenOnly);

            // The logger must be linked by reference to the loaded project, conversion and
            // transport, and its configuration must carry the project's configuration GUID.
            IDataLogger logger = Assert.Single(project.DataLogger);
            Assert.Equal("UniCan2Logger", logger.GetType().Name);
            Assert.Same(project, logger.Project);
            Assert.Same(conversion, logger.Conversion);
            Assert.Same(transport, logger.Transport);
            Assert.Equal(project.Configuration.Guid, logger.Configuration.Guid);
            Assert.Equal("00012345678", logger.SerNo);
            Assert.Equal("WVWZZZ1JZXW000001", logger.Vin);
            Assert.True(logger.DeleteData);
            Assert.Equal("2.10", logger.Firmware.VersionString);
            Assert.Equal(2, logger.ApiLevel);
        }

        [Fact]
        public void Project_LoadSaveLoad_KeepsTheContent()
        {
            IProjectStorage storage = StorageFactory<IProjectStorage>.GetStorage(Data("project.ucfx"));
            Project project = storage.Load();
            AssertDemo(project);

            string saved = Path.Combine(dir, "saved.ucfx");
            // Write returns true on success. The saved file is then loaded through a fresh
            // storage, so nothing cached in the first storage takes part.
            Assert.True(StorageFactory<IProjectStorage>.GetStorage(saved).Write(project));
            Project again = StorageFactory<IProjectStorage>.GetStorage(saved).Load();
            AssertDemo(again);

            string savedAgain = Path.Combine(dir, "saved again.ucfx");
            Assert.True(StorageFactory<IProjectStorage>.GetStorage(savedAgain).Write(again));
            // The file written from the reloaded project must match the first save exactly, which
            // shows that a load-save cycle is stable.
            Assert.Equal(File.ReadAllText(saved), File.ReadAllText(savedAgain));
        }

        [Fact]
        public void Project_WithAWepWlan_KeepsItsKeyThroughSaveAndLoad()
        {
            var project = new Project { Name = "Wlan" };
            // A WLAN with WEP_OPEN security and a key; the key has to come back after the write
            // and load.
            var wlan = new Wlan { Ssid = "fleet-wlan", WlanSecurity = eWlanSecurity.WEP_OPEN, Key = "wep-key" };
            project.AddTransportConfiguration(new TransportConfiguration { Name = "wlan", HardwareInterface = wlan });
            string saved = Path.Combine(dir, "wlan.ucfx");
            Assert.True(StorageFactory<IProjectStorage>.GetStorage(saved).Write(project));

            Project again = StorageFactory<IProjectStorage>.GetStorage(saved).Load();
            wlan = Assert.IsType<Wlan>(Assert.Single(again.TransportConfigurations).HardwareInterface);
            Assert.Equal(eWlanSecurity.WEP_OPEN, wlan.WlanSecurity);
            // Key is cast to string so it can be compared with the plain text it was set to.
            Assert.Equal("wep-key", (string)wlan.Key);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Project_InAFolderWithASpace_LoadsByPathAndByFileUri(bool asUri)
        {
            // The demo project is copied into a folder whose name has a space, which a file URI
            // encodes as %20.
            string path = Temp(Path.Combine("my projects", "demo.ucfx"), File.ReadAllText(Data("project.ucfx")));

            // GetStorage accepts either the local path or its absolute file URI.
            IProjectStorage storage = StorageFactory<IProjectStorage>.GetStorage(asUri ? new Uri(path).AbsoluteUri : path);

            Assert.NotNull(storage);
            // In both cases Location.LocalPath gives back the decoded local path.
            Assert.Equal(path, storage.Location.LocalPath);
            Assert.Equal("Demo", storage.Load().Name);
        }

        [Theory]
        [InlineData("<Project fileVersion=\"2.00\" name=\"Demo\"/>")]
        [InlineData("<Configuration fileVersion=\"1.00\" name=\"Demo\"/>")]
        public void Project_NewerMajorVersionOrOtherRoot_IsRefused(string xml)
        {
            // GetStorage returns null rather than throwing for a file it will not handle: here a
            // Project of major version 2, or a Configuration root where a project is expected.
            string path = Temp("refused.ucfx", xml);

            Assert.Null(StorageFactory<IProjectStorage>.GetStorage(path));
        }

        [Theory]
        [InlineData("<VelmerixProjectSummary fileVersion=\"4.00\" name=\"Demo\"/>")]
        [InlineData("<Project fileVersion=\"1.00\" name=\"Demo\"/>")]
        public void SummaryZip_NewerMajorVersionOrOtherRoot_IsRefused(string xml)
        {
            var zip = new MemoryStream();
            // The archive is opened with leaveOpen true so the MemoryStream stays usable after the
            // archive is disposed; disposing the archive writes the zip's central directory.
            using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            using (var entry = new StreamWriter(archive.CreateEntry("proj.ucfx").Open(), Encoding.UTF8))
            {
                // The single entry holds either a summary of major version 4 or a Project root
                // where a summary is expected.
                entry.Write(xml);
            }

            // The stream overload also takes the file name that the zip would have.
            Assert.Null(StorageFactory<ISummaryStorage>.GetStorage(zip, Path.Combine(dir, "summary.zip")));
        }

        [Fact]
        public void Summary_LoadSave_LinksProjectAndConfigurationByGuid()
        {
            // The summary lists its configuration and project by paths relative to its own folder,
            // with forward slashes and spaces in the folder names.
            string path = Temp(Path.Combine("work space", "summary.ucfx"),
                "<VelmerixProjectSummary fileVersion=\"3.00\" name=\"Workspace\">" +
                "<UniConfConfigurations><Configuration>my configs/config.ucfx</Configuration></UniConfConfigurations>" +
                "<UniConfProjects><Project>my projects/project.ucfx</Project></UniConfProjects>" +
                "</VelmerixProjectSummary>");
            // This configuration's GUID is the same value the demo project refers to, which is
            // what lets the summary link the two.
            Temp(Path.Combine("work space", "my configs", "config.ucfx"),
                "<Configuration fileVersion=\"3.70\" name=\"Demo config\" guid=\"6f1c2b4e-0d3a-4c55-9e61-2a7b8c9d0e1f\"/>");
            Temp(Path.Combine("work space", "my projects", "project.ucfx"), File.ReadAllText(Data("project.ucfx")));

            ProjectSummary summary;
            using (ISummaryStorage storage = StorageFactory<ISummaryStorage>.GetStorage(path))
            {
                summary = storage.Load();
            }

            Assert.Equal("Workspace", summary.Name);
            RecordingConfiguration config = Assert.Single(summary.Configurations);
            Project project = Assert.Single(summary.Projects);
            // The project keeps its relative file name exactly as written in the summary.
            Assert.Equal("my projects/project.ucfx", project.FileName);
            // The project and its data logger must hold the summary's configuration object itself,
            // not a copy loaded from the project file.
            Assert.Same(config, project.Configuration);
            Assert.Same(config, Assert.Single(project.DataLogger).Configuration);

            var zip = new MemoryStream();
            // The storage writes into the zip stream and is disposed at the end of the using
            // block, before the bytes are taken out.
            using (ISummaryStorage storage = StorageFactory<ISummaryStorage>.GetStorage(zip, Path.Combine(dir, "work space", "summary.zip")))
            {
                Assert.True(storage.Write(summary));
            }
            // The zip is read back through a fresh stream over a copy of its bytes, so reading
            // starts at position zero and shares nothing with the writer.
            using (ISummaryStorage storage = StorageFactory<ISummaryStorage>.GetStorage(new MemoryStream(zip.ToArray()), Path.Combine(dir, "work space", "summary.zip")))
            {
                ProjectSummary unzipped = storage.Load();
                Assert.Same(Assert.Single(unzipped.Configurations), Assert.Single(unzipped.Projects).Configuration);
            }

            // With the project file deleted, writing the summary must write the project file again
            // under its relative name.
            File.Delete(Path.Combine(dir, "work space", "my projects", "project.ucfx"));
            using (ISummaryStorage storage = StorageFactory<ISummaryStorage>.GetStorage(path))
            {
                Assert.True(storage.Write(summary));
            }
            Assert.True(File.Exists(Path.Combine(dir, "work space", "my projects", "project.ucfx")));
            using (ISummaryStorage storage = StorageFactory<ISummaryStorage>.GetStorage(path))
            {
                ProjectSummary reloaded = storage.Load();
                // After reloading, the relative file name and the GUID link still hold.
                Assert.Equal("my projects/project.ucfx", Assert.Single(reloaded.Projects).FileName);
                Assert.Same(Assert.Single(reloaded.Configurations), Assert.Single(reloaded.Projects).Configuration);
            }
        }
    }
}
