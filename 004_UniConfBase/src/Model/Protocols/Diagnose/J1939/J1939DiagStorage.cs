/*
 * Turns a loaded diagnose definition into J1939 devices, parameter groups and signals. After the
 * base load, each ECU of each protocol client whose item holds parameter groups becomes a device;
 * ECUs with any other item type are skipped. Each group with a one to three byte PGN becomes a
 * series named after its hex PGN. Each signal of that group is linked both ways to the device and
 * to the group. Groups are also collected per ECU, so groups with no signals still end up in the
 * device's series.
 */
using System.Collections.Generic;
using System.Globalization;
using DE.Velmerix.UniConf.Base.Model.Functions;
using DE.Velmerix.UniConf.Model.Diagnose.Parser;




namespace DE.Velmerix.UniConf.Base.Model.Protocols.Diagnose.J1939
{
  public class J1939DiagStorage : DiagnoseStorage
  {
    protected override ProtocolType RequiredProtocolType
    {
      get { return ProtocolType.J1939; }
    }

    public override eDiagType DiagType
    {
      get { return eDiagType.J1939; }
    }

    /// <summary>
    /// Creates a device per ECU with a parameter group per PGN; the definition holds no bit layout,
    /// so the signals carry the SPN (as source descriptor), name and long name only.
    /// </summary>
    public override bool Load()
    {
      base.Load();

      foreach (var client in this.diagnoseDef.ProtocolClient)
      {
        foreach (var ecu in client.Ecu)
        {
          var groups = ecu.Item as DiagnoseDefProtocolClientEcuParameterGroups;
          if (groups == null)
          {
            continue;
          }

          var diagDevice = new J1939DiagDevice
          {
            Name = ecu.name,
            Source = this,
            Address = ecu.address
          };
          this.Devices.Add(diagDevice);

          var diagGroups = new List<J1939ParameterGroup>();
          foreach (var currGroup in groups.ParameterGroup)
          {
            // The PGN bytes are folded into an int below, so at most three bytes are accepted; a
            // missing or empty PGN produces no group.
            if (currGroup.pgn == null || currGroup.pgn.Length == 0 || currGroup.pgn.Length > 3)
            {
              continue;
            }

            var diagGroup = new J1939ParameterGroup();
            foreach (var b in currGroup.pgn)
            {
              // Bytes are read big-endian: the bytes 0x00, 0xFE, 0xCA give PGN 0xFECA, which the
              // name format below turns into "PGN_FECA".
              diagGroup.PGN = (diagGroup.PGN << 8) | b;
            }
            diagGroup.Name = string.Format(CultureInfo.InvariantCulture, "PGN_{0:X4}", diagGroup.PGN);
            diagGroup.DiagDevice = diagDevice;
            diagGroups.Add(diagGroup);

            foreach (var currSignal in currGroup.Signal)
            {
              var newSignal = new DiagnoseSignal
              {
                Name = currSignal.name ?? string.Empty,
                Comment = currSignal.longName ?? string.Empty,
                SourceDescriptor = currSignal.spn.ToString(CultureInfo.InvariantCulture)
              };

              diagDevice.AddSignal(newSignal);
              newSignal.MeasureDevice = diagDevice;
              diagGroup.AddSignal(newSignal);
              newSignal.AddSeries(diagGroup);
            }
          }

          // a group without signals is not found through the signals' series
          foreach (var diagGroup in diagGroups)
          {
            if (!diagDevice.Series.Contains(diagGroup))
            {
              diagDevice.Series.Add(diagGroup);
            }
          }
        }
      }

      return true;
    }
  }
}
