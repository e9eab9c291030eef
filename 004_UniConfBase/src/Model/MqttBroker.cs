using DE.Velmerix.UniConf.Base.Basics;
using DE.Velmerix.UniConf.Base.Storage;

namespace DE.Velmerix.UniConf.Base.Model
{
    /// <summary>
    /// Configuration details for connecting to Mosquitto MQTT-Broker.
    /// </summary>
    public class MqttBroker
    {
        /// <summary>
        /// Null only until Password is first read or written.
        /// </summary>
        private MappedString password;

        /// <summary>
        /// IP address or hostname of the Mosquitto Broker
        /// </summary>
        public string Host { get; set; }

        /// <summary>
        /// Port, where the Mosquitto broker is listening
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// If &quot;true&quot;: Connection to Mosquitto broker should be permanent. Else: Connect for every transmission.
        /// </summary>
        public bool PermanentConn { get; set; }

        /// <summary>
        /// Defines, whether MQTT v3.1 or v3.1.1 shall be used.
        /// </summary>
        public int Protocol { get; set; }

        /// <summary>
        /// Stored without range check, like Port, Protocol and StatusPeriod.
        /// </summary>
        public uint HBeat { get; set; }

        // Options for status messages to the broker -->
        /// <summary>
        /// Topic for a print mask to transmit status information via MQTT
        /// </summary>
        public string StatusTopic { get; set; }

        /// <summary>
        /// Transmission period for status messages that contain information about CFReST itself, converter and e.g. RAM usage
        /// </summary>
        public uint StatusPeriod { get; set; }

        /// <summary>
        /// Authentication method to connect to the MQTT broker (if the default username password method should be replaced through an alternative, fine-grained method)
        /// </summary>
        public eCredTypes CredType { get; set; } = eCredTypes.USERPASS;

        /// <summary>
        /// Username required to access MQTT broker
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// Password required to access MQTT broker (e.g. used in conjunction with credential vault)
        /// </summary>
        public MappedString Password
        {
            // The getter never returns null: a default MappedString is created on first read and
            // kept.
            get { return password ?? (password = new MappedString()); }
            // Null is replaced by a new default MappedString, so clearing the password never
            // leaves the property null.
            set { password = value ?? new MappedString(); }
        }
    }
}
