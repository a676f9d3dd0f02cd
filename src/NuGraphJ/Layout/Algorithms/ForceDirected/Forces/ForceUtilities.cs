/*
 * Static maths helpers for the force code: integer and real powers, distances and lengths of
 * vectors stored as double arrays, and ways to turn an item's box size into a radius or a gap.
 * Every vector routine takes its length from the first array, so the other array must be at least
 * as long.
 */
using System;

namespace i2.Notebook.NuGraphJ.Layout.Algorithms.ForceDirected.Forces
{
    public static class ForceUtilities
    {
        public static int Square(int n)
        {
            return n * n;
        }

        public static double Square(double x)
        {
            return x * x;
        }

        public static double Cube(double x)
        {
            return x * x * x;
        }

        /// <summary>
        /// Raises x to a non-negative power by squaring and halving y on each call. For example,
        /// Power(2, 5) is 2 times Square(Power(2, 2)), which is 2 times 16, giving 32.
        /// </summary>
        public static int Power(int x, int y)
        {
            if (y == 0)
            {
                return 1;
            }
            if (y == 1)
            {
                return x;
            }

            if (y % 2 == 0)
            {
                return Square(Power(x, y / 2));
            }
            return x * Square(Power(x, y / 2));
        }

        public static double VecDist(double[] v1, double[] v2)
        {
            var size = v1.Length;
            double d, ret = 0;
            for (var i = 0; i < size; i++)
            {
                d = v2[i] - v1[i];
                ret += d * d;
            }
            return Math.Sqrt(ret);
        }

        public static double VecDistSquared(double[] v1, double[] v2)
        {
            var size = v1.Length;
            double d, ret = 0;
            for (var i = 0; i < size; i++)
            {
                d = v2[i] - v1[i];
                ret += d * d;
            }
            return ret;
        }

        public static double VecDot(double[] v1, double[] v2)
        {
            var size = v1.Length;
            double ret = 0;
            for (var i = 0; i < size; i++)
                ret += v1[i] * v2[i];
            return ret;
        }

        public static double VecLen(double[] v)
        {
            var size = v.Length;
            double ret = 0;
            for (var i = 0; i < size; i++)
                ret += v[i] * v[i];
            return Math.Sqrt(ret);
        }

        /// <summary>
        /// Writes the unit vector of v1 into v2 and returns the length it used. The 1e-16 added to
        /// the length keeps a zero vector from dividing by zero, so a zero vector gives a zero
        /// vector.
        /// </summary>
        public static double VecUnit(double[] v1, double[] v2)
        {
            var size = v1.Length;
            double v1sum = 0;
            for (var i = 0; i < size; i++) v1sum += v1[i] * v1[i];
            var length = Math.Sqrt(v1sum) + 1e-16;
            for (var i = 0; i < size; i++) v2[i] = v1[i] / length;
            return length;
        }

        /// <summary>
        /// Gives the distance from the box center to its edge along the ray toward p. Axis i is
        /// reached at a scale of size[i] / |offset[i]|, and the smallest scale hits first. Halving
        /// turns full sizes into half-widths. For size (4, 2) and offset (1, 1) the scale is 2,
        /// giving sqrt(8) / 2, about 1.41.
        /// </summary>
        public static double RectangularRadius(double[] center, double[] size, double[] p)
        {
            double sum = 0;

            var n = center.Length;
            var n1 = new double[n];
            for (var i = 0; i < n; i++)
            {
                n1[i] = p[i] - center[i];
                sum += size[i];
            }

            if (sum == 0) return 0;

            var min = double.MaxValue;
            for (var i = 0; i < n; i++)
                min = Math.Min(min, Math.Abs(size[i] / n1[i]));

            var f2 = 0.0;
            for (var i = 0; i < n; i++)
                f2 = f2 + Square(min * n1[i]);

            return Math.Sqrt(f2) / 2;
        }

        /// <summary>
        /// Works the same way for the ellipsoid whose semi-axes are half of size, with f scaling
        /// the offset onto its surface. For size (4, 2) and offset (1, 0), f is 1 / (2 * 0.25) = 2,
        /// so the radius is 2.
        /// </summary>
        public static double EllipsoidalRadius(double[] center, double[] size, double[] p)
        {
            double sum = 0;

            var n = center.Length;
            var n1 = new double[n];
            for (var i = 0; i < n; i++)
            {
                n1[i] = p[i] - center[i];
                sum += size[i];
            }

            if (sum == 0) return 0;

            double f = 0;
            for (var i = 0; i < n; i++)
                f += Square(n1[i] / size[i]);
            f = 1 / (2 * Math.Sqrt(f));

            double f2 = 0;
            for (var i = 0; i < n; i++)
                f2 += Square(f * n1[i]);

            return Math.Sqrt(f2);
        }

        /// <summary>
        /// Gives the radius of the n-ball with the same volume as the box. The loop builds the unit
        /// n-ball volume two dimensions at a time, giving pi for n = 2 and 4pi/3 for n = 3.
        /// </summary>
        public static double SphericalRadius(double[] size)
        {
            var n = size.Length;
            var i = n % 2 == 0 ? 2 : 3;
            double v = i - 1;
            var a = 2 * Math.PI;
            while (i <= n)
            {
                v *= a / i;
                i += 2;
            }

            double m = 1;
            for (i = 0; i < n; i++)
                m *= size[i];
            var r = Math.Pow(m / v, 1.0 / n);

            return r;
        }

        /// <summary>
        /// Sides within 1% of each other are treated as a square and use the same factor as the
        /// one-argument overload. Otherwise the result mixes logs of the diagonal's sine and cosine
        /// ratios.
        /// </summary>
        public static double HarelKorenRadius(double[] size)
        {
            var a = size[0];
            var b = size[1];
            var r = 0.0;
            if (Math.Abs(a - b) < 0.01 * Math.Max(a, b))
            {
                r = 0.56109985 * Math.Max(a, b);
            }
            else
            {
                var p = Math.Sqrt(a * a + b * b);
                var sinetheta = b / p;
                var costheta = a / p;
                r = (a * Math.Log((1 + sinetheta) / (1 - sinetheta)) + b * Math.Log((1 + costheta) / (1 - costheta))) / (2 * Math.PI);
            }
            return r;
        }

        public static double HarelKorenRadius(double c)
        {
            var r = 0.56109985 * c;
            return r;
        }

        /// <summary>
        /// Gives the Euclidean gap between two axis-aligned boxes. On each axis only the space
        /// between facing edges counts, so overlapping or touching boxes give 0. Centers 0 and 10
        /// with widths 4 and 2 give 9 - 2 = 7.
        /// </summary>
        public static double BoundarySeparation(double[] center1, double[] size1, double[] center2, double[] size2)
        {
            double s = 0;
            var n = center1.Length;
            for (var i = 0; i < n; i++)
            {
                var max1 = center1[i] + size1[i] / 2;
                var min2 = center2[i] - size2[i] / 2;
                if (max1 < min2)
                {
                    s += Square(min2 - max1);
                }
                else
                {
                    var min1 = center1[i] - size1[i] / 2;
                    var max2 = center2[i] + size2[i] / 2;
                    if (min1 > max2) s += Square(min1 - max2);
                }
            }
            return Math.Sqrt(s);
        }
    }
}
