/*
 * Turns a recorded mouse path into a list of up to eight classified strokes and a 64-bit trait,
 * and keeps a library that maps traits to sampled points and an output name. Analyze takes every
 * BasePointInterval-th point and gives each moving step one of eight directions. It cuts strokes
 * at sharp turns, or at direction changes that last DirectionChangeAmbiguity steps, then labels
 * each stroke as a line, concave or convex using the tuning properties. It merges like neighbours
 * and packs the result into the trait, which is looked up in the library to set SuggestedOutput.
 * The tuning values and library are saved and loaded in one fixed field order that both stream
 * methods must share.
 */
using String = System.String;
using System.Drawing;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Drawing.Drawing2D;
using System.Linq;

namespace System.Windows.Input
{
    using Point = System.Drawing.Point;

    public class MouseGestureRecognizer
    {
        private int _basePointInterval;
        /// <summary>
        /// Clamped to 1..20, so 0 becomes 1 and 25 becomes 20; Analyze uses every n-th recorded
        /// point.
        /// </summary>
        [DefaultValue(2)]
        public int BasePointInterval
        {
            get
            {
                return _basePointInterval;
            }
            set
            {
                if (value > 20)
                {
                    value = 20;
                }
                else if (value < 1)
                {
                    value = 1;
                }
                _basePointInterval = value;
            }
        }

        private int _minBasePointCount;
        /// <summary>
        /// At least 3; Analyze returns null for records shorter than this times BasePointInterval.
        /// </summary>
        [DefaultValue(3)]
        public int MinBasePointCount
        {
            get
            {
                return _minBasePointCount;
            }
            set
            {
                if (value < 3)
                {
                    value = 3;
                }
                _minBasePointCount = value;
            }
        }

        private double _minStrokePower;
        /// <summary>
        /// At least 0.01; a stroke is kept only if its step count divided by the sampled point
        /// count reaches this.
        /// </summary>
        [DefaultValue(0.01)]
        public double MinStrokePower
        {
            get
            {
                return _minStrokePower;
            }
            set
            {
                if (value < 0.01)
                {
                    value = 0.01;
                }
                _minStrokePower = value;
            }
        }

        private int _minStrokeLength;
        /// <summary>
        /// At least 1; the fewest steps a stroke needs to be kept.
        /// </summary>
        [DefaultValue(3)]
        public int MinStrokeLength
        {
            get
            {
                return _minStrokeLength;
            }
            set
            {
                if (value < 1)
                {
                    value = 1;
                }
                _minStrokeLength = value;
            }
        }

        private double _verticalLineAmbiguity;
        /// <summary>
        /// Clamped to 0.05..0.5; a diagonal stroke whose bounding box width/height is below this
        /// becomes a vertical line.
        /// </summary>
        [DefaultValue(0.2)]
        public double VerticalLineAmbiguity
        {
            get
            {
                return _verticalLineAmbiguity;
            }
            set
            {
                if (value < 0.05)
                {
                    value = 0.05;
                }
                else if (value > 0.5)
                {
                    value = 0.5;
                }
                _verticalLineAmbiguity = value;

            }
        }

        private double _horizontalLineAmbiguity;
        /// <summary>
        /// The clamped value is stored as its reciprocal, so the getter does not return what was
        /// set. Setting 0.16 stores 6.25, and a diagonal stroke with width/height above 6.25
        /// becomes a horizontal line.
        /// </summary>
        [DefaultValue(0.2)]
        public double HorizontalLineAmbiguity
        {
            get
            {
                return _horizontalLineAmbiguity;
            }
            set
            {
                if (value < 0.05)
                {
                    value = 0.05;
                }
                else if (value > 0.5)
                {
                    value = 0.5;
                }
                value = 1 / value;
                _horizontalLineAmbiguity = value;
            }
        }

        private double _continuityAmbiguity;
        /// <summary>
        /// Clamped to 0.01..0.4, in the same units as the step angles; a turn between consecutive
        /// steps larger than this counts as a sharp turn.
        /// </summary>
        public double ContinuityAmbiguity
        {
            get
            {
                return _continuityAmbiguity;
            }
            set
            {
                if (value < 0.01)
                {
                    value = 0.01;
                }
                else if (value > 0.4)
                {
                    value = 0.4;
                }
                _continuityAmbiguity = value;
            }
        }

