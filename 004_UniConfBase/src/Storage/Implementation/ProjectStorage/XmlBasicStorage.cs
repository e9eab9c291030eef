/*
 * Converts hardware interface settings (CAN, Ethernet, modem, digital IO, serial port, WLAN, LAN,
 * RNDIS USB and system interfaces) between object form and XML elements in a project file.
 * WriteInterface creates one HardwareInterface element, picks a type-specific writer by the
 * object's runtime type, and then adds the shared comment, id, name and type attributes.
 * ReadInterface does the reverse: it switches on that type attribute, calls the matching reader
 * and restores the shared attributes. Some writers call SetMinFileVersion when they emit a
 * feature, which raises the inherited Version so it is at least that feature's version constant.
 * WLAN, LAN and RNDIS share ReadNdiSettings and WriteNetwork for their ipv4, ipv4srv and ConnT
 * child elements.
 */
using System;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Xml;
using Cpc = DE.Velmerix.UniConf.Base.Basics;
using Csi = DE.Velmerix.UniConf.Base.Interfaces;
using Cui = DE.Velmerix.UniConf.Base.Storage;
using Dbg = System.Diagnostics;
using Rt = System.Runtime.InteropServices;
using Scp = DE.Velmerix.UniConf.Base.Basics.Exceptions;

namespace DE.Velmerix.UniConf.Base.Storage.Implementation.ProjectStorage
{
	public abstract class XmlBasicStorage : AbstractXmlStorage
	{
		#region constants

		/// <summary>
		/// Holds the same value as VersionJ1939CANFD below.
		/// </summary>
		internal const ushort CurrentVersion = 880;                //Add new constants if necessary
		protected const String CurrentVersionText = "3.70";

		// These are version indices to be used for versioning of our program.
		protected const ushort VersionPreXcp = 512;
		protected const ushort VersionXcp = 528;
		protected const ushort VersionRasterFix = 544;
		protected const ushort VersionIndexedMeasurement = 560;
		protected const ushort VersionJ1939Passive = 576;
		protected const ushort VersionObd2Channels = 608;
		protected const ushort VersionJ1939Coex = 624;
		protected const ushort VersionUC3_WOC = 768;
		protected const ushort VersionOrderedChgr = 784;
		protected const ushort VersionAutosar = 800;
		protected const ushort VersionChDspGrp = 816;
		protected const ushort VersionUC3_WOC_NML = 832;
		protected const ushort VersionXcpGwPackedMd = 848;
		protected const ushort VersionJ1939CANFD = 880;
		#endregion

		protected Boolean incompatibleChanges;

		protected XmlBasicStorage()
			: base()
		{ }

		#region Read/Write

		#region Interface

		#region reading

		/// <summary>
		/// Returns null when the type attribute is absent or matches none of the names below, and
		/// the shared attributes are then not read. The names match what WriteInterface writes:
		/// each class name, except Ethernet, which is written as "MEth".
		/// </summary>
		internal static Csi.IInterface ReadInterface(XmlNode node)
		{
			Csi.IInterface iface = null;
			String type = GetAttribute(node, "type");
			if (type == "Can")
			{
				iface = ReadCan(node);
			}
			else if (type == "MEth")
			{
				iface = ReadMEthernet(node);
			}
			else if (type == "Modem")
			{
				iface = ReadModem(node);
			}
			else if (type == "DigitalIO")
			{
				iface = ReadDigitalIO(node);
			}
			else if (type == "SerialPort")
			{
				iface = ReadSerialPort(node);
			}
			else if (type == "Wlan")
			{
				iface = ReadWlan(node);
			}
			else if (type == "Lan")
			{
				iface = ReadLan(node);
			}
			else if (type == "RndisUsb")
			{
				iface = ReadRndis(node);
			}
			else if (type == typeof(Csi.SystemInterface).Name)
			{
				iface = ReadSystemInterface(node);
			}

			// Shared attributes are applied after the type-specific reader, so a reader cannot
			// leave Comment, Id or Name set to other values.
			if (iface != null)
			{
				iface.Comment = GetAttribute(node, "comment");
				iface.Id = GetUnsignedAttribute(node, "id");
				iface.Name = GetAttribute(node, "name");
			}
			return iface;
		}

		/// <summary>
		/// A system interface has no attributes of its own. The result is null only when node is
		/// null.
		/// </summary>
		internal static Csi.IInterface ReadSystemInterface(XmlNode node)
		{
			Csi.SystemInterface systemInterface = null;

			if (node != null)
			{
				systemInterface = new Csi.SystemInterface();
			}

			return systemInterface;
		}

		/// <summary>
		/// Only checks its arguments and writes nothing, because WriteInterface adds the shared
		/// attributes afterwards. The second argument to ArgumentNull is the zero-based parameter
		/// position.
		/// </summary>
		internal static void WriteSystemInterface(Csi.SystemInterface systemInterface, XmlNode node)
		{
			if (systemInterface == null)
			{
				throw Scp.ExceptionRaiser.ArgumentNull(MethodBase.GetCurrentMethod(), 0);
			}
			if (node == null)
			{
				throw Scp.ExceptionRaiser.ArgumentNull(MethodBase.GetCurrentMethod(), 1);
			}
		}

