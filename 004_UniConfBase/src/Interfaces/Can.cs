using System;
using System.Reflection;

namespace DE.Velmerix.UniConf.Base.Interfaces
{
    /// <summary>
    /// CAN settings. Timing is kept either as BitRate plus SamplePoint, or as raw BTR0/BTR1 with a
    /// crystal frequency. Setting one side clears the other.
    /// </summary>
    public class Can : AbstractInterface
    {
        #region Constants

        /// <summary>
        /// Maximum BitRate.
        /// </summary>
        private const uint HighSpeedMaxBitRate = 2000000;
        private const uint CanFdMaxBitRate = 8000000;

        private const uint LowSpeedMaxBitRate = 125000;

        /// <summary>
        /// Default BitRate.
        /// </summary>
        private const uint HighSpeedDefaultBitRate = 500000;

        /// <summary>
        /// Default BitRate.
        /// </summary>
        private const uint LowSpeedDefaultBitRate = 125000;

        #endregion

        #region Fields

		private uint bitRate;

        private uint bitRate2;
		
		private byte btr0;

		private byte btr1;

		private uint crystalFrequency;
		
		private uint samplePoint;

        private uint samplePoint2;

        private uint secSamplePoint2;

		private CanTypeEnumeration type;
        private bool _fdMode;


		private uint sjw;
		
		#endregion
		
		#region Constructors
		
		public Can()
		{
		    // Written to the field directly. BitRate2 stays 0 until FdMode is switched on.
		    this.bitRate = HighSpeedDefaultBitRate;
			this.samplePoint = 66;
            // Goes through the setter, which clamps the value to 1..4.
            Sjw = 1;
            type = CanTypeEnumeration.HighSpeed;
            _fdMode = false;
        }
		
		#endregion
		
		#region Properties

        /// <summary>
        /// Deprecated: Gets or sets a value indicating if the CAN interface is active.
        /// </summary>
        public bool Active { get; set; }

		/// <summary>
		/// Gets or set the BitRate.
		/// </summary>
		/// <remarks>
		/// If the value is not null, you can't set BitTimingRegisters using SetBitTimingRegisters().
		/// </remarks>
		public virtual uint BitRate
		{
			get
			{
				return bitRate;
			}

            set
			{

                // The limit depends on the current type: 2000000 for HighSpeed and 125000 for
                // LowSpeed. Any other type value always throws.
                if ((value <= HighSpeedMaxBitRate && type == CanTypeEnumeration.HighSpeed) ||
                    (value <= LowSpeedMaxBitRate && type == CanTypeEnumeration.LowSpeed))
                {
                    // Clearing the crystal frequency makes BitTimingRegisters false, so BTR values
                    // set earlier are dropped.
                    crystalFrequency = 0;
                    btr0 = 0;
                    btr1 = 0;
                    bitRate = value;

                    // Keeps the data phase rate at least as high as the nominal rate while FD is
                    // on.
                    if (_fdMode && bitRate2 < bitRate)
                    {
                        BitRate2 = value;
                    }
                }
                else
				{
					throw new ArgumentException(Resources.ArgumentException, MethodInfo.GetCurrentMethod().Name);
				}
			}
		}

	    public virtual uint BitRate2
	    {
	        get
	        {
	            return bitRate2;
	        }

	        set
	        {
    	        // Only HighSpeed accepts a data phase rate. Values below BitRate are raised to it,
    	        // e.g. 250000 with a BitRate of 500000 stores 500000.
    	        if (value <= CanFdMaxBitRate && type == CanTypeEnumeration.HighSpeed)
    	        {
    	            bitRate2 = value < bitRate ? bitRate : value;
    	        }
    	        else
    	        {
    	            throw new ArgumentException(Resources.ArgumentException, MethodInfo.GetCurrentMethod().Name);
    	        }
            }
	    }

