/*
 * Turns an A2L file into a Project. Load resets the counters and the error list, opens a
 * TokenReader, and hands it to Parse. Parse builds an A2LNode tree under a root node of type
 * A2L_FILE, reads ASAP2_VERSION and A2ML_VERSION from the root's plain tokens, and wraps a single
 * PROJECT child in a Project. The parser is a shared singleton: nodes and readers write its Nodes,
 * NodePosition, Length and Position during a load, and every write recomputes a percentage and
 * raises ParseEvent. AddError raises the same event for each error. Errors is created only by
 * Load, so it is null before the first load.
 */
namespace DE.Velmerix.Parser.A2L
{
    using System.Collections.ObjectModel;
    using DE.Velmerix.Parser.A2L.Data;
    using System.Text;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Reflection;

    public class A2LParser
    {
        #region Fields

        /// <summary>
        /// Created lazily by Instance and reused for every load, so settings such as
        /// DiscardErrorousBlocks carry over from one load to the next.
        /// </summary>
        private static A2LParser instance;
        private string filePath;
        /// <summary>
        /// Holds the major version in the bits above the low 8 and the minor version in the low 8
        /// bits, as packed by ParseVersion.
        /// </summary>
        private int fileVersion;
        private long length;
        private int metaVersion;
        private uint nodes;
        private uint nodePosition;
        private long position;

        private Collection<A2LError> errorList;
        /// <summary>
        /// Keyed by file name and checked by A2LNode before it follows an include.
        /// </summary>
        private Dictionary<string, TokenReader> openedFiles;

        #endregion Fields

        #region Events

        public event EventHandler<ParseEventArgs> ParseEvent;

        #endregion Events

        #region Constructors

        internal A2LParser()
        {
            openedFiles = new Dictionary<string, TokenReader>();
        }

        #endregion Constructors

        #region Properties