		/// <summary>
		/// Reads an attribute as the CLR type that matches the base type: String, a floating value,
		/// a signed long or an unsigned long. Any other BaseType value leaves the result null.
		/// </summary>
		internal static Object GetValue(XmlNode node, String attribute, Cpc.BaseType type)
		{
			Object value = null;
			switch (type)
			{
				case Cpc.BaseType.Constant:
					value = GetAttribute(node, attribute);
					break;
				case Cpc.BaseType.Decimal:
					value = GetFloatingAttribute(node, attribute);
					break;
				case Cpc.BaseType.Integer:
					value = GetLongAttribute(node, attribute);
					break;
				case Cpc.BaseType.Unsigned:
					value = GetULongAttribute(node, attribute);
					break;
			}
			return value;
		}

		/// <summary>
		/// Only raises the version, never lowers it. For example, if VersionInt is 528, a call with
		/// VersionUC3_WOC (768) sets it to 768, and a later call with VersionJ1939Coex (624) leaves
		/// it at 768.
		/// </summary>
		protected void SetMinFileVersion(ushort minVer)
		{
			if (Version.VersionInt < minVer)
				Version.VersionInt = minVer;
		}

		#endregion reading

		#region writing

		/// <summary>
		/// Each `as` test below is tried in order, and the first match wins. Ethernet is tested
		/// last, so an object that matches an earlier type is written by that type's writer.
		/// </summary>
		internal void WriteInterface(Csi.IInterface iface, XmlNode root)
		{
			XmlNode node = root.OwnerDocument.CreateElement("HardwareInterface");
			root.AppendChild(node);
			// Defaults to the class name, which is the string ReadInterface compares against. Only
			// the Ethernet branch replaces it.
			String type = iface.GetType().Name;
			Csi.Can can;
			Csi.DigitalIO DigIO;
			Csi.Modem modem;
			Csi.SerialPort serialPort;
			Csi.Wlan wlan;
			Csi.Lan lan;
			Csi.RndisUsb rndis;
			Csi.SystemInterface systemInterface;

			can = iface as Csi.Can;
			if (can != null)
			{
				WriteCan(can, node);
			}
			else
			{
				DigIO = iface as Csi.DigitalIO;
				if (DigIO != null)
				{
					WriteDigitalIO(DigIO, node);
				}
				else
				{
					modem = iface as Csi.Modem;
					if (modem != null)
					{
						WriteModem(modem, node);
					}
					else
					{
						serialPort = iface as Csi.SerialPort;
						if (serialPort != null)
						{
							WriteSerialPort(serialPort, node);
						}
						else
						{
							wlan = iface as Csi.Wlan;
							if (wlan != null)
							{
								WriteWlan(wlan, node);
							}
							else
							{
								lan = iface as Csi.Lan;
								if (lan != null)
								{
									WriteLan(lan, node);
								}
								else
								{
									rndis = iface as Csi.RndisUsb;
									if (rndis != null)
									{
										WriteRndis(rndis, node);
									}
									else
									{
										systemInterface = iface as Csi.SystemInterface;
										if (systemInterface != null)
										{
											WriteSystemInterface(systemInterface, node);
										}
										else
										{
											Csi.Ethernet meth = iface as Csi.Ethernet;
											if (meth != null)
											{
												WriteMEthInterface(meth, node);
												type = "MEth";
											}
										}
									}
								}
							}
						}
					}
				}
			}

			// These are written even when no branch matched. Such an element carries its class
			// name as type, and ReadInterface returns null for any name it does not list.
			AddAttribute(node, "comment", iface.Comment);
			AddAttribute(node, "id", iface.Id);
			AddAttribute(node, "name", iface.Name);
			AddAttribute(node, "type", type);
		}

		/// <summary>
		/// Each case unboxes CurrentValue with an exact-type cast, so the boxed object must be
		/// exactly String, Double, Int64 or UInt64 to match its base type. If it is not, the cast
		/// throws InvalidCastException. Other base types write nothing.
		/// </summary>
		internal static void SetValue(XmlNode node, String attribute, Cpc.Value value)
		{
			switch (value.ValueType.BaseType)
			{
				case Cpc.BaseType.Constant:
					AddAttribute(node, attribute, (String)value.CurrentValue);
					break;
				case Cpc.BaseType.Decimal:
					AddAttribute(node, attribute, (Double)value.CurrentValue);
					break;
				case Cpc.BaseType.Integer:
					AddAttribute(node, attribute, (Int64)value.CurrentValue);
					break;
				case Cpc.BaseType.Unsigned:
					AddAttribute(node, attribute, (UInt64)value.CurrentValue);
					break;
			}
		}

		/// <summary>
		/// Creates the child element through the parent's owner document and appends it, so the
		/// caller receives a node that is already attached.
		/// </summary>
		internal static XmlNode ElementNode(XmlNode root, String name)
		{
			XmlNode node = root.OwnerDocument.CreateElement(name);
			root.AppendChild(node);
			return node;
		}

		/// <summary>
		/// Reports "Stream" as the file when reading from a stream, and otherwise the local path of
		/// Location. The line number is always 0 because no line position is tracked here.
		/// </summary>
		protected void OnError(String errorMsg)
		{
			Cui.Events.ErrorEventArgs args = new Cui.Events.ErrorEventArgs
			{
				File = (StreamLocation != null) ? "Stream" : Location.LocalPath,
				Error = errorMsg,
				Line = 0
			};

			OnErrorEvent(args);
		}

