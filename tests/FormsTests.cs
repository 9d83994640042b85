using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources.ImagesAndIcons;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32.WinAPI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Bitmap, stream and resource helpers. The cursor, icon and memory tests need a Windows
    /// desktop session.
    /// </summary>
    public class DrawingTests
    {
        [Fact]
        public unsafe void ScannerWalksRowsOverPadding()
        {
            // A 3-pixel 24bpp row holds 9 bytes, and GDI+ pads each row to a multiple of 4, so the
            // stride is 12. Row moves must step by the stride, not by width * 3.
            using (var bmp = new Bitmap(3, 3, PixelFormat.Format24bppRgb))
            {
                var s = new BitmapScanner();
                s.Load(bmp, ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                Assert.Equal(3, s.BytesPerPixel);
                // This assumes EndPointer - StartPointer spans exactly three padded rows: 36 / 3 =
                // 12 here.
                int stride = (int)(s.EndPointer - s.StartPointer) / 3;
                Assert.True(s.Move(BitmapScanOrientation.Forward));
                // Move went from (0, 0) to (1, 0). The default row move still lands on x = 0 of
                // the next row.
                Assert.True(s.MoveToNextRow());
                Assert.Equal(new Point(0, 1), new Point(s.X, s.Y));
                Assert.True(s.Pointer - s.StartPointer == stride);
                // With false, the row move lands on the row's last pixel: 2 * 12 + 6 = 30 for (2,
                // 2). True and the default land on x = 0.
                Assert.True(s.MoveToNextRow(false));
                Assert.True(s.Pointer - s.StartPointer == 2 * stride + 6);
                Assert.True(s.MoveToPreviousRow(true));
                Assert.True(s.Pointer - s.StartPointer == stride);
                // After the diagonal step, the previous-row move depends only on the current row,
                // not on x: it ends at (2, 1).
                Assert.True(s.Move(BitmapScanOrientation.Diagonal));
                Assert.True(s.MoveToPreviousRow(false));
                Assert.Equal(new Point(2, 1), new Point(s.X, s.Y));
                Assert.True(s.Pointer - s.StartPointer == stride + 6);
                Assert.True(s.MoveToPreviousRow(false));
                Assert.True(s.Pointer - s.StartPointer == 6);
                // Moving up from row 0 reports false instead of throwing.
                Assert.False(s.Move(BitmapScanOrientation.Upward));
                // Assigning X = 9 on a 3-pixel-wide scan must throw, not clamp.
                Assert.Throws<InvalidOperationException>(() => s.X = 9);
                // Unload runs before the using block disposes the bitmap, so the lock from Load is
                // released while the bitmap is still alive.
                s.Unload();
            }
        }

        [Fact]
        public void MakeGrayOnAPartOfABitmap()
        {
            using (var bmp = new Bitmap(3, 2, PixelFormat.Format24bppRgb))
            {
                for (int x = 0; x < 3; x++)
                    for (int y = 0; y < 2; y++)
                        bmp.SetPixel(x, y, Color.FromArgb(200, 100, 0));
                // The weights must apply in blue, green, red order. 200 * 0.299 + 100 * 0.587 + 0
                // * 0.114 = 118.5, which falls in 115..120. Red-first order would give 81.5. The
                // rectangle spans columns 1 and 2, so column 0 keeps its colour.
                bmp.MakeGray(0.114f, 0.587f, 0.299f, new Rectangle(1, 0, 2, 2), PixelFormat.Format24bppRgb);
                Assert.Equal(Color.FromArgb(200, 100, 0), bmp.GetPixel(0, 1));
                var g = bmp.GetPixel(2, 1);
                Assert.Equal(g.R, g.G);
                Assert.Equal(g.G, g.B);
                Assert.InRange(g.R, 115, 120);
            }
            using (var argb = new Bitmap(2, 2))
            {
                argb.SetPixel(0, 0, Color.Red);
                // This is the parameterless overload on a default 32bpp ARGB bitmap. It only
                // requires equal channels and a level above 70.
                argb.MakeGray();
                var p = argb.GetPixel(0, 0);
                Assert.True(p.R == p.G && p.G == p.B && p.R > 70);
            }
        }

        [Fact]
        public void ZoomTransparencyAndTrails()
        {
            // Zoomed sizes truncate: 101 * 0.5 = 50.5 becomes 50.
            using (var bmp = new Bitmap(101, 40))
                Assert.Equal(new Size(50, 20), bmp.GetZoomedImage(0.5).Size);
            // Only the alpha changes; the red, green and blue channels stay as they were.
            Assert.Equal(Color.FromArgb(9, Color.Red), Color.Red.MakeTransparent(9));
            Rectangle bound;
            var pts = new[] { new Point(60, 25), new Point(50, 20), new Point(70, 40) };
            // Normalising subtracts the bounding box's top-left corner (50, 20), so (60, 25)
            // becomes (10, 5).
            Assert.Equal(new Point(10, 5), pts.GetNormalizedPoints(out bound)[0]);
            using (var trail = pts.GetTrailBitmap(Color.Blue))
                Assert.Equal(bound.Size, trail.Size);
            // Fewer than two points give null, not an empty bitmap.
            Assert.Null(new Point[0].GetTrailBitmap(Pens.Black));
            Assert.Null(new[] { new Point(1, 4) }.GetTrailBitmap(Pens.Black));
        }

        [Fact]
        public void DrawingStructsThroughStreams()
        {
            var ms = new MemoryStream();
            var points = new[] { new Point(1, -2), new Point(3, 4) };
            ms.WritePoints(points);
            ms.WritePoint(new Point(7, 8));
            ms.WritePointF(new PointF(1.5f, 2.5f));
            ms.WriteSize(new Size(3, 4));
            ms.WriteSize(new SizeF(5.5f, 6.5f));
            // These overloads write the whole rectangle, which ReadRectangle and ReadRectangleF
            // read back.
            ms.WriteSize(new Rectangle(1, 2, 3, 4));
            ms.WriteSize(new RectangleF(1, 2, 3, 4.5f));
            ms.SeekToBegin();
            Assert.Equal(points, ms.ReadPoints());
            Assert.Equal(new Point(7, 8), ms.ReadPoint());
            Assert.Equal(new PointF(1.5f, 2.5f), ms.ReadPointF());
            Assert.Equal(new Size(3, 4), ms.ReadSize());
            Assert.Equal(new SizeF(5.5f, 6.5f), ms.ReadSizeF());
            Assert.Equal(new Rectangle(1, 2, 3, 4), ms.ReadRectangle());
            Assert.Equal(new RectangleF(1, 2, 3, 4.5f), ms.ReadRectangleF());
            ms.SeekToBegin();
            // ReadPoints reads a leading Int32 count. A count of 1000 with too few bytes behind it
            // must end in EndOfStreamException.
            ms.WriteInt32(1000);
            ms.SeekToBegin();
            Assert.Throws<EndOfStreamException>(() => ms.ReadPoints());
        }

        [Fact]
        public void CursorAndIconFromABitmap()
        {
            using (var bmp = new Bitmap(16, 16))
            {
                // The hot spot (8, 8) is the centre of the 16x16 bitmap.
                Assert.NotEqual(IntPtr.Zero, bmp.CreateCursor(8, 8).Handle);
                Assert.Equal(16, bmp.CreateIcon().Width);
            }
        }

        [Fact]
        public void ImageResourcesLoadAtTheirSize()
        {
            int count = 0;
            foreach (var type in new[] { typeof(CheckSet), typeof(CrystalSet), typeof(Misc) })
                foreach (var p in type.GetProperties(BindingFlags.Public | BindingFlags.Static).Where(p => p.PropertyType == typeof(Bitmap) || p.PropertyType == typeof(Icon)))
                {
                    // The expected size comes from the property name: the first
                    // underscore-separated part that starts with a digit and contains 'x'. "16x16"
                    // gives 16 by 16. A name without such a part makes First throw.
                    var size = p.Name.Split('_').First(part => part.Contains("x") && char.IsDigit(part[0])).Split('x').Select(int.Parse).ToArray();
                    var value = p.GetValue(null);
                    var actual = value is Icon ? ((Icon)value).Size : ((Bitmap)value).Size;
                    Assert.Equal(new Size(size[0], size[1]), actual);
                    count++;
                }
            // This guards against the reflection query finding too few resources.
            Assert.True(count > 70);
        }

        [Fact]
        public void MemoryStatusFromTheSystem()
        {
            var info = new MemoryInfo();
            info.WordLength = 32;
            // The values depend on the machine, so only sanity ranges are checked.
            Memory.GetMemoryStatus(ref info);
            Assert.True(info.TotalPhysicalMemory > 0);
            Assert.InRange(info.UsePercent, 0u, 100u);
            Assert.True(info.AvailablePhysicalMemory <= info.TotalPhysicalMemory);
        }
    }

    public class FormsTests
    {
        /// <summary>
        /// This runs the message loop on the test thread so that WinForms timers fire. It measures
        /// wall-clock time, and the sleep keeps the loop from spinning.
        /// </summary>
        static void Pump(int ms)
        {
            var end = DateTime.Now.AddMilliseconds(ms);
            while (DateTime.Now < end) { Application.DoEvents(); Thread.Sleep(10); }
        }

        [Fact]
        public void CountdownStopsAtZero()
        {
            var label = new Label();
            int calls = 0;
            label.MakeCountDownTimer(1, a => calls++);
            // The text is set at once, before any tick.
            Assert.Equal("00 : 01", label.Text);
            var zero = new Label();
            zero.MakeCountDownTimer(0, a => calls++);
            // 2600 ms leaves room for the one-second countdown to reach zero. The zero-second
            // countdown still calls back once.
            Pump(2600);
            Assert.Equal("00 : 00", label.Text);
            Assert.Equal("00 : 00", zero.Text);
            Assert.Equal(2, calls);
            // These calls only have to run without throwing; after cancel, Tag must be null.
            label.ResetCountDownTimer(5);
            label.ResumeCountDownTimer();
            label.PauseCountDownTimer();
            label.CancelCountDownTimer();
            Assert.Null(label.Tag);
        }

        [Fact]
        public void ControlGroupsAndPicks()
        {
            var boxes = new[] { new GroupBox(), new GroupBox() };
            // Pick shows the chosen box with the given text and hides the others.
            var shown = boxes.Pick(1, "title");
            Assert.Same(boxes[1], shown);
            Assert.Equal("title", shown.Text);
            Assert.False(boxes[0].Visible);
            Control[] controls = boxes;
            // Disable takes Control[]; the GroupBox array is passed through array covariance.
            controls.Disable();
            Assert.False(boxes[0].Enabled);
            var list = new ListBox();
            list.Items.AddRange(new object[] { "a", "b" });
            list.SelectedIndex = 0;
            list.RemoveSelectedItem();
            Assert.Equal(new object[] { "b" }, list.Items.Cast<object>());
            var box = new TextBox();
            // Disabling assigns a ContextMenu, and enabling sets it back to null.
            box.DisableNativeContextMenu();
            Assert.NotNull(box.ContextMenu);
            box.EnableNativeContextMenu();
            Assert.Null(box.ContextMenu);
            var f = FormExtension.CreateDisplayOnlyWindow(120, 80);
            Assert.Equal(FormBorderStyle.FixedToolWindow, f.FormBorderStyle);
            f.MakeSurface(false);
            // MakeSurface(false) sizes the form to the primary screen.
            Assert.Equal(Screen.PrimaryScreen.Bounds.Size, f.Size);
            Assert.True(f.ExtendAeroToClientArea(new Padding(2)));
            f.Dispose();
        }

        /// <summary>
        /// This exposes the protected drag handlers so drag events can be raised without real mouse
        /// input.
        /// </summary>
        class DropTree : TreeView
        {
            public void Over(DragEventArgs e) { OnDragOver(e); }
            public void Drop(DragEventArgs e) { OnDragDrop(e); }
        }

        static DropTree Tree(Form form)
        {
            var t = new DropTree { Dock = DockStyle.Fill };
            var a = t.Nodes.Add("a");
            a.Nodes.Add("a1").ToolTipText = "tip";
            t.Nodes.Add("b").Nodes.Add("b1");
            form.Controls.Add(t);
            // Nodes are expanded so the child nodes have non-empty Bounds for hit testing.
            t.ExpandAll();
            return t;
        }

        [Fact]
        public void TreeNodesDraggedAndDropped()
        {
            using (var form = new Form { Width = 300, Height = 300 })
            {
                var t = Tree(form);
                // The form is shown and pumped so the nodes get real Bounds and PointToScreen has
                // a handle.
                form.Show();
                Pump(100);
                var options = new TreeNodeDragDropOptions();
                TreeNode completed = null;
                options.DropCompleted += (dragged, target, o) => completed = dragged;
                t.EnableDrag(options);
                var b1 = t.Nodes[1].Nodes[0];
                var target = t.Nodes[0].Nodes[0];
                // DragEventArgs takes screen coordinates; the +2 offset puts the point inside a1's
                // row.
                var at = t.PointToScreen(new Point(target.Bounds.X + 2, target.Bounds.Y + 2));
                var e = new DragEventArgs(new DataObject(b1), 0, at.X, at.Y, DragDropEffects.All, DragDropEffects.None);
                t.Over(e);
                Assert.Equal(DragDropEffects.Move, e.Effect);
                t.Drop(e);
                Assert.Same(b1, completed);
                // Dropping on a1 inserts b1 before it under a, not as a child of a1.
                Assert.Equal(new[] { "b1", "a1" }, t.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));
                // With a custom process that returns true, Effect stays None.
                options.CustomDragEffectProcess = (d, g, o, ev) => true;
                t.Over(e);
                Assert.Equal(DragDropEffects.None, e.Effect);
                t.DisableDrag();
                // A second DisableDrag must throw.
                Assert.Throws<InvalidOperationException>(() => t.DisableDrag());
            }
        }

        [Fact]
        public void TreeSavedAfterOtherDataAndLoadedBack()
        {
            using (var form = new Form())
            {
                var t = Tree(form);
                var ms = new MemoryStream();
                // The tree sits between two markers, so SaveToStream and LoadFromStream must
                // consume exactly their own bytes.
                ms.WriteInt32(42);
                t.SaveToStream(ms);
                ms.WriteInt32(43);
                ms.SeekTo(0);
                Assert.Equal(42, ms.ReadInt32());
                var back = new TreeView();
                back.LoadFromStream(ms);
                Assert.Equal(43, ms.ReadInt32());
                var order = new List<string>();
                // OrderNumber counts in pre-order: a 0, a1 1, b 2, b1 3.
                back.PreOrderSearch(i => order.Add(i.Item.Text + i.OrderNumber), null);
                Assert.Equal(new[] { "a0", "a11", "b2", "b13" }, order);
                Assert.Equal("tip", back.Nodes[0].Nodes[0].ToolTipText);
                var last = new List<string>();
                back.PostOrderSearch(i => { if ((i.SpecialPosition & SpecialPosition.Last) != 0) last.Add(i.Item.Text); }, null);
                // Only the root b carries the Last flag; the only children a1 and b1 do not.
                Assert.Equal(new[] { "b" }, last);
            }
        }

        [Fact]
        public void CommandWindowRunsCommands()
        {
            var box = new TextBox();
            var calls = new List<string>();
            // "|" separates aliases, " " separates arguments and ";" ends a command. The index
            // passed is the alias position, so "cp" gives 1. The double space yields no empty
            // argument.
            box.MakeCommandWindow(new[]
            {
                new Pair<string, Action<int, string[]>>("copy|cp", (i, a) => calls.Add(i + ":" + string.Join(",", a))),
                new Pair<string, Action<int, string[]>>("help", (i, a) => calls.Add("help" + a.Length))
            }, "|", " ", ";", false, false, true);
            box.Text = "cp a  b;";
            box.Text = "help;";
            box.Text = "nothing;";
            Assert.Equal(new[] { "1:a,b", "help0" }, calls);
            // An unmatched command runs nothing and stays in the box.
            Assert.Equal("nothing;", box.Text);
        }

        class DrawList : ListBoxView
        {
            /// <summary>
            /// Row index * ItemHeight is the row's top, e.g. row 1 starts at 16.
            /// </summary>
            public void Draw(Graphics g, int index, int width = 200) { OnDrawItem(new DrawItemEventArgs(g, Font, new Rectangle(0, index * ItemHeight, width, ItemHeight), index, DrawItemState.Default)); }
        }

        [Fact]
        public void ListBoxViewDrawsZoomedImagesInTheirRow()
        {
            // 32x32 images are zoomed into 16-pixel rows.
            var list = new DrawList { ItemHeight = 16, ZoomImage = true, ImageList = new ImageList { ImageSize = new Size(32, 32) } };
            list.ImageList.Images.Add(new Bitmap(32, 32));
            var item = new ListBoxViewItem("a rather long text for a narrow row");
            list.AddItemWithKey("k", new ListBoxViewItem("first"));
            list.AddItemWithKey("long", item);
            using (var bmp = new Bitmap(200, 40))
            using (var g = Graphics.FromImage(bmp))
            {
                list.Draw(g, 1);
                // These rectangles are non-public, so they are read through reflection.
                var text = (RectangleF)typeof(ListBoxViewItem).GetProperty("TextRectangle", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(item);
                var image = (RectangleF)typeof(ListBoxViewItem).GetProperty("ImageRectangle", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(item);
                // Text starts at the image's right edge plus the right image padding.
                Assert.Equal(image.Right + list.ImagePadding.Right, text.X);
                // Redrawing at width 20 cuts the text, which must set IncompleteDisplay.
                list.Draw(g, 1, 20);
            }
            var rect = (RectangleF)typeof(ListBoxViewItem).GetProperty("ImageRectangle", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(item);
            // The zoomed image fills row 1 exactly: top 16, height 16.
            Assert.Equal(16, rect.Y);
            Assert.Equal(16, rect.Height);
            Assert.True(item.IncompleteDisplay);
            Assert.Equal(1, list.GetItemIndexByKey("long"));
        }

        class ClickList : ListView
        {
            public void Click(int column) { OnColumnClick(new ColumnClickEventArgs(column)); }
        }

        [Fact]
        public void ListViewSortedByHeaderClicks()
        {
            using (var form = new Form())
            {
            var lv = new ClickList { View = View.Details };
            form.Controls.Add(lv);
            form.Show();
            lv.Columns.Add("name");
            lv.Columns.Add("size");
            foreach (var n in new[] { "b", "C", "a" })
                lv.Items.Add(new ListViewItem(new[] { n, (3 - n.Length).ToString() }));
            // Sorting ignores case (a, b, C), and a second click on the same column reverses the
            // order.
            lv.MakeSortableByText();
            lv.Click(0);
            Assert.Equal(new[] { "a", "b", "C" }, lv.Items.Cast<ListViewItem>().Select(i => i.Text));
            lv.Click(0);
            Assert.Equal(new[] { "C", "b", "a" }, lv.Items.Cast<ListViewItem>().Select(i => i.Text));
            lv.Columns.Add("note");
            lv.Items[0].SubItems.Add("z");
            // Some rows lack the third subitem, and sorting on it must not throw. C, the only row
            // with "z", ends last.
            lv.Click(2);
            Assert.Equal("C", lv.Items[2].Text);
            }
        }

        [Fact]
        public void StretchingToolStripItemsKeepTheirWidth()
        {
            using (var form = new Form { Width = 600 })
            {
                // AutoSize is off and the width is fixed, so the stretching items share a known
                // space.
                var strip = new ToolStrip { Dock = DockStyle.None, AutoSize = false, Width = 584 };
                var box = new ToolStripAutoStretchTextBox();
                var combo = new ToolStripAutoStretchCombobox();
                strip.Items.Add(new ToolStripButton("b"));
                strip.Items.Add(box);
                strip.Items.Add(combo);
                form.Controls.Add(strip);
                form.Show();
                strip.PerformLayout();
                var first = new[] { box.Width, combo.Width };
                // Layout must be repeatable: further passes must not change the stretched widths.
                strip.PerformLayout();
                strip.PerformLayout();
                Assert.Equal(first, new[] { box.Width, combo.Width });
                Assert.True(box.Width > 150);
            }
        }

        class Picker : Button
        {
            /// <summary>
            /// A left press at (1, 1), a move to (5, 5) and a release there.
            /// </summary>
            public void Press() { OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0)); OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, 5, 5, 0)); OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0)); }
        }

        [Fact]
        public void WindowPickerOnTheDesktop()
        {
            Assert.Equal(Screen.PrimaryScreen.Bounds, WindowAPI.GetWindowRectangle(WindowAPI.GetDesktop()));
            // This assumes no top-level window covers (3, 3) on the test machine.
            Assert.Equal(WindowAPI.GetDesktop(), WindowAPI.GetTopLevelWindowFromPoint(new Point(3, 3)));
            using (var form = new Form())
            {
                var picker = new Picker();
                form.Controls.Add(picker);
                form.Show();
                var picked = new List<IntPtr>();
                picker.MakeWindowPickUpActivator(form, Pens.Red, picked.Add);
                Assert.NotNull(picker.BackgroundImage);
                // A window picked by an earlier press is not reported by a press over the desktop.
                var registered = (Dictionary<object, object>)typeof(FormExtension).GetField("_registerDict", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                ((object[])registered[picker])[5] = new IntPtr(42);
                picker.Press();
                Assert.Empty(picked);
                // Opacity is back at 1.0 after the press.
                Assert.Equal(1.0, form.Opacity);
                // Registering again with a null callback must throw ArgumentException.
                Assert.Throws<ArgumentException>(() => picker.MakeWindowPickUpActivator(form, Pens.Red, null));
            }
        }

        [Fact]
        public void DesktopDrawingOnTheStandIn()
        {
            using (IDisposable d = new DesktopDrawing())
            {
                var dd = (DesktopDrawing)d;
                // The argument true selects NativeMode.
                dd.InitializeDrawingSurface(true);
                Assert.Equal(DesktopDrawingRenderMode.NativeMode, dd.Mode);
                dd.DrawLine(Pens.Red, new PointF(1, 1), new PointF(50, 50));
                // Drawing shows the surface.
                Assert.True(dd.Visible);
                dd.DrawLines(Pens.Red, new[] { new PointF(1, 1), new PointF(5, 9), new PointF(9, 1) });
                dd.HideDrawingSurface();
                Assert.False(dd.Visible);
                dd.ResumeDrawingSurface();
                dd.CloseDrawingSurface();
                // After close, the surface is neither ready nor visible. Drawing then must not
                // throw.
                Assert.False(dd.SurfaceReady);
                Assert.False(dd.Visible);
                dd.DrawLine(Pens.Red, new PointF(1, 1), new PointF(2, 2));
            }
        }
    }
}
