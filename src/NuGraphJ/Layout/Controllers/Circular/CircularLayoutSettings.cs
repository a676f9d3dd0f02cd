/*
 * Holds the options for circular layout and converts them to and from a text form of key=value
 * pairs joined by semicolons. ToString writes all five options in a fixed order. TryParse splits
 * on '=' and ';', requires exactly five pairs, accepts them in any order and applies values only
 * when every pair parses. The circular controller copies an instance of this class and reads its
 * values when it computes.
 */
using System;

using System.Text;
using i2.Notebook.NuGraphJ.Graphs.Serialization;

namespace i2.Notebook.NuGraphJ.Layout.Controllers.Circular
{
    public class CircularLayoutSettings : LayoutSettings
    {
        // A class to store data as required by the Circular Layout Algorithm.

        // Data members.
        private double mMinimumSeparation;
        /// <summary>
        /// Only the controller reads these options, at layout time. Changes made after the
        /// controller is built have no effect, because it keeps its own copy.
        /// </summary>
        private bool mUseCentralVertex;
        private bool mUseSingleCircle;
        private bool mUseDoubleRings;
        private bool mUseStructuralOrdering;

        /// <summary>
        /// Defaults are a separation of 80 with every option off. The names fixed here give a
        /// DisplayName of "Circular Layout", a ShortName of "CircularLayout" and a NameTag of
        /// "circular".
        /// </summary>
        public CircularLayoutSettings()
            : base("Circular Layout", "circular")
        {
            this.mMinimumSeparation = 80.0;
            this.mUseCentralVertex = false;
            this.mUseDoubleRings = false;
            this.mUseSingleCircle = false;
            this.mUseStructuralOrdering = false;
        }
        /// <summary>
        /// Copies every option along with the base names.
        /// </summary>
        public CircularLayoutSettings(CircularLayoutSettings settings)
            : base(settings)
        {
            this.mMinimumSeparation = settings.MinimumSeparation;
            this.mUseCentralVertex = settings.UseCentralVertex;
            this.mUseDoubleRings = settings.UseDoubleRings;
            this.mUseSingleCircle = settings.UseSingleCircle;
            this.mUseStructuralOrdering = settings.UseStructuralOrdering;
        }
        // Accessors for data members.
        public double MinimumSeparation
        {
            get
            {
                return this.mMinimumSeparation;
            }
            set
            {
                this.mMinimumSeparation = value;
            }
        }
        public bool UseCentralVertex
        {
            get
            {
                return this.mUseCentralVertex;
            }
            set
            {
                this.mUseCentralVertex = value;
            }
        }
        public bool UseDoubleRings
        {
            get
            {
                return this.mUseDoubleRings;
            }
            set
            {
                this.mUseDoubleRings = value;
            }
        }
        public bool UseSingleCircle
        {
            get
            {
                return this.mUseSingleCircle;
            }
            set
            {
                this.mUseSingleCircle = value;
            }
        }
        public bool UseStructuralOrdering
        {
            get
            {
                return this.mUseStructuralOrdering;
            }
            set
            {
                this.mUseStructuralOrdering = value;
            }
        }


        public override string ToString()
        {
            StringBuilder _Builder = new StringBuilder();
            // Numbers and booleans are appended with their default .NET formatting, e.g.
            // "MinimumSeparation=80;UseCentralVertex=False;...". TryParse reads these back with
            // bool.TryParse and double.TryParse under the same culture.
            _Builder.Append("MinimumSeparation="); _Builder.Append(this.mMinimumSeparation); _Builder.Append(";");
            _Builder.Append("UseCentralVertex="); _Builder.Append(this.mUseCentralVertex); _Builder.Append(";");
            _Builder.Append("UseDoubleRings="); _Builder.Append(this.mUseDoubleRings); _Builder.Append(";");
            _Builder.Append("UseSingleCircle="); _Builder.Append(this.mUseSingleCircle); _Builder.Append(";");
            _Builder.Append("UseStructuralOrdering="); _Builder.Append(this.mUseStructuralOrdering);
            return _Builder.ToString();
        }
        public static bool TryParse(string settingsString, out CircularLayoutSettings settings)
        {
            // settings is always a fresh default instance, even when false is returned, so callers
            // get defaults rather than null on failure.
            settings = new CircularLayoutSettings();
            double _MinimumSeparation = settings.MinimumSeparation;
            bool _UseCentralVertex = settings.UseCentralVertex;
            bool _UseDoubleRings = settings.UseDoubleRings;
            bool _UseSingleCircle = settings.UseSingleCircle;
            bool _UseStructuralOrdering = settings.UseStructuralOrdering;
            char[] _Separators = new char[2] { '=', ';' };
            string[] _SplitResult = TextUtilities.Split(settingsString, _Separators);
            // Five pairs split into ten tokens. Any other count, such as a missing option or an
            // extra field, fails before any value is read.
            if (_SplitResult.Length != 10)
            {
                return false;
            }
            bool _Result = true;
            // Keys may appear in any order. A repeated key overwrites the earlier value and leaves
            // the option it displaced at its default.
            for (int i = 0; i < _SplitResult.Length - 1; i += 2)
            {
                string _Key = _SplitResult[i];
                string _Value = _SplitResult[i + 1];
                if (_Key.Equals("MinimumSeparation"))
                {
                    _Result &= double.TryParse(_Value, out _MinimumSeparation);
                }
                else if (_Key.Equals("UseCentralVertex"))
                {
                    _Result &= bool.TryParse(_Value, out _UseCentralVertex);
                }
                else if (_Key.Equals("UseDoubleRings"))
                {
                    _Result &= bool.TryParse(_Value, out _UseDoubleRings);
                }
                else if (_Key.Equals("UseSingleCircle"))
                {
                    _Result &= bool.TryParse(_Value, out _UseSingleCircle);
                }
                else if (_Key.Equals("UseStructuralOrdering"))
                {
                    _Result &= bool.TryParse(_Value, out _UseStructuralOrdering);
                }
                else
                {
                    // An unknown key makes the whole string invalid and stops the loop. So does
                    // any value that fails to parse, through the &= above.
                    _Result = false;
                }
                if (_Result == false)
                {
                    break;
                }
            }
            // Values go into settings only on full success, so a failed parse never returns a
            // half-updated object.
            if (_Result == true)
            {
                settings.MinimumSeparation = _MinimumSeparation;
                settings.UseCentralVertex = _UseCentralVertex;
                settings.UseDoubleRings = _UseDoubleRings;
                settings.UseSingleCircle = _UseSingleCircle;
                settings.UseStructuralOrdering = _UseStructuralOrdering;
            }
            return _Result;
        }
    }
}