		#endregion writing

		#region reading

		/// <summary>
		/// Mirrors WriteCan. The "btr" flag picks the raw register form (crystal, btr0, btr1) or
		/// the bit rate form (bitrate, samplePoint, sjw), and the "fd" flag controls whether the
		/// data-phase settings are read at all.
		/// </summary>
		private static Csi.IInterface ReadCan(XmlNode node)
		{
			Csi.Can interFace = new Csi.Can
			{
				CanType = (Csi.CanTypeEnumeration)GetUnsignedAttribute(node, "canType"),
				Active = GetBooleanAttribute(node, "active"),
				ListenOnly = GetBooleanAttribute(node, "listen"),
				WakeUp = GetBooleanAttribute(node, "wakeUp"),
				TripleSample = GetBooleanAttribute(node, "triple"),
				J1939Coexistence = GetBooleanAttribute(node, "j1939coex"),
				LocalEcho = GetBooleanAttribute(node, "echo"),
				RecvEFrames = GetBooleanAttribute(node, "eframes")
			};

			if (GetBooleanAttribute(node, "btr"))
			{
				// The register values are narrowed to Byte, so only the low 8 bits of a larger
				// stored value survive.
				Byte btr0 = (Byte)GetUnsignedAttribute(node, "btr0");
				Byte btr1 = (Byte)GetUnsignedAttribute(node, "btr1");
				UInt32 crystal = GetUnsignedAttribute(node, "crystal");

				interFace.SetBitTimingRegisters(crystal, btr0, btr1);
			}
			else
			{
				interFace.BitRate = GetUnsignedAttribute(node, "bitrate");
				interFace.SamplePoint = GetUnsignedAttribute(node, "samplePoint");
				interFace.Sjw = GetUnsignedAttribute(node, "sjw");
			}

			if (GetBooleanAttribute(node, "fd"))
			{
				interFace.FdMode = true;
				interFace.BitRate2 = GetUnsignedAttribute(node, "bitrate2");
				interFace.SamplePoint2 = GetUnsignedAttribute(node, "samplePoint2");
				// Defaults to 50 when the "ssp" attribute is absent.
				interFace.SecSamplePoint2 = GetAttribute(node, "ssp", 50u);
				interFace.TdcActive = GetBooleanAttribute(node, "tdc");
				interFace.IsoConfFd = GetBooleanAttribute(node, "iso");
				// The file stores the inverse of IgnoreFdFlag under "dstgFd", and WriteCan negates
				// it the same way.
				interFace.IgnoreFdFlag = !GetBooleanAttribute(node, "dstgFd");
			}
			return interFace;
		}

		/// <summary>
		/// Reads the element that WriteInterface writes with type "MEth". A VLAN tag defaults to 0.
		/// </summary>
		private static Csi.IInterface ReadMEthernet(XmlNode node)
		{
			Csi.Ethernet meth =
				new Csi.Ethernet
				{
					Active = GetBooleanAttribute(node, "active"),
					VlanTag = (UInt16)GetAttribute(node, "vTag", 0),
				};

			String customMac = GetAttribute(node, "mac", String.Empty);
			if (!String.IsNullOrEmpty(customMac))
			{
				PhysicalAddress addr;
				// A MAC string that PhysicalAddress.Parse rejects leaves CustomMAC null instead of
				// failing the whole load.
				try
				{
					addr = PhysicalAddress.Parse(customMac);
				}
				catch
				{
					addr = null;
				}
				meth.CustomMAC = addr;
			}

			// An absent attribute gives -1. Any value of 0 or less turns into a null CustomMTU, so
			// only positive values are kept.
			int customMtu = GetAttribute(node, "mtu", -1);
			meth.CustomMTU = (customMtu > 0) ? (UInt32?)customMtu : null;

			// UseIPv4 is set only by whether an ipv4 child exists, matching WriteMEthInterface,
			// which writes that child only when UseIPv4 is true.
			XmlNode ipv4Node = GetSubNode(node, "ipv4");
			if (ipv4Node != null)
			{
				meth.UseIPv4 = true;
				ReadIpv4SubNode(ipv4Node, meth.IPv4);
			}
			else
			{
				meth.UseIPv4 = false;
			}

			return meth;
		}

		private static Csi.IInterface ReadDigitalIO(XmlNode node)
		{
			Csi.DigitalIO digitalIO = null;

			if (node != null)
			{
				digitalIO = new Csi.DigitalIO();
			}

			return digitalIO;
		}

