/*
 * Models a fixed-capacity table of entries filled from slot 0 upward, with a byte budget (Size)
 * and a slot limit fixed at construction. AddElement turns one measurement into one entry,
 * clipping its size to the bytes left, and AddEntry advances both the slot count and the used byte
 * total. Elements and Entries read slots in order and stop at the first empty one, relying on that
 * contiguous filling. Clear empties every slot and resets the counters and address extension. Copy
 * builds a new table with the same number, size and capacity and re-adds the source's entries,
 * sharing the Measurement objects.
 */
namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam
{
    using System.Collections.Generic;

    /// <summary>The object descriptor table.</summary>
    public class Odt
    {
        /// <summary>
        /// entries is both the count of filled slots and the index of the next free slot; used is
        /// the sum of those entries' sizes.
        /// </summary>
        private readonly byte number;
        private uint entries;
        private OdtEntry[] table;
        private uint used;

        /// <summary>Initializes a new instance of the <see cref="Odt"/> class.</summary>
        /// <param name="number">The number.</param>
        /// <param name="size">The size.</param>
        /// <param name="maxEntries">The max entries.</param>
        public Odt(byte number, uint size, byte maxEntries)
        {
            this.number = number;
            this.Size = size;
            this.MaxEntries = maxEntries;
            // The array length is fixed here from maxEntries; assigning MaxEntries later changes
            // the limit checked in AddElement but not this array's length.
            this.table = new OdtEntry[this.MaxEntries];
            // Stays null until the first AddElement or Copy sets it, and Clear returns it to null.
            this.AddressExtension = null;
        }

        /// <summary>Gets or sets the address extension.</summary>
        /// <value>The address extension.</value>
#pragma warning disable 1591
        public byte? AddressExtension { get; set; }

        /// <summary>Gets the elements.</summary>
        /// <value>The elements.</value>
        public IList<Measurement> Elements
        {
            get
            {
                List<Measurement> measurements = new List<Measurement>();
                // Slots are filled contiguously, so the first null slot ends the scan.
                foreach (OdtEntry entry in this.table)
                {
                    if (entry == null)
                    {
                        break;
                    }

                    if (entry.Variables.Count != 0)
                    {
                        foreach (Measurement item in entry.Variables)
                        {
                            // Only variables whose Address equals the entry's start address are
                            // returned, so each entry contributes those measurements that start at
                            // its address.
                            if (entry.Address == item.Address)
                            {
                                measurements.Add(item);
                            }
                        }
                    }
                }

                return measurements;
            }
        }

        /// <summary>Gets the ODT entries.</summary>
        /// <value>the entries.</value>
        public IList<OdtEntry> Entries
        {
            get
            {
                // Returns filled entries that hold at least one variable, in slot order.
                List<OdtEntry> entries = new List<OdtEntry>();
                foreach (OdtEntry entry in this.table)
                {
                    if (entry == null)
                    {
                        break;
                    }

                    if (entry.Variables.Count != 0)
                    {
                        entries.Add(entry);
                    }
                }

                return entries;
            }
        }

        /// <summary>Gets the entries count.</summary>
        /// <value>The entries count.</value>
        public uint EntriesCount
        {
            get
            {
                return this.entries;
            }
        }

        /// <summary>Gets the remaining.</summary>
        /// <value>The remaining.</value>
        public uint Remaining
        {
            get
            {
                // Example: Size 8 with 5 bytes used leaves 3.
                return this.Size - this.Used;
            }
        }

        /// <summary>Gets or sets the size.</summary>
        /// <value>The size.</value>
        public uint Size { get; set; }

        /// <summary>Gets the max entries.</summary>
        /// <value>The max entries.</value>
        public byte MaxEntries { get; set; }

        /// <summary>Gets the used.</summary>
        /// <value>The used.</value>
        public uint Used
        {
            get
            {
                return this.used;
            }
        }

        /// <summary>Gets the number.</summary>
        /// <value>The number.</value>
        internal byte Number
        {
            get
            {
                return this.number;
            }
        }

        /// <summary>Adds the element.</summary>
        /// <param name="element">The element.</param>
        /// <param name="address">The address.</param>
        /// <param name="size">The size.</param>
        /// <returns>The number of added bytes.</returns>
        public uint AddElement(Measurement element, uint address, uint size)
        {
            // A full table, by slot count or by bytes, adds nothing and returns 0, which tells the
            // caller no bytes were placed.
            if (this.entries >= this.MaxEntries)
            {
                return 0;
            }

            if (this.used >= this.Size)
            {
                return 0;
            }

            if (this.entries == 0)
            {
                // The first element fixes the table-wide address extension; later elements are not
                // compared against it.
                this.AddressExtension = (byte)element.AddressExtension;
            }

            // reserve space if needed
            uint finalSize = size;
            // Example: Size 8, 6 bytes used, requested size 4 gives finalSize 2; the caller gets 2
            // back and must place the remaining bytes elsewhere.
            if (finalSize > this.Remaining)
            {
                finalSize = this.Remaining;
            }

            // 4. create ODT entry
            OdtEntry entry = new OdtEntry()
            {
                Address = address,
                AddressExtension = (byte)element.AddressExtension,
                Size = finalSize
            };
            entry.Variables.Add(element);

            // 5. append it to ODT
            this.AddEntry(entry);
            // The returned count equals the bytes added to Used.
            return finalSize;
        }

        /// <summary>
        /// Rounds Remaining down to a multiple of the granularity, e.g. Remaining 7 with
        /// granularity 4 gives 7 - 3 = 4; a granularity of 0 raises DivideByZeroException.
        /// </summary>
        public uint UsableRemainingBytesAG(byte adressGranularity)
        {
            return this.Remaining - (this.Remaining % adressGranularity);
        }

        /// <summary>
        /// Same rounding applied to the whole Size, e.g. Size 10 with granularity 4 gives 8.
        /// </summary>
        public uint UsableSizeAG(byte adressGranularity)
        {
            return this.Size - (this.Size % adressGranularity);
        }

        /// <summary>
        /// The copy has the same number, size and slot capacity, so every source entry fits.
        /// </summary>
        internal static Odt Copy(Odt odt)
        {
            Odt copy = new Odt(odt.Number, odt.Size, odt.MaxEntries);
            Copy(odt, copy);
            return copy;
        }

        internal void Clear()
        {
            // Each entry's variable list is emptied before its slot is released.
            for (int i = 0; i < this.table.Length; i++)
            {
                if (this.table[i] != null)
                {
                    this.table[i].Variables.Clear();
                    this.table[i] = null;
                }
            }

            this.used = 0;
            this.entries = 0;
            this.AddressExtension = null;
        }

        /// <summary>
        /// Copies only what Entries returns, so entries with no variables and slots after the first
        /// empty one are dropped. Each entry gets its own variable list holding the same
        /// Measurement objects.
        /// </summary>
        private static void Copy(Odt source, Odt target)
        {
            target.AddressExtension = source.AddressExtension;
            IList<OdtEntry> entries = source.Entries;
            for (int i = 0; i < entries.Count; i++)
            {
                OdtEntry entry = entries[i];
                OdtEntry odtEntry = new OdtEntry();
                odtEntry.Address = entry.Address;
                odtEntry.AddressExtension = entry.AddressExtension;
                odtEntry.Size = entry.Size;
                foreach (Measurement item in entry.Variables)
                {
                    odtEntry.Variables.Add(item);
                }

                target.AddEntry(odtEntry);
            }
        }

        /// <summary>
        /// No bounds check here; AddElement checks the slot limit first, and Copy targets a table
        /// with the source's capacity.
        /// </summary>
        private void AddEntry(OdtEntry entry)
        {
            this.table[this.entries++] = entry;
            this.used += entry.Size;
        }
    }
#pragma warning restore 1591
}
