using DE.Velmerix.UniConf.Base.Basics.Exceptions;
using System;

namespace DE.Velmerix.UniConf.Base.Model {
    /// <summary>
    /// Common base class for groups.
    /// </summary>
    public abstract class AbstractGroup : IGroup, ITriggerable {
        private uint bufferMaxSize;
        private uint bufferMinSize;
        private BufferType bufferType;
        private uint id;
        private string name;
        private uint pretriggerSize;
        private bool realtiveMaxSize;
        private bool relativeMinSize;
        private bool relativePreTriggerSize;
        private string shortName;
        private ITrigger trigger;

        /// <summary>
        /// Create new group.
        /// </summary>
        protected AbstractGroup() {
            // name starts empty because the Name setter forbids null. ShortName and Trigger start
            // as null.
            this.name = String.Empty;
            this.Transfer = true;
            this.Comment = String.Empty;
        }

        /// <summary>
        /// Gets or sets the maximum size of the buffer.
        /// </summary>
        /// <value>
        /// Gets the size of the buffer max.
        /// </value>
        public uint BufferMaxSize {
            get => this.bufferMaxSize;
            set => this.bufferMaxSize = value;
        }

        /// <summary>
        /// Gets or sets the minimum size of the buffer.
        /// </summary>
        /// <value>
        /// Gets the size of the buffer min.
        /// </value>
        public uint BufferMinSize {
            get => this.bufferMinSize;
            set => this.bufferMinSize = value;
        }

        /// <summary>
        /// Gets or sets the buffer type.
        /// </summary>
        /// <value>
        /// The type of the buffer.
        /// </value>
        public BufferType BufferType {
            get => this.bufferType;
            set => this.bufferType = value;
        }

        /// <summary>
        /// Gets or sets the comment.
        /// </summary>
        /// <value>
        /// The comment.
        /// </value>
        public string Comment { get; set; }

        /// <summary>
        /// Gets the immutable id.
        /// </summary>
        /// <value>
        /// The immutable id.
        /// </value>
        public uint Identifier {
            get => this.id;
            set => this.id = value;
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        /// <exception cref="System.ArgumentNullException">Name cannot be null.</exception>
        public string Name {
            get => this.name;
            set {
                if (value != null) {
                    this.name = value;
                }
                else {
                    // The parameter name reported is the accessor's own name, set_Name.
                    throw new ArgumentNullException(
                        System.Reflection.MethodBase.GetCurrentMethod().Name,
                        Resources.ArgumentNullException);
                }
            }
        }

        /// <summary>
        /// Gets or sets the size of the pre trigger.
        /// </summary>
        /// <value>
        /// The size of the pre trigger.
        /// </value>
        public uint PretriggerSize {
            get => this.pretriggerSize;
            set => this.pretriggerSize = value;
        }

        /// <summary>
        /// Gets or sets the size of the pre trigger in milliseconds.
        /// </summary>
        /// <value>
        /// The size of the pre trigger in milliseconds.
        /// </value>
        public uint PretriggerTime { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether buffersize of parameter maxBufferSize is relative to
        /// relative Max to max trigger duration.
        /// <br />
        /// If value is <c>true</c> : buffersize is percent of <c>maxTriggerDuration</c>.
        /// </summary>
        /// If value is <c>false</c> : buffersize is bytes, <c>maxTriggerDuration</c> must be 0.
        /// <value>
        /// <c>true</c> if [relative maximum size]; otherwise, <c>false</c>.
        /// </value>
        public bool RelativeMaxSize {
            get => this.realtiveMaxSize;
            set => this.realtiveMaxSize = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether buffersize of parameter minBufferSize is relative to
        /// relative Min to min trigger duration.
        /// <br />
        /// If value is <c>true</c> : buffersize is percent of <c>minTriggerDuration</c>.
        /// </summary>
        /// If value is <c>false</c> : buffersize is bytes, <c>minTriggerDuration</c> must be 0.
        /// <value>
        ///   <c>true</c> if [relative minimum size]; otherwise, <c>false</c>.
        /// </value>
        public bool RelativeMinSize {
            get => this.relativeMinSize;
            set => this.relativeMinSize = value;
        }

        /// <summary>
        /// Gets or sets a value indicating whether size of  pre-trigger size( parameter preTriggerSize) is relative to
        /// relative Pretrigger to minBufferSize/maxBufferSize.
        /// <br />
        /// If value is <c>true</c> : size of pretrigger is percent of <c>minBufferSize/maxBufferSize</c>.
        /// </summary>
        /// If value is <c>false</c> : size of pretrigger is bytes.
        /// <value>
        ///   <c>true</c> if [relative pre trigger size]; otherwise, <c>false</c>.
        /// </value>
        public bool RelativePreTriggerSize {
            get => this.relativePreTriggerSize;
            set => this.relativePreTriggerSize = value;
        }

        /// <summary>
        /// Gets or sets the short name of the group used for ASAM MDF.
        /// </summary>
        /// <value>
        /// The short name.
        /// </value>
        public string ShortName {
            get => this.shortName;
            set {
                // Null is allowed and skips validation. An empty string also passes because the
                // loop runs zero times.
                if (value != null) {
                    var chars = value.ToCharArray();
                    foreach (var chr in chars) {
                        // IsLetterOrDigit also accepts letters outside ASCII, such as 'ä', so both
                        // checks together allow only ASCII letters and digits. For example, "Grp1"
                        // passes, while "Grp_1" or "Grüße" throws.
                        if (!Char.IsLetterOrDigit(chr)) {
                            throw ExceptionRaiser.Argument(System.Reflection.MethodBase.GetCurrentMethod());
                        }

                        if ((int) chr > 127) {
                            throw ExceptionRaiser.Argument(System.Reflection.MethodBase.GetCurrentMethod());
                        }
                    }
                }

                // Stored only after every character has passed, so a rejected value leaves the
                // previous short name in place.
                this.shortName = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indication whether this instance should be transfered.
        /// </summary>
        /// <value>
        ///   <c>true</c> if transfer; otherwise, <c>false</c>.
        /// </value>
        public bool Transfer { get; set; }

        /// <summary>
        /// Gets or sets the trigger which is used to record the measurements.
        /// </summary>
        /// <value>
        /// The trigger.
        /// </value>
        public ITrigger Trigger {
            get => this.trigger;
            set => this.trigger = value;
        }

        /// <summary>
        /// Checks the all the required fields of this instance are given and meaningful.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if everything is defined correctly; otherwise <c>false</c>.
        /// </returns>
        internal virtual bool Check() {
            // A group without a trigger never passes.
            var ret = (this.Trigger != null);

            // Minimum and maximum are only compared when they use the same unit, either both
            // percent or both bytes. For example, a minimum of 50 percent against a maximum of
            // 1000 bytes is not checked. Equal sizes pass.
            if (this.realtiveMaxSize == this.relativeMinSize) {
                ret &= (this.BufferMinSize <= this.BufferMaxSize);
            }

            return ret;
        }
    }
}
