/*
 * Reads OBD2 event log text and builds a custom diagnose definition from what the ECUs reported.
 * SetText or SetTextFile load the text, which must be 20 to 20000 characters or bytes long.
 * AnalyzeEvents then scans it with two regular expressions and fills two maps: per ECU, service
 * number to supported-PID bit fields, and per ECU, configuration identifier to data bytes.
 * ExportDiagnoseDefinition reads a template definition and copies its OBD2 client settings. For
 * each analyzed ECU and each reported service found in the template, it clones the template
 * parameters whose PIDs are marked supported, rescales some of them from the configuration info,
 * and writes the result as XML. Export reads the maps, so AnalyzeEvents must run first; an
 * ignition type other than Unknown overrides what the logs say about spark or compression.
 */
using DE.Velmerix.UniConf.Model.Diagnose.Parser;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Serialization;



namespace DE.Velmerix.UniConf.Base.Model.Protocols.Diagnose.Obd2
{
  using SignalType = DE.Velmerix.UniConf.Model.Diagnose.Parser.SignalType;

  public class Obd2DiagDefinitionTemplate
  {
    /// <summary>
    /// Matches a supported-PID event: ecu is a decimal address, serv a hex service number, and pids
    /// repeats once per 8-hex-digit bit field, each capture keeping its leading space, which
    /// HexNumber parsing accepts.
    /// </summary>
    private const string SupportedParmPattern = "Event\\: \\{00\\-000E\\-00000002\\} OBD2\\: Server \\(Addr\\:(?<ecu>[0-9]+)\\).+\\(Service #(?<serv>[0-9A-F]+)\\)(?<pids> [0-9A-F]{8})+";
    /// <summary>
    /// Matches a configuration-info event: ecu is decimal, parno is the hex identifier, and data
    /// holds one capture per two-digit hex byte, each with a leading space.
    /// </summary>
    private const string ConfigurationInfoPattern = "Event\\: \\{00\\-000E\\-00000003\\} OBD2\\: External test equipment configuration info for Server \\(Addr\\:(?<ecu>[0-9]+)\\).+\\(Identifier #(?<parno>[0-9A-F]+)\\)(?<data> [0-9A-F]{2})+";
    private string eventText = string.Empty;
    /// <summary>
    /// Set only after text within the size limits has been loaded; AnalyzeEvents refuses to run
    /// without it.
    /// </summary>
    private bool eventSourceValid = false;
    /// <summary>
    /// Filled by FindSupportedParameters: ECU address, then service number, then the supported-PID
    /// bit fields.
    /// </summary>
    private Obd2DiagDefinitionTemplate.EcuServiceDict ecuServiceDict = new Obd2DiagDefinitionTemplate.EcuServiceDict();
    /// <summary>
    /// Filled by FindConfigurationInfo: ECU address, then configuration identifier, then data
    /// bytes.
    /// </summary>
    private Obd2DiagDefinitionTemplate.EcuConfigInfoDict ecuConfigInfoDict = new Obd2DiagDefinitionTemplate.EcuConfigInfoDict();
    /// <summary>
    /// When not Unknown, replaces the gasoline and diesel detection in CreateCustomDefinition.
    /// </summary>
    private eIgnitionType ignType;




		#region Public API

		/// <summary>
		/// Any earlier text is dropped first, so a rejected call leaves no usable source; null
		/// text, or text shorter than 20 or longer than 20000 characters, is rejected.
		/// </summary>
		public bool SetText(string events)
    {
      eventText = string.Empty;
      eventSourceValid = false;

      if (events == null || events.Length < 20 || events.Length > 20000)
      {
        return false;
      }

      eventText = events;
      eventSourceValid = true;
      return true;
    }

