namespace DE.Velmerix.Parser.A2L.Data
{
    /// <summary>
    /// Positions of the fixed parts in the token list of a COMPU_METHOD block.
    /// </summary>
    internal enum CompuMethodDefinition
    {
        Name = 0,
        LongIdentifier,
        ConversionType,
        Format,
        Unit,
        /// <summary>
        /// Equals 5, the number of fixed parts a COMPU_METHOD needs.
        /// </summary>
        _CompuMethodPartsNeeded
    }

    /// <summary>
    /// Positions of the fixed parts in the token list of a COMPU_TAB block; the value pairs follow.
    /// </summary>
    internal enum CompuTabDefinition
    {
        Name = 0,
        LongIdentifier,
        ConversionType,
        NumberValues,
        /// <summary>
        /// Equals 4, the index of the first value pair.
        /// </summary>
        TabNumberOfValueCount
    }

    /// <summary>
    /// Positions of the fixed parts in the token list of a COMPU_VTAB block; the value pairs follow.
    /// </summary>
    internal enum CompuVTabDefinition
    {
        Name = 0,
        LongIdentifier,
        ConversionType,
        NumberValues,
        TabNumberOfValueCount
    }

    /// <summary>
    /// Positions of the fixed parts in the token list of a COMPU_VTAB_RANGE block; the value triples follow.
    /// </summary>
    internal enum CompuVTabRangeDefinition
    {
        Name = 0,
        LongIdentifier,
        /// <summary>
        /// COMPU_VTAB_RANGE has no conversion type, so the count sits at index 2 and the triples
        /// start at 3.
        /// </summary>
        NumberValues,
        TabNumberOfValueCount,
        /// <summary>
        /// Set explicitly to 3, so it shares its value with TabNumberOfValueCount.
        /// </summary>
        _CompuVTabRangePartsNeeded = 3
    }

    /// <summary>
    /// Positions of the values following the COEFFS keyword.
    /// </summary>
    internal enum CoefficientsDefinition
    {
        A = 0,
        B,
        C,
        D,
        E,
        F,
        /// <summary>
        /// Equals 6, one for each coefficient A to F.
        /// </summary>
        _CoefficientsCount
    }

    /// <summary>
    /// Positions of the values following the COEFFS_LINEAR keyword.
    /// </summary>
    internal enum CoefficientsLinearDefinition
    {
        Factor = 0,
        Offset,
        /// <summary>
        /// Equals 2: factor and offset.
        /// </summary>
        _CoefficientsLinearCount
    }

    /// <summary>
    /// Positions of the fixed parts in the token list of a FUNCTION block.
    /// </summary>
    internal enum FunctionDefinition
    {
        Name = 0,
        LongIdentifier,
        /// <summary>
        /// Equals 2: name and long identifier.
        /// </summary>
        _FunctionPartsNeeded
    }
}
