/*
 * Collects the optional CALIB_INFO and TEDS_ID parts of a sensor data node by scanning its tokens
 * for their keywords.
 */
using System.Collections.Generic;

namespace DE.Velmerix.Parser.A2L.Data.VelmerixX.ChannelData
{
    public class SensorData : AbstractElement
    {
        internal const string TokenA2LName = "SENSOR_DATA";
        #region Fields


        #endregion Fields

        #region Constructors

        internal SensorData()
           : base()
        {
        }

        #endregion Constructors

        #region Properties

        public TedsId TedsId { get; internal set; }
        public CalibInfo CalibInfo { get; internal set; }

        #endregion Properties


        internal void Parse(A2LNode node)
        {
            List<Token> tokens = node.Token;

            // On a keyword, the matching parser runs from that index and its returned last-read
            // index becomes i, so the loop's increment resumes right after the part. Other tokens
            // are skipped. A part with errors is dropped, and when a keyword repeats, the last
            // error-free part is kept.
            for (int i = 0; i < tokens.Count; i++)
            {
                if (tokens[i].Value == CalibInfo.TokenA2LName)
                {
                    CalibInfo calibInfo = new CalibInfo();
                    i = calibInfo.Parse(tokens, i);

                    if (calibInfo.HasError == false)
                    {
                        CalibInfo = calibInfo;
                    }
                }
                else if (tokens[i].Value == TedsId.TokenA2LName)
                {
                    TedsId tedsId = new TedsId();
                    i = tedsId.Parse(tokens, i);

                    if (tedsId.HasError == false)
                    {
                        TedsId = tedsId;
                    }
                }              
            }
        }
    }
}
