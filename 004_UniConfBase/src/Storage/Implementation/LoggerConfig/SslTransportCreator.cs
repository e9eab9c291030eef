/*
 * Builds a logger's SSL transport configuration as key-value entries and writes it through a
 * stream opened by a UCFS factory. The static constructor loads factory assemblies and registers
 * the generic content provider type once. CanHandle must then succeed for a logger, because it
 * stores the factory, provider and logger that WriteConfiguration(string) relies on. The public
 * WriteConfiguration completes and escapes the target URI and opens the shared stream. The private
 * overload then fills the configuration from the logger's SSL transport settings and hardware
 * interface and writes it, and the stream is closed and disposed after each write.
 */
using System;
using System.IO;
using System.Reflection;
using DE.Velmerix.Library.Ucfs;
using DE.Velmerix.Library.Ucfs.TCfgGeneric;
using DE.Velmerix.UniConf.Base.Basics;
using DE.Velmerix.UniConf.Base.Basics.Exceptions;
using DE.Velmerix.UniConf.Base.Helpers;
using DE.Velmerix.UniConf.Base.Interfaces;
using DE.Velmerix.UniConf.Base.Model;
using DE.Velmerix.UniConf.Base.Model.DataLogger;
using Parity = System.IO.Ports.Parity;

namespace DE.Velmerix.UniConf.Base.Storage.Implementation.LoggerConfig
{
    /// <summary>
    /// This class will create the transport configuration out of a loggers data.
    /// </summary>
    public class SslTransportCreator : ITransportCreator, IConfigCreator
    {
        /// <summary>
        /// Keys under which values are stored in the generic configuration content;
        /// WriteConfiguration and DetermineHardwareSettings pass them to content.Set.
        /// </summary>
        private const string CfgUuid = "UUID";
        private const string CfgUpdateImmediate = "Immediate Update";

        private const string CfgDataEncoded = "EncodedData";
        private const string CfgSerNo = "SerNo";
        private const string CfgDescription = "Description";
        private const string CfgVin = "VIN";

        private const string CfgTransmitPeriodic = "Periodic Transmission";
        private const string CfgTransmitOnStart = "Transmit On Start";
        private const string CfgTransmitOnK15Off = "Transmit on K15 off";
        private const string CfgTransmitOnNet = "Transmit on net available";
        private const string CfgTransmitOnGroupFull = "Transmit on full group";
        private const string CfgTrasnimtPeriodicInhibit = "Inhibit periodic transmission";
        private const string CfgTransmitOnK15OffInhibit = "Inhibit transmission after K15 off";

        private const string CfgTransmitRaster = "Transmission raster";
        private const string CfgTransmitMaxTime = "max transmission time";
        private const string CfgTransmitHoldTime = "transmission hold time";
        private const string CfgTransmitHoldTimeMax = "max transmission hold time";

        private const string CfgTransmitSizeMax = "max transmission size";

        private const string CfgWaitFastRequest = "fast request wait";
        private const string CfgWaitSlowRequest = "slow request wait";
        private const string CfgRepeatCountFast = "fast repeat count";
        private const string CfgRepeatCountSlow = "slow repeat count";

        private const string CfgHttpsUrl = "HTTPS url";
        private const string CfgHttpsIpv4 = "HTTPS IPv4";
        private const string CfgHttpsPort = "HTTPS port";

        private const string CfgHttpUrl = "HTTP url";
        private const string CfgHttpIpv4 = "HTTP IPv4";
        private const string CfgHttpPort = "HTTP port";

        private const string CfgNetworkInterface = "network interface";
        private const string CfgPppUser = "PPP user";
        private const string CfgPppPassword = "PPP password";
        private const string CfgPppAuthentication = "PPP authentication";
        private const string CfgPppType = "PPP type";
        private const string CfgPppIdleDisconnect = "PPP idle disconnect count";
        private const string CfgApn = "apn";

        private const string CfgQualityMin = "required quality";
        private const string CfgNetworkSelect = "network select";
        private const string CfgNetwortPreferred = "prefered network";
        private const string CfgModemPin = "Modem PIN";

        private const string CfgBaudRate = "baud rate";
        private const string CfgSerialConfig = "serial config";

        private const string CfgDeviceType = "device type";
        private const string CfgEncryptionSsl = "encryption SSL";

