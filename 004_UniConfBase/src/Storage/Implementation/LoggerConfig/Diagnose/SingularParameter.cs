using System;
using DE.Velmerix.UniConf.Base.Model;
using DE.Velmerix.UniConf.Base.Model.Protocols.Diagnose;

namespace DE.Velmerix.UniConf.Base.Storage.Implementation.LoggerConfig.Diagnose
{
    /// <summary>
    /// Ordered by Trigger.Id, then Series; equality means CompareTo returns 0.
    /// </summary>
    public class SingularParameter : IComparable, IEquatable<SingularParameter>
    {
        private readonly int hashCode;

        public SingularParameter(ITrigger trigger, DiagnoseSeries series)
        {
            Trigger = trigger;
            Series = series;

            // The hash is fixed here, so trigger and series must not be null and must keep the
            // values it was computed from.
            hashCode = trigger.GetHashCode();
            hashCode = (hashCode * 397) ^ series.GetHashCode();
        }

        public ITrigger Trigger { get; protected set; }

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

            var o = obj as SingularParameter;

            if (o != null)
            {
                // Triggers are compared only by Id, so distinct trigger objects with the same Id
                // tie and fall through to Series.
                if (Trigger.Id != o.Trigger.Id)
                {
                    return Trigger.Id.CompareTo(o.Trigger.Id);
                }

                return Series.CompareTo(o.Series);
            }
            // Objects of other types are ordered by their ToString text.
            return ToString().CompareTo(obj.ToString());
        }

        /// <summary>
        ///     This method compares two <see cref="SingularParameter" /> instances.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(SingularParameter other)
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
            if (obj is SingularParameter)
            {
                return Equals((SingularParameter) obj);
            }
            // Objects that are not SingularParameter fall back to reference equality, so they
            // never equal this instance.
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return hashCode;
        }
    }
}
