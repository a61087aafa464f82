/*
 * Patches bytes inside another process, found by process id, through kernel32 calls made with
 * P/Invoke. Each of the three setters builds a small byte array for a fixed address and passes it
 * to WriteMemory. WriteMemory opens the process, changes page protection, makes a 16-byte
 * allocation whose result only serves as a success check, and can run an allocate-and-release pass
 * at the target. It then writes the bytes, closes the handle and returns whether the write
 * succeeded.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using Avalon.Common.Scripting.Plugins.Injection;

namespace Welrenia.Avalon.Client.Services;

internal class MemoryRewrite
{
    public const int PAGE_READWRITE = 0x40;
    public const int PROCESS_VM_OPERATION = 0x0008; //Required to perform an operation on the address space of a process
    public const int PROCESS_VM_READ = 0x0010; //Required to read memory in a process using ReadProcessMemory.
    public const int PROCESS_VM_WRITE = 0x0020; //Required to write memory in a process using WriteProcessMemory.
    private const int MEM_COMMIT = 0x00001000;
    private const int MEM_RELEASE = 0x800;
    private const int MEM_RESERVE = 0x00002000;

    //Import the kernel32.dll's WriteProcessMemory function for use in our project.
    [DllImport("kernel32.dll", SetLastError = true)]
    public static extern bool WriteProcessMemory(nint hProcess, nint lpBaseAddress, byte[] lpBuffer, uint nSize, out int lpNumberOfBytesWritten);

    [DllImport("kernel32.dll")]
    public static extern bool CloseHandle(nint handle); //Used to close the access to our game process.

    [DllImport("kernel32.dll")]
    public static extern nint VirtualAllocEx(nint hProcess, nint lpAddress, uint dwSize, uint flAllocationType, uint flProtect);

    [DllImport("kernel32.dll")]
    public static extern bool VirtualFreeEx(nint hProcess, nint lpAddress, uint dwSize, uint dwFreeType);

    [DllImport("kernel32.dll", SetLastError = true)]
    private static extern bool VirtualProtectEx(nint hProcess, nint lpAddress, int dwSize, uint flNewProtect, out uint lpflOldProtect);

    internal static bool SetGameTarget(uint pid, char letter)
    {
        // Writes seven bytes: six constant bytes, then the low byte of the letter.
        // BitConverter.GetBytes on a char gives two bytes in machine order, so on a little-endian
        // host FirstOrDefault takes the low byte. For example, 'e' gives {0x65, 0x00} and 0x65 is
        // written; any character above 0xFF loses its high byte.
        return WriteMemory(
            pid,
            4478775,
            new byte[] { 0xc6, 0x05, 0xa4, 0x0b, 0xbe, 0x00, BitConverter.GetBytes(letter).FirstOrDefault() }
        );
    }

    internal static bool SetNamePlateDistance(uint pid, float distance)
    {
        // Clamps to the range 800–2800 before writing: 5000 becomes 2800, 100 becomes 800, and
        // 1500 passes unchanged.
        var clampVal = Math.Min(2800f, Math.Max(800f, distance));
        var bytes = BitConverter.GetBytes(clampVal);
        // Puts the four float bytes in little-endian order whatever the host's byte order is.
        if (!BitConverter.IsLittleEndian)
        {
            Array.Reverse(bytes);
        }

        return WriteMemory(
            pid,
            9879844,
            bytes
        );
    }

    internal static bool SetGameVersionLetter(uint pid, char letter)
    {
        return WriteMemory(
            pid,
            4478775,
            new byte[] { 0xc6, 0x05, 0xa4, 0x0b, 0xbe, 0x00, BitConverter.GetBytes(letter).FirstOrDefault() }
        );
    }

    internal static bool WriteMemory(uint pid, nint address, byte[] data, bool commit = true)
    {
        if (pid != 0)
        {
            //Open the process that we want to access.
            nint processPtr = BasicInject.OpenProcess(PROCESS_VM_WRITE | PROCESS_VM_OPERATION | PROCESS_VM_READ, false, pid);

            nint data1 = address;

            // Sets protection on 160 bytes starting at the target address; the result and the old
            // protection are discarded, so a failure here shows only if the later write fails.
            VirtualProtectEx(processPtr, data1, 160, PAGE_READWRITE, out _);

            // Allocates 16 bytes anywhere in the target; this address is only compared with zero
            // and is never written to.
            var alloc = VirtualAllocEx(
                processPtr, IntPtr.Zero, 16u, MEM_COMMIT | MEM_RESERVE, PAGE_READWRITE
            );

            if (alloc == IntPtr.Zero)
            {
                //failed to allocate
                return false;
            }

            if (commit)
            {
                VirtualAllocEx(processPtr, data1, 4096, MEM_COMMIT, PAGE_READWRITE);
                VirtualFreeEx(processPtr, data1, 4096, MEM_RELEASE);
            }

            // The write's success becomes the method's result, captured before the handle is
            // closed.
            var result = WriteProcessMemory(
                processPtr,
                data1,
                data,
                (uint)data.Length,
                out _);

            //Close the connection to our game process.
            CloseHandle(processPtr);

            return result;
        }

        return false;
    }
}
