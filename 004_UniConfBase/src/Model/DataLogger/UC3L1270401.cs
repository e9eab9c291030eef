/*
 * Defines a UniCan3Logger model by passing its hardware description to the base constructor. The
 * base constructor receives twelve CAN specifications, all FDWOCISO, then the numbers 0, 4 and 4,
 * the modem specification MDMPXS8 and three true flags.
 */
namespace DE.Velmerix.UniConf.Base.Model.DataLogger
{
    public class UC3L1270401 : UniCan3Logger
    {
        // UCI Konfig-Nr: 0x0024 UCI Vers-Nr: 0x0001 UCI Typ-Nr: 0x1270401
        public UC3L1270401() : 
            base(new eCanSpec[] { 
                eCanSpec.FDWOCISO, eCanSpec.FDWOCISO, eCanSpec.FDWOCISO, 
                eCanSpec.FDWOCISO, eCanSpec.FDWOCISO, eCanSpec.FDWOCISO,
                eCanSpec.FDWOCISO, eCanSpec.FDWOCISO, eCanSpec.FDWOCISO, 
                eCanSpec.FDWOCISO, eCanSpec.FDWOCISO, eCanSpec.FDWOCISO},
                0,
                4,
                4,
                eModemSpec.MDMPXS8,
                true, true, true)
        {
            // These field assignments run after the base constructor finishes, so they override
            // any values it set.
            this.F_ART = "ART1270401";
            this.F_TP = (byte)eTimestamp.TStampZHeader4;
            this.F_LT = (byte)eMessageHeader.Short;
            this.F_CG = 8;
            this.F_NC = 4000;
            this.F_MG = 8;
            this.F_DI = 4;
            this.F_DO = 4;
            this.F_MD = 2;
            this.F_GP = 3;
            this.F_GPHZ = 10;
        }
    }
}
