/*
 * Keeps the state of mouse and keyboard input as a set of optional parts: up to five buttons, a
 * wheel, pointer and key tracers, and a table of modifier keys keyed by virtual key code. Parts
 * exist only after an Install overload or a setter fills them, and until then the code and string
 * builders treat them as absent, with status 0. Installation turns mouse and keyboard presets into
 * Parts flags and creates one tracker per flag. GetInputCode packs the active part and every
 * status into a 128-bit value, and GetInputString renders the same state as bracketed text with
 * the modifiers first.
 */
using Microsoft.Win32.WinAPI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows;
using System.Windows.Input;

namespace System.Windows.Input
{
    public class InputInfo
    {
        /// <summary>
        /// Caps _modifiers: both RegisterModifier overloads throw once this many keys are
        /// registered, so sixteen is the most the table can hold.
        /// </summary>
        public const int MaxModifierCount = 16;
        private bool _error = false;
        /// <summary>
        /// Compared with == against each installed part in GetInputCode and GetInputString to pick
        /// the one reported as active; null means nothing has acted.
        /// </summary>
        private InputPart _actPart = null;
        /// <summary>
        /// Paired with _actPart so ActivePartChanged can tell whether the active part moved.
        /// </summary>
        private InputPart _prevActPart = null;
        /// <summary>
        /// Held as a raw native-sized integer and turned into a pointer only by LParameter.
        /// </summary>
        private nint _lparam = 0;
        private uint _wparam = 0;
        private ushort _latestInputMessage = 0;
        private nuint _extraMessage = 0;
        private uint _timeStamp = 0;
        /// <summary>
        /// Starts at NoSideDown and is exposed through ButtonDownStatus.
        /// </summary>
        private MouseButtonDownStatus _downStatus = MouseButtonDownStatus.NoSideDown;
        /// <summary>
        /// LeftButton is the one part every Install overload creates; the other parts stay null
        /// unless their flag is set or a caller assigns them.
        /// </summary>
        public InputButton LeftButton { get; set; } = null;
        public InputButton RightButton { get; set; } = null;
        public InputButton MiddleButton { get; set; } = null;
        public InputButton X1Button { get; set; } = null;
        public InputButton X2Button { get; set; } = null;
        public InputWheel Wheel { get; set; } = null;
        public PointerTracer PointerTracer { get; set; } = null;
        public KeyTracer KeyTracer { get; set; } = null;
        /// <summary>
        /// Maps a virtual key code to the button tracking that key. The order in which the table
        /// enumerates decides the text order in GetModificationString and which high slots
        /// GetModificationCode gives to keys it has no fixed place for.
        /// </summary>
        private Dictionary<uint, InputButton> _modifiers = new Dictionary<uint, InputButton>();
        /// <summary>
        /// Converts the WPF Key to its Win32 virtual key code and stores a new InputButton under
        /// it. Past MaxModifierCount it throws InvalidOperationException, with the message
        /// formatted from 16 and 17; a key already present makes Dictionary.Add throw instead.
        /// </summary>
        public void RegisterModifier(Key key, double clickSpeed, System.Drawing.Size clickSize, int maxClick)
        {
            if (_modifiers.Count < MaxModifierCount)
                _modifiers.Add((uint)KeyInterop.VirtualKeyFromKey(key), new InputButton(clickSpeed, clickSize, maxClick));
            else throw new InvalidOperationException(string.Format(System_Extension_Library.System.Windows.Input.System_Windows_Input.ERR_InputInfo_MaxNumberOfModifiers, MaxModifierCount, MaxModifierCount + 1));
        }
        /// <summary>
        /// Works like the Key overload but takes the code as given, so codes with no Key value,
        /// such as 255 used for Fn, can be registered.
        /// </summary>
        public void RegisterModifier(uint vKeyCode, double clickSpeed, System.Drawing.Size clickSize, int maxClick)
        {
            if (_modifiers.Count < MaxModifierCount)
                _modifiers.Add(vKeyCode, new InputButton(clickSpeed, clickSize, maxClick));
            else throw new InvalidOperationException(string.Format(System_Extension_Library.System.Windows.Input.System_Windows_Input.ERR_InputInfo_MaxNumberOfModifiers, MaxModifierCount, MaxModifierCount + 1));
        }
        /// <summary>
        /// Both overloads only test whether the code is a key of _modifiers, not whether that key
        /// is pressed.
        /// </summary>
        public bool IsModifierRegistered(Key key)
            => _modifiers.ContainsKey((uint)KeyInterop.VirtualKeyFromKey(key));
        public bool IsModifierRegistered(uint vKeyCode)
            => _modifiers.ContainsKey(vKeyCode);

