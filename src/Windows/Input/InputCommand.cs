using System;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using System.Windows.Forms;
using Microsoft.Win32.WinAPI;

namespace System.Windows.Input {
    public static class XInputExtensionForStream {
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
            if(Arguments.Contains(ClipBoardDelegate)) {
                if(StringEx.IsNullOrEmpty(selectedText))
                    selectedText = WindowAPI.GetSelectedTextOfActiveWindow();

                Arguments = Arguments.Replace(ClipBoardDelegate, selectedText);
            }

            switch(ActionType) {
                case ActionType.ShowMessageBox:
                    Console.WriteLine(Arguments);
                    break;
                case ActionType.Hotkey:
                    CommonShortcut cs =
                        (CommonShortcut)Enum.Parse(typeof(CommonShortcut), Arguments);

                    InputSimulator.SendInput(WindowAPI.GetActiveWindow(), cs, System.Windows.Forms.Cursor.Position);
                    break;
                case ActionType.Run:

                    return Process.Start(Arguments) != null;
                case ActionType.Dll:
                    string[] args = Arguments.Split(new string[] { InputCommand.ArgumentSeparator }, StringSplitOptions.RemoveEmptyEntries);

                    try {
                        var k = ReflectionEx.GetObject(args[0], args[1]);
                        k.GetType().GetMethod(args[2]).Invoke(k, new object[] { (args.Length == 3 ? null : args[3]) });
                        return true;
                    } catch {
                        return false;
                    }
                case ActionType.KeyStroke:
                    System.Windows.Forms.SendKeys.Send(Arguments);
                    return true;
                case ActionType.InputStroke:
                    string[] strokes = Arguments.Split(new char[] { '{', '}' }, StringSplitOptions.RemoveEmptyEntries);

                    foreach(string stroke in strokes) {
                        string[] parts = stroke.Split(new char[] { '_' }, StringSplitOptions.RemoveEmptyEntries);

                        switch(parts[0]) {
                            case "LCTRL":
                                break;
                        }
                    }
                    break;
                default:
                    throw new NotSupportedException();
            }

            return false;
        }
    }
}
