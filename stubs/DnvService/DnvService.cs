// Stands in for the maker's DnVision data converter service (reached by a dnv:// location), which is not available
// here. It runs in-process: it keeps what it accepts in the folder named by the path of its location (host and port
// are not used), one file per transfer and one line per transfer in jobs.txt; Start runs the waiting transfers in
// order, reporting progress, and marks them done. It does not convert logger data.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace DE.Velmerix.Library.Dnv
{
    /// <summary>Progress of the service's run: percent done and the transfer at hand; set Cancel to stop the run.</summary>
    public class DnvProgressEventArgs : EventArgs
    {
        public int Percent { get; internal set; }

        public string Text { get; internal set; }

        public bool Cancel { get; set; }
    }

    /// <summary>A message of the service.</summary>
    public class DnvMessageEventArgs : EventArgs
    {
        public string Text { get; internal set; }
    }

    /// <summary>A session with the converter service.</summary>
    public sealed class DnvService : IDisposable
    {
        /// <summary>Name of the list of accepted transfers in the service's folder.</summary>
        public const string JobList = "jobs.txt";

        private const string Waiting = "waiting";
        private const string Done = "done";

        private readonly string folder;
        private bool running;

        /// <summary>Opens a session with the service at <paramref name="location"/> (dnv://host[:port]/folder).</summary>
        public DnvService(Uri location)
        {
            if (location == null || location.Scheme != "dnv")
            {
                throw new ArgumentException("Not a dnv:// location.", nameof(location));
            }

            this.folder = Uri.UnescapeDataString(location.AbsolutePath);
            Directory.CreateDirectory(this.folder);
        }

        public event EventHandler<DnvProgressEventArgs> Progress;

        public event EventHandler<DnvMessageEventArgs> Message;

        /// <summary>Version of the configuration the service reads, "major.minor".</summary>
        public string Version
        {
            get { return "1.00"; }
        }

        /// <summary>
        /// Accepts a transfer of <paramref name="kind"/> for the devices (serial numbers): stores its bytes and lists it as
        /// waiting. Returns the name of the stored file.
        /// </summary>
        public string Accept(string kind, IEnumerable<string> devices, byte[] data)
        {
            if (string.IsNullOrEmpty(kind) || kind.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                throw new ArgumentException("Not a transfer kind: " + kind, nameof(kind));
            }

            var jobs = this.ReadJobs();
            var name = string.Format(CultureInfo.InvariantCulture, "{0:0000}_{1}.dat", jobs.Count + 1, kind);
            File.WriteAllBytes(Path.Combine(this.folder, name), data ?? new byte[0]);
            jobs.Add(new[] { name, kind, string.Join(",", devices ?? Enumerable.Empty<string>()), Waiting });
            this.WriteJobs(jobs);
            this.Message?.Invoke(this, new DnvMessageEventArgs { Text = "Accepted " + kind + ": " + name });
            return name;
        }

        /// <summary>
        /// Runs the waiting transfers in order, reporting progress after each; a handler setting Cancel or a call of
        /// <see cref="Stop"/> ends the run early. Returns false if nothing was waiting.
        /// </summary>
        public bool Start()
        {
            var jobs = this.ReadJobs();
            var waiting = jobs.Where(job => job[3] == Waiting).ToList();
            if (waiting.Count == 0)
            {
                return false;
            }

            this.running = true;
            for (int i = 0; i < waiting.Count && this.running; i++)
            {
                waiting[i][3] = Done;
                this.WriteJobs(jobs);
                var args = new DnvProgressEventArgs { Percent = (i + 1) * 100 / waiting.Count, Text = waiting[i][1] + " " + waiting[i][0] };
                this.Progress?.Invoke(this, args);
                this.running &= !args.Cancel;
            }

            this.running = false;
            return true;
        }

        /// <summary>Stops a run; returns false if none was running.</summary>
        public bool Stop()
        {
            var wasRunning = this.running;
            this.running = false;
            return wasRunning;
        }

        public void Dispose()
        {
            this.running = false;
        }

        private List<string[]> ReadJobs()
        {
            var path = Path.Combine(this.folder, JobList);
            return File.Exists(path) ? File.ReadAllLines(path).Select(line => line.Split('\t')).ToList() : new List<string[]>();
        }

        private void WriteJobs(List<string[]> jobs)
        {
            File.WriteAllLines(Path.Combine(this.folder, JobList), jobs.Select(job => string.Join("\t", job)));
        }
    }
}
