/*
 * Builds a measurement channel from one CHANNEL node in three stages: seven fixed positional
 * tokens, then optional keyword groups in any order, then nested child nodes. A fixed numeric
 * field that fails to parse sets HasError, and IfDataVelmerixX then leaves the whole channel out.
 * A keyword group that fails only leaves its own property unset. Each multi-token group has its
 * own class, whose Parse takes the token list and the keyword's index and returns the index the
 * scan continues from.
 */
using System.Collections.Generic;
using DE.Velmerix.Parser.A2L.Data.VelmerixX.ChannelData;

namespace DE.Velmerix.Parser.A2L.Data.VelmerixX
{

    public class Channel : AbstractElement
    {
        /// <summary>
        /// Node type name that IfDataVelmerixX matches to create a Channel.
        /// </summary>
        internal const string TokenA2LName = "CHANNEL";

        /// <summary>
        /// Number of fixed positional tokens; it is also the index where the keyword scan begins.
        /// </summary>
        private const int MinTokenNumber = 7;

        /// <summary>
        /// Zero-based positions of the fixed tokens within the node's token list.
        /// </summary>
        private const int PosName = 0;
        private const int PosDevice = 1;
        private const int PosNo = 2;
        private const int PosFlags = 3;
        private const int PosRange = 4;
        private const int PosUnit = 5;
        private const int PosPolarity = 6;

        /// <summary>
        /// Keywords are compared with ==, so matching is exact and case-sensitive.
        /// </summary>
        private const string NameBiPolar = "BIPOLAR";
        private const string NameFilter = "FILTER";
        private const string NameMeshNumber = "MESH_NUMBER";
        private const string NameMsp = "MSP";
        private const string NameSupply = "SENSSUPPLY";
        private const string NameStg = "STG";
        private const string NameScaling = "TPSCALE";
        private const string NameZeroCompensation = "ZCMP";
        private const string NameZeroMode = "ZMODE";
        private const string NameInvert = "INVERT";
        private const string NamePtmm = "PTMM";
        private const string NameCntA = "CNTA";
        private const string NameCal = "CAL";

        /// <summary>
        /// Invert becomes true only when the INVERT keyword appears. The nullable and object
        /// properties stay null when their keyword or child node is absent.
        /// </summary>
        internal Channel()
        {
            Invert = false;
        }


        public string Name { get; internal set; }
        public string DeviceRef { get; internal set; }
        public uint ChannelNo { get; internal set; }
        public uint ChannelFlags { get; internal set; }
        public double Range { get; internal set; }
        public uint Unit { get; internal set; }
        public bool Bipolar { get; internal set; }

        public Filter Filter { get; internal set; }
        public uint? MeshNumber { get; internal set; }
        public int? MspNumber { get; internal set; }
        public double? SensorSupply { get; internal set; }
        public StrainGauge Stg { get; internal set; }
        public TwoPointScaling Scaling { get; internal set; }
        public ZeroCompensation Zero { get; internal set; }
        public CompensationMode Mode { get; internal set; }
        public bool Invert { get; internal set; }
        public Ptmm Ptmm { get; internal set; }
        public CntA CntModule { get; internal set; }
        public Cal Cal { get; internal set; }
        public OutMmDbcData OutMmDbcData { get; internal set; }

        public TedsData TedsData { get; internal set; }

        public SensorData SensorData { get; internal set; }

        public TedsControl TedsControl { get; internal set; }

