using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml;
using DE.Velmerix.Library.Dnv;
using DE.Velmerix.Library.Ucfs;
using DE.Velmerix.Library.Ucfs.Rec09;
using DE.Velmerix.Library.Ucfs.TCfgGeneric;
using DE.Velmerix.UniConf.Base.Basics;
using DE.Velmerix.UniConf.Base.Model;
using DE.Velmerix.UniConf.Base.Model.DataLogger;
using DE.Velmerix.UniConf.Base.Model.OutputFormat;
using DE.Velmerix.UniConf.Base.Storage.Implementation;
using DE.Velmerix.UniConf.Base.Storage.Implementation.DataConversion;
using DE.Velmerix.UniConf.Base.Storage.Implementation.DataStorage;
using Xunit;

namespace Tests
{
    public class ConverterTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "dnv-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(this.folder))
            {
                Directory.Delete(this.folder, true);
            }
        }

        /// <summary>Two loggers of a project whose conversion reads from an FTP server and writes MDF files to a folder.</summary>
        private static Collection<IDataLogger> TwoLoggers()
        {
            var conversion = new Conversion();
            conversion.Source = DataStorageFactory.GetStorage("ftp://loader:secret@10.0.0.5:2121/LOGGERS/");
            conversion.Source.Name = "loggers";
            conversion.DefaultTarget = DataStorageFactory.GetStorage(new Uri(Path.GetTempPath()).AbsoluteUri);
            conversion.DefaultTarget.Name = "results";
            conversion.AddTarget(new ChannelMdfOutput());
            var project = new Project();
            project.AddDataConversion(conversion);
            project.ActiveConversion = conversion;
            var loggers = new Collection<IDataLogger> { new UC2S1210101 { SerNo = "4711" }, new UC3L1270401 { SerNo = "815" } };
            foreach (var logger in loggers)
            {
                project.AddDataLogger(logger);
            }

            return loggers;
        }

        /// <summary>An SSL logger with a recording configuration (of a summary in <paramref name="folder"/>) and an upload.</summary>
        private static IDataLogger SslLogger(string folder)
        {
            var config = new RecordingConfiguration { FileName = "config.ucc", Guid = Guid.NewGuid(), Guid3 = Guid.NewGuid() };
            new ProjectSummary { FileName = new Uri(Path.Combine(folder, "project.ucs")).AbsoluteUri }.AddConfiguration(config);
            var server = new HttpsServer();
            Assert.True(server.CanHandle("https://upload.example.org:8443/data"));
            server.Address = IPAddress.Parse("198.51.100.20");
            var transport = new SslTransportConfiguration { Name = "ssl", Uuid = Guid.NewGuid(), FileSize = 2048, Target = server };
            var project = new Project();
            project.AddTransportConfiguration(transport);
            var logger = new UniCan2Ssl4 { Configuration = config, SerNo = "815" };
            project.AddDataLogger(logger);
            logger.Transport = transport;
            return logger;
        }

        private static IUcfsContent ReadCard(string card, string format, string name)
        {
            IUcfsFactory factory = UcfsRegistry.Instance.GetFactory(format);
            using (IUcfsContainer container = factory.OpenContainer(new Uri(card), false, null))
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

        private static string[] Values(XmlDocument xml, string xpath)
        {
            return xml.SelectNodes(xpath).Cast<XmlNode>().Select(node => node.Value).ToArray();
        }

        private Uri Service()
        {
            return new UriBuilder("dnv", "localhost") { Path = this.folder }.Uri;
        }

        [Fact]
        public void ConverterConfigWritesTheXmlNamingBothLoggersAndTheirServers()
        {
            var config = (ConverterConfig)ConfigurationFactory.Get(new VelmerixVersion("1.00"));
            Assert.True(config.Add(TwoLoggers()));
            Directory.CreateDirectory(this.folder);
            var file = Path.Combine(this.folder, "dnv.xml");

            Assert.True(config.Write(new Uri(file)));

            var xml = new XmlDocument();
            xml.Load(file);
            Assert.Equal(new[] { "4711", "815" }, Values(xml, "/uniCan2Dnv/Jobs/dataLogger/@deviceId"));
            Assert.Equal(new[] { "loggers", "loggers" }, Values(xml, "/uniCan2Dnv/Jobs/dataLogger/serverref/@fileserver"));
            Assert.Equal(new[] { "loggers", "results" }, Values(xml, "/uniCan2Dnv/Servers/fileserver/@name"));
            Assert.Equal(new[] { "10.0.0.5", "2121", "loader" }, Values(xml, "/uniCan2Dnv/Servers/fileserver[@name='loggers']/parameters/parameter[@name='serverName' or @name='port' or @name='userName']/@value"));
        }

        [Fact]
        public void ServiceAccessorHandsTheProcessingConfigurationToTheConverter()
        {
            var progress = new List<byte>();
            using (var service = new ServiceAccessor(this.Service()))
            {
                Assert.True(service.Write(TwoLoggers(), ConfigurationType.PostProcessing));
                service.ProgressEvent += (sender, e) => progress.Add(e.CurrentProgress);
                Assert.True(service.StartConversion());
            }

            Assert.Equal(new byte[] { 100 }, progress);
            var job = File.ReadAllLines(Path.Combine(this.folder, DnvService.JobList)).Single().Split('\t');
            Assert.Equal(new[] { "PostProcessing", "4711,815", "done" }, job.Skip(1));
            var xml = new XmlDocument();
            xml.Load(Path.Combine(this.folder, job[0]));
            Assert.Equal(new[] { "4711", "815" }, Values(xml, "/uniCan2Dnv/Jobs/dataLogger/@deviceId"));
        }

        [Fact]
        public void ServiceAccessorHandsFirmwareToTheConverterAndKeepsTheFile()
        {
            Directory.CreateDirectory(this.folder);
            var firmware = Path.Combine(this.folder, "firmware.bin");
            File.WriteAllBytes(firmware, new byte[] { 1, 2, 3 });
            using (var service = new ServiceAccessor(this.Service()))
            {
                Assert.True(service.WriteFirmware(TwoLoggers(), new Uri(firmware)));
            }

            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(firmware));
            var job = File.ReadAllLines(Path.Combine(this.folder, DnvService.JobList)).Single().Split('\t');
            Assert.Equal(new[] { "Firmware", "4711,815", "waiting" }, job.Skip(1));
        }

        [Fact]
        public void ServiceAccessorWritesMeasurementAndTransportToACardOrHandsThemToTheConverter()
        {
            Directory.CreateDirectory(this.folder);
            var card = "velmerix-ucfsfile:///" + this.folder.Replace('\\', '/').TrimStart('/');
            using (IUcfsVolume volume = UcfsRegistry.Instance.GetFactory("V0000").OpenVolume(new Uri(card), false, null))
            {
                volume.CreateContainer(1 << 20, "0815");
            }

            var logger = SslLogger(this.folder);
            using (var service = new ServiceAccessor(new Uri(card)))
            {
                Assert.True(service.Write(logger, ConfigurationType.Measurement | ConfigurationType.Transport));
            }

            var master = Assert.IsType<IRec09MasterRecord>(ReadCard(card, "V0000", "MeasurementConfig"));
            Assert.Equal(logger.Configuration.Guid, master.Uuid);
            var transport = Assert.IsType<ITCfgGenericConfiguration>(ReadCard(card, "V0SSL", "TransportConfig"));
            Assert.Equal(logger.SerNo, transport.SerialNumber);

            var converter = Path.Combine(this.folder, "dnv");
            using (var service = new ServiceAccessor(new UriBuilder("dnv", "localhost") { Path = converter }.Uri))
            {
                Assert.True(service.Write(new Collection<IDataLogger> { logger }, ConfigurationType.Measurement | ConfigurationType.Transport));
            }

            var jobs = File.ReadAllLines(Path.Combine(converter, DnvService.JobList)).Select(line => line.Split('\t')).ToArray();
            Assert.Equal(new[] { "Measurement", "Transport" }, jobs.Select(job => job[1]));
            Assert.All(jobs, job => Assert.Equal("815", job[2]));
            Assert.All(jobs, job => Assert.NotEmpty(File.ReadAllBytes(Path.Combine(converter, job[0]))));
        }

        [Fact]
        public void CancelledConversionLeavesTheRestWaiting()
        {
            using (var service = new ServiceAccessor(this.Service()))
            {
                var loggers = TwoLoggers();
                Assert.True(service.Write(loggers, ConfigurationType.PostProcessing));
                Assert.True(service.Finalize(loggers));
                service.ProgressEvent += (sender, e) => e.Cancel = true;

                Assert.True(service.StartConversion());
                Assert.Equal(new[] { "done", "waiting" }, File.ReadAllLines(Path.Combine(this.folder, DnvService.JobList)).Select(line => line.Split('\t')[3]));
                Assert.True(service.StartConversion());
            }

            Assert.Equal(new[] { "done", "done" }, File.ReadAllLines(Path.Combine(this.folder, DnvService.JobList)).Select(line => line.Split('\t')[3]));
        }

        [Fact]
        public void LocationWithoutConverterWritesNoProcessingConfiguration()
        {
            var location = new Uri(new Uri(Path.GetTempPath()).AbsoluteUri);
            Assert.Null(DataConverterFactory.Get(location));
            using (var service = new ServiceAccessor(location))
            {
                Assert.False(service.Write(TwoLoggers(), ConfigurationType.PostProcessing));
                Assert.False(service.StartConversion());
                Assert.Throws<InvalidOperationException>(() => service.Finalize(TwoLoggers()));
            }
        }

        [Fact]
        public void ConverterConfigRefusesALoggerWithoutConversion()
        {
            var logger = new UC2S1210101 { SerNo = "4711" };
            new Project().AddDataLogger(logger);
            var config = new ConverterConfig();

            Assert.False(config.Add(logger));
            Assert.Empty(config.Loggers);
        }
    }
}
