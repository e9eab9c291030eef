namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam
{
        // Addres extension formats according to ASAM documentation 

        /// <summary>
        ///  free addres extention type
        /// </summary>
        /// <remarks>FREE only asam standard if all addresses are without extensions</remarks>
        /// <remarks>ODT and DAQ only asam standard if all addresses are of this extensions</remarks>
        public enum AddressExtensionType
        {
            /// <summary>
            /// free extension mode with own implementation
            /// </summary>
            Free,
            /// <summary>
            /// ODT extension mode (official mode with address extensions)
            /// </summary>
            Odt,
            /// <summary>
            /// not Supported features
            /// </summary>
            Daq = 3
        }
}
