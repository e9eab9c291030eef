using System;
using DE.Velmerix.UniConf.Base.Interfaces;
using DE.Velmerix.UniConf.Base.Storage;
using DE.Velmerix.UniConf.Base.Storage.Implementation.DataStorage;

namespace DE.Velmerix.UniConf.Base.Model
{
    /// <summary>
    /// Represents a Configuration for the transport layer
    /// </summary>
    public class TransportConfiguration
    {
        /// <summary>
        /// Several values are paired. DurationEnd, DurationPeriod, DurationStartUp, FastRetryTime
        /// and SlowRetryTime can only be set while Klemme15End, Period, StartUpTime, FastRetryCount
        /// or SlowRetryCount respectively is nonzero. Set the controlling value first when filling
        /// an instance.
        /// </summary>
        private string comment;
        private bool continueEnd;
        private uint durationEnd;

        private uint durationPeriod;
        private uint durationStartUp;

        private uint fastRetryCount;
        private uint fastRetryTime;
        private uint fileSize;

        private uint id;
        private uint klemme15End;
        private string name;
        private uint period;

        private uint slowRetryCount;
        private uint slowRetryTime;
        private uint startUpTime;
        private IStorageServer target;
        private IInterface iface;

        /// <summary>
        /// Gets or sets the comment.
        /// </summary>
        /// <value>The comment.</value>
        /// <exception cref="ArgumentNullException">
        /// <para>The value of a string set by this property must not be null.</para>
        /// </exception>
        public string Comment
        {
            get
            {
                return this.comment;
            }

            set
            {
                // Null is rejected; an empty string is accepted.
                if (value == null)
                {
                    throw new ArgumentNullException(System.Reflection.MethodBase.GetCurrentMethod().Name, Resources.ArgumentNullException);
                }

                this.comment = value;
            }
        }

        /// <summary>
        /// Gets or sets the continue end.
        /// </summary>
        /// <value>The continue end.</value>
        public bool ContinueEnd
        {
            get
            {
                return this.continueEnd;
            }

            set
            {
                this.continueEnd = value;
            }
        }

        /// <summary>
        /// Gets or sets the duration to stop.i
        /// </summary>
        /// <value>The duration to stop.</value>
        /// <exception cref="InvalidOperationException">
        /// <para>Property set is prohibited if property Klemme15End not set.</para>
        /// </exception>
        public uint DurationEnd
        {
            get
            {
                return this.durationEnd;
            }

            set
            {
                // Requires Klemme15End to be set first. Setting Klemme15End to 0 later resets this
                // value to 0.
                if (this.klemme15End == 0)
                {
                    var methodName = System.Reflection.MethodBase.GetCurrentMethod();
                    throw new InvalidOperationException(Resources.InvalidOperationExceptionDurationEnd);
                }

                this.durationEnd = value;
            }
        }

        /// <summary>
        /// Gets or sets the duration period.
        /// </summary>
        /// <value>The duration period.</value>
        /// <exception cref="InvalidOperationException">
        /// <para>Property Period must initialized first.</para>
        /// </exception>
        public uint DurationPeriod
        {
            get
            {
                return this.durationPeriod;
            }

            set
            {
                // Requires Period to be set first. Setting Period to 0 later resets this value to
                // 0.
                if (this.period == 0)
                {
                    throw new InvalidOperationException(Resources.InvalidOperationExceptionDurationPeriod);
                }

                this.durationPeriod = value;
            }
        }

        /// <summary>
        /// Gets or sets the duration start up.
        /// </summary>
        /// <value>The duration start up.</value>
        /// <exception cref="InvalidOperationException">
        /// <para>Property set is prohibited if property StartUpTime not set.</para>
        /// </exception>
        public uint DurationStartUp
        {
            get
            {
                return this.durationStartUp;
            }

            set
            {
                // Requires StartUpTime to be set first. Setting StartUpTime to 0 later resets this
                // value to 0.
                if (this.startUpTime == 0)
                {
                    throw new InvalidOperationException(Resources.InvalidOperationExceptionDurationStartUp);
                }

                this.durationStartUp = value;
            }
        }

