/*
 * Computes an inverse-square force between an item and a cell's total mass placed at its center of
 * mass.
 */
namespace i2.Notebook.NuGraphJ.Layout.Algorithms.ForceDirected.Forces {
    public class NewtonianGravity {

        double mGravConstant;

        public double GravConstant
        {
            get { return mGravConstant; }
        }

        public NewtonianGravity()
            : this(-1)
        {
        }
        
        public NewtonianGravity(double gravConstant) {
          mGravConstant = gravConstant;
        }
 
        public void GetInteraction(ForceItem item, NBodyForceCell cell)
        {
            double r = ForceUtilities.VecDist(cell.com, item.Location);
            // Multiplying by the offset d and dividing by r cubed gives magnitude G m1 m2 / r^2
            // toward the cell. The default constant of -1 makes the force push away instead.
            double v = (mGravConstant * item.Mass * cell.mass) / ForceUtilities.Cube(r);
            for (int i = 0; i < item.Dimensions; i++)
            {
                double d = cell.com[i] - item.Location[i];
                item.Force[i] += v * d;
            }
        }

    }
}
