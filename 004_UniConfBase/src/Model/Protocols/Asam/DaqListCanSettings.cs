/*
 * Holds the CAN identifier settings of a DAQ list's transport, validates identifiers on
 * assignment, and deep-copies itself together with its Source chain.
 */
using System;
using DE.Velmerix.UniConf.Base.Basics.Exceptions;

namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam
{
	public class DaqListCanSettings : DaqListTransport
	{
		private uint canId;
		
		public DaqListCanSettings()
		{ }
		
		#region properties

		public uint CanId
		{
			get { return canId; }
			set
			{
				// Bit 29 is ignored for the check; the rest must be at most 0x7FF or lie in
				// 0x80000000..0x9FFFFFFF. Example: 0x123 and 0x80001234 pass and 0x800 throws; the
				// stored value keeps bit 29.
				var flags = value & 0xDFFFFFFF;
				if ((flags > 0x000007FF && flags < 0x80000000) || (flags > 0x9FFFFFFF))
				{
					var method = System.Reflection.MethodBase.GetCurrentMethod();
					throw new ArgumentException(Resources.ArgumentExceptionValue, method.Name);
				}
				canId = value;
			}
		}
		public bool DefaultCanId { get; set; }

		public bool VariableCanId { get; set; }

		#endregion properties

		#region methods
		
		internal static DaqListTransport Copy(DaqListCanSettings settings)
		{
			var target = new DaqListCanSettings();
			Copy(settings, target);
			return target;
		}

		internal override DaqListTransport Copy()
		{
			return Copy(this);
		}

		private static void Copy(DaqListCanSettings source, DaqListCanSettings target)
		{
			DaqListTransport.Copy(source, target);
			
			target.CanId = source.CanId;
			target.DefaultCanId = source.DefaultCanId;
			target.VariableCanId = source.VariableCanId;
			
			if (source.Source != null)
			{
				// A Source of another transport type arrives as null and makes the base Copy
				// throw.
				target.Source = Copy(source.Source as DaqListCanSettings);
			}
		}

		#endregion methods
	}
}
