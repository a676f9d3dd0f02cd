using System;
using Arpack96;

namespace i2.Notebook.NuGraph.Algorithms.Utilities.Arpack
{
	public class Dsaupd
	{
		// ========================================================================
		// NESTED TYPES
		// ========================================================================

		/// <summary>
		/// Exception raised from Dsaupd and Dseupd whenever they return
		/// negative INFO codes, indicating that ARPACK has terminated due
		/// to an error.
		/// </summary>
		[Serializable]
			public class DsaupdException : Exception
		{
			private string mProcName;
			private int mInfoCode;

			public DsaupdException(string procName, int infoCode)
				: base(procName)
			{
				mProcName = procName;
				mInfoCode = infoCode;
			}

			// These are stub constructors required for .NET/C#
			//
			public DsaupdException()
			{
			}

			public DsaupdException(string name)
				: base(name)
			{
			}

			public DsaupdException(string name, Exception ex)
				: base(name, ex)
			{
			}

			protected
				DsaupdException(System.Runtime.Serialization.SerializationInfo info,
					System.Runtime.Serialization.StreamingContext ctx)
				: base(info, ctx)
			{
			}

			public override string Message
			{
				get
				{
					return String.Format("Arpack::{0} returned info = {1}",
						mProcName, mInfoCode);
				}
			}
		}


		// ========================================================================
		// MEMBERS
		// ========================================================================

		// Operator A for Arpack
		//
		OperatorA m_opa;

		// The workspace arrays hold copies of vectors arising from Arpack's
		// reverse-communication interface.
		//
		double[] mOperandX;
		double[] mOperandY;

		// The following variables parameterise the sizes of arrays used in
		// the workspace. Along with the arrays, they must be allocated once
		// when this object is created, and their values must remain constant
		// throught the object's lifetime.
		//
		int m_max_n;
		int m_max_nev;
		int m_max_ncv;

		// The following variables are present at the interface with the Fortran
		// code. Their purposes are described in detail in the ARPACK documentation.
		//
		/// <summary>
		/// Reverse communication parameter.
		/// 
		///   Upon reverse-communication return, it appears within the workd array 
		///   and is also accessible through Ipntr[0] and Ipntr[1].
		/// </summary>
		int m_ido;

		/// <summary>
		/// Input: On entry,
		/// 
		///   INFO = 0: Use a random initial residual vector.
		///
		///   INFO != 0: The initial residual vector is given in RESID
		/// 
		/// Output: On exit,
		/// 
		///   INFO = 0: Normal exit.
		///   INFO = 1: Maximum number of iterations taken.
		///   INFO = 3: No shifts could be applied.
		///   INFO = -9999: Could not build an Arnoldi factorisation.
		///
		///   INFO &lt; 0: A termination error. On exit, ARPACK routine will provide 
		///   this INFO value.
		/// </summary>
		int m_info_dsaupd;

		/// <summary>
		/// Flag to indicate whether the initial residual in resid should 
		/// be used as the base for the Lanczos iteration
		/// </summary>
		bool m_init_resid;

		/// <summary>
		/// Call with rvec = .true. to compute eigenvectors, false otherwise
		/// </summary>
		bool m_rvec;

		/// <summary>
		/// How many Ritz vectors to compute ('A' for all NEV of them)
		/// </summary>
		string m_howmny;

		/// <summary>
		/// Argument is used only when HowMny = 'S'
		/// </summary>
		int[] m_select;

		/// <summary>
		/// To hold the computed eigenvalues on exit from Dseupd
		/// </summary>
		double[] m_d;

		/// <summary>
		/// To hold the computed eigenvectors by column on exit from Dseupd
		/// </summary>
		double[,] m_z;

		double m_sigma;

		int m_info_dseupd;

