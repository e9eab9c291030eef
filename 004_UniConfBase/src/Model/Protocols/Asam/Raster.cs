namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam
{
    using System.Globalization;

    /// <summary>The raster.</summary>
    public abstract class Raster
    {
        /// <summary>Initializes a new instance of the <see cref="Raster"/> class.</summary>
        protected Raster()
        {
        }

        /// <summary>The cycle.</summary>
        public uint Cycle { get; set; }

        /// <summary>The name of the raster.</summary>
        public string Name { get; set; }

        /// <summary>The number.</summary>
        public uint Number { get; set; }

        /// <summary>The short name of the raster.</summary>
        public string ShortName { get; set; }

        /// <summary>The source.</summary>
        public Raster Source { get; internal set; }

        /// <summary>The unit.</summary>
        public virtual uint Unit { get; set; }

        /// <summary>Gets or sets a value indicating whether the raster is user defined.</summary>
        public bool UserDefined { get; set; }

        /// <summary>Converts to string.</summary>
        /// <returns>The converted string.</returns>
        public override string ToString()
        {
            // Gives e.g. "12345678_3"; the hash code part tells apart rasters with the same
            // Number.
            return string.Format(
                        CultureInfo.InvariantCulture,
                        "{0}_{1}",
                        this.GetHashCode(),
                        this.Number);
        }

        internal static void Copy(Raster source, Raster target)
        {
            target.Cycle = source.Cycle;
            // string.Copy throws on null, so Name and ShortName must be set on the source.
            target.Name = string.Copy(source.Name);
            target.Number = source.Number;
            target.ShortName = string.Copy(source.ShortName);
            // Unit is virtual, so a subclass setter may apply its own rules here.
            target.Unit = source.Unit;
            target.UserDefined = source.UserDefined;
        }

        /// <summary>
        /// Takes over only fields that differ from raster.Source, which must be non-null; Number is
        /// never transferred.
        /// </summary>
        internal virtual void Transfer(Raster raster)
        {
            Raster source = raster.Source;
            if (source.Cycle != raster.Cycle)
            {
                this.Cycle = raster.Cycle;
            }

            if (source.Name != raster.Name)
            {
                this.Name = raster.Name;
            }

            if (source.ShortName != raster.ShortName)
            {
                this.ShortName = raster.ShortName;
            }

            if (source.Unit != raster.Unit)
            {
                this.Unit = raster.Unit;
            }

            if (source.UserDefined != raster.UserDefined)
            {
                this.UserDefined = raster.UserDefined;
            }
        }
    }
}
