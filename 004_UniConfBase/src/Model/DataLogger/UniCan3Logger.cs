using System;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using DE.Velmerix.UniConf.Base.Basics.Exceptions;
using DE.Velmerix.UniConf.Base.Interfaces;
using DE.Velmerix.UniConf.Base.Basics;

namespace DE.Velmerix.UniConf.Base.Model.DataLogger
{
    /// <summary>
    /// Logger Object with selectable CAN, Modem, Wifi, Ethernet
    ///  and/or GPS interface.
    ///  
    /// Dynamic attributes support user settings without
    /// overriding the base class.
    /// </summary>
    public abstract class UniCan3Logger : VelmerixLogger, ISecureDevice
    {
        #region eCanSpec
        /// <summary>
        /// Describes which CAN interfaces a logger has.
        /// </summary>
        [Flags()]
        public enum eCanSpec
        {
            /// <summary>
            /// No CAN defined
            /// </summary>
            NONE = 0,

            /// <summary>
            /// Highspeed CAN interface
            /// </summary>
            HISPD = 1,

            /// <summary>
            /// Lowspeed CAN interface
            /// </summary>
            LOSPD = 2,

            /// <summary>
            /// CAN with flexible datarate
            /// </summary>
            CANFD = 4,

            /// <summary>
            /// CAN with support for wake-up-on-CAN
            /// </summary>
            WOC = 8,

            /// <summary>
            /// CAN is ISO compatible
            /// BTW: this is actually a modifier to (maybe dynamic) HS or LS
            /// CAN
            /// </summary>
            ISO = 16,

            /// <summary>
            /// CAN with supply of external control modules
            /// </summary>
            EXTPOW = 32,


            /// <summary>
            /// HSCAN with flexible datarate (without ISO)
            /// </summary>
            FDWOC = CANFD + WOC + HISPD,

            /// <summary>
            /// LSCAN with support for wake-up-on-CAN (WoC, without ISO)
            /// </summary>
            LOWOC = LOSPD + WOC,

            /// <summary>
            /// HSCAN
            /// </summary>
            HISPDISO = HISPD + ISO,

            /// <summary>
            /// LSCAN
            /// </summary>
            LOSPDISO = LOSPD + ISO,

            /// <summary>
            /// HSCAN with flexible datarate and WoC
            /// </summary>
            FDWOCISO = CANFD + WOC + HISPD + ISO,

            /// <summary>
            /// LSCAN with WOC
            /// </summary>
            LOWOCISO = LOSPD + WOC + ISO,
        }
        #endregion
        #region eModemSpec
        /// <summary>
        /// Describes the modem type of a logger.
        /// </summary>
        public enum eModemSpec
        {
            /// <summary>
            /// No Modem
            /// </summary>
            NONE = 0,

            /// <summary>
            /// PCMIA modem
            /// </summary>
            MDMHC25 = 1,

            /// <summary>
            /// PCMIA modem with 3.3V power supply
            /// </summary>
            MDMHC28 = 2,

            /// <summary>
            /// Modem with Wifi interface PHS8JW
            /// </summary>
            MDMPHS8P = 3,

            /// <summary>
            /// Modem with Wifi interface PXS8JW
            /// </summary>
            MDMPXS8 = 4,

            /// <summary>
            /// Modem with Wifi interface PHS8JW
            /// </summary>
            MDMPHS8J = 5,

            /// <summary>
            /// Modem with Wifi interface PLS8
            /// BTW: actually PLS8 EMEA
            /// </summary>
            MDMPLS8 = 6,

            /// <summary>
            /// Modem with Wifi interface PLS8US
            /// </summary>
            MDMPLS8US = 7,
        };
        #endregion
        #region attributes
        /// <summary>
        /// Maximum number of CAN interfaces supported by this class
        /// </summary>
        protected readonly uint canMaxNumber;

        /// <summary>
        /// Set to true if the device is protected
        /// </summary>
        private bool deviceProtected;

