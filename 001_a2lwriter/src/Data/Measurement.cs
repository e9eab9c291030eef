using System;
using System.Collections.ObjectModel;
using System.Globalization;

namespace DE.Velmerix.Parser.A2L.Data
{
    /// <summary>
    /// Represents a MEASUREMENT A2L block.
    /// </summary>
    public class Measurement : AbstractElement, IDisposable
    {
        /// <summary>
        /// Each field keeps its type default until Parse finds its keyword or position. Only
        /// byteOrder is given a start value, in the constructor.
        /// </summary>
        private double accuracy;
        private Collection<Annotation> annotations;
        private uint[] arraySize;
        private uint bitMask;
        private BitOperation bitOperation;
        private ByteOrder byteOrder;
        private string conversion;
        private DataType dataType;
        private string display;
        private long ecuAddress;
        private int ecuAddressExtension;
        private long errorMask;
        private string format;
        private Collection<string> functionList;
        private Collection<IfData> ifData;
        private bool isVirtual;
        private string longIdentifier;
        private double lowerLimit;
        private bool maxRefresh;
        private string name;
        private long rate;
        private int resolution;
        private int scalingUnit;
        private double upperLimit;
        private bool writable;
        private bool disposedValue = false;

        #region Constructor
        /// <summary>
        /// Creates a new instance of the Measurement class.
        /// </summary>
        /// <remarks>This constructor is internal, objects of this class are created
        /// within this assembly.</remarks>
        internal Measurement() 
        {
            // Stays None unless a BYTE_ORDER keyword is parsed, so callers can tell a missing
            // entry from an explicit byte order.
            byteOrder = ByteOrder.None;
        }
        #endregion //Constructor

        #region Properties
        /// <summary>
        /// Gets a list of array sizes.
        /// </summary>
        public Collection<uint> ArraySize
        {
            get
            {
                // After Parse this always has three entries, one per dimension. A 0 entry means
                // the dimension is unused, because MATRIX_DIM stores 1 as 0.
                return new Collection<uint>(arraySize);
            }
        }


        /// <summary>
        /// Gets the accuracy of the conversion from sensor units to physical units.
        /// </summary>
        public double Accuracy
        {
            get { 
                return accuracy; 
            }
        }


        /// <summary>
        /// Gets the list of annotations to this measurement element.
        /// </summary>
        public ReadOnlyCollection<Annotation> Annotations
        {
            get
            {
                // Created on demand so the property never returns null, even before Parse has run.
                if(annotations == null)
                {
                    annotations = new Collection<Annotation>();
                }
                // The read-only wrapper is a view over the live list, so callers cannot add or
                // remove annotations through it.
                return new ReadOnlyCollection<Annotation>(annotations);
            }
        }


        /// <summary>
        /// Gets a bit mask for measurement objects of unsigned integer type for which the ECU uses some but not 
        /// all bits to represent the value. If BIT_MASK is not specified, all bits are significant.
        /// </summary>
        public uint BitMask
        {
            get
            {
                return bitMask;
            }
        }


        /// <summary>
        /// Gets the bit operation applied to the raw value.
        /// </summary>
        public BitOperation BitOperation
        {
            get
            {
                return bitOperation;
            }
        }


        /// <summary>
        /// Gets the byte order.
        /// </summary>
        /// <value>
        /// Defines the byte order of the module. 
        /// This information is relevant for raw values that are spread over more than one byte, 
        /// the most significant byte of which differs between the IA32 processor family and the Motorola 68K or Power PC family.
        /// </value>
        public ByteOrder ByteOrder
        {
            get { return byteOrder; }
        }


        /// <summary>
        /// Gets the conversion used to generate physical or textual information from the sensor raw value.
        /// </summary>
        public string Conversion
        {
            get
            {
                return conversion;
            }
        }


        /// <summary>
        /// Gets the DataType.
        /// </summary>
        public DataType DataType
        {
            get { 
                return dataType;
            }
        }


        /// <summary>
        /// Gets the display identifier.
        /// </summary>
        public string Display
        {
            get { 
                return display; 
            }
        }


