namespace DE.Velmerix.Parser.A2L.Data.Xcp
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;

    /// <seealso cref="DE.Velmerix.Parser.A2L.Data.AbstractElement" />
    public class XcpDaq : AbstractElement
    {
        /// <summary>
        /// Holds a DAQ block: ten fixed header values, optional flag tokens, and EVENT, DAQ_LIST,
        /// STIM and TIMESTAMP_SUPPORTED child blocks.
        /// </summary>
        public XcpDaq()
        {
        }

        /// <summary>
        /// Gets or sets the type of the address extension.
        /// </summary>
        /// <value>The type of the address extension.</value>
        public AddressExtensionType AddressExtension { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether [bit stim supported].
        /// </summary>
        /// <value><c>true</c> if [bit stim supported]; otherwise, <c>false</c>.</value>
        public bool BitStimSupported { get; set; }
        /// <summary>
        /// Gets or sets the type of the configuration.
        /// </summary>
        /// <value>The type of the configuration.</value>
        public DaqConfigType ConfigType { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether [daq alternating supported].
        /// </summary>
        /// <value><c>true</c> if [daq alternating supported]; otherwise, <c>false</c>.</value>
        public bool? DaqAlternatingSupported { get; set; }
        /// <summary>
        /// Gets the daq list.
        /// </summary>
        /// <value>The daq list.</value>
        public Collection<XcpDaqList> DaqList { get; internal set; }
        /// <summary>
        /// Gets or sets the events.
        /// </summary>
        /// <value>The events.</value>
        public Collection<XcpEvent> Events { get; internal set; }
        /// <summary>
        /// Gets or sets the identification field.
        /// </summary>
        /// <value>The identification field.</value>
        public IdentificationFieldType IdentificationField { get; set; }
        /// <summary>
        /// Gets or sets the maximum daq.
        /// </summary>
        /// <value>The maximum daq.</value>
        public uint MaxDaq { get; set; }
        /// <summary>
        /// Gets or sets the maximum event channel.
        /// </summary>
        /// <value>The maximum event channel.</value>
        public uint MaxEventChannel { get; set; }
        /// <summary>
        /// Gets or sets the maximum odt entry size.
        /// </summary>
        /// <value>The maximum odt entry size.</value>
        public byte MaxOdtEntrySize { get; set; }
        /// <summary>
        /// Gets or sets the maximum odt entry size for stim.
        /// </summary>
        /// <value>The maximum odt entry size for stim.</value>
        public byte MaxOdtEntrySizeForStim { get; set; }
        /// <summary>
        /// Gets or sets the minimum daq.
        /// </summary>
        /// <value>The minimum daq.</value>
        public byte MinDaq { get; set; }
        /// <summary>
        /// Gets or sets the odt entry size granularity.
        /// </summary>
        /// <value>The odt entry size granularity.</value>
        public Granularity OdtEntrySizeGranularity { get; set; }
        /// <summary>
        /// Gets or sets the odt entry size granularity for stim.
        /// </summary>
        /// <value>The odt entry size granularity for stim.</value>
        public Granularity OdtEntrySizeGranularityForStim { get; set; }
        /// <summary>
        /// Gets or sets the optimisation.
        /// </summary>
        /// <value>The optimisation.</value>
        public OptimisationType Optimisation { get; set; }
        /// <summary>
        /// Gets or sets the overload indication.
        /// </summary>
        /// <value>The overload indication.</value>
        public OverloadIndicationType OverloadIndication { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether [pid off supported].
        /// </summary>
        /// <value><c>true</c> if [pid off supported]; otherwise, <c>false</c>.</value>
        public bool? PidOffSupported { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether [prescaler supported].
        /// </summary>
        /// <value><c>true</c> if [prescaler supported]; otherwise, <c>false</c>.</value>
        public bool? PrescalerSupported { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether [resume supported].
        /// </summary>
        /// <value><c>true</c> if [resume supported]; otherwise, <c>false</c>.</value>
        public bool? ResumeSupported { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether [store daq supported].
        /// </summary>
        /// <value><c>true</c> if [store daq supported]; otherwise, <c>false</c>.</value>
        public bool? StoreDaqSupported { get; set; }
        /// <summary>
        /// Gets or sets the time stamp.
        /// </summary>
        /// <value>The time stamp.</value>
        public TimeStamp TimeStamp { get; set; }

        #region Constants
        /// <summary>
        /// The header has ten fixed values at positions 0 to 9. This count must equal the highest
        /// position below plus one, so adding a fixed position means raising it too.
        /// </summary>
        const int MinTokenNumber = 10;

        const int TokenPosConfigType = 0;
        const int TokenPosMaxDaq = 1;
        const int TokenPosMaxEventChannel = 2;
        const int TokenPosMinDaq = 3;
        const int TokenPosOptimisation = 4;
        const int TokenPosAddressExtension = 5;
        const int TokenPosIdField = 6;
        const int TokenPosGranularity = 7;
        const int TokenPosMaxOdtEntrySize = 8;
        const int TokenPosOverload = 9;

        /// <summary>
        /// STIM has two fixed values, granularity first and then the maximum entry size. Any tokens
        /// after them are scanned for BIT_STIM_SUPPORTED.
        /// </summary>
        const int MinTokenNumberStim = 2;

        const int TokenPosStimOdtGranularity = 0;
        const int TokenPosStimOdtEntrySize = 1;
        #endregion

        /// <summary>
        /// Reads the fixed header, then the flag tokens, then the child blocks. Only a short header
        /// sets HasError. A single unreadable value adds an error and leaves its property at the
        /// default, so callers that check HasError still accept the object.
        /// </summary>
        internal void Parse(A2LNode root)
        {
            List<Token> token = root.Token;

            // Mandatory
            #region Mandatory
            if (token.Count < XcpDaq.MinTokenNumber)
            {
                // With too few tokens, no fixed value is read at all, and the error points at the
                // first token.
                string error = string.Format(CultureInfo.InvariantCulture, A2l.ErrorRequiredTokenLineFile, root.Type, token[0].Line,
                    token[0].File);
                A2LError problem = new A2LError(token[0].Line, token[0].File, error);
                A2LParser.Instance.AddError(problem);
                this.HasError = true;
                return;
            }

            DaqConfigType cfg;
            uint tmp;
            OptimisationType optimType;
            AddressExtensionType aext;
            IdentificationFieldType idfield;
            Granularity gran;
            OverloadIndicationType overload;

            // A config type that does not parse keeps the default and, unlike the other fixed
            // values, adds no error.
            if (token[XcpDaq.TokenPosConfigType].TryParse(out cfg))
            {
                ConfigType = cfg;
            }

            if (token[XcpDaq.TokenPosMaxDaq].TryParse(out tmp))
            {
                MaxDaq = tmp;
            }
            else
            {
                // The last format argument is the 1-based position used in the message: token[1]
                // is reported as value 2, and token[9] as value 10.
                string error = string.Format(CultureInfo.CurrentUICulture, Resources.ErrorXcpDaqValueUnreadable, token[1], root.Type, 2);
                A2LError problem = new A2LError(root.Token[1].Line, root.Token[1].File, error);
                A2LParser.Instance.AddError(problem);
            }

            if (token[XcpDaq.TokenPosMaxEventChannel].TryParse(out tmp))
            {
                MaxEventChannel = tmp;
            }
            else
            {
                string error = string.Format(CultureInfo.CurrentUICulture, Resources.ErrorXcpDaqValueUnreadable, token[2], root.Type, 3);
                A2LError problem = new A2LError(root.Token[2].Line, root.Token[2].File, error);
                A2LParser.Instance.AddError(problem);
            }

            if (token[XcpDaq.TokenPosMinDaq].TryParse(out tmp))
            {
                // MinDaq is a byte, so in an unchecked context the cast keeps only the low 8 bits;
                // for example 300 becomes 44. MaxOdtEntrySize below is cast the same way.
                MinDaq = (byte)tmp;
            }
            else
            {
                string error = string.Format(CultureInfo.CurrentUICulture, Resources.ErrorXcpDaqValueUnreadable, token[3], root.Type, 4);
                A2LError problem = new A2LError(root.Token[3].Line, root.Token[3].File, error);
                A2LParser.Instance.AddError(problem);
            }

            if (token[XcpDaq.TokenPosOptimisation].TryParse(out optimType))
            {
                Optimisation = optimType;
            }
            else
            {
                string error = string.Format(CultureInfo.CurrentUICulture, Resources.ErrorXcpDaqValueUnreadable, token[4], root.Type, 5);
                A2LError problem = new A2LError(root.Token[4].Line, root.Token[4].File, error);
                A2LParser.Instance.AddError(problem);
            }

            if (token[XcpDaq.TokenPosAddressExtension].TryParse(out aext))
            {
                this.AddressExtension = aext;
            }
            else
            {
                string error = string.Format(CultureInfo.CurrentUICulture, Resources.ErrorXcpDaqValueUnreadable, token[5], root.Type, 6);
                A2LError problem = new A2LError(root.Token[5].Line, root.Token[5].File, error);
                A2LParser.Instance.AddError(problem);
            }

            if (token[XcpDaq.TokenPosIdField].TryParse(out idfield))
            {
                this.IdentificationField = idfield;
            }
            else
            {
                string error = string.Format(CultureInfo.CurrentUICulture, Resources.ErrorXcpDaqValueUnreadable, token[6], root.Type, 7);
                A2LError problem = new A2LError(root.Token[6].Line, root.Token[6].File, error);
                A2LParser.Instance.AddError(problem);
            }

            if (token[XcpDaq.TokenPosGranularity].TryParse(out gran))
            {
                this.OdtEntrySizeGranularity = gran;
            }
            else
            {
                string error = string.Format(CultureInfo.CurrentUICulture, Resources.ErrorXcpDaqValueUnreadable, token[7], root.Type, 8);
                A2LError problem = new A2LError(root.Token[7].Line, root.Token[7].File, error);
                A2LParser.Instance.AddError(problem);
            }

            if (token[XcpDaq.TokenPosMaxOdtEntrySize].TryParse(out tmp))
            {
                MaxOdtEntrySize = (byte)tmp;
            }
            else
            {
                string error = string.Format(CultureInfo.CurrentUICulture, Resources.ErrorXcpDaqValueUnreadable, token[8], root.Type, 9);
                A2LError problem = new A2LError(root.Token[8].Line, root.Token[8].File, error);
                A2LParser.Instance.AddError(problem);
            }

            if (token[XcpDaq.TokenPosOverload].TryParse(out overload))
            {
                OverloadIndication = overload;
            }
            else
            {
                string error = string.Format(CultureInfo.CurrentUICulture, Resources.ErrorXcpDaqValueUnreadable, token[9], root.Type, 10);
                A2LError problem = new A2LError(root.Token[9].Line, root.Token[9].File, error);
                A2LParser.Instance.AddError(problem);
            }
            #endregion

            // Every token after the ten fixed values is read as a flag. A flag can only set its
            // property to true, so an absent flag stays null rather than false. A repeated flag
            // has no further effect.
            for (var i = XcpDaq.MinTokenNumber; i < token.Count; i++)
            {
                if (token[i].Value == Xcp.PrescalerSupported)
                {
                    this.PrescalerSupported = true;
                }
                else if (token[i].Value == Xcp.ResumeSupported)
                {
                    this.ResumeSupported = true;
                }
                else if (token[i].Value == Xcp.PidOffSupported)
                {
                    this.PidOffSupported = true;
                }
                else if (token[i].Value == Xcp.DaqAlternatingSupported)
                {
                    this.DaqAlternatingSupported = true;
                }
                else if (token[i].Value == Xcp.StoreDaqSupported)
                {
                    this.StoreDaqSupported = true;
                }
                else
                {
                    string error = string.Format(CultureInfo.CurrentUICulture, Resources.ErrorUnknownTag, token[i].Value, root.Type);
                    A2LError problem = new A2LError(root.Token[i].Line, root.Token[i].File, error);
                    A2LParser.Instance.AddError(problem);
                }
            }

            // Collections are created on the first matching child, so Events and DaqList stay
            // null, not empty, when there is no such child. Children that set HasError are
            // dropped.
            foreach (A2LNode child in root.Elements)
            {
                if (child.Type == Xcp.Event)
                {
                    if (this.Events == null)
                    {
                        this.Events = new Collection<XcpEvent>();
                    }

                    XcpEvent evt = new XcpEvent();
                    evt.Parse(child);

                    if (evt.HasError == false)
                    {
                        this.Events.Add(evt);
                    }
                }
                else if (child.Type == Xcp.DaqList)
                {
                    if (this.DaqList == null)
                    {
                        this.DaqList = new Collection<XcpDaqList>();
                    }

                    XcpDaqList list = new XcpDaqList();
                    list.Parse(child);

                    if (list.HasError == false)
                    {
                        this.DaqList.Add(list);
                    }
                }
                else if (child.Type == Xcp.Stim)
                {
                    // STIM values overwrite the stim properties directly, so a later STIM block
                    // overrides an earlier one.
                    this.ParseStim(child);
                }
                else if (child.Type == Xcp.TimestampSupported)
                {
                    // Each TIMESTAMP_SUPPORTED child that parses replaces the previous one, so the
                    // last valid block wins.
                    TimeStamp ts = new TimeStamp();
                    ts.Parse(child);

                    if (ts.HasError == false)
                    {
                        this.TimeStamp = ts;
                    }
                }
                else
                {
                    string error = string.Format(CultureInfo.CurrentUICulture, Resources.ErrorUnknownBlock, child.Type, root.Type);
                    A2LError problem = new A2LError(child.Line, child.File, error);
                    A2LParser.Instance.AddError(problem);
                }
            }
        }

        /// <summary>
        /// A block that fails CheckTokens returns without setting HasError. Unreadable values are
        /// skipped, and no error is added here. Trailing tokens other than BIT_STIM_SUPPORTED are
        /// ignored.
        /// </summary>
        private void ParseStim(A2LNode node)
        {
            List<Token> token = node.Token;

            if (node.CheckTokens(XcpDaq.MinTokenNumberStim) == false)
            {
                return;
            }

            Granularity gran;
            byte eSize;

            if (token[XcpDaq.TokenPosStimOdtGranularity].TryParse(out gran))
            {
                this.OdtEntrySizeGranularityForStim = gran;
            }

            if (token[XcpDaq.TokenPosStimOdtEntrySize].TryParse(out eSize))
            {
                this.MaxOdtEntrySizeForStim = eSize;
            }

            for (var i = XcpDaq.MinTokenNumberStim; i < token.Count; i++)
            {
                if (token[i].Value == Xcp.BitStimSupported)
                {
                    this.BitStimSupported = true;
                }
            }
        }
    }
}