		private static Csi.IInterface ReadWlan(XmlNode node)
		{
			Csi.Wlan wlan = new Csi.Wlan
			{
				Ssid = GetAttribute(node, "ssid"),
			};

			// A "sec" value that EnumInOut cannot parse falls back to WPA2_PSK. The attribute's
			// own default is "None".
			String sec = GetAttribute(node, "sec", "None");
			if (!Cpc.EnumInOut.TryParse(sec, out Csi.eWlanSecurity wlanSecEnm))
				wlanSecEnm = Csi.eWlanSecurity.WPA2_PSK;
			wlan.WlanSecurity = wlanSecEnm;

			switch (wlanSecEnm)
			{
				case Csi.eWlanSecurity.WEP_OPEN:
				case Csi.eWlanSecurity.WEP_SHARED:
				case Csi.eWlanSecurity.WPA_PSK:
				case Csi.eWlanSecurity.WPA2_PSK:
					sec = GetAttribute(node, "key", String.Empty);
					// When SetMappedText rejects the stored text, the key is reset to an empty
					// string.
					if (!wlan.Key.SetMappedText(sec))
						wlan.Key = String.Empty;
					break;
				case Csi.eWlanSecurity.WPA_EAP:
				case Csi.eWlanSecurity.WPA2_EAP:
					// An auth value that EnumUtils.ToEnum cannot convert, including one that makes
					// it throw, leaves NetAuthent as NONE.
					try
					{
						wlan.NetAuthent = Helpers.EnumUtils.ToEnum(
							GetAttribute(node, "auth", String.Empty), Csi.eNetAuthent.NONE, true);
					}
					catch
					{
						wlan.NetAuthent = Csi.eNetAuthent.NONE;
					}
					wlan.EapServerCert = GetAttribute(node, "certf", String.Empty);
					wlan.EapServerCertShadowCopy = GetAttribute(node, "certsh", String.Empty);
					wlan.EapAnonUser = GetAttribute(node, "anon", String.Empty);
					wlan.EapUser = GetAttribute(node, "user", String.Empty);
					sec = GetAttribute(node, "pass", String.Empty);
					if (!wlan.EapPassword.SetMappedText(sec))
						wlan.EapPassword = String.Empty;
					break;
				case Csi.eWlanSecurity.NONE:
					break;
			}

			ReadNdiSettings(node, wlan);

			return wlan;
		}

		/// <summary>
		/// After this check LanSecurity is always NONE: a value that fails to parse, and any parsed
		/// value other than NONE, are both replaced with NONE.
		/// </summary>
		private static Csi.IInterface ReadLan(XmlNode node)
		{
			Csi.Lan lan =
				new Csi.Lan();

			String sec = GetAttribute(node, "sec", "None");
			if (!Cpc.EnumInOut.TryParse<Csi.eLanSecurity>(sec, out Csi.eLanSecurity lanSecEnm) || lanSecEnm != Csi.eLanSecurity.NONE)
				lanSecEnm = Csi.eLanSecurity.NONE;
			lan.LanSecurity = lanSecEnm;

			ReadNdiSettings(node, lan);

			return lan;
		}

		private static Csi.IInterface ReadRndis(XmlNode node)
		{
			Csi.RndisUsb usb = new Csi.RndisUsb();

			ReadNdiSettings(node, usb);

			return usb;
		}

		/// <summary>
		/// Scans every child of the interface element. If both ipv4 and ipv4srv are present, the
		/// one that comes later decides DhcpSrv; for example, ipv4 followed by ipv4srv leaves
		/// DhcpSrv true.
		/// </summary>
		private static void ReadNdiSettings(XmlNode root, Csi.NetworkDataInterface ndi)
		{
			foreach (XmlNode node in root.ChildNodes)
			{
				if (node.Name == "ipv4")
				{
					ndi.DhcpSrv = false;
					Csi.IPv4Settings cfg = ndi.Ipv4;
					// Turns AutoIPSupported off for every interface that reaches this path, before
					// the stored settings are applied.
					cfg.AutoIPSupported = false;
					ReadIpv4SubNode(node, cfg);
				}
				else if (node.Name == "ipv4srv")
				{
					ndi.DhcpSrv = true;
					// An absent "sglclt" attribute defaults to 1, which means single client.
					ndi.Ipv4Srv.SingleClient = GetAttribute(node, "sglclt", 1) != 0;
					// If the base address fails to parse, TryParse sets baseAddr to null, and that
					// null is stored.
					IPAddress.TryParse(GetAttribute(node, "base", "10.0.0.0"), out IPAddress baseAddr);
					ndi.Ipv4Srv.BaseAddr = baseAddr;
				}
				else if (node.Name == "ConnT")
				{
					ReadConnTInfo(node, ndi);
				}
			}
		}

		/// <summary>
		/// A "mode" attribute takes priority. Without one, the dhcp and fback flags are read
		/// instead, and Mode then depends on how IPv4Settings derives it from them.
		/// </summary>
		private static void ReadIpv4SubNode(XmlNode node, Csi.IPv4Settings ip)
		{
			int iMode = GetAttribute(node, "mode", -1);
			if (iMode != -1)
			{
				ip.Mode = (Csi.IPv4Settings.IPv4Modes)iMode;
			}
			else
			{
				ip.Dhcp = GetAttribute(node, "dhcp", 0) != 0;
				ip.UseFallback = GetAttribute(node, "fback", 0) != 0;
			}
			// Addresses are read only for Static and DhcpFB, the same two modes for which
			// WriteIpv4SubNode writes them.
			if (ip.Mode == Csi.IPv4Settings.IPv4Modes.Static ||
				ip.Mode == Csi.IPv4Settings.IPv4Modes.DhcpFB)
			{
				// An unparsable addr, mask or gw is stored as null, because TryParse leaves its
				// out value null on failure.
				IPAddress.TryParse(GetAttribute(node, "addr", "0.0.0.0"), out IPAddress ipAdr);
				ip.IpAddr = ipAdr;
				IPAddress.TryParse(GetAttribute(node, "mask", "0.0.0.0"), out IPAddress ipMsk);
				ip.IpMask = ipMsk;
				IPAddress.TryParse(GetAttribute(node, "gw", "0.0.0.0"), out IPAddress dGw);
				ip.DefGW = dGw;
				// The DNS attributes default to an empty string, which fails to parse, so a
				// missing entry becomes null.
				ip.Dns1 = IPAddress.TryParse(GetAttribute(node, "dns1", ""), out IPAddress ipAdr1) ?
					ipAdr1 : null;
				ip.Dns2 = IPAddress.TryParse(GetAttribute(node, "dns2", ""), out IPAddress ipAdr2) ?
					ipAdr2 : null;
			}
		}

