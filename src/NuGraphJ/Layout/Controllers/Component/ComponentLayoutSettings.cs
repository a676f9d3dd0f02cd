/*
 * Holds the options for component layout and converts them to and from a semicolon-separated
 * key=value string. The Origin point is written and read as two separate numbers, Origin.X and
 * Origin.Y, so the text form has eight pairs. TryParse splits on '=' and ';', requires exactly
 * sixteen tokens, takes the pairs in any order and commits the values only when every one parses.
 * Both layout controllers copy an instance and hand each value to ComponentLayoutAlgorithm.
 */
using System;

using System.Text;
using i2.Notebook.NuGraphJ.Graphs.Serialization;
using i2.Notebook.NuGraphJ.Layout.Algorithms.Component;

namespace i2.Notebook.NuGraphJ.Layout.Controllers.Component
{
    /// <summary>
    /// The setters store values without range checks, so a zero or negative AspectRatio or
    /// separation reaches the algorithm as it is.
    /// </summary>
    public class ComponentLayoutSettings : LayoutSettings
    {
        // A class to store data as required by the Component Layout Algorithm.

        // Data members.
        // SingleRow parameter.
        private bool mSingleRow;
        // OrderByHeight parameter.
        private bool mOrderByHeight;
        // SubRowPacking parameter.
        private bool mSubRowPacking;
        // SingletonLayout parameter.
        private SingletonLayoutEnum mSingletonLayout;
        // AspectRatio parameter.
        private double mAspectRatio;
        // ComponentSeparation parameter.
        private double mComponentSeparation;
        // Origin parameter.
        private NgPoint mOrigin;

        /// <summary>
        /// Defaults are: single row off, height ordering off, sub-row packing on, Standard
        /// singleton layout, aspect ratio 1.0, separation 20 and origin (0, 0). The base names
        /// become "Component Layout", "ComponentLayout" and "component".
        /// </summary>
        public ComponentLayoutSettings()
            : base("Component Layout", "component")
        {
            this.mSingleRow = false;
            this.mOrderByHeight = false;
            this.mSubRowPacking = true;
            this.mSingletonLayout = SingletonLayoutEnum.Standard;
            this.mAspectRatio = 1.0;
            this.mComponentSeparation = 20.0;
            this.mOrigin = new NgPoint(0.0, 0.0);
        }
        /// <summary>
        /// Copies each option and the base names from settings.
        /// </summary>
        public ComponentLayoutSettings(ComponentLayoutSettings settings)
            : base(settings)
        {
            this.mSingleRow = settings.SingleRow;
            this.mOrderByHeight = settings.OrderByHeight;
            this.mSubRowPacking = settings.SubRowPacking;
            this.mSingletonLayout = settings.SingletonLayout;
            this.mAspectRatio = settings.AspectRatio;
            this.mComponentSeparation = settings.ComponentSeparation;
            this.mOrigin = settings.Origin;
        }

        // Accessors for data members.

        public bool SingleRow
        {
            get
            {
                return this.mSingleRow;
            }
            set
            {
                this.mSingleRow = value;
            }
        }
        public bool OrderByHeight
        {
            get
            {
                return this.mOrderByHeight;
            }
            set
            {
                this.mOrderByHeight = value;
            }
        }
        public bool SubRowPacking
        {
            get
            {
                return this.mSubRowPacking;
            }
            set
            {
                this.mSubRowPacking = value;
            }
        }
        public SingletonLayoutEnum SingletonLayout
        {
            get
            {
                return this.mSingletonLayout;
            }
            set
            {
                this.mSingletonLayout = value;
            }
        }
        public double AspectRatio
        {
            get
            {
                return this.mAspectRatio;
            }
            set
            {
                this.mAspectRatio = value;
            }
        }
        public double ComponentSeparation
        {
            get
            {
                return this.mComponentSeparation;
            }
            set
            {
                this.mComponentSeparation = value;
            }
        }
        public NgPoint Origin
        {
            get
            {
                return this.mOrigin;
            }
            set
            {
                this.mOrigin = value;
            }
        }


