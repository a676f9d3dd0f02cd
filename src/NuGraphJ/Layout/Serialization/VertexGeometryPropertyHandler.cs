/*
 * Exposes each vertex's geometry in a Layout as a string property. Reading formats the stored
 * VertexGeometry, and writing parses text and stores it, throwing InvalidGeometryException on text
 * that does not parse. The default value string is taken from the given default geometry.
 */
using System;
using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Graphs.Serialization;

namespace i2.Notebook.NuGraphJ.Layout.Serialization
{
  public sealed class VertexGeometryPropertyHandler<TVertex, TEdge> :
      PropertyHandler<TVertex>
    where TEdge : IEdge<TVertex>
  {
    private readonly Layout<TVertex, TEdge> mVisitedLayout;

    public VertexGeometryPropertyHandler(string name,
        Layout<TVertex, TEdge> visitedLayout) : this(name, visitedLayout, new VertexGeometry()) {}

    public VertexGeometryPropertyHandler(string name,
        Layout<TVertex, TEdge> visitedLayout,
        VertexGeometry defaultGeometry) : base(name, (NgTryFunc<TVertex, string>)null, null, defaultGeometry.ToString())
    {
      mVisitedLayout = visitedLayout;

      // The delegates use the instance field, which a base-constructor argument cannot reference,
      // so they are installed after the base call. A vertex with no stored geometry reads as ""
      // and reports false.
      NgTryFunc<TVertex, string> tryGetValue = delegate(TVertex v, out string result) {
        result = "";
				VertexGeometry geom;
				if (!mVisitedLayout.TryGetGeometry(v, out geom))
          return false;
        result = geom.ToString();
        return true;
      };
      Action<TVertex, string> setValue = delegate(TVertex v, string value)
			{
				VertexGeometry geom;
				if (!VertexGeometry.TryParse(value, out geom))
				{
					throw new InvalidGeometryException("Cannot parse vertex geometry string");
				}
				mVisitedLayout[v] = geom;
			};
      InstallStringHandlers(tryGetValue, setValue);
    }
  }
}
