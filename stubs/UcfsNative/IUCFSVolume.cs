// Stands in for the native UCFS volume (de.velmerix.lib.UCFS.IUCFSVolume), the logger card's drive. A volume is
// an existing folder; its capacity is the size of the drive holding it; CreateContainer formats it as a card.
using System;
using System.IO;

namespace de.velmerix.lib.UCFS
{
    public class IUCFSVolume
    {
        private string folder;

        internal IUCFSVolume(string folder)
        {
            if (!Directory.Exists(folder))
            {
                throw new UCFSException("No such volume: " + folder);
            }
            this.folder = folder;
        }

        public long Capacity
        {
            get
            {
                string path = this.Folder;
                DriveInfo best = null;
                foreach (DriveInfo drive in DriveInfo.GetDrives())
                {
                    string root = drive.RootDirectory.FullName;
                    bool contains = path.StartsWith(root, StringComparison.OrdinalIgnoreCase)
                        && (path.Length == root.Length || root.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal)
                            || path[root.Length] == Path.DirectorySeparatorChar);
                    if (contains && drive.IsReady && (best == null || root.Length > best.RootDirectory.FullName.Length))
                    {
                        best = drive;
                    }
                }
                if (best == null)
                {
                    throw new UCFSException("No drive holds " + path);
                }
                return best.TotalSize;
            }
        }

        public void CreateContainer(long size, string serialNumber)
        {
            IUCFSContainer.Create(this.Folder, size, serialNumber);
        }

        public void Close()
        {
            this.folder = null;
        }

        private string Folder
        {
            get
            {
                if (this.folder == null)
                {
                    throw new UCFSException("The volume is closed.");
                }
                return this.folder;
            }
        }
    }
}
