using System;
using System.Reflection;
using System.Collections.ObjectModel;
using DE.Velmerix.UniConf.Base.Interfaces;

namespace DE.Velmerix.UniConf.Base.Model.DataLogger
{

  /// <summary>
  /// Logger with up to four CAN buses. Slots 1 and 2 accept only HighSpeed and slots 3 and 4 only
  /// LowSpeed; Can1 to Can4 are null for unused slots.
  /// </summary>
  public class UniCan2Logger : VelmerixLogger
  {
    #region Member variables
    DE.Velmerix.UniConf.Base.Interfaces.Can can1;
    DE.Velmerix.UniConf.Base.Interfaces.Can can2;
    DE.Velmerix.UniConf.Base.Interfaces.Can can3;
    DE.Velmerix.UniConf.Base.Interfaces.Can can4;
    #endregion


    #region #Properties
    /// <summary>
    /// CAN Bus 1 (HighSpeed or LowSpeed).
    /// </summary>
    public DE.Velmerix.UniConf.Base.Interfaces.Can Can1
    {
      get { return can1; }
    }
    /// <summary>
    /// CAN Bus 2 (HighSpeed or LowSpeed).
    /// </summary>
    public DE.Velmerix.UniConf.Base.Interfaces.Can Can2
    {
      get { return can2; }
    }
    /// <summary>
    /// CAN Bus 3 (LowSpeed).
    /// </summary>
    public DE.Velmerix.UniConf.Base.Interfaces.Can Can3
    {
      get { return can3; }
    }
    /// <summary>
    /// CAN Bus 4 (LowSpeed).
    /// </summary>
    public DE.Velmerix.UniConf.Base.Interfaces.Can Can4
    {
      get { return can4; }
    }

    /// <summary>
    /// Sets the recording configuration for this logger.
    /// </summary>
    public override RecordingConfiguration Configuration
    {
      set
      {
        // A null configuration skips validation and goes straight to the base setter.
        if (value != null)
        {
          Collection<LoggerInterface> ifaces = value.Interfaces;
          if (!CheckInterfaces(ifaces))
          {
            // Inside this setter GetCurrentMethod yields set_Configuration, which becomes the
            // exception's parameter name.
            MethodBase mbase = MethodBase.GetCurrentMethod();
            throw new ArgumentException(Resources.ArgumentExceptionValue, mbase.Name);
          }
        }
        // A rejected configuration never gets here, although CheckInterfaces has already cleared
        // the associations.
        base.Configuration = value;
      }
    }

    #endregion #Properties
    
    /// <summary>
    /// Max. number of CAN interfaces at UniCanLogger
    /// </summary>
    private static uint canMaxNumber = 4;

    /// <summary>
    /// Validate a CAN HW interface. The assignment of the CAN interface
    /// in the recording configuration is checked for correct CAN protocol
    /// type and associated logger interface number.
    /// </summary>
    /// <param name="can">Can interface to validate.</param>
    /// <param name="number">Interface number of CAN interface.</param>
    /// <returns>Result of validation.</returns>
    static bool CheckCan(DE.Velmerix.UniConf.Base.Interfaces.Can can, DE.Velmerix.UniConf.Base.Interfaces.Can[] canSet, uint number)
    {
      bool rc = false;

      switch (number)
      {
        // Number 0 picks the first free slot of the matching type. For example, two HighSpeed
        // buses with number 0 get slots 1 and 2, and a third one is rejected. Any other CAN type
        // fails.
        case 0:
          // Alternatives for logger interface numbers of CAN interfaces
          if (can.CanType == CanTypeEnumeration.HighSpeed)
          {
            if (canSet[0] == null)
            {
              number = 1;
              rc = true;
            }
            else if (canSet[1] == null)
            {
              number = 2;
              rc = true;
            }
            else
            {
              rc = false;
            }
          }
          else if (can.CanType == CanTypeEnumeration.LowSpeed)
          {
            if (canSet[2] == null)
            {
              number = 3;
              rc = true;
            }
            else if (canSet[3] == null)
            {
              number = 4;
              rc = true;
            }
            else
            {
              rc = false;
            }
          }
          break;
        // Explicit numbers 1 to 4 only check the bus type against the slot.
        case 1:
        case 2:
          rc = can.CanType == CanTypeEnumeration.HighSpeed;
          break;
        case 3:
        case 4:
          rc = can.CanType == CanTypeEnumeration.LowSpeed;
          break;
        default:
          rc = false;
          break;
      }
      if (rc)
      {
        // rc is true only with number in 1 to 4, so number - 1 cannot wrap below zero.
        canSet[number - 1] = can;
      }
      return rc;
    }

    /// <summary>
    /// Validate all interfaces within the given collection.
    /// </summary>
    /// <param name="ifaces">Collection of interfaces.</param>
    /// <returns>Result of validation.</returns>
    bool CheckInterfaces(Collection<LoggerInterface> ifaces)
    {
      // CheckCan indexes canSet 0 to 3 directly, so canMaxNumber must stay at least 4.
      DE.Velmerix.UniConf.Base.Interfaces.Can[] canSet = new DE.Velmerix.UniConf.Base.Interfaces.Can[canMaxNumber];

      // clear all associated logger HW interfaces first
      ClearAssociations();

      // Order matters: an auto-numbered CAN takes whichever slot is still free when it is reached.
      // Inactive CAN interfaces are skipped.
      foreach (LoggerInterface lIface in ifaces)
      {
        DE.Velmerix.UniConf.Base.Interfaces.Can canIface = lIface.HWInterface as DE.Velmerix.UniConf.Base.Interfaces.Can;
        if (canIface != null)
        {
          // check all configured and active CAN interfaces
          if (canIface.Active)
          {
            System.Diagnostics.Debug.Print("found Can interface {0}, number = {1}, type = {2}", canIface.Name, lIface.InterfaceNumber, canIface.CanType);
            // One active CAN with an unusable number, or with no free slot left, rejects the whole
            // collection.
            if (!CheckCan(canIface, canSet, lIface.InterfaceNumber))
            {
              // no correct logger interface number in recording configuration?
              return false;
            }
          }
        }
        else if (lIface.HWInterface is DE.Velmerix.UniConf.Base.Interfaces.DigitalIO)
        {
          // ignore digital IOs
        }
        else if (lIface.HWInterface is DE.Velmerix.UniConf.Base.Interfaces.Ethernet)
        {
          DE.Velmerix.UniConf.Base.Interfaces.Ethernet eth = lIface.HWInterface as DE.Velmerix.UniConf.Base.Interfaces.Ethernet;
          // check only active (but currently not disabled) interfaces
          if (eth.Active)
          {
            // Any active Ethernet interface rejects the collection; inactive ones are ignored.
            return false;
          }
        }
        else
        {
          // Whatever other interface is in
          return false;
        }
      }
      // set matching CAN interfaces
      can1 = canSet[0];
      // The fields are written only after every interface has passed, so a rejection leaves the
      // previous Can1 to Can4 in place.
      can2 = canSet[1];
      can3 = canSet[2];
      can4 = canSet[3];
      return true;
    }
  }
}
