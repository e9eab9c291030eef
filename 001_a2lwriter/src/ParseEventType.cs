namespace DE.Velmerix.Parser.A2L
{
	/// <summary>
	/// Specifies the event type thrown after a value is parsed.
	/// </summary>
	public enum ParseEventType {Progress, Error}
}
