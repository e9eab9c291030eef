/*
 * Reads three signed integers after the TEDS_ID keyword: manufacturer id, model number and serial
 * number. Each failed parse sets HasError while the others are still read.
 */
using System.Collections.Generic;

namespace DE.Velmerix.Parser.A2L.Data.VelmerixX.ChannelData
{
    public class TedsId : AbstractElement {
        #region Fields

        internal const string TokenA2LName = "TEDS_ID";

        private const int MinTokenNumber = 3;

        private const int PosManufacturerId = 0;
        private const int PosModelNumber = 1;
        private const int PosSerialNumber = 2;

        #endregion Fields

        #region Properties

        public int ManufacturerId { get; internal set; }
        public int ModelNumber { get; internal set; }
        public int SerialNumber { get; internal set; }

        #endregion Properties

        #region Methods

        internal int Parse(List<Token> token, int start)
        {           // Get to the first values
            int i = start + 1;

            // Example: with the keyword at 0, tokens 1 to 3 are read, so the list needs at least
            // four entries. A shorter list returns 0 with nothing set.
            if (token.Count - i < MinTokenNumber)
            {
                HasError = true;
                return start;
            }

            int pos;

            if (token[i].TryParse(out pos))
            {
                ManufacturerId = pos;
            }
            else
            {
                HasError = true;
            }

            if (token[i + 1].TryParse(out pos))
            {
                ModelNumber = pos;
            }
            else
            {
                HasError = true;
            }
            if (token[i + 2].TryParse(out pos))
            {
                SerialNumber = pos;
            }
            else
            {
                HasError = true;
            }

            // start + 3 is the serial number's index, the last token read, so a scanning loop such
            // as the one in SensorData resumes after it.
            return start + 3;
        }


        #endregion Methods
    }
}
