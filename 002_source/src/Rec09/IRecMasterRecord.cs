/*
 * Wraps a native master record with device-wide settings. It holds alarm days, mode, time and
 * flags, six run and delay times, device type, firmware version, start-delay behaviour and a UUID.
 * Time spans use the base time-interval helper, the alarm time uses the time-stamp helper, and the
 * rest are single typed fields.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace DE.Velmerix.Library.Ucfs.Rec09
{
  /// <summary>
  /// <c>implemented by</c> classes that parse .MASTER nodes within
  /// an UCFS 2.2 document.
  /// </summary>
  public class IRec09MasterRecord : IRec09Record
  {
    internal IRec09MasterRecord(de.velmerix.lib.UCFS.Rec09Lib.IRec09Record record)
      : base(record)
    {
    }
    /// <summary>
    /// AlarmDays is read and written as the WeekDays type through the generic accessors.
    /// </summary>
    public WeekDays AlarmDays { get { return this.Record.Get<WeekDays>(); } set { this.Record.Set(value); } }
    /// <summary>
    /// Each of these six properties maps to its own native interval by property name; every read
    /// returns a new IRec09TimeInterval from GetOrAdd, and setting null throws.
    /// </summary>
    public IRec09TimeInterval AlarmHoldTime { get { return this.GetTimeInterval(); } set { this.SetTimeInterval(value); } }
    public IRec09TimeInterval EmergencyStartTimeout { get { return this.GetTimeInterval(); } set { this.SetTimeInterval(value); } }
    public IRec09TimeInterval HoldTime { get { return this.GetTimeInterval(); } set { this.SetTimeInterval(value); } }
    public IRec09TimeInterval RunTimeK15 { get { return this.GetTimeInterval(); } set { this.SetTimeInterval(value); } }
    public IRec09TimeInterval RunTimeWoC { get { return this.GetTimeInterval(); } set { this.SetTimeInterval(value); } }
    public IRec09TimeInterval StartDelay { get { return this.GetTimeInterval(); } set { this.SetTimeInterval(value); } }
    public bool AlarmInactive { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    public bool K30StartMeasurement { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    public bool NoMessageLost { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
    public byte AlarmMode { get { return this.Record.Get<byte>(); } set { this.Record.Set(value); } }
    /// <summary>
    /// Unlike the intervals, AlarmTime reads as null when the native field is null, and setting
    /// null stores null rather than throwing.
    /// </summary>
    public IUcfsTimeStamp AlarmTime { get { return this.GetTimeStamp(); } set { this.SetTimeStamp(value); } }
    /// <summary>
    /// DeviceType, FirmwareVersion and StartDelayBhvr are passed as their enum-like types straight
    /// to the record.
    /// </summary>
    public IRec09DeviceType DeviceType { get { return this.Record.Get<IRec09DeviceType>(); } set { this.Record.Set(value); } }
    public IRec09FirmwareVersion FirmwareVersion { get { return this.Record.Get<IRec09FirmwareVersion>(); } set { this.Record.Set(value); } }
    public IRec09StartDelayBhvr StartDelayBhvr { get { return this.Record.Get<IRec09StartDelayBhvr>(); } set { this.Record.Set(value); } }
    /// <summary>
    /// The UUID is stored and returned as a Guid value.
    /// </summary>
    public Guid Uuid { get { return this.Record.Get<Guid>(); } set { this.Record.Set(value); } }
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
      // True runs the private cleanup then the base with true; false skips straight to the base.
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
