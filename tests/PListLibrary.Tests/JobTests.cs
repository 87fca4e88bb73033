/*
 * One test for each job a caller runs through the public API: parse, encode, save a document,
 * save text, build and edit a document, convert values, and map element names to types.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using PListLibrary;
using PListLibrary.Documents;
using Xunit;

// One test switches the process's time zone, so tests must not overlap.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PListLibrary.Tests
{
	public class JobTests
	{
		#region Jobs
		[Fact]
		public void Parse_ReadsVersionKeysAndValues()
		{
			PListDocument doc = PList.Parse("<plist version=\"1.0\"><dict><key>Name</key><string>Ann</string>"
				+ "<key>Age</key><integer>42</integer></dict></plist>");

			Assert.Equal(1.0f, doc.Version);
			Assert.Equal(new[] { "Name", "Age" }, doc.Root.Keys);
			Assert.Equal("Ann", (string)doc.Root["Name"]);
			Assert.Equal(42, (int)doc.Root["Age"]);
			// A root that is an array has no keys, so its items are read through Children, in
			// document order.
			Assert.Equal(new[] { "a" }, PList.Parse("<plist version=\"1.0\"><array><string>a</string></array></plist>").Root.Children.Select(c => (string)c));
		}

		[Fact]
		public void SerializeToXML_WritesEntriesThatParseBack()
		{
			PListDocument doc = new PListDocument(1.0f);
			doc.Root.AddChild("Count", 7);

			string xml = PList.SerializeToXML(doc);

			// The serializer ends each line with a bare carriage return and indents the root
			// dictionary's children by one tab.
			Assert.Contains("\t<key>Count</key>\r\t<integer>7</integer>\r", xml);
			Assert.EndsWith("</dict>\r</plist>\r", xml);
			// Parsing the serializer's own output must give the value back, so the two directions
			// agree on the format.
			Assert.Equal(7, (int)PList.Parse(xml).Root["Count"]);
		}

		[Fact]
		public void WritePList_Document_SavesEncodedFile()
		{
			string dir = Directory.CreateTempSubdirectory().FullName;
			PListDocument doc = new PListDocument(1.0f);
			doc.Root.AddChild("On", true);

			PList.WritePList(doc, dir, "doc.plist");

			string saved = File.ReadAllText(Path.Combine(dir, "doc.plist"));
			// The saved text must equal the serializer's string exactly, which ties this overload
			// of WritePList to SerializeToXML.
			Assert.Equal(PList.SerializeToXML(doc), saved);
			Assert.True((bool)PList.Parse(saved).Root["On"]);
			Directory.Delete(dir, true);
		}

		[Fact]
		public void WritePList_Text_SavesTextAsGiven()
		{
			string dir = Directory.CreateTempSubdirectory().FullName;

			PList.WritePList("<plist version=\"1.0\"><dict/></plist>", dir, "text.plist");

			Assert.Equal("<plist version=\"1.0\"><dict/></plist>", File.ReadAllText(Path.Combine(dir, "text.plist")));
			// A folder with the target file's name makes the write fail, and the test expects the
			// UnauthorizedAccessException to reach the caller.
			Directory.CreateDirectory(Path.Combine(dir, "busy.plist"));
			Assert.Throws<UnauthorizedAccessException>(() => PList.WritePList("<plist/>", dir, "busy.plist"));
			Directory.Delete(dir, true);
		}

		[Fact]
		public void BuildAndEdit_IndexersKeysAndChildren()
		{
			PListDocument doc = new PListDocument(1.0f);
			PListEntry list = new PListEntry(PListValueType.Array);
			list.AddChild("a");
			list.AddChild("b");
			doc.Root.AddChild("List", list);
			doc.Root["Title"] = "first";
			doc.Root["Title"] = "second";
			list[1] = "c";

			Assert.Equal(new[] { "List", "Title" }, doc.Root.Keys);
			Assert.Equal("second", (string)doc.Root["Title"]);
			Assert.Equal(new[] { "a", "c" }, doc.Root["List"].Children.Select(c => (string)c));
			// On an array, the string "1" read as a key picks the item at index 1.
			Assert.Equal("c", (string)list["1"]);
		}

		[Fact]
		public void Conversions_RoundTripEveryValueType()
		{
			DateTime when = new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc);
			PListEntry date = when;

			Assert.Equal(-5, (int)(PListEntry)(-5));
			Assert.False((bool)(PListEntry)false);
			Assert.Equal(2.5f, (float)(PListEntry)2.5f);
			Assert.Equal("text", (string)(PListEntry)"text");
			Assert.Equal("2024-05-06T07:08:09Z", date.RawValue);
			// The result is turned to UTC before comparing, so the cast may hand back the same
			// moment in local time.
			Assert.Equal(when, ((DateTime)date).ToUniversalTime());
			Assert.Equal(new byte[] { 1, 2, 255 }, (byte[])(PListEntry)new byte[] { 1, 2, 255 });

			// A local time is stored as UTC, and reals and the version keep their dot under a comma-decimal culture.
			string zone = Environment.GetEnvironmentVariable("TZ");
			CultureInfo culture = CultureInfo.CurrentCulture;
			try
			{
				Environment.SetEnvironmentVariable("TZ", "Asia/Tokyo");
				// Without clearing the cache, TimeZoneInfo.Local could keep the zone read before
				// TZ changed.
				TimeZoneInfo.ClearCachedData();
				CultureInfo.CurrentCulture = new CultureInfo("de-DE");
				// Tokyo is nine hours ahead with no daylight saving, so the local value is
				// 16:08:09; the entry must still store 07:08:09Z.
				Assert.Equal("2024-05-06T07:08:09Z", ((PListEntry)when.ToLocalTime()).RawValue);
				// Under de-DE a culture-bound format would write "2,5".
				Assert.Equal("2.5", ((PListEntry)2.5f).RawValue);
				Assert.Equal(1.5f, (float)new PListEntry("real", "1.5"));
				Assert.Equal(1.0f, PList.Parse("<plist version=\"1.0\"><dict/></plist>").Version);
			}
			finally
			{
				// The finally block restores zone and culture even when an assertion fails, so
				// later tests see the original settings.
				Environment.SetEnvironmentVariable("TZ", zone);
				TimeZoneInfo.ClearCachedData();
				CultureInfo.CurrentCulture = culture;
			}
		}

		[Fact]
		public void ValueTypeParser_MapsNamesAndTypesBothWays()
		{
			foreach(string name in new[] { "integer", "real", "date", "string", "data", "array", "dict" })
			{
				// Each name must survive the trip to a type and back unchanged.
				Assert.Equal(name, PListValueTypeParser.TypeToString(PListValueTypeParser.StringToType(name)));
			}
			// Both the true and false elements map to Boolean, so it is checked in this direction
			// only.
			Assert.Equal(PListValueType.Boolean, PListValueTypeParser.StringToType("FALSE"));
			// An unrecognized name gives Unknown rather than an exception.
			Assert.Equal(PListValueType.Unknown, PListValueTypeParser.StringToType("set"));
		}
		#endregion
	}
}
