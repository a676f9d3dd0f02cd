/*
 * Pulls each force item toward the mass-weighted centre of all items with a magnitude that does
 * not depend on distance. Init recomputes that centre from the current locations, so it must run
 * before GetForce in each evaluation.
 */
namespace i2.Notebook.NuGraphJ.Layout.Algorithms.ForceDirected.Forces
    {
    public class BarycentricForce : Force
        {
        public BarycentricForce( ForceSimulator fsim ) : this( fsim, DEFAULT_BARYCENTRIC_CONSTANT )
            {
            }

        public BarycentricForce( ForceSimulator fsim, double barycentricConstant )
            {
            mForceSimulator = fsim;
            // The dimension count is read once; both buffers match it and are reused on every
            // call.
            mDimensions = fsim.Dimensions;
            mBarycentricConstant = barycentricConstant;
            mBarycentre = new double[ mDimensions ];
            mBarycentricVector = new double[ mDimensions ];
            }

        public double BarycentricConstant
            {
            get
                {
                return mBarycentricConstant;
                }
            }

        public override void Init( )
            {
            for ( int d = 0; d < mDimensions; ++d )
                mBarycentre[ d ] = 0.0;

            double totalMass = 0.0;

            // Example: masses 1 and 3 at x = 0 and x = 4 give a centre at (0·1 + 4·3) / 4 = 3.
            foreach ( ForceItem item in mForceSimulator.Items )
                {
                totalMass += item.Mass;

                for ( int d = 0; d < mDimensions; ++d )
                    mBarycentre[ d ] += item.Location[ d ] * item.Mass;
                }

            for ( int d = 0; d < mDimensions; ++d )
                mBarycentre[ d ] /= totalMass;
            }

        public override void GetForce( ForceItem item )
            {
            for ( int d = 0; d < mDimensions; ++d )
                mBarycentricVector[ d ] = ( mBarycentre[ d ] - item.Location[ d ] );

            double len = ForceUtilities.VecLen( mBarycentricVector );

            // Dividing by len normalises the vector, so the force length is constant × mass, for
            // example 0.0001 × 2 = 0.0002. Items within 0.000001 of the centre get no pull, which
            // avoids dividing by zero.
            double strength = ( len > 0.000001 ) ? ( ( mBarycentricConstant * item.Mass ) / len ) : ( 0.0 );

            for ( int d = 0; d < mDimensions; ++d )
                item.Force[ d ] += ( strength * mBarycentricVector[ d ] );
            }

        #region Variables
        private ForceSimulator mForceSimulator;
        private double mBarycentricConstant;
        private double[] mBarycentre;
        private double[] mBarycentricVector;
        private int mDimensions;
        /// <summary>
        /// Used by the one-argument constructor.
        /// </summary>
        public static double DEFAULT_BARYCENTRIC_CONSTANT = 0.0001;
        #endregion Variables
        }
    }
