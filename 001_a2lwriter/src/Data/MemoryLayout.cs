using System.Collections.ObjectModel;

namespace DE.Velmerix.Parser.A2L.Data
{
    /// <summary>
    /// Represents a MEMORY_LAYOUT element.
    /// </summary>
    public class MemoryLayout : AbstractElement
    {
        #region Addendum
        /// <summary>
        /// No offset value.
        /// </summary>
        public const int NoOffset = -1;
        /// <summary>
        /// Size of the offset array.
        /// </summary>
        public const int OffsetCount = 5;
        /// <summary>
        /// Reserved for Program Code.
        /// </summary>
        internal const string Code = "PRG_CODE";
        /// <summary>
        /// Reserved for Program Data.
        /// </summary>
        internal const string Data = "PRG_DATA";
        /// <summary>
        /// Key word to detect a memory layout node.
        /// </summary>
        internal const string KeyWord = "MEMORY_LAYOUT";
        /// <summary>
        /// Reserved for internal decisions.
        /// </summary>
        internal const string Reserved = "PRG_RESERVED";
        /// <summary>
        /// Token positions within MEMORY_LAYOUT: program type, address, size, then OffsetCount
        /// offsets starting at index 3. That is why Parse needs at least 8 tokens.
        /// </summary>
        private const int PosProgType = 0;
        private const int PosAddress = 1;
        private const int PosSize = 2;
        private const int PosBaseOffset = 3;

        #region Fields
        /// <summary>
        /// Every slot starts as NoOffset (-1), so an offset that was never parsed reads back as -1.
        /// </summary>
        private int[] offset = new int[OffsetCount] { NoOffset, NoOffset, NoOffset, NoOffset, NoOffset };
        #endregion //Fields
        #endregion //Addendum

        #region Constructor

        /// <summary>
        /// Creates an instance of the MemoryLayout class.
        /// </summary>
        internal MemoryLayout()
        {
            // Created here, not lazily, because ParseSubNodes adds to it directly.
            IfData = new Collection<IfData>();
        }
        #endregion //Constructor

        #region Methods
        /// <summary>
        /// Gets the address of the memory.
        /// </summary>
        /// <value>Use the memory layout modifier and the BaseOffset
        /// value to calucalte the real address.</value>
        public uint Address
        {
            get;
            set;
        }


        /// <summary>
        /// Gets a list of IF_DATA nodes.
        /// </summary>
        public Collection<IfData> IfData
        {
            get;
            private set;
        }


        /// <summary>
        /// Gets the ProgramType.
        /// </summary>
        public ProgramType ProgramType
        {
            get;
            set;
        }


        /// <summary>
        /// Gets the size of the memory.
        /// </summary>
        public uint Size
        {
            get;
            set;
        }
        #endregion //Methods

        #region Internal Methods

        /// <summary>
        /// Gets the value of the base offset for the memory layout, that is declared.
        /// </summary>
        /// <param name="idx">The desired offset between 0 and 4.</param>
        /// <returns>The offset value.</returns>
        public int GetOffset(int idx)
        {
            // idx must be 0 to OffsetCount - 1; any other value throws IndexOutOfRangeException.
            return offset[idx];
        }


        /// <summary>
        /// Sets the offset vector for the memory Layout.
        /// </summary>
        /// <param name="idx">The desired offset between 0 and 4.</param>
        /// <param name="offset">The new offset value.</param>
        public void SetOffset(int idx, int offset)
        {
            this.offset[idx] = offset;
        }


        /// <summary>
        /// Parses the node.
        /// </summary>
        /// <param name="node">The memory layout node.</param>
        /// <returns>
        /// False if an error is detected, otherwise true.
        /// </returns>
        internal bool Parse(A2LNode node)
        {
            var token = node.Token;
            // With fewer than 8 tokens the header values keep their defaults and no error is
            // flagged, but sub nodes are still parsed.
            if (token.Count >= 8)
            {
                ProgramType pt;
                if (!token[PosProgType].TryParse(out pt))
                {
                    HasError = true;
                }
                else
                {
                    ProgramType = pt;
                }

                uint add;
                // The same variable is reused for the size token; each value is assigned before
                // the next TryParse.
                if (!token[PosAddress].TryParse(out add))
                {
                    HasError = true;
                }
                else
                {
                    Address = add;
                }

                if (!token[PosSize].TryParse(out add))
                {
                    HasError = true;
                }
                else
                {
                    Size = add;
                }

                int offset;
                for (int idx = 0; idx < 5; ++idx)
                {
                    // Each offset is parsed on its own. A bad one flags an error and leaves its
                    // slot at NoOffset, while the remaining offsets are still read.
                    if (!token[PosBaseOffset + idx].TryParse(out offset))
                    {
                        HasError = true;
                    }
                    else
                    {
                        SetOffset(idx, offset);
                    }
                }
            }
            ParseSubNodes(node);
            // The result reflects every error flagged on this object so far, not only those from
            // this call.
            return !HasError;
        }


        /// <summary>
        /// Only IF_DATA sub nodes are read. Unknown IF_DATA names and blocks with parse errors are
        /// left out silently.
        /// </summary>
        internal void ParseSubNodes(A2LNode node)
        {
            foreach (var subNode in node.Elements)
            {
                if (subNode.Type == A2L.If_Data)
                {
                    if (subNode.Token.Count >= 1)
                    {
                        var ctor = IfDataFactory.Instance.GetIfDataConstructor(subNode.Token[0].Value);
                        if (ctor != null)
                        {
                            var id = ctor.Invoke(null) as IfData;
                            if (id != null)
                            {
                                id.Parse(subNode);
                                if (!id.HasError)
                                {
                                    IfData.Add(id);
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion //Internal Methods
    }// end of class MemortLayout
} // end of namespace DE.Velmerix.Parser.A2L.Data
