namespace DE.Velmerix.UniConf.Base.Model.Display
{

    /// <summary>
    /// Represents a display group containing a mix of channels and variables to be transmitted by an MQTT publish element.
    /// </summary>
    public class MqttChannelDisplayGroup : ChannelDisplayGroup
    {
        #region Constructors (1)

        /// <summary>
        /// Initializes a new instance of <see cref="MqttChannelDisplayGroup"/>.
        /// </summary>
        public MqttChannelDisplayGroup() { }

        #endregion Constructors

        #region Properties (2)

        /// <summary>
        /// Gets or sets the MQTT send-period of this MQTT publish element (in ms).
        /// </summary>
        public uint SendPeriod { get; set; }

        /// <summary>
        /// Gets or sets the MQTT topic for this publish element.
        /// </summary>
        public string Topic { get; set; }

        #endregion Properties
    }
}
