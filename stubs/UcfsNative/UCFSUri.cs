// Stands in for the native UCFS library's URI parsing. Forms taken:
//   <scheme>://<path>[?<mode>][#<name>]      e.g. file:///tmp/a.cxp?W#MeasurementConfig, velmerix-ucfsfile:///E:/?R
//   <scheme>://<path>?<mode>/<folder>/<name>  e.g. velmerix-ucfs:file:///tmp/x.clg?W/sys/recdata/log.bin
// and the stream parts a container is given: ?R#name, ?R/sys/recdata/x, /sys/recdata/x, #name.
// Any scheme (file, the velmerix-ucfs card schemes, omni, stfs) names a local path: everything between "://"
// and the first '?' or '#'. The mode letter is W (write) or R (read, also when there is none). The stream name
// is what follows '#' or the mode letter, without a leading '/'; '/' separates folders in it.
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace de.velmerix.lib.UCFS
{
    public sealed class UCFSUri
    {
        private UCFSUri()
        {
        }

        public string Path { get; private set; }

        public bool Write { get; private set; }

        public string StreamName { get; private set; }

        public static UCFSUri Parse(string uri)
        {
            int start = uri == null ? -1 : uri.IndexOf("://", StringComparison.Ordinal);
            if (start < 0)
            {
                throw new UCFSException("Not a UCFS location: " + uri);
            }
            string rest = uri.Substring(start + 3);
            int end = rest.IndexOfAny(new[] { '?', '#' });
            string location = Uri.UnescapeDataString(end < 0 ? rest : rest.Substring(0, end));
            UCFSUri result = new UCFSUri();
            result.Path = LocalPath(location);
            bool write;
            string name;
            ParseStreamPart(end < 0 ? string.Empty : rest.Substring(end), out write, out name);
            result.Write = write;
            result.StreamName = name;
            return result;
        }

        public static void ParseStreamPart(string part, out bool write, out string name)
        {
            write = false;
            string text = Uri.UnescapeDataString(part ?? string.Empty);
            if (text.StartsWith("?", StringComparison.Ordinal))
            {
                text = text.Substring(1);
                if (text.Length > 0 && (text[0] == 'W' || text[0] == 'w' || text[0] == 'R' || text[0] == 'r'))
                {
                    write = text[0] == 'W' || text[0] == 'w';
                    text = text.Substring(1);
                }
            }
            text = text.TrimStart('#').TrimStart('/');
            name = text.Length == 0 ? null : text;
        }

        private static string LocalPath(string location)
        {
            string path = location.Replace('\\', '/');
            if (path.StartsWith("/", StringComparison.Ordinal))
            {
                path = "/" + path.TrimStart('/');
                if (Regex.IsMatch(path, "^/[A-Za-z]:"))
                {
                    // file:///C:/dir
                    path = path.Substring(1);
                }
            }
            else if (!Regex.IsMatch(path, "^[A-Za-z]:"))
            {
                // file://host/share/dir
                path = (System.IO.Path.DirectorySeparatorChar == '\\' ? "//" : "/") + path;
            }
            if (path.Length == 0)
            {
                throw new UCFSException("UCFS location without a path.");
            }
            return System.IO.Path.GetFullPath(path);
        }
    }
}
