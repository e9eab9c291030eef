using System;
using System.IO;
using System.Linq;
using System.Net;
using DE.Velmerix.Library.Ucfs;
using DE.Velmerix.Library.Ucfs.Rec09;
using DE.Velmerix.Library.Ucfs.TCfg;
using DE.Velmerix.UniConf.Base.Interfaces;
using DE.Velmerix.UniConf.Base.Model;
using DE.Velmerix.UniConf.Base.Model.DataLogger;
using DE.Velmerix.UniConf.Base.Storage;
using DE.Velmerix.UniConf.Base.Storage.Implementation;
using DE.Velmerix.UniConf.Base.Storage.Implementation.DataStorage;
using DE.Velmerix.UniConf.Base.Storage.Implementation.LoggerConfig;
using Xunit;
using SerialPort = DE.Velmerix.UniConf.Base.Interfaces.SerialPort;

namespace Tests
{
    public class CardTests : IDisposable
    {
        private const int Ok = 0;
        private const int Err = 1;
        private const int DrvNr = 2;
        private const int Cluster = 4096;
        private const string SerNo = "4711";

        // 2024-01-02 03:04:05 UTC in microseconds since 1970, as the logger stamps its clusters
        private static readonly long T0 = new DateTimeOffset(2024, 1, 2, 3, 4, 5, TimeSpan.Zero).ToUnixTimeMilliseconds() * 1000;

        private readonly string folder;
        private readonly string card;
        private readonly string target;
        private readonly Guid uuid = Guid.NewGuid();
        private readonly UcfsRegistry registry;
        private UC3L1270401 logger;

        public CardTests()
        {
            this.folder = Path.Combine(Path.GetTempPath(), "card-" + Guid.NewGuid().ToString("N"));
            this.card = Path.Combine(this.folder, "card");
            this.target = Path.Combine(this.folder, "target");
            Directory.CreateDirectory(this.card);
            Directory.CreateDirectory(this.target);
            // the card is read back through an own registry, so the process-wide one keeps only the library's registrations
            this.registry = new UcfsRegistry();
            IRec09ContentProvider.Register(this.registry);
            this.registry.RegisterContentProvider(ITCfgContentProvider.InterfaceName, typeof(ITCfgContentProvider));
        }

        public void Dispose()
        {
            this.registry.Dispose();
            Directory.Delete(this.folder, true);
        }

        private static string CardUri(string path)
        {
            return "velmerix-ucfs+file:///" + path.Replace('\\', '/').TrimStart('/');
        }

        private IUcfsFactory Factory()
        {
            return this.registry.GetFactory("V0000");
        }

        /// <summary>Formats the folder as a card and writes a logger's measurement and transport configuration to it.</summary>
        private void PrepareCard()
        {
            Assert.Equal(Ok, MemoryCard.FormatCard(CardUri(this.card), 1, Ok, Err, DrvNr));

            var config = new RecordingConfiguration { FileName = "config.ucc", Guid = Guid.NewGuid(), Guid3 = this.uuid };
            var summary = new ProjectSummary { FileName = new Uri(Path.Combine(this.folder, "project.ucs")).AbsoluteUri };
            summary.AddConfiguration(config);
            var transport = new TransportConfiguration { Name = "upload", Comment = string.Empty, Uuid = Guid.NewGuid(), FileSize = 1024 };
            var server = new FtpServer();
            Assert.True(server.CanHandle("ftp://logger:secret@ftp.example.org/upload"));
            server.Address = IPAddress.Parse("192.0.2.7");
            transport.Target = server;
            transport.HardwareInterface = new Modem { Port = new SerialPort { Baudrate = 115200, DataBits = 8 } };
            var project = new Project();
            project.AddTransportConfiguration(transport);
            this.logger = new UC3L1270401 { Configuration = config, Project = project, Transport = transport, SerNo = SerNo, Vin = "WVW123" };

            LoggerConfigCreatorFactory<IMeasureCreator>.Get(this.logger).WriteConfiguration(CardUri(this.card));
            LoggerConfigCreatorFactory<ITransportCreator>.Get(this.logger).WriteConfiguration(CardUri(this.card));
        }

        private static byte[] Clusters(params (uint startCount, long time)[] clusters)
        {
            var data = new byte[clusters.Length * Cluster];
            for (int i = 0; i < clusters.Length; i++)
            {
                BitConverter.GetBytes(clusters[i].startCount).CopyTo(data, i * Cluster);
                BitConverter.GetBytes(clusters[i].time).CopyTo(data, (i * Cluster) + 8);
                data[(i * Cluster) + 16] = (byte)(i + 1);
            }
            return data;
        }

