/*
 * Turns a list of send signals into CAN send messages grouped by send rate. CalculateMessages
 * first rebuilds an id pool from the configured number ranges, then buckets the signals by Rate.
 * For each rate it packs non-multiplexed signals into plain frames and multiplexed signals into
 * frames that lead with an 8-bit multiplexor constant, producing one MessageSequence per rate.
 * FrameType picks classic frames (0), CAN FD (1) or CAN FD with bitrate switch (2), and this sets
 * the payload capacity in bits.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using DE.Velmerix.UniConf.Base.Basics;
using DE.Velmerix.UniConf.Base.Basics.Exceptions;
using DE.Velmerix.UniConf.Base.Helpers;

namespace DE.Velmerix.UniConf.Base.Model.SendGroups
{
    public class OutputEntries
    {
        #region Constructors

        public OutputEntries()
        {
            this.ranges = new Collection<NumberRange>();
            this.signals = new List<SendSignal>();
            this.messages = new Collection<MessageSequence>();
        }

        #endregion Constructors

        #region Attributes

        private const string MultiplexorName = "Multiplexor";

        /// <summary>
        /// Message name pattern; {0} is filled with the assigned message id.
        /// </summary>
        private const string SendMessageName = "UniCAN_SendMessage_{0}";

        private uint delay;

        /// <summary>
        /// Recreated on every CalculateMessages call, so ids are drawn from a pool rebuilt from
        /// Ranges each time.
        /// </summary>
        private Basics.IdManager idManager;

        private Collection<MessageSequence> messages;

        private LoggerInterface output;

        private Collection<NumberRange> ranges;

        /// <summary>
        /// Holds 0, 1 or 2, because the setter maps anything else to 0.
        /// </summary>
        private int frameType;

        private List<SendSignal> signals;

        #endregion Attributes

        public uint Delay { get => this.delay; set => this.delay = value; }

        public LoggerInterface Output { get => this.output; set => this.output = value; }

        public Collection<NumberRange> Ranges => this.ranges;

        public int FrameType
        {
            get => this.frameType;
            set
            {
                // Out-of-range input is not rejected but falls back to 0; for example, setting 5
                // yields classic frames.
                if (value < 0 || value > 2)
                {
                    value = 0;
                }

                this.frameType = value;
            }
        }

        public IList<SendSignal> Signals => this.signals;

        public Collection<MessageSequence> Messages
        {
            get => this.messages;
        }

        #region Public methods

        /// <summary>
        /// Replaces the Messages collection instead of clearing it, so a collection returned by an
        /// earlier call is left unchanged, and returns the new one.
        /// </summary>
        public Collection<MessageSequence> CalculateMessages()
        {
            // Init output
            this.messages = new Collection<MessageSequence>();
            var groups = new Dictionary<uint, Collection<SendSignal>>();

            // ID Generation mapping
            this.InitIdGeneration();

            // map signals to signals having the same send rate
            foreach (var signal in this.signals)
            {
                if (!groups.ContainsKey(signal.Rate))
                {
                    groups[signal.Rate] = new Collection<SendSignal>();
                }

                groups[signal.Rate].Add(signal);
            }

            // Calculate messages for each rate
            foreach (uint rate in groups.Keys)
            {
                // Each rate bucket appends one MessageSequence to this.messages, in the order the
                // dictionary enumerates its keys.
                this.CalculateMessages(rate, groups[rate]);
            }

            return this.Messages;
        }

        #endregion Public methods

        #region Private methods

        /// <summary>
        /// Builds an unsigned constant signal of the given bit size holding value; the multiplexor
        /// uses it with size 8.
        /// </summary>
        private static ConstantSignal CreateConstantSignal(ulong value, uint size)
                                                            => new ConstantSignal
                                                            {
                                                                ValueType = new VelmerixValueType(BaseType.Unsigned),
                                                                SignalType = new SignalType(SignalBaseType.Unsigned) { DataSize = size }
                                                            }
                                                            .Func(sig => sig.Value = new Value(sig.ValueType) { CurrentValue = value });

        /// <summary>
        /// Group signals until maxSize is reached or no other signal fits into. Returns the collection and its size.
        /// </summary>
        private static Collection<SendSignal> GroupSignals(Collection<SendSignal> sendSignals, uint maxSize, out uint size)
        {
            var signals = new Collection<SendSignal>();

            var free = maxSize;
            uint oldFree;
            // Repeats passes until one pass frees no space. Each pass adds every signal that fits
            // and swaps a grouped signal for a larger waiting one when the extra bits fit. Taken
            // signals are removed from sendSignals, and the caller's loop relies on that
            // shrinking.
            do
            {
                oldFree = free;

                for (var i = 0; i < sendSignals.Count; i++)
                {
                    var sendSignal = sendSignals[i];

                    // add signal if it fits in the collection
                    if (sendSignal.Signal.SignalType.DataSize <= free)
                    {
                        signals.Add(sendSignal);

                        free -= sendSignal.Signal.SignalType.DataSize;

                        sendSignals.RemoveAt(i);
                        i--;
                        continue;
                    }

                    // check if exchanging two frames can fit our frame into
                    for (var k = 0; k < signals.Count; k++)
                    {
                        int test;
                        // Swaps only when the waiting signal is larger (test > 0) and the extra
                        // bits fit (test <= free). Example: free 48, waiting 60, grouped 16 gives
                        // test 44, so the 60-bit signal replaces the 16-bit one and free drops to
                        // 4.
                        if ((test = (int)(sendSignal.Signal.SignalType.DataSize - signals[k].Signal.SignalType.DataSize)) <= 0 || test > free)
                        {
                            continue;
                        }

                        sendSignals.RemoveAt(i);
                        sendSignals.Insert(i, signals[k]);

                        signals.RemoveAt(k);
                        signals.Insert(k, sendSignal);

                        free -= (uint)test;

                        // Stepping i back re-examines the signal now at this index, which is the
                        // one just swapped out.
                        i--;

                        break;
                    }
                }
            }
            while (free != oldFree);

            size = maxSize - free;
            return signals;
        }

        private CanSendMessage CreateCanSendMessage(uint rate, Collection<SendSignal> signals)
        {
            return this.CreateCanSendMessage(rate, signals, null);
        }

        private CanSendMessage CreateCanSendMessage(uint rate, Collection<SendSignal> signals, SendSignal multiplexor)
                                    => new CanSendMessage
                                    {
                                        SendDelay = this.Delay,
                                        Rate = rate
                                    }
                                    .Func(
                                        msg =>
                                        {
                                            if (multiplexor != null)
                                            {
                                                msg.AddSignal(multiplexor);
                                            }
                                        })
                                    .Func(
                                        msg =>
                                        {
                                            foreach (var sendSignal in signals)
                                            {
                                                msg.AddSignal(sendSignal);
                                            }
                                        });

        private void CalculateMessages(uint rate, Collection<SendSignal> sendSignals)
        {
            var normalSignals = new Collection<SendSignal>();
            var multiplexedSignals = new Collection<SendSignal>();

            foreach (SendSignal sendSignal in sendSignals)
            {
                if (sendSignal.Multiplexed)
                {
                    multiplexedSignals.Add(sendSignal);
                }
                else
                {
                    normalSignals.Add(sendSignal);
                }
            }

            // One sequence per rate collects both the plain and the multiplexed messages.
            var output = new MessageSequence { Active = true, Interruptible = true };

            uint delayAccu = 0;
            // The rate is scaled by 1000 before it goes onto the messages and the sequence; for
            // example, 100 becomes 100000.
            rate *= 1000;
            uint lastId = 0;

            // Capacity in bits: 64 (8 bytes) for classic frames, 512 (64 bytes) for both CAN FD
            // types.
            int maxSize = this.FrameType == 0 ? 64 : 512;

            while (normalSignals.Count > 0) // pack signals into messages
            {
                var size = 0u;
                var signalsInCurMsg = GroupSignals(normalSignals, (uint)maxSize, out size);
                // An empty group means every remaining signal is larger than a whole frame;
                // without this throw, normalSignals would never shrink and the loop would not end.
                if (signalsInCurMsg.Count == 0)
                {
                    throw new InvalidOperationException("Signal data size exceeds the frame capacity.");
                }

                var currentMsg = this.CreateCanSendMessage(rate, signalsInCurMsg);

                // Each plain message draws a fresh id; a result of uint.MaxValue is treated as no
                // id left and raises CanIdRangeExceededException.
                lastId = this.idManager.Next();
                if (lastId != uint.MaxValue)
                {
                    currentMsg.MessageId = lastId;
                    currentMsg.IsCanFd = this.FrameType != 0;
                    currentMsg.BitrateSwitch = this.FrameType == 2;
                    // The DLC comes from the used bits rounded up to bytes: 56 bits gives (56 + 7)
                    // / 8 = 7.
                    currentMsg.Dlc = DLC.FromLen((size + 7) / 8);
                }
                else
                {
                    throw new Basics.Exceptions.CanIdRangeExceededException();
                }

                currentMsg.Name = string.Format(
                    CultureInfo.CurrentCulture,
                    SendMessageName,
                    currentMsg.MessageId);

                output.Messages.Add(currentMsg);
                delayAccu += currentMsg.SendDelay;
            }

            var mux = 0u;
            // Eight bits less than the plain capacity, leaving room for the multiplexor constant
            // placed in front of every multiplexed message.
            maxSize = this.FrameType == 0 ? 56 : 504;

            while (multiplexedSignals.Count > 0) // pack multiplexed signals into messages
            {
                var size = 0u;
                // Multiplexed messages share one id: a new id is drawn only when mux is 0, that
                // is, for the first message and after every 256 messages.
                if (mux == 0)
                {
                    lastId = this.idManager.Next();
                }

                /* Create multiplexor signal for this message */
                var multiplicador = CreateConstantSignal(mux, 8);
                var multiplexorSignal = new SendSignal(multiplicador);
                multiplicador.IsMultiplexor = true;
                multiplexorSignal.Name = multiplicador.Name = MultiplexorName;

                var signalsInCurMsg = GroupSignals(multiplexedSignals, (uint)maxSize, out size);
                if (signalsInCurMsg.Count == 0)
                {
                    throw new InvalidOperationException("Signal data size exceeds the frame capacity.");
                }

                var currentMsg = this.CreateCanSendMessage(rate, signalsInCurMsg, multiplexorSignal);

                // This also checks an id drawn in an earlier iteration, since lastId is reused
                // while mux runs from 1 to 255.
                if (lastId != uint.MaxValue)
                {
                    currentMsg.MessageId = lastId;
                    currentMsg.IsCanFd = this.FrameType != 0;
                    currentMsg.BitrateSwitch = this.FrameType == 2;
                    // Adds the 8 multiplexor bits before rounding: 50 data bits give (50 + 15) / 8
                    // = 8 bytes, the same as rounding up 58 bits.
                    currentMsg.Dlc = DLC.FromLen((size + 15) / 8);
                }
                else
                {
                    throw new Basics.Exceptions.CanIdRangeExceededException();
                }

                currentMsg.Name = string.Format(
                    CultureInfo.CurrentCulture,
                    SendMessageName,
                    currentMsg.MessageId);

                output.Messages.Add(currentMsg);
                // The counter wraps from 255 back to 0, which draws a new id for the next message.
                mux = (mux + 1) & 255;
                delayAccu += currentMsg.SendDelay;
            }

            this.messages.Add(output);
            output.Rate = rate;
        }

        /// <summary>
        /// Calculation of ids to be used in sequences as replacement for UniCAN_MessageId
        /// </summary>
        private void InitIdGeneration()
        {
            // Creates the manager with uint.MaxValue, then frees every id in each configured
            // range, both ends included, for Next to hand out.
            this.idManager = new IdManager(uint.MaxValue);

            foreach (var range in this.Ranges)
            {
                for (var i = range.Min; i <= range.Max; i++)
                {
                    this.idManager.Free(i);
                }
            }
        }

        #endregion Private methods
    }
}
