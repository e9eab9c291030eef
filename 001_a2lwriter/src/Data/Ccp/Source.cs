/*
 * Reads a source node. Name, scaling unit and scaling factor come from the first three tokens, the
 * display identifier from the token after A2L.DisplayIdentifier, and the DAQ list from the first
 * A2L.QpBlob child.
 */
using System.Collections.Generic;

namespace DE.Velmerix.Parser.A2L.Data.Ccp {
	public class Source : AbstractElement
	{
		QPBlob daqListBlob;
		string display;
		string name;
		int scalingFactor;
		int scalingUnit;
		bool singleRateOnly;

		internal Source() { }

		public QPBlob DaqListBlob { get { return daqListBlob; } }

		public string DisplayIdentifier { get { return display; } }

		public string Name { get { return name; } }

		public int ScalingFactor { get { return scalingFactor; } }

		public int ScalingUnit  { get { return scalingUnit; } }

		public bool SingleRateOnly { get { return singleRateOnly; } }

		internal virtual void Parse( A2LNode source ) {
			Init();
			if ( source.Token.Count >= 3) {
				// Name
				name = source.Token[0].Value;
					
				// ScalingUnit
				if ( !source.Token[1].TryParse( out scalingUnit ) ) HasError = true;

				// ScalingFactor
				if ( !source.Token[2].TryParse( out scalingFactor ) ) HasError = true;
			}

			// Display
			List<Token>.Enumerator tokens = source.Token.GetEnumerator();
			while (tokens.MoveNext()) {
				if( tokens.Current.Value == A2L.DisplayIdentifier ) {
					if( tokens.MoveNext() ) {
						display = tokens.Current.Value;
					}
				}
			}

			// Only the first QP blob child is examined; the loop breaks whether that blob is kept
			// or not. It is kept when it parsed without error or the parser keeps erroneous
			// blocks. SingleRateOnly turns false only if the kept blob lists at least one raster.
			foreach (A2LNode child in source.Elements) {
				if( child.Type == A2L.QpBlob ) {
					QPBlob qp = new QPBlob();
					qp.Parse( child );
					if( !qp.HasError || !A2LParser.Instance.DiscardErrorousBlocks )
						daqListBlob = qp;

					if(daqListBlob == null || daqListBlob.Rasters.Count < 1) break;
					singleRateOnly = false;
					break;
				}
			}
		}

		private void Init() {
			singleRateOnly = true;
		}

	}
}
