using System;
using System.Reflection;

namespace DE.Velmerix.UniConf.Base.Model.Protocols.Diagnose
{
    /// <summary>
    /// Group of signals requested from a diagnostic device in one go (a parameter or a parameter group).
    /// </summary>
    public abstract class DiagnoseSeries : AbstractSeries, IComparable, IDiagClient
    {
        protected DiagnoseSeries()
            : base()
        {
        }

        /// <summary>
        /// Gets or sets the device that answers the requests of this series.
        /// </summary>
        public DiagnoseDevice DiagDevice { get; set; }

        public abstract eDiagType DiagType { get; }

        /// <summary>
        /// Orders series by diagnostic type, then by the address of their device.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            // Null sorts before every series, as IComparable requires.
            if (obj == null)
            {
                return 1;
            }

            DiagnoseSeries other = obj as DiagnoseSeries;
            if (other == null)
            {
                // Only series can be ordered; the exception names the parameter through
                // reflection.
                throw new ArgumentException(Resources.ArgumentExceptionType, MethodBase.GetCurrentMethod().GetParameters()[0].Name);
            }

            if (this.DiagType != other.DiagType)
            {
                return this.DiagType.CompareTo(other.DiagType);
            }

            // A series without a device sorts as address -1, ahead of devices with non-negative
            // addresses.
            int address = this.DiagDevice == null ? -1 : this.DiagDevice.Address;
            int otherAddress = other.DiagDevice == null ? -1 : other.DiagDevice.Address;
            return address.CompareTo(otherAddress);
        }
    }
}
