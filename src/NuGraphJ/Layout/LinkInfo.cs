/*
 * Describes how one link of an edge is labelled: whether a label exists, which polyline segment it
 * sits on, its position along that segment (default 50), an offset, and an attached caller object.
 * LabelPresent can only be set through a constructor. The copy constructor shares the Data
 * reference rather than copying the object it points to.
 */
using i2.Notebook.NuGraphJ.Graphs.Concepts;

namespace i2.Notebook.NuGraphJ.Layout
{
  public class LinkInfo
	{
    private bool mLabelPresent;
    private int mLabelSegment;
    private int mLabelPos;
    private int mOffset;
    private object mData;

    public bool LabelPresent
    {
      get { return mLabelPresent; }
    }

    public int LabelSegment
    {
      get { return mLabelSegment; }
      set { mLabelSegment = value; }
    }

    public int LabelPos
    {
      get { return mLabelPos; }
      set { mLabelPos = value; }
    }

    public int Offset
    {
      get { return mOffset; }
      set { mOffset = value; }
    }

    public object Data
    {
      get { return mData; }
      set { mData = value; }
    }

    public LinkInfo() : this(false, 0, 50, 0, null)
    { }
    
    public LinkInfo(bool labelPresent, int labelSeg, int labelPos, int offset, object data)
    {
      mLabelPresent = labelPresent;
      mLabelSegment = labelSeg;
      mLabelPos = labelPos;
      mOffset = offset;
      mData = data;
    }
    
    public LinkInfo(LinkInfo info)
    {
      mLabelPresent = info.LabelPresent;
      mLabelSegment = info.LabelSegment;
      mLabelPos = info.LabelPos;
      mOffset = info.Offset;
      mData = info.Data;
    }
  }
}
