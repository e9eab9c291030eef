/*
 * Models a J1939 signal as a CAN signal extended by a suspect parameter number and an initial
 * value whose runtime type must match the signal's base type. The two setters work together:
 * assigning a different SignalType instance replaces the initial value with a zero of the matching
 * CLR type, and InitialValue then accepts only values of that family. Set SignalType before
 * InitialValue, because a later change to another SignalType instance discards the stored initial
 * value.
 */
using System;
using System.Reflection;
using System.Xml.Serialization;
using DE.Velmerix.UniConf.Base.Basics;
using DE.Velmerix.UniConf.Base.Interfaces;
using NS.J1939;

namespace DE.Velmerix.UniConf.Base.Model.Protocols.J1939
{
    /// <summary>
    /// Implements parameter which represents a signals used by J1939 protocol.
    /// </summary>
    [Serializable]
    [XmlClassDepiction(ElementName = "Signal")]
    public class Parameter : CanSignal
    {
        #region attributes

        private object initValue;

        private uint spn;

        #endregion attributes

        #region constructors

        public Parameter()
            : base()
        {
            // Starts as an unsigned zero, the same value the SignalType setter picks for the
            // Unsigned case.
            this.initValue = 0u;
        }

        #endregion constructors

        #region properties

        /// <summary>
        /// Gets or sets initial value of this parameter signal. Default is <c>0</c>
        /// </summary>
        /// <exception cref="ArgumentNullException">value is <c>null</c>.</exception>
        /// <exception cref="ArgumentException">potential type mismatch. The
        /// <paramref name="value"/> must match <see cref="CanSignal.SignalType"/>.</exception>
        public object InitialValue
        {
            get => this.initValue;

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException(MethodBase.GetCurrentMethod().Name, Resources.ArgumentNullException);
                }

                bool valid;
                // The check compares exact runtime types, so boxed values of other integral types
                // fail. For example, 5 (an int) is rejected for an Unsigned signal, while 5u is
                // accepted. Double and Float signals each accept both float and double.
                switch (this.SignalType.BaseType)
                {
                    case SignalBaseType.Double:
                        valid = typeof(double) == value.GetType();

                        if (!valid)
                        {
                            valid = typeof(float) == value.GetType();
                        }

                        break;
                    case SignalBaseType.Float:
                        valid = typeof(float) == value.GetType();

                        if (!valid)
                        {
                            valid = typeof(double) == value.GetType();
                        }

                        break;

                    case SignalBaseType.Signed:
                        valid = typeof(int) == value.GetType();
                        break;

                    case SignalBaseType.Unsigned:
                        valid = typeof(uint) == value.GetType();
                        break;

                    // Any other base type rejects every value, so InitialValue cannot be set for
                    // it.
                    default:
                        valid = false;
                        break;
                }

                if (!valid)
                {
                    throw new ArgumentException(Resources.ArgumentExceptionType, MethodBase.GetCurrentMethod().Name);
                }

                this.initValue = value;
            }
        }


        #endregion properties

        /// <summary>
        /// <inheritdoc cref="CanSignal.SignalType"/>
        /// </summary>
        /// <exception cref="ArgumentException">signal base type is not supported yet</exception>
        public override SignalType SignalType
        {
            set
            {
                // Only a different SignalType instance triggers the reset; assigning the same
                // instance again keeps the current initial value.
                if (!ReferenceEquals(value, this.SignalType))
                {
                    base.SignalType = value;

                    // The base setter runs before this switch, so for an unsupported base type the
                    // new SignalType is already stored when the ArgumentException is thrown.
                    switch (value.BaseType)
                    {
                        case SignalBaseType.Double:
                            this.initValue = 0d;
                            break;
                        case SignalBaseType.Float:
                            this.initValue = 0f;
                            break;
                        case SignalBaseType.Signed:
                            // Boxes an int zero, which is the only type the Signed check in
                            // InitialValue accepts.
                            this.initValue = 0;
                            break;
                        case SignalBaseType.Unsigned:
                            this.initValue = 0u;
                            break;
                        default:
                            MethodBase currentMethod = MethodBase.GetCurrentMethod();
                            throw new ArgumentException(Resources.ArgumentExceptionType, currentMethod.Name);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets suspect parameter number of this signal
        /// </summary>
        [XmlAttribute]
        [NS.J1939.XmlAttributeDepiction(ElementName = "Signal", FieldName = "spn", IsNecessary = false)]
        public uint Spn
        {
            get => this.spn;
            set => this.spn = value;
        }
    }
}
