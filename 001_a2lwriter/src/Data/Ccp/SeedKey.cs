/*
 * Collects the values of up to three seed-and-key tokens as DLL names. More than three tokens set
 * HasError and add none. Repeated Parse calls append to the same list.
 */
using System.Collections.ObjectModel;
using DE.Velmerix.Parser.A2L.Data.Ccp;

namespace DE.Velmerix.Parser.A2L.Data.Ccp {
	public class SeedKey : AbstractElement
	{

		Collection<string> dllNames;

		public SeedKey()  {
			dllNames = new Collection<string>();
		}

		public Collection<string> DllNames { get { return dllNames; } }

		internal virtual void Parse( A2LNode seedkey ) {
			if ( seedkey.Token.Count <= 3) {
				foreach (Token token in seedkey.Token) {
					dllNames.Add( token.Value );
				}
			}
			else {
				HasError = true;
			}
		}
	}
}
