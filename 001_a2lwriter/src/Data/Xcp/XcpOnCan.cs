/*
 * Parses an XCP_ON_CAN node in two passes. The token pass reads the version from token 0 and then
 * walks keyword tokens, most of which take the next token as their value. The child pass turns
 * nested blocks into CAN id lists, the shared DAQ, protocol, time-correlation and event
 * parameters, and CAN FD settings. Optional settings are nullable, so an absent keyword stays null
 * and can be told apart from zero. Unreadable values and unknown keywords or blocks are reported
 * through A2LParser.Instance.AddError with the offending line and file, and parsing continues. In
 * this file only a missing version token sets HasError.
 */
using log4net;
using System;
using System.Collections.ObjectModel;
using System.Globalization;

namespace DE.Velmerix.Parser.A2L.Data.Xcp
{
    public class XcpOnCan : TransportLayer
    {
        private const int MinTokenNumber = 1;
        private const int TokenPosVersion = 0;

        /// <summary>
        /// Both collections exist from construction, so callers can enumerate them even when no id
        /// block was parsed or Parse never ran.
        /// </summary>
        internal XcpOnCan()
        {
            DaqListCanIds = new Collection<DaqListId>();
            EventCanIds = new Collection<EventId>();
        }

        #region Properties

        public ulong? Baudrate
        {
            get;
            set;
        }

        public byte? BtlCycles
        {
            get;
            set;
        }

        public uint? CanIdBroadcast
        {
            get;
            set;
        }

        public uint? CanIdMaster
        {
            get;
            set;
        }

        public bool? CanIdMasterIncremental
        {
            get;
            set;
        }

        public uint? CanIdSlave
        {
            get;
            set;
        }

        public Collection<DaqListId> DaqListCanIds
        {
            get;
            private set;
        }

        public Collection<EventId> EventCanIds
        {
            get;
            private set;
        }

        /// <summary>
        /// MaxDlcRequired and MeasurementSplitAllowed become true when their keyword appears and
        /// otherwise stay null; parsing never sets them to false.
        /// </summary>
        public bool? MaxDlcRequired
        {
            get;
            set;
        }

        public ulong? MaxBusLoad
        {
            get;
            set;
        }

        public bool? MeasurementSplitAllowed
        {
            get;
            set;
        }

        public byte? SamplePoint
        {
            get;
            set;
        }

        public SampleRateType? SampleRate
        {
            get;
            set;
        }

        public byte? Sjw
        {
            get;
            set;
        }

        public SyncEdgeType? SyncEdge
        {
            get;
            set;
        }

        /// <summary>
        /// Version is not nullable. An unreadable version token leaves 0 and, unlike the keyword
        /// values, reports nothing.
        /// </summary>
        public uint Version
        {
            get;
            set;
        }

        /// <summary>
        /// Stays null unless a CAN_FD block parses without error.
        /// </summary>
        public CanFdParams CanFd { get; set; }

        #endregion

