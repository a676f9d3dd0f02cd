using System;

namespace i2.Notebook.NuGraphJ.Numerics.Maths {
    /**************************************************************************
     * Schrage Random Number Generator for 32-bit machines.  This implementation
     * follows quite closely two sources: 
     * 
     *      1. MIT course OCW 18.099/18:227, written and lectured by
     *         Prof. Michel X. Goemans.
     *      2. An open-source generator as written in ANSI C by
     *         Ilmars Slaidins in his source package SPRNG 2.0b, which
     *         can be obtained via:
     *                  http://sprng.cs.fsu.edu/
     *************************************************************************/

    /// <summary>
    /// SchrageRandom provides an implementation of an Integer arithmetic random 
    /// number generator developed by Schrage in 1979.   This generator produces 
    /// minimum standard random numbers (see the corresponding paper by Prof. Philip 
    /// Lewis).
    /// </summary>
    /// <remarks>
    /// Schrage introduces a generalized form of the LCDGs as follows:
    /// 
    /// V is 
    /// S_n+1 = { aS_n+c % m       if n >= 0
    ///         { S_0              if n = -1
    ///         
    /// such that m > S_0 > 0 and 0 <= a < m.  If c = 0, then S_n+1 = aS_n % m,
    /// provides a multiplicative LCDG, 0 < U_n < 1.
    /// 
    /// These assumptions impose some limitations on what S_0 and the constants
    /// can be.  A classic implementation of an LCDG on 32-bit computers is:
    /// 
    ///     a = 16807 = 7^5
    ///     m = 2^31 - 1
    ///     S_0 any seed in [1, 2^31-1]
    /// 
    /// The denomiator of U_n is however 2^31-1, which has a maximum value of 
    /// 2147483647.  Thus, S_n is an integer in the greater than 0 but smaller
    /// than 2147483647.  
    /// 
    /// The instability of this implementation comes from the calculation of
    /// S_n+1 = a * S_n % m.  The computation involves 64-bit results, which does
    /// not necessarily overflow on a 32-bit machine.  Schrage devised a method
    /// of computing a = a % m by bring together q=m/a, r=m%a.  Hence, S_n+1 becomes:
    /// 
    ///     S_n+1 = { a(S_n%m)      if S_n+1 >= 0
    ///             { a(S_n%m)+m    otherwise
    /// 
    /// which for a % m < m/a becomes
    /// 
    ///     S_n+1 = { r(S_n/q) - q(S_n%q)       if S_n+1 >= 0
    ///             { r(S_n/q) - q(S_n%q) + m   otherwise
    /// </remarks>
    public class SchrageRandom {
        private const int a = 16807;             // a=7^5
        private const int b15 = 32768;           // 2^15
        private const int b16 = 65536;           // 2^16
        private const int p = 2147483647;        // 2^31-1

        private int ix;

        /// <summary>
        /// The seed must be in [1, 2^31-2]; a seed of zero stays zero for ever.
        /// </summary>
        public SchrageRandom(int seed) {
            ix = seed;
        }

        public float RandomFloat() {
            // Schrage-style split into 16-bit halves so that seed times 16807 modulo 2^31-1 is
            // computed without 32-bit overflow.
            int hi = ix/b16;
            int lo = (ix-hi*b16)*a;

            int hi15 = lo/b16;
            int lo31 = hi*a + hi15;

            int hi16 = lo31/b15;
            
            // Adds the low parts and the carry, then subtracts p once; the check below adds p back
            // if the result went negative, which keeps ix in [1, p-1].
            ix = ((lo - (hi15*b16)) - p + (lo31 - (hi16*b15))*b16 + hi16);

            if (ix < 0)
                ix += p;

            // The factor is about 1/(2^31-1), so the result lies in (0, 1).
            float r = ix*4.656613e-10f;
            if (r >= 1.0f)
                r = 0.99999994f;

            return r;
        }

        public int RandomInt(int n) {
            RandomFloat();
            // Maps ix into 1..n by dividing by the bucket width p/n; values of ix near p that would give
            // n+1 are held at n, and n of zero or less throws or gives values outside 1..n.
            int r = ix / (p / n) + 1;
            if (r > n)
                r = n;

            return r;
        }
    }
}