    /// <summary>
    /// Uses the same limits as SetText, but on the file size in bytes and before reading. A missing
    /// file or any exception returns false and leaves the source cleared.
    /// </summary>
    public bool SetTextFile(string filename)
    {
      eventText = string.Empty;
      eventSourceValid = false;

      try
      {
        if (!File.Exists(filename))
        {
          return false;
        }

        long fileLength = new FileInfo(filename).Length;
        if (fileLength < 20 || fileLength > 20000)
        {
          return false;
        }

        eventText = File.ReadAllText(filename, Encoding.UTF8);
        eventSourceValid = true;
      }
      catch
      {
        return false;
      }

      return true;
    }

    public void SetIgnitionType(eIgnitionType ignType)
    {
      this.ignType = ignType;
    }

    /// <summary>
    /// Uses the built-in template when template is null or empty, otherwise reads that path.
    /// Without a prior AnalyzeEvents the service map is empty, so no ECU is created and nothing is
    /// written.
    /// </summary>
    public bool ExportDiagnoseDefinition(string template, string outputFile)
    {
      DiagnoseDef diagnoseDef = null;

      // Import template
      diagnoseDef = string.IsNullOrEmpty(template)
                  ? DiagnoseImport.ReadDiagnoseDefinitionTemplate() 
                  : DiagnoseImport.ReadDiagnoseDefinition(template);

      if (diagnoseDef == null)
      {
        return false;
      }

      // Extract OBD protocol
      DiagnoseDefProtocolClient protocol = null;
      // Only the first client with protocol OBD2 is used; later, its ECU 0 serves as the generic
      // template and ECUs 1 to 4 as reference services.
      foreach (DiagnoseDefProtocolClient curr in diagnoseDef.ProtocolClient)
      {
        if (curr.protocol == ProtocolType.OBD2)
        {
          protocol = curr;
          break;
        }
      }
                     
      if (protocol == null)
      {
        return false;
      }

      // Create custom definition
      DiagnoseDef diagnoseDefCustom = new DiagnoseDef();

      // The file is written only when CreateCustomDefinition produced at least one ECU.
      if (!CreateCustomDefinition(protocol, ecuServiceDict, ref diagnoseDefCustom) || diagnoseDefCustom == null)
      {
        return false;
      }

      // Export custom definition
      return ExportCustomDefinition(diagnoseDefCustom, outputFile);
    }

    /// <summary>
    /// Rebuilds the service map from scratch. Configuration info is searched only when at least one
    /// service entry was added, and true needs both searches to succeed.
    /// </summary>
    public bool AnalyzeEvents()
    {
      if (!eventSourceValid)
      {
        return false;
      }

      ecuServiceDict.Clear();
      bool result = FindSupportedParameters();
      if (result)
      {
        result &= FindConfigurationInfo();
      }

      return result;
    }

    #endregion Public API



    #region Logic

    private bool FindSupportedParameters()
    {
      if (string.IsNullOrEmpty(eventText))
      {
        return false;
      }
      
      bool result = false;
      try
      {
        // Returns true only if at least one new ECU and service pair was added. When a pair
        // appears again later, its first bit fields are kept. Any exception is swallowed and the
        // result so far is returned.
        MatchCollection foundParameterSets = Regex.Matches(eventText, SupportedParmPattern);

        foreach (Match foundSet in foundParameterSets)
        {
          // ecu and serv match once per event, so Captures[0] is their only capture; pids holds
          // one capture per repetition, in log order.
          string foundEcu = foundSet.Groups["ecu"].Captures[0].Value;
          string foundServ = foundSet.Groups["serv"].Captures[0].Value;

          CaptureCollection pidStrings = foundSet.Groups["pids"].Captures;
          int count = pidStrings.Count;
          string[] pidArr = new string[count];
          for (int i = 0; i < count; i++)
          {
            pidArr[i] = pidStrings[i].Value;
          }

          int ecu = -1;
          // The address is parsed as decimal and the service as hex: "Addr:16 ... (Service #01)
          // BE1FA813 80000001" gives ecu 16, serv 1 and two bit fields.
          bool parsed = int.TryParse(foundEcu, out ecu);

          int serv = -1;
          parsed &= int.TryParse(foundServ, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out serv);

          uint[] ids = new uint[count];
          for (int i = 0; i < count; i++)
          {
            // parsed is and-ed across every field, so one unparsable piece discards the whole
            // event.
            parsed &= uint.TryParse(pidArr[i], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out ids[i]);
          }

          if (parsed)
          {
            if (!ecuServiceDict.ContainsKey(ecu))
            {
              ecuServiceDict.Add(ecu, new ServicePidDict());
            }
            ServicePidDict servicePidDict = ecuServiceDict[ecu];
            if (!servicePidDict.ContainsKey(serv))
            {
              servicePidDict.Add(serv, ids);
              result = true;
            }
          }
        }
      }
      catch
      {
      }

      return result;
    }

