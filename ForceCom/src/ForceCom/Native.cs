/*
 * Declares the Win32 CreateFile import from kernel32.dll, returning a SafeFileHandle. SetLastError
 * lets Marshal.GetLastWin32Error report why a call failed.
 */
using System;
using System.Runtime.InteropServices;
using System.IO.Ports;
using Microsoft.Win32.SafeHandles;
using System.IO;

namespace ForceCom
{
    internal static class Native
    {
        [DllImport("kernel32.dll", EntryPoint = "CreateFile", SetLastError = true)]
        static extern SafeFileHandle CreateFile(
            string lpFileName,
            FileAccess dwDesiredAccess,
            uint dwShareMode,
            IntPtr lpSecurityAttributes,
            FileMode dwCreationDisposition,
            uint dwFlagsAndAttributes,
            IntPtr hTemplateFile);
    }
}
