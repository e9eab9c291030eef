using System.Collections.Generic;

namespace DE.Velmerix.Parser.A2L.Data.VelmerixX.ChannelData
{
    /// <summary>
    /// Calibration entry: a type followed by the two values CalX0 and CalX1.
    /// </summary>
    public class Cal : AbstractElement
    {
        #region Fields

        private const int MinTokenNumber = 3;

        private const int PosType = 0;
        private const int PosX0 = 1;
        private const int PosX1 = 2;

        #endregion Fields

        #region Constructors

        internal Cal()
           : base()
        {
        }

        #endregion Constructors

        #region Properties

        public CalibType CalType { get; internal set; }

        // CalX0, see size in corresponding ADQ_TEMPLATE (see also PtType, CalX1, Gain, Offset1, Offset2, see also ADQ12xx.sFunction.cpp).
        public double CalX0 { get; internal set; }

        // CalX1, see size in corresponding ADQ_TEMPLATE (see also PtType, CalX0, Gain, Offset1, Offset2, see also ADQ12xx.sFunction.cpp).
        public double CalX1 { get; internal set; }

        #endregion Properties

        #region Methods

        internal int Parse(List<Token> token, int start)
        {
            // Get to the first values
            int i = start + 1;

            // Three value tokens must follow the keyword; otherwise nothing is read and start is
            // returned.
            if (token.Count - i < MinTokenNumber)
            {
                HasError = true;
                return start;
            }

            CalibType calibType;

            // A failed token sets HasError but the remaining tokens are still parsed, so valid
            // fields get filled in.
            if (token[i].TryParse(out calibType))
            {
                CalType = calibType;
            }
            else
            {
                HasError = true;
            }

            double temp;

            if (token[i + 1].TryParse(out temp))
            {
                CalX0 = temp;
            }
            else
            {
                HasError = true;
            }

            if (token[i + 2].TryParse(out temp))
            {
                CalX1 = temp;
            }
            else
            {
                HasError = true;
            }

            return start + 2;
        }

        #endregion Methods
    }
}
