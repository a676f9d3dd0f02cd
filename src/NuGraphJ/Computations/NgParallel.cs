using System.Collections.Generic;
using System.Threading.Tasks;

namespace i2.Notebook.NuGraphJ.Computations
{
    public static class NgParallel
    {
        /// <summary>
        /// Runs Compute on every computation, in parallel, and returns when all have finished.
        /// Exceptions thrown by the computations come back wrapped in one AggregateException.
        /// </summary>
        public static void InvokeComputations(IList<INgComputation> computations)
        {
            Parallel.ForEach(computations, computation => computation.Compute());
        }
    }
}
