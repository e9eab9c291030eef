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
  }
}
