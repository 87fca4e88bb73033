/*
 * Turns XML property-list text into a PListDocument. It reads the plist element's version
 * attribute, then walks its first child element, such as a dict or an array, recursively. Each
 * element's name picks its entry type: arrays and dicts recurse into their children, true and false
 * become Boolean entries, and every other element keeps its text as the raw value.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using PListLibrary.Documents;

namespace PListLibrary.Serialization
{
	internal static class PListReaderXML
	{
		internal static PListDocument Parse(string text)
		{
			XDocument xDoc = XDocument.Parse(text);

			float version;
			// A missing or unreadable number leaves version at 0 rather than failing.
			float.TryParse(xDoc.Element("plist").Attribute("version")?.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out version);

			PListEntry root = ParseNodeRecursive(xDoc.Element("plist").Elements().FirstOrDefault());

			return new PListDocument(version, root);
		}
		//Note: ParseDict and ParseArray are Recursive since they may have an array/dict as children.
		private static PListEntry ParseNodeRecursive(XElement node)
		{
			PListValueType type = PListValueTypeParser.StringToType(node.Name.ToString());

			switch(type)
			{
				case PListValueType.Array: return ParseArray(node);
				case PListValueType.Boolean: return ParseBoolean(node);
				case PListValueType.Dictionary: return ParseDict(node);
				default: return new PListEntry(node.Name.ToString(), node.Value);
			}
		}

		private static PListEntry ParseDict(XElement node)
		{
			PListEntry currentEntry = new PListEntry(PListValueType.Dictionary);

			// Children alternate key, value, key, value. isKey flips on each element, so the
			// second element of each pair is parsed under the key read just before it.
			bool isKey = false;
			string currentKey = string.Empty;

			foreach(XElement child in node.Elements())
			{
				if(!isKey)
				{
					currentKey = child.Value;
					isKey = true;
				}
				else
				{
					// AddChild ignores a repeated key, so the first value for it wins; a trailing
					// key with no value after it is dropped.
					currentEntry.AddChild(currentKey,ParseNodeRecursive(child));
					isKey = false;
				}
			}

			return currentEntry;
		}

		private static PListEntry ParseArray(XElement node)
		{
			PListEntry currentEntry = new PListEntry(PListValueType.Array);

			foreach(XElement child in node.Elements())
			{
				currentEntry.AddChild(ParseNodeRecursive(child));
			}

			return currentEntry;
		}

		private static PListEntry ParseBoolean(XElement node)
		{
			// The element name, true or false, is stored as the raw value, which the Boolean
			// conversion later parses back.
			return new PListEntry(PListValueType.Boolean, node.Name.ToString());
		}
	}
}
