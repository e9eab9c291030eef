/*
 * Reads a QP blob node into a DAQ list description. Parse takes the list number from the first
 * token, then walks every token and reads the value after each recognized keyword. Init runs first
 * in Parse: the two collections are null until then, and a second Parse would otherwise keep
 * entries from the first. A value that fails to parse sets HasError, but parsing continues, so the
 * other fields are still filled.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DE.Velmerix.Parser.A2L.Data.Ccp {
	public class QPBlob : AbstractElement
	{
		Collection<int> excluded;
		byte firstPid;
		ulong fixedCanId;
		bool isCanIdVariable;
		bool isReductionAllowed;
		uint length;
		uint number;
		Collection<int> rasters;

		internal QPBlob() { }

		public Collection<int> Excluded { get { return excluded; } }

		public byte FirstPid { get { return firstPid; } }

		public ulong FixedCanId { get { return fixedCanId; } }

		public bool IsCanIdVariable { get { return isCanIdVariable; } }

		public bool IsReductionAllowed { get { return isReductionAllowed; } }

		public uint Length { get { return length; } }

		public uint Number { get { return number; } }

		public Collection<int> Rasters { get { return rasters; } }

		internal virtual void Parse( A2LNode node ) {
			Init();
			// Number
			if (node.Token.Count > 1) {
				// The number is read only when there are at least two tokens. With a single token
				// it stays 0 and no error is raised.
				if ( !node.Token[0].TryParse( out number ) ) HasError = true;	
			}
			List<Token>.Enumerator tokens = node.Token.GetEnumerator();
			// A keyword that is the last token has no value after it and is ignored. A repeated
			// A2L.Length or A2L.FirstPid keyword keeps the last value, while each A2L.Raster or
			// A2L.Exclusive keyword adds an entry, so two raster keywords followed by 1 and 3 give
			// Rasters {1, 3}.
			while (tokens.MoveNext()) {
				if( tokens.Current.Value == A2L.Length ) {
					if( tokens.MoveNext() ) {
						if( !tokens.Current.TryParse( out length ) ) HasError = true;
					}
				}

				else if ( tokens.Current.Value == A2L.CanIdVariable ) {
					// This keyword carries no value; its presence alone sets the flag.
					isCanIdVariable = true;
				}

				else if ( tokens.Current.Value == A2L.CanIdFixed ) {
					if( tokens.MoveNext() ) {
						if( !tokens.Current.TryParse( out fixedCanId ) ) HasError = true;
					}
				}

				else if ( tokens.Current.Value == A2L.Raster ) {
					if( tokens.MoveNext() ) {
						int raster;
						if( tokens.Current.TryParse( out raster ) ) {
							rasters.Add( raster );
						}
						else {
							HasError = true;
						}
					}
				}

				else if ( tokens.Current.Value == A2L.Exclusive ) {
					if( tokens.MoveNext() ) {
						int exclude;
						if( !tokens.Current.TryParse( out exclude ) ) HasError = true;
						else excluded.Add( exclude );
					}

				} else if( tokens.Current.Value == A2L.ReductionAllowed ) {
					isReductionAllowed = true;
				}

				else if ( tokens.Current.Value == A2L.FirstPid ) {
					if( tokens.MoveNext() ) {
						if( !tokens.Current.TryParse( out firstPid ) ) HasError = true;
					}
				}
			}
		}

		private void Init() {
			excluded = new Collection<int>();
			rasters = new Collection<int>();
		}
	}
}
