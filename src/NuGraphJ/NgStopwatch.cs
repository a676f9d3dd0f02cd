/*
 * Wraps a System.Diagnostics.Stopwatch that starts when the object is created. The private
 * constructor makes StartNew the only way to get one, so no instance is ever unstarted, and with
 * no Stop it keeps running.
 */
using System.Diagnostics;

namespace i2.Notebook.NuGraphJ
{
    /// <summary>
    /// Measures elapsed wall-clock time from StartNew.
    /// </summary>
    public sealed class NgStopwatch
    {
        private readonly Stopwatch _stopwatch;

        private NgStopwatch()
        {
            _stopwatch = Stopwatch.StartNew();
        }

        public static NgStopwatch StartNew()
        {
            return new NgStopwatch();
        }

        public long ElapsedMilliseconds
        {
            get { return _stopwatch.ElapsedMilliseconds; }
        }

        /// <summary>
        /// Fractional, so 1500 ms reads 1.5 here.
        /// </summary>
        public double ElapsedSeconds
        {
            get { return _stopwatch.Elapsed.TotalSeconds; }
        }
    }
}
