/*
 * Saves plist text to a named file in an existing folder as UTF-8 without a byte-order mark. The
 * public overloads store the text and the combined path in static fields that each thread keeps
 * for itself, which WritePList then reads, so these fields must be set first.
 */
using System.Text;
using System;
using System.IO;
using PListLibrary.Documents;

namespace PListLibrary.Serialization
{
	internal static class PListWriterXML
	{
		[ThreadStatic] private static string _outpath;
		[ThreadStatic] private static string _serializedPList;

		internal static void WritePListDocument(PListDocument document, string directory, string filename)
		{
			WritePListDocument(PListSerializerXML.Encode(document), directory, filename);
		}

		internal static void WritePListDocument(string serializedPList, string directory, string filename)
		{
			_serializedPList = serializedPList;
			ValidateFileName(filename);

			// If the folder does not exist, nothing is written and no error is raised.
			if(Directory.Exists(directory))
			{
				_outpath = Path.Combine(directory, filename);
				WritePList();
			}
		}

		private static void WritePList()
		{
			// Any exception from writing, such as access denied, is passed on to the caller.
			File.WriteAllText(_outpath, _serializedPList, new UTF8Encoding(false));
		}

		private static void ValidateFileName(string filename)
		{
			// Throws before anything is written if the name holds a character the file system
			// forbids in file names, such as a path separator.
			if(filename.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
				throw new FormatException("FileName invalid");
		}
	}
}
