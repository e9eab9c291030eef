/*
 * Holds one J1939 diagnostic trouble code: its comment, name, failure mode indicator, occurrence
 * counter and suspect parameter number, each mapped to an XML attribute. The string getters turn a
 * null backing field into an empty string on first read. The occurrence counter setter rejects
 * values of 126 or more. DeepClone copies all five fields into a new instance.
 */
using System.Reflection;
using System.Xml.Serialization;
using DE.Velmerix.UniConf.Base.Basics.Exceptions;
using static NS.J1939.XmlElementDepiction;

namespace DE.Velmerix.UniConf.Base.Model.Protocols.J1939
{
    public class DiagnosticTroubleCode : IDeepClone
    {
        private string comment;

        private uint fmi;

        private string name;

        /// <summary>
        /// Kept below 126 by the OccurrenceCounter setter; DeepClone writes this field directly but
        /// only copies a value that already passed that check.
        /// </summary>
        private uint occurrenceCounter;

        private int spn;

        public DiagnosticTroubleCode()
        {
        }

        #region properties

        /// <summary>
        /// Gets or sets an optional comment to this code.
        /// </summary>
        [XmlAttribute("comment")]
        [NS.J1939.XmlAttributeDepiction(ElementName = "DiagnosticTroubleCode", FieldName = "comment", IsNecessary = false)]
        public string Comment
        {
            // A null field is replaced by an empty string on read, so readers never see null even
            // after the setter stored null; the read itself writes the field.
            get => this.comment ?? (this.comment = string.Empty);
            set => this.comment = value;
        }

        /// <summary>
        /// Gets or sets the failure mode indicator of this trouble code.
        /// </summary>
        [XmlAttribute("fmi")]
        [NS.J1939.XmlAttributeDepiction(ElementName = "DiagnosticTroubleCode", FieldName = "fmi", IsNecessary = true)]
        public uint Fmi
        {
            get => this.fmi;
            set => this.fmi = value;
        }

        [XmlAttribute("name")]
        [NS.J1939.XmlAttributeDepiction(ElementName = "DiagnosticTroubleCode", FieldName = "name", IsNecessary = false)]
        public string Name
        {
            get => this.name ?? (this.name = string.Empty);
            set => this.name = value;
        }

        /// <summary>
        /// Gets or sets the occurrence counter of this trouble code.
        /// </summary>
        /// <exception cref="UniConfException">occurrence counter must be smaller than 0x7E</exception>
        [XmlAttribute("occurrence_counter")]
        [NS.J1939.XmlAttributeDepiction(ElementName = "DiagnosticTroubleCode", FieldName = "occurrenceCounter", IsNecessary = true)]
        public uint OccurrenceCounter
        {
            get => this.occurrenceCounter;
            set
            {
                // The accepted range is 0 to 125: 125 is stored, while 126 throws through
                // ExceptionRaiser.Argument and the previous value stays.
                if (value < 126)
                {
                    this.occurrenceCounter = value;
                }
                else
                {
                    throw ExceptionRaiser.Argument(MethodBase.GetCurrentMethod());
                }
            }
        }

        /// <summary>
        /// Gets or sets suspect parameter number of this code.
        /// </summary>
        [XmlAttribute("spn")]
        [NS.J1939.XmlAttributeDepiction(ElementName = "DiagnosticTroubleCode", FieldName = "spn", IsNecessary = true)]
        public int Spn
        {
            get => this.spn;
            set => this.spn = value;
        }

        #endregion properties

        /// <summary>
        /// Copies the raw fields instead of going through the properties, so a null comment or name
        /// stays null in the clone and the counter check is not repeated.
        /// </summary>
        public object DeepClone()
        {
            var deep = new DiagnosticTroubleCode
            {
                comment = this.comment,
                fmi = this.fmi,
                name = this.name,
                occurrenceCounter = this.occurrenceCounter,
                spn = this.spn
            };

            return deep;
        }
    }
}
