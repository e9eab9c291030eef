/*
 * Transport layer for CCP over CAN with a fixed layer name and version "2.10". Copy builds a new
 * layer, lets TransportLayer.Copy move the base fields, and then copies Source recursively.
 */
using DE.Velmerix.UniConf.Base.Basics;
using System;

namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Ccp
{

    /// <summary>
    /// Represents the transport layer.
    /// </summary>
    public class CcpLayer : CanLayer
    {
        internal const string CcpVersion = "2.10";
        private const string LayerName = "ASAP1B CCP";

        /// <summary>
        /// Initializes a new <see cref="CcpLayer"/> instance.
        /// </summary>
        public CcpLayer() {
            Name = LayerName;
            Version = new VelmerixVersion(CcpVersion);
        }

        internal static CcpLayer Copy(CcpLayer transportLayer) {
            CcpLayer clone = new CcpLayer();
            Copy(transportLayer, clone);
            return clone;
        }

        internal static void Copy(CcpLayer source, CcpLayer target) {
            TransportLayer.Copy(source, target);
            if (source.Source != null) {
                // A new CcpLayer is built for Source, so the copy and the original never share a
                // Source object.
                target.Source = Copy(source.Source as CcpLayer);
            }
        }

        internal override TransportLayer Copy() {
            return Copy(this);
        }
    }
}