		private static Csi.IInterface ReadModem(XmlNode node)
		{
			Csi.Modem modem =
				new Csi.Modem
				{
					ForceRemoteChange = GetAttribute(node, "remoteChange", false)
				};

			// Child elements are matched by name, so their order does not matter. An unknown name
			// is ignored, and a repeated name overwrites the earlier value.
			foreach (XmlNode child in node.ChildNodes)
			{
				if (child.Name == "PPP")
				{
					Csi.Ppp ppp = ReadPpp(child);
					if (ppp != null) modem.PppConnection = ppp;
				}
				else if (child.Name == "SimCard")
				{
					Csi.SimCard sim = ReadSim(child);
					if (sim != null) modem.SimCardGprs = sim;
				}
				else if (child.Name == typeof(Csi.ModemPort).Name)
				{
					Csi.ModemPort port = ReadPort(child);
					if (port != null) modem.Port = port;
				}
				else if (child.Name == "ConnT")
				{
					ReadConnTInfo(child, modem);
				}
			}
			return modem;
		}

		/// <summary>
		/// The type attribute holds the port class name that WritePort wrote. An unknown name
		/// returns null, and ReadModem then leaves the modem's existing Port unchanged.
		/// </summary>
		private static Csi.ModemPort ReadPort(XmlNode node)
		{
			Csi.ModemPort port = null;

			String type = GetAttribute(node, "type");
			if (type == typeof(Csi.SerialPort).Name)
			{
				// ReadSerialPort reads the nested child named SerialPort, which is where WritePort
				// places the serial settings.
				port = ReadSerialPort(node) as Csi.SerialPort;
			}
			else if (type == typeof(Csi.UsbPort).Name)
			{
				port = new Csi.UsbPort();
			}
			else if (type == typeof(Csi.ExternalAccess).Name)
			{
				port = new Csi.ExternalAccess();
			}
			return port;
		}

		private static Csi.SimCard ReadSim(XmlNode node)
		{
			Csi.SimCard sim = new Csi.SimCard();

			foreach (XmlNode child in node.ChildNodes)
			{
				if (child.Name == "Networks")
					ReadNetworks(child, sim);
			}

			// Attributes are read after the preferred networks are collected. The two steps touch
			// different members, so their order does not matter.
			sim.AccessPointName = GetAttribute(node, "accessPoint");
			try
			{
				sim.NetworkSelectionStrategy = (Csi.NetworkSelection)GetUnsignedAttribute(node, "networkSelection");
			}
			catch (InvalidCastException)
			{ }
			sim.Pin = GetAttribute(node, "pin");
			sim.RequiredQuality = (UInt16)GetUnsignedAttribute(node, "requiredQuality");
			sim.SmsCenter = GetAttribute(node, "smsCenter");
			sim.TargetNumber = GetAttribute(node, "targetNumber");
			return sim;
		}

		/// <summary>
		/// A type of 0 maps to None, and any other value maps to Start. The URI is stored in either
		/// case and is empty when absent.
		/// </summary>
		private static void ReadConnTInfo(XmlNode root, Csi.AbstractNetworkInterface ani)
		{
			int iType = GetAttribute(root, "type", 0);
			String uri = GetAttribute(root, "uri", "");
			ani.netConnCheckType =
				iType == 0 ? Csi.eNetConnCheckType.None : Csi.eNetConnCheckType.Start;
			ani.nettConnCheckUri = uri;
		}

		private static void ReadNetworks(XmlNode list, Csi.SimCard simCard)
		{
			foreach (XmlNode child in list.ChildNodes)
			{
				if (child.Name == "Network")
				{
					Csi.GprsNetwork network = ReadNetwork(child);
					if (network != null)
					{
						simCard.AddPreferredNetwork(network);
					}
				}
			}
		}

		/// <summary>
		/// Neither attribute is range-checked. Both are stored as the unsigned values that were
		/// read.
		/// </summary>
		private static Csi.GprsNetwork ReadNetwork(XmlNode node)
		{
			return new Csi.GprsNetwork
			{
				Mcc = GetUnsignedAttribute(node, "mcc"),
				Mnc = GetUnsignedAttribute(node, "mnc")
			};
		}

		private static Csi.Ppp ReadPpp(XmlNode node)
		{
			return new Csi.Ppp
			{
				Authentication = (Csi.PppAuthentication)GetUnsignedAttribute(node, "authentication"),
				ConnectionTimeout = GetUnsignedAttribute(node, "timeout"),
				ConnectionType = (Csi.PppType)GetUnsignedAttribute(node, "type"),
				Password = GetAttribute(node, "password"),
				PhoneNumber = GetAttribute(node, "phoneNumber"),
				User = GetAttribute(node, "user"),
			};
		}

