/*
 * Turns the flat token list of a CAN_FD block into nullable CAN FD settings. The loop reads each
 * token as a keyword and, for every keyword except MAX_DLC_REQUIRED, takes the next token as its
 * value. An unreadable value or an unknown keyword adds an error to the shared A2LParser instance,
 * and parsing goes on. Running out of tokens throws, and the catch turns that into a single
 * incomplete-element error. A property left null means its keyword was absent or its value could
 * not be read.
 */
using System;
using System.Globalization;
using System.Linq;
using DE.Velmerix.Parser.A2L.Data;

namespace DE.Velmerix.Parser.A2L.Data.Xcp
{
    /// <summary>
    /// Reflects the CAN_FD element in an IF_DATA XCP
    /// </summary>
    public class CanFdParams : AbstractElement
    {
        /// <summary>
        /// The constructor is internal, so only this assembly can create the object; callers fill
        /// it through Parse.
        /// </summary>
        internal CanFdParams()
        {
        }

        /// <summary>
        /// Every setting is nullable so that a keyword absent from the block stays distinguishable
        /// from a value of zero or false.
        /// </summary>
        public uint? MaxDlc { get; set; }
        public ulong? Baudrate { get; set; }
        public byte? SamplePoint { get; set; }
        public uint? SecondarySamplePoint { get; set; }
        public byte? BtlCycles { get; set; }
        public byte? Sjw { get; set; }
        public SyncEdgeType? SyncEdge { get; set; }
        public bool? MaxDlcRequired { get; set; }
        public bool? TdcOn { get; set; }