		// HOW TO WORK OUT ARRAY SIZES
		//
		//  N       Integer.  (INPUT)
		//
		//  NEV     Integer.  (INPUT)
		//
		//  NCV     Integer.  (INPUT)
		//
		//  BMAT    Character*1.  (INPUT)
		//
		//  WHICH   Character*2.  (INPUT)
		//
		//  TOL     Double precision scalar.  (INPUT/OUTPUT)
		//
		//  RESID   Double precision array of length N. (INPUT/OUTPUT)
		//
		//  V       Double precision N by NCV array. (OUTPUT)
		//
		//  LDV     Integer.  (INPUT)
		//          Communicate the value of N in here
		//
		//  IPARAM  Integer array of length 11. (INPUT/OUTPUT)
		//
		//  IPNTR   Integer array of length 11. (OUTPUT)
		//
		//  WORKD   Double precision work array of length 3*N. (WORKSPACE)
		//
		//  WORKL   Double precision work array of length LWORKL.  (WORKSPACE)
		//
		//  LWORKL  Integer.  (INPUT)
		//          LWORKL >= ncv*(ncv+8) = 8*ncv + ncv*ncv
		//
		//   INFO    Integer.  (INPUT/OUTPUT)

		// Size of problem to be solved

		/// <summary>
		/// Dimension of the eigenproblem (same as dimension of problem)
		/// </summary>
		private int m_n;

		/// <summary>
		/// Number of eigenvalues to be computed
		/// </summary>
		private int m_nev;

		/// <summary>
		/// Number of columns in Arnoldi factorisation.
		/// </summary>
		private int m_ncv;

		/// <summary>
		///  'I' -> standard eigenvalue problem
		///  'G' -> generalized eigenvalue problem
		/// </summary>
		private string m_bmat;

		/// <summary>
		/// Specify which eigenvalues to compute:
		///
		///   LA - Algebraically largest
		///   SA - Algebraically smallest
		///   LM - Largest in magnitude
		///   SM - Smallest in magnitude
		///   BE - Compute NEV/2 from each end of the spectrum
		///
		///   Used only for the standard eigenvalue problem.
		///   Alterable between iterations.
		/// </summary>
		private string m_which;

		/// <summary>
		/// Stopping criterion: the relative accuracy of the Ritz value is considered
		/// acceptable if BOUNDS(I) .LE. TOL*MAX(EPS23, ABS(D(I))) where EPS23 is the
		/// two-thirds power of the machine precision.  If TOL .LE. 0, then DLAMCH(EPS) 
		/// is used.
		/// </summary>
		private double m_tol;

		/// <summary>
		/// Indicates initial or finial residual vector.
		///
		///   If an initial residual is to be provided in RESID by the
		///   user, set InitResid to true. Otherwise a random vector is used.
		///
		///   On exit, RESID has the final residual vector.
		/// </summary>
		private double[] m_resid;

		/// <summary>
		/// On exit from Dsaupd contains the NCV Lanczos basis vectors.
		/// 
		/// Not used:
		/// 
		///   On exit, if INFO = 0, the NCV columns of V contain the Lanczos
		///   basis vectors for OP.
		/// </summary>
		private double[,] m_v;

		/// <summary>
		/// Array of length 11. 
		///
		///   IPARAM(0) = ISHIFT: method for choosing implicit shifts
		///   IPARAM(2) = MXITER: maximum number of iterations
		///   IPARAM(3) = NB: blocksize to be used in the recurrence
		///   IPARAM(6) = MODE: mode of operation
		///   IPARAM(4) = NCONV: number of converged Ritz values
		///   IPARAM(8) = NUMOP: total number of OP*x operations
		/// </summary>
		private int[] m_iparam;

		/// <summary>
		/// Arnoldi/Lanczos pointer thing.
		/// Contains indices into the work array.
		/// Length 11.
		/// </summary>
		private int[] m_ipntr;

		/// <summary>
		/// Work array for reverse communication.
		/// See ido.
		/// Length = 3 N.
		/// </summary>
		private double[] m_workd;

		/// <summary>
		/// Length of m_workd = 3 * N
		/// </summary>
		private int m_lworkd;

		/// <summary>
		/// Private work array. Length = ncv * (ncv + 8)
		/// </summary>
		private double[] m_workl;

		/// <summary>
		/// Length of workl. = ncv * (ncv + 8)
		/// </summary>
		private int m_lworkl;


