/*
 * Base for computations that report progress and honour a cancellation token. Compute resets
 * progress, runs the Initialize hook, then runs the subclass's InternalCompute, and calls Clean
 * afterwards even when InternalCompute throws. Subclasses report progress through
 * OnProgressChanged and check cancellation through the protected members, which all delegate to
 * the token given to the constructor.
 */
namespace i2.Notebook.NuGraphJ.Computations {
	using System;

	/// <summary>
	/// Represents a computational operation that reports progress and can be cancelled.
	/// </summary>
	public abstract class NgComputationBase : INgComputation {
		public event NgProgressAction ProgressChanged;
		private NgCancellationToken mCancelToken;

		protected abstract void InternalCompute();

		/// <summary>
		/// Initializes a new instance of the NgComputationBase class.
		/// </summary>
		/// <param name="cancelToken">The cancellation token for this computation.</param>
		protected NgComputationBase(NgCancellationToken cancelToken) {
			mCancelToken = cancelToken;
		}

		/// <summary>
		/// Starts the computation.
		/// </summary>
		public void Compute() {
			// Progress restarts at 0 on each run, so a second run can report from the beginning
			// again.
			CurrentProgress = 0;

			// 1. initialize for this computation
			Initialize();
			// Initialize sits outside the try, so if it throws, Clean is not called.
			try {
				// 2. internal computation
				InternalCompute();
			} finally {
				// 3. clean up
				Clean();
			}
		}

		/// <summary>
		/// Any initialization steps that must be done before the computation.
		/// </summary>
		protected virtual void Initialize() {
		}

		/// <summary>
		/// Any cleanup steps that must be done after the computation.
		/// </summary>
		protected virtual void Clean() {
		}

		/// <summary>
		/// The current computation progress.
		/// </summary>
		public int CurrentProgress { get; private set; }

		/// <summary>
		/// Notifies listeners that the computation progress has changed.
		/// </summary>
		protected void OnProgressChanged(int percentComplete) {
			// Only increases are raised, and values are capped at 100. After 40, a report of 30 is
			// ignored; a report of 150 sets 100 and raises 100, and any later report above 100
			// raises 100 again.
			if (percentComplete > CurrentProgress) {
				CurrentProgress = Math.Min(percentComplete, 100);
				// Copying the delegate first means a handler removed on another thread between the
				// check and the call cannot cause a call on null.
				NgProgressAction handler = ProgressChanged;
				if (handler != null) {
					handler(CurrentProgress);
				}
			}
		}

		/// <summary>
		/// Gets a boolean value indicating whether this computation can be cancelled.
		/// </summary>
		protected bool CanBeCancelled {
			get { return mCancelToken.CanBeCancelled; }
		}

		/// <summary>
		/// Gets a boolean value indicating whether this computation has been cancelled.
		/// </summary>
		protected bool IsCancellationRequested {
			get { return mCancelToken.IsCancellationRequested; }
		}

		/// <summary>
		/// Cancels the computation if it has been requested.
		/// </summary>
		protected void ThrowIfCancellationRequested() {
			mCancelToken.ThrowIfCancellationRequested();
		}

		protected NgCancellationToken GetCancellationToken() {
			return mCancelToken;
		}
	}
}
