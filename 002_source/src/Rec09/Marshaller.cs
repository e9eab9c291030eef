using std;
using System;
using System.Runtime.InteropServices;

namespace DE.Velmerix.Library.Ucfs.Rec09
{
  /// <summary>
  /// Implements marshalling functions.
  /// </summary>
  ///
  internal class Marshaller
  {
    /// <summary>
    /// Converts a string to an std::string.
    /// </summary>
    ///
    internal static unsafe std.nBasicString* StringToStd(string @in)
    {
      // The UTF-16 copy is unmanaged and is freed at the end, only after the native string has
      // been built from it.
      System.IntPtr hptr = System.Runtime.InteropServices.Marshal.StringToHGlobalUni(@in);
      std.nBasicString* ret;
      {
        std.nBasicString* newobj = (std.nBasicString*)Module1.@new(24u);
        bool assigned = false;
        try
        {
          if (newobj != null)
          {
            ret = Module1.__MBasicString(newobj, (char*)hptr.ToPointer());
            assigned = true;
          }
          else
          {
            ret = null;
            assigned = true;
          }
        }
        finally
        {
          // Assigned stays false only if construction throws; the 24-byte block is then released
          // before the exception propagates.
          if (!assigned)
          {
            Module1.delete((void*)newobj, 24u);
          }
        }
      }
      System.Runtime.InteropServices.Marshal.FreeHGlobal(hptr);
      return ret;
    }
    /// <summary>
    /// Converts an std::string to a String.
    /// </summary>
    ///
    internal static unsafe string StdToString(std.nBasicString* @in)
    {
      char* start;
      // The 32-bit value at offset 16 is the character count; if the value at offset 20 is below
      // 8, characters sit inline at the object's start, otherwise its first field points to them.
      uint count = (uint)(*(int*)((byte*)@in + 16));
      if ((uint)(*(int*)((byte*)@in + 20)) < 8u)
      {
        start = (char*)@in;
      }
      else
      {
        start = *(char**)@in;
      }
      return new string(start, 0, (int)count);
    }
    /// <summary>
    /// Initializes a new instance of the Marshaller class.
    /// </summary>
    ///
    private Marshaller()
    {
    }
  }
}
