using System.Collections.ObjectModel;

namespace DE.Velmerix.Parser.A2L.Data
{
	/// <summary>
	/// Base interface for COMPU_TAB
	/// </summary>
	public interface ICompuTab : IElement {
		/// <summary>
		/// Gets the conversion type
		/// </summary>
		ConversionType ConversionType {get;}

		/// <summary>
		/// Gets the default value.
		/// </summary>
		string DefaultValue {get;}	

		/// <summary>
		/// Gets the collection of correlated physical values.
		/// </summary>
		Collection<double> InValue {get;}	
	
		/// <summary>
		/// Gets the long identifier.
		/// </summary>
		string LongIdentifier {get;}	
		
		/// <summary>
		/// Gets the name.
		/// </summary>
		string Name {get; }	
	
		/// <summary>
		/// Gets the number of values contained in CompuTab
		/// </summary>
		int NumberValues {get;}	
	}
}
