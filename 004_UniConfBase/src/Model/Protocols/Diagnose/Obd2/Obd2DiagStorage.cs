using System;
using DE.Velmerix.UniConf.Base.Model.Functions;
using DE.Velmerix.UniConf.Model.Diagnose.Parser;




namespace DE.Velmerix.UniConf.Base.Model.Protocols.Diagnose.Obd2
{
  /// <summary>
  /// Specialization of diagnose storage for OBD2 protocol
  /// </summary>
  public class Obd2DiagStorage : DiagnoseStorage
  {

		/// <summary>Specifies whether tester and ECUs know the extended frame format defined in J1979.</summary>
    public bool IP_ExtendedFrames;

    /// <summary>
    /// VIN interrogation is on by default. The other INFO_ flags start false.
    /// </summary>
    public Obd2DiagStorage()
      : base()
    {
      this.INFO_GetVIN = true;
    }

    /// <summary>
    /// Chains to the default constructor, so the VIN default is set before the file is examined.
    /// </summary>
    internal Obd2DiagStorage(string filePath) : this()
    {
      this.CanHandle(filePath);
    }

    public override eDiagType DiagType
    {
      get
      {
        return eDiagType.OBD2;
      }
    }


    // This defines the required type of the nested DiagnoseDefProtocolClient of the diagnose definition, used in the load file
    protected override ProtocolType RequiredProtocolType
    {
      get
      {
        return ProtocolType.OBD2;
      }
    }

    /// <summary>Indicates whether short format addresses are used on CAN (instead of long 32 bit addresses).</summary>
    public bool ShortAddress { get; protected set; }


    /// <summary>Baudrate of CAN interface in Bits/s.</summary>
    public int IP_BitRate { get; set; }

    /// <summary>P2_CAN maximum timeout value.</summary>
    public int CP_ToP2Can { get; set; }

    /// <summary>P2*_CAN maximum timeout value.</summary>
    public int CP_ToP2sCan { get; set; }

    /// <summary>N_Ar maximum timeout value.</summary>
    public int CP_ToNAr { get; set; }

    /// <summary>N_Cr maximum timeout value.</summary>
    public int CP_ToNCr { get; set; }

    /// <summary>Specifies whether the tester sends multiple requests (parameters, services) in one message (often causes errors with ECUs).</summary>
    public bool CP_SingleRequest { get; set; }

    /// <summary>Specifies whether the tester force the usage of SID 03 for reading DTCs (normal behavior is SID 13).</summary>
    public bool CP_ForceEobd { get; set; }

    /// <summary>Specifies whether the tester forces the maximum PDU length even if not specified in the ECUs.</summary>
    public bool CP_ForcePduLen { get; set; }

    /// <summary>Specifies whether the tester sends a power down message before ignition turns stopped.</summary>
    public bool CL_IgnOffAct { get; set; }

    /// <summary>Specifies whether the tester demands and logs supported parameters of the ECUs.</summary>
    public bool CL_LogSupportedPar { get; set; }

    /// <summary>Specifies whether a VIN interrogation shoud be performend in the next measurement.</summary>
    public bool INFO_GetVIN { get; set; }

    /// <summary>Specifies whether a Calibration ID interrogation shoud be performend in the next measurement.</summary>
    public bool INFO_GetCalibrationID { get; set; }

    /// <summary>Specifies whether a CVN interrogation shoud be performend in the next measurement.</summary>
    public bool INFO_GetCVN { get; set; }

    /// <summary>Specifies whether a ECU-name interrogation shoud be performend in the next measurement.</summary>
    public bool INFO_GetEcuName { get; set; }

    /// <summary>Specifies whether a Inducement indicator for Spark interrogation shoud be performend in the next measurement.</summary>
    public bool INFO_GetIPT_Spark { get; set; }

    /// <summary>Specifies whether a Inducement indicator for Compression interrogation shoud be performend in the next measurement.</summary>
    public bool INFO_GetIPT_Compr { get; set; }

    /// <summary>Specifies which trigger is set on signal.</summary>
    internal Int32 TriggerNumber { get; set; }
    /// <summary>
    /// Creates a device.
    /// </summary>
    /// <param name="ecu">The ECU.</param>
    /// <returns></returns>
    protected Obd2DiagDevice CreateDevice(DE.Velmerix.UniConf.Model.Diagnose.Parser.DiagnoseDefProtocolClientEcu ecu)
    {
      var result = new Obd2DiagDevice
      {
        Name = ecu.name,
        Source = this,
        Address = ecu.address
      };
      return result;
    }