        public override string ToString()
        {
            StringBuilder _Builder = new StringBuilder();
            _Builder.Append("SingleRow="); _Builder.Append(this.mSingleRow); _Builder.Append(";");
            _Builder.Append("OrderByHeight="); _Builder.Append(this.mOrderByHeight); _Builder.Append(";");
            _Builder.Append("SubRowPacking="); _Builder.Append(this.mSubRowPacking); _Builder.Append(";");
            // The enum is written by name, e.g. "SingletonLayout=Standard", and TryParse hands
            // that text to NgEnum.TryParse.
            _Builder.Append("SingletonLayout="); _Builder.Append(this.mSingletonLayout.ToString()); _Builder.Append(";");
            _Builder.Append("AspectRatio="); _Builder.Append(this.mAspectRatio); _Builder.Append(";");
            _Builder.Append("ComponentSeparation="); _Builder.Append(this.mComponentSeparation); _Builder.Append(";");
            // Origin is split into two keys whose names contain a dot. Only '=' and ';' separate
            // tokens, so the dot stays inside the key.
            _Builder.Append("Origin.X="); _Builder.Append(this.mOrigin.X); _Builder.Append(";");
            _Builder.Append("Origin.Y="); _Builder.Append(this.mOrigin.Y);
            return _Builder.ToString();
        }
        public static bool TryParse(string settingsString, out ComponentLayoutSettings settings)
        {
            // settings is a fresh default instance even when false is returned. The locals start
            // from its defaults.
            settings = new ComponentLayoutSettings();
            bool _SingleRow = settings.SingleRow;
            bool _OrderByHeight = settings.OrderByHeight;
            bool _SubRowPacking = settings.SubRowPacking;
            SingletonLayoutEnum _SingletonLayout = settings.SingletonLayout;
            double _AspectRatio = settings.AspectRatio;
            double _ComponentSeparation = settings.ComponentSeparation;
            double _OriginX = settings.Origin.X;
            double _OriginY = settings.Origin.Y;
            char[] _Separators = new char[2] { '=', ';' };
            string[] _SplitResult = TextUtilities.Split(settingsString, _Separators);
            // Eight pairs give sixteen tokens, e.g.
            // "SingleRow=False;OrderByHeight=False;SubRowPacking=True;SingletonLayout=Standard;AspectRatio=1;ComponentSeparation=20;Origin.X=0;Origin.Y=0".
            // A missing or extra pair changes the count and fails.
            if (_SplitResult.Length != 16)
            {
                return false;
            }
            bool _Result = true;
            // Keys may come in any order. A repeated key replaces its earlier value and leaves the
            // key it displaced at its default.
            for (int i = 0; i < _SplitResult.Length - 1; i += 2)
            {
                string _Key = _SplitResult[i];
                string _Value = _SplitResult[i + 1];
                if (_Key.Equals("SingleRow"))
                {
                    _Result &= bool.TryParse(_Value, out _SingleRow);
                }
                else if (_Key.Equals("OrderByHeight"))
                {
                    _Result &= bool.TryParse(_Value, out _OrderByHeight);
                }
                else if (_Key.Equals("SubRowPacking"))
                {
                    _Result &= bool.TryParse(_Value, out _SubRowPacking);
                }
                else if (_Key.Equals("SingletonLayout"))
                {
                    // The current default value is passed along with the text, and the call's
                    // result joins the others through &=.
                    _Result &= NgEnum.TryParse<SingletonLayoutEnum>(_Value, _SingletonLayout, out _SingletonLayout);
                }
                else if (_Key.Equals("AspectRatio"))
                {
                    _Result &= double.TryParse(_Value, out _AspectRatio);
                }
                else if (_Key.Equals("ComponentSeparation"))
                {
                    _Result &= double.TryParse(_Value, out _ComponentSeparation);
                }
                else if (_Key.Equals("Origin.X"))
                {
                    _Result &= double.TryParse(_Value, out _OriginX);
                }
                else if (_Key.Equals("Origin.Y"))
                {
                    _Result &= double.TryParse(_Value, out _OriginY);
                }
                else
                {
                    // An unknown key, or any value that fails to parse, ends the loop and makes
                    // the whole string invalid.
                    _Result = false;
                }
                if (_Result == false)
                {
                    break;
                }
            }
            // Values are stored only on full success, so a failed parse returns the untouched
            // defaults. This includes an Origin rebuilt from the two parsed coordinates.
            if (_Result == true)
            {
                settings.SingleRow = _SingleRow;
                settings.OrderByHeight = _OrderByHeight;
                settings.SubRowPacking = _SubRowPacking;
                settings.SingletonLayout = _SingletonLayout;
                settings.AspectRatio = _AspectRatio;
                settings.ComponentSeparation = _ComponentSeparation;
                settings.Origin = new NgPoint(_OriginX, _OriginY);
            }
            return _Result;
        }
    }
}
