/*
 * Reads a CAN bus configuration from a flat token list, starting just past the keyword at start:
 * an optional frame type, then bit rate, sample point, mode, database path and database mode. It
 * returns the index of the last token read.
 */
using System;
using System.Collections.Generic;

namespace DE.Velmerix.Parser.A2L.Data.VelmerixX.BusTypes
{
    public class Can : BusType
    {
        internal const string A2lName = "BUS_CAN";

        private const int MinTokenNumber = 5;

        private const string CanBitPrefix = "CAN_";

        private const int TokenPosBitRate = 0;
        private const int TokenPosSamplePoint = 1;
        private const int TokenPosMode = 2;
        private const int TokenPosDbPath = 3;
        private const int TokenPosDbMode = 4;

        internal Can()
        {
        }

        #region Properties
        public CanFrameType FrameType { get; set; }
        public ulong BitRate { get; internal set; }
        public uint SamplePoint { get; internal set; }
        public uint Mode { get; internal set; }
        public string CanDBPath { get; internal set; }
        public uint CanDBMode { get; internal set; }
        #endregion Properties

        internal int Parse(IList<Token> token, int start)
        {
            int i = start;

            i++;

            // Get to the first values
            if (token.Count - i < MinTokenNumber)
            {
                HasError = true;
                return start;
            }

            ulong longpos;
            uint pos;

            // Only a token starting with CAN_ is taken as the frame type, and i moves past it even
            // if its parse fails.
            if (token[i].Value.StartsWith(CanBitPrefix))
            {
                CanFrameType canType;

                if (token[i++].TryParse(out canType))
                {
                    FrameType = canType;
                }
            }

            // A failed numeric parse keeps the property as it was and does not set HasError.
            // Example: keyword at 0, then 500000, 80, 0, a path and 1, returns 5.
            if (token[i++].TryParse(out longpos))
            {
                BitRate = longpos;
            }

            if (token[i++].TryParse(out pos))
            {
                SamplePoint = pos;
            }

            if (token[i++].TryParse(out pos))
            {
                Mode = pos;
            }

            CanDBPath = token[i++].Value;

            if (token[i].TryParse(out pos))
            {
                CanDBMode = pos;
            }

            return i;
        }
    }
}
