/*
 * Exposes each edge's geometry in a Layout as a string property. Reading formats the stored
 * EdgeGeometry, and writing parses text and stores the result, throwing InvalidGeometryException
 * if the text does not parse. The default value string comes from the given default geometry.
 */
using System;
using i2.Notebook.NuGraphJ.Graphs.Concepts;
using i2.Notebook.NuGraphJ.Graphs.Serialization;

namespace i2.Notebook.NuGraphJ.Layout.Serialization
{
  public sealed class EdgeGeometryPropertyHandler<TVertex, TEdge> :
      PropertyHandler<TEdge>
    where TEdge : IEdge<TVertex>
  {
    private readonly Layout<TVertex, TEdge> mVisitedLayout;

    public EdgeGeometryPropertyHandler(string name,
        Layout<TVertex, TEdge> visitedLayout) : this(name, visitedLayout, new EdgeGeometry()) {}

    public EdgeGeometryPropertyHandler(string name,
        Layout<TVertex, TEdge> visitedLayout,
        EdgeGeometry defaultGeometry) : base(name, (NgTryFunc<TEdge, string>)null, null, defaultGeometry.ToString())
    {
      mVisitedLayout = visitedLayout;

      // The delegates use the instance field, which a base-constructor argument cannot reference,
      // so the base gets null and the real handlers are installed afterwards. An edge with no
      // stored geometry reads as "" and reports false.
      NgTryFunc<TEdge, string> tryGetValue = delegate(TEdge e, out string result) {
        result = "";
				EdgeGeometry gm;
        if (!mVisitedLayout.TryGetGeometry(e, out gm))
          return false;
        result = gm.ToString();
        return true;
      };
      Action<TEdge, string> setValue = delegate(TEdge e, string value)
			{
				EdgeGeometry gm;
				if (!EdgeGeometry.TryParse(value, out gm))
				{
					throw new InvalidGeometryException("Cannot parse edge geometry string");
				}
				mVisitedLayout[e] = gm;
			};
      InstallStringHandlers(tryGetValue, setValue);
    }
  }
}
