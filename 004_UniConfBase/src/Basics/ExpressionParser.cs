/*
 * Parses a formula by recursive descent, with one method for each precedence level from ParseBitOr
 * (weakest) down to ParsePrimary, and each level calls the next tighter one for its operands. All
 * methods share the text and a single cursor, position, which Accept, SkipBlanks and ReadNumber
 * only ever move forward. Parse starts at the weakest level and then requires that nothing but
 * blanks is left. Each error reports the 1-based cursor position where parsing stopped.
 */
using System;
using System.Globalization;

namespace DE.Velmerix.UniConf.Base.Basics
{
    /// <summary>
    /// Parses a formula into an arithmetic expression tree. Numbers become double constants, identifiers
    /// (e.g. X, X1) string constants. Operators, from the weakest binding: | ^ &amp; (bit operations),
    /// &lt;&lt; &gt;&gt;, + -, * / %, unary minus; brackets and the functions exp(a) and pow(a, b).
    /// </summary>
    public class ExpressionParser
    {
        private readonly string text;
        /// <summary>
        /// Index of the next unread character; it runs from 0 to text.Length.
        /// </summary>
        private int position;

        private ExpressionParser(string text)
        {
            this.text = text;
            position = 0;
        }

        /// <summary>
        /// Parses the formula.
        /// </summary>
        /// <param name="formula">the formula, e.g. "2*X+3"</param>
        /// <returns>the expression tree, null if the formula is empty</returns>
        /// <exception cref="ArgumentException">the formula is not valid</exception>
        public static IArithExpression Parse(string formula)
        {
            // A null, empty or whitespace-only formula yields null instead of an error.
            if (formula == null || formula.Trim().Length == 0)
            {
                return null;
            }

            ExpressionParser parser = new ExpressionParser(formula);
            IArithExpression result = parser.ParseBitOr();
            parser.SkipBlanks();
            // Operands next to each other with no operator stop the parse early, so the rest of
            // the text is left over. For example, "2 3" reads 2, and the cursor ends at index 2,
            // so the error reports position 3.
            if (parser.position < parser.text.Length)
            {
                throw parser.Error();
            }
            return result;
        }

        private IArithExpression ParseBitOr()
        {
            IArithExpression result = ParseBitXor();
            // The loop makes operators of one level left-associative: "a|b|c" becomes
            // Or(Or(a,b),c).
            while (Accept("|"))
            {
                result = Combine(new BitOrExpression(), result, ParseBitXor());
            }
            return result;
        }

        private IArithExpression ParseBitXor()
        {
            IArithExpression result = ParseBitAnd();
            while (Accept("^"))
            {
                result = Combine(new BitXorExpression(), result, ParseBitAnd());
            }
            return result;
        }

        private IArithExpression ParseBitAnd()
        {
            IArithExpression result = ParseShift();
            while (Accept("&"))
            {
                result = Combine(new BitAndExpression(), result, ParseShift());
            }
            return result;
        }

        private IArithExpression ParseShift()
        {
            IArithExpression result = ParseAdditive();
            while (true)
            {
                // BitShiftExpression gets true for "<<" and false for ">>". Accept matches the
                // whole two-character token, so "< <" is not a shift.
                if (Accept("<<"))
                {
                    result = Combine(new BitShiftExpression(true), result, ParseAdditive());
                }
                else if (Accept(">>"))
                {
                    result = Combine(new BitShiftExpression(false), result, ParseAdditive());
                }
                else
                {
                    return result;
                }
            }
        }

        private IArithExpression ParseAdditive()
        {
            IArithExpression result = ParseMultiplicative();
            while (true)
            {
                if (Accept("+"))
                {
                    result = Combine(new AddExpression(), result, ParseMultiplicative());
                }
                else if (Accept("-"))
                {
                    // Binary minus is handled here, and a minus that starts an operand goes to
                    // ParseUnary: "2--3" becomes Sub(2, -3).
                    result = Combine(new SubExpression(), result, ParseMultiplicative());
                }
                else
                {
                    return result;
                }
            }
        }

        private IArithExpression ParseMultiplicative()
        {
            // Unary minus binds tighter than * / %, so "-2*X" becomes Mul(-2, X).
            IArithExpression result = ParseUnary();
            while (true)
            {
                if (Accept("*"))
                {
                    result = Combine(new MulExpression(), result, ParseUnary());
                }
                else if (Accept("/"))
                {
                    result = Combine(new DivExpression(), result, ParseUnary());
                }
                else if (Accept("%"))
                {
                    result = Combine(new ModExpression(), result, ParseUnary());
                }
                else
                {
                    return result;
                }
            }
        }

        private IArithExpression ParseUnary()
        {
            if (Accept("-"))
            {
                // The recursion allows repeated minus signs. "--5" folds twice, back to the
                // constant 5.
                IArithExpression operand = ParseUnary();
                ConstExpression constant = operand as ConstExpression;
                // Only numeric constants are folded. An identifier is a string constant, so "-X"
                // stays a Negation node.
                if (constant != null && constant.Value.GetType() == typeof(double))
                {
                    // a negative number
                    return new ConstExpression() { Value = -(double)constant.Value };
                }
                // The Operator is set to "-" in place of the Negation default "!".
                return new Negation() { Operator = "-", Expression = operand };
            }
            return ParsePrimary();
        }

