/*
 * Reads a BUS node into a name, a numeric flag word and a bus kind. Token 0 is the name and token
 * 1 the flags. Every later token is treated as a kind tag: Ethercat and XcpOnUdpIP are created
 * without reading further tokens, while Can reads its own parameters and returns an index, and the
 * tag loop resumes after that index. Failures either set HasError or go to the parser's error
 * report, and parsing continues wherever it can.
 */
using log4net;
using System.Collections.Generic;

namespace DE.Velmerix.Parser.A2L.Data.VelmerixX
{
    public class Bus : AbstractElement
    {
        internal const string A2lName = "BUS";
        private const int MinTokenNumber = 2;
        private const int TokenPosName = 0;
        private const int TokenPosFlags = 1;

        internal Bus()
        {
        }

        #region Properties

        public string Name
        {
            get; internal set;
        }

        public uint BusFlags
        {
            get; internal set;
        }

        public BusType BusType { get; internal set; }

        #endregion

        internal void Parse(A2LNode node)
        {
            if (!node.CheckTokens(MinTokenNumber))
            {
                HasError = true;
                return;
            }

            IList<Token> tokens = node.Token;
            Name = tokens[TokenPosName].Value;
            // Name is kept even when the flags fail. An unreadable flag token marks the element
            // faulty and forces the flags to 0.
            if (tokens[TokenPosFlags].TryParse(out uint flagValue))
            {
                BusFlags = flagValue;
            }
            else
            {
                HasError = true;
                BusFlags = 0;
            }

            // Each recognised tag replaces BusType, so when several kind tags appear the last one
            // wins.
            for (int i = 2; i < tokens.Count; i++)
            {
                string tag = tokens[i].Value;

                switch (tag)
                {
                    case "BUS_ETHERCAT":
                        BusType = new Data.VelmerixX.BusTypes.Ethercat();
                        break;
                    case "BUS_CAN":
                        var can = new Data.VelmerixX.BusTypes.Can();
                        i = can.Parse(tokens, i);
                        BusType = can;
                        break;
                    case "BUS_XCPONUDPIP":
                        BusType = new Data.VelmerixX.BusTypes.XcpOnUdpIP();
                        break;
                    default:
                        A2LParser.Instance.ReportErrorTag(node, tokens[i]);
                        break;
                }
            }
        }
    }
}
