// A short tour of NuGraphJ: build a graph of two components, compute its centralities with the
// centrality controller and lay it out with the circular layout controller.
using System;
using System.Collections.Generic;
using System.Linq;
using i2.Notebook.NuGraphJ;
using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Graphs.Representations;
using i2.Notebook.NuGraphJ.Layout;
using i2.Notebook.NuGraphJ.Layout.Controllers.Circular;
using i2.Notebook.NuGraphJ.Layout.Controllers.Component;
using i2.Notebook.NuGraphJ.Sna.Controllers.Centrality;

/// <summary>
/// Carries the string ID that INgIdentifiable asks for. ToString returns that ID, so the tables
/// below print each vertex as its single letter.
/// </summary>
class Person : INgIdentifiable
{
  public Person(string id) { ID = id; }
  public string ID { get; }
  public override string ToString() { return ID; }
}

class Program
{
  static void Main()
  {
    // A triangle a-b-c and a star with centre d and leaves e, f, g.
    var people = "abcdefg".ToDictionary(c => c, c => new Person(c.ToString()));
    var g = new HGraph<Person, Edge<Person>>(false);
    foreach (Person p in people.Values) g.AddVertex(p);
    // Each two-character string names one edge by its end letters, and e[0] and e[1] are chars
    // that look up the shared Person instances in the dictionary keyed by char.
    foreach (string e in new[] { "ab", "bc", "ca", "de", "df", "dg" })
      g.AddEdge(new Edge<Person>(people[e[0]], people[e[1]]));

    var settings = new CentralitySettings { DoDegreeCentrality = true, DoClosenessCentrality = true, DoBetweennessCentrality = true };
    // The results object is given the vertex and edge counts of the finished graph. The controller
    // fills it during Compute, and the table then reads each measure from it per vertex.
    var results = new CentralityResults<Person, Edge<Person>>(settings, g.VertexCount, g.EdgeCount);
    new CentralityController<HGraph<Person, Edge<Person>>, Person, Edge<Person>>(g, settings, null, null, results, NgCancellationToken.None).Compute();
    Console.WriteLine("vertex  degree  closeness  betweenness");
    foreach (Person p in g.Vertices)
      Console.WriteLine("{0,-6}  {1,6:0.##}  {2,9:0.###}  {3,11:0.##}", p, results.DegreeCentrality[p], results.ClosenessCentrality[p], results.BetweennessCentrality[p]);

    // The layout is created for g before the controller runs. GetCentre is read from it only after
    // Compute has placed the vertices.
    Layout<Person, Edge<Person>> layout = LayoutUtilities.CreateLayout<HGraph<Person, Edge<Person>>, Person, Edge<Person>>(g);
    // The comparer orders vertices by ordinal comparison of their IDs, so the ordering is the same
    // whatever the culture.
    new CircularLayoutController<HGraph<Person, Edge<Person>>, Person, Edge<Person>>(g, layout,
      Comparer<Person>.Create((x, y) => string.CompareOrdinal(x.ID, y.ID)), null,
      new CircularLayoutSettings(), new ComponentLayoutSettings(), NgCancellationToken.None).Compute();
    Console.WriteLine("vertex  x        y");
    foreach (Person p in g.Vertices)
      Console.WriteLine("{0,-6}  {1,7:0.0}  {2,7:0.0}", p, layout.GetCentre(p).X, layout.GetCentre(p).Y);
  }
}
