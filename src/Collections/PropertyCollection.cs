/*
 * Keeps a string-to-string map of named properties, filled from a binary stream, from "name:value"
 * text lines or from a text file, and written back to a stream. Text is split into lines and each
 * line is parsed by AddProperty(string), which skips lines with no name before the colon and cuts
 * the value at a "//" comment. The + and - operators change the collection they are given and
 * return that same instance, not a copy.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
namespace System.Collections
{
    public class PropertyCollection
    {
        private Dictionary<string, string> _properties;
            
        #region Constructors

        public PropertyCollection()
        {
            _properties = new Dictionary<string, string>();
        }

        #endregion Constructors

        #region Properties

        public string this[string property]
        {
            // Getting a missing name throws KeyNotFoundException; setting adds the name or
            // replaces its value.
            get { return _properties[property]; }
            set 
            {
                if (_properties.ContainsKey(property))
                    _properties[property] = value;
                else
                    _properties.Add(property, value);
            }
        }

        #endregion Properties

        #region Methods

        #region Casting Methods

        public override string ToString()
        {
            StringBuilder str = new StringBuilder();

            foreach (KeyValuePair<string, string> pair in _properties)
            {
                // Writes one "name:value" line per entry, the same shape AddPropertyFromText
                // parses.
                str.Append(string.Format("{0}:{1}{2}", pair.Key, pair.Value, Environment.NewLine));
            }

            return str.ToString();
        }

        #endregion

        #region Save & Load Methods

        public void SaveToStream(Stream stream)
        {
            stream.WriteStringDictionary(_properties, true);
        }

        public void AddPropertyFromStream(Stream stream)
        {
            stream.ReadStringDictionary(_properties, true);
        }

        public void AddPropertyFromText(string text)
        {
            // Only Environment.NewLine separates lines, and blank lines are dropped before
            // parsing.
            string[] propertys = text.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var item in propertys)
            {
                AddProperty(item);
            }
        }

        public void AddPropertyFromTextFile(string file, Encoding encoding)
        {
            string text = File.ReadAllText(file, encoding);
            AddPropertyFromText(text);
        }

        #endregion Save & Load Methods

        #region Manipulation Methods

        public void AddProperty(string name, string value)
        {
            // Dictionary.Add throws ArgumentException for a name already present, so a repeated
            // name from text or the + operators throws, unlike the indexer setter.
            _properties.Add(name, value);
        }

        public void AddProperty(string property)
        {
            int sepIndex = property.IndexOf(":");
            // IndexOf gives -1 when there is no colon and 0 when the name is empty; both lines are
            // ignored without error.
            if (sepIndex <= 0) return;
            int startIndex = sepIndex + 1;
            // Example: "size:10 // px" gives sepIndex 4, startIndex 5, commIndex 8, count 3, so
            // the value is "10 " with its space kept; neither name nor value is trimmed.
            int commIndex = property.IndexOf("//", startIndex);
            if (commIndex < 0) commIndex = property.Length;
            int count = (commIndex - startIndex);
            if (count == 0)
            {
                AddProperty(property.Substring(0, sepIndex), "");
                return;
            }
            AddProperty(property.Substring(0, sepIndex), property.Substring(startIndex, count));
        }

        public void RemoveProperty(string name)
        {
            // Removing a name that is not present does nothing.
            _properties.Remove(name);
        }

        public void RemovePropertys(IList<string> names)
        {
            foreach (var item in names)
            {
                _properties.Remove(item);
            }
        }

        #endregion Manipulation Methods

        #region Operator Overloading

        public static PropertyCollection operator +(PropertyCollection c, string property)
        {
            // Returns the left operand itself, so c += "a:1" changes the collection c already
            // refers to.
            c.AddProperty(property);
            return c;
        }

        public static PropertyCollection operator +(PropertyCollection c, IList<string> properties)
        {
            foreach (var item in properties)
            {
                c.AddProperty(item);
            }
            return c;
        }

        public static PropertyCollection operator -(PropertyCollection c, string propertyName)
        {
            c.RemoveProperty(propertyName);
            return c;
        }

        public static PropertyCollection operator -(PropertyCollection c, IList<string> propertyNames)
        {
            c.RemovePropertys(propertyNames);
            return c;
        }

        #endregion Operator Overloading

        #endregion Methods
    }
}
