namespace DE.Velmerix.Parser.A2L.Data.Xcp
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    /// <summary>
    /// DAQ list configuration
    /// </summary>
    public class XcpDaqList : AbstractElement
    {
        public XcpDaqList()
        {
        }

        /// <summary>
        /// Gets or sets the event fixed.
        /// </summary>
        /// <value>The event fixed.</value>
        public uint? EventFixed { get; set; }
        /// <summary>
        /// Gets or sets the first pid.
        /// </summary>
        /// <value>The first pid.</value>
        public byte? FirstPid { get; set; }
        /// <summary>
        /// Gets or sets the type of the list.
        /// </summary>
        /// <value>The type of the list.</value>
        public DaqListType? ListType { get; set; }
        /// <summary>
        /// Gets or sets the maximum odt.
        /// </summary>
        /// <value>The maximum odt.</value>
        public byte? MaxOdt { get; set; }
        /// <summary>
        /// Gets or sets the maximum odt entries.
        /// </summary>
        /// <value>The maximum odt entries.</value>
        public byte? MaxOdtEntries { get; set; }
        /// <summary>
        /// Gets or sets the number.
        /// </summary>
        /// <value>The number.</value>
        public uint Number { get; set; }
        /// <summary>
        /// Gets the predefined instance.
        /// </summary>
        /// <value>The predefined.</value>
        public Collection<XcpOdt> Predefined { get; internal set; }
        /// <summary>
        /// Gets or sets a value indicating whether [packed mode supported].
        /// </summary>
        /// <value><c>true</c> if [packed mode supported]; otherwise, <c>false</c>.</value>
        public bool PackedModeSupported { get; set; }

        const int MinTokenNumber = 1;

        const int TokenPosNumber = 0;

        /// <summary>
        /// The first token is the list number. After it, each keyword takes the next token as its
        /// value through ++i, while the flag DAQ_PACKED_MODE_SUPPORTED takes none. Unknown tokens
        /// are skipped without an error.
        /// </summary>
        internal void Parse(A2LNode node)
        {
            if (node.CheckTokens(XcpDaqList.MinTokenNumber) == false)
            {
                this.HasError = true;
                return;
            }

            List<Token> token = node.Token;
            uint tmp;

            // An unreadable number leaves Number at 0 and does not set HasError.
            if (token[XcpDaqList.TokenPosNumber].TryParse(out tmp))
            {
                this.Number = tmp;
            }

            for (var i = 1; i < token.Count; i++)
            {
                switch (token[i].Value)
                {
                    case Xcp.DaqListType:
                        DaqListType type;
                        if (token[++i].TryParse(out type))
                        {
                            // Optional values stay null when their keyword is absent or its value
                            // does not parse.
                            this.ListType = type;
                        }
                        break;
                    case Xcp.MaxOdt:
                        if (token[++i].TryParse(out tmp))
                        {
                            // In an unchecked context the byte cast keeps only the low 8 bits, so
                            // a MAX_ODT of 256 becomes 0. The same holds for MAX_ODT_ENTRIES and
                            // FIRST_PID.
                            this.MaxOdt = (byte)tmp;
                        }
                        break;
                    case Xcp.MaxOdtEntries:
                        if (token[++i].TryParse(out tmp))
                        {
                            this.MaxOdtEntries = (byte)tmp;
                        }
                        break;
                    case Xcp.FirstPid:
                        if (token[++i].TryParse(out tmp))
                        {
                            this.FirstPid = (byte)tmp;
                        }
                        break;
                    case Xcp.EventFixed:
                        if (token[++i].TryParse(out tmp))
                        {
                            this.EventFixed = tmp;
                        }
                        break;
                    case Xcp.AttDLPackedModeSuppd:
                        this.PackedModeSupported = true;
                        break;
                    default:
                        // Since nothing follows the switch inside the loop, continue acts the same
                        // as break here.
                        continue;
                }
            }

            // Each PREDEFINED child replaces the collection, so only the last one is kept. Inner
            // children other than ODT are ignored, and ODTs with HasError are dropped.
            foreach (A2LNode child in node.Elements)
            {
                if (child.Type == Xcp.Predefined)
                {
                    this.Predefined = new Collection<XcpOdt>();

                    foreach (A2LNode inner in child.Elements)
                    {
                        if (inner.Type == Xcp.Odt)
                        {
                            XcpOdt odt = new XcpOdt();
                            odt.Parse(inner);

                            if (odt.HasError == false)
                            {
                                this.Predefined.Add(odt);
                            }
                        }
                    }
                }
            }
        }
    }
}
