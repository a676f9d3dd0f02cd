/*
 * Round-trip and parsing tests for the Pajek, SGF, edge-list and Pajek report formats. Each test
 * writes a small graph to text in memory through Write, reads that text back through Reader into a
 * fresh graph, and compares vertices, edges and property dictionaries. Property values travel
 * through handlers that pair a name with a dictionary or selection list and a default: the
 * serializer reads from them and the deserializer fills them. Malformed inputs must raise each
 * format's own exception type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using i2.Notebook.NuGraphJ.Graphs.Representations;
using i2.Notebook.NuGraphJ.Graphs.Serialization;
using i2.Notebook.NuGraphJ.Graphs.Serialization.Edgelist;
using i2.Notebook.NuGraphJ.Graphs.Serialization.Pajek;
using i2.Notebook.NuGraphJ.Graphs.Serialization.Sgf;
using Xunit;

namespace NuGraphJ.Tests
{
  public class SerializationTests
  {
    /// <summary>
    /// Runs a serializer against an in-memory stream and returns what it wrote, decoded as UTF-8.
    /// </summary>
    static string Write(Action<StreamWriter> serialize)
    {
      var stream = new MemoryStream();
      // Disposing the writer flushes its buffered text into the stream before the bytes are taken.
      // MemoryStream.ToArray still returns the bytes after the stream is closed.
      using (var writer = new StreamWriter(stream)) serialize(writer);
      return Encoding.UTF8.GetString(stream.ToArray());
    }

    /// <summary>
    /// Wraps the UTF-8 bytes of the text in a new stream, so each parse starts at position zero.
    /// </summary>
    static StreamReader Reader(string text)
    {
      return new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(text)));
    }

    /// <summary>
    /// Edge factory for the deserializers. The third argument is dropped, and the edge is built
    /// from its source and target alone.
    /// </summary>
    static Edge<string> NewEdge(string s, string t, string id) { return new Edge<string>(s, t); }

    [Fact]
    public void PajekRoundTripKeepsNamesArcsAndWeights()
    {
      var g = new BGraph<string, Edge<string>>();
      // The space in "a z" checks that a name containing whitespace survives as a Pajek label.
      foreach (var v in new[] { "a z", "b", "c" }) g.AddVertex(v);
      Edge<string> ab = new Edge<string>("a z", "b"), cb = new Edge<string>("c", "b");
      g.AddEdges(new[] { ab, cb });
      // Reversing c->b turns it into b->c, so the file must carry the arc's direction.
      g.ReverseEdge(cb);
      // Only ab has a weight, so cb is written with the handler's default of 1.0.
      var weights = new Dictionary<Edge<string>, double> { { ab, 2.5 } };
      string text = Write(w => new PajekSerializer<BGraph<string, Edge<string>>, string, Edge<string>>(
        g, v => v, new DictionaryPropertyHandler<Edge<string>>("weight", weights, 1.0)).Serialize(w));

      var read = new BGraph<string, Edge<string>>();
      var labels = new Dictionary<string, string>();
      var readWeights = new Dictionary<Edge<string>, double>();
      // The vertex ids read back are "1", "2" and "3", and the original names land in labels under
      // those ids. With "a z" as 1, b as 2 and c as 3, the reversed edge reads as 2->3.
      new PajekDeserializer<BGraph<string, Edge<string>>, string, Edge<string>>(read, id => id, NewEdge,
        new DictionaryPropertyHandler<string>("label", labels, ""),
        new DictionaryPropertyHandler<Edge<string>>("weight", readWeights, 0.0)).Deserialize(Reader(text));

      Assert.Equal(new[] { "a z", "b", "c" }, new[] { "1", "2", "3" }.Select(id => labels[id]));
      Assert.Equal(new[] { "1->2", "2->3" }, read.Edges.Select(e => e.ToString()));
      // The reader's default of 0.0 never shows here, because both weights were written out.
      Assert.Equal(new[] { 2.5, 1.0 }, read.Edges.Select(e => readWeights[e]));

      var bare = new DGraph<string, Edge<string>>();
      // A file with no labels and no weights also reads with no property handlers at all.
      new PajekDeserializer<DGraph<string, Edge<string>>, string, Edge<string>>(bare, id => id, NewEdge)
        .Deserialize(Reader("*Network test\n*Vertices 2\n1\n2\n*Arcs\n1 2\n"));
      Assert.Equal(new[] { "1->2" }, bare.Edges.Select(e => e.ToString()));

      // The section still open at the end of the file is ended too.
      Assert.Equal(new[] { "vertices", "arcs" }, new SectionEnds("*Vertices 2\n1\n2\n*Arcs\n1 2\n").Ends);
    }

    /// <summary>
    /// Records which section-end callbacks the parser fires, in order. Parse runs from the
    /// constructor, so Ends is complete once construction returns.
    /// </summary>
    private sealed class SectionEnds : PajekFileParser
    {
      public readonly List<string> Ends = new List<string>();
      public SectionEnds(string text) : base(Reader(text)) { Parse(); }
      protected override void OnEndVertices() { Ends.Add("vertices"); }
      protected override void OnEndArcs() { Ends.Add("arcs"); }
    }

    [Fact]
    public void SgfRoundTripKeepsIdentitiesAndProperties()
    {
      var g = new UGraph<string, Edge<string>>();
      foreach (var v in new[] { "a", "b", "c" }) g.AddVertex(v);
      Edge<string> ab = new Edge<string>("a", "b"), bc = new Edge<string>("b", "c");
      g.AddEdges(new[] { ab, bc });
      // Edge ids are the two endpoint names joined together, for example "ab".
      var serializer = new SgfSerializer<UGraph<string, Edge<string>>, string, Edge<string>>(g, v => v, e => e.Vertex1 + e.Vertex2);
      serializer.AddVertexPropertyHandler(new SelectionListPropertyHandler<string>("selected", new List<string> { "b" }));
      // The comma inside "x, y" checks that a value containing a comma comes back whole. Edge bc
      // has no entry and is written as "none".
      serializer.AddEdgePropertyHandler(new DictionaryPropertyHandler<Edge<string>>("name", new Dictionary<Edge<string>, string> { { ab, "x, y" } }, "none"));
      string text = Write(serializer.Serialize);

      var read = new UGraph<string, Edge<string>>();
      var selected = new List<string>();
      var names = new Dictionary<Edge<string>, string>();
      var deserializer = new SgfDeserializer<UGraph<string, Edge<string>>, string, Edge<string>>(read, id => id, NewEdge);
      deserializer.AddVertexPropertyHandler(new SelectionListPropertyHandler<string>("selected", selected));
      deserializer.AddEdgePropertyHandler(new DictionaryPropertyHandler<Edge<string>>("name", names, ""));
      deserializer.Deserialize(Reader(text));

      Assert.Equal(new[] { "a", "b", "c" }, read.Vertices);
      Assert.Equal(new[] { "b" }, selected);
      Assert.Equal(2, read.EdgeCount);
      Assert.Equal(new[] { "x, y", "none" }, read.Edges.Select(e => names[e]));
    }

    [Fact]
    public void SgfLeavesAMissingLastPropertyMissingOnTheWayBack()
    {
      var g = new DGraph<string, Edge<string>>();
      foreach (var v in new[] { "a", "b" }) g.AddVertex(v);
      Edge<string> ab = new Edge<string>("a", "b"), ba = new Edge<string>("b", "a");
      g.AddEdges(new[] { ab, ba });
      var serializer = new SgfSerializer<DGraph<string, Edge<string>>, string, Edge<string>>(g, v => v, e => e.Vertex1 + e.Vertex2);
      // With this off, a vertex or edge with no entry gets an empty field instead of the handler's
      // default.
      serializer.SerializeMissingPropertiesAsDefault = false;
      serializer.AddVertexPropertyHandler(new DictionaryPropertyHandler<string>("p", new Dictionary<string, int> { { "a", 5 }, { "b", 6 } }, 0));
      serializer.AddVertexPropertyHandler(new DictionaryPropertyHandler<string>("q", new Dictionary<string, int> { { "b", 7 } }, 0));
      serializer.AddEdgePropertyHandler(new DictionaryPropertyHandler<Edge<string>>("w", new Dictionary<Edge<string>, double> { { ab, 2 } }, 1.0));
      string text = Write(serializer.Serialize);
      // Vertex a has p=5 but no q, so its record ends in an empty field. Carriage returns are
      // removed so the check holds whichever line ending the writer uses.
      Assert.Contains("\"a\",5,\n", text.Replace("\r", ""));

      var read = new DGraph<string, Edge<string>>();
      var p = new Dictionary<string, int>();
      var q = new Dictionary<string, int>();
      var w = new Dictionary<Edge<string>, double>();
      var deserializer = new SgfDeserializer<DGraph<string, Edge<string>>, string, Edge<string>>(read, id => id, NewEdge);
      // Empty fields then leave the dictionaries without an entry, instead of filling in 0 or 1.0.
      deserializer.DeserializeMissingPropertiesAsDefault = false;
      deserializer.AddVertexPropertyHandler(new DictionaryPropertyHandler<string>("p", p, 0));
      deserializer.AddVertexPropertyHandler(new DictionaryPropertyHandler<string>("q", q, 0));
      deserializer.AddEdgePropertyHandler(new DictionaryPropertyHandler<Edge<string>>("w", w, 1.0));
      deserializer.Deserialize(Reader(text));

      Assert.Equal(new[] { 5, 6 }, read.Vertices.Select(v => p[v]));
      Assert.Equal(new[] { "b" }, q.Keys);
      Assert.Equal(7, q["b"]);
      // Edge b->a was written without a weight, so w holds only the entry for a->b.
      Assert.Equal(new[] { 2.0 }, w.Values);
      Assert.Equal("a", w.Keys.Single().Vertex1);
    }

    [Fact]
    public void EdgelistReadSkipsSelfLoopsAndDefaultsMissingWeights()
    {
      var g = new DGraph<string, Edge<string>>();
      var weights = new Dictionary<Edge<string>, double>();
      var reader = new EdgelistDeserializer<DGraph<string, Edge<string>>, string, Edge<string>>(g, id => id, NewEdge,
        null, new DictionaryPropertyHandler<Edge<string>>("weight", weights, 1.0));
      // Lines starting with # are skipped, and fields are split on a space, a tab or a comma. "1
      // 2" has no weight column and takes the default of 1.0. "3,3" is a self loop that is counted
      // but not added.
      reader.Deserialize(Reader("# Nodes: 3 Edges: 3\n1 2\n# comment\n2\t3\t0.5\n3,3\n"));

      // Vertex 3 still appears because of the edge 2->3.
      Assert.Equal(new[] { "1", "2", "3" }, g.Vertices);
      Assert.Equal(1, reader.SelfLoopCount);
      Assert.Equal(new[] { "1->2", "2->3" }, g.Edges.Select(e => e.ToString()));
      Assert.Equal(new[] { 1.0, 0.5 }, g.Edges.Select(e => weights[e]));

      var g2 = new DGraph<string, Edge<string>>();
      // Both handlers may be null. Runs of spaces, and a comma followed by a space, also separate
      // the fields.
      new EdgelistDeserializer<DGraph<string, Edge<string>>, string, Edge<string>>(g2, id => id, NewEdge, null, null)
        .Deserialize(Reader("# Nodes: 3  Edges: 2\n1  2\n2, 3\n"));
      Assert.Equal(new[] { "1->2", "2->3" }, g2.Edges.Select(e => e.ToString()));
    }

    [Fact]
    public void MalformedFilesRaiseTheFormatExceptions()
    {
      var g = new DGraph<string, Edge<string>>();
      var pajek = new PajekDeserializer<DGraph<string, Edge<string>>, string, Edge<string>>(g, id => id, NewEdge);
      // The vertex list parses, but the parser rejects the section that follows it.
      Assert.Throws<PajekFileFormatException>(() => pajek.Deserialize(Reader("*Vertices 1\n1 \"a\"\n*Nodes\n")));

      var sgf = new SgfDeserializer<DGraph<string, Edge<string>>, string, Edge<string>>(g, id => id, NewEdge);
      // A file whose first line is not the *sgf header, and an empty file, are both refused.
      Assert.Throws<SgfFileFormatException>(() => sgf.Deserialize(Reader("*graph\n")));
      Assert.Throws<SgfFileFormatException>(() => sgf.Deserialize(Reader("")));
      const string head = "*sgf\n*graph-attributes\n*vertex-attributes\n*edge-attributes\n";
      // The last two inputs reuse a valid header and then break the records that follow it.
      Assert.Throws<SgfFileFormatException>(() => sgf.Deserialize(Reader(head + "*vertex-records\n\"a\",1\n")));
      Assert.Throws<SgfFileFormatException>(() => sgf.Deserialize(Reader(head + "*vertex-records\n\"p\"\n*edges\n")));
    }

    [Fact]
    public void PajekReportFileRoundTripsAVertexAttribute()
    {
      var g = new UGraph<string, Edge<string>>();
      foreach (var v in new[] { "a b", "c" }) g.AddVertex(v);
      // GetTempFileName creates an empty file. The finally block deletes it whether or not the
      // assertions pass.
      string path = Path.GetTempFileName();
      try
      {
        var values = new Dictionary<string, double> { { "a b", 0.5 }, { "c", 2 } };
        // The vertex name "a b" contains a space, which checks that each report line keeps a
        // vertex's name apart from its value.
        PajekUtilities.DumpToReportFile<UGraph<string, Edge<string>>, string, Edge<string>>(path, g, v => v, v => values[v]);
        var read = new Dictionary<string, double>();
        PajekUtilities.LoadFromReportFile<UGraph<string, Edge<string>>, string, Edge<string>>(path, g, v => v, (v, x) => read[v] = x);
        // Both dictionaries must have the same keys and values: 0.5 for "a b" and 2 for "c".
        Assert.Equal(values, read);
      }
      finally
      {
        File.Delete(path);
      }
    }
  }
}
