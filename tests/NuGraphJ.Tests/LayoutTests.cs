/*
 * Checks the layout library on small graphs written as letter pairs. The checks cover geometry
 * storage, copying and flipping, label placement, text round trips of geometry and settings, each
 * layout algorithm, the force solvers, animation, and the layout controllers. Fill and U build the
 * graphs, and Boxes gives every vertex the same box at the origin, so each algorithm must separate
 * the vertices itself. Dist, Overlap, Box, Cross and Crossings measure the results. Each test
 * builds its own graph and layout, so tests share no state; the culture change in one test is
 * undone before it returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using i2.Notebook.NuGraphJ;
using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Graphs.Representations;
using i2.Notebook.NuGraphJ.Graphs.Serialization.Sgf;
using i2.Notebook.NuGraphJ.Layout;
using i2.Notebook.NuGraphJ.Layout.Algorithms.Circular;
using i2.Notebook.NuGraphJ.Layout.Algorithms.Component;
using i2.Notebook.NuGraphJ.Layout.Algorithms.ForceDirected;
using i2.Notebook.NuGraphJ.Layout.Algorithms.ForceDirected.Forces;
using i2.Notebook.NuGraphJ.Layout.Algorithms.ForceDirected.Solvers;
using i2.Notebook.NuGraphJ.Layout.Algorithms.Hierarchy;
using i2.Notebook.NuGraphJ.Layout.Algorithms.Miscellaneous;
using i2.Notebook.NuGraphJ.Layout.Algorithms.Rank;
using i2.Notebook.NuGraphJ.Layout.Controllers.Circular;
using i2.Notebook.NuGraphJ.Layout.Controllers.Component;
using i2.Notebook.NuGraphJ.Layout.Controllers.Grouped;
using i2.Notebook.NuGraphJ.Layout.Controllers.Hierarchy;
using i2.Notebook.NuGraphJ.Layout.Controllers.Peacock;
using i2.Notebook.NuGraphJ.Layout.Controllers.PlanarRank;
using i2.Notebook.NuGraphJ.Layout.Controllers.Rank;
using i2.Notebook.NuGraphJ.Layout.Serialization;
using Xunit;

namespace NuGraphJ.Tests
{
  /// <summary>
  /// Every fact builds fresh graphs through the static helpers below, so the facts can run in any
  /// order.
  /// </summary>
  public class LayoutTests
  {
    // "ab bc" builds the edges a-b and b-c; every letter becomes a vertex. The names are
    // interned, as RankLayoutController matches edge ends to vertices by reference.
    static T Fill<T>(T g, string edges) where T : IVertexMutableGraph<string, Edge<string>>, IEdgeMutableGraph<string, Edge<string>>
    {
      // Removing spaces and taking Distinct adds each letter once even when it appears in several
      // pairs, so "ab bc" adds a, b and c. Vertices go in before edges, so both ends of every edge
      // already exist.
      foreach (char c in edges.Replace(" ", "").Distinct())
        g.AddVertex(string.Intern(c.ToString()));
      // RemoveEmptyEntries drops empty pieces from doubled or trailing spaces. Each piece must
      // have at least two characters, and only its first two are used. Repeated pairs such as "ab
      // ab" add parallel edges, which the rank test relies on.
      foreach (string pair in edges.Split(' ', StringSplitOptions.RemoveEmptyEntries))
        g.AddEdge(new Edge<string>(string.Intern(pair[0].ToString()), string.Intern(pair[1].ToString())));
      // Returning the graph lets U wrap construction, and lets a later test add a second component
      // to an existing graph with Fill(g, "xy yz").
      return g;
    }

    static UGraph<string, Edge<string>> U(string edges) { return Fill(new UGraph<string, Edge<string>>(), edges); }

    // Every vertex is a 20 by 10 box at the origin.
    static Layout<string, Edge<string>> Boxes<TGraph>(TGraph g)
      where TGraph : IVertexListGraph<string, Edge<string>>, IEdgeListGraph<string, Edge<string>>
    {
      // The loop below sets every vertex's geometry, so the tests depend on nothing CreateLayout
      // stores for vertices.
      var layout = LayoutUtilities.CreateLayout<TGraph, string, Edge<string>>(g);
      foreach (string v in g.Vertices)
        layout[v] = new VertexGeometry(new NgPoint(0, 0), new NgSize(20, 10));
      return layout;
    }

    static double Dist(NgPoint p, NgPoint q) { return (p - q).Length; }

    static bool Overlap(NgRect a, NgRect b)
    {
      // The comparisons are strict, so boxes that only touch count as apart; x ranges 0–10 and
      // 10–20 give false.
      return a.Left < b.Right && b.Left < a.Right && a.Top < b.Bottom && b.Top < a.Bottom;
    }

    static NgRect Box(Layout<string, Edge<string>> layout, IEnumerable<string> vertices)
    {
      // The empty edge array keeps edge paths from widening the box, so only vertex boxes are
      // measured.
      return layout.BoundingBox(vertices, new Edge<string>[0]);
    }

    /// <summary>
    /// Gives the z part of the cross product of o→a and o→b. Its sign tells which side of line oa
    /// point b lies on; o (0,0), a (1,0), b (0,1) gives 1, and b (0,-1) gives -1.
    /// </summary>
    static double Cross(NgPoint o, NgPoint a, NgPoint b) { return (a.X - o.X) * (b.Y - o.Y) - (a.Y - o.Y) * (b.X - o.X); }

    // Counts pairs of path segments of different edges that cross at a point inside both.
    static int Crossings(Layout<string, Edge<string>> layout, IEnumerable<Edge<string>> edges)
    {
      // Each segment keeps its edge, so later only segments of different edges are compared.
      var segments = new List<Tuple<Edge<string>, NgPoint, NgPoint>>();
      foreach (var e in edges)
      {
        var pts = layout.GetPathPoints(e);
        // An edge with n path points gives n - 1 segments; a straight edge gives one.
        for (int i = 1; i < pts.Count; i++) segments.Add(Tuple.Create(e, pts[i - 1], pts[i]));
      }
      int count = 0;
      for (int i = 0; i < segments.Count; i++)
        for (int j = i + 1; j < segments.Count; j++)
        {
          var s = segments[i]; var t = segments[j];
          // Consecutive segments of one bent edge meet at a control point and would otherwise be
          // tested against each other.
          if (s.Item1 == t.Item1) continue;
          // d1 and d2 place t's two ends relative to s's line, and d3 and d4 place s's ends
          // relative to t's line.
          double d1 = Cross(s.Item2, s.Item3, t.Item2), d2 = Cross(s.Item2, s.Item3, t.Item3);
          double d3 = Cross(t.Item2, t.Item3, s.Item2), d4 = Cross(t.Item2, t.Item3, s.Item3);
          // Each product must be clearly negative, with the ends strictly on opposite sides. Edges
          // that only meet at a shared vertex give a cross near 0 and are not counted, and neither
          // are collinear overlaps.
          if (d1 * d2 < -1e-6 && d3 * d4 < -1e-6) count++;
        }
      return count;
    }

    [Fact]
    public void LayoutCopyIsDeepAndEndPointsAreOffsetsFromTheDrawingOrigin()
    {
      var g = U("ab");
      var e = g.Edges.Single();
      var layout = Boxes(g);
      // Vertex a gets an origin offset of (5, 0), which shifts where its edge ends start.
      layout["a"] = new VertexGeometry(new NgPoint(0, 0), new NgSize(20, 10), new NgVector(5, 0));
      layout.SetCenter("b", 100, 0);
      layout.Geometry(e).EndPoint1 = new NgVector(1, 2);
      layout.AddControlPoint(e, new NgPoint(50, 20));

      // End point 1 is centre (0,0) plus origin (5,0) plus the edge's offset (1,2), which gives
      // (6,2).
      Assert.Equal(new NgPoint(6, 2), layout.GetEndPoint1(e));
      // b has no origin or end-point offset, so its end point is its centre.
      Assert.Equal(new NgPoint(100, 0), layout.GetEndPoint2(e));
      // The path runs from end point 1 through the control point to end point 2, and its length is
      // the sum of the two segment lengths.
      Assert.Equal(Dist(new NgPoint(6, 2), new NgPoint(50, 20)) + Dist(new NgPoint(50, 20), new NgPoint(100, 0)), layout.GetPathLength(e), 9);

      // The three changes made to the copy are checked against the original below, showing the two
      // layouts share no vertex or edge geometry.
      var copy = new Layout<string, Edge<string>>(layout);
      copy.SetCenter("a", 7, 7);
      copy.AddControlPoint(e, new NgPoint(60, 0));
      copy.Geometry(e).EndPoint1 = new NgVector(0, 0);
      Assert.Equal(new NgPoint(0, 0), layout.GetCentre("a"));
      Assert.Equal(1, layout.ControlPointCount(e));
      Assert.Equal(new NgPoint(6, 2), layout.GetEndPoint1(e));

      // The box spans y from -5 to 20, so InvertY maps y to 15 - y, end points included.
      layout.InvertY();
      // With y mapped to 15 - y, a's centre moves from 0 to 15.
      Assert.Equal(new NgPoint(0, 15), layout.GetCentre("a"));
      // End point 1 goes from y 2 to 13 and keeps x 6, so the flip moves the computed end point,
      // including the origin offset.
      Assert.Equal(new NgPoint(6, 13), layout.GetEndPoint1(e));
      Assert.Equal(new NgPoint(50, -5), layout.Geometry(e).GetControlPoint(0));
    }

    [Fact]
    public void LabelsAreSpreadOverTheLongestSegment()
    {
      var g = U("ab");
      var e = g.Edges.Single();
      var layout = Boxes(g);
      layout.SetCenter("b", 100, 0);
      // The control point splits the path into a 10-long segment 0 (from a's centre) and a 90-long
      // segment 1, so segment 1 is the longest.
      layout.AddControlPoint(e, new NgPoint(10, 0));
      var eg = layout.Geometry(e);
      eg.AddLink(new LinkInfo());
      eg.AddLink(new LinkInfo());

      layout.DistributeLabelsOnLongestSegment(e);
      Assert.Equal(new[] { 1, 1 }, eg.Links.Select(l => l.LabelSegment));
      // 33 and 67 are 100/3 and 200/3 rounded, so the two labels split their segment into three
      // even parts.
      Assert.Equal(new[] { 33, 67 }, eg.Links.Select(l => l.LabelPos));

      layout.ReverseGeometry(new[] { e });
      // Reversing the edge reverses its segment order, so the long segment is now first and has
      // index 0.
      Assert.Equal(new[] { 0, 0 }, eg.Links.Select(l => l.LabelSegment));
    }

    [Fact]
    public void GeometryHandlersWriteALayoutThatReadsBackEqual()
    {
      var g = U("ab");
      var layout = Boxes(g);
      // A fractional centre, a negative y and a non-zero origin test that the written numbers
      // survive the round trip.
      layout["a"] = new VertexGeometry(VertexType.Box, new NgPoint(1.5, -2), new NgSize(30, 12), new NgVector(0, 4));
      var e = g.Edges.Single();
      layout.Geometry(e).EndPoint2 = new NgVector(-3, 0.25);
      layout.AddControlPoint(e, new NgPoint(40, 8));

      // A vertex's id is its name, and an edge's id joins its two end names, so the single edge is
      // written as "ab".
      var serializer = new SgfSerializer<UGraph<string, Edge<string>>, string, Edge<string>>(g, v => v, x => x.Vertex1 + x.Vertex2);
      // The reading side registers handlers under the same names, "vg" and "eg", so each stored
      // property reaches the matching handler.
      serializer.AddVertexPropertyHandler(new VertexGeometryPropertyHandler<string, Edge<string>>("vg", layout));
      serializer.AddEdgePropertyHandler(new EdgeGeometryPropertyHandler<string, Edge<string>>("eg", layout));
      var stream = new MemoryStream();
      // Disposing the writer flushes it into the stream. MemoryStream.ToArray still returns the
      // bytes after the stream is closed, and the reading side relies on that.
      using (var writer = new StreamWriter(stream)) serializer.Serialize(writer);

      var read = new UGraph<string, Edge<string>>();
      var readLayout = new Layout<string, Edge<string>>();
      // The edge factory ignores the stored id and rebuilds the edge from its source and target
      // names.
      var deserializer = new SgfDeserializer<UGraph<string, Edge<string>>, string, Edge<string>>(read, id => id, (s, t, id) => new Edge<string>(s, t));
      deserializer.AddVertexPropertyHandler(new VertexGeometryPropertyHandler<string, Edge<string>>("vg", readLayout));
      deserializer.AddEdgePropertyHandler(new EdgeGeometryPropertyHandler<string, Edge<string>>("eg", readLayout));
      deserializer.Deserialize(new StreamReader(new MemoryStream(stream.ToArray())));

      // Geometries are compared by their text forms, so any field lost or changed in the round
      // trip shows as a different string.
      foreach (string v in g.Vertices)
        Assert.Equal(layout[v].ToString(), readLayout[v].ToString());
      Assert.Equal(layout[e].ToString(), readLayout[read.Edges.Single()].ToString());
      // The numbers match end-point offset 1 (0,0), the control point (40,8) and end-point offset
      // 2 (-3, 0.25), in that order.
      Assert.Equal("POLYLINE,0,0,40,8,-3,0.25", readLayout[read.Edges.Single()].ToString());

      VertexGeometry vg;
      EdgeGeometry eg;
      // A culture with a decimal comma must not add fields.
      var culture = System.Globalization.CultureInfo.CurrentCulture;
      // de-DE writes 1.5 as "1,5". If formatting used the current culture, that comma would split
      // one number into two fields. The finally block restores the culture for the other tests.
      System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
      try
      {
        Assert.True(VertexGeometry.TryParse(layout["a"].ToString(), out vg));
        Assert.Equal(1.5, vg.CenterX);
      }
      finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
      // Malformed strings make TryParse return false instead of throwing.
      Assert.False(VertexGeometry.TryParse("Icon,1,2,3", out vg));
      Assert.False(EdgeGeometry.TryParse("POLYLINE,0,0,1", out eg));
      Assert.False(EdgeGeometry.TryParse("LINE,0,0,1,1", out eg));
    }

    [Fact]
    public void SettingsStringsRoundTripAndBadStringsFail()
    {
      var circular = new CircularLayoutSettings { MinimumSeparation = 55, UseDoubleRings = true };
      CircularLayoutSettings circularRead;
      // A round trip passes only when the parsed settings print back to the same string.
      Assert.True(CircularLayoutSettings.TryParse(circular.ToString(), out circularRead));
      Assert.Equal(circular.ToString(), circularRead.ToString());
      Assert.Equal(55, circularRead.MinimumSeparation);

      var component = new ComponentLayoutSettings { Origin = new NgPoint(3, 4) };
      ComponentLayoutSettings componentRead;
      Assert.True(ComponentLayoutSettings.TryParse(component.ToString(), out componentRead));
      Assert.Equal(new NgPoint(3, 4), componentRead.Origin);

      var rank = new RankLayoutSettings { RootSelection = RootSelectionEnum.Implicit };
      RankLayoutSettings rankRead;
      Assert.True(RankLayoutSettings.TryParse(rank.ToString(), out rankRead));
      Assert.Equal(RootSelectionEnum.Implicit, rankRead.RootSelection);

      // The other four settings types are round-tripped with their defaults.
      var strings = new[] { new PlanarRankLayoutSettings().ToString(), new HierarchyLayoutSettings().ToString(), new PeacockLayoutSettings().ToString(), new GroupedLayoutSettings().ToString() };
      PlanarRankLayoutSettings planar;
      HierarchyLayoutSettings hierarchy;
      PeacockLayoutSettings peacock;
      GroupedLayoutSettings grouped;
      Assert.True(PlanarRankLayoutSettings.TryParse(strings[0], out planar) && planar.ToString() == strings[0]);
      Assert.True(HierarchyLayoutSettings.TryParse(strings[1], out hierarchy) && hierarchy.ToString() == strings[1]);
      Assert.True(PeacockLayoutSettings.TryParse(strings[2], out peacock) && peacock.ToString() == strings[2]);
      Assert.True(GroupedLayoutSettings.TryParse(strings[3], out grouped) && grouped.ToString() == strings[3]);

      // A bad value, an unknown key and a missing pair each fail and leave the defaults.
      Assert.False(CircularLayoutSettings.TryParse(circular.ToString().Replace("55", "x"), out circularRead));
      // 80 is the default minimum separation, so none of the 55 set above carried over into the
      // failed result.
      Assert.Equal(80, circularRead.MinimumSeparation);
      Assert.False(CircularLayoutSettings.TryParse(circular.ToString().Replace("UseDoubleRings", "Rings"), out circularRead));
      Assert.False(RankLayoutSettings.TryParse(rank.ToString().Replace("Implicit", "Sideways"), out rankRead));
      Assert.False(ComponentLayoutSettings.TryParse("Origin.X=1", out componentRead));
    }

    [Fact]
    public void CircularLayoutPutsTheVerticesOnOneRingAtLeastTheSeparationApart()
    {
      // Five vertices form a cycle with the chord a-c; the chord must not pull any vertex off the
      // ring.
      var g = U("ab bc cd de ea ac");
      var layout = Boxes(g);
      var alg = new CircularLayoutAlgorithm<UGraph<string, Edge<string>>, string, Edge<string>>(g, layout, StringComparer.Ordinal) { MinimumSeparation = 50 };
      alg.Compute();

      // Every distance is measured from (0,0), so equal radii mean one ring centred on the origin.
      var radii = g.Vertices.Select(v => Dist(layout.GetCentre(v), new NgPoint(0, 0))).ToList();
      Assert.All(radii, r => Assert.Equal(radii[0], r, 9));
      // Neighbours on the ring are one fifth of the circumference apart, along the ring.
      Assert.True(2 * Math.PI * radii[0] / 5 >= 50);
      // The comparer's order runs clockwise from the top, starting at angle 0.
      var sorted = g.Vertices.OrderBy(v => (Math.Atan2(layout.GetCentre(v).X, layout.GetCentre(v).Y) + 2 * Math.PI) % (2 * Math.PI)).ToList();
      Assert.Equal(new[] { "a", "b", "c", "d", "e" }, sorted.Select(v => v));
      // A central vertex is ignored while UseCentralVertex is off.
      alg.CentralVertex = "a";
      // Computing again on the same layout, with a named but UseCentralVertex off, must leave a on
      // the ring.
      alg.Compute();
      Assert.Equal(radii[0], Dist(layout.GetCentre("a"), new NgPoint(0, 0)), 9);

      // The comparer is required here, although the component and rank algorithms below accept
      // null.
      Assert.Throws<ArgumentNullException>(() => new CircularLayoutAlgorithm<UGraph<string, Edge<string>>, string, Edge<string>>(g, layout, null));
    }

    [Fact]
    public void ComponentPackingLeavesNoComponentBoxesOverlapping()
    {
      // Components: the chain a-b-c, the pairs d-e and f-g, and the lone vertices h and i.
      var g = U("ab bc de fg");
      g.AddVertex("h");
      g.AddVertex("i");
      // The component index of each vertex is given to the algorithm directly rather than computed
      // from the edges.
      var components = new Dictionary<string, int> { { "a", 0 }, { "b", 0 }, { "c", 0 }, { "d", 1 }, { "e", 1 }, { "f", 2 }, { "g", 2 }, { "h", 3 }, { "i", 4 } };
      // Three singleton modes times sub-row packing on and off give six runs, each on a fresh
      // layout.
      foreach (var singletons in new[] { SingletonLayoutEnum.Standard, SingletonLayoutEnum.Border, SingletonLayoutEnum.Baseline })
        foreach (bool subRows in new[] { false, true })
        {
          var layout = Boxes(g);
          // Spreading b and c makes component 0 wider than the rest, and the last assertion checks
          // that its 30 spacing survives packing.
          layout.SetCenter("b", 30, 0);
          layout.SetCenter("c", 60, 0);
          new ComponentLayoutAlgorithm<UGraph<string, Edge<string>>, string, Edge<string>>(g, layout, components, null, StringComparer.Ordinal)
            { ComponentSeparation = 10, SingletonLayout = singletons, SubRowPacking = subRows }.Compute();

          // Grouping by index gives one bounding box per component, and every pair of boxes is
          // tested once.
          var boxes = components.GroupBy(p => p.Value).Select(grp => Box(layout, grp.Select(p => p.Key))).ToList();
          for (int i = 0; i < boxes.Count; i++)
            for (int j = i + 1; j < boxes.Count; j++)
              Assert.False(Overlap(boxes[i], boxes[j]), singletons + " " + subRows + ": " + i + " overlaps " + j);
          // Packing moves a component as a whole.
          Assert.Equal(30, layout.GetCentre("b").X - layout.GetCentre("a").X, 9);
        }
    }

    [Fact]
    public void RankLayoutPutsEverySourceOnAnEarlierLayer()
    {
      var g = Fill(new DGraph<string, Edge<string>>(), "ab bc ac cd");
      var back = new Edge<string>("e", "b");
      g.AddVertex("e");
      g.AddEdge(back);
      // The check below uses g.Source and g.Target, so layers must follow the direction the graph
      // holds after ReverseEdge, not the order the edge was built in.
      g.ReverseEdge(back);
      var layout = Boxes(g);
      new RankLayoutAlgorithm<DGraph<string, Edge<string>>, string, Edge<string>>(g, layout, StringComparer.Ordinal).Compute();

      // With the default orientation, layers advance in +Y, so every source's centre must lie
      // above its target's.
      foreach (var e in g.Edges)
        Assert.True(layout.GetCentre(g.Source(e)).Y < layout.GetCentre(g.Target(e)).Y, e.ToString());

      var left = Boxes(g);
      // LeftToRight turns the layers onto the X axis, and the same source-before-target rule is
      // checked on x. This run also passes a null comparer.
      new RankLayoutAlgorithm<DGraph<string, Edge<string>>, string, Edge<string>>(g, left, null) { LayoutOrientation = i2.Notebook.NuGraphJ.Layout.Enums.LayoutOrientationEnum.LeftToRight }.Compute();
      foreach (var e in g.Edges)
        Assert.True(left.GetCentre(g.Source(e)).X < left.GetCentre(g.Target(e)).X, e.ToString());

      // Two components: no arc joins them, and the ranking still ends.
      var apart = Fill(new DGraph<string, Edge<string>>(), "ab cd");
      var apartLayout = Boxes(apart);
      // The ranking runs on a worker thread with a 10-second wait, so a ranking that never ends
      // fails the test instead of hanging the run.
      var task = Task.Run(() => new RankLayoutAlgorithm<DGraph<string, Edge<string>>, string, Edge<string>>(apart, apartLayout, StringComparer.Ordinal).Compute());
      Assert.True(task.Wait(TimeSpan.FromSeconds(10)), "the layout never returned");
      foreach (var e in apart.Edges)
        Assert.True(apartLayout.GetCentre(apart.Source(e)).Y < apartLayout.GetCentre(apart.Target(e)).Y, e.ToString());

      // Parallel edges give b more neighbours above than the widest layer has vertices.
      var multi = Fill(new DGraph<string, Edge<string>>(), "ab ab cb cb ae ce de af cf df");
      var multiLayout = Boxes(multi);
      new RankLayoutAlgorithm<DGraph<string, Edge<string>>, string, Edge<string>>(multi, multiLayout, StringComparer.Ordinal).Compute();
      foreach (var e in multi.Edges)
        Assert.True(multiLayout.GetCentre(multi.Source(e)).Y < multiLayout.GetCentre(multi.Target(e)).Y, e.ToString());

      // Vertices without edges share one layer, side by side.
      foreach (string vertices in new[] { "ab", "abc" })
      {
        var lone = new DGraph<string, Edge<string>>();
        foreach (char c in vertices) lone.AddVertex(c.ToString());
        var loneLayout = Boxes(lone);
        new RankLayoutAlgorithm<DGraph<string, Edge<string>>, string, Edge<string>>(lone, loneLayout, StringComparer.Ordinal).Compute();
        // Distinct x count equal to the vertex count means no two vertices share a column; one
        // distinct y means one layer. Both two and three vertices are tried.
        Assert.Equal(vertices.Length, lone.Vertices.Select(v => loneLayout.GetCentre(v).X).Distinct().Count());
        Assert.Single(lone.Vertices.Select(v => loneLayout.GetCentre(v).Y).Distinct());
      }
    }

    [Fact]
    public void PlanarRankLayoutOfAPlanarGraphHasNoCrossings()
    {
      // The cube graph is planar.
      var g = U("ab bc cd da ef fg gh he ae bf cg dh");
      var layout = Boxes(g);
      // The first edge is set as the base edge.
      new PlanarRankLayoutAlgorithm<UGraph<string, Edge<string>>, string, Edge<string>>(g, layout, StringComparer.Ordinal) { BaseEdge = g.Edges.First() }.Compute();

      // Eight distinct centres mean no two of the cube's vertices coincide.
      Assert.Equal(8, g.Vertices.Select(v => layout.GetCentre(v)).Distinct().Count());
      // Crossings ignores edges meeting at a shared vertex, so zero here means no two edges cross.
      Assert.Equal(0, Crossings(layout, g.Edges));

      // K5 is not planar; it is still laid out, on distinct places.
      var k5 = U("ab ac ad ae bc bd be cd ce de");
      var k5Layout = Boxes(k5);
      // BaseFlip is on; only distinct places are asserted, since K5 cannot be drawn without
      // crossings.
      new PlanarRankLayoutAlgorithm<UGraph<string, Edge<string>>, string, Edge<string>>(k5, k5Layout, StringComparer.Ordinal) { BaseFlip = true }.Compute();
      Assert.Equal(5, k5.Vertices.Select(v => k5Layout.GetCentre(v)).Distinct().Count());

      // Two vertices without an edge are still placed apart.
      var pair = new UGraph<string, Edge<string>>();
      pair.AddVertex("a");
      pair.AddVertex("b");
      var pairLayout = Boxes(pair);
      new PlanarRankLayoutAlgorithm<UGraph<string, Edge<string>>, string, Edge<string>>(pair, pairLayout, StringComparer.Ordinal).Compute();
      Assert.NotEqual(pairLayout.GetCentre("a"), pairLayout.GetCentre("b"));
    }

    [Fact]
    public void AnbHierarchyPutsEachVertexOneLayerBeyondTheVertexThatReachedIt()
    {
      // Rooted at a, the layers are {a}, {b, c} and {d, e, f}.
      var g = U("ab ac bd be cf");
      var layout = Boxes(g);
      new AnbHierarchyLayoutAlgorithm<UGraph<string, Edge<string>>, string, Edge<string>>(g, layout, new List<string> { "a" }, StringComparer.Ordinal) { LayoutHorizontally = false }.Compute();

      // With LayoutHorizontally off, layers step along Y, so a vertex's layer is read from its
      // centre's y.
      Func<string, double> layer = v => layout.GetCentre(v).Y;
      Assert.Equal(layer("b"), layer("c"));
      Assert.Equal(layer("d"), layer("f"));
      Assert.True(Math.Abs(layer("b") - layer("a")) > 0);
      // Layer 1 to layer 2 is the same step as layer 0 to layer 1.
      Assert.Equal(layer("b") - layer("a"), layer("d") - layer("b"), 9);
      // b, c, d and e must sit on four different places.
      Assert.Equal(4, new[] { "b", "c", "d", "e" }.Select(v => layout.GetCentre(v)).Distinct().Count());
    }

    [Fact]
    public void PeacockLayoutsSeparateVerticesAndPullNeighboursCloser()
    {
      var g = U("ab bc cd de ef");
      // Ordinal ordering yields each unordered pair once: 15 pairs for six vertices.
      var pairs = from v in g.Vertices from w in g.Vertices where string.CompareOrdinal(v, w) < 0 select Tuple.Create(v, w);
      // a, b and c form cluster "left" and d, e and f form "right"; only the clustered algorithm
      // uses this map.
      var groups = g.Vertices.ToDictionary(v => v, v => v.CompareTo("c") <= 0 ? "left" : "right");
      // Mode 0 is classic with ClassicMode on, 1 is classic with it off, and 2 is clustered.
      foreach (int mode in new[] { 0, 1, 2 })
      {
        var layout = Boxes(g);
        if (mode == 2)
          new ClusteredPeacockLayoutAlgorithm<UGraph<string, Edge<string>>, string, Edge<string>>(g, layout, groups).Compute();
        else
          new ClassicPeacockLayoutAlgorithm<UGraph<string, Edge<string>>, string, Edge<string>>(g, layout) { ClassicMode = mode == 0 }.Compute();

        Assert.Equal(6, g.Vertices.Select(v => layout.GetCentre(v)).Distinct().Count());
        Func<Tuple<string, string>, double> d = p => Dist(layout.GetCentre(p.Item1), layout.GetCentre(p.Item2));
        // This matches Vertex1 and Vertex2 in order. Every edge here is written smaller letter
        // first, as pairs are, so each edge matches exactly one pair.
        bool adjacent(Tuple<string, string> p) => g.Edges.Any(e => e.Vertex1 == p.Item1 && e.Vertex2 == p.Item2);
        // The 5 adjacent pairs must on average lie closer together than the 10 other pairs.
        Assert.True(pairs.Where(adjacent).Average(d) < pairs.Where(p => !adjacent(p)).Average(d), "mode " + mode);
      }
      // A graph with no vertices lays out without error.
      var empty = new UGraph<string, Edge<string>>();
      // The empty graph is run only through the two classic modes.
      foreach (int mode in new[] { 0, 1 })
        new ClassicPeacockLayoutAlgorithm<UGraph<string, Edge<string>>, string, Edge<string>>(empty, Boxes(empty)) { ClassicMode = mode == 0 }.Compute();
    }

    [Fact]
    public void ForceSolversRelaxASpringToItsLength()
    {
      foreach (int solver in new[] { 0, 1 })
      {
        var sim = new ForceSimulator(2, 50);
        // The third argument true keeps the anchor fixed; the first assertion below checks it
        // never moves.
        var anchor = sim.CreateItem(new double[] { 0, 0 }, new double[] { 1, 1 }, true);
        var free = sim.CreateItem(new double[] { 200, 0 }, new double[] { 1, 1 }, false);
        sim.AddSpring(new StandardSpring(anchor, free, 0.1, 50));
        ForceDirectedSolver s = solver == 0 ? new SteepestDescentSolver(sim, 0.001, 500) : (ForceDirectedSolver)new ConjugateGradientsSolver(sim, 500);
        // A solver stops once ImproveSolution returns true, or after 2000 calls.
        for (int i = 0; i < 2000 && !s.ImproveSolution(); i++) { }

        Assert.Equal(new double[] { 0, 0 }, anchor.Location);
        // The free item starts on the x axis with nothing pushing it sideways, so it must end
        // within 1 of 50 on x and stay at y 0.
        Assert.True(Math.Abs(free.Location[0] - 50) < 1 && Math.Abs(free.Location[1]) < 1e-6, "solver " + solver + ": " + free.Location[0] + "," + free.Location[1]);
      }

      // Under a steady pull, Runge-Kutta keeps the stored speed within its limit of 1.
      var pull = new ForceSimulator(2, 50);
      var fixedEnd = pull.CreateItem(new double[] { 0, 0 }, new double[] { 1, 1 }, true);
      // Starting 100000 away makes the spring pull very hard, so any speed limit would be reached
      // at once.
      var moving = pull.CreateItem(new double[] { 100000, 0 }, new double[] { 1, 1 }, false);
      pull.AddSpring(new StandardSpring(fixedEnd, moving, 0.1, 50));
      var rk = new RungeKuttaSolver(pull);
      for (int i = 0; i < 5; i++) rk.ImproveSolution();
      Assert.True(Math.Abs(moving.Velocity[0]) <= 1 + 1e-9, "speed " + moving.Velocity[0]);
    }

    [Fact]
    public void AnimationMiddleFrameLiesBetweenItsTwoLayouts()
    {
      var g = U("ab");
      var from = Boxes(g);
      var to = Boxes(g);
      to.SetCenter("a", 100, 0);
      // From the start layout, where everything is at the origin, a moves 100 in x and b moves 200
      // in y.
      to.SetCenter("b", 100, 200);
      var frames = new List<Tuple<NgPoint, NgPoint>>();
      var alg = new AnimatedLayoutAlgorithm<UGraph<string, Edge<string>>, string, Edge<string>>(g, from, to);
      // Each rendered frame adds one pair to frames: a's centre and b's centre.
      var renderer = new Renderer(g, frames);
      // Disposing the handle of an earlier attachment leaves this algorithm observed.
      IDisposable earlier = renderer.Attach(new AnimatedLayoutAlgorithm<UGraph<string, Edge<string>>, string, Edge<string>>(g, Boxes(g), to));
      using (renderer.Attach(alg))
      {
        earlier.Dispose();
        alg.Compute();
      }

      // At least three frames, so the middle frame at index Count / 2 is neither the first nor the
      // last.
      Assert.True(frames.Count >= 3);
      var middle = frames[frames.Count / 2];
      Assert.InRange(middle.Item1.X, 0, 100);
      Assert.InRange(middle.Item2.Y, 0, 200);
      // The last frame must show b at its target (100, 200).
      Assert.Equal(new NgPoint(100, 200), frames.Last().Item2);
      // The caller's layouts are left as they were.
      Assert.Equal(new NgPoint(0, 0), from.GetCentre("b"));
      // The target layout gains no control points from the animation.
      Assert.Equal(0, to.ControlPointCount(g.Edges.Single()));
    }

    class Renderer : RendererBase<UGraph<string, Edge<string>>, string, Edge<string>>
    {
      /// <summary>
      /// One entry per frame, shared with the test that reads it.
      /// </summary>
      readonly List<Tuple<NgPoint, NgPoint>> mFrames;
      /// <summary>
      /// Carries a's centre from DrawVertex to PostRender of the same frame, which relies on
      /// DrawVertex running before PostRender.
      /// </summary>
      NgPoint mA;
      public Renderer(UGraph<string, Edge<string>> g, List<Tuple<NgPoint, NgPoint>> frames) : base(g) { mFrames = frames; }
      protected override void PreRender(Layout<string, Edge<string>> layout) { }
      protected override void PostRender(Layout<string, Edge<string>> layout) { mFrames.Add(Tuple.Create(mA, layout.GetCentre("b"))); }
      protected override void DrawVertex(string v, Layout<string, Edge<string>> layout) { if (v == "a") mA = layout.GetCentre(v); }
      protected override void DrawEdge(Edge<string> e, Layout<string, Edge<string>> layout) { }
    }

    [Fact]
    public void AxialAlignmentTurnsADiagonalChainHorizontalAndTheDummyLayoutDoesNothing()
    {
      var g = U("ab bc cd");
      var layout = Boxes(g);
      int i = 0;
      // The chain runs along the diagonal at (0,0), (50,50), (100,100) and (150,150), so each link
      // is 50√2 long.
      foreach (string v in new[] { "a", "b", "c", "d" }) { layout.SetCenter(v, 50 * i, 50 * i); i++; }
      // The copy keeps the start positions to compare against after the dummy run.
      var before = new Layout<string, Edge<string>>(layout);
      new DummyLayoutAlgorithm<UGraph<string, Edge<string>>, string, Edge<string>>(g, layout).Compute();
      Assert.All(g.Vertices, v => Assert.Equal(before.GetCentre(v), layout.GetCentre(v)));

      new AxialAlignmentLayoutAlgorithm<UGraph<string, Edge<string>>, string, Edge<string>>(g, layout).Compute();
      Assert.All(g.Vertices, v => Assert.Equal(layout.GetCentre("a").Y, layout.GetCentre(v).Y, 6));
      // Three links of 50√2 ≈ 70.71 each, all laid along x, span about 212.13 from a to d.
      Assert.Equal(150 * Math.Sqrt(2), Math.Abs(layout.GetCentre("d").X - layout.GetCentre("a").X), 6);
    }

    [Fact]
    public void ControllersLayOutTwoComponentsApartWithTheirSelections()
    {
      // Component one is the triangle abc with the tail c-d-e.
      var g = U("ab bc ca cd de");
      // Fill adds the second component x-y-z to the existing graph.
      Fill(g, "xy yz");
      var x = new[] { "x", "y", "z" };
      var first = new[] { "a", "b", "c", "d", "e" };
      var packing = new ComponentLayoutSettings();

      // Circular: the selected vertex c is the centre of its component's ring.
      var layout = Boxes(g);
      // With UseCentralVertex on, the selected vertex c becomes its component's centre.
      new CircularLayoutController<UGraph<string, Edge<string>>, string, Edge<string>>(g, layout, StringComparer.Ordinal, new List<string> { "c" },
        new CircularLayoutSettings { UseCentralVertex = true }, packing, NgCancellationToken.None).Compute();
      var centre = layout.GetCentre("c");
      var radii = new[] { "a", "b", "d", "e" }.Select(v => Dist(layout.GetCentre(v), centre)).ToList();
      Assert.All(radii, r => Assert.Equal(radii[0], r, 9));
      Assert.False(Overlap(Box(layout, first), Box(layout, x)));

      // Component packing alone keeps each component's shape.
      layout = Boxes(g);
      // y starts 40 below x, and packing must keep that offset.
      layout.SetCenter("y", 0, 40);
      new ComponentLayoutController<UGraph<string, Edge<string>>, string, Edge<string>>(g, layout, StringComparer.Ordinal, packing, NgCancellationToken.None).Compute();
      Assert.Equal(40, layout.GetCentre("y").Y - layout.GetCentre("x").Y, 9);
      Assert.False(Overlap(Box(layout, first), Box(layout, x)));

      // Rank: the selected root d is on the first layer of its component.
      layout = Boxes(g);
      new RankLayoutController<UGraph<string, Edge<string>>, string, Edge<string>>(g, layout, StringComparer.Ordinal, new List<string> { "d" }, null,
        new RankLayoutSettings(), packing, NgCancellationToken.None).Compute();
      // Every other vertex of d's component lies on a later layer, below d.
      Assert.All(new[] { "a", "b", "c", "e" }, v => Assert.True(layout.GetCentre("d").Y < layout.GetCentre(v).Y, v));
      Assert.False(Overlap(Box(layout, first), Box(layout, x)));

      // Planar rank, with the selected edge as its component's base edge.
      layout = Boxes(g);
      // The selection here is a list of edges rather than vertices.
      new PlanarRankLayoutController<UGraph<string, Edge<string>>, string, Edge<string>>(g, layout, StringComparer.Ordinal, new List<Edge<string>> { g.Edges.First() },
        new PlanarRankLayoutSettings(), packing, NgCancellationToken.None).Compute();
      // Crossings is counted over both components' edges together.
      Assert.Equal(0, Crossings(layout, g.Edges));
      Assert.False(Overlap(Box(layout, first), Box(layout, x)));
    }
  }
}