    private bool FindConfigurationInfo()
    {
      if (string.IsNullOrEmpty(eventText))
      {
        return false;
      }

      // Unlike the supported-PID search, this returns true even when nothing matches; it is false
      // only for empty text or an exception. A repeated identifier keeps its first data.
      bool result = true;
      ecuConfigInfoDict.Clear();

      try
      {
        MatchCollection foundParameterSets = Regex.Matches(eventText, ConfigurationInfoPattern);

        foreach (Match foundSet in foundParameterSets)
        {
          string foundEcu = foundSet.Groups["ecu"].Captures[0].Value;
          string foundParno = foundSet.Groups["parno"].Captures[0].Value;

          CaptureCollection dataStrings = foundSet.Groups["data"].Captures;
          int count = dataStrings.Count;
          string[] dataArr = new string[count];
          for (int i = 0; i < count; i++)
          {
            dataArr[i] = dataStrings[i].Value;
          }

          int ecu = -1;
          bool parsed = int.TryParse(foundEcu, out ecu);

          int parno = -1;
          parsed &= int.TryParse(foundParno, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out parno);

          // A capture such as " 3C" parses to the single byte 0x3C.
          byte[] datas = new byte[count];
          for (int i = 0; i < count; i++)
          {
            parsed &= byte.TryParse(dataArr[i], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out datas[i]);
          }

          if (parsed)
          {
            if (!ecuConfigInfoDict.ContainsKey(ecu))
            {
              ecuConfigInfoDict.Add(ecu, new ConfigInfoDict());
            }
            ConfigInfoDict configInfoDict = ecuConfigInfoDict[ecu];
            if (!configInfoDict.ContainsKey(parno))
            {
              configInfoDict.Add(parno, datas);
            }
          }
        }
      }
      catch
      {
        result = false;
      }

      return result;
    }

    /// <summary>
    /// Writes the definition to path p as indented UTF-8 XML; any exception returns false.
    /// </summary>
    private bool ExportCustomDefinition(DiagnoseDef output, string p)
    {
      bool result = false;
      try
      {
        // Write file
        XmlWriterSettings settings = new XmlWriterSettings();
        settings.CloseOutput = true;
        settings.Indent = true;
        settings.Encoding = Encoding.UTF8;
        settings.ConformanceLevel = ConformanceLevel.Document;

        XmlWriter writer = XmlWriter.Create(p, settings);
        XmlSerializer ser = new XmlSerializer(typeof(DiagnoseDef));
        ser.Serialize(writer, output);
        writer.Close();

        result = true;
      }
      catch
      {
      }
      return result;
    }

