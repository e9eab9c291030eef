/*
 * CCP raster that defaults to an empty name, a cycle of 10 and a unit of 3. Every Unit assignment
 * goes through a range check that rejects values outside fixed bands. The internal constructor
 * marks rasters not taken from an A2L file as user defined. Copy and Transfer follow the same
 * Source-based pattern as the other CCP types.
 */
using System;
using System.Reflection;

namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Ccp
{

    /// <summary>
    /// Represents a CCP raster.
    /// </summary>
    public class CcpRaster : Raster
    {
        /// <summary>
        /// Initializes a new <see cref="CcpRaster"/> instance.
        /// </summary>
        public CcpRaster() {
            Name = string.Empty;
            Cycle = 10; // Default cycle time.
            // Goes through the same range check as the Unit setter, so the default also has to
            // pass it.
            SetUnit(3);
        }

        internal CcpRaster(Boolean fromA2L)
            : this() {
            UserDefined = !fromA2L;
        }

        /// <summary>
        /// Gets or sets the unit of the raster.
        /// </summary>
        /// <exception cref="ArgumentException">
        /// <para>The specified unit of the raster ResolutionFactor is not valid.</para>
        /// </exception>
        public override uint Unit {
            get {
                return base.Unit;
            }
            set {
                SetUnit(value);
            }
        }

        internal static CcpRaster Copy(CcpRaster raster) {
            CcpRaster clone = new CcpRaster();
            Copy(raster, clone);
            return clone;
        }

        internal static void Copy(CcpRaster source, CcpRaster target) {
            Raster.Copy(source, target);
            if (source.Source != null) {
                // Source is copied as a new CcpRaster rather than shared with the original.
                target.Source = Copy(source.Source as CcpRaster);
            }
        }

        internal override void Transfer(Raster raster) {
            CcpRaster ccpRaster = raster as CcpRaster;
            if (ccpRaster == null) {
                throw DE.Velmerix.UniConf.Base.Basics.Exceptions.ExceptionRaiser.Argument(System.Reflection.MethodBase.GetCurrentMethod(), 0);
            }
            base.Transfer(raster);
            CcpRaster source = ccpRaster.Source as CcpRaster;
            // Unit is assigned through the checked setter, so an out-of-range unit throws here
            // after base.Transfer has already run.
            if (source.Unit != ccpRaster.Unit) {
                Unit = ccpRaster.Unit;
            }
        }

        private void SetUnit(uint value) {
            // The accepted units are 0–10, 100–103 and 998–1000. For example, 3, 101 and 999 are
            // stored, while 50, 500 and 1001 throw ArgumentException.
            if ((value > 10 && value < 100)
                || (value > 103 && value < 998)
                || value > 1000) {
                MethodBase methodBase = System.Reflection.MethodBase.GetCurrentMethod();
                throw new ArgumentException(Resources.ArgumentExceptionValue, methodBase.Name);
            }
            base.Unit = value;
        }
    }
}
