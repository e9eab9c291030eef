using System;
using System.Collections.Generic;

namespace DE.Velmerix.UniConf.Base.Storage.Implementation.DataConversion
{
    /// <summary>
    /// Used to get a data converter for the location of a converting device or service.
    /// </summary>
    public static class DataConverterFactory
    {
        /// <summary>
        /// Registered converter types in registration order. Get tries them in this order, so the
        /// first registered type that handles a location wins.
        /// </summary>
        static List<Type> converters;

        /// <summary>
        /// Registers the library's own converters.
        /// </summary>
        static DataConverterFactory()
        {
            // Registered first, so DnvConverter is asked before any converter added later.
            Register(typeof(DnvConverter));
        }

        /// <summary>
        /// Returns an instance of IDataConverter which handles the given location.
        /// </summary>
        /// <param name="location">location of the converter</param>
        /// <returns>instance of IDataConverter, or null if no registered converter handles the location</returns>
        public static IDataConverter Get(Uri location)
        {
            if ((location == null) || (converters == null)) { return null; }

            foreach (Type type in converters)
            {
                // A fresh instance is created per type on every call, so each registered type
                // needs a public parameterless constructor.
                IDataConverter tmp = (IDataConverter)Activator.CreateInstance(type);
                if (tmp.CanHandle(location))
                {
                    // The caller owns the returned converter and must dispose it; instances that
                    // decline the location are disposed here.
                    return tmp;
                }
                tmp.Dispose();
            }
            return null;
        }

        /// <summary>
        /// Registers a class which implements the IDataConverter interface.
        /// </summary>
        /// <param name="converterType">A type derived from IDataConverter</param>
        /// <returns>true if successfully registered</returns>
        public static bool Register(Type converterType)
        {
            if (converterType == null) { return false; }
            if (converters == null)
            {
                converters = new List<Type>();
            }
            // Types that do not implement IDataConverter are refused, and so is a type registered
            // before; both return false.
            if (!typeof(IDataConverter).IsAssignableFrom(converterType)) { return false; }
            if (converters.Contains(converterType)) { return false; }
            converters.Add(converterType);
            return true;
        }
    }
}
