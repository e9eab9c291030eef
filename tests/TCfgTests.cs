using System;
using System.IO;
using DE.Velmerix.Library.Ucfs;
using DE.Velmerix.Library.Ucfs.TCfg;
using DE.Velmerix.Library.Ucfs.TCfgGeneric;
using Xunit;

namespace Tests
{
    public class TCfgTests : IDisposable
    {
        private readonly string folder;
        private readonly UcfsRegistry registry;

        public TCfgTests()
        {
            // xUnit makes a new instance for each test, so each test gets its own folder, which
            // Dispose removes.
            this.folder = Path.Combine(Path.GetTempPath(), "tcfg-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(this.folder);
            // an own registry, registered as the transport creators' static constructors do
            this.registry = new UcfsRegistry();
            this.registry.RegisterContentProvider(ITCfgContentProvider.InterfaceName, typeof(ITCfgContentProvider));
            this.registry.RegisterContentProvider(ITCfgGenericContentProvider.InterfaceName, typeof(ITCfgGenericContentProvider));
        }

        public void Dispose()
        {
            this.registry.Dispose();
            Directory.Delete(this.folder, true);
        }

        private IUcfsContainer FormatCard(IUcfsFactory factory)
        {
            Uri card = new Uri("velmerix-ucfsfile:///" + this.folder.Replace('\\', '/').TrimStart('/'));
            using (IUcfsVolume volume = factory.OpenVolume(card, false, null))
            {
                // The container size is 1 << 20 = 1048576. The using closes the volume before the
                // container on the same card is opened.
                volume.CreateContainer(1 << 20, "0815");
            }
            return factory.OpenContainer(card, false, null);
        }

        [Fact]
        public void TransportConfigurationsRoundTripThroughACard()
        {
            IUcfsFactory factory = this.registry.GetFactory("V0000");
            IUcfsContainer container = this.FormatCard(factory);
            Guid uuid = Guid.NewGuid();
            byte[] dns = { 8, 8, 4, 4 };
            byte[] key = { 0x70, 0x61, 0x73, 0x73 };
            short[][] networks = { new short[] { 262, 1 }, new short[] { 262, 2 } };

            ITCfgConfiguration legacy = ((ITCfgContentProvider)factory.GetContentProvider("TransportConfig", false, null)).CreateConfiguration();
            legacy.DeviceType = 3;
            legacy.Uuid = uuid.ToString();
            legacy.SerialNumber = "0815";
            legacy.Vin = "WVW123";
            legacy.FtpServer = "ftp.example.org";
            legacy.FtpPort = 21;
            legacy.FtpUser = "logger";
            legacy.FtpPassword = "secret";
            legacy.BasePath = "/upload/";
            legacy.ServerType = 2;
            legacy.PppUser = "ppp";
            legacy.PppPassword = "ppp-pw";
            legacy.PppAuthentication = 1;
            legacy.IdleDisconnect = 300;
            legacy.HWInterface = 12;
            legacy.TransmissionOnK15Off = true;
            legacy.SetWlanSsid("fleet", true);
            legacy.SetWlanSec(2, key);
            // Of the four flags, only the second is true; it reads back as Ipv4UseFallback, while
            // Ipv4Dhcp reads back false.
            legacy.SetIpv4AddressInfo(false, true, false, false, new byte[] { 192, 168, 1, 10 }, new byte[] { 255, 255, 255, 0 }, new byte[] { 192, 168, 1, 1 }, dns, new byte[4]);
            IUcfsStream output = container.OpenStream("?W#TransportConfig");
            legacy.WriteTo(output);
            output.Close();

            ITCfgGenericConfiguration generic = ((ITCfgGenericContentProvider)factory.GetContentProvider("TransportConfigEx", false, null)).CreateConfiguration();
            generic.Set("Device Type", 3);
            // The generic form stores the UUID as bytes and reads it back as a Guid; the legacy
            // form keeps the string.
            generic.Set("UUID", uuid.ToByteArray());
            generic.Set("SerNo", "0815");
            generic.Set("VIN", "WVW123");
            generic.Set("Immediate Update", true);
            generic.Set("required quality", (ushort)15);
            generic.Set("prefered network", networks);
            output = container.OpenStream("?W#TransportConfigEx");
            generic.WriteTo(output);
            output.Close();
            // Disposing and reopening makes the reads below come from the card, not from state
            // held in memory.
            container.Dispose();

            container = factory.OpenContainer(new Uri("velmerix-ucfsfile:///" + this.folder.Replace('\\', '/').TrimStart('/')), false, null);
            IUcfsStream input = container.OpenStream("?R#TransportConfig");
            IUcfsContentProvider provider = factory.GetContentProvider("TransportConfig", false, null);
            ITCfgConfiguration readLegacy = Assert.IsType<ITCfgConfiguration>(provider.ReadFrom(input));
            // A second read on the same stream gives null: the stream holds exactly one
            // configuration.
            Assert.Null(provider.ReadFrom(input));
            input.Close();
            Assert.Equal(3, readLegacy.DeviceType);
            Assert.Equal(uuid.ToString(), readLegacy.Uuid);
            Assert.Equal("0815", readLegacy.SerialNumber);
            Assert.Equal("WVW123", readLegacy.Vin);
            Assert.Equal("ftp.example.org", readLegacy.FtpServer);
            Assert.Equal(21, readLegacy.FtpPort);
            Assert.Equal("logger", readLegacy.FtpUser);
            Assert.Equal("secret", readLegacy.FtpPassword);
            Assert.Equal("/upload/", readLegacy.BasePath);
            Assert.Equal(2, readLegacy.ServerType);
            Assert.Equal("ppp", readLegacy.PppUser);
            Assert.Equal("ppp-pw", readLegacy.PppPassword);
            Assert.Equal(1, readLegacy.PppAuthentication);
            Assert.Equal(300, readLegacy.IdleDisconnect);
            Assert.Equal(12, readLegacy.HWInterface);
            Assert.True(readLegacy.TransmissionOnK15Off);
            // A flag that was never set reads back false.
            Assert.False(readLegacy.TransmissionOnStart);
            Assert.Equal("fleet", readLegacy.Content.Get<string>("WlanSsid"));
            Assert.True(readLegacy.Content.Get<bool>("WlanActiveProbe"));
            Assert.Equal(2, readLegacy.Content.Get<int>("WlanSecurity"));
            Assert.Equal(key, readLegacy.Content.Get<byte[]>("WlanKey"));
            Assert.False(readLegacy.Content.Get<bool>("Ipv4Dhcp"));
            Assert.True(readLegacy.Content.Get<bool>("Ipv4UseFallback"));
            Assert.Equal(new byte[] { 192, 168, 1, 10 }, readLegacy.Content.Get<byte[]>("Ipv4Address"));
            Assert.Equal(new byte[] { 255, 255, 255, 0 }, readLegacy.Content.Get<byte[]>("Ipv4Mask"));
            Assert.Equal(new byte[] { 192, 168, 1, 1 }, readLegacy.Content.Get<byte[]>("Ipv4Gateway"));
            Assert.Equal(new byte[] { 8, 8, 4, 4 }, readLegacy.Content.Get<byte[]>("Ipv4Dns1"));

            input = container.OpenStream("?R#TransportConfigEx");
            provider = factory.GetContentProvider("TransportConfigEx", false, null);
            ITCfgGenericConfiguration readGeneric = Assert.IsType<ITCfgGenericConfiguration>(provider.ReadFrom(input));
            Assert.Null(provider.ReadFrom(input));
            input.Close();
            Assert.Equal(3, readGeneric.DeviceType);
            Assert.Equal(uuid, readGeneric.Uuid);
            Assert.Equal("0815", readGeneric.SerialNumber);
            Assert.Equal("WVW123", readGeneric.Vin);
            Assert.True(readGeneric.Content.Get<bool>("Immediate Update"));
            Assert.Equal((ushort)15, readGeneric.Content.Get<ushort>("required quality"));
            // Jagged arrays keep their inner arrays and their order through the round trip.
            short[][] readNetworks = readGeneric.Content.Get<short[][]>("prefered network");
            Assert.Equal(new short[] { 262, 1 }, readNetworks[0]);
            Assert.Equal(new short[] { 262, 2 }, readNetworks[1]);
            container.Dispose();
        }

        [Fact]
        public void AKeyValueConfigurationIsNoLegacyTransportConfiguration()
        {
            // an SSL logger's TransportConfig stream holds a key/value configuration; the card accessor reads it as
            // a legacy one first and goes on to TransportConfigEx when that gives no ITCfgConfiguration
            IUcfsFactory factory = this.registry.GetFactory("V0SSL");
            IUcfsContainer container = this.FormatCard(factory);
            ITCfgGenericConfiguration generic = ((ITCfgGenericContentProvider)factory.GetContentProvider("TransportConfig", false, null)).CreateConfiguration();
            generic.Set("SerNo", "0815");
            IUcfsStream output = container.OpenStream("?W#TransportConfig");
            generic.WriteTo(output);
            output.Close();

            IUcfsStream input = container.OpenStream("?R#TransportConfig");
            // The card is written with the V0SSL factory and read with the V0000 one, the way the
            // card accessor sees such a logger.
            IUcfsContent content = this.registry.GetFactory("V0000").GetContentProvider("TransportConfig", false, null).ReadFrom(input);
            input.Close();
            Assert.NotNull(content);
            // The result is not null, so a caller that moves on to TransportConfigEx has to test
            // the type rather than check for null.
            Assert.False(content is ITCfgConfiguration);
            container.Dispose();
        }
    }
}
