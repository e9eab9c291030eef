namespace DE.Velmerix.UniConf.Base.Model.Protocols.Diagnose
{
    /// <summary>
    /// Signal carried in the answer of a diagnostic request.
    /// </summary>
    public class DiagnoseSignal : CarrierSignal
    {
        public DiagnoseSignal()
            : base()
        {
            // Every signal starts as unsigned until a loader sets another type.
            this.signalType = new SignalType(SignalBaseType.Unsigned);
        }

        public override SignalType SignalType
        {
            get { return this.signalType; }
            set { this.signalType = value; }
        }

        private SignalType signalType;
    }
}