		// ========================================================================
		// EXTERNAL INTERFACE
		// ========================================================================

		// Read-only access to size parameters
		//
		public int N
		{
			get
			{
				return m_n;
			}
		}

		public int Nev
		{
			get
			{
				return m_nev;
			}
		}

		public int Ncv
		{
			get
			{
				return m_ncv;
			}
		}

		// Read/write access to control parameters
		//
		/// <summary>
		/// 'I' if the eigenproblem is standard
		/// 'G' if the eigenproblem is generalized (not supported)
		/// </summary>
		public string Bmat
		{
			get
			{
				return m_bmat;
			}
			set
			{
				m_bmat = value;
			}
		}

		/// <summary>
		/// Specify which eigenvalues to compute:
		///
		///   LA - Algebraically largest
		///   SA - Algebraically smallest
		///   LM - Largest in magnitude
		///   SM - Smallest in magnitude
		///   BE - Compute NEV/2 from each end of the spectrum
		///
		///   Used only for the standard eigenvalue problem.
		///   Alterable between iterations.
		/// </summary>
		public string Which
		{
			get
			{
				return m_which;
			}
			set
			{
				m_which = value;
			}
		}

		/// <summary>
		/// Stopping criterion: the relative accuracy of the Ritz value is considered
		/// acceptable if BOUNDS(I) .LE. TOL*MAX(EPS23, ABS(D(I))) where EPS23 is the
		/// two-thirds power of the machine precision.  If TOL .LE. 0, then DLAMCH(EPS) 
		/// is used.
		/// </summary>
		public double Tol
		{
			get
			{
				return m_tol;
			}
			set
			{
				m_tol = value;
			}
		}

		/// <summary>
		/// Maximum number of Arnoldi iterations
		/// </summary>
		public int Mxiter
		{
			get
			{
				return m_iparam[2];
			}
			set
			{
				m_iparam[2] = value;
			}
		}

		/// <summary>
		/// Number of converged Ritz values on exit from Dsaupd
		/// </summary>
		public int Nconv
		{
			get
			{
				return m_iparam[4];
			}
		}

		/// <summary>
		/// Total number of OP*x-operations
		/// </summary>
		public int Numop
		{
			get
			{
				return m_iparam[8];
			}
		}

		/// <summary>
		/// Status code set by Dsaupd
		/// </summary>
		public int Info_Dsaupd
		{
			get
			{
				return m_info_dsaupd;
			}
		}

		/// <summary>
		/// Status code set by Dseupd
		/// </summary>
		public int Info_Dseupd
		{
			get
			{
				return m_info_dseupd;
			}
		}

		/// <summary>
		/// Indicates whether the contents of the residual vector are a valid
		/// starting guess at a solution. If they are, this flag must be set
		/// to true before calling Compute.
		/// </summary>
		public bool InitResid
		{
			get
			{
				return m_init_resid;
			}
			set
			{
				m_init_resid = value;
			}
		}


		/// <summary>
		/// Read an element of the residual vector
		/// </summary>
		public double GetResid(int i)
		{
			if (i < 0 || i >= m_n)
			{
				throw new ArgumentOutOfRangeException("i");
			}

			return m_resid[i];
		}

		/// <summary>
		/// Set an element of the residual vector
		/// </summary>
		public void SetResid(int i, double value)
		{
			m_resid[i] = value;
		}

		public void SetResidVector(double[] resid)
		{
			m_init_resid = true;

			for (int i = 0; i < m_n; i++)
			{
				m_resid[i] = resid[i];
			}
		}

		/// <summary>
		/// Get the approximate eigenvalue i.
		/// Throws if the eigenvalue is not present (i >= nev).
		/// </summary>
		public double D(int i)
		{
			if (i < 0 || i >= m_nev)
			{
				throw new ArgumentOutOfRangeException("i");
			}

			return m_d[i];
		}

