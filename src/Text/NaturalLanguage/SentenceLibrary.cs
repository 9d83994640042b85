using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace System.Text.NaturalLanguage {
    /// <summary>
    /// Sentences are stored as records in one stream. The first 8 bytes hold the position of the
    /// record info, or -1 before the first save. A sentence's ID is its record index.
    /// </summary>
    public class SentenceLibrary {
        Dictionary<object, int> _indexDict;
        RecordList<Record<Sentence>> _senList;

        Action<Sentence> _save;
        Func<Stream, Sentence> _read;

        List<int> _changeList;

        Stream _stream;
        int _newIndex;

        public SentenceLibrary(Stream stream, Func<Stream, Sentence> readOperation) {
            _stream = stream;
            
            // Each sentence saves into the record at its own ID, so the ID must be set before Save
            // runs.
            _save = s => s.SaveToStream(_senList[s.ID]);
            _read = readOperation;

            // For an empty stream, the -1 header is written first so that records start after it.
            if(stream.Length == 0) {
                stream.WriteInt64(-1);

                _senList = new RecordList<Record<Sentence>>(stream);
            } else {
                stream.SeekToBegin();

                _senList = new RecordList<Record<Sentence>>(stream, stream.ReadInt64());
            }

            _senList.LoadInfo();
            _indexDict = new Dictionary<object, int>();

            for(int i = 0; i < _senList.Count; i++) {
                var record = _senList[i];
                // The reader is attached to each loaded record so that later GetData calls can
                // build its sentence.
                record.ReadOperation = _read;

                _indexDict.Add(record, i);
            }

            _changeList = new List<int>();

            // Records from _newIndex upward were added since the last save. Records below it are
            // already in the stream.
            _newIndex = _senList.Count;
        }

        /// <summary>
        /// Returns false at the first repeated Text. Every sentence is loaded to check.
        /// </summary>
        public bool RepetitionCheck() {
            HashSet<string> hashSet = new HashSet<string>();

            for(int i = 0; i < _senList.Count; i++) {
                Sentence sentence = _senList[i].GetData();

                if(!hashSet.Contains(sentence.Text))
                    hashSet.Add(sentence.Text);
                else
                    return false;
            }

            return true;
        }

        public void Add(Sentence sentence, bool allowUpdate = true) {
            if(_indexDict.ContainsKey(sentence)) {
                if(allowUpdate) {
                    int index = _indexDict[sentence];

                    // Only records already saved need a rewrite, because Save writes every new one
                    // anyway. Contains keeps an index from being listed twice.
                    if(index < _newIndex)
                        if(!_changeList.Contains(index))
                            _changeList.Add(index);

                    // The incoming sentence's data is copied onto the stored one, and the incoming
                    // sentence takes the stored ID.
                    sentence.UpdateTo(_senList[index].GetData());
                    sentence._id = index;

                    return;
                } else
                    throw new InvalidOperationException(global::System_Extension_Library.System.Text.NaturalLanguage.System_Text_NaturalLanguage_Resources.ERR_SentenceLibrary_SentenceAlreadyExists);
            }else if(sentence._id != -1 && sentence._id != _senList.Count)
                throw new InvalidOperationException(global::System_Extension_Library.System.Text.NaturalLanguage.System_Text_NaturalLanguage_Resources.ERR_SentenceLibrary_InvalidID);

            // A new sentence gets the next index as its ID. A preset ID is accepted only if it
            // already equals Count.
            int pos = _senList.Count;

            sentence._id = pos;

            _senList.AddNew();
            var record = _senList.Last;

            record.SetData(sentence);
            record.ReadOperation = _read;

            _indexDict.Add(record, pos);
        }

        public void Add(IList<Sentence> sentences, bool allowUpdate = true) {
            for(int i = 0; i < sentences.Count; i++)
                Add(sentences[i], allowUpdate);
        }

        public Sentence this[int sentenceID] {
            get {
                return _senList[sentenceID].GetData(_read);
            }
        }

        public int Count {
            get { return _senList.Count; }
        }

        public void Save(bool newOnly = true) {
            int count = _senList.Count;

            int start = 0;
            if(newOnly)
                start = _newIndex;

            for(int i = start; i < count; i++) {
                var record = _senList[i];
                // The size hint is two bytes per character of text. Example: 10 characters give
                // 20. Rewritten records get a fixed 512.
                record.SaveData(_save, record.GetData().Text.Length * 2);
            }

            foreach(int i in _changeList)
                _senList[i].SaveData(_save, 512);

            _changeList.Clear();

            _senList.SaveInfo();

            // The header is written last so it points at the info just saved.
            _stream.SeekToBegin();
            _stream.WriteInt64(_senList.InfoPosition);

            // Everything is now in the stream, so the next newOnly save starts after this count.
            _newIndex = count;
        }
    }
}
