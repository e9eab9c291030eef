/*
 * Parses a group node into a name, long identifier, root flag, annotations and lists of referenced
 * functions, characteristics, measurements and sub-groups. The first token is the name and the
 * second the long identifier, and ROOT anywhere in the tokens marks a root group. Child nodes are
 * routed by type. An unsupported type is recorded in the parser's error list without stopping the
 * parse. Parse first resets every list, so reparsing replaces earlier content.
 */
using System;
using System.Collections.Generic;

namespace DE.Velmerix.Parser.A2L.Data
{
    public class Group : AbstractElement, IDisposable
    {
        private bool disposedValue;

        internal Group()
        {
            this.Init();
        }

        public string Name { get; set; }

        public string LongIdentifier { get; set; }

        public IList<Annotation> Annotations { get; private set; }

        public IList<string> Functions { get; private set; }

        public IfData Data { get; set; }

        public IList<string> Characteristics { get; private set; }

        public IList<string> Measurements { get; private set; }

        public bool Root { get; set; }

        public IList<string> SubGroups { get; private set; }

        internal virtual void Parse(A2LNode group)
        {
            // Reset first so a second Parse does not append to lists from an earlier one.
            this.Init();
            // Assumes at least one token; the name is taken before the count check.
            this.Name = group.Token[0].Value;

            // With only the name token, the long identifier becomes empty, the error flag is set
            // and the error is reported at the name token.
            if (group.Token.Count < 2)
            {
                this.LongIdentifier = string.Empty;
                this.HasError = true;
                var ex = new A2LError(group.Token[0].Line,
                    group.Token[0].File,
                    Resources.ErrorLongIdentifierMissing);
                A2LParser.Instance.AddError(ex);
            }
            else
            {
                this.LongIdentifier = group.Token[1].Value;
            }

            foreach (var token in group.Token)
            {
                // Every token is checked, including the name and long identifier, so a group named
                // ROOT is also marked root.
                if (token != null && token.Value == "ROOT")
                {
                    this.Root = true;
                }
            }

            foreach (var node in group.Elements)
            {
                if (node.Type == "ANNOTATION")
                {
                    var a = new Annotation();
                    a.Parse(node);
                    // Annotations marked Skip are left out; ones with errors are kept.
                    if (!a.Skip)
                    {
                        this.Annotations.Add(a);
                    }
                }
                else if (node.Type == "FUNCTION_LIST")
                {
                    foreach (var token in node.Token)
                    {
                        this.Functions.Add(token.Value);
                    }
                }
                else if (node.Type == "REF_CHARACTERISTIC")
                {
                    foreach (var token in node.Token)
                    {
                        this.Characteristics.Add(token.Value);
                    }
                }
                else if (node.Type == "REF_MEASUREMENT")
                {
                    foreach (var token in node.Token)
                    {
                        this.Measurements.Add(token.Value);
                    }
                }
                else if (node.Type == "SUB_GROUP")
                {
                    foreach (var token in node.Token)
                    {
                        this.SubGroups.Add(token.Value);
                    }
                }
                else
                {
                    // An unknown child type adds an error to the parser's list but leaves this
                    // group's HasError unchanged and the loop running.
                    var ex = new A2LError(node.Line, node.File, "'" + node.Type + "' in group '" + this.Name + "' currently not supported.");
                    A2LParser.Instance.Errors.Add(ex);
                }
            }
        }

        /// <summary>
        /// initialize variables
        /// </summary>
        private void Init()
        {
            this.Annotations = new List<Annotation>();
            this.Characteristics = new List<string>();
            this.Functions = new List<string>();
            this.Measurements = new List<string>();
            this.SubGroups = new List<string>();
            this.Root = false;
            // Data is cleared here and Parse never sets it, so it stays null unless assigned
            // through its public setter.
            this.Data = null;
        }

        /// <summary>
        /// Clears the lists in place once; later calls find disposedValue set and return.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    // Free managed objects here
                    this.Annotations?.Clear();
                    this.Characteristics?.Clear();
                    this.Functions?.Clear();
                    this.Measurements?.Clear();
                    this.SubGroups?.Clear();
                }
                this.disposedValue = true;
            }
        }

        // This code added to correctly implement the disposable pattern.

        public void Dispose()
        {
            // Do not change this code.  Put cleanup code in Dispose(bool disposing) above.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
