/*
 * Holds the rank layout options: the minimum spacing within and between layers, how roots are
 * chosen, orientation, and layer justification. The defaults are 80, 80, Selection, TopToBottom
 * and Middle. A copy constructor duplicates the options. ToString writes them as a
 * semicolon-separated Key=Value string, and TryParse reads that exact form back.
 */
using System;
using System.Text;
using i2.Notebook.NuGraphJ;
using i2.Notebook.NuGraphJ.Computations;
using i2.Notebook.NuGraphJ.Graphs.Serialization;
using i2.Notebook.NuGraphJ.Layout;
using i2.Notebook.NuGraphJ.Layout.Controllers;
using i2.Notebook.NuGraphJ.Layout.Enums;

namespace i2.Notebook.NuGraphJ.Layout.Controllers.Rank
{
	public class RankLayoutSettings : LayoutSettings
	{
    private double mVertexSeparation = 80;
    private double mLayerSeparation = 80;
    private RootSelectionEnum mRootSelection = RootSelectionEnum.Selection;
    private LayoutOrientationEnum mLayoutOrientation = LayoutOrientationEnum.TopToBottom;
    private LayerJustificationEnum mLayerJustification = LayerJustificationEnum.Middle;

    public RankLayoutSettings() : base("Rank Layout", "rank")
    {
    }

    /// <summary>
    /// Copies every rank-specific field after the base class copies its own state, so the copy is
    /// independent of the source.
    /// </summary>
    public RankLayoutSettings(RankLayoutSettings settings) : base(settings)
    {
      mVertexSeparation = settings.VertexSeparation;
      mLayerSeparation = settings.LayerSeparation;
      mRootSelection = settings.RootSelection;
      mLayoutOrientation = settings.LayoutOrientation;
      mLayerJustification = settings.LayerJustification;
    }

    /// <summary>
    /// Minimum separation between 2 vertices on the same layer.
    /// </summary>
    public double VertexSeparation
    {
      get { return mVertexSeparation; }
      set { mVertexSeparation = value; }
    }

    /// <summary>
    /// Minimum separation between 2 layers.
    /// </summary>
    public double LayerSeparation
    {
      get { return mLayerSeparation; }
      set { mLayerSeparation = value; }
    }

    public RootSelectionEnum RootSelection
    {
      get { return mRootSelection; }
      set { mRootSelection = value; }
    }

    public LayoutOrientationEnum LayoutOrientation
    {
      get { return mLayoutOrientation; }
      set { mLayoutOrientation = value; }
    }

    public LayerJustificationEnum LayerJustification
    {
      get { return mLayerJustification; }
      set { mLayerJustification = value; }
    }

    public override string ToString()
    {
      StringBuilder builder = new StringBuilder();
      builder.Append("VertexSeparation=");
      builder.Append(mVertexSeparation);
      builder.Append(";LayerSeparation=");
      builder.Append(mLayerSeparation);
      builder.Append(";RootSelection=");
      builder.Append(mRootSelection.ToString());
      builder.Append(";LayoutOrientation=");
      builder.Append(mLayoutOrientation.ToString());
      builder.Append(";LayerJustification=");
      builder.Append(mLayerJustification.ToString());
      return builder.ToString();
    }

    /// <summary>
    /// Splitting on both '=' and ';' turns the ToString output into ten tokens, read as five
    /// key/value pairs in any order. The out parameter is always a new instance; on failure it
    /// keeps all defaults.
    /// </summary>
    public static bool TryParse(string settingsString, out RankLayoutSettings settings)
		{
      settings = new RankLayoutSettings();
      // Locals start from the defaults. If a key appears twice, its later value wins, and the key
      // that was pushed out keeps its default.
      double vSep = settings.VertexSeparation;
      double lSep = settings.LayerSeparation;
      RootSelectionEnum rootSel = settings.RootSelection;
      LayoutOrientationEnum orientation = settings.LayoutOrientation;
      LayerJustificationEnum layerJust = settings.LayerJustification;
      char[] tokenDelimiters = new char[] { '=', ';' };
      string[] tokens = TextUtilities.Split(settingsString, tokenDelimiters);
      // Anything other than exactly five pairs is rejected before any key is examined.
      if (tokens.Length != 10)
			{
        return false;
      }
      // The &= keeps the flag false once any value fails, and an unknown key clears it directly.
      // Either case stops the loop at that pair.
      bool doAssign = true;
      for (int i = 0; i < (tokens.Length - 1); i += 2)
      {
        string token = tokens[i];
        string value = tokens[i + 1];
        if (token.Equals("VertexSeparation"))
        {
          doAssign &= double.TryParse(value, out vSep);
        }
				else if (token.Equals("LayerSeparation"))
        {
          doAssign &= double.TryParse(value, out lSep);
        }
				else if (token.Equals("RootSelection"))
        {
          doAssign &= NgEnum.TryParse<RootSelectionEnum>(value, rootSel, out rootSel);
        }
				else if (token.Equals("LayoutOrientation"))
        {
          doAssign &= NgEnum.TryParse<LayoutOrientationEnum>(value, orientation, out orientation);
        }
				else if (token.Equals("LayerJustification"))
        {
          doAssign &= NgEnum.TryParse<LayerJustificationEnum>(value, layerJust, out layerJust);
        }
				else
				{
          doAssign = false;
        }
        if (!doAssign)
          break;
      }

      // Values are written only when every pair parsed, so a partial parse never leaves mixed
      // settings.
      if (doAssign)
      {
        settings.VertexSeparation = vSep;
        settings.LayerSeparation = lSep;
        settings.RootSelection = rootSel;
        settings.LayoutOrientation = orientation;
        settings.LayerJustification = layerJust;
      }

      return doAssign;
    }
  }
}
