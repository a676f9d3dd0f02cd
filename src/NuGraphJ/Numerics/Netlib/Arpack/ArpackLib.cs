/*
 * Static pass-throughs to Arpack96.Arpack that take whole arrays and pass each one as a reference
 * to its element 0, so every array argument must be non-empty. ido, tol and info are passed by
 * ref, so values the routine writes reach the caller.
 */
namespace i2.Notebook.NuGraphJ.Numerics.Netlib.Arpack {
    public static class ArpackLib {

        public static void Dsaupd(ref int ido, string bmat, int n, string which, int nev,
                                  ref double tol, double[] resid, int ncv, double[] v,
                                  int ldv, int[] iparam, int[] ipntr, double[] workd,
                                  double[] workl, int lworkl, ref int info) {
            Arpack96.Arpack.Dsaupd(ref ido, bmat, n, which, nev, ref tol, ref resid[0], ncv, ref v[0], ldv, ref iparam[0], ref ipntr[0], ref workd[0], ref workl[0], lworkl, ref info);
        }

        public static void Dseupd(bool rvec, string howmny, bool[] select, double[] d, double[] z, int ldz,
                                  double sigma, string bmat, int n, string which, int nev, double tol, double[] resid,
                                  int ncv, double[] v, int ldv, int[] iparam, int[] ipntr, double[] workd, double[] workl,
                                  int lworkl, ref int info) {
            // The routine takes select as integers, so it is copied into a 0/1 array before the
            // call. Afterwards, every nonzero entry is copied back as true.
            int n0 = select.Length;
            int[] select0 = new int[n0];
            for (int i = 0; i < n0; i++) {
                select0[i] = (select[i]) ? 1 : 0;
            }

            Arpack96.Arpack.Dseupd(rvec, howmny, ref select0[0], ref d[0], ref z[0], ldz, sigma, bmat, n, which, nev, tol, ref resid[0], ncv, ref v[0], ldv, ref iparam[0], ref ipntr[0], ref workd[0], ref workl[0], lworkl, ref info);

            for (int i = 0; i < n0; i++) {
                select[i] = !(select0[i] == 0);
            }
        }

        /// <summary>
        /// The seed methods forward unchanged to the generator state held by Arpack96.Arpack.
        /// </summary>
        public static void SetDefaultSeed() {
            Arpack96.Arpack.SetDefaultSeed();
        }

        public static void SetRandomSeed(int i1, int i2, int i3, int i4) {
            Arpack96.Arpack.SetRandomSeed(i1, i2, i3, i4);
        }

        public static void GetRandomSeed(ref int i1, ref int i2, ref int i3, ref int i4) {
            Arpack96.Arpack.GetRandomSeed(ref i1, ref i2, ref i3, ref i4);
        }
    }
}
