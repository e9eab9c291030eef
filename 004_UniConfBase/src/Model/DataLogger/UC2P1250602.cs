/*
 * Defines a UniCan2LoggerVelmerix model that contributes nothing but fixed model field values.
 */
namespace DE.Velmerix.UniConf.Base.Model.DataLogger
{
    public class UC2P1250602 : UniCan2LoggerVelmerix
    {
        // UCI Konfig-Nr: 0x0024 UCI Vers-Nr: 0x0001 UCI Typ-Nr: 0x1250602
        public UC2P1250602() : base()
        {
            // Same values as UC2P1250601 apart from F_ART and F_MD, which is 5 here; all are set
            // after the base constructor.
            this.F_ART = "ART1250602";
            this.F_TP = (byte)eTimestamp.TStampTime;
            this.F_LT = (byte)eMessageHeader.Short;
            this.F_CG = 8;
            this.F_NC = 1020;
            this.F_MG = 8;
            this.F_DI = 3;
            this.F_DO = 1;
            this.F_MD = 5;
            this.F_GP = 1;
            this.F_GPHZ = 5;
        }
    }
}
