// Stands in for the C++ runtime pieces the C++/CLI-rendered code calls: the module functions (Module1: operator
// new/delete, the std::wstring constructor, std::exception_ptr copy/destroy) and the std::string/std::wstring
// objects (std.basic_string, std.nBasicString): 24 bytes, the characters inline in the first 16 bytes while the
// capacity (offset 20) is below 16 (std::string) or 8 (std::wstring), else a pointer to them there; the size at
// offset 16.
using System;
using System.Runtime.InteropServices;

namespace std
{
    [StructLayout(LayoutKind.Sequential, Size = 24)]
    public struct nBasicString
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 24)]
    public struct basic_string
    {
    }
}

/// <summary>
/// The exception_ptr helpers only copy or zero bytes, whereas real std::exception_ptr copies share
/// and destruction releases the exception object.
/// </summary>
public static unsafe class Module1
{
    private const int InlineCapacity = 7;

    public static void* @new(uint size)
    {
        return Marshal.AllocHGlobal((int)size).ToPointer();
    }

    public static void delete(void* pointer, uint size)
    {
        Marshal.FreeHGlobal(new IntPtr(pointer));
    }

    /// <summary>Constructs the wide string at target from the zero-terminated characters of source.</summary>
    public static std.nBasicString* __MBasicString(std.nBasicString* target, char* source)
    {
        int count = 0;
        while (source[count] != '\0')
        {
            count++;
        }
        byte* bytes = (byte*)target;
        char* chars;
        int capacity;
        if (count <= InlineCapacity)
        {
            chars = (char*)bytes;
            capacity = InlineCapacity;
        }
        else
        {
            chars = (char*)Marshal.AllocHGlobal((count + 1) * sizeof(char)).ToPointer();
            *(char**)bytes = chars;
            capacity = count;
        }
        for (int i = 0; i < count; i++)
        {
            chars[i] = source[i];
        }
        chars[count] = '\0';
        *(int*)(bytes + 16) = count;
        *(int*)(bytes + 20) = capacity;
        return target;
    }

    /// <summary>Copies the 8 bytes of a std::exception_ptr.</summary>
    public static void __ExceptionPtrCopy(void* target, void* source)
    {
        *(long*)target = *(long*)source;
    }

    /// <summary>Clears a std::exception_ptr.</summary>
    public static void __ExceptionPtrDestroy(void* pointer)
    {
        *(long*)pointer = 0;
    }
}