    /// <summary>
    /// Fills the storage from the loaded definition. Returns false for a non-CAN interface, and in
    /// that case no device is created.
    /// </summary>
    public override bool Load()
    {
      base.Load();
      // Only the first protocol client of the definition is read; any further clients are ignored.
      var nestedDiagnoseDef = this.diagnoseDef.ProtocolClient[0];

      // Interface
      if (nestedDiagnoseDef.InterfacePar.intfType != DiagInterfaceType.CAN)
      {
        return false;
      }
      this.IP_BitRate = nestedDiagnoseDef.InterfacePar.bitrate;
      this.IP_ExtendedFrames = nestedDiagnoseDef.InterfacePar.frameType == CanFrameTypeType.extended;

      // Client communication settings
      this.CP_ForceEobd = nestedDiagnoseDef.CommPar.forceEobd;
      this.CP_ForcePduLen = nestedDiagnoseDef.CommPar.forcePduLen;
      this.CP_SingleRequest = nestedDiagnoseDef.CommPar.singleReq;
      this.CP_ToNAr = nestedDiagnoseDef.CommPar.toNAr;
      this.CP_ToNCr = nestedDiagnoseDef.CommPar.toNCr;
      this.CP_ToP2Can = nestedDiagnoseDef.CommPar.toP2Can;
      this.CP_ToP2sCan = nestedDiagnoseDef.CommPar.toP2sCan;

      // Client extended settings
      this.CL_IgnOffAct = nestedDiagnoseDef.ClientPar.ignOffAct;
      this.CL_LogSupportedPar = nestedDiagnoseDef.ClientPar.logSuppPar;

      foreach (var ecu in nestedDiagnoseDef.Ecu)
      {
        // ECUs whose item is not a services block are skipped, so no device is created for them.
        var services = ecu.Item as DiagnoseDefProtocolClientEcuServices;
        if (services == null)
        {
          continue;
        }

        var diagDevice = this.CreateDevice(ecu);
        this.Devices.Add(diagDevice);

        foreach (var currService in services.Service)
        {
          var diagService = new Obd2DiagService();
          // The SID must have exactly one element. Services with none or several are skipped
          // together with their parameters.
          if (currService.sid == null || currService.sid.Length != 1)
          {
            continue;
          }
          diagService.Description = currService.description;
          diagService.SID = currService.sid[0];
          diagService.Device = diagDevice;
          diagDevice.Services.Add(diagService.SID, diagService);

          foreach (var currPar in currService.Parameter)
          {
            var diagParameter = new Obd2Parameter();
            // The same rule applies to the PID: with anything but one element, the parameter and
            // all its signals are dropped.
            if (currPar.pid == null || currPar.pid.Length != 1)
            {
              continue;
            }
            diagParameter.Name = currPar.name;
            diagParameter.PID = currPar.pid[0];
            // -1 marks a length that the file does not give.
            diagParameter.Length = currPar.lengthSpecified ? (int)currPar.length : -1;
            diagParameter.Comment = currPar.description ?? string.Empty;
            diagParameter.SingleRequest = currPar.singleSpecified ? currPar.single : false;
            diagDevice.Series.Add(diagParameter);
            diagParameter.DiagDevice = diagDevice;
            diagService.Parameters.Add(diagParameter.PID, diagParameter);
            diagParameter.Service = diagService;

            foreach (var currSignal in currPar.Signal)
            {
              // Skips signals wider than 64 bits, or whose firstBit modulo 32 plus bitLen exceeds
              // 64. Example: firstBit 40 with bitLen 32 gives 8 + 32 = 40 and is kept; firstBit 56
              // with bitLen 48 gives 24 + 48 = 72 and is skipped.
              if (currSignal.bitLen > 64 || (currSignal.firstBit % 32) + currSignal.bitLen > 64)
              {
                continue;
              }

              DiagnoseSignal newSignal = new DiagnoseSignal();

              newSignal.ByteOrder = (currSignal.order == ByteOrderType.intel) ? ByteOrder.LsbFirst : ByteOrder.MsbFirst;
              // A signal without its own description takes the parameter's comment, which is never
              // null.
              newSignal.Comment = currSignal.description ?? diagParameter.Comment;
              newSignal.DataOffset = currSignal.firstBit;

              FactorOffset fo = new FactorOffset();
              if(currSignal.CompuMethod.cmType == CompuMethodTypeCmType.linear)
              {
                fo.Factor = currSignal.CompuMethod.factor;
                fo.Offset = currSignal.CompuMethod.offset;
              }
              else
              {
                // Nicht-unterstützte Abbildung oder Identität.
                Console.WriteLine("Nicht-unterstützte Abbildung oder Identität.");
                // Every non-linear method is read as identity (factor 1, offset 0), so raw values
                // pass unscaled.
                fo.Factor = 1.0;
                fo.Offset = 0.0;
              }

              newSignal.Function = fo;
              newSignal.Name = currSignal.name;
              newSignal.Unit = currSignal.CompuMethod.unit ?? string.Empty;
              newSignal.SignalType = new Base.Model.SignalType(CreateSignalType(currSignal));
              newSignal.SignalType.DataSize = currSignal.bitLen;
              
              // If limits are defined, apply them
              if(currSignal.CompuMethod.minSpecified && currSignal.CompuMethod.maxSpecified)
              {
                // Limits are applied only when both min and max are given; a single bound is
                // ignored.
                newSignal.ValueType.Min = currSignal.CompuMethod.min;
                newSignal.ValueType.Max = currSignal.CompuMethod.max;
              }

              newSignal.Format = currSignal.CompuMethod.format ?? string.Empty;

              // Links run both ways: the device and the parameter list the signal, and the signal
              // points back to both.
              diagDevice.AddSignal(newSignal);
              newSignal.MeasureDevice = diagDevice;
              diagParameter.AddSignal(newSignal);
              newSignal.AddSeries(diagParameter);
            }
          }
        }
      }

      return true;
    }

  }
}