        /// <summary>
        /// Password in encrypted format
        /// </summary>
        private MappedString devicePassword;

        /// <summary>
        /// Protection-Strength of the device
        /// Only valid when deviceProtected is true
        /// </summary>
        private eProtectionStrength strength;

        /// <summary>
        /// Holds the Reference to the CAN interfaces associated 
        /// with this logger object
        /// </summary>
        protected Can[] cans;

        /// <summary>
        /// Holds the Reference to the Ethernet interfaces associated 
        /// with this logger object
        /// </summary>
        protected Ethernet[] eths;

        /// <summary>
        /// Reference to modem interface associated with this 
        /// logger object
        /// </summary>
        protected Modem modem;

        /// <summary>
        /// CAN-Specification of the hardware model.
        /// This field is an array since not all logger devices have
        /// the same number of CAN interfaces.
        /// </summary>
        protected readonly eCanSpec[] canSpecs;

        /// <summary>
        /// The number of digital inputs of this device
        /// </summary>
        protected readonly int inCnt;

        /// <summary>
        /// The number of digital outputs of this device
        /// </summary>
        protected readonly int outCnt;

        /// <summary>
        /// Modem-specification of the hardware model.
        /// </summary>
        protected readonly eModemSpec mdmSpec;

        /// <summary>
        /// true if this device has a GPS unit
        /// </summary>
        protected readonly bool hasGps;
        #endregion
        #region constructor
        /// <summary>
        /// Creates a UniCAN-Logger object with default memory configuration. 
        /// This is a constructor for inherited classes only.
        /// </summary>
        /// <param name="canSpecs">CAN-Specification</param>
        /// <param name="ethCnt">Number of ethernet interfaces</param>
        /// <param name="inCnt">Number of inputs</param>
        /// <param name="outCnt">Number of outputs</param>
        /// <param name="mdmSpec">Modem specification</param>
        /// <param name="hasGps">true if this device has a GPS unit</param>
        /// <param name="hasWiFi">true if this device has a WIFI interface</param>
        /// <param name="hasEther">true if this device has an ethernet interface</param>
        protected UniCan3Logger(eCanSpec[] canSpecs, int ethCnt, int inCnt,
                    int outCnt, eModemSpec mdmSpec, bool hasGps, bool hasWiFi, bool hasEther)
        {
            // Copied so later changes to the caller's array do not alter this device's specs; a
            // null canSpecs throws at Length.
            int digort = canSpecs.Length;
            this.canSpecs = new eCanSpec[digort];
            Array.Copy(canSpecs, this.canSpecs, digort);
            // cans, canSpecs and canMaxNumber share one length, which CheckCan relies on when
            // indexing canSpecs by slot. For example, three specs give canMaxNumber 3 and three
            // slots.
            cans = new Can[digort];
            this.canMaxNumber = (uint)digort;
            // A negative ethCnt throws here.
            this.eths = new Ethernet[ethCnt];
            this.inCnt = inCnt;
            this.outCnt = outCnt;
            this.hasGps = hasGps;
            this.mdmSpec = mdmSpec;

            F_UPLLIC = true;
            // A new logger starts unprotected, with no password and strength None.
            deviceProtected = false;
            devicePassword = null;
            strength = eProtectionStrength.None;
        }
        #endregion
        #region properties
        /// <summary>
        /// CAN-Modem-Datalogger device type.
        /// Sets of available hardware interfaces.
        /// </summary>
        public Can[] Cans
        {
            // Returns the live array. CheckInterfaces replaces it, so a reference taken earlier
            // keeps the old assignments.
            get { return cans; }
        }

        /// <summary>
        /// Ethernet Interface
        /// </summary>
        public Ethernet[] Ethernets
        {
            get { return eths; }
        }

        /// <summary>
        /// Modem Interface
        /// </summary>
        public Modem ModemSettings
        {
            get { return modem; }
        }

