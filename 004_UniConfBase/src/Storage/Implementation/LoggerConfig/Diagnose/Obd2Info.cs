/*
 * Turns the OBD2 diagnose channels of a RecordingConfiguration into lookup tables and then writes
 * them out as Rec09 records through a provider and an emit callback. CompileLookupDiagnoseInfo
 * must run first, because it fills every table. CreateTriggers should run before the client and
 * group records, since both read the client's TriggerNumber. EmitPeriodicRequestGroupRecords must
 * run before EmitParameterRecords, because it writes the group numbers that the periodic parameter
 * records then read from periodicGrpDict.
 */
using DE.Velmerix.Library.Ucfs.Rec09;
using DE.Velmerix.UniConf.Base.Model;
using DE.Velmerix.UniConf.Base.Model.Protocols.Diagnose;
using DE.Velmerix.UniConf.Base.Model.Protocols.Diagnose.Obd2;
using System;
using System.Collections.Generic;

namespace DE.Velmerix.UniConf.Base.Storage.Implementation.LoggerConfig.Diagnose
{
    public class Obd2Info
    {
        /// <summary>
        /// Filled in by EmitPeriodicRequestGroupRecords and read by EmitParameterRecords; until
        /// then both numbers stay 0.
        /// </summary>
        public class GroupDescriptor
        {
            public int GroupNumber;
            public int ListNumber;
        }

        /// <summary>
        /// Keyed by request raster, with one entry for each distinct raster found in oprd.
        /// </summary>
        public class GroupDescriptorDict : Dictionary<uint, GroupDescriptor>
        {

        }

        /// <summary>
        /// The first Obd2DiagStorage met during compilation, or null when no OBD2 channel exists.
        /// </summary>
        protected Obd2DiagStorage obd2DiagClient;
        /// <summary>
        /// Periodic parameters keyed by SID*65536+PID, one record per SID/PID pair.
        /// </summary>
        protected Obd2ParameterRecordDict oprd;
        /// <summary>
        /// Service 9 vehicle-info requests added at the end of compilation; they are kept apart
        /// from oprd and have no property of their own.
        /// </summary>
        protected Obd2ParameterRecordDict itrd;
        /// <summary>
        /// Maps each diagnose signal to the record carrying its computed SignalID.
        /// </summary>
        protected DiagnoseSignalRecordDict dsrd;
        protected GroupDescriptorDict periodicGrpDict;


        /// <summary>
        /// Default c'tor.
        /// </summary>
        public Obd2Info()
        {
            oprd = new Obd2ParameterRecordDict();
            itrd = new Obd2ParameterRecordDict();
            dsrd = new DiagnoseSignalRecordDict();
            obd2DiagClient = null;
            periodicGrpDict = new GroupDescriptorDict();
        }

        /// <summary>
        /// This method is used to receive the OBD2 client of the current recording configuration.
        /// </summary>
        public Obd2DiagStorage Obd2DiagClient
        {
            get { return obd2DiagClient; }
        }

        /// <summary>
        /// This method is used to receive the known OBD2 parameters including periodic and info parameter.
        /// </summary>
        public Obd2ParameterRecordDict Obd2ParameterRecordDict
        {
            get { return oprd; }
        }

        /// <summary>
        /// This method is used to receive the known diagnose signals.
        /// </summary>
        public DiagnoseSignalRecordDict DiagnoseSignalRecordDict
        {
            get { return dsrd; }
        }