        /// <summary>
        /// Returns the registered button's GetStatusCode, or 0 for a key that was never registered.
        /// </summary>
        public byte GetModifierStatus(Key key)
        {
            var vKey = (uint)KeyInterop.VirtualKeyFromKey(key);
            if (_modifiers.ContainsKey(vKey)) return _modifiers[vKey].GetStatusCode();
            else return 0;
        }
        public byte GetModifierStatus(uint vKeyCode)
        {
            if (_modifiers.ContainsKey(vKeyCode)) return _modifiers[vKeyCode].GetStatusCode();
            else return 0;
        }
        /// <summary>
        /// Removing a key that isn't registered does nothing, since Dictionary.Remove just returns
        /// false.
        /// </summary>
        public void UnregisterModifier(Key key)
            => _modifiers.Remove((uint)KeyInterop.VirtualKeyFromKey(key));
        /// <summary>
        /// Clears only the modifier table; the button, wheel and tracer parts are left as they are.
        /// </summary>
        public void UnregisterAllModifiers()
            => _modifiers.Clear();
        /// <summary>
        /// True as soon as any registered modifier reports IsPressed; with no modifiers registered
        /// it is false.
        /// </summary>
        public bool IsModified
        {
            get
            {
                foreach (var item in _modifiers.Values)
                {
                    if (item.IsPressed)
                        return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Packs every registered modifier's status code into one 64-bit value, with slots spaced
        /// four bits apart: LeftCtrl at bit 0, RightCtrl at 4, LeftAlt at 8, RightAlt at 12,
        /// LeftShift at 16, RightShift at 20, LWin at 24, RWin at 28 and code 255 at 32. For
        /// example, LeftCtrl with code 1 and RightShift with code 2 give 1 | 2&lt;&lt;20 =
        /// 0x200001.
        /// </summary>
        public ulong GetModificationCode()
        {
            ulong codes = 0;
            // Slots for keys outside the fixed list start at index 1, so the first such key lands
            // at bit 36 and the next at bit 40, in the order the dictionary enumerates them.
            int otherModifierIdx = 1;
            foreach (var item in _modifiers)
            {
                if (item.Key == KeyInterop.VirtualKeyFromKey(Key.LeftCtrl))
                {
                    codes |= GetModifierStatus(Key.LeftCtrl);
                }
                else if (item.Key == KeyInterop.VirtualKeyFromKey(Key.RightCtrl))
                {
                    codes |= (ulong)GetModifierStatus(Key.RightCtrl) << 4;
                }
                else if (item.Key == KeyInterop.VirtualKeyFromKey(Key.LeftAlt))
                {
                    codes |= (ulong)GetModifierStatus(Key.LeftAlt) << 8;
                }
                else if (item.Key == KeyInterop.VirtualKeyFromKey(Key.RightAlt))
                {
                    codes |= (ulong)GetModifierStatus(Key.RightAlt) << 12;
                }
                else if (item.Key == KeyInterop.VirtualKeyFromKey(Key.LeftShift))
                {
                    codes |= (ulong)GetModifierStatus(Key.LeftShift) << 16;
                }
                else if (item.Key == KeyInterop.VirtualKeyFromKey(Key.RightShift))
                {
                    codes |= (ulong)GetModifierStatus(Key.RightShift) << 20;
                }
                else if (item.Key == KeyInterop.VirtualKeyFromKey(Key.LWin))
                {
                    codes |= (ulong)GetModifierStatus(Key.LWin) << 24;
                }
                else if (item.Key == KeyInterop.VirtualKeyFromKey(Key.RWin))
                {
                    codes |= (ulong)GetModifierStatus(Key.RWin) << 28;
                }
                else if (item.Key == 255u)
                {
                    codes |= (ulong)GetModifierStatus(255u) << 32;
                }
                else
                {
                    codes |= ((ulong)item.Value.GetStatusCode() << (32 + otherModifierIdx * 4));
                    otherModifierIdx++;
                }
            }
            return codes;
        }
        public bool Error
        {
            get { return _error; }
        }
        /// <summary>
        /// Compares the two parts with !=, so two nulls count as unchanged.
        /// </summary>
        public bool ActivePartChanged
        {
            get { return _prevActPart != _actPart; }
        }
        public InputPart PreviousActivePart
        {
            get { return _prevActPart; }
        }
        public InputPart ActivePart
        {
            get { return _actPart; }
        }
        /// <summary>
        /// Reinterprets the stored _lparam value as a pointer to a MouseLowLevelHookStruct without
        /// copying anything, so reads go to whatever memory that address names, and callers need an
        /// unsafe context.
        /// </summary>
        public unsafe MouseLowLevelHookStruct* LParameter
        {
            get { return (MouseLowLevelHookStruct*)_lparam; }
        }
        /// <summary>
        /// Like SystemInputMessage, ExtraMessage and TimeStamp, this returns its stored field
        /// unchanged.
        /// </summary>
        public uint WParameter
        {
            get { return _wparam; }
        }
        public ushort SystemInputMessage
        {
            get { return _latestInputMessage; }
        }
        public nuint ExtraMessage
        {
            get { return _extraMessage; }
        }
        public uint TimeStamp
        {
            get { return _timeStamp; }
        }

        /// <summary>
        /// Builds parts from a Parts flag set: LeftButton always, and every other part only when
        /// its flag is present. Each flagged part is replaced by a new instance, while parts whose
        /// flag is absent keep whatever they held before. Modifiers go through RegisterModifier, so
        /// a second Install with the same modifier flags throws on the duplicate key, after the
        /// parts above it have already been replaced.
        /// </summary>
        public void Install(double clickSpeed, System.Drawing.Size clickSize, int maxClick, double rollSpeed, double moveSpeed, double keyInSpeed, Parts partsToInstall)
        {
            LeftButton = new InputButton(clickSpeed, clickSize, maxClick);
            if ((partsToInstall & Parts.KeyTracer) == Parts.KeyTracer)
            {
                KeyTracer = new KeyTracer(keyInSpeed);
            }
            if ((partsToInstall & Parts.RightMouseButton) == Parts.RightMouseButton)
            {
                RightButton = new InputButton(clickSpeed, clickSize, maxClick);
            }
            if ((partsToInstall & Parts.MiddleMouseButton) == Parts.MiddleMouseButton)
            {
                MiddleButton = new InputButton(clickSpeed, clickSize, maxClick);
            }
            if ((partsToInstall & Parts.MouseWheel) == Parts.MouseWheel)
            {
                Wheel = new InputWheel(rollSpeed);
            }
            if ((partsToInstall & Parts.PointTracer) == Parts.PointTracer)
            {
                PointerTracer = new PointerTracer(moveSpeed);
            }
            if ((partsToInstall & Parts.X1MouseButton) == Parts.X1MouseButton)
            {
                X1Button = new InputButton(clickSpeed, clickSize, maxClick);
            }
            if ((partsToInstall & Parts.X2MouseButton) == Parts.X2MouseButton)
            {
                X2Button = new InputButton(clickSpeed, clickSize, maxClick);
            }
            if ((partsToInstall & Parts.LeftCtrl) == Parts.LeftCtrl)
            {
                RegisterModifier(Key.LeftCtrl, clickSpeed, clickSize, maxClick);
            }
            if ((partsToInstall & Parts.RightCtrl) == Parts.RightCtrl)
            {
                RegisterModifier(Key.RightCtrl, clickSpeed, clickSize, maxClick);
            }
            if ((partsToInstall & Parts.LeftAlt) == Parts.LeftAlt)
            {
                RegisterModifier(Key.LeftAlt, clickSpeed, clickSize, maxClick);
            }
            if ((partsToInstall & Parts.RightAlt) == Parts.RightAlt)
            {
                RegisterModifier(Key.RightAlt, clickSpeed, clickSize, maxClick);
            }
            if ((partsToInstall & Parts.LeftShift) == Parts.LeftShift)
            {
                RegisterModifier(Key.LeftShift, clickSpeed, clickSize, maxClick);
            }
            if ((partsToInstall & Parts.RightShift) == Parts.RightShift)
            {
                RegisterModifier(Key.RightShift, clickSpeed, clickSize, maxClick);
            }
            if ((partsToInstall & Parts.LeftWin) == Parts.LeftWin)
            {
                RegisterModifier(Key.LWin, clickSpeed, clickSize, maxClick);
            }
            if ((partsToInstall & Parts.RightWin) == Parts.RightWin)
            {
                RegisterModifier(Key.RWin, clickSpeed, clickSize, maxClick);
            }
            // Fn has no Key value, so it is registered under code 255, which GetModificationCode
            // reads back at bit 32.
            if ((partsToInstall & Parts.Fn) == Parts.Fn)
            {
                RegisterModifier(255u, clickSpeed, clickSize, maxClick);
            }
        }
        /// <summary>
        /// Fills the timing arguments from the system double-click settings. Click, roll and move
        /// speed each get half the double-click time, key-in speed gets the full time, and the
        /// click area is the double-click size, with a limit of 3 clicks. DoubleClickTime is an
        /// int, so the halving truncates: 501 gives 250.
        /// </summary>
        public void Install(MouseInstallationOptions options1, KeyboardInstallationOptions options2)
        {
            Install(Forms.SystemInformation.DoubleClickTime / 2, Forms.SystemInformation.DoubleClickSize, 3, Forms.SystemInformation.DoubleClickTime / 2, Forms.SystemInformation.DoubleClickTime / 2, Forms.SystemInformation.DoubleClickTime, options1, options2);
        }
        /// <summary>
        /// Installs every mouse and keyboard part, including PointTracer and the Fn modifier.
        /// </summary>
        public void Install()
        {
            Install(MouseInstallationOptions.FullFunction, KeyboardInstallationOptions.FullFunction);
        }
        /// <summary>
        /// LeftMouseButton is always included, and each option value adds the parts its name
        /// says; values not listed add nothing. Delegates to the flags overload, so a modifier that is
        /// already registered makes this throw too.
        /// </summary>
        public void Install(double clickSpeed, System.Drawing.Size clickSize, int maxClick, double rollSpeed, double moveSpeed, double keyInSpeed, MouseInstallationOptions options1, KeyboardInstallationOptions options2)
        {
            Parts mergedParts = Parts.LeftMouseButton;
            switch (options1)
            {
                case MouseInstallationOptions.TwoButtons:
                    mergedParts |= Parts.RightMouseButton;
                    break;

                case MouseInstallationOptions.TwoButtonsWithWheel:
                    mergedParts |= Parts.RightMouseButton | Parts.MouseWheel;
                    break;

                case MouseInstallationOptions.ThreeButtons:
                    mergedParts |= Parts.RightMouseButton | Parts.MiddleMouseButton;
                    break;

                case MouseInstallationOptions.ThreeButtonsWithWheel:
                    mergedParts |= Parts.RightMouseButton | Parts.MiddleMouseButton | Parts.MouseWheel;
                    break;

                case MouseInstallationOptions.FiveButtonsWithWheel:
                    mergedParts |= Parts.RightMouseButton | Parts.MiddleMouseButton | Parts.X1MouseButton | Parts.X2MouseButton | Parts.MouseWheel;
                    break;

                // FullFunction is the only mouse preset that adds PointTracer.
                case MouseInstallationOptions.FullFunction:
                    mergedParts |= Parts.RightMouseButton | Parts.MiddleMouseButton | Parts.X1MouseButton | Parts.X2MouseButton | Parts.MouseWheel | Parts.PointTracer;
                    break;

                default:
                    break;
            }
            // Every named keyboard preset adds KeyTracer; they differ in which modifiers come with
            // it, and only FullFunction adds Fn.
            switch (options2)
            {
                case KeyboardInstallationOptions.OnlyNonModifierKeys:
                    mergedParts |= Parts.KeyTracer;
                    break;

                case KeyboardInstallationOptions.CtrlAltShift:
                    mergedParts |= Parts.KeyTracer | Parts.LeftCtrl | Parts.LeftAlt | Parts.LeftShift;
                    break;

                case KeyboardInstallationOptions.CtrlAltShiftWin:
                    mergedParts |= Parts.KeyTracer | Parts.LeftCtrl | Parts.LeftAlt | Parts.LeftShift | Parts.LeftWin;
                    break;

                case KeyboardInstallationOptions.DoubleCtrlAltShift:
                    mergedParts |= Parts.KeyTracer | Parts.LeftCtrl | Parts.RightCtrl | Parts.LeftAlt | Parts.RightAlt | Parts.LeftShift | Parts.RightShift;
                    break;

                case KeyboardInstallationOptions.DoubleCtrlAltShiftWin:
                    mergedParts |= Parts.KeyTracer | Parts.LeftCtrl | Parts.RightCtrl | Parts.LeftAlt | Parts.RightAlt | Parts.LeftShift | Parts.RightShift | Parts.LeftWin | Parts.RightWin;
                    break;

                case KeyboardInstallationOptions.FullFunction:
                    mergedParts |= Parts.KeyTracer | Parts.LeftCtrl | Parts.RightCtrl | Parts.LeftAlt | Parts.RightAlt | Parts.LeftShift | Parts.RightShift | Parts.LeftWin | Parts.RightWin | Parts.Fn;
                    break;

                default:
                    break;
            }

            Install(clickSpeed, clickSize, maxClick, rollSpeed, moveSpeed, keyInSpeed, mergedParts);
        }
        /// <summary>
        /// Resets the five buttons and the wheel where they are installed; the tracers, the
        /// modifier table and the active part are not touched.
        /// </summary>
        public void Reset()
        {
            if (LeftButton != null)
                LeftButton.Reset();
            if (RightButton != null)
                RightButton.Reset();
            if (MiddleButton != null)
                MiddleButton.Reset();
            if (X1Button != null)
                X1Button.Reset();
            if (X2Button != null)
                X2Button.Reset();
            if (Wheel != null)
                Wheel.Reset();
        }
        /// <summary>
        /// Returns the button state as the first half of a Key128Bit and GetModificationCode as the
        /// second. The low four bits name the active part, 1 for left through 6 for wheel, and each
        /// part's status code follows at bits 4, 8, 12, 16, 20 and 24 in that order. For example,
        /// LeftButton active with code 2 and RightButton at code 1 give 1 | 2&lt;&lt;4 | 1&lt;&lt;8
        /// = 0x121.
        /// </summary>
        public Key128Bit GetInputCode()
        {
            // An absent part puts 0 in its slot.
            ulong left = (ulong)(LeftButton != null ? LeftButton.GetStatusCode() : 0);
            ulong right = (ulong)(RightButton != null ? RightButton.GetStatusCode() : 0);
            ulong middle = (ulong)(MiddleButton != null ? MiddleButton.GetStatusCode() : 0);
            ulong x1 = (ulong)(X1Button != null ? X1Button.GetStatusCode() : 0);
            ulong x2 = (ulong)(X2Button != null ? X2Button.GetStatusCode() : 0);
            ulong wheel = (ulong)(Wheel != null ? Wheel.GetStatusCode() : 0);
            // When no part has acted, or no branch below matches the active part, the button half
            // stays 0 whatever the button states are.
            ulong btnStatus = 0;
            if (_actPart == null)
                return new Key128Bit(btnStatus, GetModificationCode());
            if (_actPart == LeftButton)
            {
                btnStatus = 1ul | (left << 4) | (right << 8) | (middle << 12) | (x1 << 16) | (x2 << 20) | (wheel << 24);
            }
            else if (_actPart == RightButton)
            {
                btnStatus = 2ul | (left << 4) | (right << 8) | (middle << 12) | (x1 << 16) | (x2 << 20) | (wheel << 24);
            }
            else if (_actPart == MiddleButton)
            {
                btnStatus = 3ul | (left << 4) | (right << 8) | (middle << 12) | (x1 << 16) | (x2 << 20) | (wheel << 24);
            }
            else if (_actPart == X1Button)
            {
                btnStatus = 4ul | (left << 4) | (right << 8) | (middle << 12) | (x1 << 16) | (x2 << 20) | (wheel << 24);
            }
            else if (_actPart == X2Button)
            {
                btnStatus = 5ul | (left << 4) | (right << 8) | (middle << 12) | (x1 << 16) | (x2 << 20) | (wheel << 24);
            }
            else if (_actPart == Wheel)
            {
                btnStatus = 6ul | (left << 4) | (right << 8) | (middle << 12) | (x1 << 16) | (x2 << 20) | (wheel << 24);
            }
            var modCode = GetModificationCode();
            return new Key128Bit(btnStatus, modCode);
        }
        /// <summary>
        /// Lists each registered modifier whose Status is non-zero as [name_status], in dictionary
        /// order, and returns an empty string when none is. The eight named keys print their Key
        /// name, while any other code, including 255, prints as a number: LeftCtrl at status 1 and
        /// code 255 at status 2 give "[LeftCtrl_1][255_2]".
        /// </summary>
        public string GetModificationString()
        {
            StringBuilder stb = new StringBuilder();
            foreach (var item in _modifiers)
            {
                if (item.Key == KeyInterop.VirtualKeyFromKey(Key.LeftCtrl))
                {
                    if (item.Value.Status != 0)
                        stb.AppendFormat("[{0}_{1}]", Key.LeftCtrl, item.Value.Status);
                }
                else if (item.Key == KeyInterop.VirtualKeyFromKey(Key.RightCtrl))
                {
                    if (item.Value.Status != 0)
                        stb.AppendFormat("[{0}_{1}]", Key.RightCtrl, item.Value.Status);
                }
                else if (item.Key == KeyInterop.VirtualKeyFromKey(Key.LeftAlt))
                {
                    if (item.Value.Status != 0)
                        stb.AppendFormat("[{0}_{1}]", Key.LeftAlt, item.Value.Status);
                }
                else if (item.Key == KeyInterop.VirtualKeyFromKey(Key.RightAlt))
                {
                    if (item.Value.Status != 0)
                        stb.AppendFormat("[{0}_{1}]", Key.RightAlt, item.Value.Status);
                }
                else if (item.Key == KeyInterop.VirtualKeyFromKey(Key.LeftShift))
                {
                    if (item.Value.Status != 0)
                        stb.AppendFormat("[{0}_{1}]", Key.LeftShift, item.Value.Status);
                }
                else if (item.Key == KeyInterop.VirtualKeyFromKey(Key.RightShift))
                {
                    if (item.Value.Status != 0)
                        stb.AppendFormat("[{0}_{1}]", Key.RightShift, item.Value.Status);
                }
                else if (item.Key == KeyInterop.VirtualKeyFromKey(Key.LWin))
                {
                    if (item.Value.Status != 0)
                        stb.AppendFormat("[{0}_{1}]", Key.LWin, item.Value.Status);
                }
                else if (item.Key == KeyInterop.VirtualKeyFromKey(Key.RWin))
                {
                    if (item.Value.Status != 0)
                        stb.AppendFormat("[{0}_{1}]", Key.RWin, item.Value.Status);
                }
                else
                {
                    if (item.Value.Status != 0)
                        stb.AppendFormat("[{0}_{1}]", item.Key, item.Value.Status);
                }
            }
            return stb.ToString();
        }
        /// <summary>
        /// Puts the modifier text first. After it comes every other installed part with a non-zero
        /// Status, in the fixed order left, right, middle, X1, X2, wheel, and the active part goes
        /// last even at status 0. For example: "[LeftCtrl_1][RightButton_1][LeftButton_2]". When no
        /// part has acted, only the modifier text is returned.
        /// </summary>
        public string GetInputString()
        {
            StringBuilder stb = new StringBuilder();
            if (_actPart == null)
                return GetModificationString();
            // Each branch lists the other parts in the same fixed order and then appends the
            // active one unconditionally. The active part needs no null check, because _actPart is
            // non-null here and equals it. An active part that matches no branch leaves the
            // builder empty, so only the modifier text comes back.
            if (_actPart == LeftButton)
            {
                if (RightButton != null && RightButton.Status != 0)
                    stb.Append($"[{nameof(RightButton)}_{RightButton.Status}]");
                if (MiddleButton != null && MiddleButton.Status != 0)
                    stb.Append($"[{nameof(MiddleButton)}_{MiddleButton.Status}]");
                if (X1Button != null && X1Button.Status != 0)
                    stb.Append($"[{nameof(X1Button)}_{X1Button.Status}]");
                if (X2Button != null && X2Button.Status != 0)
                    stb.Append($"[{nameof(X2Button)}_{X2Button.Status}]");
                if (Wheel != null && Wheel.Status != 0)
                    stb.Append($"[{nameof(Wheel)}_{Wheel.Status}]");
                stb.Append($"[{nameof(LeftButton)}_{LeftButton.Status}]");
            }
            else if (_actPart == RightButton)
            {
                if (LeftButton != null && LeftButton.Status != 0)
                    stb.Append($"[{nameof(LeftButton)}_{LeftButton.Status}]");
                if (MiddleButton != null && MiddleButton.Status != 0)
                    stb.Append($"[{nameof(MiddleButton)}_{MiddleButton.Status}]");
                if (X1Button != null && X1Button.Status != 0)
                    stb.Append($"[{nameof(X1Button)}_{X1Button.Status}]");
                if (X2Button != null && X2Button.Status != 0)
                    stb.Append($"[{nameof(X2Button)}_{X2Button.Status}]");
                if (Wheel != null && Wheel.Status != 0)
                    stb.Append($"[{nameof(Wheel)}_{Wheel.Status}]");
                stb.Append($"[{nameof(RightButton)}_{RightButton.Status}]");
            }
            else if (_actPart == MiddleButton)
            {
                if (LeftButton != null && LeftButton.Status != 0)
                    stb.Append($"[{nameof(LeftButton)}_{LeftButton.Status}]");
                if (RightButton != null && RightButton.Status != 0)
                    stb.Append($"[{nameof(RightButton)}_{RightButton.Status}]");
                if (X1Button != null && X1Button.Status != 0)
                    stb.Append($"[{nameof(X1Button)}_{X1Button.Status}]");
                if (X2Button != null && X2Button.Status != 0)
                    stb.Append($"[{nameof(X2Button)}_{X2Button.Status}]");
                if (Wheel != null && Wheel.Status != 0)
                    stb.Append($"[{nameof(Wheel)}_{Wheel.Status}]");
                stb.Append($"[{nameof(MiddleButton)}_{MiddleButton.Status}]");
            }
            else if (_actPart == X1Button)
            {
                if (LeftButton != null && LeftButton.Status != 0)
                    stb.Append($"[{nameof(LeftButton)}_{LeftButton.Status}]");
                if (RightButton != null && RightButton.Status != 0)
                    stb.Append($"[{nameof(RightButton)}_{RightButton.Status}]");
                if (MiddleButton != null && MiddleButton.Status != 0)
                    stb.Append($"[{nameof(MiddleButton)}_{MiddleButton.Status}]");
                if (X2Button != null && X2Button.Status != 0)
                    stb.Append($"[{nameof(X2Button)}_{X2Button.Status}]");
                if (Wheel != null && Wheel.Status != 0)
                    stb.Append($"[{nameof(Wheel)}_{Wheel.Status}]");
                stb.Append($"[{nameof(X1Button)}_{X1Button.Status}]");
            }
            else if (_actPart == X2Button)
            {
                if (LeftButton != null && LeftButton.Status != 0)
                    stb.Append($"[{nameof(LeftButton)}_{LeftButton.Status}]");
                if (RightButton != null && RightButton.Status != 0)
                    stb.Append($"[{nameof(RightButton)}_{RightButton.Status}]");
                if (MiddleButton != null && MiddleButton.Status != 0)
                    stb.Append($"[{nameof(MiddleButton)}_{MiddleButton.Status}]");
                if (X1Button != null && X1Button.Status != 0)
                    stb.Append($"[{nameof(X1Button)}_{X1Button.Status}]");
                if (Wheel != null && Wheel.Status != 0)
                    stb.Append($"[{nameof(Wheel)}_{Wheel.Status}]");
                stb.Append($"[{nameof(X2Button)}_{X2Button.Status}]");
            }
            else if (_actPart == Wheel)
            {
                if (LeftButton != null && LeftButton.Status != 0)
                    stb.Append($"[{nameof(LeftButton)}_{LeftButton.Status}]");
                if (RightButton != null && RightButton.Status != 0)
                    stb.Append($"[{nameof(RightButton)}_{RightButton.Status}]");
                if (MiddleButton != null && MiddleButton.Status != 0)
                    stb.Append($"[{nameof(MiddleButton)}_{MiddleButton.Status}]");
                if (X1Button != null && X1Button.Status != 0)
                    stb.Append($"[{nameof(X1Button)}_{X1Button.Status}]");
                if (X2Button != null && X2Button.Status != 0)
                    stb.Append($"[{nameof(X2Button)}_{X2Button.Status}]");
                stb.Append($"[{nameof(Wheel)}_{Wheel.Status}]");
            }
            return GetModificationString() + stb.ToString();
        }

        /// <summary>
        /// Returns the stored value without working it out from the button parts.
        /// </summary>
        public MouseButtonDownStatus ButtonDownStatus
        {
            get { return _downStatus; }
        }

        /// <summary>
        /// Puts GetInputCode and GetInputString on separate CRLF-ended lines, then after a blank
        /// line adds the active part's own ToString, which is empty when nothing has acted.
        /// </summary>
        public override string ToString()
        {
            return $"InputCode: {GetInputCode()}\r\nInputString: {GetInputString()}\r\n\r\n{_actPart}";
        }
    }
}
