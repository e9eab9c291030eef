/*
 * Checks a configuration's interfaces for a logger that has one high-speed CAN in slot 1 and one
 * low-speed CAN in slot 3, then stores them together with the modem. The Configuration setter
 * calls CheckInterfaces, which sends each active CAN through CheckCan into a four-entry scratch
 * array. Any failing entry throws ArgumentException before the base configuration is set.
 */
using System;
using System.Collections.ObjectModel;
using System.Reflection;
using DE.Velmerix.UniConf.Base.Basics.Exceptions;
using DE.Velmerix.UniConf.Base.Interfaces;

namespace DE.Velmerix.UniConf.Base.Model.DataLogger
{
	public class UniCan2LoggerS : VelmerixLogger
	{
		private static uint canMaxNumber = 4;

		private Can can1;
		private Can can3;
		private Modem modem;

		public UniCan2LoggerS()
		{
		}

		public Can Can1
		{
			get
			{
				return can1;
			}
		}

		public Can Can3
		{
			get
			{
				return can3;
			}
		}

		public Modem ModemSettings
		{
			get
			{
				return modem;
			}
		}

		public override RecordingConfiguration Configuration
		{
			set
			{
				if (value != null)
				{
					Collection<LoggerInterface> ifaces = value.Interfaces;
					if (!CheckInterfaces(ifaces))
					{
						MethodBase mb = MethodInfo.GetCurrentMethod();
						throw new ArgumentException(Resources.ArgumentExceptionValue, mb.Name);
					}
				}
				base.Configuration = value;
			}
		}

		private static bool CheckModem(Modem modem)
		{
			return (null != modem);
		}

		private static bool CheckCan(Can can, Can[] canSet, uint number)
		{
			bool found = false;

			// Number 0 puts the CAN into the single slot for its type if that slot is still free,
			// so a second unnumbered high-speed CAN fails the list. Numbers 2, 4 and above are
			// rejected.
			switch (number)
			{
				case 0:
					if (CanTypeEnumeration.HighSpeed == can.CanType)
					{
						if (canSet[0] == null)
						{
							number = 1;
							found = true;
						}
					}
					else if (CanTypeEnumeration.LowSpeed == can.CanType)
					{
						if (canSet[2] == null)
						{
							number = 3;
							found = true;
						}
					}
					break;
				case 1:
					found = CanTypeEnumeration.HighSpeed == can.CanType;
					break;
				case 3:
					found = CanTypeEnumeration.LowSpeed == can.CanType;
					break;
				default:
					found = false;
					break;
			}

			if (found)
			{
				// Slot n is stored at index n-1, and an explicit number replaces an earlier entry
				// in that slot.
				canSet[number - 1] = can;
			}

			return found;
		}

		private bool CheckInterfaces(Collection<LoggerInterface> ifaces)
		{
			Can[] canSet = new Can[canMaxNumber];
			ClearAssociations();

			Modem modem = null;

			foreach (LoggerInterface li in ifaces)
			{
				Can can = li.HWInterface as Can;
				if (can != null)
				{
					if (can.Active)
					{
						if (!CheckCan(can, canSet, li.InterfaceNumber))
						{
							return false;
						}
					}
					continue;
				}

				Modem modem2 = li.HWInterface as Modem;
				if (modem2 != null)
				{
					if (!CheckModem(modem2) && (modem == null))
					{
						return false;
					}
					modem = modem2;
					continue;
				}

				if (li.HWInterface as DigitalIO != null)
				{
					continue;
				}

				// There is no Ethernet branch here, so any Ethernet interface, active or not,
				// rejects the list like any other unhandled type.
				return false;
			}

			// Indices 1 and 3 are never filled, so only these two slots are copied out.
			can1 = canSet[0];
			can3 = canSet[2];
			this.modem = modem;
			return true;
		}
	}
}
