/*
 * Reads a raster node. The first five tokens give name, short name, number, scaling unit and
 * scaling factor in that order, and a scan over all tokens collects the byte after each
 * A2L.Exclusive keyword into Excluded.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DE.Velmerix.Parser.A2L.Data.Ccp {
	public class Raster : AbstractElement
	{

		Collection<byte> excluded;
		string name;
		byte number;
		long scalingFactor;
		int scalingUnit;
		string shortName;

		internal Raster() { }

		public Collection<byte> Excluded { get { return excluded; } }

		public string Name { get { return name; } }

		public byte Number { get { return number; } }

		public long ScalingFactor { get { return scalingFactor; } }

		public int ScalingUnit  { get { return scalingUnit; } }

		public string ShortName { get { return shortName; } }

		internal virtual void Parse( A2LNode raster ) {
			Init();
			// With fewer than five tokens, none of the positional fields is set and HasError is
			// left unchanged, so Name and ShortName stay null.
			if ( raster.Token.Count >= 5) {
				// Name
				name = raster.Token[0].Value;
					
				// ShortName
				shortName = raster.Token[1].Value;
					
				// Number
				if ( !raster.Token[2].TryParse( out number ) ) HasError = true;

				// ScalingUnit
				if ( !raster.Token[3].TryParse( out scalingUnit ) ) HasError = true;

				// ScalingFactor
				if ( !raster.Token[4].TryParse( out scalingFactor ) ) HasError = true;
			}

			// Excluded
			List<Token>.Enumerator tokens = raster.Token.GetEnumerator();
			while (tokens.MoveNext()) {
				if( tokens.Current.Value == A2L.Exclusive ) {
					if( tokens.MoveNext() ) {
						byte excl;
						// A value that fails to parse as a byte sets HasError and is left out of
						// Excluded.
						if( !tokens.Current.TryParse( out excl ) ) HasError = true;
						else excluded.Add( excl );
					}
				}
			}
		}

		private void Init() {
			excluded = new Collection<byte>();
		}
	}
}
