/*
 * Holds the settings of a CAN transport layer: the classic bit timing and identifiers, plus a CAN
 * FD group. In both groups a null value means "not set". The static Copy creates a new layer, and
 * the private Copy fills it: base fields first, then classic values only where set, then every CAN
 * FD value as it is. Transfer merges only the values that another layer changed. A value from o is
 * taken only when it is set and differs from o.Source. If Source is not a CanLayer, the baseline
 * is an empty layer, so every value in o that is set is taken.
 */
using System;
using System.Reflection;
using DE.Velmerix.UniConf.Base.Basics.Exceptions;

namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam
{
	public class CanLayer : TransportLayer
	{
		public CanLayer()
		{
		}

		public uint? Baudrate { get; set; }

		public byte? BtlCycles { get; set; }

		public uint? MasterId { get; set; }

		public byte? SamplePoint { get; set; }

		public byte? SampleRate { get; set; }

		public byte? Sjw { get; set; }

		public uint? SlaveId { get; set; }

		public byte? SyncEdge { get; set; }

        #region CANFD

        /// <summary>
        /// HasCanFd and CFD_Brs are plain booleans with no unset state, so Transfer compares them
        /// directly with the baseline.
        /// </summary>
        public Boolean HasCanFd { get; set; }

        public Boolean CFD_Brs { get; set; }

        public uint? CFD_MaxDlc { get; set; }

        public uint? CFD_Baudrate { get; set; }

        public byte? CFD_SamplePoint { get; set; }

        public uint? CFD_SecondarySamplePoint { get; set; }

        public byte? CFD_BtlCycles { get; set; }

        public byte? CFD_Sjw { get; set; }

        public uint? CFD_SyncEdge { get; set; }

        public bool? CFD_MaxDlcRequired { get; set; }

        public bool? CFD_TdcOn { get; set; }

        #endregion

        /// <summary>
        /// Creates a fresh CanLayer and fills it through the private Copy overload; the result is
        /// typed as TransportLayer to match the virtual Copy.
        /// </summary>
        internal static TransportLayer Copy(CanLayer can)
		{
			var result = new CanLayer();
			CanLayer.Copy(can, result);
			return result;
		}

		internal override TransportLayer Copy()
		{
			return CanLayer.Copy(this);
		}

		/// <summary>
		/// Throws when given any layer type other than CanLayer, so a layer of a different
		/// transport is never merged into this one.
		/// </summary>
		internal override void Transfer(TransportLayer transport)
		{
			var o = transport as CanLayer;
			if (o == null)
			{
				throw ExceptionRaiser.Argument(MethodBase.GetCurrentMethod(), Resources.BadProtocolLayerType);
			}

			// Example: if o.Baudrate is 500000 and o.Source.Baudrate is also 500000, this keeps
			// its own Baudrate. If o.Baudrate is 250000, this takes 250000. With no CanLayer
			// source, every non-null value of o is copied.
			var source = (o.Source as CanLayer) ?? new CanLayer();

			if (o.Baudrate != null && (source.Baudrate == null || source.Baudrate.Value != o.Baudrate.Value))
				this.Baudrate = o.Baudrate.Value;

			if (o.BtlCycles != null && (source.BtlCycles == null || source.BtlCycles.Value != o.BtlCycles.Value))
				this.BtlCycles = o.BtlCycles.Value;

			if (o.MasterId != null && (source.MasterId == null || source.MasterId.Value != o.MasterId.Value))
				this.MasterId = o.MasterId.Value;

			if (o.SamplePoint != null && (source.SamplePoint == null || source.SamplePoint.Value != o.SamplePoint.Value))
				this.SamplePoint = o.SamplePoint.Value;

			if (o.SampleRate != null && (source.SampleRate == null || source.SampleRate.Value != o.SampleRate.Value))
				this.SampleRate = o.SampleRate.Value;

			if (o.Sjw != null && (source.Sjw == null || source.Sjw.Value != o.Sjw.Value))
				this.Sjw = o.Sjw.Value;

			if (o.SlaveId != null && (source.SlaveId == null || source.SlaveId.Value != o.SlaveId.Value))
				this.SlaveId = o.SlaveId.Value;

			if (o.SyncEdge != null && (source.SyncEdge == null || source.SyncEdge.Value != o.SyncEdge.Value))
				this.SyncEdge = o.SyncEdge.Value;

			// Against the empty baseline, whose booleans are false, only a true HasCanFd or
			// CFD_Brs is carried over; a false value never resets this layer.
			if (source.HasCanFd != o.HasCanFd) this.HasCanFd = o.HasCanFd;
			if (source.CFD_Brs != o.CFD_Brs) this.CFD_Brs = o.CFD_Brs;

			if (o.CFD_MaxDlc != null && (source.CFD_MaxDlc == null || source.CFD_MaxDlc.Value != o.CFD_MaxDlc.Value))
				this.CFD_MaxDlc = o.CFD_MaxDlc.Value;
			if (o.CFD_Baudrate != null && (source.CFD_Baudrate == null || source.CFD_Baudrate.Value != o.CFD_Baudrate.Value))
				this.CFD_Baudrate = o.CFD_Baudrate.Value;
			if (o.CFD_SamplePoint != null && (source.CFD_SamplePoint == null || source.CFD_SamplePoint.Value != o.CFD_SamplePoint.Value))
				this.CFD_SamplePoint = o.CFD_SamplePoint.Value;
			if (o.CFD_SecondarySamplePoint != null && (source.CFD_SecondarySamplePoint == null || source.CFD_SecondarySamplePoint.Value != o.CFD_SecondarySamplePoint.Value))
				this.CFD_SecondarySamplePoint = o.CFD_SecondarySamplePoint.Value;
			if (o.CFD_BtlCycles != null && (source.CFD_BtlCycles == null || source.CFD_BtlCycles.Value != o.CFD_BtlCycles.Value))
				this.CFD_BtlCycles = o.CFD_BtlCycles.Value;
			if (o.CFD_Sjw != null && (source.CFD_Sjw == null || source.CFD_Sjw.Value != o.CFD_Sjw.Value))
				this.CFD_Sjw = o.CFD_Sjw.Value;
			if (o.CFD_SyncEdge != null && (source.CFD_SyncEdge == null || source.CFD_SyncEdge.Value != o.CFD_SyncEdge.Value))
				this.CFD_SyncEdge = o.CFD_SyncEdge.Value;
			if (o.CFD_MaxDlcRequired != null && (source.CFD_MaxDlcRequired == null || source.CFD_MaxDlcRequired.Value != o.CFD_MaxDlcRequired.Value))
				this.CFD_MaxDlcRequired = o.CFD_MaxDlcRequired.Value;
			if (o.CFD_TdcOn != null && (source.CFD_TdcOn == null || source.CFD_TdcOn.Value != o.CFD_TdcOn.Value))
				this.CFD_TdcOn = o.CFD_TdcOn.Value;

		}

		private static void Copy(CanLayer source, CanLayer target)
		{
			// Base TransportLayer fields are copied first, then the CAN values are layered on top.
			TransportLayer.Copy(source, target);

			// Classic values that are null are skipped, so the target keeps whatever it already
			// has instead of being set to null.
			if (source.Baudrate != null)
				target.Baudrate = source.Baudrate.Value;

			if (source.BtlCycles != null)
				target.BtlCycles = source.BtlCycles.Value;

			if (source.MasterId != null)
				target.MasterId = source.MasterId.Value;

			if (source.SamplePoint != null)
				target.SamplePoint = source.SamplePoint.Value;

			if (source.SampleRate != null)
				target.SampleRate = source.SampleRate.Value;

			if (source.Sjw != null)
				target.Sjw = source.Sjw.Value;

			if (source.SlaveId != null)
				target.SlaveId = source.SlaveId.Value;

			if (source.SyncEdge != null)
				target.SyncEdge = source.SyncEdge.Value;

			// The CAN FD values are assigned directly, so a null in source is copied as null.
			target.HasCanFd = source.HasCanFd;
			target.CFD_Brs = source.CFD_Brs;
			target.CFD_MaxDlc = source.CFD_MaxDlc;
			target.CFD_Baudrate = source.CFD_Baudrate;
			target.CFD_SamplePoint = source.CFD_SamplePoint;
			target.CFD_SecondarySamplePoint = source.CFD_SecondarySamplePoint;
			target.CFD_BtlCycles = source.CFD_BtlCycles;
			target.CFD_Sjw = source.CFD_Sjw;
			target.CFD_SyncEdge = source.CFD_SyncEdge;
			target.CFD_MaxDlcRequired = source.CFD_MaxDlcRequired;
			target.CFD_TdcOn = source.CFD_TdcOn;
		}
	}
}
