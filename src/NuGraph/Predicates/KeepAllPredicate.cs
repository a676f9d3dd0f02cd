/*
 * Filter that accepts every item, for places that require an IPredicate but should exclude
 * nothing.
 */
using i2.Notebook.NuGraph.Concepts.Collections;

namespace i2.Notebook.NuGraph.Predicates
{
    /// <summary>
    /// A predicate that always returns <c>true</c>.
    /// </summary>
    /// <typeparam name="TItem">The item type.</typeparam>
    public class KeepAllPredicate<TItem> : IPredicate<TItem>
    {
        #region IPredicate<TItem> Members

        /// <summary>
        /// Returns <c>true</c>.
        /// </summary>
        /// <param name="item">An item.</param>
        public bool Test(TItem item)
        {
            // The item is never inspected, so null and default values are accepted as well.
            return true;
        }

        #endregion
    }
}
