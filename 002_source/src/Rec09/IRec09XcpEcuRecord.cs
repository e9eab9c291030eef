/*
 * Wraps a native XCP ECU record holding the connection and DAQ settings for one ECU. Dozens of
 * flags, byte, int and uint settings each map to one field through Record.Get and Record.Set,
 * keyed by the calling property. Slave id and timeouts are written through setters that take
 * explicit field names. The wrapper keeps no state, so every read goes back to the native record.
 */
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace DE.Velmerix.Library.Ucfs.Rec09
{
  /// <summary>
  /// <c>implemented by</c> classes that parse .XCPECU nodes
  /// within an UCFS 2.2 document.
  /// </summary>
  public class IRec09XcpEcuRecord : IRec09ProtocolRecord
  {
    internal IRec09XcpEcuRecord(de.velmerix.lib.UCFS.Rec09Lib.IRec09Record record)
      : base(record)
    {
    }
    /// <summary>
    /// Boolean capability and behaviour options; each maps to its own field, and none is computed
    /// from another here.
    /// </summary>
    public bool ActiveAfterIgnitionOff { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    public bool DynamicDaqConfig { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    public bool MaxDlcRequired { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    public bool MaxDlcSpecific { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    public bool MeasurementSplitAllowed { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    public bool PidOffSupported { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    public bool PrescalerSupported { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    public bool ReadDaqProcessorInfo { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    public bool ReadDaqResolutionInfo { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    public bool ReadStationIdentification { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    public bool ResumeSupported { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    public bool SaveDaqConfig { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    public bool SaveDaqConfigUseResume { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    /// <summary>
    /// Property names such as StumulationSupported are used as spelled, and they double as the
    /// field key when the record resolves the field.
    /// </summary>
    public bool StumulationSupported { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    public bool TimestampSupported { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    public bool UseResume { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    public bool WriteDaqMultiple { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    /// <summary>
    /// AddressGranularity and OverloadIndicationType are byte fields, so larger values need a
    /// truncating cast before they can be set.
    /// </summary>
    public byte AddressGranularity { get { return this.Record.Get<byte>(); } set { this.Record.Set(value); } }
    public byte OverloadIndicationType { get { return this.Record.Get<byte>(); } set { this.Record.Set(value); } }
    /// <summary>
    /// Signed int settings stored as given with no range check here.
    /// </summary>
    public int AdressExtensionType { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
    public int ConfigId { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
    public int ConnectionMode { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
    public int EcuAssignment { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
    public int EndlessRetries { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
    public int FieldIdentificationType { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
    /// <summary>
    /// LifeGuardingRate is a plain int on this record, while the CCP ECU record holds a
    /// time-interval field of the same name.
    /// </summary>
    public int LifeGuardingRate { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
    public int MaxCto { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
    public int MaxDto { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
    public int MaxOdtEntrySize { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
    public int OdtGranularity { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
    public int OdtOptimisationType { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
    public int PacketAlignment { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
    public int SeedKeyDll { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
    public int SpecificMaxDlc { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
    public int TransportLayer { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
    public int Trigger { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
    /// <summary>
    /// Unsigned 32-bit identifiers and option words, passed through unchanged.
    /// </summary>
    public uint ClusterIdentifier { get { return this.Record.Get<uint>(); } set { this.Record.Set(value); } }
    public uint Master { get { return this.Record.Get<uint>(); } set { this.Record.Set(value); } }
    public uint MasterOptions { get { return this.Record.Get<uint>(); } set { this.Record.Set(value); } }
    /// <summary>
    /// Number is a uint here, while most other records in this namespace use an int field of that
    /// name.
    /// </summary>
    public uint Number { get { return this.Record.Get<uint>(); } set { this.Record.Set(value); } }
    public uint Slave { get { return this.Record.Get<uint>(); } set { this.Record.Set(value); } }
    public uint SlaveOptions { get { return this.Record.Get<uint>(); } set { this.Record.Set(value); } }
    /// <summary>
    /// Gets or sets the sync state of the DAQ start (an eXcpStartDaqSyncState value).
    /// </summary>
    public int DaqStartSyncState { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
    public string Name { get { return this.Record.Get<string>(); } set { this.Record.Set(value); } }
    /// <summary>
    /// TimeCorrelationMode is read and written as the eTimeCorrelationMode enum type.
    /// </summary>
    public eTimeCorrelationMode TimeCorrelationMode { get { return this.Record.Get<eTimeCorrelationMode>(); } set { this.Record.Set(value); } }
    /// <summary>
    /// Writes the id type under "SlaveIdType" and the 16-bit id under "SlaveId" in one call.
    /// </summary>
    public void SetSlaveIdType(byte idType, ushort id)
    {
      this.Record.Set(idType, "SlaveIdType");
      this.Record.Set(id, "SlaveId");
    }
    /// <summary>
    /// Stores the whole short array under "Timeouts" as given, with no length check; there is no
    /// matching getter on this class.
    /// </summary>
    public void SetTimeouts(short[] timeouts)
    {
      this.Record.Set(timeouts, "Timeouts");
    }
    private void __CleanupPrivate()
    {
    }
    /// <param name="A_0">
    /// <c>containing</c> <c>mscorlib</c>.<c>bool</c>
    ///   *Unknown*
    /// </param>
    /// <returns>
    /// <c>mscorlib</c>.<c>void</c>
    /// </returns>
    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
    {
      // The disposing path runs the private cleanup and then calls the base with true in finally;
      // false only forwards to the base.
      if (A_0)
      {
        try
        {
          __CleanupPrivate();
        }
        finally
        {
          base.Dispose(true );
        }
      }
      else
      {
        base.Dispose(false);
      }
    }
  }
}
