using System;
using System.Collections.ObjectModel;

namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Xcp
{
  /// <summary>
  /// Only this type, directly or inside an IndexedMeasurement, is accepted as a signal by
  /// XcpEvChannel.
  /// </summary>
  public class XcpVariable : Measurement
  {
    public XcpVariable() { }

    public Byte BitOffset { get; set; }
    /// <summary>
    /// Default Event number of the signal. Value is not set when no event is associated to the signal.
    /// </summary>
    public UInt32? DefaultEvent { get; internal set; }

    /// <summary>
    /// Collection of Events associated to the signal so far.
    /// </summary>
    public Collection<UInt32> Events { get; internal set; }

    public UInt32 Number { get; set; }
    public Boolean Predefined { get; internal set; }
  }
}