        /// <summary>Writes a recorder stream as the logger does, under /sys/recdata/ on the card.</summary>
        private void WriteRecData(string name, byte[] data)
        {
            using (IUcfsContainer container = this.Factory().OpenContainer(new Uri(CardUri(this.card)), false, null))
            {
                IUcfsStream output = container.OpenStream("?W/sys/recdata/" + name);
                output.Write(data, 0, data.Length);
                output.Close();
            }
        }

        private IUcfsStream OpenFile(string path, string stream)
        {
            return this.Factory().OpenStream(new Uri(CardUri(path) + "?R#" + stream), false, null);
        }

        private static byte[] ReadAll(IUcfsStream input)
        {
            using (var bytes = new MemoryStream())
            {
                var buffer = new byte[Cluster];
                int count;
                while ((count = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    bytes.Write(buffer, 0, count);
                }
                input.Close();
                return bytes.ToArray();
            }
        }

        [Fact]
        public void SelectedCardGivesTheLoggersSerialNumberUuidAndDeviceTypeToItsConfigurationFiles()
        {
            this.PrepareCard();

            using (var accessor = new CardAccessor())
            {
                Assert.True(accessor.Select(new Uri(CardUri(this.card))));
                Assert.Equal(this.logger.SerNo, accessor.LoggerSerNo);
                Assert.Equal(1024L * 1024L, accessor.CapacityContainer);
                Assert.Equal(0L, accessor.Used);

                accessor.WriteAll(new Uri(this.target), true);
            }

            string config = Path.Combine(this.target, SerNo, "CONFIG");
            IUcfsStream msr = this.OpenFile(Path.Combine(config, "MSR.cxp"), "MeasurementConfig");
            Assert.Equal((int)IRec09DeviceType.UniCan3, ((IUcfsWordProperty)msr.GetProperty(IUcfsProperty.KeyDeviceType)).Value);
            Assert.Equal(this.uuid.ToString(), ((IUcfsStringProperty)msr.GetProperty(IUcfsProperty.KeyUuid)).Value);
            var master = Assert.IsAssignableFrom<IRec09MasterRecord>(this.Factory().GetContentProvider("MeasurementConfig").ReadFrom(msr));
            Assert.Equal(this.uuid, master.Uuid);
            msr.Close();

            Assert.True(File.Exists(Path.Combine(this.target, "REPOSITORY", "VELMERIX_" + this.uuid.ToString().ToUpperInvariant() + ".cxp")));
            using (IUcfsContainer container = this.Factory().OpenContainer(new Uri(CardUri(this.card)), false, null))
            {
                Assert.Equal(ReadAll(container.OpenStream("?R#TransportConfig")), File.ReadAllBytes(Path.Combine(config, "CAN.cxp")));
            }
        }

        [Fact]
        public void WriteCopiesAConfigurationStreamOfTheCardWithTheCardsProperties()
        {
            this.PrepareCard();
            string file = Path.Combine(this.target, "copy.cxp");

            using (var accessor = new CardAccessor())
            {
                Assert.True(accessor.Select(new Uri(CardUri(this.card))));
                accessor.Write(new Uri(CardUri(file) + "?W#TransportConfig"));
            }

            IUcfsStream copy = this.OpenFile(file, "TransportConfig");
            Assert.Equal(this.logger.SerNo, ((IUcfsStringProperty)copy.GetProperty(IUcfsProperty.KeySerialNumber)).Value);
            Assert.Equal("WVW123", ((IUcfsStringProperty)copy.GetProperty(IUcfsProperty.KeyVin)).Value);
            var transport = Assert.IsType<ITCfgConfiguration>(this.Factory().GetContentProvider("TransportConfig").ReadFrom(copy));
            Assert.Equal(this.logger.SerNo, transport.SerialNumber);
            copy.Close();
        }

        [Theory]
        [InlineData(false, "DAT_4711_01_00001_20240102_030405.clg", "LOG_4711_00001_20240102_030405.clg")]
        [InlineData(true, "DAT_4711_01_20240102_030405_1.clg", "LOG_4711_20240102_030405_1.clg")]
        public void WriteAllSplitsTheDataStreamsIntoDatAndLogFiles(bool secOrder, string first, string log)
        {
            this.PrepareCard();
            byte[] group0 = Clusters((0, T0), (0, T0 + 1000000), (3, T0 + 3600000000L));
            this.WriteRecData("f00_data.bin", group0);
            this.WriteRecData("log.bin", Clusters((0, T0)));

            using (var accessor = new CardAccessor())
            {
                Assert.True(accessor.Select(new Uri(CardUri(this.card))));
                Assert.Equal(4L * Cluster, accessor.Used);
                accessor.WriteAll(new Uri(this.target), false, false, false, secOrder, true);
            }

            string data = Path.Combine(this.target, SerNo, "DATA");
            Assert.Equal(
                new[] { first, "DAT_4711_01_00003_20240102_040405_0000003.clg", log }.OrderBy(n => n, StringComparer.Ordinal),
                Directory.GetFiles(data).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));

            IUcfsStream piece = this.OpenFile(Path.Combine(data, first), "log.bin");
            Assert.Equal(this.logger.SerNo, ((IUcfsStringProperty)piece.GetProperty(IUcfsProperty.KeySerialNumber)).Value);
            Assert.Equal(8, ((IUcfsWordProperty)piece.GetProperty(IUcfsProperty.KeyStream)).Value);
            Assert.Equal(1, ((IUcfsWordProperty)piece.GetProperty(IUcfsProperty.KeySequence)).Value);
            Assert.False(((IUcfsBoolProperty)piece.GetProperty(IUcfsProperty.KeyEndOfData)).Value);
            Assert.Equal(group0.AsSpan(0, 2 * Cluster).ToArray(), ReadAll(piece));

            piece = this.OpenFile(Path.Combine(data, "DAT_4711_01_00003_20240102_040405_0000003.clg"), "log.bin");
            Assert.True(((IUcfsBoolProperty)piece.GetProperty(IUcfsProperty.KeyEndOfData)).Value);
            Assert.Equal(group0.AsSpan(2 * Cluster).ToArray(), ReadAll(piece));

            // erased after reading
            using (var accessor = new CardAccessor())
            {
                Assert.True(accessor.Select(new Uri(CardUri(this.card))));
                Assert.Equal(0L, accessor.Used);
            }
        }