        /// <summary>
        /// Gets or sets the fast retry count.
        /// </summary>
        /// <value>The fast retry count.</value>
        public uint FastRetryCount
        {
            get
            {
                return this.fastRetryCount;
            }

            set
            {
                // Zero also clears FastRetryTime, which may only hold a value while the count is
                // nonzero.
                if (value == 0)
                {
                    this.fastRetryTime = 0;
                }

                this.fastRetryCount = value;
            }
        }

        /// <summary>
        /// Gets or sets the fast retry time.
        /// </summary>
        /// <value>The fast retry time.</value>
        /// <exception cref="InvalidOperationException">
        /// <para>Property FastRetryCount must be set not zero.</para>
        /// </exception>
        public uint FastRetryTime
        {
            get
            {
                return this.fastRetryTime;
            }

            set
            {
                // Setting FastRetryCount to 0 later resets this value to 0.
                if (this.fastRetryCount == 0)
                {
                    throw new InvalidOperationException(Resources.InvalidOperationExceptionFastRetryTime);
                }

                this.fastRetryTime = value;
            }
        }

        /// <summary>
        /// Gets or sets the size of the file.
        /// </summary>
        /// <value>The size of the file.</value>
        /// <exception cref="ArgumentException">
        /// <para>Argument must not be null.</para>
        /// </exception>
        public uint FileSize
        {
            get
            {
                return this.fileSize;
            }

            set
            {
                // Zero is rejected; any other size is accepted.
                if (value == 0)
                {
                    var methodName = System.Reflection.MethodBase.GetCurrentMethod();
                    throw new ArgumentException(Resources.ArgumentExceptionValue, methodName.Name);
                }

                this.fileSize = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [group filled].
        /// </summary>
        /// <value><c>true</c> if [group filled]; otherwise, <c>false</c>.</value>
        public bool GroupFilled { get; set; }

        /// <summary>
        /// Gets or sets the target.
        /// </summary>
        /// <value>The target.</value>
        public IStorageServer Target
        {
            get { return this.target; }
            set { this.target = value; }
        }

        /// <summary>
        /// Gets or sets the interface.
        /// </summary>
        /// <value>The hardware interface.</value>
        public IInterface HardwareInterface
        {
            get { return this.iface; }
            set { this.iface = value; }
        }

        /// <summary>
        /// Gets or sets the ID.
        /// </summary>
        /// <value>The ID.</value>
        public uint Id
        {
            get
            {
                return this.id;
            }

            // Only code in this assembly can assign the ID.
            internal set
            {
                this.id = value;
            }
        }

        /// <summary>
        /// Gets or sets the Klemme15End.
        /// </summary>
        /// <value>The Klemme15End.</value>
        public uint Klemme15End
        {
            get
            {
                return this.klemme15End;
            }

            set
            {
                // Clears DurationEnd so a zero Klemme15End never leaves a duration set.
                if (value == 0)
                {
                    this.durationEnd = 0;
                }

                this.klemme15End = value;
            }
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        /// <exception cref="ArgumentNullException">
        /// <para>Argument must not be null.</para>
        /// </exception>
        public string Name
        {
            get
            {
                return this.name;
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException(System.Reflection.MethodBase.GetCurrentMethod().Name, Resources.ArgumentNullException);
                }

                this.name = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether Net is available.
        /// </summary>
        /// <value>The Net.</value>
        public bool NetAvailable { get; set; }

        /// <summary>
        /// Gets or sets the period.
        /// </summary>
        /// <value>The period.</value>
        public uint Period
        {
            get
            {
                return this.period;
            }

            set
            {
                // Clears DurationPeriod so a zero Period never leaves a duration set.
                if (value == 0)
                {
                    this.durationPeriod = 0;
                }

                this.period = value;
            }
        }

        /// <summary>
        /// Gets or sets the slow retry count.
        /// </summary>
        /// <value>The slow retry count.</value>
        public uint SlowRetryCount
        {
            get
            {
                return this.slowRetryCount;
            }

            set
            {
                // Unlike FastRetryCount, setting zero here leaves SlowRetryTime unchanged.
                this.slowRetryCount = value;
            }
        }

        /// <summary>
        /// Gets or sets the compression flag
        /// </summary>
        /// <value>The compression flag</value>
        public uint CompressionType { get; set; }

        /// <summary>
        /// Gets or sets the slow retry time.
        /// </summary>
        /// <value>The slow retry time.</value>
        /// <exception cref="InvalidOperationException">
        /// <para>Property SlowRetryCount must be set nonzero</para>
        /// </exception>
        public uint SlowRetryTime
        {
            get
            {
                return this.slowRetryTime;
            }

            set
            {
                if (this.slowRetryCount == 0)
                {
                    var methodName = System.Reflection.MethodBase.GetCurrentMethod();
                    throw new InvalidOperationException(Resources.InvalidOperationExceptionSlowRetryTime);
                }

                this.slowRetryTime = value;
            }
        }

        /// <summary>
        /// Gets or sets the start up time.
        /// </summary>
        /// <value>The start up time.</value>
        public uint StartUpTime
        {
            get
            {
                return this.startUpTime;
            }

            set
            {
                // Clears DurationStartUp so a zero StartUpTime never leaves a duration set.
                if (value == 0)
                {
                    this.durationStartUp = 0;
                }

                this.startUpTime = value;
            }
        }

        /// <summary>
        /// Gets or sets the universally unique identifier.
        /// </summary>
        /// <value>
        /// The uuid.
        /// </value>
        public Guid Uuid { get; set; }
        
        public MqttBroker MqttBrokerInfo { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is WPA-Enterprise (EAP-TLS).
        /// </summary>
        /// <value><c>true</c> if this instance is WPA-Enterprise; otherwise, <c>false</c>.</value>
        public bool IsWpaEntp
        {
            get
            {
                var wlanInterface = this.HardwareInterface as Wlan;
                // Every security value ordered at or above WPA_EAP in eWlanSecurity counts as
                // enterprise, so the enum order matters. Non-WLAN or missing interfaces give
                // false.
                return wlanInterface != null &&
                       wlanInterface.WlanSecurity >= eWlanSecurity.WPA_EAP;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is MEDAP.
        /// </summary>
        /// <value><c>true</c> if this instance is MEDAP; otherwise, <c>false</c>.</value>
        public bool IsMedap
        {
            get
            {
                // Also false when Target is null.
                return this.Target is MedapServer;
            }
        }

        /// <summary>
        /// True when any target field is longer than 31: host, path, user name, or the binary
        /// length of the password. Missing parts count as length 0, so a 32-character host name
        /// alone makes it true.
        /// </summary>
        public bool IsLongNames
        {
            get
            {
                var t = Target;
                if (t == null)
                {
                    return false;
                }
                return (t.Location?.DnsSafeHost ?? string.Empty).Length > 31
                       || (t.Location?.AbsolutePath ?? string.Empty).Length > 31
                       || (t.UserName ?? string.Empty).Length > 31
                       || (t.Password?.GetBinaryLength() ?? 0) > 31;
            }
        }

        public bool UseDeviceCerts
        {
            get
            {
                var t = Target;
                if (t == null)
                {
                    return false;
                }
                // BOTH makes this and UseUserPass true together.
                return t.CredType == eCredTypes.CERTIFICATE || t.CredType == eCredTypes.BOTH;
            }
        }

        public bool UseUserPass
        {
            get
            {
                var t = Target;
                if (t == null)
                {
                    return false;
                }
                return t.CredType == eCredTypes.USERPASS || t.CredType == eCredTypes.BOTH;
            }
        }

        public bool IsExtendedCfg
        {
            get
            {
                // True for any of these server types, or when any feature beyond the basic set is
                // used: long names, device certificates, an MQTT broker, or nonzero compression. A
                // null Target fails the type checks and the three helper properties.
                return this.Target is MedapServer || this.Target is HttpServer || this.Target is HttpsServer ||
                       this.Target is FtpsServer || this.Target is AzureBlobServer ||
                       this.IsLongNames || this.UseDeviceCerts ||
                       this.MqttBrokerInfo != null || this.CompressionType != 0;
            }
        }
    }
}
