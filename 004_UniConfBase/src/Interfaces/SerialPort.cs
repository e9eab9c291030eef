/*
 * Serial modem port settings: baud rate, data bits, parity, stop bits, handshaking and a PPP
 * configuration of its own. Only the Ppp property guards its value, rejecting null so that the
 * instance made in the constructor can only be replaced by another object. The numeric settings
 * accept any value.
 */
using System;
using System.IO.Ports;

namespace DE.Velmerix.UniConf.Base.Interfaces
{
    public class SerialPort : ModemPort
    {
        public SerialPort()
        {
            this.ppp = new Ppp();
            // Handshaking is set to None explicitly. Baud rate, data bits and stop bits are left
            // at zero, and parity at its enum default of None.
            this.serialHandshaking = SerialHandshaking.None;
        }
        
        #region Fields
        private uint baudrate;
        private Ppp ppp;
        private SerialHandshaking serialHandshaking;
        /// <summary>
        /// DataBits and StopBits are plain shorts rather than the System.IO.Ports StopBits enum, so
        /// nothing here maps or range-checks them; a stop bit count of zero is stored as given.
        /// </summary>
        private short dataBits;
        private Parity parity;
        private short stopBits;
         #endregion
		#region Properties

        public uint Baudrate
        {
            get
            {
                return baudrate;
            }

            set
            {
                baudrate = value;
            }
        }

        public short DataBits
        {
            get
            {
                return dataBits;
            }

            set
            {
                dataBits = value;
            }
        }

        public Parity Parity
        {
            get
            {
                return parity;
            }

            set
            {
                parity = value;
            }
        }

        public short StopBits
        {
            get
            {
                return stopBits;
            }

            set
            {
                stopBits = value;
            }
        }

        public SerialHandshaking Handshake
        {
            get
            {
                return serialHandshaking;
            }

            set
            {
                serialHandshaking = value;
            }
        }

        public Ppp Ppp
        {
            get
            {
                return ppp;
            }

            set
            {
                // Like Modem.PppConnection, this keeps the caller's Ppp object by reference.
                if (value != null)
                {
                    ppp = value;
                }
                else
                {
                    throw new ArgumentNullException(System.Reflection.MethodBase.GetCurrentMethod().Name, Resources.ArgumentNullException);
                }
            }
        }
		#endregion
    }
}