        /// <summary>
        /// Written under the device type key in every configuration this class produces.
        /// </summary>
        private const int DeviceType = 1;

        /// <summary>
        /// File name patterns for the factory assemblies the static constructor loads from this
        /// assembly's directory; TcfgFactoryVersion is the key CanHandle uses to fetch the factory.
        /// </summary>
        private const string StfsPattern = "STFS*.dll";
        private const string TcfgPattern = "TCfg*.dll";
        private const string TcfgFactoryVersion = "V0SSL";

        /// <summary>
        /// Set by CanHandle and read by WriteConfiguration; stream holds the output only for the
        /// duration of one public WriteConfiguration call.
        /// </summary>
        private IDataLogger dataLogger;
        private IUcfsFactory factory;
        private ITCfgGenericContentProvider provider;
        private IUcfsStream stream;

        /// <summary>
        /// Runs once before the first use of the type. A NotSupportedException from either load is
        /// swallowed so type initialization still completes, and the content provider interface is
        /// registered afterwards in every case.
        /// </summary>
        static SslTransportCreator()
        {
            UcfsRegistry registry = UcfsRegistry.Instance;
            var assembly = Assembly.GetExecutingAssembly();
            var assemblyPath = Path.GetDirectoryName(assembly.Location);

            try
            {
                UcfsRegistry.LoadFactories(assemblyPath, StfsPattern);
            }
            catch (NotSupportedException)
            {
            }

            try
            {
                UcfsRegistry.LoadFactories(assemblyPath, TcfgPattern);
            }
            catch (NotSupportedException)
            {
            }

            registry.RegisterContentProvider(ITCfgGenericContentProvider.InterfaceName, typeof(ITCfgGenericContentProvider));
        }

        public VelmerixVersion ConfigVersion { get; set; }

        /// <summary>
        /// Determines if the whole configuration has to be updated immediately or if the configuration is only cached for the next update.
        /// </summary>
        public bool ImmediateUpdate { get; set; }

        /// <summary>
        /// Accepts only loggers whose FormatVersion is exactly 1.1, so 1.2 or 2.1 return false
        /// before any factory lookup. A missing factory, an ArgumentException from
        /// GetContentProvider or a provider of another type all leave provider null and give false.
        /// The logger is stored only when GetContentProvider returns without throwing.
        /// </summary>
        public bool CanHandle(IDataLogger dataLogger)
        {
            var fwVersion = dataLogger.FormatVersion;

            if (fwVersion.Major != 1 || fwVersion.Minor != 1)
            {
                return false;
            }

            factory = UcfsRegistry.Instance.GetFactory(TcfgFactoryVersion);
            if (factory != null)
            {
                try
                {
                    provider = factory.GetContentProvider(ResLoggerConfig.TransportConfig) as ITCfgGenericContentProvider;
                    this.dataLogger = dataLogger;
                }
                catch (ArgumentException)
                {
                    provider = null;
                }
            }
            else
            {
                provider = null;
            }

            return provider != null;
        }

        /// <summary>
        /// Writes the transport configuration of a logger. The given logger stream will be updated on disk.
        /// </summary>
        /// <param name="output">The logger file stream.</param>
        public void WriteConfiguration(string output)
        {
            // check whether a handler could be found.
            if (provider == null)
            {
                // Reached when CanHandle was never called or returned false.
                throw ExceptionRaiser.InvalidOperation(Resources.InvalidOperationExceptionCanHandle);
            }

            // check whether requested mode was set. If not: Append the correct mode.
            var modeQuery = ResLoggerConfig.Query + ResLoggerConfig.ModeWrite;
            // Contains is a plain substring test, so a query or fragment already present anywhere
            // in the string suppresses the append; the query is appended before the fragment.
            if (!output.Contains(modeQuery))
            {
                output += modeQuery;
            }

            // check whether fragment was set. If not: Append the correct fragment.
            var modeFragment = ResLoggerConfig.Fragment + ResLoggerConfig.TransportConfig;
            if (!output.Contains(modeFragment))
            {
                output += modeFragment;
            }

            // Escape input url:
            output = Uri.EscapeUriString(output);

            // Escaping runs after the query and fragment are appended, so they are part of the
            // escaped string; RelativeOrAbsolute accepts both relative and absolute forms.
            var uri = new Uri(output, UriKind.RelativeOrAbsolute);
            // Opened without protection and without a key callback; the private overload writes
            // into this field.
            stream = factory.OpenStream(uri, false, null);

            // If the factory returns no stream, the method returns without writing anything and
            // without error.
            if (stream != null)
            {
                try
                {
                    WriteConfiguration(dataLogger);
                }
                finally
                {
                    // Runs even when writing throws, so the stream is released on failure too.
                    stream.Close();
                    stream.Dispose();
                }
            }
        }