        /// <summary>
        /// The current recording configuration set by the logger.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1061:DoNotHideBaseClassMethods", Justification = "We can't do anyhing else here ( also see SF 3153445 )")]
        public override RecordingConfiguration Configuration
        {
            set
            {
                // A null configuration skips validation and is passed to the base as is.
                if (value != null)
                {
                    Collection<LoggerInterface> ifaces = value.Interfaces;
                    if (!CheckInterfaces(ifaces))
                    {
                        MethodBase mb = MethodInfo.GetCurrentMethod();
                        // Thrown before base.Configuration is set; cans and modem keep their
                        // previous values, although ClearAssociations has already run.
                        throw new ArgumentException(Resources.ArgumentExceptionValue, mb.Name);
                    }
                }
                base.Configuration = value;
            }
        }
        #endregion

        /// <summary>
        /// Verifies if the provided modem is a valid modem.
        /// </summary>
        /// <param name="modem">The modem to be checked.</param>
        /// <returns>
        /// true if the modem is a valid modem,
        /// false if the modem is not a valid modem.
        /// </returns>
        private static bool CheckModem(Modem modem)
        {
            // Rejects only null.
            return (null != modem);
        }

        /// <summary>
        /// Verifies and stores the provided can to the provided canSet as
        /// the specified number. A number of 0 is not accepted.
        /// 
        /// canMaxNumber doesn't have to be adjusted 
        /// in overriding methods for models with less then 
        /// canMaxNumber cans
        /// </summary>
        /// <param name="can">
        /// The can object to be checked and stored.
        /// </param>
        /// <param name="canSet">
        /// The UniCan2Logger-Setconfigurations. 
        /// </param>
        /// <param name="number">
        /// Number the given can has been configured to. 
        /// </param>
        /// <returns>
        /// true if the can was stored successfully,
        /// false if the can was not stored.
        /// </returns>
        protected bool CheckCan(Can can, Can[] canSet, uint number)
        {
            // ignore disabled Cans
            if (number > this.canMaxNumber)
                return !can.Active;

            // Numbers above canMaxNumber were handled above: an inactive CAN passes and an active
            // one fails. CheckInterfaces passes only active CANs, so there they always fail.
            // Number 0 skips the block below and returns false, so there is no auto-assignment.
            bool found = false;

            // test can number, index = canNumber - 1
            if (0 < number)
            {
                // Converts the 1-based number to an index; e.g. number 2 checks canSpecs[1] and
                // canSet[1].
                number--;
                // The spec must carry the bit for the CAN's type. For example, FDWOC (1+4+8 = 13)
                // accepts high-speed since 13 & 1 = 1, and LOWOCISO (2+8+16 = 26) accepts
                // low-speed since 26 & 2 = 2.
                if ((CanTypeEnumeration.HighSpeed == can.CanType)
                    && (eCanSpec.HISPD == (canSpecs[(int)number] & eCanSpec.HISPD)))
                {
                    found = true;
                }
                else if ((CanTypeEnumeration.LowSpeed == can.CanType)
                    && (eCanSpec.LOSPD == (canSpecs[(int)number] & eCanSpec.LOSPD)))
                {
                    found = true;
                }

                // the can shouldn't be in the setSet already
                if (null != canSet[number])
                {
                    // A second CAN with the same number is rejected instead of replacing the
                    // first.
                    found = false;
                }

                if (found)
                {
                    canSet[number] = can;
                }

                return found;
            }

            return found;
        }

