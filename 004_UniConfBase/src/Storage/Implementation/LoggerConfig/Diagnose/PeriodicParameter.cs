using System;
using DE.Velmerix.UniConf.Base.Model;
using DE.Velmerix.UniConf.Base.Model.Protocols.Diagnose;

namespace DE.Velmerix.UniConf.Base.Storage.Implementation.LoggerConfig.Diagnose
{
    /// <summary>
    /// Ordered by Period, then Series; equality means CompareTo returns 0.
    /// </summary>
    public class PeriodicParameter : IComparable, IEquatable<PeriodicParameter>
    {
        private readonly int hashCode;

        public PeriodicParameter(uint period, DiagnoseSeries series)
        {
            Period = period;
            Series = series;

            // The hash is fixed here, so series must not be null, and Period and Series must keep
            // the values it was computed from.
            hashCode = period.GetHashCode();
            hashCode = (hashCode * 397) ^ series.GetHashCode();
        }

        public uint Period { get; protected set; }

        public DiagnoseSeries Series { get; protected set; }

        /// <summary>
        ///     This method offers generic comparison between the current parameter and a object.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int CompareTo(object obj)
        {
            // A null argument sorts after this instance, which also makes Equals(null) false.
            if (obj == null)
            {
                return -1;
            }

            var o = obj as PeriodicParameter;

            if (o != null)
            {
                if (Period != o.Period)
                {
                    return Period.CompareTo(o.Period);
                }

                return Series.CompareTo(o.Series);
            }
            // Objects of other types are ordered by their ToString text.
            return ToString().CompareTo(obj.ToString());
        }

        /// <summary>
        ///     This method compares two <see cref="PeriodicParameter" /> instances.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(PeriodicParameter other)
        {
            return CompareTo(other) == 0;
        }

        /// <summary>
        ///     This method provides instance comparison, wrapping the Equals(obj) method.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            if (obj is PeriodicParameter)
            {
                return Equals((PeriodicParameter) obj);
            }
            // Objects that are not PeriodicParameter fall back to reference equality, so they
            // never equal this instance.
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return hashCode;
        }
    }
}
