using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Xml.Serialization;
using DE.Velmerix.UniConf.Base.Basics;
using DE.Velmerix.UniConf.Base.Basics.Exceptions;
using DE.Velmerix.UniConf.Base.Interfaces;

namespace DE.Velmerix.UniConf.Base.Model.Protocols.J1939
{
    /// <summary>
    /// J1939 ECU written as element J1939_ECU. It holds the address-claim fields and the parameter
    /// groups the ECU supports.
    /// </summary>
    [Serializable]
    [NS.J1939.XmlClassDepiction(ElementName = "J1939_ECU")]
    public class EcuDevice : CanDevice
    {
        #region attributes

        private uint address;

        private bool arbitraryAddressCapable;

        private uint ecuInstance;

        private uint function;

        private uint functionInstance;

        private uint identityNumber;

        private uint industryGroup;
        private uint manufacturerCode;

        private uint vehicleSystem;

        private uint vehicleSystemInstance;

        /// <summary>
        /// Created once in the constructor and never reassigned. XmlSerializer appends PG elements
        /// to this instance through the get-only property.
        /// </summary>
        private Collection<ParameterGroup> parameterGroups;

        #endregion attributes

        public EcuDevice()
        {
            this.parameterGroups = new Collection<ParameterGroup>();
        }

        /// <summary>
        /// Gets or sets the source address of this ECU. This is the address for transmitting and receiving
        /// J1939 commands. Valid value range is [0x80, 0xFD].
        /// </summary>
        [XmlAttribute]
        [NS.J1939.XmlAttributeDepiction(ElementName = "J1939_ECU", FieldName = "address", IsNecessary = false)]
        public uint Address
        {
            get => this.address;

            // Stored as given.
            set => this.address = value;
        }

        /// <summary>
        /// Gets or sets the ECU instance which must be 0...15 and is used to distinguish between different instances of a function.
        /// </summary>
        [XmlElement("ecu_instance")]
        [NS.J1939.XmlElementDepiction(ElementName = "J1939_ECU", FieldName = "ecuInstance", IsNecessary = false)]
        public uint EcuInstance
        {
            get => this.ecuInstance;
            set => this.ecuInstance = value;
        }

        /// <summary>
        /// Gets or sets the function field in address claim message. According to J1939 it is must be assigned to vehicle system (<see cref="VehicleSystem"/>)
        /// </summary>
        [XmlElement]
        [NS.J1939.XmlElementDepiction(ElementName = "J1939_ECU", FieldName = "function", IsNecessary = false)]
        public uint Function
        {
            get => this.function;
            set => this.function = value;
        }

        /// <summary>
        /// Gets or sets the function instance of an ECU which must be 0...31 and is used to distinguish between different instances of a function.
        /// </summary>
        [XmlElement("function_instance")]
        [NS.J1939.XmlElementDepiction(ElementName = "J1939_ECU", FieldName = "functionInstance", IsNecessary = false)]
        public uint FunctionInstance
        {
            get => this.functionInstance;
            set => this.functionInstance = value;
        }

        /// <summary>
        /// Gets all supported parameter groups of this ECU (device).
        /// </summary>
        [NS.J1939.XmlElementDepiction(ElementName = "PG", FieldName = "this.ParameterGroups", IsNecessary = false)]
        [XmlElement("PG")]
        public Collection<ParameterGroup> ParameterGroups
        {
            // Adding through this collection directly skips the null and PGN checks of
            // AddParameter.
            get => this.parameterGroups;
        }

        /// <summary>
        /// Gets or sets identity number of this ECU.
        /// </summary>
        [XmlElement("identity_number")]
        [NS.J1939.XmlElementDepiction(ElementName = "J1939_ECU", FieldName = "identityNumber", IsNecessary = false)]
        public uint IdentityNumber
        {
            get => this.identityNumber;
            set => this.identityNumber = value;
        }

        [XmlElement("industry_group")]
        [NS.J1939.XmlElementDepiction(ElementName = "J1939_ECU", FieldName = "industryGroup", IsNecessary = false)]
        public uint IndustryGroup
        {
            get => this.industryGroup;
            set => this.industryGroup = value;
        }

        /// <summary>
        /// Determines whether this ECU has ability of arbitrary address capable (ARAC).
        /// </summary>
        [XmlAttribute]
        [NS.J1939.XmlAttributeDepiction(ElementName = "J1939_ECU", FieldName = "IsArbitraryAddressCapable", IsNecessary = false)]
        public bool IsArbitraryAddressCapable
        {
            get => this.arbitraryAddressCapable;
            set => this.arbitraryAddressCapable = value;
        }

        /// <summary>
        /// Gets or sets the manufacturer code of this ECU
        /// </summary>
        [XmlElement("manufacturer_code")]
        [NS.J1939.XmlElementDepiction(ElementName = "J1939_ECU", FieldName = "manufacturerCode", IsNecessary = false)]
        public uint ManufacturerCode
        {
            get => this.manufacturerCode;
            set => this.manufacturerCode = value;
        }

        /// <summary>
        /// Gets or sets the vehicle system field in address claim message according to J1939.
        /// </summary>
        [XmlElement("vehicle_system")]
        [NS.J1939.XmlElementDepiction(ElementName = "J1939_ECU", FieldName = "vehicleSystem", IsNecessary = false)]
        public uint VehicleSystem
        {
            get => this.vehicleSystem;
            set => this.vehicleSystem = value;
        }

        /// <summary>
        /// Gets or sets the vehicle system instance field in address claim message according to J1939.
        /// </summary>
        [XmlElement("vehicle_system_instance")]
        [NS.J1939.XmlElementDepiction(ElementName = "J1939_ECU", FieldName = "vehicleSystemInstance", IsNecessary = false)]
        public uint VehicleSystemInstance
        {
            get => this.vehicleSystemInstance;
            set => this.vehicleSystemInstance = value;
        }

        /// <summary>
        /// Add parameter group which is supported by this ECU
        /// </summary>
        /// <param name="group">The parameter group that should be added</param>
        /// <exception cref="ArgumentNullException">passed parameter group is null</exception>
        /// <exception cref="ArgumentException">passed parameter group is already added to this ECU</exception>
        public void AddParameter(ParameterGroup group)
        {
            // The null check comes first, so the PGN comparison below never reads from a null
            // group.
            if (group == null)
            {
                throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
            }

            foreach (var parameterGroup in this.parameterGroups)
            {
                // A group is a duplicate if it is the same object or has the same PGN. Groups
                // added here therefore have unique PGNs within one ECU. Example: a new object
                // whose Pgn equals an existing group's Pgn is rejected with ArgumentException.
                if (ReferenceEquals(parameterGroup, group) || parameterGroup.Pgn == group.Pgn)
                {
                    var paramInfos = MethodBase.GetCurrentMethod().GetParameters();
                    throw new ArgumentException(Resources.ArgumentExceptionAdd, paramInfos[0].Name);
                }
            }

            // Groups keep the order in which they were added.
            this.parameterGroups.Add(group);
        }

        /// <summary>
        /// Removes passed <paramref name="group"/> PG from this control unit.
        /// </summary>
        /// <param name="group">The group to remove.</param>
        /// <returns><c>true</c> if group was found and removed, <c>false</c> otherwise</returns>
        /// <exception cref="ArgumentNullException">passed parameter group is null</exception>
        public bool RemoveParameterGroup(ParameterGroup group)
        {
            if (group == null)
            {
                throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
            }

            // Matching uses the collection's equality, not the PGN check of AddParameter. Returns
            // false if nothing was removed.
            return this.parameterGroups.Remove(group);
        }
    }
}
