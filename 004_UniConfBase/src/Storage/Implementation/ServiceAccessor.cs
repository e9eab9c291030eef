namespace DE.Velmerix.UniConf.Base.Storage.Implementation
{
    using System;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Reflection;
    using DE.Velmerix.UniConf.Base.Model;
    using DE.Velmerix.UniConf.Base.Storage.Events;
    using DE.Velmerix.UniConf.Base.Storage.Implementation.DataConversion;
    using DE.Velmerix.UniConf.Base.Storage.Implementation.LoggerConfig;

    /// <summary>
    /// Implementation for writing data logger specific files and triggering conversion.
    /// </summary>
    /// <remarks>Not to be inherited.</remarks>
    public class ServiceAccessor : IDisposable
    {
        /// <summary>
        /// Internal data converter interface.
        /// </summary>
        private IDataConverter converter;

        /// <summary>
        /// Flag to signal whether object is already disposed or not.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Internal URI to the storage.
        /// </summary>
        private Uri uri;

        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceAccessor" /> class.
        /// </summary>
        /// <param name="serviceLocation">URI of the storage the service accesses</param>
        public ServiceAccessor(Uri serviceLocation)
        {
            // The setter is used so that the converter for this location is created as well.
            this.Location = serviceLocation;
        }

        /// <summary>
        /// Event triggered in some cases to inform the user about the process.
        /// </summary>
        public event EventHandler<ProgressEventArgs> ProgressEvent;

        /// <summary>
        /// Event triggered in some cases to inform the user about the process.
        /// </summary>
        public event EventHandler<MessageEventArgs> MessageEvent
        {
            // Handlers are attached to the converter that is current at the time. With no
            // converter they are not kept, and a later Location change does not carry them over to
            // the new converter.
            add
            {
                if (this.converter != null)
                {
                    this.converter.Message += value;
                }
            }

            remove
            {
                if (this.converter != null)
                {
                    this.converter.Message -= value;
                }
            }
        }

        /// <summary>
        /// Location of the storage the service accesses.
        /// </summary>
        /// <value>Storage location as URI.</value>
        public Uri Location
        {
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "Extending Type internal")]
            get
            {
                return this.uri;
            }

            set
            {
                // A null value clears the location but leaves the converter as it was.
                if (value != null)
                {
                    this.converter = DataConverterFactory.Get(value);
                }

                this.uri = value;
            }
        }

        /// <summary>Frees ressources used by this object.</summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Writes the given configuration using the given loggers. Currently raw logs and repository files not covered.
        /// </summary>
        /// <param name="loggers">Loggers which will be updated</param>
        /// <param name="config">Configuration that will be written, also multiple types can be given</param>
        /// <returns><code>true</code> if writing configurations completed successfully, otherwise <code>false</code></returns>
        public bool Write(Collection<IDataLogger> loggers, ConfigurationType config)
        {
            // Write needs a location. The selected parts run in the order Measurement, Transport,
            // PostProcessing, and every part runs even after an earlier failure. The result is
            // true only if all selected parts succeed; with no flag set it is true.
            if (this.Location == null)
            {
                throw new InvalidOperationException(Resources.InvalidOperationExceptionLocation);
            }

            var result = true;

            if ((config & ConfigurationType.Measurement) == ConfigurationType.Measurement)
            {
                result &= this.WriteMeasurement(loggers);
            }

            if ((config & ConfigurationType.Transport) == ConfigurationType.Transport)
            {
                result &= this.WriteTransport(loggers);
            }

            if ((config & ConfigurationType.PostProcessing) == ConfigurationType.PostProcessing)
            {
                result &= this.WriteProcessing(loggers);
            }

            return result;
        }

        /// <summary>
        /// Writes the given configuration using the given loggers. Currently raw logs and repository files not covered.
        /// </summary>
        /// <param name="logger">Logger which will be updated</param>
        /// <param name="config">Configuration that will be written, also multiple types can be given</param>
        /// <returns><code>true</code> if writing configurations completed successfully, otherwise <code>false</code></returns>
        public bool Write(IDataLogger logger, ConfigurationType config)
        {
            if (logger == null)
            {
                throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
            }

            var result = false;

            // support direct transport usage
            if (config == ConfigurationType.Transport)
            {
                result = this.WriteTransport(logger);
            }
            else
            {
                var params1 = new Collection<IDataLogger>();
                params1.Add(logger);
                result = this.Write(params1, config);
            }

            return result;
        }

        /// <summary>
        /// Writes firmware to a logger.
        /// </summary>
        /// <param name="loggers">Collection of data loggers with the same serial number and hardware version</param>
        /// <param name="path">Source file path to the firmware file</param>
        /// <returns><code>false</code> if one or more steps during the process of updating the firmware are failing,
        /// otherwise <code>true</code></returns>
        public bool WriteFirmware(Collection<IDataLogger> loggers, Uri path)
        {
            if (loggers == null)
            {
                throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentNullException);
            }

            if (path == null)
            {
                throw new ArgumentNullException(MethodBase.GetCurrentMethod().GetParameters()[1].Name, Resources.ArgumentNullException);
            }

            // The firmware goes through Transfer with the local path. Transfer does not delete the
            // caller's firmware file.
            return this.Transfer(loggers, path.LocalPath, ConfigurationType.Firmware);
        }

        /// <summary>
        /// Writes firmware to a logger.
        /// </summary>
        /// <param name="logger">Data logger to update</param>
        /// <param name="path">Source file path to the firmware file</param>
        /// <returns><code>false</code> if one or more steps during the process of updating the firmware are failing,
        /// otherwise <code>true</code></returns>
        public bool WriteFirmware(IDataLogger logger, Uri path)
        {
            var params1 = new Collection<IDataLogger>();
            params1.Add(logger);

            return this.WriteFirmware(params1, path);
        }

        /// <summary>
        /// Kicks off the start of conversion on the converting device.
        /// </summary>
        /// <returns><code>true</code>, if startup signal was send to device, otherwise <code>false</code></returns>
        public bool StartConversion()
        {
            var started = false;
            if (this.converter != null)
            {
                // The handler is subscribed before Start so early progress is not lost. If Start
                // fails it is removed again so a retry does not subscribe twice. The new delegate
                // is equal to the one added because delegates compare by target and method.
                this.converter.Progress += new EventHandler<ProgressEventArgs>(this.OnProgressEvent);
                started = this.converter.Start();
                if (!started)
                {
                    this.converter.Progress -= new EventHandler<ProgressEventArgs>(this.OnProgressEvent);
                }
            }
            else
            {
                started = false;
            }

            return started;
        }

        /// <summary>
        /// Stops the conversion on the converting device.
        /// </summary>
        /// <returns><code>true</code>, if signal was send to device, otherwise <code>false</code></returns>
        public bool StopConversion()
        {
            bool stopped;
            if (this.converter != null)
            {
                // The handler is detached only when the stop succeeded.
                stopped = this.converter.StopConversion();
                if (stopped)
                {
                    this.converter.Progress -= new EventHandler<ProgressEventArgs>(this.OnProgressEvent);
                }
            }
            else
            {
                stopped = false;
            }

            return stopped;
        }

        /// <summary>
        /// Makes logger end its log file.
        /// </summary>
        /// <param name="logger">Loggers to finalize</param>
        /// <returns><code>true</code> if process was successful, otherwise <code>false</code></returns>
        public bool Finalize(Collection<IDataLogger> logger)
        {
            var result = false;
            if (this.converter != null)
            {
                // Unlike StartConversion and StopConversion, this method throws when there is no
                // converter instead of returning false.
                result = this.converter.EndLogger(logger);
            }
            else
            {
                throw new InvalidOperationException(Resources.InvalidOperationExceptionConverter);
            }

            return result;
        }

        /// <summary>Frees ressources used by this object.</summary>
        /// <param name="disposing">
        /// This flag only indicates whether the <see cref="System.IDisposable.Dispose()"/> method has been called.
        /// Values: <code>true</code>, is explicitly called, otherwise <code>false</code>.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            // The disposed flag makes repeated calls harmless.
            if (!this.disposed)
            {
                if (disposing)
                {
                    if (this.converter != null)
                    {
                        this.converter.Progress -= new EventHandler<ProgressEventArgs>(this.OnProgressEvent);
                        this.converter.Dispose();
                    }
                }

                this.disposed = true;
            }
        }

        /// <summary>Creates a temporary configuration file.</summary>
        /// <param name="creator">Creator object, which writes logger specific configuration to path.</param>
        /// <returns>Path to the temporary configuration file</returns>
        private static string CreateTemporaryConfiguration(IConfigCreator creator)
        {
            var path = Path.GetTempFileName();

            var uriPath = Uri.UriSchemeFile + Uri.SchemeDelimiter + Path.AltDirectorySeparatorChar + path;
            uriPath = uriPath.Replace(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            creator.WriteConfiguration(uriPath);

            return path;
        }

        /// <summary>Writes data converter context informations.</summary>
        /// <remarks><see cref="IDataConverter.Version"/> must be implemented to use this function.</remarks>
        /// <param name="loggers">Loggers whose data to use.</param>
        /// <returns><code>true</code>, if writing completed successfully, otherwise <code>false</code>.</returns>
        private bool WriteProcessing(Collection<IDataLogger> loggers)
        {
            var result = false;
            if (this.converter != null)
            {
                // The post-processing format follows the converter version. Without a matching
                // configuration the result is false.
                var config = ConfigurationFactory.Get(this.converter.Version);

                if (config != null)
                {
                    // The bytes are transferred even if Add failed; the result still records that
                    // failure.
                    result = config.Add(loggers);
                    result &= this.converter.Transfer(loggers, config.GetBytes(), ConfigurationType.PostProcessing);
                }
            }

            return result;
        }

        /// <summary>Creates the transport configuration for a collection of loggers.</summary>
        /// <param name="loggers">Collection of data loggers to create transport configurations for.</param>
        /// <returns><code>true</code>, if all operations have been done, otherwise <code>false</code>.</returns>
        private bool WriteTransport(Collection<IDataLogger> loggers)
        {
            var result = true;

            // Every logger is attempted, even after one fails.
            foreach (var logger in loggers)
            {
                result &= this.WriteTransport(logger);
            }

            return result;
        }

        /// <summary>Writes the transport configuration of a logger.</summary>
        /// <param name="logger">Logger to write transport configuration to.</param>
        /// <returns><code>true</code>, if all operations have been done, otherwise <code>false</code>.</returns>
        private bool WriteTransport(IDataLogger logger)
        {
            var creator = LoggerConfigCreatorFactory<ITransportCreator>.Get(logger);

            bool result;
            // For locations outside the Dnv scheme the creator writes straight into the location.
            // For the Dnv scheme it writes a temporary file that goes to the converter through
            // Transfer.
            if (this.Location.Scheme + Uri.SchemeDelimiter != ResConversion.SchemeDnv)
            {
                try
                {
                    creator.WriteConfiguration(this.Location.ToString());
                    result = true;
                }
                catch (InvalidOperationException)
                {
                    result = false;
                }
            }
            else
            {
                var path = CreateTemporaryConfiguration(creator);

                var params1 = new Collection<IDataLogger>();
                params1.Add(logger);

                result = this.Transfer(params1, path, ConfigurationType.Transport);
            }

            return result;
        }

        /// <summary>Initiates the transmission of a file with a given transfer mode to the converting device.</summary>
        /// <param name="logger">Loggers which are neccessary to decide which files to use and which not.</param>
        /// <param name="path">Path to the file to be transfered.</param>
        /// <param name="type">Mode of transfer, what type of data is to be transfered.</param>
        /// <returns><code>true</code> if process was successful, otherwise <code>false</code></returns>
        private bool Transfer(Collection<IDataLogger> logger, string path, ConfigurationType type)
        {
            bool result;

            FileStream fileStream = null;
            try
            {
                fileStream = File.Open(path, FileMode.Open, FileAccess.Read);
                // A converter for Location is obtained here separately from this.converter.
                var dataConverter = DataConverterFactory.Get(this.Location);

                var data = new byte[fileStream.Length];
                fileStream.Read(data, 0, data.Length);

                result = dataConverter.Transfer(logger, data, type);
            }
            catch (IOException)
            {
                result = false;
            }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                    fileStream.Dispose();
                    // A firmware path belongs to the caller, so only the temporary configuration
                    // files are deleted.
                    if (type != ConfigurationType.Firmware)
                    {
                        File.Delete(path);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Writes the measurement configuration of given data loggers.
        /// </summary>
        /// <param name="loggers">Loggers to write measurement configuration</param>
        /// <returns><code>true</code>, if all operations have been done, otherwise <code>false</code>.</returns>
        private bool WriteMeasurement(Collection<IDataLogger> loggers)
        {
            var result = true;

            // gather loggers which use the same configuration
            var groups = new System.Collections.Generic.Dictionary<RecordingConfiguration, Collection<IDataLogger>>();

            foreach (var logger in loggers)
            {
                // if no logger configuration, use default project configuration
                var current = logger.Configuration != null ? logger.Configuration : logger.Project.Configuration;

                if (!groups.ContainsKey(current))
                {
                    groups.Add(current, new Collection<IDataLogger>());
                }

                groups[current].Add(logger);
            }

            IMeasureCreator creator = null;
            foreach (var set in groups.Values)
            {
                // A creator is reused across groups while it can handle the first logger of the
                // next group. The first logger decides for its whole group.
                if (creator == null || !creator.CanHandle(set[0]))
                {
                    creator = LoggerConfigCreatorFactory<IMeasureCreator>.Get(set[0]);
                }

                // In this branch the set is not passed on; the creator writes to the location
                // itself. A failure sets the result to false, and the remaining groups are still
                // processed.
                if (creator != null && this.Location.Scheme + Uri.SchemeDelimiter != ResConversion.SchemeDnv)
                {
                    // a card or folder: the creator writes there itself, as for the transport configuration
                    try
                    {
                        creator.WriteConfiguration(this.Location.ToString());
                    }
                    catch (InvalidOperationException)
                    {
                        result = false;
                    }
                }
                else if (creator != null)
                {
                    var path = CreateTemporaryConfiguration(creator);

                    result &= this.Transfer(set, path, ConfigurationType.Measurement);
                }
                else
                {
                    // A group without a creator fails the result but does not stop the other
                    // groups.
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Forwards event of converter.
        /// </summary>
        /// <param name="sender">Owner of event.</param>
        /// <param name="args">Provides values associated with the event.</param>
        private void OnProgressEvent(object sender, ProgressEventArgs args)
        {
            if (args == null)
            {
                return;
            }

            // Subscribers are notified first so they can set Cancel. The cancel request is handled
            // afterwards, and the handler is detached only if the stop succeeds.
            if (this.ProgressEvent != null)
            {
                this.ProgressEvent(this, args);
            }

            if (args.Cancel)
            {
                if (this.converter.StopConversion())
                {
                    this.converter.Progress -= new EventHandler<ProgressEventArgs>(this.OnProgressEvent);
                }
            }
        }
    }
}