		/// <summary>
		/// Two passes over the children: the first applies the settings from a SerialPort child,
		/// and the second attaches a PPP child. If several children share a name, the last one
		/// wins.
		/// </summary>
		private static Csi.IInterface ReadSerialPort(XmlNode node)
		{
			Csi.SerialPort serialPort = new Csi.SerialPort();

			foreach (XmlNode child in node.ChildNodes)
			{
				if (child.Name == typeof(Csi.SerialPort).Name)
				{
					serialPort.Baudrate = GetUnsignedAttribute(child, "baudrate");
					serialPort.Handshake =
						(Csi.SerialHandshaking)GetUnsignedAttribute(child, "handshaking");
					// Data bits, stop bits and parity are read as signed values and narrowed or
					// cast to their target types.
					serialPort.DataBits = (Int16)GetSignedAttribute(child, "dataBits");
					serialPort.StopBits = (Int16)GetSignedAttribute(child, "stopBits");
					serialPort.Parity = (System.IO.Ports.Parity)GetSignedAttribute(child, "parity");
				}
			}

			foreach (XmlNode child in node.ChildNodes)
			{
				if (child.Name == "PPP")
				{
					Csi.Ppp ppp = ReadPpp(child);
					if (ppp != null) serialPort.Ppp = ppp;
				}
			}
			return serialPort;
		}
		#endregion reading

		#region writing

		/// <summary>
		/// Digital IO has no attributes of its own. This method only checks its arguments, with 0
		/// and 1 being the parameter positions.
		/// </summary>
		private static void WriteDigitalIO(Csi.DigitalIO digitalIO, XmlNode node)
		{
			if (digitalIO == null)
			{
				throw Scp.ExceptionRaiser.ArgumentNull(MethodInfo.GetCurrentMethod(), 0);
			}
			if (node == null)
			{
				throw Scp.ExceptionRaiser.ArgumentNull(MethodInfo.GetCurrentMethod(), 1);
			}
		}

		private void WriteCan(Csi.Can can, XmlNode node)
		{
			// Writes exactly one timing form, and the "btr" flag written next tells ReadCan which
			// form to expect.
			if (can.BitTimingRegisters)
			{
				AddAttribute(node, "crystal", can.CrystalFrequency);
				AddAttribute(node, "btr0", can.Btr0);
				AddAttribute(node, "btr1", can.Btr1);
			}
			else
			{
				AddAttribute(node, "bitrate", can.BitRate);
				AddAttribute(node, "samplePoint", can.SamplePoint);
				AddAttribute(node, "sjw", can.Sjw);
			}
			AddAttribute(node, "btr", can.BitTimingRegisters);
			AddAttribute(node, "canType", (UInt32)can.CanType);
			AddAttribute(node, "active", can.Active);
			AddAttribute(node, "listen", can.ListenOnly);
			// Optional flags are omitted when false. Each flag that is written also raises the
			// minimum file version to the constant it names.
			if (can.WakeUp)
			{
				AddAttribute(node, "wakeUp", can.WakeUp);
				SetMinFileVersion(VersionUC3_WOC);
			}
			if (can.TripleSample)
			{
				AddAttribute(node, "triple", can.TripleSample);
			}
			if (can.J1939Coexistence)
			{
				SetMinFileVersion(VersionJ1939Coex);
				AddAttribute(node, "j1939coex", can.J1939Coexistence);
			}
			if (can.LocalEcho)
			{
				AddAttribute(node, "echo", can.LocalEcho);
				SetMinFileVersion(VersionUC3_WOC);
			}
			if (can.RecvEFrames)
			{
				AddAttribute(node, "eframes", can.RecvEFrames);
				SetMinFileVersion(VersionUC3_WOC);
			}
			// The data-phase group is written only in FD mode, which matches ReadCan reading it
			// only when "fd" is set.
			if (can.FdMode)
			{
				AddAttribute(node, "fd", can.FdMode);
				SetMinFileVersion(VersionUC3_WOC);
				AddAttribute(node, "bitrate2", can.BitRate2);
				AddAttribute(node, "samplePoint2", can.SamplePoint2);
				AddAttribute(node, "ssp", can.SecSamplePoint2);
				AddAttribute(node, "tdc", can.TdcActive);
				AddAttribute(node, "iso", can.IsoConfFd);
				AddAttribute(node, "dstgFd", !can.IgnoreFdFlag);
			}
		}

		private static void WriteMEthInterface(Csi.Ethernet eth, XmlNode node)
		{
			AddAttribute(node, "active", eth.Active);
			AddAttribute(node, "vTag", eth.VlanTag);

			// CustomMTU is nullable, so a null MTU fails this comparison and nothing is written,
			// just as for 0.
			if (eth.CustomMTU > 0)
				AddAttribute(node, "mtu", eth.CustomMTU.Value);

			// Only a 6-byte MAC is written. ToString yields the hex digits without separators,
			// which PhysicalAddress.Parse accepts when reading.
			if ((eth.CustomMAC != null) && (eth.CustomMAC.GetAddressBytes().Length == 6))
				AddAttribute(node, "mac", eth.CustomMAC.ToString());

			if (eth.UseIPv4)
			{
				XmlNode subNode = node.OwnerDocument.CreateElement("ipv4");
				node.AppendChild(subNode);
				WriteIpv4SubNode(subNode, eth.IPv4);
			}

			// IPv6 settings are not stored. When UseIPv6 is set, this is logged and the rest of
			// the element is still written.
			if (eth.UseIPv6)
				LLog.Error("WriteMEthInterface: IPv6 not supported.");
		}

