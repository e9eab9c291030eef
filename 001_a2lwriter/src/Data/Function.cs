/*
 * Parses a function node into its name, long identifier, version, annotations and four lists of
 * referenced names. Header tokens give the name and long identifier, and one scan finds
 * FUNCTION_VERSION. Each child node is routed by its type into the annotations or the in, local,
 * out or sub-function lists. Parse resets the collections first, so parsing the same object again
 * replaces rather than appends. Dispose empties the collections once and ignores later calls.
 */
using System;
using System.Collections.ObjectModel;

namespace DE.Velmerix.Parser.A2L.Data
{
    public class Function : AbstractElement, IDisposable
    {
        private Collection<Annotation> annotations;
        private string functionVersion;
        private Collection<string> inMeasurement;
        private Collection<string> localMeasurement;
        private string longIdentifier;
        private string name;
        private Collection<string> outMeasurement;
        private Collection<string> subFunction;

        internal Function()
        {
            this.Init();
        }

        public Collection<Annotation> Annotations
        {
            get { return this.annotations; }
        }

        public string FunctionVersion
        {
            get { return this.functionVersion; }
        }

        public Collection<string> InMeasurement
        {
            get { return this.inMeasurement; }
        }

        public Collection<string> LocalMeasurement
        {
            get { return this.localMeasurement; }
        }

        public string LongIdentifier
        {
            get { return this.longIdentifier; }
        }

        public string Name
        {
            get { return this.name; }
        }

        public Collection<string> OutMeasurement
        {
            get { return this.outMeasurement; }
        }

        public Collection<string> SubFunction
        {
            get { return this.subFunction; }
        }

        # region IDisposable Support

        /// <summary>
        /// Set by the first Dispose(bool) call so later calls do nothing.
        /// </summary>
        private bool disposedValue; // To detect redundant calls

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        internal virtual void Parse(A2LNode function)
        {
            this.Init();
            // The name token is read before the count check, so the node must have at least one
            // token.
            this.name = function.Token[(int) FunctionDefinition.Name].Value;

            // A missing long identifier is not fatal. It becomes empty, the error flag is set, and
            // an error with the name token's line and file goes to the parser.
            if (function.Token.Count < (int) FunctionDefinition._FunctionPartsNeeded)
            {
                this.longIdentifier = String.Empty;
                this.HasError = true;
                var error = new A2LError(function.Token[(int) FunctionDefinition.Name].Line,
                    function.Token[(int) FunctionDefinition.Name].File, Resources.ErrorLongIdentifierMissing);
                A2LParser.Instance.AddError(error);
            }
            else
            {
                this.longIdentifier = function.Token[(int) FunctionDefinition.LongIdentifier].Value;
            }

            var token = function.Token.GetEnumerator();
            while (token.MoveNext())
            {
                // The value is taken only if a token follows the keyword; the last
                // FUNCTION_VERSION seen wins.
                if (token.Current.Value == "FUNCTION_VERSION" && token.MoveNext())
                {
                    this.functionVersion = token.Current.Value;
                }
            }

            // Child types other than the five handled here are ignored without an error.
            foreach (var node in function.Elements)
            {
                if (node.Type == "ANNOTATION")
                {
                    var a = new Annotation();
                    a.Parse(node);
                    // Annotations flagged Skip are dropped; one with an error but not Skip is
                    // still kept.
                    if (!a.Skip)
                    {
                        this.annotations.Add(a);
                    }
                }
                else if (node.Type == "IN_MEASUREMENT")
                {
                    // Each token of the child is one referenced name, kept in token order, with
                    // duplicates kept.
                    foreach (var t in node.Token)
                    {
                        this.inMeasurement.Add(t.Value);
                    }
                }
                else if (node.Type == "LOC_MEASUREMENT")
                {
                    foreach (var t in node.Token)
                    {
                        this.localMeasurement.Add(t.Value);
                    }
                }
                else if (node.Type == "OUT_MEASUREMENT")
                {
                    foreach (var t in node.Token)
                    {
                        this.outMeasurement.Add(t.Value);
                    }
                }
                else if (node.Type == "SUB_FUNCTION")
                {
                    foreach (var t in node.Token)
                    {
                        this.subFunction.Add(t.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Creates fresh empty collections; called from the constructor and at the start of Parse.
        /// </summary>
        private void Init()
        {
            this.subFunction = new Collection<string>();
            this.inMeasurement = new Collection<string>();
            this.outMeasurement = new Collection<string>();
            this.annotations = new Collection<Annotation>();
            this.localMeasurement = new Collection<string>();
        }

        /// <summary>
        /// Clears the five collections in place, so callers holding a reference to one see it empty
        /// afterwards.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    // Free any other managed objects here.
                    this.subFunction?.Clear();
                    this.inMeasurement?.Clear();
                    this.outMeasurement?.Clear();
                    this.annotations?.Clear();
                    this.localMeasurement?.Clear();
                }
                this.disposedValue = true;
            }
        }
    }
}
