/*
 * Defines a UniCan2Ssl4 model whose constructor only assigns fixed model field values once the
 * base constructor has run.
 */
using DE.Velmerix.UniConf.Base.Interfaces;

namespace DE.Velmerix.UniConf.Base.Model.DataLogger
{
    public class UC2P1260601 : UniCan2Ssl4
    {
        // UCI Konfig-Nr: 0x0024 UCI Vers-Nr: 0x0001 UCI Typ-Nr: 0x1260601
        public UC2P1260601() : base()
        {
            // Identical to UC2P1261401 except for the F_ART string, and these values replace any
            // set by base().
            this.F_ART = "ART1260601";
            this.F_TP = (byte)eTimestamp.TStampZHeader1;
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
