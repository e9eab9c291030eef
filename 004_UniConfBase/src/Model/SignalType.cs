using System;
using System.Reflection;
using DE.Velmerix.UniConf.Base.Basics;

namespace DE.Velmerix.UniConf.Base.Model
{
    /// <summary>
	/// Describes types of signals.
	/// </summary>
	public class SignalType
	{
		/// <summary>
		/// Exponentiation by squaring, wrapping modulo 2^64 on overflow. Power(2, 5) multiplies in
		/// x = 2 and x = 16 to give 32.
		/// </summary>
		private static ulong Power(ulong x, ulong y)
		{
			ulong result = 1;

			while (y != 0)
			{
				// check for set bit
				if ((y & 1) == 1)
				{
					result *= x;
				}
				x *= x;
				y >>= 1; // look at next bit of (unsignedly) y
			}

			return result;
		}

		private SignalBaseType baseType;
		private uint dataSize;

		private byte[] min;
		private byte[] max;

		/// <summary>
		/// Initializes a new instance of the <see cref="SignalType"/> class.
		/// </summary>
		public SignalType()
		{
			// The default is a signed 32-bit type with the Int32 range in 4 bytes.
			this.min = BitConverter.GetBytes(Int32.MinValue);
			this.max = BitConverter.GetBytes(Int32.MaxValue);
			this.dataSize = (uint)(this.min.Length * 8);
			this.baseType = SignalBaseType.Signed;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SignalType"/> class.
		/// </summary>
		/// <param name="type">The type.</param>
		public SignalType(SignalBaseType type)
		{
			// dataSize is still 0 here, so the setter skips CalculateRange until the size is set
			// below.
			this.BaseType = type;
			this.dataSize = 64;
			this.CalculateRange();
		}

		/// <summary>
		/// Gets or sets the type of the base.
		/// </summary>
		/// <value>The type of the base.</value>
		public SignalBaseType BaseType
		{
			get { return this.baseType; }

			set
			{
				this.baseType = value;

				// Otherwise CalculateRange() will be called while deserialising
				if (this.dataSize != 0)
				{
					this.CalculateRange();
				}
			}
		}

		/// <summary>
		/// Gets or sets the size of the data.
		/// </summary>
		/// <value>The size of the data.</value>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <para>A datasize of zero is not allowed.</para>
		/// </exception>
		public uint DataSize
		{
			get { return this.dataSize; }
			set
			{
				if (value == 0)
				{
					throw new ArgumentOutOfRangeException(MethodBase.GetCurrentMethod().Name, Resources.ArgumentExceptionValue);
				}

				// calculate min and max
				this.dataSize = value;
				// Float, Double and unlisted base types override the size again, so setting 16 on
				// a Float reads back 32.
				this.CalculateRange();
			}
		}

		/// <summary>
		/// Calculates the type of the value.
		/// </summary>
		/// <param name="function">The function.</param>
		/// <returns>The calculated value type</returns>
		public VelmerixValueType CalculateValueType(IFunction function)
		{
			BaseType baseType;
            object vMin, vMax;
            
            // backup
			byte[] minBackup = new byte[8];
			byte[] maxBackup = new byte[8];
			this.CopyBytesBack(minBackup, maxBackup);

			switch (this.baseType)
			{
				case SignalBaseType.Float:
				case SignalBaseType.Double:
					baseType = Basics.BaseType.Decimal;
					vMin = this.baseType == SignalBaseType.Float ? BitConverter.ToSingle(minBackup, 0) : BitConverter.ToDouble(minBackup, 0);
					vMax = this.baseType == SignalBaseType.Float ? BitConverter.ToSingle(maxBackup, 0) : BitConverter.ToDouble(maxBackup, 0);
					break;
				case SignalBaseType.Unsigned:
					baseType = Basics.BaseType.Unsigned;
					vMin = BitConverter.ToUInt64(minBackup, 0);
					vMax = BitConverter.ToUInt64(maxBackup, 0);
					break;
				case SignalBaseType.Signed:
				default:
					baseType = Basics.BaseType.Integer;
					// Shifting left and then arithmetically right sign-extends the truncated
					// minimum. For 12 bits the stored bytes 00 F8 read as 0xF800, and shifting by
					// 52 both ways gives -2048. The maximum is positive and needs no extension.
					vMin = (BitConverter.ToInt64(minBackup, 0) << (int)(64 - this.dataSize)) >> (int)(64 - this.dataSize);
					vMax = BitConverter.ToInt64(maxBackup, 0);
					break;
			}

			VelmerixValueType result = new VelmerixValueType(baseType);
			Value min = new Value(result);
			Value max = new Value(result);

			min.CurrentValue = vMin;
			max.CurrentValue = vMax;

			min = function.Calculate(min);
			max = function.Calculate(max);

			result.Min = min.CurrentValue;
			result.Max = max.CurrentValue;

			return result;
		}

		/// <summary>
		/// Gets the max.
		/// </summary>
		/// <returns>The max.</returns>
		public virtual byte[] GetMax()
		{
			// Returns the internal array, not a copy.
			return this.max;
		}

		/// <summary>
		/// Gets the min.
		/// </summary>
		/// <returns>The min.</returns>
		public virtual byte[] GetMin()
		{
			return this.min;
		}

		/// <summary>
		/// Sets the range.
		/// </summary>
		/// <param name="min">The min.</param>
		/// <param name="max">The max.</param>
		internal virtual void SetRange(byte[] min, byte[] max)
		{
			// Copies only as many bytes as the current range holds, so both arguments must be at
			// least that long.
			this.CopyBytes(min, max);
		}

		/// <summary>
		/// Calculates the range.
		/// </summary>
		private void CalculateRange()
		{
			// Bytes needed for dataSize bits, rounded up: 12 bits gives 2 bytes.
			long length = (this.dataSize / 8) + (this.dataSize % 8 != 0 ? 1 : 0);
			this.min = new byte[length];
			this.max = new byte[length];

			byte[] tmpMin, tmpMax;

			switch (this.baseType)
			{
				case SignalBaseType.Signed:
					// range -(2^(datasize-1)) to (2^(datasize-1))-1
					ulong potency = Power(2, this.dataSize - 1);
					// For 12 bits: potency 2048, range -2048..2047. CopyBytes keeps the leading
					// bytes, which are the low-order ones on a little-endian machine.
					tmpMin = BitConverter.GetBytes(-1 * (long)potency);
					tmpMax = BitConverter.GetBytes((long)potency - 1);
					this.CopyBytes(tmpMin, tmpMax);
					break;

				case SignalBaseType.Unsigned:
					tmpMin = BitConverter.GetBytes((ulong)0);

					if (this.dataSize == 64)
					{
						tmpMax = BitConverter.GetBytes(ulong.MaxValue);
					}
					else
					{
						tmpMax = BitConverter.GetBytes(Power(2, this.dataSize) - 1);
					}

					this.CopyBytes(tmpMin, tmpMax);
					break;

				case SignalBaseType.Double:
					// Replaces the arrays and forces the size, discarding the length computed
					// above.
					this.dataSize = 64;
					this.min = BitConverter.GetBytes(double.MinValue);
					this.max = BitConverter.GetBytes(double.MaxValue);
					break;

				case SignalBaseType.Float:
					this.dataSize = 32;
					this.min = BitConverter.GetBytes(float.MinValue);
					this.max = BitConverter.GetBytes(float.MaxValue);
					break;

				default:
					this.dataSize = 32;
					this.min = BitConverter.GetBytes(Int32.MinValue);
					this.max = BitConverter.GetBytes(Int32.MaxValue);
					break;
			}
		}

		/// <summary>
		/// Copies the bytes.
		/// </summary>
		/// <param name="min">The min.</param>
		/// <param name="max">The max.</param>
		private void CopyBytes(byte[] min, byte[] max)
		{
			// BitConverter yields 8 bytes for long and ulong, so ranges of up to 64 bits fit.
			for (int count = 0; count < this.min.Length; ++count)
			{
				this.min[count] = min[count];
				this.max[count] = max[count];
			}
		}

		/// <summary>
		/// Copies the bytes of the internal field to the specified <c>min</c> and <c>max</c> arrays.
		/// </summary>
		/// <param name="min">The min.</param>
		/// <param name="max">The max.</param>
		private void CopyBytesBack(byte[] min, byte[] max)
		{
			for (int count = 0; count < this.min.Length; ++count)
			{
				min[count] = this.min[count];
				max[count] = this.max[count];
			}
		}

	}
}
