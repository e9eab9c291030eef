using System;
using DE.Velmerix.Library.Ucfs;

namespace DE.Velmerix.Library.Ucfs.TCfgGeneric
{
    /// <summary>
    /// Content provider of the key/value transport configuration (stream "TransportConfigEx" of format V0000,
    /// "TransportConfig" of format V0SSL).
    /// </summary>
    public class ITCfgGenericContentProvider : IUcfsContentProvider
    {
        /// <summary>
        /// Internal, so only code of this assembly creates the provider.
        /// </summary>
        internal ITCfgGenericContentProvider()
        {
        }

        /// <summary>Name the provider is registered under with the UcfsRegistry.</summary>
        public static string InterfaceName
        {
            get
            {
                return NativeModule.TCfgGenericInterfaceName;
            }
        }

        /// <summary>Creates an empty transport configuration of this provider.</summary>
        public ITCfgGenericConfiguration CreateConfiguration()
        {
            // The native content is created under the class name ITCfgGenericConfiguration, so
            // renaming the class changes which content the provider makes.
            return this.CreateContent<ITCfgGenericConfiguration>();
        }
    }

    /// <summary>
    /// A transport configuration as named values. Set stores a copy of the value under its name; the logger's
    /// identity is read back from the values named "Device Type", "SerNo", "VIN" and "UUID".
    /// </summary>
    public class ITCfgGenericConfiguration : IUcfsContent
    {
        /// <summary>
        /// The getters read these names, so a value stored by Set under the same name is what they
        /// return.
        /// </summary>
        private const string KeyDeviceType = "Device Type";
        private const string KeySerialNumber = "SerNo";
        private const string KeyVin = "VIN";
        private const string KeyUuid = "UUID";

        internal ITCfgGenericConfiguration(de.velmerix.lib.UCFS.IUCFSContent content)
            : base(content)
        {
        }

        public int DeviceType
        {
            get
            {
                return this.Content.Get<int>(KeyDeviceType);
            }
        }

        public string SerialNumber
        {
            get
            {
                return this.Content.Get<string>(KeySerialNumber);
            }
        }

        public string Vin
        {
            get
            {
                return this.Content.Get<string>(KeyVin);
            }
        }

        /// <summary>Gets the UUID of the configuration (stored as its 16 bytes), empty when none is set.</summary>
        public Guid Uuid
        {
            get
            {
                byte[] uuid = this.Content.Get<byte[]>(KeyUuid);
                // A stored value that is not exactly 16 bytes makes the Guid constructor throw
                // ArgumentException.
                return (uuid != null) ? new Guid(uuid) : Guid.Empty;
            }
        }

        public void Set(string key, bool value)
        {
            // The native Set takes the value first and the name second, and every overload below
            // keeps that order.
            this.Content.Set(value, key);
        }

        public void Set(string key, int value)
        {
            this.Content.Set(value, key);
        }

        public void Set(string key, ushort value)
        {
            this.Content.Set(value, key);
        }

        public void Set(string key, string value)
        {
            this.Content.Set(value, key);
        }

        public void Set(string key, byte[] value)
        {
            this.Content.Set(value, key);
        }

        public void Set(string key, short[][] value)
        {
            this.Content.Set(value, key);
        }
    }
}
