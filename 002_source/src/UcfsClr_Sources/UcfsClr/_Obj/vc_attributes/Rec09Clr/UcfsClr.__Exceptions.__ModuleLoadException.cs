/*
 * Internal serializable exception for a module that fails to load, with message, inner-exception
 * and serialization constructors. The public Nested constant is a fixed message text that ends
 * with a newline.
 */
namespace vc.cppcli
{
  [global::System.Serializable()]
  internal class ModuleLoadException : global::System.Exception
  {
    public const string Nested = "A nested exception occurred after the primary exception that caused the C++ module to fail to lo" +
    "ad.\n";
    protected ModuleLoadException(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : base(info, context)
    {
    }
    public ModuleLoadException(string message, global::System.Exception innerException) : base(message, innerException)
    {
    }
    public ModuleLoadException(string message) : base(message)
    {
    }
  }
}
