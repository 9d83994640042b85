using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Input;
using Microsoft.Win32.WinAPI;
using Xunit;

namespace Tests
{
    public class DllTarget
    {
        public static readonly List<string> Calls = new List<string>();
        public void Run(string argument) { Calls.Add(argument ?? "none"); }
    }

    public class InputTests
    {
        /// <summary>
        /// Cast to uint so timestamps wrap the same way as the unsigned times InputButton takes.
        /// </summary>
        static uint Now { get { return (uint)Environment.TickCount; } }

        static ButtonStatus Press(InputButton b, uint ts, bool up)
        {
            Assert.True(b.Update(ts, new Point(5, 5), up ? 1 : 0, null));
            return b.Status;
        }

        [Fact]
        public void ClickSequencesRestartPastMaxClick()
        {
            var b = new InputButton(400, new Size(4, 4), 3);
            // Starting 300 ms back keeps all timestamps, 20 ms apart, at or before the current
            // tick.
            uint t = Now - 300;
            var seen = new List<ButtonStatus>();
            for (int i = 0; i < 5; i++)
            {
                // With a maximum of 3, the seventh press restarts the sequence at Down.
                seen.Add(Press(b, t += 20, false));
                seen.Add(Press(b, t += 20, true));
            }
            Assert.Equal("Down Click DoubleDown DoubleClick TripleDown TripleClick Down Click DoubleDown DoubleClick", string.Join(" ", seen));
            Assert.Equal(2, b.ClickLevel);
            // A release while already up reports no change.
            Assert.False(b.Update(t += 20, new Point(5, 5), 1, null));
            var slow = new InputButton(400, new Size(4, 4), 3);
            // Releasing 1100 ms after the press, well past 400, gives Up instead of Click.
            Press(slow, Now - 1200, false);
            Assert.Equal(ButtonStatus.Up, Press(slow, Now - 100, true));
            Assert.Equal(ButtonStatus.Down, Press(slow, Now - 50, false));
            Assert.Equal(ButtonStatus.Click, Press(slow, Now - 40, true));
        }

        [Fact]
        public void WheelRollsCount()
        {
            var w = new InputWheel(400);
            uint t = Now;
            w.Update(t, Point.Empty, (int)MouseWheelStatus.Up, 120);
            w.Update(t += 50, Point.Empty, (int)MouseWheelStatus.Up, 120);
            Assert.Equal(2, w.ContinualRollCount);
            w.Update(t += 50, Point.Empty, (int)MouseWheelStatus.Down, -120);
            Assert.Equal(1, w.ContinualRollCount);
            Assert.Equal(-120, w.WheelDelta);
            Assert.Equal((byte)MouseWheelStatus.Down, w.GetStatusCode());
            // A timestamp far from the previous roll leaves the status at Nothing.
            w.Update(0xFFFFFF00u, Point.Empty, (int)MouseWheelStatus.Up, 120);
            Assert.Equal(MouseWheelStatus.Nothing, w.Status);
            w.Reset();
            Assert.Equal(MouseWheelStatus.Nothing, w.Status);
        }

