using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using std;

namespace DE.Velmerix.Library.Ucfs.Rec09
{
  /// <summary>
  /// <c>implemented by</c> any class that can parse an UCFS 2.2
  /// document node.
  /// </summary>
  public class IRec09Record : IUcfsContent
  {
    internal IRec09Record(de.velmerix.lib.UCFS.Rec09Lib.IRec09Record record)
      : base(record)
    {
    }
    /// <summary>
    /// Gets the native record; the record members get and set its fields.
    /// </summary>
    internal de.velmerix.lib.UCFS.Rec09Lib.IRec09Record Record
    {
      get
      {
        // The cast throws InvalidCastException if Content holds any other type.
        return (de.velmerix.lib.UCFS.Rec09Lib.IRec09Record)this.Content;
      }
    }
    /// <summary>
    /// Gets or sets the time stamp of the record (set as a copy).
    /// </summary>
    public IUcfsTimeStamp TimeStamp
    {
      get
      {
        de.velmerix.lib.UCFS.IUCFSTimestamp timeStamp = this.Record.TimeStamp;
        // Each read wraps the native stamp in a new IUcfsTimeStamp, and null stays null.
        return (timeStamp != null) ? new IUcfsTimeStamp(timeStamp) : null;
      }
      set
      {
        // A null value is passed on as null rather than dereferenced.
        this.Record.TimeStamp = (value != null) ? value.TimeStamp : null;
      }
    }
    /// <summary>
    /// Gets the lowest firmware version that reads the record.
    /// </summary>
    public int MinFWVersion
    {
      get
      {
        return this.Record.MinFWVersion;
      }
    }
    /// <summary>
    /// <c>hide</c> Gets the CAN id field of the name, live: changes to it change the record (a new one when unset).
    /// </summary>
    internal IRec09CanId GetCanId([CallerMemberName] string name = null)
    {
      // CallerMemberName fills name with the calling property's name, so the property name is the
      // field key. Reading an unset field adds it, so a get also changes the record.
      return new IRec09CanId(this.Record.GetOrAdd(() => new de.velmerix.lib.UCFS.Rec09Lib.IRec09CANID(), name));
    }
    /// <summary>
    /// <c>hide</c> Sets the CAN id field of the name to a copy of the value.
    /// </summary>
    internal void SetCanId(IRec09CanId value, [CallerMemberName] string name = null)
    {
      // A null value throws NullReferenceException here, unlike SetTimeStamp, which passes null
      // on.
      this.Record.Set(value.Impl, name);
    }
    /// <summary>
    /// <c>hide</c> Gets the time interval field of the name, live: changes to it change the record (a new one when unset).
    /// </summary>
    internal IRec09TimeInterval GetTimeInterval([CallerMemberName] string name = null)
    {
      return new IRec09TimeInterval(this.Record.GetOrAdd(() => new de.velmerix.lib.UCFS.Rec09Lib.IRec09TimeInterval(), name));
    }
    /// <summary>
    /// <c>hide</c> Sets the time interval field of the name to a copy of the value.
    /// </summary>
    internal void SetTimeInterval(IRec09TimeInterval value, [CallerMemberName] string name = null)
    {
      this.Record.Set(value.TimeInterval, name);
    }
    /// <summary>
    /// <c>hide</c> Gets the time stamp field of the name, live (null when unset).
    /// </summary>
    internal IUcfsTimeStamp GetTimeStamp([CallerMemberName] string name = null)
    {
      de.velmerix.lib.UCFS.IUCFSTimestamp timeStamp = this.Record.Get<de.velmerix.lib.UCFS.IUCFSTimestamp>(name);
      return (timeStamp != null) ? new IUcfsTimeStamp(timeStamp) : null;
    }
    /// <summary>
    /// <c>hide</c> Sets the time stamp field of the name to a copy of the value.
    /// </summary>
    internal void SetTimeStamp(IUcfsTimeStamp value, [CallerMemberName] string name = null)
    {
      this.Record.Set((value != null) ? value.TimeStamp : null, name);
    }
    /// <summary>
    /// <c>hide</c> Gets the signal type field of the name as its wrapper class, live: changes to it change the
    /// record (null when unset).
    /// </summary>
    internal T GetSignalType<T>([CallerMemberName] string name = null) where T : IRec09SignalType
    {
      // The namespace of T goes to Wrap along with the native value. The name again comes from the
      // calling property.
      return UcfsWrapper.Wrap<T>(typeof(T).Namespace, this.Record.Get<de.velmerix.lib.UCFS.Rec09Lib.IRec09SignalType>(name));
    }
    /// <summary>
    /// <c>hide</c> Sets the signal type field of the name to a copy of the value.
    /// </summary>
    internal void SetSignalType(IRec09SignalType value, [CallerMemberName] string name = null)
    {
      // As with SetCanId, a null value throws NullReferenceException.
      this.Record.Set(value.Impl, name);
    }
    private void __CleanupPrivate()
    {
    }
    /// <summary>
    /// <c>hide</c> Copies an array into a native array of USHORT
    /// </summary>
    /// <param name="arr">
    /// <c>containing</c> <c>UcfsClr</c>.IRec09Record.ArrToNat.arr
    ///   Array to copy from
    /// </param>
    /// <param name="nat">
    /// <c>containing</c> <c>UcfsClr</c>.IRec09Record.ArrToNat.nat
    ///   Pointer to array to copy to
    /// </param>
    /// <param name="len">
    /// <c>containing</c> <c>UcfsClr</c>.IRec09Record.ArrToNat.len
    ///   Length of arr and nat
    /// </param>
    /// <returns>
    /// <c>UcfsClr</c>.<c>void</c>
    /// </returns>
    protected unsafe void ArrToNat(ushort[] arr, ushort* nat, int len)
    {
      // arr must hold at least len items, or an IndexOutOfRangeException is thrown after the
      // earlier items are copied. nat is not bounds-checked, so it must have room for len values.
      // Offsets are in bytes: item 3 lands at byte 6. A len of zero or less copies nothing.
      for (int i = 0; i < len; i++)
      {
        *(ushort*)(i * 2 + (byte*)nat) = arr[i];
      }
    }
    /// <summary>
    /// <c>hide</c> Copies an array into a native array of BYTE
    /// </summary>
    /// <param name="arr">
    /// <c>containing</c> <c>UcfsClr</c>.IRec09Record.ArrToNat.arr
    ///   Array to copy from
    /// </param>
    /// <param name="nat">
    /// <c>containing</c> <c>UcfsClr</c>.IRec09Record.ArrToNat.nat
    ///   Pointer to array to copy to
    /// </param>
    /// <param name="len">
    /// <c>containing</c> <c>UcfsClr</c>.IRec09Record.ArrToNat.len
    ///   Length of arr and nat
    /// </param>
    /// <returns>
    /// <c>UcfsClr</c>.<c>void</c>
    /// </returns>
    protected unsafe void ArrToNat(byte[] arr, byte* nat, int len)
    {
      // Same rules as the ushort overload, with one byte per item.
      for (int i = 0; i < len; i++)
      {
        *(byte*)(i + nat) = arr[i];
      }
    }
    /// <summary>
    /// <c>hide</c> Copies a native array of USHORT into an array
    /// </summary>
    /// <param name="nat">
    /// <c>containing</c> <c>UcfsClr</c>.IRec09Record.NatToArr.nat
    ///   Srray to copy from
    /// </param>
    /// <param name="arr">
    /// <c>containing</c> <c>UcfsClr</c>.IRec09Record.NatToArr.arr
    ///   Pointer to array to copy to
    /// </param>
    /// <param name="len">
    /// <c>containing</c> <c>UcfsClr</c>.IRec09Record.NatToArr.len
    ///   Length of arr and nat
    /// </param>
    /// <returns>
    /// <c>UcfsClr</c>.<c>void</c>
    /// </returns>
    protected unsafe void NatToArr(ushort* nat, ushort[] arr, int len)
    {
      // arr must hold len items. Item i comes from byte offset i * 2, so item 4 is read from byte
      // 8.
      for (int i = 0; i < len; i++)
      {
        arr[i] = *(ushort*)(i * 2 + (byte*)nat);
      }
    }
    /// <summary>
    /// <c>hide</c> Copies a native array of BYTE into an array
    /// </summary>
    /// <param name="nat">
    /// <c>containing</c> <c>UcfsClr</c>.IRec09Record.NatToArr.nat
    ///   Srray to copy from
    /// </param>
    /// <param name="arr">
    /// <c>containing</c> <c>UcfsClr</c>.IRec09Record.NatToArr.arr
    ///   Pointer to array to copy to
    /// </param>
    /// <param name="len">
    /// <c>containing</c> <c>UcfsClr</c>.IRec09Record.NatToArr.len
    ///   Length of arr and nat
    /// </param>
    /// <returns>
    /// <c>UcfsClr</c>.<c>void</c>
    /// </returns>
    protected unsafe void NatToArr(byte* nat, byte[] arr, int len)
    {
      // Same rules as the ushort overload, with one byte per item.
      for (int i = 0; i < len; i++)
      {
        arr[i] = *(byte*)(i + nat);
      }
    }
    /// <param name="A_0">
    /// <c>containing</c> <c>UcfsClr</c>.<c>bool</c>
    ///   *Unknown*
    /// </param>
    /// <returns>
    /// <c>UcfsClr</c>.<c>void</c>
    /// </returns>
    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
    {
      if (A_0)
      {
        // base.Dispose runs in finally, so the base is released even if the cleanup throws.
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
