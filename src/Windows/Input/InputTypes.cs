using System;

namespace System.Windows.Input
{
    public enum InputPartType
    {
        Button,
        Wheel
    }

    /// <summary>
    /// The click state of a button; InputInfo packs each in a 4-bit slot.
    /// </summary>
    public enum ButtonStatus : byte
    {
        Nothing = 0,
        Down,
        Up,
        Click,
        DoubleDown,
        DoubleUp,
        DoubleClick,
        TripleDown,
        TripleUp,
        TripleClick,
        MultipleDown,
        MultipleUp,
        MultipleClick
    }

    /// <summary>
    /// The way the wheel rolls.
    /// </summary>
    public enum MouseWheelStatus : byte
    {
        Nothing = 0,
        Up,
        Down,
        Left,
        Right
    }

    /// <summary>
    /// Which of the two main mouse buttons are down.
    /// </summary>
    public enum MouseButtonDownStatus
    {
        NoSideDown,
        LeftSideDown,
        RightSideDown,
        BothSidesDown
    }

    /// <summary>
    /// The mouse parts InputInfo.Install installs; the left button always is.
    /// </summary>
    public enum MouseInstallationOptions
    {
        TwoButtons,
        TwoButtonsWithWheel,
        ThreeButtons,
        ThreeButtonsWithWheel,
        FiveButtonsWithWheel,
        FullFunction
    }

    /// <summary>
    /// The keyboard parts InputInfo.Install installs: the key tracer and the modifiers named.
    /// </summary>
    public enum KeyboardInstallationOptions
    {
        OnlyNonModifierKeys,
        CtrlAltShift,
        CtrlAltShiftWin,
        DoubleCtrlAltShift,
        DoubleCtrlAltShiftWin,
        FullFunction
    }

    [Flags]
    public enum Parts
    {
        LeftMouseButton = 1,
        RightMouseButton = 1 << 1,
        MiddleMouseButton = 1 << 2,
        X1MouseButton = 1 << 3,
        X2MouseButton = 1 << 4,
        MouseWheel = 1 << 5,
        PointTracer = 1 << 6,
        KeyTracer = 1 << 7,
        LeftCtrl = 1 << 8,
        RightCtrl = 1 << 9,
        LeftAlt = 1 << 10,
        RightAlt = 1 << 11,
        LeftShift = 1 << 12,
        RightShift = 1 << 13,
        LeftWin = 1 << 14,
        RightWin = 1 << 15,
        Fn = 1 << 16
    }

    /// <summary>
    /// A 128-bit input code: the button half and the modifier half.
    /// </summary>
    public struct Key128Bit
    {
        readonly ulong _first;
        readonly ulong _second;

        public Key128Bit(ulong first, ulong second)
        {
            _first = first;
            _second = second;
        }

        /// <summary>
        /// Both halves in hexadecimal, the first half first.
        /// </summary>
        public override string ToString()
        {
            return _first.ToString("X16") + _second.ToString("X16");
        }
    }

    /// <summary>
    /// Follows the pointer; moves within MoveSpeed milliseconds belong to one movement.
    /// </summary>
    public class PointerTracer
    {
        public PointerTracer(double moveSpeed)
        {
            MoveSpeed = moveSpeed;
        }

        public double MoveSpeed { get; set; }
    }

    /// <summary>
    /// Follows the keys typed; keys within KeyInSpeed milliseconds belong to one input.
    /// </summary>
    public class KeyTracer
    {
        public KeyTracer(double keyInSpeed)
        {
            KeyInSpeed = keyInSpeed;
        }

        public double KeyInSpeed { get; set; }
    }

    /// <summary>
    /// What an InputCommand does with its arguments.
    /// </summary>
    public enum ActionType : int
    {
        Empty,
        ShowMessageBox,
        Hotkey,
        Run,
        Dll,
        KeyStroke,
        InputStroke
    }

    /// <summary>
    /// The direction of a gesture stroke: the four diagonals, then the four straight ones.
    /// </summary>
    public enum MouseStrokeDirection : byte
    {
        TR = 1,
        TL,
        BR,
        BL,
        T,
        B,
        L,
        R,
        None = 99
    }

    public enum MouseStrokeType : byte
    {
        Line = 1,
        Convex,
        Concave
    }

    /// <summary>
    /// The stroke directions as the bytes the recognizer packs.
    /// </summary>
    static class DirectionType
    {
        public const byte TR = (byte)MouseStrokeDirection.TR;
        public const byte TL = (byte)MouseStrokeDirection.TL;
        public const byte BR = (byte)MouseStrokeDirection.BR;
        public const byte BL = (byte)MouseStrokeDirection.BL;
        public const byte T = (byte)MouseStrokeDirection.T;
        public const byte B = (byte)MouseStrokeDirection.B;
        public const byte L = (byte)MouseStrokeDirection.L;
        public const byte R = (byte)MouseStrokeDirection.R;
    }

    /// <summary>
    /// The stroke types as the bytes the recognizer packs.
    /// </summary>
    static class StrokeType
    {
        public const byte Line = (byte)MouseStrokeType.Line;
        public const byte Convex = (byte)MouseStrokeType.Convex;
        public const byte Concave = (byte)MouseStrokeType.Concave;
    }
}
