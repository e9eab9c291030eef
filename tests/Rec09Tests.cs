/*
 * Round-trips measurement configuration records through a file-backed UCFS stream, and checks how
 * a J1939 transport range reports its value and mask. Each test instance gets its own temporary
 * folder and a registry with the content provider registered in it. Dispose releases the registry
 * and deletes the folder. Records come from the provider and are written in order to a stream
 * opened with mode W. They are then read back in the same order with mode R, where ReadFrom yields
 * one wrapper of the written type per record and null after the last one.
 */
using System;
using System.IO;
using DE.Velmerix.Library.Ucfs;
using DE.Velmerix.Library.Ucfs.Rec09;
using Xunit;

namespace Tests
{
    public class Rec09Tests : IDisposable
    {
        private readonly string folder;
        private readonly UcfsRegistry registry;

        public Rec09Tests()
        {
            // The random suffix keeps parallel test instances from sharing one folder.
            this.folder = Path.Combine(Path.GetTempPath(), "rec09-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(this.folder);
            this.registry = new UcfsRegistry();
            IRec09ContentProvider.Register(this.registry);
        }

        public void Dispose()
        {
            this.registry.Dispose();
            Directory.Delete(this.folder, true);
        }

        private IRec09ContentProvider Provider()
        {
            // The provider is reached through the factory "V0000" and the content name
            // "MeasurementConfig", the same content that the stream URI names in its fragment.
            return (IRec09ContentProvider)this.registry.GetFactory("V0000").GetContentProvider("MeasurementConfig");
        }

        private IUcfsStream Open(string mode)
        {
            string file = Path.Combine(this.folder, "config.cxp").Replace('\\', '/').TrimStart('/');
            // The query carries the mode (W to write, R to read) and the fragment names the
            // content. Both modes use the same file, so a read sees what the last write left.
            return this.registry.GetFactory("V0000").OpenStream(new Uri("file:///" + file + "?" + mode + "#MeasurementConfig"), false, null);
        }

        [Fact]
        public void RecordsWrittenToAStreamReadBackAsTheirWrapperClassesWithTheirValues()
        {
            IRec09ContentProvider provider = this.Provider();
            Guid uuid = Guid.NewGuid();

            IRec09MasterRecord master = provider.CreateMasterRecord();
            master.DeviceType = IRec09DeviceType.UniCan3;
            master.FirmwareVersion = IRec09FirmwareVersion.Release4_2_0;
            master.AlarmDays = WeekDays.Monday | WeekDays.Friday;
            master.Uuid = uuid;
            IRec09TimeInterval interval = provider.CreateTimeInterval();
            // The same interval object is set to 30000 and assigned, then set to 500 and assigned
            // again. The read-back values of 30000 and 500 require each assignment to keep the
            // value the interval had at that moment.
            interval.Interval = 30000;
            master.HoldTime = interval;
            interval.Interval = 500;
            master.StartDelay = interval;
            IUcfsTimeStamp ts = provider.CreateTimeStamp();
            ts.Time = 1700000000000001;
            master.TimeStamp = ts;

            IRec09CanBusIfRecord can = provider.CreateCanBusIfExtRecord();
            can.PortNumber = 2;
            can.SetDriverBitrate(500000, 80, 1);
            ((IRec09CanBusIfExtRecord)can).SetDriverBitrateFd(2000000, 70);
            can.ListenOnly = true;

            IRec09CcpEcuRecord ecu = provider.CreateCcpEcuRecord();
            IRec09CanId canId = provider.CreateCanId();
            canId.Id = 0x7E0;
            ecu.Cro = canId;
            // As with the interval, the one CAN id object is reused, and the asserts expect 0x7E0
            // for Cro and 0x7E8 for Dto.
            canId.Id = 0x7E8;
            ecu.Dto = canId;
            ecu.Name = "ECU";

            IRec09CcpDaqRecord daq = provider.CreateCcpDaqRecord();
            daq.Dto.Id = 0x100;

            IRec09GroupRecord group = provider.CreateGroupRecord();
            group.GroupType = eGroupType.SingleShot;
            group.Name = "Shots";
            group.Number = 16;
            group.SetMaxSize(true, 4096);

            IRec09SignalRecord signal = provider.CreateSignalRecord();
            IRec09BitFieldSignalType type = provider.CreateBitFieldSignalType();
            type.Size = 12;
            signal.SignalType = type;
            // Changing the type after the assignment must not reach the signal, since 12 is read
            // back. The offset set through signal.SignalType does reach it and reads back as 20.
            type.Size = 99;
            signal.SignalType.Offset = 20;
            signal.SourceType = IRec09SourceType.Pdu;

            IUcfsStream output = this.Open("W");
            foreach (IRec09Record record in new IRec09Record[] { master, can, ecu, daq, group, signal })
            {
                record.WriteTo(output);
            }
            // Closing ends the written data, so the reader afterwards finds all six records.
            output.Close();

            IUcfsStream input = this.Open("R");
            IRec09MasterRecord master2 = Assert.IsType<IRec09MasterRecord>(provider.ReadFrom(input));
            // The record built with CreateCanBusIfExtRecord reads back as the extended type, which
            // carries the FD bit rate set through the cast.
            IRec09CanBusIfExtRecord can2 = Assert.IsType<IRec09CanBusIfExtRecord>(provider.ReadFrom(input));
            IRec09CcpEcuRecord ecu2 = Assert.IsType<IRec09CcpEcuRecord>(provider.ReadFrom(input));
            IRec09CcpDaqRecord daq2 = Assert.IsType<IRec09CcpDaqRecord>(provider.ReadFrom(input));
            IRec09GroupRecord group2 = Assert.IsType<IRec09GroupRecord>(provider.ReadFrom(input));
            IRec09SignalRecord signal2 = Assert.IsType<IRec09SignalRecord>(provider.ReadFrom(input));
            // After the six records, ReadFrom returns null rather than throwing.
            Assert.Null(provider.ReadFrom(input));
            input.Close();

            // The enums are compared as numbers here, which pins the values stored in the file: 3
            // for UniCan3 and 0x442 for Release4_2_0.
            Assert.Equal(3, (int)master2.DeviceType);
            Assert.Equal(0x442, (int)master2.FirmwareVersion);
            Assert.Equal(WeekDays.Monday | WeekDays.Friday, master2.AlarmDays);
            Assert.Equal(uuid, master2.Uuid);
            Assert.Equal(30000, master2.HoldTime.Interval);
            Assert.Equal(500, master2.StartDelay.Interval);
            // RunTimeK15 was never set and reads back as an interval of 0; ReceiveEcho likewise
            // stays false.
            Assert.Equal(0, master2.RunTimeK15.Interval);
            Assert.Equal(1700000000000001, master2.TimeStamp.Time);
            // A record read back points to the provider instance that read it.
            Assert.Same(provider, master2.Provider);

            Assert.Equal(2, can2.PortNumber);
            Assert.True(can2.ListenOnly);
            Assert.False(can2.ReceiveEcho);

            Assert.Equal(0x7E0u, ecu2.Cro.Id);
            Assert.Equal(0x7E8u, ecu2.Dto.Id);
            Assert.Equal("ECU", ecu2.Name);
            Assert.Equal(0x100u, daq2.Dto.Id);

            Assert.Equal(eGroupType.SingleShot, group2.GroupType);
            Assert.Equal("Shots", group2.Name);
            Assert.Equal(16, group2.Number);

            IRec09BitFieldSignalType type2 = Assert.IsType<IRec09BitFieldSignalType>(signal2.SignalType);
            Assert.Equal(12, type2.Size);
            Assert.Equal(20, type2.Offset);
            Assert.Equal(IRec09SourceType.Pdu, signal2.SourceType);
        }

        [Fact]
        public void TransportRangeReadsAsItsFirstAndLastIdentifierUnlessItIsAMaskValuePair()
        {
            IRec09J1939TPRangeRecord range = this.Provider().CreateJ1939TPRangeRecord();
            range.SetPG(0xFECA, 0xFEE0);
            range.SetSA(0x10, 0x20);
            range.SetDA(0xCA, 0xE0);
            Assert.False(range.MaskValue);
            // Without a mask-value pair, Value holds the first identifier and Mask the last, each
            // built as PG shifted left by 8 plus SA: 0xFECA << 8 | 0x10 = 0xFECA10 and 0xFEE0 << 8
            // | 0x20 = 0xFEE020. The DA range is set but appears in neither.
            Assert.Equal(0xFECA10, range.Value);
            Assert.Equal(0xFEE020, range.Mask);

            // SetMaskValue takes the mask first and the value second and switches MaskValue on, so
            // Mask and Value then hold exactly the given numbers.
            range.SetMaskValue(0x3FFFF00, 0xFECA00);
            Assert.True(range.MaskValue);
            Assert.Equal(0x3FFFF00, range.Mask);
            Assert.Equal(0xFECA00, range.Value);
        }
    }
}
