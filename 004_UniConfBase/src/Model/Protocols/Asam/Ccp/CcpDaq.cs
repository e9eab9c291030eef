/*
 * Adds two CCP flags to the DAQ processor and gives it a deep copy and a transfer. Copy clones the
 * base state, the flags, and a copy of Source. It then copies every non-null raster, followed by
 * every non-null DAQ list, and links each copied list to the copied rasters by raster number. As a
 * result, the lists and the processor share the same new raster objects. Transfer applies values
 * from another CcpDaq, using that object's Source as the reference for what changed.
 */
using System;
using System.Collections.Generic;

namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Ccp
{

    /// <summary>
    /// Represents the data acquisition using the CAN Calibration Protocol (CCP).
    /// </summary>
    public class CcpDaq : DaqProcessor {

        /// <summary>
        /// Initializes a new <see cref="CcpDaq"/> instance.
        /// </summary>
        public CcpDaq() { }

        public Boolean BytesOnly { get; set;}

        public Boolean DaqConsistency { get; set; }

        internal static CcpDaq Copy(CcpDaq daq) {
            CcpDaq clone = new CcpDaq();
            Copy(daq, clone);
            return clone;
        }

        internal static void Copy(CcpDaq source, CcpDaq target) {
            DaqProcessor.Copy(source, target);
            target.BytesOnly = source.BytesOnly;
            target.DaqConsistency = source.DaqConsistency;
            if (source.Source != null) {
                target.Source = Copy(source.Source as CcpDaq);
            }
            // Maps each raster number to its copy. If two rasters have the same number, the later
            // one replaces the earlier one in this map.
            Dictionary<uint, CcpRaster> oldRasters = new Dictionary<uint, CcpRaster>();
            foreach (CcpRaster raster in source.Rasters) {
                if (raster != null) {
                    CcpRaster copiedRaster = CcpRaster.Copy(raster);
                    target.Add(copiedRaster);
                    oldRasters[copiedRaster.Number] = copiedRaster;
                }
            }
            foreach (CcpDaqList daqList in source.DaqLists) {
                if (daqList != null) {
                    CcpDaqList copiedDaqList = CcpDaqList.Copy(daqList);
                    // Points the copied list at the new processor before it is added.
                    copiedDaqList.Daq = target;
                    target.Add(copiedDaqList);
                    foreach (CcpRaster raster in daqList.Rasters) {
                        // Every raster of a list must have a number that exists among the
                        // processor's rasters. Otherwise this lookup throws KeyNotFoundException.
                        copiedDaqList.AddRaster(oldRasters[raster.Number]);
                    }
                    if (daqList.ActiveRaster != null) {
                        copiedDaqList.ActiveRaster = oldRasters[daqList.ActiveRaster.Number];
                        // The active raster of the list's Source is remapped only when its number
                        // is known. Otherwise it keeps whatever CcpDaqList.Copy gave it.
                        if (daqList.Source != null && daqList.Source.ActiveRaster != null &&
                            oldRasters.ContainsKey(daqList.Source.ActiveRaster.Number)) {
                            copiedDaqList.Source.ActiveRaster = oldRasters[daqList.Source.ActiveRaster.Number];
                        }
                    }
                }
            }
        }

        internal override DaqProcessor Copy() {
            return Copy(this);
        }

        /// <summary>
        /// Runs base.Transfer first. Each flag is then taken from daq only where it differs from
        /// daq.Source, so daq.Source must be a CcpDaq.
        /// </summary>
        internal override void Transfer(DaqProcessor daq) {
            CcpDaq ccpDaq = daq as CcpDaq;
            if (ccpDaq == null) {
                throw DE.Velmerix.UniConf.Base.Basics.Exceptions.ExceptionRaiser.Argument(System.Reflection.MethodBase.GetCurrentMethod(), 0);
            }
            base.Transfer(daq);
            CcpDaq source = ccpDaq.Source as CcpDaq;
            if (source.BytesOnly != ccpDaq.BytesOnly) {
                BytesOnly = ccpDaq.BytesOnly;
            }
            if (source.DaqConsistency != ccpDaq.DaqConsistency) {
                DaqConsistency = ccpDaq.DaqConsistency;
            }
        }
    }
}
