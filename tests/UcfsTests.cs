/*
 * Exercises the card file system through a private registry with one content provider registered
 * for it. Each test gets a fresh, uniquely named temporary folder that serves as the card. Several
 * tests format that folder into a container, write property-tagged record streams and raw byte
 * streams, then reopen the container to check what persisted. Other tests cover plain file
 * streams, the copy behaviour of record time stamps, and the errors and nulls expected for
 * unformatted folders, wrong formats and unknown formats.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using DE.Velmerix.Library.Ucfs;
using DE.Velmerix.Library.Ucfs.Rec09;
using Xunit;

namespace Tests
{
    public class UcfsTests : IDisposable
    {
        private readonly string folder;
        private readonly UcfsRegistry registry;

        /// <summary>
        /// xUnit builds a new instance for every test, so this constructor and Dispose run once per
        /// test and no card folder is shared between tests.
        /// </summary>
        public UcfsTests()
        {
            // The "N" format gives 32 hex digits without hyphens, so the folder name is a plain
            // token like ucfs-<32 hex>.
            this.folder = Path.Combine(Path.GetTempPath(), "ucfs-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(this.folder);
            // an own registry, so the process-wide one stays free for the library's own registrations
            this.registry = new UcfsRegistry();
            // Only this interface is registered here, which is what makes the TransportConfig case
            // in the provider test fail.
            this.registry.RegisterContentProvider(IRec09ContentProvider.InterfaceName, typeof(IRec09ContentProvider));
        }

        public void Dispose()
        {
            this.registry.Dispose();
            // Recursive delete removes whatever the test formatted or wrote into the card folder.
            Directory.Delete(this.folder, true);
        }

        private static Uri CardUri(string path)
        {
            return new Uri("velmerix-ucfsfile:///" + path.Replace('\\', '/').TrimStart('/'));
        }

        private IUcfsFactory Factory()
        {
            return this.registry.GetFactory("V0000");
        }

        /// <summary>
        /// Formats the test folder as a card with a 1 &lt;&lt; 20 = 1048576 byte container and
        /// returns it freshly opened. The volume is closed first, before the container is opened
        /// over the same URI. The caller owns the returned container and must dispose it.
        /// </summary>
        private IUcfsContainer FormatCard()
        {
            IUcfsFactory factory = this.Factory();
            using (IUcfsVolume volume = factory.OpenVolume(CardUri(this.folder), false, null))
            {
                Assert.True(volume.Capacity > 0);
                volume.CreateContainer(1 << 20, "0815");
                volume.Close();
            }
            return factory.OpenContainer(CardUri(this.folder), false, null);
        }

        /// <summary>
        /// Time stamps come from the provider, so this helper only sets the time on a new one.
        /// </summary>
        private static IUcfsTimeStamp Time(IRec09ContentProvider provider, long time)
        {
            IUcfsTimeStamp ts = provider.CreateTimeStamp();
            ts.Time = time;
            return ts;
        }

        [Fact]
        public void CardStreamsKeepPropertiesBytesAndContents()
        {
            IUcfsFactory factory = this.Factory();
            IUcfsContainer container = this.FormatCard();
            IRec09ContentProvider provider = (IRec09ContentProvider)factory.GetContentProvider("MeasurementConfig");

            // A leading "#" names a content stream, while a leading "/" is a raw path. "?W" is
            // used for writing here and "?R" for reading.
            IUcfsStream output = container.OpenStream("?W#MeasurementConfig");
            IUcfsWordProperty word = provider.CreateWordProperty();
            word.Key = IUcfsProperty.KeyDeviceType;
            word.Value = 3;
            output.SetProperty(word);
            IUcfsStringProperty text = provider.CreateStringProperty();
            text.Key = IUcfsProperty.KeyUuid;
            text.Value = "6f9619ff-8b86-d011-b42d-00cf4fc964ff";
            output.SetProperty(text);
            IRec09LastRecord first = provider.CreateLastRecord();
            first.TimeStamp = Time(provider, 41);
            first.WriteTo(output);
            IRec09LastRecord second = provider.CreateLastRecord();
            second.TimeStamp = Time(provider, 42);
            second.WriteTo(output);
            // properties may follow the contents
            IUcfsBoolProperty flag = provider.CreateBoolProperty();
            flag.Key = IUcfsProperty.KeyUpdateImmediately;
            flag.Value = true;
            output.SetProperty(flag);
            IUcfsTimeStampProperty when = provider.CreateTimeStampProperty();
            when.Key = IUcfsProperty.KeyTransactionTime;
            when.Value = 1700000000000000;
            output.SetProperty(when);
            output.Close();

            // The fixed seed 7 makes the 5000 bytes the same on every run, so a failure can be
            // reproduced.
            byte[] data = new byte[5000];
            new Random(7).NextBytes(data);
            IUcfsStream raw = container.OpenStream("?W/sys/recdata/f00_data.bin");
            raw.Write(data, 0, data.Length);
            raw.Close();
            container.Close();
            // Closing and disposing before reopening ensures the later checks read persisted data,
            // not state held by this container object.
            container.Dispose();

            container = factory.OpenContainer(CardUri(this.folder), false, null);
            Assert.Equal(1 << 20, container.Capacity);
            // The 5000 raw bytes must have consumed space, so free space is at most 1048576 - 5000
            // = 1043576.
            Assert.True(container.FreeSpace <= container.Capacity - data.Length);

            IUcfsStream input = container.OpenStream("?R#MeasurementConfig");
            Assert.Equal(3, (input.GetProperty(IUcfsProperty.KeyDeviceType) as IUcfsWordProperty).Value);
            Assert.Equal(text.Value, (input.GetProperty(IUcfsProperty.KeyUuid) as IUcfsStringProperty).Value);
            Assert.True((input.GetProperty(IUcfsProperty.KeyUpdateImmediately) as IUcfsBoolProperty).Value);
            Assert.Equal(1700000000000000, (input.GetProperty(IUcfsProperty.KeyTransactionTime) as IUcfsTimeStampProperty).Value);
            // A key that was never set reads back as null instead of throwing.
            Assert.Null(input.GetProperty(IUcfsProperty.KeyVin));
            IUcfsContent content = provider.ReadFrom(input);
            Assert.IsType<IRec09LastRecord>(content);
            Assert.Equal(41, ((IRec09Record)content).TimeStamp.Time);
            Assert.Equal(42, ((IRec09Record)provider.ReadFrom(input)).TimeStamp.Time);
            // After the two records, ReadFrom returns null, which is how the end of the contents
            // shows.
            Assert.Null(provider.ReadFrom(input));
            input.Close();

            input = container.OpenStream("?R/sys/recdata/f00_data.bin");
            Assert.Equal(data.Length, input.Length);
            MemoryStream copy = new MemoryStream();
            input.CopyTo(copy);
            input.Close();
            Assert.Equal(data, copy.ToArray());
            container.Close();
            container.Dispose();
        }

        [Fact]
        public void OpeningAFolderThatIsNoCardFailsAsANativeError()
        {
            // The folder is empty and unformatted here, so opening it as a container is expected
            // to fail through native code. A volume on a nonexistent subfolder is expected to fail
            // the same way.
            Assert.ThrowsAny<SEHException>(() => this.Factory().OpenContainer(CardUri(this.folder), false, null));
            Assert.ThrowsAny<SEHException>(() => this.Factory().OpenVolume(CardUri(Path.Combine(this.folder, "missing")), false, null));
        }

        [Fact]
        public void UnwrittenAndClearedCardStreamsReadEmpty()
        {
            IUcfsContainer container = this.FormatCard();
            IUcfsStream output = container.OpenStream("?W/sys/recdata/log.bin");
            output.Write(new byte[] { 1, 2, 3 }, 0, 3);
            output.Close();
            // ClearStream takes the bare path, without the "?W" prefix used by OpenStream.
            container.ClearStream("/sys/recdata/log.bin");

            IRec09ContentProvider provider = (IRec09ContentProvider)this.Factory().GetContentProvider("MeasurementConfig");
            // A cleared stream, a never-written raw stream and a never-written content stream must
            // all read as empty. Each has length 0, no property and no content.
            foreach (string stream in new[] { "?R/sys/recdata/log.bin", "?R/sys/recdata/f31_pre.bin", "?R#MeasurementConfig" })
            {
                IUcfsStream input = container.OpenStream(stream);
                Assert.Equal(0, input.Length);
                Assert.Null(input.GetProperty(IUcfsProperty.KeySequence));
                Assert.Null(provider.ReadFrom(input));
                input.Close();
            }
            container.Dispose();
        }

        [Theory]
        [InlineData("file:///{0}?W#MeasurementConfig", "file:///{0}?R#MeasurementConfig")]
        [InlineData("velmerix-ucfs:file:///{0}?W/sys/recdata/MeasurementConfig", "file:////{0}")]
        public void FileStreamsTakeTheUriFormsOfTheCallers(string write, string read)
        {
            // The file name contains a space so the escaping in the write URIs is exercised. On a
            // Unix host, for example, it becomes tmp/ucfs-…/MSR file.cxp.
            string file = Path.Combine(this.folder, "MSR file.cxp").Replace('\\', '/').TrimStart('/');
            IUcfsFactory factory = this.Factory();
            IRec09ContentProvider provider = (IRec09ContentProvider)factory.GetContentProvider("MeasurementConfig", false, null);

            // EscapeDataString turns the space into %20 and also escapes slashes to %2F. The
            // Replace restores the slashes, so the path stays hierarchical while the space stays
            // encoded. The read URIs use the raw path instead, and the second case uses four
            // slashes.
            IUcfsStream output = factory.OpenStream(new Uri(string.Format(write, Uri.EscapeDataString(file).Replace("%2F", "/"))), false, null);
            IUcfsWordProperty word = provider.CreateWordProperty();
            word.Key = IUcfsProperty.KeyVersion;
            word.Value = 256;
            output.SetProperty(word);
            IRec09LastRecord last = provider.CreateLastRecord();
            last.TimeStamp = Time(provider, 7);
            last.WriteTo(output);
            output.Close();

            IUcfsStream input = factory.OpenStream(new Uri(string.Format(read, file)), false, null);
            Assert.Equal(256, (input.GetProperty(IUcfsProperty.KeyVersion) as IUcfsWordProperty).Value);
            Assert.Equal(7, ((IRec09Record)provider.ReadFrom(input)).TimeStamp.Time);
            Assert.Null(provider.ReadFrom(input));
            input.Close();
        }

        [Fact]
        public void RecordsKeepACopyOfWhatIsSetAndHandOutTheStoredOne()
        {
            IRec09ContentProvider provider = (IRec09ContentProvider)this.Factory().GetContentProvider("MeasurementConfig");
            IRec09LastRecord first = provider.CreateLastRecord();
            IRec09LastRecord second = provider.CreateLastRecord();
            // The same time stamp object is changed between the two assignments, to show that each
            // record stored its own copy at the moment it was set.
            IUcfsTimeStamp ts = Time(provider, 1);
            first.TimeStamp = ts;
            ts.Time = 2;
            second.TimeStamp = ts;

            Assert.Equal(1, first.TimeStamp.Time);
            // The getter hands out the stored object itself, so changing it through the getter
            // sticks on that record only.
            first.TimeStamp.Time = 5;
            Assert.Equal(5, first.TimeStamp.Time);
            Assert.Equal(2, second.TimeStamp.Time);
        }

        [Theory]
        [InlineData("V0SSL", "MeasurementConfig")]
        [InlineData("V0000", "TransportConfig")]
        public void ContentProvidersNeedTheFormatsNameAndARegisteredWrapper(string format, string stream)
        {
            // Both pairs are expected to throw ArgumentException when the provider is requested,
            // not when the factory is looked up.
            Assert.Throws<ArgumentException>(() => this.registry.GetFactory(format).GetContentProvider(stream, false, null));
        }

        [Fact]
        public void UnknownFormatHasNoFactory()
        {
            // An unknown format yields a null factory rather than an exception, unlike the
            // provider lookups above.
            Assert.Null(this.registry.GetFactory("V9999"));
        }
    }
}
