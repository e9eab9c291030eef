namespace DE.Velmerix.UniConf.Base.Model.DataLogger
{
  /// <summary>
  /// Documentation of UC3L1271003.
  /// </summary>
  public class UC3L1271003 : UniCan3Logger
  {

    /// <summary>
    /// Eight FDWOCISO CAN channels, no LIN and no modem. The trailing comment lists the channels in
    /// array order.
    /// </summary>
    public UC3L1271003()
      : base
        (
          // Specification of CAN layer 1..8 configuration variations
          new eCanSpec[8] 
        {
          eCanSpec.FDWOCISO, eCanSpec.FDWOCISO, eCanSpec.FDWOCISO, eCanSpec.FDWOCISO,
          eCanSpec.FDWOCISO, eCanSpec.FDWOCISO, eCanSpec.FDWOCISO, eCanSpec.FDWOCISO
        }, // can1ks, can2ks, can3ks, can4ks, can5ks, can6ks, can7ks, can8ks

          // Specification of LIN layer configuration variations
          0, // uint linNo,

          // Specification of digital IO
          4, // uint portNoInput,
          4, // uint portNoOutput,

          // Specification of modem layer configuration variations
          eModemSpec.NONE, // modem

          // Specification of TCP over UDP layer configuration variations
          true,
          true,
          true
        )
    {
      F_ART = "ART1271003";
      F_TP  = 3;
      F_LT  = 0;
      F_CG  = 8;
      F_NC  = 4000;
      F_MG  = 8;
      F_DI  = 4;
      F_DO  = 4;
      // F_MD is 0 because no modem is passed; keep the two in step.
      F_MD  = 0;
      F_GP  = 3;
      F_GPHZ = 10;
    }
  }
}
