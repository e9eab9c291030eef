using System;
using DE.Velmerix.Library.Ucfs;

namespace DE.Velmerix.Library.Ucfs.Rec09
{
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

    public enum eTimeCorrelationMode
    {
        TcmOff,
        TcmLegacy,
        TcmAdvanced,
    }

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
    }

    public enum eGroupType
    {
        GTpLegacy,
        GTpRasterChannel,
        GTpEventChannel,
        GTpMessage,
        GTpOutput
    }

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
    }

    public enum IRec09TATimeUnit
    {
        UnitSeconds = 0,
        UnitMicroSeconds = 1,
        UnitBCD = 2,
    }

    public enum IRec09TATimeEmitter
    {
        EmitterUser = 0,
        EmitterNTP = 1,
        EmitterGPS = 2,
        EmitterCAN = 3,
        EmitterSignal = 4,
    }

    public enum IRec09TATimeFormat
    {
        FormatFirmware = 0,
        FormatBauer = 1,
    }

    public enum eXcpPackedModeType
    {
        PmNone,
        PmElement,
        PmEvent,
    }

    public enum eXcpTimestampMode
    {
        TsmLast,
        TsmFirst,
    }

    public enum eXcpStartDaqSyncState
    {
        SdssAny,
        SdssSyntonized,
        SdssSynchronized,
    }

    public enum IRec09ObdFrameType
    {
        StandardFrame = 0,
        ExtendedFrame = 1,
        AutoFrame = 2,
    }

    public enum IRec09ObdEvaluationType
    {
        SystemMessage = 0,
        SingleShot = 1,
        EventLog = 2,
    }

    public enum IRec09SourceType
    {
        System,
        Can,
        Ccp,
        Xcp,
        J1939,
        Kwp2000,
        Odbii
    }

    public enum IRec09DeviceType
    {
        None = 0,
        UniCan2ProSsl = 1,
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
                return de.velmerix.lib.UCFS.Rec09Lib.IRec09ContentProvider.Name;
            }
        }

        internal de.velmerix.lib.UCFS.Rec09Lib.IRec09ContentProvider Rec09
        {
            get
            {
                return (de.velmerix.lib.UCFS.Rec09Lib.IRec09ContentProvider)this.ContentProvider;
            }
        }

        /// <summary>Creates the record of wrapper class T (the native record is named after it).</summary>
        internal T CreateRecord<T>() where T : IRec09Record
        {
            T record = UcfsWrapper.Wrap<T>(typeof(T).Namespace, this.Rec09.CreateRecord(typeof(T).Name));
            record.Provider = this;
            return record;
        }

        public IUcfsTimeStamp CreateTimeStamp()
        {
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

        public IRec09LastRecord CreateLastRecord()
        {
            return this.CreateRecord<IRec09LastRecord>();
        }

        private void __dtor()
        {
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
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