        /// <summary>
        /// Gets the ECU Address.
        /// </summary>
        /// <value>
        /// Some calibration tools may be capable of applying ECU
        /// function addresses of less than 32 bits. In order to withstand 
        /// differences in calibration tool capabilities, the ECU address 
        /// has to be specified as bit mask. The ECU_ADDRESS entry is 
        /// mandatory for all ECU interface objects (e.g. 
        /// MEASUREMENT, CHARACTERISTIC ...) in all projects.
        /// </value>
        public long EcuAddress
        {
            get
            {
                return ecuAddress;
            }
        }


        /// <summary>
        /// Gets the ECU Address Extension.
        /// </summary>
        public int EcuAddressExtension
        {
            get
            {
                return ecuAddressExtension;
            }
        }


        /// <summary>
        /// Gets the Error Mask.
        /// </summary>
        /// <remarks>
        /// A mask which can be &amp;ed to detect if the upper communication layer 
        /// (e.g. CAL/XCP) marks this object invalid.
        /// </remarks>
        public long ErrorMask
        {
            get
            {
                return errorMask;
            }
        }


        /// <summary>
        /// Gets the format used to convert the physical value to a string.
        /// </summary>
        public string Format
        {
            get { return format; }
        }


        /// <summary>
        /// Gets the if data value.
        /// </summary>
        public ReadOnlyCollection<IfData> IFData
        {
            get
            {
                if (ifData == null)
                {
                    ifData = new Collection<IfData>();
                }
                return new ReadOnlyCollection<IfData>(ifData);
            }
        }


        /// <summary>
        /// Gets the associated function list.
        /// </summary>
        public ReadOnlyCollection<string> FunctionList
        {
            get
            {
                if (functionList == null)
                {
                    functionList = new Collection<string>();
                }
                return new ReadOnlyCollection<string>(functionList);
            }
        }


        /// <summary>
        /// Gets the long identifier.
        /// </summary>
        public string LongIdentifier
        {
            get { 
                return longIdentifier; 
            }
        }


        /// <summary>
        /// Gets the minimum value of the engineering unit.
        /// </summary>
        /// <value>
        /// The value should be within the range of values which can be 
        /// represented by this object taking into account the resolution and to the declared conversion. 
        /// </value>
        public double LowerLimit
        {
            get
            {
                return lowerLimit;
            }
        }


        /// <summary>
        /// Gets the value if this measurement supports the automatic refresh.
        /// </summary>
        public bool MaxRefresh
        {
            get
            {
                return maxRefresh;
            }
        }


        /// <summary>
        /// Gets the name.
        /// </summary>
        public string Name
        {
            get { 
                return name;
            }
        }


        /// <summary>
        /// Gets the update rate in seconds.
        /// </summary>
        public long Rate
        {
            get
            {
                return rate;
            }
        }


        /// <summary>
        /// Gets the resolution of this sensor.
        /// </summary>
        public int Resolution
        {
            get { 
                return resolution;
            }
        }


        /// <summary>
        /// Gets the scaling or stepping unit used for automatic refresh.
        /// </summary>
        public int ScalingUnit
        {
            get { 
                return scalingUnit; 
            }
        }


        /// <summary>
        /// Gets the maximum value of the engineering unit.
        /// </summary>
        public double UpperLimit
        {
            get { 
                return upperLimit;
            }
        }

        /// <summary>
        /// Gets the flag if this measurement can be written electrically.
        /// </summary>
        /// <value>
        /// True = measurement can be written electrically, False = not.
        /// </value>
        public bool Writable
        {
            get
            {
                return writable;
            }
        }
        #endregion //Properties

        #region Internal parser method

