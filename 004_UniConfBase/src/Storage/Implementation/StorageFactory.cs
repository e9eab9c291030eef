namespace DE.Velmerix.UniConf.Base.Storage.Implementation
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;

    /// <summary>
    /// Specialized by generic type for creating specific instance.
    /// </summary>
    /// <typeparam name="T">Class which implements <see cref="IStorage"/></typeparam>
    /// <remarks>Not to be inherited.</remarks>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "Factory creates generic classes")]
    public class StorageFactory<T>
        where T : IStorage
    {
        /// <summary>
        /// List of available implementations.
        /// </summary>
        private static List<Type> storages;

        /// <summary>
        /// The library's own storage types, in the order the factories try them: each factory registers
        /// those that implement <typeparamref name="T"/> when it is first used.
        /// </summary>
        private static readonly Type[] libraryStorages =
        {
            // IProjectStorage
            typeof(ProjectStorage.XmlProjectStorage),
            // ISummaryStorage
            typeof(ProjectStorage.XmlSummaryStorage),
            // IConfigStorage
            typeof(ProjectStorage.XmlConfigStorage),
            // IDataStorage
            typeof(DataStorage.LocalStorage),
            typeof(DataStorage.UcfsStorage),
            typeof(DataStorage.FtpServer),
            typeof(DataStorage.FtpsServer),
            typeof(DataStorage.SftpStorage),
            typeof(DataStorage.HttpServer),
            typeof(DataStorage.HttpsServer),
            typeof(DataStorage.AzureBlobServer),
            typeof(DataStorage.MedapServer),
            // ISignalSource
            typeof(SignalStorage.A2LStorage),
            typeof(SignalStorage.AutosarStorage),
            typeof(SignalStorage.DbcStorage),
            typeof(SignalStorage.DbcStorageExtended),
            typeof(SignalStorage.SystemSignalStorage),
            typeof(Model.Protocols.Diagnose.Obd2.Obd2DiagStorage),
            typeof(Model.Protocols.Diagnose.J1939.J1939DiagStorage),
        };

        /// <summary>
        /// Registers the library's own storage types for <typeparamref name="T"/>.
        /// </summary>
        static StorageFactory()
        {
            // Static field initializers run before this body, so libraryStorages is already
            // filled. This runs once per closed type T, and each StorageFactory<T> keeps its own
            // storages list. The array order decides which type is tried first.
            foreach (var storage in libraryStorages)
            {
                if (typeof(T).IsAssignableFrom(storage))
                {
                    RegisterStorage(storage);
                }
            }
        }

        /// <summary>
        /// Internal construction to avoid instantiating
        /// </summary>
        internal StorageFactory()
        {
        }

        /// <summary>
        /// Tries to create an instance of <typeparamref name="T"/> for a given <paramref name="filePath"/>.
        /// </summary>
        /// <param name="filePath">Path to the storage.</param>
        /// <returns>An instance of a class implementing <see cref="IStorage"/> or <code>default(T)</code> otherwise.</returns>
        public static T GetStorage(string filePath)
        {
            var result = default(T);

            // Nothing was ever registered for T, so there is nothing to try.
            if (storages == null)
            {
                return result;
            }

            // The first registered type whose CanHandle returns true wins, with library types
            // ahead of those registered later.
            foreach (var item in storages)
            {
                // An IOException from a candidate's check only rules out that candidate; other
                // exceptions leave the method.
                try
                {
                    // A new instance is built for every candidate through its parameterless
                    // constructor, public or not. A type without one yields null and is skipped.
                    var instance = (T)item.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null)?.Invoke(new object[] { });
                    if (instance?.CanHandle(filePath) == true)
                    {
                        result = instance;
                        break;
                    }
                }
                catch (IOException)
                {
                }
            }

            return result;
        }

        /// <summary>
        /// Tries to create an instance of <typeparamref name="T"/> for a given <paramref name="stream"/>.
        /// </summary>
        /// <param name="stream">Stream to the storage.</param>
        /// <param name="fileName">Path to the storage.</param>
        /// <returns>An instance of a class implementing <see cref="IStorage"/> or <code>default(T)</code> otherwise.</returns>
        public static T GetStorage(Stream stream, string fileName)
        {
            var result = default(T);

            if (storages == null)
            {
                return result;
            }

            foreach (var item in storages)
            {
                try
                {
                    // Same rules as the path overload: a fresh instance per candidate, and types
                    // without a parameterless constructor are skipped.
                    var instance = (T)item.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null)?.Invoke(new object[] { });
                    if (instance?.CanHandle(stream, fileName) == true)
                    {
                        result = instance;
                        break;
                    }
                }
                catch (IOException)
                {
                }
            }

            return result;
        }

        /// <summary>
        /// Register a storage implementation in the factory.
        /// </summary>
        /// <param name="storage"><see cref="Type"/> of et instance of type <see cref="Storage"/> to register.</param>
        /// <returns><code>true</code> if the registration was successful, otherwise <code>false</code>.</returns>
        public static bool RegisterStorage(Type storage)
        {
            // The list is created before the argument checks, so even a rejected call leaves an
            // empty list in place.
            if (storages == null)
            {
                storages = new List<Type>();
            }

            if (storage == null)
            {
                throw new ArgumentNullException(MethodInfo.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
            }

            // Only types assignable to T are accepted, so GetStorage's cast holds for every entry.
            if (!typeof(T).IsAssignableFrom(storage))
            {
                var param = MethodInfo.GetCurrentMethod().GetParameters();
                throw new ArgumentException(Resources.ArgumentExceptionType, param[0].Name);
            }

            // Registering a type twice is logged as an error and returns false; the list keeps a
            // single entry.
            if (storages.Contains(storage))
            {
                LLog.Error($"Double registering of '{storage.Name}'");
                return false;
            }

            storages.Add(storage);

            return true;
        }
    }
}