		/// <summary>
		/// Get all approximate eigenvalues.
		/// Returns a copy.
		/// </summary>
		public double[] D()
		{
			double[] copy = new double[m_nev];

			for (int i = 0; i < m_nev; i++)
			{
				copy[i] = m_d[i];
			}

			return copy;
		}

		/// <summary>
		/// Read an element of V. This is an N x NCV matrix. The columns
		/// are tri-diagonalising vectors.
		/// </summary>
		/// <param name="i">vector number</param>
		/// <param name="j">j-th element of the i-th vector</param>
		public double V(int i, int j)
		{
			if (i < 0 || i >= m_ncv)
			{
				throw new ArgumentOutOfRangeException("i");
			}

			if (j < 0 || j >= m_n)
			{
				throw new ArgumentOutOfRangeException("j");
			}

			return m_v[i, j];
		}

		/// <summary>
		/// Safely read a column of V.
		///
		/// The returned vector is a copy.
		/// </summary>
		public double[] V(int i)
		{
			if (i < 0 || i >= m_ncv)
			{
				throw new ArgumentOutOfRangeException("i");
			}

			double[] vec = new double[m_n];

			for (int j = 0; j < m_n; j++)
			{
				vec[j] = m_v[i, j];
			}

			return vec;
		}

		/// <summary>
		/// Read an element of Z. This is an N x NEV matrix. The columns
		/// are the eigenvectors.
		/// </summary>
		/// <param name="i">vector number</param>
		/// <param name="j">j-th element of the i-th vector</param>
		public double Z(int i, int j)
		{
			if (i < 0 || i >= m_nev)
			{
				throw new ArgumentOutOfRangeException("i");
			}

			if (j < 0 || j >= m_n)
			{
				throw new ArgumentOutOfRangeException("j");
			}

			return m_z[i, j];
		}

		/// <summary>
		/// Safely read a column of Z.
		///
		/// The returned vector is a copy.
		/// </summary>
		public double[] Z(int i)
		{
			if (i < 0 || i >= m_nev)
			{
				throw new ArgumentOutOfRangeException("i");
			}

			double[] vec = new double[m_n];

			for (int j = 0; j < m_n; j++)
			{
				vec[j] = m_z[i, j];
			}

			return vec;
		}


		// ========================================================================
		// CONSTRUCTORS
		// ========================================================================
		//
		public Dsaupd(int n, int nev, OperatorA opa)
			: this(n, nev, nev + 1, opa)
		{
		}

		/// <summary>
		/// Both constructors fix the capacity for the object's lifetime: n, nev and ncv given here
		/// become the maxima that Reset(n, nev, ncv) may never exceed. With the three-argument form
		/// ncv defaults to nev + 1, for example n = 100, nev = 4 gives ncv = 5 and a workl of 5 *
		/// 13 = 65 doubles.
		/// </summary>
		public Dsaupd(int n, int nev, int ncv, OperatorA opa)
		{
			CheckConfiguration(n, nev, ncv);
			AllocateWorkspace(n, nev, ncv);
			SetDefaultParameters();

			m_opa = opa;
		}

		public void Reset()
		{
			SetDefaultParameters();
		}

		public void Reset(int n, int nev, int ncv)
		{
			// The limits are checked against the sizes allocated at construction, because the
			// arrays are never reallocated; a larger problem needs a new Dsaupd object.
			CheckSizeLimits(n, nev, ncv);
			CheckConfiguration(n, nev, ncv);

			// Only the active sizes change here. The workspace keeps its original shape, and
			// lworkl stays at the allocated length, which is still at least ncv * (ncv + 8) for
			// any smaller ncv.
			m_n = n;
			m_nev = nev;
			m_ncv = ncv;

			SetDefaultParameters();
		}

		void CheckSizeLimits(int n, int nev, int ncv)
		{
			if (n > m_max_n)
			{
				throw new ArgumentOutOfRangeException("n");
			}

			if (nev > m_max_nev)
			{
				throw new ArgumentOutOfRangeException("nev");
			}

			if (ncv > m_max_ncv)
			{
				throw new ArgumentOutOfRangeException("ncv");
			}
		}

