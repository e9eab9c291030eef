/*
 * Base class for send groups. It stores a comment, an id, a name, a short name and a trigger.
 * Setting Name also fills ShortName, but only while the short name is still empty, and only if the
 * name contains no character that is invalid in a file name. Check reports whether a trigger has
 * been assigned.
 */
namespace DE.Velmerix.UniConf.Base.Model.SendGroups
{
    using System;
    using System.IO;
    using Basics.Exceptions;
    using System.Reflection;

    /// <summary>
    /// A base class for all send groups.
    /// </summary>
    public abstract class AbstractSendGroup : ISendGroup, ITriggerable
    {
        private string name;
        private string shortName;

        /// <summary>
        /// Name is set to empty before shortName is assigned, so the seeding branch in the Name
        /// setter is skipped here.
        /// </summary>
        protected AbstractSendGroup()
        {
            this.Comment = string.Empty;
            this.Name = string.Empty;
            ((ITriggerable) this).Trigger = null;
            this.shortName = string.Empty;
        }
        
        /// <inheritdoc />
        public string Comment { get; set; }

        /// <inheritdoc />
        public uint Id { get; set; }

        /// <inheritdoc />
        public string Name
        {
            get
            {
                return this.name;
            }

            set
            {
                name = value;
                // Only copies the name while no short name exists, so later renames keep an
                // explicitly set short name.
                if (!string.IsNullOrEmpty(value) && string.IsNullOrEmpty(shortName))
                {
                    try
                    {
                        ShortName = value;
                    }
                    catch (ArgumentException)
                    {
                        // If ShortName rejects the name with an ArgumentException, the name is
                        // still stored and the short name stays empty. For example, "A/B" is
                        // stored as the name and the short name stays empty.
                        shortName = string.Empty;
                    }
                }
            }
        }

        /// <inheritdoc />
        public string ShortName
        {
            get
            {
                return this.shortName;
            }

            set
            {
                // Any character from Path.GetInvalidFileNameChars, such as '/', makes the value
                // invalid.
                if (value.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                {
                    throw ExceptionRaiser.Argument(MethodBase.GetCurrentMethod(), Resources.InvalidFileName);
                }

                shortName = value;
            }
        }

        /// <inheritdoc />
        public ITrigger Trigger { get; set; }

        /// <summary>
        /// The base version returns true only when a trigger is assigned; derived groups can
        /// override it to add their own conditions.
        /// </summary>
        internal virtual bool Check()
        {
            return ((ITriggerable) this).Trigger != null;
        }
    }
}
