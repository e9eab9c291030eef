namespace DE.Velmerix.UniConf.Base.Storage.Events {
    /// <summary>
    /// Event to indicate progress.
    /// </summary>
    public class ProgressEventArgs : StorageEventArgs {
        private byte currentProgress;
        private byte totalProgress;
        private byte steps;
        private byte currentStep;
        private string currentDesciption;

        internal ProgressEventArgs() {
        }

        internal ProgressEventArgs(byte progress) {
            // Values of 100 and above are clamped, e.g. 150 becomes 100.
            if (progress < 100) {
                this.currentProgress = progress;
            }
            else {
                this.currentProgress = 100;
            }
        }

        /// <summary>
        /// The description of the actual progress.
        /// </summary>
        public string CurrentDescription {
            get => this.currentDesciption;
            internal set {
                if (value != null) {
                    this.currentDesciption = value;
                }
                else {
                    this.currentDesciption = string.Empty;
                }
            }
        }

        /// <summary>
        /// Gets or sets the current progress.
        /// </summary>
        /// <value>
        /// The current progress.
        /// </value>
        public byte CurrentProgress {
            get => this.currentProgress;
            internal set {
                // Same clamp as the constructor, so CurrentProgress stays within 0 to 100.
                if (value < 100) {
                    this.currentProgress = value;
                }
                else {
                    this.currentProgress = 100;
                }
            }
        }

        /// <summary>
        /// The actual step.
        /// </summary>
        public byte CurrentStep {
            get => this.currentStep;
            internal set {
                // Clamped to Steps, so Steps must be set first. On a new instance Steps is 0, so
                // CurrentStep = 3 stores 0; after Steps = 5 it stores 3.
                if (value < this.steps) {
                    this.currentStep = value;
                }
                else {
                    this.currentStep = this.steps;
                }
            }
        }

        /// <summary>
        /// Amount of steps.
        /// </summary>
        public byte Steps {
            get => this.steps;
            internal set {
                // Steps never drops below CurrentStep, e.g. with CurrentStep at 4, Steps = 2
                // stores 4.
                if (value > this.currentStep) {
                    this.steps = value;
                }
                else {
                    this.steps = this.currentStep;
                }
            }
        }

        /// <summary>
        /// Gets or sets the total progress.
        /// </summary>
        /// <value>
        /// The total progress.
        /// </value>
        public byte TotalProgress {
            get => this.totalProgress;
            internal set => this.totalProgress = value;
        }
    }
}
