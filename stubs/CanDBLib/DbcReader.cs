// Stands in for the maker's CanDBLib (DE.Velmerix.UniConf.CanDBLib), which is not available here:
// tokenizer and reader of the DBC text behind CanDBLib.SortedRead and Extended.CanDBLib.ReadStations.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace DE.Velmerix.UniConf.CanDBLib
{
    /// <summary>What a DBC file holds.</summary>
    internal sealed class DbcContent
    {
        public readonly List<CanDBMessage> Messages = new List<CanDBMessage>();
        public readonly Dictionary<string, CanDBAttrib> GlobAttrib = new Dictionary<string, CanDBAttrib>();
        public readonly Dictionary<string, CanDBAttribDef> AttribDefs = new Dictionary<string, CanDBAttribDef>();

        /// <summary>The name of an enum value, null for an index out of range.</summary>
        public static object EnumName(CanDBAttribDef def, int index)
        {
            return (index >= 0 && index < def.range.Count) ? def.range[index] : null;
        }

        /// <summary>The value of a message attribute (or its default) as text; an enum index gives its name.</summary>
        public string AttribText(CanDBMessage msg, string attrName)
        {
            AttribDefs.TryGetValue(attrName, out CanDBAttribDef def);
            object value = def?.def_value;
            CanDBAttrib attrib = msg.attr_list.Find(a => a.name == attrName);
            if (attrib != null)
            {
                value = attrib.value;
                if (def != null && def.attrType == CanDBAttrType.CAN_DB_ENUM_ATTRIBUTE && value is int index)
                {
                    value = EnumName(def, index);
                }
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>Reads the DBC text; errors of the text throw an <see cref="ArgumentException"/> naming the line.</summary>
    internal sealed class DbcReader
    {
        private enum Kind { Ident, Number, String, Punct, End }

        private struct Token
        {
            public Kind Kind;
            public string Text;
            public int Line;
        }

        private static readonly HashSet<string> Keywords = new HashSet<string>
        {
            "VERSION", "NS_", "NS_DESC_", "BS_", "BU_", "VAL_TABLE_", "BO_", "SG_", "BO_TX_BU_", "EV_", "ENVVAR_DATA_",
            "SGTYPE_", "SGTYPE_VAL_", "SIG_GROUP_", "SIG_TYPE_REF_", "CM_", "BA_DEF_", "BA_DEF_DEF_", "BA_", "BA_DEF_REL_",
            "BA_DEF_DEF_REL_", "BA_REL_", "BA_DEF_SGTYPE_", "BA_SGTYPE_", "VAL_", "SIG_VALTYPE_", "SIGTYPE_VALTYPE_",
            "SG_MUL_VAL_", "CAT_DEF_", "CAT_", "BU_SG_REL_", "BU_EV_REL_", "BU_BO_REL_"
        };

        private static readonly Regex MuxIndicator = new Regex("^m([0-9]+)(M?)$");

        private readonly string path;
        private readonly string text;
        private readonly DbcContent content = new DbcContent();
        private readonly Dictionary<uint, CanDBMessage> messages = new Dictionary<uint, CanDBMessage>();
        private int pos;
        private int line = 1;
        private Token peeked;
        private bool hasPeeked;
        private CanDBMessage current;

        private DbcReader(string path, string text)
        {
            this.path = path;
            this.text = text;
        }

        public static DbcContent Read(string path)
        {
            byte[] bytes = File.ReadAllBytes(path);
            string text;
            try
            {
                text = new UTF8Encoding(false, true).GetString(bytes);
            }
            catch (DecoderFallbackException)
            {
                // Not UTF-8: DBC files are commonly written in a Windows code page.
                text = Encoding.Latin1.GetString(bytes);
            }
            if (text.Length > 0 && text[0] == '\uFEFF')
            {
                text = text.Substring(1);
            }
            var reader = new DbcReader(path, text);
            reader.ReadAll();
            return reader.content;
        }

        private void ReadAll()
        {
            for (Token t = Next(); t.Kind != Kind.End; t = Next())
            {
                if (t.Kind != Kind.Ident)
                {
                    throw Error(t, "keyword expected");
                }
                switch (t.Text)
                {
                    case "VERSION":
                        ExpectString();
                        break;
                    case "NS_":
                        Expect(":");
                        while (Peek().Kind != Kind.End && !(Peek().Text == "BS_" || Peek().Text == "BU_"))
                        {
                            Next();
                        }
                        break;
                    case "BS_":
                        Expect(":");
                        while (Peek().Kind == Kind.Number || Peek().Text == ":" || Peek().Text == ",")
                        {
                            Next();
                        }
                        break;
                    case "BU_":
                        Expect(":");
                        while (Peek().Kind == Kind.Ident && !Keywords.Contains(Peek().Text))
                        {
                            Next();
                        }
                        break;
                    case "BO_":
                        ReadMessage();
                        break;
                    case "SG_":
                        ReadSignal(t);
                        break;
                    case "CM_":
                        ReadComment();
                        break;
                    case "BA_DEF_":
                        ReadAttribDef();
                        break;
                    case "BA_DEF_DEF_":
                        ReadAttribDefault();
                        break;
                    case "BA_":
                        ReadAttrib();
                        break;
                    case "SIG_VALTYPE_":
                        ReadSigValType();
                        break;
                    default:
                        // Statements the callers do not need: skip to their ';'.
                        for (Token s = Next(); s.Kind != Kind.Punct || s.Text != ";"; s = Next())
                        {
                            if (s.Kind == Kind.End)
                            {
                                throw Error(t, "';' missing after " + t.Text);
                            }
                        }
                        break;
                }
            }

            foreach (CanDBMessage msg in content.Messages)
            {
                msg.sigcnt = (ushort)msg.siglist.Count;
                string frameFormat = content.AttribText(msg, "VFrameFormat");
                msg.can_fd = frameFormat != null && frameFormat.EndsWith("_FD", StringComparison.Ordinal);
                msg.brs_fd = msg.can_fd && content.AttribText(msg, "CANFD_BRS") == "1";
            }
        }

        // BO_ id name : bytes sender
        private void ReadMessage()
        {
            current = new CanDBMessage();
            current.id = ToUInt(Next());
            current.name = ExpectIdent();
            Expect(":");
            current.bytcnt = ToUShort(Next());
            current.station = new CanDBSymbol() { name = ExpectIdent() };
            current.siglist = new List<CanDBSignal>();
            current.attr_list = new List<CanDBAttrib>();
            content.Messages.Add(current);
            messages[current.id] = current;
        }

        // SG_ name [M|mN|mNM] : start|length@order sign (factor,offset) [min|max] "unit" receivers
        private void ReadSignal(Token keyword)
        {
            if (current == null)
            {
                throw Error(keyword, "SG_ outside of a BO_");
            }
            var sig = new CanDBSignal();
            sig.name = ExpectIdent();
            if (Peek().Kind == Kind.Ident)
            {
                Token mux = Next();
                Match m = MuxIndicator.Match(mux.Text);
                if (mux.Text == "M")
                {
                    sig.ismode = true;
                }
                else if (m.Success)
                {
                    sig.modeflag = true;
                    sig.mode = ToUInt(mux, m.Groups[1].Value);
                    sig.ismode = m.Groups[2].Value == "M";
                }
                else
                {
                    throw Error(mux, "multiplex indicator expected, found " + mux.Text);
                }
            }
            Expect(":");
            sig.bitstart = ToUShort(Next());
            Expect("|");
            sig.bitcount = ToUShort(Next());
            Expect("@");
            Token order = Next();
            if (order.Text != "0" && order.Text != "1")
            {
                throw Error(order, "byte order 0 or 1 expected");
            }
            sig.ismotorola = order.Text == "0";
            Token sign = Next();
            if (sign.Text != "+" && sign.Text != "-")
            {
                throw Error(sign, "'+' or '-' expected");
            }
            sig.issigned = sign.Text == "-";
            Expect("(");
            sig.factor = ToDouble(Next());
            Expect(",");
            sig.offset = ToDouble(Next());
            Expect(")");
            Expect("[");
            sig.min = ToDouble(Next());
            Expect("|");
            sig.max = ToDouble(Next());
            Expect("]");
            sig.unit = ExpectString();
            // receivers, separated by ',' (some writers use blanks)
            while ((Peek().Kind == Kind.Ident && !Keywords.Contains(Peek().Text)) || Peek().Text == ",")
            {
                Next();
            }
            current.siglist.Add(sig);
        }

        // CM_ [BU_ name | BO_ id | SG_ id name | EV_ name] "text" ;
        private void ReadComment()
        {
            Token t = Next();
            if (t.Kind == Kind.Ident)
            {
                switch (t.Text)
                {
                    case "BO_":
                        CanDBMessage msg = FindMessage(Next());
                        string msgComment = ExpectString();
                        if (msg != null)
                        {
                            msg.comment = msgComment;
                        }
                        break;
                    case "SG_":
                        msg = FindMessage(Next());
                        string sigName = ExpectIdent();
                        string sigComment = ExpectString();
                        CanDBSignal sig = msg?.siglist.Find(s => s.name == sigName);
                        if (sig != null)
                        {
                            sig.comment = sigComment;
                        }
                        break;
                    case "BU_":
                    case "EV_":
                        ExpectIdent();
                        ExpectString();
                        break;
                    default:
                        throw Error(t, "comment of unknown object " + t.Text);
                }
            }
            else if (t.Kind != Kind.String)
            {
                throw Error(t, "comment text expected");
            }
            Expect(";");
        }

        // BA_DEF_ [BU_|BO_|SG_|EV_] "name" INT min max | HEX min max | FLOAT min max | STRING | ENUM "a","b" ;
        private void ReadAttribDef()
        {
            var def = new CanDBAttribDef();
            def.objRef = CanDBAttribObjRef.CAN_DB_OBJ_GLOBAL;
            Token t = Next();
            if (t.Kind == Kind.Ident)
            {
                def.objRef = ToObjRef(t);
                t = Next();
            }
            if (t.Kind != Kind.String)
            {
                throw Error(t, "attribute name expected");
            }
            def.name = t.Text;
            Token type = Next();
            switch (type.Text)
            {
                case "INT":
                case "HEX":
                    def.attrType = type.Text == "INT" ? CanDBAttrType.CAN_DB_INT_ATTRIBUTE : CanDBAttrType.CAN_DB_HEX_ATTRIBUTE;
                    def.range = new List<object>() { ToInt(Next()), ToInt(Next()) };
                    break;
                case "FLOAT":
                    def.attrType = CanDBAttrType.CAN_DB_FLOAT_ATTRIBUTE;
                    def.range = new List<object>() { ToDouble(Next()), ToDouble(Next()) };
                    break;
                case "STRING":
                    def.attrType = CanDBAttrType.CAN_DB_STRING_ATTRIBUTE;
                    break;
                case "ENUM":
                    def.attrType = CanDBAttrType.CAN_DB_ENUM_ATTRIBUTE;
                    def.range = new List<object>();
                    while (Peek().Kind == Kind.String)
                    {
                        def.range.Add(Next().Text);
                        if (Peek().Text == ",")
                        {
                            Next();
                        }
                    }
                    break;
                default:
                    throw Error(type, "attribute type expected, found " + type.Text);
            }
            Expect(";");
            content.AttribDefs[def.name] = def;
        }

        // BA_DEF_DEF_ "name" value ;
        private void ReadAttribDefault()
        {
            string name = ExpectString();
            Token value = Next();
            Expect(";");
            if (value.Kind != Kind.String && value.Kind != Kind.Number)
            {
                throw Error(value, "attribute value expected");
            }
            if (content.AttribDefs.TryGetValue(name, out CanDBAttribDef def))
            {
                if (def.attrType != CanDBAttrType.CAN_DB_ENUM_ATTRIBUTE)
                {
                    def.def_value = ToValue(def, value);
                }
                else if (value.Kind == Kind.Number)
                {
                    // the default of an enum is its name
                    def.def_value = DbcContent.EnumName(def, ToInt(value));
                }
                else
                {
                    def.def_value = value.Text;
                }
            }
        }

        // BA_ "name" [BU_ name | BO_ id | SG_ id name | EV_ name] value ;
        private void ReadAttrib()
        {
            string name = ExpectString();
            var attrib = new CanDBAttrib() { name = name, objRef = CanDBAttribObjRef.CAN_DB_OBJ_GLOBAL };
            CanDBMessage msg = null;
            Token t = Next();
            if (t.Kind == Kind.Ident)
            {
                attrib.objRef = ToObjRef(t);
                if (attrib.objRef == CanDBAttribObjRef.CAN_DB_OBJ_MESSAGE)
                {
                    msg = FindMessage(Next());
                }
                else if (attrib.objRef == CanDBAttribObjRef.CAN_DB_OBJ_SIGNAL)
                {
                    ToUInt(Next());
                    ExpectIdent();
                }
                else
                {
                    ExpectIdent();
                }
                t = Next();
            }
            content.AttribDefs.TryGetValue(name, out CanDBAttribDef def);
            attrib.value = ToValue(def, t);
            attrib.attrType = def?.attrType ?? (attrib.value is string ? CanDBAttrType.CAN_DB_STRING_ATTRIBUTE
                : attrib.value is int ? CanDBAttrType.CAN_DB_INT_ATTRIBUTE : CanDBAttrType.CAN_DB_FLOAT_ATTRIBUTE);
            Expect(";");
            if (attrib.objRef == CanDBAttribObjRef.CAN_DB_OBJ_GLOBAL)
            {
                content.GlobAttrib[name] = attrib;
            }
            else if (msg != null)
            {
                msg.attr_list.Add(attrib);
            }
        }

        // SIG_VALTYPE_ id name : 0|1|2 ;
        private void ReadSigValType()
        {
            CanDBMessage msg = FindMessage(Next());
            string sigName = ExpectIdent();
            if (Peek().Text == ":")
            {
                Next();
            }
            Token t = Next();
            Expect(";");
            if (t.Text != "0" && t.Text != "1" && t.Text != "2")
            {
                throw Error(t, "value type 0, 1 or 2 expected");
            }
            CanDBSignal sig = msg?.siglist.Find(s => s.name == sigName);
            if (sig != null)
            {
                sig.val_type = (CanDBSigVal)(t.Text[0] - '0');
            }
        }

        /// <summary>An attribute value in the type of its definition; without one, from the token.</summary>
        private object ToValue(CanDBAttribDef def, Token t)
        {
            if (t.Kind != Kind.String && t.Kind != Kind.Number)
            {
                throw Error(t, "attribute value expected");
            }
            switch (def?.attrType)
            {
                case CanDBAttrType.CAN_DB_INT_ATTRIBUTE:
                case CanDBAttrType.CAN_DB_HEX_ATTRIBUTE:
                    return ToInt(t);
                case CanDBAttrType.CAN_DB_FLOAT_ATTRIBUTE:
                    return ToDouble(t);
                case CanDBAttrType.CAN_DB_STRING_ATTRIBUTE:
                    return t.Text;
                case CanDBAttrType.CAN_DB_ENUM_ATTRIBUTE:
                    if (t.Kind == Kind.Number)
                    {
                        return ToInt(t);
                    }
                    int index = def.range.IndexOf(t.Text);
                    if (index < 0)
                    {
                        throw Error(t, t.Text + " is no value of " + def.name);
                    }
                    return index;
                default:
                    if (t.Kind == Kind.String)
                    {
                        return t.Text;
                    }
                    return long.TryParse(t.Text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out _)
                        ? (object)ToInt(t) : ToDouble(t);
            }
        }

        private CanDBAttribObjRef ToObjRef(Token t)
        {
            switch (t.Text)
            {
                case "BU_":
                    return CanDBAttribObjRef.CAN_DB_OBJ_NODE;
                case "BO_":
                    return CanDBAttribObjRef.CAN_DB_OBJ_MESSAGE;
                case "SG_":
                    return CanDBAttribObjRef.CAN_DB_OBJ_SIGNAL;
                case "EV_":
                    return CanDBAttribObjRef.CAN_DB_OBJ_ENVVAR;
                default:
                    throw Error(t, "BU_, BO_, SG_ or EV_ expected, found " + t.Text);
            }
        }

        private CanDBMessage FindMessage(Token idToken)
        {
            messages.TryGetValue(ToUInt(idToken), out CanDBMessage msg);
            return msg;
        }

        private ushort ToUShort(Token t)
        {
            return (ushort)ToUInt(t, t.Text, ushort.MaxValue);
        }

        private uint ToUInt(Token t, string s = null, uint max = uint.MaxValue)
        {
            s = s ?? t.Text;
            if (!uint.TryParse(s, NumberStyles.None, CultureInfo.InvariantCulture, out uint value) || value > max)
            {
                throw Error(t, "unsigned number expected, found " + s);
            }
            return value;
        }

        private int ToInt(Token t)
        {
            // DBC integers are 32 bit; values written unsigned above int.MaxValue keep their bits.
            if (!long.TryParse(t.Text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out long value) ||
                value < int.MinValue || value > uint.MaxValue)
            {
                throw Error(t, "integer expected, found " + t.Text);
            }
            return unchecked((int)value);
        }

        private double ToDouble(Token t)
        {
            if (t.Kind != Kind.Number ||
                !double.TryParse(t.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out double value))
            {
                throw Error(t, "number expected, found " + t.Text);
            }
            return value;
        }

        private void Expect(string punct)
        {
            Token t = Next();
            if (t.Kind != Kind.Punct || t.Text != punct)
            {
                throw Error(t, "'" + punct + "' expected, found " + t.Text);
            }
        }

        private string ExpectIdent()
        {
            Token t = Next();
            if (t.Kind != Kind.Ident || Keywords.Contains(t.Text))
            {
                throw Error(t, "name expected, found " + t.Text);
            }
            return t.Text;
        }

        private string ExpectString()
        {
            Token t = Next();
            if (t.Kind != Kind.String)
            {
                throw Error(t, "quoted string expected, found " + t.Text);
            }
            return t.Text;
        }

        private ArgumentException Error(Token t, string message)
        {
            return new ArgumentException(string.Format(CultureInfo.InvariantCulture, "{0}({1}): {2}", path, t.Line, message));
        }

        private Token Peek()
        {
            if (!hasPeeked)
            {
                peeked = Scan();
                hasPeeked = true;
            }
            return peeked;
        }

        private Token Next()
        {
            Token t = Peek();
            hasPeeked = false;
            return t;
        }

        /// <summary>The next token: a quoted string (may span lines, \" and \\ escaped), a number, a name or one punctuation char.</summary>
        private Token Scan()
        {
            while (pos < text.Length && char.IsWhiteSpace(text[pos]))
            {
                if (text[pos++] == '\n')
                {
                    line++;
                }
            }
            var t = new Token() { Line = line };
            if (pos >= text.Length)
            {
                t.Kind = Kind.End;
                t.Text = "end of file";
                return t;
            }
            char c = text[pos];
            int start = pos;
            if (c == '"')
            {
                var sb = new StringBuilder();
                pos++;
                while (true)
                {
                    if (pos >= text.Length)
                    {
                        throw Error(t, "string not closed");
                    }
                    c = text[pos++];
                    if (c == '"')
                    {
                        break;
                    }
                    if (c == '\\' && pos < text.Length && (text[pos] == '"' || text[pos] == '\\'))
                    {
                        c = text[pos++];
                    }
                    else if (c == '\n')
                    {
                        line++;
                    }
                    sb.Append(c);
                }
                t.Kind = Kind.String;
                t.Text = sb.ToString();
                return t;
            }
            if (char.IsAsciiDigit(c) || ((c == '-' || c == '+' || c == '.') && pos + 1 < text.Length &&
                (char.IsAsciiDigit(text[pos + 1]) || text[pos + 1] == '.')))
            {
                pos++;
                while (pos < text.Length && (char.IsAsciiDigit(text[pos]) || text[pos] == '.'))
                {
                    pos++;
                }
                if (pos < text.Length && (text[pos] == 'e' || text[pos] == 'E'))
                {
                    int p = pos + 1;
                    if (p < text.Length && (text[p] == '+' || text[p] == '-'))
                    {
                        p++;
                    }
                    if (p < text.Length && char.IsAsciiDigit(text[p]))
                    {
                        pos = p;
                        while (pos < text.Length && char.IsAsciiDigit(text[pos]))
                        {
                            pos++;
                        }
                    }
                }
                t.Kind = Kind.Number;
            }
            else if (char.IsAsciiLetter(c) || c == '_')
            {
                while (pos < text.Length && (char.IsAsciiLetterOrDigit(text[pos]) || text[pos] == '_'))
                {
                    pos++;
                }
                t.Kind = Kind.Ident;
            }
            else
            {
                pos++;
                t.Kind = Kind.Punct;
            }
            t.Text = text.Substring(start, pos - start);
            return t;
        }
    }
}
