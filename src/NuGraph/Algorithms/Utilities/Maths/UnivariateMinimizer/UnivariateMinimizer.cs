using System;

namespace i2.Notebook.NuGraph.Algorithms.Utilities.Maths.UnivariateMinimizer
{
	// Minimise a univariate function, method = Brent, Golden Section or
	// Quadratic-Golden search, over \mathbb{R} for continuous univariate
	// functions:
	//
	//   f : \mathbb{R} -> \mathbb{R}
	//
	// Derived classes implement FindMinimum, which records the best position
	// found in x_minimum and its function value in f_minimum.
	//
	public abstract class UnivariateMinimizer
	{
		private double m_x_minimum;
		private double m_f_minimum;

		private readonly double m_tol_abs;
		private readonly double m_tol_rel;

		private readonly int m_max_iterations;
		private int m_iteration_count;
		private int m_evaluation_count;

		private readonly Func<double, /* -> */ double> m_func;

		// Return object state for user
		//
		/// <summary>
		/// Best position found so far
		/// </summary>
		public double x_minimum
		{
			get
			{
				return m_x_minimum;
			}
			protected set
			{
				m_x_minimum = value;
			}
		}

		/// <summary>
		/// Function value at the best position found so far
		/// </summary>
		public double f_minimum
		{
			get
			{
				return m_f_minimum;
			}
			protected set
			{
				m_f_minimum = value;
			}
		}

		/// <summary>
		/// Absolute error tolerance
		/// </summary>
		public double tol_abs
		{
			get
			{
				return m_tol_abs;
			}
		}


		/// <summary>
		/// Relative error tolerance
		/// </summary>
		public double tol_rel
		{
			get
			{
				return m_tol_rel;
			}
		}

		public int max_iterations
		{
			get
			{
				return m_max_iterations;
			}
		}

		public int iteration_count
		{
			get
			{
				return m_iteration_count;
			}
			protected set
			{
				m_iteration_count = value;
			}
		}

		public int evaluation_count
		{
			get
			{
				return m_evaluation_count;
			}
			private set
			{
				m_evaluation_count = value;
			}
		}

		public Func<double, /* -> */ double> func
		{
			get
			{
				return m_func;
			}
		}

		abstract public bool FindMinimum();


		public
			UnivariateMinimizer(Func<double, /* -> */ double> func,
				double x_minimum,
				double tol_abs,
				double tol_rel,
				int max_iterations)
		{
			m_func = func;

			m_tol_abs = tol_abs;
			m_tol_rel = tol_rel;

			m_max_iterations = max_iterations;
			m_iteration_count = 0;
			m_evaluation_count = 0;

			this.x_minimum = x_minimum;
			// The starting point is evaluated immediately, so evaluation_count is at least 1 once
			// construction finishes.
			f_minimum = CountedFunctionEvaluation(x_minimum);
		}

		protected double
			CountedFunctionEvaluation(double x)
		{
			m_evaluation_count++;
			return m_func(x);
		}

	} // END ABSTRACT CLASS: UnivariateMinimizer





	// Class exports common state variables from the routines we call:
	//
	//   x_lower     -- Lower bound of range
	//   x_upper     -- Upper bound of range
	//
	//   f_lower     -- Value at lower end of range
	//   f_upper     -- Value at upper end of range
	//
	public abstract class UnivariateBracketedMinimizer : UnivariateMinimizer
	{
		// Current bracketing interval and the function values at its ends.
		//
		private double m_x_lower;
		private double m_x_upper;

		private double m_f_lower;
		private double m_f_upper;

		public double x_lower
		{
			get
			{
				return m_x_lower;
			}
			protected set
			{
				m_x_lower = value;
			}
		}

		public double x_upper
		{
			get
			{
				return m_x_upper;
			}
			protected set
			{
				m_x_upper = value;
			}
		}


		public double f_lower
		{
			get
			{
				return m_f_lower;
			}
			protected set
			{
				m_f_lower = value;
			}
		}


