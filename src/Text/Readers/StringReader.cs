using System;
using System.Collections.Generic;
using System.Linq;

namespace System.Text.Readers {
    public class StringReader : IEnumerator<string> {
        char[] _stopChars;

        string _source;
        List<string> _cache;

        bool _readStopChar;

        int _pre;
        int _pos;

        string _current;
        char _c;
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
            while(_readCache) {
                if(_pos < _cache.Count) {
                    _current = _cache[_pos++];
                    return true;
                } else {
                    _pos = _pre;
                    _readCache = false;
                }
            }

            if(_c != '\0' && _readStopChar) {//Does read stop
                _current = _c.ToString();

                if(_cache != null)
                    _cache.Add(_current);

                _c = '\0';
            } else {
                _c = '\0';
                //Does try to read: not return
                if(_pos == _source.Length)
                    return false;

                while(true) {
                    if(_pos == _source.Length) {//The last token has no stop char after it
                        _current = _source.Substring(_pre, _pos - _pre);

                        if(_cache != null)
                            _cache.Add(_current);

                        _pre = _pos;
                        break;
                    }
                    _c = _source[_pos];

                    if(_stopChars.Contains(_c)) {
                        if(_pos == _pre && !_readStopChar) {
                            _c = '\0';
                            _pre = ++_pos;
                            if(_pos == _source.Length)
                                return false;
                            continue;
                        } else if(_pos == _pre) {
                            _current = _c.ToString();

                            if(_cache != null)
                                _cache.Add(_current);

                            _c = '\0';
                        } else if(_pos > _pre) {

                            _current = _source.Substring(_pre, _pos - _pre);

                            if(_cache != null)
                                _cache.Add(_current);
                        }

                        _pre = ++_pos;
                        break;
                    } else {
                        _pos++;
                        _c = '\0';
                    }
                }
            }

            return true;
        }

        public void Reset() {
            _pos = 0;

            if(_cache == null) {
                _pre = 0;
                _c = '\0';
            } else if(_cache.Count > 0)
                _readCache = true;
        }

        string IEnumerator<string>.Current {
            get { return _current; }
        }
    }
}