        /// <summary>
        /// Gets if the BitTimingRegisters are set via SetBitTimingRegisters(uint frequency, byte btr0, byte btr1).
        /// </summary>
        /// <remarks>
        /// If crystalFrequency > 0 then bitRate and samplePoint were calculated from btr0 and btr1 + frequency.
        /// </remarks>
        public virtual bool BitTimingRegisters
		{
			get
			{
				return crystalFrequency != 0;
			}
		}

		public virtual byte Btr0
		{
			get
			{
				return btr0;
			}
		}

		public virtual byte Btr1
		{
			get
			{
				return btr1;
			}
		}

		/// <summary>
		/// Gets or sets the CAN type.
		/// </summary>
		public virtual CanTypeEnumeration CanType
		{
			get
			{
				return type;
			}
			
			set
			{
                // Clamps the rate so it stays within the LowSpeed limit that the BitRate setter
                // enforces. Switching back to HighSpeed does not restore the old rate.
                if((value == CanTypeEnumeration.LowSpeed) && (this.bitRate > LowSpeedMaxBitRate))
                {
                    this.bitRate = LowSpeedMaxBitRate;
                }
				type = value;
			}
		}

		public virtual uint CrystalFrequency
		{
			get
			{
				return crystalFrequency;
			}
		}

		/// <summary>
		/// Gets or sets if ListenOnly.
		/// </summary>
		/// <value>If ListenOnly or not.</value>
		public virtual bool ListenOnly { get; set; }

	    /// <summary>
		/// Gets or sets the sample point in percent.
		/// The value must be between 0 and 100.
		/// </summary>
		/// <remarks>
		/// If the value is not null, you can't set BitTimingRegisters using SetBitTimingRegisters().
		/// </remarks>
		public virtual uint SamplePoint
		{
			get
			{
				return samplePoint;
			}
		
			set
			{
                // Values above 100 become 100.
                samplePoint = Math.Min(value, 100);
			}
		}

        /// <summary>
        /// gets or sets the samplepoint 2 from CAN FD section
        /// </summary>
        /// <remarks>
        /// if the value is not null, you can´t set the BitTimingRegisters using SetBitTimingRegisters();
        /// </remarks>
        public virtual uint SamplePoint2
        {
            get
            {
                return samplePoint2;
            }

            set
            {
                // Clamped to 255, not to 100 like SamplePoint.
                samplePoint2 = Math.Min(value, (uint)Byte.MaxValue);
            }
        }

        /// <summary>
        /// gets or sets the secondary samplepoint 2 from CAN FD section
        /// </summary>
        /// <remarks>
        /// if the value is not null, you can´t set the BitTimingRegisters using SetBitTimingRegisters();
        /// </remarks>
        public virtual uint SecSamplePoint2
        {
            get
            {
                return secSamplePoint2;
            }

            set
            {
                // Clamped to 511.
                secSamplePoint2 = Math.Min(value, 511);
            }
        }

        public bool TdcActive { get; set; }
        public bool IgnoreFdFlag { get; set; }

        /// <summary>
        /// Gets or sets the Synchronisation Jump Width (1 - 4).
        /// </summary>
        public uint Sjw
        {
            get
            {
                return sjw;
            }
        
            set
            {
                // Out of range values are clamped rather than rejected: 0 becomes 1 and 7 becomes
                // 4.
                if (value <1 )
                {
                    value = 1;
                }

                if (value > 4)
                {
                    value = 4;
                }

                sjw = value;
            }
        }

        /// <summary>
        /// Gets or sets if the TripleSampling is active for this CAN interface.
        /// </summary>
        public bool TripleSample { get; set; }

        public bool WakeUp { get; set; }
        public bool J1939Coexistence { get; set; }

