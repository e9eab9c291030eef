/*
 * Wraps a native CCP ECU record with the settings for one ECU. Flags, addresses, numbers and the
 * name are single typed fields read and written through Record.Get and Record.Set. The command
 * timeout and life-guarding rate go through the base time-interval helper. The CRO and DTO
 * identifiers go through the base CAN id helper, both keyed by property name.
 */
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace DE.Velmerix.Library.Ucfs.Rec09
{
  /// <summary>
  /// <c>implemented by</c> classes that parse .CCPECU nodes
  /// within an UCFS 2.2 document.
  /// </summary>
  public class IRec09CcpEcuRecord : IRec09ProtocolRecord
  {
    internal IRec09CcpEcuRecord(de.velmerix.lib.UCFS.Rec09Lib.IRec09Record record)
      : base(record)
    {
    }
    /// <summary>
    /// Boolean capability and behaviour options; each maps to its own field, and none is derived
    /// from another here.
    /// </summary>
    public bool ActiveAfterK15Off { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    public bool BigEndian { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    public bool DaqPerCycle { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    public bool LimitedElements { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    public bool NoStationId { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    public bool OdtAddressExtension { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    public bool OdtAddressingMode { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    public bool OdtConsistency { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    public bool ResumeSupported { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    public bool StatusCommands { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    public bool SyncStart { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    /// <summary>
    /// CcpAddress and CcpVersion are 16-bit unsigned fields, so values above 65535 must be
    /// truncated by a cast before they can be set.
    /// </summary>
    public ushort CcpAddress { get { return this.Record.Get<ushort>(); } set { this.Record.Set(value); } }
    public ushort CcpVersion { get { return this.Record.Get<ushort>(); } set { this.Record.Set(value); } }
    /// <summary>
    /// These numbers are stored as plain ints; no lookup or range check against other records
    /// happens here.
    /// </summary>
    public int CmdAssignment { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
    public int EcuNumber { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
    public int SeedAndKeyLibrary { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
    public int Source { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
    public int TriggerNumber { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
    /// <summary>
    /// CmdTimeout and LifeGuardingRate each map to their own native interval via CallerMemberName,
    /// and each read returns a new wrapper from GetOrAdd.
    /// </summary>
    public IRec09TimeInterval CmdTimeout { get { return this.GetTimeInterval(); } set { this.SetTimeInterval(value); } }
    public IRec09TimeInterval LifeGuardingRate { get { return this.GetTimeInterval(); } set { this.SetTimeInterval(value); } }
    /// <summary>
    /// Cro and Dto are separate CAN id fields keyed by property name; the DAQ record's Dto property
    /// is keyed the same way on its own record.
    /// </summary>
    public IRec09CanId Cro { get { return this.GetCanId(); } set { this.SetCanId(value); } }
    public IRec09CanId Dto { get { return this.GetCanId(); } set { this.SetCanId(value); } }
    public string Name { get { return this.Record.Get<string>(); } set { this.Record.Set(value); } }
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
      // Disposing true runs the private cleanup and then the base with true; otherwise only the
      // base is called.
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
