// Stand-in for the maker's global SystemRoutines (HRESULT/Win32 error checks; no DLL loading on Linux).
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

public static class SystemRoutines
{
    /// <summary>
    /// Throws for a failure code: an HRESULT exception when negative, a Win32 error when positive.
    /// </summary>
    public static void ThrowIfFailed(int result)
    {
        if (result < 0)
            throw Marshal.GetExceptionForHR(result);
        if (result > 0)
            throw new Win32Exception(result);
    }

    public static void ThrowIfFailed(bool failed)
    {
        if (failed)
            throw new Win32Exception(Marshal.GetLastWin32Error());
    }

    public static IntPtr LoadLibrary(string fileName)
    {
        throw new PlatformNotSupportedException("LoadLibrary is not available in this build.");
    }

    public static IntPtr GetProcAddress(IntPtr module, string procName)
    {
        throw new PlatformNotSupportedException("GetProcAddress is not available in this build.");
    }

    public static bool FreeLibrary(IntPtr module)
    {
        throw new PlatformNotSupportedException("FreeLibrary is not available in this build.");
    }
}