        /// <summary>
        /// This method is used to compile the OBD2 signals and information.
        /// </summary>
        /// <param name="config"></param>
        public void CompileLookupDiagnoseInfo(RecordingConfiguration config)
        {
            // the new items
            var sid = 0;
            // Every table is rebuilt from scratch, so calling this again discards earlier results.
            oprd.Clear();
            itrd.Clear();
            dsrd.Clear();
            periodicGrpDict.Clear();
            obd2DiagClient = null;

            // find the obd2 client
            foreach (var signal in config.Signals.Values)
            {
                // Skips signals that are not diagnose channels and channels whose device is not an
                // Obd2DiagDevice.
                var obd2channel = signal as DiagnoseChannel;
                if (obd2channel == null || !(obd2channel.MeasureDevice is Obd2DiagDevice))
                    continue;

                var diagSignal = obd2channel.Signal as DiagnoseSignal;
                // Only the first series of the signal supplies SID, PID, length and name.
                var dP = diagSignal.Series[0] as Obd2Parameter;
                var dev = diagSignal.MeasureDevice as Obd2DiagDevice;
                var sto = dev.Source as Obd2DiagStorage;

                // Later channels with a different storage still add parameters, but the client
                // stays the first one found.
                if (obd2DiagClient == null)
                    obd2DiagClient = sto;

                // extract parameters
                var pid = dP.PID;
                var sidx = dP.Service.SID;
                var raster = obd2channel.RequestRaster;
                if (!oprd.ContainsKey(sidx, pid))
                {
                    // OP_Raster starts at uint.MaxValue, so the first channel's raster always wins
                    // the minimum check below. OP_Nummer draws on the same counter the info
                    // requests use later, so numbers stay unique across both tables.
                    oprd.Add(sidx, pid, new Obd2ParameterRecord()
                    {
                        OP_Nummer = sid++,
                        OP_Sid = sidx,
                        OP_Id = pid,
                        OP_EcuMask = 0x00,

                        OP_Raster = uint.MaxValue,
                        OP_Length = dP.Length,
                        OP_Flags = 0,
                        OP_ShortName = dP.Name,
                        OP_SingleReq = dP.SingleRequest
                    });
                }

                var r = oprd[sidx, pid];

                // Keeps the fastest request raster among channels sharing a SID/PID; rasters
                // 500000 and 100000 leave 100000.
                if (r.OP_Raster > raster)
                    r.OP_Raster = raster;

                // Sets one bit per device index; devices 0 and 2 give mask 5.
                r.OP_EcuMask |= (1 << dev.GetIndex());

                if( !dsrd.ContainsKey( diagSignal ) )
                {
                    // SignalID packs OP_Nummer into the low 10 bits and the device index into bits
                    // 10 to 12; OP_Nummer 5 on device 2 gives 0x66000805.
                    dsrd.Add( diagSignal,
                        new DiagnoseSignalRecord()
                        {
                            Signal = diagSignal,
                            SignalID = r.GetSysID( dev.GetIndex() ),
                            SourceType = 6
                        }
                    );
                }
            }

            // collect the request rasters
            foreach (var rec in oprd.Values)
            {
                // One group per distinct raster, so parameters with equal rasters share a send
                // group.
                if (!periodicGrpDict.ContainsKey(rec.OP_Raster))
                    periodicGrpDict.Add(rec.OP_Raster, new GroupDescriptor());
            }

            // Each enabled flag adds a service 9 request for all eight ECU bits with raster 0. The
            // numbering continues after the periodic parameters: with three periodic entries, VIN
            // and CVN would get 3 and 4.
            if( obd2DiagClient != null )
            {
                // add request for vin
                if (obd2DiagClient.INFO_GetVIN)
                    itrd.Add(9, 0x2, new Obd2ParameterRecord()
                    {
                        OP_Nummer = sid++,
                        OP_Sid = 9,
                        OP_Id = 0x02,
                        OP_EcuMask = 0xFF,
                        OP_Raster = 0,
                        OP_Length = 0,
                        OP_Flags = 0,
                        OP_ShortName = "VIN",
                        OP_SingleReq = true
                    });

                // add request for calib id
                if (obd2DiagClient.INFO_GetCalibrationID)
                    itrd.Add(9, 0x4, new Obd2ParameterRecord()
                    {
                        OP_Nummer = sid++,
                        OP_Sid = 9,
                        OP_Id = 0x04,
                        OP_EcuMask = 0xFF,
                        OP_Raster = 0,
                        OP_Length = 0,
                        OP_Flags = 0,
                        OP_ShortName = "Calibration-ID",
                        OP_SingleReq = true
                    });

                // add request for cvn
                if (obd2DiagClient.INFO_GetCVN)
                    itrd.Add(9, 0x6, new Obd2ParameterRecord()
                    {
                        OP_Nummer = sid++,
                        OP_Sid = 9,
                        OP_Id = 0x06,
                        OP_EcuMask = 0xFF,
                        OP_Raster = 0,
                        OP_Length = 0,
                        OP_Flags = 0,
                        OP_ShortName = "Calibration Verification Number",
                        OP_SingleReq = true
                    });

                // add request for ipt spark
                if (obd2DiagClient.INFO_GetIPT_Spark)
                    itrd.Add(9, 0x8, new Obd2ParameterRecord()
                    {
                        OP_Nummer = sid++,
                        OP_Sid = 9,
                        OP_Id = 0x08,
                        OP_EcuMask = 0xFF,
                        OP_Raster = 0,
                        OP_Length = 0,
                        OP_Flags = 0,
                        OP_ShortName = "IPT Spark",
                        OP_SingleReq = true
                    });

                // add requests for ecu name
                if (obd2DiagClient.INFO_GetEcuName)
                    itrd.Add(9, 0xA, new Obd2ParameterRecord()
                    {
                        OP_Nummer = sid++,
                        OP_Sid = 9,
                        OP_Id = 0xA,
                        OP_EcuMask = 0xFF,
                        OP_Raster = 0,
                        OP_Length = 0,
                        OP_Flags = 0,
                        OP_ShortName = "ECU Name",
                        OP_SingleReq = true
                    });

                // add requests for ipt compression
                if (obd2DiagClient.INFO_GetIPT_Compr)
                    itrd.Add(9, 0xB, new Obd2ParameterRecord()
                    {
                        OP_Nummer = sid++,
                        OP_Sid = 9,
                        OP_Id = 0xB,
                        OP_EcuMask = 0xFF,
                        OP_Raster = 0,
                        OP_Length = 0,
                        OP_Flags = 0,
                        OP_ShortName = "IPT Compression",
                        OP_SingleReq = true
                    });
            }
        }

