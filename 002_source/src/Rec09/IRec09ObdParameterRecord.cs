/*
 * Wrapper for an OBD parameter record derived from IRec09ProtocolRecord. Each property reads or
 * writes one value of the underlying record, and EvaluationType uses IRec09ObdEvaluationType.
 */
using DE.Velmerix.Library.Ucfs;

namespace DE.Velmerix.Library.Ucfs.Rec09
{
    public class IRec09ObdParameterRecord : IRec09ProtocolRecord
    {
        internal IRec09ObdParameterRecord(de.velmerix.lib.UCFS.Rec09Lib.IRec09Record record)
            : base(record)
        {
        }
        /// <summary>
        /// EcuMask, SendGroup, SendGroupList and SingleShotRef are plain ints here. The class does
        /// no range or reference checks, so any int reaches the record.
        /// </summary>
        public int EcuMask { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
        public int PID { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
        public int ParamLength { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
        public int ParameterNumber { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
        public int SID { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
        public int SendGroup { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
        public int SendGroupList { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
        public int SingleShotRef { get { return this.Record.Get<int>(); } set { this.Record.Set(value); } }
        /// <summary>
        /// Setting an alias such as VehicleInfo stores the same value as SingleShot, and reading it
        /// back gives that shared value.
        /// </summary>
        public IRec09ObdEvaluationType EvaluationType { get { return this.Record.Get<IRec09ObdEvaluationType>(); } set { this.Record.Set(value); } }
        public bool ForceSingleRequest { get { return this.Record.Get<bool>(); } set { this.Record.Set(value); } }
        /// <summary>
        /// Name is handed to Record.Set exactly as given.
        /// </summary>
        public string Name { get { return this.Record.Get<string>(); } set { this.Record.Set(value); } }
        private void __dtor()
        {
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.__dtor();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }
    }
}
