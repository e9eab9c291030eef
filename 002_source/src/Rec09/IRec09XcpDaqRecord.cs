/*
 * Wrapper for an XCP DAQ record. Most properties map one value of the underlying record each, and
 * the two CAN id properties go through the inherited GetCanId and SetCanId. SetPackedModeDetails
 * writes three packed-mode values under explicit names in one call, with eXcpPackedModeType and
 * eXcpTimestampMode supplying its enum arguments. Values reach the record without range checks.
 */
using DE.Velmerix.Library.Ucfs;

namespace DE.Velmerix.Library.Ucfs.Rec09
{
    public class IRec09XcpDaqRecord : IRec09ProtocolRecord
    {
        internal IRec09XcpDaqRecord(de.velmerix.lib.UCFS.Rec09Lib.IRec09Record record)
            : base(record)
        {
        }
        /// <summary>
        /// Type, unit, direction and mode fields are plain ints rather than enums, so the class
        /// accepts any int for them.
        /// </summary>
        public int DaqListType { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
        public int DtoAssigment { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
        public int EventChannelConsistency { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
        public int EventChannelType { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
        public int EventTimeCycle { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
        public int EventTimeUnit { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
        public int TimestampSize { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
        public int TimestampUnit { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
        public int TransferDirection { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
        public int TransferMode { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
        public bool DefaultDaqCanId { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
        public bool EventFixed { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
        public bool IdFieldDisabled { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
        /// <summary>
        /// PackedMode is a separate boolean from the details written by SetPackedModeDetails; the
        /// class does not change one when the other changes.
        /// </summary>
        public bool PackedMode { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
        public bool Predefined { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
        public bool TimestampEnabled { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
        public bool TimestampFixed { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
        public bool UseResume { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
        public bool Used { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
        public bool VariableDaqCanId { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
        /// <summary>
        /// DtoIdentifier and ProtocolMessage are IRec09CanId values, such as those made by
        /// IRec09ContentProvider.CreateCanId. They are read and written through the inherited
        /// GetCanId and SetCanId rather than Record.Get.
        /// </summary>
        public IRec09CanId DtoIdentifier { get { return this.GetCanId(); } set { this.SetCanId(value); } }
        public IRec09CanId ProtocolMessage { get { return this.GetCanId(); } set { this.SetCanId(value); } }
        /// <summary>
        /// EventChannel, OdtSize, Prescaler, Priority and Size are bytes and so range from 0 to
        /// 255.
        /// </summary>
        public byte EventChannel { get { return this.Record.Get<byte>(); } set { this.Record.Set(value); } }
        public byte OdtSize { get { return this.Record.Get<byte>(); } set { this.Record.Set(value); } }
        public byte Prescaler { get { return this.Record.Get<byte>(); } set { this.Record.Set(value); } }
        public byte Priority { get { return this.Record.Get<byte>(); } set { this.Record.Set(value); } }
        public byte Size { get { return this.Record.Get<byte>(); } set { this.Record.Set(value); } }
        public string Name { get { return this.Record.Get<string>(); } set { this.Record.Set(value); } }
        public uint Number { get { return this.Record.Get<uint>(); } set { this.Record.Set(value); } }
        /// <summary>
        /// Stores the packed-mode type, timestamp mode and sample count under PackedModeType,
        /// PackedTimestampMode and PackedSampleCount, in that order. For example,
        /// SetPackedModeDetails(eXcpPackedModeType.PmEvent, eXcpTimestampMode.TsmFirst, 4) stores
        /// PmEvent (2), TsmFirst (1) and 4. sampleCount is not checked, so zero or negative counts
        /// go through unchanged. A Set that throws leaves the earlier values written. This class
        /// has no matching read properties.
        /// </summary>
        public void SetPackedModeDetails(eXcpPackedModeType type, eXcpTimestampMode timestampMode, int sampleCount)
        {
            this.Record.Set(type, "PackedModeType");
            this.Record.Set(timestampMode, "PackedTimestampMode");
            this.Record.Set(sampleCount, "PackedSampleCount");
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
