/*
 * Checks how OutputEntries.CalculateMessages packs send signals into CAN messages. Signals sharing
 * a rate form one message sequence, and identifiers are handed out in order from the configured
 * ranges. Multiplexed signals that do not fit together share one identifier with a counting
 * multiplexor, and running out of identifiers throws.
 */
using System.Linq;
using DE.Velmerix.UniConf.Base.Basics;
using DE.Velmerix.UniConf.Base.Basics.Exceptions;
using DE.Velmerix.UniConf.Base.Model;
using DE.Velmerix.UniConf.Base.Model.SendGroups;
using Xunit;

namespace Tests
{
    public class SendGroupTests
    {
        /// <summary>
        /// Builds an unsigned CAN signal of the given bit width and wraps it with a send rate; only
        /// the bits, the rate and the multiplexed flag vary between tests.
        /// </summary>
        private static SendSignal Signal(uint bits, uint rate, bool multiplexed = false)
        {
            var signal = new CanSignal { SignalType = new SignalType(SignalBaseType.Unsigned) { DataSize = bits } };
            return new SendSignal(signal) { Rate = rate, Multiplexed = multiplexed };
        }

        /// <summary>
        /// Configures a single identifier range with both ends included, as the tests show: 0x300
        /// to 0x300 gives exactly one id.
        /// </summary>
        private static OutputEntries Entries(uint min, uint max, params SendSignal[] signals)
        {
            var entries = new OutputEntries();
            entries.Ranges.Add(new NumberRange { Min = min, Max = max });
            foreach (var signal in signals)
            {
                entries.Signals.Add(signal);
            }
            return entries;
        }

        [Fact]
        public void CalculateMessages_PacksSignalsPerRateIntoMessagesWithIdsFromTheRanges()
        {
            // Two 32 bit signals at rate 10 fill one 8 byte message with id 0x100. The 16 bit
            // signal at rate 20 gets its own sequence and the next id, 0x101, with a DLC of 2.
            var entries = Entries(0x100, 0x101, Signal(32, 10), Signal(32, 10), Signal(16, 20));

            var sequences = entries.CalculateMessages();

            Assert.Equal(2, sequences.Count);
            var first = Assert.Single(sequences[0].Messages);
            Assert.Equal(0x100u, first.MessageId);
            Assert.Equal(2, first.SendSignals.Count);
            Assert.Equal(8, first.Dlc);
            var second = Assert.Single(sequences[1].Messages);
            Assert.Equal(0x101u, second.MessageId);
            Assert.Equal(2, second.Dlc);
        }

        [Fact]
        public void CalculateMessages_MultiplexedSignalsShareOneIdWithACountingMultiplexor()
        {
            // Two 40 bit signals need 80 bits, more than one 8 byte message holds, so they go into
            // two messages under the same id.
            var entries = Entries(0x300, 0x300, Signal(40, 10, true), Signal(40, 10, true));

            var messages = Assert.Single(entries.CalculateMessages()).Messages;

            Assert.Equal(2, messages.Count);
            Assert.All(messages, m => Assert.Equal(0x300u, m.MessageId));
            // Each message carries one ConstantSignal marked as multiplexor, and its current
            // values count 0 and 1 across the messages, compared as ulong.
            var muxValues = messages
                .Select(m => m.SendSignals.Select(s => s.Signal).OfType<ConstantSignal>().Single(c => c.IsMultiplexor).Value.CurrentValue)
                .ToArray();
            Assert.Equal(new object[] { 0UL, 1UL }, muxValues);
        }

        [Fact]
        public void CalculateMessages_MoreMessagesThanIdsInTheRanges_Throws()
        {
            // The two rates need two messages, but the range 0x200 to 0x200 offers only one id.
            var entries = Entries(0x200, 0x200, Signal(64, 10), Signal(64, 20));

            Assert.Throws<CanIdRangeExceededException>(() => entries.CalculateMessages());
        }
    }
}
