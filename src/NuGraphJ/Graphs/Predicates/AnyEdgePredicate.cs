using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Graphs.Predicates
{
 /// <summary>
 /// Provides a concrete implementation of the
 /// <see cref="i2.Notebook.NuGraphJ.Graphs.Concepts.IEdgePredicate`2"/> interface that always
 /// evaluates to true. 
 /// </summary>
 /// <typeparam name="TVertex">type of the graph's vertices</typeparam>
 /// <typeparam name="TEdge">type of the graph's edges</typeparam>
 public sealed class AnyEdgePredicate<TVertex, TEdge> : IEdgePredicate<TVertex, TEdge>, INgPredicate<TEdge> where TEdge : IEdge<TVertex>
 {
  /// <summary>
  /// Always returns true for every edge that is given as argument.
  /// </summary>
  /// <param name="edge">edge to evaluate</param>
  /// <returns><c>true</c></returns>
  public bool Test(TEdge edge)
  {
   // The argument is never read, so a null edge also yields true.
   return true;
  }
 }
}