        [Fact]
        public void ModifiersByVirtualKeyAndInstallation()
        {
            var info = new InputInfo();
            // This fills the table from 0x100 upward; one more registration must throw with a
            // message naming the limit.
            for (uint k = 0; k < InputInfo.MaxModifierCount; k++)
                info.RegisterModifier(0x100 + k, 400, new Size(4, 4), 2);
            Assert.True(info.IsModifierRegistered(0x10Fu));
            Assert.Equal(0, info.GetModifierStatus(0x100u));
            Assert.False(info.IsModified);
            var full = Assert.Throws<InvalidOperationException>(() => info.RegisterModifier(0x200, 400, new Size(4, 4), 2));
            Assert.Contains(InputInfo.MaxModifierCount.ToString(), full.Message);
            info.UnregisterAllModifiers();

            info.Install(MouseInstallationOptions.TwoButtonsWithWheel, KeyboardInstallationOptions.OnlyNonModifierKeys);
            Assert.NotNull(info.RightButton);
            Assert.NotNull(info.Wheel);
            Assert.Null(info.MiddleButton);
            Assert.NotNull(info.KeyTracer);
            // No part has acted yet, and the middle and X buttons are not installed.
            Assert.Equal("00000000000000000000000000000000", info.GetInputCode().ToString());
            Assert.Equal("", info.GetInputString());
            Assert.StartsWith("InputCode: ", info.ToString());
            var five = new InputInfo();
            five.Install(MouseInstallationOptions.FiveButtonsWithWheel, KeyboardInstallationOptions.OnlyNonModifierKeys);
            Assert.True(new object[] { five.MiddleButton, five.X1Button, five.X2Button, five.Wheel }.All(p => p != null));
            Assert.Null(five.PointerTracer);
            Assert.Equal("00000000000000000000000000000000", five.GetInputCode().ToString());
            Assert.Equal("", five.GetInputString());
        }

        [Fact]
        public void CommandsRunAndRoundTrip()
        {
            var dll = typeof(DllTarget).Assembly.Location;
            DllTarget.Calls.Clear();
            // The format is path, type, method and an optional argument. Without the argument, Run
            // receives null, recorded as "none".
            Assert.True(new InputCommand(ActionType.Dll, dll + ",Tests.DllTarget,Run").Execute());
            Assert.True(new InputCommand(ActionType.Dll, dll + ",Tests.DllTarget,Run,x").Execute());
            // A missing method returns false instead of throwing.
            Assert.False(new InputCommand(ActionType.Dll, dll + ",Tests.DllTarget,Missing").Execute());
            Assert.Equal(new[] { "none", "x" }, DllTarget.Calls);
            Assert.True(new InputCommand(ActionType.Run, "true").Execute());
            Assert.False(new InputCommand(ActionType.Hotkey, "Copy").Execute());
            // A known hotkey name returns false here; an unknown name throws.
            Assert.Throws<ArgumentException>(() => new InputCommand(ActionType.Hotkey, "Nope").Execute());
            // The placeholder is resolved on each Execute, so each run sees the current clipboard
            // text.
            var picked = new InputCommand(ActionType.Dll, dll + ",Tests.DllTarget,Run," + InputCommand.ClipBoardDelegate);
            Clipboard.SetText("first");
            picked.Execute();
            Clipboard.SetText("second");
            picked.Execute();
            Assert.Equal(new[] { "none", "x", "first", "second" }, DllTarget.Calls);
            Assert.Equal(5u, InputSimulator.SendInput(WindowAPI.GetActiveWindow(), CommonShortcut.Paste, new Point(10, 10)));

            var ms = new MemoryStream();
            // A comma inside Run arguments must survive the round trip.
            ms.WriteInputCommand(new InputCommand(ActionType.Run, "echo,a"));
            ms.SeekToBegin();
            var back = ms.ReadInputCommand();
            Assert.Equal(ActionType.Run, back.ActionType);
            Assert.Equal("echo,a", back.Arguments);
        }

        /// <summary>
        /// 21 points going right from (10, 10) to (110, 10), then 20 going down to (110, 110).
        /// `last` repeats the end point.
        /// </summary>
        static List<Point> RightThenDown(int last = 0)
        {
            var points = Enumerable.Range(0, 21).Select(i => new Point(10 + i * 5, 10)).ToList();
            points.AddRange(Enumerable.Range(1, 20).Select(i => new Point(110, 10 + i * 5)));
            points.AddRange(Enumerable.Repeat(points.Last(), last));
            return points;
        }

        static string Strokes(MouseGesture g)
        {
            return string.Join(" ", g.Strokes.TakeWhile(s => s != null).Select(s => s.Direction + ":" + s.StrokeType));
        }

