using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace std
{
  /// <summary>
  /// <c>cli export</c> <c>containing</c> <c>UcfsClr</c>.<c>std</c>.<c>exception_ptr</c>
  ///   *Unknown*
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Size = 8)]
  [NativeCppClass]
  internal struct exception_ptr
  {
    /// <param name="A_0">
    /// <c>containing</c> <c>UcfsClr</c>.<c>std</c>.<c>exception_ptr</c> *
    ///   *Unknown*
    /// </param>
    /// <param name="A_1">
    /// <c>containing</c> <c>UcfsClr</c>.<c>std</c>.<c>exception_ptr</c> *
    ///   *Unknown*
    /// </param>
    /// <returns>
    /// <c>UcfsClr</c>.<c>void</c>
    /// </returns>
    [SpecialName]
    public static unsafe void CopyCtor(exception_ptr* A_0, exception_ptr* A_1)
    {
      // Only the destination is checked; a null A_0 makes the copy a no-op, while A_1 is passed on
      // unchecked.
      if (A_0 != null)
      {
        Module1.__ExceptionPtrCopy((void*)A_0, (void*)A_1);
      }
    }
    /// <param name="A_0">
    /// <c>containing</c> <c>UcfsClr</c>.<c>std</c>.<c>exception_ptr</c> *
    ///   *Unknown*
    /// </param>
    /// <returns>
    /// <c>UcfsClr</c>.<c>void</c>
    /// </returns>
    [SpecialName]
    public static unsafe void Dtor(exception_ptr* A_0)
    {
      // Unlike CopyCtor, the pointer is passed on without a null check.
      Module1.__ExceptionPtrDestroy((void*)A_0);
    }
  }
}
