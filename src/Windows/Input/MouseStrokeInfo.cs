/*
 * Describes one stroke found by the recognizer: its span in the sampled points, its share of all
 * samples, its bounding-box width/height, its mean angle and mean deviation, and its direction and
 * shape codes, which the properties cast to the public enums.
 */
using System.Drawing.Drawing2D;

namespace System.Windows.Input
{
    public class MouseStrokeInfo
    {
        internal int _startIdx;
        internal int _endIdx;
        internal double _power;
        internal double _widthLengthRatio;
        internal double _averageAngle;
        internal double _averageAngleDeviation;
        internal byte _direction;
        /// <summary>
        /// Packed into the trait as direction shifted left by two and OR-ed with this, so a type
        /// above 3 would overlap the direction bits.
        /// </summary>
        internal byte _type;

        public MouseStrokeDirection Direction
        {
            get
            {
                return (MouseStrokeDirection)_direction;
            }
        }

        public MouseStrokeType StrokeType
        {
            get
            {
                return (MouseStrokeType)_type;
            }
        }
    }
}