        /// <summary>
        /// Parses the given A2L node.
        /// </summary>
        /// <param name="measurement">The A2L node to parse.</param>
        internal virtual void Parse(A2LNode measurement)
        {
            var token = measurement.Token;
            // Init runs before any token is read. That gives a fresh three-element arraySize and
            // empty collections, so the MATRIX_DIM and sub-node code below can write to them
            // without null checks.
            Init();
            
            // The first eight tokens are positional: name, long identifier, data type, conversion,
            // resolution, accuracy, lower limit, upper limit. With fewer tokens these keep their
            // defaults and no error is flagged here.
            if(token.Count >= 8)
            {
                name = token[0].Value;
                longIdentifier = token[1].Value;
                HasError |= !token[2].TryParse(out dataType);
                conversion = token[3].Value;
                HasError |= !token[4].TryParse(out resolution);
                HasError |= !token[5].TryParse(out accuracy);
                HasError |= !token[6].TryParse(out lowerLimit);
                HasError |= !token[7].TryParse(out upperLimit);
            }

            // check for keywords
            var var = token.GetEnumerator();
            // Set when MATRIX_DIM stops on a token that is not a number. That token has already
            // been read, so the loop must look at it as a keyword instead of calling MoveNext
            // again.
            var isMoveNeeded = false;
            // The scan starts at the first token, so the eight positional values are also compared
            // against the keyword names.
            while (isMoveNeeded || var.MoveNext())
            {
                isMoveNeeded = false;
                if (var.Current.Value == "DISPLAY_IDENTIFIER")
                {
                    // A keyword at the very end of the token list leaves the value unchanged, and
                    // no error is raised.
                    if (var.MoveNext())
                    {
                        display = var.Current.Value;
                    }
                    continue;
                }
                if (var.Current.Value == "READ_WRITE")
                {
                    writable = true;
                    continue;
                }
                if (var.Current.Value == "FORMAT")
                {
                    if (var.MoveNext())
                    {
                        format = var.Current.Value;
                    }
                    continue;
                }
                if (var.Current.Value == "ARRAY_SIZE")
                {
                    // ARRAY_SIZE fills only the first dimension. A missing value is not an error,
                    // because MoveNext returns false before TryParse runs.
                    HasError |= var.MoveNext() && !var.Current.TryParse(out arraySize[0]);
                    continue;
                }
                if (var.Current.Value == "BIT_MASK")
                {
                    HasError |= var.MoveNext() && !var.Current.TryParse(out bitMask);
                    continue;
                }
                if (var.Current.Value == "BYTE_ORDER")
                {
                    HasError |= var.MoveNext() && !var.Current.TryParse(out byteOrder);
                    continue;
                }
                if (var.Current.Value == "MAX_REFRESH")
                {
                    // MAX_REFRESH needs two values, scaling unit then rate. MaxRefresh is true
                    // only if both parse, and a missing or bad value sets HasError.
                    if (var.MoveNext())
                    {
                        maxRefresh = var.Current.TryParse(out scalingUnit);
                        if (var.MoveNext())
                        {
                            maxRefresh &= var.Current.TryParse(out rate);
                        }
                        else
                        {
                            HasError = true;
                        }
                        HasError |= !maxRefresh;
                    }
                    else
                    {
                        HasError = true;
                    }
                    continue;
                }
                if (var.Current.Value == "MATRIX_DIM")
                {
                    // MATRIX_DIM takes up to three dimensions. The first value is required. A
                    // later non-number ends the list early and is handed back to the loop, so
                    // "MATRIX_DIM 4 READ_WRITE" still sees READ_WRITE.
                    for (int idx = 0; idx < 3; idx++)
                    {
                        if (!var.MoveNext())
                        {
                            break;
                        }
                        uint val;
                        var ok = idx == 0 ? var.Current.TryParse(out val) : var.Current.TryParseNoErr(out val);
                        if(ok)
                        {
                            // A dimension of 1 is stored as 0 to mark it unused. For example,
                            // MATRIX_DIM 4 1 1 gives {4, 0, 0}.
                            if(val == 1)
                            {
                                val = 0;
                            }
                            arraySize[idx] = val;
                        }
                        else
                        {
                            isMoveNeeded = true;
                            break;
                        }
                    }
                    continue;
                }
                if (var.Current.Value == "ECU_ADDRESS")
                {
                    if (var.MoveNext())
                    {
                        HasError |= !var.Current.TryParse(out ecuAddress);
                    }
                    continue;
                }
                if (var.Current.Value == "ERROR_MASK")
                {
                    if (var.MoveNext())
                    {
                        HasError |= !var.Current.TryParse(out errorMask);
                    }
                    continue;
                }
                // MoveNext is part of the condition here. At the end of the token list the keyword
                // is simply dropped and the loop ends.
                if (var.Current.Value == "ECU_ADDRESS_EXTENSION" && var.MoveNext() )
                {
                    HasError |= !var.Current.TryParse(out ecuAddressExtension);
                    continue;
                }
            }
            // check sub nodes
            foreach (var node in measurement.Elements)
            {
                if(node.Type == "FUNCTION_LIST")
                {
                    // A later FUNCTION_LIST replaces an earlier one instead of adding to it.
                    functionList = ReadFunctionList(node);
                    continue;
                }
                if(node.Type == "ANNOTATION")
                {
                    var annot = new Annotation();
                    annot.Parse(node);
                    // Annotations flagged Skip are left out of the list.
                    if(annot.Skip)
                    {
                        continue;
                    }
                    annotations.Add(annot);
                    continue;
                }
                if (node.Type == "IF_DATA")
                {
                    if(node.Token.Count >= 1)
                    {
                        // An IF_DATA whose first token has no registered constructor is ignored
                        // without an error. Blocks that parse with errors are also left out,
                        // whatever the DiscardErrorousBlocks setting.
                        var ctor = IfDataFactory.Instance.GetIfDataConstructor(node.Token[0].Value);
                        if(ctor != null)
                        {
                            var id = ctor.Invoke(null) as IfData;
                            if(id != null)
                            {
                                id.Parse(node);
                                if(!id.HasError)
                                {
                                    ifData.Add(id);
                                }
                            }
                        }
                    }
                    continue;
                }
                if(node.Type == "BIT_OPERATION")
                {
                    var bitOp = new BitOperation();
                    bitOp.Parse(node);
                    // A faulty BIT_OPERATION is still kept unless the parser is set to discard
                    // erroneous blocks.
                    if (!bitOp.HasError || !A2LParser.Instance.DiscardErrorousBlocks)
                    {
                        bitOperation = bitOp;
                    }
                    continue;
                }
                if (node.Type == "VIRTUAL")
                {
                    isVirtual = true;
                    continue;
                }
            }
            // VIRTUAL measurements are marked both faulty and Skip, and Module drops Skip
            // measurements regardless of DiscardErrorousBlocks. The error is reported at the
            // node's own line and file.
            if (isVirtual)
            {
                HasError = true;
                Skip = true;
                var msg = string.Format(CultureInfo.InvariantCulture, Resources.ErrorVirtualNotSupported, name);
                var err = new A2LError(measurement.Line, measurement.File, msg);
                A2LParser.Instance.AddError(err);
            }
        }

        #endregion //Internal parser method

        #region Implementation

        /// <summary>
        /// Each token becomes one function name, in file order. A node with no tokens yields an
        /// empty list.
        /// </summary>
        private static Collection<string> ReadFunctionList(A2LNode functionList)
        {
            Collection<string> coll = new Collection<string>();
            foreach(var t in functionList.Token)
            {
                coll.Add(t.Value);
            }
            return coll;
        }


        /// <summary>
        /// Must run before any token is read, since Parse writes into arraySize and the collections
        /// directly.
        /// </summary>
        private void Init()
        {
            arraySize = new uint[3];
            ifData = new Collection<IfData>();
            annotations = new Collection<Annotation>();
            functionList = new Collection<string>();
        }

        /// <summary>
        /// Clears the collections but does not dispose their items. disposedValue makes repeated
        /// calls no-ops.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // dispose managed state (managed objects)
                    ifData?.Clear();
                    annotations?.Clear();
                    functionList?.Clear();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
        #endregion //Implementation
    } // end of class Measurement
} // end of namespace DE.Velmerix.Parser.A2L.Data
