/*
 * Defines a UniCan2LoggerVelmerix model whose only code is a constructor that fixes its model
 * fields.
 */
namespace DE.Velmerix.UniConf.Base.Model.DataLogger
{
    public class UC2P1250601 : UniCan2LoggerVelmerix
    {
        // UCI Konfig-Nr: 0x0024 UCI Vers-Nr: 0x0001 UCI Typ-Nr: 0x1250601
        public UC2P1250601() : base()
        {
            // Matches UC2P1250602 except for F_ART and F_MD, which is 2 here.
            this.F_ART = "ART1250601";
            this.F_TP = (byte)eTimestamp.TStampTime;
            this.F_LT = (byte)eMessageHeader.Short;
            this.F_CG = 8;
            this.F_NC = 1020;
            this.F_MG = 8;
            this.F_DI = 3;
            this.F_DO = 1;
            this.F_MD = 2;
            this.F_GP = 1;
            this.F_GPHZ = 5;
        }
    }
}