		public double f_upper
		{
			get
			{
				return m_f_upper;
			}
			protected set
			{
				m_f_upper = value;
			}
		}



		// Provide an interface for clients to override, allowing for homogeneous
		// usage of all univariate minimizers.
		//
		protected abstract bool Iterate();


		public
			UnivariateBracketedMinimizer(Func<double, /* -> */ double> func,
				double x_minimum,
				double x_lower,
				double x_upper,
				double tol_abs,
				double tol_rel,
				int max_iterations)
			: base(func, x_minimum, tol_abs, tol_rel, max_iterations)
		{
			// Both checks run only after the base constructor has already evaluated the function
			// at x_minimum.
			if (x_lower > x_upper)
			{
				throw new ArgumentOutOfRangeException("invalid interval (lower > upper)");
			}

			// The initial guess must lie strictly inside the interval.
			if (x_minimum >= x_upper || x_minimum <= x_lower)
			{
				throw new
					ArgumentOutOfRangeException("x_minimum must lie inside interval (lower < x < upper)");
			}

			// Provide bounds and find results over this range.
			//
			this.x_lower = x_lower;
			this.x_upper = x_upper;

			f_lower = CountedFunctionEvaluation(x_lower);
			f_upper = CountedFunctionEvaluation(x_upper);

			// The interval must bracket a minimum: the initial guess must be lower than both ends.
			//
			if (f_minimum >= f_lower || f_minimum >= f_upper)
			{
				throw new ArgumentOutOfRangeException("endpoints do not enclose a minimum");
			}
		} // END PUBLIC CONSTRUCTOR


		// Derived virtual procedures are common to all minimisers, so we return
		// a boolean for abstraction at the use site.
		//
		public override bool FindMinimum()
		{
			// Set once the interval has shrunk below the tolerance.
			//
			bool converged = false;
			iteration_count = 0;

			while (!converged && iteration_count < max_iterations)
			{
				iteration_count += 1;
				Iterate();

				if (x_lower > x_upper)
				{
					throw new ArgumentOutOfRangeException("lower bound larger than upper bound");
				}

				// The relative tolerance is scaled by the smaller bound magnitude
				// when the interval does not contain zero.
				double min_abs_bound = 0;

				if ((x_lower > 0 && x_upper > 0)
					|| (x_lower < 0 && x_upper < 0))
				{
					min_abs_bound = Math.Min(Math.Abs(x_lower), Math.Abs(x_upper));
				}

				double denominator = tol_abs + (tol_rel * min_abs_bound);

				// Converged once the interval is narrower than the tolerance.
				//
				converged = Math.Abs(x_upper - x_lower) < denominator;

			} // WHILE ( !convergence )

			// False means max_iterations were used up before the interval met the tolerance;
			// x_minimum still holds the best point found.
			return converged;

		} // END FUNCTION: FindMinimum

	} // END ABSTRACT CLASS: UnivariateBracketedMinimizer






	// Brent's method: combines golden section steps with parabolic interpolation
	// through the three best points found so far. Derivatives are not required.
	//
	public sealed class BrentMinimizer : UnivariateBracketedMinimizer
	{
		// (3 - sqrt( 5 ) ) / 2
		//
		private const double GOLDEN_RATIO = 0.381966;

		// Square root of the machine epsilon.
		//
		private const double SQRT_DBL_EPSILON = 0.000000014901161193847656;

		// The last step and the step before it.
		//
		private double m_d;
		private double m_e;

		// Previous value of w.
		//
		private double m_v;

		// Second-best point found so far.
		//
		private double m_w;

		// Function values
		//
		private double m_f_v;
		private double m_f_w;

		private double d
		{
			get
			{
				return m_d;
			}
			set
			{
				m_d = value;
			}
		}

		private double e
		{
			get
			{
				return m_e;
			}
			set
			{
				m_e = value;
			}
		}