        private double _lineAmbiguity;
        /// <summary>
        /// Clamped to 0.01..0.5; a diagonal stroke whose mean angle deviation is below this is kept
        /// as a diagonal line.
        /// </summary>
        [DefaultValue(0.1)]
        public double LineAmbiguity
        {
            get
            {
                return _lineAmbiguity;
            }
            set
            {
                if (value < 0.01)
                {
                    value = 0.01;
                }
                else if (value > 0.5)
                {
                    value = 0.5;
                }
                _lineAmbiguity = value;
            }
        }

        private int _directionChangeAmbiguity;
        /// <summary>
        /// Clamped to 2..5; how many steps a smooth direction change stays pending before a new
        /// stroke is cut.
        /// </summary>
        public int DirectionChangeAmbiguity
        {
            get
            {
                return _directionChangeAmbiguity;
            }
            set
            {
                if (value < 2)
                {
                    value = 2;
                }
                else if (value > 5)
                {
                    value = 5;
                }
                _directionChangeAmbiguity = value;

            }
        }

        /// <summary>
        /// Keyed by trait, one entry per trait; the value holds the sampled points and the output
        /// name. Several traits may share one name.
        /// </summary>
        internal Dictionary<ulong, Pair<Point[], string>> _gestureLib;

        /// <summary>
        /// The values go through the clamping setters, so HorizontalLineAmbiguity ends up stored as
        /// 6.25.
        /// </summary>
        public MouseGestureRecognizer()
        {
            _gestureLib = new Dictionary<ulong, Pair<Point[], string>>();
            BasePointInterval = 1;
            MinBasePointCount = 3;
            MinStrokePower = 0.05;
            MinStrokeLength = 3;
            VerticalLineAmbiguity = 0.16;
            HorizontalLineAmbiguity = 0.16;
            LineAmbiguity = 0.15;
            this.ContinuityAmbiguity = 0.20;
            DirectionChangeAmbiguity = 3;
        }

        /// <summary>
        /// Every tuning value comes from the file, not from the defaults; FileMode.Open throws if
        /// the file does not exist.
        /// </summary>
        public MouseGestureRecognizer(string path)
        {
            _gestureLib = new Dictionary<ulong, Pair<Point[], string>>();
            using (var fs = new FileStream(path, FileMode.Open))
            {
                LoadFromStream(fs);
            }
        }

        /// <summary>
        /// Returns null rather than an empty array when the library is empty; names that several
        /// traits share are listed once.
        /// </summary>
        public string[] AllGestures
        {
            get
            {
                if (_gestureLib == null || _gestureLib.Count == 0)
                {
                    return null;
                }
                else
                {
                    return _gestureLib
                        .Select(n => n.Value.Value2)
                        .Distinct()
                        .ToArray();
                }
            }
        }

        /// <summary>
        /// Returns null when the library is empty, but an empty array for an unknown name in a
        /// non-empty library.
        /// </summary>
        public ulong[] GetCodes(string gesture)
        {
            if (_gestureLib == null || _gestureLib.Count == 0)
            {
                return null;
            }
            else
            {
                return _gestureLib
                        .Where(entry => entry.Value.Value2 == gesture)
                        .Select(entry => entry.Key)
                        .ToArray();
            }
        }

        /// <summary>
        /// The read order must match SaveToStream exactly. ContinuityAmbiguity and
        /// DirectionChangeAmbiguity are written straight to their fields, so the stored values skip
        /// the clamps. Entries are added to whatever the library already holds, and Dictionary.Add
        /// throws on a trait that is already present.
        /// </summary>
        internal void LoadFromStream(Stream s)
        {
            BasePointInterval = s.ReadInt32();
            MinBasePointCount = s.ReadInt32();
            MinStrokePower = s.ReadDouble();
            MinStrokeLength = s.ReadInt32();
            VerticalLineAmbiguity = s.ReadDouble();
            // The stored value already went through the reciprocal, so it goes straight to the
            // field.
            _horizontalLineAmbiguity = s.ReadDouble();
            LineAmbiguity = s.ReadDouble();
            _continuityAmbiguity = s.ReadDouble();
            _directionChangeAmbiguity = s.ReadInt32();
            int count = s.ReadInt32();
            while (count-- > 0)
            {
                ulong key = s.ReadUInt64();
                Point[] points = s.ReadPoints();
                _gestureLib.Add(key, new Pair<Point[], string>(points, s.ReadString(true)));
            }
        }

