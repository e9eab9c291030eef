/*
 * Internal serializable exception with the three usual constructors: message only, message with
 * inner exception, and the protected one that rebuilds it from serialization data.
 */
namespace vc.cppcli
{
  [global::System.Serializable()]
  internal class Exception : global::System.Exception
  {
    protected Exception(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : base(info, context)
    {
    }
    public Exception(string message, global::System.Exception innerException) : base(message, innerException)
    {
    }
    public Exception(string message) : base(message)
    {
    }
  }
}