        internal void Parse(A2LNode node)
        {
            // The node's tokens are read in order; the block's own keyword is not among them,
            // since the first token is already treated as a keyword.
            var tkns = node.Token;
            // Holds the keyword token of the current step so the catch can report where the parse
            // stopped; it is not moved onto value tokens.
            Token t = null;
            
            // The try covers every tkns[i] read after an i++, so a keyword that ends the list
            // without its value ends the whole parse in the catch.
            try
            {
                //<MAX_DLC>
                //<CAN_FD_DATA_TRANSFER_BAUDRATE>
                //<SAMPLE_POINT>
                //<SECONDARY_SAMPLE_POINT>
                //<BTL_CYCLES>
                //<SJW>
                //<SYNC_EDGE>
                //<MAX_DLC_REQUIRED>
                //<TRANSCEIVER_DELAY_COMPENSATION>
                for (int i = 0; i < tkns.Count; i++)
                {
                    // The parse assumes the list strictly alternates keyword, value, except for
                    // flag keywords.
                    t = tkns[i];
                    string key = t.Value;

                    if (key == "MAX_DLC")
                    {
                        // Moves onto the value token so that the loop's own i++ then lands on the
                        // next keyword; for "MAX_DLC 64 SJW 2", i=0 is MAX_DLC, i=1 reads 64, and
                        // the loop moves to i=2 for SJW.
                        i++;
                        if (tkns[i].TryParse(out uint res))
                        {
                            MaxDlc = res;
                        }
                        else
                        {
                            // The message takes the unreadable token text and the keyword it
                            // belongs to, and uses the user's UI culture because it is shown to
                            // people.
                            string error = string.Format(CultureInfo.CurrentUICulture
                                                         , Resources.ErrorXcpTransportValueUnreadable
                                                         , tkns[i].Value       // token value
                                                         , "MAX_DLC"); // name of current block
                            // The error carries the value token's own line and file, not those of
                            // the block.
                            A2LError errorObj = new A2LError(tkns[i].Line
                                                          , tkns[i].File
                                                          , error);
                            A2LParser.Instance.AddError(errorObj);
                        }
                    }
                    else if (key == "CAN_FD_DATA_TRANSFER_BAUDRATE")
                    {
                        i++;
                        // The baud rate is read as ulong because it is stored as ulong.
                        if (tkns[i].TryParse(out ulong res))
                        {
                            Baudrate = res;
                        }
                        else
                        {
                            string error = string.Format(CultureInfo.CurrentUICulture
                                                         , Resources.ErrorXcpTransportValueUnreadable
                                                         , tkns[i].Value                         // token value
                                                         , "CAN_FD_DATA_TRANSFER_BAUDRATE");     // name of current block
                            A2LError errorObj = new A2LError(tkns[i].Line
                                                          , tkns[i].File
                                                          , error);
                            A2LParser.Instance.AddError(errorObj);
                        }
                    }
                    else if (key == "SAMPLE_POINT")
                    {
                        i++;
                        if (tkns[i].TryParse(out uint res))
                        {
                            // The value is read as uint and capped at 255 before the byte cast, so
                            // 300 is stored as 255 instead of wrapping round to 44.
                            SamplePoint = (byte)Math.Min(res, 0xff);
                        }
                        else
                        {
                            string error = string.Format(CultureInfo.CurrentUICulture
                                                         , Resources.ErrorXcpTransportValueUnreadable
                                                         , tkns[i].Value       // token value
                                                         , "SAMPLE_POINT"); // name of current block
                            A2LError errorObj = new A2LError(tkns[i].Line
                                                          , tkns[i].File
                                                          , error);
                            A2LParser.Instance.AddError(errorObj);
                        }
                    }
                    else if (key == "BTL_CYCLES")
                    {
                        i++;
                        if (tkns[i].TryParse(out uint res))
                        {
                            // The same 255 cap as SAMPLE_POINT keeps the byte cast from wrapping.
                            BtlCycles = (byte)Math.Min(res, 0xff);
                        }
                        else
                        {
                            string error = string.Format(CultureInfo.CurrentUICulture
                                                         , Resources.ErrorXcpTransportValueUnreadable
                                                         , tkns[i].Value       // token value
                                                         , "BTL_CYCLES"); // name of current block
                            A2LError errorObj = new A2LError(tkns[i].Line
                                                          , tkns[i].File
                                                          , error);
                            A2LParser.Instance.AddError(errorObj);
                        }
                    }
                    else if (key == "SJW")
                    {
                        i++;
                        if (tkns[i].TryParse(out uint res))
                        {
                            // The same 255 cap keeps the byte cast from wrapping.
                            Sjw = (byte)Math.Min(res, 0xff);
                        }
                        else
                        {
                            string error = string.Format(CultureInfo.CurrentUICulture
                                                         , Resources.ErrorXcpTransportValueUnreadable
                                                         , tkns[i].Value       // token value
                                                         , "SJW"); // name of current block
                            A2LError errorObj = new A2LError(tkns[i].Line
                                                          , tkns[i].File
                                                          , error);
                            A2LParser.Instance.AddError(errorObj);
                        }
                    }
                    else if (key == "SYNC_EDGE")
                    {
                        i++;
                        // The value must parse into the SyncEdgeType enum; any other word is
                        // reported as unreadable.
                        if (tkns[i].TryParse(out SyncEdgeType res))
                        {
                            SyncEdge = res;
                        }
                        else
                        {
                            string error = string.Format(CultureInfo.CurrentUICulture
                                                         , Resources.ErrorXcpTransportValueUnreadable
                                                         , tkns[i].Value       // token value
                                                         , "SYNC_EDGE"); // name of current block
                            A2LError errorObj = new A2LError(tkns[i].Line
                                                          , tkns[i].File
                                                          , error);
                            A2LParser.Instance.AddError(errorObj);
                        }
                    }
                    else if (key == "MAX_DLC_REQUIRED")
                    {
                        // This is a bare flag with no value, so i is not advanced; the property
                        // becomes true, or stays null if the keyword is missing.
                        MaxDlcRequired = true;
                    }
                    else if (key == "SECONDARY_SAMPLE_POINT")
                    {
                        i++;
                        if (tkns[i].TryParse(out uint res))
                        {
                            // Unlike SAMPLE_POINT, this value is kept as a full uint with no cap.
                            SecondarySamplePoint = res;
                        }
                        else
                        {
                            string error = string.Format(CultureInfo.CurrentUICulture
                                                         , Resources.ErrorXcpTransportValueUnreadable
                                                         , tkns[i].Value       // token value
                                                         , "SECONDARY_SAMPLE_POINT"); // name of current block
                            A2LError errorObj = new A2LError(tkns[i].Line
                                                          , tkns[i].File
                                                          , error);
                            A2LParser.Instance.AddError(errorObj);
                        }
                    }
                    else if (key == "TRANSCEIVER_DELAY_COMPENSATION")
                    {
                        i++;
                        // The value may be ON, OFF or a number, and the words are checked first.
                        var tok = tkns[i];
                        if (tok.Value == "ON")
                        {
                            TdcOn = true;
                        }
                        else if (tok.Value == "OFF")
                        {
                            TdcOn = false;
                        }
                        else if (tok.TryParse(out uint res))
                        {
                            // Any nonzero number counts as on, so "2" gives true and "0" gives
                            // false.
                            TdcOn = res != 0;
                        }
                        else
                        {
                            string error = string.Format(CultureInfo.CurrentUICulture
                                                         , Resources.ErrorXcpTransportValueUnreadable
                                                         , tkns[i].Value       // token value
                                                         , "TRANSCEIVER_DELAY_COMPENSATION"); // name of current block
                            A2LError errorObj = new A2LError(tkns[i].Line
                                                          , tkns[i].File
                                                          , error);
                            A2LParser.Instance.AddError(errorObj);
                        }
                    }
                    else
                    {
                        // The unknown keyword does not advance i, so a value token after it is
                        // also taken as a keyword and reported on the next pass.
                        string error = string.Format(CultureInfo.CurrentUICulture
                                                     , Resources.ErrorUnknownTag
                                                     , tkns[i].Value       // token value
                                                     , "CAN_FD");          // name of current block
                        A2LError errorObj = new A2LError(tkns[i].Line
                                                      , tkns[i].File
                                                      , error);
                        A2LParser.Instance.AddError(errorObj);
                    }
                    
                }
            }
            catch
            {
                // Settings read before the failure stay set. The message names the token in t, or
                // "CAN_FD" when no token had been reached.
                string error = string.Format(CultureInfo.CurrentUICulture
                             , Resources.ErrorIncompleteElement, t?.Value ?? "CAN_FD", "MAX_DLC");
                // With t set, the error points at the keyword whose value was missing; otherwise
                // it falls back to the node's own line and file.
                A2LError errorObj = new A2LError(t?.Line ?? node.Line, t?.File ?? node.File, error);
                Parser.A2L.A2LParser.Instance.AddError(errorObj);
            }
        }
    }
}
