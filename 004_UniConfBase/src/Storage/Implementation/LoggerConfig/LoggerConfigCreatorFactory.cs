using System;
using System.Collections.Generic;
using DE.Velmerix.UniConf.Base.Model;

namespace DE.Velmerix.UniConf.Base.Storage.Implementation.LoggerConfig
{
    /// <summary>
    /// Each closed type T, such as IMeasureCreator or ITransportCreator, has its own static
    /// creators list and runs its own static constructor.
    /// </summary>
    public class LoggerConfigCreatorFactory<T> where T : IConfigCreator
    {
        private static List<T> creators;

        /// <summary>
        /// The library's own creators, in the order the factories try them: the first whose CanHandle accepts a
        /// logger is taken. The SSL transport creator comes before TransportCreatorEx, which (through its base
        /// TransportCreator) accepts any logger.
        /// </summary>
        private static readonly Type[] libraryCreators =
        {
            // IMeasureCreator
            typeof(Rec09Creator),
            // ITransportCreator
            typeof(SslTransportCreator),
            typeof(TransportCreatorEx),
        };

        /// <summary>
        /// Registers the library's own creators of <typeparamref name="T"/> when the factory is first used.
        /// </summary>
        static LoggerConfigCreatorFactory()
        {
            foreach (var type in libraryCreators)
            {
                if (typeof(T).IsAssignableFrom(type))
                {
                    // Library creators need a public parameterless constructor, or CreateInstance
                    // throws here.
                    Register((T)Activator.CreateInstance(type));
                }
            }
        }

        internal LoggerConfigCreatorFactory() { }

        public static T Get(IDataLogger dataLogger)
        {
            if ((dataLogger == null) || (creators == null))
                return default(T);

            foreach (var creator in creators)
            {
                // Registered creators act as templates. Each lookup makes a fresh instance of the
                // same type, so no state set on a registered creator reaches the caller.
                T retVal = (T)Activator.CreateInstance(creator.GetType());
                if (retVal.CanHandle(dataLogger))
                {
                    return retVal;
                }
            }

            return default(T);
        }

        public static bool Register(T creator)
        {
            if (creator == null)
                return false;

            if (creators == null)
            {
                creators = new List<T>();
            }

            // Contains uses Equals, so a second instance of a type that is already registered is
            // still added unless Equals is overridden. Null and duplicates return false and do not
            // throw.
            if (creators.Contains(creator))
                return false;

            creators.Add(creator);
            return true;
        }
    }
}
