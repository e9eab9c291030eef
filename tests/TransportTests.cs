using System;
using System.IO;
using System.IO.Compression;
using System.IO.Ports;
using System.Net;
using System.Xml.Serialization;
using DE.Velmerix.Library.Ucfs;
using DE.Velmerix.Library.Ucfs.TCfg;
using DE.Velmerix.Library.Ucfs.TCfgGeneric;
using DE.Velmerix.UniConf.Base.Basics;
using DE.Velmerix.UniConf.Base.Interfaces;
using DE.Velmerix.UniConf.Base.Model;
using DE.Velmerix.UniConf.Base.Model.DataLogger;
using DE.Velmerix.UniConf.Base.Storage;
using DE.Velmerix.UniConf.Base.Storage.Implementation.DataStorage;
using DE.Velmerix.UniConf.Base.Storage.Implementation.LoggerConfig;
using DE.Velmerix.UniConf.Base.Storage.Implementation.LoggerConfig.Parser;
using Xunit;
using SerialPort = DE.Velmerix.UniConf.Base.Interfaces.SerialPort;

namespace Tests
{
    public class TransportTests : IDisposable
    {
        private readonly string folder;
        private readonly string card;

        public TransportTests()
        {
            this.folder = Path.Combine(Path.GetTempPath(), "transport-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(this.folder);
            this.card = "velmerix-ucfsfile:///" + this.folder.Replace('\\', '/').TrimStart('/');
            using (IUcfsVolume volume = UcfsRegistry.Instance.GetFactory("V0000").OpenVolume(new Uri(this.card), false, null))
            {
                volume.CreateContainer(1 << 20, "0815");
            }
        }

        public void Dispose()
        {
            Directory.Delete(this.folder, true);
        }

        private static T Attach<T>(T logger, TransportConfiguration config) where T : AbstractLogger
        {
            var project = new Project();
            project.AddTransportConfiguration(config);
            logger.Project = project;
            logger.Transport = config;
            logger.SerNo = "0815";
            logger.Vin = "WVWZZZ1JZXW000001";
            return logger;
        }

        private static FtpServer Ftp(string uri, string address)
        {
            var server = new FtpServer();
            Assert.True(server.CanHandle(uri));
            server.Address = IPAddress.Parse(address);
            return server;
        }

        private IUcfsContent Read(string format, string name)
        {
            IUcfsFactory factory = UcfsRegistry.Instance.GetFactory(format);
            using (IUcfsContainer container = factory.OpenContainer(new Uri(this.card), false, null))
            {
                IUcfsStream input = container.OpenStream("?R#" + name);
                try
                {
                    return factory.GetContentProvider(name, false, null).ReadFrom(input);
                }
                finally
                {
                    input.Close();
                }
            }
        }

        private static TransportCfgEx ReadXml(ITCfgGenericConfiguration content)
        {
            byte[] data = content.Content.Get<byte[]>("ContentData");
            Assert.Equal(data.Length, content.Content.Get<int>("ContentLength"));
            Stream xml = new MemoryStream(data);
            if (content.Content.Get<bool>("ContentCompressed"))
            {
                xml = new GZipStream(xml, CompressionMode.Decompress);
            }
            using (xml)
            {
                return (TransportCfgEx)new XmlSerializer(typeof(TransportCfgEx)).Deserialize(xml);
            }
        }

        private static string Unmap(string mapped)
        {
            var text = new MappedString();
            Assert.True(text.SetMappedText(mapped));
            return (string)text;
        }

        [Fact]
        public void AnSslLoggerGetsKeyValuesWithItsServerAndModem()
        {
            var config = new SslTransportConfiguration { Name = "ssl", Comment = "SSL upload", Uuid = Guid.NewGuid(), FileSize = 2048 };
            config.Period = 600;
            config.DurationPeriod = 120;
            var server = new HttpsServer();
            Assert.True(server.CanHandle("https://upload.example.org:8443/data"));
            server.Address = IPAddress.Parse("198.51.100.20");
            config.Target = server;
            var modem = new Modem { Port = new UsbPort() };
            modem.PppConnection.User = "ppp-user";
            modem.PppConnection.Password = "ppp-secret";
            modem.SimCardGprs.AccessPointName = "internet.example.org";
            modem.SimCardGprs.Pin = "4711";
            config.HardwareInterface = modem;
            var logger = Attach(new UniCan2Ssl4(), config);

            ITransportCreator creator = LoggerConfigCreatorFactory<ITransportCreator>.Get(logger);
            Assert.IsType<SslTransportCreator>(creator);
            creator.WriteConfiguration(this.card);

            var content = Assert.IsType<ITCfgGenericConfiguration>(this.Read("V0SSL", "TransportConfig"));
            Assert.Equal(logger.SerNo, content.SerialNumber);
            Assert.Equal(config.Uuid, content.Uuid);
            Assert.Equal(1, content.Content.Get<int>("device type"));
            Assert.Equal("upload.example.org", content.Content.Get<string>("HTTPS url"));
            Assert.Equal(8443, content.Content.Get<int>("HTTPS port"));
            Assert.Equal(new byte[] { 198, 51, 100, 20 }, content.Content.Get<byte[]>("HTTPS IPv4"));
            Assert.False(content.Content.Get<bool>("encryption SSL"));
            Assert.True(content.Content.Get<bool>("Periodic Transmission"));
            Assert.Equal(600, content.Content.Get<int>("Transmission raster"));
            Assert.Equal(6, content.Content.Get<int>("network interface"));
            Assert.Equal("ppp-user", content.Content.Get<string>("PPP user"));
            Assert.Equal("ppp-secret", content.Content.Get<string>("PPP password"));
            Assert.Equal("internet.example.org", content.Content.Get<string>("apn"));
            Assert.Equal("4711", content.Content.Get<string>("Modem PIN"));
        }

        [Fact]
        public void AUniCan3LoggerWithWpaEnterpriseGetsTheXmlConfiguration()
        {
            var config = new TransportConfiguration { Name = "fleet", Comment = "WLAN upload", Uuid = Guid.NewGuid(), FileSize = 4096 };
            config.StartUpTime = 30;
            config.DurationStartUp = 300;
            config.Target = Ftp("ftp://logger:ftp-secret@ftp.example.org:2121/upload", "192.0.2.7");
            var wlan = new Wlan
            {
                Ssid = "fleet-wlan",
                ActiveProbe = true,
                WlanSecurity = eWlanSecurity.WPA2_EAP,
                NetAuthent = eNetAuthent.PEAP_MSCHAPV2,
                EapUser = "fleet-user",
                EapAnonUser = "anonymous",
                EapPassword = "eap-secret",
            };
            wlan.Ipv4.IpAddr = IPAddress.Parse("10.0.0.15");
            wlan.Ipv4.IpMask = IPAddress.Parse("255.255.255.0");
            wlan.Ipv4.DefGW = IPAddress.Parse("10.0.0.1");
            wlan.Ipv4.Dns1 = IPAddress.Parse("10.0.0.2");
            config.HardwareInterface = wlan;
            var logger = Attach(new UC3L1271101(), config);

            ITransportCreator creator = LoggerConfigCreatorFactory<ITransportCreator>.Get(logger);
            Assert.IsType<TransportCreatorEx>(creator);
            creator.WriteConfiguration(this.card);

            var content = Assert.IsType<ITCfgGenericConfiguration>(this.Read("V0000", "TransportConfigEx"));
            Assert.Equal(logger.SerNo, content.SerialNumber);
            Assert.Equal("WVWZZZ1JZXW000001", content.Vin);
            Assert.Equal(config.Uuid, content.Uuid);
            Assert.False(content.Content.Get<bool>("EncodedData"));
            Assert.Equal(0x150, content.Content.Get<int>("MinVersion"));
            Assert.True(content.Content.Get<bool>("Transmit On Start"));

            TransportCfgEx xml = ReadXml(content);
            Assert.Equal(config.Uuid.ToString("D"), xml.guid);
            Assert.Equal("fleet", xml.n);
            Assert.Equal("01.50", xml.Device.minFW);
            Assert.Equal(3u, xml.Device.type);
            Assert.Equal(1024u, xml.FT.size);
            TriggerElementType trigger = Assert.Single(xml.UTr);
            Assert.Equal(Trigger.Start, trigger.t);
            Assert.Equal(30, trigger.del);
            Assert.Equal(300, trigger.dur);

            ServerType server = Assert.Single(xml.SrvL);
            Assert.Equal(ServerProtocolType.ftp, server.proto);
            Assert.Equal("192.0.2.7", server.host);
            Assert.Equal(2121, server.port);
            Assert.Equal("/upload", server.@base);
            Assert.Equal("logger", server.user);
            Assert.Equal("ftp-secret", Unmap(server.pass));

            InterfaceType iface = Assert.Single(xml.IntL);
            Assert.Equal(InterfaceTypeType.Wlan, iface.type);
            Assert.Equal(server.n, iface.server);
            Assert.Equal("fleet-wlan", iface.ssid);
            Assert.True(iface.probe);
            Assert.Equal(InterfaceSecurityType.EAP_PEAP, iface.sec);
            Assert.Null(iface.Key);
            Assert.Equal(EapTunnelType.PEAP, iface.Eap.tun);
            Assert.Equal(EapAuthType.MSCHAPv2, iface.Eap.auth);
            Assert.Equal("fleet-user", iface.Eap.user);
            Assert.Equal("anonymous", iface.Eap.anon);
            Assert.Equal("eap-secret", Unmap(iface.Eap.pass));
            Assert.False(iface.Ipv4.dhcp);
            Assert.Equal("10.0.0.15", iface.Ipv4.addr);
            Assert.Equal("255.255.255.0", iface.Ipv4.mask);
            Assert.Equal("10.0.0.1", iface.Ipv4.gw);
            Assert.Equal("10.0.0.2", iface.Ipv4.dns1);
        }

        [Fact]
        public void AnMqttBrokerWithCertificatesIsCheckedByTheLogger()
        {
            var config = new TransportConfiguration { Name = "mqtt", Comment = string.Empty, Uuid = Guid.NewGuid(), FileSize = 1024 };
            config.Target = Ftp("ftp://logger:ftp-secret@ftp.example.org/upload", "192.0.2.7");
            config.HardwareInterface = new Wlan { Ssid = "fleet-wlan", WlanSecurity = eWlanSecurity.WPA2_PSK, Key = "psk-secret" };
            config.MqttBrokerInfo = new MqttBroker { Host = "broker.example.org", Port = 8883, CredType = eCredTypes.CERTIFICATE };
            var logger = Attach(new UC3L1271101(), config);

            LoggerConfigCreatorFactory<ITransportCreator>.Get(logger).WriteConfiguration(this.card);

            // the logger checks the broker's certificate and name with its device certificates
            MqttServerType mqtt = ReadXml(Assert.IsType<ITCfgGenericConfiguration>(this.Read("V0000", "TransportConfigEx"))).Mqtt;
            Assert.Equal("broker.example.org", mqtt.host);
            Assert.True(mqtt.Certs.deviceCert);
            Assert.True(mqtt.Certs.checkCA);
            Assert.True(mqtt.Certs.checkURI);
        }

        [Fact]
        public void AUniCan2LoggerWithAModemGetsTheBinaryConfiguration()
        {
            var config = new TransportConfiguration { Name = "gprs", Comment = "GPRS upload", Uuid = Guid.NewGuid(), FileSize = 1024 };
            config.Klemme15End = 60;
            config.DurationEnd = 900;
            config.Target = Ftp("ftp://logger:ftp-secret@ftp.example.org/upload", "192.0.2.7");
            var port = new SerialPort { Baudrate = 115200, DataBits = 8, Parity = Parity.Even, Handshake = SerialHandshaking.Hardware };
            var modem = new Modem { Port = port };
            modem.PppConnection.User = "ppp-user";
            modem.PppConnection.Password = "ppp-secret";
            modem.PppConnection.ConnectionTimeout = 300;
            modem.SimCardGprs.AccessPointName = "internet.example.org";
            modem.SimCardGprs.Pin = "4711";
            modem.SimCardGprs.PreferredNetworks.Add(new GprsNetwork { Mcc = 262, Mnc = 2 });
            config.HardwareInterface = modem;
            var logger = Attach(new UniCan2Logger(), config);

            ITransportCreator creator = LoggerConfigCreatorFactory<ITransportCreator>.Get(logger);
            Assert.IsType<TransportCreatorEx>(creator);
            creator.WriteConfiguration(this.card);

            var content = Assert.IsType<ITCfgConfiguration>(this.Read("V0000", "TransportConfig"));
            Assert.Equal(0, content.DeviceType);
            Assert.False(content.Encrypted);
            Assert.Equal(logger.SerNo, content.SerialNumber);
            Assert.Equal(config.Uuid.ToString(), content.Uuid);
            Assert.Equal("GPRS upload", content.Description);
            Assert.True(content.TransmissionOnK15Off);
            Assert.Equal(60, content.HoldTime);
            Assert.Equal(900, content.MaxFinalDuration);
            Assert.Equal("192.0.2.7", content.FtpServer);
            Assert.Equal(21, content.FtpPort);
            Assert.Equal("logger", content.FtpUser);
            Assert.Equal("ftp-secret", content.FtpPassword);
            Assert.Equal("/upload", content.BasePath);
            Assert.Equal(0, content.ServerType);
            Assert.Equal(1, content.HWInterface);
            Assert.Equal(1152, content.Baudrate);
            Assert.Equal(0x8001, content.SerialConfiguration);
            Assert.Equal("ppp-user", content.PppUser);
            Assert.Equal("ppp-secret", content.PppPassword);
            Assert.Equal(300, content.IdleDisconnect);
            Assert.Equal("internet.example.org", content.Apn);
            Assert.Equal("4711", content.ModemPin);
            Assert.Equal(new[] { 262, 2 }, content.Content.Get<int[]>("PreferredNetwork0"));
        }

        [Theory]
        [InlineData(eWlanSecurity.WPA2_EAP)]
        [InlineData(eWlanSecurity.WPA2_PSK)]
        public void AProtectedLoggerMarksItsTransportConfigurationEncrypted(eWlanSecurity security)
        {
            // WPA-Enterprise goes to the XML configuration, WPA2-PSK to the binary one of the base creator
            var config = new TransportConfiguration { Name = "secure", Comment = string.Empty, Uuid = Guid.NewGuid(), FileSize = 1024 };
            config.Target = Ftp("ftp://logger:ftp-secret@ftp.example.org/upload", "192.0.2.7");
            config.HardwareInterface = new Wlan { Ssid = "fleet-wlan", WlanSecurity = security, Key = "psk-secret" };
            var logger = Attach(new UC3L1271101(), config);
            logger.IsProtected = true;
            logger.DevicePassword = "device-pin";
            logger.Strength = eProtectionStrength.Medium;

            ITransportCreator creator = LoggerConfigCreatorFactory<ITransportCreator>.Get(logger);
            creator.WriteConfiguration(this.card);

            if (security == eWlanSecurity.WPA2_EAP)
            {
                var content = Assert.IsType<ITCfgGenericConfiguration>(this.Read("V0000", "TransportConfigEx"));
                Assert.True(content.Content.Get<bool>("EncodedData"));
            }
            else
            {
                var content = Assert.IsType<ITCfgConfiguration>(this.Read("V0000", "TransportConfig"));
                Assert.True(content.Encrypted);
                Assert.Equal(3, content.DeviceType);
            }
        }

        [Theory]
        [InlineData(typeof(TransportCreator), typeof(InvalidOperationException))]
        [InlineData(typeof(SslTransportCreator), typeof(InvalidOperationException))]
        [InlineData(typeof(TransportCreatorEx), typeof(InvalidDataException))]
        public void ACreatorThatHandlesNoLoggerWritesNothing(Type creatorType, Type exceptionType)
        {
            var creator = (ITransportCreator)Activator.CreateInstance(creatorType);
            Assert.Throws(exceptionType, () => creator.WriteConfiguration(this.card));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ALoggerWithoutATransportConfigurationOfItsKindIsRefused(bool ssl)
        {
            // an SSL logger needs an SSL transport configuration, any other logger one at all
            AbstractLogger logger;
            if (ssl)
            {
                var config = new TransportConfiguration { Name = "plain", Comment = string.Empty, Uuid = Guid.NewGuid(), FileSize = 1024 };
                config.Target = Ftp("ftp://logger:ftp-secret@ftp.example.org/upload", "192.0.2.7");
                logger = Attach(new UniCan2Ssl4(), config);
            }
            else
            {
                logger = new UniCan2Logger { Project = new Project() };
            }

            ITransportCreator creator = LoggerConfigCreatorFactory<ITransportCreator>.Get(logger);
            Assert.IsType(ssl ? typeof(SslTransportCreator) : typeof(TransportCreatorEx), creator);
            Assert.Throws<InvalidOperationException>(() => creator.WriteConfiguration(this.card));
        }
    }
}
