/*
 * Declares managed mirrors of Win32 layouts: a kernel32 import that fills a memory-status record,
 * the INPUT record with its union of mouse, keyboard and hardware entries, key and flag enums,
 * callback shapes for hooks and child-window enumeration, and the records low-level hooks deliver.
 * Field order and sizes must match the native layouts, because marshaling maps fields by position.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.Win32.WinAPI;

namespace Microsoft.Win32.WinAPI
{
    public delegate int HookProcedure(int nCode, uint wParam, uint lParam);
    public delegate bool EnumChildCallback(IntPtr hwnd, ref int lParam);

    /// <summary>
    /// Skips the runtime's stack walk for unmanaged-code permission on each call into this class.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    public static class Memory
    {
        [DllImport("kernel32.dll", EntryPoint = "GlobalMemoryStatus")]
        public static extern void GetMemoryStatus(ref MemoryInfo info);
    }
    /// <summary>
    /// Fields follow the native MEMORYSTATUS order: the structure length first, then the percentage
    /// in use, then total and available pairs for physical memory, page file and virtual memory.
    /// </summary>
    public struct MemoryInfo
    {
        public uint WordLength;
        public uint UsePercent;
        public uint TotalPhysicalMemory;
        public uint AvailablePhysicalMemory;
        public uint TotalPageFile;
        public uint AvailablePageFile;
        public uint TotalVirtualMemory;
        public uint AvailableVirtualMemory;
    };

    [StructLayout(LayoutKind.Sequential)]
    public struct INPUT
    {
        /// <summary>
        /// Selects which union member is meaningful: Mouse (0) reads mi, Keyboard (1) reads ki,
        /// OtherHardware (2) reads hi.
        /// </summary>
        public InputSource type;
        public INPUTUNION inputUnion;
    }

    /// <summary>
    /// The native union of the three kinds of input; each member starts at the same place.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    public struct INPUTUNION
    {
        /// <summary>
        /// Every member at offset 0 makes the union as large as its largest member, MOUSEINPUT, so
        /// INPUT has the size native code expects.
        /// </summary>
        [FieldOffset(0)]
        public MOUSEINPUT mi;
        [FieldOffset(0)]
        public KEYBDINPUT ki;
        [FieldOffset(0)]
        public HARDWAREINPUT hi;
    }

    /// <summary>
    /// Virtual-key codes of the keys the input simulator presses.
    /// </summary>
    public enum VirtualKeys : ushort
    {
        Tab = 0x09,
        Control = 0x11,
        Menu = 0x12,
        A = 0x41,
        C = 0x43,
        F = 0x46,
        N = 0x4E,
        O = 0x4F,
        P = 0x50,
        S = 0x53,
        V = 0x56,
        W = 0x57,
        X = 0x58,
        Y = 0x59,
        Z = 0x5A,
        F4 = 0x73
    }

    public enum InputSource : int
    {
        Mouse = 0,
        Keyboard = 1,
        OtherHardware = 2
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct KEYBDINPUT
    {
        public VirtualKeys wVk;
        /// <summary>
        /// Read instead of wVk when KEYEVENTF_SCANCODE is set, or holds a UTF-16 unit with
        /// KEYEVENTF_UNICODE.
        /// </summary>
        public short wScan;
        public KeyboardInputOptions dwFlags;
        public int time;
        public IntPtr dwExtraInfo;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct HARDWAREINPUT
    {
        public int uMsg;
        public short wParamL;
        public short wParamH;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct MOUSEINPUT
    {
        public int dx;
        public int dy;
        public int mouseData; // DWORD
        public int dwFlags;
        public int time;
        public IntPtr dwExtraInfo;
    } 

    /// <summary>
    /// Bits combine with OR; a released extended key is KEYEVENTF_KEYUP | KEYEVENTF_EXTENDEDKEY =
    /// 0x0003.
    /// </summary>
    [Flags]
    public enum KeyboardInputOptions : int
    {
        KEYEVENTF_EXTENDEDKEY = 0x0001,
        KEYEVENTF_KEYUP = 0x0002,
        KEYEVENTF_UNICODE = 0x0004,
        KEYEVENTF_SCANCODE = 0x0008,
    }

    // lParam of a WH_KEYBOARD_LL low-level hook
    public struct KeyboardLowLevelHookStruct
    {
        internal uint vkCode;
        internal uint scanCode;
        internal uint flags;
        internal uint time;
        internal UIntPtr dwExtraInfo;
    }

    // lParam of a WH_MOUSE_LL low-level mouse hook
    public struct MouseLowLevelHookStruct {
        internal System.Drawing.Point pt;
        internal uint mouseData;
        internal uint flags;
        internal uint time;
        internal UIntPtr dwExtraInfo;
    }

    public enum JournalPlayBackMode
    {
        HC_CALLNEXTHOOKEX = -1,
        HC_GETNEXT = 1,
        HC_NOREMOVE = 3,
        HC_SKIP = 2,
        HC_SYSMODALOFF = 5,
        HC_SYSMODALON = 4,
    }
}
