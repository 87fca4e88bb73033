/*
 * Example caller: reads the plist file FILE, prints its version and each top-level key with the
 * entry's type and raw value, then saves the document again under the same name in FOLDER.
 * Usage: dotnet run --project examples/PListExample -- FILE FOLDER
 */
using System;
using System.IO;
using PListLibrary;
using PListLibrary.Documents;

namespace PListExample
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			if(args.Length != 2)
			{
				Console.Error.WriteLine("Usage: PListExample FILE FOLDER");
				return 1;
			}

			PListDocument document = PList.Parse(File.ReadAllText(args[0]));
			Console.WriteLine("Version: " + document.Version);
			foreach(string key in document.Root.Keys)
			{
				PListEntry entry = document.Root[key];
				Console.WriteLine(key + " (" + entry.Type + "): " + entry.RawValue);
			}

			PList.WritePList(document, args[1], Path.GetFileName(args[0]));
			return 0;
		}
	}
}
