/*
 * Defines the value enums used by Rec09 configuration records and the content provider that
 * creates those records. IRec09ContentProvider is registered with a UcfsRegistry under the native
 * provider's name. Each Create method then gets a new native object, either straight from the
 * native provider reached through Rec09 or through the inherited CreateContent, and returns it in
 * a managed wrapper type. Several enums hold alias members that share a value with another member.
 * For such values Enum.ToString may return either name, so compare by value, not by name text.
 */
using System;
using DE.Velmerix.Library.Ucfs;

namespace DE.Velmerix.Library.Ucfs.Rec09
{
    /// <summary>
    /// Each day owns one bit of the byte, so days combine with bitwise OR: Monday | Friday is 1 +
    /// 16 = 17, and all seven days give 127. None is 0, and HasFlag(WeekDays.None) is true for
    /// every value, so test for no days with == None.
    /// </summary>
    [Flags]
    public enum WeekDays : byte
    {
        None = 0,
        Monday = 1,
        Tuesday = 2,
        Wednesday = 4,
        Thursday = 8,
        Friday = 16,
        Saturday = 32,
        Sunday = 64,
    }

    /// <summary>
    /// Implicit values are 0, 1 and 2. Legacy and Extended equal TcmLegacy (1) and TcmAdvanced (2),
    /// so a switch cannot list both names of a pair as separate case labels.
    /// </summary>
    public enum eTimeCorrelationMode
    {
        TcmOff,
        TcmLegacy,
        TcmAdvanced,
        Legacy = TcmLegacy,
        Extended = TcmAdvanced,
    }

    /// <summary>
    /// Numeric values ascend in declaration order, aliases aside, so ordering comparisons follow
    /// the list. The Ecu and Release members up to Release1_1_2 reuse FWVersion values
    /// (Release1_1_2 is 0x326), and FWVersion0325 and FWVersion0330 have no alias. The members from
    /// Release2_0_0_Expired on carry values of their own. FWVersionUndefined (0x100) is a separate
    /// value from None (0).
    /// </summary>
    public enum IRec09FirmwareVersion
    {
        None = 0,
        FWVersionUndefined = 0x100,
        FWVersion0301 = 0x301,
        FWVersion0305 = 0x305,
        FWVersion0310 = 0x310,
        FWVersion0311 = 0x311,
        FWVersion0315 = 0x315,
        FWVersion0317 = 0x317,
        FWVersion0325 = 0x325,
        FWVersion0326 = 0x326,
        FWVersion0330 = 0x330,
        Ecu1_1_0 = FWVersion0301,
        Ecu2_0_0 = FWVersion0305,
        Ecu2_0_1 = FWVersion0310,
        Release1_0_0 = FWVersion0311,
        Release1_0_2 = FWVersion0315,
        Release1_1_0 = FWVersion0317,
        Release1_1_2 = FWVersion0326,
        Release2_0_0_Expired = 0x351,
        Release2_1_0 = 0x365,
        Release2_1_2 = 0x371,
        Release3_0_0 = 0x411,
        Release4_1_0 = 0x440,
        Release4_2_0 = 0x442,
        Release5_0_0 = 0x480,
    }

    /// <summary>
    /// Implicit values run from GTpLegacy (0) to SingleShot (5), so inserting a member before the
    /// end renumbers every later one.
    /// </summary>
    public enum eGroupType
    {
        GTpLegacy,
        GTpRasterChannel,
        GTpEventChannel,
        GTpMessage,
        GTpOutput,
        SingleShot,
    }

    /// <summary>
    /// Values are not sequential: related members share their upper 16 bits, 0x0002 for the Can,
    /// Asc and Gps interfaces and 0x000C for the three Ccp members, and the lower 16 bits number
    /// them 1 to 3. Measurement is 0, and InterfaceCan is the same value as CanInterface.
    /// </summary>
    public enum IRec09ReferenceType
    {
        Measurement = 0x00000000,
        Group = 0x00080000,
        Channel = 0x00050000,
        Signal = 0x00040000,
        Condition = 0x00060000,
        Trigger = 0x00070000,
        CanInterface = 0x00020001,
        AscInterface = 0x00020002,
        GpsInterface = 0x00020003,
        CcpEcu = 0x000C0001,
        CcpDaq = 0x000C0002,
        CcpElement = 0x000C0003,
        Library = 0x000B0001,
        InterfaceCan = CanInterface,
    }

    public enum IRec09TATimeUnit
    {
        UnitSeconds = 0,
        UnitMicroSeconds = 1,
        UnitBCD = 2,
    }

    /// <summary>
    /// Ntp is another name for EmitterNTP (1).
    /// </summary>
    public enum IRec09TATimeEmitter
    {
        EmitterUser = 0,
        EmitterNTP = 1,
        EmitterGPS = 2,
        EmitterCAN = 3,
        EmitterSignal = 4,
        Ntp = EmitterNTP,
    }

