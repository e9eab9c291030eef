namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Xcp
{
    /// <summary>
    /// Optimisation Mode which is used for the queue mode optimisation of the XCP master.
    /// The following option are provided:
    /// </summary>
    public enum OptimisationType
    {
        /// <summary>
        /// Use the default mode from advanced UDP server optimisation (don't modify or disable)
        /// </summary>
        Default,
        /// <summary>
        /// Optimize for 16bit targets: The bytes are 'denationalised' to a maximum which is power of two and which is not greater than 16 bit data element type.
        /// </summary>
        Type16,
        /// <summary>
        /// Optimize for 32bit targets: The bytes are 'denationalised' to a maximum power of two not greter than 32bit data element type.
        /// </summary>
        Type32,
        /// <summary>
        /// Optimize for 64bit targets: The bytes are 'denationalised' to a maximum power of two not greter than 64bit data element type.
        /// </summary>
        Type64,
        /// <summary>
        ///  Consider Alignment: The bytes are demationalized according to the alignment rules for the largest data element in the entry as defined in the WS_A2LINFOs IF DATA element.
        /// </summary>
        /// <remarks>
        /// The alignment for basic data types are defined in A2L document in a structure called IF_DATA ALIGNMENT.
        /// 
        /// The alignment rule specifies the alignment requirement in bytes for a given basic data type (BYTE, WORD etc.) and is usually assigned a number that is a power of two. The eight basic data types can have any alignment and alignment rules are introduces usually to inter the data alignment to natural boundaries and to distinguish between the alignment rules followed by different compilers.
        /// 
        /// In XCPlite , for C data encoding alignment rules of the CDECL calling convention for the x86-64 architecture have been used.
        /// 
        ///  Ref: 
        ///  http://www.uruk.org/orig-grimoire/Atari/calling.html
        ///  http://download-mirror.savannah.gnu.org/releases/m68k-coff/abi/abi-sysV.pdf
        /// </remarks>
        Alignment,
        /// <summary>
        /// Optimize for maximum DTO data size, consider minimum number of demultiplexer entries for a given maximum DTO data size
        /// </summary>
        MaxEntrySize
    }
}
