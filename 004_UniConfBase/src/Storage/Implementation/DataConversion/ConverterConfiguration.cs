/*
 * Builds recorder configuration bytes from a set of data loggers and picks the builder type that
 * matches a recorder version. AbstractConverterConfig keeps the accepted loggers in a private
 * list, while derived types decide which versions they handle and produce the bytes through
 * GetBytes; both WriteTo overloads copy those bytes unchanged onto a stream. ConfigurationFactory
 * holds registered types in a static list, registers ConverterConfig from its static constructor,
 * and Get creates one instance per type in registration order until one reports it can handle the
 * version.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;

namespace DE.Velmerix.UniConf.Base.Storage.Implementation.DataConversion
{
    using VelmerixVersion = Basics.VelmerixVersion;

    /// <summary>
    /// Class used to generate a valid config file for a recorder.
    /// </summary>
    public abstract class AbstractConverterConfig : IConverterConfig
    {
        // members

        private List<Model.IDataLogger> loggers;


        // functions

        /// <inheritdoc/>
        public abstract bool CanHandle(VelmerixVersion version);


        /// <inheritdoc/>
        public abstract byte[] GetBytes();


        // constructors

        /// <summary>
        /// Initialize internal data structures.
        /// </summary>
        protected AbstractConverterConfig()
        {
            // Starts empty; Loggers, Add and Remove rely on the list never being null.
            loggers = new List<Model.IDataLogger>();
        }



        // properties

        /// <inheritdoc/>
        public ReadOnlyCollection<Model.IDataLogger> Loggers
        {
            get
            {
                // A new wrapper is made on each call, but it reads the live list, so loggers added
                // later show up in a wrapper already handed out, while callers cannot change the
                // list through it.
                return new ReadOnlyCollection<Model.IDataLogger>(loggers);
            }
        }

        /// <inheritdoc/>
        public bool Add(Model.IDataLogger logger)
        {
            if (logger == null)
            {
                // GetCurrentMethod yields this overload, so the reported parameter name is logger.
                throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
            }
            bool result = false;
            // A logger already in the list is refused and the call returns false, so duplicates
            // never enter.
            if (!loggers.Contains(logger))
            {
                // Only loggers that carry a conversion, either their own or their project's active
                // one, are kept; any other logger is dropped and reported with false.
                result = ((logger.Conversion != null) || (logger.Project.ActiveConversion != null));
                if (result)
                {
                    loggers.Add(logger);
                }
            }
            return result;
        }

        /// <inheritdoc/>
        public bool Add(Collection<Model.IDataLogger> logger)
        {
            if (logger == null)
            {
                throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
            }
            // Starts true, so an empty collection returns true.
            bool result = true;
            foreach (Model.IDataLogger current in logger)
            {
                // The non-short-circuit &= still calls Add for every element, so with three
                // loggers where the second lacks a conversion, the first and third are added and
                // the result is false; a null element throws from the single Add and leaves
                // earlier elements added.
                result &= Add(current);
            }
            return result;
        }

        /// <inheritdoc/>
        public bool Remove(Model.IDataLogger logger)
        {
            if (logger == null)
            {
                throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
            }
            // Returns false when the logger was not in the list.
            return loggers.Remove(logger);
        }


        /// <inheritdoc/>
        public bool WriteTo(StreamWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
            }
            bool result = false;
            // Only disposed-stream and I/O errors turn into false; any other exception, including
            // one thrown by GetBytes, reaches the caller.
            try
            {
                // Flushing first pushes text still buffered in the writer to the base stream, so
                // it lands before the raw bytes instead of after them.
                writer.Flush();
                byte[] buffer = GetBytes();
                // Writing to BaseStream skips the writer's encoding, so the bytes arrive exactly
                // as GetBytes built them.
                writer.BaseStream.Write(buffer, 0, buffer.Length);
                result = true;
            }
            catch (ObjectDisposedException) { result = false; }
            catch (IOException) { result = false; }
            return result;
        }

        /// <inheritdoc/>
        public bool WriteTo(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
            }
            bool result = false;
            try
            {
                // Unlike the StreamWriter overload nothing is flushed first; the bytes go to the
                // stream's current position.
                byte[] buffer = GetBytes();
                stream.Write(buffer, 0, buffer.Length);
                result = true;
            }
            catch (ObjectDisposedException) { result = false; }
            catch (IOException) { result = false; }
            return result;
        }
    }

    /// <summary>
    /// Used to get a config object to generate config bytes for a recorder.
    /// </summary>
    public static class ConfigurationFactory
    {
        /// <summary>
        /// Kept in registration order, and Get tries the types in that order, so the earliest type
        /// that claims a version wins.
        /// </summary>
        static List<Type> configs;

        /// <summary>
        /// Registers the library's own configurations.
        /// </summary>
        static ConfigurationFactory()
        {
            Register(typeof(ConverterConfig));
        }

        /// <summary>
        /// Returns an instance of IConverterConfig which can be used to generate a valid recorder config.
        /// </summary>
        /// <param name="version">used recorder version</param>
        /// <returns>instance of IConverterConfig</returns>
        public static IConverterConfig Get(VelmerixVersion version)
        {
            // A null version returns null without creating any instance.
            if ((version == null) || (configs == null)) { return null; }

            foreach (Type type in configs)
            {
                // A fresh instance is built for each type tried, so each registered type needs a
                // parameterless constructor that Activator.CreateInstance can call; instances that
                // decline the version are discarded.
                IConverterConfig tmp = (IConverterConfig)Activator.CreateInstance(type);
                if (tmp.CanHandle(version))
                {
                    return tmp;
                }
            }
            return null;
        }

        /// <summary>
        /// Registers a class which implements the IConverterConfig interface.
        /// </summary>
        /// <param name="converterType">A type derived from IConverterConfig</param>
        /// <returns>true if successfully registered</returns>
        public static bool Register(Type converterType)
        {
            if (converterType == null) { return false; }
            // Created on first use, which is the static constructor's own Register call.
            if (configs == null)
            {
                configs = new List<Type>();
            }
            // Rejecting types not assignable to IConverterConfig keeps the cast in Get from
            // failing.
            if (!typeof(IConverterConfig).IsAssignableFrom(converterType)) { return false; }
            // A type registered twice returns false and keeps its first position.
            if (configs.Contains(converterType)) { return false; }
            configs.Add(converterType);
            return true;
        }
    }
}
