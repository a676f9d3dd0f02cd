/*
 * Stand-in for the BLAS level 1 part of the outside Arpack96 library, which no package registry
 * serves. Each routine takes its vectors by their first element and an increment, as the
 * reference BLAS does: a negative increment walks the vector from its far end, and the routines
 * that take one vector do nothing for an increment that is not positive. Idamax answers with a
 * zero-based index (-1 when there is no element).
 */
using System;
using System.Runtime.InteropServices;

namespace Arpack96
{
	public static class Blas
	{
		public static double Dasum(int n, ref double x, int incx)
		{
			if (n <= 0 || incx <= 0)
				return 0.0;
			Span<double> xs = Vector(ref x, n, incx);
			double sum = 0.0;
			for (int i = 0; i < n; i++)
				sum += Math.Abs(xs[i * incx]);
			return sum;
		}

		public static void Daxpy(int n, double a, ref double x, int incx, ref double y, int incy)
		{
			if (n <= 0 || a == 0.0)
				return;
			Span<double> xs = Vector(ref x, n, incx);
			Span<double> ys = Vector(ref y, n, incy);
			for (int i = 0; i < n; i++)
				ys[Index(i, n, incy)] += a * xs[Index(i, n, incx)];
		}

		public static void Dcopy(int n, ref double x, int incx, ref double y, int incy)
		{
			if (n <= 0)
				return;
			Span<double> xs = Vector(ref x, n, incx);
			Span<double> ys = Vector(ref y, n, incy);
			for (int i = 0; i < n; i++)
				ys[Index(i, n, incy)] = xs[Index(i, n, incx)];
		}

		public static double Ddot(int n, ref double x, int incx, ref double y, int incy)
		{
			if (n <= 0)
				return 0.0;
			Span<double> xs = Vector(ref x, n, incx);
			Span<double> ys = Vector(ref y, n, incy);
			double dot = 0.0;
			for (int i = 0; i < n; i++)
				dot += xs[Index(i, n, incx)] * ys[Index(i, n, incy)];
			return dot;
		}

		// Scaled sum of squares, so that large or tiny elements neither overflow nor underflow.
		public static double Dnrm2(int n, ref double x, int incx)
		{
			if (n <= 0 || incx <= 0)
				return 0.0;
			Span<double> xs = Vector(ref x, n, incx);
			double scale = 0.0;
			double ssq = 1.0;
			for (int i = 0; i < n; i++)
			{
				double absxi = Math.Abs(xs[i * incx]);
				if (absxi == 0.0)
					continue;
				if (scale < absxi)
				{
					ssq = 1.0 + ssq * (scale / absxi) * (scale / absxi);
					scale = absxi;
				}
				else
				{
					ssq += (absxi / scale) * (absxi / scale);
				}
			}
			return scale * Math.Sqrt(ssq);
		}

		public static void Dscal(int n, double a, ref double x, int incx)
		{
			if (n <= 0 || incx <= 0)
				return;
			Span<double> xs = Vector(ref x, n, incx);
			for (int i = 0; i < n; i++)
				xs[i * incx] *= a;
		}

		public static void Dswap(int n, ref double x, int incx, ref double y, int incy)
		{
			if (n <= 0)
				return;
			Span<double> xs = Vector(ref x, n, incx);
			Span<double> ys = Vector(ref y, n, incy);
			for (int i = 0; i < n; i++)
			{
				int ix = Index(i, n, incx);
				int iy = Index(i, n, incy);
				double t = xs[ix];
				xs[ix] = ys[iy];
				ys[iy] = t;
			}
		}

		public static int Idamax(int n, ref double x, int incx)
		{
			if (n <= 0 || incx <= 0)
				return -1;
			Span<double> xs = Vector(ref x, n, incx);
			int index = 0;
			double max = Math.Abs(xs[0]);
			for (int i = 1; i < n; i++)
			{
				if (Math.Abs(xs[i * incx]) > max)
				{
					index = i;
					max = Math.Abs(xs[i * incx]);
				}
			}
			return index;
		}

		// The n elements reached from the first one with the given increment.
		private static Span<double> Vector(ref double x, int n, int inc)
		{
			return MemoryMarshal.CreateSpan(ref x, 1 + (n - 1) * Math.Abs(inc));
		}

		// Position of element i: from the start for a positive increment, from the end otherwise.
		private static int Index(int i, int n, int inc)
		{
			return (inc >= 0) ? i * inc : (n - 1 - i) * -inc;
		}
	}
}
