// Stands in for the maker's AUTOSAR import library (DE.Velmerix.Library.AutosarImport.Data), which is not available here:
// the system described by an ARXML (AUTOSAR 4) file and the way to load it.
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Linq;

namespace DE.Velmerix.Library.AutosarImport.Data
{
    public sealed class ArSystem
    {
        private ArSystem()
        {
        }

        /// <summary>The CAN and Ethernet clusters of the file, in file order.</summary>
        public IList<INetwork> Networks { get; } = new List<INetwork>();

        /// <summary>Reads an ARXML file.</summary>
        /// <exception cref="InvalidDataException">The file is no XML, its root is no AUTOSAR 4 element, a number does not parse
        /// or a reference names no element of the file.</exception>
        public static ArSystem Load(string path)
        {
            XDocument document;
            try
            {
                document = XDocument.Load(path);
            }
            catch (XmlException e)
            {
                throw new InvalidDataException($"'{path}' is no ARXML file: {e.Message}", e);
            }

            if (document.Root.Name != ArxmlReader.Ar4 + "AUTOSAR")
            {
                throw new InvalidDataException($"'{path}' is no AUTOSAR 4 ARXML file (root element '{document.Root.Name}').");
            }

            var system = new ArSystem();
            new ArxmlReader(document.Root).ReadNetworks(system.Networks);
            return system;
        }
    }
}
