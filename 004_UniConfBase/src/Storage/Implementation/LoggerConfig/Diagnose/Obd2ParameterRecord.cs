using System.Collections.Generic;

namespace DE.Velmerix.UniConf.Base.Storage.Implementation.LoggerConfig.Diagnose
{
    /// <summary>
    /// GetSysID keeps the low 10 bits of OP_Nummer (bits 0-9) and the low 3 bits of ecuIdx (bits
    /// 10-12) under the fixed 0x66000000 prefix. For example, OP_Nummer 5 with ecuIdx 2 gives
    /// 0x66000805, and OP_Nummer 1029 maps like 5.
    /// </summary>
    public class Obd2ParameterRecord
    {
        public int OP_Nummer { get; set; }
        public int OP_Sid { get; set; }
        public int OP_Id { get; set; }
        public int OP_EcuMask { get; set; }
        public int OP_Length { get; set; }
        public uint OP_Flags { get; set; }
        public string OP_ShortName { get; set; }
        public uint OP_Raster { get; set; }
        public bool OP_SingleReq { get; set; }

        /// <summary>
        /// This method combines the IDs into a <see cref="SignalID"/>.
        /// </summary>
        /// <example>
        /// &lt;OBD-2&gt;.EcuN.WriteN.SID.PID as
        /// Appl.DevX.WriteN.0x0A.0x1FFF
        /// </example>
        /// <param name="ecuIdx">The ECUIdx.</param>
        /// <returns></returns>
        public uint GetSysID(int ecuIdx )
            => (uint)(0x66000000 | ((OP_Nummer & 0x3ff) << 0) | ((ecuIdx & 0x7) << 10));
    }

    /// <summary>
    /// Keys are combined SID/PID values, so adds and lookups use the two-argument members to encode
    /// the key the same way.
    /// </summary>
    public class Obd2ParameterRecordDict : Dictionary<int, Obd2ParameterRecord>
    {
        /// <summary>
        /// This method is provided to add PID/Value pairs
        /// </summary>
        /// <param name="sid">The diagnose service ID.</param>
        /// <param name="pid">The parameter ID.</param>
        /// <param name="value">The value to add.</param>
        public void Add(int sid, int pid, Obd2ParameterRecord value)
        {
            // A duplicate SID/PID pair throws ArgumentException from Dictionary.Add.
            base.Add(CombineSidPid(sid, pid), value);
        }

        /// <summary>
        /// This method is provided to retrieve PID/Value pairs.
        /// </summary>
        /// <param name="sid">The diagnose service ID.</param>
        /// <param name="pid">The parameter ID.</param>
        public Obd2ParameterRecord this[int sid, int pid]
        {
            // A missing combination throws KeyNotFoundException from the base indexer, so check
            // ContainsKey(sid, pid) first.
            get { return base[CombineSidPid(sid, pid)]; }
            set { base[CombineSidPid(sid, pid)] = value; }
        }

        /// <summary>
        /// This method is provided to check the existence of SID/PID combinations.
        /// </summary>
        /// <param name="sid">The service ID.</param>
        /// <param name="pid">The parameter ID.</param>
        /// <returns>T if available; otherwise F.</returns>
        public bool ContainsKey( int sid, int pid )
        {
            return base.ContainsKey( CombineSidPid( sid, pid ) );
        }

        int CombineSidPid(int sid, int pid)
        {
            // The SID goes above the lower 16 bits, so sid 0x01 with pid 0x0C gives 65548. Keys
            // stay unique only while pid lies in 0..65535.
            return sid * 65536 + pid;
        }

        // disable these methods, that are necessary to be overriden by Dictionary<>
        new void Add(int key, Obd2ParameterRecord value) { }
        new bool ContainsKey(int key) { return false; }
        new Obd2ParameterRecord this[int index] { get { return null; } }
    }

}