		private double v
		{
			get
			{
				return m_v;
			}
			set
			{
				m_v = value;
			}
		}

		private double w
		{
			get
			{
				return m_w;
			}
			set
			{
				m_w = value;
			}
		}

		private double f_v
		{
			get
			{
				return m_f_v;
			}
			set
			{
				m_f_v = value;
			}
		}

		private double f_w
		{
			get
			{
				return m_f_w;
			}
			set
			{
				m_f_w = value;
			}
		}


		// BrentMinimiser API:
		//
		//   bool FindMinimum()
		//
		public BrentMinimizer(Func<double, /* -> */ double> func,
			double x_minimum,
			double x_lower,
			double x_upper,
			double tol_abs,
			double tol_rel,
			int max_iterations)
			: base(func, x_minimum, x_lower, x_upper, tol_abs, tol_rel, max_iterations)
		{
			// The first interior point sits at the golden fraction of the interval; both v and w
			// start there.
			m_v = x_lower + GOLDEN_RATIO * (x_upper - x_lower);
			m_f_v = CountedFunctionEvaluation(m_v);

			// Second point equals v
			//
			m_w = m_v;
			m_f_w = m_f_v;

			m_d = 0.0;
			m_e = 0.0;
		} // END PUBLIC CONSTRUCTOR


		// Take a single step towards the minimum, keeping the invariant
		//
		//       x_lower <= x_minimum <= x_upper
		//
		protected override bool Iterate()
		{
			bool continueLoop = true;

			double a = x_lower;
			double b = x_upper;

			double x = x_minimum;
			double u, f_u;
			double f_x = f_minimum;

			double f_xa = (x - a);
			double f_bx = (b - x);

			// Tolerance relative to the current minimum
			//
			double tol = SQRT_DBL_EPSILON * Math.Abs(x);
			double p = 0, q = 0, r = 0;
			double midpoint = 0.5 * (a + b);

			// Fit a parabola through x, w and v if the step before last was large enough.
			//
			if (Math.Abs(e) > tol)
			{
				r = (x - w) * (f_x - f_v);
				q = (x - v) * (f_x - f_w);
				p = (x - v) * q - (x - w) * r;
				q = 2 * (q - r);

				if (q > 0)
				{
					p = -p;
				}
				else
				{
					q = -q;
				}

				r = e;
				e = d;
			}


			// Accept the parabolic step if it is less than half the step before last
			// and stays inside the interval.
			//
			if (Math.Abs(p) < Math.Abs(0.5 * q * r)
				&& (p < (q * f_xa)
					&& (p < (q * f_bx))))
			{
				double tol2 = 2 * tol;
				d = p / q;
				u = x + d;

				// Do not evaluate too close to either end of the interval.
				//
				if (u - a < tol2 || b - u < tol2)
				{
					d = x < midpoint ? tol : -tol;
				} // IF
			} // IF: Try Brent
			else
			{
				// Otherwise take a golden section step into the larger sub-interval.
				//
				e = x < midpoint ? (b - x) : -(x - a);
				d = GOLDEN_RATIO * e;
			} // ELSE

			// Evaluate new trial point, at least tol away from x.
			//
			if (Math.Abs(d) >= tol)
			{
				u = x + d;
			}
			else
			{
				// The trial point is moved at least tol away from x so the new evaluation differs
				// from the current one.
				u = x + (d > 0 ? tol : -tol);
			} // ELSE

			f_u = CountedFunctionEvaluation(u);

			// See where to go next and subsequent set.
			//
			if (f_u <= f_x)
			{
				// Provide a new range for the function, divided at x for the next iteration.
				//
				if (u < x)
				{
					// The point u improved on x, so x becomes the bound on the far side of u. The
					// current minimum is always kept strictly inside the interval.
					x_upper = x;
					f_upper = f_x;
				}
				else
				{
					x_lower = x;
					f_lower = f_x;
				}

				// Update new values
				//
				m_v = m_w;
				m_f_v = m_f_w;

				m_w = x;
				m_f_w = f_x;

				// Update the minimum object state variable exposed through the higher-visibility API
				// so the user's calling method can see a new last minimum.
				//
				x_minimum = u;
				f_minimum = f_u;
			} // IF NEW MIN
			else
			{
				if (u < x)
				{
					x_lower = u;
					f_lower = f_u;
				}
				else
				{
					x_upper = u;
					f_upper = f_u;
				}

				// Update the second and third best points
				//
				if (f_u <= m_f_w || m_w == x)
				{
					m_v = m_w;
					m_f_v = m_f_w;

					m_w = u;
					m_f_w = f_u;
				}
				else if (f_u <= m_f_v || m_v == x || m_v == m_w)
				{
					m_v = u;
					m_f_v = f_u;

				} //if

			} // ELSE

			return continueLoop;

		} // END FUNCTION: Iterate

	} // END SEALED CLASS: BrentMinimizer






