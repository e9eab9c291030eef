/*
 * Models an XCP DAQ list that decides, element by element, whether a measurement fits into an ODT,
 * and how many ODTs and entries the list may hold. SetDaq stores the DAQ processor as an XcpDaq
 * and picks one optimisation predicate from its Optimisation setting. PossibleToAddEntry runs the
 * space, address-extension and entry-count checks and then that predicate. The Desired setter
 * turns packed-mode filling on or off, which scales the space each element needs. Copy and
 * Transfer move settings between lists; ODTs are copied only for predefined lists.
 */
using DE.Velmerix.UniConf.Base.Basics.Exceptions;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam.Xcp
{
  public class XcpDaqList : DaqList
  {
    /// <summary>
    /// Limits used instead of the list's own Size and MaxOdtEntries when the DAQ processor is
    /// dynamic.
    /// </summary>
    public const Byte MaxOtdsAbs = 255;
    public const Byte MaxOdtEntriesAbs = 255;
    public const UInt16 MaxOdtSizeAbs = 65535;
    /// <summary>
    /// Final acceptance test for an element in PossibleToAddEntry, chosen in SetDaq.
    /// </summary>
    private delegate Boolean Criteria(Odt odt, UInt32 address, UInt32 length);

    private const String DefaultDaqNameFormat = "DAQ {0}";

    private Boolean autoStart;
    private XcpDaq xcpDaq;
    /// <summary>
    /// Stays OptimisationDefault until SetDaq runs with a non-null processor.
    /// </summary>
    private Criteria optimisationCriteria;

    public XcpDaqList(XcpDaq daq) : base(daq)
    {
      SetDaq(daq);
    }

    public XcpDaqList(XcpDaq daq, UInt32 number) : this(daq)
    {
      // UpdateName runs while Number still holds its old value, so the default name can be
      // recognised before it is replaced.
      UpdateName(number);
      base.Number = number;
    }

    /// <summary>
    /// Used by Copy: no processor is attached, so xcpDaq stays null and GetOdtSize,
    /// CalculateMaxOdtEntries and PossibleToAddNewOdt throw until one is set.
    /// </summary>
    protected XcpDaqList()
    {
      optimisationCriteria = OptimisationDefault;
    }

    public Boolean AutoStart
    {
      get
      {
        return autoStart;
      }
      set
      {
        // Enabling AutoStart requires UseResume; clearing it is always allowed.
        if (!UseResume && value)
        {
          throw ExceptionRaiser.InvalidOperation(String.Empty);
        }
        autoStart = value;
      }
    }

    public override Boolean Desired
    {
      get
      {
        return base.Desired;
      }
      internal set
      {
        // Setting the same value again leaves the packed-mode fields untouched.
        if (value == desired)
        {
          return;
        }
        desired = value;
        // Packed mode needs support from both this list and an XcpRaster as the active raster;
        // fillPmElCount then becomes the raster's sample count, so each element needs length times
        // that count in PossibleToAddEntry.
        if (value && PackedModeSupported)
        {
          if (ActiveRaster is XcpRaster raster && raster.PackedModeSupported)
          {
            fillPackedMode = true;
            fillPmElCount = raster.PMSampleCount;
            return;
          }
        }
        // Any other case falls back to one sample per element.
        fillPackedMode = false;
        fillPmElCount = 1;
      }
    }

    public Boolean DisableIdentification { get; set; }

    public Boolean FixedEvent { get; set; }

    public XcpDaqListType ListType { get; set; }

    public override UInt32 Number
    {
      get
      {
        return base.Number;
      }
      set
      {
        // Renaming must happen before the base number changes, because UpdateName compares the
        // name with the default built from the current Number, e.g. "DAQ 3" becomes "DAQ 5" when
        // Number goes from 3 to 5, while a custom name is kept.
        UpdateName(value);
        base.Number = value;
      }
    }

    public Boolean PackedModeSupported { get; set; }

    public Boolean Predefined { get; set; }

    public Byte Priority { get; set; }

    public Boolean StimulationMode { get; set; }

    public Boolean Timestamp { get; set; }

    public Boolean UseResume { get; set; }

    public override DaqProcessor Daq
    {
      get
      {
        return base.Daq;
      }
      set
      {
        // SetDaq accepts null, but this setter rejects it.
        if (value == null)
        {
          throw ExceptionRaiser.ArgumentNull(System.Reflection.MethodBase.GetCurrentMethod(), 0);
        }
        SetDaq(value);
      }
    }

    public void Add(Odt odt)
    {
      if (odt == null)
      {
        throw ExceptionRaiser.ArgumentNull(System.Reflection.MethodBase.GetCurrentMethod(), 0);
      }
      Odts.Add(odt);
    }

    public override void Clear()
    {
      // Predefined lists keep their ODTs.
      if (Predefined)
      {
        return;
      }
      base.Clear();
    }

    public override DaqList Copy()
    {
      return Copy(this);
    }

    public override UInt32 GetOdtSize(Int32 index)
    {
      if (xcpDaq == null)
      {
        throw ExceptionRaiser.InvalidOperation(System.Reflection.MethodBase.GetCurrentMethod().ToString());
      }
      // Payload of one ODT: MaxSizeDto minus the identification field's numeric value plus one,
      // unless identification is disabled, minus the timestamp size on the first ODT only.
      // Example: MaxSizeDto 8, field value 0, 4-byte timestamp on ODT 0 gives 8 - 1 - 4 = 3.
      UInt32 size = xcpDaq.Protocol.MaxSizeDto;
      if (!DisableIdentification)
      {
        size -= (UInt32)xcpDaq.IdentificationField + 1;
      }
      if (index == 0 && xcpDaq.Timestamp != null)
      {
        // The timestamp is subtracted when the processor's timestamp is fixed or this list
        // requests one.
        if (xcpDaq.Timestamp.Fixed || Timestamp)
        {
          size -= xcpDaq.Timestamp.Size;
        }
      }
      return size;
    }

    public override Byte CalculateMaxOdtEntries()
    {
      if (xcpDaq == null)
      {
        throw ExceptionRaiser.InvalidOperation(System.Reflection.MethodBase.GetCurrentMethod().ToString());
      }
      Byte maxEntries = MaxOdtEntries;
      if (xcpDaq.Dynamic)
      {
        maxEntries = MaxOdtEntriesAbs;
      }
      return maxEntries;
    }

    public override Boolean PossibleToAddNewOdt()
    {
      if (xcpDaq == null)
      {
        throw ExceptionRaiser.InvalidOperation(System.Reflection.MethodBase.GetCurrentMethod().ToString());
      }
      // Without identification only one ODT can be told apart, so the limit becomes 1 even for
      // dynamic processors.
      Byte maxOdts = Size;
      if (xcpDaq.Dynamic)
      {
        maxOdts = MaxOtdsAbs;
      }
      if (DisableIdentification)
      {
        maxOdts = 1;
      }
      return Odts.Count < maxOdts;
    }

    public override Boolean PossibleToAddEntry(Odt odt, UInt32 address, UInt32 length, Byte addrExt)
    {
      // An ODT with less room than one granularity unit cannot take any entry.
      if (odt.Remaining < xcpDaq.EntrySizeGranularity)
      {
        return false;
      }

      Byte? addrExtSetting = null;
      // Depending on the processor's mode, the address extension is fixed per DAQ list or per ODT;
      // the element's extension must match it, otherwise there is no constraint.
      if (Daq.AddressExtension == AddressExtensionType.Daq)
      {
        addrExtSetting = AddressExtension;
      }
      else if (Daq.AddressExtension == AddressExtensionType.Odt)
      {
        addrExtSetting = odt.AddressExtension;
      }
      if (addrExtSetting != null)
      {
        if (addrExtSetting != addrExt)
        {
          LLog.Warn(String.Format("Build DAQlist: Element rejected due to address extension: A=0x{0:X8}, E=0x{1:X2}, mode={2} ", address, addrExt, Daq.AddressExtension));
          return false;
        }
      }

      var consistency = Consistency.Odt;
      // Splitting an element over ODTs is considered only without packed mode, when the protocol
      // allows it and DTOs are at most 8 bytes.
      var useSplit = !fillPackedMode && xcpDaq.Protocol.MeasurementSplitAllowed && !(xcpDaq.Protocol.MaxSizeDto > 8);

      if (ActiveRaster != null)
      {
        consistency = ((XcpRaster)ActiveRaster).Consistency;
      }

      // Ceiling division: e.g. length 10 with MaxOdtEntrySize 4 needs 3 entries.
      var odtEntryCount = (length + Daq.MaxOdtEntrySize - 1) / Daq.MaxOdtEntrySize;


      if (consistency == Consistency.Odt || !useSplit)
      {
        // Without splitting, the whole element, multiplied by the packed-mode sample count, must
        // fit.
        if (odt.Remaining < length * fillPmElCount)
        {
          // ODT too small
          return false;
        }
      }
      else if (odt.Remaining < length)
      {
        // With splitting, only the part that fits into the remaining usable bytes counts; it must
        // be a whole number of granularity units and its entry count replaces the full one.
        var rem = odt.UsableRemainingBytesAG(xcpDaq.AddressGranularity);
        if (rem % xcpDaq.EntrySizeGranularity != 0)
        {
          return false;
        }
        odtEntryCount = (rem + Daq.MaxOdtEntrySize - 1) / Daq.MaxOdtEntrySize;
      }

      // The entries needed must not push the ODT past its MaxEntries.
      if (odt.EntriesCount + odtEntryCount > odt.MaxEntries)
      {
        return false;
      }

      return optimisationCriteria(odt, address, length);
    }

    public override List<Measurement> RearrangeElements()
    {
      // Predefined lists are not rearranged and report null instead of a list.
      if (Predefined)
      {
        return null;
      }
      return base.RearrangeElements();
    }

    internal static XcpDaqList Copy(XcpDaqList daqList)
    {
      var daqListCopy = new XcpDaqList();
      // Only properties are copied first; ODTs follow only for predefined lists.
      Copy(daqList, daqListCopy);
      return daqListCopy;
    }

    internal static void Copy(XcpDaqList source,
                              XcpDaqList target)
    {
      DaqList.Copy(source, target);
      // UseResume must be set before AutoStart, because the AutoStart setter throws when enabling
      // without UseResume.
      target.UseResume = source.UseResume;
      target.AutoStart = source.AutoStart;
      target.DisableIdentification = source.DisableIdentification;
      target.FixedEvent = source.FixedEvent;
      target.ListType = source.ListType;
      target.Predefined = source.Predefined;
      target.Priority = source.Priority;
      target.StimulationMode = source.StimulationMode;
      target.Timestamp = source.Timestamp;
      target.UserDefined = source.UserDefined;
      target.PackedModeSupported = source.PackedModeSupported;
      if (source.Transport != null)
      {
        target.Transport = source.Transport.Copy();
      }
      if (source.Source != null)
      {
        // The Source list is copied recursively rather than shared.
        target.Source = Copy(source.Source as XcpDaqList);
      }
      if (!source.Predefined)
      {
        return;
      }
      // Predefined ODTs replace whatever the target holds; Odt.Copy results that are null are
      // skipped.
      target.Odts.Clear();
      // copy ODTS
      foreach (Odt odt in source.Odts)
      {
        Odt odtCopy = Odt.Copy(odt);
        if (odtCopy != null)
        {
          target.Add(odtCopy);
        }
      }
    }

    internal override void Transfer(DaqList source)
    {
      var src = source as XcpDaqList;
      if (src == null)
      {
        throw ExceptionRaiser.Argument(System.Reflection.MethodBase.GetCurrentMethod(), 0);
      }
      base.Transfer(source);
      // The list's Source acts as the reference: AutoStart and DisableIdentification are always
      // taken, the remaining settings only where src differs from its Source.
      var tgt = src.Source as XcpDaqList;
      AutoStart = src.AutoStart;
      DisableIdentification = src.DisableIdentification;
      if (tgt.FixedEvent != src.FixedEvent)
      {
        FixedEvent = src.FixedEvent;
      }
      if (tgt.ListType != src.ListType)
      {
        ListType = src.ListType;
      }
      if (tgt.Predefined != src.Predefined)
      {
        Predefined = src.Predefined;
      }
      if (tgt.Priority != src.Priority)
      {
        Priority = src.Priority;
      }
      if (tgt.StimulationMode != src.StimulationMode)
      {
        StimulationMode = src.StimulationMode;
      }
    }

    private Boolean OptimisationDefault(Odt odt,
                                       UInt32 address,
                                       UInt32 length)
    {
      // address must be multiple of EntrySizeGranularity
      if (address % xcpDaq.EntrySizeGranularity != 0)
      {
        return false;
      }
      // length must be multiple of EntrySizeGranularity
      if (length % xcpDaq.EntrySizeGranularity != 0)
      {
        return false;
      }
      return true;
    }


    private Boolean OptimisationTwoByte(Odt odt,
                                       UInt32 address,
                                       UInt32 length)
    {
      // The two-, four- and eight-byte criteria add OptimisationParam with X set to 2, 4 or 8 on
      // top of the default granularity checks.
      if (!OptimisationDefault(odt, address, length))
      {
        return false;
      }
      return OptimisationParam(odt, address, length, 2);
    }

    private Boolean OptimisationFourByte(Odt odt,
                                        UInt32 address,
                                        UInt32 length)
    {
      if (!OptimisationDefault(odt, address, length))
      {
        return false;
      }
      return OptimisationParam(odt, address, length, 4);
    }

    private Boolean OptimisationEightByte(Odt odt,
                                         UInt32 address,
                                         UInt32 length)
    {
      if (!OptimisationDefault(odt, address, length))
      {
        return false;
      }
      return OptimisationParam(odt, address, length, 8);
    }


    private Boolean OptimisationAlignment(Odt odt,
                                         UInt32 address,
                                         UInt32 length)
    {
      if (!OptimisationDefault(odt, address, length))
      {
        return false;
      }
      // An element is accepted only if it is not longer than any entry already in the ODT, e.g.
      // with entries of 4 and 2 bytes a 2-byte element passes but a 4-byte one does not.
      foreach (OdtEntry entry in odt.Entries)
      {
        if (length > entry.Size)
        {
          return false;
        }
      }
      return true;
    }

    private Boolean OptimisationMaxEntrySize(Odt odt,
                                             UInt32 address,
                                             UInt32 length)
    {
      if (!OptimisationDefault(odt, address, length))
      {
        return false;
      }
      // length must be multiple of MAX_ODT_ENTRY_SIZE
      if (length % Daq.MaxOdtEntrySize != 0)
      {
        return false;
      }
      return true;
    }

    private Boolean OptimisationParam(Odt odt,
                                     UInt32 address,
                                     UInt32 length,
                                     Int32 optSize)
    {
      // ODT_ENTRY_SIZE_GRANULARITY < X
      if (xcpDaq.EntrySizeGranularity > optSize)
      {
        return false;
      }
      // address MOD X = 0
      if (address % optSize != 0)
      {
        return false;
      }
      // length MOD X MOD ODT_ENTRY_SIZE_GRANULARITY = 0
      if ((length % optSize) % xcpDaq.EntrySizeGranularity != 0)
      {
        return false;
      }
      return true;
    }

    private void UpdateName(UInt32 value)
    {
      // Built from the current Number, so callers must run this before changing Number.
      String daqNameDefault = String.Format(CultureInfo.InvariantCulture,
                                            DefaultDaqNameFormat,
                                            Number);
      if (String.IsNullOrEmpty(Name) || Name == daqNameDefault)
      {
        Name = String.Format(CultureInfo.InvariantCulture,
                             DefaultDaqNameFormat,
                             value);
      }
    }

    internal void SetDaq(DaqProcessor daq)
    {
      // The explicit cast throws InvalidCastException for a processor that is not an XcpDaq; null
      // passes through.
      xcpDaq = (XcpDaq)daq;
      base.Daq = daq;
      // _noFwOpts is reset on every call and set again only for the alignment optimisation.
      _noFwOpts = false;
      if (xcpDaq == null)
      {
        optimisationCriteria = OptimisationDefault;
        return;
      }
      switch (xcpDaq.Optimisation)
      {
        case OptimisationType.Alignment:
          optimisationCriteria = OptimisationAlignment;
          _noFwOpts = true;
          break;
        case OptimisationType.Default:
          optimisationCriteria = OptimisationDefault;
          break;
        case OptimisationType.MaxEntrySize:
          optimisationCriteria = OptimisationMaxEntrySize;
          break;
        case OptimisationType.Type16:
          optimisationCriteria = OptimisationTwoByte;
          break;
        case OptimisationType.Type32:
          optimisationCriteria = OptimisationFourByte;
          break;
        case OptimisationType.Type64:
          optimisationCriteria = OptimisationEightByte;
          break;
        // Unknown optimisation values fall back to the default granularity checks.
        default:
          optimisationCriteria = OptimisationDefault;
          break;
      }
    }
  }
}
