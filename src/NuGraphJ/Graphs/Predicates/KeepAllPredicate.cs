/*
 * Generic predicate whose Test returns true for every item, null included, without examining it.
 */
namespace i2.Notebook.NuGraphJ.Graphs.Predicates
{
    /// <summary>
    /// Represents a predicate that holds for any arbitrary object.
    /// </summary>
    /// <typeparam name="TItem">the type of the object</typeparam>
    public class KeepAllPredicate<TItem> : INgPredicate<TItem>
    {
        #region IPredicate Members

        public bool Test(TItem item)
        {
            return true;
        }

        #endregion
    }
}
