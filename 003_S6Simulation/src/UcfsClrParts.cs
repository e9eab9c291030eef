/*
 * Connects managed wrapper classes to native UCFS library objects. Wrap picks a wrapper class at
 * run time from the native object's type name, and GetProperty turns a native property into the
 * matching typed wrapper. The partial classes forward properties, stream I/O and volume calls to
 * the native object they hold. IUcfsAesKey turns a managed key callback into a native function
 * pointer. The factory methods create such a key when a callback is given, pass its native object
 * to the native factory, and hand the key on to the provider or wrapper they return.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace DE.Velmerix.Library.Ucfs
{
    /// <summary>Creates the wrapper of a native object by the type name the native object carries.</summary>
    internal static class UcfsWrapper
    {
        /// <summary>
        /// Wraps native in the class named by its TypeName in wrapperNamespace when that class is a T,
        /// else in T; null for null.
        /// </summary>
        internal static T Wrap<T>(string wrapperNamespace, de.velmerix.lib.UCFS.UCFSObject native) where T : class
        {
            // A null native object yields null instead of an exception, so callers can wrap
            // optional results directly.
            if (native == null)
            {
                return null;
            }
            // The lookup stays inside T's assembly, and with throwOnError false a missing name
            // returns null. For example, namespace "N" with TypeName "Frame" looks for "N.Frame".
            Type type = typeof(T).Assembly.GetType(wrapperNamespace + "." + native.TypeName, false);
            // A class found by name that is not a T is ignored in favour of T itself, which keeps
            // the cast below valid.
            if (type == null || !typeof(T).IsAssignableFrom(type))
            {
                type = typeof(T);
            }
            foreach (ConstructorInfo constructor in type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                ParameterInfo[] parameters = constructor.GetParameters();
                // IsInstanceOfType tests the native object's runtime type, so a constructor taking
                // a base type of it also matches. The first match in GetConstructors order is
                // used, and reflection does not guarantee that order.
                if (parameters.Length == 1 && parameters[0].ParameterType.IsInstanceOfType(native))
                {
                    return (T)constructor.Invoke(new object[] { native });
                }
            }
            // Reached when neither the named class nor T has a one-argument constructor that
            // accepts the native object.
            throw new InvalidOperationException("No wrapper class takes a " + native.GetType().FullName + " (" + native.TypeName + ").");
        }
    }

    public partial class IUcfsTimeStamp
    {
        /// <summary>Gets or sets the time in microseconds.</summary>
        public long Time
        {
            get
            {
                return this.timeStamp.Time;
            }
            set
            {
                this.timeStamp.Time = value;
            }
        }

        private void Release()
        {
            if (this.timeStamp != null)
            {
                this.timeStamp = null;
            }
        }
    }

    public partial class IUcfsAesKey
    {
        public unsafe IUcfsAesKey(AesCallbackDef getKey)
        {
            this.get_key_ = getKey;
            // The delegate is kept in a field because a pointer from GetFunctionPointerForDelegate
            // does not keep its delegate alive. If the delegate were collected, native code
            // calling the pointer would reach a collected delegate. It must stay referenced for as
            // long as cbc may call it.
            this.get_key_managed_ = new GetKeyManagedDef(this.GetKey);
            this.cbc = new de.velmerix.lib.UCFS.IUCFSAesKey(Marshal.GetFunctionPointerForDelegate(this.get_key_managed_));
        }

        private void Destroy()
        {
            if (this.cbc != null)
            {
                this.cbc = null;
            }
            // The native key object is dropped before the delegates it calls back into.
            this.get_key_managed_ = null;
            this.get_key_ = null;
        }

        internal static de.velmerix.lib.UCFS.IUCFSAesKey Native(IUcfsAesKey aeskey)
        {
            // Null passes through, so the factory methods can hand an absent key straight to the
            // native calls.
            return (aeskey != null) ? aeskey.GetIUCFSAesKeyObject() : null;
        }
    }

    public partial class IUcfsStream
    {
        public override long Length
        {
            get
            {
                return this.stream.Length;
            }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return this.stream.Read(buffer, offset, count);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            this.stream.Write(buffer, offset, count);
        }

        /// <summary>Sets a copy of the property on the stream (replacing one with the same key).</summary>
        public void SetProperty(IUcfsProperty property)
        {
            // property must not be null, because its Implementation is read before the native
            // call.
            this.stream.SetProperty(property.Implementation);
        }

        /// <summary>Gets the property of the key, null when the stream has none.</summary>
        public IUcfsProperty GetProperty(string key)
        {
            de.velmerix.lib.UCFS.IUCFSProperty property = this.stream.GetProperty(key);
            // The runtime type of the native property picks the wrapper, checked in this order. A
            // null result or an unlisted type returns null, since is is false for null.
            if (property is de.velmerix.lib.UCFS.IUCFSWordProperty)
            {
                return new IUcfsWordProperty((de.velmerix.lib.UCFS.IUCFSWordProperty)property);
            }
            if (property is de.velmerix.lib.UCFS.IUCFSStringProperty)
            {
                return new IUcfsStringProperty((de.velmerix.lib.UCFS.IUCFSStringProperty)property);
            }
            if (property is de.velmerix.lib.UCFS.IUCFSBoolProperty)
            {
                return new IUcfsBoolProperty((de.velmerix.lib.UCFS.IUCFSBoolProperty)property);
            }
            if (property is de.velmerix.lib.UCFS.IUCFSTimestampProperty)
            {
                return new IUcfsTimeStampProperty((de.velmerix.lib.UCFS.IUCFSTimestampProperty)property);
            }
            return null;
        }
    }

    public partial class IUcfsDescription
    {
        public IUcfsDescription(de.velmerix.lib.UCFS.IUCFSDescription description)
            : base(description)
        {
            this.description = description;
        }

        private void Release()
        {
            if (this.description != null)
            {
                this.description = null;
            }
        }
    }

    public partial class IUcfsBoolProperty
    {
        internal IUcfsBoolProperty(de.velmerix.lib.UCFS.IUCFSBoolProperty implementation)
            : base(implementation)
        {
            // The typed reference is kept next to the base object so Value reaches the native
            // property without a cast; the other property wrappers below do the same.
            this.impl = implementation;
        }

        public bool Value
        {
            get
            {
                return this.impl.Value;
            }
            set
            {
                this.impl.Value = value;
            }
        }
    }

    public partial class IUcfsTimeStampProperty
    {
        internal IUcfsTimeStampProperty(de.velmerix.lib.UCFS.IUCFSTimestampProperty implementation)
            : base(implementation)
        {
            this.impl = implementation;
        }

        /// <summary>Gets or sets the time in microseconds since 1970.</summary>
        public long Value
        {
            get
            {
                return this.impl.Value;
            }
            set
            {
                this.impl.Value = value;
            }
        }
    }

    public partial class IUcfsStringProperty
    {
        internal IUcfsStringProperty(de.velmerix.lib.UCFS.IUCFSStringProperty implementation)
            : base(implementation)
        {
            this.impl = implementation;
        }

        public string Value
        {
            get
            {
                return this.impl.Value;
            }
            set
            {
                this.impl.Value = value;
            }
        }
    }

    public partial class IUcfsWordProperty
    {
        internal IUcfsWordProperty(de.velmerix.lib.UCFS.IUCFSWordProperty implementation)
            : base(implementation)
        {
            this.impl = implementation;
        }

        public int Value
        {
            get
            {
                return this.impl.Value;
            }
            set
            {
                this.impl.Value = value;
            }
        }
    }

    public partial class IUcfsVolume
    {
        /// <summary>Gets the size of the volume in bytes.</summary>
        public long Capacity
        {
            get
            {
                return this.volume.Capacity;
            }
        }

        public void CreateContainer(long size)
        {
            // Same as the two-argument overload with a null serial number.
            this.volume.CreateContainer(size, null);
        }

        public void CreateContainer(long size, string serialNumber)
        {
            this.volume.CreateContainer(size, serialNumber);
        }

        public void Close()
        {
            // Does nothing when no native volume is held. The reference is not cleared, so a
            // second Close calls the native Close again.
            if (this.volume != null)
            {
                this.volume.Close();
            }
        }
    }

    public partial class IUcfsFactory
    {
        /// <summary>
        /// Gets the content provider of a stream name (e.g. "MeasurementConfig"): an instance of the class
        /// registered with the UcfsRegistry under the native provider's interface name.
        /// </summary>
        public virtual IUcfsContentProvider GetContentProvider(string type, bool encrypted, AesCallbackDef aes)
        {
            // A key wrapper exists only when a callback is given, and its native object (or null)
            // goes to the native factory.
            IUcfsAesKey aeskey = (aes != null) ? new IUcfsAesKey(aes) : null;
            de.velmerix.lib.UCFS.IUCFSContentProvider native = this.factory.GetContentProvider(type, encrypted, IUcfsAesKey.Native(aeskey));
            // A registry set on this factory takes precedence over the shared
            // UcfsRegistry.Instance.
            UcfsRegistry registry = (this.registry != null) ? this.registry : UcfsRegistry.Instance;
            Type providerType = (native != null) ? registry.GetContentProviderType(native.InterfaceName) : null;
            // Covers both a null native provider and an interface name with no registered class.
            // The key is disposed first because no provider will take it over.
            if (providerType == null)
            {
                if (aeskey != null)
                {
                    ((IDisposable)aeskey).Dispose();
                }
                // The parameter name comes from reflection on this method, so it reads "type".
                throw new ArgumentException("No content provider for \"" + type + "\" is registered.", MethodBase.GetCurrentMethod().GetParameters()[0].Name);
            }
            // Passing true allows a non-public parameterless constructor, such as the internal
            // ones of the providers.
            IUcfsContentProvider provider = (IUcfsContentProvider)Activator.CreateInstance(providerType, true);
            // The native implementation, this factory and the key are attached in turn, and the
            // key stays with the provider from here on.
            provider.SetImplementation(native);
            provider.Factory = this;
            provider.Aes = aeskey;
            return provider;
        }

        public virtual IUcfsContainer OpenContainer(Uri uri, bool encrypted, AesCallbackDef aes)
        {
            IUcfsAesKey aeskey = (aes != null) ? new IUcfsAesKey(aes) : null;
            // OriginalString passes the URI text as given, without normalization, and uri must not
            // be null. The key goes to the returned wrapper together with the native container.
            return new IUcfsContainer(this.factory.OpenContainer(uri.OriginalString, encrypted, IUcfsAesKey.Native(aeskey)), aeskey);
        }

        public virtual IUcfsStream OpenStream(Uri uri, bool encrypted, AesCallbackDef aes)
        {
            IUcfsAesKey aeskey = (aes != null) ? new IUcfsAesKey(aes) : null;
            // Follows the same pattern as OpenContainer, handing the key to the stream wrapper.
            return new IUcfsStream(this.factory.OpenStream(uri.OriginalString, encrypted, IUcfsAesKey.Native(aeskey)), aeskey);
        }

        public virtual IUcfsVolume OpenVolume(Uri uri, bool encrypted, AesCallbackDef aes)
        {
            IUcfsAesKey aeskey = (aes != null) ? new IUcfsAesKey(aes) : null;
            // Follows the same pattern as OpenContainer, handing the key to the volume wrapper.
            return new IUcfsVolume(this.factory.OpenVolume(uri.OriginalString, encrypted, IUcfsAesKey.Native(aeskey)), aeskey);
        }
    }
}