    public enum IRec09TATimeFormat
    {
        FormatFirmware = 0,
        FormatBauer = 1,
    }

    /// <summary>
    /// GroupedListAndEvent equals PmElement (1) and InterleavedListAndEvent equals PmEvent (2).
    /// IRec09XcpDaqRecord.SetPackedModeDetails stores one of these together with an
    /// eXcpTimestampMode.
    /// </summary>
    public enum eXcpPackedModeType
    {
        PmNone,
        PmElement,
        PmEvent,
        GroupedListAndEvent = PmElement,
        InterleavedListAndEvent = PmEvent,
    }

    /// <summary>
    /// RegularTimestamp equals TsmLast (0) and FirstSampleTimestamp equals TsmFirst (1), so the
    /// default value of this enum is TsmLast.
    /// </summary>
    public enum eXcpTimestampMode
    {
        TsmLast,
        TsmFirst,
        RegularTimestamp = TsmLast,
        FirstSampleTimestamp = TsmFirst,
    }

    public enum eXcpStartDaqSyncState
    {
        SdssAny,
        SdssSyntonized,
        SdssSynchronized,
    }

    /// <summary>
    /// Type of IRec09ObdClientRecord.FrameType. Normal and Extended alias the values 0 and 1, while
    /// AutoFrame (2) has a single name.
    /// </summary>
    public enum IRec09ObdFrameType
    {
        StandardFrame = 0,
        ExtendedFrame = 1,
        AutoFrame = 2,
        Normal = StandardFrame,
        Extended = ExtendedFrame,
    }

    /// <summary>
    /// Type of IRec09ObdParameterRecord.EvaluationType. GenericSignals and VehicleInfo alias
    /// SystemMessage (0) and SingleShot (1).
    /// </summary>
    public enum IRec09ObdEvaluationType
    {
        SystemMessage = 0,
        SingleShot = 1,
        EventLog = 2,
        GenericSignals = SystemMessage,
        VehicleInfo = SingleShot,
    }

    /// <summary>
    /// Implicit values run from 0 to 7 in declaration order, from System to Pdu, so reordering
    /// members changes their numbers.
    /// </summary>
    public enum IRec09SourceType
    {
        System,
        Can,
        Ccp,
        Xcp,
        J1939,
        Kwp2000,
        Odbii,
        Pdu,
    }

    /// <summary>
    /// UniCan equals None (0) and Ssl equals UniCan2ProSsl (1), so a UniCan value cannot be told
    /// apart from None. The value 2 has no name.
    /// </summary>
    public enum IRec09DeviceType
    {
        None = 0,
        UniCan2ProSsl = 1,
        UniCan = None,
        Ssl = UniCan2ProSsl,
        UniCan3 = 3,
    }

    public enum IRec09GpsProtocol
    {
        Rec09GpsNmea = 0,
    }

    public enum IRec09StartDelayBhvr
    {
        SdfNoMmK15Off = 0,
        SdfSkipSdK15Off = 1,
        SdfIgnoreK15Off = 2
    }

    public enum IRec09DigOutState
    {
        DigOutOff = 0,
        DigOutOn = 1,
    }

    /// <summary>
    /// This enum and the next two each name a single member, with fixed values 3, 1 and 0. Casting
    /// any other integer gives an unnamed value.
    /// </summary>
    public enum IRec09SendGroupType
    {
        StopLoggingInterruptible = 3,
    }

    public enum IRec09SendToDestination
    {
        CAN1 = 1,
    }

    public enum IRec09MessageType
    {
        Generic = 0,
    }

    /// <summary>
    /// Managed provider over the native Rec09Lib provider. Its constructor is internal, so code
    /// outside the assembly cannot create it directly; Register places the type in a registry
    /// instead.
    /// </summary>
    public class IRec09ContentProvider : IUcfsContentProvider
    {
        internal IRec09ContentProvider()
        {
        }

        /// <summary>Name the provider is registered under with the UcfsRegistry.</summary>
        public static string InterfaceName
        {
            get
            {
                // Taken from the native provider type, so the registration key matches the native
                // provider name.
                return de.velmerix.lib.UCFS.Rec09Lib.IRec09ContentProvider.Name;
            }
        }

        /// <summary>
        /// Registers the provider with the registry under InterfaceName, unless a provider is registered there already;
        /// the registry's factories then answer it for the measurement configuration.
        /// </summary>
        public static void Register(UcfsRegistry registry)
        {
            // Locking the registry makes the lookup and the registration one step for every caller
            // that also locks it, so two threads cannot both see no provider and both register.
            lock (registry)
            {
                // When a type is already registered under this name, the call does nothing, even
                // if that type differs from IRec09ContentProvider.
                if (registry.GetContentProviderType(InterfaceName) == null)
                {
                    registry.RegisterContentProvider(InterfaceName, typeof(IRec09ContentProvider));
                }
            }
        }

