/*
 * Holds the identity fields every derived interface class shares: a numeric id, plus a name and a
 * comment that start as empty strings. Derived classes inherit these fields unchanged and add
 * their own settings.
 */
using System;
using System.Reflection;

namespace DE.Velmerix.UniConf.Base.Interfaces
{
    public abstract class AbstractInterface : IInterface
    {
        #region Fields

        /// <summary>
        /// Id has no range check, and it stays zero until a caller assigns one.
        /// </summary>
        private uint id;
        private string comment = string.Empty;
        private string name = string.Empty;
        #endregion
       
        #region Properties

        public string Comment
        {
            get
            {
                return comment;
            }

            set
            {
                // Null is rejected rather than turned into an empty string, so Comment always
                // returns a string. The exception's parameter name is the reflected accessor name,
                // set_Comment.
                if (value != null)
                {
                    comment = value;
                }
                else
                {
                    throw new ArgumentNullException(
                        MethodBase.GetCurrentMethod().Name,
                        Resources.ArgumentNullException);
                }
            }
        }

        public uint Id
        {
            get
            {
                return id;
            }

            set
            {
                id = value;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                // Same rule as Comment: an empty name is allowed, but null throws
                // ArgumentNullException.
                if (value != null)
                {
                    name = value;
                }
                else
                {
                    throw new ArgumentNullException(
                        MethodBase.GetCurrentMethod().Name,
                        Resources.ArgumentNullException);
                }
            }
        }
        #endregion
    }
}