		/// <summary>
		/// Requires 0 &lt; nev &lt; n and nev &lt; ncv &lt;= n, for example n = 10 accepts nev = 3
		/// with ncv from 4 to 10. Zero or negative sizes are rejected before any array is
		/// allocated.
		/// </summary>
		void CheckConfiguration(int n, int nev, int ncv)
		{
			if (n <= 0)
			{
				throw new ArgumentOutOfRangeException("n");
			}
			if (nev <= 0 || nev >= n)
			{
				throw new ArgumentOutOfRangeException("nev");
			}
			if (ncv <= nev || ncv > n)
			{
				throw new ArgumentOutOfRangeException("ncv");
			}
		}

		/// <summary>
		/// Records the initial sizes as the upper bounds, then sizes every array passed to ARPACK:
		/// workd is 3n, workl is ncv * (ncv + 8), and iparam and ipntr hold 11 entries each. For
		/// example n = 1000 and ncv = 20 give 3000 and 560.
		/// </summary>
		void AllocateWorkspace(int n, int nev, int ncv)
		{
			m_max_n = n;
			m_max_nev = nev;
			m_max_ncv = ncv;

			m_n = n;
			m_nev = nev;
			m_ncv = ncv;

			m_select = new int[ncv];
			m_d = new double[nev];
			// V and Z are stored with the vector index first, so that each column handed back by
			// V(i) and Z(i) is one row of this array.
			m_v = new double[ncv, n];
			m_z = new double[nev, n];
			m_resid = new double[n];
			m_iparam = new int[11];
			m_ipntr = new int[11];

			// Workspace arrays
			//
			m_lworkd = 3 * n;
			m_workd = new double[m_lworkd];
			m_lworkl = ncv * (ncv + 8);
			m_workl = new double[m_lworkl];

			// Communication arrays
			//
			mOperandX = new double[n];
			mOperandY = new double[n];
		}

		// The parameters below have the values extacted from the example
		// program provided with the ARPACK Fortran implementation.
		//
		void SetDefaultParameters()
		{
			m_ido = 0;
			m_info_dsaupd = 0;
			m_init_resid = false;
			m_info_dseupd = 0;

			// Compute the eigenvectors as well as the eigenvalues.
			//
			m_rvec = true;

			// Compute all NEV Ritz vectors.
			//
			m_howmny = "A";

			// The argument selet is used only when howmny = 'S'.
			//
			for (int i = 0; i < m_ncv; i++)
			{
				m_select[i] = 0;
			}

			m_sigma = 0.0;

			// [0] - exact shifts are applied with single shift
			// [2] - maximum number of iterations (i.e. restarts)
			// [3] - block size used in the recurrence
			// [6] - mode of operation, here (A * x = lambda * x)

			for (int i = 0; i < 11; i++)
			{
				m_iparam[i] = 0;
			}
			m_iparam[0] = 1;
			m_iparam[2] = 300;
			m_iparam[3] = 1;
			m_iparam[6] = 1;

			m_bmat = "I";
			m_which = "LA";
			// A tolerance of zero makes ARPACK use machine precision as its convergence criterion.
			m_tol = 0.0;
		}

