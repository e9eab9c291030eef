using System;
using System.Collections.Generic;
using DE.Velmerix.UniConf.Base.Model;

namespace DE.Velmerix.UniConf.Base.Storage.Implementation.LoggerConfig
{
    public class LoggerConfigCreatorFactory<T> where T : IConfigCreator
    {
        private static List<T> creators;

        internal LoggerConfigCreatorFactory() { }

        public static T Get(IDataLogger dataLogger)
        {
            if ((dataLogger == null) || (creators == null))
                return default(T);

            foreach (var creator in creators)
            {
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

            if (creators.Contains(creator))
                return false;

            creators.Add(creator);
            return true;
        }
    }
}
