/*
 * Extension methods that write System.Drawing value types to a Stream field by field and read them
 * back, build cursors and icons from bitmaps, draw a point list as a line image, and run pixel
 * routines over a locked bitmap region. Each reader takes fields in the order its writer emits
 * them: Size and Rectangle as 32-bit ints, the F types as floats. The Process overloads fill in
 * defaults (whole image, ReadWrite, 32bpp ARGB) and all end in one that loads a BitmapScanner,
 * runs the callback and unloads it; MakeGray takes this path with _gray.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Microsoft.Win32.WinAPI;

namespace System.Drawing
{
    public static class DrawingExtension
    {
        #region Point

        /// <summary>
        /// <c>Point</c>객체를 스트림에 기록합니다.
        /// </summary>
        /// <param name="s">기록할 스트림</param>
        /// <param name="p">기록할 점</param>
        public static unsafe void WritePoint(this Stream s, Point p)
        {
            // Treats the Point's 8 bytes, X then Y, as one ulong and writes them in a single call.
            ulong* longP = (ulong*)&p;
            s.WriteUInt64(*longP);
        }

        /// <summary>
        /// 마우스 통신을 위해서 <c>Point</c>배열을 스트림에 기록합니다.
        /// </summary>
        /// <param name="s"></param>
        /// <param name="points"></param>
        public static void WritePoints(this Stream s, Point[] points)
        {
            // Writes the whole array, prefixed by its length.
            s.WritePoints(points, 0);
        }

        public static unsafe void WritePoints(this Stream s, Point[] points, int startIndex)
        {
            // The count prefix covers only the points written; e.g. 5 points with startIndex 2
            // write count 3 and then points 2, 3 and 4.
            s.WriteInt32(points.Length - startIndex);
            // Pinning keeps the array from being moved by the garbage collector while the raw
            // pointer is in use.
            fixed (Point* p = points)
            {
                // Indexing a ulong pointer steps 8 bytes, exactly one Point per element.
                ulong* data = (ulong*)p;

                for (int i = startIndex; i < points.Length; i++)
                {
                    s.WriteUInt64(data[i]);
                }
            }
        }

        /// <summary>
        /// 스트림에서 Point배열을 읽어옵니다.
        /// 미리 <c>WritePoints</c>를 통해 길이정보가 기록되어있어야 합니다.
        /// </summary>
        /// <param name="s">읽어올 스트림</param>
        /// <returns>읽어온 점들</returns>
        public static Point[] ReadPoints(this Stream s)
        {
            int length = s.ReadInt32();
            if (length < 0)
                throw new InvalidDataException("Point count must not be negative.");
            // On a seekable stream, the remaining bytes must hold length points of 8 bytes each;
            // e.g. 20 bytes left gives 20/8 = 2, so a count of 3 throws before any read. Streams
            // that cannot seek skip this check.
            if (s.CanSeek && (s.Length - s.Position) / 8 < length)
                throw new EndOfStreamException();

            List<Point> points = new List<Point>();
            for (int i = 0; i < length; i++)
            {
                // C# evaluates arguments left to right, so the first int read becomes X and the
                // second Y.
                points.Add(new Point( s.ReadInt32(), s.ReadInt32()));
            }
            return points.ToArray();
        }

        /// <summary>
        /// 스트림에서 Point객체를 읽어옵니다.
        /// </summary>
        /// <param name="s">읽어올 스트림</param>
        /// <returns>읽어온 점</returns>
        public static Point ReadPoint(this Stream s)
        {
            return new Point( s.ReadInt32(), s.ReadInt32());
        }
        #endregion

        #region PointF
        public static void WritePointF(this Stream s, PointF p)
        {
            s.WriteFloat(p.X);
            s.WriteFloat(p.Y);
        }
        public static PointF ReadPointF(this Stream s)
        {
            return new PointF(s.ReadFloat(), s.ReadFloat());
        }
        #endregion

        #region Size
        public static void WriteSize(this Stream s, Size size)
        {
            s.WriteInt32(size.Width);
            s.WriteInt32(size.Height);
        }
        public static Size ReadSize(this Stream s)
        {
            return new Size(s.ReadInt32(), s.ReadInt32());
        }
#endregion

        #region SizeF
        /// <summary>
        /// Overloads share the name WriteSize and are picked by argument type; each reader has its
        /// own name.
        /// </summary>
        public static void WriteSize(this Stream s, SizeF size)
        {
            s.WriteFloat(size.Width);
            s.WriteFloat(size.Height);
        }
        public static SizeF ReadSizeF(this Stream s)
        {
            return new SizeF(s.ReadFloat(), s.ReadFloat());
        }
#endregion

        #region Rectangle
        /// <summary>
        /// Writes X, Y, Width, Height, the order ReadRectangle passes to the constructor.
        /// </summary>
        public static void WriteSize(this Stream s, Rectangle rect)
        {
            s.WriteInt32(rect.X);
            s.WriteInt32(rect.Y);
            s.WriteInt32(rect.Width);
            s.WriteInt32(rect.Height);
        }
        public static Rectangle ReadRectangle(this Stream s)
        {
            return new Rectangle(s.ReadInt32(), s.ReadInt32(), s.ReadInt32(), s.ReadInt32());
        }
#endregion

        #region RectangleF
        public static void  WriteSize(this Stream s, RectangleF rect)
        {
            s.WriteFloat(rect.X);
            s.WriteFloat(rect.Y);
            s.WriteFloat(rect.Width);
            s.WriteFloat(rect.Height);
        }

        public static RectangleF ReadRectangleF(this Stream s)
        {
            return new RectangleF(s.ReadFloat(), s.ReadFloat(), s.ReadFloat(), s.ReadFloat());
        }
 #endregion

        /// <summary>
        /// 이미지를 이용해서 마우스 커서를 만듭니다.
        /// </summary>
        /// <param name="bmp">마우스 커서로 사용할 이미지</param>
        /// <param name="xHotSpot">마우스 커서 핫스팟의 x좌표</param>
        /// <param name="yHotSpot">마우스 커서 핫스팟의 y좌표</param>
        /// <returns>마우스 커서</returns>
        public static Cursor CreateCursor(this Bitmap bmp, int xHotSpot, int yHotSpot)
        {
            // GetIconInfo fills in the icon's bitmaps; setting the hotspot and fIcon false makes
            // CreateIconIndirect build a cursor whose click point is (xHotSpot, yHotSpot) within
            // the image.
            IntPtr ptr = bmp.GetHicon();
            WindowAPI.ICONINFO iconInfo = new WindowAPI.ICONINFO();
            WindowAPI.GetIconInfo(ptr, out iconInfo);
            iconInfo.xHotspot = xHotSpot;
            iconInfo.yHotspot = yHotSpot;
            iconInfo.fIcon = false;
            ptr = WindowAPI.CreateIconIndirect(ref iconInfo);
            return new Cursor(ptr);
        }

        /// <summary>
        /// 이미지를 이용해서 아이콘을 만듭니다.
        /// </summary>
        /// <param name="bmp">아이콘으로 사용할 이미지</param>
        /// <returns>아이콘</returns>
        public static Icon CreateIcon(this Bitmap bmp)
        {
            return Icon.FromHandle(bmp.GetHicon());
        }

        public static Point[] GetNormalizedPoints(this IList<Point> points, out Rectangle bound)
        {
            // Every point is shifted by the bound's X and Y; e.g. a bound at (10, 20) turns (15,
            // 30) into (5, 10). The out bound gives the caller that offset for placing the result
            // back.
            Rectangle rectBound = points.GetBound();
            Point[] newPoints = new Point[points.Count];

            for (int i = 0; i < points.Count; i++)
            {
                Point pt = points[i];
                pt.X = pt.X - rectBound.X;
                pt.Y = pt.Y - rectBound.Y;
                newPoints[i] = pt;
            }

            bound = rectBound;
            return newPoints;
        }

        /// <summary>
        /// 점들의 모임으로부터 그 점들을 연결한 선이 그려진 이미지를 가져옵니다.
        /// </summary>
        /// <param name="points">그리고자 하는 점들</param>
        /// <param name="pen">그릴 때 사용하는 펜</param>
        /// <returns>실체화된 Bitmap 객체, 실패하면 null을 리턴해요</returns>
        public static Bitmap GetTrailBitmap(this IList<Point> points, Pen pen)
        {
            // A null list, or one with no two points to join, gives null and not an empty bitmap.
            if (points == null || points.Count < 2) return null;
            Rectangle bound;
            Point[] newPoints = points.GetNormalizedPoints(out bound);
            
            // The bitmap is sized from the bound, and the using block disposes the Graphics before
            // the caller gets the bitmap.
            Bitmap bmp = new Bitmap(bound.Width, bound.Height);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.DrawLines(pen, newPoints);
            }

            return bmp;
        }

        public static Bitmap GetTrailBitmap(this IList<Point> points, Color color)
        {
            // A round start and an arrow end cap show which way the trail runs, from the first
            // point to the last.
            Pen pen = new Pen(color);
            pen.StartCap = Drawing2D.LineCap.Round;
            pen.EndCap = Drawing2D.LineCap.ArrowAnchor;
            return points.GetTrailBitmap(pen);
        }

        /// <summary>
        /// Color 객체의 투명도를 변경합니다.
        /// </summary>
        /// <param name="color"></param>
        /// <param name="alpha">알파값, 0~255 사이의 값</param>
        /// <returns></returns>
        public static Color MakeTransparent(this Color color, int alpha)
        {
            // Keeps the red, green and blue parts and replaces only alpha; Color.FromArgb throws
            // ArgumentException for alpha outside 0 to 255.
            return Color.FromArgb(alpha, color);
        }

        /// <summary>
        /// 이미지를 지정한 배율로 확대/축소한 새 이미지를 만듭니다.
        /// </summary>
        /// <param name="bitmap">원본 이미지</param>
        /// <param name="zoomRate">배율</param>
        /// <returns>배율이 적용된 이미지</returns>
        public static Bitmap GetZoomedImage(this Bitmap bitmap, double zoomRate)
        {
            // The cast truncates, e.g. a width of 101 at rate 0.5 gives 50.5 and becomes 50.
            return new Bitmap(bitmap, new Size((int)(bitmap.Width * zoomRate), (int)(bitmap.Height * zoomRate)));
        }

        /// <summary>
        /// 픽셀들을 회색조로 변환하는 프로세싱 코드입니다.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="arguments"></param>
        private unsafe static void _gray(BitmapScanner info, object arguments)
        {
            int bpp = info.BytesPerPixel;

            // The three weights from MakeGray, applied to the pixel's first, second and third
            // bytes in that order.
            float[] args = (float[])arguments;

            // Other pixel sizes leave the pixels unchanged. The scanner walks each row and then
            // the next, so the padding at the end of a row is never touched.
            if (bpp != 3 && bpp != 4)
                return;
            do
            {
                byte* pixel = info.Pointer;
                *pixel = *(pixel + 1) = *(pixel + 2) = (byte)MathEx.MinMax((int)(args[0] * pixel[0] + args[1] * pixel[1] + args[2] * pixel[2]), 0, 255);
            } while (info.Move(BitmapScanOrientation.Forward) || info.MoveToNextRow());
        }

        public static void MakeGray(this Bitmap bitmap, float redPower, float greenPower, float bluePower, Rectangle rect, System.Drawing.Imaging.PixelFormat format)
        {
            // Wraps the weights in a float array because Process passes its argument as object,
            // and _gray casts it back.
            bitmap.Process(_gray, new float[] { redPower, greenPower, bluePower }, rect, format);
        }
        public static void MakeGray(this Bitmap bitmap, System.Drawing.Imaging.PixelFormat format)
        {
            // The first weight, passed as redPower, is 0.114, and it meets byte 0, which is blue
            // in these formats.
            bitmap.MakeGray(0.114f, 0.587f, 0.299f, new Rectangle(0, 0, bitmap.Width, bitmap.Height), format);
        }
        public static void MakeGray(this Bitmap bitmap)
        {
            bitmap.MakeGray(System.Drawing.Imaging.PixelFormat.Format32bppArgb);
        }
        public static void MakeSharp(this Bitmap bitmap, float sharpness, int samplingRange)
        {

        }

        /// <summary>
        /// 비트맵의 낮은 수준 코딩을 이용해서 고성능 고속 비트맵 수정작업을 수행합니다.
        /// </summary>
        /// <param name="image">프로세싱을 수행할 이미지</param>
        /// <param name="process">비트맵 프로세싱을 수행할 코드</param>
        public static void Process(this Bitmap image, Action<BitmapScanner, object> process, object arguments,
            Rectangle rect, System.Drawing.Imaging.ImageLockMode lockMode, System.Drawing.Imaging.PixelFormat imageFormat)
        {
            // The scanner is usable only between Load and Unload, so the callback must finish all
            // its pixel work before returning.
            BitmapScanner scanner = new BitmapScanner();
            scanner.Load(image, rect, lockMode, imageFormat);
            process(scanner, arguments);
            scanner.Unload();
        }
        public static void Process(this Bitmap image, Action<BitmapScanner, object> process, object arguments,
            Rectangle rect, System.Drawing.Imaging.PixelFormat imageFormat)
        {
            // Each shorter overload fills in defaults and forwards to the full one: ReadWrite
            // lock, 32bpp ARGB format and the whole image as the rectangle.
            Process(image, process, arguments,
                rect, System.Drawing.Imaging.ImageLockMode.ReadWrite, imageFormat);
        }
        public static void Process(this Bitmap image, Action<BitmapScanner, object> process, object arguments,
            Rectangle rect)
        {
            Process(image, process, arguments,
                rect, System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
        }
        public static void Process(this Bitmap image, Action<BitmapScanner, object> process, object arguments,
            System.Drawing.Imaging.ImageLockMode lockMode, System.Drawing.Imaging.PixelFormat imageFormat)
        {
            Process(image, process, arguments,
                new Rectangle(0, 0, image.Width, image.Height), lockMode, imageFormat);
        }
        public static void Process(this Bitmap image, Action<BitmapScanner, object> process, object arguments,
            System.Drawing.Imaging.PixelFormat imageFormat)
        {
            Process(image, process, arguments,
                new Rectangle(0, 0, image.Width, image.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, imageFormat);
        }
        public static void Process(this Bitmap image, Action<BitmapScanner, object> process, object arguments)
        {
            Process(image, process, arguments,
                new Rectangle(0, 0, image.Width, image.Height), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
        }

        /// <summary>
        /// 이미지가 Bitmap형식일때 이미지의 낮은 수준 코딩을 이용해서 고성능 고속 비트맵 수정작업을 수행합니다.
        /// </summary>
        /// <param name="image">프로세싱을 수행할 이미지</param>
        /// <param name="process">비트맵 프로세싱을 수행할 코드</param>
        public static void Process(this Image image, Action<BitmapScanner, object> process, object arguments,
            Rectangle rect, System.Drawing.Imaging.ImageLockMode lockMode, System.Drawing.Imaging.PixelFormat imageFormat)
        {
            // The cast makes the call bind to the Bitmap overload rather than to this one; an
            // Image that is not a Bitmap throws InvalidCastException.
            Process((Bitmap)image, process, arguments, rect, lockMode, imageFormat);
        }
        public static void Process(this Image image, Action<BitmapScanner, object> process, object arguments,
            Rectangle rect, System.Drawing.Imaging.PixelFormat imageFormat)
        {
            Process((Bitmap)image, process, arguments,
                rect, System.Drawing.Imaging.ImageLockMode.ReadWrite, imageFormat);
        }
        public static void Process(this Image image, Action<BitmapScanner, object> process, object arguments,
            Rectangle rect)
        {
            Process((Bitmap)image, process, arguments,
                rect, System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
        }
        public static void Process(this Image image, Action<BitmapScanner, object> process, object arguments,
            System.Drawing.Imaging.ImageLockMode lockMode, System.Drawing.Imaging.PixelFormat imageFormat)
        {
            Process((Bitmap)image, process, arguments, lockMode, imageFormat);
        }
        public static void Process(this Image image, Action<BitmapScanner, object> process, object arguments,
            System.Drawing.Imaging.PixelFormat imageFormat)
        {
            Process((Bitmap)image, process, arguments, imageFormat);
        }
        public static void Process(this Image image, Action<BitmapScanner, object> process, object arguments)
        {
            Process((Bitmap)image, process, arguments);
        }
    }
}
