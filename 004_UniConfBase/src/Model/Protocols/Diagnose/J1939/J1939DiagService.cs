/*
 * A J1939 diagnose service that adds nothing to its base.
 */
namespace DE.Velmerix.UniConf.Base.Model.Protocols.Diagnose.J1939
{
  public class J1939DiagService : DiagnoseService
  {
    public J1939DiagService()
      : base()
		{
      
		}
  }
}
