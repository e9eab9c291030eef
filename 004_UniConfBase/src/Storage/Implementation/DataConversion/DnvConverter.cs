/*
 * Lets the program hand logger configurations and data to a converter service reached by URI, then
 * drive that service's conversion run. CanHandle must accept a location first, because it stores
 * the Address the service session is opened on. The session opens lazily on the first read of
 * Service, which Version, Configure, Transfer, EndLogger and Start all reach. The service's
 * progress and message events are forwarded as this converter's own events, and Dispose detaches
 * them and closes the session.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using DE.Velmerix.Library.Dnv;
using DE.Velmerix.UniConf.Base.Basics;
using DE.Velmerix.UniConf.Base.Basics.Exceptions;
using DE.Velmerix.UniConf.Base.Model;
using DE.Velmerix.UniConf.Base.Storage.Events;

namespace DE.Velmerix.UniConf.Base.Storage.Implementation.DataConversion
{
    /// <summary>
    /// Converter of a DnVision converter service, reached by a dnv:// location: hands configurations and firmware of
    /// loggers to the service and runs its conversion.
    /// </summary>
    public class DnvConverter : AbstractConverter
    {
        /// <summary>
        /// Holds the open session; it is null until Service is first read, and null again after
        /// Dispose.
        /// </summary>
        private DnvService service;

        /// <inheritdoc/>
        public override Uri Address { get; protected set; }

        /// <inheritdoc/>
        public override VelmerixVersion Version
        {
            // Reading the version opens the session, so it throws unless CanHandle has accepted a
            // location.
            get { return new VelmerixVersion(this.Service.Version); }
        }

        /// <summary>The session with the service at <see cref="Address"/>, opened on first use.</summary>
        private DnvService Service
        {
            get
            {
                if (this.service == null)
                {
                    if (this.Address == null)
                    {
                        // There is no Address because CanHandle has not been called or last
                        // rejected the location.
                        throw ExceptionRaiser.InvalidOperation(Resources.InvalidOperationExceptionLocation);
                    }

                    this.service = new DnvService(this.Address);
                    // The handlers are attached once per session, and Dispose detaches exactly
                    // these two.
                    this.service.Progress += this.OnServiceProgress;
                    this.service.Message += this.OnServiceMessage;
                }

                return this.service;
            }
        }

        /// <inheritdoc/>
        public override bool CanHandle(Uri location)
        {
            // IsAbsoluteUri is checked first because Uri.Scheme throws on a relative URI; the
            // scheme plus "://" must equal the resource text exactly.
            bool result = location != null && location.IsAbsoluteUri && location.Scheme + Uri.SchemeDelimiter == ResConversion.SchemeDnv;
            // A rejected location clears Address, so opening a session afterwards throws.
            this.Address = result ? location : null;
            return result;
        }

        /// <summary>Hands the converter configuration of the loggers to the service.</summary>
        /// <inheritdoc/>
        public override bool Configure(Collection<IDataLogger> logger)
        {
            IConverterConfig config = ConfigurationFactory.Get(this.Version);
            // This short-circuits: nothing is sent if no configuration exists for the service
            // version or Add refuses the loggers; reading Version may open the session.
            return config != null && config.Add(logger) && this.Transfer(logger, config.GetBytes(), ConfigurationType.PostProcessing);
        }

        /// <inheritdoc/>
        public override bool EndLogger(Collection<IDataLogger> logger)
        {
            // The trimmed finalize command is sent for all loggers with an empty payload.
            this.Service.Accept(ResConversion.DnvFinalize.Trim(), DeviceIds(logger), new byte[0]);
            return true;
        }

        /// <inheritdoc/>
        public override bool Start()
        {
            return this.Service.Start();
        }

        /// <inheritdoc/>
        public override bool StopConversion()
        {
            // Stopping never opens a session; without one it returns false.
            return this.service != null && this.service.Stop();
        }

        /// <inheritdoc/>
        public override bool Transfer(IDataLogger logger, byte[] data, ConfigurationType type)
        {
            return this.Transfer(new Collection<IDataLogger> { logger }, data, type);
        }

        /// <inheritdoc/>
        public override bool Transfer(Collection<IDataLogger> logger, byte[] data, ConfigurationType type)
        {
            if (data == null)
            {
                // Null data is rejected before any session is opened.
                throw ExceptionRaiser.ArgumentNull(MethodBase.GetCurrentMethod(), 1);
            }

            // The name of the enum member is the command the service gets, for example
            // PostProcessing from Configure.
            this.Service.Accept(type.ToString(), DeviceIds(logger), data);
            return true;
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.service != null)
            {
                this.service.Progress -= this.OnServiceProgress;
                this.service.Message -= this.OnServiceMessage;
                this.service.Dispose();
                // Clearing the field makes StopConversion return false; a later Service read would
                // open a fresh session.
                this.service = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>The device ids (file serial numbers) of the loggers, as the converter configuration names them.</summary>
        private static string[] DeviceIds(Collection<IDataLogger> logger)
        {
            if (logger == null)
            {
                throw ExceptionRaiser.ArgumentNull(MethodBase.GetCurrentMethod());
            }

            // Gives one id per logger, in collection order; a null element throws on SerNo.
            return logger.Select(current => SerialNumber.GetFileSerNo(current.SerNo)).ToArray();
        }

        private void OnServiceProgress(object sender, DnvProgressEventArgs e)
        {
            // The percent is cast to byte, so a value above 255 would wrap.
            var args = new ProgressEventArgs((byte)e.Percent) { CurrentDescription = e.Text, TotalProgress = (byte)e.Percent };
            this.OnProgressEvent(args);
            // A cancel set by any subscriber is passed back to the service.
            e.Cancel = args.Cancel;
        }

        private void OnServiceMessage(object sender, DnvMessageEventArgs e)
        {
            var now = DateTime.Now;
            // Every service message is reported at level 2, with one timestamp for both time
            // fields.
            this.OnMessageEvent(new MessageEventArgs { Level = 2, Message = e.Text, MessageSource = this.Address.ToString(), SourceTime = now, Time = now });
        }
    }
}