        public static A2LParser Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new A2LParser();
                }
                return instance;
            }
        }

        public bool DiscardErrorousBlocks
        {
            get;
            set;
        }

        public Collection<A2LError> Errors
        {
            get { return this.errorList; }
        }

        public string FilePath
        {
            get { return this.filePath; }
        }

        public int FileVerion
        {
            get { return this.fileVersion; }
        }

        public long Length
        {
            get
            {
                return length;
            }
            internal set
            {
                // Every assignment raises its own progress event, and the same holds for the
                // Nodes, NodePosition and Position setters, so frequent updates produce one event
                // each.
                this.length = value;
                byte progress = this.CalculateProgress();
                this.OnParseEvent(new ParseEventArgs(ParseEventType.Progress, (uint)progress));
            }
        }

        public int MetaLanguage
        {
            get { return this.metaVersion; }
        }

        public uint Nodes
        {
            get
            {
                return this.nodes;
            }
            internal set
            {
                this.nodes = value;
                byte progress = this.CalculateProgress();
                this.OnParseEvent(new ParseEventArgs(ParseEventType.Progress, (uint)progress));
            }
        }

        public uint NodePosition
        {
            get
            {
                return this.nodePosition;
            }
            internal set
            {
                this.nodePosition = value;
                byte progress = this.CalculateProgress();
                this.OnParseEvent(new ParseEventArgs(ParseEventType.Progress, (uint)progress));
            }
        }

        public long Position
        {
            get
            {
                return position;
            }
            internal set
            {
                this.position = value;
                byte progress = this.CalculateProgress();
                this.OnParseEvent(new ParseEventArgs(ParseEventType.Progress, (uint)progress));
            }
        }

        internal Dictionary<string, TokenReader> OpenedFiles
        {
            get
            {
                return openedFiles;
            }
        }

        internal Encoding UsedEncoding
        {
            get;
            set;
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Skips comment tokens and looks for a starting marker. ASAP2_VERSION, A2ML_VERSION,
        /// '/begin PROJECT', or a token starting with PROJECT that has a brace in itself or in the
        /// next token all give true. Running out of tokens gives false.
        /// </summary>
        public static bool IsA2L(string filePath)
        {
            if (filePath == null)
            {
                throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
            }

            bool result = false;
            try
            {
                using (TokenReader reader = new TokenReader(filePath, null, 0x3, null))
                {
                    while (reader.HasNext())
                    {
                        Token token = reader.GetNextToken();
                        if (!token.Value.StartsWith(Resources.CommentStart, StringComparison.OrdinalIgnoreCase))
                        {
                            if (token.Value == "ASAP2_VERSION")
                            {
                                result = true;
                                break;
                            }
                            if (token.Value == "A2ML_VERSION")
                            {
                                result = true;
                                break;
                            }
                            // A '/begin' of any other block does not decide the result; the scan
                            // moves on past that block's name.
                            if (token.Value == "/begin")
                            {
                                token = reader.GetNextToken();
                                if (token.Value == "PROJECT")
                                {
                                    result = true;
                                    break;
                                }
                            }
                            else if (token.Value.StartsWith("PROJECT", StringComparison.OrdinalIgnoreCase))
                            {
                                // Accepts both 'PROJECT{' and 'PROJECT {'. The next token is read
                                // only when the first has no brace; if neither matches, the scan
                                // continues.
                                if (token.Value.Contains("{") || reader.GetNextToken().Value.StartsWith("{", StringComparison.OrdinalIgnoreCase))
                                {
                                    result = true;
                                    break;
                                }
                            }
                            else
                            {
                                // Any other non-comment token stops the scan with false.
                                result = false;
                                break;
                            }
                        }
                    }
                }
            }
            catch
            {
                // Any failure to open or read the file, including a missing file, counts as not
                // A2L; only a null path throws.
                result = false;
            }
            return result;
        }

        public Project Load(string filePath)
        {
            return this.Load(filePath, null);
        }

        /// <summary>
        /// The encoding may be null. It is passed to the reader and kept in UsedEncoding so that
        /// included files are read the same way.
        /// </summary>
        public Project Load(string filePath, Encoding encoding)
        {
            if (filePath == null)
            {
                throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
            }
            Project project = null;
            this.UsedEncoding = encoding;
            // Resets the counters and the error list before the reader opens, so nothing from an
            // earlier load remains.
            this.InitLoad();

            using (TokenReader reader = new TokenReader(filePath, null, 0x3, encoding))
            {
                // Set only after the reader has opened; if opening throws, the exception
                // propagates and FilePath keeps its earlier value.
                this.filePath = filePath;
                project = this.Parse(reader);
            }
            return project;
        }

        /// <summary>
        /// Null errors are ignored. Each added error raises an Error event carrying its line
        /// narrowed to uint and its message.
        /// </summary>
        internal void AddError(A2LError error)
        {
            if (error == null)
            {
                return;
            }
            this.errorList.Add(error);
            this.OnParseEvent(new ParseEventArgs(ParseEventType.Error, (uint)error.Line, error.Error));
        }

        internal void ReportErrorTag(A2LNode node, Token token)
        {
            // Formats with CurrentUICulture and reports at the offending token's position.
            string trace = string.Format(CultureInfo.CurrentUICulture, Resources.ErrorUnknownTag, token.Value, node.Type);

            A2LError error = new A2LError(token.Line, token.File, trace);
            this.AddError(error);
        }

        internal void ReportUnknownNode(A2LNode node, string containingBlock)
        {
            // Reports at the node's own starting file and line, naming the block it was found in.
            string trace = string.Format(CultureInfo.CurrentUICulture, Resources.ErrorUnknownBlock, node.Type, containingBlock);

            A2LError error = new A2LError(node.Line, node.File, trace);
            this.AddError(error);
        }

        protected virtual void OnParseEvent(ParseEventArgs args)
        {
            // Copying the delegate first ensures the null check and the call use the same handler
            // list.
            EventHandler<ParseEventArgs> temp = ParseEvent;
            if (temp != null)
            {
                temp(this, args);
            }
        }

        /// <summary>
        /// Packs the major number shifted left by 8 bits and ORs in the minor number. A
        /// one-character minor is scaled by 16, so '1 6' gives 256 | 96 = 352. The enumerator is a
        /// struct passed by value, so the caller's position does not move.
        /// </summary>
        private static int ParseVersion(List<Token>.Enumerator version)
        {
            int result = 0;
            if (version.MoveNext())
            {
                version.Current.TryParse(out result);
                result <<= 8;
                if (version.MoveNext())
                {
                    int minorVer;
                    version.Current.TryParse(out minorVer, true);
                    if (version.Current.Value.Length == 1)
                    {
                        minorVer *= 16;
                    }
                    result |= minorVer;
                }
            }
            return result;
        }

        private Project Parse(TokenReader reader)
        {
            Project project = null;

            // The root is given type A2L_FILE so that top-level tokens, such as the version
            // keywords, end up in root.Token.
            A2LNode root = new A2LNode("A2L_FILE", reader);
            if (root != null)
            {
                using (List<Token>.Enumerator enumerator = root.Token.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        if (enumerator.Current.Value == "ASAP2_VERSION")
                        {
                            // The caller's loop later also visits the number tokens that follow
                            // the keyword; this does no harm because they match neither keyword.
                            this.fileVersion = ParseVersion(enumerator);
                        }
                        else if (enumerator.Current.Value == "A2ML_VERSION")
                        {
                            this.metaVersion = ParseVersion(enumerator);
                        }
                    }
                }

                // Requires exactly one top-level block, and it must be PROJECT; otherwise Load
                // returns null, and no error is added here.
                if ((root.Elements.Count == 1) && (root.Elements[0].Type == "PROJECT"))
                {
                    project = new Project(root.Elements[0]);
                    // The final progress event of 100 is raised only when a Project was built.
                    this.OnParseEvent(new ParseEventArgs(ParseEventType.Progress, 100));
                }
            }
            return project;
        }

        /// <summary>
        /// Weights node progress twice as much as byte progress and gives 0 until both Length and
        /// Nodes are nonzero. For example, Position 500 of Length 1000 gives 50, and NodePosition
        /// 30 of Nodes 40 gives 75, so the result is (50 + 150) / 3 = 66.
        /// </summary>
        private byte CalculateProgress()
        {
            uint fromSize = 0;
            uint fromNodes = 0;

            if ((this.length != 0) && (this.nodes != 0))
            {
                fromSize = (uint)((100L * this.position) / this.length);
                fromNodes = (100 * this.nodePosition) / this.nodes;
            }
            return (byte)((fromSize + (2 * fromNodes)) / 3);
        }

        private void InitLoad()
        {
            this.length = 0;
            this.position = 0;
            this.nodes = 0;
            this.nodePosition = 0;
            this.errorList = new Collection<A2LError>();
        }

        #endregion Methods
    }
}
