/*
 * Checks a configuration's interfaces for a logger derived from SslLogger that has four high-speed
 * CAN slots, then stores the CANs and the modem. The Configuration setter calls CheckInterfaces.
 * Each active CAN is placed by CheckCan, and each digital I/O entry must pass CheckDigitalOut. Any
 * failure throws ArgumentException before the base configuration is set.
 */
using System;
using System.Collections.ObjectModel;
using System.Reflection;
using DE.Velmerix.UniConf.Base.Basics.Exceptions;
using DE.Velmerix.UniConf.Base.Interfaces;

namespace DE.Velmerix.UniConf.Base.Model.DataLogger
{
	public class UniCan2Ssl4 : SslLogger
	{
		private static uint canMaxNumber = 4;

		private Can can1;
		private Can can2;
		private Can can3;
		private Can can4;
		private Modem modem;

		public UniCan2Ssl4()
		{
			// The format version is set to 1.1 when the logger is constructed.
			FormatVersion.Major = 1;
			FormatVersion.Minor = 1;
		}

		public Can Can1
		{
			get
			{
				return can1;
			}
		}

		public Can Can2
		{
			get
			{
				return can2;
			}
		}

		public Can Can3
		{
			get
			{
				return can3;
			}
		}

		public Can Can4
		{
			get
			{
				return can4;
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

			// Number 0 fills the first free slot from 1 to 4, and numbers 1 to 4 need a high-speed
			// CAN; any other number and any low-speed CAN are rejected. For example, CANs numbered
			// 0, 0 and 2 are placed in slots 1, 2 and 2, so the last one replaces the second.
			if (0 == number)
			{
				if (CanTypeEnumeration.HighSpeed == can.CanType)
				{
					if (canSet[0] == null)
					{
						number = 1;
						found = true;
					}
					else if (canSet[1] == null)
					{
						number = 2;
						found = true;
					}
					else if (canSet[2] == null)
					{
						number = 3;
						found = true;
					}
					else if (canSet[3] == null)
					{
						number = 4;
						found = true;
					}
				}
			}
			else if (1 <= number && 4 >= number)
			{
				found = CanTypeEnumeration.HighSpeed == can.CanType;
			}
			else
			{
				found = false;
			}

			if (found)
			{
				// Slot n is stored at index n-1.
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
					// The last modem in the list is the one kept.
					modem = modem2;
					continue;
				}

				if (li.HWInterface as DigitalIO != null)
				{
					// Digital I/O is accepted only if CheckDigitalOut approves it; otherwise
					// ClearAssociations runs again before the list is rejected.
					if (CheckDigitalOut(li))
					{
						continue;
					}
					ClearAssociations();
					return false;
				}

				// There is no Ethernet branch here, so an Ethernet interface rejects the list like
				// any other unhandled type.
				return false;
			}

			can1 = canSet[0];
			can2 = canSet[1];
			can3 = canSet[2];
			can4 = canSet[3];
			this.modem = modem;
			return true;
		}
	}
}
