/*
 * CCP protocol layer. The constructor gives the base a single timeout slot, limits CTO and DTO
 * sizes to 8, sets timeout 0 to 25 and stores version 0x0201. Copy clones the base fields, the
 * station address and a copy of Source. Transfer applies the station address only when it was
 * changed.
 */
using DE.Velmerix.UniConf.Base.Basics;
using System;

namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Ccp
{

    /// <summary>
    /// Represents the CCP protocol (CAN Calibration Protocol).
    /// </summary>
    public class CcpProtocol : ProtocolLayer
    {
        private const ushort CcpVersion = 0x0201;
        private const uint DefaultTimeout = 25;
        private const uint MaxCcpSize = 8;
        private const uint MaxTimeouts = 1;

        /// <summary>
        /// Initializes a new <see cref="CcpProtocol"/> instance.
        /// </summary>
        public CcpProtocol()
            : base(MaxTimeouts) {

            MaxSizeCto = MaxCcpSize;
            MaxSizeDto = MaxCcpSize;
            // Index 0 is the only slot, because MaxTimeouts of 1 was passed to the base
            // constructor.
            SetTimeout(0, DefaultTimeout);
            Version = new VelmerixVersion(CcpVersion);
        }

        /// <summary>
        /// Gets or sets the station address.
        /// </summary>
        public uint StationAddress { get; set; }

        /// <summary>
        /// Builds a CcpProtocol but returns it typed as ProtocolLayer, which matches the virtual
        /// Copy.
        /// </summary>
        internal static ProtocolLayer Copy(CcpProtocol protocol) {
            CcpProtocol clone = new CcpProtocol();
            Copy(protocol, clone);
            return clone;
        }

        internal static void Copy(CcpProtocol source, CcpProtocol target) {
            ProtocolLayer.Copy(source, target);
            target.StationAddress = source.StationAddress;
            if (source.Source != null) {
                target.Source = Copy(source.Source as CcpProtocol);
            }
        }

        internal override ProtocolLayer Copy() {
            return Copy(this);
        }

        internal override void Transfer(ProtocolLayer protocol) {
            CcpProtocol ccpProtocol = protocol as CcpProtocol;
            if (ccpProtocol == null) {
                throw DE.Velmerix.UniConf.Base.Basics.Exceptions.ExceptionRaiser.Argument(System.Reflection.MethodBase.GetCurrentMethod(), 0);
            }
            base.Transfer(protocol);
            CcpProtocol source = ccpProtocol.Source as CcpProtocol;
            // The address is taken only if protocol's value differs from its own Source; otherwise
            // this instance keeps its own address. protocol.Source must be a CcpProtocol for this
            // comparison.
            if (source.StationAddress != ccpProtocol.StationAddress) {
                StationAddress = ccpProtocol.StationAddress;
            }
        }
    }
}
