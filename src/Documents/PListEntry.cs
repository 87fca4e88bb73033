/*
 * One node of a property list: a type tag, its value kept as raw text, and a string-keyed child
 * table used by arrays and dictionaries. Arrays key each child by its position as text, so the int
 * and string indexers reach the same table. Conversion operators move between entries and int,
 * bool, float, string, DateTime and byte arrays. Reading a missing entry gives a default value
 * instead of failing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace PListLibrary.Documents
{
	public class PListEntry
	{
		#region Attributes & Ctor
		/// <summary>
		/// Every value is kept as text, e.g. an Integer entry holds "42"; the conversion operators
		/// parse it when read.
		/// </summary>
		private string _value;
		private PListValueType _type;

		public PListEntry(string type) : this(type,string.Empty)
		{ }
		public PListEntry(PListValueType type) : this(type,string.Empty)
		{ }

		public PListEntry(string type, string value) : this(PListValueTypeParser.StringToType(type), value)
		{ }

		/// <summary>
		/// Filled only for arrays and dicts; leaf entries leave it empty.
		/// </summary>
		Dictionary<string, PListEntry> _children = new Dictionary<string, PListEntry>();

		//Primitive & Dict Ctor
		public PListEntry(PListValueType type, string value)
		{
			_type = type;
			_value = value;
		}
		#endregion
		#region Methods
		public void AddChild(PListEntry child)
		{
			if(Type != PListValueType.Array)
			{
				throw new InvalidOperationException("AddChild('child') is only valid for array type entries.");
			}
			// With no Equals override, ContainsValue compares instances, so the same object is
			// added once. The new key is the current count as text, so the third child is stored
			// under "2".
			if(!_children.ContainsValue(child))
			{ _children.Add(_children.Count.ToString(), child); }
		}

		public void AddChild(string key, PListEntry child)
		{
			if(Type != PListValueType.Dictionary)
			{
				throw new InvalidOperationException("AddChild('key','child') is only valid for dict type entries.");
			}
			// A key already present keeps its first child, and the new one is dropped without
			// error.
			if(!_children.ContainsKey(key))
			{ _children.Add(key, child); }
		}
		#endregion

		#region Indexer
		/// <summary>
		/// Maps the index to its text key, so this[2] reaches the child stored under "2".
		/// </summary>
		public PListEntry this[int index]
		{
			get
			{ return this[index.ToString()]; }
			set
			{ this[index.ToString()] = value; }
		}

		public PListEntry this[string key]
		{
			get
			{
				// An absent key gives null, which the conversion operators turn into defaults such
				// as 0 or false.
				if(_children.ContainsKey(key))
					return _children[key];
				else return null;
			}

			set
			{
				// Unlike AddChild, the setter adds or replaces without checking the entry's type.
				if(_children.ContainsKey(key))
					_children[key] = value;
				else _children.Add(key, value);
			}
		}
		#endregion
		/// <summary>
		/// List of all the keys stored in this item. 
		/// </summary>
		public IEnumerable<string> Keys { get => _children.Keys.ToArray(); }

		/// <summary>
		/// List of all the children (the values under the keys) stored in this item. 
		/// </summary>
		public IEnumerable<PListEntry> Children { get => _children.Values.ToArray(); }

		/// <summary>
		/// What type of value is stored in this PListEntry instance
		/// </summary>
		public PListValueType Type { get => _type; }

		/// <summary>
		/// The raw string representation of the value stored.
		/// </summary>
		public string RawValue { get => _value; }

		#region Value Conversion Operator Overloads
		#region Casting Operators To Primitive Types

		// Implicit Casting for Primitive types. 
		public static implicit operator Int32(PListEntry item)
		{
			// A null entry, e.g. a key missing from the indexer, reads as 0. A wrong type or
			// unparsable text throws InvalidCastException.
			if(item == null) return 0;
			if(item.Type != PListValueType.Integer) throw new InvalidCastException("PList item is not an int type entry.");

			int number;
			if(Int32.TryParse(item.RawValue, out number))
				return number;
			else throw new InvalidCastException("PList item failed during parsing to int.");
		}

		public static implicit operator Boolean(PListEntry item)
		{
			if(item == null) return false;
			if(item.Type != PListValueType.Boolean) throw new InvalidCastException("PList item is not an bool type entry.");

			bool b;
			// Boolean.TryParse ignores case, so stored text true or True both read as true.
			if(Boolean.TryParse(item.RawValue, out b))
				return b;
			else throw new InvalidCastException("PList item failed during parsing to bool.");
		}

		public static implicit operator Single(PListEntry item)
		{
			if(item == null) return 0.0f;
			if(item.Type != PListValueType.Float) throw new InvalidCastException("PList item is not an float type entry.");

			float f;
			// Parsed with the invariant culture, matching float.ToString in the reverse conversion.
			if(Single.TryParse(item.RawValue, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
				return f;
			else throw new InvalidCastException("PList item failed during parsing to float.");
		}


		public static implicit operator String(PListEntry item)
		{
			if(item == null) return String.Empty;
			if(item.Type != PListValueType.String) throw new InvalidCastException("PList item is not an string type entry.");

			return item.RawValue;
		}


		// There is no C# standard for PList date formats. We are going to only support the native DateTime.ToString format right now. 
		public static implicit operator DateTime(PListEntry item)
		{
			if(item == null) return DateTime.MinValue;
			if(item.Type != PListValueType.Date) throw new InvalidCastException("PList item is not an date type entry.");

			DateTime dt;
			if(DateTime.TryParse(item.RawValue, out dt))
				return dt;
			else throw new InvalidCastException("PList item failed during parsing to datetime.");
		}

		public static implicit operator Byte[](PListEntry item)
		{
			if(item == null) return null;
			if(item.Type != PListValueType.Data) throw new InvalidCastException("PList item is not a data type entry.");

			// Any decoding failure, such as text that is not Base64, is rethrown as
			// InvalidCastException.
			try
			{ return Convert.FromBase64String(item.RawValue); }
			catch { throw new InvalidCastException("PList item failed during parsing to byte array."); }
		}
		#endregion

		#region Implicit Casting Operators
		public static implicit operator PListEntry(int i)
		{
			return new PListEntry(PListValueType.Integer, i.ToString());
		}
		public static implicit operator PListEntry(bool b)
		{
			// Lower-cased so the raw value is true or false, the same element names the reader
			// stores and the serializer writes.
			return new PListEntry(PListValueType.Boolean, b.ToString().ToLower());
		}
		public static implicit operator PListEntry(float f)
		{
			return new PListEntry(PListValueType.Float, f.ToString(CultureInfo.InvariantCulture));
		}
		public static implicit operator PListEntry(string s)
		{
			return new PListEntry(PListValueType.String, s.ToString());
		}
		public static implicit operator PListEntry(DateTime dt)
		{
			// Converted to UTC first, so the Z suffix holds for local times. The colons are escaped
			// so they print as literal colons rather than the culture's time separator.
			return new PListEntry(PListValueType.Date, dt.ToUniversalTime().ToString(@"yyyy-MM-ddTHH\:mm\:ssZ"));
		}
		public static implicit operator PListEntry(byte[] data)
		{
			// Stored as Base64 text, which the serializer later splits into 60-character lines.
			return new PListEntry(PListValueType.Data, Convert.ToBase64String(data));
		}
		#endregion
		#endregion
	}
}
