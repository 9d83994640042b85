/*
 * Provides WinForms extension helpers: bulk enabling and showing of control arrays, a countdown
 * display kept in a control's Tag, group-box switching, a screen-wide window picker, TreeView
 * drag-and-drop, binary tree persistence and tree traversals, full-screen surfaces, and a
 * text-triggered command dispatcher. The countdown and the command window each store their state
 * in control.Tag, so the two cannot share a control, and the other countdown methods need
 * MakeCountDownTimer to have run first. Drag-and-drop keeps per-view options in a static
 * dictionary with a one-entry cache, so the event handlers need EnableDrag to have registered the
 * view. SaveToStream writes nodes in breadth-first order, and LoadFromStream rebuilds the tree
 * from that order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Microsoft.Win32.WinAPI;
using System.Resources;

namespace System.Windows.Forms
{
    using Point = System.Drawing.Point;
    using ImagesAndIcons = System.Resources.ImagesAndIcons;

    /// <summary>
    /// Called with the handle of the window the window picker picked.
    /// </summary>
    public delegate void WindowPickedUpCallback(IntPtr hwnd);

    // Extensions to Windows.Forms types.
    public static class FormExtension
    {
        #region Control Arrays

        /// <summary>
        /// Each element is changed in array order; a null array or a null element throws
        /// NullReferenceException. The other three array helpers below work the same way.
        /// </summary>
        public static void Enable(this Control[] controls)
        {
            foreach (var c in controls)
                c.Enabled = true;
        }

        public static void Disable(this Control[] controls)
        {
            foreach (var c in controls)
                c.Enabled = false;
        }

        public static void Show(this Control[] controls)
        {
            foreach (var c in controls)
                c.Visible = true;
        }

        public static void Hide(this Control[] controls)
        {
            foreach (var c in controls)
                c.Visible = false;
        }

        #endregion

        #region Control's Extended Functions

        /// <summary>
        /// The timer state lives in an object array on the Timer's Tag, and the Timer itself
        /// replaces whatever control.Tag held. The Pause, Resume, Reset, Stop and Cancel methods
        /// find the timer through that Tag.
        /// </summary>
        public static void MakeCountDownTimer(this Control control, int seconds, Action<object> timeOverCallback = null, object callbackArgument = null, bool startImmediately = true)
        {
            var t = new Timer();
            // Pause, Resume, Reset, Stop and Cancel read this Tag back as a Timer, so nothing else
            // may overwrite control.Tag while the countdown is in use.
            control.Tag = t;
            t.Interval = 1000;

            // Because TicksPerSecond is a long, the product is computed in 64-bit arithmetic, and
            // a large second count does not overflow int.
            var s = new TimeSpan(seconds * TimeSpan.TicksPerSecond);
            // Layout of the state array: [0] remaining time (changed on every tick), [1] the
            // control that shows it, [2] the callback, [3] the callback argument, [4] the original
            // duration, which StopCountDownTimer restores.
            t.Tag = new object[] { s, control, timeOverCallback, callbackArgument, new TimeSpan(seconds * TimeSpan.TicksPerSecond) };
            string m, sec;
            // Only the Minutes and Seconds components are shown, so hours drop out of the text.
            // For example, 3700 seconds is 1 h 1 min 40 s and displays as "01 : 40".
            if (s.Minutes < 10)
                m = "0" + s.Minutes.ToString();
            else m = s.Minutes.ToString();
            if (s.Seconds < 10)
                sec = "0" + s.Seconds.ToString();
            else sec = s.Seconds.ToString();
            control.Text = m + " : " + sec;

            // Each one-second tick takes one second off the stored remaining time, writes it back
            // and redraws the text. Starting from 2 seconds, the text shows "00 : 02", then "00 :
            // 01", then "00 : 00", and at that point the timer stops.
            t.Tick += (o, e) =>
            {
                var timer = o as Timer;
                var arr = timer.Tag as object[];
                var remaining = (TimeSpan)arr[0];
                // A negative start value clamps to zero on the first tick, so the countdown still
                // stops and calls back.
                remaining = remaining.Subtract(new TimeSpan(TimeSpan.TicksPerSecond));
                if (remaining < TimeSpan.Zero)
                    remaining = TimeSpan.Zero;
                arr[0] = remaining;
                var c = arr[1] as Control;
                string mm, secc;
                if (remaining.Minutes < 10)
                    mm = "0" + remaining.Minutes.ToString();
                else mm = remaining.Minutes.ToString();
                if (remaining.Seconds < 10)
                    secc = "0" + remaining.Seconds.ToString();
                else secc = remaining.Seconds.ToString();
                c.Text = mm + " : " + secc;
                // The callback runs when the remaining time reaches zero, and the timer stops there;
                // a timer created with 0 seconds stops at its first tick.
                if (remaining.TotalSeconds == 0)
                {
                    timer.Stop();
                    var callback = arr[2] as Action<object>;
                    if (callback != null)
                        callback(arr[3]);
                }
            };

            // With startImmediately false, the text already shows the full duration, and
            // ResumeCountDownTimer starts the countdown.
            if (startImmediately)
                t.Start();
        }

        /// <summary>
        /// The remaining time stays in the state array, so a later ResumeCountDownTimer continues
        /// from where the countdown paused.
        /// </summary>
        public static void PauseCountDownTimer(this Control control)
        {
            var t = control.Tag as Timer;
            t.Stop();
        }

        /// <summary>
        /// The text is redrawn from the stored remaining time before the restart. This makes a Stop
        /// or Reset, which change only the state, visible at once.
        /// </summary>
        public static void ResumeCountDownTimer(this Control control)
        {
            var t = control.Tag as Timer;
            var arr = t.Tag as object[];
            var s = (TimeSpan)arr[0];
            var c = arr[1] as Control;
            string m, sec;
            if (s.Minutes < 10)
                m = "0" + s.Minutes.ToString();
            else m = s.Minutes.ToString();
            if (s.Seconds < 10)
                sec = "0" + s.Seconds.ToString();
            else sec = s.Seconds.ToString();
            c.Text = m + " : " + sec;
            t.Start();
        }

        /// <summary>
        /// Only the remaining time changes. The text, the running state and the duration that Stop
        /// restores stay as they were. A running timer shows seconds minus one at its next tick.
        /// </summary>
        public static void ResetCountDownTimer(this Control control, int seconds)
        {
            var t = control.Tag as Timer;
            var arr = t.Tag as object[];
            arr[0] = new TimeSpan(seconds * TimeSpan.TicksPerSecond);
            t.Tag = arr;
        }

        /// <summary>
        /// The remaining time goes back to the original duration, but the text keeps its last value
        /// until ResumeCountDownTimer redraws it.
        /// </summary>
        public static void StopCountDownTimer(this Control control)
        {
            var t = control.Tag as Timer;
            t.Stop();
            var arr = t.Tag as object[];
            arr[0] = arr[4];
            t.Tag = arr;
        }

        // 彻底退出并定时器
        public static void CancelCountDownTimer(this Control control)
        {
            // After this, control.Tag is null, so the other countdown methods throw until
            // MakeCountDownTimer runs again.
            var t = control.Tag as Timer;
            t.Stop();
            control.Text = null;
            control.Tag = null;
            t.Dispose();
        }

        /// <summary>
        /// Only the box at pickIndex stays visible. It gets the new title when titleChange is not
        /// null and is brought to the front. An index outside the array hides every box and returns
        /// null.
        /// </summary>
        public static GroupBox Pick(this GroupBox[] groupBoxes, int pickIndex, string titleChange)
        {
            GroupBox g = null;
            for (int i = 0; i < groupBoxes.Length; i++)
            {
                // Visibility is set before the check, so the check on the next line is true only
                // for the picked index.
                groupBoxes[i].Visible = (i == pickIndex);
                if (groupBoxes[i].Visible)
                {
                    g = groupBoxes[i];
                    if (titleChange != null)
                        g.Text = titleChange;
                    g.BringToFront();
                }
            }
            return g;
        }

        /// <summary>
        /// Matching uses reference equality. If pickedBox is not in the array, every listed box is
        /// hidden, pickedBox itself is left untouched, and it is still returned.
        /// </summary>
        public static GroupBox Pick(this GroupBox[] groupBoxes, GroupBox pickedBox, string titleChange)
        {
            for (int i = 0; i < groupBoxes.Length; i++)
            {
                groupBoxes[i].Visible = (groupBoxes[i] == pickedBox);
                if (groupBoxes[i].Visible)
                {
                    if (titleChange != null)
                        pickedBox.Text = titleChange;
                    pickedBox.BringToFront();
                }
            }
            return pickedBox;
        }

        public static void DisableNativeContextMenu(this TextBox textBox)
        {
            // An empty ContextMenu replaces the built-in edit menu, so a right click shows
            // nothing. Setting it back to null restores the built-in menu.
            textBox.ContextMenu = new ContextMenu();
        }

        public static void EnableNativeContextMenu(this TextBox textBox)
        {
            textBox.ContextMenu = null;
        }

        /// <summary>
        /// Maps each picker control to its state array. It is only ever added to, and its Add call
        /// throws when a control is registered twice.
        /// </summary>
        static Dictionary<object, object> _registerDict = new Dictionary<object, object>();

        /// <summary>
        /// Uses the built-in crosshair image at 0.6 zoom as both the control's background and the
        /// picking cursor.
        /// </summary>
        public static void MakeWindowPickUpActivator(this Control c, Form parentForm, Pen borderPen, WindowPickedUpCallback callback)
        {
            MakeWindowPickUpActivator(c, parentForm, ImagesAndIcons.Misc.PlainCrossHair_48x48_PNG, 0.6, borderPen, callback);
        }

        /// <summary>
        /// Pressing the control opens a transparent full-screen surface and hides parentForm. While
        /// the button is held, moving the mouse outlines the top-level window under the cursor.
        /// Releasing reports that window's handle to callback and restores everything.
        /// </summary>
        public static void MakeWindowPickUpActivator(this Control c, Form parentForm, Bitmap cursor, double cursorZoom, Pen borderPen, WindowPickedUpCallback callback)
        {
            // []: bmp, Pen, Form, Graphics, Rectangle, IntPtr(Handle)
            var arguments = new object[6];
            // The unzoomed bitmap also serves as the control's background image, and the cursor
            // hotspot is computed from it.
            arguments[0] = cursor;
            arguments[1] = borderPen;
            // Throws ArgumentException if c already has a picker.
            _registerDict.Add(c, arguments);
            c.BackgroundImage = cursor;
            c.BackgroundImageLayout = ImageLayout.Zoom;

            // The control still receives MouseMove events while the button is held after a press
            // on it, so this handler keeps tracking the cursor across the whole screen.
            c.MouseMove += (o, e) =>
                {
                    // The Graphics slot is null outside a press, so plain hovering over the
                    // control draws nothing.
                    if (arguments[3] == null) return;
                    lock (arguments)
                    {
                        var lastOne = (Rectangle)arguments[4];
                        var g = arguments[3] as Graphics;
                        if (lastOne != Rectangle.Empty)
                        {
                            // Drawing the previous outline in the surface's transparency colour
                            // erases it, so only the current window stays framed.
                            g.DrawRectangle(new Pen(Color.Fuchsia, borderPen.Width), lastOne);
                        }
                        var p = Cursor.Position;
                        var h = WindowAPI.GetTopLevelWindowFromPoint(p);
                        // The desktop is excluded, so pointing at empty desktop leaves the last
                        // found handle in slot 5.
                        if (h != WindowAPI.GetDesktop())
                        {
                            // Found.
                            arguments[5] = h;
                            var r = WindowAPI.GetWindowRectangle(h);
                            arguments[4] = r;
                            g.DrawRectangle(borderPen, r);
                        }
                        g.Flush();
                    }
                };

            // Each press builds a fresh surface and fresh Graphics, which MouseUp disposes again.
            c.MouseDown += (o, e) =>
                {
                    var f = new Form();
                    // The surface is borderless and placed at 0,0, so the window rectangle is
                    // drawn on it unchanged.
                    f.MakeSurface(true);
                    // With the back colour equal to the transparency key, the whole surface is
                    // see-through, and only the drawn outlines show over other windows.
                    f.TransparencyKey = Color.Fuchsia;
                    f.BackColor = Color.Fuchsia;
                    var g = f.CreateGraphics();
                    g.Clear(Color.Fuchsia);
                    arguments[2] = f;
                    arguments[3] = g;
                    Rectangle r = Rectangle.Empty;
                    arguments[4] = r;
                    // Each press starts with no window picked.
                    arguments[5] = null;
                    f.Show();
                    // The hotspot is the centre of the unzoomed bitmap, so with any zoom other
                    // than 1 it is not the centre of the cursor image.
                    if (cursorZoom == 1)
                    {
                        c.Cursor = (arguments[0] as Bitmap).CreateCursor((int)((arguments[0] as Bitmap).Width / 2f), (int)((arguments[0] as Bitmap).Height / 2f));
                    }
                    else
                    {
                        c.Cursor = ((arguments[0] as Bitmap).GetZoomedImage(cursorZoom)).CreateCursor((int)((arguments[0] as Bitmap).Width / 2f), (int)((arguments[0] as Bitmap).Height / 2f));
                    }
                    // Hiding the owning form keeps it out of the way and keeps it from being
                    // picked.
                    parentForm.Opacity = 0;
                };

            // Clears the drawing slots first, so a later MouseMove returns early, then disposes
            // the surface and reports the pick.
            c.MouseUp += (o, e) =>
                {
                    lock (arguments)
                    {
                        var g = arguments[3] as Graphics;
                        var f = arguments[2] as Form;
                        // MouseMove checks slot 3, which is nulled here inside the same lock, so
                        // the two handlers never touch a disposed Graphics.
                        arguments[2] = null;
                        arguments[3] = null;
                        g.Dispose();
                        f.Dispose();
                        // arguments[5] is only set when MouseMove found a window other than the
                        // desktop; a release without one calls nothing back.
                        if (callback != null && arguments[5] != null)
                            callback((IntPtr)arguments[5]);
                        parentForm.Opacity = 1;
                        c.Cursor = Cursors.Default;
                        // Puts the mouse pointer back over the centre of the picker control after
                        // the pick.
                        Cursor.Position = c.GetScreenLocationOfCenterPoint();
                    }
                };
        }

        public static void RemoveSelectedItem(this ListBox l)
        {
            // SelectedIndex is -1 when nothing is selected, and then the list is left unchanged.
            if (l.SelectedIndex != -1)
                l.Items.RemoveAt(l.SelectedIndex);
        }

        public static void RemoveSelectedNode(this TreeView t)
        {
            if (t.SelectedNode != null)
                t.SelectedNode.Remove();
        }

        public static void ClearSelectedNode(this TreeView t)
        {
            // Only the children are removed. The selected node itself stays in the tree.
            if (t.SelectedNode != null)
                t.SelectedNode.Nodes.Clear();
        }

        /// <summary>
        /// Created on the first EnableDrag. Until then it is null, so DisableDrag and the drag
        /// handlers need at least one earlier EnableDrag.
        /// </summary>
        static Dictionary<TreeView, TreeNodeDragDropOptions> _dragOptions;
        /// <summary>
        /// One-entry cache of the last view's options, so repeated DragOver events skip the
        /// dictionary lookup. DisableDrag clears it so a removed view's options are not reused.
        /// </summary>
        static TreeView _lastTreeView = null;
        static TreeNodeDragDropOptions _lastOptions = null;

        /// <summary>
        /// Throws InvalidOperationException for a view that is not registered. Otherwise it removes
        /// the registration, turns off AllowDrop and detaches all four handlers that EnableDrag
        /// attached.
        /// </summary>
        public static void DisableDrag(this TreeView t)
        {
            if (!_dragOptions.ContainsKey(t))
                throw new InvalidOperationException();
            _dragOptions.Remove(t);
            if (_lastTreeView == t)
            {
                _lastTreeView = null;
                _lastOptions = null;
            }
            t.AllowDrop = false;
            t.DragDrop -= t_DragDrop;
            t.ItemDrag -= t_ItemDrag;
            t.DragEnter -= t_DragEnterAndOver;
            t.DragOver -= t_DragEnterAndOver;
        }

        public static void EnableDrag(this TreeView t)
        {
            EnableDrag(t, new TreeNodeDragDropOptions());
        }

        /// <summary>
        /// Registers options for the view and attaches the handlers. A second EnableDrag on the
        /// same view throws InvalidOperationException.
        /// </summary>
        public static void EnableDrag(this TreeView t, TreeNodeDragDropOptions options)
        {
            // A new dictionary cannot already hold t, so the duplicate check only applies once the
            // dictionary exists.
            if (_dragOptions == null) _dragOptions = new Dictionary<TreeView, TreeNodeDragDropOptions>(3);
            else if (_dragOptions.ContainsKey(t)) throw new InvalidOperationException();
            _dragOptions.Add(t, options);
            t.AllowDrop = true;
            t.DragDrop += t_DragDrop;
            t.ItemDrag += t_ItemDrag;
            t.DragEnter += t_DragEnterAndOver;
            t.DragOver += t_DragEnterAndOver;
        }

        /// <summary>
        /// Handles both DragEnter and DragOver, so the effect is recomputed as the pointer moves
        /// from node to node.
        /// </summary>
        static void t_DragEnterAndOver(object sender, DragEventArgs e)
        {
            var t = (TreeView)sender;
            TreeNodeDragDropOptions options;
            // Both this and the other handlers refresh the cache on a cache miss, so switching
            // between views costs one lookup each time.
            if (_lastTreeView == t) options = _lastOptions;
            else
            {
                if (!_dragOptions.ContainsKey(t))
                    throw new InvalidOperationException();
                _lastOptions = options = _dragOptions[t];
                _lastTreeView = t;
            }
            var sourceNode = e.Data.GetData(typeof(TreeNode)) as TreeNode;
            var pt = t.PointToClient(new Point(e.X, e.Y));
            var targetNode = t.GetNodeAt(pt);
            // Refuses a drop when the data is not a TreeNode, when the pointer is over no node, or
            // when the pointer is over the dragged node itself.
            if ((sourceNode == null) || (targetNode == null) || (targetNode == sourceNode))
            {
                e.Effect = DragDropEffects.None;
            }
            else if (!options.AllowCrossControl && sourceNode.TreeView != t)
            {
                e.Effect = DragDropEffects.None;
            }
            else if (!options.AllowRootDrag && sourceNode.Level == 0)
            {
                e.Effect = DragDropEffects.None;
            }
            else if (!options.AllowCrossLevel && targetNode.Level != sourceNode.Level)
            {
                e.Effect = DragDropEffects.None;
            }
            else
            {
                // Holding Ctrl selects CtrlPressedDragEffect; otherwise PrimaryDragEffect applies.
                e.Effect = ((Control.ModifierKeys & Keys.Control) == Keys.Control ? options.CtrlPressedDragEffect : options.PrimaryDragEffect);
            }
            // The custom hook runs after the built-in rules, including when they set None, and
            // cancels the drop by returning true. sourceNode or targetNode can be null here.
            if (options.CustomDragEffectProcess != null && options.CustomDragEffectProcess(sourceNode, targetNode, options, e))
                e.Effect = DragDropEffects.None;
        }

        /// <summary>
        /// Starts the drag with the options' AllowedDragEffects for a left-button drag of a node.
        /// </summary>
        static void t_ItemDrag(object sender, ItemDragEventArgs e)
        {
            var t = (TreeView)sender;
            TreeNodeDragDropOptions options;
            if (_lastTreeView == t) options = _lastOptions;
            else
            {
                if (!_dragOptions.ContainsKey(t))
                    throw new InvalidOperationException();
                _lastOptions = options = _dragOptions[t];
                _lastTreeView = t;
            }
            // Get the dragged node.
            var srcNode = e.Item as TreeNode;
            // A tree whose only node is a single root refuses to drag that root.
            if (srcNode == null || e.Button != MouseButtons.Left || (t.Nodes.Count == 1 && srcNode == t.Nodes[0]))
                return;
            // Begin dragging the node.
            t.DoDragDrop(e.Item, options.AllowedDragEffects);
        }

        /// <summary>
        /// The hook can only force None, so a drop reaches here only when the built-in rules found
        /// a target. That means targetNode is not null for the built-in copy and move code below.
        /// </summary>
        static void t_DragDrop(object sender, DragEventArgs e)
        {
            var t = (TreeView)sender;
            TreeNodeDragDropOptions options;
            if (_lastTreeView == t) options = _lastOptions;
            else
            {
                if (!_dragOptions.ContainsKey(t))
                    throw new InvalidOperationException();
                _lastOptions = options = _dragOptions[t];
                _lastTreeView = t;
            }
            TreeNode movedNode = (TreeNode)e.Data.GetData(typeof(TreeNode));
            var pt = ((TreeView)sender).PointToClient(new Point(e.X, e.Y));
            TreeNode targetNode = ((TreeView)sender).GetNodeAt(pt);

            // A CustomDropProcess replaces all of the built-in copy and move handling, but
            // OnDropCompleted still runs afterwards.
            if (options.CustomDropProcess != null)
            {
                options.CustomDropProcess(movedNode, targetNode, options, e);
            }
            else if (e.Effect == DragDropEffects.Copy)
            {
                // A copy adds a clone of the dragged node as the last child of the target and
                // leaves the source where it was.
                targetNode.Nodes.Add(movedNode.Clone() as TreeNode);
            }
            else if (e.Effect == DragDropEffects.Move)
            {
                // The node is removed before IndexOf runs on the target's siblings, so an insert
                // as a sibling puts it directly before the target.
                movedNode.Remove();
                // When enabled, holding Alt swaps the meaning of MoveAsChild. For example, with
                // MoveAsChild false, Alt makes the node a child and no Alt makes it a sibling.
                if (options.AltAsMoveModeSwitcher)
                {
                    var altPressed = (Control.ModifierKeys & Keys.Alt) == Keys.Alt;
                    if (altPressed)
                    {
                        if (!options.MoveAsChild)
                        {
                            targetNode.Nodes.Add(movedNode);
                            if (options.ExpandAfterMovingAsChild)
                                targetNode.ExpandAll();
                        }
                        else
                        {
                            if (targetNode.Level == 0) // Root nodes.
                                targetNode.TreeView.Nodes.Insert(targetNode.TreeView.Nodes.IndexOf(targetNode), movedNode);
                            else targetNode.Parent.Nodes.Insert(targetNode.Parent.Nodes.IndexOf(targetNode), movedNode);
                        }
                    }
                    else
                    {
                        if (!options.MoveAsChild)
                        {
                            if (targetNode.Level == 0) // Root nodes.
                                targetNode.TreeView.Nodes.Insert(targetNode.TreeView.Nodes.IndexOf(targetNode), movedNode);
                            else targetNode.Parent.Nodes.Insert(targetNode.Parent.Nodes.IndexOf(targetNode), movedNode);
                        }
                        else
                        {
                            targetNode.Nodes.Add(movedNode);
                            if (options.ExpandAfterMovingAsChild)
                                targetNode.ExpandAll();
                        }
                    }
                }
                else
                {
                    if (options.MoveAsChild)
                    {
                        targetNode.Nodes.Add(movedNode);
                        if (options.ExpandAfterMovingAsChild)
                            targetNode.ExpandAll();
                    }
                    else
                    {
                        if (targetNode.Level == 0) // Root nodes.
                            targetNode.TreeView.Nodes.Insert(targetNode.TreeView.Nodes.IndexOf(targetNode), movedNode);
                        else targetNode.Parent.Nodes.Insert(targetNode.Parent.Nodes.IndexOf(targetNode), movedNode);
                    }
                }
            }
            // Runs after every drop, custom or built-in.
            options.OnDropCompleted(movedNode, targetNode);
        }

        /// <summary>
        /// Method[1]: Writes tree nodes's other information into the file.
        /// <para>Method[n]: Write nodes' other information on nth level (Start at 0).</para>
        /// <para>If Method[n] does not exist, Method[last] will be invoked.</para>
        /// Method[last]: Writes the rest level tree nodes's other information into the file.
        /// </summary>
        /// <param name="t"></param>
        /// <param name="path"></param>
        /// <param name="saveMethods"></param>
        public static void SaveToFile(this TreeView t, string path, params Action<Stream, object>[] saveMethods)
        {
            // FileMode.Create replaces any existing file of that name.
            using (var f = new FileStream(path,FileMode.Create,FileAccess.Write))
                t.SaveToStream(f, saveMethods);
        }

        /// <summary>
        /// Method[1]: Reads tree nodes's other information from the file.
        /// <para>Method[n]: Read nodes' other information on nth level (Start at 0).</para>
        /// <para>If Method[n] does not exist, Method[last] will be invoked.</para>
        /// Method[last]: Reads the rest level tree nodes's other information from the file.
        /// </summary>
        /// <param name="t"></param>
        /// <param name="path"></param>
        /// <param name="loadMethods"></param>
        public static void LoadFromFile(this TreeView t, string path, params Func<Stream, object>[] loadMethods)
        {
            // FileMode.Open requires an existing file. The loaded nodes are added after any nodes
            // the view already holds.
            using (var f = new FileStream(path, FileMode.Open, FileAccess.Read))
                t.LoadFromStream(f, loadMethods);
        }

        /// <summary>
        /// Method[1]: Reads tree nodes's other information from the file.
        /// <para>Method[n]: Read nodes' other information on nth level (Start at 0).</para>
        /// <para>If Method[n] does not exist, Method[last] will be invoked.</para>
        /// Method[last]: Reads the rest level tree nodes's other information from the file.
        /// </summary>
        /// <param name="t"></param>
        /// <param name="stream"></param>
        /// <param name="loadMethods"></param>
        public static void LoadFromStream(this TreeView t, Stream stream, params Func<Stream, object>[] loadMethods)
        {
            // The header is a check value, then the deepest level, then the record count.
            // SaveToStream fills in the last two after writing every node.
            stream.Check(255);
            var ex = stream.ReadInt32();
            var count = stream.ReadInt32();
            // The deepest level cannot exceed the record count, and both must be non-negative.
            if (ex < 0 || count < 0 || ex > count)
                throw new InvalidDataException();
            var arr = new List<Pair<TreeNode, int>>();
            var stored = new List<int>();
            // last is the level of the current record. The records must arrive level by level, as
            // SaveToStream's breadth-first walk writes them.
            int last = 0;
            int j = 0;
            for (int i = 0; i < count; i++)
            {
                int childCount = stream.ReadInt32();
                int level = stream.ReadInt32();
                // Each level may only step up by one and may not exceed the header's deepest
                // level. The index of the first node of each new level goes into stored.
                if (level != last)
                {
                    if (level != last + 1 || level > ex)
                        throw new InvalidDataException();
                    stored.Add(j);
                    last = level;
                }
                var ss = new TreeNode();
                ss.Text = stream.ReadString(false);
                if (stream.ReadByte() == 1)
                    ss.ToolTipText = stream.ReadString(false);
                if (stream.ReadByte() == 1)
                {
                    // The loader is chosen by level, with the last loader covering every deeper
                    // level. Loaders must mirror the save methods, because a flagged tag whose
                    // loader is null or absent leaves its bytes unread for the next record.
                    if (loadMethods != null && loadMethods.Length > 0)
                    {
                        if (last < loadMethods.Length)
                        {
                            var m = loadMethods[last];
                            if (m != null)
                                ss.Tag = m(stream);
                        }
                        else
                        {
                            var m = loadMethods[loadMethods.Length - 1];
                            if (m != null)
                                ss.Tag = m(stream);
                        }
                    }
                }
                // Only roots are attached here. Deeper nodes are linked to their parents in the
                // second pass.
                if (level == 0)
                    t.Nodes.Add(ss);
                arr.Add(new Pair<TreeNode, int>(ss, childCount));
                j++;
            }
            // For each level boundary, the parents before it hand out children in order, starting
            // at that boundary. For example, with roots A (one child) and B and child C, stored is
            // [2]: A takes arr[2], and B takes none. Child counts on the deepest level are never
            // read.
            int preStored = 0;
            for (int k = 0; k < stored.Count; k++)
            {
                var nextFirst = stored[k];
                for (; preStored < stored[k]; preStored++)
                {
                    var item = arr[preStored];
                    for (int p = 0; p < item.Value2; p++)
                    {
                        // Throws when the stated child counts ask for more records than the stream
                        // holds.
                        if (nextFirst >= arr.Count)
                            throw new InvalidDataException();
                        item.Value1.Nodes.Add(arr[nextFirst++].Value1);
                    }
                }
            }
        }

        /// <summary>
        /// Writes one record per node in breadth-first order: child count, level, text, a flag plus
        /// the tooltip, and a flag plus the tag data. Roots A and B with child C under A give the
        /// records A, B, C.
        /// </summary>
        public static void SaveToStream(this TreeView t, Stream stream, params Action<Stream, object>[] saveMethods)
        {
            var start = stream.Position;
            // The two zeros hold the places of the deepest level and the record count. An empty
            // tree never reaches its last node, so they stay zero, and loading yields no nodes.
            stream.WriteCheckCode(255);
            stream.WriteInt32(0);
            stream.WriteInt32(0);
            // Breadth-first order makes levels non-decreasing. That is the order LoadFromStream
            // checks, and it makes the last node's level the deepest one.
            t.BreadthFirstSearch(i =>
            {
                stream.WriteInt32(i.Item.Nodes.Count);
                stream.WriteInt32(i.Item.Level);
                stream.WriteString(i.Item.Text, false);
                // Tooltips that are null, empty or blank are dropped and come back empty.
                if (!i.Item.ToolTipText.IsNullOrEmptyOrBlank())
                {
                    stream.WriteByte(1);
                    stream.WriteString(i.Item.ToolTipText, false);
                }
                else
                {
                    stream.WriteByte(0);
                }
                // A null Tag, or no save methods at all, writes flag 0. If the chosen method is
                // null, the flag is still 1 but no data follows.
                if (saveMethods != null && saveMethods.Length > 0 && i.Item.Tag != null)
                {
                    stream.WriteByte(1);
                    if (i.Item.Level < saveMethods.Length)
                    {
                        var m = saveMethods[i.Item.Level];
                        if (m != null)
                            m(stream, i.Item.Tag);
                    }
                    else
                    {
                        var m = saveMethods[saveMethods.Length - 1];
                        if (m != null)
                            m(stream, i.Item.Tag);
                    }
                }
                else
                {
                    stream.WriteByte(0);
                }
                // At the last node, the header gets the deepest level and OrderNumber + 1 as the
                // count. In the A, B, C example that is 1 and 3.
                if ((i.SpecialPosition & SpecialPosition.Last) == SpecialPosition.Last)
                {
                    // Jumps back to the header, then to the end of the last record.
                    var end = stream.Position;
                    stream.SeekTo(start);
                    stream.SkipInt32();
                    stream.WriteInt32(i.Item.Level);
                    stream.WriteInt32(i.OrderNumber + 1);
                    stream.SeekTo(end);
                }
            }, null);
        }

        /// <summary>
        /// Walks each root's subtree depth first without recursion. Each stack entry holds a node
        /// and the index of its next child. First marks the first root, and Last marks the final
        /// node of the whole walk.
        /// </summary>
        public static void PreOrderSearch(this TreeView t, Action<TreeSearchItem<TreeNode>> process, object argument)
        {
            var stack = new Stack<Pair<TreeNode, int>>();
            int orderCount = 0;
            // afterPos counts the nodes still to be visited: it starts at the root count, each
            // visit adds that node's children and subtracts one, and zero means this node is the
            // last. For root R with children X and Y, where X has child Z, the order is R, X, Z,
            // Y, and afterPos runs 2, 2, 1, 0.
            int afterPos = t.Nodes.Count;
            for (int i = 0; i < t.Nodes.Count; i++)
            {
                var root = t.Nodes[i];
                var position = SpecialPosition.NotSpecial;
                if (i == 0)
                    position |= SpecialPosition.First;
                afterPos += root.Nodes.Count;
                afterPos--;
                if (afterPos == 0)
                    position |= SpecialPosition.Last;
                // orderCount numbers the visits from 0 across all roots.
                process(new TreeSearchItem<TreeNode>(root, orderCount++, position, argument));
                var node = root;
                var childIndex = 0;
                if (node.Nodes.Count > 0)
                {
                    stack.Push(new Pair<TreeNode, int>(node, 0));
                    // The loop ends when the walk returns to the root with all of its children
                    // done.
                    while (node != root || childIndex != node.Nodes.Count)
                    {
                        // Descends to the next unvisited child. A leaf then climbs back through
                        // the stack to the nearest ancestor with children left, and an inner node
                        // is pushed with child index 0.
                        node = node.Nodes[childIndex];
                        afterPos += node.Nodes.Count;
                        position = SpecialPosition.NotSpecial;
                        afterPos--;
                        if (afterPos == 0)
                            position |= SpecialPosition.Last;
                        process(new TreeSearchItem<TreeNode>(node, orderCount++, position, argument));
                        if (node.Nodes.Count == 0)
                        {
                            var top = stack.Peek();
                            childIndex = ++top.Value2;
                            // Climbing back up pops parents whose children are all done, but stops
                            // at root, so root's entry is popped only once, after the loop.
                            while (childIndex == top.Value1.Nodes.Count && top.Value1 != root)
                            {
                                stack.Pop();
                                top = stack.Peek();
                                childIndex = ++top.Value2;
                            }
                            node = top.Value1;
                        }
                        else
                        {
                            stack.Push(new Pair<TreeNode, int>(node, 0));
                            childIndex = 0;
                        }
                    }
                    stack.Pop();
                }
            }
        }

        /// <summary>
        /// Reports each node after all of its children, using the same stack walk as
        /// PreOrderSearch. Leaves are reported on arrival, parents when they are popped, and each
        /// root after its subtree.
        /// </summary>
        public static void PostOrderSearch(this TreeView t, Action<TreeSearchItem<TreeNode>> process, object argument)
        {
            var stack = new Stack<Pair<TreeNode, int>>();
            int prevPos = 0;
            int afterPos = t.Nodes.Count;
            for (int i = 0; i < t.Nodes.Count; i++)
            {
                var root = t.Nodes[i];
                var position = SpecialPosition.NotSpecial;
                // afterPos grows by each node's child count on arrival and shrinks on each report.
                // For root R with X and Y under it and Z under X, the order is Z, X, Y, R, and
                // afterPos reaches 0 only at R.
                afterPos += root.Nodes.Count;
                var node = root;
                var childIndex = 0;
                if (node.Nodes.Count > 0)
                {
                    stack.Push(new Pair<TreeNode, int>(node, 0));
                    while (node != root || childIndex != node.Nodes.Count)
                    {
                        node = node.Nodes[childIndex];
                        afterPos += node.Nodes.Count;
                        position = SpecialPosition.NotSpecial;
                        // A leaf is reported right away. Climbing back, each ancestor whose
                        // children are all done is reported as it is popped, except the root,
                        // which is reported after the loop.
                        if (node.Nodes.Count == 0)
                        {
                            if (prevPos == 0)
                                position |= SpecialPosition.First;
                            afterPos--;
                            if (afterPos == 0)
                                position |= SpecialPosition.Last;
                            process(new TreeSearchItem<TreeNode>(node, prevPos++, position, argument));
                            var top = stack.Peek();
                            childIndex = ++top.Value2;
                            while (childIndex == top.Value1.Nodes.Count && top.Value1 != root)
                            {
                                stack.Pop();
                                position = SpecialPosition.NotSpecial;
                                if (prevPos == 0)
                                    position |= SpecialPosition.First;
                                afterPos--;
                                if (afterPos == 0)
                                    position |= SpecialPosition.Last;
                                process(new TreeSearchItem<TreeNode>(top.Value1, prevPos++, position, argument));
                                top = stack.Peek();
                                childIndex = ++top.Value2;
                            }
                            node = top.Value1;
                        }
                        else
                        {
                            stack.Push(new Pair<TreeNode, int>(node, 0));
                            childIndex = 0;
                        }
                    }
                    stack.Pop();
                }
                // A root without children skips the walk entirely and is reported here alone.
                afterPos--;
                position = SpecialPosition.NotSpecial;
                if (prevPos == 0)
                    position |= SpecialPosition.First;
                if (afterPos == 0)
                    position |= SpecialPosition.Last;
                process(new TreeSearchItem<TreeNode>(root, prevPos++, position, argument));
            }
        }

        /// <summary>
        /// Visits the nodes level by level, roots first. A node's children are queued before it is
        /// reported, so an empty queue at report time marks the final node as Last.
        /// </summary>
        public static void BreadthFirstSearch(this TreeView t, Action<TreeSearchItem<TreeNode>> process, object argument)
        {
            var v = new Queue<TreeNode>();
            int orderCount = 0;
            for (int i = 0; i < t.Nodes.Count; i++)
                v.Enqueue(t.Nodes[i]);
            while (v.Count > 0)
            {
                var n = v.Dequeue();
                for (int i = 0; i < n.Nodes.Count; i++)
                    v.Enqueue(n.Nodes[i]);
                var sp = SpecialPosition.NotSpecial;
                if (orderCount == 0)
                    sp |= SpecialPosition.First;
                if (v.Count == 0)
                    sp |= SpecialPosition.Last;
                process(new TreeSearchItem<TreeNode>(n, orderCount++, sp, argument));
            }
        }

        #endregion

        #region Common Extensions

        public static Point GetScreenLocation(this Control c)
        {
            return c.PointToScreen(new Point(0, 0));
        }

        public static Point GetCenterPoint(this Control c)
        {
            // Uses the full Width and Height in client coordinates, truncated. For example, a
            // control 101 wide gives x = 50.
            return new Point((int)(c.Width / 2.0f), (int)(c.Height / 2.0f));
        }

        public static Point GetScreenLocationOfCenterPoint(this Control c)
        {
            return c.PointToScreen(c.GetCenterPoint());
        }

        public static Form CreateDisplayOnlyWindow(int width, int height)
        {
            // Creates a fixed tool window of the given size that stays out of the taskbar.
            Form f = new _closeButtonDisabledForm();
            f.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            f.Width = width;
            f.Height = height;
            f.ShowInTaskbar = false;
            return f;
        }

        public static Form CreateCloseButtonDisabledWindow()
        {
            return new _closeButtonDisabledForm();
        }

        public static bool ExtendAeroToClientArea(this Form f, Padding margin)
        {
            // Without desktop composition, the form is left unchanged and false is returned.
            if (WindowAPI.IsCompositionEnabled)
            {
                WindowAPI.DwmExtendFrameIntoClientArea(f.Handle, ref margin);
                // Clearing to black lets the extended frame show through the client area. Each
                // call adds another Paint handler.
                f.Paint += (o, e) => e.Graphics.Clear(Color.Black);
                return true;
            }
            else return false;
        }

        public static void MakeSurface(this Form f, bool supportMultipleMonitors)
        {
            f.FormBorderStyle = FormBorderStyle.None;
            f.ShowIcon = false;
            f.ShowInTaskbar = false;
            f.StartPosition = FormStartPosition.Manual;
            // Starting from an empty rectangle at 0,0, the union also includes the origin. For
            // example, two 1920x1080 screens side by side give 3840x1080.
            var screenRect = supportMultipleMonitors ? default(Rectangle) : Screen.PrimaryScreen.Bounds;
            if (supportMultipleMonitors)
                foreach (var s in Screen.AllScreens)
                    screenRect = Rectangle.Union(screenRect, s.Bounds);
            // The form sits at 0,0 with the union's size, whatever the union's own left and top
            // are.
            f.Left = 0;
            f.Top = 0;
            f.Width = screenRect.Width;
            f.Height = screenRect.Height;
        }

        public static void MakeSurface(this Form f, Screen screen)
        {
            f.FormBorderStyle = FormBorderStyle.None;
            f.ShowIcon = false;
            f.ShowInTaskbar = false;
            f.StartPosition = FormStartPosition.Manual;
            // Unlike the multi-monitor version, this surface is topmost and covers exactly the
            // given screen's bounds.
            f.TopMost = true;
            var screenRect = screen.Bounds;
            f.Left = screenRect.Left;
            f.Top = screenRect.Top;
            f.Width = screenRect.Width;
            f.Height = screenRect.Height;
        }

        public static void MakeCommandWindow(this Control control, Pair<string, Action<int, string[]>>[] commandList, string[] commandDelimiters,
            string[] argumentDelimiters, string activationIndicator, bool disableInputWhenExecuting, bool enableInputAfterExecution, bool clearInputAfterExecuting, 
            bool asyncExecution = false, AsyncCallback callback = null)
        {
            // The settings are kept in control.Tag as [command list, command delimiters, argument
            // delimiters, activation indicator], and every text change reads them back from there.
            control.Tag = new object[] { commandList, commandDelimiters, argumentDelimiters, activationIndicator };
            control.TextChanged += (o, e) =>
            {
                // Clearing the text inside this handler raises TextChanged again, and this early
                // return ends that nested call.
                if (control.Text.IsNullOrEmpty())
                {
                    return;
                }
                var arr = control.Tag as object[];
                var cmds = arr[1] as string[];
                var argus = arr[2] as string[];
                var indi = arr[3] as string;
                var list = arr[0] as Pair<string, Action<int, string[]>>[];
                if (!indi.IsNullOrEmpty())
                {
                    var content = control.Text;
                    // Nothing runs until the text ends with the indicator, so a null or empty
                    // indicator disables the dispatcher.
                    if (content.EndsWith(indi))
                    {
                        if (cmds != null)
                        {
                            content = content.Substring(0, content.Length - indi.Length);
                            // Splits at the first argument delimiter. With indicator ";" and
                            // delimiter " ", the text "go a b;" gives the command "go" and the
                            // arguments "a" and "b".
                            var index = content.IndexOfAny(argumentDelimiters);
                            // Without a delimiter the whole text is the command, with no arguments.
                            int position = index == null ? content.Length : index.Position;
                            {
                                var command = content.Substring(0, position);
                                // Empty pieces are dropped, so repeated delimiters do not produce
                                // empty arguments.
                                var argus2 = content.Substring(position).Split(argumentDelimiters, StringSplitOptions.RemoveEmptyEntries);
                                if (!command.IsNullOrEmpty() && argumentDelimiters != null)
                                {
                                    list.ForEach((ii, pair) =>
                                        {
                                            // Look for command in the pair.
                                            var commandPair = pair.Value1.Split(commandDelimiters, StringSplitOptions.RemoveEmptyEntries);
                                            // Each entry's Value1 lists aliases separated by the
                                            // command delimiters. The index of the matched alias
                                            // goes to the action. For example, "go|run" matched by
                                            // "run" passes 1.
                                            int index1 = commandPair.IndexOf(command);
                                            if (index1 != -1)
                                            {
                                                var action = pair.Value2;
                                                if (action != null)
                                                {
                                                    if (disableInputWhenExecuting)
                                                        control.Enabled = false;
                                                    // With async execution, the state given to callback
                                                    // is a pair of the command and its arguments. The
                                                    // clear and re-enable steps below then run right
                                                    // after the start, not when the action finishes.
                                                    if (asyncExecution)
                                                        action.BeginInvoke(index1, argus2, callback, new Pair<string, string[]>(command, argus2));
                                                    else
                                                        action(index1, argus2);
                                                    // Clearing here goes through the empty-text early
                                                    // return described above.
                                                    if (clearInputAfterExecuting)
                                                        control.Text = "";
                                                    if (enableInputAfterExecution)
                                                        control.Enabled = true;
                                                }
                                                return false;
                                            }
                                            else return true;
                                        });
                                }
                            }
                        }
                    }
                }
            };
        }

        /// <summary>
        /// Wraps the single delimiters into one-element arrays and forwards to the array overload.
        /// </summary>
        public static void MakeCommandWindow(this Control control, Pair<string, Action<int, string[]>>[] commandList, string commandDelimiter,
            string argumentDelimiter, string activationIndicator, bool disableInputWhenExecuting, bool enableInputAfterExecution, bool clearInputAfterExecuting,
            bool asyncExecution = false, AsyncCallback callback = null)
        {
            control.MakeCommandWindow(commandList, new string[] { commandDelimiter }, new string[] { argumentDelimiter }, activationIndicator,
                disableInputWhenExecuting, enableInputAfterExecution, clearInputAfterExecuting, asyncExecution, callback);
        }

        #endregion
    }

}
