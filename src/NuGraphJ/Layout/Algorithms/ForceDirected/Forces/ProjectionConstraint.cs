/*
 * Pulls every item toward zero in each dimension from Dimensions upward, flattening the layout
 * onto its first Dimensions axes.
 */
namespace i2.Notebook.NuGraphJ.Layout.Algorithms.ForceDirected.Forces
{
    public class ProjectionConstraint : Constraint
    {
        int mDimensions;

        public int Dimensions { get { return mDimensions; } }

        public ProjectionConstraint(ForceSimulator forceSimulator, int dimensions)
            : base(forceSimulator)
        {
            mDimensions = dimensions;
        }

        public override void Apply(double[][] penalty)
        {
            int itemCount = ForceSimulator.ItemCount;
            for (int i = 0; i < itemCount; i++)
            {
                ForceItem item = ForceSimulator.Items[i];
                for (int d = mDimensions; d < ForceSimulator.Dimensions; d++)
                {
                    // The pull grows with distance from zero. An item at 5 on a flattened axis
                    // gets -5 added.
                    penalty[i][d] += -item.Location[d];
                }
            }
        }
    }
}
