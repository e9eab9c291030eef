/*
 * Gives managed access to a set of UCFS objects (containers, streams, volumes, factories, content
 * providers, contents, properties and AES keys) by holding a reference to each inner
 * de.velmerix.lib.UCFS object and forwarding calls to it. A caller typically starts at
 * UcfsRegistry: it loads factory libraries, gets an IUcfsFactory by format name, and uses it to
 * open containers, streams or volumes or to get an IUcfsContentProvider. The provider then reads
 * IUcfsContent items from an IUcfsStream or creates contents and properties, setting itself as
 * each item's Provider. Containers, streams and volumes can own an IUcfsAesKey, which they dispose
 * when they release. That key answers key requests through a managed callback that returns a
 * result code, key bytes and IV bytes.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace DE.Velmerix.Library.Ucfs
{
    /// <summary>Callback delivering the result code, key and IV for a serial number.</summary>
    public delegate Tuple<int, byte[], byte[]> AesCallbackDef(string serNo);

    // Conversion from std::string to System.String.
    internal sealed class UMarshaller
    {
        /// <summary>
        /// Builds a managed string from a std::string object at the given address, reading its
        /// fields at fixed byte offsets. The layout assumed has a 16-byte area at the start that
        /// holds either the characters or a pointer to them, followed by the length and the
        /// capacity.
        /// </summary>
        public static unsafe string StdToString(std.basic_string* input)
        {
            // The length in characters sits at byte offset 16. It is read as a count rather than
            // by scanning for a terminator, so embedded zero bytes are kept.
            int count = *(int*)((byte*)input + 16);
            sbyte* strPtr = (sbyte*)input;
            // The capacity is read from offset 20. With a capacity below 16 (for example 15 for
            // "abc"), the characters lie inline at the start of the object. At 16 or more, the
            // first bytes hold a pointer to a separate buffer.
            if (*(uint*)((byte*)input + 20) >= 16u)
            {
                // the characters live outside the string object
                strPtr = *(sbyte**)input;
            }
            // The String(sbyte*, int, int) constructor turns exactly count bytes into characters
            // using the system's default code page.
            return new string(strPtr, 0, count);
        }

        /// <summary>
        /// The private constructor keeps the class static-only.
        /// </summary>
        private UMarshaller()
        {
        }
    }

    /// <summary>This object wrapper class wraps the native <see cref="de.velmerix.lib.UCFS.IUCFSContainer"/> class.</summary>
    public class IUcfsContainer : IDisposable
    {
        /// <summary>
        /// Inner container that every member forwards to. It is null once Release has run.
        /// </summary>
        private de.velmerix.lib.UCFS.IUCFSContainer container;
        /// <summary>
        /// Key owned by this wrapper, which disposes it in Release. It may be null.
        /// </summary>
        private IUcfsAesKey aeskey;

        /// <summary>
        /// Only the container is required; aeskey may be null, and the wrapper takes it over for
        /// disposal.
        /// </summary>
        public IUcfsContainer(de.velmerix.lib.UCFS.IUCFSContainer container, IUcfsAesKey aeskey)
        {
            if (container == null)
            {
                // The parameter name "container" is looked up by reflection and passed with an
                // empty message.
                throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, string.Empty);
            }
            this.container = container;
            this.aeskey = aeskey;
        }

        /// <summary>
        /// Builds a wrapper that owns no key.
        /// </summary>
        [Obsolete("Use constructor with aeskey")]
        public IUcfsContainer(de.velmerix.lib.UCFS.IUCFSContainer container)
            : this(container, null)
        {
        }

        /// <summary>Gets the size of the container in bytes.</summary>
        public long Capacity
        {
            get
            {
                return this.container.Capacity;
            }
        }

        /// <summary>Gets the bytes the streams of the container may still take.</summary>
        public long FreeSpace
        {
            get
            {
                return this.container.FreeSpace;
            }
        }

        /// <summary>Opens a stream of the container, e.g. "?R#MeasurementConfig" or "?R/sys/recdata/log.bin".</summary>
        public IUcfsStream OpenStream(string stream)
        {
            // The returned stream gets no key, so disposing it never disposes this container's
            // key.
            return new IUcfsStream(this.container.OpenStream(stream), null);
        }

        /// <summary>Empties a stream of the container, e.g. "/sys/recdata/log.bin".</summary>
        public void ClearStream(string stream)
        {
            this.container.ClearStream(stream);
        }

        /// <summary>
        /// After Release the inner reference is null, so calling Close then does nothing. Dispose
        /// does not call Close itself.
        /// </summary>
        public void Close()
        {
            if (this.container != null)
            {
                this.container.Close();
            }
        }

        /// <summary>
        /// The finalizer runs the same Release as Dispose, because Destroy only calls Release.
        /// </summary>
        ~IUcfsContainer()
        {
            Dispose(false);
        }

        private void Destroy()
        {
            Release();
        }

        /// <summary>
        /// Drops the inner container without closing it, then disposes the owned key once and
        /// clears it, so a repeated call does nothing.
        /// </summary>
        private unsafe void Release()
        {
            if (this.container != null)
            {
                this.container = null;
            }
            if (this.aeskey != null)
            {
                ((IDisposable)this.aeskey).Dispose();
                this.aeskey = null;
            }
        }

        /// <summary>
        /// Both branches end in Release, so disposing and finalizing clean up in the same way.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                Destroy();
            }
            else
            {
                Release();
            }
        }

        /// <summary>
        /// KeepAlive keeps the object reachable until Dispose returns, so the finalizer cannot run
        /// while the cleanup is still in progress.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // since we are not finalizing make sure the gc omits it
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }

    /// <summary>This object wrapper class wraps the native <see cref="de.velmerix.lib.UCFS.IUCFSProperty"/> class.</summary>
    public class IUcfsProperty
    {
        /// <summary>
        /// Each key string is copied once from the matching static of the inner property class when
        /// this type is initialized.
        /// </summary>
        public static readonly string KeyDeviceType = de.velmerix.lib.UCFS.IUCFSProperty.KeyDeviceType;
        public static readonly string KeyEncrypted = de.velmerix.lib.UCFS.IUCFSProperty.KeyEncrypted;
        public static readonly string KeyEndOfData = de.velmerix.lib.UCFS.IUCFSProperty.KeyEndOfData;
        public static readonly string KeyMinVersion = de.velmerix.lib.UCFS.IUCFSProperty.KeyMinVersion;
        public static readonly string KeySequence = de.velmerix.lib.UCFS.IUCFSProperty.KeySequence;
        public static readonly string KeySerialNumber = de.velmerix.lib.UCFS.IUCFSProperty.KeySerialNumber;
        public static readonly string KeyStartCounter = de.velmerix.lib.UCFS.IUCFSProperty.KeyStartCounter;
        public static readonly string KeyStream = de.velmerix.lib.UCFS.IUCFSProperty.KeyStream;
        public static readonly string KeyTransactionComplete = de.velmerix.lib.UCFS.IUCFSProperty.KeyTransactionComplete;
        public static readonly string KeyTransactionTime = de.velmerix.lib.UCFS.IUCFSProperty.KeyTransactionTime;
        public static readonly string KeyUpdateDataDelete = de.velmerix.lib.UCFS.IUCFSProperty.KeyUpdateDataDelete;
        public static readonly string KeyUpdateImmediately = de.velmerix.lib.UCFS.IUCFSProperty.KeyUpdateImmediately;
        public static readonly string KeyUuid = de.velmerix.lib.UCFS.IUCFSProperty.KeyUuid;
        public static readonly string KeyVersion = de.velmerix.lib.UCFS.IUCFSProperty.KeyVersion;
        public static readonly string KeyVin = de.velmerix.lib.UCFS.IUCFSProperty.KeyVin;

        private de.velmerix.lib.UCFS.IUCFSProperty impl;

        /// <summary>
        /// Lets code in the same assembly reach the inner property for forwarding.
        /// </summary>
        internal de.velmerix.lib.UCFS.IUCFSProperty Implementation
        {
            get
            {
                return this.impl;
            }
        }

        /// <summary>
        /// The implementation is stored without a null check, so Key throws NullReferenceException
        /// on a wrapper built with null.
        /// </summary>
        internal IUcfsProperty(de.velmerix.lib.UCFS.IUCFSProperty implementation)
        {
            this.impl = implementation;
        }

        /// <summary>
        /// Both accessors forward directly to the inner property's Key.
        /// </summary>
        public string Key
        {
            get
            {
                return this.impl.Key;
            }
            set
            {
                this.impl.Key = value;
            }
        }
    }

    /// <summary>This object wrapper class wraps the native <see cref="de.velmerix.lib.UCFS.IUCFSTimestamp"/> class.</summary>
    public partial class IUcfsTimeStamp : IDisposable
    {
        private de.velmerix.lib.UCFS.IUCFSTimestamp timeStamp;

        /// <summary>
        /// Rejects null with ArgumentNullException named "timeStamp".
        /// </summary>
        public IUcfsTimeStamp(de.velmerix.lib.UCFS.IUCFSTimestamp timeStamp)
        {
            if (timeStamp == null)
            {
                throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, string.Empty);
            }
            this.timeStamp = timeStamp;
        }

        ~IUcfsTimeStamp()
        {
            Dispose(false);
        }

        private void Destroy()
        {
            Release();
        }

        /// <summary>
        /// Exposes the inner timestamp object for callers that pass it on to inner APIs.
        /// </summary>
        public de.velmerix.lib.UCFS.IUCFSTimestamp TimeStamp
        {
            get
            {
                return this.timeStamp;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                Destroy();
            }
            else
            {
                Release();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // since we are not finalizing make sure the gc omits it
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }

    /// <summary>This object wrapper class wraps the native <see cref="de.velmerix.lib.UCFS.IUCFSAesKey"/> class.</summary>
    public partial class IUcfsAesKey : IDisposable
    {
        /// <summary>
        /// Managed callback that GetKey asks for the key and IV. When it is null, GetKey reports
        /// success with empty lengths.
        /// </summary>
        private AesCallbackDef get_key_;
        /// <summary>
        /// Holds a delegate whose signature matches GetKey.
        /// </summary>
        private GetKeyManagedDef get_key_managed_;
        /// <summary>
        /// Inner key object that GetIUCFSAesKeyObject hands out.
        /// </summary>
        private de.velmerix.lib.UCFS.IUCFSAesKey cbc;

        /// <summary>
        /// Pointer signature of GetKey: a null-terminated serial number, two output buffers and two
        /// output length bytes.
        /// </summary>
        private unsafe delegate int GetKeyManagedDef(sbyte* strSerialNo, byte* Key, byte* KeyLength, byte* IV, byte* IvLength);

        public de.velmerix.lib.UCFS.IUCFSAesKey GetIUCFSAesKeyObject()
        {
            return this.cbc;
        }

        /// <summary>
        /// Fills caller-owned key and IV buffers for a serial number and returns the callback's
        /// result code. The buffers must hold at least as many bytes as the callback's arrays,
        /// because the copy is not bounded by anything else.
        /// </summary>
        private unsafe int GetKey(sbyte* strSerialNo, byte* Key, byte* KeyLength, byte* IV, byte* IvLength)
        {
            *KeyLength = 0;
            *IvLength = 0;

            // Both lengths have already been set to zero, so this early return reports success
            // with empty key and IV.
            if (get_key_ == null)
            {
                GC.KeepAlive(this);
                return 0;
            }

            Tuple<int, byte[], byte[]> retVal;
            string sn = string.Empty;
            // A null pointer becomes the empty string. Otherwise new string(sbyte*) reads up to
            // the first zero byte.
            if (strSerialNo != null)
            {
                sn = new string(strSerialNo);
            }
            retVal = get_key_(sn);
            // A nonzero code is returned unchanged, with both lengths still zero and the buffers
            // untouched.
            if (retVal.Item1 != 0)
            {
                int result = retVal.Item1;
                GC.KeepAlive(this);
                return result;
            }
            else
            {
                byte[] key = retVal.Item2;
                byte[] iv = retVal.Item3;
                // Only the low 8 bits of each length are kept because the length outputs are
                // single bytes. A 16-byte key reports 16, while a 300-byte array would report 44
                // and copy only 44 bytes.
                byte keyLength = (byte)((key != null ? key.Length : 0) & 0xFF);
                byte ivLength = (byte)((iv != null ? iv.Length : 0) & 0xFF);
                *KeyLength = keyLength;
                *IvLength = ivLength;
                // Example: a callback returning (0, 32-byte key, 16-byte IV) sets *KeyLength to 32
                // and *IvLength to 16, then copies 32 and 16 bytes respectively.
                if (keyLength > 0)
                {
                    for (int i = 0; i < keyLength; i++)
                    {
                        Key[i] = key[i];
                    }
                }

                if (ivLength > 0)
                {
                    for (int i = 0; i < ivLength; i++)
                    {
                        IV[i] = iv[i];
                    }
                }

                GC.KeepAlive(this);
                return 0;
            }
        }

        /// <summary>
        /// Cleanup runs only on the disposing path. A false argument does nothing here.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                Destroy();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // since we are not finalizing make sure the gc omits it
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }

    /// <summary>This object wrapper class wraps the native <see cref="de.velmerix.lib.UCFS.IUCFSStream"/> class.</summary>
    public partial class IUcfsStream : System.IO.Stream
    {
        /// <summary>
        /// Inner stream that Release closes and then clears.
        /// </summary>
        private de.velmerix.lib.UCFS.IUCFSStream stream;
        /// <summary>
        /// Key owned by this stream. Streams created by IUcfsContainer.OpenStream receive null
        /// here.
        /// </summary>
        private IUcfsAesKey aeskey;

        public virtual de.velmerix.lib.UCFS.IUCFSStream Stream
        {
            get
            {
                return this.stream;
            }
        }

        /// <summary>
        /// Reading and writing are reported as supported, while seeking is not.
        /// </summary>
        public override bool CanRead
        {
            get
            {
                return true;
            }
        }

        public override bool CanSeek
        {
            get
            {
                return false;
            }
        }

        public override bool CanWrite
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Position access throws because the stream cannot seek.
        /// </summary>
        public override long Position
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Flush does nothing; no data is buffered on this side.
        /// </summary>
        public override void Flush()
        {
        }

        public override long Seek(long offset, System.IO.SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// If the argument check throws, the base Stream is disposed before the exception is
        /// rethrown. This leaves no half-built stream needing cleanup, and an ArgumentNullException
        /// named "stream" reaches the caller.
        /// </summary>
        public IUcfsStream(de.velmerix.lib.UCFS.IUCFSStream stream, IUcfsAesKey aeskey)
        {
            try
            {
                if (stream == null)
                {
                    throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, string.Empty);
                }
                this.stream = stream;
                this.aeskey = aeskey;
                GC.KeepAlive(this);
            }
            catch (Exception)
            {
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Builds a stream that owns no key.
        /// </summary>
        [Obsolete("Use constructor with aeskey")]
        public IUcfsStream(de.velmerix.lib.UCFS.IUCFSStream stream)
            : this(stream, null)
        {
        }

        ~IUcfsStream()
        {
            Dispose(false);
        }

        private void Destroy()
        {
            Release();
        }

        /// <summary>
        /// Closes the inner stream before dropping it, then disposes the owned key. Cleared fields
        /// make a second call a no-op.
        /// </summary>
        private unsafe void Release()
        {
            if (this.stream != null)
            {
                this.stream.Close();
                this.stream = null;
            }
            if (this.aeskey != null)
            {
                ((IDisposable)this.aeskey).Dispose();
                this.aeskey = null;
            }
        }

        /// <summary>
        /// The finally blocks make the base Stream cleanup run even when closing the inner stream
        /// throws.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    Destroy();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                try
                {
                    Release();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }
    }

    /// <summary>This object wrapper class wraps the native <see cref="de.velmerix.lib.UCFS.IUCFSContent"/> class.</summary>
    public class IUcfsContent : IDisposable
    {
        /// <summary>
        /// Provider that read or created this content. ReadFrom and CreateContent set it.
        /// </summary>
        private IUcfsContentProvider provider;
        private de.velmerix.lib.UCFS.IUCFSContent content;

        public virtual IUcfsContentProvider Provider
        {
            get
            {
                return this.provider;
            }
            set
            {
                this.provider = value;
            }
        }

        public virtual de.velmerix.lib.UCFS.IUCFSContent Content
        {
            get
            {
                return this.content;
            }
        }

        /// <summary>
        /// Rejects null with ArgumentNullException named "content".
        /// </summary>
        public IUcfsContent(de.velmerix.lib.UCFS.IUCFSContent content)
        {
            if (content == null)
            {
                throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, string.Empty);
            }
            this.content = content;
            GC.KeepAlive(this);
        }

        /// <summary>Writes the content to the stream, after the contents written before.</summary>
        public virtual void WriteTo(IUcfsStream stream)
        {
            // Passes the wrapped inner stream, so stream must be a live IUcfsStream whose inner
            // stream is not yet released.
            this.content.WriteTo(stream.Stream);
        }

        ~IUcfsContent()
        {
            Dispose(false);
        }

        /// <summary>
        /// Destroy and Release both only drop the inner reference; neither closes it.
        /// </summary>
        private unsafe void Destroy()
        {
            if (this.content != null)
            {
                this.content = null;
            }
        }

        private unsafe void Release()
        {
            if (this.content != null)
            {
                this.content = null;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                Destroy();
            }
            else
            {
                Release();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // since we are not finalizing make sure the gc omits it
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }

    /// <summary>This object wrapper class wraps the native <see cref="de.velmerix.lib.UCFS.IUCFSDescription"/> class.</summary>
    public partial class IUcfsDescription : IUcfsContent
    {
        /// <summary>
        /// Typed reference kept next to the base class's inner content.
        /// </summary>
        private de.velmerix.lib.UCFS.IUCFSDescription description;

        private void Destroy()
        {
            Release();
        }

        /// <summary>
        /// Runs this class's own cleanup first, and then the base cleanup in a finally block so the
        /// base reference is dropped even if this class's cleanup throws.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    Destroy();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                try
                {
                    Release();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }
    }

    /// <summary>This object wrapper class wraps the native <see cref="de.velmerix.lib.UCFS.IUCFSBoolProperty"/> class.</summary>
    public partial class IUcfsBoolProperty : IUcfsProperty, IDisposable
    {
        /// <summary>
        /// Typed reference kept alongside the base class's impl field.
        /// </summary>
        private de.velmerix.lib.UCFS.IUCFSBoolProperty impl;

        /// <summary>
        /// Destroy is empty, so Dispose only suppresses finalization.
        /// </summary>
        private void Destroy()
        {
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                Destroy();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // since we are not finalizing make sure the gc omits it
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }

    /// <summary>This object wrapper class wraps the native <see cref="de.velmerix.lib.UCFS.IUCFSTimestampProperty"/> class.</summary>
    public partial class IUcfsTimeStampProperty : IUcfsProperty, IDisposable
    {
        /// <summary>
        /// Typed reference kept alongside the base class's impl field.
        /// </summary>
        private de.velmerix.lib.UCFS.IUCFSTimestampProperty impl;

        private void Destroy()
        {
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                Destroy();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // since we are not finalizing make sure the gc omits it
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }

    /// <summary>This object wrapper class wraps the native <see cref="de.velmerix.lib.UCFS.IUCFSStringProperty"/> class.</summary>
    public partial class IUcfsStringProperty : IUcfsProperty
    {
        /// <summary>
        /// Typed reference kept alongside the base class's impl field.
        /// </summary>
        private de.velmerix.lib.UCFS.IUCFSStringProperty impl;
    }

    /// <summary>This object wrapper class wraps the native <see cref="de.velmerix.lib.UCFS.IUCFSWordProperty"/> class.</summary>
    public partial class IUcfsWordProperty : IUcfsProperty
    {
        /// <summary>
        /// Typed reference kept alongside the base class's impl field.
        /// </summary>
        private de.velmerix.lib.UCFS.IUCFSWordProperty impl;
    }

    /// <summary>This object wrapper class wraps the native <see cref="de.velmerix.lib.UCFS.IUCFSContentProvider"/> class.</summary>
    public class IUcfsContentProvider : IDisposable
    {
        /// <summary>
        /// Inner provider, plus the factory and key that assembly code attaches through the
        /// internal setters.
        /// </summary>
        private de.velmerix.lib.UCFS.IUCFSContentProvider provider;
        private IUcfsFactory factory;
        private IUcfsAesKey aes;

        public IUcfsFactory Factory
        {
            get
            {
                return this.factory;
            }
            internal set
            {
                this.factory = value;
            }
        }

        public IUcfsAesKey Aes
        {
            get
            {
                return this.aes;
            }
            internal set
            {
                this.aes = value;
            }
        }

        /// <summary>
        /// Rejects null with ArgumentNullException named "contentProvider".
        /// </summary>
        public IUcfsContentProvider(de.velmerix.lib.UCFS.IUCFSContentProvider contentProvider)
        {
            if (contentProvider == null)
            {
                throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, string.Empty);
            }
            this.provider = contentProvider;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Leaves the inner provider null. SetImplementation or the ContentProvider setter must
        /// supply one before ReadFrom or any Create method is used.
        /// </summary>
        public IUcfsContentProvider()
        {
            this.aes = null;
        }

        /// <summary>Reads the next content of the stream, null at its end.</summary>
        public virtual IUcfsContent ReadFrom(IUcfsStream stream)
        {
            // The inner result is wrapped by looking up classes in this wrapper's namespace. At
            // the end of the stream the null result passes through, and any content found is
            // linked back to this provider.
            IUcfsContent content = UcfsWrapper.Wrap<IUcfsContent>(this.GetType().Namespace, this.provider.ReadFrom(stream.Stream));
            if (content != null)
            {
                content.Provider = this;
            }
            return content;
        }

        public IUcfsWordProperty CreateWordProperty()
        {
            return new IUcfsWordProperty(this.provider.CreateWordProperty());
        }

        public IUcfsStringProperty CreateStringProperty()
        {
            return new IUcfsStringProperty(this.provider.CreateStringProperty());
        }

        public IUcfsBoolProperty CreateBoolProperty()
        {
            return new IUcfsBoolProperty(this.provider.CreateBoolProperty());
        }

        public IUcfsTimeStampProperty CreateTimeStampProperty()
        {
            return new IUcfsTimeStampProperty(this.provider.CreateTimestampProperty());
        }

        /// <summary>Creates the content of wrapper class T (the native content is named after it).</summary>
        internal T CreateContent<T>() where T : IUcfsContent
        {
            // The inner content is requested by the bare class name. For T = IUcfsDescription, the
            // name "IUcfsDescription" is passed, and the wrapper is looked up in T's namespace.
            T content = UcfsWrapper.Wrap<T>(typeof(T).Namespace, this.provider.CreateContent(typeof(T).Name));
            content.Provider = this;
            return content;
        }

        ~IUcfsContentProvider()
        {
            Dispose(false);
        }

        private void Destroy()
        {
            Release();
        }

        /// <summary>
        /// Drops the inner provider and disposes the key, but keeps the key reference.
        /// </summary>
        private unsafe void Release()
        {
            if (this.provider != null)
            {
                this.provider = null;
            }
            if (this.aes != null)
            {
                ((IDisposable)this.aes).Dispose();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Replaces the inner provider used by every later call. The same field is behind
        /// ContentProvider.
        /// </summary>
        public virtual void SetImplementation(de.velmerix.lib.UCFS.IUCFSContentProvider implementation)
        {
            this.provider = implementation;
        }

        /// <summary>
        /// Gives derived classes read and write access to the same field that SetImplementation
        /// sets.
        /// </summary>
        protected virtual de.velmerix.lib.UCFS.IUCFSContentProvider ContentProvider
        {
            get
            {
                return this.provider;
            }
            set
            {
                this.provider = value;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                Destroy();
            }
            else
            {
                Release();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // since we are not finalizing make sure the gc omits it
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }

    /// <summary>This object wrapper class wraps the native <see cref="de.velmerix.lib.UCFS.IUCFSVolume"/> class.</summary>
    public partial class IUcfsVolume : IDisposable
    {
        /// <summary>
        /// Inner volume. Release closes it before clearing it.
        /// </summary>
        private de.velmerix.lib.UCFS.IUCFSVolume volume;
        /// <summary>
        /// Key owned by this volume and disposed in Release.
        /// </summary>
        private IUcfsAesKey aeskey;

        /// <summary>
        /// Only the volume is required; aeskey may be null.
        /// </summary>
        public IUcfsVolume(de.velmerix.lib.UCFS.IUCFSVolume volume, IUcfsAesKey aeskey)
        {
            if (volume == null)
            {
                throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, string.Empty);
            }
            this.volume = volume;
            this.aeskey = aeskey;
        }

        [Obsolete("Use constructor with aeskey")]
        public IUcfsVolume(de.velmerix.lib.UCFS.IUCFSVolume volume)
            : this(volume, null)
        {
        }

        ~IUcfsVolume()
        {
            Dispose(false);
        }

        private void Destroy()
        {
            Release();
        }

        /// <summary>
        /// Unlike the container, the volume is closed during release. Clearing the field afterwards
        /// keeps a second release from closing it again.
        /// </summary>
        private unsafe void Release()
        {
            if (this.volume != null)
            {
                // close the volume if not closed already
                this.Close();
                this.volume = null;
            }
            if (this.aeskey != null)
            {
                ((IDisposable)this.aeskey).Dispose();
                this.aeskey = null;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                Destroy();
            }
            else
            {
                Release();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // since we are not finalizing make sure the gc omits it
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }

    /// <summary>This object wrapper class wraps the native <see cref="de.velmerix.lib.UCFS.IUCFSFactory"/> class.</summary>
    public partial class IUcfsFactory : IDisposable
    {
        /// <summary>
        /// Registry that created this factory, set by UcfsRegistry.GetFactory.
        /// </summary>
        private UcfsRegistry registry;
        private de.velmerix.lib.UCFS.IUCFSFactory factory;

        public UcfsRegistry Registry
        {
            get
            {
                return this.registry;
            }
            internal set
            {
                this.registry = value;
            }
        }

        /// <summary>
        /// Forwards to the three-argument overload with false and null for the extra arguments.
        /// </summary>
        public virtual IUcfsContentProvider GetContentProvider(string type)
        {
            return this.GetContentProvider(type, false, null);
        }

        /// <summary>
        /// Each obsolete opener forwards to its overload with false and null for the two extra
        /// arguments.
        /// </summary>
        [Obsolete("Use method with encryption support.")]
        public virtual IUcfsContainer OpenContainer(Uri uri)
        {
            return this.OpenContainer(uri, false, null);
        }

        [Obsolete("Use method with encryption support.")]
        public virtual IUcfsStream OpenStream(Uri uri)
        {
            return this.OpenStream(uri, false, null);
        }

        [Obsolete("Use method with encryption support.")]
        public virtual IUcfsVolume OpenVolume(Uri uri)
        {
            return this.OpenVolume(uri, false, null);
        }

        /// <summary>
        /// Rejects null with ArgumentNullException named "factory".
        /// </summary>
        public IUcfsFactory(de.velmerix.lib.UCFS.IUCFSFactory factory)
        {
            if (factory == null)
            {
                throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, "");
            }
            this.factory = factory;
            GC.KeepAlive(this);
        }

        ~IUcfsFactory()
        {
            Dispose(false);
        }

        /// <summary>
        /// Destroy and Release do the same thing: they drop the inner factory without calling
        /// anything on it.
        /// </summary>
        private unsafe void Destroy()
        {
            if (this.factory != null)
            {
                this.factory = null;
            }
        }

        private unsafe void Release()
        {
            if (this.factory != null)
            {
                this.factory = null;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                Destroy();
            }
            else
            {
                Release();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // since we are not finalizing make sure the gc omits it
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }

    /// <summary>Registry of content provider types by name.</summary>
    public class UcfsRegistry : IDisposable
    {
        /// <summary>
        /// Lazily created shared instance returned by Instance.
        /// </summary>
        private static UcfsRegistry uniqueInstance;
        /// <summary>
        /// Maps a content provider name to its Type. Names are unique; duplicates are refused.
        /// </summary>
        private Dictionary<string, Type> providers;

        public UcfsRegistry()
        {
            this.providers = new Dictionary<string, Type>();
        }

        ~UcfsRegistry()
        {
            Dispose(false);
        }

        /// <summary>
        /// Disposing only empties the map. The map stays usable, and NativeModule is not released
        /// on this path.
        /// </summary>
        private void Destroy()
        {
            Dictionary<string, Type> msp_providers = this.providers;
            if (msp_providers != null)
            {
                // clear the list but don't delete referenced objects since not owned by us
                msp_providers.Clear();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Finalizer path: empties and drops the map, then releases NativeModule. Dispose
        /// suppresses finalization, so this runs only for registries that are never disposed.
        /// </summary>
        private void Release()
        {
            this.providers.Clear();
            this.providers = null;
            NativeModule.Release();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Creates the shared instance on first access and returns the same object afterwards.
        /// </summary>
        public static UcfsRegistry Instance
        {
            get
            {
                if (uniqueInstance == null)
                {
                    uniqueInstance = new UcfsRegistry();
                }
                return uniqueInstance;
            }
        }

        /// <summary>Gets the factory of a format name ("V0000", "V0SSL"), null when there is none.</summary>
        public IUcfsFactory GetFactory(string name)
        {
            // A name unknown to NativeModule gives null. A found factory is wrapped and linked
            // back to this registry.
            de.velmerix.lib.UCFS.IUCFSFactory factory = NativeModule.GetFactory(name);
            if (factory == null)
            {
                return null;
            }
            IUcfsFactory result = new IUcfsFactory(factory);
            result.Registry = this;
            return result;
        }

        /// <summary>Loads the factory libraries matching pattern in path.</summary>
        public static void LoadFactories(string path, string pattern)
        {
            // Static because the factories are loaded into NativeModule, not into a registry
            // instance.
            NativeModule.LoadFactories(path, pattern);
        }

        /// <summary>
        /// Returns null for an unregistered name. A null name throws, as Dictionary does for null
        /// keys.
        /// </summary>
        public Type GetContentProviderType(string name)
        {
            if (this.providers.ContainsKey(name))
            {
                return this.providers[name];
            }
            return null;
        }

        /// <summary>
        /// Adds a new name to the map. Registering a name twice throws instead of replacing the
        /// earlier type.
        /// </summary>
        public void RegisterContentProvider(string name, Type type)
        {
            if (!this.providers.ContainsKey(name))
            {
                // Add type to the dictionary.
                this.providers.Add(name, type);
            }
            else // name already in dictionary
            {
                // The exception names the parameter "name".
                throw new ArgumentException("A content provider with same name is already registered.", MethodBase.GetCurrentMethod().GetParameters()[0].Name);
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                Destroy();
            }
            else
            {
                Release();
            }
        }

        /// <summary>
        /// After Dispose the registry keeps working with an empty map, because Destroy does not
        /// drop it.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // since we are not finalizing make sure the gc omits it
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
}
