/*
 * Builds the gateway description from a GATEWAY node: the first token is the subnet mask text, and
 * the remaining tokens are scanned for SNO, MULTIECAT and the PTP_INFO, PTP_CFG and SYNC_EVT_CFG
 * groups. Unlike Channel and Device, a failed sub-group sets the gateway's own HasError, so
 * IfDataVelmerixX then discards the whole gateway.
 */
namespace DE.Velmerix.Parser.A2L.Data.VelmerixX
{
    public class Gateway : AbstractElement
    {
        internal const string TokenA2LName = "GATEWAY";


        /// <summary>
        /// Only the subnet mask is required; an empty token list flags the gateway.
        /// </summary>
        private const int MinTokenNumber = 1;
        private const int PosSubnetMask = 0;
        private const string SerNoLabel = "SNO";
        private const string MultiEcat = "MULTIECAT";


        internal Gateway()
        {
        }

        public string SubnetMask { get; internal set; }

        public uint? SerNo { get; internal set; }

        public MultiEcatMode? MultiEcatMode { get; set; }

        public PtpInfo PtpInfo { get; internal set; }

        public PtpConfig PtpConfig { get; internal set; }

        public SyncEventConfig SyncEventConfig { get; internal set; }

        internal void Parse(A2LNode node)
        {
            var token = node.Token;
            if (token.Count < MinTokenNumber)
            {
                HasError = true;
                return;
            }

            SubnetMask = token[PosSubnetMask].Value;
            // SNO and MULTIECAT move i onto their value token. Unparsable values leave the
            // nullable properties null without flagging the gateway.
            for (int i = MinTokenNumber; i < token.Count; i++)
            {
                Token t = token[i];
                if (t.Value == SerNoLabel)
                {
                    i++;
                    if (token[i].TryParse(out uint val))
                        SerNo = val;
                }
                else if (t.Value == MultiEcat)
                {
                    i++;
                    if (token[i].TryParse(out MultiEcatMode mode))
                        MultiEcatMode = mode;
                }
                else if (t.Value == PtpInfo.TokenA2LName)
                {
                    var ptp = new PtpInfo();
                    i = ptp.Parse(token, i);
                    // Here a failed sub-group marks the whole gateway as erroneous, instead of
                    // only leaving the sub-group out.
                    if (!ptp.HasError)
                        PtpInfo = ptp;
                    else
                        HasError = true;
                }
                else if (t.Value == PtpConfig.TokenA2LName)
                {
                    var ptpConfig = new PtpConfig();
                    i = ptpConfig.Parse(token, i);
                    if (!ptpConfig.HasError)
                        PtpConfig = ptpConfig;
                    else
                        HasError = true;
                }
                else if (t.Value == "SYNC_EVT_CFG")
                {
                    var evt = new SyncEventConfig();
                    i = evt.Parse(token, i);
                    if (!evt.HasError)
                        SyncEventConfig = evt;
                    else
                        HasError = true;
                }
            }
        }
    }
}