        internal override void Parse(A2LNode node)
        {
            if (!node.CheckTokens(MinTokenNumber))
            {
                HasError = true;
                return;
            }

            var tokenList = node.Token;

            if (tokenList[TokenPosVersion].TryParse(out uint tokenValue))
            {
                Version = tokenValue;
            }

            // Starts at 1 because token 0 is the version. Each value-taking case moves i onto its
            // value token, so the loop's i++ resumes at the following keyword. For example,
            // "CAN_ID_MASTER 1792 SJW 1" reads 1792 and resumes at SJW.
            for (int i = 1; i < tokenList.Count; i++)
            {
                var tag = tokenList[i].Value;
                switch (tag)
                {
                    // When the value is unreadable, CanIdBroadcast keeps its previous value, which
                    // is null on a first parse. An error naming the raw value text and the keyword
                    // is recorded, and the value token is still consumed.
                    case "CAN_ID_BROADCAST":
                        i++;
                        if (tokenList[i].TryParse(out tokenValue))
                        {
                            CanIdBroadcast = tokenValue;
                        }
                        else
                        {
                            string message = string.Format(CultureInfo.CurrentUICulture, Resources.ErrorXcpTransportValueUnreadable, tokenList[i].Value, "CAN_ID_BROADCAST");
                            A2LError error = new A2LError(tokenList[i].Line, tokenList[i].File, message);
                            A2LParser.Instance.AddError(error);
                        }

                        break;

                    // CAN_ID_MASTER and CAN_ID_SLAVE follow the same uint path. A repeated keyword
                    // overwrites the earlier value.
                    case "CAN_ID_MASTER":
                        i++;
                        if (tokenList[i].TryParse(out tokenValue))
                        {
                            CanIdMaster = tokenValue;
                        }
                        else
                        {
                            string message = string.Format(CultureInfo.CurrentUICulture, Resources.ErrorXcpTransportValueUnreadable, tokenList[i].Value, "CAN_ID_MASTER");
                            A2LError error = new A2LError(tokenList[i].Line, tokenList[i].File, message);
                            A2LParser.Instance.AddError(error);
                        }

                        break;

                    case "CAN_ID_SLAVE":
                        i++;
                        if (tokenList[i].TryParse(out tokenValue))
                        {
                            CanIdSlave = tokenValue;
                        }
                        else
                        {
                            string message = string.Format(CultureInfo.CurrentUICulture, Resources.ErrorXcpTransportValueUnreadable, tokenList[i].Value, "CAN_ID_SLAVE");
                            A2LError error = new A2LError(tokenList[i].Line, tokenList[i].File, message);
                            A2LParser.Instance.AddError(error);
                        }

                        break;

                    // BAUDRATE, and MAX_BUS_LOAD further down, are read as ulong, which is wider
                    // than the uint CAN id values.
                    case "BAUDRATE":
                        i++;
                        if (tokenList[i].TryParse(out ulong baudValue))
                        {
                            Baudrate = baudValue;
                        }
                        else
                        {
                            string message = string.Format(CultureInfo.CurrentUICulture, Resources.ErrorXcpTransportValueUnreadable, tokenList[i].Value, "BAUDRATE");
                            A2LError error = new A2LError(tokenList[i].Line, tokenList[i].File, message);
                            A2LParser.Instance.AddError(error);
                        }

                        break;

                    // SAMPLE_POINT, BTL_CYCLES and SJW are parsed straight into byte-sized values,
                    // with no cast from a wider type.
                    case "SAMPLE_POINT":
                        i++;
                        if (tokenList[i].TryParse(out byte pointValue))
                        {
                            SamplePoint = pointValue;
                        }
                        else
                        {
                            string message = string.Format(CultureInfo.CurrentUICulture, Resources.ErrorXcpTransportValueUnreadable, tokenList[i].Value, "SAMPLE_POINT");
                            A2LError error = new A2LError(tokenList[i].Line, tokenList[i].File, message);
                            A2LParser.Instance.AddError(error);
                        }

                        break;

                    // SAMPLE_RATE and SYNC_EDGE are parsed into their enum types. Text that
                    // TryParse cannot map is reported the same way as any other unreadable value.
                    case "SAMPLE_RATE":
                        i++;
                        if (tokenList[i].TryParse(out SampleRateType sampleValue))
                        {
                            SampleRate = sampleValue;
                        }
                        else
                        {
                            string message = string.Format(CultureInfo.CurrentUICulture, Resources.ErrorXcpTransportValueUnreadable, tokenList[i].Value, "SAMPLE_RATE");
                            A2LError error = new A2LError(tokenList[i].Line, tokenList[i].File, message);
                            A2LParser.Instance.AddError(error);
                        }

                        break;

                    case "BTL_CYCLES":
                        i++;
                        if (tokenList[i].TryParse(out byte cyclesValue))
                        {
                            BtlCycles = cyclesValue;
                        }
                        else
                        {
                            string message = string.Format(CultureInfo.CurrentUICulture, Resources.ErrorXcpTransportValueUnreadable, tokenList[i].Value, "BTL_CYCLES");
                            A2LError error = new A2LError(tokenList[i].Line, tokenList[i].File, message);
                            A2LParser.Instance.AddError(error);
                        }

                        break;

                    case "SJW":
                        i++;
                        if (tokenList[i].TryParse(out byte sjwValue))
                        {
                            Sjw = sjwValue;

                        }
                        else
                        {
                            string message = string.Format(CultureInfo.CurrentUICulture, Resources.ErrorXcpTransportValueUnreadable, tokenList[i].Value, "SJW");
                            A2LError error = new A2LError(tokenList[i].Line, tokenList[i].File, message);
                            A2LParser.Instance.AddError(error);
                        }

                        break;

                    case "SYNC_EDGE":
                        i++;
                        if (tokenList[i].TryParse(out SyncEdgeType edgeValue))
                        {
                            SyncEdge = edgeValue;
                        }
                        else
                        {
                            string message = string.Format(CultureInfo.CurrentUICulture, Resources.ErrorXcpTransportValueUnreadable, tokenList[i].Value, "SYNC_EDGE");
                            A2LError error = new A2LError(tokenList[i].Line, tokenList[i].File, message);
                            A2LParser.Instance.AddError(error);
                        }

                        break;

                    // This keyword carries no value, so only its own token is consumed.
                    case "MAX_DLC_REQUIRED":
                        MaxDlcRequired = true;
                        break;

                    case "MAX_BUS_LOAD":
                        i++;
                        if (tokenList[i].TryParse(out ulong loadValue))
                        {
                            MaxBusLoad = loadValue;
                        }
                        else
                        {
                            string message = string.Format(CultureInfo.CurrentUICulture, Resources.ErrorXcpTransportValueUnreadable, tokenList[i].Value, "MAX_BUS_LOAD");
                            A2LError error = new A2LError(tokenList[i].Line, tokenList[i].File, message);
                            A2LParser.Instance.AddError(error);
                        }

                        break;

                    case "MEASUREMENT_SPLIT_ALLOWED":
                        MeasurementSplitAllowed = true;
                        break;

                    // The layer instance name is copied verbatim from the next token, with no
                    // parse step and no error path.
                    case TransportLayerInstance:
                        i++;
                        LayerInstance = tokenList[i].Value;
                        break;

                    // An unknown keyword consumes only its own token. If a value followed it, that
                    // value is read as a keyword on the next pass and reported too.
                    default:
                        string message1 = string.Format(CultureInfo.CurrentUICulture, Resources.ErrorUnknownTag, tokenList[i].Value, "XCP_ON_CAN");
                        A2LError error1 = new A2LError(tokenList[i].Line, tokenList[i].File, message1);
                        A2LParser.Instance.AddError(error1);
                        break;
                }
            }

            // DAQ_LIST_CAN_ID and EVENT_CAN_ID_LIST append to their collections, so repeated
            // blocks accumulate. A block whose parse sets HasError is dropped here without a
            // further report.
            foreach (var child in node.Elements)
            {
                var childType = child.Type;
                switch (childType)
                {
                    case "DAQ_LIST_CAN_ID":
                        DaqListCanId canId = new DaqListCanId();
                        canId.Parse(child);
                        if (!canId.HasError)
                        {
                            DaqListCanIds.Add(canId);
                        }

                        break;

                    case "EVENT_CAN_ID_LIST":
                        EventCanId eventCanId = new EventCanId();
                        eventCanId.Parse(child);
                        if (!eventCanId.HasError)
                        {
                            EventCanIds.Add(eventCanId);
                        }

                        break;

                    // Parameters is created by the first of the four shared blocks, so it stays
                    // null when none of them appear. Each block has a single slot: a repeat
                    // replaces the earlier value, while a failed block leaves the earlier value in
                    // place.
                    case "DAQ":
                        if (Parameters == null)
                        {
                            Parameters = new CommonParameters();
                        }

                        var daq = new XcpDaq();
                        daq.Parse(child);
                        if (!daq.HasError)
                        {
                            Parameters.Daq = daq;
                        }

                        break;

                    case "PROTOCOL_LAYER":
                        if (Parameters == null)
                        {
                            Parameters = new CommonParameters();
                        }

                        var protocol = new ProtocolLayer();
                        protocol.Parse(child);
                        if (!protocol.HasError)
                        {
                            Parameters.ProtocolLayer = protocol;
                        }

                        break;

                    case "TIME_CORRELATION":
                        if (Parameters == null)
                        {
                            Parameters = new CommonParameters();
                        }

                        var timeCorrelation = new TimeCorrelation();
                        timeCorrelation.Parse(child);
                        if (!timeCorrelation.HasError)
                        {
                            Parameters.TimeCorrelation = timeCorrelation;
                        }

                        break;

                    case "DAQ_EVENT":
                        if (Parameters == null)
                        {
                            Parameters = new CommonParameters();
                        }

                        var daqEvent = new XcpDaqEvent();
                        daqEvent.Parse(child);
                        if (!daqEvent.HasError)
                        {
                            Parameters.DaqEvent = daqEvent;
                        }

                        break;

                    // CAN FD settings are stored on this object directly and do not touch
                    // Parameters.
                    case "CAN_FD":
                        var canFd = new CanFdParams();
                        canFd.Parse(child);
                        if (!canFd.HasError)
                        {
                            CanFd = canFd;
                        }
                        break;

                    // Unknown block types are reported at the child's line and file, and their
                    // content is ignored.
                    default:
                        string message = string.Format(CultureInfo.CurrentUICulture, Resources.ErrorUnknownBlock, child.Type, "XCP_ON_CAN");
                        A2LError error = new A2LError(child.Line, child.File, message);
                        A2LParser.Instance.AddError(error);
                        break;
                }
            }
        }
    }
}
