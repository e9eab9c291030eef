/*
 * Reads an XCP PROTOCOL_LAYER block into a version, seven timeouts, frame sizes, byte order,
 * address granularity, optional command lists, a seed/key function name and a communication mode.
 * Parse first reads twelve fixed positional tokens, then walks the remaining tokens as keywords.
 * The communication mode can come either as inline tokens, handled by ParseCommunicationMode,
 * which returns the last index it consumed to the caller's loop, or as a sub-block, handled by
 * ParseCommunicationModeBlock. Problems go to the shared A2LParser error list; a failed positional
 * read simply leaves its property at the default.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace DE.Velmerix.Parser.A2L.Data.Xcp
{
    /// <summary>
    /// ASAP2 spec, chapter 'PROTOCOL_LAYER'
    /// </summary>
    public class ProtocolLayer : AbstractElement
    {
        #region constructor
        /// <summary>
        /// The timeout array is made once here with TimeoutCount zeroed slots, so GetTimeout works
        /// before Parse has run.
        /// </summary>
        internal ProtocolLayer()
        {
            timeouts = new uint[TimeoutCount];
        }
        #endregion

        #region public methods
        /// <summary>
        /// Retrieves a timeout parameter value at the specified array position.
        /// </summary>
        /// <param name="index">index of the timeout to return, valid range is 0 .. TimeoutCount</param>
        /// <returns>timeout value in [ms]</returns>
        public uint GetTimeout(int index)
        {
            // The array index is used directly, so the valid range is 0 to TimeoutCount - 1 (0 to
            // 6).
            try
            {
                return timeouts[index];
            }
            catch(IndexOutOfRangeException ex)
            {
                // Index errors, negative ones included, are rethrown as
                // ArgumentOutOfRangeException with the original as inner exception, so callers see
                // an argument error and not an array error.
                throw new ArgumentOutOfRangeException(Resources.TimeoutIndexException, ex);
            }
        }

        /// <summary>
        /// Sets a timeout parameter at the specified array position.
        /// </summary>
        /// <param name="index">index of the timeout to return, valid range is 0 .. TimeoutCount</param>
        /// <param name="value">timeout in [ms] to set, must be 0 .. uint.MAXValue</param>
        public void SetTimeout(int index, uint value)
        {
            // Shares GetTimeout's index range and its translation of the exception.
            try
            {
                timeouts[index] = value;
            }
            catch (IndexOutOfRangeException ex)
            {
                throw new ArgumentOutOfRangeException(Resources.TimeoutIndexException, ex);
            }
        }
        #endregion

        #region internal methods
        /// <summary>
        /// The tokens exclude the block keyword: positions 0 to 11 are positional fields and the
        /// rest are optional keywords.
        /// </summary>
        internal void Parse(A2LNode node)
        {
            bool retVal=true;
            uint value;
            ByteOrder byteorder;
            Granularity addrGranularity; 
            // With fewer than twelve tokens the block is marked bad, one error is reported, and
            // nothing else is read.
            if (node.Token.Count < MinTokenNumber)
            {
                HasError |= retVal;
                string error = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                                A2l.ErrorRequiredTokenLineFile,
                                                node.Type, node.Token[0].Line, node.Token[0].File);
                A2LError errorObj = new A2LError(node.Token[0].Line
                                              , node.Token[0].File
                                              , error);
                A2LParser.Instance.AddError(errorObj);
                return;
            }

            if (node.Token[TokenPosVersion].TryParse( out value))
            {
                Version = value;
            }
            else
            {
                // The position passed is 1-based, so the version is reported as value 1.
                string error = string.Format(System.Globalization.CultureInfo.CurrentUICulture
                              , Resources.ErrorXcpProtocolValueUnreadable
                              , node.Token[TokenPosVersion]       // token value
                              , node.Type       // name of current block
                              , TokenPosVersion + 1);           // requested value name
                A2LError errorObj = new A2LError(node.Token[TokenPosVersion].Line
                                              , node.Token[TokenPosVersion].File
                                              , error);
                A2LParser.Instance.AddError(errorObj);
            }
            //TIMEOUT
            for (int i = 0; i < TimeoutCount; i++)
            {
              // Timeout i comes from token 1 + i, so tokens 1 to 7 fill slots 0 to 6. An
              // unreadable one keeps its previous value without an error.
              if (node.Token[TokenPosTimeout + i].TryParse(out value))
              {
                  SetTimeout(i, value);
              }
            }
            
            //MAX_CTO
            if (node.Token[TokenPosMaxCto].TryParse(out value))
            {
                // The value is read as uint and cast to byte, which keeps only the low 8 bits, so
                // 264 becomes 8.
                MaxCto = (byte)value;
            }

            // MaxDto keeps the full uint.
            if (node.Token[TokenPosMaxDto].TryParse(out value))
            {
                MaxDto = value;
            }
            //BYTE ORDER
            if (node.Token[TokenPosByteOrder].TryParse(out byteorder))
            {
                // The byte order and the granularity below are parsed straight into their enums;
                // words not in those enums leave the defaults.
                ByteOrder = byteorder;
            }
            //Address Granularity
            if (node.Token[TokenPosGranularity].TryParse(out addrGranularity))
            {
                // Position 11 is the last fixed field, so the optional scan starts at
                // MinTokenNumber.
                AddressGranularity = addrGranularity;
            }
            //Now Check more Optional Presentations
            for (int i= MinTokenNumber; i < node.Token.Count; i++)
            {
                // Each optional keyword that takes a value advances i itself, and the loop's i++
                // then moves to the next keyword.
                if (node.Token[i].Value == "OPTIONAL_CMD")
                {
                    // The next token is the command name; a name not in CommandCode is skipped
                    // without an error.
                    i++;       
                    if (node.Token[i].TryParse(out CommandCode cmd))
                    {
                        // The collection is made only when the first command is found, so it stays
                        // null when no OPTIONAL_CMD appears.
                        if (OptionalCommands == null)
                        {
                            OptionalCommands = new Collection<CommandCode>();
                        }
                       
                        OptionalCommands.Add(cmd);
                    }
                }
                else if (node.Token[i].Value == "OPTIONAL_LEVEL1_CMD")
                {
                    i++;       
                    // Level-1 commands follow the same lazy-creation rule in a separate
                    // collection.
                    if (node.Token[i].TryParse(out Lev1CommandCode lev1cmd))
                    {
                        if (Lev1OptionalCommands == null)
                        {
                            Lev1OptionalCommands = new Collection<Lev1CommandCode>();
                        }
                       
                        Lev1OptionalCommands.Add(lev1cmd);
                    }
                }
                else if (node.Token[i].Value == "SEED_AND_KEY_EXTERNAL_FUNCTION")
                {
                    i++;       
                    // The raw token text is kept as the function name; a repeated keyword
                    // overwrites it.
                    SeedKeyFunction = node.Token[i].Value;
                }

                else if (node.Token[i].Value == "COMMUNICATION_MODE_SUPPORTED")
                {
                    // The helper returns the index of the last token it used, so the loop's i++
                    // continues right after the communication-mode tokens.
                    i = ParseCommunicationMode(node, i);
                }
                else
                {

                    // Values that follow an unknown keyword are each reported as unknown too,
                    // because i only advances by one.
                    string error = string.Format(System.Globalization.CultureInfo.CurrentUICulture
                    , Resources.ErrorUnknownTag
                    , node.Token[i].Value       // token value
                    , node.Type);               // name of current block
                    A2LError errorObj = new A2LError(node.Token[i].Line
                                                     , node.Token[i].File
                                                     , error);
                    A2LParser.Instance.AddError(errorObj);
                }
            }

            // Sub-blocks are processed after the inline tokens, so a COMMUNICATION_MODE_SUPPORTED
            // sub-block replaces an inline mode.
            foreach (A2LNode subNode in node.Elements)
            {

                if (subNode.Type == "COMMUNICATION_MODE_SUPPORTED")
                {
                    ParseCommunicationModeBlock(subNode);
                    
                }
                else
                {
                    string error = string.Format(System.Globalization.CultureInfo.CurrentUICulture
                    , Resources.ErrorUnknownBlock
                    , subNode.Type       // block type
                    , node.Type);      // name of current block

                    // The error is placed at the parent block's first token and not at the
                    // sub-block.
                    A2LError errorObj = new A2LError(node.Token[0].Line
                                                     , node.Token[0].File
                                                     , error);
                    A2LParser.Instance.AddError(errorObj);
                }
        }
        }

        /// <summary>
        /// Reads the inline form "COMMUNICATION_MODE_SUPPORTED BLOCK [SLAVE] [MASTER size sep]" or
        /// "... INTERLEAVED queueSize", starting at the keyword's index.
        /// </summary>
        private int ParseCommunicationMode(A2LNode node, int tokenPos)
        {
            try
            {
                // Steps from the keyword to the mode word; with no mode word the method throws,
                // and only IndexOutOfRangeException is caught here.
                tokenPos++;
                if (tokenPos >= node.Token.Count)
                {
                    throw new ArgumentException("COMMUNICATION_MODE_SUPPORTED");
                }
                //BLOCK Handling
                if (node.Token[tokenPos].Value == "BLOCK")
                {
                    // SLAVE and MASTER may come in any order, and the loop below runs until the
                    // tokens end or an unknown word appears.
                    Block block = new Block();
                    tokenPos++;
                    if (tokenPos >= node.Token.Count)
                    {
                        throw new ArgumentException("BLOCK");
                    }
                    while (tokenPos < node.Token.Count )
                    {                      
                        if (node.Token[tokenPos].Value == "SLAVE")
                            {
                                block.SlaveBlockModeSupported = true;
                            }
                        else if (node.Token[tokenPos].Value == "MASTER")
                            {
                                // MASTER takes two values: the maximum block size, then the
                                // minimum separation time.
                                block.MasterBlockMode = new MasterBlock();
                                tokenPos++;
                                if (tokenPos >= node.Token.Count)
                                {
                                    throw new ArgumentException("MASTER");
                                }
                                // The post-increment steps onto the separation-time token whether
                                // or not the size parsed.
                                if (node.Token[tokenPos++].TryParse(out byte max))
                                {
                                    block.MasterBlockMode.MaxBlockSize = max;
                                }
                                if (tokenPos >= node.Token.Count)
                                {
                                    throw new ArgumentException("MASTER");
                                }
                                // The separation time is read as a byte and widened into the uint
                                // property.
                                if (node.Token[tokenPos].TryParse(out byte minsep))                            
                                {
                                    block.MasterBlockMode.MinSeparationTime = minsep;
                                }
                            }
                        else
                        {
                            string error = string.Format(System.Globalization.CultureInfo.CurrentUICulture
                                , Resources.ErrorUnknownTag
                                , node.Token[tokenPos].Value       // token value
                                , "BLOCK");        
                                A2LError errorObj = new A2LError(node.Token[tokenPos].Line
                                                                 , node.Token[tokenPos].File
                                                                 , error);
                                A2LParser.Instance.AddError(errorObj);
                                // Steps back one so the caller's i++ lands on the unknown word
                                // again. That way a following keyword such as OPTIONAL_CMD is
                                // still handled by Parse, after it has been reported here as
                                // unknown in BLOCK.
                                tokenPos--; //Telling the caller there was a Problem.
                            break;
                        }
                        // Moves past the SLAVE token or the separation-time token. When the list
                        // ends, tokenPos equals Count and the caller's loop stops.
                        tokenPos++;
                    }
                   
                    // A BLOCK mode is stored even when it holds no SLAVE or MASTER setting.
                    CommunicationMode = block;
                }
                 //Interleaved Handling
                else if (node.Token[tokenPos].Value == "INTERLEAVED")
                {
                    Interleaved interleaved = new Interleaved();
                    tokenPos++;
                    if (tokenPos >= node.Token.Count)
                    {
                        throw new ArgumentException("INTERLEAVED");
                    }

                    // If the queue size cannot be read, the mode is not set and no error is
                    // reported. tokenPos stays on that token so the caller skips it.
                    if (node.Token[tokenPos].TryParse(out uint queueSize))
                    {
                        // The cast keeps only the low 8 bits, so 300 becomes 44.
                        interleaved.QueueSize = (byte)queueSize;
                        CommunicationMode = interleaved;
                    }
                }
                else
                {
                    // An unknown mode word is reported, and the returned index makes the caller
                    // skip it.
                    string error = string.Format(System.Globalization.CultureInfo.CurrentUICulture
                    , Resources.ErrorUnknownTag
                    , node.Token[tokenPos].Value       // token value
                    , "COMMUNICATION_MODE_SUPPORTED");          
                    A2LError errorObj = new A2LError(node.Token[tokenPos].Line
                                                        , node.Token[tokenPos].File
                                                        , error);
                    A2LParser.Instance.AddError(errorObj);
                }
            }
            catch (IndexOutOfRangeException ex)
            {
                // The message receives only the exception text, and the error is placed at the
                // block's first token.
                string error = string.Format(System.Globalization.CultureInfo.CurrentUICulture
                      , Resources.ErrorIncompleteElement, ex.Message);             
                A2LError errorObj = new A2LError(node.Token[0].Line
                                                    , node.Token[0].File
                                                      , error);
                A2LParser.Instance.AddError(errorObj);
            }
            // Returns the index of the last consumed token, or one before an unknown word inside
            // BLOCK.
            return tokenPos;
        }

        /// <summary>
        /// Reads the sub-block form: the block's own tokens may hold INTERLEAVED with a queue size,
        /// and BLOCK appears as a child node with SLAVE and MASTER tokens.
        /// </summary>
        private void ParseCommunicationModeBlock(A2LNode node)
        {
            uint tokenPos = 0;
            // An enumerator is used so each value is fetched with MoveNext and a missing value
            // shows up as false instead of an index error.
            var tokenEnum = node.Token.GetEnumerator();
            //Block handling is optional, because INTERLEAVED can be without block.
            if (tokenEnum.MoveNext())
            {
                 //INTERLEAVED Handling
                if (tokenEnum.Current.Value == "INTERLEAVED")
                {
                    Interleaved interleaved = new Interleaved();
                    // A missing queue size throws an ArgumentException, which this method does not
                    // catch, so it leaves Parse.
                    if (!tokenEnum.MoveNext())
                    {
                        throw new ArgumentException("INTERLEAVED");
                    }

                    if (tokenEnum.Current.TryParse(out uint queueSize))
                    {
                        interleaved.QueueSize = (byte)queueSize;
                        CommunicationMode = interleaved;
                    }
                    tokenPos++;
                }
                else
                {
                    // Only the first token is checked; any tokens after the first word or after
                    // the queue size are ignored.
                    string error = string.Format(System.Globalization.CultureInfo.CurrentUICulture
                        , Resources.ErrorUnknownTag
                        , tokenEnum.Current.Value       // token value
                        , "COMMUNICATION_MODE_SUPPORTED");          
                    A2LError errorObj = new A2LError(tokenEnum.Current.Line
                                                     , tokenEnum.Current.File
                                                     , error);
                    A2LParser.Instance.AddError(errorObj);
                }
            }
            // Children are handled after the tokens, so a BLOCK child replaces an INTERLEAVED mode
            // set above.
            foreach (var subNode in node.Elements)
            {
                if (subNode.Type == "BLOCK")
                {
                    var tokenBlockEnum = subNode.Token.GetEnumerator();
                    // An empty BLOCK throws an ArgumentException, which this method does not
                    // catch.
                    if (!tokenBlockEnum.MoveNext())
                    { 
                        throw new ArgumentException("BLOCK");
                    }
                    Block block = new Block();
                    // The do-while is needed because the first MoveNext has already been done to
                    // check for an empty block.
                    do
                    {
                        
                        if (tokenBlockEnum.Current.Value == "SLAVE")
                        {
                            block.SlaveBlockModeSupported = true;
                        }
                        else if (tokenBlockEnum.Current.Value == "MASTER")
                        {
                            // As in the inline form, MASTER consumes the next two tokens as block
                            // size and separation time, and each missing one throws.
                            block.MasterBlockMode = new MasterBlock();
                            if (!tokenBlockEnum.MoveNext())
                            {
                                throw new ArgumentException("MASTER");
                            }
                            if (tokenBlockEnum.Current.TryParse(out byte max))
                            {
                                block.MasterBlockMode.MaxBlockSize = max;
                            }
                            if (!tokenBlockEnum.MoveNext())
                            {
                                throw new ArgumentException("MASTER");
                            }
                            if (tokenBlockEnum.Current.TryParse(out byte minsep))                            
                            {
                                block.MasterBlockMode.MinSeparationTime = minsep;
                            }
                            tokenPos++;
                        }
                        else
                        {
                            string error = string.Format(System.Globalization.CultureInfo.CurrentUICulture
                            , Resources.ErrorUnknownTag
                            , tokenBlockEnum.Current.Value       // token value
                            , "BLOCK");        
                            A2LError errorObj = new A2LError(tokenBlockEnum.Current.Line
                                                                , tokenBlockEnum.Current.File
                                                                , error);
                            A2LParser.Instance.AddError(errorObj);
                            // The block keeps what was read before the unknown word and is still
                            // assigned below.
                            break;
                        }
                    } while (tokenBlockEnum.MoveNext());

                    // Each BLOCK child replaces the mode, so the last one wins.
                    CommunicationMode = block;
                }
                else
                {
                    string error = string.Format(System.Globalization.CultureInfo.CurrentUICulture
                    , Resources.ErrorUnknownBlock
                    , subNode.Type       // block type
                    , "COMMUNICATION_MODE_SUPPORTED");          // name of current block
                    // Unlike the error in Parse, this one uses the child's own line and file.
                    A2LError errorObj = new A2LError(subNode.Line
                                                     , subNode.File
                                                     , error);
                    A2LParser.Instance.AddError(errorObj);
                }
            }
        }
        #endregion

        #region private fields
        /// <summary>
        /// Public so callers can bound the index they pass to GetTimeout and SetTimeout.
        /// </summary>
        public const uint TimeoutCount = 7;
        /// <summary>
        /// Twelve fields are required: version, seven timeouts, MAX_CTO, MAX_DTO, byte order and
        /// granularity.
        /// </summary>
        private const int MinTokenNumber = 12;
        private const int TokenPosVersion = 0;
        private const int TokenPosTimeout = 1;
        private const int TokenPosMaxCto = 8;
        private const int TokenPosMaxDto = 9;
        private const int TokenPosByteOrder = 10;
        private const int TokenPosGranularity = 11;

        /// <summary>
        /// Reached only through GetTimeout and SetTimeout, so index errors are reported in a single
        /// form.
        /// </summary>
        private uint[] timeouts;
        #endregion

        #region public Properties

        /// <summary>
        /// <para>Address granularity of XCP server. BYTE, WORD or DWORD are valid.</para>
        /// </summary>
        public Granularity AddressGranularity { get; set; }

        /// <summary>
        /// <para>Byte order of XCP server. MSB_FIRST or MSB_LAST are valid.</para>
        /// </summary>
        public ByteOrder ByteOrder { get; set; }

        /// <summary>
        /// <para>Defines supported communication mode. BlockMode or Interleaved are valid.</para>
        /// </summary>
        public CommunicationMode CommunicationMode { get; set; }

        /// <summary>
        /// <para>Maximum XCP CTO in bytes. 0-255.</para>
        /// </summary>
        public byte MaxCto { get; set; }

        /// <summary>
        /// <para>Maximum XCP DTO in bytes. Max 4294967295L.</para>
        /// </summary>
        public uint MaxDto { get; set; }

        /// <summary>
        /// <para>Listing of all additional optional Commands.</para>
        /// </summary>
        public Collection<CommandCode> OptionalCommands { get; private set; }

        /// <summary>
        /// <para>Listing of all additional optional Level 1 Commands.</para>
        /// </summary>
        public Collection<Lev1CommandCode> Lev1OptionalCommands { get; private set; }

        /// <summary>
        /// <para>Name of the external Seed and Key function</para>
        /// </summary>
        public string SeedKeyFunction { get; set; }

        /// <summary>
        /// <para>Protocol layer version. Must be: 0x101: XCP 1.1 standard for CAN; 0x200: XCP 2.0 CAN; 0x201: XCP 2.0 TCP/UDP</para>
        /// </summary>
        public uint Version { get; set; }
        #endregion
    }
}
