/*
 * Collects the VELMERIX IF_DATA block: it checks the version token, then turns each nested node
 * into a Channel, Device, Bus, Gateway or Settings object. Each child is constructed empty, filled
 * by Parse, and kept only when its HasError is false, so an invalid child is left out without a
 * report. Channels, devices and buses accumulate in file order in collections created by Init,
 * while Gateway and Settings each hold a single object.
 */
using System.Collections.ObjectModel;

namespace DE.Velmerix.Parser.A2L.Data.VelmerixX
{
    public class IfDataVelmerixX : IfData
    {
        internal const string VelmerixX02 = "VELMERIX_X02";
        internal const string VelmerixX03 = "VELMERIX_X03";
        internal const string VelmerixX05 = "VELMERIX_X05";
        internal const string VelmerixX06 = "VELMERIX_X06";
        internal const string VelmerixX07 = "VELMERIX_X07";



        /// <summary>
        /// The version sits at index 1, so at least two tokens are needed.
        /// </summary>
        private const byte MinTokenNumber = 2;
        /// <summary>
        /// Highest version this parser knows. A higher version is reported but still parsed.
        /// </summary>
        private const int CurrentVersion = 4; // supported version

        private int TokenPosVersion = 1;

        internal IfDataVelmerixX()
        {
            // Init must run before Parse, because Parse adds to the collections that Init creates.
            Init();
        }

        /// <summary>
        /// Gateway information from VELMERIX configuration file
        /// </summary>
        public Gateway Gateway { get; set; }

        /// <summary>
        /// List of VELMERIX devices from velmerix configuration file
        /// </summary>
        public Collection<Device> Devices { get; private set; }
        /// <summary>
        /// List of VELMERIX measurement channels from velmerix configuration file
        /// </summary>
        public Collection<Channel> Channels { get; private set; }

        /// <summary>
        /// List of CAN bus description
        /// </summary>
        public Collection<Bus> Buses { get; private set; }
        /// <summary>
        /// Version of measurement file from VELMERIX configuration file
        /// </summary>
        public uint Version { get; internal set; }

        public Settings Settings { get; internal set; }

        internal override void Parse(A2LNode node)
        {
            // If the token check or the version parse fails, Version keeps 0 from Init and no
            // error is reported.
            if (node.CheckTokens(MinTokenNumber) && node.Token[TokenPosVersion].TryParse(out uint ver))
            {
                Version = ver;
                // For example, version 5 against 4 adds one A2LError at the version token's file
                // and line, and parsing of the children goes on.
                if (ver > CurrentVersion)
                {
                    Token z = node.Token[TokenPosVersion];
                    string error = string.Format(Resources.ErrorIfDataVelmerixVersion, ver, CurrentVersion);
                    A2LError err = new A2LError(z.Line, z.File, error);
                    A2LParser.Instance.AddError(err);
                }
            }
            // Nodes of other types are ignored here without a report. A later valid GATEWAY or
            // SETTINGS node replaces an earlier one.
            foreach (var nestNode in node.Elements)
            {
                if (nestNode.Type == Channel.TokenA2LName)
                {
                    var channel = new Channel();
                    channel.Parse(nestNode);
                    if (!channel.HasError)
                    {
                        Channels.Add(channel);
                    }
                }
                else if (nestNode.Type == Device.TokenA2LName)
                {
                    var device = new Device();
                    device.Parse(nestNode);
                    if (!device.HasError)
                    {
                        Devices.Add(device);
                    }
                }
                else if (nestNode.Type == "BUS")
                {
                    var bus = new Bus();
                    bus.Parse(nestNode);
                    if (!bus.HasError)
                    {
                        Buses.Add(bus);
                    }
                }
                else if (nestNode.Type == Gateway.TokenA2LName)
                {
                    var gateway = new Gateway();
                    gateway.Parse(nestNode);
                    if (!gateway.HasError)
                    {
                        Gateway = gateway;
                    }
                }
                else if (nestNode.Type == Settings.A2lName)
                {
                    var settings = new Settings();
                    settings.Parse(nestNode);
                    if (!settings.HasError)
                    {
                        Settings = settings;
                    }
                }
            }
        }

        /// <summary>
        /// The collections are created once here. Devices, Buses and Channels have private setters,
        /// so outside code can change only their contents.
        /// </summary>
        private void Init()
        {
            Devices = new Collection<Device>();
            Buses = new Collection<Bus>();
            Channels = new Collection<Channel>();
            Version = 0;
        }
    }
}
