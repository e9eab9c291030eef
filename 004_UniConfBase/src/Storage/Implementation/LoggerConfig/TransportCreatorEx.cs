/*
 * Writes an extended transport configuration for UniCan3Logger devices whose transport settings
 * ask for WPA enterprise or extended options, and hands every other logger to the base
 * TransportCreator. CanHandle must run first: it picks the path and stores the logger, transport
 * configuration, content provider and optional AES support in fields. WriteConfiguration(String)
 * then builds the URI and opens the stream. PrepareConfig turns the transport settings into a
 * serialized, gzip-compressed TransportCfgEx document. The private overload stores that content
 * and a set of descriptive attributes in a configuration object from the provider and writes it to
 * the open stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using DE.Velmerix.Library.Ucfs;
using DE.Velmerix.Library.Ucfs.TCfgGeneric;
using DE.Velmerix.UniConf.Base.Helpers;
using DE.Velmerix.UniConf.Base.Interfaces;
using DE.Velmerix.UniConf.Base.Model;
using DE.Velmerix.UniConf.Base.Model.DataLogger;
using DE.Velmerix.UniConf.Base.Storage.Implementation.DataStorage;
using DE.Velmerix.UniConf.Base.Storage.Implementation.LoggerConfig.Parser;

namespace DE.Velmerix.UniConf.Base.Storage.Implementation.LoggerConfig
{
    /// <summary>
    /// Reuses members it does not declare and that come from TransportCreator: dataLogger, factory,
    /// stream and ImmediateUpdate.
    /// </summary>
    public class TransportCreatorEx : TransportCreator
    {
        /// <summary>
        /// Name of the single server entry. Every interface element points to its server by this
        /// same string, so the two must match.
        /// </summary>
        private const String DEFAULT_SERVER = "srv1";
        /// <summary>
        /// Written as the type of the Device element in PrepareConfig.
        /// </summary>
        private const UInt32 TCFG_U3_DEVICE_TYPE = 3;
        private const UInt32 TCFG_FORMAT_V0300 = 3;
        private const UInt32 TCFG_DATA_PLAIN = 0x00000000;
        private const UInt32 TCFG_DATA_ENCODED = 0x00000001;
        private const UInt32 TCFG_FORCE_UPDATE = 0x00000004;
        /// <summary>
        /// Attribute keys under which WriteConfiguration(IDataLogger) stores values in the
        /// provider's configuration object.
        /// </summary>
        private const String CfgAttrUuid = "UUID";
        private const String CfgUpdateImmediate = "Immediate Update";
        private const String CfgAttrEncodesData = "EncodedData";
        private const String CfgAttrSerNo = "SerNo";
        private const String CfgAttrDescription = "Description";
        private const String CfgAttrVin = "VIN";
        private const String CfgAttrTrPeriodical = "Periodic Transmission";
        private const String CfgAttrTrOnStart = "Transmit On Start";
        private const String CfgAttrTrOnK15Off = "Transmit on K15 off";
        private const String CfgAttrTrOnNetAvailable = "Transmit on net available";
        private const String CfgAttrTrOnGroupFull = "Transmit on full group";
        private const String CfgAttrTrInhibitPeriodical = "Inhibit periodic transmission";
        private const String CfgAttrTrInhibitK15Off = "Inhibit transmission after K15 off";
        private const String CfgAttrTrCompressed = "ContentCompressed";
        private const String CfgAttrVersion = "Version";
        private const String CfgAttrMinVersion = "MinVersion";
        private const String CfgAttrDeviceType = "Device Type";
        private const String CfgAttrCfgFormat = "CfgFormat";
        private const String CfgAttrContentLength = "ContentLength";
        private const String CfgAttrContentData = "ContentData";

        /// <summary>
        /// Transport configuration captured by CanHandle on the extended path. PrepareConfig reads
        /// every transport setting from it.
        /// </summary>
        private TransportConfiguration trCfg = null;
        /// <summary>
        /// Bytes produced by PrepareConfig, serialized and compressed if requested. Null before
        /// preparation and after a failed one.
        /// </summary>
        private byte[] content = null;
        /// <summary>
        /// Tells PrepareConfig whether to gzip the serialized data. It is also reported as the
        /// ContentCompressed attribute.
        /// </summary>
        private bool compressedContent = false;
        /// <summary>
        /// True only when CanHandle delegated to the base creator and the base accepted the logger.
        /// WriteConfiguration then forwards to the base.
        /// </summary>
        private bool useBase = false;
        /// <summary>
        /// Result of the most recent CanHandle call. WriteConfiguration refuses to write on the
        /// extended path while it is false.
        /// </summary>
        private bool canHandle = false;
        private ITCfgGenericContentProvider provider = null;
        /// <summary>
        /// Created only for protected devices. When present, the stream is opened encrypted and
        /// EncodedData is written as true.
        /// </summary>
        private AesSupport aesSupp = null;

        public TransportCreatorEx()
            : base()
        {
        }

        public bool CompressContent { get; set; }

        /// <summary>
        /// Routes non-UniCan3 loggers, and those without WPA-enterprise or extended transport
        /// settings, to the base creator. Otherwise it asks the registry factory for a
        /// TransportConfigEx content provider and reports whether one was obtained.
        /// </summary>
        public override bool CanHandle(IDataLogger myLogger)
        {
            // Cleared first so that a failed provider lookup on the extended path leaves
            // dataLogger null, which WriteConfiguration rejects.
            dataLogger = null;
            // The logger's own transport wins, and the project's active configuration is the
            // fallback. A null logger yields null here, is not a UniCan3Logger, and so goes to the
            // base path.
            var trCfg = myLogger?.Transport ?? myLogger?.Project?.ActiveTransportConfiguration;
            bool isU3 = myLogger is UniCan3Logger;
            bool extSupp = ((trCfg != null) &&
                            ((trCfg.IsWpaEntp) || (trCfg.IsExtendedCfg)));

            // If either the device type or the extended support is missing, the base creator's
            // format is used instead.
            if ((!isU3) || (!extSupp))
            {
                canHandle = base.CanHandle(myLogger);
                // useBase copies the base result, so a logger the base rejects ends with both
                // useBase and canHandle false.
                useBase = canHandle;
            }
            else
            {
                useBase = false;
                aesSupp = null;
                // Kept in the inherited factory field, because WriteConfiguration(String) later
                // opens the output stream through it.
                factory = UcfsRegistry.Instance.GetFactory(ResLoggerConfig.V0000);
                if (factory != null)
                {
                    try
                    {
                        bool isProtected = false;
                        AesCallbackDef keyInfoCb = null;

                        // Protected devices get AES support built from their strength and
                        // password. The same key-info callback goes to the provider now and to
                        // OpenStream later.
                        if (myLogger is ISecureDevice secureDev && secureDev.IsProtected)
                        {
                            isProtected = true;
                            aesSupp = new AesSupport(secureDev.Strength, (string)secureDev.DevicePassword);
                            keyInfoCb = aesSupp.GetKeyInfoCallback;
                        }
                        // The as cast gives null for a provider of another type, which makes
                        // canHandle false below.
                        provider =
                            factory.GetContentProvider(ResLoggerConfig.TransportConfigEx, isProtected, keyInfoCb) as
                                ITCfgGenericContentProvider;
                        // Logger and configuration are stored only after the provider call
                        // returns. An ArgumentException therefore leaves dataLogger null and trCfg
                        // as it was before.
                        dataLogger = myLogger;
                        this.trCfg = trCfg;
                    }
                    catch (System.ArgumentException)
                    {
                        provider = null;
                    }
                }
                else
                {
                    provider = null;
                }
                canHandle = provider != null;
            }

            return canHandle;
        }

        /// <summary>
        /// On the extended path it prepares the content and extends the output string into a
        /// write-mode TransportConfigEx URI. It then opens an encrypted or plain stream and writes
        /// through the private overload.
        /// </summary>
        public override void WriteConfiguration(String output)
        {
            if (useBase)
            {
                base.WriteConfiguration(output);
            }
            else
            {
                // Guards against a write without a successful extended CanHandle, or after a
                // provider lookup that threw.
                if ((!canHandle) || (dataLogger == null) || (trCfg == null))
                {
                    throw new InvalidDataException("TransportCreatorEx.WriteConfiguration(): no logger or no configuration given.");
                }

                content = null;
                // Content is always compressed on this path. PrepareConfig reads the flag and the
                // private overload reports it as ContentCompressed.
                compressedContent = true;
                // If preparation fails, no stream is opened and the call returns without writing
                // or throwing. The private overload runs PrepareConfig again after the stream is
                // open.
                if (PrepareConfig())
                {
                    // The write-mode query and then the TransportConfigEx fragment are appended
                    // unless already present. The query comes first, as a URI needs it before the
                    // fragment: an output with neither ends as output + query + fragment.
                    var mode = ResLoggerConfig.Query + ResLoggerConfig.ModeWrite;
                    if (!output.Contains(mode))
                    {
                        output += mode;
                    }

                    mode = ResLoggerConfig.Fragment + ResLoggerConfig.TransportConfigEx;
                    if (!output.Contains(mode))
                    {
                        output += mode;
                    }

                    // EscapeUriString escapes characters such as spaces but leaves reserved ones
                    // like ? and # as they are, so the appended query and fragment keep their
                    // meaning. RelativeOrAbsolute also accepts plain relative paths.
                    output = Uri.EscapeUriString(output);
                    Uri uri = new Uri(output, UriKind.RelativeOrAbsolute);
                    // The stream is opened encrypted exactly when CanHandle created AES support
                    // for a protected device.
                    if (aesSupp != null)
                    {
                        stream = factory.OpenStream(uri, true, aesSupp.GetKeyInfoCallback);
                    }
                    else
                    {
                        stream = factory.OpenStream(uri, false, null);
                    }
                    // A null stream makes the call end quietly without writing.
                    if (stream != null)
                    {
                        try
                        {
                            WriteConfiguration(dataLogger);
                        }
                        finally
                        {
                            // Closed in finally so the stream is released even when the write
                            // throws.
                            stream.Close();
                            stream.Dispose();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the TransportCfgEx object from trCfg and the stored logger, serializes it as
        /// UTF-8, and compresses it if requested, leaving the result in content. It returns false
        /// when the hardware interface is neither a network interface nor a modem, or when
        /// serialization or compression throws.
        /// </summary>
        private Boolean PrepareConfig()
        {
            String key = null;
            bool retCode = false;
            var transportCfg = new TransportCfgEx { ver = 1 };

            // Format "D" gives 32 hex digits in hyphenated 8-4-4-4-12 groups.
            transportCfg.guid = trCfg.Uuid.ToString("D");
            transportCfg.n = trCfg.Name;
            transportCfg.cm = trCfg.Comment;

            // These minFW strings pair with the MinVersion values 0x200 and 0x150 in
            // WriteConfiguration(IDataLogger), so change both together.
            transportCfg.Device = new DeviceElementType
            {
                minFW = trCfg.IsExtendedCfg ? "02.00" : "01.50",
                serial = dataLogger.SerNo,
                type = TCFG_U3_DEVICE_TYPE
            };

            transportCfg.Vcl = new VehicleElementType { vin = dataLogger.Vin };
            // size is FileSize divided by 4 in integer arithmetic, for example 4096 gives 1024 and
            // 4098 also gives 1024.
            transportCfg.FT = new FileTransferType
            {
                ftype = FileType.raw,
                size = trCfg.FileSize / 4,
                cpr = trCfg.CompressionType,
                sRC = trCfg.SlowRetryCount,
                sRT = trCfg.SlowRetryTime,
                fRC = trCfg.FastRetryCount,
                fRT = trCfg.FastRetryTime
            };

            // start trigger
            transportCfg.UTr = new List<TriggerElementType>();
            // Each trigger is added only for a positive setting, so with all three at zero the
            // list stays empty.
            if (trCfg.StartUpTime > 0)
            {
                transportCfg.UTr.Add(new TriggerElementType
                {
                    t = Trigger.Start,
                    del = (int)trCfg.StartUpTime,
                    dur = (int)trCfg.DurationStartUp,
                    nod = false,
                });
            }

            // period trigger
            if (trCfg.Period > 0)
            {
                transportCfg.UTr.Add(new TriggerElementType
                {
                    t = Trigger.Periodic,
                    per = (int)trCfg.Period,
                    dur = (int)trCfg.DurationPeriod,
                    nod = false,
                });
            }

            // end trigger
            if (trCfg.Klemme15End > 0)
            {
                // Only the end trigger carries the continue flag.
                transportCfg.UTr.Add(new TriggerElementType
                {
                    t = Trigger.End,
                    del = (int)trCfg.Klemme15End,
                    dur = (int)trCfg.DurationEnd,
                    con = trCfg.ContinueEnd,
                    nod = false,
                });
            }

            transportCfg.SrvL = new List<ServerType>();
            transportCfg.IntL = new List<InterfaceType>();

            // Three target kinds are tested in order: Medap server, Azure blob server, then any
            // other target. A null target adds no server entry.
            var medapServer = trCfg.Target as MedapServer;
            if (medapServer != null)
            {
                var lruSrv = new ServerType
                {
                    n = DEFAULT_SERVER,
                    fRC = trCfg.FastRetryCount,
                    fRT = trCfg.FastRetryTime,
                    sRC = trCfg.SlowRetryCount,
                    sRT = trCfg.SlowRetryTime,
                    host = medapServer.Host,
                    port = (int)medapServer.Port,
                    @base = medapServer.BasePath,
                    proto = ServerProtocolType.medap,
                    crc = true,
                    sLim = 1,
                    sLimSpecified = false,
                    srvCA = medapServer.RootCA,
                    checkCA = medapServer.CheckRootCA,
                    checkCert = medapServer.CheckCert,
                    checkLogin = medapServer.CheckLogin,
                };

                // Aux host, port and base path are copied only when the Medap server has an
                // auxiliary server.
                if (medapServer.HasAuxServer)
                {
                    lruSrv.auxhost = medapServer.AuxHost;
                    lruSrv.auxport = (int)medapServer.AuxPort;
                    lruSrv.auxbase = medapServer.AuxBasePath;
                }

                transportCfg.SrvL.Add(lruSrv);
            }
            else
            {
                // transport config azure server
                var azureBlobServer = trCfg.Target as AzureBlobServer;
                if (azureBlobServer != null)
                {
                    // Only the out value is used; the Boolean result of GetMappedText is ignored
                    // here.
                    azureBlobServer.Password.GetMappedText(out string azurePassword);
                    // Azure fields are mapped crosswise: host takes the UserName, user takes the
                    // Container, and the port is fixed at 443.
                    var lruSrv = new ServerType
                    {
                        n = DEFAULT_SERVER,
                        fRC = trCfg.FastRetryCount,
                        fRT = trCfg.FastRetryTime,
                        sRC = trCfg.SlowRetryCount,
                        sRT = trCfg.SlowRetryTime,
                        host = azureBlobServer.UserName,
                        port = 443,
                        @base = azureBlobServer.BasePath,
                        user = azureBlobServer.Container,
                        pass = azurePassword,
                        proto = ServerProtocolType.azureblob,
                        api = azureBlobServer.Api,
                        crc = true, sLim = 1,
                        sLimSpecified = false,
                        srvCA = String.Empty
                    };
                    transportCfg.SrvL.Add(lruSrv);
                }

                // transport config server
                else
                {
                    var server = trCfg.Target;
                    if (server != null)
                    {
                        server.Password.GetMappedText(out string passWord);

                        // host is the DNS-safe host of Location when DynamicResolve is set,
                        // otherwise the address. The protocol comes from GetServerType: 1 gives
                        // sftp, 2 gives ftps, and any other value gives ftp.
                        var lruSrv = new ServerType
                        {
                            n = DEFAULT_SERVER,
                            fRC = trCfg.FastRetryCount,
                            fRT = trCfg.FastRetryTime,
                            sRC = trCfg.SlowRetryCount,
                            sRT = trCfg.SlowRetryTime,
                            port = (int)server.Port,
                            host = server.DynamicResolve ? server.Location.DnsSafeHost : server.Address.ToString(),
                            proto = TransportCreator.GetServerType(server) == 1 ?
                                ServerProtocolType.sftp :
                                TransportCreator.GetServerType(server) == 2 ?
                                    ServerProtocolType.ftps : ServerProtocolType.ftp,
                            @base = server.Location.AbsolutePath,
                            crc = true,
                            sLim = 1,
                            sLimSpecified = false,
                            srvCA = String.Empty
                        };

                        // Credentials go into the entry only when UseUserPass is set. Otherwise
                        // user and pass keep their defaults, even though the password was mapped
                        // above.
                        if (trCfg.UseUserPass)
                        {
                            lruSrv.user = server.UserName;
                            lruSrv.pass = passWord;
                        }

                        lruSrv.devCerts = trCfg.UseDeviceCerts;

                        // FTPS targets add TLS mode and verification flags. checkCert follows
                        // whether device certificates are used.
                        if (server is FtpsServer ftpsServer)
                        {
                            lruSrv.explicitTLS = ftpsServer.ExplicitTLS;
                            lruSrv.checkCA = ftpsServer.VerifyServerCert;
                            lruSrv.checkURI = ftpsServer.VerifyServerUri;
                            lruSrv.checkCert = trCfg.UseDeviceCerts;
                            // The root certificate is embedded only when device certificates are
                            // off, server verification is on and the certificate has bytes.
                            // InsertLineBreaks breaks the Base64 text every 76 characters.
                            if ((!trCfg.UseDeviceCerts) && (ftpsServer.VerifyServerCert))
                            {
                                var rawData = ftpsServer.RootCertificate;
                                if ((rawData != null) && (rawData.Length > 0))
                                {
                                    var srvCa = new CertElementType
                                    {
                                        n = ftpsServer.RootCertificateInfo,
                                        priv = false,
                                        pub = true,
                                        Value = Convert.ToBase64String(ftpsServer.RootCertificate, Base64FormattingOptions.InsertLineBreaks)
                                    };

                                    // The certificate list is created on first use, so an entry
                                    // without an embedded CA keeps CertL unset.
                                    lruSrv.CertL ??= new List<CertElementType>();
                                    lruSrv.CertL.Add(srvCa);
                                }
                            }
                        }

                        transportCfg.SrvL.Add(lruSrv);
                    }
                }
            }

            // mqtt server configuration
            var mqttBroker = trCfg.MqttBrokerInfo;
            // The MQTT element is written only when broker info exists, and its protocol is always
            // "mqtts".
            if (mqttBroker != null)
            {
                transportCfg.Mqtt = new MqttServerType
                {
                    host = mqttBroker.Host,
                    port = mqttBroker.Port,
                    perm = mqttBroker.PermanentConn,
                    proto = "mqtts",
                    hbeat = mqttBroker.HBeat,
                    Scfg = new MqttScfgType
                    {
                        tp = mqttBroker.StatusTopic,
                        pr = mqttBroker.StatusPeriod,
                    }
                };

                if ((mqttBroker.CredType == eCredTypes.USERPASS) ||
                    (mqttBroker.CredType == eCredTypes.BOTH))
                {
                    // The ?? binds tighter than the conditional operator. A null Password or a
                    // false mapping result gives an empty string; otherwise the mapped key is
                    // used.
                    transportCfg.Mqtt.Login = new MqttLoginType
                    {
                        user = mqttBroker.Username,
                        pass = mqttBroker.Password?.GetMappedText(out key) ?? false ? key : string.Empty
                    };
                }

                // BOTH gives both a login and a certs element. The certs element turns on every
                // certificate check.
                if ((mqttBroker.CredType == eCredTypes.CERTIFICATE) ||
                    (mqttBroker.CredType == eCredTypes.BOTH))
                {
                    transportCfg.Mqtt.Certs = new MqttCertsType
                    {
                        deviceCert = true, checkCert = true, checkCA = true, checkURI = true
                    };
                }
            }

            // interface configuration
            InterfaceType ifaceCfg = null;
            // Network interfaces, modems and anything else are handled separately. The last case
            // marks preparation as failed.
            if (trCfg.HardwareInterface is NetworkDataInterface netIface)
            {
                switch (netIface)
                {
                    case Wlan wlIface:
                        {
                            ifaceCfg = new InterfaceType
                            {
                                type = InterfaceTypeType.Wlan,
                                ssid = wlIface.Ssid,
                                probe = wlIface.ActiveProbe,
                                probeSpecified = true,
                                server = DEFAULT_SERVER,
                                sec = TransportCfgExAdaptor.GetInterfaceSecurityType(wlIface.WlanSecurity),
                            };

                            // Only TKIP/AES write a key, and only EAP-TLS/PEAP write EAP data.
                            // Every other security type leaves both unset.
                            switch (ifaceCfg.sec)
                            {
                                case InterfaceSecurityType.TKIP:
                                case InterfaceSecurityType.AES:
                                    {
                                        wlIface.Key.GetMappedText(out key);
                                        ifaceCfg.Key = new InterfaceKeyType { key = key };
                                        break;
                                    }

                                case InterfaceSecurityType.EAP_TLS:
                                case InterfaceSecurityType.EAP_PEAP:
                                    {
                                        // Splits the single NetAuthent setting into the EAP tunnel
                                        // type and the inner authentication type.
                                        TransportCfgExAdaptor.GetEapTunAuthType(wlIface.NetAuthent,
                                            out EapTunnelType tunType, out EapAuthType authType);

                                        wlIface.EapPassword.GetMappedText(out string password);

                                        ifaceCfg.Eap = new InterfaceEapType
                                        {
                                            anon = wlIface.EapAnonUser,
                                            user = wlIface.EapUser,
                                            pass = password,
                                            tun = tunType,
                                            auth = authType
                                        };
                                        break;
                                    }

                                // either no network method or unknown setting, leave configuration as was set.
                                default:
                                    {
                                        break;
                                    }
                            }

                            break;
                        }

                    // Wired and RNDIS interfaces carry no security and no credentials.
                    case Lan _:
                        {
                            ifaceCfg = new InterfaceType
                            {
                                type = InterfaceTypeType.Enet,
                                server = DEFAULT_SERVER,
                                sec = InterfaceSecurityType.None
                            };

                            break;
                        }

                    case RndisUsb _:
                        {
                            ifaceCfg = new InterfaceType()
                            {
                                type = InterfaceTypeType.Rndis,
                                server = DEFAULT_SERVER,
                                sec = InterfaceSecurityType.None
                            };
                            break;
                        }

                    // Any other network subtype produces no interface element, but preparation
                    // does not fail.
                    default:
                        ifaceCfg = null;
                        break;
                }

                // DHCP server settings take priority. Client IPv4 settings are used only when the
                // interface is not a DHCP server or has no server settings.
                if (ifaceCfg != null)
                {
                    // aggregate Ipv4/Ipv4Srv settings to respective interface
                    if ((netIface.DhcpSrv) && (netIface.Ipv4Srv != null))
                    {
                        var iface = new Ipv4SrvType
                        {
                            @base = netIface.Ipv4Srv.BaseAddr.ToString(),
                            sglclt = netIface.Ipv4Srv.SingleClient
                        };

                        ifaceCfg.Ipv4Srv = iface;
                    }
                    else if (netIface.Ipv4 != null)
                    {
                        // Example: DHCP on without fallback writes only dhcp=true and fback=false.
                        // DHCP on with fallback also writes the addresses. Static writes addresses
                        // without a dhcp flag.
                        var iface = new Ipv4Type();

                        // base dhcp setting
                        if (netIface.Ipv4.Dhcp)
                        {
                            iface.dhcp = true;
                            iface.fbackSpecified = true;
                            iface.fback = netIface.Ipv4.UseFallback;
                        }

                        // ip settings for dhcp w/ fallback or static ip in general
                        if ((!netIface.Ipv4.Dhcp) ||
                            (netIface.Ipv4.UseFallback))
                        {
                            iface.addr = netIface.Ipv4.IpAddr.ToString();
                            iface.mask = netIface.Ipv4.IpMask.ToString();
                            iface.gw = netIface.Ipv4.DefGW.ToString();
                            iface.dns1 = netIface.Ipv4.Dns1.ToString();
                            iface.dns2 = netIface.Ipv4.Dns2.ToString();
                        }

                        ifaceCfg.Ipv4 = iface;
                    }
                }
            }
            else if (trCfg.HardwareInterface is Modem modemIface)
            {
                ifaceCfg = new InterfaceType()
                {
                    type = InterfaceTypeType.Modem,
                    server = DEFAULT_SERVER,
                    sec = InterfaceSecurityType.PPP,
                    Ppp = new InterfacePppType
                    {
                        auth = "PAP CHAP",
                        user = modemIface.PppConnection.User,
                        pass = modemIface.PppConnection.Password,
                    },
                    Sim = new InterfaceSimType
                    {
                        apn = modemIface.SimCardGprs.AccessPointName,
                        pin = modemIface.SimCardGprs.Pin,
                    }
                };
            }
            else
            {
                retCode = true; // return false because there's no configuration available.
            }

            // network connection check
            if (ifaceCfg != null)
            {
                // The connectivity check is configured only when the interface is an
                // AbstractNetworkInterface with a check type other than None.
                var netIfaceCtrl = trCfg.HardwareInterface as AbstractNetworkInterface;
                if ((netIfaceCtrl != null) && (netIfaceCtrl.netConnCheckType != eNetConnCheckType.None))
                {
                    var netCheckCfg = new InterfaceConnTestType();

                    // Start and All also carry the check URI. An unmatched type sets ConnT to
                    // null.
                    switch (netIfaceCtrl.netConnCheckType)
                    {
                        case eNetConnCheckType.None:
                            netCheckCfg.type = "none";
                            break;

                        case eNetConnCheckType.Start:
                            netCheckCfg.type = "start";
                            netCheckCfg.uri = netIfaceCtrl.nettConnCheckUri;
                            break;

                        case eNetConnCheckType.All:
                            netCheckCfg.type = "all";
                            netCheckCfg.uri = netIfaceCtrl.nettConnCheckUri;
                            break;

                        default:
                            netCheckCfg = null;
                            break;
                    }

                    ifaceCfg.ConnT = netCheckCfg;
                }
            }

            // Added even when ifaceCfg is null, for example for an unmatched network subtype or an
            // unsupported interface.
            transportCfg.IntL.Add(ifaceCfg);

            if (retCode == false)
            {
                try
                {
                    // Skipped when no interface could be configured, so content stays null.
                    var data = Encoding.UTF8.GetBytes(transportCfg.Serialize());
                    if (compressedContent)
                    {
                        // 16384 is only the starting capacity; the MemoryStream grows as needed.
                        using (var compressedData = new MemoryStream(16384))
                        {
                            // leaveOpen keeps compressedData usable after the GZipStream is
                            // disposed. Disposing it flushes the final compressed block, so the
                            // length must be read only after this using ends.
                            using (var zipStream = new GZipStream(compressedData, CompressionMode.Compress, true))
                            {
                                zipStream.Write(data, 0, data.Length);
                            }

                            // GetBuffer returns the whole internal buffer, which can be longer
                            // than the data, so only Length bytes are copied.
                            content = new byte[compressedData.Length];
                            Array.Copy(compressedData.GetBuffer(), 0, content, 0, content.Length);
                        }
                    }
                    else
                    {
                        content = data;
                    }
                }
                catch
                {
                    // Any exception from serialization or compression clears content and reports
                    // failure.
                    content = null;
                    retCode = true;
                }
            }

            return !retCode;
        }

        /// <summary>
        /// Rebuilds the content, then fills a fresh provider configuration with descriptive
        /// attributes plus the content and writes it to the stream the caller opened and later
        /// closes.
        /// </summary>
        private void WriteConfiguration(IDataLogger myLogger)
        {
            // Unlike the public caller, a failed preparation here throws, because the stream is
            // already open.
            if (!PrepareConfig())
            {
                throw new InvalidOperationException("TransportCreatorEx.WriteConfiguration(): Failed to write configuration.");
            }

            var cfg = provider.CreateConfiguration();
            cfg.Set(CfgUpdateImmediate, ImmediateUpdate);
            // Written as true when the content is written through an AES-protected stream.
            cfg.Set(CfgAttrEncodesData, aesSupp != null);
            cfg.Set(CfgAttrDescription, trCfg.Comment);
            // Integer counterparts of the minFW strings "02.00" and "01.50" in PrepareConfig.
            cfg.Set(CfgAttrMinVersion, (int)(trCfg.IsExtendedCfg ? 0x200 : 0x150));
            // ToByteArray gives 16 bytes, with the first three GUID groups in little-endian order.
            cfg.Set(CfgAttrUuid, trCfg.Uuid.ToByteArray());
            cfg.Set(CfgAttrSerNo, myLogger.SerNo);
            // The VIN is cut to at most 19 bytes by LimitByteLength.
            cfg.Set(CfgAttrVin, TransportCreator.LimitByteLength(myLogger.Vin, 19));
            // Each transmit flag is true for a nonzero setting. PrepareConfig adds the matching
            // trigger only for a positive one.
            cfg.Set(CfgAttrTrOnStart, (trCfg.StartUpTime != 0));
            cfg.Set(CfgAttrTrPeriodical, (trCfg.Period != 0));
            cfg.Set(CfgAttrTrOnK15Off, (trCfg.Klemme15End != 0));
            cfg.Set(CfgAttrTrOnNetAvailable, trCfg.NetAvailable);
            cfg.Set(CfgAttrTrOnGroupFull, trCfg.GroupFilled);
            cfg.Set(CfgAttrTrCompressed, compressedContent);
            // content is non-null here because PrepareConfig just succeeded.
            cfg.Set(CfgAttrContentLength, content.Length);
            cfg.Set(CfgAttrContentData, content);

            cfg.WriteTo(stream);
        }
    }
}