		// ========================================================================
		// COMPUTING THE EIGENVALUES
		// ========================================================================
		//
		// The main call to Arpack
		/// <summary>
		/// Invokes Arpack to compute the eigen-decomposition of the matrix defined
		/// in the OPA constructor parameter.
		/// </summary>
		public void Compute()
		{
			// This thread's random number generator is used by Arpack
			// to create a starting vector, so guarantee reproducibility
			// by setting a fixed seed.
			//
			Arpack96.Arpack.SetDefaultSeed();

			// Our "initial resid" parameter is a little odd. Whereas the Arpack
			// documentation tells us we should toggle this flag to indicate that a 
			// new resid block has been supplied, we use a consistent flag
			// for this purpose. Here 'toggle' means toggle between initial vs.
			// retry rather than toggle from true to false value.
			//
			m_info_dsaupd = m_init_resid ? 1 : 0;
			m_ido = 0;

			while (true)
			{
				// Repeatedly drive Dsaupd until it reports completion (ido = 99).
				//
				// PARAMETERS:
				//   [ INPUT ] ido - Initially set to zero
				//   
				//   [ INPUT ] bmat - specifies the type of the matrix B that defines the
				//   semi-inner product for the operator OP
				//     'I' -> standard eigenvalue problem A*x = lambda*x
				//     'G' -> generalized eigenvalue problem  A*x = lambda*M*x
				//
				//   [ INPUT ] n - Dimension of the eigenproblem
				//   
				//   [ INPUT ] which - 2-character indicating which eigenvalues to compute.
				//     LA - Algebraically largest
				//     SA - Algebraically smallest
				//     LM - Largest in magnitude
				//     SM - Smallest in magnitude
				//     BE - Compute NEV/2 from each end of the spectrum
				//   
				//   [ INPUT ] nev - Number of eigenvalues to be computed
				//   
				//   [ INPUT ] tol - Stopping criteria for eigenvalue convergence
				//   
				//   [ INPUT / OUTPUT ] resid -  Residual vector.
				//     On INPUT, if info is set to 1, an initial guess must be supplied, i.e.
				//     resid must reference array containing no NaNs.
				//     If info <> 1, ARPACK will make a random initial guess and no overwrite
				//     resid.
				//     On OUTPUT, resid will contain the final residual vector.
				//   
				//   [ INPUT ] ncv -  Number of columns of the matrix V (less than or equal to N).
				//
				//   [ INPUT / OUTPUT ] v - N by NCV array.
				//     On INPUT, if info <> 0, V contains NCV columns of orthogonal vectors
				//     from a previous run. These must consitute an orthogonal basis spanning
				//     the same invariant subspace as resid and v.
				//     On OUTPUT, v contains the NCV columns of tri-diagonalising vectors.
				//   
				//   [ INPUT ] ldv - "Leading dimension of V" That is, Fortran uses Column-major
				//     store convention. This parameter is the length of a column.
				//
				//   [ INPUT / OUTPUT ] iparam - Array of length 11.
				//     On INPUT:
				//       iparam[ 0 ] -> ishift (method for choosing implicit shifts) - to 1
				//       iparam[ 2 ] -> mxiter (max iterations) - Restarts - Default 300
				//       iparam[ 3 ] -> block size - set 1 - Single vector iteration technique.
				//       iparam[ 6 ] -> mode - Now, set: 1 -> A * x = lambda * x
				//     On OUTPUT:
				//       iparam[ 4 ] -> nconv (number of "converged" ritz values)
				//       iparam[ 8 ] -> total number if op*x operations
				//
				//     iparam parameters are zero-indexed from the ARPACK doc
				//     because that's what the underlying C++ uses
				//   
				//   [ INPUT ] ipntr - Arrray of length 11.
				//     Pointer to mark the starting locations in the work array "workd"
				//     for vectors used by Arnoldi iteration. 
				//     On OUTPUT:
				//       ipntr[ 0 ] - Pointer to the current operand vector x in workd.
				//       ipntr[ 1 ] - Pointer to the current result vector y in workd.
				//       ipntr[ 2 ] - Pointer to the vector y in workd used to store B*x.
				//       ipntr[ 3 ] - Pointer to the next available location in workd.
				//     ipntr parameters are zero-indexed from the ARPACK doc
				//     because that's what the underlying C++ uses
				//
				//   [ WORKSPACE ] workd - Double precision work array of length 3*N.
				//
				//   [ WORKSPACE ] workl - Double precision work array of length LWORKL.
				//     Private workspace.
				//
				//   [ INPUT ] lworkl - Integer.
				//     Length of the private work array workl. Must satisfy
				//     lworkl >= ncv * (ncv+8).
				//
				//   [ INPUT / OUTPUT ] info
				//     On INPUT: Initially, set info = 0.
				//       info = 0 Randomly generate starting vector.
				//       info != 0 Starting vector is in resid. 
				//
				//     On OUTPUT: error flag
				//       info = 0: Normal exit. 
				//       info = 1: Maximum number of iterations taken.
				//       info = 3: No shifts could be applied.
				//       info = -9999: Could not build an Arnoldi factorisation.
				//       info < 0: A termination error.
				//
				Arpack96.Arpack.Dsaupd(ref m_ido, m_bmat, m_n, m_which, m_nev,
					ref m_tol, m_resid, m_ncv, m_v, m_iparam, m_ipntr,
					m_workd, m_workl, m_lworkl, ref m_info_dsaupd);

				// For ido -1 and 1 ARPACK wants y = A * x, with x read from workd at ipntr[0] and
				// y written at ipntr[1]. The loop then calls Dsaupd again with the updated workd.
				if (m_ido == -1)
				{
					OPA_Internal(m_n, m_ipntr[0], m_ipntr[1], m_workd);
				}
				else if (m_ido == 1)
				{
					OPA_Internal(m_n, m_ipntr[0], m_ipntr[1], m_workd);
				}
				else if (m_ido == 2)
				{
					OPB_Internal(m_n, m_ipntr[0], m_ipntr[1], m_workd);
				}
				else if (m_ido == 99)
				{
					break; // Job complete
				}
				else if (m_ido == 0)
				{
					// This exit should not occur after a call to Dsaupd.
					//
					throw new Exception("Dsaupd reports exact shifts have been applied");
				}
				else if (m_ido == 3)
				{
					// User made error choosing shift values.
					//
					continue;
				}
				else
				{
					// Any ido value not handled above stops the loop and is reported as a negative
					// info, so the check below throws a DsaupdException carrying -666.
					m_info_dsaupd = -666;
					break;
				}
			} // NEXT ITERATION

			// Check for error
			//
			if (m_info_dsaupd < 0)
			{
				throw new DsaupdException("Dsaupd", m_info_dsaupd);
			}

			// Extract eigenvectors from Arpack's output.
			//
			// Dseupd parameters:
			//
			//   [ INPUT ] RVEC - Indicates whether eigenvectors will be computed
			//     True -> Compute eigenvectors
			//     False -> Do not compute eigenvectors
			//
			//   [ INPUT ] HOWMNY - Specifies how many eigenvectors are to be computed
			//     A - Compute NEV Ritz vectors specified (number given in NEV)
			//     S - Compute a subset of Ritz vectors specified by logical array SELECT
			//
			//   [ INPUT ] SELECT - Logical array of dimension NCV.
			//     If HOWMNY = 'S', SELECT specifies which eigenvectors to compute.
			//   
			//   [ OUTPUT ] D - Doubles valued of length NEV.
			//     A data structure into which DSEUPD writes the computed Ritz values.
			//   
			//   [ OUTPUT ] Z - Array of doubles of dimension N by NEV.
			//     A data structure into which DSEUPD writes the eigenvectors.
			//   
			//   [ INPUT ] SIGMA - Sigma is a shift used for shift-invert mode.
			//     Not used here since we use the direct form (Mode 1). Set to 0.
			//
			//   [ INPUT ] BMAT - bmat specifies the type of the matrix B that
			//     defines the semi-inner product for the operator OP
			//     I -> standard eigenvalue problem A*x = lambda*x
			//     G -> generalized eigenvalue problem  A*x = lambda*M*x
			//
			//   [ INPUT ] N - Integer. (INPUT)
			//     Dimension of the eigenproblem.
			//   
			//   [ INPUT ] WHICH - 2-character indicating which eigenvalues to compute.
			//   
			//   [ INPUT ] NEV - Number of eigenvalues to be computed
			//   
			//   [ INPUT ] TOL - Stopping criteria for eigenvalue convergence
			//   
			//   [INPUT ] RESID - Residual vector.
			//     On OUTPUT of Dsaupd, resid contains the final residual vector.
			//   
			//   [ INPUT ] NCV -  Number of columns of the matrix V (NCV <= N).
			//   
			//   [ INPUT/OUTPUT ] V - N by NCV array.
			//     On INPUT, V contains the NCV columns of tri-diagonalising vectors
			//     produced by Dsaupd.
			//
			//   [ INPUT ] LDV - "Leading dimension of V". That is, Fortran uses
			//     Column-major store convention. This parameter is the length of a column.
			//   
			//   [ INPUT ] IPARAM - Array of length 11.
			//     On INPUT
			//       [ 0 ] -> ISHIFT (method for choosing implicit shifts)
			//       [ 2 ] -> MXITER (max iterations)
			//       [ 3 ] -> Block size
			//       [ 6 ] -> MODE
			//     On OUTPUT
			//       [ 4 ] -> NCONV (number of "converged" ritz values)
			//       [ 8 ] -> Total number if op*x operations
			//   
			//   [ INPUT ] IPNTR - Arrray of length 11.
			//     Pointer to mark the starting locations in the work array "workd"
			//     for vectors used by Arnoldi iteration. 
			//     On OUTPUT:
			//       [ 0 ] - Pointer to the current operand vector x in workd.
			//       [ 1 ] - Pointer to the current result vector y in workd.
			//       [ 2 ] - Pointer to the vector y in workd used to store B*x.
			//       [ 3 ] - Pointer to the next available location in workd.
			//
			//   [ WORKSPACE ] WORKD - Workspace array (length 3N)
			//
			//   [ WORKSPACE ] WORKL - Workspace array (length NCV*(NCV+8))
			//
			//   [ INPUT ] LWORKL - Length of private work array WORKL.
			//
			//   [ INPUT/OUTPUT ] INFO - Error and status flag
			//     On INPUT: Not referenced.
			//     On OUTPUT: Error flag.
			//       0 - Normal exit.
			//       < 0 - A termination error.

			Arpack96.Arpack.Dseupd(m_rvec, m_howmny, m_select, m_d, m_z, m_sigma,
				m_bmat, m_n, m_which, m_nev, m_tol, m_resid, m_ncv, m_v,
				m_iparam, m_ipntr, m_workd, m_workl, m_lworkl, ref m_info_dseupd);

			if (m_info_dseupd < 0)
			{
				throw new DsaupdException("Dseupd", m_info_dseupd);
			}

			// Eigenvectors are only defined up to sign, so flipping them gives a deterministic
			// orientation for callers.
			StandardiseVectors();
		}

