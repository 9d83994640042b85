using System.Collections.Generic;
using System.IO;

namespace System.Text.NaturalLanguage {
    public class BilinguialSentence : Sentence {
        List<SegmentMapping> _mappings;

        public BilinguialSentence(string text, NaturalLanguages language) : base(text, language) {
            _mappings = new List<SegmentMapping>();
        }

        /// <summary>
        /// The read order must mirror SaveToStream: base fields, then the translation, then the
        /// mapping count, then the mappings.
        /// </summary>
        public BilinguialSentence(Stream stream):base(stream) {
            Translation = stream.ReadString(true);
            int countOfBM = stream.ReadInt32();

            _mappings = new List<SegmentMapping>(countOfBM);

            while(countOfBM-- > 0)
                _mappings.Add(stream.ReadSegmentMapping(false));
        }

        public string Translation { get; set; }

        public List<SegmentMapping> BilinguialMappings {
            get { return _mappings; }
        }

        public void RemoveBilinguialMappings() {
            // After this, BilinguialMappings returns null. Saving writes a count of 0, so
            // reloading gives an empty list instead of null.
            _mappings = null;
        }

        public override void UpdateTo(Sentence targetSentence) {
            BilinguialSentence other = targetSentence as BilinguialSentence;

            // Only the translation is copied to the target. Its text and mappings are left as they
            // are.
            if(other != null && Translation != other.Translation)
                other.Translation = Translation;
        }

        public override void SaveToStream(Stream stream) {
            base.SaveToStream(stream);

            stream.WriteString(Translation, null, 0, false, true);

            if(_mappings != null) {
                int count = _mappings.Count;

                stream.WriteInt32(count);

                foreach(var bm in _mappings)
                    stream.WriteSegmentMapping(bm, false);
            } else
                stream.WriteInt32(0);
        }
    }
}
