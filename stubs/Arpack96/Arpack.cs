/*
 * Stand-in for the outside Arpack96 library (a .NET wrapper of ARPACK 96), which no package
 * registry serves. It keeps the calls that NuGraph and NuGraphJ make, in both their forms, and
 * ARPACK's reverse-communication protocol for the symmetric standard problem (bmat "I", mode 1):
 * ido, ipntr into workd, iparam, info, and which = LA, SA, LM, SM or BE. It does not run the
 * implicitly restarted Lanczos method: Dsaupd asks the caller for A times each unit vector, builds
 * the dense n x n matrix and hands its eigen-decomposition to MathNet.Numerics. That needs
 * n * n doubles and O(n^3) time, so it suits small and medium problems only. Within a repeated
 * eigenvalue the vector handed back follows the starting vector, as a Krylov method's does. resid
 * is left holding the starting vector.
 */
using System;
using System.Runtime.InteropServices;
using MathNet.Numerics;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Factorization;

namespace Arpack96
{
	public static class Arpack
	{
		// What ARPACK keeps in SAVE variables between reverse-communication calls, one copy per
		// thread: the matrix gathered so far (column-major) and the next column to ask for.
		[ThreadStatic]
		private static double[] tMatrix;
		[ThreadStatic]
		private static int tColumn;

		// Seed of the random starting vector, as LAPACK's dlarnv keeps it: four 12-bit parts of a
		// 48-bit number, advanced by the multiplier of dlaruv.
		[ThreadStatic]
		private static int[] tSeed;

		private const ulong SeedMultiplier = 33952834046453UL;
		private const ulong SeedMask = (1UL << 48) - 1;

		public static void SetDefaultSeed()
		{
			SetRandomSeed(1, 3, 5, 7);
		}

		public static void SetRandomSeed(int i1, int i2, int i3, int i4)
		{
			tSeed = new int[] { i1, i2, i3, i4 };
		}

		public static void GetRandomSeed(ref int i1, ref int i2, ref int i3, ref int i4)
		{
			if (tSeed == null)
				SetDefaultSeed();
			i1 = tSeed[0];
			i2 = tSeed[1];
			i3 = tSeed[2];
			i4 = tSeed[3];
		}

		// NuGraph's form: whole arrays, v is [ncv, n], so each row is one of ARPACK's columns.
		public static void Dsaupd(ref int ido, string bmat, int n, string which, int nev,
			ref double tol, double[] resid, int ncv, double[,] v, int[] iparam, int[] ipntr,
			double[] workd, double[] workl, int lworkl, ref int info)
		{
			Saupd(ref ido, bmat, n, which, nev, ref tol, resid, ncv, Whole(v), v.GetLength(1),
				iparam, ipntr, workd, workl, lworkl, ref info);
		}

		// NuGraphJ's form: each array passed by its first element, with leading dimension ldv.
		public static void Dsaupd(ref int ido, string bmat, int n, string which, int nev,
			ref double tol, ref double resid, int ncv, ref double v, int ldv, ref int iparam,
			ref int ipntr, ref double workd, ref double workl, int lworkl, ref int info)
		{
			Saupd(ref ido, bmat, n, which, nev, ref tol, From(ref resid, n), ncv,
				From(ref v, ldv * ncv), ldv, From(ref iparam, 11), From(ref ipntr, 11),
				From(ref workd, 3 * n), From(ref workl, lworkl), lworkl, ref info);
		}

		public static void Dseupd(bool rvec, string howmny, int[] select, double[] d, double[,] z,
			double sigma, string bmat, int n, string which, int nev, double tol, double[] resid,
			int ncv, double[,] v, int[] iparam, int[] ipntr, double[] workd, double[] workl,
			int lworkl, ref int info)
		{
			Seupd(rvec, howmny, d, Whole(z), z.GetLength(1), bmat, n, which, nev, ncv, Whole(v),
				v.GetLength(1), iparam, ipntr, workl, lworkl, ref info);
		}

		public static void Dseupd(bool rvec, string howmny, ref int select, ref double d,
			ref double z, int ldz, double sigma, string bmat, int n, string which, int nev,
			double tol, ref double resid, int ncv, ref double v, int ldv, ref int iparam,
			ref int ipntr, ref double workd, ref double workl, int lworkl, ref int info)
		{
			Seupd(rvec, howmny, From(ref d, nev), From(ref z, ldz * nev), ldz, bmat, n, which, nev,
				ncv, From(ref v, ldv * ncv), ldv, From(ref iparam, 11), From(ref ipntr, 11),
				From(ref workl, lworkl), lworkl, ref info);
		}