		// Handle ARPACK's solicitation to internally apply
		// the user's linear operator.
		//
		void OPA_Internal(int n, int ix, int iy, double[] w)
		{
			// Copy X
			//
			for (int i = 0; i < n; i++)
			{
				mOperandX[i] = w[ix + i];
			}

			// Calculate Y = A * X
			//
			m_opa(n, mOperandX, mOperandY);

			// Copy Y
			//
			for (int i = 0; i < n; i++)
			{
				w[iy + i] = mOperandY[i];
			}
		}

		// Handle ARPACK's solicitation to internally apply the user's
		// operator to calculate the right-hand side of the equation
		// A * x = lambda * B * x. Only needed if bmat == 'G', which is
		// not supported.
		//
		void OPB_Internal(int n, int ix, int iy, double[] w)
		{
			throw new NotImplementedException("OPB_Internal");
		}

		/// <summary>
		/// Standardise the eigenvectors so that the largest component is always positive.
		/// </summary>
		private void StandardiseVectors()
		{
			// Within each vector, the first component with the largest magnitude is made positive;
			// a strict > keeps the earliest index on ties. An all-zero vector keeps index 0 and is
			// left unchanged.
			for (int i = 0; i < m_nev; i++)
			{
				int index = 0;
				double max = 0.0;

				for (int j = 0; j < m_n; j++)
				{
					double q = Math.Abs(m_z[i, j]);

					if (q > max)
					{
						index = j;
						max = q;
					}
				}

				if (m_z[i, index] < 0)
				{
					for (int j = 0; j < m_n; j++)
					{
						m_z[i, j] = -m_z[i, j];
					}
				}
			}
		}

	} // END PUBLIC CLASS DSAUPD
} // END NAMESPACE:i2.Notebook.NuGraph.Algorithms.Utilities.Arpack