        /// <summary>
        /// The HorizontalLineAmbiguity getter yields the stored reciprocal, which LoadFromStream
        /// puts back unchanged.
        /// </summary>
        internal void SaveToStream(Stream s)
        {
            s.WriteInt32(BasePointInterval);
            s.WriteInt32(MinBasePointCount);
            s.WriteDouble(MinStrokePower);
            s.WriteInt32(MinStrokeLength);
            s.WriteDouble(VerticalLineAmbiguity);
            s.WriteDouble(HorizontalLineAmbiguity);
            s.WriteDouble(LineAmbiguity);
            s.WriteDouble(_continuityAmbiguity);
            s.WriteInt32(DirectionChangeAmbiguity);
            s.WriteInt32(_gestureLib.Count);
            foreach (var v in _gestureLib)
            {
                s.WriteUInt64(v.Key);
                s.WritePoints(v.Value.Value1);
                s.WriteString(v.Value.Value2);
            }
        }

        /// <summary>
        /// The first output stored for a trait wins. If the trait is already present, nothing
        /// changes, including the gesture's SuggestedOutput. The points array is stored by
        /// reference, not copied.
        /// </summary>
        public void AddGesture(MouseGesture gesture, string output)
        {
            if (!_gestureLib.ContainsKey(gesture.trait))
            {
                var points = gesture.points;
                var pair = new Pair<Point[], string>(points, output);
                gesture.SuggestedOutput = output;
                _gestureLib.Add(gesture.trait, pair);
            }
        }

        public void RemoveGesture(MouseGesture guesture)
        {
            // A trait that is not in the library is ignored.
            _gestureLib.Remove(guesture.trait);
        }

        /// <summary>
        /// Every entry with the old name is renamed in place; traits stay the same.
        /// </summary>
        public void RenameGesture(string originalName, string targetName)
        {
            foreach (var item in _gestureLib.Values)
            {
                if (item.Value2 == originalName)
                {
                    item.Value2 = targetName;
                }
            }
        }

        public void Temp_Upgrade(string path)
        {
            using (var fs = new FileStream(path, FileMode.OpenOrCreate, FileAccess.Write))
            {
                var recordinfo = new Dictionary<Guid, string>();
                var records = new RecordDictionary<MouseGestureRecord>(fs);
                foreach (var item in _gestureLib)
                {
                    var key = item.Key;
                    var points = item.Value.Value1;
                    var name = item.Value.Value2;
                }
            }
        }