        private IArithExpression ParsePrimary()
        {
            // ParsePrimary reads text[position] directly rather than through Accept, so it must
            // skip blanks itself. Reaching the end here means an operand is missing, as in "2+".
            SkipBlanks();
            if (position >= text.Length)
            {
                throw Error();
            }

            char c = text[position];
            if (c == '(')
            {
                position++;
                // A bracketed part starts again at the weakest level, so "(a|b)*2" keeps the |
                // inside the brackets.
                IArithExpression inner = ParseBitOr();
                Expect(")");
                return inner;
            }
            // A number may start with a dot, as in ".5".
            if (char.IsDigit(c) || c == '.')
            {
                return new ConstExpression() { Value = ReadNumber() };
            }
            if (char.IsLetter(c) || c == '_')
            {
                int start = position;
                // An identifier is a letter or '_' followed by letters, digits or '_', as in "X1".
                while (position < text.Length && (char.IsLetterOrDigit(text[position]) || text[position] == '_'))
                {
                    position++;
                }
                string name = text.Substring(start, position - start);

                // exp and pow are matched case-insensitively, and only when "(" follows. A bare
                // "exp" becomes an identifier constant.
                if (string.Equals(name, "exp", StringComparison.OrdinalIgnoreCase) && Accept("("))
                {
                    ExpExpression exp = new ExpExpression() { Expression = ParseBitOr() };
                    Expect(")");
                    return exp;
                }
                if (string.Equals(name, "pow", StringComparison.OrdinalIgnoreCase) && Accept("("))
                {
                    IArithExpression left = ParseBitOr();
                    Expect(",");
                    IArithExpression right = ParseBitOr();
                    Expect(")");
                    // Both pow arguments are full expressions, separated by a comma.
                    return Combine(new PowerExpression(), left, right);
                }
                // The name is kept as a string value. It is not resolved here.
                return new ConstExpression() { Value = name };
            }
            // Any other character, such as '#', cannot start an operand.
            throw Error();
        }

        /// <summary>
        /// reads a decimal number (with fraction and exponent) or a hexadecimal number (0x...)
        /// </summary>
        private double ReadNumber()
        {
            int start = position;
            // A "0x" prefix selects hex: "0x1F" gives 31.
            if (text[position] == '0' && position + 1 < text.Length && (text[position + 1] == 'x' || text[position + 1] == 'X'))
            {
                position += 2;
                while (position < text.Length && Uri.IsHexDigit(text[position]))
                {
                    position++;
                }
                ulong hex;
                // "0x" with no digits, or more digits than fit into a ulong, makes TryParse fail.
                if (!ulong.TryParse(text.Substring(start + 2, position - start - 2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out hex))
                {
                    throw Error();
                }
                return hex;
            }

            // Digits and dots are consumed loosely, and TryParse checks the result: "1.2.3" is
            // read as one token and then rejected.
            while (position < text.Length && (char.IsDigit(text[position]) || text[position] == '.'))
            {
                position++;
            }
            if (position < text.Length && (text[position] == 'e' || text[position] == 'E'))
            {
                int exponent = position + 1;
                if (exponent < text.Length && (text[exponent] == '+' || text[exponent] == '-'))
                {
                    exponent++;
                }
                // The exponent is consumed only if a digit follows. In "2e" the cursor stops
                // before the 'e', so Parse reports leftover text. "2E+3" gives 2000.
                if (exponent < text.Length && char.IsDigit(text[exponent]))
                {
                    position = exponent;
                    while (position < text.Length && char.IsDigit(text[position]))
                    {
                        position++;
                    }
                }
            }

            double number;
            // The invariant culture makes '.' the decimal separator whatever the system locale is.
            if (!double.TryParse(text.Substring(start, position - start), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                throw Error();
            }
            return number;
        }

        private static IArithExpression Combine(AbstractBinaryExpression operation, IArithExpression left, IArithExpression right)
        {
            operation.Left = left;
            operation.Right = right;
            return (IArithExpression)operation;
        }

        /// <summary>
        /// consumes the token if it comes next
        /// </summary>
        private bool Accept(string token)
        {
            SkipBlanks();
            // Blanks are skipped first, so blanks may appear between any two tokens. When fewer
            // characters remain than the token has, the comparison is unequal, so nothing is
            // consumed.
            if (string.CompareOrdinal(text, position, token, 0, token.Length) == 0)
            {
                position += token.Length;
                return true;
            }
            return false;
        }

        private void Expect(string token)
        {
            if (!Accept(token))
            {
                // For example, a missing ")" or a missing "," in pow.
                throw Error();
            }
        }

        private void SkipBlanks()
        {
            while (position < text.Length && char.IsWhiteSpace(text[position]))
            {
                position++;
            }
        }

        private ArgumentException Error()
        {
            // The message holds the whole formula and the 1-based position. The parameter name is
            // "formula", matching Parse.
            return new ArgumentException(
                string.Format(CultureInfo.InvariantCulture, "{0} '{1}' ({2})", Resources.ArgumentExceptionValue, text, position + 1),
                "formula");
        }
    }
}
