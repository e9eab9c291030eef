/*
 * Derives from UC2S1210401, so it inherits that class's interface check with two high-speed CAN
 * slots, one low-speed slot and a modem; it changes only model fields.
 */
using DE.Velmerix.UniConf.Base.Interfaces;

namespace DE.Velmerix.UniConf.Base.Model.DataLogger
{
    public class UC2S1211101 : UC2S1210401
    {
        // UCI Konfig-Nr: 0x0024 UCI Vers-Nr: 0x0001 UCI Typ-Nr: 0x1211101
        public UC2S1211101() : base()
        {
            // This body runs after UC2S1210401's constructor, so F_MG becomes 0 and F_MD 4 instead
            // of that class's 8 and 0.
            this.F_ART = "ART1211101";
            this.F_TP = (byte)eTimestamp.TStampFull;
            this.F_LT = (byte)eMessageHeader.Long;
            this.F_CG = 8;
            this.F_NC = 1020;
            this.F_MG = 0;
            this.F_DI = 0;
            this.F_DO = 0;
            this.F_MD = 4;
            this.F_GP = 0;
            this.F_GPHZ = 0;
        }
    }
}
