using System;
using System.Collections.Generic;
using System.Linq;

namespace System.Text.Readers {
    /// <summary>
    /// Splits the source at any stop character. With readStopChar set, each stop char is its own
    /// token. Otherwise stop chars are skipped. Example: "a,b" with ',' gives "a", ",", "b" or just
    /// "a", "b". With a cache, Reset replays the tokens read so far.
    /// </summary>
    public class StringReader : IEnumerator<string> {
        char[] _stopChars;

        string _source;
        List<string> _cache;

        bool _readStopChar;

        int _tokenStart;
        int _pos;

        string _current;
        char _stopChar;
        bool _readCache;

        public StringReader(string source, bool cache, bool readStopChar, params char[] stopChars) {
            _stopChars = stopChars;
            _source = source;
            _readStopChar = readStopChar;

            if(cache)
                _cache = new List<string>();

            _readCache = false;
        }


        public void Dispose() {

            _source = null;
            _stopChars = null;
        }

        object System.Collections.IEnumerator.Current {
            get { return _current; }
        }

        public bool MoveNext() {
            // While replaying, _pos indexes the cache. Once the cache runs out, parsing resumes at
            // _tokenStart.
            while(_readCache) {
                if(_pos < _cache.Count) {
                    _current = _cache[_pos++];
                    return true;
                } else {
                    _pos = _tokenStart;
                    _readCache = false;
                }
            }

            // A stop char that ended the previous token is returned now, before scanning goes on.
            if(_stopChar != '\0' && _readStopChar) {//Does read stop
                _current = _stopChar.ToString();

                if(_cache != null)
                    _cache.Add(_current);

                _stopChar = '\0';
            } else {
                _stopChar = '\0';
                //Does try to read: not return
                if(_pos == _source.Length)
                    return false;

                while(true) {
                    if(_pos == _source.Length) {//The last token has no stop char after it
                        _current = _source.Substring(_tokenStart, _pos - _tokenStart);

                        if(_cache != null)
                            _cache.Add(_current);

                        _tokenStart = _pos;
                        break;
                    }
                    _stopChar = _source[_pos];

                    if(_stopChars.Contains(_stopChar)) {
                        // When stop chars are not returned, leading or repeated ones are skipped.
                        // If only stop chars remain, the call returns false.
                        if(_pos == _tokenStart && !_readStopChar) {
                            _stopChar = '\0';
                            _tokenStart = ++_pos;
                            if(_pos == _source.Length)
                                return false;
                            continue;
                        } else if(_pos == _tokenStart) {
                            _current = _stopChar.ToString();

                            if(_cache != null)
                                _cache.Add(_current);

                            _stopChar = '\0';
                        } else if(_pos > _tokenStart) {

                            _current = _source.Substring(_tokenStart, _pos - _tokenStart);

                            if(_cache != null)
                                _cache.Add(_current);
                        }

                        _tokenStart = ++_pos;
                        break;
                    } else {
                        _pos++;
                        _stopChar = '\0';
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Without a cache, parsing restarts from the start. With a cached token, the cache is
        /// replayed first and parsing then resumes where it stopped.
        /// </summary>
        public void Reset() {
            _pos = 0;

            if(_cache == null) {
                _tokenStart = 0;
                _stopChar = '\0';
            } else if(_cache.Count > 0)
                _readCache = true;
        }

        string IEnumerator<string>.Current {
            get { return _current; }
        }
    }
}