    /// <summary>
    /// Builds one protocol client that copies the template client's interface, communication and
    /// client settings, plus one ECU per analyzed address. The template client must hold at least
    /// five ECUs whose items are service lists: ECU 0 is the generic template, ECU 1 or 2 the
    /// ignition reference, and ECU 3 or 4 the second reference.
    /// </summary>
    private bool CreateCustomDefinition(DiagnoseDefProtocolClient client, Obd2DiagDefinitionTemplate.EcuServiceDict ecuServ, ref DiagnoseDef output)
    {
      DiagnoseDefProtocolClient retVal = new DiagnoseDefProtocolClient
      {
        InterfacePar = new InterfaceParType()
        {
          bitrate = client.InterfacePar.bitrate,
          frameType = client.InterfacePar.frameType,
          intfType = client.InterfacePar.intfType,
          port = client.InterfacePar.port
        },

        CommPar = new CommParType()
        {
          forceEobd = client.CommPar.forceEobd,
          forcePduLen = client.CommPar.forcePduLen,
          singleReq = client.CommPar.singleReq,
          toNAr = client.CommPar.toNAr,
          toNCr = client.CommPar.toNCr,
          toP2Can = client.CommPar.toP2Can,
          toP2sCan = client.CommPar.toP2sCan
        },

        name = client.name,
        protocol = client.protocol,
        
        ClientPar = new ClientParType()
        {
          ignOffAct = client.ClientPar.ignOffAct,
          logSuppPar = client.ClientPar.logSuppPar
        }
      };

      // Determine ignition type to select the reference services
      bool hasGasoline = ecuServ.ContainsSID_PID(09, 08);
      // Detection from the logs, across all ECUs: service 9 PID 8 marks gasoline and service 9 PID
      // 11 marks diesel. The PID arguments are decimal, so 11 is 0x0B.
      bool hasDiesel = ecuServ.ContainsSID_PID(09, 11);
      // A set ignition type replaces both flags, and Both sets both of them.
      if (ignType != eIgnitionType.Unknown)
      {
        hasGasoline = ignType == eIgnitionType.Spark || ignType == eIgnitionType.Both;
        hasDiesel = ignType == eIgnitionType.Compression || ignType == eIgnitionType.Both;
      }

      // Service 1 PIDs 19 and 29 (decimal) decide below between reference ECU 3 and reference ECU
      // 4.
      bool hasHybrid = ecuServ.ContainsSID_PID(01, 19);
      bool supportsP4C0 = ecuServ.ContainsSID_PID(01, 29);

      // Create ECUs
      retVal.Ecu = new List<DiagnoseDefProtocolClientEcu>();
      foreach(KeyValuePair<int, ServicePidDict> curr in ecuServ)
      {
        var currEcu = new DiagnoseDefProtocolClientEcu();
        retVal.Ecu.Add(currEcu);

        currEcu.address = curr.Key;

        // Create unique identifiers for signals by using the address as postfix
        string addrExt = string.Format("_{0:X2}", currEcu.address);
        // The suffix is the address in two-digit hex, so address 16 gives "_10" and the name
        // "OBD2_10". Each cloned parameter and signal gets the same suffix, which keeps names
        // unique across ECUs.
        currEcu.name = "OBD2" + addrExt;
        var currSvc = new DiagnoseDefProtocolClientEcuServices
        {
          Service = new List<ServiceType>()
        };

        // Create container for supported parameters
        currEcu.Item = currSvc;

        // Get optional scaling parameters
        int p014F_A = 0, p014F_B = 0, p014F_C = 0, p014F_D = 0;
        int p0150_A = 0;
        // Identifier 0x4F supplies up to four scaling bytes A to D, and identifier 0x50 supplies
        // byte A. Missing bytes stay 0, which UpdateScaling treats as leaving the template
        // scaling.
        if (ecuConfigInfoDict.ContainsKey(curr.Key))
        {
          Obd2DiagDefinitionTemplate.ConfigInfoDict ctp = ecuConfigInfoDict[curr.Key];
          if (ctp.ContainsKey(0x4F))
          {
            // Extract PID 014F_xx
            byte[] supportedData = ctp[0x4F];
            if (supportedData.Length > 0)
            {
              p014F_A = supportedData[0];
            }
            if (supportedData.Length > 1)
            {
              p014F_B = supportedData[1];
            }
            if (supportedData.Length > 2)
            {
              p014F_C = supportedData[2];
            }
            if (supportedData.Length > 3)
            {
              p014F_D = supportedData[3];
            }
          }
          if (ctp.ContainsKey(0x50))
          {
            // Extract PID 0150_xx
            byte[] supportedData = ctp[0x50];
            if (supportedData.Length > 0)
            {
              p0150_A = supportedData[0];
            }
          }
        }

        // Write encoding for supported services, considering related restrictions from the configuration info, if available
        foreach (KeyValuePair<int, uint[]> svcP in curr.Value)
        {
          // Find service in template
          var currSid = svcP.Key;
          // Services are matched by their sid bytes read as a big-endian int; a service the ECU
          // reported but template ECU 0 lacks is skipped.
          var templateSvc = ((DiagnoseDefProtocolClientEcuServices)client.Ecu[0].Item).Service.Find(x => ByteArrToInt(x.sid) == currSid);
          if (templateSvc == null)
          {
            continue;
          }

          // Determine reference service addresses based on supported ignition method
          ServiceType refSvcGasoline = null;
          ServiceType refSvcDiesel = null;
          if (hasGasoline || hasDiesel)
          {
            // Gasoline selects template ECU 1, and diesel alone selects ECU 2; Find gives null if
            // that ECU lacks this service.
            var refSdAddressGasoline = hasGasoline ? 1 : 2;
            refSvcGasoline = ((DiagnoseDefProtocolClientEcuServices)client.Ecu[refSdAddressGasoline].Item).Service.Find(x => ByteArrToInt(x.sid) == currSid);
          }

          ServiceType refSvcHybrid = null;
          if (hasHybrid || supportsP4C0)
          {
            // Hybrid support selects template ECU 3, otherwise ECU 4.
            var refSdAddressHybrid = hasHybrid ? 3 : 4;
            refSvcHybrid = ((DiagnoseDefProtocolClientEcuServices)client.Ecu[refSdAddressHybrid].Item).Service.Find(x => ByteArrToInt(x.sid) == currSid);
          }

          var newSvc = new ServiceType
          {
            description = templateSvc.description,
            sid = (byte[])templateSvc.sid.Clone(),
            Parameter = new List<ParameterType>()
          };

          // The template's PID 0 parameter is cloned first, if present, ahead of the bit-field
          // PIDs.
          currSvc.Service.Add(newSvc);

          // Add PID000 parameters
          CloneParameter(newSvc.Parameter, templateSvc.Parameter.Find(x => ByteArrToInt(x.pid) == 0), addrExt);

          // Keep track of the full current PID by counting through the supported PID bit field
          int currPID = 0;

          // Add all other supported PIDs
          foreach (var ids in svcP.Value)
          {
            // Each 32-bit field covers the next 32 PIDs, most significant bit first. currPID is
            // incremented before the test, so bit 31 of the first field is PID 1, bit 0 is PID
            // 0x20, and the second field starts at 0x21. Field 0xBE1FA813 therefore marks PIDs 1,
            // 3, 4, 5, 6 and 7 in its top byte.
            var tmpVal = ids;
            for (int i = 0; i < 0x20; i++)
            {
              currPID++;
              // Extract current PID from supported field
              if ((tmpVal & 0x80000000) != 0)
              {
                // Lookup order is the ignition reference, then the hybrid reference, then the
                // generic template; the first service that holds the PID wins.
                ParameterType currParamType = null;

                // First search parameter type in reference service if available
                if (refSvcGasoline != null)
                {
                  currParamType = refSvcGasoline.Parameter.Find(x => ByteArrToInt(x.pid) == currPID);
                }
                if (currParamType == null && refSvcHybrid != null)
                {
                  currParamType = refSvcHybrid.Parameter.Find(x => ByteArrToInt(x.pid) == currPID);
                }
                if (currParamType == null)
                {
                  currParamType = templateSvc.Parameter.Find(x => ByteArrToInt(x.pid) == currPID);
                }

                // Create PID copy in custom template
                CloneParameter(newSvc.Parameter, currParamType, addrExt);

                // Adapt scaling of the copy, considering the optionally present values of PID 014F_xx
                if (currSid == 1 && currParamType != null)
                {
                  // Only service 1 is rescaled. The clone just added is the list's last entry,
                  // because CloneParameter appends whenever currParamType is not null.
                  UpdateScaling(newSvc.Parameter[newSvc.Parameter.Count - 1], currPID, p014F_A, p014F_B, p014F_C, p014F_D, p0150_A);
                }
                if (currParamType == null)
                {
                  // A supported PID with no template entry is logged and yields no parameter.
                  LLog.Warn(string.Format("ECU {0}, SID_{1:X2}, PID_{2:X2}: Missing info in template.", currEcu.address, currSid, currPID));
                }
              }
              tmpVal <<= 1;
            }
          }
        }
      }

      output.ProtocolClient.Add(retVal);

      // True only if at least one ECU was created; the client is added to output either way.
      return retVal.Ecu.Count > 0;
    }

