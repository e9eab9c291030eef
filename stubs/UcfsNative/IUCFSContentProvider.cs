// Stands in for the native UCFS content provider (de.velmerix.lib.UCFS.IUCFSContentProvider): it creates the
// properties, time stamps and contents of one configuration format and reads contents back from a stream in
// the order they were written (null at the end). InterfaceName names the wrapper class registered for it.
using System;
using System.IO;
using System.Text;

namespace de.velmerix.lib.UCFS
{
    public class IUCFSContentProvider
    {
        public IUCFSContentProvider(string interfaceName)
        {
            this.InterfaceName = interfaceName;
        }

        public string InterfaceName { get; private set; }

        public IUCFSWordProperty CreateWordProperty()
        {
            return new IUCFSWordProperty();
        }

        public IUCFSStringProperty CreateStringProperty()
        {
            return new IUCFSStringProperty();
        }

        public IUCFSBoolProperty CreateBoolProperty()
        {
            return new IUCFSBoolProperty();
        }

        public IUCFSTimestampProperty CreateTimestampProperty()
        {
            return new IUCFSTimestampProperty();
        }

        public IUCFSTimestamp CreateTimestamp()
        {
            return new IUCFSTimestamp();
        }

        /// <summary>Creates a content of the given type name (the name of its wrapper class).</summary>
        public virtual IUCFSContent CreateContent(string typeName)
        {
            return new IUCFSContent(typeName);
        }

        /// <summary>Reads the next content of the stream, null at its end.</summary>
        public IUCFSContent ReadFrom(IUCFSStream stream)
        {
            byte[] length = new byte[4];
            int read = ReadFully(stream, length);
            if (read == 0)
            {
                return null;
            }
            if (read < length.Length)
            {
                throw new UCFSException("Stream ends inside a content length.");
            }
            if (!BitConverter.IsLittleEndian)
            {
                Array.Reverse(length);
            }
            byte[] bytes = new byte[BitConverter.ToInt32(length, 0)];
            if (ReadFully(stream, bytes) < bytes.Length)
            {
                throw new UCFSException("Stream ends inside a content.");
            }
            using (BinaryReader reader = new BinaryReader(new MemoryStream(bytes), Encoding.UTF8))
            {
                IUCFSContent content = UCFSObject.ReadFrom(reader) as IUCFSContent;
                if (content == null)
                {
                    throw new UCFSException("Stream holds no content here.");
                }
                return content;
            }
        }

        private static int ReadFully(IUCFSStream stream, byte[] buffer)
        {
            int total = 0;
            while (total < buffer.Length)
            {
                int read = stream.Read(buffer, total, buffer.Length - total);
                if (read == 0)
                {
                    break;
                }
                total += read;
            }
            return total;
        }
    }
}
