using System;
using System.Collections.Generic;
using System.IO;
using DE.Velmerix.Library.Ucfs;
using DE.Velmerix.Library.Ucfs.Rec09;
using DE.Velmerix.UniConf.Base.Interfaces;
using DE.Velmerix.UniConf.Base.Model;
using DE.Velmerix.UniConf.Base.Model.DataLogger;
using DE.Velmerix.UniConf.Base.Storage;
using DE.Velmerix.UniConf.Base.Storage.Implementation.LoggerConfig;
using Xunit;

namespace Tests
{
    public class Rec09CreatorTests : IDisposable
    {
        private readonly string folder;

        public Rec09CreatorTests()
        {
            this.folder = Path.Combine(Path.GetTempPath(), "rec09creator-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(this.folder);
        }

        public void Dispose()
        {
            Directory.Delete(this.folder, true);
        }

        private static IUcfsFactory Factory()
        {
            return UcfsRegistry.Instance.GetFactory("V0000");
        }

        /// <summary>A formatted card in the test folder, as the creator's caller gets it.</summary>
        private string FormatCard()
        {
            string card = "velmerix-ucfsfile:///" + this.folder.Replace('\\', '/').TrimStart('/');
            using (IUcfsVolume volume = Factory().OpenVolume(new Uri(card), false, null))
            {
                volume.CreateContainer(1 << 20, "0815");
                volume.Close();
            }

            return card;
        }

        /// <summary>A configuration of a project summary in the test folder (the meta data name the files).</summary>
        private RecordingConfiguration NewConfiguration()
        {
            var config = new RecordingConfiguration { FileName = "config.ucc", Guid = Guid.NewGuid(), Guid3 = Guid.NewGuid() };
            var summary = new ProjectSummary { FileName = new Uri(Path.Combine(this.folder, "project.ucs")).AbsoluteUri };
            summary.AddConfiguration(config);
            return config;
        }

        private static LoggerInterface AddCan(RecordingConfiguration config, uint number)
        {
            var can = new Can { Active = true, BitRate = 500000, SamplePoint = 80, Sjw = 1 };
            var loggerInterface = new LoggerInterface { HWInterface = can, InterfaceNumber = number, Name = "CAN" + number };
            config.AddInterface(loggerInterface);
            return loggerInterface;
        }

        /// <summary>Reads the records of a stream of the card.</summary>
        private static List<IRec09Record> ReadStream(string card, string name)
        {
            var provider = (IRec09ContentProvider)Factory().GetContentProvider("MeasurementConfig");
            var records = new List<IRec09Record>();
            using (IUcfsStream input = Factory().OpenStream(new Uri(card + "?R#" + name), false, null))
            {
                IUcfsContent content;
                while ((content = provider.ReadFrom(input)) != null)
                {
                    records.Add((IRec09Record)content);
                }

                input.Close();
            }

            return records;
        }

        [Theory]
        [InlineData(typeof(UC2P1131701))]
        [InlineData(typeof(UC3L1270401))]
        public void FactoryAnswersARec09CreatorForUniCan2AndUniCan3Loggers(Type loggerType)
        {
            var logger = (IDataLogger)Activator.CreateInstance(loggerType);

            Assert.IsType<Rec09Creator>(LoggerConfigCreatorFactory<IMeasureCreator>.Get(logger));
        }

        [Fact]
        public void ConfigurationWithOneCanInterfaceWritesMasterAndInterfaceRecord()
        {
            var config = NewConfiguration();
            AddCan(config, 1);
            var logger = new UC3L1270401 { Configuration = config };
            string card = FormatCard();

            IMeasureCreator creator = LoggerConfigCreatorFactory<IMeasureCreator>.Get(logger);
            creator.ImmediateUpdate = true;
            creator.WriteConfiguration(card);

            List<IRec09Record> records = ReadStream(card, "MeasurementConfig");
            IRec09MasterRecord master = Assert.IsType<IRec09MasterRecord>(records[0]);
            Assert.Equal(IRec09DeviceType.UniCan3, master.DeviceType);
            Assert.Equal(config.Guid3, master.Uuid);
            IRec09CanBusIfRecord can = Assert.IsType<IRec09CanBusIfRecord>(records[1]);
            Assert.Equal(1, can.PortNumber);
            Assert.Equal(3, can.Identifier); // high-speed CAN of a UniCAN 3
            Assert.IsType<IRec09LastRecord>(records[records.Count - 1]);

            using (IUcfsStream input = Factory().OpenStream(new Uri(card + "?R#MeasurementConfig"), false, null))
            {
                Assert.Equal(3, ((IUcfsWordProperty)input.GetProperty(IUcfsProperty.KeyDeviceType)).Value);
                Assert.Equal(config.Guid3.ToString(), ((IUcfsStringProperty)input.GetProperty(IUcfsProperty.KeyUuid)).Value);
                Assert.True(((IUcfsBoolProperty)input.GetProperty(IUcfsProperty.KeyUpdateImmediately)).Value);
                input.Close();
            }
        }
    }
}
