using System.Collections.Generic;
using System.IO;

namespace System.Text.NaturalLanguage {
    public class BilinguialSentence : Sentence {
        List<SegmentMapping> _bmlist;

        public BilinguialSentence(string text, NaturalLanguages language) : base(text, language) {
            _bmlist = new List<SegmentMapping>();
        }

        public BilinguialSentence(Stream stream):base(stream) {
            Translation = stream.ReadString(true);
            int countOfBM = stream.ReadInt32();

            _bmlist = new List<SegmentMapping>(countOfBM);

            while(countOfBM-- > 0)
                _bmlist.Add(stream.ReadSegmentMapping(false));
        }

        public string Translation { get; set; }

        public List<SegmentMapping> BilinguialMappings {
            get { return _bmlist; }
        }

        public void RemoveBilinguialMappings() {
            _bmlist = null;
        }

        public override void UpdateTo(Sentence targetSentence) {
            BilinguialSentence bisen = targetSentence as BilinguialSentence;

            if(bisen != null && Translation != bisen.Translation)
                bisen.Translation = Translation;
        }

        public override void SaveToStream(Stream stream) {
            base.SaveToStream(stream);

            stream.WriteString(Translation, null, 0, false, true);

            if(_bmlist != null) {
                int count = _bmlist.Count;

                stream.WriteInt32(count);

                foreach(var bm in _bmlist)
                    stream.WriteSegmentMapping(bm, false);
            } else
                stream.WriteInt32(0);
        }
    }
}