        /// <summary>
        /// Returns false without a client or when any step throws. A throw before emit means no
        /// record is sent.
        /// </summary>
        public bool EmitClientRecord(IRec09ContentProvider provider, Action<IRec09Record> emit, Func<ISignalSource, int> sourceLookup)
        {
            var oC = Obd2DiagClient;
            if (oC == null)
                return false;

            try
            {
                var client = provider.CreateObdClientRecord();
                client.ClientNumber = 0;
                client.ForceEobdCompliance = oC.CP_ForceEobd;
                client.ForceMaxPdu = oC.CP_ForcePduLen;
                client.ForceSingleRequest = oC.CP_SingleRequest;
                client.FrameType = oC.IP_ExtendedFrames ? IRec09ObdFrameType.Extended : IRec09ObdFrameType.Normal;
                client.LogSupportedParams = oC.CL_LogSupportedPar;
                client.NAr = oC.CP_ToNAr;
                client.NCr = oC.CP_ToNCr;
                client.P2CanMax = oC.CP_ToP2Can;
                client.P2StarCanMax = oC.CP_ToP2sCan;
                client.Source = sourceLookup(oC);
                client.StayActive = oC.CL_IgnOffAct;
                // 0xFF is written when no trigger is set; otherwise TriggerNumber must already
                // have been set by CreateTriggers.
                client.Trigger = (oC.Trigger != null) ? oC.TriggerNumber : 0xFF;

                // All eight ECU address slots start at 0xFF. Only with extended frames is each
                // device's address written into the slot at its index.
                for (var i = 0; i < 8; i++)
                    client.SetEcuAddress(i, 0xFF);

                if (oC.IP_ExtendedFrames)
                {
                    foreach (Obd2DiagDevice dev in oC.Devices)
                        client.SetEcuAddress(dev.GetIndex(), dev.Address);
                }

                emit(client);
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Periodic records are emitted first, then the vehicle-info records. If a throw happens
        /// partway, the records emitted before it stay emitted and false is returned.
        /// </summary>
        public bool EmitParameterRecords(IRec09ContentProvider provider, Action<IRec09Record> emit)
        {
            try
            {
                foreach (var entry in oprd.Values)
                {
                    var opRecord = provider.CreateObdParameterRecord();
                    opRecord.EcuMask = entry.OP_EcuMask;
                    opRecord.EvaluationType = IRec09ObdEvaluationType.GenericSignals;
                    opRecord.Name = entry.OP_ShortName;
                    opRecord.ParameterNumber = entry.OP_Nummer;
                    opRecord.SID = entry.OP_Sid;
                    opRecord.PID = entry.OP_Id;
                    opRecord.ParamLength = entry.OP_Length;
                    // A length below 1 forces single requests even when the flag is false, which
                    // applies to every info record, since they have length 0.
                    opRecord.ForceSingleRequest = (entry.OP_SingleReq || entry.OP_Length < 1);
                    // Every raster has an entry from compilation. The group number is meaningful
                    // only after EmitPeriodicRequestGroupRecords has run.
                    opRecord.SendGroup = periodicGrpDict[entry.OP_Raster].GroupNumber;
                    opRecord.SendGroupList = 1;
                    opRecord.SingleShotRef = 0;

                    emit(opRecord);
                }

                foreach (var entry in itrd.Values)
                {
                    var opRecord = provider.CreateObdParameterRecord();
                    opRecord.EcuMask = entry.OP_EcuMask;
                    opRecord.EvaluationType = IRec09ObdEvaluationType.VehicleInfo;
                    opRecord.Name = entry.OP_ShortName;
                    opRecord.ParameterNumber = entry.OP_Nummer;
                    opRecord.SID = entry.OP_Sid;
                    opRecord.PID = entry.OP_Id;
                    opRecord.ParamLength = entry.OP_Length;
                    opRecord.ForceSingleRequest = (entry.OP_SingleReq || entry.OP_Length < 1);
                    // Info requests belong to no periodic group, so they get group 0xFF and list
                    // 0.
                    opRecord.SendGroup = 0xFF;
                    opRecord.SendGroupList = 0;
                    opRecord.SingleShotRef = 0;

                    emit(opRecord);
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Numbers groups from the caller's idx and advances it by one per raster: idx 4 with two
        /// rasters yields groups 4 and 5 and leaves idx at 6. It reads obd2DiagClient without a
        /// null check.
        /// </summary>
        public void EmitPeriodicRequestGroupRecords(IRec09ContentProvider provider, Action<IRec09Record> emit, ref int idx)
        {
            foreach (var grp in periodicGrpDict)
            {
                var grpRecord = provider.CreateCanSendGroupRecord();
                grpRecord.CycleDelay = 0;
                grpRecord.FinishInterruptible = true;
                grpRecord.GroupType = (byte)IRec09SendGroupType.StopLoggingInterruptible;
                grpRecord.InitInterruptible = true;
                grpRecord.InitRequired = false;
                grpRecord.Name = string.Empty;
                grpRecord.Number = idx++;
                grpRecord.Rate = grp.Key;
                grpRecord.Trigger = (obd2DiagClient.Trigger != null) ? obd2DiagClient.TriggerNumber : 0xFF;
                // Shows the raster divided by 1000 as milliseconds, so a raster of 100000 reads
                // "OBD2 Request (100 ms)".
                grpRecord.Name = $"OBD2 Request ({(grpRecord.Rate / 1000)} ms)";

                // Each group carries one generic eight-byte zero message on CAN1 with CAN id 0 in
                // list 1.
                var grpMessage = provider.CreateCanSendMessageRecord();
                grpMessage.GroupNumber = grpRecord.Number;
                grpMessage.ListNumber = 1;
                grpMessage.CanId = 0;
                grpMessage.SetData(8, new byte[8]);
                grpMessage.Delay = 0;
                grpMessage.Destination = (byte)IRec09SendToDestination.CAN1;
                grpMessage.MessageType = (byte)IRec09MessageType.Generic;

                emit(grpRecord);
                emit(grpMessage);

                // Writes the assigned numbers back so that EmitParameterRecords can link each
                // parameter to its group.
                grp.Value.GroupNumber = grpRecord.Number;
                grp.Value.ListNumber = grpMessage.ListNumber;
            }
        }

        /// <summary>
        /// Does nothing without a client or trigger. Otherwise it passes the trigger with -1 to
        /// creaF and stores the resulting record number for later records.
        /// </summary>
        public void CreateTriggers(Func<ITrigger, int, IRec09TriggerRecord> creaF)
        {
            // read client data
            var oC = Obd2DiagClient;
            if (oC?.Trigger == null)
                return;

            // create trigger
            oC.TriggerNumber = creaF(oC.Trigger, -1).Number;
        }
    }
}
