/*
 * Stores the drawn shape of one edge: two endpoints, an ordered list of control points between
 * them, and one or more LinkInfo records. Each LinkInfo's LabelSegment indexes a polyline segment,
 * where n control points give segments 0..n. The methods that insert, remove, clear or reverse
 * control points renumber LabelSegment so each label stays on the same stretch of line. A single
 * default LinkInfo acts as a placeholder until the first AddLink. ToString and TryParse share a
 * "POLYLINE,x1,y1,...,x2,y2" form that uses invariant culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using i2.Notebook.NuGraphJ;
using i2.Notebook.NuGraphJ.Graphs.Serialization;

namespace i2.Notebook.NuGraphJ.Layout
{
  public class EdgeGeometry
	{
    List<NgPoint> mControlPoints;
    NgVector mEndPoint1;
    NgVector mEndPoint2;
    /// <summary>
    /// True while the only entry in mLinkInfos is the placeholder created by the parameterless
    /// constructor.
    /// </summary>
    bool mDefaultLinkInfo;
    int mLinkFanOut;
    List<LinkInfo> mLinkInfos;

		public EdgeGeometry()
		{
      mEndPoint1 = new NgVector(0, 0);
      mEndPoint2 = new NgVector(0, 0);
      mControlPoints = new List<NgPoint>();
      mLinkInfos = new List<LinkInfo>();
      mLinkInfos.Add(new LinkInfo());
      mDefaultLinkInfo = true;
      mLinkFanOut = 0;
    }

    /// <summary>
    /// GetControlPoints and GetLinks build new lists, and new LinkInfo objects, so label edits on
    /// the copy do not affect the source.
    /// </summary>
    public EdgeGeometry(EdgeGeometry edgeGeometry)
    {
      mEndPoint1 = edgeGeometry.EndPoint1;
      mEndPoint2 = edgeGeometry.EndPoint2;
      mControlPoints = edgeGeometry.GetControlPoints();
      mLinkInfos = edgeGeometry.GetLinks();
      mDefaultLinkInfo = edgeGeometry.mDefaultLinkInfo;
      mLinkFanOut = edgeGeometry.LinkFanOut;
    }

    public NgVector EndPoint1
    {
      get { return mEndPoint1; }
      set { mEndPoint1 = value; }
    }

    public NgVector EndPoint2
    {
      get { return mEndPoint2; }
      set { mEndPoint2 = value; }
    }

    public int ControlPointCount
		{
      get { return mControlPoints.Count; }
    }
    
    public NgPoint GetControlPoint(int i)
    {
      return mControlPoints[i];
    }

    public void SetControlPoint(int i, NgPoint pos)
    {
      mControlPoints[i] = pos;
    }

    /// <summary>
    /// With no control points, the point is added whatever i is, and every label moves to segment
    /// 1. Otherwise, inserting at i splits segment i, so labels on segment i or later shift up.
    /// Example: with [P0, P1], a label on segment 1 moves to 2 after inserting at 1, still between
    /// the same points.
    /// </summary>
    public void InsertControlPoint(int i, NgPoint pos)
		{
      if (mControlPoints.Count == 0)
      {
        mControlPoints.Add(pos);
        foreach (LinkInfo info in mLinkInfos)
        {
          info.LabelSegment = 1;
        }
      }
      else if (i < mControlPoints.Count)
			{
        mControlPoints.Insert(i, pos);
        foreach (LinkInfo info in mLinkInfos)
        {
          if (info.LabelSegment >= i)
            info.LabelSegment++;
        }
      }
			else
			{
        mControlPoints.Add(pos);
      }
    }

    /// <summary>
    /// Removing point i merges segments i and i+1 into segment i, so only labels above i shift
    /// down.
    /// </summary>
    public void RemoveControlPoint(int i)
    {
      mControlPoints.RemoveAt(i);
      foreach (LinkInfo info in mLinkInfos)
      {
        if (info.LabelSegment > i)
          info.LabelSegment--;
      }
    }

    public void AddControlPoint(NgPoint pos)
    {
      mControlPoints.Add(pos);
    }

    /// <summary>
    /// With no control points only segment 0 remains, so every label returns to segment 0 and the
    /// default position of 50.
    /// </summary>
    public void ClearControlPoints()
    {
      mControlPoints.Clear();
      foreach (LinkInfo info in mLinkInfos)
      {
        info.LabelSegment = 0;
        info.LabelPos = 50;
      }
    }

    public List<NgPoint> GetControlPoints()
    {
      List<NgPoint> result = new List<NgPoint>(mControlPoints.Count);
      for (int i = 0; i < mControlPoints.Count; i++)
        result.Add(mControlPoints[i]);
      return result;
    }

    /// <summary>
    /// Segment s becomes n - s, and LabelPos is mirrored on a 0–100 scale. Example: with 2 points,
    /// a label at 30 on segment 0 ends at 70 on segment 2.
    /// </summary>
    public void Reverse()
    {
      NgVector temp = mEndPoint1;
      mEndPoint1 = mEndPoint2;
      mEndPoint2 = temp;

      mControlPoints.Reverse();
      foreach (LinkInfo li in mLinkInfos)
      {
        li.LabelSegment = mControlPoints.Count - li.LabelSegment;
        li.LabelPos = 100 - li.LabelPos;
      }
    }

    public int LinkFanOut
    {
      get { return mLinkFanOut; }
      set { mLinkFanOut = value; }
    }

    public int LinkCount
    {
      get { return mLinkInfos.Count; }
    }

    /// <summary>
    /// Yields the stored LinkInfo objects themselves, unlike GetLinks, which returns copies.
    /// </summary>
    public IEnumerable<LinkInfo> Links
		{
      get { return mLinkInfos; }
    }

    public LinkInfo GetLink(int i)
    {
      return mLinkInfos[i];
    }

    public void AddLink(LinkInfo info)
    {
      // The first real link replaces the placeholder; later links are appended.
      if (mDefaultLinkInfo)
      {
        mLinkInfos.Clear();
        mDefaultLinkInfo = false;
      }
      mLinkInfos.Add(info);
    }

    public List<LinkInfo> GetLinks()
    {
      List<LinkInfo> result = new List<LinkInfo>(mLinkInfos.Count);
      for (int i = 0; i < mLinkInfos.Count; i++)
        result.Add(new LinkInfo(mLinkInfos[i]));
      return result;
    }

    public override string ToString()
    {
      const string POLYLINE = "POLYLINE";
      CultureInfo culture = CultureInfo.InvariantCulture;
      string result = POLYLINE;
      result += "," + EndPoint1.X.ToString(culture) + "," + EndPoint1.Y.ToString(culture);
      int n = this.ControlPointCount;
      for (int i = 0; i < n; i++)
			{
        NgPoint pt = this.GetControlPoint(i);
        result += "," + pt.X.ToString(culture) + "," + pt.Y.ToString(culture);
      }
      result += "," + EndPoint2.X.ToString(culture) + "," + EndPoint2.Y.ToString(culture);
      return result;
    }

    /// <summary>
    /// Tokens after "POLYLINE" are read as x,y pairs. The first pair is EndPoint1, the last is
    /// EndPoint2, and the rest become control points. Example: "POLYLINE,0,0,5,5,10,0" gives ends
    /// (0,0) and (10,0) with control point (5,5). Links and fan-out are not in the string, so the
    /// result keeps the default LinkInfo. On failure, eg stays null.
    /// </summary>
    public static bool TryParse(string geometryString, out EdgeGeometry eg)
		{
      eg = null;
      string[] tokens = TextUtilities.Split(geometryString, ",", "\"", true);
      int tokenLen = tokens.Length;
      // there must be an odd number of tokens
      // 5 stands for POLYLINE,srcX,srcY,tgtX,tgtY
      if ((tokenLen < 5) || (tokenLen % 2 == 0))
      {
        return false;
      }
      string token = tokens[0];
      if (token != "POLYLINE")
      {
        return false;
      }
      NumberStyles styles = NumberStyles.Float | NumberStyles.AllowThousands;
      CultureInfo culture = CultureInfo.InvariantCulture;
      EdgeGeometry result = new EdgeGeometry();
      for (int i = 1; i < tokenLen; i += 2)
      {
        double x = 0, y = 0;
        if (!double.TryParse(tokens[i], styles, culture, out x))
        {
          return false;
        }
        if (!double.TryParse(tokens[i + 1], styles, culture, out y))
        {
          return false;
        }
        if (i == 1)
        {
          result.EndPoint1 = new NgVector(x, y);
        }
        else if (i == tokenLen - 2)
        {
          result.EndPoint2 = new NgVector(x, y);
        }
        else
        {
          result.AddControlPoint(new NgPoint(x, y));
        }
      } // for: (int i = 1; i < tokenLen; i += 2)
      eg = result;
      return true;
    }
	}
}
