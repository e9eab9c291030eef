using System.Collections.Generic;

namespace DE.Velmerix.UniConf.Base.Model.Protocols.Diagnose.Obd2
{
  public class Obd2DiagDevice : DiagnoseDevice
  {
    protected Dictionary<int, Obd2DiagService> services;
    public Obd2DiagDevice()
      : base()
    {
      services = new Dictionary<int, Obd2DiagService>();
    }

    /// <summary>
    /// Hands out the live dictionary, so caller edits change this device.
    /// </summary>
    public Dictionary<int, Obd2DiagService> Services { get { return services; } }


    /// <summary>
    /// Gets the index of the device. If device has extended IDs, the best index is the index of
    /// the device. If device does not have extended IDs, it is the address, which is used as SA.
    /// </summary>
    /// <returns>Index of the device in the list of devices</returns>
    public int GetIndex()
    {
      // Throws InvalidCastException unless Source is an Obd2DiagStorage; a null Source fails on
      // the next line.
      Obd2DiagStorage obd2Storage = (Obd2DiagStorage)Source;
      if (obd2Storage.IP_ExtendedFrames)
      {
        // Yields -1 when this device is missing from the storage's list.
        return obd2Storage.Devices.IndexOf(this);
      }
      return (int)this.Address;
    }

  }
}
