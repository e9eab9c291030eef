using System.Collections.Generic;

namespace DE.Velmerix.Parser.A2L.Data.VelmerixX.ChannelData
{
    public class OutMmParams : AbstractElement
    {
        internal const string TokenA2LOutMmParams = "OUTMMPARAMS";

        // Number of values in OUTPARAMS2, /IDENT/17 is minimum.
        private const int MinTokenNumber = 17;

        private const int PosOutType = 0;
        private const int PosHighLevel = 1;
        private const int PosOutLoad = 2;
        private const int PosFrequency = 3;
        private const int PosDuty = 4;
        private const int PosDefaultValue = 5;
        private const int PosLimitMin = 6;
        private const int PosLimitMax = 7;
        private const int PosSignalId = 8;
        private const int PosTimeOut = 9;
        private const int PosBitPosition = 10;
        private const int PosBitLength = 11;
        private const int PosBitFormat = 12;
        private const int PosSignalValue1 = 13;
        private const int PosOutValue1 = 14;
        private const int PosSignalValue2 = 15;
        private const int PosOutValue2 = 16;

        internal OutMmParams()
        {
        }

        #region Properties

        // 0, type of output (PWM).
        public byte OutType { get; internal set; }

        // 1, voltage level (0: 3.3V, 1: 5V).
        public byte HighLevel { get; internal set; }

        // 2, 1: slow pin load (<100pF), 0: fast pin load (>100pF).
        public byte OutLoad { get; internal set; }

        // 400Hz for 12xx, 1000Hz for 14xx, vague concepts in case of ADQ1010.
        public ushort Frequency { get; internal set; }

        // duty cycle [%], if frequency is set otherwise it is calculated by scaling.
        public byte Duty { get; internal set; }

        // (Very Obsolete). Only seen in very early ADQ1010 MCC. Derived from MM_Kf_OutDefault, only used if MM_Kf_OutDuty and MM_Kf_Frequency have both been set to -3, otherwise default duty is derived from MM_Kf_SignalValue1 and MM_Kf_OutValue1. Note that although the VELMERIX dialog always used to call the value “default duty cycle”, it has never been one but rather a voltage level.
        public ushort DefaultValue { get; internal set; }

        // Signal limit, equivalent with physical limit.
        public ushort LimitMin { get; internal set; }

        // Signal limit, equivalent with physical limit.
        public ushort LimitMax { get; internal set; }

        // Only signal id -2 and -3 used, no other legacy. Represent anState and wayOut.
        public uint SignalId { get; internal set; }

        // While suspected to be legacy, the code indicate this might be unit dependent as it is position inconsistent. In ADQ1410, it is most typical 10ms for the analog output case.
        public ushort TimeOut { get; internal set; }

        // Bit position if signal is in CAN message (8 for AGW).
        public byte BitPosition { get; internal set; }

        // Bit length if signal is in CAN message (8 for AGW).
        public byte BitLength { get; internal set; }

        // Bit coding if signal is in CAN message (0 = normal, 1 = Motorola). VERY old logic said, no idea whether if this is of use today. In ADQ1010, this value would indicate 12bits coding from 0, used by EPS ADQ1018.
        public byte BitFormat { get; internal set; }

        // In physical value domain. Not physical value. """defaultValue"""
        public uint SignalValue1 { get; internal set; }

        // In hardware value domain, useful with PWMs in virtual devices in  ADQ1010
        public ushort OutValue1 { get; internal set; }

        // In physical value domain.
        public uint SignalValue2 { get; internal set; }

        // In hardware value domain, useful with PWMs in virtual devices in  ADQ1010
        public ushort OutValue2 { get; internal set; }

        #endregion Properties

        internal int Parse(List<Token> token, int start)
        {
            // Get to the first aka name. see constant MinTokenNumber
            int i = start + 1;

            if ((token.Count - i) < MinTokenNumber)
            {
                HasError = true;
                return start;
            }

            byte pos;

            if (token[i].TryParse(out pos))
            {
                OutType = pos;
            }
            else
            {
                HasError = true;
            }

            if (token[i + 1].TryParse(out pos))
            {
                HighLevel = pos;
            }
            else
            {
                HasError = true;
            }

            if (token[i + 2].TryParse(out pos))
            {
                OutLoad = pos;
            }
            else
            {
                HasError = true;
            }

            uint pos1;

            if (token[i + 3].TryParse(out pos1))
            {
                Frequency = (ushort) pos1;
            }
            else
            {
                HasError = true;
            }

            if (token[i + 4].TryParse(out pos))
            {
                Duty = pos;
            }
            else
            {
                HasError = true;
            }

            if (token[i + 5].TryParse(out pos1))
            {
                DefaultValue = (ushort) pos1;
            }
            else
            {
                HasError = true;
            }

            if (token[i + 6].TryParse(out pos1))
            {
                LimitMin = (ushort) pos1;
            }
            else
            {
                HasError = true;
            }

            if (token[i + 7].TryParse(out pos1))
            {
                LimitMax = (ushort) pos1;
            }
            else
            {
                HasError = true;
            }

            if (token[i + 8].TryParse(out pos1))
            {
                SignalId = pos1;
            }
            else
            {
                HasError = true;
            }

            if (token[i + 9].TryParse(out pos1))
            {
                TimeOut = (ushort) pos1;
            }
            else
            {
                HasError = true;
            }

            if (token[i + PosBitPosition].TryParse(out pos))
            {
                BitPosition = pos;
            }
            else
            {
                HasError = true;
            }

            if (token[i + PosBitLength].TryParse(out pos))
            {
                BitLength = pos;
            }
            else
            {
                HasError = true;
            }

            if (token[i + PosBitFormat].TryParse(out pos))
            {
                BitFormat = pos;
            }
            else
            {
                HasError = true;
            }

            if (token[i + PosSignalValue1].TryParse(out pos1))
            {
                SignalValue1 = (ushort) pos1;
            }
            else
            {
                HasError = true;
            }

            if (token[i + PosOutValue1].TryParse(out pos1))
            {
                OutValue1 = (ushort) pos1;
            }
            else
            {
                HasError = true;
            }

            if (token[i + PosSignalValue2].TryParse(out pos1))
            {
                SignalValue2 = (ushort) pos1;
            }
            else
            {
                HasError = true;
            }

            if (token[i + PosOutValue2].TryParse(out pos1))
            {
                OutValue2 = (ushort) pos1;
            }
            else
            {
                HasError = true;
            }

            return i + PosOutValue2;
        }
    }
}
