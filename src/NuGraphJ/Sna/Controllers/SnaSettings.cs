/*
 * Base for analysis settings that keeps a trimmed display name, a short name with spaces removed
 * and a trimmed lowercase name tag. The copy constructor takes all three strings from another
 * instance.
 */
using System;

namespace i2.Notebook.NuGraphJ.Sna.Controllers
{
	public abstract class SnaSettings
	{
		private readonly string mDisplayName;
		private readonly string mShortName;
		private readonly string mNameTag;

		public string DisplayName { get { return mDisplayName; } }
		public string ShortName { get { return mShortName; } }
		public string NameTag { get { return mNameTag; } }

		protected SnaSettings(string displayName, string nameTag)
		{
			mDisplayName = displayName.Trim();
			// Spaces are removed from the untrimmed name, so " Degree Centrality" gives
			// "DegreeCentrality".
			mShortName = displayName.Replace(" ", "");
			mNameTag = nameTag.Trim().ToLower();
		}

		protected SnaSettings(SnaSettings settings)
		{
			mDisplayName = settings.DisplayName;
			mShortName = settings.ShortName;
			mNameTag = settings.NameTag;
		}

		public override String ToString()
		{
			return mDisplayName + " Settings";
		}
	}
}
