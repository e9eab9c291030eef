// Stands in for the native UCFS container (de.velmerix.lib.UCFS.IUCFSContainer), the formatted logger card.
// A container is a folder holding the file UCFS.INF ("UCFS", size, serial number) and the folder UCFS with one
// file per stream (stream "sys/recdata/log.bin" is UCFS/sys/recdata/log.bin). Opening a folder without
// UCFS.INF fails with a UCFSException (an SEHException, as a native error reaches managed code).
using System;
using System.IO;
using System.Text;

namespace de.velmerix.lib.UCFS
{
    public class IUCFSContainer
    {
        private const string InfoFile = "UCFS.INF";
        private const string StreamFolder = "UCFS";
        private static readonly byte[] Magic = Encoding.ASCII.GetBytes("UCFS");

        private readonly string folder;
        private bool closed;

        private IUCFSContainer(string folder, long capacity, string serialNumber)
        {
            this.folder = folder;
            this.Capacity = capacity;
            this.SerialNumber = serialNumber;
        }

        public long Capacity { get; private set; }

        public string SerialNumber { get; private set; }

        /// <summary>Capacity less the bytes the streams take.</summary>
        public long FreeSpace
        {
            get
            {
                long used = 0;
                string streams = Path.Combine(this.folder, StreamFolder);
                if (Directory.Exists(streams))
                {
                    foreach (string file in Directory.GetFiles(streams, "*", SearchOption.AllDirectories))
                    {
                        used += new FileInfo(file).Length;
                    }
                }
                return Math.Max(0, this.Capacity - used);
            }
        }

        /// <summary>Makes the folder a container: writes UCFS.INF and empties the stream folder.</summary>
        internal static void Create(string folder, long size, string serialNumber)
        {
            try
            {
                string streams = Path.Combine(folder, StreamFolder);
                if (Directory.Exists(streams))
                {
                    Directory.Delete(streams, true);
                }
                Directory.CreateDirectory(streams);
                using (BinaryWriter writer = new BinaryWriter(File.Create(Path.Combine(folder, InfoFile)), Encoding.UTF8))
                {
                    writer.Write(Magic);
                    writer.Write(size);
                    writer.Write(serialNumber ?? string.Empty);
                }
            }
            catch (IOException e)
            {
                throw new UCFSException("Cannot create the container: " + e.Message);
            }
            catch (UnauthorizedAccessException e)
            {
                throw new UCFSException("Cannot create the container: " + e.Message);
            }
        }

        internal static IUCFSContainer Open(string folder)
        {
            string info = Path.Combine(folder, InfoFile);
            if (!File.Exists(info))
            {
                throw new UCFSException("No UCFS container in " + folder);
            }
            try
            {
                using (BinaryReader reader = new BinaryReader(File.OpenRead(info), Encoding.UTF8))
                {
                    if (!MemoryExtensions.SequenceEqual(new ReadOnlySpan<byte>(reader.ReadBytes(Magic.Length)), Magic))
                    {
                        throw new UCFSException("No UCFS container in " + folder);
                    }
                    long size = reader.ReadInt64();
                    string serialNumber = reader.ReadString();
                    return new IUCFSContainer(folder, size, serialNumber);
                }
            }
            catch (EndOfStreamException)
            {
                throw new UCFSException("Damaged UCFS container in " + folder);
            }
        }

        /// <summary>Opens a stream by its part of a URI: ?R#name, ?W#name, ?R/sys/recdata/x.</summary>
        public IUCFSStream OpenStream(string stream)
        {
            bool write;
            string name;
            UCFSUri.ParseStreamPart(stream, out write, out name);
            return this.OpenStream(name, write);
        }

        internal IUCFSStream OpenStream(string name, bool write)
        {
            string path = this.StreamPath(name);
            if (write)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                return IUCFSStream.OpenWrite(path);
            }
            return IUCFSStream.OpenRead(path, false);
        }

        /// <summary>Empties a stream (given as /sys/recdata/x, #name or ?W#name).</summary>
        public void ClearStream(string stream)
        {
            bool write;
            string name;
            UCFSUri.ParseStreamPart(stream, out write, out name);
            string path = this.StreamPath(name);
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        public void Close()
        {
            this.closed = true;
        }

        private string StreamPath(string name)
        {
            if (this.closed)
            {
                throw new UCFSException("The container is closed.");
            }
            if (string.IsNullOrEmpty(name))
            {
                throw new UCFSException("No stream name given.");
            }
            string[] parts = name.Split('/');
            foreach (string part in parts)
            {
                if (part.Length == 0 || part == "." || part == ".." || part.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                {
                    throw new UCFSException("Invalid stream name: " + name);
                }
            }
            return Path.Combine(this.folder, StreamFolder, Path.Combine(parts));
        }
    }
}