    /// <summary>
    /// Overwrites the factor of the cloned compu method, plus offset, min and max where this code
    /// handles them; min and max change only where marked as specified. A zero configuration byte
    /// leaves the template scaling unchanged. The 0x24–0x2B and 0x34–0x3B ranges need a second
    /// signal, and the other cases use the first.
    /// </summary>
    private void UpdateScaling(ParameterType p, int pid, int p4F_A, int p4F_B, int p4F_C, int p4F_D, int p50_A)
    {
      if (p == null)
      {
        return;
      }

      // Maximum equivalence ratio for PIDs 0124-012B, 0134-013B and 0144
      if (p4F_A != 0)
      {
        // Update maximum, if valid
        if ((pid >= 0x24 && pid <= 0x2B) || (pid >= 0x34 && pid <= 0x3B) || pid == 0x44)
        {
          // Example: A = 4 gives factor 4/65535, so raw 65535 reaches 4, and max becomes 4 only if
          // the template specified a max.
          double maxFuelAir = p4F_A;
          var factor = p.Signal[0].CompuMethod;
          factor.factor = (maxFuelAir / 65535);
          factor.max = (factor.maxSpecified) ? maxFuelAir : factor.max;
        }
      }

      // Maximum oxygen sensor voltage for PIDs 0124-012B
      if ((p4F_B != 0) && (pid >= 0x24 && pid <= 0x2B))
      {
        // Example: B = 8 sets factor 8/65535 on the second signal and, if specified, a max of 8.
        double maxOxSensorVoltage = p4F_B;
        var factor = p.Signal[1].CompuMethod;
        factor.factor = (maxOxSensorVoltage / 65535);
        factor.max = (factor.maxSpecified) ? maxOxSensorVoltage : factor.max;
      }

      // Maximum oxygen sensor current for PIDs 0134-013B
      if ((p4F_C != 0) && (pid >= 0x34 && pid <= 0x3B))
      {
        // Example: C = 128 sets factor 128/32768 and offset −128, and sets min and max to −128 and
        // 128 where specified.
        double maxCurrent = p4F_C;
        var factor = p.Signal[1].CompuMethod;
        factor.factor = (maxCurrent / 32768.0);
        factor.offset = -maxCurrent;
        factor.min = (factor.minSpecified) ? -maxCurrent : factor.min;
        factor.max = (factor.maxSpecified) ? maxCurrent : factor.max;
      }

      // Example for 010B (Intake Manifold Absolute Pressure)
      if ((p4F_D != 0) && (pid == 0x0B))
      {
        // D counts in tens: D = 30 gives a maximum of 300 and factor 300/255.
        double maxPressure = p4F_D * 10.0;
        var factor = p.Signal[0].CompuMethod;
        factor.factor = (maxPressure / 255);
        factor.max = (factor.maxSpecified) ? maxPressure : factor.max;
      }

      // Example for 0110 (Mass Air Flow)
      if ((p50_A != 0) && (pid == 0x10))
      {
        // A counts in tens: A = 50 gives a maximum of 500 and factor 500/65535.
        double max_MAF = p50_A * 10.0;
        var factor = p.Signal[0].CompuMethod;
        factor.factor = (max_MAF / 65535);
        factor.max = (factor.maxSpecified) ? max_MAF : factor.max;
      }
    }

