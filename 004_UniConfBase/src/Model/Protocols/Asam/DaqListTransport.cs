/*
 * Base for a DAQ list's transport settings; Source links the settings an instance was derived
 * from, and each transport type implements Copy.
 */
using DE.Velmerix.UniConf.Base.Basics.Exceptions;

namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam
{
	public abstract class DaqListTransport
	{
		public DaqListTransport Source { get; internal set; }

		#region methods

		/// <summary>
		/// Only checks that both arguments are non-null; subclasses copy their own fields after
		/// calling it.
		/// </summary>
		internal static void Copy(DaqListTransport source, DaqListTransport target)
		{
			if (source == null)
			{
				throw ExceptionRaiser.ArgumentNull(System.Reflection.MethodBase.GetCurrentMethod());
			}
			if (target == null)
			{
				throw ExceptionRaiser.ArgumentNull(System.Reflection.MethodBase.GetCurrentMethod(), 1);
			}
		}

		internal abstract DaqListTransport Copy();

		#endregion methods
	}
}
