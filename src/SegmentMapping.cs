/*
 * Holds one segment's original start and end positions and its mapped start and end positions. All
 * four are -1 until set, and ToString joins them with commas.
 */
namespace System
{
    public class SegmentMapping
    {
        public SegmentMapping()
        {
            // A new instance therefore prints as "-1,-1,-1,-1".
            OriginalEndPosition = OriginalStartPosition = MappingStartPosition = MappingEndPosition = -1;
        }
        /// <summary>
        /// 获取或设置原始的开始位置
        /// </summary>
        public int OriginalStartPosition { get; set; }
        /// <summary>
        /// 获取或设置原始的结束位置
        /// </summary>
        public int OriginalEndPosition { get; set; }
        /// <summary>
        /// 获取或设置映射后的开始位置
        /// </summary>
        public int MappingStartPosition { get; set; }
        /// <summary>
        /// 获取或设置映射后的结束位置
        /// </summary>
        public int MappingEndPosition { get; set; }
        public override string ToString()
        {
            return string.Format("{0},{1},{2},{3}", 
                OriginalStartPosition, 
                OriginalEndPosition, 
                MappingStartPosition, 
                MappingEndPosition);
        }
    }
}
