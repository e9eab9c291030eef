/*
 * Holds the DAQ processor settings together with its rasters and DAQ lists; DaqLists read
 * AddressExtension, AddressGranularity and MaxOdtEntrySize from it while packing Odts. Add rejects
 * null and duplicates, and Copy duplicates only the scalar settings. Transfer merges another
 * processor into this one, copying settings that differ from their Source and matching rasters and
 * lists by Number.
 */
using System;
using System.Collections.Generic;
using DE.Velmerix.UniConf.Base.Basics.Exceptions;

namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam
{
	public abstract class DaqProcessor
	{
		/// <summary>
		/// Default cap on bytes per Odt entry, applied by DaqList.AddElementToOdt through
		/// MaxOdtEntrySize.
		/// </summary>
		public const byte MaxOdtEntrySizeAbs = 4;

		public const byte DefaultAddressGranularity = 1;

		protected DaqProcessor()
		{
			Rasters = new List<Raster>();
			DaqLists = new List<DaqList>();
			MaxOdtEntrySize = MaxOdtEntrySizeAbs;
		}

		#region properties

		public AddressExtensionType AddressExtension { get; set; }

		public virtual byte AddressGranularity => DefaultAddressGranularity;

		public bool Alternating { get; set; }

		public IList<DaqList> DaqLists { get; internal set; }

		public byte MaxOdtEntrySize { get; set; }

		public IList<Raster> Rasters { get; internal set; }

		public bool ResumeSupported { get; set; }

		public DaqProcessor Source { get; internal set; }

		public bool StoreSupported { get; set; }

		#endregion properties

		#region methods
		
		/// <summary>
		/// Fügt eine Datenmesslist hinzu.
		/// </summary>
		/// <param name="daqList">Liste die hinzugefügt werden soll</param>
		public void Add(DaqList daqList)
		{
			if (daqList == null)
			{
				throw ExceptionRaiser.ArgumentNull(System.Reflection.MethodBase.GetCurrentMethod());
			}
			// The same instance added twice is caught by Contains and raises an argument
			// exception.
			if (DaqLists.Contains(daqList))
			{
				throw ExceptionRaiser.Argument(System.Reflection.MethodBase.GetCurrentMethod());
			}

			DaqLists.Add(daqList);
		}
		
		/// <summary>
		/// Fügt einen Messraster hinzu.
		/// </summary>
		/// <param name="raster">Liste die hinzugefügt werden soll</param>
		public void Add(Raster raster)
		{
			if (raster == null)
			{
				throw ExceptionRaiser.ArgumentNull(System.Reflection.MethodBase.GetCurrentMethod());
			}
			if (Rasters.Contains(raster))
			{
				throw ExceptionRaiser.Argument(System.Reflection.MethodBase.GetCurrentMethod());
			}

			Rasters.Add(raster);
		}

		public bool Remove(DaqList daqList)
		{
			if (daqList == null)
			{
				throw ExceptionRaiser.ArgumentNull(System.Reflection.MethodBase.GetCurrentMethod());
			}

			// Returns false when the list is not present; null throws instead.
			return DaqLists.Remove(daqList);
		}

		public bool Remove(Raster raster)
		{
			if (raster == null)
			{
				throw ExceptionRaiser.ArgumentNull(System.Reflection.MethodBase.GetCurrentMethod());
			}

			return Rasters.Remove(raster);
		}

		/// <summary>
		/// Rasters and DaqLists of target are left untouched.
		/// </summary>
		internal static void Copy(DaqProcessor source, DaqProcessor target)
		{
			target.AddressExtension = source.AddressExtension;
			target.Alternating = source.Alternating;
			target.MaxOdtEntrySize = source.MaxOdtEntrySize;
			target.ResumeSupported = source.ResumeSupported;
			target.StoreSupported = source.StoreSupported;
		}

		internal abstract DaqProcessor Copy();

		internal virtual void Transfer(DaqProcessor daq)
		{
			// daq.Source must be set, and a setting is taken over only when daq changed it
			// relative to its Source.
			if (daq.Source.AddressExtension != daq.AddressExtension)
			{
				AddressExtension = daq.AddressExtension;
			}
			if (daq.Source.Alternating != daq.Alternating)
			{
				Alternating = daq.Alternating;
			}
			if (daq.Source.MaxOdtEntrySize != daq.MaxOdtEntrySize)
			{
				MaxOdtEntrySize = daq.MaxOdtEntrySize;
			}
			if (daq.Source.ResumeSupported != daq.ResumeSupported)
			{
				ResumeSupported = daq.ResumeSupported;
			}
			if (daq.Source.StoreSupported != daq.StoreSupported)
			{
				StoreSupported = daq.StoreSupported;
			}

			// Rasters are merged before the lists, so a DaqList.Transfer looking up ActiveRaster
			// in this processor's Rasters already finds the user-defined rasters added here.
			foreach (Raster raster in daq.Rasters)
			{
				// User-defined rasters are added as the same instances; others update the raster
				// with the same Number and are ignored when none exists.
				if (raster.UserDefined)
				{
					Rasters.Add(raster);
					continue;
				}
				
				foreach (Raster target in Rasters)
				{
					if (target.Number != raster.Number) continue;
					target.Transfer(raster);
					break;
				}
			}

			foreach (DaqList source in daq.DaqLists)
			{
				// User-defined lists are skipped; others are matched by Number and take over
				// changed values.
				if (source.UserDefined) continue;
				foreach (DaqList target in DaqLists)
				{
					if (target.Number != source.Number) continue;
					target.Transfer(source);
					break;
				}
			}
		}

		#endregion methods
	}
}
