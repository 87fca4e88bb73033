/*
 * Public entry point that hands parsing, XML encoding and file saving to the internal reader,
 * serializer and writer, keeping no state of its own.
 */
using PListLibrary.Documents;
using PListLibrary.Serialization;

namespace PListLibrary
{
	public class PList
	{
		public static PListDocument Parse(string text)
		{
			return PListReaderXML.Parse(text);
		}

		public static string SerializeToXML(PListDocument doc)
		{
			return PListSerializerXML.Encode(doc);
		}


		public static void WritePList(PListDocument document, string path, string filename)
		{
			PListWriterXML.WritePListDocument(document, path, filename);
		}

		/// <summary>
		/// Saves the text exactly as given, without encoding it first, so the caller supplies
		/// finished plist text.
		/// </summary>
		public static void WritePList(string serializedPList, string path, string fileName)
		{
			PListWriterXML.WritePListDocument(serializedPList, path, fileName);
		}
	}
}
