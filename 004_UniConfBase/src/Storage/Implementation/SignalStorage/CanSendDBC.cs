/*
 * Converts active message sequences into a CAN database and writes it to a file through CanDBLib.
 * Write clears the shared message table and then sends every message of each active sequence
 * through CreateMessage. CreateMessage uses GetSendMessage to fetch or create one CanDBMessage per
 * identifier, so sequences that share an identifier merge into the same record. CreateSignalList
 * then lays out the signals. The FD attribute definitions are added only when at least one written
 * message is CAN FD, and the table is reset to null once the file has been written.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DE.Velmerix.UniConf.Base.Basics;
using DE.Velmerix.UniConf.Base.Helpers;
using DE.Velmerix.UniConf.Base.Model;
using DE.Velmerix.UniConf.Base.Model.Functions;
using DE.Velmerix.UniConf.Base.Model.Protocols;
using DE.Velmerix.UniConf.Base.Model.SendGroups;
using DE.Velmerix.UniConf.CanDBLib;

namespace DE.Velmerix.UniConf.Base.Storage.Implementation.SignalStorage
{
    /// <summary>
    /// Class that assembles a VectorCAN-file from messages.
    /// </summary>
    public static class CanSendDbc
    {
        /// <summary>
        /// Name given to the sending station of every written message.
        /// </summary>
        private const string UniCanName = "UniCAN";

        /// <summary>
        /// Maps identifier to record while Write runs, so repeated identifiers reuse one
        /// CanDBMessage; it is only valid between the start and the end of Write.
        /// </summary>
        private static Dictionary<uint, CanDBMessage> sendMessages;

        private static Dictionary<string, CanDBAttrib> globAttrib;
        /// <summary>
        /// Global attribute definitions passed to the writer; Write recreates the dictionary on
        /// each call, so definitions never carry over between files.
        /// </summary>
        private static Dictionary<string, CanDBAttribDef> globAttribDef;

        /// <summary>
        /// Writes the data into a VectorCAN file.
        /// </summary>
        /// <param name="file">The target file.</param>
        /// <param name="messages">The message list.</param>
        public static void Write(string file, Collection<MessageSequence> messages)
        {
            // Becomes true once any message from an active sequence is CAN FD, and decides whether
            // the FD attribute definitions are written.
            var isCanFd = false;
            globAttrib = new Dictionary<string, CanDBAttrib>();
            globAttribDef = new Dictionary<string, CanDBAttribDef>();

            var messageList = new Collection<CanDBMessage>();
            sendMessages = new Dictionary<uint, CanDBMessage>();

            foreach (MessageSequence sequence in messages)
            {
                // Use only active message-sequences to generate messages.
                if (!sequence.Active)
                {
                    continue;
                }

                foreach (CanSendMessage message in sequence.Messages)
                {
                    // The flag is ORed in, so a single FD message switches the definitions on for
                    // the whole file.
                    isCanFd |= message.IsCanFd;

                    // A repeated identifier returns the same object as before, so the Contains
                    // check keeps the list free of duplicates while the merged signals still land
                    // in that one record.
                    var msg = CreateMessage(message);
                    if (!(messageList.Contains(msg)) && (msg != null))
                    {
                        messageList.Add(msg);
                    }
                }
            }
            // write VFrameFormat
            if(isCanFd)
            {
                // write VFrameFormat
                var attrDef = new CanDBAttribDef()
                {
                    name = "VFrameFormat",
                    attrType = CanDBAttrType.CAN_DB_ENUM_ATTRIBUTE,
                    range = new List<object>() { "StandardCAN", "ExtendedCAN", "reserved", "reserved", "reserved", "reserved", "reserved", "reserved", "reserved", "reserved", "reserved", "reserved", "reserved", "reserved", "StandardCAN_FD", "ExtendedCAN_FD" },
                    def_value = "StandardCAN",
                    objRef = CanDBAttribObjRef.CAN_DB_OBJ_MESSAGE
                };
                // Position in this range is meaningful: CreateMessage stores the index, so 0 means
                // StandardCAN, 1 ExtendedCAN, 14 StandardCAN_FD and 15 ExtendedCAN_FD.
                globAttribDef.Add(attrDef.name, attrDef);
                // write CANFD_BRS
                attrDef = new CanDBAttribDef()
                {
                    name = "CANFD_BRS",
                    attrType = CanDBAttrType.CAN_DB_ENUM_ATTRIBUTE,
                    range = new List<object>() { "0", "1" },
                    def_value = "0",
                    objRef = CanDBAttribObjRef.CAN_DB_OBJ_MESSAGE
                };
                globAttribDef.Add(attrDef.name, attrDef);
                // write BusType
                attrDef = new CanDBAttribDef()
                {
                    name = "BusType",
                    attrType = CanDBAttrType.CAN_DB_STRING_ATTRIBUTE,
                    range = null,
                    def_value = "CAN FD",
                    objRef = CanDBAttribObjRef.CAN_DB_OBJ_GLOBAL
                };
                globAttribDef.Add(attrDef.name, attrDef);
            }
            // Save data to file.
            var cdbl = new CanDBLib.CanDBLib();
            // The third argument is null, so only the messages and the attribute definitions are
            // passed on.
            cdbl.Write(file, messageList, null, globAttribDef);
            sendMessages = null;
        }

        /// <summary>
        /// Fills the shared record for the message's identifier with name, comment, frame
        /// attributes, station and signals, and grows its byte count. Calling it twice for the same
        /// identifier appends the signals and raises sigcnt.
        /// </summary>
        private static CanDBMessage CreateMessage(CanSendMessage message)
        {
            var msg = GetSendMessage(message.MessageId);
            msg.can_fd = message.IsCanFd;
            ushort bitLength = 0;

            msg.comment = message.Comment;
            msg.name = message.Name;
            // The VFrameFormat value is an index into the range defined in Write; for example, FD
            // with an extended identifier gives 14 + 1 = 15, which is ExtendedCAN_FD.
            msg.attr_list = new List<CanDBAttrib>()
          {
            new CanDBAttrib()
            {
               name="VFrameFormat",
               attrType=CanDBAttrType.CAN_DB_ENUM_ATTRIBUTE,
               objRef=CanDBAttribObjRef.CAN_DB_OBJ_MESSAGE,
               value=(int)(((msg.can_fd) ? 14 : 0) + (message.IsExtended ? 1 : 0))
            }
          };
            // CANFD_BRS is attached only to FD messages, with 1 when the bitrate switch is set.
            if (message.IsCanFd)
            {
                msg.attr_list.Add(new CanDBAttrib()
                {
                    name = "CANFD_BRS",
                    attrType = CanDBAttrType.CAN_DB_ENUM_ATTRIBUTE,
                    objRef = CanDBAttribObjRef.CAN_DB_OBJ_MESSAGE,
                    value = (message.BitrateSwitch ? 1 : 0)
                });
            }
            msg.sigcnt += (ushort)(message.SendSignals.Count);

            msg.station = new CanDBSymbol()
            {
                name = UniCanName
            };

            var list = CreateSignalList(message.SendSignals, out bitLength);
            // When both the stored list and the new list begin with a multiplexor, the new one is
            // dropped, so a merged record keeps a single mode signal at its front.
            if (msg.siglist.Count > 0 && msg.siglist[0].ismode && list.Count > 0 && list[0].ismode)
            {
                list.RemoveAt(0);
            }

            // Each CreateSignalList call starts again at bit 0, so signals merged from another
            // sequence reuse the same bit positions.
            msg.siglist.AddRange(list);

            // compute byte count
            msg.bytcnt = (ushort)Math.Max((bitLength + 7) / 8, msg.bytcnt);
            // Bits are rounded up to bytes and never drop below an earlier merge: 20 bits give (20
            // + 7) / 8 = 3 bytes. The count is then taken through a DLC code and back with the FD
            // flag, and the stored length is the one that code maps to.
            msg.bytcnt = (ushort)DLC.ToLen(DLC.FromLen(msg.bytcnt), false, message.IsCanFd);

            return msg;
        }

        /// <summary>
        /// Returns the stored record for the identifier, or creates one with an empty signal list
        /// and registers it.
        /// </summary>
        private static CanDBMessage GetSendMessage(uint id)
        {
            CanDBMessage msg;
            if (sendMessages.ContainsKey(id))
            {
                msg = sendMessages[id];
            }
            else
            {
                msg = new CanDBMessage()
                {
                    id = id,
                };
                sendMessages[id] = msg;
                msg.siglist = new List<CanDBSignal>();
            }
            return msg;
        }

        /// <summary>
        /// Packs the signals back to back in list order starting at bit 0; sizes 8 and 16 give
        /// start bits 0 and 8 and an out length of 24. The first multiplexor becomes the mode
        /// signal, and the signals after it are tagged with its constant value.
        /// </summary>
        private static List<CanDBSignal> CreateSignalList(IList<SendSignal> signals, out ushort bitLength)
        {
            var sigList = new List<CanDBSignal>();
            var modeFound = false;
            byte actualMode = 0;
            bitLength = 0;
            foreach (SendSignal signal in signals)
            {
                var sig = new CanDBSignal()
                {
                    bitstart = bitLength,
                    bitcount = (ushort)(signal.Signal.SignalType.DataSize),
                    comment = signal.Signal.Comment,
                    issigned = (signal.Signal.SignalType.BaseType == SignalBaseType.Signed),
                    name = signal.Name,
                };
                // The running total is also the next signal's start bit and, at the end, the
                // length CreateMessage turns into bytes.
                bitLength = (ushort)(bitLength + sig.bitcount);

                // Any base type other than Double or Float, Signed included, is written as an
                // integer; signedness is carried by issigned.
                switch (signal.Signal.SignalType.BaseType)
                {
                    case SignalBaseType.Double:
                        sig.val_type = CanDBSigVal.CAN_DB_VALTYPE_DOUBLE;
                        break;
                    case SignalBaseType.Float:
                        sig.val_type = CanDBSigVal.CAN_DB_VALTYPE_FLOAT;
                        break;
                    case SignalBaseType.Unsigned:
                    default:
                        sig.val_type = CanDBSigVal.CAN_DB_VALTYPE_INTEGER;
                        break;
                }

                // Min and max are converted by the value type so that integer ranges keep integer
                // values.
                switch (signal.Signal.ValueType.BaseType)
                {
                    case BaseType.Decimal:
                        sig.max = (Double)(signal.Signal.ValueType.Max);
                        sig.min = (Double)(signal.Signal.ValueType.Min);
                        break;
                    case BaseType.Integer:
                        sig.max = (Int64)(signal.Signal.ValueType.Max);
                        sig.min = (Int64)(signal.Signal.ValueType.Min);
                        break;
                    case BaseType.Unsigned:
                        sig.max = (UInt64)(signal.Signal.ValueType.Max);
                        sig.min = (UInt64)(signal.Signal.ValueType.Min);
                        break;
                    default:
                        sig.max = (Double)(signal.Signal.ValueType.Max);
                        sig.min = (Double)(signal.Signal.ValueType.Min);
                        break;
                }

                // Signals without a carrier keep only their layout, name, comment and range; unit,
                // factor and multiplexing are left unset.
                var carrier = GetCarrierSignal(signal.Signal);
                if (carrier != null)
                {
                    sig.unit = carrier.Unit;
                    // modeFound is read before it is updated, so the multiplexor itself gets false
                    // and only the signals after it are flagged as multiplexed.
                    sig.modeflag = modeFound;
                    var canSignal = carrier as CanSignal;
                    if (canSignal != null)
                    {
                        var canSig = canSignal;
                        sig.ismotorola = false;
                        // Only the first multiplexor counts; a later one is treated as an ordinary
                        // multiplexed signal.
                        if (canSig.IsMultiplexor && !modeFound)
                        {
                            sig.ismode = canSig.IsMultiplexor;
                            modeFound = true;
                            var constantSignal = carrier as ConstantSignal;
                            if (constantSignal != null)
                            {
                                // The mode value is taken from the multiplexor's current constant
                                // value and cut to a byte.
                                actualMode = (byte)(ulong)(constantSignal.Value.CurrentValue);
                            }
                            else
                            {
                                // A multiplexor that is not a ConstantSignal has no value to use
                                // as the mode, so the export stops.
                                throw new InvalidOperationException();
                            }
                        }
                        else if (modeFound)
                        {
                            sig.mode = actualMode;
                        }
                        // Normal signal
                    }

                    if (carrier.Function is FactorOffset)
                    {
                        var factorOffset = carrier.Function as FactorOffset;
                        sig.factor = factorOffset.Factor;
                        sig.offset = factorOffset.Offset;
                    }
                    else
                    {
                        // Carriers without a FactorOffset function are written with the identity
                        // scaling, factor 1 and offset 0.
                        sig.factor = 1;
                        sig.offset = 0;
                    }
                }
                sigList.Add(sig);
            }

            return sigList;
        }

        /// <summary>
        /// Unwraps Channel wrappers recursively until a CarrierSignal is reached; returns null for
        /// null input or for any other signal kind.
        /// </summary>
        private static CarrierSignal GetCarrierSignal(ISignal signal)
        {
            if (signal == null)
            {
                return null;
            }

            var carrier = signal as CarrierSignal;
            if (carrier == null)
            {
                var channel = signal as Channel;
                if (channel != null)
                {
                    return GetCarrierSignal(channel.Signal);
                }
                return null;
            }
            return carrier;
        }
    }
}
