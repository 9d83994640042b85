/*
 * Keeps a typed set of collocation strings, each mapped to a list of integers, and saves, loads
 * and prints it. Add registers a string with a null list, so non-empty lists come only from a
 * loaded stream. ToString prints the type line, then one line per entry, adding a count when its
 * list is non-empty.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.NaturalLanguage;


namespace System.Text.NaturalLanguage
{
	public class CollocationSet : ExtendableUnit
	{
		private Dictionary<string, List<int>> _dict;

		public CollocationSet()
		{
			this._dict = new Dictionary<string, List<int>>();
		}

		/// <summary>
		/// Reads the layout SaveToStream writes: the base fields, type string, entry count, then
		/// each key followed by its integer list.
		/// </summary>
		public CollocationSet(IO.Stream stream)
			: base(stream)
		{
			this._dict = new Dictionary<string, List<int>>();

			this.CollocationType = stream.ReadString(true);

			int count = stream.ReadInt32();
			while (count-- > 0)
			{
				string key = stream.ReadString(true);
				List<int> value = new List<int>();
				stream.ReadList(value, true);

				this._dict.Add(key, value);
			}
		}

		public string CollocationType { get; set; }

		public void Add(string collocation)
		{
			// A duplicate string is ignored, so any list it already has is kept.
			if (!_dict.ContainsKey(collocation))
			{
				_dict.Add(collocation, null);
			}
		}

		public override void SaveToStream(IO.Stream stream)
		{
			base.SaveToStream(stream);
			stream.WriteString(this.CollocationType);
			stream.WriteInt32(this._dict.Count);

			foreach (var item in this._dict)
			{
				stream.WriteString(item.Key);
				stream.WriteList(item.Value, System.IO.WritingMode.New, true);
			}
		}

		public virtual void ToString(StringBuilder stringBuilder)
		{
			stringBuilder.AppendLine(this.CollocationType);

			foreach (var item in _dict)
			{
				if (item.Value == null || item.Value.Count == 0)
				{
					stringBuilder.AppendLine(item.Key);
				}
				else
				{
					// An entry with 3 integers prints as "key: 3 sentences".
					stringBuilder.AppendLine(item.Key + ": " + item.Value.Count + " sentences");
				}
			}
		}
		/// <summary>
		/// Delegates to the virtual StringBuilder overload, so a subclass that overrides it changes
		/// this output too.
		/// </summary>
		public override string ToString()
		{
			var builder = new StringBuilder();
			this.ToString(builder);
			return builder.ToString();
		}
	}
}
