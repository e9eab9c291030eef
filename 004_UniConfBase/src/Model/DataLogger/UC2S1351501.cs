/*
 * Models an SslLogger variant that accepts up to two high-speed CAN interfaces and an optional
 * modem in its recording configuration. The Configuration setter calls CheckInterfaces, which
 * routes every active CAN through CheckCan and keeps the last modem. It lets digital I/O and
 * inactive Ethernet through and fails on anything else. A passing list fills Can1, Can2 and
 * ModemSettings before the base setter gets the value; a failing one raises ArgumentException.
 */
using System;
using System.Collections.ObjectModel;
using System.Reflection;

using DE.Velmerix.UniConf.Base.Interfaces;

namespace DE.Velmerix.UniConf.Base.Model.DataLogger
{
    public class UC2S1351501 : SslLogger
    {
        private static uint canMaxNumber = 4;

        /// <summary>
        /// Set only when CheckInterfaces succeeds; a slot that no active CAN filled remains null.
        /// </summary>
        private Can can1 = null;
        private Can can2 = null;
        private Modem modem = null;

        // UCI Konfig-Nr: 0x0024 UCI Vers-Nr: 0x0001 UCI Typ-Nr: 0x1351501
        public UC2S1351501() : base()
        {
            // Assigned after the base constructor has run, so these override any values it set in
            // the same fields.
            this.F_ART = "ART1351501";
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

        public Can Can1 { get { return can1; } }
        public Can Can2 { get { return can2; } }
        public Modem ModemSettings { get { return modem; } }

        public override RecordingConfiguration Configuration
        {
            set
            {
                // Null is handed to the base setter without validation.
                if (value != null)
                {
                    Collection<LoggerInterface> interfaceSet = value.Interfaces;
                    if (!this.CheckInterfaces(interfaceSet))
                    {
                        MethodBase mb = MethodInfo.GetCurrentMethod();
                        throw new ArgumentException(Resources.ArgumentExceptionValue, mb.Name);
                    }
                }
                base.Configuration = value;
            }
        }

        private static bool CheckModem(Modem modem)
        {
            bool result = (modem != null);
            return result;
        }

        /// <summary>
        /// Numbers 1 and 2 require a high-speed CAN and map to slots 0 and 1, and 0 picks the first
        /// free of those two. Any active low-speed CAN fails, and so does every other number.
        /// Example: three high-speed CANs numbered 0 fill slots 0 and 1, and the third returns
        /// false.
        /// </summary>
        private static bool CheckCan(Can can, Can[] canSet, uint number)
        {
            bool result = false;
            switch (number)
            {
                case 0:
                    {
                        if (can.CanType == CanTypeEnumeration.HighSpeed)
                        {
                            if (canSet[0] == null)
                            {
                                number = 1;
                                result = true;
                            }
                            else if (canSet[1] == null)
                            {
                                number = 2;
                                result = true;
                            }
                            else
                            {
                                result = false;
                            }
                        }
                        else if (can.CanType == CanTypeEnumeration.LowSpeed)
                        {
                            result = false;
                        }
                        break;
                    }
                case 1: // HS
                    {
                        result = (can.CanType == CanTypeEnumeration.HighSpeed);
                        break;
                    }
                // An explicit number does not test whether its slot is taken, so a duplicate
                // number replaces the earlier CAN.
                case 2: // HS
                    {
                        result = (can.CanType == CanTypeEnumeration.HighSpeed);
                        break;
                    }
                default:
                    {
                        result = false;
                        break;
                    }
            }
            if (result == true)
            {
                canSet[number - 1] = can;
            }
            return result;
        }

        /// <summary>
        /// Works on local copies and writes the fields only after every entry has passed, so a
        /// false return leaves Can1, Can2 and ModemSettings as they were.
        /// </summary>
        private bool CheckInterfaces(Collection<LoggerInterface> ifaces)
        {
            Can[] canSet = new Can[canMaxNumber];
            ClearAssociations();
            Modem modem = null;

            foreach (LoggerInterface interfaceDefinition in ifaces)
            {
                Can can = interfaceDefinition.HWInterface as Can;
                if (can != null)
                {
                    // Inactive CANs skip validation and occupy no slot.
                    if (can.Active && !CheckCan(can, canSet, interfaceDefinition.InterfaceNumber))
                    {
                        return false;
                    }
                }
                else
                {
                    Modem tmpModem = interfaceDefinition.HWInterface as Modem;
                    if (tmpModem != null)
                    {
                        if (!CheckModem(tmpModem) && modem == null)
                        {
                            return false;
                        }
                        // Each modem entry overwrites the previous one, so the last one listed is
                        // kept.
                        modem = tmpModem;
                    }
                    else
                    {
                        DigitalIO digital = interfaceDefinition.HWInterface as DigitalIO;
                        if (digital != null)
                        {
                            // do nothing
                        }
                        else
                        {
                            Ethernet ethPort = interfaceDefinition.HWInterface as Ethernet;
                            if (ethPort != null)
                            {
                                // An Ethernet entry is allowed only while inactive.
                                if (ethPort.Active)
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                // Any other type, or a null HWInterface, rejects the
                                // configuration.
                                return false;
                            }
                        }
                    }
                }
            }
            can1 = canSet[0];
            can2 = canSet[1];
            this.modem = modem;
            return true;
        }
    }
}
