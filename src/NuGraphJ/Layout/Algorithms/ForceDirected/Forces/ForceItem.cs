/*
 * Per-item simulation state in a fixed number of dimensions. The constructor copies location and
 * size into fresh arrays, so callers may reuse their buffers. Current, previous and initial
 * locations all start equal. Impulse, velocity and force start at zero, mass at one, and the
 * Harel-Koren radius is computed from the size.
 */
namespace i2.Notebook.NuGraphJ.Layout.Algorithms.ForceDirected.Forces {

    public abstract class ForceItem {
        public int Dimensions;
        public bool Fixed;
        public double Mass;
        public double Temperature;
        public double[] Location;
        public double[] PreviousLocation;
        public double[] InitialLocation;
        public double[] Impulse;
        public double[] Velocity;
        public double[] Force;

        // ConstraintSolving Specific
        public double[] Size;
        public double RadiusHK;

        /// <summary>
        /// location and size must each have at least dimensions entries; only that many are copied,
        /// while RadiusHK is computed from the size array exactly as passed.
        /// </summary>
        protected ForceItem(int dimensions, double[] location, double[] size, bool isFixed) {
            this.Dimensions = dimensions;
            this.Location = new double[dimensions];
            this.PreviousLocation = new double[dimensions];
            this.InitialLocation = new double[dimensions];
            this.Impulse = new double[dimensions];
            this.Velocity = new double[dimensions];
            this.Force = new double[dimensions];
            this.Size = new double[dimensions];
            this.Fixed = isFixed;
            this.Mass = 1.0;
            this.Temperature = 0.0;
            this.RadiusHK = ForceUtilities.HarelKorenRadius(size);
            for (int i = 0; i < dimensions; ++i) {
                this.Location[i] = location[i];
                this.PreviousLocation[i] = location[i];
                this.InitialLocation[i] = location[i];
                this.Impulse[i] = 0.0;
                this.Velocity[i] = 0.0;
                this.Force[i] = 0.0;
                this.Size[i] = size[i];
            }
        }
    }
}