    /// <summary>
    /// Reads the bytes big-endian, so {0x01, 0x0C} gives 0x010C = 268. Null, empty or more than
    /// four bytes give 0, the same value as PID 0.
    /// </summary>
    private int ByteArrToInt(byte[] b)
    {
      if (b == null || b.Length == 0 || b.Length > 4)
      {
        return 0;
      }

      int result = 0;
      foreach (var curr in b)
      {
        result <<= 8;
        result += curr;
      }

      return result;
    }

    /// <summary>
    /// Deep-copies the parameter with its signals and compu methods, appends addrExt to the
    /// parameter and signal names, and adds the copy to dest; null adds nothing. New compu method
    /// objects are built, so UpdateScaling changes only the copy.
    /// </summary>
    private void CloneParameter(List<ParameterType> dest, ParameterType p, string addrExt)
    {
      if (p == null)
      {
        return;
      }

      var retVal = new ParameterType
      {
        channel = p.channel,
        description = p.description,
        eventLog = p.eventLog,
        eventLogSpecified = p.eventLogSpecified,
        length = p.length,
        lengthSpecified = p.lengthSpecified,
        longName = p.longName,
        name = p.name + addrExt,
        pid = (byte[])p.pid.Clone(),
        sglShot = p.sglShot,
        sglShotSpecified = p.sglShotSpecified,
        single = p.single,
        singleSpecified = p.singleSpecified
      };
      retVal.Signal = new List<SignalType>();

      foreach (var currSig in p.Signal)
      {
        var newSignal = new SignalType
        {
          bitLen = currSig.bitLen,
          dataType = currSig.dataType,
          description = currSig.description,
          firstBit = currSig.firstBit,
          name = currSig.name + addrExt,
          order = currSig.order
        };

        retVal.Signal.Add(newSignal);

        newSignal.CompuMethod = new CompuMethodType
        {
          cmType = currSig.CompuMethod.cmType,
          factor = currSig.CompuMethod.factor,
          format = currSig.CompuMethod.format,
          max = currSig.CompuMethod.max,
          maxSpecified = currSig.CompuMethod.maxSpecified,
          min = currSig.CompuMethod.min,
          minSpecified = currSig.CompuMethod.minSpecified,
          offset = currSig.CompuMethod.offset,
          unit = currSig.CompuMethod.unit
        };
      }

      dest.Add(retVal);
    }

