/*
 * Checks the Pajek, SGF, edgelist and SNAP formats by writing small graphs to text and reading
 * text back into new graphs. Write captures what a serializer emits, and Reader turns a string
 * into a stream. On both sides, PropertyHandler pairs a property name with a map and a default
 * value. The last test feeds in malformed text and checks which exception each reader raises.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using i2.Notebook.NuGraph.Collections;
using i2.Notebook.NuGraph.Representations;
using i2.Notebook.NuGraph.Serialization;
using i2.Notebook.NuGraph.Serialization.Edgelist;
using i2.Notebook.NuGraph.Serialization.Pajek;
using i2.Notebook.NuGraph.Serialization.Sgf;
using i2.Notebook.NuGraph.Serialization.Snap;
using Xunit;

namespace NuGraph.Tests
{
  public class SerializationTests
  {
    static StreamReader Reader(string text)
    {
      // The text is encoded as UTF-8 bytes behind the reader.
      return new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(text)));
    }

    static string Write(Action<StreamWriter> serialize)
    {
      var stream = new MemoryStream();
      // Disposing the writer flushes its buffer into the stream before the bytes are read; ToArray
      // still works on the closed MemoryStream.
      using (var writer = new StreamWriter(stream))
        serialize(writer);
      return Encoding.UTF8.GetString(stream.ToArray());
    }

    /// <summary>
    /// The id is ignored, so an edge is made only from its two end vertices.
    /// </summary>
    static Edge<string> MakeEdge(string u, string v, string id) { return new Edge<string>(u, v); }

    static string Describe(BidirectionalGraph<string, Edge<string>> g, IDictionary<string, string> names)
    {
      // Writes each edge as source>target, with both ends mapped through names, in edge order.
      return string.Join(" ", g.Edges.Select(e => names[g.Source(e)] + ">" + names[g.Target(e)]));
    }

    [Fact]
    public void PajekWritesAGraphAndReadsItBack()
    {
      var g = new BidirectionalGraph<string, Edge<string>>();
      foreach (var v in new[] { "a", "b", "c" }) g.AddVertex(v);
      var ab = new Edge<string>("a", "b"); var cb = new Edge<string>("c", "b");
      g.AddEdge(ab); g.AddEdge(cb);
      var weights = new PropertyMap<Edge<string>, double> { { ab, 2 }, { cb, 3 } };

      // Vertices get their labels from v => v, and arcs get the weight property, with 1.0 for any
      // edge that has none.
      string text = Write(w => new PajekSerializer<BidirectionalGraph<string, Edge<string>>, string, Edge<string>>(
        g, v => v, new PropertyHandler<Edge<string>>("weight", weights, 1.0)).Serialize(w));
      // Line breaks become "|" so the check does not depend on the platform's line ending;
      // vertices are numbered 1 to 3 in order, and each arc is written as source number, target
      // number, weight.
      Assert.Equal("*Vertices 3|1   \"a\"|2   \"b\"|3   \"c\"|*Arcs|1   2   2|3   2   3|",
        text.Replace("\r", "").Replace("\n", "|"));

      var read = new BidirectionalGraph<string, Edge<string>>();
      var labels = new PropertyMap<string, string>();
      var readWeights = new PropertyMap<Edge<string>, double>();
      // The label map brings back a, b and c for the read vertices, so Describe can name the ends.
      new PajekDeserializer<BidirectionalGraph<string, Edge<string>>, string, Edge<string>>(read, id => id, MakeEdge,
        new PropertyHandler<string>("label", labels, ""), new PropertyHandler<Edge<string>>("weight", readWeights, 1.0))
        .Deserialize(Reader(text));
      Assert.Equal("a>b c>b", Describe(read, labels));
      Assert.Equal(new[] { 2.0, 3.0 }, read.Edges.Select(e => readWeights[e]));

      var bare = new BidirectionalGraph<string, Edge<string>>();
      new PajekDeserializer<BidirectionalGraph<string, Edge<string>>, string, Edge<string>>(bare, id => id, MakeEdge)
        .Deserialize(Reader("*Network test\n*Vertices 2\n1\n2\n*Arcs\n1 2\n"));
      Assert.Equal(new[] { "1>2" }, bare.Edges.Select(e => bare.Source(e) + ">" + bare.Target(e)));

      // The section still open at the end of the file is ended too.
      Assert.Equal(new[] { "vertices", "arcs" }, new SectionEnds("*Vertices 2\n1\n2\n*Arcs\n1 2\n").Ends);
    }

    private sealed class SectionEnds : PajekFileParser
    {
      /// <summary>
      /// Records each end-of-section callback in the order the parser calls it.
      /// </summary>
      public readonly List<string> Ends = new List<string>();
      /// <summary>
      /// Parsing runs in the constructor, so Ends is already filled when the constructor returns.
      /// </summary>
      public SectionEnds(string text) : base(Reader(text)) { Parse(); }
      protected override void OnEndVertices() { Ends.Add("vertices"); }
      protected override void OnEndArcs() { Ends.Add("arcs"); }
    }

    [Fact]
    public void SgfWritesAGraphWithAttributesAndReadsItBackThroughPropertyHandlers()
    {
      var g = new BidirectionalGraph<string, Edge<string>>();
      g.AddVertex("a"); g.AddVertex("b");
      var ab = new Edge<string>("a", "b");
      g.AddEdge(ab);
      var colours = new PropertyMap<string, string> { { "a", "red" } };
      var weights = new PropertyMap<Edge<string>, double> { { ab, 4 } };
      // Vertex ids are the vertices themselves, and every edge gets the id e1.
      var serializer = new SgfSerializer<BidirectionalGraph<string, Edge<string>>, string, Edge<string>>(g, v => v, e => "e1");
      serializer.AddPropertyHandler(new PropertyHandler<string>("colour", colours, "none"));
      serializer.AddPropertyHandler(new PropertyHandler<Edge<string>>("weight", weights, 1.0));
      // A graph attribute whose name and value contain commas; only the vertex and edge properties
      // are checked after reading.
      serializer.AddGraphAttribute("size, shape", SgfAttributeType.String, "big, round");
      string text = Write(serializer.Serialize);

      var read = new BidirectionalGraph<string, Edge<string>>();
      var readColours = new PropertyMap<string, string>();
      var readWeights = new PropertyMap<Edge<string>, double>();
      var deserializer = new SgfDeserializer<BidirectionalGraph<string, Edge<string>>, string, Edge<string>>(read, id => id, MakeEdge);
      deserializer.AddPropertyHandler(new PropertyHandler<string>("colour", readColours, "none"));
      deserializer.AddPropertyHandler(new PropertyHandler<Edge<string>>("weight", readWeights, 1.0));
      deserializer.Deserialize(Reader(text));

      Assert.Equal(new[] { "a", "b" }, read.Vertices);
      Assert.Equal("red", readColours["a"]);
      // b had no colour, so it comes back with the handler's default.
      Assert.Equal("none", readColours["b"]);
      var e = Assert.Single(read.Edges);
      Assert.Equal("a", read.Source(e));
      Assert.Equal(4.0, readWeights[e]);
    }

    [Fact]
    public void SgfLeavesAMissingLastPropertyMissingOnTheWayBack()
    {
      var g = new BidirectionalGraph<string, Edge<string>>();
      g.AddVertex("a"); g.AddVertex("b");
      var ab = new Edge<string>("a", "b"); var ba = new Edge<string>("b", "a");
      g.AddEdge(ab); g.AddEdge(ba);
      var p = new PropertyMap<string, int> { { "a", 5 }, { "b", 6 } };
      var q = new PropertyMap<string, int> { { "b", 7 } };
      var w = new PropertyMap<Edge<string>, double> { { ab, 2 } };
      var serializer = new SgfSerializer<BidirectionalGraph<string, Edge<string>>, string, Edge<string>>(g, v => v, e => g.Source(e) + g.Target(e));
      // Missing values are written as empty fields instead of as defaults.
      serializer.SerializeMissingPropertiesAsDefault = false;
      serializer.AddPropertyHandler(new PropertyHandler<string>("p", p, 0));
      serializer.AddPropertyHandler(new PropertyHandler<string>("q", q, 0));
      serializer.AddPropertyHandler(new PropertyHandler<Edge<string>>("w", w, 1.0));
      string text = Write(serializer.Serialize);
      // a has p = 5 but no q, and q is its last property, so the record ends in an empty field
      // after the comma.
      Assert.Contains("\"a\",5,\n", text.Replace("\r", ""));

      var read = new BidirectionalGraph<string, Edge<string>>();
      var readP = new PropertyMap<string, int>();
      var readQ = new PropertyMap<string, int>();
      var readW = new PropertyMap<Edge<string>, double>();
      var deserializer = new SgfDeserializer<BidirectionalGraph<string, Edge<string>>, string, Edge<string>>(read, id => id, MakeEdge);
      // Empty fields are left out of the maps instead of being read as defaults.
      deserializer.DeserializeMissingPropertiesAsDefault = false;
      deserializer.AddPropertyHandler(new PropertyHandler<string>("p", readP, 0));
      deserializer.AddPropertyHandler(new PropertyHandler<string>("q", readQ, 0));
      deserializer.AddPropertyHandler(new PropertyHandler<Edge<string>>("w", readW, 1.0));
      deserializer.Deserialize(Reader(text));

      Assert.Equal(new[] { 5, 6 }, read.Vertices.Select(v => readP[v]));
      Assert.Equal(7, readQ["b"]);
      // a's empty q field adds no entry, and neither does ba's empty weight below.
      Assert.False(readQ.ContainsKey("a"));
      Assert.Equal(2.0, readW[read.Edges.First()]);
      Assert.False(readW.ContainsKey(read.Edges.Last()));
    }

    [Fact]
    public void EdgelistReadsEdgesWithOptionalWeights()
    {
      var g = new UGraph<string, Edge<string>>();
      var weights = new PropertyMap<Edge<string>, double>();
      var deserializer = new EdgelistDeserializer<UGraph<string, Edge<string>>, string, Edge<string>>(g, id => id, MakeEdge,
        new PropertyHandler<Edge<string>>("weight", weights, 1.0));
      // The line starting with # is skipped; a b has weight 5, b c gets the default of 1, and the
      // loop c c adds c but no edge, only raising SelfLoopCount to 1.
      deserializer.Deserialize(Reader("# Nodes: 3 Edges: 3\na b 5\nb c\nc c\n"));
      Assert.Equal(new[] { "a", "b", "c" }, g.Vertices);
      Assert.Equal(new[] { 5.0, 1.0 }, g.Edges.Select(e => weights[e]));
      Assert.Equal(1, deserializer.SelfLoopCount);

      var g2 = new UGraph<string, Edge<string>>();
      // Two spaces between b and c still separate the two ends.
      new EdgelistDeserializer<UGraph<string, Edge<string>>, string, Edge<string>>(g2, id => id, MakeEdge).Deserialize(Reader("# Nodes: 3\na b\nb  c\n"));
      Assert.Equal(new[] { "a", "b", "c" }, g2.Vertices);
    }

    [Fact]
    public void SnapReadsATabSeparatedEdgeList()
    {
      var g = new BidirectionalGraph<string, Edge<string>>();
      new SnapDeserializer<BidirectionalGraph<string, Edge<string>>, string, Edge<string>>(g, id => id, MakeEdge)
        .Deserialize(Reader("# Directed graph\n# Nodes: 3 Edges: 2\n1\t2\n3\t1\n"));
      Assert.Equal(new[] { "1", "2", "3" }, g.Vertices);
      Assert.Equal(new[] { "1>2", "3>1" }, g.Edges.Select(e => g.Source(e) + ">" + g.Target(e)));
    }

    [Fact]
    public void MalformedInputRaisesTheFormatExceptions()
    {
      var g = new BidirectionalGraph<string, Edge<string>>();
      // The vertex record has a field after the id, but no vertex attributes are declared.
      string sgf = "*sgf\n*graph-attributes\n*vertex-attributes\n*edge-attributes\n*vertex-records\n\"a\",extra\n*edge-records\n";
      var ex = Assert.Throws<SgfFileFormatException>(() =>
        new SgfDeserializer<BidirectionalGraph<string, Edge<string>>, string, Edge<string>>(g, id => id, MakeEdge).Deserialize(Reader(sgf)));
      Assert.Equal("Invalid vertex record", ex.Message);
      // Text without the *sgf header is rejected, and so is empty text below.
      Assert.Throws<SgfFileFormatException>(() =>
        new SgfDeserializer<BidirectionalGraph<string, Edge<string>>, string, Edge<string>>(g, id => id, MakeEdge).Deserialize(Reader("graph\n")));
      Assert.Throws<SgfFileFormatException>(() =>
        new SgfDeserializer<BidirectionalGraph<string, Edge<string>>, string, Edge<string>>(g, id => id, MakeEdge).Deserialize(Reader("")));
      // A line with only one end is not an edge.
      Assert.Throws<FormatException>(() =>
        new SnapDeserializer<BidirectionalGraph<string, Edge<string>>, string, Edge<string>>(g, id => id, MakeEdge).Deserialize(Reader("1\n")));
      // An unknown section name is rejected.
      Assert.Throws<InvalidDataException>(() =>
        new PajekDeserializer<BidirectionalGraph<string, Edge<string>>, string, Edge<string>>(g, id => id, MakeEdge).Deserialize(Reader("*Nonsense 3\n")));
    }
  }
}
