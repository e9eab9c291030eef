/*
 * An OBD2 parameter series with a PID, length and single-request flag, tied to its service.
 */
using System;
using DE.Velmerix.UniConf.Base.Model.Functions;




namespace DE.Velmerix.UniConf.Base.Model.Protocols.Diagnose.Obd2
{
  public class Obd2Parameter : DiagnoseSeries
  {
    public int PID { get; set; }
    public int Length { get; set; }
    public Obd2DiagService Service { get; set; }
    public override int CompareTo(object obj)
    {
      int result = base.CompareTo(obj);
      if (result != 0)
      {
        return result;
      }
      Obd2Parameter castObj = (Obd2Parameter)obj;

      // Ties from the base comparison sort by service SID, then by PID; both parameters need a
      // Service set, and obj must be an Obd2Parameter.
      if (this.Service.SID != castObj.Service.SID)
      {
        return this.Service.SID.CompareTo(castObj.Service.SID);
      }

      return this.PID.CompareTo(castObj.PID);
    }


    public bool SingleRequest { get; set; }

    public override eDiagType DiagType
    {
      get
      {
        return eDiagType.OBD2;
      }
    }

  }
}
