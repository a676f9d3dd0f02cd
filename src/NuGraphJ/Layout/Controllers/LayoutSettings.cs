/*
 * Base for layout option classes, holding the three names that identify a layout type: a trimmed
 * display name, a short name without spaces and a lower-case tag.
 */
using System;


namespace i2.Notebook.NuGraphJ.Layout.Controllers
{
    public abstract class LayoutSettings
    {
        private readonly string mDisplayName;
        private readonly string mShortName;
        private readonly string mNameTag;

        public string DisplayName
        {
            get
            {
                return this.mDisplayName;
            }
        }
        public string ShortName
        {
            get
            {
                return this.mShortName;
            }
        }
        public string NameTag
        {
            get
            {
                return this.mNameTag;
            }
        }

        protected LayoutSettings(string displayName, string nameTag)
        {
            this.mDisplayName = displayName.Trim();
            // Spaces are removed from the untrimmed display name, so "Circular Layout" gives
            // "CircularLayout". A null displayName or nameTag throws NullReferenceException in
            // this constructor.
            this.mShortName = displayName.Replace(" ", "");
            this.mNameTag = nameTag.Trim().ToLower();
        }
        protected LayoutSettings(LayoutSettings settings)
        {
            this.mDisplayName = settings.DisplayName;
            this.mShortName = settings.ShortName;
            this.mNameTag = settings.NameTag;
        }


        public override string ToString()
        {
            return this.mDisplayName + " Settings";
        }
    }
}
