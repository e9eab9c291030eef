using System;
using System.Reflection;

namespace DE.Velmerix.UniConf.Base.Model.Segmentations
{
    /// <summary>
    /// Class represents segmentation of a <see cref="Measurement">measurement</see>.
    /// </summary>
    public abstract class AbstractSegmentation : ISegmentation
    {
        #region attributes

        /// <summary>
        /// Name and comment start empty and their setters reject null, so neither is ever null.
        /// </summary>
        private string comment = string.Empty;

        private uint id;

        private string name = string.Empty;

        #endregion attributes

        /// <summary>
        /// Gets or sets optional comment to this segmentation.
        /// </summary>
        public virtual string Comment
        {
            get => this.comment;

            set
            {
                if (value != null)
                {
                    this.comment = value;
                }
                else
                {
                    // The parameter name passed is the accessor name, set_Comment. The stored
                    // comment stays unchanged.
                    throw new ArgumentNullException(MethodBase.GetCurrentMethod().Name, Resources.ArgumentNullException);
                }
            }
        }

        /// <summary>
        /// Internal unique identifier of this segmentation.
        /// </summary>
        /// <remarks>
        /// This identifier is used internally in the UniConf application and is not the number
        /// displayed in xml file as "segmentation_index".
        /// </remarks>
        public virtual uint Id
        {
            get => this.id;

            // No uniqueness check is made here.
            set => this.id = value;
        }

        /// <summary>
        /// Gets or sets name of this segmentation.
        /// </summary>
        public virtual string Name
        {
            get => this.name;

            set
            {
                if (value != null)
                {
                    this.name = value;
                }
                else
                {
                    // On null the stored name stays unchanged.
                    throw new ArgumentNullException(MethodBase.GetCurrentMethod().Name, Resources.ArgumentNullException);
                }
            }
        }
    }
}
