/*
 * Reads a DAQ event node into three collections of event numbers: fixed, available and default.
 * Parse scans the node's tokens; FIXED_EVENT_LIST is followed in the same token list by EVENT and
 * number pairs. VARIABLE makes it read the child blocks holding the available and default lists.
 * ParseEventList collects the numbers and returns the index of the last token it used, so the
 * caller's for-loop increment resumes just after the list. Unknown tokens and child blocks are
 * reported as parser errors and do not stop parsing.
 */
namespace DE.Velmerix.Parser.A2L.Data.Xcp
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;

    /// <summary>
    /// Class for handling the xcp daq event data
    /// </summary>
    /// <seealso cref="DE.Velmerix.Parser.A2L.Data.AbstractElement" />
    public class XcpDaqEvent : AbstractElement
    {
        /// <summary>
        /// Internal, so only code in this assembly creates instances before calling Parse.
        /// </summary>
        internal XcpDaqEvent()
        { }

        /// <summary>
        /// Gets the list of available events.
        /// </summary>
        /// <value>The available events.</value>
        public Collection<uint> AvailableEvents { get; internal set; }
        /// <summary>
        /// Gets the list of default events.
        /// </summary>
        /// <value>The default events.</value>
        public Collection<uint> DefaultEvents { get; internal set; }
        /// <summary>
        /// Gets the list of fixed events.
        /// </summary>
        /// <value>The fixed events.</value>
        public Collection<uint> FixedEvents { get; internal set; }

        internal void Parse(A2LNode root)
        {
            List<Token> token = root.Token;

            for (var i = 0; i < token.Count; i++)
            {
                if (token[i].Value == Xcp.FixedEventList)
                {
                    // A second FIXED_EVENT_LIST token replaces the earlier collection instead of
                    // adding to it.
                    this.FixedEvents = new Collection<uint>();
                    // Steps past the keyword so ParseEventList starts at the first EVENT.
                    i++;
                    // Tokens FIXED_EVENT_LIST EVENT 3 EVENT 5 X: i becomes 1, 3 and 5 are added,
                    // the list stops at index 5, returns 4, and the loop's i++ lands on X.
                    i = ParseEventList(i, token, this.FixedEvents);
                }
                else if (token[i].Value == Xcp.Variable)
                {
                    // Children are scanned again each time a VARIABLE token appears, rebuilding
                    // both lists.
                    foreach (A2LNode child in root.Elements)
                    {
                        if (child.Type == Xcp.AvailableEvents)
                        {
                            this.AvailableEvents = new Collection<uint>();
                            // The returned index is ignored because the child's tokens are
                            // separate from the outer list.
                            ParseEventList(0, child.Token, this.AvailableEvents);
                        }
                        else if (child.Type == Xcp.DefaultEvents)
                        {
                            this.DefaultEvents = new Collection<uint>();
                            ParseEventList(0, child.Token, this.DefaultEvents);
                        }
                        else
                        {
                            string error = string.Format(CultureInfo.CurrentUICulture, Resources.ErrorUnknownBlock, child.Type, Xcp.Variable);
                            // The error is placed at the VARIABLE token's line and file, not at
                            // the child block.
                            A2LError problem = new A2LError(token[i].Line, token[i].File, error);
                            A2LParser.Instance.AddError(problem);
                        }
                    }
                }
                else
                {
                    string error = string.Format(CultureInfo.CurrentUICulture, Resources.ErrorUnknownTag, token[i].Value, Xcp.DaqEvent);
                    A2LError problem = new A2LError(token[i].Line, token[i].File, error);
                    A2LParser.Instance.AddError(problem);
                }
            }
        }

        static int ParseEventList(int start, List<Token> token, Collection<uint> list)
        {
            var i = start;

            // Stops at the first token that is not EVENT; if the number after EVENT does not
            // parse, i is not advanced and that token is tested as a marker.
            while (i < token.Count && token[i].Value == Xcp.Event)
            {
                i++;
                uint evId;

                if (i < token.Count && token[i].TryParse(out evId))
                {
                    list.Add(evId);
                    i++;
                }
            }

            // Returns one before the stopping token; with start 1 and token[1] = X it returns 0,
            // so the caller's loop revisits X.
            return --i;
        }
    }
}
