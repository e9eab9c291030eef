using DE.Velmerix.UniConf.Base.Extensions;
using DE.Velmerix.UniConf.Base.Model.Functions;
using DE.Velmerix.UniConf.Base.Model.Serie;
using DE.Velmerix.UniConf.Base.Settings.System;
using DE.Velmerix.UniConf.Base.UI.Core.v1;
using DE.Velmerix.UniConf.Model.Diagnose.Parser;
using IMeasureDevice = DE.Velmerix.UniConf.Base.Model.Serie.IMeasureDevice;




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
