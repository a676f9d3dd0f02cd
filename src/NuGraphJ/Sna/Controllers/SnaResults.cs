namespace i2.Notebook.NuGraphJ.Sna.Controllers
{
	/// <summary>
	/// Abstract base for centrality, connectivity, diameter results.
	/// </summary>
	public abstract class SnaResults
	{
		private readonly string mNameTag;
		public string NameTag { get { return mNameTag; } }

		protected SnaResults(string nameTag)
		{
			// Throws when nameTag is null; the tag is kept trimmed and lower-case.
			mNameTag = nameTag.Trim().ToLower();
		}
	}
}
