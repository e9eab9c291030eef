/*
 * Builds a device description from one DEVICE node in three stages: ten fixed positional tokens,
 * then optional keyword tokens in any order, then nested MESH_TABLES child nodes. A fixed numeric
 * field that fails to parse sets HasError, and IfDataVelmerixX then drops the device. Failures in
 * optional keywords or child nodes only leave the matching property null or at its default. The
 * CANDEVPARAM and DEVICEPROPS groups are parsed by their own classes, which take the token list
 * and the keyword index and return the index the scan continues from.
 */
using DE.Velmerix.Parser.A2L.Data.VelmerixX.ChannelData;

namespace DE.Velmerix.Parser.A2L.Data.VelmerixX
{

    public class Device : AbstractElement
    {
        internal const string TokenA2LName = "DEVICE";

        /// <summary>
        /// Number of fixed tokens; it is also the index where the keyword scan starts.
        /// </summary>
        private const int MinTokenNumber = 10;

        private const int PosName = 0;
        private const int PosLongName = 1;
        private const int PosBusRef = 2;
        private const int PosSerNo = 3;
        private const int PosSerNoExt = 4;
        private const int PosType = 5;
        private const int PosVariant = 6;
        private const int PosFlags = 7;
        private const int PosChannelCount = 8;
        private const int PosRate = 9;

        private const string SupplyName = "SENSSUPPLY";
        private const string ByteOrderName = "BYTE_ORDER";
        private const string NameConfigHash = "CONFIGHASH";
        private const string NameResolution = "RESOLUTION";
        
        internal Device()
        {
        }

        public string Name { get; internal set; }
        public string LongIdentifier { get; internal set; }
        public string BusRef { get; internal set; }
        public uint SerNo { get; internal set; }
        public string SerNoExt { get; internal set; }
        public uint DevType { get; internal set; }
        public uint Variant { get; internal set; }
        public uint DevFlags { get; internal set; }
        public uint ChannelCount { get; internal set; }
        public ulong Rate { get; internal set; }
        public ByteOrder ByteOrder { get; internal set; }
        public CanDevParams CanDevParams { get; internal set; }
        public DeviceProperties Properties { get; internal set; }
        public double? SensorSupply { get; internal set; }

        public MeshTables Tables { get; internal set; }

        public uint? ConfigHash { get; internal set; }
        public ThResolution? Resolution { get; internal set; }

        internal void Parse(A2LNode node)
        {
            var token = node.Token;
            // With fewer than ten tokens, no field is read and the device is flagged.
            if (token.Count < MinTokenNumber)
            {
                HasError = true;
                return;
            }

            Name = token[PosName].Value;
            LongIdentifier = token[PosLongName].Value;
            BusRef = token[PosBusRef].Value;
            // SerNoExt is stored as raw text, like Name, LongIdentifier and BusRef, so none of
            // these four can set HasError.
            SerNoExt = token[PosSerNoExt].Value;
            if (token[PosSerNo].TryParse(out uint val))
                SerNo = val;
            else
                HasError = true;

            if (token[PosType].TryParse(out val))
                DevType = val;
            else
                HasError = true;
            if (token[PosVariant].TryParse(out val))
                Variant = val;
            else
                HasError = true;

            if (token[PosFlags].TryParse(out val))
                DevFlags = val;
            else
                HasError = true;

            if (token[PosChannelCount].TryParse(out val))
                ChannelCount = val;
            else
                HasError = true;

            // Rate is the only fixed field read as ulong; the other numeric fixed fields are uint.
            if (token[PosRate].TryParse(out ulong u))
                Rate = u;
            else
                HasError = true;


            // Value keywords move i onto their value so that the loop's i++ skips it, while
            // sub-parsers return their own index. Unmatched tokens are passed over one at a time,
            // and a repeated keyword overwrites the earlier value.
            for (var i = MinTokenNumber; i < token.Count; i++)
            {
                var o = token[i];
                if (o.Value == ByteOrderName)
                {
                    i++;
                    // TryParse with an enum out type maps the token to a ByteOrder value. On
                    // failure, ByteOrder keeps its default.
                    if (token[i].TryParse(out ByteOrder order))
                        ByteOrder = order;
                }
                else if (o.Value == "CANDEVPARAM")
                {
                    var canParam = new CanDevParams();
                    i = canParam.Parse(token, i);
                    if (!canParam.HasError)
                        CanDevParams = canParam;
                }
                else if (o.Value == "DEVICEPROPS")
                {
                    var props = new DeviceProperties();
                    i = props.Parse(token, i);
                    if (!props.HasError)
                        Properties = props;
                }
                else if (o.Value == SupplyName)
                {
                    i++;
                    if (token[i].TryParse(out double supply))
                        SensorSupply = supply;
                }
                else if (o.Value == NameConfigHash)
                {
                    i++;
                    if (token[i].TryParse(out uint hash))
                        ConfigHash = hash;
                }
                else if (o.Value == NameResolution)
                {
                    i++;
                    // Resolution stays null when the token after RESOLUTION does not parse as a
                    // ThResolution.
                    if (token[i].TryParse(out ThResolution res))
                        Resolution = res;
                }
                
            }

            // Only MESH_TABLES children are used. A later valid node replaces an earlier one, and
            // an invalid node leaves Tables as it was.
            foreach (var nestNode in node.Elements)
            {
                if (nestNode.Type == "MESH_TABLES")
                {
                    var data = new MeshTables();
                    data.Parse(nestNode);
                    if (!data.HasError)
                    {
                        Tables = data;
                    }
                }
            }
        }
    }
}
