/*
 * Holds the result of one analysis: the sampled points, up to eight stroke descriptions, the
 * 64-bit trait built from them, the time spent and any output name found for the trait.
 * GetVisualFeedBack draws the strokes over the sampled points into a bitmap on first use and
 * caches it. ToString lists the strokes and summary values as text.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Text;

namespace System.Windows.Input
{
    using Point = System.Drawing.Point;

    public class MouseGesture
    {
        /// <summary>
        /// Sampled points; each stroke's _endIdx indexes into this array.
        /// </summary>
        internal Point[] points;
        internal double time;
        /// <summary>
        /// One byte per stroke, packed by the recognizer; it is the key into the recognizer's
        /// gesture library.
        /// </summary>
        internal ulong trait;
        /// <summary>
        /// Eight slots filled from the front, with unused slots null, which is why both loops stop
        /// at the first null.
        /// </summary>
        internal MouseStrokeInfo[] _strokes;
        private Bitmap _visualFeedBack;

        public string SuggestedOutput { get; set; }

        public ulong Trait
        {
            get { return this.trait; }
        }

        public double TimeCost
        {
            get { return this.time; }
        }

        public MouseStrokeInfo[] Strokes
        {
            get
            {
                return _strokes;
            }
        }

        /// <summary>
        /// The first call fixes the image: later calls return the cached bitmap whatever colors and
        /// width they pass. The colors array must not be empty, since the stroke index is taken
        /// modulo its length.
        /// </summary>
        public Bitmap GetVisualFeedBack(Color[] colors, float strokeWidth)
        {
            if (_visualFeedBack == null)
            {
                Rectangle bounds;
                Point[] npoints = points.GetNormalizedPoints(out bounds);
                Bitmap b = new Bitmap(bounds.Width, bounds.Height);

                Graphics g = Graphics.FromImage(b);
                int start_i = 0;
                for (int s = 0; s < _strokes.Length; s++)
                {
                    var info = _strokes[s];
                    if (info == null)
                    {
                        break;
                    }
                    // Each stroke runs from the previous stroke's end index through its own, so
                    // neighbours share their joint point. For example, end indices 4 and 9 draw
                    // points 0 to 4 and then 4 to 9.
                    var enumerator = new ListEnumerator<Point>(npoints, start_i, info._endIdx - start_i + 1);
                    start_i = info._endIdx;
                    // Colors repeat in turn: with 3 colors, the fourth stroke (s = 3) uses
                    // colors[0].
                    int colorIndex = s % colors.Length;
                    using (var pen = new Pen(colors[colorIndex], strokeWidth))
                    {
                        if (s == 0)
                        {
                            pen.StartCap = LineCap.Round;
                        }
                        if (s == _strokes.Length - 1)
                        {
                            pen.EndCap = LineCap.ArrowAnchor;
                        }
                        var p = enumerator.ToArray();
                        g.DrawLines(pen, p);
                    }
                }
                g.Dispose();
                _visualFeedBack = b;
            }
            return _visualFeedBack;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder(200);
            
            for (int i = 0; i < _strokes.Length; i++)
            {
                if(_strokes[i] == null)
                {
                    break;
                }
                var info = _strokes[i];
                sb.AppendFormat("Stroke {0}:\r\n", i + 1);
                sb.AppendFormat("Power = {0}\r\n", info._power);
                sb.AppendFormat("WidthToLengthRatio = {0}\r\n", info._widthLengthRatio);
                sb.AppendFormat("AverageAngle = {0}\r\n", info._averageAngle);
                sb.AppendFormat("AverageAngleDeviation = {0}\r\n", info._averageAngleDeviation);
                sb.AppendFormat("Direction = {0}\r\n", info.Direction);
                sb.AppendFormat("Type = {0}\r\n", info.StrokeType);
                sb.AppendLine();
            }
            sb.AppendLine();
            sb.AppendFormat("Trait = {0}:\r\n", trait);
            // An empty or missing output prints as "None".
            sb.AppendFormat("SuggestedOutput = {0}:\r\n", SuggestedOutput.IsNullOrEmpty() ? "None" : SuggestedOutput);
            sb.AppendFormat("TimeCost = {0}:\r\n", time);
            return sb.ToString();
        }
    }
}
