/*
 * An OBD2 diagnose service with its SID, description and owning device, plus a parameter
 * dictionary keyed by PID that the constructor creates empty.
 */
using System.Collections.Generic;

namespace DE.Velmerix.UniConf.Base.Model.Protocols.Diagnose.Obd2
{
  public class Obd2DiagService : DiagnoseService
  {
    protected Dictionary<int, Obd2Parameter> parameters;
    public Obd2DiagService()
      : base()
    {
      parameters = new Dictionary<int, Obd2Parameter>();
    }

    public int SID { get; set; }
    public string Description { get; set; }
    public Dictionary<int, Obd2Parameter> Parameters { get { return parameters; } }
    public Obd2DiagDevice Device { get; set; }


  }
}