        [Fact]
        public void InitCardClearsTheRecorderStreamsAndKeepsTheConfiguration()
        {
            this.PrepareCard();
            this.WriteRecData("f00_data.bin", Clusters((0, T0)));
            this.WriteRecData("f31_pre.bin", Clusters((0, T0)));
            this.WriteRecData("hist.bin", Clusters((0, T0)));
            this.WriteRecData("log.bin", Clusters((0, T0)));

            Assert.True(MemoryCard.InitCard(CardUri(this.card)));

            string streams = Path.Combine(this.card, "UCFS");
            Assert.Empty(Directory.GetFiles(Path.Combine(streams, "sys", "recdata")));
            Assert.True(File.Exists(Path.Combine(streams, "MeasurementConfig")));
            Assert.True(File.Exists(Path.Combine(streams, "TransportConfig")));
        }

        [Fact]
        public void AFolderThatIsNoCardIsRefusedWithTheLibrarysOwnError()
        {
            Uri plain = new Uri(CardUri(this.card));

            using (var accessor = new CardAccessor())
            {
                Assert.False(accessor.Select(plain));
                Assert.Equal(0L, accessor.CapacityContainer);
                Assert.Throws<InvalidOperationException>(() => accessor.WriteAll(new Uri(this.target), true));
            }
            Assert.False(MemoryCard.InitCard(plain.OriginalString));
            Assert.Equal(Err, MemoryCard.FormatCard(CardUri(Path.Combine(this.folder, "missing")), 1, Ok, Err, DrvNr));
            Assert.Equal(DrvNr, MemoryCard.FormatCard(new Uri(this.card).AbsoluteUri, 1, Ok, Err, DrvNr));
        }

        [Fact]
        public void DataStorageFactoryTakesACardUriToUcfsAndARelativePathToTheCurrentDirectory()
        {
            Assert.IsType<UcfsStorage>(DataStorageFactory.GetStorage(CardUri(this.card)));

            var local = Assert.IsType<LocalStorage>(DataStorageFactory.GetStorage("card-data/x.bin"));
            Assert.Equal(Path.Combine(Directory.GetCurrentDirectory(), "card-data", "x.bin"), local.Location.LocalPath);
        }
    }
}