	// Plain golden section search.
	//
	public sealed class GoldenSectionMinimizer : UnivariateBracketedMinimizer
	{
		private const double GOLDEN_RATIO =
			0.381966;

		// Pass client's search values forward to base
		//
		public GoldenSectionMinimizer(Func<double, /* -> */ double> func,
			double x_minimum,
			double x_lower,
			double x_upper,
			double tol_abs,
			double tol_rel,
			int max_iterations)
			: base(func, x_minimum, x_lower, x_upper, tol_abs, tol_rel, max_iterations)
		{ }


		// Take one golden section step from the current minimum into the larger
		// of the two sub-intervals either side of it. Returns false when the new
		// point neither improves the minimum nor narrows the interval.
		//
		protected override bool Iterate()
		{
			bool continueLoop = true;

			double curr_min = x_minimum, curr_left = x_lower,
				curr_right = x_upper, curr_fmin = f_minimum;

			double curr_diff_left = (curr_min - curr_left);
			double curr_diff_right = (curr_right - curr_min);

			// Step into the larger sub-interval
			//
			double step = (curr_diff_right > curr_diff_left) ?
				(curr_diff_right) : -(curr_diff_left)
			;

			// Trial point
			//
			double new_min = curr_min + (GOLDEN_RATIO * step);
			double new_fmin = CountedFunctionEvaluation(new_min);

			if (new_fmin < curr_fmin)
			{
				// The trial point is the new minimum.
				//
				x_minimum = new_min;
				f_minimum = new_fmin;

				return continueLoop;
			}

			if (new_min < curr_min && new_fmin > curr_fmin)
			{
				// The trial point is worse and lies to the left, so it becomes
				// the new lower bound.
				//
				x_lower = new_min;
				f_lower = new_fmin;

				return continueLoop;

			}

			if (new_min > curr_min && new_fmin > curr_fmin)
			{
				// The trial point is worse and lies to the right, so it becomes
				// the new upper bound.
				//
				x_upper = new_min;
				f_upper = new_fmin;

				return continueLoop;
			}

			// A trial point with a value equal to the current minimum changes nothing and returns
			// false. FindMinimum ignores this result and keeps looping until max_iterations.
			return !continueLoop;

		} // END FUNCIION: Iterate

	} // END SEALED CLASS:






	// Quadratic-golden search: a safeguarded parabolic fit through the current
	// minimum and the two closest points found so far, falling back to golden
	// section steps when the parabolic step is unsuitable.
	//
	// The side conditions follow:
	//
	//   x_lower <= x_minimum <= x_upper
	//
	public sealed class QuadGoldenMinimizer : UnivariateBracketedMinimizer
	{
		// (3 - sqrt( 5 ) ) / 2 and (1 + sqrt( 5 ) ) / 2
		//
		private const double GOLDEN_MEAN = 0.3819660112501052;
		private const double GOLDEN_RATIO = 1.618033988749895;

		// Machine epsilon for doubles
		//
		private const double DBL_EPSILON = 2.220446049250313e-16;

