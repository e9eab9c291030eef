/*
 * Describes a memory segment by address, size, types and names plus an array of offsets. Setting
 * Name fills ShortName while it is empty, and Copy builds a separate segment with the same values.
 */
using System;
using System.Globalization;
using System.IO;
using DE.Velmerix.UniConf.Base.Basics.Exceptions;

namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam
{
	public class MemorySegment
	{
		public const int MaxOffsetSize = 5;
		
		private int[] offset;
		private string name;
		private string shortName;

		public MemorySegment() : this(MaxOffsetSize)
		{ 
			name = string.Empty;
			shortName = string.Empty;
		}

		/// <summary>
		/// Every offset starts as -1; this constructor leaves name and shortName null, while the
		/// public one sets them empty.
		/// </summary>
		internal MemorySegment(int offsetSize)
		{
			offset = new int[offsetSize];
			
			for (int j = 0; j < offsetSize; j++)
			{
				offset[j] = -1;
			}
		}

		#region properties

		public uint Address { get; set; }

		public byte AddressExtension { get; set; }

		public MemoryAttribute Attribute { get; set; }

		public string LongIdentifier { get; set; }

		public MemoryType MemoryType { get; set; }

		public string Name
		{
			get => name;
			set
			{
				name = value;
				// ShortName is derived from Name only while it is empty; a name with characters
				// invalid in file names leaves it empty instead of throwing.
				if (string.IsNullOrEmpty(value) || !string.IsNullOrEmpty(shortName)) return;
				
				try
				{
					ShortName = value;
				}
				catch (ArgumentException)
				{
					shortName = string.Empty;
				}
			}
		}

		public ProgramType ProgramType { get; set; }

		public string ShortName
		{
			get => shortName;
			set
			{
				// Rejects any character listed by Path.GetInvalidFileNameChars.
				if (value.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
				{
					throw ExceptionRaiser.Argument(System.Reflection.MethodBase.GetCurrentMethod(),
						Resources.InvalidFileName);
				}
				shortName = value;
			}
		}

		public uint Size { get; set; }

		public bool UserDefined { get; set; }

		#endregion properties

		#region methods

		/// <summary>
		/// Only the array's own bounds apply, so an index outside 0..length-1 throws
		/// IndexOutOfRangeException.
		/// </summary>
		public int GetOffset(int idx)
		{
			return offset[idx];
		}

		public void SetOffset(int idx, int value)
		{
			offset[idx] = value;
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "{0}", GetHashCode());
		}

		internal MemorySegment Copy()
		{
			var target = new MemorySegment();

			target.Address = Address;
			target.AddressExtension = AddressExtension;
			target.Attribute = Attribute;

			if (LongIdentifier != null)
			{
				target.LongIdentifier = LongIdentifier;
			}

			target.MemoryType = MemoryType;

			// Name is set before ShortName, so the short name derived from Name is then replaced
			// by the source's, leaving both equal to the source.
			if (Name != null)
			{
				target.Name = Name;
			}

			target.ProgramType = ProgramType;
			
			if (ShortName != null)
			{
				target.ShortName = ShortName;
			}
			
			target.Size = Size;
			target.UserDefined = UserDefined;

			// The target always has MaxOffsetSize slots, so this loop needs a source array no
			// longer than that.
			for (int j = 0; j < offset.Length; j++)
			{
				target.SetOffset(j, offset[j]);
			}
			
			return target;
		}

		#endregion methods
	}
}
