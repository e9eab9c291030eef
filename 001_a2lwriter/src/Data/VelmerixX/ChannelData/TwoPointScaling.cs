/*
 * Reads two points, (X0, Y0) and (X1, Y1), as four doubles after the element's keyword, and
 * returns the index of the last one. A value that fails to parse sets HasError and keeps its
 * previous value; the others are still read.
 */
using System.Collections.Generic;

namespace DE.Velmerix.Parser.A2L.Data.VelmerixX.ChannelData
{
    public class TwoPointScaling : AbstractElement
        {
        #region Fields

        private const int MinTokenNumber = 4;

        #endregion Fields

        #region Constructors

        internal TwoPointScaling()
           : base()
        {
        }

        #endregion Constructors

        #region Properties
        public double X0 { get; internal set; }
        public double Y0 { get; internal set; }
        public double X1 { get; internal set; }
        public double Y1 { get; internal set; }

        #endregion Properties

        #region Methods

        internal int Parse(List<Token> token, int start)
        {
            // Get to the first values
            int i = start + 1;

            // Four tokens must follow the keyword; otherwise start is returned and nothing is set.
            if (token.Count - i < MinTokenNumber)
            {
                HasError = true;
                return start;
            }

            double temp;

            if (token[i++].TryParse(out temp))
            {
                X0 = temp;
            }
            else
            {
                HasError = true;
            }

            if (token[i++].TryParse(out temp))
            {
                Y0 = temp;
            }
            else
            {
                HasError = true;
            }

            if (token[i++].TryParse(out temp))
            {
                X1 = temp;
            }
            else
            {
                HasError = true;
            }
            // Y1 is read without an increment, so i stays on the last token read; with the keyword
            // at 0 the method returns 4.
            if (token[i].TryParse(out temp))
            {
                Y1 = temp;
            }
            else
            {
                HasError = true;
            }

            return
                i;
        }

        #endregion Methods
    }
}