        /// <summary>
        /// Verifies if the provided collection of logger interfaces
        /// contains valid interfaces compatible with this logging station.
        /// </summary>
        /// <param name="ifaces">
        /// The logger interfaces.
        /// </param>
        /// <returns>
        /// true if the interfaces are valid,
        /// false if the interfaces are not valid.
        /// </returns>
        protected bool CheckInterfaces(Collection<LoggerInterface> ifaces)
        {
            Can[] canSet = new Can[canMaxNumber];
            // Associations are cleared up front; a rejected list returns before cans and modem are
            // replaced.
            ClearAssociations();

            Modem modem = null;

            foreach (LoggerInterface li in ifaces)
            {
                Can can = li.HWInterface as Can;
                if (can != null)
                {
                    // Inactive CANs are ignored whatever number they carry.
                    if (can.Active)
                    {
                        if (!CheckCan(can, canSet, li.InterfaceNumber))
                        {
                            return false;
                        }
                    }
                    continue;
                }

                Modem modem2 = li.HWInterface as Modem;
                if (modem2 != null)
                {
                    if (!CheckModem(modem2) && (modem == null))
                    {
                        return false;
                    }
                    // A later modem replaces an earlier one.
                    modem = modem2;
                    continue;
                }

                if (li.HWInterface as DigitalIO != null)
                {
                    // A digital interface that fails CheckDigitalOut makes associations clear
                    // again before the list is rejected.
                    if (CheckDigitalOut(li))
                    {
                        continue;
                    }
                    ClearAssociations();
                    return false;
                }

                Ethernet eth = li.HWInterface as Ethernet;
                if (eth != null)
                {
                    // Inactive Ethernet interfaces are accepted regardless of their number.
                    if (eth.Active == false)
                    {
                        continue;
                    }
                    // limit the number of enabled Ethernet interfaces
                    // to the number of available Ethernet interfaces.
                    if (eths?.Length >= li.InterfaceNumber)
                    {
                        // Accepted while InterfaceNumber is at most the port count. With one
                        // Ethernet port, numbers 0 and 1 pass and 2 fails. A null eths makes the
                        // lifted comparison false.
                        continue;
                    }

                    return false;
                }

                // Any other interface type is rejected.
                return false;
            }

            // actually ineffective since the memory has been allocated long ago.
            // but tested for this release
            cans = null;
            // A fresh array of canMaxNumber entries; slots without an active CAN stay null.
            cans = new Can[canMaxNumber];
            for (int i = 0; i < canMaxNumber; i++)
            {
                cans[i] = canSet[i];
            }

            this.modem = modem;
            return true;
        }

        #region ISecureDevice Members
        /// <summary>
        /// true if the device is protected
        /// </summary>
        public bool IsProtected
        {
            get { return deviceProtected; }
            set
            {
                // if it changes...
                if (value != this.deviceProtected)
                {
                    // store the new status
                    deviceProtected = value;

                    // forget the old stuff
                    this.devicePassword = null;
                    // A change of protection drops the password. Enabling starts at strength Low
                    // and disabling resets it to None; setting the current value again keeps both.
                    this.strength = value ? eProtectionStrength.Low : eProtectionStrength.None;
                }
            }
        }

        /// <summary>
        /// Password of the device in encrypted format
        /// valid only if IsProtected is true
        /// </summary>
        public MappedString DevicePassword
        {
            // return only if ...
            get { return deviceProtected ? devicePassword : null; }
            set
            {
                // While unprotected, the password is discarded, so set IsProtected to true before
                // setting the password.
                this.devicePassword = deviceProtected ? value : null;
            }
        }

        /// <summary>
        /// Strength of the protection.
        /// Only valid if IsProtected is true
        /// </summary>
        public eProtectionStrength Strength
        {
            // return only if ...
            get { return (deviceProtected ? strength : eProtectionStrength.None); }
            set
            {
                // can only accept valid values
                if (deviceProtected)
                {
                    // Clamped into Low..High while protected.
                    if (value < eProtectionStrength.Low) value = eProtectionStrength.Low;
                    if (value > eProtectionStrength.High) value = eProtectionStrength.High;

                    strength = value;
                }
                else
                {
                    // Unprotected devices always hold None, whatever value is given.
                    this.strength = eProtectionStrength.None;
                }
            }
        }
        #endregion
    }
}