		/// <summary>
		/// PPP and SimCard elements are always written, so both members must be non-null. ConnT and
		/// the port element are written only when they apply.
		/// </summary>
		private static void WriteModem(Csi.Modem modem, XmlNode node)
		{
			WritePpp(modem.PppConnection, node);
			WriteSimCard(modem.SimCardGprs, node);
			WriteConnTInfo(modem, node);
			if (modem.Port != null) WritePort(modem.Port, node);
			if (modem.ForceRemoteChange)
				AddAttribute(node, "remoteChange", modem.ForceRemoteChange);
		}

		/// <summary>
		/// Writes a ModemPort element whose type attribute is the runtime class name. Only a serial
		/// port gets a nested child, named after its class, holding its settings.
		/// </summary>
		private static void WritePort(Csi.ModemPort port, XmlNode root)
		{
			Type type = port.GetType();
			XmlNode node = root.OwnerDocument.CreateElement(typeof(Csi.ModemPort).Name);
			root.AppendChild(node);
			AddAttribute(node, "type", type.Name);

			if (port as Csi.SerialPort != null)
			{
				XmlNode child = root.OwnerDocument.CreateElement(type.Name);
				node.AppendChild(child);
				WriteSerialPort(port as Csi.SerialPort, child);
			}
		}

		private static void WriteSimCard(Csi.SimCard simCard, XmlNode root)
		{
			XmlNode node = root.OwnerDocument.CreateElement("SimCard");
			root.AppendChild(node);
			AddAttribute(node, "accessPoint", simCard.AccessPointName);
			AddAttribute(node, "pin", simCard.Pin);
			AddAttribute(node, "requiredQuality", simCard.RequiredQuality);
			AddAttribute(node, "networkSelection", (UInt32)simCard.NetworkSelectionStrategy);
			AddAttribute(node, "smsCenter", simCard.SmsCenter);
			AddAttribute(node, "targetNumber", simCard.TargetNumber);
			WritePreferredNetworks(simCard.PreferredNetworks, node);
		}

		/// <summary>
		/// Nothing is written when the check type is NotConfigured, so ReadConnTInfo is never
		/// called and the reader keeps its default. None is written as 0 without a URI, and any
		/// other type is written as 1 with its URI, which reads back as Start.
		/// </summary>
		private static void WriteConnTInfo(Csi.AbstractNetworkInterface ani, XmlNode root)
		{
			if (ani == null || ani.netConnCheckType == Csi.eNetConnCheckType.NotConfigured)
			{
				return;
			}

			XmlNode node = root.OwnerDocument.CreateElement("ConnT");
			root.AppendChild(node);
			AddAttribute(node, "type", (Int64)(ani.netConnCheckType == Csi.eNetConnCheckType.None ? 0 : 1));
			if (ani.netConnCheckType != Csi.eNetConnCheckType.None)
			{
				AddAttribute(node, "uri", ani.nettConnCheckUri);
			}
		}

		/// <summary>
		/// The Networks element is written even when the collection is empty.
		/// </summary>
		private static void WritePreferredNetworks(
			System.Collections.ObjectModel.Collection<Csi.GprsNetwork> networks, XmlNode root)
		{
			XmlNode node = root.OwnerDocument.CreateElement("Networks");
			root.AppendChild(node);

			foreach (Csi.GprsNetwork network in networks)
			{
				WriteNetwork(network, node);
			}
		}

		private static void WriteNetwork(Csi.GprsNetwork net, XmlNode root)
		{
			XmlNode node = root.OwnerDocument.CreateElement("Network");
			root.AppendChild(node);
			AddAttribute(node, "mcc", net.Mcc);
			AddAttribute(node, "mnc", net.Mnc);
		}

		private static void WritePpp(Csi.Ppp ppp, XmlNode root)
		{
			XmlNode node = root.OwnerDocument.CreateElement("PPP");
			root.AppendChild(node);
			AddAttribute(node, "authentication", (UInt32)ppp.Authentication);
			AddAttribute(node, "timeout", ppp.ConnectionTimeout);
			AddAttribute(node, "type", (UInt32)ppp.ConnectionType);
			AddAttribute(node, "password", ppp.Password);
			AddAttribute(node, "phoneNumber", ppp.PhoneNumber);
			AddAttribute(node, "user", ppp.User);
		}

		/// <summary>
		/// Writes the settings as attributes on the node it is given. A PPP element is added only
		/// when Ppp is set.
		/// </summary>
		private static void WriteSerialPort(Csi.SerialPort serialPort, XmlNode node)
		{
			AddAttribute(node, "baudrate", serialPort.Baudrate);
			AddAttribute(node, "handshaking", (UInt32)serialPort.Handshake);
			AddAttribute(node, "dataBits", serialPort.DataBits);
			AddAttribute(node, "stopBits", serialPort.StopBits);
			AddAttribute(node, "parity", (Int64)serialPort.Parity);
			if (serialPort.Ppp != null)
				WritePpp(serialPort.Ppp, node);
		}

