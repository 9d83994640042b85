using System;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using System.Windows.Forms;
using Microsoft.Win32.WinAPI;

namespace System.Windows.Input {
    public static class XInputExtensionForStream {
        /// <summary>
        /// The write order, Int32 action type and then arguments, must match ReadInputCommand.
        /// </summary>
        public static void WriteInputCommand(this System.IO.Stream s, InputCommand cmd) {
            s.WriteInt32((int)cmd.ActionType);
            s.WriteString(cmd.Arguments, null, 0, false, true);
        }

        public static InputCommand ReadInputCommand(this System.IO.Stream s) {
            return new InputCommand((ActionType)s.ReadInt32(), s.ReadString(true));
        }

        public static MouseGestureRecognizer ReadMouseGuestureRecognizer(this System.IO.Stream s) {
            MouseGestureRecognizer mgr = new MouseGestureRecognizer();
            mgr.LoadFromStream(s);

            return mgr;
        }

        public static void WriteMouseGuestureRecognizer(this System.IO.Stream s, MouseGestureRecognizer mgr) {
            mgr.SaveToStream(s);
        }
    }

    /// <summary>
    /// One action with its string arguments. The ClipBoardDelegate placeholder is filled with the
    /// selected text of the active window when the command runs.
    /// </summary>
    public class InputCommand {
        public const string ClipBoardDelegate = "%clipboard%";
        public const string ArgumentSeparator = ",";

        public ActionType ActionType { get; set; }
        public string Arguments { get; set; }

        public InputCommand(ActionType type, string arguments) {
            ActionType = type;
            Arguments = arguments;
        }

        public InputCommand() {
            ActionType = ActionType.Empty;
        }

        public bool Execute() {
            string selectedText = null;
            // The placeholder stays in Arguments, so each run takes the selection of the moment.
            string arguments = Arguments;
            if(arguments.Contains(ClipBoardDelegate)) {
                if(StringEx.IsNullOrEmpty(selectedText))
                    selectedText = WindowAPI.GetSelectedTextOfActiveWindow();

                arguments = arguments.Replace(ClipBoardDelegate, selectedText);
            }

            // True is returned only by Run when Process.Start returns a process, by Dll when the
            // call completes, and by KeyStroke. ShowMessageBox, Hotkey and InputStroke return
            // false even when they run.
            switch(ActionType) {
                case ActionType.ShowMessageBox:
                    System.Windows.Forms.MessageBox.Show(arguments);
                    break;
                case ActionType.Hotkey:
                    // The arguments must name a CommonShortcut member, or Enum.Parse throws.
                    CommonShortcut shortcut =
                        (CommonShortcut)Enum.Parse(typeof(CommonShortcut), arguments);

                    InputSimulator.SendInput(WindowAPI.GetActiveWindow(), shortcut, System.Windows.Forms.Cursor.Position);
                    break;
                case ActionType.Run:

                    return Process.Start(arguments) != null;
                case ActionType.Dll:
                    // The first two parts go to ReflectionEx.GetObject, the third names a public
                    // method, and an optional fourth is passed as its single argument. Empty parts
                    // are dropped. Any failure, including too few parts, returns false.
                    string[] args = arguments.Split(new string[] { InputCommand.ArgumentSeparator }, StringSplitOptions.RemoveEmptyEntries);

                    try {
                        var target = ReflectionEx.GetObject(args[0], args[1]);
                        target.GetType().GetMethod(args[2]).Invoke(target, new object[] { (args.Length == 3 ? null : args[3]) });
                        return true;
                    } catch {
                        return false;
                    }
                case ActionType.KeyStroke:
                    // The arguments use SendKeys syntax.
                    System.Windows.Forms.SendKeys.Send(arguments);
                    return true;
                case ActionType.InputStroke:
                    string[] strokes = arguments.Split(new char[] { '{', '}' }, StringSplitOptions.RemoveEmptyEntries);

                    foreach(string stroke in strokes) {
                        string[] parts = stroke.Split(new char[] { '_' }, StringSplitOptions.RemoveEmptyEntries);

                        switch(parts[0]) {
                            case "LCTRL":
                                break;
                        }
                    }
                    break;
                default:
                    // Empty and any unlisted action type end up here.
                    throw new NotSupportedException();
            }

            return false;
        }
    }
}
