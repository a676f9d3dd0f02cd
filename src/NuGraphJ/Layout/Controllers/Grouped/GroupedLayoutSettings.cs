/*
 * Holds the three grouped-layout options and converts them to and from semicolon-separated
 * name=value text. ToString writes all three pairs, and TryParse reads the same form back.
 * TryParse starts from the defaults and commits values only when the whole string parses.
 */
using System;
using System.Text;
using i2.Notebook.NuGraphJ.Graphs.Serialization;

namespace i2.Notebook.NuGraphJ.Layout.Controllers.Grouped
{
    public class GroupedLayoutSettings : LayoutSettings
    {
        private double mMinimumSeparation;
        private bool mUseStructuralOrdering;
        private bool mUseCentralGroup;

        /// <summary>
        /// The defaults are a separation of 80 with structural ordering and the central group both
        /// off; TryParse starts from these.
        /// </summary>
        public GroupedLayoutSettings() : base("Grouped Layout", "grouped")
        {
            mMinimumSeparation = 80;
            mUseStructuralOrdering = false;
            mUseCentralGroup = false;
        }

        /// <summary>
        /// Copies each field, so the new object can change independently of the source.
        /// </summary>
        public GroupedLayoutSettings(GroupedLayoutSettings settings) : base(settings)
        {
            mMinimumSeparation = settings.MinimumSeparation;
            mUseCentralGroup = settings.UseCentralGroup;
            mUseStructuralOrdering = settings.UseStructuralOrdering;
        }
        
        public double MinimumSeparation
        {
            get { return mMinimumSeparation; }
            set { mMinimumSeparation = value; }
        }

        public bool UseStructuralOrdering
        {
            get { return mUseStructuralOrdering; }
            set { mUseStructuralOrdering = value; }
        }

        public bool UseCentralGroup
        {
            get { return mUseCentralGroup; }
            set { mUseCentralGroup = value; }
        }

        /// <summary>
        /// With the defaults this gives
        /// MinimumSeparation=80;UseStructuralOrdering=False;UseCentralGroup=False. The double is
        /// written in the current culture's number format, and TryParse reads it back in the same
        /// format.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("MinimumSeparation");
            builder.Append("=");
            builder.Append(mMinimumSeparation);
            builder.Append(";");
            builder.Append("UseStructuralOrdering");
            builder.Append("=");
            builder.Append(mUseStructuralOrdering);
            builder.Append(";");
            builder.Append("UseCentralGroup");
            builder.Append("=");
            builder.Append(mUseCentralGroup);
            
            return builder.ToString();
        }

        public static bool TryParse(string settingsString, out GroupedLayoutSettings settings)
        {
            // The out parameter always receives a default instance, so callers get an object even
            // when parsing fails.
            settings = new GroupedLayoutSettings();
         
            double mimimumSeparation = settings.MinimumSeparation;
            bool useStructuralOrdering = settings.UseStructuralOrdering;
            bool useCentralGroup = settings.UseCentralGroup;

            char[] seperators = new char[]{'=', ';'};
            string[] tokens = TextUtilities.Split(settingsString, seperators);
            // Exactly six tokens, meaning three name/value pairs, are required. Any other count
            // fails before a value is read.
            if (tokens.Length != 6)
            {
                return false;
            }
            bool success = true;
            // Pairs may come in any order. A repeated name passes the count check, and the later
            // value wins, so the name it pushed out keeps its default. For example,
            // MinimumSeparation=10;MinimumSeparation=20;UseCentralGroup=True gives 20, False,
            // True.
            for (int intToken = 0; intToken < tokens.Length - 1; intToken += 2)
            {
                string setting = tokens[intToken];
                string value = tokens[intToken + 1];
                if (setting.Equals("MinimumSeparation"))
                {
                    success &= Double.TryParse(value, out mimimumSeparation);
                }
                else if (setting.Equals("UseStructuralOrdering"))
                {
                    success &= Boolean.TryParse(value, out useStructuralOrdering);
                }
                else if (setting.Equals("UseCentralGroup"))
                {
                    success &= Boolean.TryParse(value, out useCentralGroup);
                }
                else
                {
                    success = false;
                }
                // Stops at the first unknown name or unparsable value.
                if (!success)
                {
                    break;
                }
            }
            // Values are committed together, so a failed parse leaves settings entirely at its
            // defaults.
            if (success)
            {
                settings.MinimumSeparation = mimimumSeparation;
                settings.UseStructuralOrdering = useStructuralOrdering;
                settings.UseCentralGroup = useCentralGroup;
            }
            return success;
        }
    }
}
