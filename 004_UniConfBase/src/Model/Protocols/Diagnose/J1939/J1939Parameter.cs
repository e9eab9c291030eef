/*
 * A J1939 parameter group series keyed by its PGN.
 */
using DE.Velmerix.UniConf.Base.Model.Functions;




namespace DE.Velmerix.UniConf.Base.Model.Protocols.Diagnose.J1939
{
  public class J1939ParameterGroup : DiagnoseSeries
  {
    public int PGN { get; set; }
    public int Length { get; set; }
    public override int CompareTo(object obj)
    {
      int result = base.CompareTo(obj);
      if(result != 0)
      {
        return result;
      }
      // Ties left by the base comparison are broken by PGN; the cast throws if obj is of another
      // type.
      return PGN.CompareTo(((J1939ParameterGroup)obj).PGN);
    }


    public override eDiagType DiagType
    {
      get
      {
        return eDiagType.J1939;
      }
    }

  }
}
