/*
 * Parses a MOD_PAR node into a comment, a dictionary of system constants and a list of memory
 * layouts and segments. Parse reads the node's own tokens first and its sub nodes after. It
 * creates SystemConstants and Memory lazily, so each stays null when the node has no matching
 * entry. Module hands the resulting SystemConstants to each COMPU_METHOD it parses after this
 * block.
 */
using System;
using System.Collections.Generic;

namespace DE.Velmerix.Parser.A2L.Data
{
    /// <summary>
    /// Describes the module's specific parameters.
    /// </summary>
    public class ModPar : AbstractElement
    {
        internal const string ModParIdentifier = "MOD_PAR";
        private const string SystemConstant = "SYSTEM_CONSTANT";

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the ModPar class.
        /// </summary>
        internal ModPar()
        {
            Comment = string.Empty;
        }
        #endregion //Constructor

        #region Properties
        /// <summary>
        /// Gets the comment.
        /// </summary>
        public string Comment { 
            get; 
            protected set; 
        }


        /// <summary>
        /// Gets the memory layout.
        /// </summary>
        public System.Collections.ObjectModel.Collection<MemoryLayout> Memory
        {
            get;
            private set;
        }


        /// <summary>
        /// Gets the global System Constants.
        /// </summary>
        public Dictionary<string, string> SystemConstants
        {
            get;
            private set;
        }
        #endregion //Properties

        #region Implementation
        internal virtual void Parse(A2LNode node)
        {
            var enu = node.Token.GetEnumerator();
            // The first token, when present, is always taken as the comment, so the keyword scan
            // below starts with the second token.
            if (enu.MoveNext())
            {
                Comment = enu.Current.Value;
            }
            while (enu.MoveNext())
            {
                if (enu.Current.Value == SystemConstant)
                {
                    if (SystemConstants == null)
                    {
                        SystemConstants = new Dictionary<string, string>();
                    }
                    // A SYSTEM_CONSTANT keyword is followed by a name token and a value token; if
                    // the tokens run out before both are read, the pair is dropped.
                    if(enu.MoveNext())
                    {
                        var key = enu.Current.Value;
                        if(enu.MoveNext())
                        {
                            var val = enu.Current.Value;
                            // On a repeated name the first value is kept, e.g. constants X=1 then
                            // X=2 leave X mapped to 1.
                            if (!SystemConstants.ContainsKey(key))
                            {
                                SystemConstants.Add(key, val);
                            }
                            // else ignore, our wersion of A2L knows only
                            // global system constants.
                        }
                    }
                }
            }
            // parse sub nodes
            foreach(var subNode in node.Elements)
            {
                if (subNode.Type == A2L.MemoryLayout)
                {
                    if(Memory == null)
                    {
                        Memory = new System.Collections.ObjectModel.Collection<MemoryLayout>();
                    }
                    var memLay = new MemoryLayout();
                    memLay.Parse(subNode);
                    // The result of Parse is not checked, so each layout or segment is added even
                    // when its HasError is set.
                    Memory.Add(memLay);
                }
                else if (subNode.Type == A2L.MemorySegment)
                {
                    if (Memory == null)
                    {
                        Memory = new System.Collections.ObjectModel.Collection<MemoryLayout>();
                    }
                    // MemorySegment derives from MemoryLayout, so it fits in Memory. Because the
                    // variable is typed MemorySegment, the segment's own Parse runs, with its
                    // name, long identifier, memory type and attribute tokens, rather than the
                    // layout's Parse.
                    var memSeg = new MemorySegment();
                    memSeg.Parse(subNode);
                    Memory.Add(memSeg);
                }
            }
        }
        #endregion //Implementation
    } // end of class ModPar
} // end of namespace DE.Velmerix.Parser.A2L.Data
