/*
 * Represents part of a string in one of two forms: as a copied substring, or as the whole source
 * plus a start and end index, so a range can be handled without copying until its text is needed.
 * GetText copies on demand and may switch the instance to the copied form, after which the index
 * setters throw. Equals compares character by character against a string or another SubString in
 * either form.
 */
using System.IO;
using System.Text;
using System.IO.Compression;
namespace System
{
    public class SubString
    {
        string _text;
        int _startIndex,_endIndex;
        /// <summary>
        /// True when _text is the full source and the indices select the range; false when _text
        /// already holds just the range.
        /// </summary>
        bool _origin;
        public SubString(string source,int startIndex,int endIndex,bool newInstance=true)
        {
            _startIndex = startIndex;
            _endIndex = endIndex;
            if (newInstance)
            {
                 // Substring takes a length, so endIndex is exclusive: ("abcdef", 1, 4) stores
                 // "bcd".
                 _text = source.Substring(startIndex, endIndex - startIndex);
            }
            else _text = source;
            _origin = !newInstance;
        }
        public void SaveToStream(Stream stream, Encoding encoder = null, ByteCompressionMethods compressionMethod = ByteCompressionMethods.None, bool validityCheck = true)
        {
            // In range form only the selected characters are written, through the StreamEx
            // overload that takes a start and a count.
            if (_origin) StreamEx.WriteString(stream, _text, _startIndex, _endIndex - _startIndex, encoder, compressionMethod, true, validityCheck);
            else StreamEx.WriteString(stream, _text, encoder, compressionMethod, true, validityCheck);
        }
        public string GetText(bool storeSubString = true)
        {
            if (_origin)
            {
                var ret = _text.Substring(_startIndex, _endIndex - _startIndex);
                // Caching replaces the source with the copy and clears _origin, which makes
                // StartIndex and EndIndex read-only from then on.
                if (storeSubString) {
                    _text = ret;
                    _origin = false;
                }
                return ret;
            }
            else return _text;
        }
        public int StartIndex
        {
            get { return _startIndex; }
            set
            {
                if (_origin) _startIndex = value;
                else throw new InvalidOperationException();
            }
        }
        public int EndIndex
        {
            get { return _endIndex; }
            set
            {
                if (_origin) _endIndex = value;
                else throw new InvalidOperationException();
            }
        }
        /// <summary>
        /// Still valid in copied form, because the indices are kept and their difference equals the
        /// copy's length.
        /// </summary>
        public int Length { get { return _endIndex - _startIndex; } }
        public override int GetHashCode()
        {
            if (_origin) return StringEx.GetHashCode(_text, _startIndex, _endIndex - _startIndex);
            else return _text.GetHashCode();
        }
        public override bool Equals(object obj)
        {
            var str = obj as string;
            if(str==null){
                var other = obj as SubString;
                if(other==null) return false;
                // Lengths are compared first, so each loop below stays inside both strings.
                if(Length!=other.Length) return false;
                if(_origin && other._origin){
                    for(int i=_startIndex,j=other._startIndex;i<_endIndex;i++,j++){
                        if(this._text[i]!=other._text[j]) return false;
                    }
                    return true;
                }else if(_origin && !other._origin){
                    for(int i=_startIndex,j=0;i<_endIndex;i++,j++){
                        if(this._text[i]!=other._text[j]) return false;
                    }
                    return true;
                }else if(!_origin && other._origin){
                    for(int i=0,j=other._startIndex;j<other._endIndex;i++,j++){
                        if(this._text[i]!=other._text[j]) return false;
                    }
                    return true;
                }
                // Reached only when both sides are in copied form.
                return this._text==other._text;
            }
            else{
                if (_origin)
                {
                    if (Length != str.Length) return false;
                    for (int i = _startIndex, j = 0; i < _endIndex; i++, j++)
                    {
                        if (this._text[i] != str[j]) return false;
                    }
                    return true;
                }
                else return this._text == str;
            }
        }
    }

}
