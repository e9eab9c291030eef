/*
 * Reads the sensor mesh tables held under a device. A MESH_TABLES node carries a version and
 * contains MESH_TAB nodes, and each MESH_TAB holds MESH_ENTRY nodes with four numeric values. Each
 * level parses its own tokens, then builds child objects and keeps only those whose HasError stays
 * false. Child nodes of any other type are passed to A2LParser.Instance.ReportUnknownNode together
 * with the parent's type.
 */
using System.Collections.ObjectModel;

namespace DE.Velmerix.Parser.A2L.Data.VelmerixX
{
     /// <summary>
     /// One mesh point: sensor value, physical value, voltage and output, in that token order.
     /// </summary>
     public class MeshEntry : AbstractElement
    {
        internal const string A2lName = "MESH_ENTRY";

        private const int MinTokenNumber = 4;

        private const int TokenPosSense = 0;
        private const int TokenPosPhys = 1;
        private const int TokenPosVoltage = 2;
        private const int TokenPosOutput = 3;

        internal MeshEntry()
        {
        }

        public double Sensor { get; internal set; }
        public double Physical { get; internal set; }
        public ulong Voltage { get; internal set; }

        public uint Output { get; internal set; }

        internal void Parse(A2LNode node)
        {
            // Every failure sets Skip alongside HasError, and MeshTable then leaves the entry out
            // of Entries.
            if (!node.CheckTokens(MinTokenNumber))
            {
                HasError = true;
                Skip = true;
                return;
            }

            var token = node.Token;
            if (token[TokenPosSense].TryParse(out double val))
                Sensor = val;
            else
            {
                HasError = true;
                Skip = true;
            }

            if (token[TokenPosPhys].TryParse(out val))
                Physical = val;
            else
            {
                HasError = true;
                Skip = true;
            }

            // Voltage is read as an unsigned integer, while Sensor and Physical are doubles.
            if (token[TokenPosVoltage].TryParse(out ulong v))
                Voltage = v;
            else
            {
                HasError = true;
                Skip = true;
            }

            if (token[TokenPosOutput].TryParse(out uint o))
                Output = o;
            else
            {
                HasError = true;
                Skip = true;
            }
        }
    }

    public class MeshTable : AbstractElement
    {
        internal const string A2lName = "MESH_TAB";

        /// <summary>
        /// TokenPosNumber is never assigned, so it stays 0. The tokens are therefore read as
        /// number, name and declared count.
        /// </summary>
        private int TokenPosNumber;
        private int MinTokenNumber = 3;
        private int TokenPosName = 1;
        private int TokenPosCount = 2;

        internal MeshTable()
        {
            Entries = new Collection<MeshEntry>();
        }

        public uint Number { get; internal set; }
        public string Name { get; internal set; }
        /// <summary>
        /// Derived from the parsed entries, not from the declared count token.
        /// </summary>
        public uint EntryCount => (uint) Entries.Count;
        public Collection<MeshEntry> Entries { get; internal set; }

        internal void Parse(A2LNode node)
        {
            if (!node.CheckTokens(MinTokenNumber))
            {
                HasError = true;
                return;
            }

            var token = node.Token;
            if (token[TokenPosNumber].TryParse(out uint val))
                Number = val;
            else
                HasError = true;
            Name = token[TokenPosName].Value;

            // The declared count is only checked to be a number. For example, a table that
            // declares 5 but has 3 valid entries reports an EntryCount of 3.
            if (!token[TokenPosCount].TryParse(out val))
                HasError = true;

            // Entries are added in node order, and invalid ones are left out without a report.
            foreach (var nestNode in node.Elements)
            {
                if (nestNode.Type == "MESH_ENTRY")
                {
                    var entry = new MeshEntry();
                    entry.Parse(nestNode);
                    if (!entry.HasError)
                    {
                        Entries.Add(entry);
                    }
                }
                else
                {
                    A2LParser.Instance.ReportUnknownNode(nestNode, node.Type);
                }
            }
        }
    }

    /// <summary>
    /// Root of the mesh data; Device.Parse creates it for a MESH_TABLES child node.
    /// </summary>
    public class MeshTables : AbstractElement
    {
        internal const string A2lName = "MESH_TABLES";
        private const int MinTokenNumber = 1;
        private const int TokenPosVersion = 0;
        internal MeshTables()
        {
            Tables = new Collection<MeshTable>();
        }

        public uint Version { get; internal set; }
        public Collection<MeshTable> Tables { get; internal set; }

        internal void Parse(A2LNode node)
        {
            if (!node.CheckTokens(MinTokenNumber))
            {
                HasError = true;
                return;
            }
            var token = node.Token;
            // A bad version flags the MeshTables object, so Device keeps no tables even when the
            // MESH_TAB nodes are valid.
            if (token[TokenPosVersion].TryParse(out uint u))
                Version = u;
            else
                HasError = true;

            foreach (var nestNode in node.Elements)
            {
                if (nestNode.Type == "MESH_TAB")
                {
                    MeshTable data = new MeshTable();
                    data.Parse(nestNode);
                    if (!data.HasError)
                    {
                        Tables.Add(data);
                    }
                }
                else
                {
                    A2LParser.Instance.ReportUnknownNode(nestNode, node.Type);
                }
            }
        }
    }
}
