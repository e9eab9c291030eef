/*
 * Builds a logger's transport configuration for an FTP, SFTP or FTPS target, optionally
 * AES-protected, and writes it through a stream opened by a UCFS factory. The static constructor
 * loads factory assemblies and registers the content provider type once. For a protected
 * ISecureDevice, CanHandle fetches factory and provider and prepares AES support whose key
 * callback serves both provider and stream. The public WriteConfiguration completes and escapes
 * the target URI and opens the shared stream. The private overload then fills typed properties
 * from the logger, its target server and its hardware interface and writes them. Protected members
 * and virtual methods let derived classes reuse this state and flow.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using DE.Velmerix.Library.Ucfs;
using DE.Velmerix.Library.Ucfs.TCfg;
using DE.Velmerix.UniConf.Base.Basics;
using DE.Velmerix.UniConf.Base.Basics.Exceptions;
using DE.Velmerix.UniConf.Base.Helpers;
using DE.Velmerix.UniConf.Base.Interfaces;
using DE.Velmerix.UniConf.Base.Model;
using DE.Velmerix.UniConf.Base.Model.DataLogger;
using DE.Velmerix.UniConf.Base.Storage.Implementation.DataStorage;
using Parity = System.IO.Ports.Parity;

namespace DE.Velmerix.UniConf.Base.Storage.Implementation.LoggerConfig
{
    /// <summary>
    /// This class will create the transport configuration out of a loggers data.
    /// </summary>
    public class TransportCreator : ITransportCreator, IConfigCreator
    {
        // Maximum VIN length expected by UniCAN2/3 archive implementation
        protected const int MaxVinLength = 19;

        // Basic authentication type
        private const int ServerAuthenticationTypePassword = 0;
        private const int ServerAuthenticationTypeDss = 2;
        private const int ServerAuthenticationTypeRsa = 3;

        // Server type
        private const int ServerTypeFtp = 0;
        /// <summary>
        /// Codes written to ServerType by GetServerType.
        /// </summary>
        private const int ServerTypeSftp = 1;
        private const int ServerTypeFtps = 2;

        /// <summary>
        /// File name patterns for the factory assemblies the static constructor loads from this
        /// assembly's directory.
        /// </summary>
        private const string StfsPattern = "STFS*.dll";
        private const string TcfgPattern = "TCfg*.dll";

        /// <summary>
        /// Shared between CanHandle and WriteConfiguration; aesSupp is non-null only for a
        /// protected logger and then drives both the encrypted stream and the Encrypted flag.
        /// </summary>
        protected IDataLogger dataLogger;
        protected IUcfsFactory factory;
        private ITCfgContentProvider provider;
        protected IUcfsStream stream;
        private AesSupport aesSupp;

        /// <summary>
        /// Runs once before the first use of the type; a NotSupportedException from either load is
        /// swallowed so initialization completes and the content provider interface is still
        /// registered.
        /// </summary>
        static TransportCreator()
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

            registry.RegisterContentProvider(ITCfgContentProvider.InterfaceName, typeof(ITCfgContentProvider));
        }

        public VelmerixVersion ConfigVersion { get; set; }

        /// <summary>
        /// Determines if the whole configuration has to be updated immediately or if the configuration is only cached for the next update.
        /// </summary>
        public bool ImmediateUpdate { get; set; }

        /// <summary>
        /// Acceptance depends only on the factory for ResLoggerConfig.V0000 existing and returning
        /// an ITCfgContentProvider; an ArgumentException from the lookup yields false.
        /// </summary>
        public virtual bool CanHandle(IDataLogger dataLogger)
        {
            var fwVersion = dataLogger.Firmware;

            var tcfgVersion = ResLoggerConfig.V0000;

            factory = UcfsRegistry.Instance.GetFactory(tcfgVersion);
            if (factory != null)
            {
                try
                {
                    var isProtected = false;
                    AesCallbackDef callback = null;

                    // Reset on every call so AES state from a previously checked protected logger
                    // does not carry over to an unprotected one.
                    this.aesSupp = null;
                    var tmpDataLogger = dataLogger as ISecureDevice;
                    if (tmpDataLogger != null && tmpDataLogger.IsProtected)
                    {
                        isProtected = true;
                        // The key information comes from the device's strength and password; the
                        // same callback is passed to GetContentProvider with the protected flag
                        // set.
                        this.aesSupp = new AesSupport(tmpDataLogger.Strength, (string)tmpDataLogger.DevicePassword);
                        callback = new AesCallbackDef(aesSupp.GetKeyInfoCallback);
                    }

                    provider = factory.GetContentProvider(ResLoggerConfig.TransportConfig, isProtected, callback) as ITCfgContentProvider;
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
        public virtual void WriteConfiguration(string output)
        {
            // check whether a handler could be found.
            if (provider == null)
            {
                throw ExceptionRaiser.InvalidOperation(Resources.InvalidOperationExceptionCanHandle);
            }

            // check whether requested mode was set. If not: Append the correct mode.
            var modeQuery = ResLoggerConfig.Query + ResLoggerConfig.ModeWrite;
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

            var uri = new Uri(output, UriKind.RelativeOrAbsolute);
            if (aesSupp != null)
            {
                // A protected logger gets an encrypted stream with a new delegate over the same
                // AesSupport created in CanHandle.
                stream = this.factory.OpenStream(uri, true, new AesCallbackDef(aesSupp.GetKeyInfoCallback));
            }
            else
            {
                stream = this.factory.OpenStream(uri, false, null);
            }

            // If no stream is returned, nothing is written and no error is raised; otherwise the
            // stream is released in finally even when writing throws.
            if (stream != null)
            {
                try
                {
                    WriteConfiguration(this.dataLogger);
                }
                finally
                {
                    this.stream.Close();
                    this.stream.Dispose();
                }
            }
        }

        /// <summary>
        /// Determines the hardware settings from the given transport configuration.
        /// </summary>
        /// <param name="content">The configuration content to set the hardware settings.</param>
        /// <param name="config">The transport configuration with the hardware information.</param>
        private static void DetermineHardwareSettings(ITCfgConfiguration content, TransportConfiguration config)
        {
            // Interface codes: 12 for Wlan, 11 for Lan, 10 for RndisUsb; for a modem 1 on a serial
            // port, 6 on USB and 5 otherwise; 0 for anything else. The three network interfaces
            // write IPv4 data and Wlan additionally its SSID and security. Only the modem branch
            // writes PPP and SIM settings.
            if (config.HardwareInterface is Wlan)
            {
                content.HWInterface = 12;
                WriteIPv4Info(content, (NetworkDataInterface)config.HardwareInterface);
                WriteWlanInfo(content, (Wlan)config.HardwareInterface);
            }
            else if (config.HardwareInterface is Lan)
            {
                content.HWInterface = 11;
                WriteIPv4Info(content, (NetworkDataInterface)config.HardwareInterface);
            }
            else if (config.HardwareInterface is RndisUsb)
            {
                content.HWInterface = 10;
                WriteIPv4Info(content, (NetworkDataInterface)config.HardwareInterface);
            }
            else if (config.HardwareInterface is Modem)
            {
                var modem = (Modem)config.HardwareInterface;

                if (modem.Port is SerialPort)
                {
                    var port = (SerialPort)modem.Port;
                    content.HWInterface = 1;
                    // The baud rate is stored in hundreds with integer division, e.g. 115200
                    // becomes 1152.
                    content.Baudrate = (int)(port.Baudrate / 100);
                    content.SerialConfiguration = GetSerialConfiguration(port);
                }
                else if (modem.Port is UsbPort)
                {
                    content.HWInterface = 6;
                }
                else
                {
                    content.HWInterface = 5;
                }

                content.PppUser = modem.PppConnection.User;
                content.PppPassword = modem.PppConnection.Password;
                content.PppAuthentication = (int)modem.PppConnection.Authentication;
                content.PppType = (int)modem.PppConnection.ConnectionType;
                content.IdleDisconnect = (int)modem.PppConnection.ConnectionTimeout;

                content.ModemPin = modem.SimCardGprs.Pin;
                content.Apn = modem.SimCardGprs.AccessPointName;
                content.ForceModemUpdate = modem.ForceRemoteChange;
                content.MinQuality = (int)modem.SimCardGprs.RequiredQuality;
                content.NWSelect = (int)modem.SimCardGprs.NetworkSelectionStrategy;

                // At most 32 preferred networks are written.
                var i = 0;
                foreach (var network in modem.SimCardGprs.PreferredNetworks)
                {
                    content.SetPreferredNetwork(i++, (int)network.Mcc, (int)network.Mnc);

                    if (i == 32)
                    {
                        break;
                    }
                }
            }
            else
            {
                content.HWInterface = 0;
            }
        }

        /// <summary>
        /// Writes the SSID with the active-probe flag, then the security mode with the key bytes
        /// produced by GetMappedBin.
        /// </summary>
        private static void WriteWlanInfo(ITCfgConfiguration content, Wlan intf)
        {
            content.SetWlanSsid(intf.Ssid, intf.ActiveProbe);

            byte[] key;
            intf.Key.GetMappedBin(out key);

            content.SetWlanSec((int)intf.WlanSecurity, key);
        }

        /// <summary>
        /// Addresses left unset stay as four zero bytes. When the interface acts as DHCP server,
        /// only the single-client flag is taken and both client flags stay false. As a client, the
        /// addresses are copied when DHCP is off or a fallback is used. E.g. Dhcp true with
        /// UseFallback false sends zeros, while UseFallback true sends the configured addresses.
        /// </summary>
        private static void WriteIPv4Info(ITCfgConfiguration content, NetworkDataInterface intf)
        {
            var useDhcp = intf.DhcpSrv;
            var dhcp = false;
            var useFb = false;
            var single = false;

            var ipv4Addr = new byte[4];
            var ipv4Mask = new byte[4];
            var ipv4DefGw = new byte[4];
            var ipv4Dns1 = new byte[4];
            var ipv4Dns2 = new byte[4];

            if (useDhcp)
            {
                single = intf.Ipv4Srv.SingleClient;
            }
            else
            {
                dhcp = intf.Ipv4.Dhcp;
                useFb = intf.Ipv4.UseFallback;

                if (!dhcp | useFb)
                {
                    ipv4Addr = intf.Ipv4.IpAddr.GetAddressBytes();
                    ipv4Mask = intf.Ipv4.IpMask.GetAddressBytes();
                    ipv4DefGw = intf.Ipv4.DefGW.GetAddressBytes();
                    ipv4Dns1 = intf.Ipv4.Dns1.GetAddressBytes();
                    ipv4Dns2 = intf.Ipv4.Dns2.GetAddressBytes();
                }
            }

            content.SetIpv4AddressInfo(dhcp, useFb, useDhcp, single, ipv4Addr, ipv4Mask, ipv4DefGw, ipv4Dns1, ipv4Dns2);
        }

        /// <summary>
        /// Same packing as the data bits, parity and handshake mask elsewhere: 9 data bits set
        /// 0x4000, Even parity 0x8000, Odd parity 0xC000, hardware handshake 0x0001; e.g. 9 data
        /// bits with no parity and no handshake give 0x4000.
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
        /// Throws for a null server but returns the password type for every non-null server.
        /// </summary>
        private static int GetAuthenticationType(IStorageServer server)
        {
            if (server == null)
            {
                throw ExceptionRaiser.ArgumentNull(MethodInfo.GetCurrentMethod());
            }

            // for the moment stick with password authentication by now
            var authType = ServerAuthenticationTypePassword;

            return authType;
        }

        /// <summary>
        /// SftpStorage maps to 1, FtpsServer to 2, and any other server, including null, to the FTP
        /// value 0.
        /// </summary>
        protected static int GetServerType(IStorageServer server)
        {
            var serverType = ServerTypeFtp;

            if (server is SftpStorage)
            {
                serverType = ServerTypeSftp;
            }
            else if (server is FtpsServer)
            {
                serverType = ServerTypeFtps;
            }

            return serverType;
        }

        /// <summary>
        /// Takes the logger's own Transport, or the project's active one when that is null; here
        /// any transport type is accepted.
        /// </summary>
        private void WriteConfiguration(IDataLogger dataLogger)
        {
            if (dataLogger == null)
            {
                throw ExceptionRaiser.ArgumentNull(MethodInfo.GetCurrentMethod());
            }

            var transportConfig = (dataLogger?.Transport ?? dataLogger?.Project?.ActiveTransportConfiguration);

            if (transportConfig == null)
            {
                throw ExceptionRaiser.InvalidOperation(Resources.InvalidOperationExceptionConfiguration);
            }

            var content = provider.CreateConfiguration();

            // Encrypted mirrors whether CanHandle prepared AES support; the device type is 3 for a
            // UniCan3Logger and 0 for all other loggers.
            content.Encrypted = aesSupp != null;
            content.DeviceType = dataLogger is UniCan3Logger ? 3 : 0;
            content.Description = transportConfig.Comment;
            content.Uuid = transportConfig.Uuid.ToString();
            content.SerialNumber = dataLogger.SerNo;
            // The VIN is cut to at most 19 UTF-8 bytes.
            content.Vin = LimitByteLength(dataLogger.Vin, MaxVinLength);
            content.TransmissionOnStart = transportConfig.StartUpTime != 0;
            content.PeriodicalTransmission = transportConfig.Period != 0;
            content.TransmissionOnK15Off = transportConfig.Klemme15End != 0;
            content.TransmissionOnNetAvailable = transportConfig.NetAvailable;
            content.TransmissionOnGroupFilled = transportConfig.GroupFilled;

            content.TransmissionRate = (int)transportConfig.Period;

            // Period takes precedence over StartUpTime when choosing MaxTransmissions. E.g. Period
            // 0 with StartUpTime 30 writes DurationStartUp, and both 0 write 0.
            if (transportConfig.Period > 0)
            {
                content.MaxTransmissions = (int)transportConfig.DurationPeriod;
            }
            else if (transportConfig.StartUpTime > 0)
            {
                content.MaxTransmissions = (int)transportConfig.DurationStartUp;
            }
            else
            {
                content.MaxTransmissions = 0;
            }

            content.HoldTime = (int)transportConfig.Klemme15End;
            content.MaxFinalDuration = (int)transportConfig.DurationEnd;
            content.MaxFileSize = (int)transportConfig.FileSize;
            // Only the path part of the target URI becomes the base path; host and port are
            // written separately below.
            content.BasePath = transportConfig.Target.Location.AbsolutePath;

            content.WaitFastTransmission = (int)(transportConfig.FastRetryTime);
            content.WaitSlowTransmission = (int)(transportConfig.SlowRetryTime);
            content.FastRetries = (int)(transportConfig.FastRetryCount);
            content.SlowRetries = (int)(transportConfig.SlowRetryCount);

            // if the target server is configured to be dynamically resolved, use its original DNS name
            if (transportConfig.Target.DynamicResolve)
            {
                content.FtpServer = transportConfig.Target.Location.DnsSafeHost;
            }
            else
            {
                content.FtpServer = transportConfig.Target.Address.ToString();
            }

            content.FtpPort = (int)(transportConfig.Target.Port);
            content.FtpUser = transportConfig.Target.UserName;
            content.FtpPassword = (string)transportConfig.Target.Password;

            // Hardware settings and server type follow the server fields; all values are set on
            // content before WriteTo serializes it to the open stream.
            DetermineHardwareSettings(content, transportConfig);

            content.ServerType = GetServerType(transportConfig.Target);
            content.ServerAuthenticationType = GetAuthenticationType(transportConfig.Target);

            content.WriteTo(this.stream);
        }

        /// <summary>
        /// Shortens the string one character at a time from the end until its UTF-8 encoding fits
        /// in maxLength bytes. Example with 19: eighteen ASCII characters followed by 'ä' take 20
        /// bytes, so the last character is dropped and the 18-character prefix is returned. Null or
        /// empty input returns an empty string.
        /// </summary>
        protected static string LimitByteLength(string input, int maxLength)
        {
            if (!string.IsNullOrEmpty(input))
            {
                for (int i = input.Length; i > 0; i--)
                {
                    var result = input.Substring(0, i);
                    if (Encoding.UTF8.GetByteCount(result) <= maxLength)
                    {
                        return result;
                    }
                }
            }

            return string.Empty;
        }
    }
}