        public bool FdMode
        {
            get
            {
                return _fdMode;
            }

            set
            {
                // Only a switch from false to true copies the nominal timing into the data phase
                // and sets the FD defaults. Setting true again keeps the current values. Fields
                // are written directly, so the setters' checks are skipped.
                if (value && !_fdMode)
                {
                    bitRate2 = bitRate;
                    samplePoint2 = samplePoint;
                    secSamplePoint2 = 50;
                    IsoConfFd = true;
                    // TDC starts on only for data rates of 500000 or more.
                    TdcActive = bitRate2 >= HighSpeedDefaultBitRate;
                    IgnoreFdFlag = true;
                }
                else if (!value && _fdMode)
                {
                    // SecSamplePoint2 and the FD flags keep their values when FD is switched off.
                    bitRate2 = 0;
                    samplePoint2 = 0;
                }

                _fdMode = value;
            }
        }

        public bool LocalEcho { get; set; }
        public bool RecvEFrames { get; set; } //access to error frames

        public bool IsoConfFd { get; set; }

		#endregion

		#region methods

        /// <summary>
        /// Calculates the BitRate.
        /// </summary>
        /// <param name="frequency">Frequency in Hz.</param>
        /// <param name="btr0">BTR0.</param>
        /// <param name="btr1">BTR1.</param>
        /// <returns>Calculated BitRate.</returns>
        /// <remarks>
        /// Taken from macro GET_BAUDRATE_FROM_XTAL() from canreg.h.
        /// </remarks>
        public static uint GetBitRate(uint frequency, byte btr0, byte btr1)
		{
			// Example: frequency 16000000, btr0 0x00 and btr1 0x1C give TSEG1 13, TSEG2 2 and SJW
			// 1, so the result is 32000000 / 4 / 16 = 500000.
			uint TSEG1 = (uint)((btr1 & 0x0F) + 1);
			uint TSEG2 = (uint)((btr1 >> 4) + 1);
			uint SJW = (uint)((btr0 & 0x3F) + 1);
		
			// Doubling only below int.MaxValue keeps the product within uint.
			if (frequency < int.MaxValue)
			{
				frequency *= 2;
			}
		
			return (frequency / 4) / (SJW * (1U + TSEG1 + TSEG2));
		}

        /// <summary>
        /// Calculates the SamplePoint.
        /// </summary>
        /// <param name="btr1">BTR1.</param>
        /// <returns>Calculated SamplePoint.</returns>
        /// <remarks>
        /// Taken from macro GET_SAMPLE_FROM_BTR1 from canreg.h
        /// </remarks>
        public static uint GetSamplePoint(byte btr1)
		{
			uint TSEG1 = (uint)((btr1 & 0x0F) + 1);
			uint TSEG2 = (uint)((btr1 >> 4) + 1);
			
			// Integer division truncates: btr1 0x1C gives 1400 / 16 = 87.
			return 100 * (1U + TSEG1) / (1U + TSEG1 + TSEG2);
		}

        /// <summary>
        /// Calculates the SynchronisationJumpWidth.
        /// </summary>
        /// <param name="btr0">BTR0.</param>
        /// <returns>SynchronisationJumpWidth.</returns>
        public static uint GetSynchronisationJumpWidth(byte btr0)
        {
            // Uses the top two bits of btr0, so the result is always in 1..4.
            return (uint)(((btr0 >> 6) & 0x03) + 1);
        }

        /// <summary>
        /// Sets BitTimingRegisters.
        /// </summary>
        /// <param name="frequency">Frequency in Hz.</param>
        /// <param name="btr0">BTR0.</param>
        /// <param name="btr1">BTR1.</param>
        /// <remarks>
        /// Sets bitRate = 0; and samplePoint = 0;
        /// </remarks>
        public void SetBitTimingRegisters(uint frequency, byte btr0, byte btr1)
		{
			// Zeroing both marks the timing as register based. A later BitRate assignment clears
			// the registers again.
			this.bitRate = 0; 
			this.samplePoint = 0;
			
			// With a frequency of 0, BitTimingRegisters stays false even though the registers are
			// stored.
			this.crystalFrequency = frequency;
			this.btr0 = btr0;
			this.btr1 = btr1;
		}
   
        #endregion
	}
}
