using System;
using System.Collections.Generic;

namespace DE.Velmerix.Parser.A2L.Data
{
    /// <summary>
    /// Represents a MEMORY_SEGMENT element.
    /// </summary>
    /// <remarks>Memory range characteristics and used for ROM BASED checksum 
    /// verification to describe the memory range over which the ECU calculates 
    /// the checksum or for secure boot memory ranges.</remarks>
    public class MemorySegment : MemoryLayout
    {
        /// <summary>
        /// Calibration variables memory.
        /// </summary>
        internal const string CalibrationVariables = "CALIBRATION_VARIABLES";
        /// <summary>
        /// Code Memory Segment.
        /// </summary>
        internal const string Code = "CODE";
        /// <summary>
        /// Data (constants and variables).
        /// </summary>
        internal const string Data = "DATA";
        /// <summary>
        /// Memory excluded from the flash.
        /// </summary>
        internal const string ExcludeFromFlash = "EXCLUDE_FROM_FALSH";
        /// <summary>
        /// Key word.
        /// </summary>
        internal const string KeyWord = "MEMORY_SEGMENT";
        /// <summary>
        /// Offline Data.
        /// </summary>
        internal const string OfflineData = "OFFLINE_DATA";
        /// <summary>
        /// Reserved memory.
        /// </summary>
        internal const string Reserved = "RESERVED";
        /// <summary>
        /// Segmented uservariables memory.
        /// </summary>
        internal const string Seram = "SERAM";
        /// <summary>
        /// Calibration variables.
        /// </summary>
        internal const string Variables = "VARIABLES";

        internal const string Eeprom = "EEPROM";
        internal const string Eprom = "EPROM";
        internal const string Flash = "FLASH";
        internal const string Ram = "RAM";
        internal const string Rom = "ROM";
        internal const string Register = "REGISTER";

        internal const string Intern = "INTERN";
        internal const string Extern = "EXTERN";

        #region Constructor
        /// <summary>
        /// Creates a new instance of the MemorySegment class.
        /// </summary>
        public MemorySegment()
        {
        }
        #endregion //Constructor

        #region Properties
        /// <summary>
        /// Gets the Attribute value.
        /// </summary>
        public MemoryAttribute Attribute
        {
            get;
            set;
        }


        /// <summary>
        /// Gets the long identifier.
        /// </summary>
        public string LongIdentifier
        {
            get;
            set;
        }


        /// <summary>
        /// Gets the memory type.
        /// </summary>
        public MemoryType MemoryType
        {
            get;
            set;
        }


        /// <summary>
        /// Gets the name.
        /// </summary>
        public string Name
        {
            get;
            set;
        }
        #endregion //Properties

        #region Implementation
        /// <summary>
        /// Token positions within MEMORY_SEGMENT: name, long identifier, program type, memory type,
        /// attribute, address, size, then five offsets at indexes 7 to 11. Parse therefore needs at
        /// least 12 tokens.
        /// </summary>
        private const int PosName = 0;
        private const int PosLongId = 1;
        private const int PosProgType = 2;
        private const int PosMemType = 3;
        private const int PosAttribute = 4;
        private const int PosAddress = 5;
        private const int PosSize = 6;
        private const int PosBaseOffset = 7;
        private const int OffsetCount = 5;

        /// <summary>
        /// This hides MemoryLayout.Parse rather than overriding it. A call through a
        /// MemoryLayout-typed reference runs the base version with the base token positions.
        /// </summary>
        internal bool Parse(A2LNode node)
        {
            List<Token> token = node.Token;
            // With fewer than 12 tokens all header values keep their defaults and no error is
            // flagged, but IF_DATA sub nodes are still read.
            if (token.Count >= 12)
            {
                Name = token[PosName].Value;
                LongIdentifier = token[PosLongId].Value;
                ProgramType pt;
                if (!token[PosProgType].TryParse(out pt))
                {
                    HasError = true;
                }
                else
                {
                    ProgramType = pt;
                }
                MemoryType mt;
                if (!token[PosMemType].TryParse(out mt))
                {
                    HasError = true;
                }
                else
                {
                    MemoryType = mt;
                }
                MemoryAttribute atr;
                if (!token[PosAttribute].TryParse(out atr))
                {
                    HasError = true;
                }
                else
                {
                    Attribute = atr;
                }
                uint add;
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
                for (int idx = 0; idx < OffsetCount; ++idx)
                {
                    // Offsets that fail to parse flag an error and keep their NoOffset start
                    // value; the rest are still read.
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
            // Runs whether or not the header tokens parsed, so IF_DATA blocks are collected even
            // for a faulty segment.
            ParseSubNodes(node);
            return !HasError;
        }

        #endregion //Implementation
    } // end of class MemorySegment
} // end of namespace DE.Velmerix.Parser.A2L.Data
