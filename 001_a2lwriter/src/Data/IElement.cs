namespace DE.Velmerix.Parser.A2L.Data
{
	/// <summary>
	/// Adds the capability of error check on the supported element type.
	/// </summary>
	public interface IElement
	{
	   ///<summary>
	   ///Determines if the implementing object found an error.
	   ///</summary>	
		bool HasError {get;}
	}
}