		#endregion Logic

	







    /// <summary>
    /// Maps a service number to its supported-PID bit fields: 32 PIDs per field, with the first
    /// field covering PIDs 1 to 0x20.
    /// </summary>
    public class ServicePidDict : Dictionary<int, uint[]>
    {
      public bool ContainsSID_PID(int sid, uint pid)
      {
        // Service exists?
        if(!ContainsKey(sid))
        {
          return false;
        }

        // Special case PID = 0 defines all PIDs
        if(pid == 0)
        {
          // PID 0 counts as supported whenever the service was reported at all.
          return true;
        }

        // Create positive flags
        int index = (int)((pid - 1) / 32);
        if(index >= this[sid].Length)
        {
          return false;
        }

        return ((this[sid][index] & (0x80000000) >> (int)((pid - 1) % 32)) != 0);
      }
    }

    /// <summary>
    /// True if any ECU reports the service with that PID.
    /// </summary>
    public class EcuServiceDict : Dictionary<int, Obd2DiagDefinitionTemplate.ServicePidDict>
    {
      public bool ContainsSID_PID(int sid, uint pid)
      {
        foreach(var svcPid in Values)
        {
          if (svcPid.ContainsSID_PID(sid, pid))
          {
            return true;
          }
        }

        return false;
      }
    }

    /// <summary>
    /// Configuration identifier to data bytes; EcuConfigInfoDict keys these maps by ECU address.
    /// </summary>
    public class ConfigInfoDict : Dictionary<int, byte[]>
    {
    }

    public class EcuConfigInfoDict : Dictionary<int, Obd2DiagDefinitionTemplate.ConfigInfoDict>
    {
    }
  }
}