		private const double REL_ERR_VALUE = 0.000001;
		private const double ABS_ERR_VALUE = 0.0000000001;

		// The last step taken.
		//
		private double m_step_size;

		// The stored step, and its predecessor.
		//
		private double m_stored_step;
		private double m_prev_stored_step;

		// The second closest point to the minimum and its function value.
		//
		private double m_x_prev_small;
		private double m_f_prev_small;

		// The closest point to the minimum and its function value.
		//
		private double m_x_small;
		private double m_f_small;

		/// <summary>
		/// Construct a quadratic-golden minimiser over the interval [x_lower, x_upper]
		/// starting from x_minimum.
		/// </summary>
		public QuadGoldenMinimizer(Func<double, /* -> */ double> func,
			double x_minimum,
			double x_lower,
			double x_upper,
			double tol_abs,
			double tol_rel,
			int max_iterations)
			: base(func, x_minimum, x_lower, x_upper, tol_abs, tol_rel, max_iterations)
		{
			m_x_prev_small =
			m_x_small =
				x_minimum;

			m_f_prev_small =
			m_f_small =
				f_minimum;

			m_step_size = 0;
			m_stored_step = 0;
			m_prev_stored_step = 0;
		}


		/// <summary>
		/// Take one step of the quadratic-golden search.
		/// </summary>
		protected override bool Iterate()
		{
			bool continueLoop = true;

			double curr_min = x_minimum,
				curr_fmin = f_minimum;

			double curr_left = x_lower;
			double curr_right = x_upper;

			double curr_closest_x = m_x_small;
			double curr_closest_fmin = m_f_small;

			double prev_closest_x = m_x_prev_small;
			double prev_closest_fmin = m_f_prev_small;

			double stored_step = m_stored_step;
			double prev_stored_step = m_prev_stored_step;
			double step_size = m_step_size;

			// Default parabolic step is the previous stored step.
			//
			double quad_step = prev_stored_step;

			double midpoint = 0.5 * (curr_left + curr_right);

			// This tolerance ignores the user's tol_abs and tol_rel and uses fixed constants, for
			// example 1e-6 * |x| + 1e-10.
			double tol_rel_base =
				REL_ERR_VALUE * Math.Abs(curr_min) + ABS_ERR_VALUE;

			// Fit a parabola through the current minimum and the two closest points.
			//
			if (Math.Abs(stored_step) - tol_rel_base > -2 * DBL_EPSILON)
			{
				double c3 = (curr_min - curr_closest_x) * (curr_fmin - prev_closest_fmin);
				double c2 = (curr_min - prev_closest_x) * (curr_fmin - curr_closest_fmin);
				double c1 = (curr_min - prev_closest_x) * c2 - (curr_min - curr_closest_x) * c3;

				c2 = 2 * (c2 - c3);

				// A near-zero denominator means the three points are almost collinear, so the
				// stored step is used instead of dividing.
				if (Math.Abs(c2) > DBL_EPSILON)
				{
					if (c2 > 0)
					{
						c1 = -c1;
					}

					c2 = Math.Abs(c2);
					quad_step = c1 / c2;
				}
				else
				{
					quad_step = stored_step;
				} // END ELSE, IF

				prev_stored_step = stored_step;
				stored_step = step_size;

			} // END IF

			double trial_x = curr_min + quad_step;

			if (Math.Abs(quad_step) < Math.Abs(0.5 * prev_stored_step)
				&& trial_x > curr_left
				&& trial_x < curr_right
			)
			{
				// Take the parabolic step, unless it lands too close to either
				// end of the interval.
				//
				step_size = quad_step;

				if (trial_x - curr_left < 2 * tol_rel_base || curr_right - trial_x < 2 * tol_rel_base)
				{
					step_size = (midpoint >= curr_min ? 1 : -1) * Math.Abs(tol_rel_base);
				}
			}
			else if ((curr_closest_x != prev_closest_x && curr_closest_x < curr_min && prev_closest_x < curr_min)
					||
				 (curr_closest_x != prev_closest_x && curr_closest_x > curr_min && prev_closest_x > curr_min))
			{
				// Both closest points lie on the same side of the minimum.
				//
				double closest_side, far_side;

				if (curr_closest_x < curr_min)
				{
					closest_side = curr_left - curr_min;
					far_side = curr_right - curr_min;
				}
				else
				{
					closest_side = curr_right - curr_min;
					far_side = curr_left - curr_min;
				}

				if (Math.Abs(far_side) <= tol_rel_base)
				{
					double swap = closest_side;
					closest_side = far_side;
					far_side = swap;
				}

				double set_step = far_side;

				double scale;

				// When both remembered points lie on one side, the step goes toward the unexplored
				// side, scaled by how the two sides compare.
				if (Math.Abs(closest_side) < Math.Abs(far_side))
				{
					scale = 0.5 * Math.Sqrt(-closest_side / far_side);
				}
				else
				{
					scale = 0.454545454545454545454545454545 * (0.10 - (far_side / closest_side));
				}

				stored_step = set_step;
				step_size = scale * set_step;
			}
			else
			{
				// Golden section step into the larger sub-interval.
				//
				double set_step;

				if (curr_min < midpoint)
				{
					set_step = curr_right - curr_min;
				}
				else
				{
					set_step = curr_left - curr_min;
				}

				stored_step = set_step;
				step_size = GOLDEN_MEAN * set_step;
			}

			double newmin_step;

			if (Math.Abs(step_size) > tol_rel_base)
			{
				newmin_step = curr_min + step_size;
			}
			else
			{
				// Steps no larger than the tolerance are widened to exactly tol_rel_base in the
				// same direction, so a new point is always evaluated.
				newmin_step = curr_min + ((step_size >= 0) ? 1 : -1) * Math.Abs(tol_rel_base);
			}

			double newmin_fmin = CountedFunctionEvaluation(newmin_step);

			if (newmin_fmin <= curr_fmin)
			{
				// The trial point is the new minimum.
				//
				if (newmin_step < curr_min)
				{
					x_upper = curr_min;
					f_upper = curr_fmin;
				}
				else
				{
					x_lower = curr_min;
					f_lower = curr_fmin;
				}

				m_x_prev_small = curr_closest_x;
				m_f_prev_small = curr_closest_fmin;

				m_x_small = curr_min;
				m_f_small = curr_fmin;

				x_minimum = newmin_step;
				f_minimum = newmin_fmin;
			}
			else
			{
				// The trial point becomes a new bound.
				//
				if (newmin_step < curr_min)
				{
					x_lower = newmin_step;
					f_lower = newmin_fmin;
				}
				else
				{
					x_upper = newmin_step;
					f_upper = newmin_fmin;
				}

				if (newmin_fmin <= curr_closest_fmin || Math.Abs(curr_closest_x - curr_min) < 2 * DBL_EPSILON)
				{
					m_x_prev_small = curr_closest_x;
					m_f_prev_small = curr_closest_fmin;

					m_x_small = newmin_step;
					m_f_small = newmin_fmin;
				}
				else if (newmin_fmin <= prev_closest_fmin
						 || Math.Abs(prev_closest_x - curr_min) < 2 * DBL_EPSILON
						 || Math.Abs(prev_closest_x - curr_closest_x) < 2 * DBL_EPSILON)
				{
					m_x_prev_small = newmin_step;
					m_f_prev_small = newmin_fmin;
				}
			}

			m_stored_step = stored_step;
			m_prev_stored_step = prev_stored_step;

			m_step_size = step_size;

			return continueLoop;

		} // END FUNCTION: Iterate

	} // END SEALED CLASS: QuadGoldenMinimizer

} // END NAMESPACE:i2.Notebook.NuGraph.Algorithms.Utilities.Maths.UnivariateMinimizer