		/// <summary>
		/// The security mode is written by its enum description, and the reader parses that back
		/// with EnumInOut.
		/// </summary>
		private static void WriteWlan(Csi.Wlan wlan, XmlNode node)
		{
			AddAttribute(node, "ssid", wlan.Ssid);
			AddAttribute(node, "sec", Cpc.EnumInOut.GetDescription(wlan.WlanSecurity));

			String str;
			if (wlan.WlanSecurity == Csi.eWlanSecurity.WEP_OPEN ||
				wlan.WlanSecurity == Csi.eWlanSecurity.WEP_SHARED ||
				wlan.WlanSecurity == Csi.eWlanSecurity.WPA_PSK ||
				wlan.WlanSecurity == Csi.eWlanSecurity.WPA2_PSK)
			{
				// The key is written only for the WEP and PSK modes, and only when GetMappedText
				// succeeds. Otherwise the attribute is absent and reads back as empty.
				if (wlan.Key.GetMappedText(out str))
					AddAttribute(node, "key", str);
			}

			if (wlan.WlanSecurity == Csi.eWlanSecurity.WPA_EAP ||
				wlan.WlanSecurity == Csi.eWlanSecurity.WPA2_EAP)
			{
				if (wlan.NetAuthent != Csi.eNetAuthent.NONE)
					AddAttribute(node, "auth",
						Helpers.EnumUtils.ToEnumString(wlan.NetAuthent));

				if (!String.IsNullOrEmpty(wlan.EapServerCert))
					AddAttribute(node, "certf", wlan.EapServerCert);

				if (!String.IsNullOrEmpty(wlan.EapServerCertShadowCopy))
					AddAttribute(node, "certsh", wlan.EapServerCertShadowCopy);

				if (!String.IsNullOrEmpty(wlan.EapAnonUser))
					AddAttribute(node, "anon", wlan.EapAnonUser);

				// Unlike the other EAP fields, the user name is written whenever it is non-null,
				// even when it is empty.
				if (wlan.EapUser != null)
					AddAttribute(node, "user", wlan.EapUser);

				if (wlan.EapPassword.GetMappedText(out str))
					AddAttribute(node, "pass", str);
			}

			// This resolves to the NetworkDataInterface overload of WriteNetwork, which Wlan, Lan
			// and RndisUsb all use.
			WriteNetwork(wlan, node);
		}

		private static void WriteLan(Csi.Lan lan, XmlNode node)
		{
			AddAttribute(node, "sec", Cpc.EnumInOut.GetDescription(lan.LanSecurity));
			WriteNetwork(lan, node);
		}

		private static void WriteRndis(Csi.RndisUsb usb, XmlNode node)
		{
			WriteNetwork(usb, node);
		}

		/// <summary>
		/// The element name records DhcpSrv: "ipv4srv" when the interface is a DHCP server, and
		/// "ipv4" otherwise. This is the same test ReadNdiSettings applies when it sees either
		/// name.
		/// </summary>
		private static void WriteNetwork(Csi.NetworkDataInterface ndi, XmlNode root)
		{
			XmlNode node = root.OwnerDocument.CreateElement(ndi.DhcpSrv ? "ipv4srv" : "ipv4");
			root.AppendChild(node);
			if (ndi.DhcpSrv)
			{
				Csi.IPv4SrvSettings ip = ndi.Ipv4Srv;
				AddAttribute(node, "sglclt", ip.SingleClient ? "1" : "0");
				AddAttribute(node, "base", ip.BaseAddr.ToString());
			}
			else
			{
				Csi.IPv4Settings ip = ndi.Ipv4;
				WriteIpv4SubNode(node, ip);
			}

			// ConnT is appended to the interface element, not the ipv4 element, because
			// ReadNdiSettings looks for it among the interface's children.
			WriteConnTInfo(ndi, root);
		}

		private static void WriteIpv4SubNode(XmlNode node, Csi.IPv4Settings ip)
		{
			// Mode is always written, so current readers take the "mode" branch of
			// ReadIpv4SubNode. The dhcp and fback flags are written as well, for the branch that
			// has no mode.
			AddAttribute(node, "mode", (Int64)ip.Mode);
			AddAttribute(node, "dhcp", ip.Dhcp ? "1" : "0");
			if (ip.Mode == Csi.IPv4Settings.IPv4Modes.DhcpFB)
			{
				AddAttribute(node, "fback", "1");
			}
			if (ip.Mode == Csi.IPv4Settings.IPv4Modes.Static ||
				ip.Mode == Csi.IPv4Settings.IPv4Modes.DhcpFB)
			{
				AddAttribute(node, "addr", ip.IpAddr.ToString());
				AddAttribute(node, "mask", ip.IpMask.ToString());
				AddAttribute(node, "gw", ip.DefGW.ToString());
				// The second DNS server is written only when the first exists. A Dns2 set without
				// a Dns1 is therefore not stored.
				if (ip.Dns1 != null)
				{
					AddAttribute(node, "dns1", ip.Dns1.ToString());
					if (ip.Dns2 != null)
					{
						AddAttribute(node, "dns2", ip.Dns2.ToString());
					}
				}
			}
		}
		#endregion writing
		#endregion interfaces
		#endregion read/write
	}
}
