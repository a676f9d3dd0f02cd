/*
 * Holds the nine hierarchy-layout options and converts them to and from semicolon-separated
 * name=value text. ToString writes every pair, two enum names among them, and TryParse reads the
 * same form back. TryParse starts from the defaults and commits the parsed values only if every
 * pair succeeds. The copy constructor lets a controller keep its own instance.
 */
using System;
using System.Text;
using i2.Notebook.NuGraphJ.Graphs.Serialization;
using i2.Notebook.NuGraphJ.Layout.Enums;

namespace i2.Notebook.NuGraphJ.Layout.Controllers.Hierarchy
{
    public class HierarchyLayoutSettings : LayoutSettings
    {
        private double mVertexSeparation;
        private double mLayerSeparation;
        private LayoutOrientationEnum mLayoutOrientation;
        private LayerJustificationEnum mLayerJustification;
        private bool mInsertCorners;
        private bool mGroupSiblings;
        private bool mReduceCrossings;
        private bool mBendFlatEdges;
        private bool mClassicANB;

        /// <summary>
        /// The defaults are separations of 80, top-to-bottom orientation, middle justification,
        /// sibling grouping and crossing reduction on, and corners, flat-edge bending and
        /// ClassicANB off.
        /// </summary>
        public HierarchyLayoutSettings() : base("Hierarchy Layout", "hierarchy")
        {
            mVertexSeparation = 80;
            mLayerSeparation = 80;
            mLayoutOrientation = LayoutOrientationEnum.TopToBottom;
            mLayerJustification= LayerJustificationEnum.Middle;
            mInsertCorners = false;
            mGroupSiblings = true;
            mReduceCrossings = true;
            mBendFlatEdges = false;
            mClassicANB = false;
        }

        /// <summary>
        /// Copies all nine fields, so the new object changes independently of the source.
        /// </summary>
        public HierarchyLayoutSettings(HierarchyLayoutSettings settings) : base(settings)
        {
            mVertexSeparation = settings.VertexSeparation;
            mLayerSeparation = settings.LayerSeparation;
            mLayoutOrientation = settings.LayoutOrientation;
            mLayerJustification = settings.LayerJustification;
            mInsertCorners = settings.InsertCorners;
            mGroupSiblings = settings.GroupSiblings;
            mReduceCrossings = settings.ReduceCrossings;
            mBendFlatEdges = settings.BendFlatEdges;
            mClassicANB = settings.ClassicANB;
        }

        public double VertexSeparation
        {
            get { return mVertexSeparation; }
            set { mVertexSeparation = value; }
        }

        public double LayerSeparation
        {
            get { return mLayerSeparation; }
            set { mLayerSeparation = value; }
        }

        public LayoutOrientationEnum LayoutOrientation
        {
            get { return mLayoutOrientation; }
            set { mLayoutOrientation = value; }
        }

        public LayerJustificationEnum LayerJustification
        {
            get { return mLayerJustification; }
            set { mLayerJustification = value; }
        }

        public bool InsertCorners
        {
            get { return mInsertCorners; }
            set { mInsertCorners = value; }
        }

        public bool GroupSiblings
        {
            get { return mGroupSiblings; }
            set { mGroupSiblings = value; }
        }

        public bool ReduceCrossings
        {
            get { return mReduceCrossings; }
            set { mReduceCrossings = value; }
        }

        public bool BendFlatEdges
        {
            get { return mBendFlatEdges; }
            set { mBendFlatEdges = value; }
        }

        public bool ClassicANB
        {
            get { return mClassicANB; }
            set { mClassicANB = value; }
        }

        /// <summary>
        /// With the defaults this gives
        /// VertexSeparation=80;LayerSeparation=80;LayoutOrientation=TopToBottom;LayerJustification=Middle;InsertCorners=False;GroupSiblings=True;ReduceCrossings=True;BendFlatEdges=False;ClassicANB=False.
        /// The enums are written by name, and the doubles in the current culture's number format.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("VertexSeparation");
            builder.Append("=");
            builder.Append(mVertexSeparation);
            builder.Append(";");
            builder.Append("LayerSeparation");
            builder.Append("=");
            builder.Append(mLayerSeparation);
            builder.Append(";");
            builder.Append("LayoutOrientation");
            builder.Append("=");
            builder.Append(mLayoutOrientation.ToString());
            builder.Append(";");
            builder.Append("LayerJustification");
            builder.Append("=");
            builder.Append(mLayerJustification.ToString());
            builder.Append(";");
            builder.Append("InsertCorners");
            builder.Append("=");
            builder.Append(mInsertCorners);
            builder.Append(";");
            builder.Append("GroupSiblings");
            builder.Append("=");
            builder.Append(mGroupSiblings);
            builder.Append(";");
            builder.Append("ReduceCrossings");
            builder.Append("=");
            builder.Append(mReduceCrossings);
            builder.Append(";");
            builder.Append("BendFlatEdges");
            builder.Append("=");
            builder.Append(mBendFlatEdges);
            builder.Append(";");
            builder.Append("ClassicANB");
            builder.Append("=");
            builder.Append(mClassicANB);

