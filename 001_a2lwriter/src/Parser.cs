/*
 * Wraps one text element of an A2L file together with its source file and line, and turns that
 * text into numbers or enum members on request. Most overloads accept a number, either prefixed
 * hex or invariant decimal, or an exact keyword spelling. When no form matches they usually return
 * false with a fallback value and add an A2LError carrying this token's line and file to the
 * shared A2LParser.Instance collector. Most enum parsers start with the private uint worker in
 * silent mode and report a single error of their own after every form has failed. The XCP command
 * parsers call Xcp.Initialize before reading its name tables.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DE.Velmerix.Parser.A2L.Data;
using DE.Velmerix.Parser.A2L.Data.VelmerixX.ChannelData;
using DE.Velmerix.Parser.A2L.Data.Xcp;
using log4net;

namespace DE.Velmerix.Parser.A2L
{
    /// <summary>
    /// Class representing the a text element in the A2L file.
    /// </summary>
    internal class Token
    {
        /// <summary>
        /// Source file name, handed unchanged to each A2LError this token creates so that reported
        /// problems point back to where the text came from.
        /// </summary>
        private string file;
        /// <summary>
        /// Line inside that file; with file it locates each reported error.
        /// </summary>
        private ulong line;
        /// <summary>
        /// Raw token text. In overloads whose out parameter is also named value, this field has to
        /// be reached as this.value. Where the parameter has another name, as in the ByteOrder and
        /// DataType parsers and in ErrorParsingValue, the bare name value means this field.
        /// </summary>
        private string value;

        /// <summary>
        /// Constructor setting all properties.
        /// </summary>
        /// <param name="value">Value of the token.</param>
        /// <param name="line">Line inside the file.</param>
        /// <param name="file">Name of the file containing the token.</param>
        internal Token(string value, ulong line, string file)
        {
            // The three parts are stored as given, with no trimming or checks. All interpretation
            // happens later in the TryParse overloads, so a bad token is only noticed when one of
            // them is called.
            this.value = value;
            this.line = line;
            this.file = file;
        }

        /// <summary>
        /// Getter for the file name.
        /// </summary>
        public string File => file;

        /// <summary>
        /// Getter for the line of the token in the file.
        /// </summary>
        public ulong Line => line;

        /// <summary>
        /// Getter and setter for the token text.
        /// </summary>
        public string Value { get => value; set => this.value = value; }

        /// <summary>
        /// Exact keyword spellings for the MultiEcatMode, PtSensor, PtRange, CalibType,
        /// ThResolution, CanFrameType and TedsVerification parsers near the end of the class. Each
        /// maps to one enum member. All are compared case-sensitively except the three TEDS names,
        /// which are matched after ToUpper.
        /// </summary>
        private const string MultiEcat10KHz = "MULTIECAT_10KHZ";
        private const string MultiEcat2KHz = "MULTIECAT_2KHZ";
        private const string Pt100 = "PT100";
        private const string Pt1000 = "PT1000";
        private const string PtNormal = "PT_NORMAL";
        private const string PtExtended = "PT_EXTENDED";
        private const string PtFine = "PT_FINE";
        private const string CalNone = "CAL_NONE";
        private const string CalOffset = "CAL_OFFSET";
        private const string CalTwoPoint = "CAL_TWOPOINT";
        private const string NameTh1dC = "TH_0_1C";
        private const string NameTh1C = "TH_1_0C";
        private const string NameTh16Bit = "TH_16BIT";
        private const string CanStandardFrame = "CAN_11BIT";
        private const string CanExtendedFrame = "CAN_29BIT";
        private const string TedsNoCheck = "NO_CHECK";
        private const string TedsFastCheck = "FAST_CHECK";
        private const string TedsFullCheck = "FULL_CHECK";

        /// <summary>
        /// Parses the token into an int.
        /// </summary>
        /// <param name="value">The token as an int if successful, 0 otherwise.</param>
        /// <returns>True if the token was parsed successfully, false otherwise.</returns>
        internal bool TryParse(out int value)
        {
            // The base comes from the text itself. A token that starts with the hex prefix, in any
            // letter case, is read as hex and anything else as decimal; the two-argument overload
            // then does the work.
            bool isHex = this.value.StartsWith(Resources.Hex, StringComparison.OrdinalIgnoreCase);
            return TryParse(out value, isHex);
        }

        /// <summary>
        /// Parses the token into an int.
        /// </summary>
        /// <param name="value">The token as an int if successful, 0 otherwise.</param>
        /// <param name="hex">True if the value is in hex.</param>
        /// <returns>True if the token was parsed successfully, false otherwise.</returns>
        internal bool TryParse(out int value, bool hex)
        {
            bool success;
            try
            {
                if (hex)
                {
                    // When hex is requested, the prefix is optional. It is skipped if present, and
                    // otherwise the whole text is read as hex digits, so a caller passing hex true
                    // for the text FF gets 255 rather than a format error.
                    int startIndex = 0;
                    if (this.value.StartsWith(Resources.Hex, StringComparison.OrdinalIgnoreCase))
                    {
                        startIndex = Resources.Hex.Length;
                    }

                    // HexNumber allows surrounding white space but no sign. int.Parse maps eight
                    // hex digits onto the full 32-bit pattern, so FFFFFFFF yields -1 instead of
                    // overflowing, while nine significant digits raise OverflowException.
                    value = int.Parse(this.value.Substring(startIndex), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                }
                else
                {
                    // Decimal text is read with the invariant culture and the default integer
                    // style. A leading sign and surrounding white space are accepted, group
                    // separators are not, so 1,000 fails.
                    value = int.Parse(this.value, CultureInfo.InvariantCulture);
                }

                success = true;
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException)
            {
                // Only format and overflow failures are caught. The message is built from the
                // token text and filed under this token's line and file. value is reset to 0,
                // which is also a valid parse result, so callers must rely on the returned flag.
                string msg = string.Format(CultureInfo.InvariantCulture, A2l.ErrorFormat, this.value);
                A2LError error = new A2LError(line, file, msg);
                A2LParser.Instance.AddError(error);
                success = false;
                value = 0;
            }

            return success;
        }

        /// <summary>
        /// Parses the token into a long.
        /// </summary>
        /// <param name="value">The token as a long if successful, 0 otherwise.</param>
        /// <returns>True if the token was parsed successfully, false otherwise.</returns>
        internal bool TryParse(out long value)
        {
            bool success;
            try
            {
                // There is no separate hex flag: only the prefix selects hex, and it is cut off
                // before parsing. Sixteen hex digits fill the 64-bit pattern, so prefix plus
                // FFFFFFFFFFFFFFFF gives -1, and a seventeenth digit overflows.
                if (this.value.StartsWith(Resources.Hex, StringComparison.OrdinalIgnoreCase))
                {
                    value = long.Parse(this.value.Substring(Resources.Hex.Length), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                }
                else
                {
                    value = long.Parse(this.value, CultureInfo.InvariantCulture);
                }

                success = true;
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException)
            {
                string msg = string.Format(CultureInfo.InvariantCulture, A2l.ErrorFormat, this.value);
                A2LError error = new A2LError(line, file, msg);
                A2LParser.Instance.AddError(error);
                success = false;
                value = 0;
            }

            return success;
        }

        /// <summary>
        /// Parses the token into a double.
        /// </summary>
        /// <param name="value">The token as a double if successful, 0 otherwise.</param>
        /// <returns>True if the token was parsed successfully, false otherwise.</returns>
        internal bool TryParse(out double value)
        {
            bool success;
            try
            {
                // Doubles have no hex path, so a prefixed token fails and is reported. With only a
                // culture given, double.Parse uses the Float and AllowThousands styles, so 1e-3 is
                // accepted and the invariant text 1,000.5 reads as 1000.5.
                value = double.Parse(this.value, CultureInfo.InvariantCulture);
                success = true;
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException)
            {
                // A failure is reported the same way as in the integer overloads, with 0 as the
                // out value.
                string msg = string.Format(CultureInfo.InvariantCulture, A2l.ErrorFormat, this.value);
                A2LError error = new A2LError(line, file, msg);
                A2LParser.Instance.AddError(error);
                success = false;
                value = 0;
            }

            return success;
        }

        /// <summary>
        /// Parses the token into an unsigned int (uint).
        /// </summary>
        /// <param name="value">The token as a uint if successful, 0 otherwise.</param>
        /// <returns>True if the token was parsed successfully, false otherwise.</returns>
        internal bool TryParse(out uint value)
        {
            // The public uint parse always reports failures, because it passes raiseError true to
            // the private worker.
            return TryParse(out value, true);
        }

        /// <summary>
        /// Parses the token into an unsigned int (uint) without emiting an error.
        /// </summary>
        /// <param name="value">The token as a uint if successful, 0 otherwise.</param>
        /// <returns>True if the token was parsed successfully, false otherwise.</returns>
        internal bool TryParseNoErr(out uint value)
        {
            // Same parse with reporting turned off: the caller gets false and 0 but nothing
            // reaches the error collector. The enum parsers below take the same silent path to
            // check for a number before trying keywords.
            return TryParse(out value, false);
        }

        /// <summary>
        /// Parses the token into a byte order.
        /// </summary>
        /// <param name="byteOrder">The parsed byte order if successful, ByteOrder.None otherwise.</param>
        /// <returns>True if the token was parsed successfully, false otherwise.</returns>
        internal bool TryParse(out ByteOrder byteOrder)
        {
            bool result = true;
            if (value.StartsWith(Resources.Hex, StringComparison.OrdinalIgnoreCase))
            {
                // A prefixed token must hold one hex byte. If byte.TryParse fails, by stays 0,
                // which ConvertValueToByteOrder treats as an unknown code, so the flag ends false
                // and an error is added. Example: prefix plus 02 gives LsbFirst and true.
                result = byte.TryParse(value.Substring(Resources.Hex.Length), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out byte by);
                byteOrder = ConvertValueToByteOrder(ref result, by);
            }
            else if (byte.TryParse(value, out byte by))
            {
                // Plain numbers use the same code table as the hex form. 1 gives MsbFirst, 2 gives
                // LsbFirst, and 0 or 3 give None with a warning-format error from the helper.
                byteOrder = ConvertValueToByteOrder(ref result, by);
            }
            else if (value == "MSB_FIRST")
            {
                // Keyword forms are compared exactly, so case matters. Both the short names and
                // the BYTE_ORDER_ prefixed names are accepted.
                byteOrder = ByteOrder.MsbFirst;
            }
            else if (value == "MSB_LAST")
            {
                byteOrder = ByteOrder.LsbFirst;
            }
            else if (value == "LITTLE_ENDIAN")
            {
                byteOrder = ByteOrder.MsbFirst;
            }
            else if (value == "BIG_ENDIAN")
            {
                byteOrder = ByteOrder.LsbFirst;
            }
            else if (value == "BYTE_ORDER_MSB_LAST")
            {
                byteOrder = ByteOrder.LsbFirst;
            }
            else if (value == "BYTE_ORDER_MSB_FIRST")
            {
                byteOrder = ByteOrder.MsbFirst;
            }
            else
            {
                // Unrecognised text falls back to ByteOrder.None and is reported with ErrorFormat,
                // while a bad numeric code is reported from the helper with WarningFormat.
                byteOrder = ByteOrder.None;
                string msg = string.Format(CultureInfo.InvariantCulture, A2l.ErrorFormat, value);
                A2LError error = new A2LError(line, file, msg);
                A2LParser.Instance.AddError(error);
            }

            return result;
        }

        /// <summary>
        /// Parses the token into a data type.
        /// </summary>
        /// <param name="dataType">The parsed data type if successful, DataType.UWord otherwise.</param>
        /// <returns>True if the token was parsed successfully, false otherwise.</returns>
        internal bool TryParse(out DataType dataType)
        {
            bool result = true;
            // Only these eight exact upper-case type names are recognised. Anything else,
            // including lower-case spellings, sets UWord, returns false and adds one error.
            if (value == "UBYTE")
            {
                dataType = DataType.UByte;
            }
            else if (value == "SBYTE")
            {
                dataType = DataType.SByte;
            }
            else if (value == "UWORD")
            {
                dataType = DataType.UWord;
            }
            else if (value == "SWORD")
            {
                dataType = DataType.SWord;
            }
            else if (value == "ULONG")
            {
                dataType = DataType.ULong;
            }
            else if (value == "SLONG")
            {
                dataType = DataType.SLong;
            }
            else if (value == "FLOAT32_IEEE")
            {
                dataType = DataType.Float;
            }
            else if (value == "FLOAT64_IEEE")
            {
                dataType = DataType.Double;
            }
            else
            {
                // UWord is the fallback, so an out value of UWord alone does not show success; the
                // returned flag does.
                dataType = DataType.UWord;
                result = false;
                string msg = string.Format(CultureInfo.InvariantCulture, A2l.ErrorFormat, value);
                A2LError error = new A2LError(line, file, msg);
                A2LParser.Instance.AddError(error);
            }

            return result;
        }

        /// <summary>
        /// Parses the token into a conversion type.
        /// </summary>
        /// <param name="type">The parsed conversion type if successful, Formular otherwise.</param>
        /// <returns>True if the token was parsed successfully, false otherwise.</returns>
        internal bool TryParse(out ConversionType type)
        {
            bool result = true;
            // Names are matched exactly. FORM and an unknown name both leave
            // ConversionType.Formula in type, so only the returned flag tells them apart.
            if (value == "TAB_INTP")
            {
                type = ConversionType.TabInterpolation;
            }
            else if (value == "TAB_NOINTP")
            {
                type = ConversionType.TabNoInterpolation;
            }
            else if (value == "TAB_VERB")
            {
                type = ConversionType.TabVerbal;
            }
            else if (value == "RAT_FUNC")
            {
                type = ConversionType.RationalFunction;
            }
            else if (value == "FORM")
            {
                type = ConversionType.Formula;
            }
            else if (value == "LINEAR")
            {
                type = ConversionType.Linear;
            }
            else
            {
                type = ConversionType.Formula;
                result = false;
                string msg = string.Format(CultureInfo.InvariantCulture, A2l.ErrorFormat, value);
                A2LError error = new A2LError(line, file, msg);
                A2LParser.Instance.AddError(error);
            }

            return result;
        }

        /// <summary>
        /// Parses the token into a byte.
        /// </summary>
        /// <param name="value">The token as a byte if successful, 0 otherwise.</param>
        /// <returns>True if the token was parsed successfully, false otherwise.</returns>
        internal bool TryParse(out byte value)
        {
            bool success;
            try
            {
                // Hex text after the prefix must fit 00 to FF and decimal text 0 to 255. The text
                // 256, or prefix plus 100, raises OverflowException, which is caught and reported
                // like a format error.
                if (this.value.StartsWith(Resources.Hex, StringComparison.OrdinalIgnoreCase))
                {
                    value = byte.Parse(this.value.Substring(Resources.Hex.Length), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                }
                else
                {
                    value = byte.Parse(this.value, CultureInfo.InvariantCulture);
                }

                success = true;
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException)
            {
                string msg = string.Format(CultureInfo.InvariantCulture, A2l.ErrorFormat, this.value);
                A2LError error = new A2LError(line, file, msg);
                A2LParser.Instance.AddError(error);
                success = false;
                value = 0;
            }

            return success;
        }

        /// <summary>
        /// Parses an unsigned 64-bit value using the same prefix rule as the long overload. A
        /// negative number or anything above 18446744073709551615 fails, is reported, and leaves 0.
        /// </summary>
        internal bool TryParse(out ulong value)
        {
            bool success;
            try
            {
                if (this.value.StartsWith(Resources.Hex, StringComparison.OrdinalIgnoreCase))
                {
                    value = ulong.Parse(this.value.Substring(Resources.Hex.Length), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                }
                else
                {
                    value = ulong.Parse(this.value, CultureInfo.InvariantCulture);
                }

                success = true;
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException)
            {
                string msg = string.Format(CultureInfo.InvariantCulture, A2l.ErrorFormat, this.value);
                A2LError error = new A2LError(line, file, msg);
                A2LParser.Instance.AddError(error);
                success = false;
                value = 0;
            }

            return success;
        }

        /// <summary>
        /// Reads an address extension either as a one-byte code, prefixed hex or plain decimal, or
        /// as the keyword DAQ or ODT. Code 0 and DAQ give Daq, code 1 and ODT give Odt.
        /// </summary>
        internal bool TryParse(out AddressExtension value)
        {
            // result starts true because ConvertValueToAddressExtension never sets it to true; it
            // only clears it for codes other than 0 and 1.
            bool result = true;
            if (this.value.StartsWith(Resources.Hex, StringComparison.OrdinalIgnoreCase))
            {
                result = byte.TryParse(this.value.Substring(Resources.Hex.Length), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out byte by);
                value = ConvertValueToAddressExtension(ref result, by);
            }
            else if (byte.TryParse(this.value, out byte by))
            {
                // Example: the token 1 parses as a byte and becomes AddressExtension.Odt with
                // result still true, while the token 7 becomes Daq, false and one error.
                value = ConvertValueToAddressExtension(ref result, by);
            }
            else if (this.value == "DAQ")
            {
                value = AddressExtension.Daq;
            }
            else if (this.value == "ODT")
            {
                value = AddressExtension.Odt;
            }
            else
            {
                // Unknown text falls back to Daq, the same member that code 0 yields, so only the
                // false return marks the failure.
                value = AddressExtension.Daq;
                string msg = string.Format(CultureInfo.InvariantCulture, A2l.ErrorFormat, this.value);
                A2LError error = new A2LError(line, file, msg);
                A2LParser.Instance.AddError(error);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Same layout as the address extension parser. Code 0 or SINGLE gives Single, code 1 or
        /// DUAL gives Dual, and anything else falls back to Single with an error.
        /// </summary>
        internal bool TryParse(out SyncEdge value)
        {
            bool success = true;

            if (this.value.StartsWith(Resources.Hex, StringComparison.OrdinalIgnoreCase))
            {
                success = byte.TryParse(this.value.Substring(Resources.Hex.Length), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out byte by);
                value = ConvertValueToSyncEdge(ref success, by);
            }
            else if (byte.TryParse(this.value, out byte by))
            {
                value = ConvertValueToSyncEdge(ref success, by);
            }
            else if (this.value == "SINGLE")
            {
                value = SyncEdge.Single;
            }
            else if (this.value == "DUAL")
            {
                value = SyncEdge.Dual;
            }
            else
            {
                value = SyncEdge.Single;
                string msg = string.Format(CultureInfo.InvariantCulture, A2l.ErrorFormat, this.value);
                A2LError error = new A2LError(line, file, msg);
                A2LParser.Instance.AddError(error);
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Code 0 maps to Alternating and code 1 to Burst, as fixed in ConvertValueToDaqMode. Both
        /// keyword spellings handled below lead to Alternating.
        /// </summary>
        internal bool TryParse(out DaqMode value)
        {
            bool success = true;

            if (this.value.StartsWith(Resources.Hex, StringComparison.OrdinalIgnoreCase))
            {
                success = byte.TryParse(this.value.Substring(Resources.Hex.Length), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out byte by);
                value = ConvertValueToDaqMode(ref success, by);
            }
            else if (byte.TryParse(this.value, out byte by))
            {
                value = ConvertValueToDaqMode(ref success, by);
            }
            else if (this.value == "BURST")
            {
                value = DaqMode.Burst;
            }
            else if (this.value == "ALTERNATING")
            {
                value = DaqMode.Alternating;
            }
            else if (this.value == "ALTERNATE") // just a mistake in the specification, sadly
            {
                value = DaqMode.Alternating;
            }
            else
            {
                // Alternating is also the fallback, so only the returned flag separates a failure
                // from a real ALTERNATING entry.
                value = DaqMode.Alternating;
                string msg = string.Format(CultureInfo.InvariantCulture, A2l.ErrorFormat, this.value);
                A2LError error = new A2LError(line, file, msg);
                A2LParser.Instance.AddError(error);
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Consistency follows the same pattern: code 0 or DAQ gives Daq, code 1 or ODT gives Odt,
        /// and unknown input yields Daq, false and an error.
        /// </summary>
        internal bool TryParse(out Consistency value)
        {
            bool success = true;

            if (this.value.StartsWith(Resources.Hex, StringComparison.OrdinalIgnoreCase))
            {
                success = byte.TryParse(this.value.Substring(Resources.Hex.Length), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out byte by);
                value = ConvertValueToConsistency(ref success, by);
            }
            else if (byte.TryParse(this.value, out byte by))
            {
                value = ConvertValueToConsistency(ref success, by);
            }
            else if (this.value == "DAQ")
            {
                value = Consistency.Daq;
            }
            else if (this.value == "ODT")
            {
                value = Consistency.Odt;
            }
            else
            {
                value = Consistency.Daq;
                string msg = string.Format(CultureInfo.InvariantCulture, A2l.ErrorFormat, this.value);
                A2LError error = new A2LError(line, file, msg);
                A2LParser.Instance.AddError(error);
                success = false;
            }

            return success;
        }

        internal bool TryParse(out Granularity value)
        {
            bool success = true;
            // The silent numeric parse runs first, so a numeric token never reaches the keyword
            // checks. The cast to Granularity does not check for defined members, so the token 2
            // becomes (Granularity)2 and 100 is accepted as it is.
            if (TryParse(out uint by, false))
            {
                value = (Granularity)by;
            }
            else if (this.value == "ADDRESS_GRANULARITY_BYTE" ||
                this.value == "GRANULARITY_ODT_ENTRY_SIZE_DAQ_BYTE" ||
                this.value == "GRANULARITY_ODT_ENTRY_SIZE_STIM_BYTE")
            {
                // Address granularity and the DAQ and STIM ODT entry sizes share one enum. Three
                // spellings each lead to Byte, Word and Dword, while Dlong has only the two ODT
                // entry forms.
                value = Granularity.Byte;
            }
            else if (this.value == "ADDRESS_GRANULARITY_WORD" ||
                this.value == "GRANULARITY_ODT_ENTRY_SIZE_DAQ_WORD" ||
                this.value == "GRANULARITY_ODT_ENTRY_SIZE_STIM_WORD")
            {
                value = Granularity.Word;
            }
            else if (this.value == "ADDRESS_GRANULARITY_DWORD" ||
                this.value == "GRANULARITY_ODT_ENTRY_SIZE_DAQ_DWORD" ||
                this.value == "GRANULARITY_ODT_ENTRY_SIZE_STIM_DWORD")
            {
                value = Granularity.Dword;
            }
            else if (this.value == "GRANULARITY_ODT_ENTRY_SIZE_DAQ_DLONG" ||
                this.value == "GRANULARITY_ODT_ENTRY_SIZE_STIM_DLONG")
            {
                value = Granularity.Dlong;
            }
            else
            {
                success = false;
                value = Granularity.None;
                // This failure path is the only one in the class that builds its message from
                // ErrorGranularity with the current UI culture, not from ErrorFormat with the
                // invariant culture.
                string msg = string.Format(CultureInfo.CurrentUICulture, A2l.ErrorGranularity, this.value);
                A2LError error = new A2LError(line, file, msg);
                A2LParser.Instance.AddError(error);
            }

            return success;
        }

        /// <summary>
        /// Resolves an XCP command either from its number or from its name through
        /// Xcp.CommandTable. An error is reported once, after the lookup, if no command was found.
        /// </summary>
        internal bool TryParse(out CommandCode value)
        {
            bool success = false;
            value = CommandCode.None;
            // Xcp.Initialize is called on every parse, ahead of the name-table lookup that
            // follows.
            Xcp.Initialize();
            try
            {
                if (TryParse(out uint by, false))
                {
                    value = (CommandCode)by;
                }
                else
                {
                    // A name missing from the table ends in the KeyNotFoundException caught below,
                    // which leaves value at CommandCode.None.
                    value = Xcp.CommandTable[this.value];
                }
            }
            catch (System.Collections.Generic.KeyNotFoundException)
            { }
            catch (System.InvalidCastException)
            { }
            finally
            {
                // Success is decided in finally only by whether value moved away from None. A
                // number whose cast equals CommandCode.None therefore counts as a failure too.
                success = value != CommandCode.None;
            }

            if (!success)
            {
                ErrorParsingValue();
            }

            return success;
        }

        /// <summary>
        /// Same scheme as the CommandCode parser, but with Lev1CommandCode and
        /// Xcp.Lev1CommandTable: a number or a table name, with Lev1CommandCode.None meaning not
        /// found.
        /// </summary>
        internal bool TryParse(out Lev1CommandCode value)
        {
            bool success = false;
            value = Lev1CommandCode.None;
            Xcp.Initialize();
            try
            {
                if (TryParse(out uint by, false))
                {
                    value = (Lev1CommandCode)by;
                }
                else
                {
                    value = Xcp.Lev1CommandTable[this.value];
                }
            }
            catch (System.Collections.Generic.KeyNotFoundException)
            { }
            catch (System.InvalidCastException)
            { }
            finally
            {
                // As in the CommandCode parser, a result equal to Lev1CommandCode.None, whether
                // from an unknown name or from a number, makes the method report an error and
                // return false.
                success = value != Lev1CommandCode.None;
            }

            if (!success)
            {
                ErrorParsingValue();
            }

            return success;
        }

        internal bool TryParse(out DaqConfigType value)
        {
            bool success = false;
            value = DaqConfigType.Static;
            // Keywords are checked before numbers here. STATIC needs no assignment because value
            // already holds the Static default.
            if (this.value == "STATIC")
            {
                success = true;
            }
            else if (this.value == "DYNAMIC")
            {
                value = DaqConfigType.Dynamic;
                success = true;
            }
            else
            {
                // Any other text gets a silent numeric parse, and the number is cast without a
                // range check. If that also fails, success stays false and the single error below
                // is raised.
                if (TryParse(out uint parsed, false))
                {
                    try
                    {
                        value = (DaqConfigType)parsed;
                        success = true;
                    }
                    catch (InvalidCastException)
                    { }
                }
            }

            if (!success)
            {
                ErrorParsingValue();
            }

            return success;
        }

        internal bool TryParse(out OptimisationType value)
        {
            bool success = false;
            // Default is the starting value, so OPTIMISATION_TYPE_DEFAULT only has to flag
            // success. The five other exact names map to their members, and any other text falls
            // through to the numeric cast.
            value = OptimisationType.Default;
            if (this.value == "OPTIMISATION_TYPE_DEFAULT")
            {
                success = true;
            }
            else if (this.value == "OPTIMISATION_TYPE_ODT_TYPE_16")
            {
                value = OptimisationType.OdtType16;
                success = true;
            }
            else if (this.value == "OPTIMISATION_TYPE_ODT_TYPE_32")
            {
                value = OptimisationType.OdtType32;
                success = true;
            }
            else if (this.value == "OPTIMISATION_TYPE_ODT_TYPE_64")
            {
                value = OptimisationType.OdtType64;
                success = true;
            }
            else if (this.value == "OPTIMISATION_TYPE_ODT_TYPE_ALIGNMENT")
            {
                value = OptimisationType.OdtTypeAlignment;
                success = true;
            }
            else if (this.value == "OPTIMISATION_TYPE_MAX_ENTRY_SIZE")
            {
                value = OptimisationType.MaxEntrySize;
                success = true;
            }
            else
            {
                if (TryParse(out uint parsed, false))
                {
                    try
                    {
                        value = (OptimisationType)parsed;
                        success = true;
                    }
                    catch (InvalidCastException)
                    { }
                }
            }

            if (!success)
            {
                ErrorParsingValue();
            }

            return success;
        }

        internal bool TryParse(out AddressExtensionType value)
        {
            bool success = false;
            // Free is both the starting value and the result of ADDRESS_EXTENSION_FREE. On failure
            // the out value is Free as well, so callers must check the return.
            value = AddressExtensionType.Free;
            if (this.value == "ADDRESS_EXTENSION_FREE")
            {
                value = AddressExtensionType.Free;
                success = true;
            }
            else if (this.value == "ADDRESS_EXTENSION_ODT")
            {
                value = AddressExtensionType.Odt;
                success = true;
            }
            else if (this.value == "ADDRESS_EXTENSION_DAQ")
            {
                value = AddressExtensionType.Daq;
                success = true;
            }
            else
            {
                if (TryParse(out uint parsed, false))
                {
                    try
                    {
                        value = (AddressExtensionType)parsed;
                        success = true;
                    }
                    catch (InvalidCastException)
                    { }
                }
            }

            if (!success)
            {
                ErrorParsingValue();
            }

            return success;
        }

        internal bool TryParse(out IdentificationFieldType value)
        {
            bool success = false;
            // Absolute is preset, so the ABSOLUTE keyword only flags success. The three relative
            // forms map to their own members, and unmatched text is tried as a number.
            value = IdentificationFieldType.Absolute;
            if (this.value == "IDENTIFICATION_FIELD_TYPE_ABSOLUTE")
            {
                success = true;
            }
            else if (this.value == "IDENTIFICATION_FIELD_TYPE_RELATIVE_BYTE")
            {
                value = IdentificationFieldType.RelativeByte;
                success = true;
            }
            else if (this.value == "IDENTIFICATION_FIELD_TYPE_RELATIVE_WORD")
            {
                value = IdentificationFieldType.RelativeWord;
                success = true;
            }
            else if (this.value == "IDENTIFICATION_FIELD_TYPE_RELATIVE_WORD_ALIGNED")
            {
                value = IdentificationFieldType.RelativeWordAligned;
                success = true;
            }
            else
            {
                if (TryParse(out uint parsed, false))
                {
                    try
                    {
                        value = (IdentificationFieldType)parsed;
                        success = true;
                    }
                    catch (InvalidCastException)
                    { }
                }
            }

            if (!success)
            {
                ErrorParsingValue();
            }

            return success;
        }

        internal bool TryParse(out OverloadIndicationType value)
        {
            bool success = false;
            // NoIndication is preset and also the result of NO_OVERLOAD_INDICATION. The PID and
            // EVENT variants select their members, and anything else must be a number to succeed.
            value = OverloadIndicationType.NoIndication;
            if (this.value == "NO_OVERLOAD_INDICATION")
            {
                success = true;
            }
            else if (this.value == "OVERLOAD_INDICATION_PID")
            {
                value = OverloadIndicationType.PidIndication;
                success = true;
            }
            else if (this.value == "OVERLOAD_INDICATION_EVENT")
            {
                value = OverloadIndicationType.EventIndication;
                success = true;
            }
            else
            {
                if (TryParse(out uint parsed, false))
                {
                    try
                    {
                        value = (OverloadIndicationType)parsed;
                        success = true;
                    }
                    catch (InvalidCastException)
                    { }
                }
            }

            if (!success)
            {
                ErrorParsingValue();
            }

            return success;
        }

        internal bool TryParse(out TimeStampSizeType value)
        {
            bool success = false;
            // NoTimeStamp is preset. SIZE_BYTE, SIZE_WORD and SIZE_DWORD pick the timestamp width,
            // and unmatched text is cast from a number if one parses.
            value = TimeStampSizeType.NoTimeStamp;
            if (this.value == "NO_TIME_STAMP")
            {
                success = true;
            }
            else if (this.value == "SIZE_BYTE")
            {
                value = TimeStampSizeType.Byte;
                success = true;
            }
            else if (this.value == "SIZE_WORD")
            {
                value = TimeStampSizeType.Word;
                success = true;
            }
            else if (this.value == "SIZE_DWORD")
            {
                value = TimeStampSizeType.DWord;
                success = true;
            }
            else
            {
                if (TryParse(out uint parsed, false))
                {
                    try
                    {
                        value = (TimeStampSizeType)parsed;
                        success = true;
                    }
                    catch (InvalidCastException)
                    { }
                }
            }

            if (!success)
            {
                ErrorParsingValue();
            }

            return success;
        }

        internal bool TryParse(out TimeStampResolutionType value)
        {
            bool success = false;
            value = TimeStampResolutionType.Unit1ms;
            // Numbers are checked before names here, the reverse of the timestamp-size parser
            // above. For example, the token 3 is cast directly and never compared with the UNIT_
            // names.
            if (TryParse(out uint parsed, false))
            {
                try
                {
                    value = (TimeStampResolutionType)parsed;
                    success = true;
                }
                catch (InvalidCastException)
                { }
            }
            else if (this.value == "UNIT_1NS")
            {
                value = TimeStampResolutionType.Unit1ns;
                success = true;
            }
            else if (this.value == "UNIT_10NS")
            {
                value = TimeStampResolutionType.Unit10ns;
                success = true;
            }
            else if (this.value == "UNIT_100NS")
            {
                value = TimeStampResolutionType.Unit100ns;
                success = true;
            }
            else if (this.value == "UNIT_1US")
            {
                value = TimeStampResolutionType.Unit1us;
                success = true;
            }
            else if (this.value == "UNIT_10US")
            {
                value = TimeStampResolutionType.Unit10us;
                success = true;
            }
            else if (this.value == "UNIT_100US")
            {
                value = TimeStampResolutionType.Unit100us;
                success = true;
            }
            else if (this.value == "UNIT_1MS")
            {
                // UNIT_1MS only flags success because Unit1ms was preset. An unknown name passes
                // through every branch with success still false and is reported below.
                success = true;
            }
            else if (this.value == "UNIT_10MS")
            {
                value = TimeStampResolutionType.Unit10ms;
                success = true;
            }
            else if (this.value == "UNIT_100MS")
            {
                value = TimeStampResolutionType.Unit100ms;
                success = true;
            }
            else if (this.value == "UNIT_1S")
            {
                value = TimeStampResolutionType.Unit1s;
                success = true;
            }
            else if (this.value == "UNIT_1PS")
            {
                value = TimeStampResolutionType.Unit1ps;
                success = true;
            }
            else if (this.value == "UNIT_10PS")
            {
                value = TimeStampResolutionType.Unit10ps;
                success = true;
            }
            else if (this.value == "UNIT_100PS")
            {
                value = TimeStampResolutionType.Unit100ps;
                success = true;
            }

            if (!success)
            {
                ErrorParsingValue();
            }

            return success;
        }

        internal bool TryParse(out DaqListType value)
        {
            bool success = false;
            value = DaqListType.Daq;
            // Numeric first. Among the names, DAQ keeps the Daq default, STIM selects Stim and
            // DAQ_STIM selects Both.
            if (TryParse(out uint parsed, false))
            {
                try
                {
                    value = (DaqListType)parsed;
                    success = true;
                }
                catch (InvalidCastException)
                { }
            }
            else if (this.value == "DAQ")
            {
                success = true;
            }
            else if (this.value == "STIM")
            {
                value = DaqListType.Stim;
                success = true;
            }
            else if (this.value == "DAQ_STIM")
            {
                value = DaqListType.Both;
                success = true;
            }

            if (!success)
            {
                ErrorParsingValue();
            }

            return success;
        }

        internal bool TryParse(out XcpConsistency value)
        {
            bool success = false;
            // Daq is preset, so the DAQ keyword only flags success and EVENT selects Event. Unlike
            // the older Consistency parser, there is no ODT form.
            value = XcpConsistency.Daq;
            if (TryParse(out uint parsed, false))
            {
                try
                {
                    value = (XcpConsistency)parsed;
                    success = true;
                }
                catch (InvalidCastException)
                { }
            }
            else if (this.value == "DAQ")
            {
                success = true;
            }
            else if (this.value == "EVENT")
            {
                value = XcpConsistency.Event;
                success = true;
            }

            if (!success)
            {
                ErrorParsingValue();
            }

            return success;
        }

        internal bool TryParse(out SyncEdgeType value)
        {
            bool success = false;
            // Unlike the SyncEdge parser, which falls back to Single, this one starts from
            // SyncEdgeType.None. A failed parse therefore leaves None rather than a real edge
            // setting.
            value = SyncEdgeType.None;
            if (TryParse(out uint parsed, false))
            {
                try
                {
                    value = (SyncEdgeType)parsed;
                    success = true;
                }
                catch (InvalidCastException)
                { }
            }
            else if (this.value == "SINGLE")
            {
                value = SyncEdgeType.Single;
                success = true;
            }
            else if (this.value == "DUAL")
            {
                value = SyncEdgeType.Dual;
                success = true;
            }

            if (!success)
            {
                ErrorParsingValue();
            }

            return success;
        }

        internal bool TryParse(out SampleRateType value)
        {
            bool success = false;
            // Starts from SampleRateType.None. A number is cast as it is, and SINGLE and TRIPLE
            // map to their members.
            value = SampleRateType.None;
            if (TryParse(out uint parsed, false))
            {
                try
                {
                    value = (SampleRateType)parsed;
                    success = true;
                }
                catch (InvalidCastException)
                { }
            }
            else if (this.value == "SINGLE")
            {
                value = SampleRateType.Single;
                success = true;
            }
            else if (this.value == "TRIPLE")
            {
                value = SampleRateType.Triple;
                success = true;
            }

            if (!success)
            {
                ErrorParsingValue();
            }

            return success;
        }

        internal bool TryParse(out ProgramType value)
        {
            bool success = false;
            // Several entries accept two spellings that lead to the same member: PRG_CODE or CODE,
            // PRG_DATA or DATA, RESERVED or PRG_RESERVED, and both spellings listed for
            // ExcludeFromFlash. A failure leaves ProgramType.None.
            value = ProgramType.None;
            if (TryParse(out uint parsed, false))
            {
                try
                {
                    value = (ProgramType)parsed;
                    success = true;
                }
                catch (InvalidCastException)
                { }
            }
            else if (this.value == "CALIBRATION_VARIABLES")
            {
                value = ProgramType.CalibrationVariables;
                success = true;
            }
            else if (this.value == "PRG_CODE" || this.value == "CODE")
            {
                value = ProgramType.Code;
                success = true;
            }
            else if (this.value == "PRG_DATA" || this.value == "DATA")
            {
                value = ProgramType.Data;
                success = true;
            }
            else if (this.value == "EXCLUDE_FROM_FLASH" || this.value == "EXCLUDE_FROM_FALSH")
            {
                value = ProgramType.ExcludeFromFlash;
                success = true;
            }
            else if (this.value == "OFFLINE_DATA")
            {
                value = ProgramType.OfflineData;
                success = true;
            }
            else if (this.value == "RESERVED" || this.value == "PRG_RESERVED")
            {
                value = ProgramType.Reserved;
                success = true;
            }
            else if (this.value == "VARIABLES")
            {
                value = ProgramType.Variables;
                success = true;
            }

            if (!success)
            {
                ErrorParsingValue();
            }

            return success;
        }

        internal bool TryParse(out MemoryType value)
        {
            bool success = false;
            // Memory types are matched by exact upper-case name after the numeric attempt.
            // Anything unmatched leaves MemoryType.None and reports one error.
            value = MemoryType.None;
            if (TryParse(out uint parsed, false))
            {
                try
                {
                    value = (MemoryType)parsed;
                    success = true;
                }
                catch (InvalidCastException)
                { }
            }
            else if (this.value == "EEPROM")
            {
                value = MemoryType.Eeprom;
                success = true;
            }
            else if (this.value == "EPROM")
            {
                value = MemoryType.Eprom;
                success = true;
            }
            else if (this.value == "FLASH")
            {
                value = MemoryType.Flash;
                success = true;
            }
            else if (this.value == "RAM")
            {
                value = MemoryType.Ram;
                success = true;
            }
            else if (this.value == "REGISTER")
            {
                value = MemoryType.Register;
                success = true;
            }
            else if (this.value == "ROM")
            {
                value = MemoryType.Rom;
                success = true;
            }

            if (!success)
            {
                ErrorParsingValue();
            }

            return success;
        }

        internal bool TryParse(out MemoryAttribute value)
        {
            bool success = false;
            // Only EXTERN and INTERN are recognised by name. A number is cast without a range
            // check, and failure leaves MemoryAttribute.None.
            value = MemoryAttribute.None;
            if (TryParse(out uint parsed, false))
            {
                try
                {
                    value = (MemoryAttribute)parsed;
                    success = true;
                }
                catch (InvalidCastException)
                { }
            }
            else if (this.value == "EXTERN")
            {
                value = MemoryAttribute.Extern;
                success = true;
            }
            else if (this.value == "INTERN")
            {
                value = MemoryAttribute.Intern;
                success = true;
            }

            if (!success)
            {
                ErrorParsingValue();
            }

            return success;
        }

        internal bool TryParse(out DE.Velmerix.Parser.A2L.Data.VelmerixX.MultiEcatMode value)
        {
            bool success = false;
            // The 10 kHz mode is preset, so its keyword constant only flags success. The 2 kHz
            // constant selects the other member, and a number is cast as it is.
            value = DE.Velmerix.Parser.A2L.Data.VelmerixX.MultiEcatMode.MultiEcatMode_10kHz;
            if (TryParse(out uint parsed, false))
            {
                try
                {
                    value = (DE.Velmerix.Parser.A2L.Data.VelmerixX.MultiEcatMode)parsed;
                    success = true;
                }
                catch (InvalidCastException)
                { }
            }
            else if (this.value == MultiEcat10KHz)
            {
                success = true;
            }
            else if (this.value == MultiEcat2KHz)
            {
                value = DE.Velmerix.Parser.A2L.Data.VelmerixX.MultiEcatMode.MultiEcatMode_2kHz;
                success = true;
            }

            if (!success)
            {
                ErrorParsingValue();
            }

            return success;
        }

        internal bool TryParse(out DE.Velmerix.Parser.A2L.Data.VelmerixX.ChannelData.PtSensor value)
        {
            bool success = false;
            // Pt100 is preset and returned by its keyword. The Pt1000 constant selects the other
            // member, and a failed parse also leaves Pt100, so the flag is the only signal.
            value = DE.Velmerix.Parser.A2L.Data.VelmerixX.ChannelData.PtSensor.Pt100;
            if (TryParse(out uint parsed, false))
            {
                try
                {
                    value = (DE.Velmerix.Parser.A2L.Data.VelmerixX.ChannelData.PtSensor)parsed;
                    success = true;
                }
                catch (InvalidCastException)
                { }
            }
            else if (this.value == Pt100)
            {
                success = true;
            }
            else if (this.value == Pt1000)
            {
                value = DE.Velmerix.Parser.A2L.Data.VelmerixX.ChannelData.PtSensor.Pt1000;
                success = true;
            }

            if (!success)
            {
                ErrorParsingValue();
            }

            return success;
        }

        internal bool TryParse(out DE.Velmerix.Parser.A2L.Data.VelmerixX.ChannelData.PtRange value)
        {
            bool success = false;
            // PtNormal is the preset and the result of its own keyword. The extended and fine
            // constants select their members.
            value = DE.Velmerix.Parser.A2L.Data.VelmerixX.ChannelData.PtRange.PtNormal;
            if (TryParse(out uint parsed, false))
            {
                try
                {
                    value = (DE.Velmerix.Parser.A2L.Data.VelmerixX.ChannelData.PtRange)parsed;
                    success = true;
                }
                catch (InvalidCastException)
                { }
            }
            else if (this.value == PtNormal)
            {
                success = true;
            }
            else if (this.value == PtExtended)
            {
                value = DE.Velmerix.Parser.A2L.Data.VelmerixX.ChannelData.PtRange.PtExtended;
                success = true;
            }
            else if (this.value == PtFine)
            {
                value = DE.Velmerix.Parser.A2L.Data.VelmerixX.ChannelData.PtRange.PtFine;
                success = true;
            }

            if (!success)
            {
                ErrorParsingValue();
            }

            return success;
        }

        internal bool TryParse(out DE.Velmerix.Parser.A2L.Data.VelmerixX.ChannelData.CalibType value)
        {
            bool success = false;
            // CalibType.None is preset, so the CAL_NONE constant only flags success. The offset
            // and two-point constants map to their members.
            value = DE.Velmerix.Parser.A2L.Data.VelmerixX.ChannelData.CalibType.None;
            if (TryParse(out uint parsed, false))
            {
                try
                {
                    value = (DE.Velmerix.Parser.A2L.Data.VelmerixX.ChannelData.CalibType)parsed;
                    success = true;
                }
                catch (InvalidCastException)
                { }
            }
            else if (this.value == CalNone)
            {
                success = true;
            }
            else if (this.value == CalOffset)
            {
                value = DE.Velmerix.Parser.A2L.Data.VelmerixX.ChannelData.CalibType.Offset;
                success = true;
            }
            else if (this.value == CalTwoPoint)
            {
                value = DE.Velmerix.Parser.A2L.Data.VelmerixX.ChannelData.CalibType.TwoPoint;
                success = true;
            }

            if (!success)
            {
                ErrorParsingValue();
            }

            return success;
        }

        internal bool TryParse(out DE.Velmerix.Parser.A2L.Data.VelmerixX.ChannelData.ThResolution value)
        {
            bool success = false;
            // Th1dC is preset, so its name constant only flags success. The other two constants
            // select Th1C and Th16Bit, and numbers are cast without a range check.
            value = DE.Velmerix.Parser.A2L.Data.VelmerixX.ChannelData.ThResolution.Th1dC;
            if (TryParse(out uint parsed, false))
            {
                try
                {
                    value = (DE.Velmerix.Parser.A2L.Data.VelmerixX.ChannelData.ThResolution)parsed;
                    success = true;
                }
                catch (InvalidCastException)
                { }
            }
            else if (this.value == NameTh1dC)
            {
                success = true;
            }
            else if (this.value == NameTh1C)
            {
                value = DE.Velmerix.Parser.A2L.Data.VelmerixX.ChannelData.ThResolution.Th1C;
                success = true;
            }
            else if (this.value == NameTh16Bit)
            {
                value = DE.Velmerix.Parser.A2L.Data.VelmerixX.ChannelData.ThResolution.Th16Bit;
                success = true;
            }

            if (!success)
            {
                ErrorParsingValue();
            }

            return success;
        }

        internal bool TryParse(out DE.Velmerix.Parser.A2L.Data.VelmerixX.CanFrameType value)
        {
            bool success = false;
            // No numeric form is accepted, only the two exact frame constants. Value is the same
            // text as the field, read through the property.
            if (Value == CanStandardFrame)
            {
                value = DE.Velmerix.Parser.A2L.Data.VelmerixX.CanFrameType.Standard;
                success = true;
            }
            else if (Value == CanExtendedFrame)
            {
                value = DE.Velmerix.Parser.A2L.Data.VelmerixX.CanFrameType.Extended;
                success = true;
            }
            else
            {
                // Anything else, including lower-case spellings, yields CanFrameType.None and one
                // reported error.
                value = DE.Velmerix.Parser.A2L.Data.VelmerixX.CanFrameType.None;
            }

            if (!success)
            {
                ErrorParsingValue();
            }

            return success;
        }

        internal bool TryParse(out DE.Velmerix.Parser.A2L.Data.VelmerixX.ChannelData.TedsVerification value)
        {
            bool success = false;
            // uint.TryParse on Value reads plain decimal only. A hex-prefixed token fails this
            // step and then also fails the keyword switch, so it ends as an error.
            if (uint.TryParse(Value, out uint parsed))
            {
                value = (DE.Velmerix.Parser.A2L.Data.VelmerixX.ChannelData.TedsVerification)parsed;
                success = true;
            }
            else
            {
                // Keywords are upper-cased before the switch, so no_check matches NO_CHECK. This
                // is the only case-insensitive keyword match in the class.
                switch (Value.ToUpper())
                {
                    case TedsNoCheck:
                        value = DE.Velmerix.Parser.A2L.Data.VelmerixX.ChannelData.TedsVerification.NoCheck;
                        success = true;
                        break;
                    case TedsFastCheck:
                        value = DE.Velmerix.Parser.A2L.Data.VelmerixX.ChannelData.TedsVerification.FastCheck;
                        success = true;
                        break;
                    case TedsFullCheck:
                        value = DE.Velmerix.Parser.A2L.Data.VelmerixX.ChannelData.TedsVerification.FullCheck;
                        success = true;
                        break;
                    default:
                        value = DE.Velmerix.Parser.A2L.Data.VelmerixX.ChannelData.TedsVerification.NoCheck;
                        success = false;
                        break;
                }
            }

            if (!success)
            {
                ErrorParsingValue();
            }

            return success;
        }

        internal bool TryParse(out DaqTimestampRelation value)
        {
            bool success = false;
            // XcpSlaveClock is preset. Numbers are tried first, then the two clock names in the
            // switch below.
            value = DaqTimestampRelation.XcpSlaveClock;
            if (TryParse(out uint parsed, false))
            {
                try
                {
                    value = (DaqTimestampRelation)parsed;
                    success = true;
                }
                catch (InvalidCastException)
                { }
            }
            else
            {
                switch (Value)
                {
                    case "XCP_SLAVE_CLOCK":
                        value = DaqTimestampRelation.XcpSlaveClock;
                        success = true;
                        break;
                    case "ECU_CLOCK":
                        value = DaqTimestampRelation.EcuClock;
                        success = true;
                        break;
                    default:
                        // An unknown tag here is both logged as a warning through LLog and, after
                        // the switch, reported to the error collector by ErrorParsingValue.
                        LLog.Warn("Error parsing DaqTimestampRelation, unknown tag " + Value + ".");
                        break;
                }
            }

            if (!success)
            {
                ErrorParsingValue();
            }

            return success;
        }

        internal bool TryParse(out XcpEpoch value)
        {
            bool success = false;
            // AtomicTime is preset. The three epoch names map to their members, and a number is
            // cast directly.
            value = XcpEpoch.AtomicTime;
            if (TryParse(out uint parsed, false))
            {
                try
                {
                    value = (XcpEpoch)parsed;
                    success = true;
                }
                catch (InvalidCastException)
                { }
            }
            else
            {
                switch (Value)
                {
                    case "ATOMIC_TIME":
                        value = XcpEpoch.AtomicTime;
                        success = true;
                        break;
                    case "UNIVERSAL_COORDINATED_TIME":
                        value = XcpEpoch.UTC;
                        success = true;
                        break;
                    case "ARBITRARY":
                        value = XcpEpoch.Arbitrary;
                        success = true;
                        break;
                    default:
                        LLog.Warn($"Error parsing XcpEpoch, unknown tag {value}.");
                        break;
                }
            }

            if (!success)
            {
                ErrorParsingValue();
            }

            return success;
        }

        internal bool TryParse(out XcpSynchFeature value)
        {
            bool success = false;
            // Starts from SynUnsupported. Four exact names cover the supported synchronisation
            // modes, and anything else is logged as a warning and reported.
            value = XcpSynchFeature.SynUnsupported;
            if (TryParse(out uint parsed, false))
            {
                try
                {
                    value = (XcpSynchFeature)parsed;
                    success = true;
                }
                catch (InvalidCastException)
                { }
            }
            else
            {
                switch (Value)
                {
                    case "SYN_UNSUPPORTED":
                        value = XcpSynchFeature.SynUnsupported;
                        success = true;
                        break;
                    case "SYNCHRONIZATION_ONLY":
                        value = XcpSynchFeature.SynchronisationOnly;
                        success = true;
                        break;
                    case "SYNTONIZATION_ONLY":
                        value = XcpSynchFeature.SyntonizationOnly;
                        success = true;
                        break;
                    case "SYN_ALL":
                        value = XcpSynchFeature.SynAll;
                        success = true;
                        break;
                    default:
                        LLog.Warn($"Error parsing XcpSynchFeature, unknown tag {value}.");
                        break;
                }
            }

            if (!success)
            {
                ErrorParsingValue();
            }

            return success;
        }

        internal bool TryParse(out XcpClockReadability value)
        {
            bool success = false;
            // RandomlyReadable is preset. The names RANDOMLY_READABLE, LIMITED_READABLE and
            // NOT_READABLE select the readability level.
            value = XcpClockReadability.RandomlyReadable;
            if (TryParse(out uint parsed, false))
            {
                try
                {
                    value = (XcpClockReadability)parsed;
                    success = true;
                }
                catch (InvalidCastException)
                { }
            }
            else
            {
                switch (Value)
                {
                    case "RANDOMLY_READABLE":
                        value = XcpClockReadability.RandomlyReadable;
                        success = true;
                        break;
                    case "LIMITED_READABLE":
                        value = XcpClockReadability.LimitedReadable;
                        success = true;
                        break;
                    case "NOT_READABLE":
                        value = XcpClockReadability.NotReadable;
                        success = true;
                        break;
                    default:
                        LLog.Warn($"Error parsing XcpClockReadability, unknown tag {value}.");
                        break;
                }
            }

            if (!success)
            {
                ErrorParsingValue();
            }

            return success;
        }

        internal bool TryParse(out XcpClockSource value)
        {
            bool success = false;
            // Four clock-source names are recognised, two of them grandmaster variants. On failure
            // value keeps the XcpSlaveClock preset.
            value = XcpClockSource.XcpSlaveClock;
            if (TryParse(out uint parsed, false))
            {
                try
                {
                    value = (XcpClockSource)parsed;
                    success = true;
                }
                catch (InvalidCastException)
                { }
            }
            else
            {
                switch (Value)
                {
                    case "XCP_SLAVE_CLOCK":
                        value = XcpClockSource.XcpSlaveClock;
                        success = true;
                        break;
                    case "ECU_CLOCK":
                        value = XcpClockSource.EcuClock;
                        success = true;
                        break;
                    case "XCP_SLAVE_GRANDMASTER_CLOCK":
                        value = XcpClockSource.XcpSlaveGrandmasterClock;
                        success = true;
                        break;
                    case "ECU_GRANDMASTER_CLOCK":
                        value = XcpClockSource.EcuGrandmasterClock;
                        success = true;
                        break;
                    default:
                        LLog.Warn($"Error parsing XcpClockReadability, unknown tag {value}.");
                        break;
                }
            }

            if (!success)
            {
                ErrorParsingValue();
            }

            return success;
        }

        internal bool TryParse(out NativeTimestampSize value)
        {
            bool success = false;
            // EightByte is preset. Only SIZE_FOUR_BYTE and SIZE_EIGHT_BYTE are recognised by name,
            // while a number is cast directly.
            value = NativeTimestampSize.EightByte;
            if (TryParse(out uint parsed, false))
            {
                try
                {
                    value = (NativeTimestampSize)parsed;
                    success = true;
                }
                catch (InvalidCastException)
                { }
            }
            else
            {
                switch (Value)
                {
                    case "SIZE_FOUR_BYTE":
                        value = NativeTimestampSize.FourByte;
                        success = true;
                        break;
                    case "SIZE_EIGHT_BYTE":
                        value = NativeTimestampSize.EightByte;
                        success = true;
                        break;
                    default:
                        LLog.Warn($"Error parsing NativeTimestampSize, unknown tag {value}.");
                        break;
                }
            }

            if (!success)
            {
                ErrorParsingValue();
            }

            return success;
        }

        internal bool TryParse(out PackedModeGroupMode value)
        {
            bool success = false;
            // ElementGrouped is preset. Of the two grouping names, only EVENT_GROUPED changes the
            // result.
            value = PackedModeGroupMode.ElementGrouped;
            if (TryParse(out uint parsed, false))
            {
                try
                {
                    value = (PackedModeGroupMode)parsed;
                    success = true;
                }
                catch (InvalidCastException)
                { }
            }
            else
            {
                switch (Value)
                {
                    case "ELEMENT_GROUPED":
                        value = PackedModeGroupMode.ElementGrouped;
                        success = true;
                        break;
                    case "EVENT_GROUPED":
                        value = PackedModeGroupMode.EventGrouped;
                        success = true;
                        break;
                    default:
                        LLog.Warn($"Error parsing PackedModeGroupMode, unknown tag {value}.");
                        break;
                }
            }

            if (!success)
            {
                ErrorParsingValue();
            }

            return success;
        }

        internal bool TryParse(out PackedModeTimestamp value)
        {
            bool success = false;
            // StsFirst is preset. STS_FIRST and STS_LAST choose where the timestamp sits in packed
            // mode.
            value = PackedModeTimestamp.StsFirst;
            if (TryParse(out uint parsed, false))
            {
                try
                {
                    value = (PackedModeTimestamp)parsed;
                    success = true;
                }
                catch (InvalidCastException)
                { }
            }
            else
            {
                switch (Value)
                {
                    case "STS_FIRST":
                        value = PackedModeTimestamp.StsFirst;
                        success = true;
                        break;
                    case "STS_LAST":
                        value = PackedModeTimestamp.StsLast;
                        success = true;
                        break;
                    default:
                        LLog.Warn($"Error parsing PackedModeTimestamp, unknown tag {value}.");
                        break;
                }
            }

            if (!success)
            {
                ErrorParsingValue();
            }

            return success;
        }

        internal bool TryParse(out PackedModeMandatory value)
        {
            bool success = false;
            // Optional is preset. OPTIONAL and MANDATORY are the only names accepted, and a number
            // is cast without a check.
            value = PackedModeMandatory.Optional;
            if (TryParse(out uint parsed, false))
            {
                try
                {
                    value = (PackedModeMandatory)parsed;
                    success = true;
                }
                catch (InvalidCastException)
                { }
            }
            else
            {
                switch (Value)
                {
                    case "OPTIONAL":
                        value = PackedModeMandatory.Optional;
                        success = true;
                        break;
                    case "MANDATORY":
                        value = PackedModeMandatory.Mandatory;
                        success = true;
                        break;
                    default:
                        LLog.Warn($"Error parsing PackedModeTimestamp, unknown tag {value}.");
                        break;
                }
            }

            if (!success)
            {
                ErrorParsingValue();
            }

            return success;
        }

        /// <summary>
        /// Parses the token into an unsigned int (uint).
        /// </summary>
        /// <param name="value">The token as a uint if successful, 0 otherwise.</param>
        /// <param name="raiseError">If true an error is raised if the parsing fails.</param>
        /// <returns>True if the token was parsed successfully, false otherwise.</returns>
        private bool TryParse(out uint value, bool raiseError)
        {
            bool success = true;
            try
            {
                // This is the shared numeric step for most enum parsers. The prefix selects hex,
                // otherwise invariant decimal is used. The uint range is 0 to 4294967295, so a
                // minus sign or a larger value fails; for example, prefix plus FFFFFFFF gives
                // 4294967295.
                if (this.value.StartsWith(Resources.Hex, StringComparison.OrdinalIgnoreCase))
                {
                    value = uint.Parse(this.value.Substring(Resources.Hex.Length), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                }
                else
                {
                    value = uint.Parse(this.value, CultureInfo.InvariantCulture);
                }

                success = true;
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException)
            {
                // With raiseError false the failure stays silent. The enum parsers use this to try
                // their keyword spellings next and then report a single error of their own.
                if (raiseError)
                {
                    string msg = string.Format(CultureInfo.InvariantCulture, A2l.ErrorFormat, this.value);
                    A2LError error = new A2LError(line, file, msg);
                    A2LParser.Instance.AddError(error);
                }

                success = false;
                // value is set to 0 on failure so the out parameter is always assigned, but 0 is
                // also a valid parse result.
                value = 0;
            }

            return success;
        }

        private void ErrorParsingValue()
        {
            // Formats ErrorFormat with the token text, the field, since no parameter shadows it
            // here. The error is filed under this token's line and file, and the enum parsers call
            // this once after all accepted forms have failed.
            string msg = string.Format(CultureInfo.InvariantCulture, A2l.ErrorFormat, value);
            A2LError error = new A2LError(line, file, msg);
            A2LParser.Instance.AddError(error);
        }

        /// <summary>
        /// Unlike the other code helpers, this one sets success to true for the valid codes 1 and
        /// 2, so it alone decides the outcome. Any other code, including 0 from a failed byte
        /// parse, gives None, false and a WarningFormat error.
        /// </summary>
        private ByteOrder ConvertValueToByteOrder(ref bool success, byte value)
        {
            ByteOrder byteOrder;
            switch (value)
            {
                case 1:
                    byteOrder = ByteOrder.MsbFirst;
                    success = true;
                    break;

                case 2:
                    byteOrder = ByteOrder.LsbFirst;
                    success = true;
                    break;

                default:
                    byteOrder = ByteOrder.None;
                    string msg = string.Format(CultureInfo.InvariantCulture, A2l.WarningFormat, this.value);
                    A2LError error = new A2LError(line, file, msg);
                    A2LParser.Instance.AddError(error);
                    success = false;
                    break;
            }

            return byteOrder;
        }

        /// <summary>
        /// Valid codes 0 and 1 leave the caller's flag as it was. Only other codes clear it and add
        /// an ErrorFormat error naming the token text, with Daq as the fallback member.
        /// </summary>
        private AddressExtension ConvertValueToAddressExtension(ref bool success, byte value)
        {
            AddressExtension addressExtension;
            switch (value)
            {
                case 0:
                    addressExtension = AddressExtension.Daq;
                    break;

                case 1:
                    addressExtension = AddressExtension.Odt;
                    break;

                default:
                    addressExtension = AddressExtension.Daq;
                    string msg = string.Format(CultureInfo.InvariantCulture, A2l.ErrorFormat, this.value);
                    A2LError error = new A2LError(line, file, msg);
                    A2LParser.Instance.AddError(error);
                    success = false;
                    break;
            }

            return addressExtension;
        }

        /// <summary>
        /// Code 0 is Single and 1 is Dual. Any other byte falls back to Single, clears the flag and
        /// reports the token text.
        /// </summary>
        private SyncEdge ConvertValueToSyncEdge(ref bool success, byte value)
        {
            SyncEdge syncEdge;
            switch (value)
            {
                case 0:
                    syncEdge = SyncEdge.Single;
                    break;

                case 1:
                    syncEdge = SyncEdge.Dual;
                    break;

                default:
                    syncEdge = SyncEdge.Single;
                    string msg = string.Format(CultureInfo.InvariantCulture, A2l.ErrorFormat, this.value);
                    A2LError error = new A2LError(line, file, msg);
                    A2LParser.Instance.AddError(error);
                    success = false;
                    break;
            }

            return syncEdge;
        }

        /// <summary>
        /// Code 0 is Alternating and 1 is Burst. Other bytes fall back to Alternating with an
        /// error, and the flag is never set to true here.
        /// </summary>
        private DaqMode ConvertValueToDaqMode(ref bool success, byte value)
        {
            DaqMode daqMode;
            switch (value)
            {
                case 0:
                    daqMode = DaqMode.Alternating;
                    break;

                case 1:
                    daqMode = DaqMode.Burst;
                    break;

                default:
                    daqMode = DaqMode.Alternating;
                    string msg = string.Format(CultureInfo.InvariantCulture, A2l.ErrorFormat, this.value);
                    A2LError error = new A2LError(line, file, msg);
                    A2LParser.Instance.AddError(error);
                    success = false;
                    break;
            }

            return daqMode;
        }

        /// <summary>
        /// Code 0 is Daq and 1 is Odt. Other bytes give Daq, clear the caller's flag and add one
        /// error for this token.
        /// </summary>
        private Consistency ConvertValueToConsistency(ref bool success, byte value)
        {
            Consistency consistency;
            switch (value)
            {
                case 0:
                    consistency = Consistency.Daq;
                    break;

                case 1:
                    consistency = Consistency.Odt;
                    break;

                default:
                    consistency = Consistency.Daq;
                    string msg = string.Format(CultureInfo.InvariantCulture, A2l.ErrorFormat, this.value);
                    A2LError error = new A2LError(line, file, msg);
                    A2LParser.Instance.AddError(error);
                    success = false;
                    break;
            }

            return consistency;
        }
    }
}
