namespace DE.Velmerix.UniConf.Base.Model
{
    /// <summary>
    /// A filter for bus status events.
    /// </summary>
    public class StatusFilter : AbstractFilter
    {
        /// <summary>
        /// Each flag selects one bus status or error kind. All start false, and any combination is
        /// accepted, including none.
        /// </summary>
        private bool busOff;
        private bool busWarning;
        private bool bit0Error;
        private bool bit1Error;
        private bool ackError;
        private bool crcError;
        private bool formError;
        private bool stuffErrror;

        /// <summary>
        /// Initializes a new instance of the <see cref="StatusFilter"/> class.
        /// </summary>
        public StatusFilter()
        {
        }

        /// <summary>
        /// Gets or sets a value indicating whether [bus off].
        /// </summary>
        /// <value><c>true</c> if [bus off]; otherwise, <c>false</c>.</value>
        public bool BusOff
        {
            get { return this.busOff; }
            set { this.busOff = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [bus warning].
        /// </summary>
        /// <value><c>true</c> if [bus warning]; otherwise, <c>false</c>.</value>
        public bool BusWarning
        {
            get { return this.busWarning; }
            set { this.busWarning = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [Bit0 error].
        /// </summary>
        /// <value><c>true</c> if [Bit0 eror]; otherwise, <c>false</c>.</value>
        public bool Bit0Error
        {
            get { return this.bit0Error; }
            set { this.bit0Error = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [Bit1 error].
        /// </summary>
        /// <value><c>true</c> if [Bit1 eror]; otherwise, <c>false</c>.</value>
        public bool Bit1Error
        {
            get { return this.bit1Error; }
            set { this.bit1Error = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [ACK error].
        /// </summary>
        /// <value><c>true</c> if [error ACK]; otherwise, <c>false</c>.</value>
        public bool AckError
        {
            get { return this.ackError; }
            set { this.ackError = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [Crc error].
        /// </summary>
        /// <value><c>true</c> if [error Crc]; otherwise, <c>false</c>.</value>
        public bool CrcError
        {
            get { return this.crcError; }
            set { this.crcError = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [Form Error].
        /// </summary>
        /// <value><c>true</c> if [Error form]; otherwise, <c>false</c>.</value>
        public bool FormError
        {
            get { return this.formError; }
            set { this.formError = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [Stuffing error].
        /// </summary>
        /// <value><c>true</c> if [Error Stuffing]; otherwise, <c>false</c>.</value>
        public bool StuffErrror
        {
            get { return this.stuffErrror; }
            set { this.stuffErrror = value; }
        }

        /// <summary>
        /// Goes  trough all living subobjects and creates deep copy of these subobjects.
        /// </summary>
        /// <returns> the deep cloned StatusFilter object </returns>
        public override object DeepClone()
        {
            // The clone starts from the parameterless constructor and is then filled, so
            // DeepCloneFields has to cover every field of this class.
            StatusFilter clone = new StatusFilter();
            this.DeepCloneFields(clone);
            return clone;
        }

        /// <summary>
        /// Deeps the clone fields.
        /// </summary>
        /// <param name="clone">The clone.</param>
        protected override void DeepCloneFields(object clone)
        {
            // Base fields are copied first and this class's flags after them. A flag field added
            // later must also be copied here, or clones silently lose it.
            base.DeepCloneFields(clone);
            // Throws InvalidCastException if the target is not a StatusFilter, so the target must
            // come from DeepClone or be of this type.
            StatusFilter cloneObj = (StatusFilter)clone;
            // Fields are copied directly. The property setters store values unchanged, so copying
            // fields gives the same result as going through the properties.
            cloneObj.ackError = this.ackError;
            cloneObj.bit0Error = this.bit0Error;
            cloneObj.bit1Error = this.bit1Error;
            cloneObj.busOff = this.busOff;
            cloneObj.busWarning = this.busWarning;
            cloneObj.crcError = this.crcError;
            cloneObj.formError = this.formError;
            cloneObj.stuffErrror = this.stuffErrror;
        }
    }
}
