/*
 * The rules the jobs rest on, grouped by the part that keeps them: the XML reader, the serializer,
 * the file writer and the entries with their conversions.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using PListLibrary;
using PListLibrary.Documents;
using Xunit;

namespace PListLibrary.Tests
{
	public class RuleTests
	{
		#region Reader
		[Fact]
		public void Reader_TrueAndFalseElementsBecomeBooleans()
		{
			// The true and false elements are empty, so the element name alone supplies the value.
			PListEntry root = PList.Parse("<plist version=\"1.0\"><dict><key>Yes</key><true/><key>No</key><false/></dict></plist>").Root;

			Assert.Equal(PListValueType.Boolean, root["No"].Type);
			Assert.True((bool)root["Yes"]);
			Assert.False((bool)root["No"]);
		}

		[Fact]
		public void Reader_NestedArraysAndDicts()
		{
			PListEntry root = PList.Parse("<plist version=\"1.0\"><dict><key>Outer</key><array>"
				+ "<dict><key>Inner</key><array><integer>5</integer></array></dict></array></dict></plist>").Root;

			// Indexers chain: an int picks an array item and a string picks a dictionary key, four
			// levels deep here.
			Assert.Equal(5, (int)root["Outer"][0]["Inner"][0]);
		}

		[Fact]
		public void Reader_RepeatedKeyKeepsFirstValue()
		{
			PListEntry root = PList.Parse("<plist version=\"1.0\"><dict><key>K</key><string>first</string>"
				+ "<key>K</key><string>second</string></dict></plist>").Root;

			// The second K is dropped instead of replacing the first or raising an error.
			Assert.Single(root.Keys);
			Assert.Equal("first", (string)root["K"]);
		}

		[Fact]
		public void Reader_MissingOrUnreadableVersionReadsAsZero()
		{
			// A version that does not parse and a missing attribute both give 0 instead of
			// throwing.
			Assert.Equal(0f, PList.Parse("<plist version=\"one\"><dict/></plist>").Version);
			Assert.Equal(0f, PList.Parse("<plist><dict/></plist>").Version);
		}
		#endregion

		#region Serializer
		[Fact]
		public void Serializer_EscapesKeysAndValues()
		{
			PListDocument doc = new PListDocument(1.0f);
			doc.Root.AddChild("a<b", "x & y");

			string xml = PList.SerializeToXML(doc);

			// Key text is escaped as well as values: < becomes &lt; and, on the next line, &
			// becomes &amp;.
			Assert.Contains("<key>a&lt;b</key>", xml);
			Assert.Contains("<string>x &amp; y</string>", xml);
		}

		[Fact]
		public void Serializer_BooleansAreSelfClosingTags()
		{
			PListDocument doc = new PListDocument(1.0f);
			doc.Root.AddChild("Off", false);

			// The tag is written with a space before the slash and sits one tab in.
			Assert.Contains("\t<false />\r", PList.SerializeToXML(doc));
		}

		[Fact]
		public void Serializer_IndentsOneTabALevel()
		{
			PListEntry inner = new PListEntry(PListValueType.Dictionary);
			inner.AddChild("N", 1);
			PListDocument doc = new PListDocument(1.0f);
			doc.Root.AddChild("Inner", inner);

			// The nested dict opens at one tab, and its key and value sit one tab deeper, at two.
			Assert.Contains("\r\t<dict>\r\t\t<key>N</key>\r\t\t<integer>1</integer>\r\t</dict>\r", PList.SerializeToXML(doc));
		}

		[Fact]
		public void Serializer_CutsDataIntoLinesOfAtMostSixty()
		{
			// 100 bytes give 34 Base64 groups of four, 136 characters, which split into lines of
			// 60, 60 and 16.
			byte[] bytes = Enumerable.Range(0, 100).Select(i => (byte)i).ToArray();
			PListDocument doc = new PListDocument(1.0f);
			doc.Root.AddChild("Blob", bytes);

			string xml = PList.SerializeToXML(doc);
			// This takes the text between the data tags, splits it at carriage returns and drops
			// empty pieces.
			string[] lines = xml.Split("<data>\r")[1].Split("\t</data>")[0].Split('\r', StringSplitOptions.RemoveEmptyEntries);

			Assert.Equal(new[] { 60, 60, 16 }, lines.Select(l => l.Trim().Length));
			// Data lines sit two tabs in, one deeper than the data tag.
			Assert.All(lines, l => Assert.StartsWith("\t\t", l));
			// The tabs and line breaks inside the data element must be ignored when decoding, or
			// the bytes would not come back.
			Assert.Equal(bytes, (byte[])PList.Parse(xml).Root["Blob"]);
		}
		#endregion

		#region Writer
		[Fact]
		public void Writer_FileNameWithPathSeparatorThrows()
		{
			string dir = Directory.CreateTempSubdirectory().FullName;

			Assert.Throws<FormatException>(() => PList.WritePList("<plist/>", dir, "sub/x.plist"));
			Assert.Empty(Directory.GetFileSystemEntries(dir));
			Directory.Delete(dir, true);
		}

		[Fact]
		public void Writer_MissingFolderLeavesNothingWritten()
		{
			// A fresh GUID names a folder that does not exist yet.
			string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

			PList.WritePList("<plist/>", dir, "x.plist");

			// The writer returns without an exception and does not create the missing folder.
			Assert.False(Directory.Exists(dir));
		}

		[Fact]
		public void Writer_SavesUtf8WithoutByteOrderMark()
		{
			string dir = Directory.CreateTempSubdirectory().FullName;

			PList.WritePList("<string>é</string>", dir, "x.plist");

			// Encoding.UTF8.GetBytes adds no preamble, so equal bytes mean no byte order mark; é
			// takes two bytes.
			Assert.Equal(Encoding.UTF8.GetBytes("<string>é</string>"), File.ReadAllBytes(Path.Combine(dir, "x.plist")));
			Directory.Delete(dir, true);
		}
		#endregion

		#region Entries
		[Fact]
		public void Entry_AddChildOnWrongTypeThrows()
		{
			// A dictionary refuses a child without a key, and an array refuses a child with one.
			Assert.Throws<InvalidOperationException>(() => new PListEntry(PListValueType.Dictionary).AddChild((PListEntry)1));
			Assert.Throws<InvalidOperationException>(() => new PListEntry(PListValueType.Array).AddChild("k", 1));
		}

		[Fact]
		public void Entry_SameInstanceIsAddedToAnArrayOnce()
		{
			PListEntry list = new PListEntry(PListValueType.Array);
			PListEntry item = 3;
			list.AddChild(item);
			// The second add of the same instance changes nothing, so Children keeps one item.
			list.AddChild(item);

			Assert.Single(list.Children);
		}

		[Fact]
		public void Entry_MissingKeyReadsAsDefault()
		{
			PListEntry root = new PListDocument(1.0f).Root;

			// A missing key does not throw: its entry casts to each type's default, with an empty
			// string rather than null and a null byte array.
			Assert.Equal(0, (int)root["none"]);
			Assert.False((bool)root["none"]);
			Assert.Equal(0f, (float)root["none"]);
			Assert.Equal(string.Empty, (string)root["none"]);
			Assert.Equal(DateTime.MinValue, (DateTime)root["none"]);
			Assert.Null((byte[])root["none"]);
		}

		[Fact]
		public void Entry_WrongTypeOrUnparsableTextThrowsInvalidCast()
		{
			// The cast checks the entry type first, so a string entry holding "7" is not parsed as
			// an integer.
			Assert.Throws<InvalidCastException>(() => (int)(PListEntry)"7");
			// Text that fails to parse also raises InvalidCastException, not FormatException; "!!"
			// is not valid Base64.
			Assert.Throws<InvalidCastException>(() => (int)new PListEntry("integer", "seven"));
			Assert.Throws<InvalidCastException>(() => (bool)new PListEntry("true", "yes"));
			Assert.Throws<InvalidCastException>(() => (float)new PListEntry("real", "x"));
			Assert.Throws<InvalidCastException>(() => (DateTime)new PListEntry("date", "never"));
			Assert.Throws<InvalidCastException>(() => (byte[])new PListEntry("data", "!!"));
		}
		#endregion
	}
}
