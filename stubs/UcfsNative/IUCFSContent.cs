// Stands in for the native UCFS content (de.velmerix.lib.UCFS.IUCFSContent, IUCFSDescription): an object with a
// type name (the name of its wrapper class) and fields (UCFSObject) that a content provider reads from a stream.
// In the stream each content is a 4-byte little-endian length followed by the object.
using System;
using System.IO;
using System.Text;

namespace de.velmerix.lib.UCFS
{
    public class IUCFSContent : UCFSObject
    {
        public IUCFSContent()
            : this("IUcfsContent")
        {
        }

        public IUCFSContent(string typeName)
            : base(typeName)
        {
        }

        public void WriteTo(IUCFSStream stream)
        {
            byte[] bytes;
            using (MemoryStream buffer = new MemoryStream())
            {
                using (BinaryWriter writer = new BinaryWriter(buffer, Encoding.UTF8, true))
                {
                    this.WriteTo(writer);
                }
                bytes = buffer.ToArray();
            }
            byte[] length = BitConverter.GetBytes(bytes.Length);
            if (!BitConverter.IsLittleEndian)
            {
                Array.Reverse(length);
            }
            stream.Write(length, 0, length.Length);
            stream.Write(bytes, 0, bytes.Length);
        }
    }

    public class IUCFSDescription : IUCFSContent
    {
        public IUCFSDescription()
            : base("IUcfsDescription")
        {
        }
    }
}