		private static void Saupd(ref int ido, string bmat, int n, string which, int nev,
			ref double tol, Span<double> resid, int ncv, Span<double> v, int ldv, Span<int> iparam,
			Span<int> ipntr, Span<double> workd, Span<double> workl, int lworkl, ref int info)
		{
			if (ido == 0)
			{
				int ierr = CheckArguments(bmat, n, which, nev, ncv, lworkl);
				if (ierr == 0 && iparam[2] <= 0)
					ierr = -4;
				// Only mode 1 (A x = lambda x) is served; ARPACK's modes 2 to 5 get -10 here.
				if (ierr == 0 && iparam[6] != 1)
					ierr = -10;
				if (ierr == 0 && bmat == "G")
					ierr = -11;
				if (ierr != 0)
				{
					info = ierr;
					ido = 99;
					return;
				}

				if (tol <= 0.0)
					tol = Precision.DoublePrecision;
				if (info == 0)
					RandomVector(resid.Slice(0, n));

				tMatrix = new double[n * n];
				tColumn = 0;
				ipntr[0] = 0;
				ipntr[1] = n;
				ipntr[2] = 2 * n;
				AskForColumn(workd, n, 0);
				ido = -1;
				return;
			}

			// ido was -1 or 1: the caller has put A times the unit vector at ipntr[1].
			workd.Slice(ipntr[1], n).CopyTo(new Span<double>(tMatrix, tColumn * n, n));
			tColumn++;
			if (tColumn < n)
			{
				AskForColumn(workd, n, tColumn);
				ido = 1;
				return;
			}

			double[] a = tMatrix;
			tMatrix = null;
			Matrix<double> matrix = Matrix<double>.Build.Dense(n, n, (i, j) => 0.5 * (a[j * n + i] + a[i * n + j]));
			Evd<double> evd = matrix.Evd(Symmetricity.Symmetric);
			double[] values = new double[n];
			for (int i = 0; i < n; i++)
				values[i] = evd.EigenValues[i].Real;
			double[] vectors = evd.EigenVectors.ToColumnMajorArray();

			// The first ncv eigenpairs in the order that which prefers fill V; the nev wanted ones
			// come first, in ascending order, as Dseupd hands them back.
			int[] order = WantedOrder(values, which);
			FollowStartVector(values, vectors, order, resid.Slice(0, n));
			Array.Sort(order, 0, nev, new ValueComparer(values));
			int ritz = 2 * ncv;
			for (int k = 0; k < ncv; k++)
			{
				workl[ritz + k] = values[order[k]];
				new Span<double>(vectors, order[k] * n, n).CopyTo(v.Slice(k * ldv, n));
			}

			ipntr[3] = 3 * ncv;
			ipntr[4] = 0;
			ipntr[5] = ritz;
			iparam[2] = 1;
			iparam[4] = nev;
			iparam[8] = n;
			info = 0;
			ido = 99;
		}

		private static void Seupd(bool rvec, string howmny, Span<double> d, Span<double> z, int ldz,
			string bmat, int n, string which, int nev, int ncv, Span<double> v, int ldv,
			Span<int> iparam, Span<int> ipntr, Span<double> workl, int lworkl, ref int info)
		{
			int ierr = CheckArguments(bmat, n, which, nev, ncv, lworkl);
			if (ierr == 0 && iparam[4] <= 0)
				ierr = -14;
			if (ierr == 0 && rvec && howmny != "A" && howmny != "S")
				ierr = -15;
			if (ierr == 0 && rvec && howmny == "S")
				ierr = -16;
			if (ierr != 0)
			{
				info = ierr;
				return;
			}

			int nconv = iparam[4];
			for (int k = 0; k < nconv; k++)
			{
				d[k] = workl[ipntr[5] + k];
				if (rvec)
					v.Slice(k * ldv, n).CopyTo(z.Slice(k * ldz, n));
			}
			info = 0;
		}

		// ARPACK's info codes for the arguments both routines check.
		private static int CheckArguments(string bmat, int n, string which, int nev, int ncv, int lworkl)
		{
			if (n <= 0)
				return -1;
			if (nev <= 0)
				return -2;
			if (ncv <= nev || ncv > n)
				return -3;
			if (which != "LA" && which != "SA" && which != "LM" && which != "SM" && which != "BE")
				return -5;
			if (bmat != "I" && bmat != "G")
				return -6;
			if (lworkl < ncv * ncv + 8 * ncv)
				return -7;
			return 0;
		}