        /// <summary>
        /// Determines the hardware settings from the given transport configuration.
        /// </summary>
        /// <param name="content">The configuration content to set the hardware settings.</param>
        /// <param name="config">The transport configuration with the hardware information.</param>
        private static void DetermineHardwareSettings(ITCfgGenericConfiguration content, TransportConfiguration config)
        {
            // Chooses the code written under the network interface key: 12 for Wlan, 1 for a modem
            // on a serial port, 6 for a modem on a USB port, 5 for a modem on any other port, and
            // 0 for anything else. Only the modem branch writes PPP, SIM and network settings.
            if (config.HardwareInterface is Wlan)
            {
                content.Set(CfgNetworkInterface, 12);
            }
            else if (config.HardwareInterface is Modem)
            {
                var modem = config.HardwareInterface as Modem;

                if (modem.Port is SerialPort)
                {
                    var port = modem.Port as SerialPort;
                    content.Set(CfgNetworkInterface, 1);
                    // The baud rate is stored in hundreds with integer division, e.g. 115200
                    // becomes 1152 and 9600 becomes 96.
                    content.Set(CfgBaudRate, (int)(port.Baudrate / 100));
                    content.Set(CfgSerialConfig, GetSerialConfiguration(port));
                }
                else if (modem.Port is UsbPort)
                {
                    content.Set(CfgNetworkInterface, 6);
                }
                else
                {
                    content.Set(CfgNetworkInterface, 5);
                }

                content.Set(CfgPppUser, modem.PppConnection.User);
                content.Set(CfgPppPassword, modem.PppConnection.Password);
                content.Set(CfgPppAuthentication, (int)modem.PppConnection.Authentication);
                content.Set(CfgPppType, (int)modem.PppConnection.ConnectionType);
                content.Set(CfgPppIdleDisconnect, (int)modem.PppConnection.ConnectionTimeout);

                content.Set(CfgModemPin, modem.SimCardGprs.Pin);
                content.Set(CfgApn, modem.SimCardGprs.AccessPointName);
                content.Set(CfgQualityMin, modem.SimCardGprs.RequiredQuality);
                content.Set(CfgNetworkSelect, (int)modem.SimCardGprs.NetworkSelectionStrategy);

                // populate the preferred network lists.
                var networks = new short[modem.SimCardGprs.PreferredNetworks.Count][];
                // Each preferred network becomes a two-element row of Mcc then Mnc, in enumeration
                // order; there is no cap on the count, and an empty list yields an empty array.
                var i = 0;
                foreach (var network in modem.SimCardGprs.PreferredNetworks)
                {
                    networks[i] = new short[2];
                    networks[i][0] = (short)network.Mcc;
                    networks[i][1] = (short)network.Mnc;
                    i++;
                }

                content.Set(CfgNetwortPreferred, networks);
            }
            else
            {
                content.Set(CfgNetworkInterface, 0);
            }
        }

        /// <summary>
        /// Packs data bits, parity and handshake into one bit mask. Data bits 7 and 8 add nothing
        /// and 9 sets 0x4000; Even parity sets 0x8000, Odd sets 0x8000 and 0x4000, and other
        /// parities add nothing; hardware handshake sets 0x0001. Example: 8 data bits, even parity
        /// and hardware handshake give 0x8001.
        /// </summary>
        private static int GetSerialConfiguration(SerialPort port)
        {
            var configuration = 0;

            // take care of data bits (7bit is default)
            if (port.DataBits == 8)
            {
                configuration |= 0;
            }
            else if (port.DataBits == 9)
            {
                configuration |= 0x4000;
            }

            // take care of parity
            if (port.Parity == Parity.None)
            {
                configuration |= 0;
            }
            else if (port.Parity == Parity.Even)
            {
                configuration |= 0x8000;
            }
            else if (port.Parity == Parity.Odd)
            {
                configuration |= 0x8000 | 0x4000;
            }

            // take care of handshake
            if (port.Handshake == SerialHandshaking.Hardware)
            {
                configuration |= 0x0001;
            }

            return configuration;
        }