        /// <summary>
        /// Casts the inherited ContentProvider to the native type. A direct cast throws
        /// InvalidCastException if the object is of another type, and passes null through as null.
        /// </summary>
        internal de.velmerix.lib.UCFS.Rec09Lib.IRec09ContentProvider Rec09
        {
            get
            {
                return (de.velmerix.lib.UCFS.Rec09Lib.IRec09ContentProvider)this.ContentProvider;
            }
        }

        /// <summary>Creates the signal type of wrapper class T (the native signal type is named after it).</summary>
        internal T CreateSignalType<T>() where T : IRec09SignalType
        {
            // The native signal type is chosen by the wrapper's simple class name and wrapped with
            // its namespace. CreateFloatSignalType asks for "IRec09FloatSignalType" and wraps it
            // with "DE.Velmerix.Library.Ucfs.Rec09", so renaming or moving a wrapper class changes
            // what is requested.
            return UcfsWrapper.Wrap<T>(typeof(T).Namespace, this.Rec09.CreateSignalType(typeof(T).Name));
        }

        public IUcfsTimeStamp CreateTimeStamp()
        {
            // Timestamps, CAN ids and time intervals come straight from the native provider and
            // are wrapped by constructor, not through CreateContent.
            return new IUcfsTimeStamp(this.Rec09.CreateTimestamp());
        }

        public IRec09CanId CreateCanId()
        {
            return new IRec09CanId(this.Rec09.CreateCanId());
        }

        public IRec09TimeInterval CreateTimeInterval()
        {
            return new IRec09TimeInterval(this.Rec09.CreateTimeInterval());
        }

        public IRec09ArCanFrameRecord CreateArCanFrameRecord()
        {
            // Every Create...Record method passes only the wrapper type to the inherited
            // CreateContent, so a new record kind needs its wrapper class and one such method.
            return this.CreateContent<IRec09ArCanFrameRecord>();
        }

        public IRec09ArEthFrameRecord CreateArEthFrameRecord()
        {
            return this.CreateContent<IRec09ArEthFrameRecord>();
        }

        public IRec09ArModuleRecord CreateArModuleRecord()
        {
            return this.CreateContent<IRec09ArModuleRecord>();
        }

        public IRec09ArPduRecord CreateArPduRecord()
        {
            return this.CreateContent<IRec09ArPduRecord>();
        }

        public IRec09BinaryAttributeRecord CreateBinaryAttributeRecord()
        {
            return this.CreateContent<IRec09BinaryAttributeRecord>();
        }

        public IRec09CanBusIfRecord CreateCanBusIfRecord()
        {
            return this.CreateContent<IRec09CanBusIfRecord>();
        }

        public IRec09CanBusIfExtRecord CreateCanBusIfExtRecord()
        {
            return this.CreateContent<IRec09CanBusIfExtRecord>();
        }

        public IRec09CanSendElementRecord CreateCanSendElementRecord()
        {
            return this.CreateContent<IRec09CanSendElementRecord>();
        }

        public IRec09CanSendGroupRecord CreateCanSendGroupRecord()
        {
            return this.CreateContent<IRec09CanSendGroupRecord>();
        }

        public IRec09CanSendMessageRecord CreateCanSendMessageRecord()
        {
            return this.CreateContent<IRec09CanSendMessageRecord>();
        }

        public IRec09CcpDaqRecord CreateCcpDaqRecord()
        {
            return this.CreateContent<IRec09CcpDaqRecord>();
        }

        public IRec09CcpEcuRecord CreateCcpEcuRecord()
        {
            return this.CreateContent<IRec09CcpEcuRecord>();
        }

        public IRec09CcpElementRecord CreateCcpElementRecord()
        {
            return this.CreateContent<IRec09CcpElementRecord>();
        }

        public IRec09CcpUploadRecord CreateCcpUploadRecord()
        {
            return this.CreateContent<IRec09CcpUploadRecord>();
        }

        public IRec09ChannelRecord CreateChannelRecord()
        {
            return this.CreateContent<IRec09ChannelRecord>();
        }

        public IRec09ConditionRecord CreateConditionRecord()
        {
            return this.CreateContent<IRec09ConditionRecord>();
        }

        public IRec09DigOutIfRecord CreateDigOutIfRecord()
        {
            return this.CreateContent<IRec09DigOutIfRecord>();
        }

        public IRec09DtcRecord CreateDtcRecord()
        {
            return this.CreateContent<IRec09DtcRecord>();
        }

        public IRec09GpsIfRecord CreateGpsIfRecord()
        {
            return this.CreateContent<IRec09GpsIfRecord>();
        }

