using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Microsoft.Win32.WinAPI
{
    /// <summary>
    /// Windows, icons, device contexts and desktop composition through user32, gdi32 and dwmapi.
    /// </summary>
    public static class WindowAPI
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct ICONINFO
        {
            public bool fIcon;
            public int xHotspot;
            public int yHotspot;
            public IntPtr hbmMask;
            public IntPtr hbmColor;
        }

        [StructLayout(LayoutKind.Sequential)]
        struct POINT
        {
            public int X;
            public int Y;
        }

        [StructLayout(LayoutKind.Sequential)]
        struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [StructLayout(LayoutKind.Sequential)]
        struct MARGINS
        {
            public int cxLeftWidth;
            public int cxRightWidth;
            public int cyTopHeight;
            public int cyBottomHeight;
        }

        const uint GA_ROOT = 2;

        [DllImport("user32.dll")]
        public static extern bool GetIconInfo(IntPtr hIcon, out ICONINFO iconInfo);

        [DllImport("user32.dll")]
        public static extern IntPtr CreateIconIndirect(ref ICONINFO iconInfo);

        [DllImport("user32.dll")]
        public static extern bool InvalidateRect(IntPtr hWnd, IntPtr rect, bool erase);

        [DllImport("gdi32.dll")]
        public static extern IntPtr CreateDC(string driver, string device, string output, IntPtr initData);

        [DllImport("gdi32.dll")]
        public static extern bool DeleteDC(IntPtr dc);

        [DllImport("user32.dll")]
        static extern IntPtr WindowFromPoint(POINT point);

        [DllImport("user32.dll")]
        static extern IntPtr GetAncestor(IntPtr hWnd, uint flags);

        [DllImport("user32.dll")]
        static extern IntPtr GetDesktopWindow();

        [DllImport("user32.dll")]
        static extern bool GetWindowRect(IntPtr hWnd, out RECT rect);

        [DllImport("user32.dll")]
        static extern IntPtr GetForegroundWindow();

        [DllImport("dwmapi.dll", EntryPoint = "DwmIsCompositionEnabled")]
        static extern int _dwmIsCompositionEnabled(out bool enabled);

        [DllImport("dwmapi.dll", EntryPoint = "DwmExtendFrameIntoClientArea")]
        static extern int _dwmExtendFrameIntoClientArea(IntPtr hWnd, ref MARGINS margins);

        /// <summary>
        /// Whether the desktop composes the windows (transparent windows are drawn by it).
        /// </summary>
        public static bool IsCompositionEnabled
        {
            get
            {
                bool enabled;
                return _dwmIsCompositionEnabled(out enabled) == 0 && enabled;
            }
        }

        /// <summary>
        /// The top-level window at the screen point.
        /// </summary>
        public static IntPtr GetTopLevelWindowFromPoint(Point point)
        {
            return GetAncestor(WindowFromPoint(new POINT { X = point.X, Y = point.Y }), GA_ROOT);
        }

        /// <summary>
        /// The window the user works in.
        /// </summary>
        public static IntPtr GetActiveWindow()
        {
            return GetForegroundWindow();
        }

        /// <summary>
        /// Copies the selection of the active window and returns the text on the clipboard.
        /// </summary>
        public static string GetSelectedTextOfActiveWindow()
        {
            System.Windows.Input.InputSimulator.SendInput(GetActiveWindow(), System.Windows.Input.CommonShortcut.Copy, Cursor.Position);
            return Clipboard.GetText();
        }

        public static IntPtr GetDesktop()
        {
            return GetDesktopWindow();
        }

        /// <summary>
        /// The window's bounds in screen coordinates.
        /// </summary>
        public static Rectangle GetWindowRectangle(IntPtr hWnd)
        {
            RECT r;
            GetWindowRect(hWnd, out r);
            return Rectangle.FromLTRB(r.Left, r.Top, r.Right, r.Bottom);
        }

        /// <summary>
        /// Extends the window frame by the margin into the client area.
        /// </summary>
        public static void DwmExtendFrameIntoClientArea(IntPtr hWnd, ref Padding margin)
        {
            var m = new MARGINS { cxLeftWidth = margin.Left, cxRightWidth = margin.Right, cyTopHeight = margin.Top, cyBottomHeight = margin.Bottom };
            Marshal.ThrowExceptionForHR(_dwmExtendFrameIntoClientArea(hWnd, ref m));
        }
    }
}
