/*
 * Splits an A2L file into tokens for the parser. Lines are read one at a time, trimmed and cut by
 * a small state machine into identifiers, quoted strings and the symbols {, } and ;. Comments are
 * dropped and lines that yield nothing are skipped. GetNextToken hands out one line's tokens at a
 * time and keeps each in a ring buffer for GetPreviousToken. The reader also registers in the
 * parser's open-file table and feeds its length and position counters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace DE.Velmerix.Parser.A2L
{
    internal class TokenReader : IDisposable
    {
        private const string terminalsyms = "{};";
        private const string WS = " \t";
        private readonly StringBuilder dst = new StringBuilder();
        private readonly StringBuilder src = new StringBuilder();
        private StreamReader reader;
        /// <summary>
        /// Ring buffer of the last returned tokens; tokenPos is the slot the next one goes into.
        /// </summary>
        private Token[] token;
        private uint tokenPos;

        private string line;
        /// <summary>
        /// Tokens of the most recent non-empty line, consumed from preReadTokenPos; after end of
        /// file it holds one empty string.
        /// </summary>
        private string[] preReadToken;
        private uint preReadTokenPos;

        private bool disposed;
        private string filePath;
        private string fileName;
        private long lastPos;
        private ulong lineCount;

        /// <summary>
        /// Only the block-comment state survives from one line to the next; SplitLine resets the
        /// others to 10 at line end.
        /// </summary>
        private int state = 10;   // 10: normal 20: identifier 30: quoted string 40: block comment
        internal TokenReader(string fileName, string filePath, ushort buffered, Encoding encoding)
        {
            this.Init();

            // A relative name is joined to filePath; a rooted name or a null filePath leaves it as
            // given.
            if (filePath != null)
            {
                if (!Path.IsPathRooted(fileName))
                {
                    fileName = filePath + Path.DirectorySeparatorChar + fileName;
                }
            }
            this.fileName = fileName;
            this.filePath = filePath;

            FileStream fs = File.Open(this.fileName, FileMode.Open, FileAccess.Read);
            A2LParser.Instance.OpenedFiles.Add(this.fileName, this);

            this.reader = encoding == null ? new StreamReader(fs) : new StreamReader(fs, encoding);

            A2LParser.Instance.Length += fs.Length;

            this.token = new Token[buffered];
            // Loading the first line now means preReadToken is never null once construction
            // succeeds, which HasNext relies on.
            this.PreReadToken();
        }

        internal ulong CurrentLine
        {
            get { return this.lineCount; }
        }

        internal string FileName
        {
            get { return this.fileName; }
        }

        internal string FilePath
        {
            get
            {
                // Derived lazily from the open stream's file name when no path was given, then
                // cached in the field.
                if (filePath == null)
                {
                    FileStream fs = this.reader.BaseStream as FileStream;
                    if (fs != null)
                    {
                        filePath = Path.GetDirectoryName(fs.Name);
                    }
                }
                return filePath;
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        internal Token GetNextToken()
        {
            if (this.disposed)
            {
                throw new ObjectDisposedException(this.GetType().Name);
            }

            string newToken = null;
            if (this.HasNext())
            {
                if (this.preReadTokenPos >= this.preReadToken.Length)
                {
                    this.PreReadToken();
                }

                newToken = this.preReadToken[this.preReadTokenPos];
                this.preReadTokenPos++;
            }

            // The line number is that of the line the token came from, since lineCount only
            // advances when a new line is loaded.
            Token retVal = new Token(newToken, this.lineCount, this.fileName);
            this.token[this.tokenPos] = retVal;
            // Wraps around: with 4 slots, after writing slot 3 the next write goes to slot 0,
            // overwriting the oldest token.
            this.tokenPos = (this.tokenPos+1) % ((uint)this.token.Length);

            return retVal;
        }

        internal Token GetPreviousToken(uint n)
        {
            if (this.disposed)
            {
                throw new ObjectDisposedException(this.GetType().Name);
            }
            Token retVal = new Token(String.Empty, 0, null);
            if (this.token.Length > n)
            {
                int offset = (int)this.tokenPos - 1 - (int)n;
                if (offset < 0)
                {
                    offset = this.token.Length + offset;
                }
                retVal = this.token[offset];
            }
            return retVal;
        }

        internal bool HasNext()
        {
            if (this.disposed)
            {
                throw new ObjectDisposedException(this.GetType().Name);
            }
            // True while tokens are pending or the stream has unread data. That data may be only
            // blank or comment lines, in which case the next token is an empty string.
            return this.preReadTokenPos < this.preReadToken.Length || !this.reader.EndOfStream;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing && this.reader != null)
                {
					// The disposed flag is set only on this path, together with the reader's
					// removal from the open-file table.
					A2LParser.Instance.OpenedFiles.Remove(this.fileName);
                    this.reader.Dispose();
                    this.reader = null;
                    this.disposed = true;
                }
            }
        }

        private string[] SplitLine(string line)
        {
            if (String.IsNullOrEmpty(line))
            {
                return null;
            }
            List<string> ret = new List<string>();

            this.src.Clear();
            this.src.Append(line);

            // Parse that line char by char.
            while (this.src.Length > 0)
            {
                int src_len = this.src.Length;
                char src_0 = this.src[0];
                char src_1 = src_len > 1 ? this.src[1] : '\0';
                bool is_WS = Char.IsWhiteSpace(src_0);
                int removeCount = 1;

                switch (this.state) // State Entry Actions:	10: normal 20: identifier 30: quoted string 40: block comment
                {
                    case 10: // Idle;
                        if (!is_WS)
                        {
                            if (src_0 == '"')
                            {
                                this.state = 30;
                            }
                            else if (src_0 == '/' && src_1 == '*') //start block comment
                            {
                                removeCount = 2;
                                this.state = 40;
                                this.dst.Clear();
                            }
                            else if (src_0 == '/' && src_1 == '/') //line comment: skip the rest of the line
                            {
                                // Removing the whole rest ends the loop through the removeCount
                                // check below.
                                removeCount = src_len;
                            }
                            else if (terminalsyms.IndexOf(src_0) != -1)
                            {
                                ret.Add(src_0.ToString());
                            }
                            else
                            {
                                this.dst.Clear();
                                this.dst.Append(src_0);
                                this.state = 20;
                            }
                        }
                        break;


                    case 20:    // InBString;
                        if (is_WS)
                        {
                            ret.Add(this.dst.ToString());
                            this.dst.Clear();
                            this.state = 10;
                        }
                        else if (terminalsyms.IndexOf(src_0) != -1)
                        {
                            // A symbol right after an identifier ends it and is emitted too, so
                            // ABC{ gives ABC and {.
                            ret.Add(this.dst.ToString());
                            this.dst.Clear();

                            ret.Add(src_0.ToString());
                            this.state = 10;
                        }
                        else
                        {
                            this.dst.Append(src_0);
                        }
                        break;

                    case 30:    // NemhBString;
                        // Both "" and \" inside a string add one literal quote character and
                        // consume two characters.
                        if ((src_0 == '"' && src_1 == '"') || (src_0 == '\\' && src_1 == '"'))
                        {
                            this.dst.Append(src_1);
                            removeCount = 2;
                        }
                        else if (src_0 == '"')
                        {
                            // The closing quote ends the string even when it is empty, so a lone
                            // pair of quotes gives an empty token.
                            ret.Add(this.dst.ToString());
                            this.dst.Clear();
                            this.state = 10;
                        }
                        else
                        {
                            this.dst.Append(src_0);
                        }
                        break;

                    case 40: //InMultiLineComment;
                        if (src_0 == '*' && src_1 == '/')
                        {
                            removeCount = 2;
                            this.state = 10;
                        }
                        break;
                }

                if (removeCount > 0)
                {
                    if (removeCount >= src_len)
                    {
                        break;
                    }
                    this.src.Remove(0, removeCount);
                }
            }

            // Flushes an identifier that ends the line, or an unclosed quoted string, which
            // therefore ends at the line break.
            if (this.dst.Length > 0)
            {
                ret.Add(this.dst.ToString());
                this.dst.Clear();
            }

            // Identifier and string states end with the line; an open block comment stays in state
            // 40 for the next line.
            if (this.state <= 30)
            {
                this.state = 10;
            }

            return ret.Count > 0 ? ret.ToArray() : null;
        }

        private void PreReadToken()
        {
            if (this.disposed)
            {
                throw new ObjectDisposedException(this.GetType().Name);
            }
            while ((this.line = this.reader.ReadLine()) != null)
            {
                // Blank and comment-only lines are counted too, so lineCount follows the file's
                // real line numbers.
                this.lineCount++;
                this.line = this.line.Trim();
                this.preReadToken = this.SplitLine(this.line);
                var fs = (this.reader.BaseStream as FileStream);
                // The stream position moves in whole buffer reads of the StreamReader, so progress
                // grows in steps rather than per line.
                A2LParser.Instance.Position += fs.Position - lastPos;
                lastPos = fs.Position;
                if (this.preReadToken != null)
                {
                    break;
                }
            }
            this.preReadTokenPos = 0;
            // At end of file a single empty string is left, so GetNextToken still has a value to
            // return.
            if (this.line == null)
            {
                this.preReadToken = new string[] {String.Empty};
            }
        }

        private void Init()
        {
            this.disposed = false;
            this.lineCount = 0;
            this.state = 10;
        }
    }
}
