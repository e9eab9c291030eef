namespace DE.Velmerix.UniConf.Base.Model.Display
{
    /// <summary>
    /// Base class representing a group of items displayed together.
    /// </summary>
    public class DisplayGroup : IDisplayGroup
    {

        #region Constructors (1)

        /// <summary>
        /// Initializes a new instance of <see cref="DisplayGroup"/>.
        /// </summary>
        public DisplayGroup() { }

        #endregion Constructors

        #region Properties (1)

        /// <summary>
        /// Gets or sets the name of this display group. 
        /// </summary>
        public string Name { get; set; }

        #endregion Properties

    }
}
