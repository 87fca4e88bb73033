/*
 * Builds plist XML text from a PListDocument by appending to a static builder that each thread
 * keeps for itself. Encode starts a fresh builder, fills the fixed header values, writes the
 * header, then walks the entry tree depth-first: dicts and arrays open a tag, recurse into their
 * children one tab deeper and close it, while leaves take one line each. Every line ends with a
 * carriage return.
 */
using System;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using System.Security;
using PListLibrary.Documents;

namespace PListLibrary.Serialization
{
	internal static class PListSerializerXML
	{
		#region Static Attributes & Builders
		[ThreadStatic] private static StringBuilder sbPList;

		//XML snippets
		private static string xmlVersion;
		private static string encoding;
		private static string plistVersion;
		private static string dtdRefUrl;
		private const string _plistFooter = "</plist>\r";
		/// <summary>
		/// Composes the XML declaration, doctype and opening plist tag from the four static fields,
		/// and throws if Initialize has not filled them.
		/// </summary>
		private static string _plistHeader { get
			{
				if(xmlVersion != null &&
					encoding != null &&
					plistVersion != null &&
					dtdRefUrl != null) //if all values are populated, then build the header string.
				{
					StringBuilder sb = new StringBuilder();
					sb.Append(@"<?xml version=""" + xmlVersion + @""" encoding=""" + encoding + @"""?>" + "\r");
					sb.Append(@"<!DOCTYPE plist PUBLIC ""-//Apple//DTD PLIST " + plistVersion + @"//EN"" """ + dtdRefUrl + @""">" + '\r');
					sb.Append(@"<plist version=""" + plistVersion + @""">");

					return sb.ToString();
				}
				else
					throw new NullReferenceException("A PList header parameter was null.");
			}
		}
		#endregion

		#region Encode Method
		internal static string Encode(PListDocument doc)
		{
			// A fresh builder drops text left by an earlier call that threw midway.
			sbPList = new StringBuilder();
			// Must run before the header is read, because the header throws while any field is
			// null.
			Initialize(doc);
			sbPList.Append(_plistHeader);
			OutValueRecursive(doc.Root, 0);
			sbPList.Append(_plistFooter);
			string listAsText = sbPList.ToString();
			// Clearing here leaves this thread's builder empty once the text is taken.
			sbPList.Clear();
			return listAsText;
		}
		#endregion

		#region Private Methods
		private static void Initialize(PListDocument doc)
		{
			xmlVersion = @"1.0";
			encoding = @"UTF-8";
			plistVersion = @"1.0";
			dtdRefUrl = @"http://www.apple.com/DTDs/PropertyList-1.0.dtd";
		}
		#endregion

		#region Recursion Encode Methods
		//Note: indentLevel allows recursion calls to build their own indentation.
		private static void OutValueRecursive(PListEntry entry, int indentLevel)
		{
			switch(entry.Type)
			{
				case PListValueType.Dictionary: RecurseDict(entry, indentLevel); break;
				case PListValueType.Array: RecurseArray(entry, indentLevel); break;
				case PListValueType.Boolean: AppendBoolean(entry, indentLevel); break;
				case PListValueType.Data: AppendData(entry, indentLevel); break;
				// Remaining types are written as text wrapped in a tag named by TypeToString, e.g.
				// a Float entry becomes a real element.
				default: AppendValue(entry, PListValueTypeParser.TypeToString(entry.Type), indentLevel); break;
			}
		}
		//Note: indentLevel allows recursion calls to build their own indentation.
		private static void RecurseDict(PListEntry dict, int indentLevel)
		{
			string sIndent = GetIndent(indentLevel);
			sbPList.Append(sIndent + @"<dict>" + '\r');
			// Keys and Children both come from one dictionary, whose key and value collections
			// share the same order, so index i pairs each key with its own value.
			for(int i = 0; i < dict.Children.Count(); i++)
			{
				AppendKey(dict.Keys.ToArray()[i], GetIndent(indentLevel+1));
				OutValueRecursive(dict.Children.ToArray()[i], indentLevel+1);
			}
			sbPList.Append(sIndent + @"</dict>" + '\r');
		}
		//Note: indentLevel allows recursion calls to build their own indentation.
		private static void RecurseArray(PListEntry array, int indentLevel)
		{
			string sIndent = GetIndent(indentLevel);
			sbPList.Append(sIndent + @"<array>" + '\r');
			for(int i = 0; i < array.Children.Count(); i++)
			{
				OutValueRecursive(array.Children.ToArray()[i], indentLevel + 1);
			}
			sbPList.Append(sIndent + @"</array>" + '\r');
		}

		/// <summary>
		/// Strips tabs, newlines, carriage returns and spaces from the stored Base64 text, then
		/// writes it in lines of at most 60 characters, one level deeper than the data tags.
		/// </summary>
		private static void AppendData(PListEntry entry,int indentLevel)
		{
			//Clean the data
			string[] invalidStrings = { "\t", "\n", "\r", " " };
			string cleanedDataString = entry.RawValue;
			foreach(string invalidString in invalidStrings)
			{
				cleanedDataString = cleanedDataString.Replace(invalidString, string.Empty);
			}
			List<string> lines = new List<string>();
			int index = 0;
			// A 60-character chunk is cut while index plus 61 is below the length, and the rest
			// forms the last line. For 130 characters this gives 0 to 59, then 60 to 119, then a
			// final line of 10.
			while(index + 61 < cleanedDataString.Length) //60 Characters is the max of a line. I didn't check if PList enforced this though.
			{
				lines.Add(cleanedDataString.Substring(index, 60));
				index += 60;
			}
			lines.Add(cleanedDataString.Substring(index, cleanedDataString.Length - index));

			//Serializer Data
			string sIndent = GetIndent(indentLevel);
			string sIndent2 = GetIndent(indentLevel + 1);
			sbPList.Append(sIndent + @"<data>"  + '\r' );
			foreach(string line in lines)
			{
				sbPList.Append(sIndent2 + SecurityElement.Escape(line) + '\r');
			}
			sbPList.Append(sIndent + @"</data>" + '\r');
		}

		private static void AppendKey(string key, string sIndent)
		{
			sbPList.Append(sIndent + @"<key>" + SecurityElement.Escape(key) + @"</key>" + '\r');
		}

		//Note: indentLevel allows recursion calls to build their own indentation.
		private static void AppendBoolean(PListEntry entry, int indentLevel)
		{
			// Writes a self-closing element named by the raw value, so an entry holding true
			// becomes an empty true element.
			sbPList.Append(GetIndent(indentLevel) + @"<" + entry.RawValue + @" />" + '\r');
		}
		//Note: indentLevel allows recursion calls to build their own indentation.
		private static void AppendValue(PListEntry entry, string sType, int indentLevel)
		{
			// Escape turns ampersands, angle brackets and quote marks into entities, so the value
			// stays inside its tag.
			sbPList.Append(GetIndent(indentLevel) + @"<" + sType + @">" + SecurityElement.Escape(entry.RawValue) + @"</" + sType + @">" + '\r');
		}

		/// <summary>
		/// One tab per level, e.g. level 2 gives two tabs; zero gives an empty string.
		/// </summary>
		private static string GetIndent(int indentLevel)
		{
			StringBuilder sb = new StringBuilder();
			for(int i = 0; i < indentLevel; i++)
			{
				sb.Append('\t');
			}
			return sb.ToString();
		}
		#endregion
	}
}
