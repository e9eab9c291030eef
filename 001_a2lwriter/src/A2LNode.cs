/*
 * Builds a tree of A2L blocks by recursive descent over a TokenReader. Each node's constructor
 * consumes tokens until its closing marker, keeping plain tokens in Token and nested blocks in
 * Elements. A block opens either as '/begin NAME' closed by '/end NAME' or as 'NAME {' closed by
 * '}', and '/include' reads another file's content into the current node. Building a node raises
 * the shared parser's Nodes count, and the first read of Type, Token or Elements raises
 * NodePosition, so reported progress covers both building and later reading. Problems go to
 * A2LParser.Instance as errors instead of being thrown.
 */
namespace DE.Velmerix.Parser.A2L
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    internal class A2LNode
    {
        #region Fields

        private List<A2LNode> elements;
        /// <summary>
        /// Set only when an '/end' names a different block than this one.
        /// </summary>
        private bool error;
        /// <summary>
        /// Whether CheckAccess has already counted this node toward NodePosition.
        /// </summary>
        private bool read;
        private List<Token> token;
        private string type;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// File and Line are captured before ReadNode advances the reader, so they record where the
        /// block starts rather than where it ends.
        /// </summary>
        internal A2LNode(string type, TokenReader reader)
        {
            this.type = type;
            this.File = reader.FileName;
            this.Line = reader.CurrentLine;

            this.InitializeMembers();

            // Counted before the children are read, so a parent is always counted ahead of its
            // nested blocks.
            A2LParser.Instance.Nodes++;

            this.ReadNode(reader);
        }

        #endregion Constructors

        #region Properties

        internal List<A2LNode> Elements
        {
            get
            {
                this.CheckAccess();

                return this.elements;
            }
        }

        internal string File
        {
            get;
            set;
        }

        internal bool HasError
        {
            get
            {
                return this.error;
            }
        }

        internal ulong Line
        {
            get;
            set;
        }

        internal List<Token> Token
        {
            get
            {
                this.CheckAccess();

                return this.token;
            }
        }

        internal string Type
        {
            get
            {
                this.CheckAccess();

                return this.type;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Returns false and records one error when fewer than minTokenNumber plain tokens were
        /// collected. For example, a node holding 1 token checked against 3 reports the error at
        /// that token's file and line, while a node with no tokens reports it at its own start.
        /// </summary>
        internal bool CheckTokens(int minTokenNumber)
        {
            bool result = true;

            if (this.Token.Count < minTokenNumber)
            {
                string errorString;
                if (token.Count > 0)
                {
                    errorString = string.Format(CultureInfo.InvariantCulture, A2l.ErrorRequiredTokenLineFile, this.Type, token[0].Line, token[0].File);
                }
                else
                {
                    errorString = string.Format(CultureInfo.InvariantCulture, A2l.ErrorRequiredToken, this.Type);
                }
                A2LError error = this.token.Count > 0
                    ? new A2LError(this.token[0].Line, this.token[0].File, errorString)
                    : new A2LError(this.Line, this.File, errorString);
                A2LParser.Instance.AddError(error);
                result = false;
            }
            return result;
        }

        private void ReadNode(TokenReader reader)
        {
            // The loop also ends when the reader runs out, so a block with no closing marker
            // simply ends at the end of the input.
            while (reader.HasNext())
            {
                Token token = reader.GetNextToken();

                if (token.Value == "/begin")
                {
                    token = reader.GetNextToken();
                    A2LNode element = new A2LNode(token.Value, reader);
                    // A child that had a mismatched end is still kept unless DiscardErrorousBlocks
                    // is set, and a child named A2ML is kept even then.
                    if (!element.HasError || !A2LParser.Instance.DiscardErrorousBlocks || token.Value == "A2ML")
                    {
                        this.elements.Add(element);
                    }
                }
                else if (token.Value == "{")
                {
                    // For 'NAME {' written with a space, the name has already been stored as a
                    // plain token. So the name is taken through GetPreviousToken(1), and this
                    // node's last stored token is removed before the child is built.
                    token = reader.GetPreviousToken(1);
                    this.token.RemoveAt(this.token.Count - 1);
                    this.elements.Add(new A2LNode(token.Value, reader));
                }
                else if (token.Value.EndsWith("{", StringComparison.OrdinalIgnoreCase))
                {
                    // For 'NAME{' the trailing brace is cut off the token itself, so 'PROJECT{'
                    // yields a child of type 'PROJECT'.
                    token.Value = token.Value.Remove(token.Value.Length - 1);
                    this.elements.Add(new A2LNode(token.Value, reader));
                }
                else if (token.Value == "/end")
                {
                    token = reader.GetNextToken();
                    // An '/end A2ML' closes any node; otherwise the name must equal this node's
                    // type, so '/end MEASUREMENT' inside a CHARACTERISTIC node is a mismatch.
                    if (token.Value == this.type || token.Value == "A2ML")
                    {
                        break;
                    }
                    A2LError error = new A2LError(token.Line, token.File, A2l.FormatEnd);
                    A2LParser.Instance.AddError(error);
                    this.error = true;
                    // Returns at once after consuming the wrong end name, and the caller then goes
                    // on reading from the next token.
                    return;
                }
                else if (token.Value == "}" || token.Value.StartsWith("}", StringComparison.OrdinalIgnoreCase))
                {
                    // A closing brace, alone or with text after it, ends the current block.
                    break;
                }
                else if (token.Value == "/include")
                {
                    token = reader.GetNextToken();
                    // Quotes are removed so the name can be used as a path.
                    token.Value = token.Value.Replace(Resources.DoubleQuote, string.Empty);
                    try
                    {
                        var parser = A2LParser.Instance;
                        string path;
                        if (!System.IO.Path.IsPathRooted(token.Value))
                        {
                            // A relative include is resolved against the directory of the file
                            // being read.
                            path = reader.FilePath + System.IO.Path.DirectorySeparatorChar.ToString() + token.Value;
                        }
                        else
                        {
                            path = token.Value;
                        }
                        // The lookup uses the include name as written, not the resolved path; when
                        // it is found, the include is skipped with an error and reading continues.
                        if (parser.OpenedFiles.ContainsKey(token.Value))
                        {
                            var error = new A2LError(token.Line, token.File, Resources.CycleDetected);
                            parser.AddError(error);
                            continue;
                        }
                        // The included file gets its own reader with the parser's encoding, and
                        // its tokens and blocks are added to this same node as if they were
                        // written inline.
                        using (TokenReader includedReader = new TokenReader(path, null, 3, A2LParser.Instance.UsedEncoding))
                        {
                            ReadNode(includedReader);
                        }
                    }
                    catch (System.IO.FileNotFoundException)
                    {
                        // File problems are recorded with the include name as the file, and
                        // reading of the current file goes on.
                        A2LError error = new A2LError(token.Line, token.Value, Resources.FileNotFoundException);
                        A2LParser.Instance.AddError(error);
                    }
                    catch (System.IO.IOException)
                    {
                        A2LError error = new A2LError(token.Line, token.Value, Resources.FileException);
                        A2LParser.Instance.AddError(error);
                    }
                    catch (System.UnauthorizedAccessException)
                    {
                        A2LError error = new A2LError(token.Line, token.Value, Resources.FileException);
                        A2LParser.Instance.AddError(error);
                    }
                    catch (System.ArgumentException)
                    {
                        A2LError error = new A2LError(token.Line, token.Value, Resources.FileException);
                        A2LParser.Instance.AddError(error);
                    }
                    catch (System.NotSupportedException)
                    {
                        A2LError error = new A2LError(token.Line, token.Value, Resources.FileException);
                        A2LParser.Instance.AddError(error);
                    }
                }
                else if (!token.Value.StartsWith(Resources.CommentStart, StringComparison.OrdinalIgnoreCase))
                {
                    // Tokens that start with the comment marker were already dropped; every other
                    // token becomes a plain token of this node.
                    this.token.Add(token);
                }
            }
        }

        private void InitializeMembers()
        {
            this.elements = new List<A2LNode>();
            this.token = new List<Token>();
            this.error = false;
        }

        /// <summary>
        /// Counts each node at most once. Each increment goes through the parser's setter, so it
        /// also raises a progress event.
        /// </summary>
        private void CheckAccess()
        {
            if (!this.read)
            {
                A2LParser.Instance.NodePosition++;
                this.read = true;
            }
        }

        #endregion Methods
    }
}
