using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DE.Velmerix.Parser.A2L.Data.Ccp {

	/// <summary>
	/// Specifies additional parameters for common parameter blocking DAQ and STIM capable measurement
	/// and/or calibration slaves.
	/// </summary>
	public class KPBlob : AbstractElement
	{

		uint addressExtension;
		ulong baseAddress;
		ulong numberOfBytes;

		Collection<byte> rasters;

		internal KPBlob() { }

		public uint AddressExtension { get { return addressExtension; } }

		public ulong BaseAddress { get { return baseAddress; } }

		public ulong NumberOfBytes { get { return numberOfBytes; } }

		public Collection<byte> Rasters { get { return rasters; } }

		/// <summary>
		/// The fixed fields are read only when at least three tokens exist. Otherwise they keep
		/// their earlier values and no error is set.
		/// </summary>
		internal virtual void Parse( A2LNode blob ) {
			Init();
			if ( blob.Token.Count >= 3) {
				// address extension
				if ( !blob.Token[0].TryParse( out addressExtension )) HasError = true;
					
				// base address
				if( !blob.Token[1].TryParse( out baseAddress ) ) HasError = true;
					
				// number of bytes
				if( !blob.Token[2].TryParse( out numberOfBytes ) ) HasError = true;
			}

			// collect all available data raster
			List<Token>.Enumerator tokens = blob.Token.GetEnumerator();
			// Every RASTER keyword adds the byte after it; a value that does not parse is skipped
			// without an error.
			while (tokens.MoveNext()) {
				if( tokens.Current.Value == A2L.Raster ) {
					if( tokens.MoveNext() ) {
						byte raster;
						if( tokens.Current.TryParse( out raster ) ) {
							rasters.Add( raster );
						}
					}
				}
			}

		}

		/// <summary>
		/// List&lt;Token&gt;.Enumerator is a struct, so the caller's enumerator is not advanced by
		/// this method. Reading stops at the first token that is not RASTER, and that token is
		/// consumed.
		/// </summary>
		internal virtual void Parse( List<Token>.Enumerator input ) {
			Init();
			if ( !input.MoveNext() ) return;
			
			// address extension
			input.Current.TryParse( out addressExtension );
			if ( !input.MoveNext() ) return;

			// base address
			input.Current.TryParse( out baseAddress );
			if ( !input.MoveNext() ) return;

			// number of bytes
			input.Current.TryParse( out numberOfBytes );

			while ( input.MoveNext() ) {
				if ( input.Current.Value != A2L.Raster ) {
					break;
				}
				
				// collect all available data raster
				if( !input.MoveNext() ) break;

				byte raster;
				if( input.Current.TryParse( out raster ) ) {
					rasters.Add( raster );
				}
				else {
					HasError = true;
				}
			}
		}

		/// <summary>
		/// Re-creating the list makes a repeated Parse start with no rasters.
		/// </summary>
		private void Init() {
			rasters = new Collection<byte>();
		}
	}
}