        [Fact]
        public void GesturesRecognisedSavedAndLoaded()
        {
            var r = new MouseGestureRecognizer();
            // Two points are too few for a gesture, so the result is null.
            Assert.Null(r.Analyze(RightThenDown().Take(2).ToList()));
            var g = r.Analyze(RightThenDown());
            Assert.Equal("R:Line B:Line", Strokes(g));
            // Repeated end points must not add a stroke.
            Assert.Equal("R:Line B:Line", Strokes(r.Analyze(RightThenDown(3))));
            r.AddGesture(g, "right-down");
            // A non-default value, so the round trip shows the setting is saved.
            r.HorizontalLineAmbiguity = 0.16;
            var ms = new MemoryStream();
            ms.WriteMouseGuestureRecognizer(r);
            ms.SeekToBegin();
            var back = ms.ReadMouseGuestureRecognizer();
            Assert.Equal(r.HorizontalLineAmbiguity, back.HorizontalLineAmbiguity);
            Assert.Equal("right-down", back.Analyze(RightThenDown()).SuggestedOutput);
            Assert.Equal(new[] { "right-down" }, back.AllGestures);
            back.RenameGesture("right-down", "rd");
            Assert.Equal(new[] { g.Trait }, back.GetCodes("rd"));
            back.RemoveGesture(g);
            // With no gestures left, AllGestures is null, not empty.
            Assert.Null(back.AllGestures);
            Assert.Contains("Direction = R", g.ToString());
        }

        [Fact]
        public void JitterAroundZeroStaysOneStroke()
        {
            var r = new MouseGestureRecognizer();
            // A one-pixel y jitter on 20-pixel steps must not split the line.
            var points = Enumerable.Range(0, 30).Select(i => new Point(10 + i * 20, 50 + (i % 2))).ToList();
            Assert.Equal("R:Line", Strokes(r.Analyze(points)));
        }

        [Fact]
        public void FeedbackPictureFollowsTheSampledStrokes()
        {
            var r = new MouseGestureRecognizer { BasePointInterval = 2 };
            var g = r.Analyze(RightThenDown());
            Assert.Equal("R:Line B:Line", Strokes(g));
            using (var bmp = g.GetVisualFeedBack(new[] { Color.Red, Color.Blue }, 3))
            {
                // 101 is the x span 10..110 plus one. The bottom of the right edge takes the
                // second colour.
                Assert.Equal(101, bmp.Width);
                Assert.Equal(Color.Blue.ToArgb(), bmp.GetPixel(100, bmp.Height - 5).ToArgb());
            }
        }

        [Fact]
        public void GestureRecordAppendedAndReloaded()
        {
            var host = new MemoryStream();
            var list = new System.IO.RecordList<MouseGestureRecord>(host);
            list.AddNew();
            var record = list.Last;
            // The written layout is base score, entry count, then each key and its points;
            // LoadInfo parses that back.
            record.WriteUInt64(7);
            record.WriteInt32(1);
            record.WriteUInt64(5);
            record.WritePoints(new[] { new Point(1, 2), new Point(3, 4) });
            record.LoadInfo();
            var field = typeof(MouseGestureRecord).GetField("PointList", BindingFlags.NonPublic | BindingFlags.Instance);
            var points = (List<Pair<ulong, Point[]>>)field.GetValue(record);
            points.Add(new Pair<ulong, Point[]>(9, new[] { new Point(5, 6) }));
            // The record is saved before the list, whose InfoPosition reopens the stream.
            record.SaveInfo();
            list.SaveInfo();

            var reopened = new System.IO.RecordList<MouseGestureRecord>(host, list.InfoPosition);
            reopened.LoadInfo();
            var back = reopened[0];
            back.LoadInfo();
            Assert.Equal(7ul, back.BaseScore);
            var entries = (List<Pair<ulong, Point[]>>)field.GetValue(back);
            Assert.Equal(new ulong[] { 5, 9 }, entries.Select(p => p.Value1));
            Assert.Equal(new Point(5, 6), entries[1].Value2[0]);
        }
    }
}
