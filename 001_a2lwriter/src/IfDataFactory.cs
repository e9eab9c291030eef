/*
 * Maps IF_DATA section names to the IfData type that handles them, so a caller can look up a
 * parameterless constructor for a section name and create the matching object by reflection. The
 * shared instance starts with built-in mappings, and callers can add or remove names at run time;
 * every later lookup sees those changes.
 */
namespace DE.Velmerix.Parser.A2L
{
    using DE.Velmerix.Parser.A2L.Data;
    using DE.Velmerix.Parser.A2L.Data.Ccp;
    using DE.Velmerix.Parser.A2L.Data.VelmerixX;
    using DE.Velmerix.Parser.A2L.Data.Xcp;

    using System.Collections.Generic;
    using System.Reflection;

    public class IfDataFactory
    {
        #region Fields

        private static IfDataFactory instance;
        /// <summary>
        /// Several names can share one type; for example, XCP and XCPplus both map to IfDataXcp.
        /// </summary>
        private Dictionary<string, System.Type> data;

        #endregion Fields

        #region Constructors

        internal IfDataFactory()
        {
            this.data = new Dictionary<string, System.Type>();
            this.data.Add("ASAP1B_CCP", typeof(IfDataCcp));
            this.data.Add("XCP", typeof(IfDataXcp));
            this.data.Add("XCPplus", typeof(IfDataXcp));
            this.data.Add("VELMERIX_X02", typeof(IfDataVelmerixX));
            this.data.Add("VELMERIX_X03", typeof(IfDataVelmerixX));
            this.data.Add("VELMERIX_X05", typeof(IfDataVelmerixX));
            this.data.Add("VELMERIX_X06", typeof(IfDataVelmerixX));
            this.data.Add("VELMERIX_X07", typeof(IfDataVelmerixX));
        }

        #endregion Constructors

        #region Properties

        public static IfDataFactory Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new IfDataFactory();
                }
                return instance;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Throws for a null argument or for a type that does not derive from IfData.
        /// Dictionary.Add also throws when the name is already registered, so replacing a mapping
        /// needs RemoveIfDataType first.
        /// </summary>
        public void AddIfDataType(string sectionType, System.Type ifData)
        {
            if (sectionType == null)
            {
                throw new System.ArgumentNullException(
                        MethodInfo.GetCurrentMethod().GetParameters()[0].Name,
                        Resources.ArgumentNullException);
            }
            if (ifData == null)
            {
                throw new System.ArgumentNullException(
                        MethodInfo.GetCurrentMethod().GetParameters()[1].Name,
                        Resources.ArgumentNullException);
            }
            if (!typeof(IfData).IsAssignableFrom(ifData))
            {
                throw new System.ArgumentException(
                        Resources.ArgumentException,
                        MethodInfo.GetCurrentMethod().GetParameters()[1].Name);
            }
            this.data.Add(sectionType, ifData);
        }

        /// <summary>
        /// Returns null for an unknown name, and also when the mapped type has no parameterless
        /// instance constructor; non-public constructors are found as well.
        /// </summary>
        public ConstructorInfo GetIfDataConstructor(string ifDataType)
        {
            if (ifDataType == null)
            {
                throw new System.ArgumentNullException(
                        MethodInfo.GetCurrentMethod().GetParameters()[0].Name,
                        Resources.ArgumentNullException);
            }
            ConstructorInfo result = null;

            if (this.data.ContainsKey(ifDataType))
            {
                System.Type[] parameterTypes = new System.Type[0];
                result = this.data[ifDataType].GetConstructor(
                            BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance,
                            null,
                            parameterTypes,
                            null);
            }

            return result;
        }

        public bool RemoveIfDataType(string sectionType)
        {
            if (sectionType == null)
            {
                throw new System.ArgumentNullException(
                        MethodInfo.GetCurrentMethod().GetParameters()[0].Name,
                        Resources.ArgumentNullException);
            }
            // Returns false when the name was not registered.
            return this.data.Remove(sectionType);
        }

        #endregion Methods
    }
}
