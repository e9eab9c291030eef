// Stands in for a native UCFS factory (de.velmerix.lib.UCFS.IUCFSFactory), one per format name ("V0000",
// "V0SSL"). It opens volumes, containers and streams by URI (UCFSUri) and hands out the content provider for a
// stream name such as "MeasurementConfig". A stream URI whose path is a folder names a stream in that folder's
// container; any other path is a file that is the stream itself. The stand-in does not encrypt (README): the
// encryption flag and the key are taken and not used.
using System;
using System.Collections.Generic;
using System.IO;

namespace de.velmerix.lib.UCFS
{
    public class IUCFSFactory
    {
        private readonly Dictionary<string, Func<IUCFSContentProvider>> providers;

        public IUCFSFactory(string name, Dictionary<string, Func<IUCFSContentProvider>> providers)
        {
            this.Name = name;
            this.providers = providers;
        }

        public string Name { get; private set; }

        /// <summary>The provider for a stream name, null when the format has none of that name.</summary>
        public IUCFSContentProvider GetContentProvider(string type, bool encrypted, IUCFSAesKey key)
        {
            Func<IUCFSContentProvider> create;
            return (type != null && this.providers.TryGetValue(type, out create)) ? create() : null;
        }

        public IUCFSVolume OpenVolume(string uri, bool encrypted, IUCFSAesKey key)
        {
            return new IUCFSVolume(UCFSUri.Parse(uri).Path);
        }

        public IUCFSContainer OpenContainer(string uri, bool encrypted, IUCFSAesKey key)
        {
            return IUCFSContainer.Open(UCFSUri.Parse(uri).Path);
        }

        public IUCFSStream OpenStream(string uri, bool encrypted, IUCFSAesKey key)
        {
            UCFSUri location = UCFSUri.Parse(uri);
            if (Directory.Exists(location.Path))
            {
                return IUCFSContainer.Open(location.Path).OpenStream(location.StreamName, location.Write);
            }
            return location.Write ? IUCFSStream.OpenWrite(location.Path) : IUCFSStream.OpenRead(location.Path, true);
        }
    }
}