        /// <summary>
        /// Returns null for a short record; otherwise the returned gesture holds at most eight
        /// strokes, and may hold none.
        /// </summary>
        public MouseGesture Analyze(IList<Point> pointRecord)
        {
            // With interval 1 and minimum 3, a record of 2 points returns null.
            if (pointRecord.Count < MinBasePointCount * BasePointInterval)
            {
                return null;
            }
            DateTime start = DateTime.Now;

            // For example, 25 points at interval 2 give 12 samples, at indices 0, 2, ..., 22.
            int pointsCount = (int)Math.Floor((double)pointRecord.Count / BasePointInterval);
            var gesture = new MouseGesture();
            var result = new List<MouseStrokeInfo>();
            var stroke_deg = new List<double>();
            int minX = pointRecord[0].X;
            int maxX = pointRecord[0].X;
            int minY = pointRecord[0].Y;
            int maxY = pointRecord[0].Y;
            // Zero means no direction yet, and no stroke is cut while it is zero.
            byte previousStrokeDirection = 0;
            int pointCountInCurrentStroke = 0;
            double prevdeg = 0;
            byte curdir = 0;
            bool newStroke = false;
            bool ambiguity = false;
            // A pending turn: the direction before it and how many steps it has lasted.
            byte deferDirection = 0;
            int deferCount = 0;

            // Counts of steps whose angle rose or fell within the current stroke, used to tell
            // concave from convex.
            int inc = 0, dec = 0;
            // The last sample that moves closes the open stroke; repeated samples after it carry
            // nothing.
            int last = pointsCount - 1;
            while (last > 0 && pointRecord[last * BasePointInterval] == pointRecord[(last - 1) * BasePointInterval])
            {
                last--;
            }

            for (int i = 1; i < pointsCount; i++)
            {
                var point = pointRecord[i * BasePointInterval];
                var prev = pointRecord[(i - 1) * BasePointInterval];
                // A repeated sample has no direction; it adds no angle and does not lengthen the
                // stroke.
                if (prev == point)
                {
                    continue;
                }

                #region FindMinMax
                // The bounding box of the current stroke; it is reset at each cut.
                if (point.X < minX)
                {
                    minX = point.X;
                }
                else if (point.X > maxX)
                {
                    maxX = point.X;
                }
                if (point.Y < minY)
                {
                    minY = point.Y;
                }
                else if (point.Y > maxY)
                {
                    maxY = point.Y;
                }
                #endregion
                var dx = point.X - prev.X;
                var dy = point.Y - prev.Y;

                #region Determine Direction
                #region Single Direction
                // A straight vertical step keeps a diagonal direction with the same vertical
                // sense, so TR followed by a step straight up stays TR. Horizontal steps are
                // handled the same way below.
                if (dx == 0)
                {
                    if (dy < 0 && (previousStrokeDirection == DirectionType.TR
                        || previousStrokeDirection == DirectionType.TL) || dy > 0 && (previousStrokeDirection == DirectionType.BR
                        || previousStrokeDirection == DirectionType.BL))
                    {
                        curdir = previousStrokeDirection;
                    }
                    else
                    {
                        curdir = dy < 0 ? DirectionType.T : DirectionType.B;
                    }
                }
                else if (dy == 0)
                {
                    if ((dx < 0 && (previousStrokeDirection == DirectionType.TL
                        || previousStrokeDirection == DirectionType.BL))
                        || (dx > 0 && (previousStrokeDirection == DirectionType.TR
                        || previousStrokeDirection == DirectionType.BR)))
                    {
                        curdir = previousStrokeDirection;
                    }
                    else
                    {
                        curdir = dx > 0 ? DirectionType.R : DirectionType.L;
                    }
                }
                #endregion
                #region Semi-inertia
                else if (dx > 0 && dy < 0)
                {
                    // A diagonal step turns a matching straight direction into that diagonal
                    // before the comparison below, so R followed by TR does not count as a change.
                    curdir = DirectionType.TR;
                    if (previousStrokeDirection == DirectionType.T || previousStrokeDirection == DirectionType.R)
                    {
                        previousStrokeDirection = DirectionType.TR;
                    }
                }
                else if (dx < 0 && dy < 0)
                {
                    curdir = DirectionType.TL;
                    if (previousStrokeDirection == DirectionType.T || previousStrokeDirection == DirectionType.L)
                    {
                        previousStrokeDirection = DirectionType.TL;
                    }
                }
                else if (dx > 0 && dy > 0)
                {
                    curdir = DirectionType.BR;
                    if (previousStrokeDirection == DirectionType.B || previousStrokeDirection == DirectionType.R)
                    {
                        previousStrokeDirection = DirectionType.BR;
                    }
                }
                else
                {
                    curdir = DirectionType.BL;
                    if (previousStrokeDirection == DirectionType.B || previousStrokeDirection == DirectionType.L)
                    {
                        previousStrokeDirection = DirectionType.BL;
                    }
                }
                #endregion
                #endregion

                // A change from a set direction proposes a cut; the deferral below may hold it
                // back.
                newStroke = previousStrokeDirection != 0 && previousStrokeDirection != curdir;

                var curdeg = prev.GetAngle(point);
                var deltadeg = curdeg - prevdeg;
                // Angles run from 0 to 2pi, so the change is taken the short way round.
                if (deltadeg > Math.PI)
                {
                    // For example, going from 6.1 to 0.1 gives -6.0, which becomes about 0.28.
                    deltadeg -= 2 * Math.PI;
                }
                else if (deltadeg < -Math.PI)
                {
                    deltadeg += 2 * Math.PI;
                }
                // The first moving step has no earlier angle, so ambiguity stays false.
                if (stroke_deg.Count > 0)
                {
                    ambiguity = (deltadeg).AbsoluteValue() > _continuityAmbiguity;
                }

                #region deferring
                // While a turn is pending, a step back in the old direction cancels it. Otherwise
                // the turn is accepted once it lasts DirectionChangeAmbiguity steps: with 3, a
                // turn first seen at step i is cut at step i+2. The closed stroke keeps its old
                // direction.
                if (deferCount > 0)
                {
                    if (curdir == deferDirection)
                    {
                        previousStrokeDirection = deferDirection;
                        deferCount = 0;
                        newStroke = false;
                    }
                    else
                    {
                        deferCount++;
                        if (deferCount >= _directionChangeAmbiguity)
                        {
                            newStroke = ambiguity = true;
                            previousStrokeDirection = deferDirection;
                        }
                    }
                }
                else if (newStroke && !ambiguity)
                {
                    deferDirection = previousStrokeDirection;
                    deferCount = 1;
                    newStroke = false;
                }
                #endregion

                // The last moving sample closes the open stroke, settling any pending turn in
                // favour of the old direction.
                if (i == last && stroke_deg.Count > 0)
                {
                    ambiguity = true;
                    newStroke = true;
                    if (deferCount > 0)
                    {
                        deferCount = 0;
                        previousStrokeDirection = deferDirection;
                    }
                }

                if (newStroke && ambiguity != false)
                {
                    if (deferCount > 0)
                    {
                        // The steps taken since the turn began are taken off this stroke; they
                        // open the next stroke below.
                        pointCountInCurrentStroke -= deferCount - 1;
                    }
                    // Share of all samples, e.g. 6 steps out of 40 samples give 0.15.
                    double power = (double)pointCountInCurrentStroke / pointsCount;
                    if (pointCountInCurrentStroke >= MinStrokeLength 
                        && power >= MinStrokePower)
                    {
                        MouseStrokeInfo info = new MouseStrokeInfo();
                        MouseStrokeInfo previousInfo = null;
                        if (result.Count > 0)
                        {
                            previousInfo = result.Last();
                        }
                        // The stroke ends where the pending turn began.
                        info._endIdx = i - deferCount;
                        info._startIdx = info._endIdx - pointCountInCurrentStroke;
                        info._power = power;
                        // A stroke with no height gives positive infinity, which passes the
                        // horizontal test.
                        info._widthLengthRatio = (double)(maxX - minX) / (maxY - minY);

                        double temp_deg = stroke_deg[0];
                        double deviation = 0;
                        var stop = stroke_deg.Count - deferCount;
                        for (int j = 1; j < stop; j++)
                        {
                            temp_deg = temp_deg + stroke_deg[j];
                        }
                        // Angles of the deferred steps are left out. For example, angles 1.0, 1.2
                        // and 1.4 give a mean of 1.2 and a mean absolute deviation of about 0.133.
                        temp_deg = temp_deg / stop;

                        for (int j = 0; j < stop; j++)
                        {
                            deviation += (stroke_deg[j] - temp_deg).AbsoluteValue();
                        }


                        info._averageAngle = temp_deg;
                        info._averageAngleDeviation = deviation / stop;

                        // Direction codes above BL are taken as lines as they stand; the diagonal
                        // codes go through the tests below.
                        if (previousStrokeDirection > DirectionType.BL)
                        {
                            info._direction = previousStrokeDirection;
                            info._type = StrokeType.Line;
                        }
                        else
                        {

                            #region Ambiguity Determine
                            // For example, a ratio of 0.1 below 0.16 with TR gives a vertical line
                            // going T.
                            if (info._widthLengthRatio < VerticalLineAmbiguity)
                            {
                                if (previousStrokeDirection == DirectionType.TR || previousStrokeDirection == DirectionType.TL)
                                {
                                    info._direction = DirectionType.T;
                                }
                                else
                                {
                                    info._direction = DirectionType.B;
                                }
                                info._type = StrokeType.Line;
                            }
                            else if (info._widthLengthRatio > HorizontalLineAmbiguity)
                            {
                                if (previousStrokeDirection == DirectionType.TR || previousStrokeDirection == DirectionType.BR)
                                {
                                    info._direction = DirectionType.R;
                                }
                                else
                                {
                                    info._direction = DirectionType.L;
                                }
                                info._type = StrokeType.Line;
                            }
                            else if (info._averageAngleDeviation < LineAmbiguity)
                            {
                                info._direction = previousStrokeDirection;
                                info._type = StrokeType.Line;
                            }
                            else
                            {
                                info._direction = previousStrokeDirection;
                                // Curvature comes from whether angles mostly rose or fell, read
                                // against rightward (TR, BR) or leftward movement.
                                if (inc > dec)
                                {
                                    if (previousStrokeDirection == DirectionType.TR || previousStrokeDirection == DirectionType.BR)
                                    {
                                        info._type = StrokeType.Concave;
                                    }
                                    else
                                    {
                                        info._type = StrokeType.Convex;
                                    }
                                }
                                else
                                {
                                    if (previousStrokeDirection == DirectionType.TR || previousStrokeDirection == DirectionType.BR)
                                    {
                                        info._type = StrokeType.Convex;
                                    }
                                    else
                                    {
                                        info._type = StrokeType.Concave;
                                    }
                                }
                            }
                            #endregion 
                        }

                        if (previousInfo != null)
                        {
                            // A stronger curved stroke that extends a straight neighbour (TR after
                            // T or R, for instance) relabels that neighbour, so the two merge just
                            // below.
                            if (info._type != StrokeType.Line && info._power > previousInfo._power)
                            {
                                if (
                                    (info._direction == DirectionType.TR && (previousInfo._direction == DirectionType.T
                                    || previousInfo._direction == DirectionType.R)) 
                                    || (info._direction == DirectionType.TL && (previousInfo._direction == DirectionType.T
                                    || previousInfo._direction == DirectionType.L))
                                    || (info._direction == DirectionType.BR && (previousInfo._direction == DirectionType.B
                                    || previousInfo._direction == DirectionType.R))
                                    || (info._direction == DirectionType.BL && (previousInfo._direction == DirectionType.B
                                    || previousInfo._direction == DirectionType.L))
                                    )
                                {
                                    previousInfo._direction = info._direction;
                                    previousInfo._type = info._type;
                                }
                            }


                            if (previousInfo._direction == info._direction && previousInfo._type == info._type)
                            {
                                // Weights follow power: powers 0.2 and 0.6 give weights 0.25 and
                                // 0.75. The ratio is a plain average, and the merged stroke keeps
                                // its own start index.
                                var w1 = previousInfo._power / (previousInfo._power + info._power);
                                var w2 = info._power / (previousInfo._power + info._power);

                                previousInfo._averageAngle = previousInfo._averageAngle * w1 + info._averageAngle * w2;
                                previousInfo._averageAngleDeviation = previousInfo._averageAngleDeviation * w1 + info._averageAngleDeviation * w2;
                                previousInfo._power = previousInfo._power + info._power;
                                previousInfo._widthLengthRatio = (previousInfo._widthLengthRatio + info._widthLengthRatio) / 2;
                                previousInfo._endIdx = info._endIdx;
                            }
                            else
                            {
                                result.Add(info);
                            }
                        }
                        else
                        {
                            result.Add(info);
                        }
                    }

                    minX = maxX = point.X;
                    minY = maxY = point.Y;
                    if (deferCount > 0)
                    {
                        // The deferred steps begin the new stroke.
                        pointCountInCurrentStroke = deferCount - 1;
                        stroke_deg.ClearWhilePresevingLast(deferCount);
                    }
                    else
                    {
                        pointCountInCurrentStroke = 0;
                        stroke_deg.Clear();
                    }
                    deferCount = 0;
                    inc = dec = 0;
                    deferDirection = 99;
                }
                else
                {
                    // Only steps that do not close a stroke lengthen it; a closing step's angle
                    // still goes into the next stroke below.
                    pointCountInCurrentStroke++;
                }

                stroke_deg.Add(curdeg);

                if (deltadeg > 0)
                {
                    inc++;
                }
                else if (deltadeg < 0)
                {
                    dec++;
                }

                previousStrokeDirection = curdir;
                prevdeg = curdeg;
            }

            // Strokes after the eighth are dropped; each stroke becomes one byte, direction
            // shifted left by two and OR-ed with type.
            MouseStrokeInfo[] strokes = new MouseStrokeInfo[8];
            byte[] packed_data = new byte[8];
            for (int i = 0, len = Math.Min(result.Count, 8); i < len; i++)
            {
                var info = result[i];
                strokes[i] = info;
                byte part = (byte)(info._direction << 2 | info._type);
                packed_data[i] = part;
            }

            gesture._strokes = strokes;
            // Unused bytes stay zero, so a gesture with no strokes has trait 0. BitConverter uses
            // the machine's byte order, so on little-endian machines the first stroke is the
            // lowest byte.
            gesture.trait = BitConverter.ToUInt64(packed_data, 0);

            if (_gestureLib.ContainsKey(gesture.trait))
            {
                gesture.SuggestedOutput = _gestureLib[gesture.trait].Value2;
            }
            // Wall-clock seconds spent in this call.
            gesture.time = (DateTime.Now - start).TotalSeconds;
            // The sampled points, which the strokes' indices refer to.
            gesture.points = Enumerable.Range(0, pointsCount).Select(k => pointRecord[k * BasePointInterval]).ToArray();
            return gesture;
        }
    }
}