            return builder.ToString();
        }

        public static bool TryParse(string settingsString, out HierarchyLayoutSettings settings)
        {
            // The out parameter always receives a default instance, even when parsing fails.
            settings = new HierarchyLayoutSettings();

            // The locals start at the defaults, so a name that never appears in the string keeps
            // its default value.
            double vertexSeparation = settings.VertexSeparation;
            double layerSeparation = settings.LayerSeparation;
            LayoutOrientationEnum layoutOrientation = settings.LayoutOrientation;
            LayerJustificationEnum layerJustification = settings.LayerJustification;
            bool insertCorners = settings.InsertCorners;
            bool groupSiblings = settings.GroupSiblings;
            bool reduceCrossings = settings.ReduceCrossings;
            bool bendFlatEdges = settings.BendFlatEdges;
            bool classicANB = settings.ClassicANB;

            char[] seperators = new char[]{'=', ';'};
            string[] tokens = TextUtilities.Split(settingsString, seperators);
            // Exactly eighteen tokens, meaning nine name/value pairs, are required. Any other
            // count fails before a value is read.
            if (tokens.Length != 18)
            {
                return false;
            }
            bool success = true;
            // Pairs may come in any order. A repeated name passes the count check, and the later
            // value wins, so the name it pushed out keeps its default. For example, two
            // VertexSeparation pairs and no ClassicANB pair leave ClassicANB false.
            for (int intToken = 0; intToken < tokens.Length - 1; intToken += 2)
            {
                string setting = tokens[intToken];
                string value = tokens[intToken + 1];
                if (setting.Equals("VertexSeparation"))
                {
                    success &= Double.TryParse(value, out vertexSeparation);
                }
                else if (setting.Equals("LayerSeparation"))
                {
                    success &= Double.TryParse(value, out layerSeparation);
                }
                else if (setting.Equals("LayoutOrientation"))
                {
                    // The current local value is passed in, and the parsed result comes back into
                    // the same variable.
                    success &= NgEnum.TryParse(value, layoutOrientation, out layoutOrientation);
                }
                else if (setting.Equals("LayerJustification"))
                {
                    success &= NgEnum.TryParse(value, layerJustification, out layerJustification);
                }
                else if (setting.Equals("InsertCorners"))
                {
                    success &= Boolean.TryParse(value, out insertCorners);
                }
                else if (setting.Equals("GroupSiblings"))
                {
                    success &= Boolean.TryParse(value, out groupSiblings);
                }
                else if (setting.Equals("ReduceCrossings"))
                {
                    success &= Boolean.TryParse(value, out reduceCrossings);
                }
                else if (setting.Equals("BendFlatEdges"))
                {
                    success &= Boolean.TryParse(value, out bendFlatEdges);
                }
                else if (setting.Equals("ClassicANB"))
                {
                    success &= Boolean.TryParse(value, out classicANB);
                }
                else
                {
                    // Any unrecognised name fails the whole parse.
                    success = false;
                }
                // Parsing stops at the first failure, so later pairs are never read.
                if (!success)
                {
                    break;
                }
            }
            // Values are committed together, so a failed parse leaves every setting at its
            // default.
            if (success)
            {
                settings.VertexSeparation = vertexSeparation;
                settings.LayerSeparation = layerSeparation;
                settings.LayoutOrientation = layoutOrientation;
                settings.LayerJustification = layerJustification;
                settings.InsertCorners = insertCorners;
                settings.GroupSiblings = groupSiblings;
                settings.ReduceCrossings = reduceCrossings;
                settings.BendFlatEdges = bendFlatEdges;
                settings.ClassicANB = classicANB;
            }

            return success;
        }
    }
}