        public IRec09GroupRecord CreateGroupRecord()
        {
            return this.CreateContent<IRec09GroupRecord>();
        }

        public IRec09IdRangeRecord CreateIdRangeRecord()
        {
            return this.CreateContent<IRec09IdRangeRecord>();
        }

        public IRec09IntAttributeRecord CreateIntAttributeRecord()
        {
            return this.CreateContent<IRec09IntAttributeRecord>();
        }

        public IRec09J1939CARecord CreateJ1939CARecord()
        {
            return this.CreateContent<IRec09J1939CARecord>();
        }

        public IRec09J1939IdRangeRecord CreateJ1939IdRangeRecord()
        {
            return this.CreateContent<IRec09J1939IdRangeRecord>();
        }

        public IRec09J1939MaskValueRecord CreateJ1939MaskValueRecord()
        {
            return this.CreateContent<IRec09J1939MaskValueRecord>();
        }

        public IRec09J1939TPRangeRecord CreateJ1939TPRangeRecord()
        {
            return this.CreateContent<IRec09J1939TPRangeRecord>();
        }

        public IRec09LastRecord CreateLastRecord()
        {
            return this.CreateContent<IRec09LastRecord>();
        }

        public IRec09LastFWRecord CreateLastFWRecord()
        {
            return this.CreateContent<IRec09LastFWRecord>();
        }

        public IRec09LiveMonitorRecord CreateLiveMonitorRecord()
        {
            return this.CreateContent<IRec09LiveMonitorRecord>();
        }

        public IRec09MaskValueRecord CreateMaskValueRecord()
        {
            return this.CreateContent<IRec09MaskValueRecord>();
        }

        public IRec09MasterRecord CreateMasterRecord()
        {
            return this.CreateContent<IRec09MasterRecord>();
        }

        public IRec09ModemIfRecord CreateModemIfRecord()
        {
            return this.CreateContent<IRec09ModemIfRecord>();
        }

        public IRec09NetIfRecord CreateNetIfRecord()
        {
            return this.CreateContent<IRec09NetIfRecord>();
        }

        public IRec09ObdClientRecord CreateObdClientRecord()
        {
            return this.CreateContent<IRec09ObdClientRecord>();
        }

        public IRec09ObdParameterRecord CreateObdParameterRecord()
        {
            return this.CreateContent<IRec09ObdParameterRecord>();
        }

        public IRec09SeedKeyRecord CreateSeedKeyRecord()
        {
            return this.CreateContent<IRec09SeedKeyRecord>();
        }

        public IRec09SignalRecord CreateSignalRecord()
        {
            return this.CreateContent<IRec09SignalRecord>();
        }

        public IRec09SingleShotRecord CreateSingleShotRecord()
        {
            return this.CreateContent<IRec09SingleShotRecord>();
        }

        public IRec09SKBLibraryRecord CreateSKBLibraryRecord()
        {
            return this.CreateContent<IRec09SKBLibraryRecord>();
        }

        public IRec09StringAttributeRecord CreateStringAttributeRecord()
        {
            return this.CreateContent<IRec09StringAttributeRecord>();
        }

        public IRec09TimeAdjustmentRecord CreateTimeAdjustmentRecord()
        {
            return this.CreateContent<IRec09TimeAdjustmentRecord>();
        }

        public IRec09TriggerRecord CreateTriggerRecord()
        {
            return this.CreateContent<IRec09TriggerRecord>();
        }

        public IRec09XcpDaqRecord CreateXcpDaqRecord()
        {
            return this.CreateContent<IRec09XcpDaqRecord>();
        }

        public IRec09XcpEcuRecord CreateXcpEcuRecord()
        {
            return this.CreateContent<IRec09XcpEcuRecord>();
        }

        public IRec09XcpElementRecord CreateXcpElementRecord()
        {
            return this.CreateContent<IRec09XcpElementRecord>();
        }

        public IRec09BitFieldSignalType CreateBitFieldSignalType()
        {
            // The three signal-type factories go through CreateSignalType, so their wrapper class
            // names must match native signal type names.
            return this.CreateSignalType<IRec09BitFieldSignalType>();
        }

        public IRec09ByteFieldSignalType CreateByteFieldSignalType()
        {
            return this.CreateSignalType<IRec09ByteFieldSignalType>();
        }

        public IRec09FloatSignalType CreateFloatSignalType()
        {
            return this.CreateSignalType<IRec09FloatSignalType>();
        }

        private void __dtor()
        {
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // When disposing, __dtor runs first, and base.Dispose(true) sits in finally so the
            // base cleanup still happens if __dtor throws. With disposing false, only the base is
            // called.
            if (disposing)
            {
                try
                {
                    this.__dtor();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }
    }
}