        internal void Parse(A2LNode node)
        {
            // If CheckTokens(7) fails, none of the fixed positions below are read and the channel
            // is flagged.
            if (!node.CheckTokens(MinTokenNumber))
            {
                HasError = true;
                return;
            }

            List<Token> token = node.Token;
            Name = token[PosName].Value;
            DeviceRef = token[PosDevice].Value;
            // val is reused for every uint field. A failed parse sets HasError, but parsing
            // continues, so the later fields are still filled.
            uint val;
            if (token[PosNo].TryParse(out val))
                ChannelNo = val;
            else
                HasError = true;
            if (token[PosFlags].TryParse(out val))
                ChannelFlags = val;
            else
                HasError = true;
            double range;
            if (token[PosRange].TryParse(out range))
                Range = range;
            else
                HasError = true;
            if (token[PosUnit].TryParse(out val))
                Unit = val;
            else
                HasError = true;
            // Only the exact text BIPOLAR gives true; any other polarity token gives false.
            Bipolar = token[PosPolarity].Value == NameBiPolar;


            // Scans the tokens after the fixed ones. When a sub-parser returns an index, the
            // loop's i++ then steps past it. Tokens that match no keyword are passed over one at a
            // time.
            for (int i = MinTokenNumber; i < token.Count; i++)
            {
                if (token[i].Value == NameFilter)
                {
                    // A Filter whose parse fails is discarded, and the channel's own HasError is
                    // left unchanged.
                    Filter filter = new Filter();
                    i = filter.Parse(token, i);
                    if (!filter.HasError)
                        Filter = filter;
                }
                else if (token[i].Value == NameMeshNumber)
                {
                    // A single-value keyword moves i onto its value token, so the loop's i++ lands
                    // on the token after that value. An unparsable value leaves MeshNumber null.
                    i++;
                    if (token[i].TryParse(out val))
                        MeshNumber = val;
                }
                else if (token[i].Value == NameMsp)
                {
                    i++;
                    if (token[i].TryParse(out int mspVal))
                        MspNumber = mspVal;
                }
                else if (token[i].Value == NameSupply)
                {
                    i++;
                    if (token[i].TryParse(out double supply))
                        SensorSupply = supply;
                }
                else if (token[i].Value == NameStg)
                {
                    var stg = new StrainGauge();
                    i = stg.Parse(token, i);
                    if (!stg.HasError)
                        Stg = stg;
                }
                else if (token[i].Value == NameScaling)
                {
                    var scaling = new TwoPointScaling();
                    i = scaling.Parse(token, i);
                    if (!scaling.HasError)
                        Scaling = scaling;
                }
                else if (token[i].Value == NameZeroCompensation)
                {
                    var zero = new ZeroCompensation();
                    i = zero.Parse(token, i);
                    if (!zero.HasError)
                        Zero = zero;
                }
                else if (token[i].Value == NameZeroMode)
                {
                    var mode = new CompensationMode();
                    i = mode.Parse(token, i);
                    if (!mode.HasError)
                        Mode = mode;
                }
                else if (token[i].Value == NameInvert)
                {
                    // INVERT has no value token; its presence alone sets the flag.
                    Invert = true;
                }
                else if (token[i].Value == NamePtmm)
                {
                    var ptmm = new Ptmm();
                    i = ptmm.Parse(token, i);
                    if (!ptmm.HasError)
                        Ptmm = ptmm;
                }
                else if (token[i].Value == NameCntA)
                {
                    var cntA = new CntA();
                    i = cntA.Parse(token, i);
                    if (!cntA.HasError)
                        CntModule = cntA;
                }
                else if (token[i].Value == NameCal)
                {
                    var cal = new Cal();
                    i = cal.Parse(token, i);
                    if (!cal.HasError)
                        Cal = cal;
                }
                else if (token[i].Value == "OUTMMDBCDATA")
                {
                    OutMmDbcData outmmDbsData = new OutMmDbcData();
                    i = outmmDbsData.Parse(token, i);
                    if (!outmmDbsData.HasError)
                    {
                        OutMmDbcData = outmmDbsData;
                    }
                }
                else if (token[i].Value == "TEDScontrol")
                {
                    var tedsControl = new TedsControl();
                    i = tedsControl.Parse(token, i);
                    if (!tedsControl.HasError)
                    {
                        TedsControl = tedsControl;
                    }
                }
            }
            // Child nodes are handled after all tokens. Unknown child types are ignored, and a
            // later valid SENSOR_DATA or TEDSdata node replaces an earlier one.
            foreach (var nestNode in node.Elements)
            {
                if (nestNode.Type == "SENSOR_DATA")
                {
                    var sensorData = new SensorData();
                    sensorData.Parse(nestNode);
                    if (!sensorData.HasError)
                    {
                        SensorData = sensorData;
                    }
                }
                else if (nestNode.Type == "TEDSdata")
                {
                    var tedsData = new TedsData();
                    tedsData.Parse(nestNode);
                    if (!tedsData.HasError)
                    {
                        TedsData = tedsData;
                    }
                }
            }
        }
    }
}
