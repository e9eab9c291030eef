// Stands in for the maker's AUTOSAR import library (DE.Velmerix.Library.AutosarImport.Data), which is not available here:
// signals placed in PDUs and their compu methods.
using System.Collections.Generic;

namespace DE.Velmerix.Library.AutosarImport.Data
{
    /// <summary>A signal placed in a PDU (I-SIGNAL-TO-I-PDU-MAPPING), or the selector field of a multiplexed PDU.</summary>
    public class MappedSignal
    {
        public string Name { get; set; }

        /// <summary>DESC of the I-SIGNAL, empty if it has none.</summary>
        public string Comment { get; set; } = string.Empty;

        /// <summary>PACKING-BYTE-ORDER MOST-SIGNIFICANT-BYTE-FIRST.</summary>
        public bool IsMotorola { get; set; }

        /// <summary>START-POSITION as written in the file [bit].</summary>
        public uint Startbit { get; set; }

        public ISignal Signal { get; set; }
    }

    /// <summary>A signal of a dynamic part alternative of a multiplexed PDU.</summary>
    public sealed class MultiplexedSignal : MappedSignal
    {
        /// <summary>The selector field codes for which the signal is sent.</summary>
        public IList<ValueRange> MultiplexorValueRanges { get; } = new List<ValueRange>();
    }

    public sealed class ValueRange
    {
        public long LowerBound { get; set; }
        public long UpperBound { get; set; }
    }

    /// <summary>An I-SIGNAL.</summary>
    public interface ISignal
    {
        string Name { get; }

        /// <summary>Number of bytes of an I-SIGNAL-TYPE ARRAY, else 0.</summary>
        int ArrayLength { get; }

        /// <summary>LENGTH [bit].</summary>
        uint Bitcount { get; }

        bool HasLinearEncodings { get; }
        bool HasTextualEncodings { get; }
        SignalConversion Conversion { get; }
    }

    public sealed class Signal : ISignal
    {
        public string Name { get; set; }
        public int ArrayLength { get; set; }
        public uint Bitcount { get; set; }
        public bool HasLinearEncodings => Conversion.LinearEncodingManager.Encodings.Count > 0;
        public bool HasTextualEncodings => Conversion.TextualEncodingManager.Encodings.Count > 0;
        public SignalConversion Conversion { get; } = new SignalConversion();
    }

    /// <summary>The compu scales of a COMPU-METHOD, split into linear and textual ones.</summary>
    public sealed class SignalConversion
    {
        public EncodingManager<ILinearEncoding> LinearEncodingManager { get; } = new EncodingManager<ILinearEncoding>();
        public EncodingManager<ITextualEncoding> TextualEncodingManager { get; } = new EncodingManager<ITextualEncoding>();
    }

    public sealed class EncodingManager<T>
    {
        public IList<T> Encodings { get; } = new List<T>();
    }

    /// <summary>A compu scale with COMPU-RATIONAL-COEFFS: phys = Factor * raw + Offset.</summary>
    public interface ILinearEncoding
    {
        double Factor { get; }
        double Offset { get; }
    }

    /// <summary>A compu scale with a COMPU-CONST text for the raw values from lower to upper limit.</summary>
    public interface ITextualEncoding
    {
        /// <summary>True if a limit is no integer; then only the ...Double bounds hold it.</summary>
        bool AreBoundsDouble { get; }
        double LowerBoundDouble { get; }
        double UpperBoundDouble { get; }
        long LowerBound { get; }
        long UpperBound { get; }
        string Text { get; }
    }

    public sealed class LinearEncoding : ILinearEncoding
    {
        public double Factor { get; set; }
        public double Offset { get; set; }
    }

    public sealed class TextualEncoding : ITextualEncoding
    {
        public bool AreBoundsDouble { get; set; }
        public double LowerBoundDouble { get; set; }
        public double UpperBoundDouble { get; set; }
        public long LowerBound { get; set; }
        public long UpperBound { get; set; }
        public string Text { get; set; }
    }
}
