/*
 * Imports an AUTOSAR system description into the measurement model: the network becomes a
 * measurement bus, each CAN or Ethernet node becomes a device, and frames, nested PDUs and mapped
 * signals become model frames, PDUs and signals. CanHandle must run first, because it resolves the
 * path into Current and probes the file. Load then runs Loading on a separate thread and blocks
 * until that thread ends. Loading builds the bus and hands each node to ProcessCanNode or
 * ProcessEthernetNode. Those build frames and call ProcessFrameOrPdu, which recurses through
 * nested PDUs and calls ProcessArSignal for each signal.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;

using DE.Velmerix.UniConf.Base.Basics;
using DE.Velmerix.UniConf.Base.Model;
using DE.Velmerix.UniConf.Base.Model.Functions;
using DE.Velmerix.UniConf.Base.Model.Protocols;
using DE.Velmerix.UniConf.Base.Model.Protocols.Autosar;

using DE.Velmerix.Library.AutosarImport.Data;
using System.Net;
using System.Net.Sockets;

using CanFrame = DE.Velmerix.UniConf.Base.Model.Protocols.Autosar.CanFrame;
using EthernetFrame = DE.Velmerix.UniConf.Base.Model.Protocols.Autosar.EthernetFrame;
using Pdu = DE.Velmerix.UniConf.Base.Model.Protocols.Autosar.Pdu;
using ArCanFrame = DE.Velmerix.Library.AutosarImport.Data.CanFrame;
using ArEthernetFrame = DE.Velmerix.Library.AutosarImport.Data.EthernetFrame;
using ArPdu = DE.Velmerix.Library.AutosarImport.Data.Pdu;
using ISignal = DE.Velmerix.Library.AutosarImport.Data.ISignal;

namespace DE.Velmerix.UniConf.Base.Storage.Implementation.SignalStorage
{
    /// <summary>
    /// Model objects are appended to the inherited MeasBusses and Devices lists, which this class
    /// never clears, so loading twice on one instance adds a second set.
    /// </summary>
    public sealed class AutosarStorage : AbstractSignalSource
    {
        private const string SourceType = "AUTOSAR SignalDB";

        /// <summary>
        /// Assigned in Loading from the file at Current and read only there, so it holds the system
        /// from the most recent load.
        /// </summary>
        private ArSystem arSystem;
        /// <summary>
        /// A fresh thread is created for every Load call, and Load polls its IsAlive flag.
        /// </summary>
        private Thread loader;

        // A thread's exception does not bubble up to the calling thread.
        private bool loadError;

        internal AutosarStorage() => SourceTypeString = SourceType;

        /// <summary>
        /// Resolves and probes the path. Location takes the resolved URI only when the file parses
        /// as an AUTOSAR system. Otherwise Current is null and a later Load returns false.
        /// </summary>
        internal AutosarStorage(string filePath) : this()
        {
            if (CanHandle(filePath))
            {
                Location = Current;
            }
        }

        /// <summary>
        /// Blocks the caller until the loader thread finishes. The result is false when the base
        /// class reports an abort, or when this method or Loading caught an exception.
        /// </summary>
        public override bool Load()
        {
            // Reset at the start so a failure from an earlier call does not leak into this result.
            this.loadError = false;

            try
            {
                if (Current == null)
                {
                    throw new ArgumentNullException(this.GetType().GetMethod("Load").GetParameters()[0].Name,
                                                    Resources.ArgumentNullException);
                }

                // Start async load. Create a new thread for the loader on each start.
                ThreadStart threadStart = Loading;
                // The caller's culture and UI culture are copied to the loader, so
                // culture-dependent formatting inside the import matches the calling thread.
                this.loader = new Thread(threadStart)
                    {
                        CurrentCulture = CultureInfo.CurrentCulture,
                        CurrentUICulture = CultureInfo.CurrentUICulture,
                        Priority = ThreadPriority.AboveNormal
                    };
                this.loader.Start();

                // Wait until done.
                while (this.loader.IsAlive)
                {
                    // Polls every 100 ms rather than joining; the calling thread stays blocked for
                    // the whole load either way.
                    Thread.Sleep(100);
                }
            }
            catch (Exception e)
            {
                this.loadError = true;
                // Exceptions raised on this thread before or while starting the loader end up
                // here, for example when Current is null.
                LLog.Error("Autosar.Load()", e);
            }

            // Example: a clean load with no abort gives !false && !false, which is true; an
            // exception caught in Loading gives false.
            return !this.Aborted && !this.loadError;
        }

        public override bool UseDeviceInterface => false;

        /// <summary>
        /// Delegates path normalisation to the base class, which also fills Current. It then probes
        /// the file by fully parsing it with ArSystem.Load; that result is discarded, and Loading
        /// parses the file again.
        /// </summary>
        public override bool CanHandle(string filePath)
        {
            // base method sets also Current member.
            base.CanHandle(filePath);

            bool res = false;
            if (Current.IsFile)
            {
                try
                {
                    // Parse errors, I/O errors and denied access are swallowed so the method just
                    // answers false. Any other exception propagates to the caller.
                    res = ArSystem.Load(Current.LocalPath) != null;
                }
                catch (InvalidDataException)
                {
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }

            if (!res)
            {
                // Clearing Current makes a following Load fail instead of reading a rejected file.
                Current = null;
            }
            else
            {
                // Store the file path.
                SourcePath = Current.ToString();
            }
            return res;
        }

        /// <summary>
        /// Any exception, including an unsupported network type, stops the import at that point.
        /// Buses and devices already added stay in the lists.
        /// </summary>
        private void Loading()
        {
            try
            {
                // Initialize the version for the first time.
                Version = new VelmerixVersion((ushort)0x0100);

                this.arSystem = ArSystem.Load(Current.LocalPath);

                // At the moment we have only been tested with single-network files and take only the first one.
                INetwork arNetwork = this.arSystem.Networks[0];

                // Create the measure bus.
                IMeasureBus canBus;

                // CAN FD is inferred from the FD bitrate. Any value above -1, for example 2000000,
                // marks the bus as FD, while -1 means classic CAN.
                if (arNetwork is CanNetwork arCanNetwork)
                {
                    canBus = new MeasBusCan()
                    {
                        Name = arCanNetwork.Name,
                        Comment = arCanNetwork.Comment,
                        Bitrate = arCanNetwork.Bitrate,
                        BitrateFD = arCanNetwork.BitrateFD,
                        IsCanFD = arCanNetwork.BitrateFD > -1
                    };
                }
                else if (arNetwork is EthernetNetwork arEthNetwork)
                {
                    canBus = new MeasBusEthernet()
                    {
                        Name = arEthNetwork.Name,
                        Comment = arEthNetwork.Comment
                    };
                }
                else
                {
                    // Only CAN and Ethernet networks are handled. Any other type ends the import
                    // through the catch below and sets loadError.
                    throw new InvalidDataException($"{nameof(AutosarStorage)}.{nameof(this.Loading)}(): invalid bus type '{arNetwork.GetType().Name}'.");
                }
                // The bus is added before its nodes are processed, because each device stores
                // MeasBusses.Count - 1 as its bus index, which is the index of this bus.
                MeasBusses.Add(canBus);

                // Nodes that are neither CAN nor Ethernet are skipped without a message.
                foreach (INetworkNode arNetworkNode in arNetwork.NetworkNodes)
                {
                    if (arNetworkNode is CanNode arCanNode)
                    {
                        ProcessCanNode(arCanNode, canBus);
                    }
                    else if (arNetworkNode is EthernetNode arEthNode)
                    {
                        ProcessEthernetNode(arEthNode, canBus);
                    }
                }
            }
            catch (Exception e)
            {
                this.loadError = true;
                LLog.Error("Autosar.Loading()", e);
            }
        }

        /// <summary>
        /// Builds one CAN device per node and one model frame per CAN frame. The device is kept
        /// only if at least one signal was imported into it.
        /// </summary>
        private void ProcessCanNode(CanNode canDev, IMeasureBus mBus)
        {
            var mDev = new PduDeviceCan()
            {
                Name = canDev.Name,
                Comment = canDev.Comment ?? string.Empty,
                Source = this,
                DeviceBusIdx = MeasBusses.Count - 1
            };

            bool isFD = ((MeasBusCan)mBus).IsCanFD;

            foreach (IFrame arFrame in canDev.Frames)
            {
                if (arFrame is ArCanFrame arCanFrame)
                {
                    var mFrame = new CanFrame()
                    {
                        Name = arCanFrame.Name,
                        Comment = arCanFrame.Comment ?? string.Empty,
                        MessageId = arCanFrame.ID,
                        IsCanFd = isFD,
                        OwningDevice = mDev
                    };

                    // A frame carrying exactly one PDU gets special handling. A simple PDU with a
                    // standard CAN header is flattened: its signals go straight into the frame,
                    // and no PDU model object is created.
                    if (arCanFrame.MappedContainers.Count == 1
                        && arCanFrame.MappedContainers[0].Container is ArPdu soleCont)
                    {
                        if (soleCont.PduHeaderType == EPduHeaderType.StandardCAN
                            && soleCont.PduType == EPduType.Simple)
                        {
                            ProcessFrameOrPdu(mDev, soleCont, mFrame);
                        }
                        else if (soleCont.PduHeaderType == EPduHeaderType.StandardCAN
                            && soleCont.PduType == EPduType.Multiplexed_Static)
                        {

                            // Such a frame is dropped with an error, and none of its signals are
                            // imported.
                            LLog.Error($"Autosar: Static multiplexed PDU directly placed in CAN frame cannot be processed. Frame={mFrame.Name}.");
                        }
                        else
                        {
                            // Any other single PDU keeps the frame as its container, so
                            // ProcessFrameOrPdu creates the nested PDU object.
                            ProcessFrameOrPdu(mDev, arCanFrame, mFrame);
                        }
                    }
                    else
                    {
                        ProcessFrameOrPdu(mDev, arCanFrame, mFrame);
                    }

                }
            }
            if (mDev.Signals.Count > 0)
            {
                this.Devices.Add(mDev);
            }
        }

        /// <summary>
        /// Builds one Ethernet device per node. Frames are filtered by endpoint, and the device is
        /// kept only if it received signals.
        /// </summary>
        private void ProcessEthernetNode(EthernetNode ethNode, IMeasureBus mBus)
        {
            var mDev = new PduDeviceEthernet()
            {
                Name = ethNode.Name,
                Comment = ethNode.Comment ?? string.Empty,
                Source = this,
                DeviceBusIdx = MeasBusses.Count - 1
            };

            foreach (IFrame arFrame in ethNode.Frames)
            {
                if (arFrame is ArEthernetFrame arEthFrame)
                {
                    var mFrame = new EthernetFrame()
                    {
                        Name = arEthFrame.Name,
                        Comment = arEthFrame.Comment ?? string.Empty,
                        OwningDevice = mDev,
                    };

                    // A frame is imported only when it has at least one sending endpoint with a
                    // usable IPv4 address and at least one multicast target. Endpoints that fail
                    // these tests are left out of the model.
                    bool isOriginator = false;
                    bool isRecipient = false;

                    foreach(var oEndpt in arEthFrame.OrigEndpoints)
                    {
                        if(IsNodeIP(oEndpt.IpAddr))
                        {
                            mFrame.OrigEndpts.Add(new EthEndpoint()
                            {
                                IpAddr = oEndpt.IpAddr,
                                IpProtocol = (EIpProtocol)oEndpt.IpProtocol,
                                Port = oEndpt.Port
                            });
                            isOriginator = true;
                        }
                    }
                    foreach (var dEndpt in arEthFrame.TargEndpoints)
                    {
                        if(IsMulticastIP(dEndpt.IpAddr))
                        {
                            mFrame.TargEndpts.Add(new EthEndpoint()
                            {
                                IpAddr = dEndpt.IpAddr,
                                IpProtocol = (EIpProtocol)dEndpt.IpProtocol,
                                Port = dEndpt.Port
                            });
                            isRecipient = true;
                        }
                    }
                    // Frames that fail this test are dropped, even though their qualifying
                    // endpoints were already collected on mFrame.
                    if (isOriginator && isRecipient)
                    {
                        ProcessFrameOrPdu(mDev, arEthFrame, mFrame);
                    }
                }
            }
            if (mDev.Signals.Count > 0)
            {
                this.Devices.Add(mDev);
            }
        }

        private bool IsMulticastIP(string ipAddr)
        {
            bool isMulticast = false;
            if (IPAddress.TryParse(ipAddr, out IPAddress addr) && addr.AddressFamily == AddressFamily.InterNetwork)
            {
                byte firstOctet = addr.GetAddressBytes()[0];
                isMulticast = firstOctet >= 224 && firstOctet <= 239;
            }
            return isMulticast;
        }
        private bool IsNodeIP(string ipAddr)
        {
            bool isNode = false;
            if (IPAddress.TryParse(ipAddr, out IPAddress addr) && addr.AddressFamily == AddressFamily.InterNetwork)
            {
                byte[] bytes = addr.GetAddressBytes();
                isNode = bytes[0] + bytes[1] + bytes[2] + bytes[3] > 0;
            }
            return isNode;
        }



        /// <summary>
        /// Imports the plain signals of a frame or PDU into series, then its multiplexed signals.
        /// It then recurses into each nested PDU, using the new PDU model object as series, so the
        /// model's nesting follows the file.
        /// </summary>
        private void ProcessFrameOrPdu(IMeasureDevice mDev, IContainer arCont, IFrameOrPdu series)
        {
            // Import Signals.
            foreach (MappedSignal arMSig in arCont.MappedSignals)
            {
                if (arMSig.Signal.Bitcount > 64)
                {
                    LLog.Warn($"Autosar: Ignored signal '{arMSig.Name}' due to bit count: {arMSig.Signal.Bitcount}.");
                    continue;
                }
                ProcessArSignal(mDev, arMSig, arCont, series);
            }

            // Import multiplexed signals (currently only in PDU).
            if (arCont is ArPdu container
                && container.MultiplexedSignals.Count > 0
                && container.MultiplexorSignals.Count == 1)
            {
                // Multiplexing is handled only when a PDU has exactly one multiplexor signal. With
                // none or several, the multiplexed signals of that PDU are not imported at all.
                var arMSig = container.MultiplexorSignals[0];
                var muxSig = ProcessArSignal(mDev, arMSig, container, series);
                if (muxSig != null)
                {
                    // The flag stays unset when ProcessArSignal rejected the multiplexor, for
                    // example because it is an array signal.
                    muxSig.IsMultiplexor = true;
                }
                foreach (var mp in container.MultiplexedSignals)
                {
                    var mSig = ProcessArSignal(mDev, mp, container, series);
                    if (mSig == null)
                    {
                        continue;
                    }
                    mSig.IsMultiplexed = true;
                    if (mSig is PduSignal pduSig)
                    {
                        foreach (var rng in mp.MultiplexorValueRanges)
                        {
                            pduSig.MultiplexorRanges.Add(new Tuple<long, long>(rng.LowerBound, rng.UpperBound));
                        }

                        if (pduSig.MultiplexorRanges.Count == 0)
                        {
                            LLog.Error($"Autosar: Missing multiplexor ranges in signal '{pduSig.Name}', assuming 0.");
                        }
                        else
                        {
                            // Only the first range's lower bound is used. Ranges 3-5 and 8-8 give
                            // MultiplexerValue 3 plus a warning. A first range of -2 to 4 logs
                            // both warnings and ends with the value 0.
                            Tuple<long, long> rng = pduSig.MultiplexorRanges[0];
                            pduSig.MultiplexerValue = (uint)rng.Item1;
                            if (rng.Item1 != rng.Item2)
                            {
                                LLog.Warn($"Autosar: Multiplexor range '{rng.Item1}-{rng.Item2}' in signal '{pduSig.Name}' not supported, assuming first value.");
                            }
                            if (rng.Item1 < 0 || rng.Item2 < 0)
                            {
                                LLog.Warn($"Autosar: Negative multiplexor value in signal '{pduSig.Name}' not supported, assuming 0.");
                                pduSig.MultiplexerValue = 0;
                            }
                        }

                    }
                }
            }

            // Recursively parse all nested PDUs.
            foreach (MappedContainer mc in arCont.MappedContainers)
            {
                if (mc.Container is ArPdu arPdu)
                {
                    // Set for every nested PDU found; this class never resets it.
                    HasArPdus = true;
                    // Simple PDUs become SignalPdu; every other PDU type becomes a ContainerPdu.
                    var pdu = arPdu.PduType == EPduType.Simple
                                  ? (Pdu)new SignalPdu()
                                  : new ContainerPdu();
                    pdu.ContainedBy = series;
                    pdu.Name = arPdu.Name;
                    pdu.Comment = arPdu.Comment;
                    // Header types other than long or short, such as standard CAN, map to
                    // NoHeader.
                    pdu.HeaderType = arPdu.PduHeaderType == EPduHeaderType.LongHeader ? ePduHeaderType.LongHeader
                                     : arPdu.PduHeaderType == EPduHeaderType.ShortHeader ? ePduHeaderType.ShortHeader
                                     : ePduHeaderType.NoHeader;
                    pdu.HeaderId = arPdu.HeaderId;
                    pdu.Offset = arPdu.Offset;
                    pdu.PayloadLength = arPdu.Bytecount;
                    pdu.Secured = arPdu.Secured;

                    // The PDU is linked to its parent in both directions before recursing, so its
                    // own signals and children attach to it.
                    series.ContainedPdus.Add(pdu);

                    ProcessFrameOrPdu(mDev, arPdu, pdu);
                }
            }
        }

        /// <summary>
        /// Returns null for array signals, for signals placed directly in an Ethernet frame and for
        /// any other series type. Otherwise it creates the signal, registers it with the series and
        /// the device, and returns it.
        /// </summary>
        private CanSignal ProcessArSignal(IMeasureDevice mDev, MappedSignal arMSignal, IContainer arCont, ISeries series)
        {
            ISignal arSignal = arMSignal.Signal;

            if (arSignal.ArrayLength > 0)
            {
                // Disregard system signal arrays.
                return null;
            }

            CanSignal mSig;

            switch (series)
            {
                case EthernetFrame f:
                    LLog.Error($"Autosar: Signals directly placed in Ethernet frame cannot be processed. Frame={series.Name}.");
                    return null;

                case CanFrame f:
                    mSig = new CanSignal();
                    break;

                case Pdu f:
                    mSig = new PduSignal();
                    break;

                default:
                    return null;
            }

            mSig.Name = arMSignal.Name;
            mSig.Comment = arMSignal.Comment;
            mSig.ByteOrder = arMSignal.IsMotorola ? ByteOrder.MsbFirst : ByteOrder.LsbFirst;
            {
                uint ofs = arMSignal.Startbit;
                if (arMSignal.IsMotorola)
                {
                    // For Motorola byte order the bit index inside its byte is mirrored. Start bit
                    // 0 becomes 7, 7 becomes 0, and 12 (bit 4 of byte 1) becomes 11.
                    ofs = 7 + ofs - 2 * (ofs % 8);
                }
                mSig.DataOffset = ofs;
            }
            mSig.MeasureDevice = mDev;
            // Every signal is typed as unsigned, with the AUTOSAR bit count as its size; any
            // scaling is carried by Function.
            mSig.SignalType = new SignalType(SignalBaseType.Unsigned)
            {
                DataSize = arMSignal.Signal.Bitcount
            };
            mSig.AddSeries(series);
            series.AddSignal(mSig);
            mDev.AddSignal(mSig);


            // Set conversion functions.
            if (arSignal.HasLinearEncodings)
            {
                // Only the first linear encoding is used. If the flag is set but the list is
                // empty, Function stays unassigned.
                int nEncs = arSignal.Conversion.LinearEncodingManager.Encodings.Count;
                if (nEncs != 0)
                {
                    ILinearEncoding enc = arSignal.Conversion.LinearEncodingManager.Encodings[0];
                    mSig.Function = new FactorOffset() { Factor = enc.Factor, Offset = enc.Offset };
                }
            }
            else
            {
                // Without linear encodings the raw value passes through unchanged, with factor 1
                // and offset 0.
                mSig.Function = new FactorOffset() { Factor = 1.0d, Offset = 0.0d };
            }

            // Add textual encodings as text table.
            if (arSignal.HasTextualEncodings)
            {
                foreach (ITextualEncoding enc in arSignal.Conversion.TextualEncodingManager.Encodings)
                {
                    // Each textual encoding becomes a text table entry. It takes the double or the
                    // integer bounds depending on AreBoundsDouble.
                    mSig.TextTable.Items.Add(new Model.Functions.TextTable.TextTableItem
                    {
                        LwrBnd = enc.AreBoundsDouble
                                    ? enc.LowerBoundDouble
                                    : enc.LowerBound,
                        UprBnd = enc.AreBoundsDouble
                                    ? enc.UpperBoundDouble
                                    : enc.UpperBound,
                        Text = enc.Text
                    });
                }
            }

            return mSig;
        }
    }
}
