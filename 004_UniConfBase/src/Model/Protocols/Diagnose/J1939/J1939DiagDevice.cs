/*
 * A J1939 diagnose device that adds nothing to its base.
 */
namespace DE.Velmerix.UniConf.Base.Model.Protocols.Diagnose.J1939
{
  public class J1939DiagDevice : DiagnoseDevice
  {
    public J1939DiagDevice() : base()
		{
      
		}
  }
}
