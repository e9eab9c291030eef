/*
 * Defines a UniCan2LoggerVelmerix model that adds only a constructor; all other behaviour is
 * inherited.
 */
using DE.Velmerix.UniConf.Base.Interfaces;

namespace DE.Velmerix.UniConf.Base.Model.DataLogger
{
    public class UC2P1131901 : UniCan2LoggerVelmerix
    {
        // UCI Konfig-Nr: 0x0024 UCI Vers-Nr: 0x0001 UCI Typ-Nr: 0x1131901
        public UC2P1131901() : base()
        {
            // These assignments follow base(), so they replace earlier values; here F_DI and F_DO
            // are both 2.
            this.F_ART = "ART1131901";
            this.F_TP = (byte)eTimestamp.TStampTime;
            this.F_LT = (byte)eMessageHeader.Short;
            this.F_CG = 8;
            this.F_NC = 1020;
            this.F_MG = 8;
            this.F_DI = 2;
            this.F_DO = 2;
            this.F_MD = 0;
            this.F_GP = 0;
            this.F_GPHZ = 0;
        }
    }
}