        /// <summary>
        /// Fills a fresh configuration from the logger and writes it to the stream field, so it
        /// must run only while the public overload holds that stream open.
        /// </summary>
        private void WriteConfiguration(IDataLogger dataLogger)
        {
            if (dataLogger == null)
            {
                throw ExceptionRaiser.ArgumentNull(MethodInfo.GetCurrentMethod());
            }

            // The logger's own Transport takes precedence over the project's active transport
            // configuration. The chosen one must be an SslTransportConfiguration, otherwise the
            // cast yields null and InvalidOperation is thrown.
            var transportConfig = (dataLogger.Transport ?? dataLogger.Project.ActiveTransportConfiguration) as SslTransportConfiguration;
            if (transportConfig == null)
            {
                throw ExceptionRaiser.InvalidOperation(Resources.InvalidOperationExceptionConfiguration);
            }

            var content = provider.CreateConfiguration();

            content.Set(CfgDeviceType, DeviceType);
            content.Set(CfgUpdateImmediate, ImmediateUpdate);

            content.Set(CfgDescription, transportConfig.Comment);
            content.Set(CfgUuid, transportConfig.Uuid.ToByteArray());
            content.Set(CfgSerNo, dataLogger.SerNo);
            content.Set(CfgVin, dataLogger.Vin);

            // Each trigger flag is derived from its time, where a nonzero value enables the
            // trigger; e.g. Period 0 disables periodic transmission and writes a raster of 0.
            content.Set(CfgTransmitOnStart, transportConfig.StartUpTime != 0);
            content.Set(CfgTransmitPeriodic, transportConfig.Period != 0);
            content.Set(CfgTransmitOnK15Off, transportConfig.Klemme15End != 0);
            content.Set(CfgTransmitOnNet, transportConfig.NetAvailable);
            content.Set(CfgTransmitOnGroupFull, transportConfig.GroupFilled);

            // Durations and sizes are cast to int as they stand, without rescaling.
            content.Set(CfgTransmitRaster, (int)transportConfig.Period);
            content.Set(CfgTransmitMaxTime, (int)transportConfig.DurationPeriod);
            content.Set(CfgTransmitHoldTime, (int)transportConfig.Klemme15End);
            content.Set(CfgTransmitHoldTimeMax, (int)transportConfig.DurationEnd);

            content.Set(CfgTransmitSizeMax, (int)transportConfig.FileSize);

            content.Set(CfgWaitFastRequest, (int)transportConfig.FastRetryTime);
            content.Set(CfgWaitSlowRequest, (int)transportConfig.SlowRetryTime);
            content.Set(CfgRepeatCountFast, (int)transportConfig.FastRetryCount);
            content.Set(CfgRepeatCountSlow, (int)transportConfig.SlowRetryCount);

            IStorageServer validServer;
            byte[] serverIpBytes;

            // With a negotiation server, Target fills the HTTP entries, the negotiation server
            // fills the HTTPS entries, and the SSL encryption flag is true. Without one, Target
            // fills the HTTPS entries, the HTTP entries stay unset, and the flag is false.
            if (transportConfig.Negotiation != null)
            {
                validServer = transportConfig.Negotiation;

                // We are in negotiation mode. The target server is the HTTP server:
                serverIpBytes = transportConfig.Target.Address.GetAddressBytes();
                content.Set(CfgHttpIpv4, serverIpBytes);
                content.Set(CfgHttpUrl, transportConfig.Target.Location.Host);
                content.Set(CfgHttpPort, (int)transportConfig.Target.Port);
            }
            else
            {
                // Negotiation mode is off. The target server is used directly.
                validServer = transportConfig.Target;
            }

            // Target server could be HTTP or HTTPS server here:
            serverIpBytes = validServer.Address.GetAddressBytes();
            content.Set(CfgHttpsIpv4, serverIpBytes);
            content.Set(CfgHttpsUrl, validServer.Location.Host);
            content.Set(CfgHttpsPort, (int)validServer.Port);
            content.Set(CfgEncryptionSsl, transportConfig.Negotiation != null);

            // Interface settings are added last, right before the content is serialized to the
            // stream.
            DetermineHardwareSettings(content, transportConfig);

            content.WriteTo(stream);
        }
    }
}
