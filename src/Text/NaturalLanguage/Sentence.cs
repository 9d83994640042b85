using System.IO;

namespace System.Text.NaturalLanguage {
    public class Sentence : ExtendableUnit {
        internal int _id;

        public Sentence(string text, NaturalLanguages language):base() {
            Text = text;
            Language = language;

            // -1 means no library position yet. SentenceLibrary.Add assigns the real ID.
            _id = -1;
        }

        public Sentence(Stream stream): base(stream) {
            Text = stream.ReadString(true);
            _id = stream.ReadInt32();
        }

        public string Text { get; set; }

        public int ID {
            get { return _id; }
        }

        /// <summary>
        /// A sentence equals another Sentence or a plain string with the same Text. Language and ID
        /// are ignored.
        /// </summary>
        public override bool Equals(object obj) {
            Sentence sen = obj as Sentence;

            if(sen != null)
                return sen.Text == Text;

            string text = obj as string;
            return text != null && Text == text;
        }

        /// <summary>
        /// The hash follows Text, so Text must not change while the sentence is used as a hash key.
        /// </summary>
        public override int GetHashCode() {
            return Text.GetHashCode();
        }

        public virtual void UpdateTo(Sentence targetSentence) {
        }

        public override void SaveToStream(Stream stream) {
            base.SaveToStream(stream);

            stream.WriteString(Text, null, 0, false, true);

            // This field order must match the stream constructor: base fields, Text, then ID.
            stream.WriteInt32(_id);
        }
    }
}
