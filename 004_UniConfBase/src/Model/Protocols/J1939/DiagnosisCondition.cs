using System;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Xml.Serialization;
using DE.Velmerix.UniConf.Base.Basics;
using DE.Velmerix.UniConf.Base.Basics.Exceptions;
using DE.Velmerix.UniConf.Base.Model.Conditions;

namespace DE.Velmerix.UniConf.Base.Model.Protocols.J1939
{
    /// <summary>
    /// A filter condition over J1939 trouble codes. Only PGFilter instances are accepted as
    /// filters.
    /// </summary>
    [Serializable]
    [NS.J1939.XmlClassDepiction(ElementName = "DiagnosisCondition")]
    public class DiagnosisCondition : FilterCondition
    {
        #region attributes

        private bool allTroubleCodes;

        private bool negative;

        /// <summary>
        /// Created on the first get of TroubleCodes. DeepCloneFields always gives the clone its own
        /// collection.
        /// </summary>
        private Collection<DiagnosticTroubleCode> troubleCodes;

        #endregion attributes

        public DiagnosisCondition()
        {
        }

        /// <summary>
        /// Gets or sets whether this condition contains all trouble codes.
        /// </summary>
        [XmlAttribute(DataType = "boolean")]
        [NS.J1939.XmlAttributeDepiction(FieldName = "all_DTCs", IsNecessary = true)]
        public bool AllTroubleCodes
        {
            get => this.allTroubleCodes;
            set => this.allTroubleCodes = value;
        }

        [XmlAttribute(DataType = "boolean")]
        [NS.J1939.XmlAttributeDepiction(FieldName = "negative", IsNecessary = true)]
        public bool Negative
        {
            get => this.negative;
            set => this.negative = value;
        }

        /// <summary>
        /// Gets the troubleCodes of this condition
        /// </summary>
        [XmlElement("DTC")]
        [NS.J1939.XmlElementDepiction(FieldName = "this.TroubleCodes",ElementName ="DTC", IsNecessary = false)]
        public Collection<DiagnosticTroubleCode> TroubleCodes
        {
            get
            {
                // Lazy creation means XmlSerializer, which fills a get-only collection through its
                // getter, always receives a non-null list.
                if (this.troubleCodes == null)
                {
                    this.troubleCodes = new Collection<DiagnosticTroubleCode>();
                }

                return this.troubleCodes;
            }
        }

        /// <inheritdoc cref="FilterCondition.AddFilter" path="//param|//exception|//summary" />
        /// <exception cref="ArgumentException">if passed filter is not a <see cref="PGFilter" />.</exception>
        /// <remarks>
        /// This method allows only PGFilters to be added, all other types cause an <see cref="ArgumentException" />.
        /// </remarks>
        public override void AddFilter(IFilter filter)
        {
            // The is-test is false for null, so a null filter also ends here with
            // ArgumentException and never reaches the base.
            if (!(filter is PGFilter))
            {
                throw ExceptionRaiser.Argument(MethodBase.GetCurrentMethod());
            }

            base.AddFilter(filter);
        }

        /// <inheritdoc cref="FilterCondition.RemoveFilter" path="//param|//exception|//summary|//returns" />
        /// <exception cref="ArgumentException">if passed filter is not a <see cref="PGFilter" />.</exception>
        public override bool RemoveFilter(IFilter filter)
        {
            // Null and non-PGFilter arguments throw here instead of returning false.
            if (!(filter is PGFilter))
            {
                throw ExceptionRaiser.Argument(MethodBase.GetCurrentMethod());
            }

            return base.RemoveFilter(filter);
        }

        public override object DeepClone()
        {
            var clone = new DiagnosisCondition();
            // Base fields first, then the fields of this type, through the override below.
            DeepCloneFields(clone);

            return clone;
        }

        /// <summary>
        /// Clone the fields of this condition into the newly created one.
        /// </summary>
        protected override void DeepCloneFields(Conditions.Condition clone)
        {
            base.DeepCloneFields(clone);

            // The cast relies on the clone being a DiagnosisCondition, as DeepClone always passes.
            var cond = (DiagnosisCondition) clone;

            cond.allTroubleCodes = this.allTroubleCodes;
            cond.negative = this.negative;

            // A fresh list of cloned codes, so editing the clone's codes never changes this
            // condition.
            cond.troubleCodes = new Collection<DiagnosticTroubleCode>();
            foreach (var troubleCode in this.TroubleCodes)
            {
                cond.troubleCodes.Add((DiagnosticTroubleCode) troubleCode.DeepClone());
            }
        }
    }
}
