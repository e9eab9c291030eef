using System;
using System.Collections.Generic;

namespace DE.Velmerix.UniConf.Base.Basics
{
    /// <summary>
    /// Hands out unique identifiers. <see cref="uint.MaxValue"/> means that no identifier is left.
    /// </summary>
    public class IdManager
    {
        /// <summary>The identifiers 0 to reserved are in use unless freed.</summary>
        private readonly uint reserved;

        /// <summary>Identifiers up to <see cref="reserved"/> that were freed.</summary>
        private readonly SortedSet<uint> freed = new SortedSet<uint>();

        /// <summary>Identifiers above <see cref="reserved"/> that are in use.</summary>
        private readonly HashSet<uint> used = new HashSet<uint>();

        /// <summary>
        /// Initializes a new instance of the <see cref="IdManager"/> class: every identifier from 1 on is available.
        /// </summary>
        public IdManager()
            : this(0)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IdManager"/> class: the identifiers up to
        /// <paramref name="reserved"/> are in use until they are freed, the ones above are available.
        /// </summary>
        public IdManager(uint reserved)
        {
            // With reserved 0 the identifier 0 counts as in use, so Next starts at 1.
            this.reserved = reserved;
        }

        /// <summary>
        /// Takes the lowest available identifier.
        /// </summary>
        /// <returns>The identifier, or <see cref="uint.MaxValue"/> if none is left.</returns>
        public uint Next()
        {
            // Freed identifiers all lie at or below reserved, thus below every other candidate, so
            // the lowest freed one comes first.
            if (freed.Count > 0)
            {
                uint id = freed.Min;
                freed.Remove(id);
                return id;
            }

            // id > reserved stops the loop when reserved + 1 wraps to 0; uint.MaxValue is never
            // handed out because it marks that none is left.
            for (uint id = reserved + 1; id > reserved && id < uint.MaxValue; id++)
            {
                if (used.Add(id))
                {
                    return id;
                }
            }
            return uint.MaxValue;
        }

        /// <summary>
        /// Marks an identifier as in use.
        /// </summary>
        public void Use(uint id)
        {
            // Identifiers up to reserved are in use while absent from freed, those above while
            // present in used.
            if (id <= reserved)
            {
                freed.Remove(id);
            }
            else
            {
                used.Add(id);
            }
        }

        /// <summary>
        /// Makes an identifier available again.
        /// </summary>
        public void Free(uint id)
        {
            // uint.MaxValue is the marker for none left, not a real identifier, so freeing it does
            // nothing.
            if (id == uint.MaxValue)
            {
                return;
            }
            if (id <= reserved)
            {
                freed.Add(id);
            }
            else
            {
                used.Remove(id);
            }
        }

        /// <summary>
        /// Tells whether an identifier is available.
        /// </summary>
        public bool IsAvailable(uint id)
        {
            if (id == uint.MaxValue)
            {
                return false;
            }
            return id <= reserved ? freed.Contains(id) : !used.Contains(id);
        }

        /// <summary>
        /// Finds the lowest identifier (from 1 on) that is not in the given list.
        /// </summary>
        public static uint GetAvailableId(IEnumerable<uint> ids)
        {
            // A null list counts as empty, giving 1. If 1 to uint.MaxValue - 1 are all taken,
            // uint.MaxValue is returned, meaning none left.
            var taken = ids == null ? new HashSet<uint>() : new HashSet<uint>(ids);
            uint id = 1;
            while (taken.Contains(id) && id < uint.MaxValue)
            {
                id++;
            }
            return id;
        }
    }
}
