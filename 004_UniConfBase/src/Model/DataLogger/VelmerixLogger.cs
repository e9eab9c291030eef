/*
 * Logger types whose constructors differ only in the values they write after the base constructor
 * has run: the F_ capability properties for the ART and UC2P classes, F_UPLLIC for VelmerixLogger,
 * and the format version for SslLogger. Each constructor calls base() first, so its assignments
 * overwrite anything the base set, and any property not assigned here keeps the value the base
 * left. Across the seventeen article classes, F_TP is always 0, F_CG is 8, F_NC is 1020 and F_MG
 * is 8, and F_DI plus F_DO is 4 in every one (4+0, 3+1 or 2+2).
 */
using System;

namespace DE.Velmerix.UniConf.Base.Model.DataLogger
{
    /// <summary>
    /// Represents the VELMERIX logger hardware.
    /// </summary>
    [Serializable]
    public class ART1330101 : UniCan2LoggerVelmerix
    {
        /// <summary>
        /// This is the only article class here with F_LT = 2; every UC2P class uses 0.
        /// </summary>
        public ART1330101()
            : base()
        {
            // Here F_ART equals the class name, while each UC2P class stores "ART" followed by the
            // digits of its own class name.
            F_ART = "ART1330101";
            F_TP = 0;
            F_LT = 2;
            F_CG = 8;
            F_NC = 1020;
            F_MG = 8;
            F_DI = 2;
            F_DO = 2;
            F_MD = 0;
            F_GP = 0;
            F_GPHZ = 0;
        }
    }

    /// <summary>
    /// Represents the VELMERIX logger hardware.
    /// </summary>
    [Serializable]
    public class VelmerixLogger : AbstractLogger
    {
        /// <summary>
        /// VelmerixLogger derives directly from AbstractLogger, whose constructor sets none of the
        /// F_ properties, so F_ART stays null and every int stays 0. Only F_UPLLIC is written, to
        /// false, which is also its default.
        /// </summary>
        public VelmerixLogger()
            : base()
        {
            F_UPLLIC = false;
        }
    }

    /// <summary>
    /// Represents the SSL logger hardware.
    /// </summary>
    [Serializable]
    public class SslLogger : AbstractLogger
    {
        public SslLogger()
            : base()
        {
            // The AbstractLogger constructor has already run and created FormatVersion, so Major
            // and Minor are written into that object, making the version 1.1.
            FormatVersion.Major = 1;
            FormatVersion.Minor = 1;
        }
    }

    [Serializable]
    public class UC2P1130101 : UniCan2LoggerVelmerix
    {
        /// <summary>
        /// This is the 4+0 input/output split with F_MD 0 and F_GP 0, the base case the other UC2P
        /// classes vary from.
        /// </summary>
        public UC2P1130101()
            : base()
        {
            F_ART = "ART1130101";
            F_TP = 0;
            F_LT = 0;
            F_CG = 8;
            F_NC = 1020;
            F_MG = 8;
            F_DI = 4;
            F_DO = 0;
            F_MD = 0;
            F_GP = 0;
            F_GPHZ = 0;
        }
    }

    [Serializable]
    public class UC2P1130201 : UniCan2LoggerVelmerix
    {
        public UC2P1130201()
            : base()
        {
            F_ART = "ART1130201";
            F_TP = 0;
            F_LT = 0;
            F_CG = 8;
            F_NC = 1020;
            F_MG = 8;
            F_DI = 4;
            F_DO = 0;
            // This is the only difference from UC2P1130101.
            F_MD = 4;
            F_GP = 0;
            F_GPHZ = 0;
        }
    }

    [Serializable]
    public class UC2P1130301 : UniCan2LoggerVelmerix
    {
        public UC2P1130301()
            : base()
        {
            F_ART = "ART1130301";
            F_TP = 0;
            F_LT = 0;
            F_CG = 8;
            F_NC = 1020;
            F_MG = 8;
            F_DI = 4;
            F_DO = 0;
            F_MD = 4;
            // In every class shown, F_GP 1 goes with F_GPHZ 5 and F_GP 0 with F_GPHZ 0; this class
            // differs from UC2P1130201 only in that pair.
            F_GP = 1;
            F_GPHZ = 5;
        }
    }

    [Serializable]
    public class UC2P1130401 : UniCan2LoggerVelmerix
    {
        public UC2P1130401()
            : base()
        {
            F_ART = "ART1130401";
            F_TP = 0;
            F_LT = 0;
            F_CG = 8;
            F_NC = 1020;
            F_MG = 8;
            F_DI = 3;
            F_DO = 1;
            F_MD = 0;
            F_GP = 0;
            F_GPHZ = 0;
        }
    }

    [Serializable]
    public class UC2P1130402 : UniCan2LoggerVelmerix
    {
        /// <summary>
        /// The values are identical to UC2P1130401; only F_ART tells the two apart.
        /// </summary>
        public UC2P1130402()
            : base()
        {
            F_ART = "ART1130402";
            F_TP = 0;
            F_LT = 0;
            F_CG = 8;
            F_NC = 1020;
            F_MG = 8;
            F_DI = 3;
            F_DO = 1;
            F_MD = 0;
            F_GP = 0;
            F_GPHZ = 0;
        }
    }

