using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Win32.WinAPI;

namespace System.Windows.Input
{
    using Point = System.Drawing.Point;

    /// <summary>
    /// Shortcuts an InputCommand of type Hotkey names.
    /// </summary>
    public enum CommonShortcut
    {
        Copy,
        Cut,
        Paste,
        Undo,
        Redo,
        SelectAll,
        Save,
        Open,
        New,
        Print,
        Find,
        Close,
        CloseWindow,
        SwitchWindow
    }

    /// <summary>
    /// Sends shortcuts to a window as key strokes through SendInput.
    /// </summary>
    public static class InputSimulator
    {
        const int MOUSEEVENTF_MOVE = 0x0001;
        const int MOUSEEVENTF_ABSOLUTE = 0x8000;

        [DllImport("user32.dll", SetLastError = true)]
        static extern uint SendInput(uint count, INPUT[] inputs, int size);

        [DllImport("user32.dll")]
        static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// The keys of each shortcut, modifiers first.
        /// </summary>
        static readonly Dictionary<CommonShortcut, VirtualKeys[]> _keys = new Dictionary<CommonShortcut, VirtualKeys[]>
        {
            { CommonShortcut.Copy, new[] { VirtualKeys.Control, VirtualKeys.C } },
            { CommonShortcut.Cut, new[] { VirtualKeys.Control, VirtualKeys.X } },
            { CommonShortcut.Paste, new[] { VirtualKeys.Control, VirtualKeys.V } },
            { CommonShortcut.Undo, new[] { VirtualKeys.Control, VirtualKeys.Z } },
            { CommonShortcut.Redo, new[] { VirtualKeys.Control, VirtualKeys.Y } },
            { CommonShortcut.SelectAll, new[] { VirtualKeys.Control, VirtualKeys.A } },
            { CommonShortcut.Save, new[] { VirtualKeys.Control, VirtualKeys.S } },
            { CommonShortcut.Open, new[] { VirtualKeys.Control, VirtualKeys.O } },
            { CommonShortcut.New, new[] { VirtualKeys.Control, VirtualKeys.N } },
            { CommonShortcut.Print, new[] { VirtualKeys.Control, VirtualKeys.P } },
            { CommonShortcut.Find, new[] { VirtualKeys.Control, VirtualKeys.F } },
            { CommonShortcut.Close, new[] { VirtualKeys.Control, VirtualKeys.W } },
            { CommonShortcut.CloseWindow, new[] { VirtualKeys.Menu, VirtualKeys.F4 } },
            { CommonShortcut.SwitchWindow, new[] { VirtualKeys.Menu, VirtualKeys.Tab } }
        };

        /// <summary>
        /// Brings the window to the front, moves the pointer to the screen position and presses
        /// the shortcut's keys, releasing them in reverse order. Returns the number of inputs sent.
        /// </summary>
        public static uint SendInput(IntPtr hWnd, CommonShortcut shortcut, Point position)
        {
            SetForegroundWindow(hWnd);
            var screen = Forms.Screen.PrimaryScreen.Bounds;
            var inputs = new List<INPUT>();
            var move = new INPUT { type = InputSource.Mouse };
            move.inputUnion.mi.dx = position.X * 65535 / Math.Max(1, screen.Width - 1);
            move.inputUnion.mi.dy = position.Y * 65535 / Math.Max(1, screen.Height - 1);
            move.inputUnion.mi.dwFlags = MOUSEEVENTF_MOVE | MOUSEEVENTF_ABSOLUTE;
            inputs.Add(move);
            var keys = _keys[shortcut];
            foreach (var key in keys)
                inputs.Add(_key(key, 0));
            for (int i = keys.Length - 1; i >= 0; i--)
                inputs.Add(_key(keys[i], KeyboardInputOptions.KEYEVENTF_KEYUP));
            return SendInput((uint)inputs.Count, inputs.ToArray(), Marshal.SizeOf(typeof(INPUT)));
        }

        static INPUT _key(VirtualKeys key, KeyboardInputOptions flags)
        {
            var input = new INPUT { type = InputSource.Keyboard };
            input.inputUnion.ki.wVk = key;
            input.inputUnion.ki.dwFlags = flags;
            return input;
        }
    }
}
