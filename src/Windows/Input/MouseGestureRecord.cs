/*
 * Saves a base score and a list of scored point arrays in a record stream. LoadInfo reads
 * everything from the start and remembers how many entries were stored. SaveInfo rewrites the
 * score and, if the entry count changed, rewrites the count, skips past the stored entries and
 * appends only the later ones. Stored entries are never rewritten, so they must not change after
 * loading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.IO;
namespace System.Windows.Input
{
    public class MouseGestureRecord:System.IO.RecordStream
    {
        internal List<Pair<UInt64, System.Drawing.Point[]>> PointList;
            
        int _lastSaveIndex;
        public UInt64 BaseScore
        {
            get;
            internal set;
        }

        #region 方法
        public override void LoadInfo()
        {
            base.LoadInfo();
            // Layout from offset 0: the UInt64 base score, the Int32 entry count, then each entry.
            this.SeekToBegin();
            this.BaseScore = StreamEx.ReadUInt64(this);
            int count = StreamEx.ReadInt32(this);
            // Marks how many entries are already on disk, so SaveInfo can skip them.
            this._lastSaveIndex = count;
            PointList = new List<Pair<UInt64, System.Drawing.Point[]>>();
            while (count-- > 0)
                PointList.Add(new Pair<UInt64, System.Drawing.Point[]>(StreamEx.ReadUInt64(this),this.ReadPoints()));    
        }
        public override void SaveInfo()
        {
            this.SeekToBegin();
            this.WriteUInt64(this.BaseScore);

            // When the count is unchanged, only the base score is rewritten and base.SaveInfo is
            // not called.
            if (_lastSaveIndex != PointList.Count)
            {
                this.WriteInt32(PointList.Count);
                int count = 0;
                for (int i = 0; i < _lastSaveIndex; i++)
                {
                    // This skips the stored entries: the UInt64 score, the Int32 point count and 8
                    // bytes a point. For example, an entry with 3 points takes 8 + 4 + 24 = 36.
                    count += 8 + 4 + PointList[i].Value2.Length * 8;
                }
                // The seek is made after the new count is written, so it lands just past the last
                // stored entry.
                this.SeekForward(count);

                for (int i = _lastSaveIndex; i < PointList.Count; i++)
                {
                    this.WriteUInt64(PointList[i].Value1);
                    this.WritePoints(PointList[i].Value2);
                }
                base.SaveInfo();
            }
        }
        #endregion

    }
}
