using System;
using System.IO;

namespace DE.Velmerix.UniConf.Base.Storage.Implementation.DataStorage
{
    /// <summary>
    /// <para>This class is an abstract base class for all Data-Storage implementations that are used to load or save UniConf contents.</para>
    /// <para>Currently only local files are supported by the strict file system.</para>
    /// </summary>
    public abstract class AbstractDataStorage : AbstractStorage, IDataStorage
    {
        private bool disposed;

        /// <summary>
        /// C'tor
        /// </summary>
        protected AbstractDataStorage()
            : base()
        {
        }


        /// <summary>
        /// This method returns the first time set clearing capabilities.
        /// </summary>
        public virtual bool CanClear
        {
            // False matches Clear, which throws NotSupportedException unless overridden; a
            // subclass that supports clearing overrides both.
            get
            {
                return false;
            }
        }


        /// <summary>
        /// This method returns the first time set prepare capabilities.
        /// </summary>
        public virtual bool CanPrepare
        {
            // False matches Prepare, which throws NotSupportedException unless overridden; a
            // subclass overrides both together.
            get
            {
                return false;
            }
        }


        /// <summary>
        /// This method returns the first time set capacitive attribute.
        /// </summary>
        public virtual long Capacity
        {
            // Throws unless overridden, so callers check HasCapacity first, which is false here.
            get
            {
                throw new NotSupportedException();
            }
        }


        /// <summary>
        /// This methods returns the first time set capacity attribute.
        /// </summary>
        public virtual bool HasCapacity
        {
            get
            {
                return false;
            }
        }


        /// <summary>
        /// This method is used to erase the associated storage device.
        /// </summary>
        public virtual void Clear()
        {
            throw new NotSupportedException();
        }


        /// <summary>
        /// This method realizes the common <see cref="IDisposable"/> pattern.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// This methos is used to prepare the storage device.
        /// </summary>
        /// <param name="size"></param>
        /// <param name="serialNum"></param>
        public virtual void Prepare(long size, string serialNum)
        {
            throw new NotSupportedException();
        }


        /// <summary>
        /// This method is used to put an input stream into a stream provided by this implementation.
        /// </summary>
        /// <param name="inStream"></param>
        /// <param name="location"></param>
        public virtual void Write(Stream inStream, Uri location)
        {
            // inStream is read from its current position and is never closed here, so the caller
            // keeps ownership of it.
            var outStream = Open(location, FileAccess.Write);
            var buffer = new byte[4096];
            var count = inStream.Read(buffer, 0, buffer.Length);

            // Read may return fewer than 4096 bytes, so only count bytes are written each round; 0
            // marks the end of input.
            while (count > 0)
            {
                outStream.Write(buffer, 0, count);
                count = inStream.Read(buffer, 0, buffer.Length);
            }

            outStream.Close();
            outStream.Dispose();
        }

        /// <summary>
        /// This method is used to open a storage locations and return the data stream.
        /// </summary>
        /// <param name="location"></param>
        /// <param name="access"></param>
        /// <returns></returns>
        public abstract Stream Open(Uri location, FileAccess access);


        /// <summary>
        /// <para>This method validates provided URIs over object instance lifetime and the object path with respect to Location.</para>
        /// </summary>
        /// <param name="location">The location to validate.</param>
        /// <returns>The new location or null.</returns>
        protected virtual Uri Validate(Uri location)
        {
            // Null in gives null out, without touching Location.
            if (location == null)
            {
                return null;
            }

            Uri uri;

            if (!location.IsAbsoluteUri)
            {
                uri = new Uri(Location, location);
            }
            else
            {
                uri = location;
            }

            // check compliance
            if (Location.Scheme != uri.Scheme || !Location.IsBaseOf(uri))
            {
                uri = null;
            }

            return uri;
        }

        /// <summary>
        /// <para>This method realized the common <see cref="IDisposable"/> pattern.</para>
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // Only records the flag; repeat calls do nothing.
            if (!disposed)
            {
                disposed = true;
            }
        }
    }
}
