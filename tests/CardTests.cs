using System;
using System.IO;
using DE.Velmerix.Library.Ucfs;
using DE.Velmerix.Library.Ucfs.Rec09;
using DE.Velmerix.Library.Ucfs.TCfg;
using DE.Velmerix.UniConf.Base.Storage.Implementation.DataStorage;
using Xunit;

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

        public CardTests()
        {
            this.folder = Path.Combine(Path.GetTempPath(), "card-" + Guid.NewGuid().ToString("N"));
            this.card = Path.Combine(this.folder, "card");
            this.target = Path.Combine(this.folder, "target");
            Directory.CreateDirectory(this.card);
            Directory.CreateDirectory(this.target);
            // the card is written through an own registry, so the process-wide one keeps only the library's registrations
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

        /// <summary>Formats the folder as a card and writes a measurement and a transport configuration to it.</summary>
        private void PrepareCard()
        {
            Assert.Equal(Ok, MemoryCard.FormatCard(CardUri(this.card), 1, Ok, Err, DrvNr));

            IUcfsFactory factory = this.Factory();
            using (IUcfsContainer container = factory.OpenContainer(new Uri(CardUri(this.card)), false, null))
            {
                var rec09 = (IRec09ContentProvider)factory.GetContentProvider("MeasurementConfig");
                IRec09MasterRecord master = rec09.CreateMasterRecord();
                master.DeviceType = IRec09DeviceType.UniCan3;
                master.Uuid = this.uuid;
                IUcfsStream output = container.OpenStream("?W#MeasurementConfig");
                master.WriteTo(output);
                rec09.CreateLastRecord().WriteTo(output);
                output.Close();

                ITCfgConfiguration transport = ((ITCfgContentProvider)factory.GetContentProvider("TransportConfig")).CreateConfiguration();
                transport.DeviceType = (int)IRec09DeviceType.UniCan3;
                transport.Uuid = this.uuid.ToString();
                transport.SerialNumber = SerNo;
                transport.Vin = "WVW123";
                output = container.OpenStream("?W#TransportConfig");
                transport.WriteTo(output);
                output.Close();
            }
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

            Assert.False(MemoryCard.InitCard(plain.OriginalString));
            Assert.Equal(Err, MemoryCard.FormatCard(CardUri(Path.Combine(this.folder, "missing")), 1, Ok, Err, DrvNr));
            Assert.Equal(DrvNr, MemoryCard.FormatCard(new Uri(this.card).AbsoluteUri, 1, Ok, Err, DrvNr));
        }
    }
}