		// Within a repeated eigenvalue a Krylov method started from resid finds the part of resid
		// in that eigenspace, so the answer depends on the start; the dense decomposition does not.
		// So each such eigenspace is given a basis whose most wanted vector is that part: a
		// Householder reflection of the eigenspace's columns maps the first of them onto it.
		private static void FollowStartVector(double[] values, double[] vectors, int[] order, Span<double> start)
		{
			int n = values.Length;
			double scale = 0.0;
			for (int i = 0; i < n; i++)
				scale = Math.Max(scale, Math.Abs(values[i]));
			double tolerance = 1e-10 * scale;

			bool[] done = new bool[n];
			var group = new System.Collections.Generic.List<int>();
			for (int a = 0; a < n; a++)
			{
				if (done[order[a]])
					continue;
				group.Clear();
				for (int b = a; b < n; b++)
				{
					if (!done[order[b]] && Math.Abs(values[order[b]] - values[order[a]]) <= tolerance)
					{
						group.Add(order[b]);
						done[order[b]] = true;
					}
				}
				if (group.Count < 2)
					continue;

				int k = group.Count;
				double[] w = new double[k];
				double norm = 0.0;
				for (int c = 0; c < k; c++)
				{
					for (int i = 0; i < n; i++)
						w[c] += vectors[group[c] * n + i] * start[i];
					norm += w[c] * w[c];
				}
				norm = Math.Sqrt(norm);
				if (norm == 0.0)
					continue;

				// w = e1 - (the start's coordinates in the eigenspace, normalised).
				double ww = 0.0;
				for (int c = 0; c < k; c++)
				{
					w[c] = ((c == 0) ? 1.0 : 0.0) - w[c] / norm;
					ww += w[c] * w[c];
				}
				if (ww == 0.0)
					continue;

				double[] qw = new double[n];
				for (int c = 0; c < k; c++)
					for (int i = 0; i < n; i++)
						qw[i] += vectors[group[c] * n + i] * w[c];
				for (int c = 0; c < k; c++)
				{
					double f = 2.0 * w[c] / ww;
					for (int i = 0; i < n; i++)
						vectors[group[c] * n + i] -= f * qw[i];
				}
			}
		}

		// Indices of the eigenvalues, most wanted first. BE alternates the two ends, starting at
		// the high one, so that an odd nev takes one more from the high end, as in ARPACK.
		private static int[] WantedOrder(double[] values, string which)
		{
			int n = values.Length;
			int[] ascending = new int[n];
			for (int i = 0; i < n; i++)
				ascending[i] = i;
			Array.Sort(ascending, new ValueComparer(values));

			int[] order = new int[n];
			if (which == "SA")
				return ascending;
			if (which == "LA")
			{
				for (int i = 0; i < n; i++)
					order[i] = ascending[n - 1 - i];
				return order;
			}
			if (which == "BE")
			{
				int low = 0, high = n - 1;
				for (int i = 0; i < n; i++)
					order[i] = (i % 2 == 0) ? ascending[high--] : ascending[low++];
				return order;
			}

			Array.Copy(ascending, order, n);
			double[] magnitudes = new double[n];
			for (int i = 0; i < n; i++)
				magnitudes[i] = (which == "LM") ? -Math.Abs(values[i]) : Math.Abs(values[i]);
			Array.Sort(order, new ValueComparer(magnitudes));
			return order;
		}

		private sealed class ValueComparer : System.Collections.Generic.IComparer<int>
		{
			private readonly double[] mValues;

			public ValueComparer(double[] values)
			{
				mValues = values;
			}

			public int Compare(int x, int y)
			{
				int c = mValues[x].CompareTo(mValues[y]);
				return (c != 0) ? c : x.CompareTo(y);
			}
		}

		private static void AskForColumn(Span<double> workd, int n, int column)
		{
			workd.Slice(0, n).Clear();
			workd[column] = 1.0;
		}

		// Uniform on (-1, 1), as dlarnv with idist = 2.
		private static void RandomVector(Span<double> x)
		{
			if (tSeed == null)
				SetDefaultSeed();
			ulong seed = 0;
			for (int i = 0; i < 4; i++)
				seed = (seed << 12) | (ulong)(tSeed[i] & 4095);

			for (int i = 0; i < x.Length; i++)
			{
				seed = unchecked(seed * SeedMultiplier) & SeedMask;
				x[i] = 2.0 * ((double)seed / (SeedMask + 1.0)) - 1.0;
			}

			for (int i = 3; i >= 0; i--)
			{
				tSeed[i] = (int)(seed & 4095);
				seed >>= 12;
			}
		}

		private static Span<double> Whole(double[,] a)
		{
			return MemoryMarshal.CreateSpan(ref a[0, 0], a.Length);
		}

		private static Span<double> From(ref double first, int length)
		{
			return MemoryMarshal.CreateSpan(ref first, Math.Max(length, 0));
		}

		private static Span<int> From(ref int first, int length)
		{
			return MemoryMarshal.CreateSpan(ref first, Math.Max(length, 0));
		}
	}
}