    [Serializable]
    public class UC2P1130501 : UniCan2LoggerVelmerix
    {
        public UC2P1130501()
            : base()
        {
            F_ART = "ART1130501";
            F_TP = 0;
            F_LT = 0;
            F_CG = 8;
            F_NC = 1020;
            F_MG = 8;
            F_DI = 3;
            F_DO = 1;
            // This is UC2P1130401 with F_MD raised to 4.
            F_MD = 4;
            F_GP = 0;
            F_GPHZ = 0;
        }
    }

    [Serializable]
    public class UC2P1130502 : UniCan2LoggerVelmerix
    {
        public UC2P1130502()
            : base()
        {
            F_ART = "ART1130502";
            F_TP = 0;
            F_LT = 0;
            F_CG = 8;
            F_NC = 1020;
            F_MG = 8;
            F_DI = 3;
            F_DO = 1;
            F_MD = 4;
            F_GP = 0;
            F_GPHZ = 0;
            // Only UC2P1130502, UC2P1130602 and UC2P1130802 set F_UPLLIC to true, and each
            // otherwise matches its sibling ending in 01. The other UC2P classes never assign it,
            // so they keep whatever the base constructor left.
            F_UPLLIC = true;
        }
    }

    [Serializable]
    public class UC2P1130601 : UniCan2LoggerVelmerix
    {
        public UC2P1130601()
            : base()
        {
            F_ART = "ART1130601";
            F_TP = 0;
            F_LT = 0;
            F_CG = 8;
            F_NC = 1020;
            F_MG = 8;
            F_DI = 3;
            F_DO = 1;
            F_MD = 4;
            F_GP = 1;
            F_GPHZ = 5;
        }
    }

    [Serializable]
    public class UC2P1130602 : UniCan2LoggerVelmerix
    {
        public UC2P1130602()
            : base()
        {
            F_ART = "ART1130602";
            F_TP = 0;
            F_LT = 0;
            F_CG = 8;
            F_NC = 1020;
            F_MG = 8;
            F_DI = 3;
            F_DO = 1;
            F_MD = 4;
            F_GP = 1;
            F_GPHZ = 5;
            F_UPLLIC = true;
        }
    }

    [Serializable]
    public class UC2P1130701 : UniCan2LoggerVelmerix
    {
        public UC2P1130701()
            : base()
        {
            F_ART = "ART1130701";
            F_TP = 0;
            F_LT = 0;
            F_CG = 8;
            F_NC = 1020;
            F_MG = 8;
            // This is UC2P1130301 with F_MD 0.
            F_DI = 4;
            F_DO = 0;
            F_MD = 0;
            F_GP = 1;
            F_GPHZ = 5;
        }
    }

    [Serializable]
    public class UC2P1130801 : UniCan2LoggerVelmerix
    {
        public UC2P1130801()
            : base()
        {
            F_ART = "ART1130801";
            F_TP = 0;
            F_LT = 0;
            F_CG = 8;
            F_NC = 1020;
            F_MG = 8;
            F_DI = 3;
            F_DO = 1;
            F_MD = 0;
            F_GP = 1;
            F_GPHZ = 5;
        }
    }

    [Serializable]
    public class UC2P1130802 : UniCan2LoggerVelmerix
    {
        public UC2P1130802()
            : base()
        {
            F_ART = "ART1130802";
            F_TP = 0;
            F_LT = 0;
            F_CG = 8;
            F_NC = 1020;
            F_MG = 8;
            F_DI = 3;
            F_DO = 1;
            F_MD = 0;
            F_GP = 1;
            F_GPHZ = 5;
            F_UPLLIC = true;
        }
    }

    [Serializable]
    public class UC2P1130901 : UniCan2LoggerVelmerix
    {
        public UC2P1130901()
            : base()
        {
            F_ART = "ART1130901";
            F_TP = 0;
            F_LT = 0;
            F_CG = 8;
            F_NC = 1020;
            F_MG = 8;
            F_DI = 2;
            F_DO = 2;
            F_MD = 4;
            F_GP = 1;
            F_GPHZ = 5;
        }
    }

    [Serializable]
    public class UC2P1130911 : UniCan2LoggerVelmerix
    {
        /// <summary>
        /// The values are identical to UC2P1130901; only F_ART differs.
        /// </summary>
        public UC2P1130911()
            : base()
        {
            F_ART = "ART1130911";
            F_TP = 0;
            F_LT = 0;
            F_CG = 8;
            F_NC = 1020;
            F_MG = 8;
            F_DI = 2;
            F_DO = 2;
            F_MD = 4;
            F_GP = 1;
            F_GPHZ = 5;
        }
    }

    [Serializable]
    public class UC2P1131401 : UniCan2LoggerVelmerix
    {
        /// <summary>
        /// The values match UC2P1130601.
        /// </summary>
        public UC2P1131401()
            : base()
        {
            F_ART = "ART1131401";
            F_TP = 0;
            F_LT = 0;
            F_CG = 8;
            F_NC = 1020;
            F_MG = 8;
            F_DI = 3;
            F_DO = 1;
            F_MD = 4;
            F_GP = 1;
            F_GPHZ = 5;
        }
    }

    [Serializable]
    public class UC2P1131601 : UniCan2LoggerVelmerix
    {
        /// <summary>
        /// The values match UC2P1130801.
        /// </summary>
        public UC2P1131601()
            : base()
        {
            F_ART = "ART1131601";
            F_TP = 0;
            F_LT = 0;
            F_CG = 8;
            F_NC = 1020;
            F_MG = 8;
            F_DI = 3;
            F_DO = 1;
            F_MD = 0;
            F_GP = 1;
            F_GPHZ = 5;
        }
    }
}
