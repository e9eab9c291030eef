// Stands in for the native UCFS stream (de.velmerix.lib.UCFS.IUCFSStream). A stream is a file: "UCFS", the
// number of properties, the properties (kind, key, value), then the stream's bytes to the end of the file.
// A stream opened for writing collects properties and bytes and writes the file when it is closed (properties
// may still be set after the bytes); a stream opened for reading reads the properties and then hands out the
// bytes. A container stream that was never written reads as empty.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace de.velmerix.lib.UCFS
{
    public class IUCFSStream
    {
        private static readonly byte[] Magic = Encoding.ASCII.GetBytes("UCFS");

        private readonly List<IUCFSProperty> properties = new List<IUCFSProperty>();
        private readonly bool write;
        private FileStream file;
        private MemoryStream data;
        private long dataStart;
        private bool closed;

        private IUCFSStream(bool write)
        {
            this.write = write;
        }

        /// <summary>Opens the file at path for writing (it is created at once and filled on Close).</summary>
        internal static IUCFSStream OpenWrite(string path)
        {
            IUCFSStream stream = new IUCFSStream(true);
            try
            {
                stream.file = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None);
            }
            catch (IOException e)
            {
                throw new UCFSException("Cannot open the stream for writing: " + e.Message);
            }
            catch (System.UnauthorizedAccessException e)
            {
                throw new UCFSException("Cannot open the stream for writing: " + e.Message);
            }
            stream.data = new MemoryStream();
            return stream;
        }

        /// <summary>Opens the file at path for reading; a missing file is an empty stream unless it must exist.</summary>
        internal static IUCFSStream OpenRead(string path, bool mustExist)
        {
            IUCFSStream stream = new IUCFSStream(false);
            if (!File.Exists(path))
            {
                if (mustExist)
                {
                    throw new UCFSException("No such stream: " + path);
                }
                return stream;
            }
            try
            {
                stream.file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
            }
            catch (IOException e)
            {
                throw new UCFSException("Cannot open the stream for reading: " + e.Message);
            }
            catch (System.UnauthorizedAccessException e)
            {
                throw new UCFSException("Cannot open the stream for reading: " + e.Message);
            }
            if (stream.file.Length > 0)
            {
                try
                {
                    BinaryReader reader = new BinaryReader(stream.file, Encoding.UTF8, true);
                    byte[] magic = reader.ReadBytes(Magic.Length);
                    if (!System.MemoryExtensions.SequenceEqual(new System.ReadOnlySpan<byte>(magic), Magic))
                    {
                        throw new UCFSException("Not a UCFS stream: " + path);
                    }
                    int count = reader.ReadInt32();
                    for (int i = 0; i < count; i++)
                    {
                        stream.properties.Add(IUCFSProperty.ReadFrom(reader));
                    }
                }
                catch (EndOfStreamException)
                {
                    stream.file.Dispose();
                    throw new UCFSException("Stream ends inside its properties: " + path);
                }
                catch (UCFSException)
                {
                    stream.file.Dispose();
                    throw;
                }
            }
            stream.dataStart = stream.file.Position;
            return stream;
        }

        public long Length
        {
            get
            {
                if (this.write)
                {
                    return this.data.Length;
                }
                return this.file == null ? 0 : this.file.Length - this.dataStart;
            }
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            if (this.write)
            {
                throw new UCFSException("The stream is open for writing.");
            }
            if (this.closed)
            {
                throw new UCFSException("The stream is closed.");
            }
            return this.file == null ? 0 : this.file.Read(buffer, offset, count);
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            if (!this.write)
            {
                throw new UCFSException("The stream is open for reading.");
            }
            if (this.closed)
            {
                throw new UCFSException("The stream is closed.");
            }
            this.data.Write(buffer, offset, count);
        }

        /// <summary>Sets a copy of the property, replacing one with the same key.</summary>
        public void SetProperty(IUCFSProperty property)
        {
            int index = this.properties.FindIndex(p => p.Key == property.Key);
            if (index >= 0)
            {
                this.properties[index] = property.Copy();
            }
            else
            {
                this.properties.Add(property.Copy());
            }
        }

        public IUCFSProperty GetProperty(string key)
        {
            return this.properties.Find(p => p.Key == key);
        }

        public void Close()
        {
            if (this.closed)
            {
                return;
            }
            this.closed = true;
            if (this.file == null)
            {
                return;
            }
            try
            {
                if (this.write)
                {
                    BinaryWriter writer = new BinaryWriter(this.file, Encoding.UTF8, true);
                    writer.Write(Magic);
                    writer.Write(this.properties.Count);
                    foreach (IUCFSProperty property in this.properties)
                    {
                        property.WriteTo(writer);
                    }
                    writer.Flush();
                    this.data.Position = 0;
                    this.data.CopyTo(this.file);
                }
            }
            finally
            {
                this.file.Dispose();
                this.file = null;
            }
        }
    }
}
