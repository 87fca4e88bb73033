/*
 * Pairs a format version number with the root entry of a property list.
 */
namespace PListLibrary.Documents
{
	public class PListDocument
	{
		#region Attributes & Ctor
		private float _version;
		private PListEntry _root;
		/// <summary>
		/// Starts a document whose root is an empty dictionary, ready for keyed AddChild calls.
		/// </summary>
		public PListDocument(float version)
		{
			_version = version;
			_root = new PListEntry(PListValueType.Dictionary);
		}

		public PListDocument(float version, PListEntry root)
		{
			_version = version;
			_root = root;
		}


		public float Version { get => _version; }

		public PListEntry Root { get => _root; }
		#endregion
	}
}
