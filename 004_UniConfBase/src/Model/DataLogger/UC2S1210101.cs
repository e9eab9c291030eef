/*
 * Defines a UniCan2LoggerVelmerix model that supplies only constructor-set model fields.
 */
using DE.Velmerix.UniConf.Base.Interfaces;

namespace DE.Velmerix.UniConf.Base.Model.DataLogger
{
    public class UC2S1210101 : UniCan2LoggerVelmerix
    {
        // UCI Konfig-Nr: 0x0024 UCI Vers-Nr: 0x0001 UCI Typ-Nr: 0x1210101
        public UC2S1210101() : base()
        {
            // Assigned after the base constructor, so they take precedence; this model pairs
            // TStampFull with the Long header setting.
            this.F_ART = "ART1210101";
            this.F_TP = (byte)eTimestamp.TStampFull;
            this.F_LT = (byte)eMessageHeader.Long;
            this.F_CG = 8;
            this.F_NC = 1020;
            this.F_MG = 8;
            this.F_DI = 0;
            this.F_DO = 0;
            this.F_MD = 4;
            this.F_GP = 1;
            this.F_GPHZ = 5;
        }
    }
}
