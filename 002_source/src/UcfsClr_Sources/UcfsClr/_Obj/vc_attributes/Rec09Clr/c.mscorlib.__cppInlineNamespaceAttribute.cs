/*
 * Repeatable assembly attribute whose one string constructor argument is not stored.
 */
namespace vc.cppcli.attributes.mscorlib
{
  [global::System.AttributeUsageAttribute(global::System.AttributeTargets.Assembly, AllowMultiple=true)]
  internal class CppInlineNamespaceAttribute : global::System.Attribute
  {
    public CppInlineNamespaceAttribute(string A_0)
    {
    }
  }
}
