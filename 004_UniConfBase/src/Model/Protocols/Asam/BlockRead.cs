/*
 * Holds the settings of one read block: its data segment, flags, protection, seed/key settings and
 * trigger. Setting Name also fills ShortName the first time, and SeedKeyType is clamped to 0 or 1.
 * Copy builds a new block from this one, while Transfer overwrites this block from another. Both
 * give the target its own DataBlock through MemorySegment.Copy, and let it share the Comment,
 * SeedKey and Trigger objects with the source.
 */
using System;
using System.IO;
using System.Reflection;
using DE.Velmerix.UniConf.Base.Basics.Exceptions;

namespace DE.Velmerix.UniConf.Base.Model.Protocols.Asam
{
	public class BlockRead : ITriggerable
	{
		private string name;

		private string shortName;

		private int seedKeyType;

		public BlockRead()
		{
			// Starting with an empty string rather than null lets the Name setter read an empty
			// short name as "not derived yet", and ShortName never returns null before it is set.
			this.shortName = string.Empty;
		}

		public BlockRead(MemorySegment data) : this()
		{
			this.DataBlock = data;
		}

		public bool Active { get; set; }

		public bool ChecksumCalculation { get; set; }

		public string Comment { get; set; }

		public MemorySegment DataBlock { get; set; }

		public bool Interruptible { get; set; }

		public string Name
		{
			get
			{
				return this.name;
			}

			set
			{
				name = value;
				// ShortName is only derived when the new name is non-empty and no short name
				// exists yet, so later renames keep the first short name.
				if (!string.IsNullOrEmpty(value) && string.IsNullOrEmpty(this.shortName))
				{
					try
					{
						this.ShortName = value;
					}
					catch (ArgumentException)
					{
						// If the ShortName setter rejects the name with an ArgumentException, the
						// block keeps its name but its short name stays empty.
						this.shortName = string.Empty;
					}
				}
			}
		}

		public ResourceProtection Protection { get; set; }

		public Uri SeedKey { get; set; }

		public int SeedKeyType
		{
			get
			{
				return this.seedKeyType;
			}

			set
			{
				// Any value is forced into the range 0..1, for example -3 becomes 0 and 5 becomes
				// 1.
				if (value < 0)
				{
					value = 0;
				}

				if (value > 1)
				{
					value = 1;
				}

				this.seedKeyType = value;
			}
		}

		public string ShortName
		{
			get
			{
				return this.shortName;
			}

			set
			{
				// The value must not be null, because IndexOfAny is called on it; any character
				// from Path.GetInvalidFileNameChars is rejected, and the old short name is kept.
				if (value.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
					throw ExceptionRaiser.Argument(MethodBase.GetCurrentMethod(), Resources.InvalidFileName);
				this.shortName = value;
			}
		}

		public ITrigger Trigger { get; set; }

		internal BlockRead Copy()
		{
			var result = new BlockRead();

			result.Active = this.Active;
			result.ChecksumCalculation = this.ChecksumCalculation;

			if (this.Comment != null)
			{
				result.Comment = this.Comment;
			}

			if (this.DataBlock != null)
			{
				result.DataBlock = this.DataBlock.Copy();
			}

			result.Interruptible = this.Interruptible;

			// Name is set before ShortName, so the short name that the Name setter derives is then
			// replaced by the original's own ShortName.
			if (this.Name != null)
			{
				result.Name = this.Name;
			}

			result.Protection = this.Protection;

			if (this.SeedKey != null)
			{
				result.SeedKey = this.SeedKey;
			}

			result.SeedKeyType = this.SeedKeyType;

			if (this.ShortName != null)
			{
				result.ShortName = this.ShortName;
			}

			if (this.Trigger != null)
			{
				result.Trigger = this.Trigger;
			}

			return result;
		}

		/// <summary>
		/// Null Comment, DataBlock, Name, SeedKey, ShortName or Trigger values in block leave this
		/// block's current values in place instead of clearing them.
		/// </summary>
		internal void Transfer(BlockRead block)
		{
			this.Active = block.Active;
			this.ChecksumCalculation = block.ChecksumCalculation;

			if (block.Comment != null)
			{
				this.Comment = block.Comment;
			}

			if (block.DataBlock != null)
			{
				this.DataBlock = block.DataBlock.Copy();
			}

			this.Interruptible = block.Interruptible;

			if (block.Name != null)
			{
				this.Name = block.Name;
			}

			this.Protection = block.Protection;

			if (block.SeedKey != null)
			{
				this.SeedKey = block.SeedKey;
			}

			this.SeedKeyType = block.SeedKeyType;

			if (block.ShortName != null)
			{
				this.ShortName = block.ShortName;
			}

			if (block.Trigger != null)
			{
				this.Trigger = block.Trigger;
			}
		}
	}
}
