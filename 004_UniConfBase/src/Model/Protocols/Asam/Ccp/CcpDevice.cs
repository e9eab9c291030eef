using DE.Velmerix.UniConf.Base.Basics;
using System;

namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Ccp
{
    /// <summary>
    /// Represents a CCP device.
    /// </summary>
    public class CcpDevice : ProtocolDevice
    {
        /// <summary>
        /// These are the command codes AddOptionalCommand reacts to. Status needs both the get and
        /// the set command.
        /// </summary>
        private const byte StartStopAll = 8;
        private const byte GetSStatus = 13;
        private const byte SetSStatus = 12;

        private Boolean startStopAll;
        private Boolean status;

        /// <summary>
        /// Initializes a new <see cref="CcpDevice"/> instance.
        /// </summary>
        public CcpDevice() {
            // Each device owns its own CCP DAQ, protocol and transport objects. Copy replaces them
            // with deep copies.
            Daq = new CcpDaq();
            Protocol = new CcpProtocol();
            Transport = new CcpLayer();
            NoStationId = false;
        }

        /// <summary>
        /// Gets or sets a value indicating if station id sent in connect command.
        /// </summary>
        /// <returns>
        /// <c>true</c> if station id sent in connect command; otherwise <c>false</c>.
        /// </returns>
        public Boolean NoStationId { get; set; }

        /// <summary>
        /// ODT pointer addresses:
        /// -> false: DAQ paramaters w/o 2nd. pointers (default)
        /// -> true:  SET_DAQ_PTR with ODT address instead of ADDR word; CMD SET_DAQ_ADR_2nd_PTR activated
        /// </summary>
        public bool OdtPointerAdresses { get;set;}

        /// <summary>
        /// Enables or disables the optional ECU functions StartStopAll and Status.
        /// </summary>
        /// <value>
        /// <c>true</c> if the optional ECU functions StartStopAll and Status should
        /// be enabled; otherwise <c>false</c> if they should be disabled.
        /// </value>
        public Boolean UseStartStopAll {
            get { return startStopAll; }
            set { startStopAll = value; }
        }

        /// <summary>
        /// Enables or disables the optional ECU functions StartStopAll and Status.
        /// </summary>
        /// <value>
        /// <c>true</c> if the optional ECU functions StartStopAll and Status should
        /// be enabled; otherwise <c>false</c> if they should be disabled.
        /// </value>
        public Boolean UseStatus { 
            get { return status; }
            set { status = value; }
        }

        /// <summary>
        /// Adds a <see cref="CcpDaqList"/> instance to the device.
        /// </summary>
        /// <param name="daqList">
        /// The <see cref="CcpDaqList"/> instance to be added.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <para>Thrown when the argument <c>daqlist</c> is <c>null</c>.</para>
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <para>Thrown when an object with the same number is already added to
        /// the device.</para>
        /// </exception>
        public void AddDaqList(CcpDaqList daqList) {
            if (daqList == null) {
                throw new ArgumentNullException(System.Reflection.MethodBase.GetCurrentMethod().GetParameters()[0].Name,
                    Resources.ArgumentNullException);
            }
            // The foreach casts each element to CcpDaqList and throws InvalidCastException if the
            // collection holds any other DaqList. Lists are rejected when they are the same
            // instance or have the same Number.
            foreach (CcpDaqList daqListObject in Daq.DaqLists) {
                if (daqListObject == daqList || daqListObject.Number == daqList.Number) {
                    throw new ArgumentException(System.Reflection.MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentExceptionAdd);
                }
            }
            Daq.DaqLists.Add(daqList);
            // The back reference is set only after a successful add. RemoveDaqList leaves it in
            // place.
            daqList.Device = this;
        }

        /// <summary>
        /// Adds a optional ECU function command to the device.
        /// </summary>
        /// <param name="command">
        /// The optional ECU function command to be added.
        /// </param>
        public void AddOptionalCommand(byte command) {
            // Commands stays free of duplicates. The flags below are still updated when the
            // command was already present.
            if (!Protocol.Commands.Contains(command)) {
                Protocol.Commands.Add(command);
            }
            switch (command) {
                case StartStopAll:
                    // RemoveOptionalCommand never clears startStopAll or status, so these flags
                    // can stay true after their commands are removed.
                    startStopAll = true;
                    break;
                case GetSStatus:
                    // Status becomes true only once both commands are present. For example, adding
                    // 13 alone gives false, and adding 12 afterwards gives true.
                    status = Protocol.Commands.Contains(SetSStatus);
                    break;
                case SetSStatus:
                    status = Protocol.Commands.Contains(GetSStatus);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Adds a <see cref="CcpRaster"/> instance to the device.
        /// </summary>
        /// <param name="raster">
        /// The <see cref="CcpRaster"/> instance to be added.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// <para>Thrown when the argument <c>raster</c> is <c>null</c>.</para>
        ///  </exception>
        /// <exception cref="ArgumentException">
        /// <para>Thrown when an object with the same number is already added to
        /// the device.</para>
        /// </exception>
        public void AddRaster(CcpRaster raster) {
            if (raster == null) {
                throw new ArgumentNullException(System.Reflection.MethodBase.GetCurrentMethod().GetParameters()[0].Name,
                    Resources.ArgumentNullException);
            }
            foreach (CcpRaster rasterObject in Daq.Rasters) {
                // Number 0 is exempt from the number check, so several rasters numbered 0 can
                // coexist. The same instance is always rejected.
                if (rasterObject == raster || (raster.Number != 0 && rasterObject.Number == raster.Number)) {
                    throw new ArgumentException(System.Reflection.MethodBase.GetCurrentMethod().GetParameters()[0].Name, Resources.ArgumentExceptionAdd);
                }
            }
            Daq.Rasters.Add(raster);
        }

        /// <summary>
        /// Removes a <see cref="CcpDaqList"/> instance from the device.
        /// </summary>
        /// <param name="daqList">
        /// The <see cref="CcpDaqList"/> instance to be removed.
        /// </param>
        /// <returns>
        /// <c>true</c> if the <see cref="CcpDaqList"/> instance was successfully
        /// removed from the device; otherwise <c>false</c>.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <para>Thrown when the argument <c>daqlist</c> is <c>null</c>.</para>
        /// </exception>
        public bool RemoveDaqList(CcpDaqList daqList) {
            if (daqList == null) {
                throw new ArgumentNullException(System.Reflection.MethodBase.GetCurrentMethod().GetParameters()[0].Name,
                    Resources.ArgumentNullException);
            }
            return Daq.DaqLists.Remove(daqList);
        }

        /// <summary>
        /// Removes a optional ECU function command from the device.
        /// </summary>
        /// <param name="command">
        /// The optional ECU function command to be removed.
        /// </param>
        /// <returns>
        /// <c>true</c> if the optional ECU function command was successfully removed
        /// from the device; otherwise <c>false</c>.
        /// </returns>
        public bool RemoveOptionalCommand(byte command) {
            return Protocol.Commands.Remove(command);
        }

        /// <summary>
        /// Removes a <see cref="CcpRaster"/> instance from the device.
        /// </summary>
        /// <param name="raster">
        /// The <see cref="CcpRaster"/> instance to be removed.
        /// </param>
        /// <returns>
        /// <c>true</c> if the <see cref="CcpRaster"/> instance was successfully
        /// removed from the device; otherwise <c>false</c>.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// <para>Thrown when the argument <c>raster</c> is <c>null</c>.</para>
        /// </exception>
        public bool RemoveRaster(CcpRaster raster) {
            if (raster == null) {
                throw new ArgumentNullException(System.Reflection.MethodBase.GetCurrentMethod().GetParameters()[0].Name,
                    Resources.ArgumentNullException);
            }
            // This returns false when the raster is not held by the DAQ. The DAQ lists' own raster
            // collections are left untouched.
            return Daq.Rasters.Remove(raster);
        }

        internal static CcpDevice Copy(CcpDevice device) {
            CcpDevice clone = new CcpDevice();
            Copy(device, clone);
            return clone;
        }

        internal static void Copy(CcpDevice source, CcpDevice target) {
            // The base copy runs first. Transport, Protocol and Daq are then replaced with deep
            // copies so the clone shares none of them with the source.
            ProtocolDevice.Copy(source, target);
            target.NoStationId = source.NoStationId;
            target.OdtPointerAdresses = source.OdtPointerAdresses;
            target.UseStartStopAll = source.UseStartStopAll;
            target.UseStatus = source.UseStatus;
            if (source.Transport != null) {
                target.Transport = CcpLayer.Copy(source.Transport as CcpLayer);
            }
            if (source.Protocol != null) {
                target.Protocol = CcpProtocol.Copy(source.Protocol as CcpProtocol);
            }
            if (source.Daq != null) {
                target.Daq = CcpDaq.Copy(source.Daq as CcpDaq);
                // CcpDaqList.Copy does not carry Device, so every copied list is pointed at the
                // new device here.
                foreach (CcpDaqList daqList in target.Daq.DaqLists) {
                    if (daqList != null) {
                        daqList.Device = target;
                    }
                }
            }
        }

        internal override ProtocolDevice Copy() {
            return Copy(this);
        }

        /// <summary>
        /// Unlike the DAQ and DAQ list transfers, all four settings are overwritten
        /// unconditionally, without comparing against a Source.
        /// </summary>
        internal override void Transfer(ProtocolDevice source) {
            CcpDevice ccpDevice = source as CcpDevice;
            if (ccpDevice == null) {
                throw DE.Velmerix.UniConf.Base.Basics.Exceptions.ExceptionRaiser.Argument(System.Reflection.MethodBase.GetCurrentMethod(), 0);
            }
            base.Transfer(source);
            NoStationId = ccpDevice.NoStationId;
            OdtPointerAdresses = ccpDevice.OdtPointerAdresses;
            UseStartStopAll = ccpDevice.UseStartStopAll;
            UseStatus = ccpDevice.UseStatus;
        }
    }
}
